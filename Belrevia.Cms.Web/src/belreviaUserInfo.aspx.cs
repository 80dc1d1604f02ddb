/*
 * Changes the password of the user named in the BelreviaUser cookie. On a POST the trimmed sPwd
 * field is hashed with md5 into a Userinfo that carries only the password. Business.UpdateUserInfo
 * receives it together with the url-decoded UserID, and a positive result calls SetInfo.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Belrevia.Cms.Model;
using Belrevia.Cms.Utility;
using Belrevia.Cms.BLL;
namespace Belrevia.Cms.Web
{
    public class UserInfo : MainFun
    {
        protected string UserPwd{
            // The password is trimmed before hashing, so leading or trailing spaces are not part
            // of it.
            get{return md5(Request.Form["sPwd"].Trim());}
        }
        private Userinfo _user;
        protected Userinfo user
        {
            get
            {
                // Only pwd is set; the user is identified by the separate name argument.
                if (_user == null) { _user = new Userinfo(); }
                _user.pwd = UserPwd;
                return _user;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            GetInfo();
            if (Request.RequestType == "POST")
            {
                // The user name is read the same way as the poster on the add-article page.
                string sUser = Server.UrlDecode(Request.Cookies["BelreviaUser"].Values["UserID"]);
                if (Business.UpdateUserInfo(user, sUser) > 0)
                {
                    SetInfo("系统提示：密码修改成功，请稍候...", "belreviaUserInfo.aspx");
                }
            }
        }
    }
}
