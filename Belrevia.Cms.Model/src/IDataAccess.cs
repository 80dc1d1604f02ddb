/*
 * Declares one data-access contract covering remarks, columns, classes, articles, links and the
 * administrator account, which the named implementations fill in. Paged lists take a page number
 * and pass the page count back through an out parameter.
 */
using System.Collections.Generic;
using System.Data;
using Belrevia.Cms.Model;

namespace Belrevia.Cms.IDAL
{
    /// <summary>
    /// 数据访问接口：SQLDAL 与 ACCDAL 各自实现，由 DALFac 按 BelreviaDAL 设置加载
    /// </summary>
    public interface IDataAccess
    {
        int PostRemark(Remark rem,int id);
        void DelRemark(string str);
        int RemarkDel(string str);
        /// <summary>
        /// ListNewArticle, TotalArticleList, SearchArticle, MyLinkList and BehindListRemark follow
        /// the same shape: page number in, PageNum out.
        /// </summary>
        IList<Remark> ListRemark(int page, int id, out int PageNum);
        IList<Remark> BehindListRemark(int page, out int PageNum);
        void DelClass(int id);
        ClassItem ShowClass(int classId, int columnId);
        ClassItem ShowColumn(int columnId);
        IList<ItemList> ListClass(int columnId);
        IList<ItemList> ListColumn();
        ItemList ShowId(int id);
        /// <summary>
        /// OperateClass and OperateColumn take the same three arguments: a type string, an id and a
        /// text.
        /// </summary>
        int OperateClass(string sType, int id, string str);
        int OperateColumn(string sType, int id, string str);
        int PostArticle(Article art);
        IList<Article> ListNewArticle(int columnId, int classId, int page, out int PageNum);
        IList<Article> TotalArticleList(int page, out int PageNum);
        IList<Article> IndexArticle();
        /// <summary>
        /// RssArticle alone returns a DataTable; the other members return model objects, lists of
        /// them, an int or nothing.
        /// </summary>
        DataTable RssArticle();
        int ViewNum(int id);
        Article ShowArticle(int id);
        int DelArticle(string str);
        int UpdateArticle(Article art,int id);
        void DelArt(string sType,int id);
        IList<Article> ArtIdList(string sType,int id);
        IList<Article> SearchArticle(int page, string sStr,out int PageNum);
        IList<Article> sArticleList(string sType);
        IList<MyLink> ShowMyLink();
        IList<MyLink> MyLinkList(int page, out int PageNum);
        MyLink linkid(int id);
        int AddLink(MyLink mylink);
        int UpdateLink(MyLink mylink,int id);
        int DelLink(string str);
        int UserLogin(string userid, string userpwd);
        int UpdateUserInfo(Userinfo user, string Uid);
    }
}
