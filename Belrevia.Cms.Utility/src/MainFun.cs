/*
 * Serves as a base page class that gives pages shared helpers: query-string numbers with fallback
 * defaults, escaping for HTML, SQL literals and LIKE patterns, listing and clearing the
 * process-wide ASP.NET cache, one-shot messages carried across a redirect in a cookie, a
 * login-cookie check, byte-length string trimming and appSettings editing. SysName and SelfName
 * are filled in the constructor, so the class can only be built while a current HTTP request
 * exists. SetInfo and GetInfo work as a pair: the first stores the message and redirects, and the
 * second renders it on the next page and then expires the cookie. Both config writers go through
 * AppSettingsKeyExists and change only keys that already exist.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using System.Collections.Generic;
using System.Text;

namespace Belrevia.Cms.Utility
{
    /// <summary>
    /// 主函数
    /// </summary>
    public class MainFun : System.Web.UI.Page
    {
        /// <summary>
        /// Reads the request through HttpContext.Current instead of the page's own Request
        /// property, so construction needs a live HTTP context; without one this throws a null
        /// reference.
        /// </summary>
        public MainFun()
        {
            SysName = ConfigurationManager.AppSettings["BelreviaSysName"];
            // script_name is the virtual path of the page being executed, which pages can use to
            // build links back to themselves.
            SelfName = HttpContext.Current.Request.ServerVariables["script_name"];
        }

        #region 程序型变量 部分

        /// <summary>
        /// 当前系统名
        /// </summary>
        protected string SysName;

        /// <summary>
        /// 当前页面名
        /// </summary>
        protected string SelfName;

        #endregion

        #region URL传递参数 部分

        /// <summary>
        /// 当前从URL获取的页码
        /// </summary>
        protected int page
        {
            get
            {
                // A missing value and one that Convert.ToInt32 rejects both give 1. For example,
                // "?page=abc" or "?page=" gives 1. A parsable negative such as "?page=-3" passes
                // through unchanged, so callers must clamp it themselves.
                if (Request.QueryString["page"] != null)
                {
                    try
                    {
                        return Convert.ToInt32(Request.QueryString["page"]);
                    }
                    catch
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// 当前从URL获取的栏目编号
        /// </summary>
        protected int nT
        {
            get
            {
                // Follows the same rules as page. An absent or unparsable nT gives 1, not 0.
                if (Request.QueryString["nT"] != null)
                {
                    try
                    {
                        return Convert.ToInt32(Request.QueryString["nT"]);
                    }
                    catch
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// 当前从URL获取的分类编号
        /// </summary>
        protected int sT
        {
            get
            {
                // Unlike page and nT, this falls back to 0, so a missing sT can be read as "no
                // category".
                if (Request.QueryString["sT"] != null)
                {
                    try
                    {
                        return Convert.ToInt32(Request.QueryString["sT"]);
                    }
                    catch
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 当前从URL获取的ID
        /// </summary>
        protected int id
        {
            get
            {
                // No null check is needed: Convert.ToInt32 on a null string returns 0, and only
                // malformed text such as "id=x" reaches the catch, which also gives 0.
                try
                {
                    return Convert.ToInt32(Request.QueryString["id"]);
                }
                catch
                {
                    return 0;
                }
            }
        }

        #endregion

        #region IP类 部分

        /// <summary>
        /// 取得当前访问者的IP
        /// </summary>
        protected string getIp()
        {
            string ip = Request.ServerVariables["REMOTE_ADDR"];

            if (ip.IndexOf("'") > -1)
            {
                ip = "0.0.0.0";
            }

            return ip;
        }

        #endregion

        /// <summary>
        /// md5加密
        /// </summary>
        protected string md5(string str)
        {
            // Returns the MD5 digest as an uppercase hexadecimal string of 32 characters.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "MD5");
        }

        /// <summary>
        /// SQL单引号转义
        /// </summary>
        protected string sqlEncode(string str)
        {
            // Null becomes an empty string. Otherwise each apostrophe is doubled for use inside a
            // quoted SQL literal, so O'Brien becomes O''Brien.
            if (str == null)
            {
                return "";
            }

            return str.Replace("'", "''");
        }

        #region 缓存管理类 部分
        /// <summary>
        /// 显示所有缓存
        /// </summary>
        protected string ShowCache()
        {
            string theInfo = "";

            // Builds one HTML line per cache key. Each line has a link to belreviaCacheMan.aspx
            // with s=Clear and the key; the header adds an s=ClearAll link. Keys are inserted into
            // the markup unencoded.
            IDictionaryEnumerator CacheEnum = System.Web.HttpRuntime.Cache.GetEnumerator();

            while (CacheEnum.MoveNext())
            {
                theInfo += "·缓存名：<b>[" + CacheEnum.Key + "]</b>&nbsp;<a href='belreviaCacheMan.aspx?s=Clear&key=" + CacheEnum.Key + "' title='清除该项'>×</a><br/>";

            }

            // When the cache is empty, the loop output is discarded and only the fixed "no cache"
            // text is returned.
            if (System.Web.HttpRuntime.Cache.Count != 0)
            {
                return "当前网站缓存总数：" + System.Web.HttpRuntime.Cache.Count + "&nbsp;<a href='belreviaCacheMan.aspx?s=ClearAll'>[全部清除]</A><br/>" + theInfo;
            }
            else
            {
                return "当前网站无缓存";
            }
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        protected void ClearCache()
        {
            System.Web.Caching.Cache cache = System.Web.HttpRuntime.Cache;

            // Copies every key into a list first and removes them in a second pass, so entries are
            // not removed while the cache enumerator is still in use.
            System.Collections.IDictionaryEnumerator CacheEnum = cache.GetEnumerator();

            System.Collections.ArrayList CacheList = new System.Collections.ArrayList();

            while (CacheEnum.MoveNext())
            {
                CacheList.Add(CacheEnum.Key);
            }

            foreach (string CacheKey in CacheList)
            {
                cache.Remove(CacheKey);
            }
        }

        #endregion

        #region 消息返回类 部分

        /// <summary>
        /// 设置消息
        /// </summary>
        protected void SetInfo(string sysTitle, string url)
        {
            // The message is URL-encoded into the ReplyInfo value of the BelreviaMsg cookie, which
            // lasts one day if it is never read.
            HttpCookie iCookie = new HttpCookie("BelreviaMsg");
            iCookie.Values["ReplyInfo"] = Server.UrlEncode(sysTitle);
            iCookie.Expires = DateTime.Now.AddDays(1);
            Response.Cookies.Add(iCookie);

            // Response.Redirect(url) ends the current response, so code after a SetInfo call in
            // the caller does not run.
            Response.Redirect(url);
        }

        /// <summary>
        /// 获取消息
        /// </summary>
        protected void GetInfo()
        {
            if (Request.Cookies != null && Request.Cookies["BelreviaMsg"] != null)
            {
                Response.Write("<div id='msgInfo' style='position:absolute;'>");
                Response.Write("<div class='aL'></div>");
                // The cookie value is URL-decoded first and then HTML-encoded, so the text is
                // shown literally inside the red span.
                Response.Write("<div class='aM'><span style='color:#CD3414;'>" + Server.HtmlEncode(Server.UrlDecode(Request.Cookies["BelreviaMsg"].Values["ReplyInfo"])) + "</span></div>");
                Response.Write("<div class='aR'></div>");
                Response.Write("</div>");

                // The script hides the box after 3000 ms. It centres the box using the
                // standards-mode root element, or body in quirks mode, and shifts it 10 px right
                // and down.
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

                // Sets the cookie's expiry to yesterday and sends it back, which makes the browser
                // drop it, so each message shows only once.
                HttpCookie iCookie = Request.Cookies["BelreviaMsg"];
                iCookie.Expires = DateTime.Now.AddDays(-1);
                Response.Cookies.Add(iCookie);
            }
        }
        #endregion

        #region 校验及转换类 部分

        /// <summary>
        /// 校验用户名长度及字符
        /// </summary>
        protected bool CheckUserName(string str, int sMin, int sMax)
        {
            // Null or empty names fail first. The length is then checked inclusively in UTF-16
            // characters, so with sMin 3 and sMax 16 a 2-character name fails.
            if (str == null || str == "")
            {
                return false;
            }

            if (str.Length < sMin || str.Length > sMax)
            {
                return false;
            }

            bool chkValue = true;
            foreach (char chkChar in str)
            {
                int sKey = chkChar;
                // Codes 0–47 cover control characters, space and ASCII punctuation before '0'.
                // Digits and letters pass, and so does any non-ASCII character. For example,
                // "ab_1" is accepted but "a.b" fails at '.' (46).
                if (sKey >= 0 && sKey <= 47)
                {
                    chkValue = false;
                    break;
                }
                // The extra rejected codes are ':' 58, '<' 60, '>' 62, '?' 63, '@' 64, '\' 92 and
                // '|' 124. Characters such as ';', '=', '_' and '~' still pass.
                if (sKey == 58)
                {
                    chkValue = false;
                    break;
                }
                if (sKey == 60)
                {
                    chkValue = false;
                    break;
                }
                if (sKey == 62)
                {
                    chkValue = false;
                    break;
                }
                if (sKey == 63)
                {
                    chkValue = false;
                    break;
                }
                if (sKey == 64)
                {
                    chkValue = false;
                    break;
                }
                if (sKey == 92)
                {
                    chkValue = false;
                    break;
                }
                if (sKey == 124)
                {
                    chkValue = false;
                    break;
                }
            }


            return chkValue;

        }

        /// <summary>
        /// 用于输入框中&、引号、尖括号的转义
        /// </summary>
        protected string InputEnc(string str)
        {
            if (str == null)
            {
                return "";
            }

            StringBuilder strNew = new StringBuilder();
            strNew.Append(str);
            // '&' must be replaced first; otherwise the '&' in entities added later would be
            // escaped again, turning "<" into "&amp;lt;" instead of "&lt;".
            strNew.Replace("&", "&amp;");
            strNew.Replace("\"", "&quot;");
            strNew.Replace("<", "&lt;");
            strNew.Replace(">", "&gt;");

            return strNew.ToString();
        }

        /// <summary>
        /// 用于文本框内&、尖括号的转义
        /// </summary>
        protected string TextAreaEnc(string str)
        {
            if (str == null)
            {
                return "";
            }

            // Quotes are left as they are because this output goes between textarea tags and not
            // into an attribute. Only '&' and the angle brackets are escaped, with '&' first.
            StringBuilder strNew = new StringBuilder();
            strNew.Append(str);
            strNew.Replace("&", "&amp;");
            strNew.Replace("<", "&lt;");
            strNew.Replace(">", "&gt;");

            return strNew.ToString();
        }

        /// <summary>
        /// 用于清理文本中的HTML样式
        /// </summary>
        protected string TextEnc(string str)
        {
            if (str == null)
            {
                return "";
            }

            StringBuilder strNew = new StringBuilder();

            strNew.Append(str);
            strNew.Replace("&", "&amp;");
            // Spaces become &nbsp; so runs of spaces survive HTML whitespace collapsing. '\r' is
            // dropped and '\n' is left as a plain newline.
            strNew.Replace(" ", "&nbsp;");
            strNew.Replace("<", "&lt;");
            strNew.Replace(">", "&gt;");
            strNew.Replace("\"", "&quot;");
            strNew.Replace("'", "&#39;");
            strNew.Replace("\r", "");

            return strNew.ToString();
        }

        /// <summary>
        /// 用于替换备注类型(换行形式)
        /// </summary>
        protected string RemarkEnc(string str)
        {
            if (str == null)
            {
                return "";
            }

            StringBuilder strNew = new StringBuilder();
            strNew.Append(str);
            strNew.Replace("&", "&amp;");
            strNew.Replace(" ", "&nbsp;");
            strNew.Replace("<", "&lt;");
            strNew.Replace(">", "&gt;");
            strNew.Replace("\"", "&quot;");
            strNew.Replace("'", "&#39;");
            // Removing '\r' first turns CRLF into '\n', so the paragraph rule sees "\n\n". For
            // example, "a\r\n\r\nb\r\nc" becomes "a</p><p>b<br>c".
            strNew.Replace("\r", "");
            // Double newlines must be replaced before single ones; otherwise they would become
            // "<br><br>". Three newlines give "</p><p><br>".
            strNew.Replace("\n\n", "</p><p>");
            strNew.Replace("\n", "<br>");

            return strNew.ToString();
        }

        /// <summary>
        /// 用于查询类型时对特殊字符'[',%,'_'的替换
        /// </summary>
        protected string SearchEnc(string str)
        {
            if (str == null)
            {
                return "";
            }

            StringBuilder strNew = new StringBuilder();
            strNew.Append(str);
            // '[' is escaped first because the next two replacements add brackets of their own.
            // For example, "50%_[" becomes "50[%][_][[]", where each wildcard is wrapped as a
            // literal bracket class.
            strNew.Replace("[", "[[]");
            strNew.Replace("%", "[%]");
            strNew.Replace("_", "[_]");

            return strNew.ToString();
        }

        /// <summary>
        /// 标详关键字
        /// </summary>
        protected string sEnc(string sStr, string str)
        {
            if (sStr == null)
            {
                return "";
            }
            // Regex.Escape makes str match literally. The replacement $0 reinserts each match in
            // its original casing, so searching for "net" in "ASP.NET" bolds "NET". Null sStr
            // gives an empty string.
            return System.Text.RegularExpressions.Regex.Replace(sStr, System.Text.RegularExpressions.Regex.Escape(str), "<B style='color:black;background-color:#A7EDFA'>$0</B>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        #endregion

        #region 用户验证类 部分
        /// <summary>
        /// 验证用户登陆
        /// </summary>
        protected void CheckUser()
        {
            if (Request.Cookies != null && Request.Cookies["BelreviaUser"] != null)
            {
                // UserID is URL-decoded, while UserKey is passed as stored. Both go to
                // Business.UserLogin, and only a return of 1 counts as logged in.
                string iUserID = Server.UrlDecode(Request.Cookies["BelreviaUser"].Values["UserID"]);
                string iUserKey = Request.Cookies["BelreviaUser"].Values["UserKey"];

                int iResult = Belrevia.Cms.BLL.Business.UserLogin(iUserID, iUserKey);
                if (iResult != 1)
                {
                    // Any result other than 1, and a missing cookie, sends the request to
                    // belreviaLogin.aspx. The redirect ends the response, so the rest of the page
                    // does not render.
                    Response.Redirect("belreviaLogin.aspx");
                }
            }
            else
            {
                Response.Redirect("belreviaLogin.aspx");
            }
        }
        #endregion

        #region 切字符串内容

        /// <summary>
        /// 在byte字符下截取
        /// </summary>
        protected string CutStr(string str, int len)
        {
            // Length is measured in bytes of the system default code page, so a character that
            // encodes as two bytes counts twice against len.
            byte[] byte_len = System.Text.Encoding.Default.GetBytes(str);
            if (byte_len.Length > len)
            {
                string tmpStr = "";
                // Adds one character at a time until the encoded prefix reaches len, so the result
                // can go past len by one character's bytes. With 2-byte CJK characters, "ab" plus
                // three of them, and len 5, the trace runs 1, 2, 4, 6 bytes and stops, giving a
                // 6-byte prefix plus "...".
                for (int i = 0; i < str.Length; i++)
                {
                    byte[] my_len = System.Text.Encoding.Default.GetBytes(tmpStr);
                    if (my_len.Length >= len)
                    {
                        break;
                    }
                    tmpStr = tmpStr + str.Substring(i, 1);
                }
                return tmpStr + "...";
            }
            else
            {
                return str;
            }
        }

        #endregion

        #region CONFIG操作类

        /// <summary>
        /// AppSetting读取
        /// </summary>
        /// <param name="keyName">key</param>
        /// <returns>返回值</returns>
        protected string GetAppSettingsKeyValue(string keyName)
        {
            // Returns null when the key is missing from appSettings.
            return ConfigurationManager.AppSettings.Get(keyName);
        }

        /// <summary>
        /// 判断AppSetting中是否存在指定的键
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="config"></param>
        private bool AppSettingsKeyExists(string strKey, Configuration config)
        {
            foreach (string key in config.AppSettings.Settings.AllKeys)
            {
                // Uses an exact, case-sensitive string comparison, so "SiteName" does not match
                // "sitename".
                if (key == strKey)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 修改WEB.CONF AppSettings节点信息
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="newValue"></param>
        protected void AppSettingsSave(string strKey, string newValue)
        {
            // Opens the root web.config. A missing key is ignored without error, because only
            // existing entries are updated. Saving web.config normally makes ASP.NET restart the
            // application.
            Configuration config = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration("~");
            if (AppSettingsKeyExists(strKey, config))
            {
                config.AppSettings.Settings[strKey].Value = newValue;
                config.Save(ConfigurationSaveMode.Modified);
                // Without this refresh, later reads through ConfigurationManager.AppSettings in
                // this process would keep returning the cached old value.
                ConfigurationManager.RefreshSection("appSettings");//重新加载新的配置文件   
            }
        }

        /// <summary>
        /// 修改指定CONFIG内容
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="newValue"></param>
        protected void CustomAppSettingsSave(string strKey, string newValue, string filePath)
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            // Loads any file path as if it were an executable's configuration file, so files
            // outside web.config can be edited. Like AppSettingsSave, it changes only keys that
            // already exist.
            fileMap.ExeConfigFilename = filePath;
            Configuration config =
            ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            if (AppSettingsKeyExists(strKey, config))
            {
                config.AppSettings.Settings[strKey].Value = newValue;
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");//重新加载新的配置文件   
            }
        }

        #endregion
    }
}
