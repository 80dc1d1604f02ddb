/*
 * Gives user controls shared state and helpers: the constructor reads a skin number from a cookie
 * and a skin name list from configuration, the properties read numeric query-string values with
 * fallbacks, and the remaining methods escape text for HTML, SQL and LIKE patterns, highlight
 * search terms and shorten strings by byte length.
 */
using System;
using System.Text;
using System.Configuration;
using System.Web;
using System.Web.UI;

namespace Belrevia.Cms.Utility
{
	public class Funs : System.Web.UI.UserControl
	{
		protected string SysName;
		protected string SelfName;
		protected string SkinInfo;
		/// <summary>
		/// Stays 0 when the BelreviaSkin cookie is absent or its skin value does not parse.
		/// </summary>
		protected int sNum;
        private string[] sArray;
        private StringBuilder sb;
        private int num;

        public Funs()
        {
            if (HttpContext.Current.Request.Cookies != null && HttpContext.Current.Request.Cookies["BelreviaSkin"] != null)
            {
                int.TryParse(HttpContext.Current.Request.Cookies["BelreviaSkin"].Values["skin"], out sNum);
            }

            this.sArray = ConfigurationSettings.AppSettings["BelreviaSkins"].Split(';');
            sb = new StringBuilder();
            
            // Each semicolon-separated entry must contain '|', or Substring gets -1 and throws.
            // For "blue|x;red|y" the loop builds "|blue|red" and the leading bar is then removed,
            // giving SkinInfo "blue|red".
            for (num = 0; num <= sArray.GetUpperBound(0); num++)
            {
                sb.Append("|");
                sb.Append(sArray[num].Substring(0, sArray[num].IndexOf('|')));
            }
            sb.Remove(0, 1);
            SkinInfo = sb.ToString();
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
					// A missing parameter yields 1; a value Convert cannot parse, such as "abc" or
					// an empty string, also yields 1 through the catch.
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
					// A missing id arrives as null, which Convert.ToInt32 turns into 0 without
					// throwing, so no null check is needed.
					i = Convert.ToInt32(Request.QueryString["id"]);
				}
				catch
				{
					i = 0;
				}
				return i;
			}
		}

		protected string InputEnc(string str)
		{
			if (str == null)
			{
				return "";
			}
			StringBuilder b = new StringBuilder();
			b.Append(str);
			// The ampersand goes first so entities added by the later steps are not escaped again:
			// "a<b" gives "a&lt;b", not "a&amp;lt;b".
			b.Replace("&","&amp;");
			b.Replace("\"", "&quot;");
			b.Replace("<","&lt;");
			b.Replace(">","&gt;");
			return b.ToString();
		}
		

		// 对SQL进行安全处理
		protected string sqlEncode(string str)
		{
			if (str == null)
			{
				return "";
			}
			return str.Replace("'","''");
		}

		//客户端地址判断
		protected string getIp()
		{
			string ip = Request.ServerVariables["REMOTE_ADDR"];
			if(ip.IndexOf("'")>-1)
			{
				ip = "0.0.0.0";
			}
			return ip;
		}

		protected string SearchEnc(string str)
		{
			if (str == null)
			{
				return "";
			}
			//
			// 对于特殊字符处理，防止灾难性查询发生（替换查询条件中的特殊字符）
			// 使用StringBuilder进行处理，防止形成过量的String对象
			//
			StringBuilder b = new StringBuilder();
			b.Append(str);
			// Brackets go first so those added for % and _ are not wrapped again: "50%_" gives
			// "50[%][_]", which a LIKE pattern reads as literal characters.
			b.Replace("[","[[]");         //SQL的模式匹配
			b.Replace("%","[%]");         //SQL的模式匹配
			b.Replace("_","[_]");         //SQL的模式匹配
			return b.ToString();
		}

		protected string TextEnc(string str)
		{
			// 文本类型转义处理
			// 使用StringBuilder进行处理，防止形成过量的String对象
			//
			if (str == null)
			{
				return "";
			}
			StringBuilder a = new StringBuilder();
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

		protected string RemarkEnc(string str)
		{
			// 文本类型转义处理
			// 使用StringBuilder进行处理，防止形成过量的String对象
			//
			if (str == null)
			{
				return "";
			}
			StringBuilder a = new StringBuilder();
			a.Append(str);
			a.Replace("&","&amp;");
			a.Replace(" ", "&nbsp;");
			a.Replace("<","&lt;");
			a.Replace(">","&gt;");
			a.Replace("\"","&quot;");
			a.Replace("'","&#39;");
			a.Replace("\r", "");
			// With \r already removed, a blank line "\r\n\r\n" is now \n\n and becomes a paragraph
			// break; this must run before the single-newline step, which would otherwise leave no
			// \n\n. The result carries no outer p tags.
			a.Replace("\n\n", "</p><p>");
			a.Replace("\n", "<br>");
			return a.ToString();
		}

		protected string sEnc(string sStr, string str)
		{
			if (sStr == null)
			{
				return "";
			}
			// Escape makes the term match literally and $0 reinserts the matched text with its own
			// casing, so searching "net" in "ASP.NET" wraps "NET".
			return System.Text.RegularExpressions.Regex.Replace(sStr, System.Text.RegularExpressions.Regex.Escape(str), "<B style='color:black;background-color:#A7EDFA'>$0</B>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		//截取字段
		protected string CutStr(string str, int len)
		{
			byte[] AllByte = System.Text.Encoding.Default.GetBytes(str);
			if (AllByte.Length > len)
			{
				string returnStr = string.Empty;
				// Bytes are counted in the default encoding and checked before each append, so len
				// 4 turns "abcdef" into "abcd...", and a multi-byte last character can carry the
				// result past len.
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
