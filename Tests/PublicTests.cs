/*
 * Checks the pages a visitor sees: the home page, column and class lists, reading with view counts
 * and remarks, search, RSS, skins, the code image and the message page. Each test creates its data
 * through the fixture's Admin session and checks fragments of the markup. It then reads with a
 * fresh Browser that carries no login or skin cookie.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Belrevia.Cms.Tests
{
    /// <summary>The visitor's pages, one test a job.</summary>
    [Collection("site")]
    public class PublicTests
    {
        readonly Site site;

        public PublicTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void HomePageShowsColumnsClassesArticlesAndLinks()
        {
            string columnName = site.Name("首页栏目"), className = site.Name("首页分类"), topic = site.Name("首页文章");
            string column = site.AddColumn(columnName);
            string cls = site.AddClass(column, className);
            // classic: true places the article in the recommended side block checked below.
            string article = site.AddArticle(cls, topic, classic: true);
            string link = site.Name("首页链接");
            site.AddLink(link);

            string page = new Browser().Get("Index.aspx");
            Assert.Contains("<a href='TopicList.aspx?nT=" + column + "'>" + columnName + "</a>", page);
            Assert.Contains("<a href='TopicList.aspx?nT=" + column + "&sT=" + cls + "'>" + className + "</a>", page);
            Assert.Contains("<a href='TopicRead.aspx?id=" + article + "'>" + topic + "</a> <small>", page);
            // With no skin cookie, the Default skin's images are used.
            Assert.Contains("<img src='/Skin/Default/images/1.gif'>", page);
            Assert.Contains("<div class=\"side\"><h3>推荐文章</h3><a href='TopicRead.aspx?id=", page);
            // AddLink builds each link's address from its name, so the name shows in the href.
            Assert.Contains("<a href='http://example.org/" + link + "' target='_blank'", page);
        }

        [Fact]
        public void ListByColumnAndByClass()
        {
            string columnName = site.Name("列表栏目"), className = site.Name("甲类");
            string column = site.AddColumn(columnName);
            string first = site.AddClass(column, className);
            string second = site.AddClass(column, site.Name("乙类"));
            string inFirst = site.Name("甲文"), inSecond = site.Name("乙文");
            site.AddArticle(first, inFirst);
            site.AddArticle(second, inSecond);

            string byColumn = new Browser().Get("TopicList.aspx?nT=" + column);
            // With no class chosen, the heading is the column name, a space and an empty class
            // name.
            Assert.Contains("<h3 id=\"nName\">" + columnName + " </h3>", byColumn);
            Assert.Contains(inFirst + "</a> <small>", byColumn);
            Assert.Contains(inSecond + "</a> <small>", byColumn);

            string byClass = new Browser().Get("TopicList.aspx?nT=" + column + "&sT=" + first);
            Assert.Contains("<h3 id=\"nName\">" + columnName + " " + className + "</h3>", byClass);
            // The chosen class is marked by a font colour in the class menu.
            Assert.Contains("<font color='#ff3333'>" + className + "</font>", byClass);
            Assert.Contains(inFirst + "</a> <small>", byClass);
            // The sibling class's article is left out of the class list.
            Assert.DoesNotContain(inSecond + "</a> <small>", byClass);
        }

        [Fact]
        public void ReadArticleCountsViewsAndTakesRemark()
        {
            string article = site.AddArticle(site.NewClass(), site.Name("阅读文章"), "<p>文章正文</p>");
            Browser visitor = new Browser();
            string page = visitor.Get("TopicRead.aspx?id=" + article);
            Assert.Contains("<div class=\"content\"><p>文章正文</p></div>", page);
            // Each GET of the article counts a view, even from the same browser: 1 on the first
            // read, 2 on the second.
            Assert.Equal("1", visitor.Find(page, "<span id=\"sViewNum\">(\\d+)</span>"));
            Assert.Equal("2", visitor.Find(visitor.Get("TopicRead.aspx?id=" + article), "<span id=\"sViewNum\">(\\d+)</span>"));

            // Remark fetches and reads a code image, then posts it with the guest name and body.
            Assert.Contains("发表评论成功", visitor.Remark(article, "读者", "写得好"));
            page = visitor.Get("TopicRead.aspx?id=" + article);
            Assert.Contains("<b>读者</b>", page);
            // The guest name shows in bold and the body in a paragraph.
            Assert.Contains("<p>写得好</p>", page);
        }

        [Fact]
        public void SearchFindsTitles()
        {
            string topic = site.Name("Needle搜索");
            string article = site.AddArticle(site.NewClass(), topic);
            string page = new Browser().Get("Search.aspx?str=needle");
            // The lower-case query matches the title's Needle, and the highlight keeps the title's
            // own case.
            Assert.Contains("<a href='TopicRead.aspx?id=" + article + "'><B style='color:black;background-color:#A7EDFA'>Needle</B>搜索", page);
            Assert.DoesNotContain("TopicRead.aspx", new Browser().Get("Search.aspx?str=" + site.Name("无此")));
        }

        [Fact]
        public void RssFeedParsesWithNamesIntact()
        {
            string topic = site.Name("订阅文章");
            // An author containing & checks escaping: XDocument.Load throws on a bare ampersand,
            // and Value returns the decoded text.
            string article = site.AddArticle(site.NewClass(), topic, author: "甲&乙");
            XDocument feed = XDocument.Load(new MemoryStream(new Browser().Bytes("belreviaRss.aspx")));
            Assert.Equal("Belrevia CMS Rss Feed", feed.Root.Element("channel").Element("title").Value);
            XElement item = feed.Descendants("item").Single(i => i.Element("title").Value == topic);
            // Item links are absolute, built on the site root.
            Assert.Equal(Site.Root + "TopicRead.aspx?id=" + article, item.Element("link").Value);
            Assert.Equal("甲&乙", item.Element("author").Value);
        }

        [Fact]
        public void SkinSetChoosesTheSkin()
        {
            Browser visitor = new Browser();
            // SkinSet stores the choice in a cookie; later pages in the same browser keep the Blue
            // stylesheet until key 0 brings back Default.
            Assert.Contains("href=\"/Skin/Blue/style.css\"", visitor.Get("SkinSet.aspx?sKey=1"));
            Assert.Contains("<a href=\"SkinSet.aspx?sKey=0\">Default</a> <a href=\"SkinSet.aspx?sKey=1\">Blue</a>", visitor.Get("TopicList.aspx?nT=1"));
            Assert.Contains("href=\"/Skin/Blue/style.css\"", visitor.Get("Search.aspx?str=a"));
            Assert.Contains("href=\"/Skin/Default/style.css\"", visitor.Get("SkinSet.aspx?sKey=0"));
        }

        [Fact]
        public void CaptchaImageIsAGifOfTheAskedWidth()
        {
            using (Bitmap image = new Bitmap(new MemoryStream(new Browser().Bytes("RndCode.aspx?n=4&w=44&ftcolor=Black&bgcolor=White&drcolor=Red"))))
            {
                Assert.Equal(44, image.Width);
                // The image is 18 pixels high. A pixel on row 9 with red below 128 must come from
                // the black digits, since the white ground and the red lines both have high red.
                Assert.Equal(18, image.Height);
                Assert.Contains(Enumerable.Range(0, 44).Select(x => image.GetPixel(x, 9)), c => c.R < 128);
            }
        }

        [Fact]
        public void MessagePageShowsInfoAndReturns()
        {
            Browser visitor = new Browser();
            string page = visitor.Get("ReplyInfo.aspx?info=" + System.Uri.EscapeDataString("<完成>") + "&url=Index.aspx");
            // A local url becomes a one-second refresh, and the info text is HTML-encoded before
            // 请稍等 is appended.
            Assert.Contains("<meta http-equiv='refresh' content='1;url=Index.aspx'>", page);
            Assert.Contains("&lt;完成&gt;，请稍等...", page);
            Assert.Contains("<img src='images/loading.gif'>", page);
            // dir=err switches to the error image and shows the text in red.
            page = visitor.Get("ReplyInfo.aspx?dir=err&info=" + System.Uri.EscapeDataString("出错") + "&url=Search.aspx");
            Assert.Contains("<img src='images/err.gif'>", page);
            Assert.Contains("<font color='#FF0000'>出错</font>", page);
            // An absolute outside url is replaced by Index.aspx in the refresh.
            page = visitor.Get("ReplyInfo.aspx?info=x&url=" + System.Uri.EscapeDataString("http://example.com/"));
            Assert.Contains("<meta http-equiv='refresh' content='1;url=Index.aspx'>", page);
        }
    }
}
