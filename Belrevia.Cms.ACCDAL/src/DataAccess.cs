/*
 * Reads and writes a content site's remarks, categories, articles, links and user passwords in an
 * OLE DB database, with one method per query. Each call gets a fresh connection from
 * DbHelper.ACCLink inside a using block, runs one or two SQL statements and copies reader rows
 * into model objects by column ordinal. The paged lists count the matching rows first, then build
 * a nested TOP query for the requested page and report the page total through an out parameter.
 * Integer arguments are concatenated into the SQL. Strings are bound as parameters, quote-doubled,
 * or reduced to an integer list by SafeIdList. Deleting a column, a class or an article does not
 * remove its dependent rows, so the caller runs DelClass, DelArt and DelRemark in whatever order
 * it needs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using Belrevia.Cms.DBUtility;
using Belrevia.Cms.IDAL;
using Belrevia.Cms.Model;

namespace Belrevia.Cms.ACCDAL
{
    /// <summary>
    /// The class has no fields, so calls share no state and one instance can serve any number of
    /// callers; each method opens and disposes its own connection.
    /// </summary>
    public class DataAccess:IDataAccess
    {
        #region Comment

        /// <summary>
        /// 发表评论
        /// </summary>
        public int PostRemark(Remark rem, int id)
        {
            // OLE DB binds parameters by position and ignores their names, so the AddWithValue
            // calls must follow the @s1..@s4 order in this statement; id is stored as the remark's
            // ArtID.
            string sql = @"INSERT INTO BelreviaRemark (ArtID,NickName,Content,IpAddress)VALUES(@s1,@s2,@s3,@s4)";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql,conn);
                comm.Parameters.AddWithValue("@s1", id);
                comm.Parameters.AddWithValue("@s2", rem.nickname);
                comm.Parameters.AddWithValue("@s3", rem.body);
                comm.Parameters.AddWithValue("@s4", rem.ip);
                conn.Open();
                // Returns the number of rows inserted, which is 1 when the insert succeeds.
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除文章时删除评论
        /// </summary>
        public void DelRemark(string str)
        {
            // Removes every remark attached to the listed article IDs; for example "4,9" becomes
            // IN (4,9), and an empty or fully invalid list becomes IN (NULL), which matches no
            // rows.
            string sql = "DELETE FROM BelreviaRemark WHERE ArtId in (" + SafeIdList(str) + ")";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 后台评论操作
        /// </summary>
        public int RemarkDel(string str)
        {
            // Same filtering as DelRemark, but on the remark's own Id; returns how many remarks
            // were deleted.
            string sql = "DELETE FROM BelreviaRemark WHERE Id in (" + SafeIdList(str) + ")";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 显示文章评论
        /// </summary>
        public IList<Remark> ListRemark(int page, int id, out int PageNum)
        {
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                // The count comes first because the page total and the shape of the page query
                // both depend on it.
                string sql = "SELECT COUNT(*) FROM BelreviaRemark WHERE ArtID=" + id;
                comm.CommandText = sql;
                conn.Open();
                int iNum = Convert.ToInt32(comm.ExecuteScalar());
                // Pages hold 10 remarks; iYu is the size of a partial last page, e.g. 25 remarks
                // gives iYu = 5.
                int iYu = iNum % 10;
                // iYu equals iNum whenever there are fewer than 10 remarks (zero included), so
                // those counts join the exact multiples of 10 that need no special last-page
                // query.
                if (iYu == 0 || iYu == iNum)
                {
                    // The ternary keeps PageNum at least 1: 0 or 7 remarks give 1 page, and 30
                    // give 3.
                    PageNum = iNum / 10 == 0 ? 1 : iNum / 10;
                    // The inner TOP takes the oldest page*10 remarks by ID, the middle TOP takes
                    // the last 10 of those by reversing the order, and the outer sort restores
                    // ascending order; page 2 yields the 11th to 20th remarks.
                    sql = "SELECT * FROM (SELECT TOP 10 * FROM (SELECT TOP " + page * 10 + " ID,NickName,Content,AddTime FROM BelreviaRemark WHERE ArtID=" + id + " ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                }
                else
                {
                    // A partial last page adds one page, e.g. 25 remarks gives 2 + 1 = 3 pages.
                    PageNum = iNum / 10 + 1;
                    // Without this branch, page 3 of 25 would ask for TOP 30, receive all 25, and
                    // return rows 16-25, which overlaps page 2. Taking the newest iYu rows returns
                    // exactly rows 21-25.
                    if (page == PageNum)
                    {
                        sql = "SELECT * FROM (SELECT TOP " + iYu + " ID,NickName,Content,AddTime FROM BelreviaRemark WHERE ArtID=" + id + " ORDER BY ID DESC) AS A ORDER BY ID ASC";
                    }
                    else
                    {
                        sql = "SELECT * FROM (SELECT TOP 10 * FROM (SELECT TOP " + page * 10 + " ID,NickName,Content,AddTime FROM BelreviaRemark WHERE ArtID=" + id + " ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                    }
                }
                comm.CommandText = sql;
                IList<Remark> rem = new List<Remark>();

                // The reader reuses the same command and the connection opened for the count.
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                       Remark remark = new Remark();
       
                       // Ordinals follow the SELECT list ID,NickName,Content,AddTime, so ordinal 1
                       // is the nickname; GetString and GetDateTime throw if the column holds a
                       // database NULL.
                       remark.nickname = sdr.GetString(1);
                       remark.body = sdr.GetString(2);
                       remark.addtime = sdr.GetDateTime(3);

                        rem.Add(remark);
                    }
                }
                return rem;
            }
        }

        /// <summary>
        /// 显示所有评论
        /// </summary>
        public IList<Remark> BehindListRemark(int page, out int PageNum)
        {
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                // Admin listing of every remark with 20 per page, using the same count-then-page
                // scheme as ListRemark; 45 remarks give iYu = 5 and PageNum = 3.
                string sql = "SELECT COUNT(*) FROM BelreviaRemark";
                comm.CommandText = sql;
                conn.Open();
                int iNum = Convert.ToInt32(comm.ExecuteScalar());
                int iYu = iNum % 20;
                if (iYu == 0 || iYu == iNum)
                {
                    PageNum = iNum / 20 == 0 ? 1 : iNum / 20;
                    sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,ArtID,NickName,Content,AddTime,IpAddress FROM BelreviaRemark ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                }
                else
                {
                    PageNum = iNum / 20 + 1;
                    if (page == PageNum)
                    {
                        // On a partial last page, the newest iYu remarks are reordered oldest
                        // first, so 45 remarks put rows 41-45 on page 3.
                        sql = "SELECT * FROM (SELECT TOP " + iYu + " ID,ArtID,NickName,Content,AddTime,IpAddress FROM BelreviaRemark ORDER BY ID DESC) AS A ORDER BY ID ASC";
                    }
                    else
                    {
                        sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,ArtID,NickName,Content,AddTime,IpAddress FROM BelreviaRemark ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                    }
                }
                comm.CommandText = sql;
                IList<Remark> rem = new List<Remark>();

                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        Remark remark = new Remark();

                        // Ordinals 0-5 match ID,ArtID,NickName,Content,AddTime,IpAddress in the
                        // SELECT list.
                        remark.id = sdr.GetInt32(0);
                        remark.artid = sdr.GetInt32(1);
                        remark.nickname = sdr.GetString(2);
                        remark.body = sdr.GetString(3);
                        remark.addtime = sdr.GetDateTime(4);
                        remark.ip = sdr.GetString(5);

                        rem.Add(remark);
                    }
                }
                return rem;
            }
        }

        #endregion Comment

        #region Default

        /// <summary>
        /// 读取目录名称
        /// </summary>
        public ClassItem ShowClass(int classId, int columnId)
        {
            // Stays null when no class row matches, so callers must check for null.
            ClassItem li = null;
            string sql;
            // A columnId of 0 looks up the class by ID alone; otherwise the class must also belong
            // to that column, so a class ID paired with the wrong column returns null.
            if (columnId == 0) 
            { 
                sql = "SELECT ID,ClassName FROM BelreviaClass WHERE ID=" + classId; 
            }
            else
            {
                sql = "SELECT ID,ClassName FROM BelreviaClass WHERE ID=" + classId + " AND ColumnID=" + columnId;
            }
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    if (sdr.Read())
                    {
                        li = new ClassItem();
                        li.id = sdr.GetInt32(0);
                        li.name = sdr.GetString(1);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 读取主栏目名称
        /// </summary>
        public ClassItem ShowColumn(int columnId)
        {
            // Only the name is filled, and the id stays at its default; the result is null when no
            // column has that ID.
            ClassItem li = null;
            string sql = "SELECT ColumnName FROM BelreviaColumn WHERE ID=" + columnId;
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    if (sdr.Read())
                    {
                        li = new ClassItem();
                        li.name = sdr.GetString(0);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 读取子目录
        /// </summary>
        public IList<ItemList> ListClass(int columnId)
        {
            IList<ItemList> sli = new List<ItemList>();
            string sql;
            // A columnId of 0 lists the classes of every column; there is no ORDER BY, so row
            // order is left to the provider.
            if (columnId == 0)
            {
                sql = "SELECT ID,ColumnID,ClassName FROM BelreviaClass";
            }
            else
            {
                sql = "SELECT ID,ColumnID,ClassName FROM BelreviaClass WHERE ColumnID=" + columnId;
            }
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        // The three-argument constructor receives the class ID, its ColumnID and
                        // its ClassName, in that order.
                        ItemList li = new ItemList(sdr.GetInt32(0), sdr.GetInt32(1),sdr.GetString(2));
                        sli.Add(li);
                    }
                }
            }
            return sli;
        }

        /// <summary>
        /// 读取主目录
        /// </summary>
        public IList<ItemList> ListColumn()
        {
            IList<ItemList> sli = new List<ItemList>();
            string sql = "SELECT ID,ColumnName FROM BelreviaColumn";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        // The two-argument constructor receives the column ID and the column name.
                        ItemList li = new ItemList(sdr.GetInt32(0),sdr.GetString(1));
                        sli.Add(li);
                    }
                }
            }
            return sli;
        }

        public ItemList ShowId(int id)
        {
            // The returned item is never null; its id receives the class's ColumnID rather than
            // the class ID, and it keeps its default when the class does not exist.
            ItemList li = new ItemList();
            string sql = "SELECT ColumnID FROM BelreviaClass WHERE ID=" + id + "";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    if (sdr.Read())
                    {
                        li.id = sdr.GetInt32(0);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 操作分类
        /// </summary>
        public int OperateClass(string sType, int id,  string str)
        {
            string sql = string.Empty;
            // With "add", id is the parent ColumnID; with "update" and "del", id is the class's
            // own ID. Any other sType leaves sql empty.
            switch (sType)
            {
                case "add":
                    // Replace doubles each single quote so the name stays inside the SQL literal,
                    // e.g. O'Neil becomes 'O''Neil'. A null str throws here, but not for "del",
                    // which ignores str.
                    sql = "INSERT INTO BelreviaClass (ColumnID,ClassName)VALUES(" + id + ",'" + str.Replace("'","''") + "')";
                    break;

                case "update":
                    sql = "UPDATE BelreviaClass SET ClassName='" + str.Replace("'","''") + "' WHERE ID=" + id;
                    break;

                case "del":
                    sql = "DELETE FROM BelreviaClass WHERE ID=" + id;
                    break;
            }
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                // Returns the number of rows affected, so 0 means no class had that ID.
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除对应子分类
        /// </summary>
        public void DelClass(int id)
        {
            // Deletes every class under the given column ID; articles in those classes are not
            // touched, which is what DelArt with "DelB" or "DelS" is for.
            string sql = "DELETE FROM BelreviaClass WHERE ColumnID=" + id;
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                comm.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// 主分类操作
        /// </summary>
        public int OperateColumn(string sType, int id, string str)
        {
            // Works like OperateClass on the column table: id is ignored for "add", and an unknown
            // sType leaves sql empty.
            string sql = string.Empty;
            switch (sType)
            {
                case "add":
                    sql = "INSERT INTO BelreviaColumn (ColumnName)VALUES('" + str.Replace("'", "''") + "')";
                    break;

                case "update":
                    // Quote doubling keeps a column name such as A'B inside the literal as 'A''B'.
                    sql = "UPDATE BelreviaColumn SET ColumnName='" + str.Replace("'", "''") + "' WHERE ID=" + id;
                    break;

                case "del":
                    sql = "DELETE FROM BelreviaColumn WHERE ID=" + id;
                    break;
            }
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 初始化最热点击文章
        /// </summary>
        public IList<Article> sArticleList(string sType)
        {
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                // Only "classic" and "hot" set CommandText; both return at most 10 articles, most
                // viewed first.
                switch (sType)
                {
                    case "classic":
                        // Limits the list to articles flagged Classic=1; ties on ViewNum put the
                        // higher ID first.
                        comm.CommandText = "SELECT TOP 10 ID,Topic FROM BelreviaArticle WHERE Classic=1 ORDER BY ViewNum DESC,ID DESC";
                        break;
                    case "hot":
                        comm.CommandText = "SELECT TOP 10 ID,Topic FROM BelreviaArticle ORDER BY ViewNum DESC,ID DESC";
                        break;
                }
                IList<Article> sa = new List<Article>();
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        Article a = new Article(sdr.GetInt32(0), sdr.GetString(1));
                        sa.Add(a);
                    }
                }
                return sa;
            }
        }

        /// <summary>
        /// 初始化文章列表
        /// </summary>
        public IList<Article> ListNewArticle(int columnId, int classId, int page, out int PageNum)
        {
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                string sql;
                // A classId of 0 counts the whole column; otherwise only articles in that class
                // within the column are counted.
                if (classId == 0)
                {
                    sql = "SELECT COUNT(*) FROM BelreviaArticle WHERE ColumnID=" + columnId;
                }
                else
                {
                    sql = "SELECT COUNT(*) FROM BelreviaArticle WHERE ColumnID=" + columnId + " and ClassID=" + classId;
                }
                comm.CommandText = sql;
                conn.Open();
                int iNum = Convert.ToInt32(comm.ExecuteScalar());
                // Pages hold 20 articles, newest AddTime first, which is the reverse of the
                // ID-ascending lists above.
                int iYu = iNum % 20;
                if (iYu == 0 || iYu == iNum)
                {
                    PageNum = iNum / 20 == 0 ? 1 : iNum / 20;
                    if (classId == 0)
                    {
                        // The inner TOP takes the newest page*20 articles, the middle TOP takes
                        // the oldest 20 of those, and the outer sort puts them newest first again;
                        // page 2 yields the 21st to 40th newest.
                        sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE ColumnId=" + columnId + " ORDER BY AddTime DESC) AS A ORDER BY AddTime ASC) AS B ORDER BY AddTime DESC";
                    }
                    else
                    {
                        sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE ColumnId=" + columnId + " and ClassId=" + classId + " ORDER BY AddTime DESC) AS A ORDER BY AddTime ASC) AS B ORDER BY AddTime DESC";
                    }
                }
                else
                {
                    PageNum = iNum / 20 + 1;
                    // With 47 articles, iYu = 7 and PageNum = 3; page 3 takes the 7 oldest
                    // articles and shows them newest first, so it does not repeat page 2.
                    if (page == PageNum)
                    {
                        if (classId == 0)
                        {
                            sql = "SELECT * FROM (SELECT TOP " + iYu + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE ColumnId=" + columnId + " ORDER BY AddTime ASC) AS A ORDER BY AddTime DESC";
                        }
                        else
                        {
                            sql = "SELECT * FROM (SELECT TOP " + iYu + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE ColumnId=" + columnId + " and ClassId=" + classId + " ORDER BY AddTime ASC) AS A ORDER BY AddTime DESC";
                        }
                    }
                    else
                    {
                        if (classId == 0)
                        {
                            sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE ColumnId=" + columnId + " ORDER BY AddTime DESC) AS A ORDER BY AddTime ASC) AS B ORDER BY AddTime DESC";
                        }
                        else
                        {
                            sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE ColumnId=" + columnId + " and ClassId=" + classId + " ORDER BY AddTime DESC) AS A ORDER BY AddTime ASC) AS B ORDER BY AddTime DESC";
                        }
                    }
                }
                comm.CommandText = sql;
                IList<Article> arts = new List<Article>();

                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        // Ordinals match ID,Topic,Author,AddTime,ViewNum,Poster,Classic, and a
                        // NULL in any of them makes the typed getter throw.
                        Article art = new Article();
                        art.id = sdr.GetInt32(0);
                        art.topic = sdr.GetString(1);
                        art.author = sdr.GetString(2);
                        art.addtime = sdr.GetDateTime(3);
                        art.viewnum = sdr.GetInt32(4);
                        art.poster = sdr.GetString(5);
                        art.classic = sdr.GetInt32(6);
                        arts.Add(art);
                    }
                }
                return arts;
            }
        }

        /// <summary>
        /// 文章总列表
        /// </summary>
        public IList<Article> TotalArticleList(int page, out int PageNum)
        {
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                // Same paging as ListNewArticle, applied to every article with no column or class
                // filter.
                string sql = "SELECT COUNT(*) FROM BelreviaArticle";
                comm.CommandText = sql;
                conn.Open();
                int iNum = Convert.ToInt32(comm.ExecuteScalar());
                int iYu = iNum % 20;
                if (iYu == 0 || iYu == iNum)
                {
                    PageNum = iNum / 20 == 0 ? 1 : iNum / 20;
                    sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle ORDER BY AddTime DESC) AS A ORDER BY AddTime ASC) AS B ORDER BY AddTime DESC";
                }
                else
                {
                    PageNum = iNum / 20 + 1;
                    if (page == PageNum)
                    {
                        // Partial last page: the iYu oldest articles, shown newest first.
                        sql = "SELECT * FROM (SELECT TOP " + iYu + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle ORDER BY AddTime ASC) AS A ORDER BY AddTime DESC";
                    }
                    else
                    {
                        sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle ORDER BY AddTime DESC) AS A ORDER BY AddTime ASC) AS B ORDER BY AddTime DESC";
                    }
                }
                comm.CommandText = sql;
                IList<Article> arts = new List<Article>();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        Article art = new Article();
                        art.id = sdr.GetInt32(0);
                        art.topic = sdr.GetString(1);
                        art.author = sdr.GetString(2);
                        art.addtime = sdr.GetDateTime(3);
                        art.viewnum = sdr.GetInt32(4);
                        art.poster = sdr.GetString(5);
                        art.classic = sdr.GetInt32(6);

                        arts.Add(art);
                    }
                }
                return arts;
            }
        }

        /// <summary>
        /// 输出文章RSS
        /// </summary>
        public DataTable RssArticle()
        {
            // The table is filled and returned even when there are no articles; it then holds the
            // columns but no rows.
            System.Data.DataTable tb = new System.Data.DataTable();
            string sql = "SELECT TOP 20 ID,Topic,Content,Author,AddTime FROM BelreviaArticle ORDER BY AddTime DESC";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                // Fill opens and closes the connection itself when it is closed, which is why no
                // Open call is needed here.
                OleDbDataAdapter da = new OleDbDataAdapter(sql, conn);
                // Loads at most the 20 newest articles, including the full Content, for the feed.
                da.Fill(tb);
            }
            return tb;
        }

        /// <summary>
        /// 更新点击数
        /// </summary>
        public int ViewNum(int id)
        {
            // Starts at 0 and becomes 1 only if the article exists, so the return value works as a
            // found flag, not as the view count.
            int iNum = 0;
            string sql = "SELECT ID FROM BelreviaArticle WHERE ID = " + id;
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                conn.Open();
                // The increment runs first on the open connection; for an unknown id it updates
                // zero rows without raising an error.
                comm.CommandText = "UPDATE BelreviaArticle SET ViewNum=ViewNum+1 WHERE ID="+id;
                comm.ExecuteNonQuery();
                // The same command object is reused, with its text switched to the existence
                // check.
                comm.CommandText = sql;
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    if (sdr.Read())
                    {
                        // A row for the ID means the article exists, which also means the
                        // increment above applied to it.
                        iNum = 1;
                    }
                }
                return iNum;
            }
        }

        /// <summary>
        /// 显示文章
        /// </summary>
        public Article ShowArticle(int id)
        {
            // Always returns an Article; when no row matches, every field keeps its default.
            Article a = new Article();
            // The inner join returns a row only if the article's ClassId and ColumnId both point
            // at existing class and column rows, so an article whose class was deleted is reported
            // as not found.
            string sql = "SELECT A.ClassName,B.ColumnName,C.Topic,C.Content,C.Author,C.ColumnId,C.ClassId,C.AddTime,C.ViewNum,C.Poster,C.Classic FROM BelreviaClass as A,BelreviaColumn as B,BelreviaArticle as C WHERE C.ClassId=A.ID and C.ColumnId=B.ID and C.ID=" + id;
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    if (sdr.Read())
                    {
                        a.classname = sdr.GetString(0);
                        a.columnname = sdr.GetString(1);
                        a.topic = sdr.GetString(2);
                        a.content = sdr.GetString(3);
                        a.author = sdr.GetString(4);
                        a.columnid = sdr.GetInt32(5);
                        a.classid = sdr.GetInt32(6);
                        a.addtime = sdr.GetDateTime(7);
                        a.viewnum = sdr.GetInt32(8);
                        a.poster = sdr.GetString(9);
                        a.classic = sdr.GetInt32(10);
                    }
                }
            }
            return a;
        }

        /// <summary>
        /// 添加文章
        /// </summary>
        public int PostArticle(Article art)
        {
            // The insert sets Poster and Classic along with the other fields.
            string sql = @"INSERT INTO BelreviaArticle (Topic,AddTime,Content,Author,ColumnId,ClassId,Poster,Classic)VALUES(@s1,@s2,@s3,@s4,@s5,@s6,@s7,@s8)";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                comm.Parameters.AddWithValue("@s1", art.topic);
                // The date is bound as the text produced by ToString under the current culture,
                // not as a DateTime value.
                comm.Parameters.AddWithValue("@s2", art.addtime.ToString());
                comm.Parameters.AddWithValue("@s3", art.content);
                comm.Parameters.AddWithValue("@s4", art.author);
                comm.Parameters.AddWithValue("@s5", art.columnid);
                comm.Parameters.AddWithValue("@s6", art.classid);
                comm.Parameters.AddWithValue("@s7", art.poster);
                // The eight AddWithValue calls must keep the @s1..@s8 order, since binding is
                // positional.
                comm.Parameters.AddWithValue("@s8", art.classic);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 修改文章
        /// </summary>
        public int UpdateArticle(Article art, int id)
        {
            // Poster is not in the SET list, so an update never changes it; the WHERE placeholder
            // comes last, so id must be added last.
            string sql = @"UPDATE BelreviaArticle SET Topic=@s1,AddTime=@s2,Content=@s3,Author=@s4,ColumnId=@s5,ClassId=@s6,Classic=@s7 WHERE ID=@s8";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                comm.Parameters.AddWithValue("@s1", art.topic);
                comm.Parameters.AddWithValue("@s2", art.addtime.ToString());
                comm.Parameters.AddWithValue("@s3", art.content);
                comm.Parameters.AddWithValue("@s4", art.author);
                comm.Parameters.AddWithValue("@s5", art.columnid);
                comm.Parameters.AddWithValue("@s6", art.classid);
                comm.Parameters.AddWithValue("@s7", art.classic);
                // id is added eighth to match the position of @s8.
                comm.Parameters.AddWithValue("@s8", id);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除文章
        /// </summary>
        public int DelArticle(string str)
        {
            // Deletes the listed article IDs after SafeIdList filtering and returns the count;
            // their remarks are removed separately through DelRemark.
            string sql = "DELETE FROM BelreviaArticle WHERE ID in (" + SafeIdList(str) + ")";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 分类删除文章
        /// </summary>
        public void DelArt(string sType, int id)
        {
            string sql = string.Empty;
            // "DelB" deletes by ColumnId and "DelS" deletes by ClassId; any other value leaves sql
            // empty.
            switch (sType)
            {
                case "DelB":
                    sql = "DELETE FROM BelreviaArticle WHERE ColumnId=" + id;
                    break;

                case "DelS":
                    sql = "DELETE FROM BelreviaArticle WHERE ClassId=" + id;
                    break;
            }
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 查询待删除文章列表
        /// </summary>
        public IList<Article> ArtIdList(string sType, int id)
        {
            // Each returned Article carries only its ID, via the one-argument constructor; the
            // list is empty when nothing matches.
            IList<Article> IdList = new List<Article>();
            string sql = string.Empty;
            // "ListB" selects by ColumnId and "ListS" by ClassId, mirroring the codes in DelArt;
            // any other value leaves sql empty.
            switch (sType)
            {
                case "ListB":
                    sql = "SELECT ID FROM BelreviaArticle WHERE ColumnId=" + id;
                    break;

                case "ListS":
                    sql = "SELECT ID FROM BelreviaArticle WHERE ClassId=" + id;
                    break;
            }
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                       Article Id = new Article(sdr.GetInt32(0));
                        IdList.Add(Id);
                    }
                }
            }
            return IdList;
        }

        #endregion Default

        #region Link

        /// <summary>
        /// 读取所有链接
        /// </summary>
        public IList<MyLink> ShowMyLink()
        {
            // Returns every link with no paging and no ORDER BY.
            IList<MyLink> vli = new List<MyLink>();
            string sql = "SELECT WebName,WebLogo,WebUrl FROM BelreviaLink";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        // The constructor arguments follow the column order WebName, WebLogo,
                        // WebUrl.
                        MyLink li = new MyLink(sdr.GetString(0), sdr.GetString(1), sdr.GetString(2));
                        vli.Add(li);
                    }
                }
            }
            return vli;
        }

        /// <summary>
        /// 列出MyLink
        /// </summary>
        public IList<MyLink> MyLinkList(int page, out int PageNum)
        {
            IList<MyLink> vli = new List<MyLink>();
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                string sql = "SELECT COUNT(*) FROM BelreviaLink";
                comm.CommandText = sql;
                conn.Open();
                int iNum = Convert.ToInt32(comm.ExecuteScalar());
                // Same count-then-page scheme with 10 links per page in ascending ID order; 23
                // links give iYu = 3 and PageNum = 3.
                int iYu = iNum % 10;
                if (iYu == 0 || iYu == iNum)
                {
                    PageNum = iNum / 10 == 0 ? 1 : iNum / 10;
                    sql = "SELECT * FROM (SELECT TOP 10 * FROM (SELECT TOP " + page * 10 + " ID,WebName,WebUrl FROM BelreviaLink ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                }
                else
                {
                    PageNum = iNum / 10 + 1;
                    if (page == PageNum)
                    {
                        // The last partial page takes the iYu highest IDs and reorders them
                        // ascending.
                        sql = "SELECT * FROM (SELECT TOP " + iYu + " ID,WebName,WebUrl FROM BelreviaLink ORDER BY ID DESC) AS A ORDER BY ID ASC";
                    }
                    else
                    {
                        sql = "SELECT * FROM (SELECT TOP 10 * FROM (SELECT TOP " + page * 10 + " ID,WebName,WebUrl FROM BelreviaLink ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                    }
                }
                comm.CommandText = sql;
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        // Only id, name and url are filled, because the page query does not select
                        // WebLogo.
                        MyLink li = new MyLink();
                        li.id = sdr.GetInt32(0);
                        li.name = sdr.GetString(1);
                        li.url = sdr.GetString(2);
                        vli.Add(li);
                    }
                }
            }
            return vli;
        }

        /// <summary>
        /// 取出指定的LinkID
        /// </summary>
        public MyLink linkid(int id)
        {
            // Never returns null; an unknown ID gives a MyLink with default fields, and its id is
            // not set even when the link is found.
            MyLink li = new MyLink();
            string sql = "SELECT WebName,WebLogo,WebUrl FROM BelreviaLink WHERE ID=" + id;
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    if (sdr.Read())
                    {
                        li.name = sdr.GetString(0);
                        li.logo = sdr.GetString(1);
                        li.url = sdr.GetString(2);
                    }
                }
            }
            return li;
        }

        /// <summary>
        /// 添加链接
        /// </summary>
        public int AddLink(MyLink mylink)
        {
            // Parameters are bound positionally in the order name, logo, url.
            string sql = @"INSERT INTO BelreviaLink (WebName,WebLogo,WebUrl)VALUES(@s1,@s2,@s3)";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                comm.Parameters.AddWithValue("@s1", mylink.name);
                comm.Parameters.AddWithValue("@s2", mylink.logo);
                comm.Parameters.AddWithValue("@s3", mylink.url);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 修改链接
        /// </summary>
        public int UpdateLink(MyLink mylink, int id)
        {
            // @s4 is the WHERE placeholder and is bound last to match its position; the method
            // returns 0 when no link has that ID.
            string sql = @"UPDATE BelreviaLink SET WebName=@s1,WebLogo=@s2,WebUrl=@s3 WHERE ID=@s4";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                comm.Parameters.AddWithValue("@s1", mylink.name);
                comm.Parameters.AddWithValue("@s2", mylink.logo);
                comm.Parameters.AddWithValue("@s3", mylink.url);
                comm.Parameters.AddWithValue("@s4", id);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 删除链接
        /// </summary>
        public int DelLink(string str)
        {
            // Deletes the links whose IDs survive SafeIdList and returns how many were removed.
            string sql = "DELETE FROM BelreviaLink WHERE ID in (" + SafeIdList(str) + ")";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                conn.Open();
                return comm.ExecuteNonQuery();
            }
        }
        #endregion

        #region Users

        /// <summary>
        /// 验证用户信息
        /// </summary>
        public int UserLogin(string userid, string userpwd)
        {
            // Looks up the user by name through a bound parameter and compares the password in
            // code.
            string sql = @"SELECT UserName,UserPwd FROM BelreviaUserInfo WHERE UserName=@s1";
            int iNum = 0;
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql, conn);
                comm.Parameters.AddWithValue("@s1",userid);
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    // Only the first row with that UserName is checked; the stored value is
                    // compared with the argument using string equality, which is case-sensitive,
                    // and a missing user leaves iNum at 0.
                    if (sdr.Read() && sdr["UserPwd"].ToString() == userpwd)
                    {
                        iNum = 1;
                    }
                }
                // Returns 1 for a match and 0 otherwise.
                return iNum;
            }
        }

        /// <summary>
        /// 更改登录口令
        /// </summary>
        public int UpdateUserInfo(Userinfo user, string Uid)
        {
            // Sets the password for the user named Uid; only user.pwd is read from the Userinfo
            // object.
            string sql = @"UPDATE BelreviaUserInfo SET UserPwd=@s1 WHERE UserName=@s2";
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = new OleDbCommand(sql,conn);
                comm.Parameters.AddWithValue("@s1", user.pwd);
                comm.Parameters.AddWithValue("@s2", Uid);
                conn.Open();
                // Returns the number of rows updated, so 0 means no user has that name.
                return comm.ExecuteNonQuery();
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// 搜索文章
        /// </summary>
        public IList<Article> SearchArticle(int page, string sStr, out int PageNum)
        {
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                // Matches articles whose Topic contains sStr anywhere, by wrapping it in % on both
                // sides.
                string sql = "SELECT COUNT(*) FROM BelreviaArticle WHERE Topic LIKE @s1";
                comm.CommandText = sql;
                // The parameter is added once; it stays in comm.Parameters when CommandText
                // changes below, so the page query binds the same value to its single @s1.
                comm.Parameters.AddWithValue("@s1", "%" + sStr + "%");
                conn.Open();
                int iNum = Convert.ToInt32(comm.ExecuteScalar());
                int iYu = iNum % 20;
                if (iYu == 0 || iYu == iNum)
                {
                    PageNum = iNum / 20 == 0 ? 1 : iNum / 20;
                    // The search results are paged in ascending ID order, 20 per page, not by
                    // AddTime as in the other article lists.
                    sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE Topic LIKE @s1 ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                }
                else
                {
                    PageNum = iNum / 20 + 1;
                    if (page == PageNum)
                    {
                        // The last partial page takes the iYu highest-ID matches and reorders them
                        // ascending.
                        sql = "SELECT * FROM (SELECT TOP " + iYu + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE Topic LIKE @s1 ORDER BY ID DESC) AS A ORDER BY ID ASC";
                    }
                    else
                    {
                        sql = "SELECT * FROM (SELECT TOP 20 * FROM (SELECT TOP " + page * 20 + " ID,Topic,Author,AddTime,ViewNum,Poster,Classic FROM BelreviaArticle WHERE Topic LIKE @s1 ORDER BY ID ASC) AS A ORDER BY ID DESC) AS B ORDER BY ID ASC";
                    }
                }
                comm.CommandText = sql;
                IList<Article> arts = new List<Article>();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        Article art = new Article();
                        art.id = sdr.GetInt32(0);
                        art.topic = sdr.GetString(1);
                        art.author = sdr.GetString(2);
                        art.addtime = sdr.GetDateTime(3);
                        art.viewnum = sdr.GetInt32(4);
                        art.poster = sdr.GetString(5);
                        art.classic = sdr.GetInt32(6);

                        arts.Add(art);
                    }
                }
                return arts;
            }
        }

        #endregion


        /// <summary>
        /// 最新发布文章
        /// </summary>
        public IList<Article> IndexArticle()
        {
            // The home page list holds the 20 newest articles by AddTime, filling only id, topic,
            // addtime and classic.
            IList<Article> arts = new List<Article>();
            using (OleDbConnection conn = DbHelper.ACCLink())
            {
                OleDbCommand comm = conn.CreateCommand();
                comm.CommandText = "SELECT TOP 20 ID,Topic,AddTime,Classic FROM BelreviaArticle ORDER BY AddTime DESC";
                conn.Open();
                using (OleDbDataReader sdr = comm.ExecuteReader())
                {
                    while (sdr.Read())
                    {
                        Article art = new Article();
                        art.id = sdr.GetInt32(0);
                        art.topic = sdr.GetString(1);
                        art.addtime = sdr.GetDateTime(2);
                        art.classic = sdr.GetInt32(3);

                        arts.Add(art);
                    }
                }
            }
            return arts;
        }

        /// <summary>
        /// 过滤编号列表,只保留整数
        /// </summary>
        private static string SafeIdList(string str)
        {
            // An empty or null input becomes the literal NULL, so a clause such as IN (NULL)
            // matches no rows.
            if (string.IsNullOrEmpty(str))
            {
                return "NULL";
            }
            List<string> ids = new List<string>();
            // Each comma-separated token is kept only if int.TryParse accepts it, and it is
            // rewritten in canonical form; for example "3, 5,x,07" becomes "3,5,7", because a
            // space before 5 is allowed and a leading zero is dropped.
            foreach (string s in str.Split(','))
            {
                int n;
                // Tokens that are not numbers, are empty, or are outside the Int32 range are
                // dropped, and duplicates are kept.
                if (int.TryParse(s, out n))
                {
                    ids.Add(n.ToString());
                }
            }
            // When no token survives, the method returns NULL as well, so callers always get a
            // valid IN list.
            return ids.Count == 0 ? "NULL" : string.Join(",", ids.ToArray());
        }
    }
}
