/*
 * Drives the administrator pages of the running site over HTTP and judges each job by the markup
 * returned and by what an anonymous visitor sees afterwards. Most tests act through the fixture's
 * shared, already logged-in Admin browser. The login, logout and password tests open their own
 * Browser so that the shared session is not the one being ended or changed. Each test builds its
 * own columns, classes, articles and links under unique names.
 */
using Xunit;

namespace Belrevia.Cms.Tests
{
    /// <summary>The administrator's pages, one test a job.</summary>
    [Collection("site")]
    public class AdminTests
    {
        readonly Site site;
        readonly Browser admin;

        public AdminTests(Site site)
        {
            this.site = site;
            admin = site.Admin;
        }

        [Fact]
        public void LoginOpensTheAdminPages()
        {
            // A separate browser keeps this login away from the shared session; 删除所选 on the
            // article list shows that the admin page was served instead of a redirect to login.
            Browser user = new Browser();
            Assert.Contains("登录成功", user.Login("admin", "admin"));
            Assert.Contains("删除所选", user.Get("belreviaBody.aspx"));
        }

        [Fact]
        public void LogoutEndsTheAdminSession()
        {
            Browser user = new Browser();
            user.Login("admin", "admin");
            Assert.Contains("注销中", user.Get("belreviaLoginOut.aspx"));
            // HttpClient follows the redirect and Browser.Url holds the final address, so once the
            // session is gone the path ends at the login page.
            user.Get("belreviaBody.aspx");
            Assert.EndsWith("/belreviaLogin.aspx", user.Url.AbsolutePath);
        }

        [Fact]
        public void ArticleListDeletesTheChecked()
        {
            string topic = site.Name("删除文章");
            string article = site.AddArticle(site.NewClass(), topic);
            // Posting an article id as TopicID to the list page deletes that checked article, and
            // the reply is the refreshed list.
            string page = admin.Post("belreviaBody.aspx", "TopicID", article);
            Assert.Contains("删除文章成功", page);
            Assert.DoesNotContain(topic, page);
            Assert.Contains("该文章不存在", new Browser().Get("TopicRead.aspx?id=" + article));
        }

        [Fact]
        public void AddArticlePublishesIt()
        {
            string columnName = site.Name("发布栏目"), className = site.Name("发布分类"), topic = site.Name("发布文章");
            string cls = site.AddClass(site.AddColumn(columnName), className);
            // An empty author and a full date-time go in; the article page later shows 佚名 as the
            // author and only the date part. isClassic set to on puts the article among the
            // recommended ones.
            admin.Post("belreviaAddArt.aspx", "sTitle", topic, "sCla", cls, "sAuthor", "", "sTime", "2020-05-06 07:08:09", "isClassic", "on", "s", "<p>新正文</p>");
            string article = admin.Find(admin.Get("belreviaBody.aspx"), "belreviaEditArt.aspx\\?id=(\\d+)\">" + topic + "<");
            string page = new Browser().Get("TopicRead.aspx?id=" + article);
            Assert.Contains(columnName + "</a> &gt; <a href=\"TopicList.aspx?nT=", page);
            Assert.Contains(className + "</a></p>", page);
            Assert.Contains("<h2 id=\"sTopic\">" + topic + "</h2>", page);
            Assert.Contains("作者：佚名 时间：2020-05-06", page);
            Assert.Contains("发布：admin", page);
            Assert.Contains("<p>新正文</p>", page);
            // Splitting at the 推荐文章 heading and searching only the part after it proves the topic
            // sits in the recommended block, not merely in another list.
            Assert.Contains(topic, new Browser().Get("Index.aspx").Split(new[] { "推荐文章" }, 2, System.StringSplitOptions.None)[1]);
        }

        [Fact]
        public void EditArticleChangesIt()
        {
            string article = site.AddArticle(site.NewClass(), site.Name("旧标题"), "<b>旧</b>");
            string form = admin.Get("belreviaEditArt.aspx?id=" + article);
            // The Editor control named s shows the stored HTML encoded, so the tags survive as
            // text for editing.
            Assert.Contains("<textarea name=\"s\" rows=\"20\" cols=\"80\">&lt;b&gt;旧&lt;/b&gt;</textarea>", form);
            string cls = site.NewClass(), topic = site.Name("新标题");
            admin.Post("belreviaEditArt.aspx?id=" + article, "sTitle", topic, "sCla", cls, "sAuthor", "改者", "sTime", "2021-01-02", "s", "新内容");
            string page = new Browser().Get("TopicRead.aspx?id=" + article);
            Assert.Contains("<h2 id=\"sTopic\">" + topic + "</h2>", page);
            Assert.Contains("作者：改者 时间：2021-01-02", page);
            // The breadcrumb link carrying the new class id shows that the article moved to the
            // other class.
            Assert.Contains("&amp;sT=" + cls + "\">", page);
            Assert.Contains(">新内容</div>", page);
        }

        [Fact]
        public void CategoryListDeletesAClassWithItsArticles()
        {
            string columnName = site.Name("分类栏目"), className = site.Name("待删分类");
            string column = site.AddColumn(columnName);
            string cls = site.AddClass(column, className);
            string article = site.AddArticle(cls, site.Name("分类文章"));
            // A GET with sType=sDel deletes a class; the reply relists the tree and still shows
            // the column in bold.
            string page = admin.Get("belreviaCategory.aspx?sType=sDel&id=" + cls);
            Assert.Contains("删除子栏目成功", page);
            Assert.Contains("<b>" + columnName + "</b>", page);
            Assert.DoesNotContain(className, page);
            Assert.Contains("该文章不存在", new Browser().Get("TopicRead.aspx?id=" + article));
        }

        [Fact]
        public void AddColumnAndClassShowInTheMenus()
        {
            string columnName = site.Name("新栏目"), className = site.Name("新分类");
            string column = site.AddColumn(columnName);
            string cls = site.AddClass(column, className);
            string page = new Browser().Get("TopicList.aspx?nT=" + column);
            // Column links in the menu are framed with ≡ marks; class links carry both the column
            // id and the class id.
            Assert.Contains("<a href='TopicList.aspx?nT=" + column + "'>≡ " + columnName + " ≡</a>", page);
            Assert.Contains("<a href='TopicList.aspx?nT=" + column + "&sT=" + cls + "'>" + className + "</a>", page);
        }

        [Fact]
        public void RenameColumnAndClass()
        {
            string column = site.AddColumn(site.Name("原栏目"));
            string cls = site.AddClass(column, site.Name("原分类"));
            // The edit form is filled with the current name; checking only the prefix works
            // because Name appends a counter.
            Assert.Contains("value=\"原栏目", admin.Get("belreviaCategoryEdit.aspx?sType=nT&id=" + column));
            string columnName = site.Name("改栏目"), className = site.Name("改分类");
            admin.Post("belreviaCategoryEdit.aspx?sType=nT&id=" + column, "sName", columnName);
            // sType=nT renames a column and sType=sT renames a class; the second reply lists the
            // tree with both new names.
            string page = admin.Post("belreviaCategoryEdit.aspx?sType=sT&id=" + cls, "sName", className);
            Assert.Contains("子栏目修改成功", page);
            Assert.Contains("<b>" + columnName + "</b>", page);
            Assert.Contains("- " + className + " <a", page);
            Assert.Contains("<h3 id=\"nName\">" + columnName + " " + className + "</h3>", new Browser().Get("TopicList.aspx?nT=" + column + "&sT=" + cls));
        }

        [Fact]
        public void LinkListDeletesTheChecked()
        {
            string name = site.Name("删链接");
            string link = site.AddLink(name);
            string page = admin.Post("belreviaLinkMan.aspx", "TopicID", link);
            Assert.Contains("删除链接成功", page);
            Assert.DoesNotContain(name, page);
            Assert.DoesNotContain(name, new Browser().Get("Index.aspx"));
        }

        [Fact]
        public void AddLinkShowsOnTheHomePage()
        {
            // The apostrophe checks that the home page encodes it as &#39; inside the
            // single-quoted title attribute.
            string name = site.Name("新'链接");
            Assert.Contains("链接添加成功", admin.Post("belreviaLinkAdd.aspx", "sName", name, "sAddress", "http://example.net/", "sPicUrl", "pic.gif"));
            Assert.Contains("<a href='http://example.net/' target='_blank' title='" + name.Replace("'", "&#39;") + "'><img src='pic.gif'", new Browser().Get("Index.aspx"));
        }

        [Fact]
        public void EditLinkChangesIt()
        {
            string link = site.AddLink(site.Name("旧链接"));
            Assert.Contains("value=\"logo.gif\"", admin.Get("belreviaLinkEdit.aspx?id=" + link));
            string name = site.Name("改链接");
            string page = admin.Post("belreviaLinkEdit.aspx?id=" + link, "sName", name, "sAddress", "http://example.com/new", "sPicUrl", "new.gif");
            Assert.Contains("链接编辑成功", page);
            Assert.Contains("belreviaLinkEdit.aspx?id=" + link + "\">" + name + "</a> http://example.com/new", page);
            Assert.Contains("<a href='http://example.com/new' target='_blank' title='" + name + "'><img src='new.gif'", new Browser().Get("Index.aspx"));
        }

        [Fact]
        public void RemarkListDeletesTheChecked()
        {
            string article = site.AddArticle(site.NewClass(), site.Name("评论文章"));
            string body = site.Name("评论内容");
            Browser visitor = new Browser();
            // The header is sent with the remark, yet the listing checked below shows the loopback
            // address rather than this header's value.
            visitor.Headers.Add("X-Forwarded-For", "10.9.8.7");
            visitor.Remark(article, "访客", body);
            string page = admin.Get("belreviaRemarkMan.aspx");
            // Captures the remark id from the checkbox value placed just before the article link,
            // the guest name and the body.
            string remark = admin.Find(page, "value=\"(\\d+)\" /> <a href=\"TopicRead.aspx\\?id=" + article + "\">" + article + "</a> 访客：" + body + " ");
            Assert.Matches(body + " [^<]* 127.0.0.1<br />", page);
            page = admin.Post("belreviaRemarkMan.aspx", "TopicID", remark);
            Assert.Contains("删除评论成功", page);
            Assert.DoesNotContain(body, page);
            Assert.DoesNotContain(body, new Browser().Get("TopicRead.aspx?id=" + article));
        }

        [Fact]
        public void ChangePasswordTakesOver()
        {
            Browser user = new Browser();
            user.Login("admin", "admin");
            user.Post("belreviaUserInfo.aspx", "sPwd", "newpass");
            try
            {
                // A fresh browser using the old password is refused, while the new password logs
                // in.
                Assert.Contains("帐号或者密码错误", new Browser().Login("admin", "admin"));
                Assert.Contains("登录成功", user.Login("admin", "newpass"));
            }
            finally
            {
                // Restoring the password in finally keeps the one other tests log in with, even if
                // an assertion above fails.
                user.Post("belreviaUserInfo.aspx", "sPwd", "admin");
            }
            // The shared Admin session still opens the admin pages after the change and the
            // restore.
            Assert.Contains("删除所选", admin.Get("belreviaBody.aspx"));
        }

        [Fact]
        public void CacheListsAndClearsEntries()
        {
            // A public page view fills the ListColumn and ShowMyLink cache entries, which the
            // cache page then lists.
            new Browser().Get("Index.aspx");
            string page = admin.Get("belreviaCacheMan.aspx");
            Assert.Contains("<b>[ListColumn]</b>", page);
            Assert.Contains("<b>[ShowMyLink]</b>", page);
            // s=Clear with a key removes just that entry; s=ClearAll empties the cache and shows
            // the empty message.
            page = admin.Get("belreviaCacheMan.aspx?s=Clear&key=ListColumn");
            Assert.DoesNotContain("[ListColumn]", page);
            Assert.Contains("<b>[ShowMyLink]</b>", page);
            Assert.Contains("当前网站无缓存", admin.Get("belreviaCacheMan.aspx?s=ClearAll"));
        }
    }
}
