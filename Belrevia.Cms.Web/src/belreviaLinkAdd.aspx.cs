/*
 * Adds a link from the posted name, address and picture url. On a POST a MyLink built from those
 * fields goes to Business.AddLink. A positive result removes the "ShowMyLink" cache entry and
 * calls SetInfo; any other result redirects to the error page.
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
    public class LinkAdd : MainFun
    {
        /// <summary>
        /// Each posted field is trimmed, and a missing or empty field becomes an empty string
        /// rather than null.
        /// </summary>
        protected string LinkName
        {
            get { return string.IsNullOrEmpty(Request.Form["sName"])?"":Request.Form["sName"].Trim(); }
        }
        protected string LinkAddress
        {
            get { return string.IsNullOrEmpty(Request.Form["sAddress"])?"":Request.Form["sAddress"].Trim(); }
        }
        protected string LinkPic
        {
            get { return string.IsNullOrEmpty(Request.Form["sPicUrl"])?"":Request.Form["sPicUrl"].Trim(); }
        }
        private MyLink _link;
        /// <summary>
        /// Refills the one cached MyLink from the request on every read.
        /// </summary>
        protected MyLink link
        {
            get
            {
                if (_link == null) { _link = new MyLink(); }
                _link.name = LinkName;
                _link.url = LinkAddress;
                _link.logo = LinkPic;
                return _link;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            // On a GET only CheckUser runs.
            if (Request.RequestType == "POST")
            {
                if (Business.AddLink(link) > 0)
                {
                    HttpRuntime.Cache.Remove("ShowMyLink");
                    SetInfo("系统提示：链接添加成功，请稍候...", "belreviaLinkMan.aspx");
                }
                else
                {
                    // Any non-positive result ends the request with this error redirect.
                    Response.Redirect("ReplyInfo.aspx?dir=err&info=权限不足？添加失败！&url=belreviaLinkMan.aspx");
                }
            }
        }
    }
}
