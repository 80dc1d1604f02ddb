/*
 * Builds the front page from several lists that are bound independently: the optional classic and
 * hot sidebars, a column list, the column menu with nested classes, the index articles and the
 * links. Page_Load gives every list its source, and one Page.DataBind call then binds them all.
 * Each list's ItemCreated handler, wired in OnInit, turns a row's data item into link or image
 * markup in a BelreviaLabel. Every handler skips header, footer and separator rows, as well as
 * rows with a null DataItem.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Belrevia.Cms.BLL;
using Belrevia.Cms.Model;
using Belrevia.Cms.Utility;
using Belrevia.Cms.Ctrl;

namespace Belrevia.Cms.Web
{
    public class UserIndex : Funs
    {
        protected System.Web.UI.WebControls.Repeater rColumn;
        
        protected System.Web.UI.WebControls.Repeater ColumnList;
        
        protected System.Web.UI.WebControls.Repeater ContList;

        protected System.Web.UI.WebControls.Repeater ListClaArt;
        
        protected System.Web.UI.WebControls.Repeater ListHotArt;
        
        protected System.Web.UI.WebControls.Repeater ShowLink;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The sidebar repeaters are optional, so each gets a source only when it is present.
            if (ListClaArt != null)
            {
                ListClaArt.DataSource = Business.sArticleList("classic");            
            }
            if (ListHotArt != null)
            {
                ListHotArt.DataSource = Business.sArticleList("hot");                
            }

            // ListColumn is fetched twice: once for the flat column list and once for the menu
            // that nests each column's classes.
            ColumnList.DataSource = Business.ListColumn();

            rColumn.DataSource = Business.ListColumn();
            ContList.DataSource = Business.IndexArticle();
            ShowLink.DataSource = Business.ShowMyLink();

            // This single bind raises each ItemCreated handler wired in OnInit, so every source
            // must be set before it.
            this.Page.DataBind();
        }
        /// <summary>
        /// The direct cast passes a null DataItem through to the null check, so rows without data
        /// are skipped rather than failing.
        /// </summary>
        protected void ListClaArt_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Belrevia.Cms.Model.Article art = (Belrevia.Cms.Model.Article)e.Item.DataItem;
                if (art != null)
                {
                    BelreviaLabel sTopic = (BelreviaLabel)e.Item.FindControl("sTopic");

                    if (sTopic != null)
                    {
                        // The sidebar topic goes through CutStr with 24 and then TextEnc before it
                        // is placed in a TopicRead link built from the article id.
                        sTopic.Text = "<a href='TopicRead.aspx?id=" + art.id + "'>" + TextEnc(CutStr(art.topic.ToString(), 24)) + "</a>";
                    }
                }
            }
        }
        protected void ListHotArt_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Belrevia.Cms.Model.Article art = (Belrevia.Cms.Model.Article)e.Item.DataItem;
                if (art != null)
                {
                    BelreviaLabel sTopic = (BelreviaLabel)e.Item.FindControl("sTopic");

                    if (sTopic != null)
                    {
                        sTopic.Text = "<a href='TopicRead.aspx?id=" + art.id + "'>" + TextEnc(CutStr(art.topic.ToString(), 24)) + "</a>";
                    }
                }
            }
        }
        
        protected void ColumnList_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Belrevia.Cms.Model.ItemList li = (Belrevia.Cms.Model.ItemList)e.Item.DataItem;
                if (li != null)
                {
                    BelreviaLabel sName = (BelreviaLabel)e.Item.FindControl("sName");
                    if (sName != null)
                    {
                        // ColumnList links carry only nT, set to the row's id. The nested class
                        // links below add sT as well.
                        sName.Text = "<a href='TopicList.aspx?nT=" + li.id + "'>" + li.item + "</a>";
                    }
                }
            }
        }
        protected void rColumn_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                // rClass is found inside the outer row and bound to that row's classes, so each
                // column row gets its own nested list during the outer bind.
                System.Web.UI.WebControls.Repeater rClass = ((Repeater)e.Item.FindControl("rClass"));
                Belrevia.Cms.Model.ItemList li = (Belrevia.Cms.Model.ItemList)e.Item.DataItem;
                if (li != null)
                {
                    BelreviaLabel sN = (BelreviaLabel)e.Item.FindControl("sN");
                    if (sN != null)
                    {
                        sN.Text = "<a href='TopicList.aspx?nT=" + li.id + "'>≡ " + li.item + " ≡</a>";
                        rClass.DataSource = Business.ListClass(li.id);
                        rClass.DataBind();
                        rClass_Created(sender, e);
                        rClass.ItemCreated += new RepeaterItemEventHandler(rClass_Created);
                    }
                }
            }
        }

        protected void rClass_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Belrevia.Cms.Model.ItemList li = (Belrevia.Cms.Model.ItemList)e.Item.DataItem;
                if (li != null)
                {
                    BelreviaLabel sName = (BelreviaLabel)e.Item.FindControl("sName");
                    if (sName != null)
                    {
                        sName.Text = "<a href='TopicList.aspx?nT=" + li.cid + "&sT=" + li.id + "'>" + li.item + "</a>";
                    }
                }
            }
        }
        
        protected void ContList_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Belrevia.Cms.Model.Article art = (Belrevia.Cms.Model.Article)(e.Item.DataItem);
                if (art != null)
                {
                    BelreviaLabel sTopic = (BelreviaLabel)e.Item.FindControl("sTopic");
                    BelreviaLabel sClassic = (BelreviaLabel)e.Item.FindControl("sClassic");
                    if (sTopic != null)
                    {
                        // Index rows use the wider limit of 54 and add the date as yyyy-MM-dd.
                        sTopic.Text = " <a href='TopicRead.aspx?id=" + art.id + "'>" + TextEnc(CutStr(art.topic.ToString(), 54)) + "</a> <small>::" + art.addtime.ToString("yyyy-MM-dd") + "::</small>";
                    }
                    if (sClassic != null)
                    {
                        // The icon file name comes from the article's classic value. For example,
                        // a classic of 3 gives images/3.gif under TemplateSourceDirectory.
                        sClassic.Text = "<img src='" + TemplateSourceDirectory + "/images/" + art.classic + ".gif'>";
                    }
                }
            }
        }
        protected void ShowLink_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                // Each link row needs a MyLink data item and renders as a borderless image link
                // that opens in a new window.
                Belrevia.Cms.Model.MyLink ml = (Belrevia.Cms.Model.MyLink)(e.Item.DataItem);
                if (ml != null)
                {
                    BelreviaLabel sName = (BelreviaLabel)(e.Item.FindControl("sName"));
                    if (sName != null)
                    {
                        // The link's url, name and logo are attribute-encoded into the markup.
                        sName.Text = "<a href='" + HttpUtility.HtmlAttributeEncode(ml.url) + "' target='_blank' title='" + HttpUtility.HtmlAttributeEncode(ml.name) + "'><img src='" + HttpUtility.HtmlAttributeEncode(ml.logo) + "' style='border:0px;'></a>";
                    }
                }
            }
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// All six ItemCreated handlers are wired before base.OnInit, the sidebars' only when present.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            if (this.ListClaArt != null) this.ListClaArt.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ListClaArt_Created);
            if (this.ListHotArt != null) this.ListHotArt.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ListHotArt_Created);
            this.ColumnList.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ColumnList_Created);
            this.rColumn.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rColumn_Created);
            this.ContList.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ContList_Created);
            this.ShowLink.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ShowLink_Created);
            base.OnInit(e);
        }
        #endregion
    }
}
