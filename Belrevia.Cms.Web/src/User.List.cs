/*
 * Renders one page of an article list for the nT and sT values. Page_Load fetches the column and
 * class names, the classes for nT, the full column menu and one page of articles, clamps the page
 * number, and then binds the whole page once. That single bind raises ItemCreated on each list,
 * and the handlers wired in OnInit write link markup into each row's BelreviaLabel. The column
 * menu binds a nested repeater inside each of its rows. The two sidebar lists are used only when
 * they are present.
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
    public class UserList : Funs
    {
        protected System.Web.UI.WebControls.Repeater rColumn;
        
        protected System.Web.UI.WebControls.DataList ClassList;
        
        protected System.Web.UI.WebControls.Repeater ContList;       
        
        protected System.Web.UI.WebControls.Repeater ListClaArt;
        
        protected System.Web.UI.WebControls.Repeater ListHotArt;

        /// <summary>
        /// These are protected strings so the markup's binding expressions can read them. sPage and
        /// mPage carry the clamped current page and the page count.
        /// </summary>
        protected string nName, tName, sColumn, sClass, sPage, mPage;
        private int cPage,PageNum;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            #region 加载当前页参数          
            sColumn = nT.ToString();
            sClass = sT.ToString();            
            #endregion 

            // The sidebar repeaters are optional, so each gets a source only when it exists,
            // matching the null checks in OnInit.
            if (ListClaArt != null)
            {
                ListClaArt.DataSource = Business.sArticleList("classic");
            }
            if (ListHotArt != null)
            {
                ListHotArt.DataSource = Business.sArticleList("hot");
            }

            // ShowColumn and ShowClass are each called a second time to read the name. A null
            // result leaves the name empty instead of throwing.
            nName = Business.ShowColumn(nT) == null ? string.Empty : Business.ShowColumn(nT).name.ToString();
            tName = Business.ShowClass(sT, nT) == null ? string.Empty : Business.ShowClass(sT,nT).name.ToString();

            ClassList.DataSource = Business.ListClass(nT);

            rColumn.DataSource = Business.ListColumn();
            // ListNewArticle sets PageNum as an out value, so the clamp below must come after this
            // call.
            ContList.DataSource = Business.ListNewArticle(nT, sT, page, out PageNum);
            
            // A requested page past the end shows as the last page. For example, page 7 with a
            // PageNum of 5 gives 5, and a PageNum of 0 gives 0.
            cPage = (page > PageNum ? PageNum : page);
            sPage = cPage.ToString();
            mPage = PageNum.ToString();

            // This one bind raises every ItemCreated handler, so all data sources have to be set
            // before it.
            this.Page.DataBind();
        }
        /// <summary>
        /// Only Item and AlternatingItem rows are filled. Header, footer and separator rows, and
        /// rows rebuilt with a null DataItem as on postback, stay as the template left them.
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

        protected void ClassList_Created(object sender, System.Web.UI.WebControls.DataListItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Belrevia.Cms.Model.ItemList li = (Belrevia.Cms.Model.ItemList)e.Item.DataItem;
                if (li != null)
                {
                    string temp = string.Empty;
                    BelreviaLabel sName = (BelreviaLabel)e.Item.FindControl("sName");
                    if (sName != null)
                    {
                        // The class whose id equals sT is wrapped in a red font tag to mark it.
                        // Every other class shows as plain text.
                        temp = li.id == sT ? "<font color='#ff3333'>" + li.item.ToString() + "</font>" : li.item.ToString();
                        sName.Text = "<a href='TopicList.aspx?nT=" + li.cid + "&sT=" + li.id + "'>" + temp + "</a>";
                    }
                }
            }
        }
        protected void rColumn_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                // Each column row binds its own nested rClass repeater to that column's classes,
                // so the menu is built one row at a time during the outer bind.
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
                        // The topic goes through CutStr with 54, a wider limit than the sidebars'
                        // 24, and then through TextEnc. The add date follows as yyyy-MM-dd.
                        sTopic.Text = " <a href='TopicRead.aspx?id=" + art.id + "'>" + TextEnc(CutStr(art.topic.ToString(), 54)) + "</a> <small>::" + art.addtime.ToString("yyyy-MM-dd") + "::</small>";
                    }
                    if (sClassic != null)
                    {
                        // The icon path joins the template directory, images/ and the article's
                        // classic value. For example, a classic of 2 gives images/2.gif.
                        sClassic.Text = "<img src='" + TemplateSourceDirectory + "/images/" + art.classic + ".gif'>";
                    }
                }
            }
        }
       


        #region Web 窗体设计器生成的代码
        /// <summary>
        /// Every ItemCreated handler is wired before base.OnInit and before any binding, the sidebars' only when present.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            if (this.ListClaArt != null) this.ListClaArt.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ListClaArt_Created);
            if (this.ListHotArt != null) this.ListHotArt.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ListHotArt_Created);
            // ClassList is a DataList, so it needs a DataListItemEventHandler rather than the
            // repeater handler type.
            this.ClassList.ItemCreated += new System.Web.UI.WebControls.DataListItemEventHandler(this.ClassList_Created);
            this.rColumn.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rColumn_Created);
            this.ContList.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.ContList_Created);
            base.OnInit(e);
        }
        #endregion
    }
}
