/*
 * Public list page for a column, and optionally a class, chosen by nT and sT. It reads their
 * names, the classic and hot side lists, the classes of the column, the column menu and one page
 * of articles, then binds the whole page at once. Each column item in the menu gets its own nested
 * class list as it is created. nName and tName fall back to an empty string when the column or
 * class is not found.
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
    public class List : MainFun
    {
        protected Repeater rColumn;
        protected Repeater ListClaArt;
        protected Repeater ListHotArt;
        protected DataList ClassList;
        protected Repeater ContList;
        protected string nName;
        protected string tName;
        protected int sPage;
        protected int PageNum;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (sPage < 0) { sPage = 1; }
            ListClaArt.DataSource = Business.sArticleList("classic");
            ListHotArt.DataSource = Business.sArticleList("hot");
            // ShowColumn is called twice: once for the null test and once for the name.
            nName = Business.ShowColumn(nT) == null ? string.Empty : Business.ShowColumn(nT).name;
            // ShowClass takes the class id first and the column id second.
            tName = Business.ShowClass(sT, nT) == null ? string.Empty : Business.ShowClass(sT, nT).name;
            ClassList.DataSource = Business.ListClass(nT);
            rColumn.DataSource = Business.ListColumn();
            // ListNewArticle filters by both ids and writes the page count into PageNum.
            ContList.DataSource = Business.ListNewArticle(nT, sT, page, out PageNum);
            // Clamps to the last page: page 9 with 6 pages shows page 6.
            sPage = page > PageNum ? PageNum : page;
            this.Page.DataBind();
        }
        protected void rColumn_Created(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater rClass = (Repeater)e.Item.FindControl("rClass");
                // DataItem is null when items are rebuilt from view state, so the nested list is
                // only filled during the bind.
                ItemList obj = (ItemList)e.Item.DataItem;
                if (obj != null)
                {
                    rClass.DataSource = Business.ListClass(obj.id);
                    rClass.DataBind();
                }
            }
        }
        protected override void OnInit(EventArgs e)
        {
            // Attached before base.OnInit so it is in place for the page-wide DataBind.
            rColumn.ItemCreated += new RepeaterItemEventHandler(rColumn_Created);
            base.OnInit(e);
        }
    }
}
