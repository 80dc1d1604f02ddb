/*
 * Serves as a page base that repeats the query-string readers and escaping helpers of the control
 * base and adds page-level tasks: MD5 hashing, user-name checks, a login check through
 * Business.UserLogin, clearing the whole runtime cache, and a one-time message that SetInfo stores
 * in a cookie before redirecting and GetInfo shows and expires on the next page.
 */
using System;
using System.Text;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using Belrevia.Cms.BLL;

namespace Belrevia.Cms.Utility
{
	public class Sub : System.Web.UI.Page
	{
		protected string SysName;
		protected string SelfName;
		
		public Sub()
		{
			SysName = ConfigurationSettings.AppSettings["BelreviaSysName"];
			SelfName = HttpContext.Current.Request.ServerVariables["script_name"];
		}

		//取得当前访问的页码 ?page=*
		protected int page
		{
			get
			{
				int p;
				try
				{
					// Missing or unparsable values yield 1 here and in nT, while sT falls back to
					// 0.
					if (Request.QueryString["page"] != null)
						p = Convert.ToInt32(Request.QueryString["page"]);
					else
						return 1;
				}
				catch
				{
					p = 1;
				}
				return p;
			}
		}

		//取得当前访问的栏目编号 ?nT=*
		protected int nT
		{
			get
			{
				int m;
				try
				{
					if (Request.QueryString["nT"] != null)
						m = Convert.ToInt32(Request.QueryString["nT"]);
					else
						return 1;
				}
				catch
				{
					m = 1;
				}
				return m;
			}
		}

		//取得当前访问的分类编号 ?sT=*
		protected int sT
		{
			get
			{
				int i;
				try
				{
					if (Request.QueryString["sT"] != null)
						i = Convert.ToInt32(Request.QueryString["sT"]);
					else
						return 0;
				}
				catch
				{
					i = 0;
				}
				return i;
			}
		}

		//取得当前访问的文章编号 ?id=*
		protected int baseID
		{
			get
			{
				int i;
				try
				{
					// A missing id converts from null to 0 without reaching the catch.
					i = Convert.ToInt32(Request.QueryString["id"]);
				}
				catch
				{
					i = 0;
				}
				return i;
			}
		}

		// MD5加密处理
		protected string md5(string str)
		{
			// Returns the MD5 digest as a hex string from the forms authentication helper.
			return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
		}

		// 对SQL进行安全处理
		protected string sqlEncode(string str)
		{
			if (str == null)
			{
				return "";
			}
			// Doubles each single quote, so O'Neil becomes O''Neil.
			return str.Replace("'","''");
		}

		// 清除系统级缓存
		protected void ClearCache()
		{
			Cache oCache = HttpRuntime.Cache;
			// Keys are copied to a list first so the cache is not changed while its own enumerator
			// walks it; every entry is then removed, whichever code added it.
			IDictionaryEnumerator cacheEnumerator = oCache.GetEnumerator();
			ArrayList myCacheKeys = new ArrayList();
			while(cacheEnumerator.MoveNext()) 
			{
				myCacheKeys.Add(cacheEnumerator.Key);
			}
			foreach (string cacheKey in myCacheKeys) 
			{
				oCache.Remove(cacheKey);
			}
		}

		// 设定系统信息
		protected void SetInfo(string sysTitle, string url)
		{
			HttpCookie cReplyInfo = new HttpCookie("BelreviaMsg");
			// The text is URL-encoded to fit in a cookie value, and the one-day expiry lets it
			// outlive the redirect until GetInfo reads it.
			cReplyInfo.Values["ReplyInfo"] = Server.UrlEncode(sysTitle);
			cReplyInfo.Expires = System.DateTime.Now.AddDays(1);
			Response.Cookies.Add(cReplyInfo);
			Response.Redirect(url);
		}
		protected void GetInfo()
		{
			if (Request.Cookies != null && Request.Cookies["BelreviaMsg"] != null)
			{
				Response.Write("<div id='msgInfo' style='position:absolute;'>");
				Response.Write("<div class='aL'></div>");
				// The cookie value is URL-decoded and then HTML-encoded before it is written into
				// the page.
				Response.Write("<div class='aM'><span style='color:#CD3414;'>"+Server.HtmlEncode(Server.UrlDecode(Request.Cookies["BelreviaMsg"].Values["ReplyInfo"]))+"</span></div>");
				Response.Write("<div class='aR'></div>");
				Response.Write("</div>");
				// The script hides the box after 3000 ms and centres it in the viewport with a 10
				// px offset, measuring documentElement in standards mode and body in quirks mode.
				Response.Write("<script type='text/javascript' defer>");
				Response.Write("setTimeout('hiddenMsg()',3000);");
				Response.Write("function hiddenMsg(){");
				Response.Write("document.getElementById('msgInfo').style.display='none';");
				Response.Write("}");
                Response.Write("function getBody(){");
                Response.Write("    return (document.compatMode && document.compatMode!='BackCompat')? document.documentElement : document.body");
                Response.Write("}");
                Response.Write("var oMsgInfo=document.getElementById('msgInfo');");
                Response.Write("oMsgInfo.style.left=(((getBody().clientWidth-document.getElementById('msgInfo').offsetWidth)/2)+10)+'px';");
                Response.Write("oMsgInfo.style.top=(((getBody().clientHeight-document.getElementById('msgInfo').offsetHeight)/2)+10)+'px';");
				Response.Write("</script>");
				HttpCookie cReplyInfo = Request.Cookies["BelreviaMsg"];
				// A past expiry makes the browser drop the cookie, so each message shows only
				// once.
				cReplyInfo.Expires = System.DateTime.Now.AddDays(-1);
				Response.Cookies.Add(cReplyInfo);
			}
		}

		/// <summary>
		/// 系统用户名验证函数
		/// </summary>
		/// <param name="str">被验证字符串</param>
		/// <param name="sMin">被验证字符串的最小长度</param>
		/// <param name="sMax">被验证字符串的最大长度</param>
		protected bool CheckUserName(string str, int sMin, int sMax)
		{
			// Null or empty fails, then the length must lie in sMin..sMax inclusive, so with 3 and
			// 10 "ab" fails.
			if (str == null || str == "")
			{
				return false;
			}
			if (str.Length < sMin || str.Length > sMax)
			{
				return false;
			}
			bool flag = true;
			foreach (char strA in str)
			{
				int strAInt = strA;
				// Rejects any character with code 47 or below, which covers control characters,
				// space and !"#$%&'()*+,-./, plus : < > ? @ \ and |; digits, letters, other
				// punctuation such as ; and = and all non-ASCII characters pass, so "a b" fails on
				// its space.
				if (strAInt <= 47 || strAInt == 58 || strAInt == 60 || strAInt == 62 || strAInt == 63 || strAInt == 64 || strAInt == 92 || strAInt == 124)
				{
					return false;
				}
			}
			return flag;
		}

		protected string InputEnc(string str)
		{
			if (str == null)
			{
				return "";
			}
			StringBuilder b = new StringBuilder();
			b.Append(str);
			b.Replace("&","&amp;");
			b.Replace("\"","&quot;");
			b.Replace("<","&lt;");
			b.Replace(">","&gt;");
			return b.ToString();
		}

		protected string TextAreaEnc(string str)
		{
			if (str == null)
			{
				return "";
			}
			StringBuilder b = new StringBuilder();
			b.Append(str);
			// Only &, < and > are escaped, ampersand first, so quotes and spaces reach the output
			// unchanged.
			b.Replace("&","&amp;");
			b.Replace("<","&lt;");
			b.Replace(">","&gt;");
			return b.ToString();
		}

		protected string TextEnc(string str)
		{
			//
			// 文本类型转义处理
			// 使用StringBuilder进行处理，防止形成过量的String对象
			//
			if (str == null)
			{
				return "";
			}
			StringBuilder a = new StringBuilder();
			// 这里的顺序很关键啊, & 要第一个替换.
			a.Append(str);
			a.Replace("&","&amp;");
			a.Replace(" ", "&nbsp;");
			a.Replace("<","&lt;");
			a.Replace(">","&gt;");
			a.Replace("\"","&quot;");
			a.Replace("'","&#39;");
			a.Replace("\r", "");
			return a.ToString();
		}

		protected void CheckUser()
		{
			if (Request.Cookies != null && Request.Cookies["BelreviaUser"] != null)
			{
				string UID = Server.UrlDecode(Request.Cookies["BelreviaUser"].Values["UserID"]);
				string UKey = Request.Cookies["BelreviaUser"].Values["UserKey"];
				// Access needs a BelreviaUser cookie whose UserID and UserKey make
				// Business.UserLogin return exactly 1; any other result, or a missing cookie,
				// redirects to the login page.
				if (Business.UserLogin(UID, UKey) != 1)
				{
					Response.Redirect("belreviaLogin.aspx");
				}
			}
			else
			{
				Response.Redirect("belreviaLogin.aspx");
			}
		}

		protected string CutStr(string str,int len)
		{
			// Counts bytes in the default encoding and checks before each append, as in the
			// control base, so the cut text can pass len by one multi-byte character.
			byte[] AllByte = System.Text.Encoding.Default.GetBytes(str);
			if (AllByte.Length > len)
			{
				string returnStr = "";
				for (int i = 0; i < str.Length; i++)
				{
					byte[] TempByte = System.Text.Encoding.Default.GetBytes(returnStr);
					if (TempByte.Length >= len)
						break;
					returnStr += str.Substring(i, 1);
				}
				return returnStr+"...";
			}
			return str;
		}
	}
}
