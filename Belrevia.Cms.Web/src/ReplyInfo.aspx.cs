/*
 * Renders a small interstitial HTML page that shows a message and refreshes to a target after one
 * second. Page_Load reads info, url and dir from the query string, limits url to a relative path,
 * and picks the error or the normal layout. Both layouts write the whole page by hand and then end
 * the response.
 */
namespace Belrevia.Cms.Web {
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.UI;

    /// <summary> 过度页面 </summary>
    /// <remarks>处理页面过度操作，如不能使用Response.Redirect的时候</remarks>
    public class ReplyInfo : System.Web.UI.Page {

        /// <summary>
        /// 页面执行函数
        /// </summary>
        protected void Page_Load( object sender, System.EventArgs e ) {
            string info = Request.QueryString["info"];
            string url = Request.QueryString["url"];
            if( url != null && !System.Text.RegularExpressions.Regex.IsMatch( url, @"^\w[^:?]*(\?|$)" ) ) url = "Index.aspx";
            // Only the exact value err selects the error layout; any other or missing dir gets the
            // loading layout.
            if( Request.QueryString["dir"] == "err" ) { ShowErrInfo( info, url ); return; }
            Loading( info, url );
        }

        /// <summary> 错误提示信息 </summary>
        /// <param name="info">提示信息</param>
        /// <param name="url">返回页面</param>
        protected void ShowErrInfo( string info, string url ) {
            Response.Write( "<html><head><meta http-equiv='Content-Type' content='text/html; charset=utf-8'>" );
            // The url is attribute-encoded because it sits inside a single-quoted content
            // attribute. The 1 before url= is the refresh delay in seconds.
            Response.Write( "<meta http-equiv='refresh' content='1;url=" + HttpUtility.HtmlAttributeEncode( url ) + "'>" );
            Response.Write( "<title>" + ConfigurationManager.AppSettings["BelreviaSysName"] + "---错误提示</title>" );
            Response.Write( "<style type='text/css'>" );
            Response.Write( "<!--" );
            Response.Write( "body,td{font-size:12px;color:#FFFFFF}" );
            Response.Write( "table{width:500px;border:solid 1px #336699}" );
            Response.Write( "//-->" );
            Response.Write( "</style></head>" );
            Response.Write( "<body topmargin='200'>" );
            Response.Write( "<table cellpadding='0' cellspacing='0' align='center'><tr>" );
            Response.Write( "<td height='30' colspan='2' align='center' bgcolor='#336699'><b>--- 发生错误，页面跳转中，请稍等... ---</b></td></tr>" );
            Response.Write( "<tr><td width='180' height='60' bgcolor='#FFFFFF' align='right'><img src='images/err.gif'>&nbsp;&nbsp;&nbsp;</td>" );
            // The message comes straight from the query string, so it is HTML-encoded before
            // output.
            Response.Write( "<td>&nbsp;<font color='#FF0000'>" + HttpUtility.HtmlEncode( info ) + "</font></td>" );
            Response.Write( "</tr></table>" );
            Response.Write( "</body></html>" );
            // Response.End stops the page, so no template output follows this hand-built document.
            Response.End();
        }

        /// <summary> 信息提示 </summary>
        /// <param name="info">提示信息</param>
        /// <param name="url">返回页面</param>
        protected void Loading( string info, string url ) {
            // Follows the same steps as ShowErrInfo, but with a narrower table, a loading image,
            // and the message in the header cell followed by a wait notice.
            Response.Write( "<html><head><meta http-equiv='Content-Type' content='text/html; charset=utf-8'>" );
            Response.Write( "<meta http-equiv='refresh' content='1;url=" + HttpUtility.HtmlAttributeEncode( url ) + "'>" );
            Response.Write( "<title>" + ConfigurationManager.AppSettings["BelreviaSysName"] + "---信息提示</title>" );
            Response.Write( "<style type='text/css'>" );
            Response.Write( "<!--" );
            Response.Write( "body,td{font-size:12px;color:#FFFFFF}" );
            Response.Write( "table{width:400px;border:solid 1px #336699}" );
            Response.Write( "//-->" );
            Response.Write( "</style></head>" );
            Response.Write( "<body topmargin='200'>" );
            Response.Write( "<table cellpadding='0' cellspacing='0' align='center'><tr>" );
            Response.Write( "<td height='25' align='center' bgcolor='#336699'>" + HttpUtility.HtmlEncode( info ) + "，请稍等...</td></tr>" );
            Response.Write( "<tr><td align='center' height='60' bgcolor='#FFFFFF'><img src='images/loading.gif'></td></tr>" );
            Response.Write( "</tr></table>" );
            Response.Write( "</body></html>" );
            Response.End();
        }

    }
}
