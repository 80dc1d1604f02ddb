/*
 * Renders the public home page. It points six repeaters at lists from Business: the classic and
 * hot article lists, the columns (twice), the home-page articles and the links. It then binds the
 * whole page in one call. As each column item is created, its nested class repeater is filled from
 * that column's own id.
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
    public class Index : MainFun
    {
        protected Repeater rColumn;
        protected Repeater ListClaArt;
        protected Repeater ListHotArt;
        protected Repeater ContList;
        protected Repeater ShowLink;
        protected Repeater ColumnList;
        protected void Page_Load(object sender, EventArgs e)
        {
            ListClaArt.DataSource = Business.sArticleList("classic");
            ListHotArt.DataSource = Business.sArticleList("hot");
            ColumnList.DataSource = Business.ListColumn();
            rColumn.DataSource = Business.ListColumn();
            ContList.DataSource = Business.IndexArticle();
            ShowLink.DataSource = Business.ShowMyLink();
            // One page-wide DataBind binds every repeater set above, so none of them is bound on
            // its own.
            this.Page.DataBind();
        }
        protected void rColumn_Created(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no data item, so only data rows get a
            // nested class list.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater rClass = (Repeater)e.Item.FindControl("rClass");
                ItemList obj = (ItemList)e.Item.DataItem;
                // DataItem is null when items are rebuilt from view state, so the nested list is
                // only filled while binding.
                if (obj != null)
                {
                    rClass.DataSource = Business.ListClass(obj.id);
                    rClass.DataBind();
                }
            }
        }
        protected override void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit so it is in place for the DataBind in
            // Page_Load.
            rColumn.ItemCreated += new RepeaterItemEventHandler(rColumn_Created);
            base.OnInit(e);
        }
    }
}
