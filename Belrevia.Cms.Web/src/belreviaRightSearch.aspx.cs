/*
 * Article search. The str query value must be present and non-blank, otherwise the request is
 * transferred to the error page. The text is passed through sqlEncode and then SearchEnc. One page
 * of matches is bound, and the page count is written into PageNum.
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
    public class Search : MainFun
    {
        protected Repeater ContList;
        protected string str;
        protected int cPage;
        protected int PageNum;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            str = Request.QueryString["str"];
            if (str != null)
            {
                if (str.Trim() == string.Empty)
                {
                    // Server.Transfer ends the current request, so the search below never runs
                    // with blank input.
                    Server.Transfer("ReplyInfo.aspx?dir=err&info=错误，请输入查询内容！&url=Index.aspx");
                }
            }
            else
            {
                // A missing parameter gets the same error as blank input.
                Server.Transfer("ReplyInfo.aspx?dir=err&info=错误，请输入查询内容！&url=Index.aspx");
            }
            if (cPage < 0) { cPage = 1; }
            // sqlEncode runs first and SearchEnc on its result; the encoded text replaces str, so
            // later reads of str see the encoded form.
            str = SearchEnc(sqlEncode(str));
            ContList.DataSource = Business.SearchArticle(page, str, out PageNum);
            // Clamps to the last page: page 5 of 2 shows page 2.
            cPage = page > PageNum ? PageNum : page;
            ContList.DataBind();
        }
    }
}
