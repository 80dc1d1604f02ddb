/*
 * Admin page that lists columns with their classes and deletes a column or class chosen by the
 * sType query value. For nDel it deletes the column, then its articles, then its classes. For sDel
 * it deletes the class, then its articles. Later steps run only when the first delete reports a
 * positive count; the cache is then cleared and SetInfo gets a success message. A zero id
 * redirects to ReplyInfo.aspx with an error instead.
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
    public class Category : MainFun
    {
        protected Repeater rColumn;

        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            GetInfo();
            // Bound before any delete, so the list on this response comes from data read before
            // the change.
            rColumn.DataSource = Business.ListColumn();
            rColumn.DataBind();
            if (Request.QueryString["sType"] == "nDel")
            {
                if (id == 0)
                {
                    // Response.Redirect with one argument ends the request, so no delete follows.
                    Response.Redirect("ReplyInfo.aspx?dir=err&info=错误的URL参数！&url=belreviaCategory.aspx");
                }
                else
                {
                    if (Business.OperateColumn("del", id, "") > 0)
                    {
                        // Articles are deleted before classes; DelArt takes "DelB" here and "DelS"
                        // for a single class, each with the same id.
                        Business.DelArt("DelB", id);
                        Business.DelClass(id);
                        ClearCache();
                        SetInfo("系统提示：删除主栏目成功，请稍候...", "belreviaCategory.aspx");
                    }
                }
            }
            // sDel targets one class, and only the articles under it are removed afterwards.
            if (Request.QueryString["sType"] == "sDel")
            {
                if (id == 0)
                {
                    Response.Redirect("ReplyInfo.aspx?dir=err&info=错误的URL参数！&url=belreviaCategory.aspx");
                }
                else
                {
                    if (Business.OperateClass("del", id, "") > 0)
                    {
                        Business.DelArt("DelS", id);
                        ClearCache();
                        SetInfo("系统提示：删除子栏目成功，请稍候...", "belreviaCategory.aspx");
                    }
                }
            }
        }
        protected void rColumn_Created(object sender, RepeaterItemEventArgs e)
        {
            // Only data rows get a nested class repeater; header, footer and separator items carry
            // no data.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater rClass = (Repeater)e.Item.FindControl("rClass");
                ItemList obj = (ItemList)e.Item.DataItem;
                // DataItem is null when items are rebuilt from view state, so nested lists are
                // filled only while binding.
                if (obj != null)
                {
                    rClass.DataSource = Business.ListClass(obj.id);
                    rClass.DataBind();
                }
            }
        }
        protected override void OnInit(EventArgs e)
        {
            // Registered before base.OnInit so it is in place for the DataBind in Page_Load.
            rColumn.ItemCreated += new RepeaterItemEventHandler(rColumn_Created);
            base.OnInit(e);
        }
    }
}
