/*
 * Writes an RSS 2.0 feed of articles as the response body. Page_Load derives the site base url and
 * the build time, sets the XML content type and calls RssContent. RssContent reads a DataTable
 * from Business.RssArticle and appends one item per row, with title, link, shortened description,
 * author and publication date. Text taken from the rows is escaped by RssEnc before it is
 * appended.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using Belrevia.Cms.BLL;
using Belrevia.Cms.Model;
using Belrevia.Cms.Utility;
namespace Belrevia.Cms.Web
{
    public class RssFeed : MainFun
    {
        protected string UrlPath;
        protected string cTime;
        protected DataTable dt;
        protected void Page_Load(object sender, EventArgs e)
        {
            UrlPath = Request.Url.AbsoluteUri.Substring(0, Request.Url.AbsoluteUri.LastIndexOf("/"));
            // "r" is the RFC 1123 pattern that RSS uses for dates, and UtcNow keeps its GMT suffix
            // accurate.
            cTime = System.DateTime.UtcNow.ToString("r");
            Response.AppendHeader("Content-Type", "application/xml");
            RssContent();
        }
        protected void RssContent()
        {
            dt = Business.RssArticle();
            StringBuilder rss = new StringBuilder();
            // Elements are appended with tabs but no line breaks, so the feed comes out as one
            // line.
            rss.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            rss.Append("<rss version=\"2.0\">");
            rss.Append("\t<channel>");
            rss.Append("\t\t<title>" + SysName + " Rss Feed</title>");
            rss.Append("\t\t<link>" + UrlPath + "/Index.aspx</link>");
            rss.Append("\t\t<description>最新文章</description>");
            rss.Append(" \t\t<language>zh-cn</language>");
            rss.Append("\t  \t<copyright>" + SysName + "</copyright>");
            rss.Append("\t\t<lastBuildDate>" + cTime + "</lastBuildDate>");
            // Each row must have Topic, ID, Content, Author and AddTime columns.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                rss.Append(" \t\t<item>");
                rss.Append("\t\t\t<title>" + RssEnc(dt.Rows[i]["Topic"].ToString()) + "</title>");
                rss.Append("\t\t\t<link>" + UrlPath + "/TopicRead.aspx?id=" + dt.Rows[i]["ID"].ToString() + "</link>");
                // CutStr shortens to 70 before escaping, so escaping can lengthen the text again.
                rss.Append("\t\t\t<description>" + RssEnc(CutStr(dt.Rows[i]["Content"].ToString(), 70)) + "</description>");
                rss.Append("\t\t\t<author>" + RssEnc(dt.Rows[i]["Author"].ToString()) + "</author>");
                // AddTime is converted to universal time first, because the "r" pattern labels the
                // value GMT without converting it.
                rss.Append("\t\t\t<pubDate>" + Convert.ToDateTime(dt.Rows[i]["AddTime"]).ToUniversalTime().ToString("r") + "</pubDate>");
                rss.Append("\t\t</item>");
            }
            rss.Append("\t</channel>");
            rss.Append("</rss>");
            // The whole document is built in memory and written in one call.
            Response.Write(rss.ToString());
        }
        protected string RssEnc(string str)
        {
            // A null input gives an empty string.
            if (str == null)
            {
                return "";
            }
            else
            {
                StringBuilder aa = new StringBuilder();
                aa.Append(str);
                // The ampersand is replaced first; if it came later, the &lt; entities would turn
                // into &amp;lt;. Example: a<b&c becomes a&lt;b&amp;c.
                aa.Replace("&", "&amp;");
                aa.Replace("<", "&lt;");
                aa.Replace(">", "&gt;");
                aa.Replace("\"", "&quot;");
                aa.Replace("'", "&apos;");
                return aa.ToString();
            }
        }
    }
}
