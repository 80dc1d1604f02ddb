/*
 * Handles an admin login post through three checks: the form code must match the session value
 * lCode, the name must pass CheckUserName, and Business.UserLogin must return 1. On success it
 * writes a one-day BelreviaUser cookie and transfers to the notice page. Every failure also
 * transfers there, with dir=err and a message.
 */
namespace Belrevia.Cms.Web {
    using System;
    using System.Web;
    using System.Web.UI;
    using Belrevia.Cms.BLL;
    using Belrevia.Cms.Utility;

    // 用户登录
    /// <summary> 管理登录 </summary>
    public class Login : MainFun {

        /// <summary> 用户名户 </summary>
        protected string userName { get { return Request.Form["u_name"]; } }
        /// <summary> 密码 </summary> 
        protected string userPwd { get { return md5( Request.Form["u_pwd"] ); } }

        /// <summary> 页面初始化时发生 </summary>
        protected void Page_Load( object sender, System.EventArgs e ) {
            string r_code = Request.Form["r_code"];

            // 检查是否是管理员登陆
            if( Request.RequestType == "POST" ) {
                if( !string.IsNullOrEmpty( r_code ) && CheckUserName( userName, 2, 12 ) ) {
                    // Every POST path removes lCode, so each code image allows one attempt only
                    // and a wrong guess needs a new image.
                    if( r_code == Session["lCode"] as string ) {
                        Session.Remove( "lCode" );
                        if( Business.UserLogin( userName, userPwd ) == 1 ) {
                            HttpCookie cookie = new HttpCookie( "BelreviaUser" );
                            cookie.Values["UserID"] = Server.UrlEncode( userName );
                            // UserKey holds the md5 value from userPwd, not the raw form password.
                            cookie.Values["UserKey"] = userPwd;
                            cookie.Expires = DateTime.Now.AddDays( 1d );
                            Response.Cookies.Add( cookie );
                            // Server.Transfer hands the request to ReplyInfo on the server, so
                            // that page renders the notice and refreshes to the url.
                            Server.Transfer( "ReplyInfo.aspx?info=登录成功&url=belreviaBody.aspx" );
                        } else {
                            Server.Transfer( "ReplyInfo.aspx?dir=err&info=帐号或者密码错误！&url=belreviaLogin.aspx" );
                        }
                    } else {
                        Session.Remove( "lCode" );
                        Server.Transfer( "ReplyInfo.aspx?dir=err&info=验证码填写错误！&url=belreviaLogin.aspx" );
                    }
                } else {
                    Session.Remove( "lCode" );
                    Server.Transfer( "ReplyInfo.aspx?dir=err&info=不允许输入特殊字符！&url=belreviaLogin.aspx" );
                }
            }
        }
    }
}
