/*
 * Stores a skin choice. The sKey query value is first held to a valid index of the
 * semicolon-separated BelreviaSkins setting. It is then saved as the skin value of a BelreviaSkin
 * cookie that lasts 365 days, which BelreviaPage reads to pick the skin folder. Finally the
 * browser goes back to the referring page's path and query, or to Index.aspx when there is no
 * referrer.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using Belrevia.Cms.Model;
using Belrevia.Cms.BLL;

namespace Belrevia.Cms.Web
{
    public class SkinSet : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            int sKey = Convert.ToInt32(Request.QueryString["sKey"]);
            string mSkins = ConfigurationSettings.AppSettings["BelreviaSkins"];
            string[] SkinArray = mSkins.Split(';');
            // A missing sKey converts to 0. With three skins GetUpperBound gives 2, so an sKey of
            // 5 or -1 is stored as 0.
            if (sKey < 0 || sKey > SkinArray.GetUpperBound(0))
            {
                sKey = 0;
            }

            HttpCookie cookie = new HttpCookie("BelreviaSkin");
            cookie.Values["skin"] = sKey.ToString();
            cookie.Expires = DateTime.Now.AddDays(365);
            Response.Cookies.Add(cookie);
            if (Request.UrlReferrer != null)
            {
                Response.Redirect(Request.UrlReferrer.PathAndQuery);
            }
            else
            {
                Response.Redirect("Index.aspx");
            }
        }
    }
}
