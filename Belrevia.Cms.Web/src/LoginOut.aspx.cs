/*
 * Logs out by sending back the BelreviaUser cookie with an expiry one day in the past, so the
 * browser deletes it. It then transfers to the notice page, which refreshes to Index.aspx.
 */
namespace Belrevia.Cms.Web {
    using System;
    using System.Web;

    /// <summary> 注销登录 </summary>
    /// <content>退出后台管理</content>
    public class LoginOut : System.Web.UI.Page {

        /// <summary> 页面事件 </summary>
        protected void Page_Load( object sender, System.EventArgs e ) {
            if( Request.Cookies["BelreviaUser"] != null ) {
                HttpCookie cookie = Request.Cookies["BelreviaUser"];
                cookie.Expires = DateTime.Now.AddDays( -1 );
                Response.Cookies.Add( cookie );
            }
            Server.Transfer( "ReplyInfo.aspx?info=注销中...&url=Index.aspx" );
        }
    }
}
