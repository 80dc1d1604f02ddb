/*
 * Shows one article with a page of its remarks, and accepts a new remark posted back to the same
 * page. Page_Load transfers to ReplyInfo.aspx when baseID is 0 or ViewNum returns 0 for it.
 * Otherwise it copies the article's fields into protected strings for the markup, binds the column
 * menu and the remarks, and only then looks for a posted remark. A remark is saved only when
 * Guest, Body and Rnd are all non-empty and Rnd matches the session's pCode. The rem property
 * collects those form values into one reused Remark.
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
    public class UserShow : Funs
    {
        protected Belrevia.Cms.Model.Article art;
        protected System.Web.UI.WebControls.Repeater rColumn;
        
        protected System.Web.UI.WebControls.Repeater RemarkList;

        /// <summary>
        /// Copy of baseID, taken after the checks in Page_Load. It is used for the article, the
        /// remarks and the redirect URLs.
        /// </summary>
        int id;
        protected string sName, cName, sID, sTopic, sContent, sAuthor, sColumn, sClass, sAddTime, sViewNum, sPoster, sPage, mPage;
        private int cPage, PageNum;
        /// <summary>
        /// Each form property trims its field and returns an empty string when the field is
        /// missing, so the post check can compare against empty strings instead of null.
        /// </summary>
        protected string UserId
        {
            get
            {
                if (Request.Form["Guest"] != null)
                    return Request.Form["Guest"].Trim();
                else
                    return "";
            }
        }
        protected string Content
        {
            get
            {
                if (Request.Form["Body"] != null)
                    return Request.Form["Body"].Trim();
                else
                    return "";
            }
        }
        protected string RndCode
        {
            get
            {
                if (Request.Form["Rnd"] != null)
                    return Request.Form["Rnd"].Trim();
                else
                    return "";
            }
        }

        /// <summary>
        /// Created once per page instance and then reused. The getter reloads nickname, body and ip
        /// from the current request on every read.
        /// </summary>
        private Belrevia.Cms.Model.Remark _rem;
        protected Belrevia.Cms.Model.Remark rem
        {
            get
            {
                if (_rem == null)
                {
                    _rem = new Belrevia.Cms.Model.Remark();
                }
                _rem.nickname = UserId;
                _rem.body = Content;
                _rem.ip = this.getIp();
                return _rem;
            }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Server.Transfer ends the current request, so a zero baseID or a ViewNum of 0 never
            // reaches ShowArticle below.
            if (baseID == 0)
                this.Server.Transfer("ReplyInfo.aspx?dir=err&info=请不要手工修改地址栏参数！&url=Index.aspx");
            if (Business.ViewNum(baseID) == 0)
                this.Server.Transfer("ReplyInfo.aspx?dir=err&info=该文章不存在，可能刚刚被管理员删除！&url=Index.aspx");

            id = baseID;
            sID = id.ToString();

            art = Business.ShowArticle(id);
            sName = art.classname.ToString();
            cName = art.columnname.ToString();
            sTopic = TextEnc(art.topic.ToString());
            sContent = art.content.ToString();
            sAuthor = art.author.ToString();
            sColumn = art.columnid.ToString();
            sClass = art.classid.ToString();
            sAddTime = art.addtime.ToString("yyyy-MM-dd");
            sViewNum = art.viewnum.ToString();

            sPoster = art.poster.ToString();

            rColumn.DataSource = Business.ListColumn();
            
            // ListRemark sets PageNum for this article's remarks. The current page is then
            // clamped, so page 4 of 3 shows as 3.
            RemarkList.DataSource = Business.ListRemark(page, id, out PageNum);

            cPage = (page > PageNum ? PageNum : page);
            sPage = cPage.ToString();
            mPage = PageNum.ToString();

            this.Page.DataBind();

            // The post is handled after binding. If any field is empty, the request simply renders
            // the article again.
            if (Request.RequestType == "POST" && UserId != "" && this.RndCode != "" && Content != "")
            {
                // The as cast yields null when pCode is absent. Because RndCode is non-empty at
                // this point, the comparison then fails and the error branch runs.
                if (this.RndCode == (Session["pCode"] as string))
                {
                    // pCode is removed here and in the else branch as well, so each session code
                    // can be tried only once.
                    Session.Remove("pCode");
                    // Only a return value of 1 counts as success. Any other value sends the
                    // visitor to the error page.
                    if (Business.PostRemark(rem, id) == 1)
                        this.Server.Transfer("ReplyInfo.aspx?info=发表评论成功&url=TopicRead.aspx?id=" + id);
                    else
                        this.Server.Transfer("ReplyInfo.aspx?dir=err&info=发表评论时发生错误！&url=Index.aspx");
                }
                else
                {
                    Session.Remove("pCode");
                    this.Server.Transfer("ReplyInfo.aspx?dir=err&info=验证码填写错误！&url=TopicRead.aspx?id=" + id);
                }
            }
        }
        protected void rColumn_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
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

        protected void RemarkList_Created(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                Belrevia.Cms.Model.Remark remark = (Belrevia.Cms.Model.Remark)(e.Item.DataItem);
                if (remark != null)
                {
                    BelreviaLabel rName = (BelreviaLabel)(e.Item.FindControl("rName"));
                    BelreviaLabel rBody = (BelreviaLabel)(e.Item.FindControl("rBody"));
                    BelreviaLabel rTime = (BelreviaLabel)(e.Item.FindControl("rTime"));
                    if (rName != null)
                    {
                        // The nickname goes through TextEnc and the body through RemarkEnc before
                        // they reach the labels.
                        rName.Text = TextEnc(remark.nickname.ToString());
                    }
                    if (rBody != null)
                    {
                        rBody.Text = RemarkEnc(remark.body.ToString());
                    }
                    if (rTime != null)
                    {
                        rTime.Text = remark.addtime.ToString();
                    }
                }
            }
        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            this.rColumn.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.rColumn_Created);
            this.RemarkList.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.RemarkList_Created);
            base.OnInit(e);
        }
        #endregion
    }
}
