/*
 * Edits the link identified by id. Every request loads the stored link and stops with an error
 * redirect when none is found. It keeps the link's name, url and logo, passed through InputEnc,
 * for redisplay. On a POST the posted fields form a MyLink sent to Business.UpdateLink. A positive
 * result removes the "ShowMyLink" cache entry and calls SetInfo.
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
    public class LinkEdit : MainFun
    {
        /// <summary>
        /// Only null becomes an empty string; a posted value is trimmed, so whitespace-only input
        /// also ends up empty.
        /// </summary>
        protected string LinkName { get { return Request.Form["sName"] != null ? Request.Form["sName"].Trim() : ""; } }
        protected string LinkAddress{ get { return Request.Form["sAddress"] != null ? Request.Form["sAddress"].Trim() : ""; } }
        protected string LinkPic {get {return Request.Form["sPicUrl"] != null ? Request.Form["sPicUrl"].Trim() : "";}}
        protected string lName;
        protected string lAddress;
        protected string lPicUrl;
        private MyLink _link;
        /// <summary>
        /// Refilled from the current request on each read; the stored link stays in slink.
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

        protected MyLink slink;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            slink = Business.linkid(id);
            if (slink == null)
            {
                // A null record ends the request through the redirect, so the InputEnc calls below
                // never see a null link.
                Response.Redirect("ReplyInfo.aspx?dir=err&info=错误的URL参数！&url=belreviaLinkMan.aspx");
            }
            // Encoded copies are kept for redisplay; the stored record itself is not changed.
            lName = InputEnc(slink.name);
            lAddress = InputEnc(slink.url);
            lPicUrl = InputEnc(slink.logo);
            if (Request.RequestType == "POST")
            {
                // UpdateLink gets the posted values, not slink.
                if (Business.UpdateLink(link, id) > 0)
                {
                    HttpRuntime.Cache.Remove("ShowMyLink");
                    SetInfo("系统提示：链接编辑成功，请稍候...", "belreviaLinkMan.aspx");
                }
            }
        }
    }
}
