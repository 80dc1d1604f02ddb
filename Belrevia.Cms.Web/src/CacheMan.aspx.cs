/*
 * Serves the cache admin page. The query value s picks an action: "Clear" removes one cache entry
 * by its key, and "ClearAll" calls the inherited ClearCache.
 */
namespace Belrevia.Cms.Web {
    using System;
    using System.Web;
    using System.Web.Caching;
    using System.Web.UI;
    using Utility;

    /// <summary> 缓存管理 </summary>
    /// <content>系统缓存管理</content>
    public class CacheMan : MainFun {
        /// <summary> 缓存列表 </summary>
        protected string Caches;
        /// <summary> 使用内存 </summary>
        protected double MemoryUses;

        /// <summary> 加载页面执行函数 </summary>
        protected void Page_Load( object sender, System.EventArgs e ) {
            switch( Request.QueryString["s"] ) {
                case "Clear" :
                    Cache.Remove( Request.QueryString["key"] );
                    break;
                case "ClearAll" :
                    ClearCache();
                    break;
            }
            // The listing is rebuilt after any removal, so the page shows the cache as it stands
            // after the action.
            Caches = ShowCache();
        }
    }
}
