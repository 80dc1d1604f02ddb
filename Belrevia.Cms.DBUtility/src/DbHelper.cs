using System.Configuration;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
namespace Belrevia.Cms.DBUtility
{
   /// <summary>
   /// Both connection strings are set once, when the type initializes; the Access path is under the
   /// application's folder, so first use may come outside a request.
   /// </summary>
   public abstract class DbHelper
    {
        /// <summary>
        /// 获取网站数据库连接SqlConnection对象
        /// </summary>
        /// <returns>返回网站数据库连接SqlConnection对象</returns>
       public static SqlConnection SQLLink()
       {
           // Each call returns a new unopened connection, which the caller opens and disposes.
           return new SqlConnection(DbHelper.sqlconnstr);
       }
        /// <summary>
        /// 获取网站数据库连接OleDbConnection对象
        /// </summary>
        /// <returns>返回网站数据库连接OleDbConnection对象</returns>
       public static OleDbConnection ACCLink()
       {
           return new OleDbConnection(DbHelper.accconnstr);
       }
        /// <summary>
        /// 网站键值sqlconnstr
        /// </summary>
       private static readonly string sqlconnstr=System.Configuration.ConfigurationManager.AppSettings["BelreviaConnStr"];
       /// <summary>
       /// 网站键值accconnstr
       /// </summary>
       private static readonly string accconnstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + HttpRuntime.AppDomainAppPath + System.Configuration.ConfigurationManager.AppSettings["BelreviaDbPath"];
    }

}
