/*
 * Public article page with remarks. It rejects a zero id and any id for which Business.ViewNum
 * returns 0. It then loads the article into string fields, binds the column menu and one page of
 * remarks, and handles a posted remark. A remark is accepted only when name, body and code are all
 * present and the code equals the pCode session value. The session value is removed on both match
 * and mismatch, and the outcome is reported through ReplyInfo.aspx.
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
    public class Show : MainFun
    {
        protected Article art;
        protected Repeater rColumn;
        protected Repeater RemarkList;
        protected string sName,cName, sTopic, sContent, sAuthor, sColumn, sClass, sAddTime, sViewNum, sPoster;
        /// <summary>
        /// Each posted field is trimmed and becomes an empty string when missing, which the POST
        /// check below relies on.
        /// </summary>
        protected string UserId
        {
            get { return string.IsNullOrEmpty(Request.Form["Guest"]) ? "":Request.Form["Guest"].Trim(); }
        }
        protected string Content
        {
            get { return string.IsNullOrEmpty(Request.Form["Body"]) ? "" : Request.Form["Body"].Trim(); }
        }
        protected string RndCode
        {
            get { return string.IsNullOrEmpty(Request.Form["Rnd"]) ? "" : Request.Form["Rnd"].Trim(); }
        }
        protected int cPage;
        protected int PageNum;
        private Remark _rem;
        /// <summary>
        /// Refilled from the request on each read; the ip comes from getIp.
        /// </summary>
        protected Remark rem
        {
            get
            {
                if (_rem == null) { _rem = new Remark(); }
                _rem.nickname = UserId;
                _rem.body = Content;
                _rem.ip = getIp();
                return _rem;
            }
        }
        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (id == 0)
            {
                // Server.Transfer ends this request, so nothing below runs.
                Server.Transfer("ReplyInfo.aspx?dir=err&info=错误的URL参数！&url=Index.aspx");
            }
            // A ViewNum result of 0 is treated as no record.
            if (Business.ViewNum(id) == 0)
            {
                Server.Transfer("ReplyInfo.aspx?dir=err&info=没有找到记录！&url=Index.aspx");
            }
            art = Business.ShowArticle(id);
            sName = art.classname.ToString();
            cName = art.columnname.ToString();
            // Only the topic goes through TextEnc; the content and other fields are kept as
            // stored.
            sTopic = TextEnc(art.topic.ToString());
            sContent = art.content.ToString();
            sAuthor = art.author.ToString();
            sColumn = art.columnid.ToString();
            sClass = art.classid.ToString();
            // Date only, in yyyy-MM-dd form; the time of day is dropped.
            sAddTime = art.addtime.ToString("yyyy-MM-dd");
            sViewNum = art.viewnum.ToString();
            sPoster = art.poster.ToString();

            rColumn.DataSource = Business.ListColumn();
            if (cPage < 0) { cPage = 1; }
            // ListRemark takes the remark page and the article id and writes the page count into
            // PageNum.
            RemarkList.DataSource = Business.ListRemark(page,id,out PageNum);
            // Clamps to the last page: page 4 of 3 shows page 3.
            cPage = page > PageNum ? PageNum : page;
            // Binding happens before the POST is handled, so a new remark is not in this
            // response's list.
            this.Page.DataBind();
            // If any of the three fields is empty, the POST is ignored and the page renders as it
            // would for a GET.
            if (Request.RequestType == "POST" && UserId != "" && RndCode != "" && Content != "")
            {
                // A missing session value yields null from the as cast, which never equals the
                // non-empty code.
                if (this.RndCode == (this.Session["pCode"] as string))
                {
                    // Removed before saving, so the same code cannot post a second remark.
                    this.Session.Remove("pCode");
                    if (Business.PostRemark(rem,id) > 0)
                    {
                        Server.Transfer("ReplyInfo.aspx?info=发表评论成功&url=TopicRead.aspx?id=" + id);
                    }
                    else
                    {
                        Server.Transfer("ReplyInfo.aspx?dir=err&info=权限不足？操作失败！&url=Index.aspx");
                    }
                }
                else
                {
                    // Removed on a mismatch too, so every retry needs a fresh code.
                    this.Session.Remove("pCode");
                    Server.Transfer("ReplyInfo.aspx?dir=err&info=验证码填写错误！&url=TopicRead.aspx?id=" + id);
                }
            }
        }
        protected void rColumn_Created(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater rClass = (Repeater)e.Item.FindControl("rClass");
                ItemList obj = (ItemList)e.Item.DataItem;
                // DataItem is null when items are rebuilt from view state, so nested lists are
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
            // Attached before base.OnInit so it fires during the DataBind in Page_Load.
            rColumn.ItemCreated += new RepeaterItemEventHandler(rColumn_Created);
            base.OnInit(e);
        }
    }
}
