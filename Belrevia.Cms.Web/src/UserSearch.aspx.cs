/*
 * Serves the article search results page: the str query value is checked, passed through the
 * inherited encoding helpers, and given to Business.SearchArticle with the inherited page number,
 * which also returns the page count. The clamped current page and the total are exposed as strings
 * for the markup. Binding the Repeater raises ItemCreated, whose handler fills each row's labels.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Belrevia.Cms.Utility;
using Belrevia.Cms.BLL;
using Belrevia.Cms.Ctrl;
using Belrevia.Cms.Model;

namespace Belrevia.Cms.Web
{
    public class UserSearch : Funs
    {
        protected Repeater ContList;
        protected string str;
        protected string sPage;
        protected string mPage;
        int cPage;
        int PageNum;
        protected void Page_Load(object sender, EventArgs e)
        {
            str = Request.QueryString["str"];
            // A missing or blank search term goes to the error reply page; Server.Transfer ends
            // the current request, so the search below never runs for it.
            if (str != null)
            {
                if (str.Trim() == string.Empty)
                {
                    this.Server.Transfer("ReplyInfo.aspx?dir=err&info=错误，请返回搜索页，输入查询内容！&url=Index.aspx");
                }
            }
            else
            {
                this.Server.Transfer("ReplyInfo.aspx?dir=err&info=错误，请返回搜索页，输入查询内容！&url=Index.aspx");
            }
            str = SearchEnc(sqlEncode(str));
            ContList.DataSource = Business.SearchArticle(page, str,out PageNum);
            // Clamps the requested page to the page count, e.g. page 7 with 5 pages shows 5.
            cPage = (page > PageNum) ? PageNum : page;
            sPage = cPage.ToString();
            mPage =PageNum.ToString();
            ContList.DataBind();
        }

        protected void ContList_Created(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Article art = (Article)e.Item.DataItem;
                // DataItem is null when rows are rebuilt from view state rather than bound, so
                // those rows are left untouched.
                if (art != null)
                {
                    BelreviaLabel sTopic = (BelreviaLabel)e.Item.FindControl("sTopic");
                    BelreviaLabel sClassic = (BelreviaLabel)e.Item.FindControl("sClassic");
                    if (sTopic != null)
                    {
                        sTopic.Text = " <a href='TopicRead.aspx?id=" + art.id.ToString() + "'>" + sEnc(TextEnc(CutStr(art.topic.ToString(), 64)),str) + "</a> <small>::" + art.addtime.ToString("yyyy-MM-dd") + "::</small>";
                    }
                    if (sClassic != null)
                    {
                        // E.g. classic 3 selects images/3.gif under the template directory.
                        sClassic.Text = "<img src='" + TemplateSourceDirectory + "/images/" + art.classic.ToString() + ".gif'>";
                    }
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Attached before Page_Load, so the handler is in place when DataBind creates the
            // rows.
            this.ContList.ItemCreated += new RepeaterItemEventHandler(ContList_Created);
            base.OnInit(e);
        }
    }
}
