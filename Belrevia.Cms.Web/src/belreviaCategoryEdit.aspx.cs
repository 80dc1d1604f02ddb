/*
 * Renames a main column (sType nT) or a class (sType sT) identified by id. Every request loads the
 * current name into Cat through InputEnc. On a POST the trimmed sName field goes to OperateColumn
 * or OperateClass with "update". A positive result clears the cache and calls SetInfo.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Belrevia.Cms.BLL;
using Belrevia.Cms.Model;
using Belrevia.Cms.Utility;

namespace Belrevia.Cms.Web
{
    public class CategoryEdit : MainFun
    {
        /// <summary>
        /// Read fresh from the query string on every access.
        /// </summary>
        protected string qStr { get { return Request.QueryString["sType"]; } }
        protected string tType, Cat;
        protected string sCategory{get { return Request.Form["sName"].Trim(); }}
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            if (id == 0)
            {
                // A zero id ends the request here through the redirect.
                Response.Redirect("ReplyInfo.aspx?dir=err&info=错误的URL参数！&url=belreviaCategory.aspx");
            }
            tType = qStr;
            if(qStr=="nT"){Cat=InputEnc(Business.ShowColumn(id).name.ToString());}
            // ShowClass takes a second argument, passed here as 0.
            if(qStr=="sT"){Cat=InputEnc(Business.ShowClass(id,0).name.ToString());}
            if (Request.RequestType == "POST")
            {
                // The && operator short-circuits, so OperateColumn only runs when sType is nT; an
                // unknown sType updates nothing.
                if (qStr == "nT" && Business.OperateColumn("update", id, sCategory) > 0)
                {
                    ClearCache();
                    SetInfo("系统提示：主栏目修改成功，请稍候...", "belreviaCategory.aspx");
                }
                if (qStr == "sT" && Business.OperateClass("update", id, sCategory) > 0)
                {
                    ClearCache();
                    SetInfo("系统提示：子栏目修改成功，请稍候...", "belreviaCategory.aspx");
                }
            }
        }
    }
}
