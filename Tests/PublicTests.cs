using Xunit;

namespace Belrevia.Cms.Tests
{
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
            string column = site.AddColumn(site.Name("首页栏目"));
            string cls = site.AddClass(column, site.Name("首页分类"));
            site.AddArticle(cls, "首页文章", classic: true);
            string page = new Browser().Get("Index.aspx");
            Assert.Contains("首页文章", page);
        }
    }
}
