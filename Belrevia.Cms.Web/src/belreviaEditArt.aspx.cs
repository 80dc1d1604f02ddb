/*
 * Edits an existing article identified by id. Page_Load loads the stored article and fills the
 * fields used to redisplay it: the editor content, a preselected option for its class, an encoded
 * title, the author, the time and a classic checkbox. The class picker is bound first. Its
 * ItemCreated handler emits an option for every other class, so the current class appears only
 * once. On a POST, an Article built from the posted fields goes to Business.UpdateArticle. A
 * positive result clears the cache and calls SetInfo.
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
    public class EditArt : MainFun
    {
        /// <summary>
        /// The stored article used to prefill the form; it is loaded after the class picker has
        /// been bound.
        /// </summary>
        protected Article iart;
        protected Repeater sList;
        /// <summary>
        /// Same parsing as the add page: sCla holds the class id, and the column is looked up from
        /// it.
        /// </summary>
        protected int ArtClass { get { return Convert.ToInt32(Request.Form["sCla"]); } }
        protected int ArtColumn { get { return Business.ShowId(Convert.ToInt32(Request.Form["sCla"])).id; } }
        protected string ArtAuthor { get { return string.IsNullOrEmpty(Request.Form["sAuthor"])?"佚名":Request.Form["sAuthor"].Trim(); } }
        protected string ArtTitle{ get{return string.IsNullOrEmpty(Request.Form["sTitle"])?"":Request.Form["sTitle"].Trim();}}
        protected int ArtClassic {get { return string.IsNullOrEmpty(Request.Form["isClassic"])?0:1; }}
        protected DateTime ArtTime
        {
            get { return string.IsNullOrEmpty(Request.Form["sTime"])?System.DateTime.Now:Convert.ToDateTime(Request.Form["sTime"].Trim()); }
        }
        /// <summary>
        /// Content is read from the posted field named s, not from the editor control's Value.
        /// </summary>
        protected string ArtContent { get { return Request.Form["s"].Trim(); } }
        protected string csID;
        protected string claname;
        protected string sTopic;
        protected string sTime;
        protected string sAuthor;
        protected Belrevia.Cms.Edit.Editor s;
        private Article _art;
        /// <summary>
        /// Only these seven fields are set from the form; the poster is not filled here.
        /// </summary>
        protected Article art
        {
            get
            {
                if (_art == null) { _art = new Article(); }
                _art.columnid = ArtColumn;
                _art.classid = ArtClass;
                _art.author = ArtAuthor;
                _art.topic = ArtTitle;
                _art.classic = ArtClassic;
                _art.addtime = ArtTime;
                _art.content = ArtContent;
                return _art;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            if (id == 0)
            {
                Response.Redirect("ReplyInfo.aspx?dir=err&info=错误的URL参数！&url=belreviaBody.aspx");
            }
            // Binding here fires sList_Created for each class before iart is loaded, which is why
            // the handler looks the article up itself.
            sList.DataSource = Business.ListClass(0);
            sList.DataBind();
            // Editor content is set on every request, POSTs included, before the update runs.
            s.Value = Business.ShowArticle(id).content.ToString();
            iart = Business.ShowArticle(id);
            // The current class becomes the selected option, and sList_Created leaves it out so it
            // is not listed twice.
            claname = "<option value='" + iart.classid + "' selected='selected'>" + iart.classname + "</option>";
            sTopic = InputEnc(iart.topic.ToString());
            sAuthor = iart.author.ToString();
            sTime = iart.addtime.ToString();
            // A classic value of 1 renders a checked box; any other value renders an unchecked
            // one.
            if (iart.classic == 1)
            {
                csID = "<input type='checkbox' name='isClassic' checked style='width:16px;height:16px'>"; 
            }
            else
            {
                csID = "<input type='checkbox' name='isClassic' style='width:16px;height:16px'>";
            }
            if (Request.RequestType == "POST")
            {
                // The update uses art, built from the posted fields, not iart.
                if (Business.UpdateArticle(art, id) > 0)
                {
                    ClearCache();
                    SetInfo("系统提示：修改成功，请稍候...", "belreviaBody.aspx");
                }
            }
        }
        protected void sList_Created(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ItemList obj = (ItemList)e.Item.DataItem;
                Label sName = (Label)e.Item.FindControl("sName");
                // Example: with classes 3, 4 and 5 and the article in class 4, labels get options
                // for 3 and 5, while 4 comes from claname. Each item calls ShowArticle again.
                if (Business.ShowArticle(id).classid != obj.id)
                {
                    sName.Text = "<option value='" + obj.id + "'>" + obj.item + "</option>";
                }
            }
        }
        protected override void OnInit(EventArgs e)
        {
            // Attached before base.OnInit so it fires during the bind in Page_Load.
            sList.ItemCreated += new RepeaterItemEventHandler(sList_Created);
            base.OnInit(e);
        }
    }
}
