using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;

namespace Belrevia.Cms.Web
{
    public class BelreviaPage : System.Web.UI.Page
    {
        protected override void OnInit(EventArgs e)
        {
            BelreviaSkinUrl();
            base.OnInit(e);
        }

        /// <summary>
        /// The skin control takes the page's file name, so TopicRead.aspx loads TopicRead.ascx from
        /// the chosen skin folder.
        /// </summary>
        internal void BelreviaSkinUrl()
        {
            //页面文件名称 + .ascx
            string sName = Path.GetFileNameWithoutExtension(Request.CurrentExecutionFilePath) + ".ascx";
            BelreviaSkinUrl(sName);
        }

        /// <summary>
        /// Replaces every control on the page with one skin user control. The skin is the cookie's
        /// index into the semicolon-separated BelreviaSkins setting; index 0 is used when the cookie
        /// is absent, not a number or out of range.
        /// </summary>
        internal void BelreviaSkinUrl(string sName)
        {
            this.Controls.Clear();
            string mSkins = ConfigurationSettings.AppSettings["BelreviaSkins"];
            string[] SkinArray = mSkins.Split(';');
            int sKey = 0;
            if (Request.Cookies != null && Request.Cookies["BelreviaSkin"] != null)
            {
                int.TryParse(Request.Cookies["BelreviaSkin"].Values["skin"], out sKey);
                if (sKey < 0 || sKey > SkinArray.GetUpperBound(0))
                {
                    sKey = 0;
                }
            }
            //方案的文件夹
            string mFolder = SkinArray[sKey].Substring(SkinArray[sKey].LastIndexOf('|') + 1);

            // The folder is the text after the last '|' in the entry, so "Blue|blue" gives "blue",
            // and an entry with no '|' is used whole.
            Control ctrl = this.LoadControl("./Skin/" + mFolder + "/" + sName);//加载控件           
            this.Controls.Add(ctrl);//添加控件
        }
    }
}
