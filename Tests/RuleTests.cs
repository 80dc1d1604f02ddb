/*
 * Checks the rules the jobs rest on: paging bounds, a missing column, remark and login validation,
 * escaping of remark text, the admin cookie check, skin fallback and deletes that cascade. It
 * shares the Site fixture and builds its own uniquely named data.
 */
using System.Net;
using Xunit;

namespace Belrevia.Cms.Tests
{
    /// <summary>The rules and error paths the jobs rest on.</summary>
    [Collection("site")]
    public class RuleTests
    {
        readonly Site site;

        public RuleTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void PagingCountsPagesAndClampsAPagePastTheLast()
        {
            string column = site.AddColumn(site.Name("分页栏目"));
            string cls = site.AddClass(column, site.Name("分页分类"));
            string first = site.Name("分页文章");
            site.AddArticle(cls, first);
            // 21 articles in one class; at 20 per page, as counted below, that makes 2 pages.
            for (int i = 0; i < 20; i++)
                site.AddArticle(cls, site.Name("分页文章"));
            Browser visitor = new Browser();
            string page = visitor.Get("TopicList.aspx?nT=" + column + "&sT=" + cls);
            Assert.Contains("<span id=\"sPage\">1</span>/<span id=\"mPage\">2</span>", page);
            Assert.Equal(20, System.Text.RegularExpressions.Regex.Matches(page, "<div><img").Count);
            // The first article added is not on page 1; it is the single item left for page 2.
            Assert.DoesNotContain(first + "<", page);
            // page=9 lies past the last page and is shown as page 2.
            page = visitor.Get("TopicList.aspx?nT=" + column + "&sT=" + cls + "&page=9");
            Assert.Contains("<span id=\"sPage\">2</span>/<span id=\"mPage\">2</span>", page);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(page, "<div><img"));
            Assert.Contains(first + "<", page);
        }

        [Fact]
        public void MissingColumnGivesAnEmptyListWithEmptyNames()
        {
            // A column id assumed to be unused.
            string page = new Browser().Get("TopicList.aspx?nT=99999");
            // Both names are empty, leaving only the separating space, and the page count is still
            // 1.
            Assert.Contains("<h3 id=\"nName\"> </h3>", page);
            Assert.Contains("<span id=\"sPage\">1</span>/<span id=\"mPage\">1</span>", page);
            Assert.DoesNotContain("<div><img", page);
        }

        [Fact]
        public void RemarkNeedsEveryFieldAndTheCodeAllowsOneTry()
        {
            string article = site.AddArticle(site.NewClass(), site.Name("验证文章"));
            Browser visitor = new Browser();
            // Code() is evaluated before the post, so the code is valid. With an empty Guest, the
            // reply is the article page again and the remark is not stored, as checked below.
            string page = visitor.Post("TopicRead.aspx?id=" + article, "Guest", "", "Body", "空名", "Rnd", visitor.Code());
            Assert.Contains("<h2 id=\"sTopic\">", page);
            // One code is fetched and then used twice: first with a wrong digit appended, then as
            // read. Both are refused, so the wrong try used the code up.
            string code = visitor.Code();
            Assert.Contains("验证码填写错误", visitor.Post("TopicRead.aspx?id=" + article, "Guest", "甲", "Body", "错码", "Rnd", code + "0"));
            Assert.Contains("验证码填写错误", visitor.Post("TopicRead.aspx?id=" + article, "Guest", "甲", "Body", "旧码", "Rnd", code));
            page = visitor.Get("TopicRead.aspx?id=" + article);
            Assert.DoesNotContain("空名", page);
            Assert.DoesNotContain("错码", page);
            Assert.DoesNotContain("旧码", page);
        }

        [Fact]
        public void RemarkTextIsShownEscapedWithItsLineBreaks()
        {
            string article = site.AddArticle(site.NewClass(), site.Name("转义文章"));
            Browser visitor = new Browser();
            // The remark holds markup, a space, a blank line and a single line break.
            visitor.Remark(article, "<i>名</i>", "<b>粗</b> 体\r\n\r\n段\r\n行");
            string page = visitor.Get("TopicRead.aspx?id=" + article);
            Assert.Contains("<b>&lt;i&gt;名&lt;/i&gt;</b>", page);
            // Tags are encoded and the space after the closing tag becomes &nbsp;. The blank line
            // (two CRLF) splits paragraphs, and a single CRLF becomes <br>.
            Assert.Contains("<p>&lt;b&gt;粗&lt;/b&gt;&nbsp;体</p><p>段<br>行</p>", page);
        }

        [Fact]
        public void LoginRefusesSpecialCharactersWrongCodeAndWrongPassword()
        {
            Browser user = new Browser();
            // Login passes a correctly read code, so the refusal here is about the quote in the
            // name.
            Assert.Contains("不允许输入特殊字符", user.Login("ad'min", "admin"));
            // Code(true) reads the login code; appending 0 makes it wrong.
            Assert.Contains("验证码填写错误", user.Post("belreviaLogin.aspx", "u_name", "admin", "u_pwd", "admin", "r_code", user.Code(true) + "0"));
            Assert.Contains("帐号或者密码错误", user.Login("admin", "wrong"));
            // None of these attempts left a session, so an admin page sends the browser to login.
            user.Get("belreviaCategory.aspx");
            Assert.EndsWith("/belreviaLogin.aspx", user.Url.AbsolutePath);
        }

        [Fact]
        public void AdminPagesRedirectToLoginWithoutAValidCookie()
        {
            Browser user = new Browser();
            // A hand-built cookie with a UserID and a fixed UserKey, set without logging in, does
            // not open the admin pages.
            user.Cookies.Add(new Cookie("BelreviaUser", "UserID=admin&UserKey=21232F297A57A5A743894A0E4A801FC4", "/", "127.0.0.1"));
            user.Get("belreviaRemarkMan.aspx");
            Assert.EndsWith("/belreviaLogin.aspx", user.Url.AbsolutePath);
        }

        [Fact]
        public void SkinOutOfRangeFallsBackToTheFirst()
        {
            Browser visitor = new Browser();
            // A skin number past the list, and then a non-number, both fall back to Default.
            visitor.Cookies.Add(new Cookie("BelreviaSkin", "skin=5", "/", "127.0.0.1"));
            Assert.Contains("href=\"/Skin/Default/style.css\"", visitor.Get("Index.aspx"));
            visitor.Cookies.Add(new Cookie("BelreviaSkin", "skin=abc", "/", "127.0.0.1"));
            Assert.Contains("href=\"/Skin/Default/style.css\"", visitor.Get("Index.aspx"));
            // An out-of-range key given to SkinSet is stored as skin=0.
            visitor.Get("SkinSet.aspx?sKey=9");
            Assert.Equal("skin=0", visitor.Cookies.GetCookies(new System.Uri(Site.Root))["BelreviaSkin"].Value);
        }

        [Fact]
        public void DeletingAColumnRemovesItsClassesAndArticles()
        {
            string className = site.Name("随删分类");
            string column = site.AddColumn(site.Name("删除栏目"));
            string article = site.AddArticle(site.AddClass(column, className), site.Name("随删文章"));
            // sType=nDel deletes a column together with its classes and their articles.
            string page = site.Admin.Get("belreviaCategory.aspx?sType=nDel&id=" + column);
            Assert.Contains("删除主栏目成功", page);
            Assert.DoesNotContain(className, page);
            Assert.Contains("该文章不存在", new Browser().Get("TopicRead.aspx?id=" + article));
        }

        [Fact]
        public void DeletingAnArticleRemovesItsRemarks()
        {
            string article = site.AddArticle(site.NewClass(), site.Name("连删文章"));
            string body = site.Name("随文评论");
            new Browser().Remark(article, "访客", body);
            Assert.Contains(body, site.Admin.Get("belreviaRemarkMan.aspx"));
            site.Admin.Post("belreviaBody.aspx", "TopicID", article);
            // Deleting the article through the list also removed its remark.
            Assert.DoesNotContain(body, site.Admin.Get("belreviaRemarkMan.aspx"));
        }
    }
}
