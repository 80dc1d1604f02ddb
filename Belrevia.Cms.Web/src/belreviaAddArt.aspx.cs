/*
 * Handles the form for publishing a new article. After CheckUser it binds the class picker. On a
 * POST it builds an Article from the posted fields, the editor control and the user cookie, and
 * passes it to Business.PostArticle. A positive return clears the cache and calls SetInfo with a
 * success message and belreviaBody.aspx; any other result leaves the page to render again.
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
    public class AddArt : MainFun
    {
        /// <summary>
        /// The class id comes straight from the sCla field; Convert.ToInt32 gives 0 for a missing
        /// field and throws on non-numeric text.
        /// </summary>
        protected int ArtClass { get { return Convert.ToInt32(Request.Form["sCla"]); } }
        /// <summary>
        /// The column id is not posted; Business.ShowId looks it up from the chosen class id.
        /// </summary>
        protected int ArtColumn { get { return Business.ShowId(Convert.ToInt32(Request.Form["sCla"])).id; } }
        /// <summary>
        /// A missing or empty author falls back to a fixed default name; otherwise the text is
        /// trimmed.
        /// </summary>
        protected string ArtAuthor { get { return string.IsNullOrEmpty(Request.Form["sAuthor"])?"佚名":Request.Form["sAuthor"].Trim(); } }
        protected string ArtTitle{ get{return string.IsNullOrEmpty(Request.Form["sTitle"])?"":Request.Form["sTitle"].Trim();}}
        /// <summary>
        /// A checkbox field is only posted when ticked, so its presence maps to 1 and its absence
        /// to 0.
        /// </summary>
        protected int ArtClassic {get { return string.IsNullOrEmpty(Request.Form["isClassic"])?0:1; }}
        /// <summary>
        /// An empty date means the current server time; any other text must parse as a DateTime, or
        /// Convert throws FormatException.
        /// </summary>
        protected DateTime ArtTime{get { return string.IsNullOrEmpty(Request.Form["sTime"])?System.DateTime.Now:Convert.ToDateTime(Request.Form["sTime"].Trim());}}
        protected string ArtContent { get { return s.Value.ToString().Trim(); } }
        /// <summary>
        /// The poster is the url-decoded UserID value of the BelreviaUser cookie.
        /// </summary>
        protected string ArtPoster { get { return Server.UrlDecode(Request.Cookies["BelreviaUser"].Values["UserID"]); } }
        protected Repeater sList;
        protected Belrevia.Cms.Edit.Editor s;
        private Article _art;
        /// <summary>
        /// Every read refills the one cached Article from the current request, so it always holds
        /// the posted values.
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
                _art.poster = ArtPoster;
                return _art;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            CheckUser();
            // Re-resolves the editor control by its id before ArtContent reads s.Value.
            s = (Belrevia.Cms.Edit.Editor)this.FindControl("s");
            sList.DataSource = Business.ListClass(0);
            sList.DataBind();
            if (Request.RequestType == "POST")
            {
                // Only a positive count from PostArticle is treated as success.
                if (Business.PostArticle(art) > 0)
                {
                    ClearCache();
                    SetInfo("系统提示：发布成功，请稍候...", "belreviaBody.aspx");
                }
            }
        }
    }
}
