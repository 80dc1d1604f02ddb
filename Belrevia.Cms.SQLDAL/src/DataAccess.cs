/*
 * Gives the CMS its SQL Server storage for remarks, categories (the BelreviaClass and
 * BelreviaColumn tables), articles, links and user records, and works only through stored
 * procedures. Every method opens its own connection from DbHelper.SQLLink() in a using block and
 * builds one stored-procedure command on it, so the class holds no state between calls. Most reads
 * and writes go through OperateExec, where the integer @SetExec chooses the kind of operation and
 * @tbName, @strFields and @strWhere carry the table, the column text and the clause text. Paged
 * lists go through ShowPage and return the total page count in an out parameter. Bulk deletes
 * first pass the caller's comma-separated ID string through IdList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using Belrevia.Cms.Model;
using Belrevia.Cms.DBUtility;
using Belrevia.Cms.IDAL;
namespace Belrevia.Cms.SQLDAL
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls; callers reach it through
    /// IDataAccess.
    /// </summary>
    public class DataAccess : IDataAccess
    {
        #region Remark
        #region  增
        /// <summary>
        /// 发表评论
        /// </summary>
        /// <param name="rem"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int PostRemark(Remark rem,int id)
        {
            // The using block disposes the connection, which also closes it, even when
            // ExecuteNonQuery throws.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "InsertRem";
                // id goes in as the remark's ArtID and is not checked against the article table
                // here.
                cmd.Parameters.AddWithValue("@ArtID",id);
                cmd.Parameters.AddWithValue("@NickName",rem.nickname);
                cmd.Parameters.AddWithValue("@Content",rem.body);
                cmd.Parameters.AddWithValue("@IpAddress",rem.ip);
                conn.Open();
                // Returns the affected-row count from ExecuteNonQuery; this is -1 if the procedure
                // turns off row counting.
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region 删
        /// <summary>
        /// 删除评论
        /// </summary>
        /// <param name="str">通过文章删除评论</param>
        public void DelRemark(string str)
        {
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                // SetExec 4 is passed with a single column name in @strFields and a bare comma
                // list in @strWhere, with no WHERE keyword. DelArticle, RemarkDel and DelLink use
                // the same shape.
                cmd.Parameters.AddWithValue("@SetExec",4);
                cmd.Parameters.AddWithValue("@tbName","BelreviaRemark");
                cmd.Parameters.AddWithValue("@strFields","ArtID");
                // IdList keeps only integers, so an input of "12, 15" reaches the procedure as
                // "12,15", and a non-numeric entry throws before the connection opens.
                cmd.Parameters.AddWithValue("@strWhere",IdList(str));
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 删除评论 通过ID 方便单个删除
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public int RemarkDel(string str)
        {
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec", 4);
                cmd.Parameters.AddWithValue("@tbName", "BelreviaRemark");
                // This call differs from DelRemark only in pairing the list with the ID column
                // instead of ArtID, so its numbers are remark IDs rather than article IDs.
                cmd.Parameters.AddWithValue("@strFields", "ID");
                cmd.Parameters.AddWithValue("@strWhere", IdList(str));
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region 
        /// <summary>
        /// 前台评论列表
        /// </summary>
        /// <param name="page">第几页</param>
        /// <param name="PageNum">总页数输出</param>
        /// <param name="id">文章id</param>
        /// <returns></returns>
        public IList<Remark> ListRemark(int page, int id, out int PageNum)
        {
            // Returns one page of 10 remarks for a single article, plus the page count through
            // PageNum.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ShowPage";
                cmd.Parameters.AddWithValue("@tbName", "BelreviaRemark");
                cmd.Parameters.AddWithValue("@strFields", "ID,NickName,Content,AddTime");
                cmd.Parameters.AddWithValue("@OrderFields", "ID");
                // For ShowPage the condition carries no WHERE keyword, unlike the OperateExec
                // calls below. id is an int, so only digits and an optional minus sign end up in
                // the text.
                cmd.Parameters.AddWithValue("@strWhere","ArtID=" + id);
                cmd.Parameters.AddWithValue("@page",page);
                cmd.Parameters.AddWithValue("@PageSize",10);
                // The output parameter is added before execution, and ShowPage sets it to the
                // total number of pages.
                SqlParameter PageNums = cmd.Parameters.AddWithValue("@PageNum",SqlDbType.Int);
                PageNums.Direction = ParameterDirection.Output;
                conn.Open();
                IList<Remark> list = new List<Remark>();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Remark rem = new Remark();
                        // The reader works by position, so indexes 1 to 3 must follow the order of
                        // @strFields: NickName, Content, AddTime. Index 0 (ID) is not copied. A
                        // NULL in any of these columns makes GetString or GetDateTime throw.
                        rem.nickname = reader.GetString(1);
                        rem.body = reader.GetString(2);
                        rem.addtime = reader.GetDateTime(3);
                        list.Add(rem);
                    }
                }
                // Output parameters are only filled once the data reader has been closed, which is
                // why this runs after the reader's using block and not inside the loop.
                PageNum = Convert.ToInt32(PageNums.Value);
                return list;
            }
        }
        /// <summary>
        /// 后台评论列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="PageNum"></param>
        /// <returns></returns>
        public IList<Remark> BehindListRemark(int page, out int PageNum)
        {
            // The back-end list has no @strWhere, so it pages over remarks for every article, 20
            // per page, and copies all six selected columns.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ShowPage";
                cmd.Parameters.AddWithValue("@tbName", "BelreviaRemark");
                // The ordinals 0 to 5 read below depend on this exact column order; a change here
                // needs the same change in the reader loop.
                cmd.Parameters.AddWithValue("@strFields", "ID,ArtID,NickName,Content,AddTime,IpAddress");
                cmd.Parameters.AddWithValue("@OrderFields", "ID");
                cmd.Parameters.AddWithValue("@page", page);
                cmd.Parameters.AddWithValue("@PageSize", 20);
                SqlParameter PageNums = cmd.Parameters.AddWithValue("@PageNum", SqlDbType.Int);
                PageNums.Direction = ParameterDirection.Output;
                conn.Open();
                IList<Remark> list = new List<Remark>();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Remark rem = new Remark();
                        rem.id = reader.GetInt32(0);
                        rem.artid = reader.GetInt32(1);
                        rem.nickname = reader.GetString(2);
                        rem.body = reader.GetString(3);
                        rem.addtime = reader.GetDateTime(4);
                        rem.ip = reader.GetString(5);
                        list.Add(rem);
                    }
                }
                // As in ListRemark, this is read after the reader is disposed so that the output
                // value is there.
                PageNum = Convert.ToInt32(PageNums.Value);
                return list;
            }
        }
        #endregion
        #endregion
        #region Class
        #region  删
        /// <summary>
        /// 删除分类
        /// </summary>
        /// <param name="id"></param>
        public void DelClass(int id)
        {
            // Removes the BelreviaClass rows whose ColumnID equals id. Articles in those classes
            // are handled separately by DelArt.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",3);
                cmd.Parameters.AddWithValue("@tbName","BelreviaClass");
                // With SetExec 3 only a table and a full WHERE clause are sent, with no
                // @strFields.
                cmd.Parameters.AddWithValue("@strWhere","WHERE ColumnID=" + id);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        #endregion
        #region 
        /// <summary>
        /// 获取文章栏目和文章里目名称
        /// </summary>
        /// <param name="classId"></param>
        /// <param name="columnId"></param>
        /// <returns></returns>
        public ClassItem ShowClass(int classId, int columnId)
        {
            // Stays null unless a row matches, so callers must check for null.
            ClassItem el = null;
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaClass");
                cmd.Parameters.AddWithValue("@strFields","ID,ClassName");
                // A columnId of 0 means "any column": only the class ID is matched. Any other
                // value also requires the class to belong to that column, so ShowClass(5, 2) finds
                // nothing if class 5 sits under column 3.
                if (columnId == 0)
                {
                    cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + classId);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + classId + " AND ColumnID=" + columnId);
                }
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row is used even if the condition matched more than one.
                    if (reader.Read())
                    {
                        el = new ClassItem();
                        el.id = reader.GetInt32(0);
                        el.name = reader.GetString(1);
                    }
                }
            }
            // Returned after the connection is disposed. The ClassItem is a plain object already
            // filled from the reader.
            return el;
        }
        /// <summary>
        /// 获取文章栏目名称
        /// </summary>
        /// <param name="columnId"></param>
        /// <returns></returns>
        public ClassItem ShowColumn(int columnId)
        {
            // Returns null when no column has this ID; otherwise only name is set, because only
            // ColumnName is selected.
            ClassItem el = null;
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec", 1);
                cmd.Parameters.AddWithValue("@tbName", "BelreviaColumn");
                cmd.Parameters.AddWithValue("@strFields", "ColumnName");
                cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + columnId);
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        el = new ClassItem();
                        el.name = reader.GetString(0);
                    }
                }
            }
            return el;
        }
        /// <summary>
        /// 显示文章分类
        /// </summary>
        /// <param name="columnId"></param>
        /// <returns></returns>
        public IList<ItemList> ListClass(int columnId)
        {
            // Returns an empty list, never null, when nothing matches.
            IList<ItemList> list = new List<ItemList>();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaClass");
                cmd.Parameters.AddWithValue("@strFields","ID,ColumnID,ClassName");
                // An empty @strWhere for columnId 0 lists the classes of all columns; otherwise
                // only those under the given column.
                if (columnId == 0)
                {
                    cmd.Parameters.AddWithValue("@strWhere", "");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@strWhere", "WHERE ColumnID=" + columnId);
                }
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The three-argument ItemList form takes ID, ColumnID and ClassName in the
                        // order of @strFields.
                        ItemList it = new ItemList(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2));
                        list.Add(it);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 显示栏目，二级栏目
        /// </summary>
        /// <returns></returns>
        public IList<ItemList> ListColumn()
        {
            // No @strWhere is sent, so every row of BelreviaColumn is listed, and each ItemList
            // gets only an ID and a name.
            IList<ItemList> list = new List<ItemList>();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaColumn");
                cmd.Parameters.AddWithValue("@strFields","ID,ColumnName");
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ItemList it = new ItemList(reader.GetInt32(0), reader.GetString(1));
                        list.Add(it);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 选择对应的栏目
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ItemList ShowId(int id)
        {
            // Created up front, so a missing class returns an ItemList with a default id instead
            // of null.
            ItemList itl = new ItemList();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec", 1);
                cmd.Parameters.AddWithValue("@tbName", "BelreviaClass");
                cmd.Parameters.AddWithValue("@strFields", "ColumnID");
                cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + id);
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // id here holds the class's ColumnID, not the class ID that was passed in.
                        // So ShowId(7) returns the column that class 7 belongs to.
                        itl.id = reader.GetInt32(0);
                    }
                }
            }
            return itl;
        }
        /// <summary>
        /// 增删改分类
        /// </summary>
        /// <param name="sType"></param>
        /// <param name="id"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public int OperateClass(string sType, int id, string str)
        {
            // sType "add" inserts, "update" renames and "del" removes one class by its ID. id
            // means the parent column for "add" and the class itself for the other two.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                // Any other sType leaves CommandText unset, and ExecuteNonQuery then throws
                // InvalidOperationException instead of returning a count.
                switch (sType)
                {
                    case "add":
                        cmd.CommandText = "InsertClass";
                        cmd.Parameters.AddWithValue("@ColumnID",id);
                        cmd.Parameters.AddWithValue("@ClassName",str);
                        break;
                    case "update":
                        cmd.CommandText = "OperateExec";
                        cmd.Parameters.AddWithValue("@SetExec",2);
                        cmd.Parameters.AddWithValue("@tbName","BelreviaClass");
                        // str is put into the SET text as a quoted literal, so single quotes are
                        // doubled to keep it inside the quotes: "Tom's" becomes
                        // ClassName='Tom''s'. A null str throws NullReferenceException here.
                        cmd.Parameters.AddWithValue("@strFields","ClassName='" + str.Replace("'","''") + "'");
                        cmd.Parameters.AddWithValue("@strWhere","WHERE ID=" + id);
                        break;
                    case "del":                     
                        cmd.CommandText = "OperateExec";
                        cmd.Parameters.AddWithValue("@SetExec",3);
                        cmd.Parameters.AddWithValue("@tbName","BelreviaClass");
                        cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + id);
                        break;
                    default:
                        break;                   
                }
                conn.Open();
                return cmd.ExecuteNonQuery();
            }         
        }
        /// <summary>
        /// 增删改栏目
        /// </summary>
        /// <param name="sType"></param>
        /// <param name="id"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public int OperateColumn(string sType, int id, string str)
        {
            // Uses the same three-way dispatch as OperateClass, but on BelreviaColumn, and "add"
            // needs only the name. Deleting a column here does not touch its classes or articles;
            // DelClass and DelArt do that.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                switch (sType)
                {
                    // Insert goes through its own procedure with a real parameter, so no quote
                    // doubling is needed on this path.
                    case "add":
                        cmd.CommandText = "InsertColumn";
                        cmd.Parameters.AddWithValue("@ColumnName", str);
                        break;
                    case "update":
                        cmd.CommandText = "OperateExec";
                        cmd.Parameters.AddWithValue("@SetExec", 2);
                        cmd.Parameters.AddWithValue("@tbName", "BelreviaColumn");
                        // Doubling quotes plays the same role as in OperateClass: O'Brien becomes
                        // ColumnName='O''Brien'.
                        cmd.Parameters.AddWithValue("@strFields", "ColumnName='" + str.Replace("'","''") + "'");
                        cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + id);
                        break;
                    case "del":
                        cmd.CommandText = "OperateExec";
                        cmd.Parameters.AddWithValue("@SetExec", 3);
                        cmd.Parameters.AddWithValue("@tbName", "BelreviaColumn");
                        cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + id);
                        break;
                    default:
                        break;
                }
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #endregion
        #region Article
        #region  增
        /// <summary>
        /// 添加文章
        /// </summary>
        /// <param name="art"></param>
        /// <returns></returns>
        public int PostArticle(Article art)
        {
            // Returns the affected-row count from InsertArt. ViewNum is not passed, so its
            // starting value is left to the database.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "InsertArt";
                cmd.Parameters.AddWithValue("@Topic", art.topic);
                // The date goes as text in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss), so
                // fractions of a second are dropped and no time-zone offset is sent.
                cmd.Parameters.AddWithValue("@Time", art.addtime.ToString("s"));
                cmd.Parameters.AddWithValue("@Content", art.content);
                cmd.Parameters.AddWithValue("@Author", art.author);
                cmd.Parameters.AddWithValue("@ColumnId", art.columnid);
                cmd.Parameters.AddWithValue("@ClassId", art.classid);
                cmd.Parameters.AddWithValue("@Poster", art.poster);
                cmd.Parameters.AddWithValue("@Classic", art.classic);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region 查
        /// <summary>
        /// 列出20条最新的数据
        /// </summary>
        /// <param name="columnId"></param>
        /// <param name="classId">0表示是栏目 否则是分类</param>
        /// <param name="page">第几页</param>
        /// <param name="PageNum">总页数</param>
        /// <returns></returns>
        public IList<Article> ListNewArticle(int columnId, int classId, int page, out int PageNum)
        {
            
            // Pages the articles of one column, 20 per page, ordered by AddTime, and returns the
            // page count through PageNum.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ShowPage";
                // A classId of 0 filters by column alone. A non-zero classId also requires
                // ClassID, so (3, 0) covers the whole column while (3, 8) covers class 8 within
                // it.
                if (classId == 0)
                {
                    cmd.Parameters.AddWithValue("@strWhere","ColumnID=" + columnId);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@strWhere","ColumnID=" + columnId +" AND ClassID=" + classId);
                }
                cmd.Parameters.AddWithValue("@tbName", "BelreviaArticle");
                cmd.Parameters.AddWithValue("@strFields", "ID,Topic,Author,AddTime,ViewNum,Poster,Classic");
                // Sorting is on AddTime; ShowPage decides the direction and the way pages are cut.
                cmd.Parameters.AddWithValue("@OrderFields","AddTime");
                cmd.Parameters.AddWithValue("@page", page);
                cmd.Parameters.AddWithValue("@PageSize", 20);
                SqlParameter Pages = cmd.Parameters.AddWithValue("@PageNum", SqlDbType.Int);
                Pages.Direction = ParameterDirection.Output;
                conn.Open();
                IList<Article> list = new List<Article>();
                // Each row fills seven Article fields by ordinal, matching the @strFields order;
                // content is not selected, so it stays unset in list results.
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Article art = new Article();
                        art.id = reader.GetInt32(0);
                        art.topic = reader.GetString(1);
                        art.author = reader.GetString(2);
                        art.addtime = reader.GetDateTime(3);
                        art.viewnum = reader.GetInt32(4);
                        art.poster = reader.GetString(5);
                        art.classic = reader.GetInt32(6);
                        list.Add(art);
                    }
                }
                // Read only after the reader is disposed, because SQL Server output parameters
                // arrive after the result set has been consumed.
                PageNum = Convert.ToInt32(Pages.Value);
                return list;
            }
        }
        /// <summary>
        /// 总文章列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="PageNum"></param>
        /// <returns></returns>
        public IList<Article> TotalArticleList(int page, out int PageNum)
        {
            // Same columns, ordering and page size as ListNewArticle, but with no @strWhere, so
            // every article is paged.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ShowPage";
                cmd.Parameters.AddWithValue("@tbName", "BelreviaArticle");
                cmd.Parameters.AddWithValue("@strFields", "ID,Topic,Author,AddTime,ViewNum,Poster,Classic");
                cmd.Parameters.AddWithValue("@OrderFields", "AddTime");
                cmd.Parameters.AddWithValue("@page", page);
                cmd.Parameters.AddWithValue("@PageSize", 20);
                SqlParameter Pages = cmd.Parameters.AddWithValue("@PageNum", SqlDbType.Int);
                Pages.Direction = ParameterDirection.Output;
                conn.Open();
                IList<Article> list = new List<Article>();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Article art = new Article();
                        art.id = reader.GetInt32(0);
                        art.topic = reader.GetString(1);
                        art.author = reader.GetString(2);
                        art.addtime = reader.GetDateTime(3);
                        art.viewnum = reader.GetInt32(4);
                        art.poster = reader.GetString(5);
                        art.classic = reader.GetInt32(6);
                        list.Add(art);
                    }
                }
                PageNum = Convert.ToInt32(Pages.Value);
                return list;
            }
        }
        /// <summary>
        /// 首页列表
        /// </summary>
        /// <returns></returns>
        public IList<Article> IndexArticle()
        {
            // Returns at most 20 articles, because TOP 20 is placed at the front of the field
            // list.
            IList<Article> list = new List<Article>();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaArticle");
                // Sends TOP as part of @strFields, which means the procedure puts this text
                // straight after SELECT.
                cmd.Parameters.AddWithValue("@strFields","TOP 20 ID,Topic,AddTime,Classic");
                // Here @strWhere holds an ORDER BY clause with no WHERE at all, which puts the
                // newest articles first.
                cmd.Parameters.AddWithValue("@strWhere","ORDER BY AddTime DESC");
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Article art = new Article();
                        art.id = reader.GetInt32(0);
                        art.topic = reader.GetString(1);
                        art.addtime = reader.GetDateTime(2);
                        art.classic = reader.GetInt32(3);
                        list.Add(art);
                    }
                }
                return list;
            }
        }
        /// <summary>
        /// Rss输出
        /// </summary>
        /// <returns></returns>
        public DataTable RssArticle()
        {
            // Loaded by SqlDataAdapter, so the caller gets the selected column names (ID, Topic,
            // AddTime, Content, Author) as DataTable columns.
            DataTable dt = new DataTable();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlDataAdapter sda = new SqlDataAdapter("OperateExec",conn);
                sda.SelectCommand.CommandType = CommandType.StoredProcedure;
                sda.SelectCommand.Parameters.AddWithValue("@SetExec",1);
                sda.SelectCommand.Parameters.AddWithValue("@tbName","BelreviaArticle");
                sda.SelectCommand.Parameters.AddWithValue("@strFields","TOP 20 ID,Topic,AddTime,Content,Author");
                sda.SelectCommand.Parameters.AddWithValue("@strWhere", "ORDER BY AddTime DESC");
                // Fill opens the closed connection itself and closes it again, which is why there
                // is no conn.Open() here.
                sda.Fill(dt);                          
            }
            return dt;
        }
        /// <summary>
        /// 查看计数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int ViewNum(int id)
        {
            // Returns 1 when ArtExec with SetExec 2 yields at least one row, and 0 when it yields
            // none.
            int i = 0;
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ArtExec";
                cmd.Parameters.AddWithValue("@SetExec",2);
                cmd.Parameters.AddWithValue("@id",id);
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the presence of a first row is tested; the row's values are not read.
                    if (reader.Read())
                    i = 1;
                }
            }
            return i;
        }
        /// <summary>
        /// 显示单篇文章
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Article ShowArticle(int id)
        {
            // Always returns an Article. If no row comes back its fields keep their defaults, so
            // an empty topic is how callers can tell the article was not found.
            Article art = new Article();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ArtExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@id",id);
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // ArtExec SetExec 1 returns a joined row. Ordinals 0 and 1 are the class and
                    // column names, and the rest are article fields, with ClassID at 6 and AddTime
                    // at 7.
                    if (reader.Read())
                    {
                        art.classname = reader.GetString(0);
                        art.columnname = reader.GetString(1);
                        art.topic = reader.GetString(2);
                        art.content = reader.GetString(3);
                        art.author = reader.GetString(4);
                        art.columnid = reader.GetInt32(5);
                        art.classid = reader.GetInt32(6);
                        art.addtime = reader.GetDateTime(7);
                        art.viewnum = reader.GetInt32(8);
                        art.poster = reader.GetString(9);
                        art.classic = reader.GetInt32(10);
                    }
                }
            }
            return art;
        }
        #endregion
        #region 删
        /// <summary>
        /// 删除对应ID文章
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public int DelArticle(string str)
        {
            // Deletes the articles whose IDs appear in the comma list. The row count from
            // ExecuteNonQuery is returned; remarks for those articles are not removed here.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",4);
                cmd.Parameters.AddWithValue("@tbName","BelreviaArticle");
                cmd.Parameters.AddWithValue("@strFields","ID");
                cmd.Parameters.AddWithValue("@strWhere",IdList(str));
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region 改
        /// <summary>
        /// 更新文章
        /// </summary>
        /// <param name="art"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int UpdateArticle(Article art,int id)
        {
            // Updates by ID through ArtExec SetExec 3. Poster is not sent, unlike PostArticle, so
            // this call leaves it to the procedure.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ArtExec";
                cmd.Parameters.AddWithValue("@SetExec",3);
                cmd.Parameters.AddWithValue("@topic",art.topic);
                // Uses the same "s" text format as PostArticle, so stored times stay consistent
                // between insert and update.
                cmd.Parameters.AddWithValue("@time",art.addtime.ToString("s"));
                cmd.Parameters.AddWithValue("@content",art.content);
                cmd.Parameters.AddWithValue("@author",art.author);
                cmd.Parameters.AddWithValue("@columnid",art.columnid);
                cmd.Parameters.AddWithValue("@classid",art.classid);
                cmd.Parameters.AddWithValue("@classic",art.classic);
                cmd.Parameters.AddWithValue("@id",id);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region 个类
        /// <summary>
        /// 删除栏目或分类文章
        /// </summary>
        /// <param name="sType"></param>
        /// <param name="id"></param>
        public void DelArt(string sType,int id)
        {
            // "DelB" deletes every article in column id and "DelS" every article in class id. The
            // column names are written ColumnId and ClassId here.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",3);
                cmd.Parameters.AddWithValue("@tbName","BelreviaArticle");
                // The sType checks are case-sensitive string comparisons, so "delb" falls to
                // default.
                switch (sType)
                {
                    case "DelB":
                        cmd.Parameters.AddWithValue("@strWhere", "WHERE ColumnId=" + id);
                        break;
                    case "DelS":
                        cmd.Parameters.AddWithValue("@strWhere", "WHERE ClassId=" + id);
                        break;
                    // An unknown sType adds no @strWhere parameter at all, so the procedure runs
                    // with whatever default it declares for it.
                    default:
                        break;
                }
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 获取栏目或分类的ID
        /// </summary>
        /// <param name="sType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public IList<Article> ArtIdList(string sType,int id)
        {
            // Gathers only the article IDs of a column ("ListB") or a class ("ListS"). Callers can
            // then use them, for example to build the comma list that DelRemark takes before
            // DelArt.
            IList<Article> list = new List<Article>();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaArticle");
                cmd.Parameters.AddWithValue("@strFields","ID");
                // An unmatched sType sends no @strWhere, and every article ID in the table is
                // returned.
                switch (sType)
                {
                    case "ListB":
                        cmd.Parameters.AddWithValue("@strWhere", "WHERE ColumnId=" + id);
                        break;
                    case "ListS":
                        cmd.Parameters.AddWithValue("@strWhere", "WHERE ClassId=" + id);
                        break;
                    default:
                        break;
                }
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Uses the one-argument Article form, so only the ID is set on each item.
                        Article art = new Article(reader.GetInt32(0));
                        list.Add(art);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 查询文章标题
        /// </summary>
        /// <param name="page"></param>
        /// <param name="sStr"></param>
        /// <param name="PageNum"></param>
        /// <returns></returns>
        public IList<Article> SearchArticle(int page, string sStr,out int PageNum)
        {
            // Pages through articles whose Topic contains the search text, 20 per page and ordered
            // by ID, with the page count returned through PageNum.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ShowPage";
                cmd.Parameters.AddWithValue("@tbName", "BelreviaArticle");
                cmd.Parameters.AddWithValue("@strFields", "ID,Topic,Author,AddTime,ViewNum,Poster,Classic");
                cmd.Parameters.AddWithValue("@OrderFields", "ID");
                // A null search becomes "", which gives Topic LIKE '%%' and so matches every
                // non-null topic. Quotes are doubled so that "it's" stays one literal, while % and
                // _ typed by the user keep their LIKE meaning.
                cmd.Parameters.AddWithValue("@strWhere", "Topic LIKE '%" + (sStr ?? "").Replace("'", "''") + "%'");
                cmd.Parameters.AddWithValue("@page", page);
                cmd.Parameters.AddWithValue("@PageSize", 20);
                SqlParameter Pages = cmd.Parameters.AddWithValue("@PageNum", SqlDbType.Int);
                Pages.Direction = ParameterDirection.Output;
                conn.Open();
                IList<Article> list = new List<Article>();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Article art = new Article();
                        art.id = reader.GetInt32(0);
                        art.topic = reader.GetString(1);
                        art.author = reader.GetString(2);
                        art.addtime = reader.GetDateTime(3);
                        art.viewnum = reader.GetInt32(4);
                        art.poster = reader.GetString(5);
                        art.classic = reader.GetInt32(6);
                        list.Add(art);
                    }
                }
                PageNum = Convert.ToInt32(Pages.Value);
                return list;
            }
        }
        /// <summary>
        /// 列出特别文章
        /// </summary>
        /// <param name="sType">classic 精华 hot 热门</param>
        /// <returns></returns>
        public IList<Article> sArticleList(string sType)
        {
            // Returns up to 10 articles with only ID and Topic set.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaArticle");
                // TOP 10 rides in the field list, as in IndexArticle, so the ordering in @strWhere
                // picks which 10.
                cmd.Parameters.AddWithValue("@strFields","TOP 10 ID,Topic");
                switch (sType)
                {
                    case "classic":
                        cmd.Parameters.AddWithValue("@strWhere","WHERE Classic=1 ORDER BY ViewNum DESC,ID DESC");
                        break;
                    case "hot":
                        cmd.Parameters.AddWithValue("@strWhere", "ORDER BY ViewNum DESC,ID DESC");
                        break;
                    // Any other sType sends no @strWhere, so 10 rows come back in no stated order.
                    default:
                        break;
                }
                IList<Article> list = new List<Article>();
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Article art = new Article(reader.GetInt32(0),reader.GetString(1));
                        list.Add(art);
                    }
                }
                return list;
            }
        }
        #endregion
        #endregion
        #region Links
        /// <summary>
        /// 显示友情链接
        /// </summary>
        /// <returns></returns>
        public IList<MyLink> ShowMyLink()
        {
            // Lists every link row as name, logo and URL, with no paging and no ordering.
            IList<MyLink> list = new List<MyLink>();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaLink");
                cmd.Parameters.AddWithValue("@strFields","WebName,WebLogo,WebUrl");
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // This three-argument MyLink form takes WebName, WebLogo and WebUrl in
                        // that order; a NULL logo or URL makes GetString throw.
                        MyLink mylink = new MyLink(reader.GetString(0),reader.GetString(1),reader.GetString(2));
                        list.Add(mylink);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 显示自己的链接
        /// </summary>
        /// <param name="page"></param>
        /// <param name="PageNum"></param>
        /// <returns></returns>
        public IList<MyLink> MyLinkList(int page, out int PageNum)
        {
            // The back-end link list pages 10 per page by ID and fills only id, name and url, not
            // the logo.
            IList<MyLink> list = new List<MyLink>();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "ShowPage";
                cmd.Parameters.AddWithValue("@tbName","BelreviaLink");
                cmd.Parameters.AddWithValue("@strFields","ID,WebName,WebUrl");
                cmd.Parameters.AddWithValue("@OrderFields","ID");
                cmd.Parameters.AddWithValue("@page",page);
                cmd.Parameters.AddWithValue("@PageSize",10);
                SqlParameter Pages = cmd.Parameters.AddWithValue("@PageNum",SqlDbType.Int);
                Pages.Direction = ParameterDirection.Output;
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        MyLink link = new MyLink();
                        link.id = reader.GetInt32(0);
                        link.name = reader.GetString(1);
                        link.url = reader.GetString(2);
                        list.Add(link);
                    }
                }
                // Filled only after the reader's using block ends, for the same output-parameter
                // reason as in ListRemark.
                PageNum = Convert.ToInt32(Pages.Value);
                return list;
            }
        }
        /// <summary>
        /// 根据ID返回Link
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MyLink linkid(int id)
        {
            // Returns an empty MyLink, not null, when no link has this ID; id itself is never set
            // on the result.
            MyLink mylink = new MyLink();
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaLink");
                cmd.Parameters.AddWithValue("@strFields","WebName,WebLogo,WebUrl");
                cmd.Parameters.AddWithValue("@strWhere", "WHERE ID=" + id);
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        mylink.name = reader.GetString(0);
                        mylink.logo = reader.GetString(1);
                        mylink.url = reader.GetString(2);
                    }
                }
            }
            return mylink;
        }
        /// <summary>
        /// 添加链接
        /// </summary>
        /// <param name="mylink"></param>
        /// <returns></returns>
        public int AddLink(MyLink mylink)
        {
            // Inserts through InsertLink with real parameters and returns the affected-row count.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "InsertLink";
                cmd.Parameters.AddWithValue("@WebName",mylink.name);
                cmd.Parameters.AddWithValue("@WebLogo",mylink.logo);
                cmd.Parameters.AddWithValue("@WebUrl",mylink.url);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 更新链接
        /// </summary>
        /// <param name="mylink"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int UpdateLink(MyLink mylink,int id)
        {
            // Overwrites all three text columns of one link by ID; each of name, logo and url must
            // be non-null or Replace throws.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",2);
                cmd.Parameters.AddWithValue("@tbName","BelreviaLink");
                // Each value is wrapped in single quotes with any inner quote doubled, so a URL
                // with ?q=a'b is stored as written.
                cmd.Parameters.AddWithValue("@strFields", "WebName='" + mylink.name.Replace("'", "''") + "',WebLogo='" + mylink.logo.Replace("'", "''") + "',WebUrl='" + mylink.url.Replace("'", "''") + "'");
                cmd.Parameters.AddWithValue("@strWhere","WHERE ID=" + id);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// 删除链接
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public int DelLink(string str)
        {
            // Deletes the links whose IDs appear in the comma list after IdList has cleaned it,
            // and returns the row count.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",4);
                cmd.Parameters.AddWithValue("@tbName","BelreviaLink");
                cmd.Parameters.AddWithValue("@strFields","ID");
                cmd.Parameters.AddWithValue("@strWhere",IdList(str));
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region User
        /// <summary>
        /// 验证用户登录
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="userpwd"></param>
        /// <returns></returns>
        public int UserLogin(string userid, string userpwd)
        {
            // Returns 1 only when the user name exists and its stored UserPwd equals userpwd;
            // returns 0 otherwise, including for an unknown name.
            int i = 0;
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",1);
                cmd.Parameters.AddWithValue("@tbName","BelreviaUserInfo");
                cmd.Parameters.AddWithValue("@strFields","UserName,UserPwd");
                // userid is matched as a quoted literal with its quotes doubled; a null userid
                // throws here before any query runs.
                cmd.Parameters.AddWithValue("@strWhere","WHERE UserName='" + userid.Replace("'","''") + "'");
                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first matching row is checked. The password test is an ordinary
                    // ordinal, case-sensitive comparison of strings, and a NULL UserPwd turns into
                    // "" through ToString.
                    if (reader.Read() && reader["UserPwd"].ToString() == userpwd)
                    {
                        i = 1;
                    }
                }
            }
            return i;
        }
        /// <summary>
        /// 更改用户信息
        /// </summary>
        /// <param name="user"></param>
        /// <param name="Uid"></param>
        /// <returns></returns>
        public int UpdateUserInfo(Userinfo user, string Uid)
        {
            // Updates only the password of the named user and returns the affected-row count, so 0
            // means no user had that name.
            using (SqlConnection conn = DbHelper.SQLLink())
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "OperateExec";
                cmd.Parameters.AddWithValue("@SetExec",2);
                cmd.Parameters.AddWithValue("@tbName","BelreviaUserInfo");
                // Both values are embedded as quoted literals, so quotes in user.pwd and Uid are
                // doubled first; either being null throws NullReferenceException.
                cmd.Parameters.AddWithValue("@strFields","UserPwd='" + user.pwd.Replace("'", "''") + "'");
                cmd.Parameters.AddWithValue("@strWhere","WHERE UserName='" + Uid.Replace("'", "''") + "'");
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
        private static string IdList(string str)
        {
            List<string> ids = new List<string>();
            // Null input is treated as "", which yields an empty result rather than an exception.
            foreach (string part in (str ?? "").Split(','))
            {
                string s = part.Trim();
                if (s.Length == 0)
                    continue;
                // Each part is trimmed, blanks are skipped, and the rest is parsed with the
                // invariant culture, so " 3,,+07, -2 " gives "3,7,-2". Letters throw
                // FormatException and values beyond Int32 throw OverflowException, which stops the
                // whole delete.
                ids.Add(int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            // An input with no numbers returns "", so the procedure then receives an empty ID
            // list.
            return string.Join(",", ids.ToArray());
        }
    }
}
