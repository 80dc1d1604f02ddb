/*
 * Adds a main column or a sub-column from a posted form. The sType query value picks the business
 * call, and the form supplies the name and the parent ID. A positive result clears the cache and
 * shows a redirecting notice.
 */
namespace Belrevia.Cms.Web {
    using System;
    using System.Web;
    using System.Web.UI;
    using Belrevia.Cms.BLL;

    /// <summary> 添加栏目 </summary>
    public class CategoryAdd : Utility.MainFun {

        protected System.Web.UI.WebControls.Repeater sList;
        /// <summary> 频道ID </summary> 
        protected int sID { get { return Convert.ToInt32( Request.Form["sCla"] ); } }
        /// <summary> 栏目名称 </summary> 
        protected string sCategory { get { return Request.Form["sName"].Trim(); } }

        /// <summary>
        /// 触发页面执行函数
        /// </summary>
        protected void Page_Load( object sender, System.EventArgs e ) {
            CheckUser();
            // The repeater is bound on every request, posts included, so the list is filled before
            // any add runs.
            sList.DataSource = Business.ListColumn();
            sList.DataBind();

            if( Request.RequestType == "POST" ) {
                if( Request.QueryString["sType"] == "nT" ) {
                    // Main columns pass 0 as the parent ID. sID is read only in the sub-column
                    // branch, where Convert.ToInt32 gives 0 for a missing sCla field.
                    if( Business.OperateColumn( "add", 0, sCategory ) > 0 ) {
                        // A successful insert drops cached data, so nothing built before the
                        // insert is served.
                        ClearCache();
                        SetInfo( "系统提示：主栏目添加成功，请稍候...", "belreviaCategory.aspx" );
                    }
                } else if( Request.QueryString["sType"] == "sT" ) {
                    if( Business.OperateClass( "add", sID, sCategory ) > 0 ) {
                        ClearCache();
                        SetInfo( "系统提示：子栏目添加成功，请稍候...", "belreviaCategory.aspx" );
                    }
                }
            }
        }
    }
}
