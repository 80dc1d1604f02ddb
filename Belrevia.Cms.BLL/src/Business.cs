/*
 * Gives the web layer one static entry point to the data layer for articles, remarks, columns,
 * classes, links and users. Each call goes to a single shared IDataAccess. Some reads go straight
 * through, and paged reads hand back the page count from the data layer in an out parameter. Other
 * reads keep their results in the application cache under a key made of a fixed prefix plus the
 * arguments. A cached entry expires a fixed time after it was inserted, whether or not it is read
 * in the meantime.
 */
using System.Data;
using Belrevia.Cms.Model;
using Belrevia.Cms.IDAL;
using System.Collections.Generic;
using Belrevia.Cms.DALFactory;
using System.Web;


namespace Belrevia.Cms.BLL
{
      /// <summary>
      /// This passes calls through to the data layer. The read methods keep results in
      /// HttpRuntime.Cache, which is shared by all users of the application. The write methods here,
      /// ViewNum aside, never remove those entries, so cached lists and items can lag behind edits
      /// until they expire, after one to three hours.
      /// </summary>
      public class Business
      {

           /// <summary>
           /// Set once, the first time the class is used, and then shared by every request. If
           /// DALFac.Create throws, the runtime raises TypeInitializationException and every method
           /// of this class fails for the life of the application domain.
           /// </summary>
           private static IDataAccess Dal=DALFac.Create();
          // 发表新闻
           public static int PostArticle(Article art)
           {
               return Dal.PostArticle(art);
           }
           //编辑文章
           public static int UpdateArticle(Article art,int id) {
               return Dal.UpdateArticle(art,id);
           }
           //浏览新闻
           public static int ViewNum(int id) {
               // The cached article would keep its old view count, so it is dropped here.
               HttpRuntime.Cache.Remove("ShowArticle" + id.ToString());
               // The cache entry is removed before the data layer runs, so it is dropped even if
               // the update then throws.
               return Dal.ViewNum(id);
           }
           //删除文章
           public static int DelArticle(string str)
           {
               return Dal.DelArticle(str);
           }
           /// <summary>
           /// sType is passed through unchanged, and its meaning is decided by the data layer.
           /// </summary>
           public static IList<Article> ArtIdList(string sType, int id) {
               return Dal.ArtIdList(sType, id);
           }
           //选择删除
           public static void DelArt(string sType, int id) {
               Dal.DelArt(sType, id);
           }
           //列出后台类的文章
           public static IList<Article> sArticleList(string sType) {
               // The key is the prefix joined directly to the argument, so sType "news" gives
               // "sArticleListnews". A null sType throws NullReferenceException before the cache
               // is touched.
               string key="sArticleList"+sType.ToString();
               // The check and the Insert are separate steps. Two requests that both miss can each
               // query the data layer, and the later Insert replaces the earlier one.
               if (HttpRuntime.Cache[key] == null)
               {
                   // The absolute expiry is one hour after insertion. TimeSpan.Zero turns off
                   // sliding expiry, so reading the entry does not extend its life.
                   HttpRuntime.Cache.Insert(key, Dal.sArticleList(sType),null, System.DateTime.Now.AddHours(1), System.TimeSpan.Zero);
                   // The result is read back from the cache and cast with as. A stored object of
                   // another type therefore comes back as null rather than throwing.
                   return HttpRuntime.Cache[key] as IList<Article>;
               }
                else
               {
                   return HttpRuntime.Cache[key] as IList<Article>;
               }
           }
           //列出后台的Article返回分页
           public static IList<Article> TotalArticleList(int page, out int PageNum) {
               // The data layer sets PageNum. This method neither checks nor caches it.
               return Dal.TotalArticleList(page, out PageNum);

           }
           //首页左边新闻列表
           public static IList<Article> IndexArticle() {
               // A single key with no arguments, so every visitor shares one cached list.
               string key = "IndexArticle";
               if (HttpRuntime.Cache[key] == null)
               {
                   HttpRuntime.Cache.Insert(key, Dal.IndexArticle(),null, System.DateTime.Now.AddHours(1), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as IList<Article>;
               }
               else
               {
                   return HttpRuntime.Cache[key] as IList<Article>;
               }

           }
           //Rss
           public static DataTable RssArticle()
           {
               // The cache holds a reference to the DataTable. Every caller gets the same
               // instance, and a change made by one caller is seen by the next until the entry
               // expires.
               string key = "RssArticle";
               if (HttpRuntime.Cache[key] == null)
               {
                   HttpRuntime.Cache.Insert(key, Dal.RssArticle(),null, System.DateTime.Now.AddHours(1), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as DataTable;
               }
               else
               {
                   return HttpRuntime.Cache[key] as DataTable;
               }
           }
           //列出对应栏目下的NewsList
           public static IList<Cms.Model.Article> ListNewArticle(int columnId, int classId, int page, out int PageNum)
           {
               return Dal.ListNewArticle(columnId, classId, page, out PageNum);
           }
           //显示新闻详细
           public static Article ShowArticle(int id) {
                // For id 42 the key is "ShowArticle42", the same string ViewNum removes.
                string key="ShowArticle"+id.ToString();
                if (HttpRuntime.Cache[key] == null)
                {
                    // The cache key depends only on the id. ViewNum drops this entry, so the
                    // next read shows the new count.
                    HttpRuntime.Cache.Insert(key, Dal.ShowArticle(id), null, System.DateTime.Now.AddHours(1), System.TimeSpan.Zero);
                    return HttpRuntime.Cache[key] as Article;
                }
                else
                {
                    return HttpRuntime.Cache[key] as Article;
                }
           }


           //发表留言
           public static int PostRemark(Remark rem,int id) {
               return Dal.PostRemark(rem, id);
           }
           //列出留言
           public static IList<Remark> ListRemark(int page , int id, out int PageNum)
           {
               // Remarks are never cached, so a remark saved by PostRemark shows up in the next
               // listing.
               return Dal.ListRemark(page,id, out PageNum);
           }
           //列出后台留言分页
           public static IList<Remark> BehindListRemark(int page, out int PageNum) {
               return Dal.BehindListRemark(page, out PageNum);
           }
           //删除留言
           public static void DelRemark(string str)
           {
               Dal.DelRemark(str);
           }
           /// <summary>
           /// Takes the same kind of string as DelRemark but returns the data layer's int result.
           /// </summary>
           public static int RemarkDel(string str) {
               return Dal.RemarkDel(str);
           }

           //列出ClassItem
           public static ClassItem ShowClass(int classId, int columnId)
           {
               // The underscore keeps argument pairs apart. Class 1 in column 23 gives
               // "ShowClass1_23" and class 12 in column 3 gives "ShowClass12_3".
               string key="ShowClass"+classId.ToString()+"_"+columnId.ToString();
               if (HttpRuntime.Cache[key] == null)
               {
                   // Cache.Insert throws ArgumentNullException for a null value, so a missing
                   // class returns null before the Insert and is never cached. Each request for a
                   // missing class queries again. On a hit in the database the data layer is
                   // called twice, and the object from the second call is the one stored.
                   if (Dal.ShowClass(classId, columnId) == null)
                   {
                       return null;
                   }
                   HttpRuntime.Cache.Insert(key, Dal.ShowClass(classId, columnId),null, System.DateTime.Now.AddHours(2), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as ClassItem;
               }
               else
               {
                   return HttpRuntime.Cache[key] as ClassItem;
               }
           }
           //列出栏目
           public static ClassItem ShowColumn(int columnId)
           {
               // Same pattern as ShowClass with one argument: column 7 gives "ShowColumn7". A
               // missing column returns null and is not cached.
               string key="ShowColumn"+columnId.ToString();
               if (HttpRuntime.Cache[key] == null)
               {
                   if (Dal.ShowColumn(columnId) == null)
                   {
                       return null;
                   }
                   HttpRuntime.Cache.Insert(key, Dal.ShowColumn(columnId),null, System.DateTime.Now.AddHours(2), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as ClassItem;
               }
               else
               {
                   return HttpRuntime.Cache[key] as ClassItem;
               }
           }

           //列出栏目下的所有类
           public static IList<ItemList> ListClass(int columnId)
           {
               // The entry lasts two hours, like the other column and class reads.
               string key="ListClass"+columnId.ToString();
               if (HttpRuntime.Cache[key] == null)
               {
                   HttpRuntime.Cache.Insert(key, Dal.ListClass(columnId), null, System.DateTime.Now.AddHours(2), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as IList<ItemList>;
               }
               else
               {
                   return HttpRuntime.Cache[key] as IList<ItemList>;
               }
           }

           //栏目类添加删除修改
           public static int OperateClass(string sType, int id, string str)
           {
               return Dal.OperateClass(sType, id, str);
           }

           //删除副栏目类
           public static void DelClass(int id) {
               Dal.DelClass(id);
           }

           //列出栏目
           public static IList<ItemList> ListColumn()
           {
               // One shared key for the full column list.
               string key="ListColumn";
               if (HttpRuntime.Cache[key] == null)
               {
                   HttpRuntime.Cache.Insert(key, Dal.ListColumn(), null, System.DateTime.Now.AddHours(2), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as IList<ItemList>;
               }
               else
               {
                   return HttpRuntime.Cache[key] as IList<ItemList>;
               }
           }

           //查单条栏目记录
           public static ItemList ShowId(int id)
           {
               // This key's prefix differs from ShowColumn's, so the same id is cached separately
               // by each method.
               string key="ShowId"+id.ToString();
               if (HttpRuntime.Cache[key] == null)
               {
                   HttpRuntime.Cache.Insert(key, Dal.ShowId(id), null, System.DateTime.Now.AddHours(2), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as ItemList;
               }
               else
               {
                   return HttpRuntime.Cache[key] as ItemList;
               }
           }


           //栏目添加删除修改
           public static int OperateColumn(string sType, int id, string str)
           {
               return Dal.OperateColumn(sType, id, str);
           }


           //列出友情链接
           public static IList<MyLink> ShowMyLink()
           {
               string key="ShowMyLink";
               if (HttpRuntime.Cache[key] == null)
               {
                   // Links are kept longest, three hours after insertion.
                   HttpRuntime.Cache.Insert(key, Dal.ShowMyLink(), null, System.DateTime.Now.AddHours(3), System.TimeSpan.Zero);
                   return HttpRuntime.Cache[key] as IList<MyLink>;
               }
               else
               {
                   return HttpRuntime.Cache[key] as IList<MyLink>;
               }
           }
           /// <summary>
           /// Paged link listing reads the data layer directly, so it reflects AddLink, UpdateLink
           /// and DelLink at once, while ShowMyLink may not.
           /// </summary>
           public static IList<MyLink> MyLinkList(int page, out int PageNum)
           {
               return Dal.MyLinkList(page, out PageNum);
           }
           //按ID查找Mylink
           public static MyLink linkid(int id)
           {
               // The single-link lookup is not cached either, so an edit form loads current
               // values.
               return Dal.linkid(id);
           }
           //添加链接
           public static int AddLink(MyLink mylink)
           {
               return Dal.AddLink(mylink);
           }
           //修改链接
           public static int UpdateLink(MyLink mylink, int id)
           {
               return Dal.UpdateLink(mylink, id);
           }
           //删除友情链接
           public static int DelLink(string str)
           {
               return Dal.DelLink(str);
           }

           //登陆
           public static int UserLogin(string userid, string userpwd)
           {
               // The login result is never cached. Each attempt reaches the data layer, and its
               // int result is returned unchanged.
               return Dal.UserLogin(userid, userpwd);
           }
           //修改用户信息
           public static int UpdateUserInfo(Userinfo user,string Uid) {
               // Uid identifies which user's record the data layer updates.
               return Dal.UpdateUserInfo(user,Uid);
           }
          //查询
           public static IList<Article> SearchArticle(int page, string sStr, out int PageNum)
           {
               // Search is not cached, since its results depend on a free-text argument as well as
               // the page.
               return Dal.SearchArticle(page, sStr, out PageNum);
           }
      }

}
