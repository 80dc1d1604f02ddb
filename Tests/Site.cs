/*
 * Starts the site once for all test classes in the site collection and hands them a logged-in
 * administrator browser, unique names and helpers that create records through the admin pages.
 * Each helper posts a form, then scrapes the new record's id from an admin list by matching the
 * unique name. Browser wraps HttpClient with a cookie jar, remembers the final URL after redirects
 * and reads one-digit code images by comparing them with digits it draws itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Belrevia.Cms.Tests
{
    /// <summary>
    /// The site as start.sh brings it up (SQL Server stand-in on a fresh data file, fastcgi-mono-server4,
    /// nginx), on its own web ports, with an administrator already logged in.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Must agree with WEB_PORT below; both say 18080.
        /// </summary>
        public const string Root = "http://127.0.0.1:18080/";
        readonly Process server;
        readonly string data = Path.Combine(Path.GetTempPath(), "belrevia-test-" + Guid.NewGuid().ToString("N"));
        public readonly Browser Admin;
        int names;

        public Site()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until it reaches the folder holding start.sh.
            while (!File.Exists(Path.Combine(dir, "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            // UseShellExecute must be false for EnvironmentVariables to reach the started process.
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(dir, "start.sh")) { UseShellExecute = false };
            start.EnvironmentVariables["WEB_PORT"] = "18080";
            start.EnvironmentVariables["FCGI_PORT"] = "19000";
            start.EnvironmentVariables["DATA"] = Path.Combine(data, "belrevia.db");
            server = Process.Start(start);
            Admin = new Browser();
            try
            {
                // Polls once a second, up to 120 tries, until the home page shows its RSS link.
                // Send returns an empty string while nothing answers, so early tries simply miss.
                for (int i = 0; !Admin.Get("Index.aspx").Contains("belreviaRss.aspx"); i++)
                {
                    Assert.True(i < 120, "the site did not start");
                    Thread.Sleep(1000);
                }
                Admin.Login("admin", "admin");
            }
            catch
            {
                // Dispose stops the server started above before the error is rethrown.
                Dispose();
                throw;
            }
        }

        /// <summary>A name no other test uses.</summary>
        public string Name(string prefix)
        {
            // The counter keeps names unique across parallel calls. The trailing 号 keeps 删链接1号
            // from being found inside 删链接12号, as 删链接1 would be.
            return prefix + Interlocked.Increment(ref names) + "号";
        }

        public void Dispose()
        {
            // kill sends SIGTERM to the bash process; the next line gives it up to 20 seconds to
            // exit.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            server.WaitForExit(20000);
            Directory.Delete(data, true);
        }

        public string AddColumn(string name)
        {
            Admin.Post("belreviaCategoryAdd.aspx?sType=nT", "sName", name);
            // The new column's id is scraped from its edit link on the category page. &amp;
            // appears because the href is HTML-encoded, and \\? escapes the regex question mark.
            return Admin.Find(Admin.Get("belreviaCategory.aspx"), "<b>" + name + "</b> <a href=\"belreviaCategoryEdit.aspx\\?sType=nT&amp;id=(\\d+)");
        }

        public string AddClass(string column, string name)
        {
            Admin.Post("belreviaCategoryAdd.aspx?sType=sT", "sCla", column, "sName", name);
            return Admin.Find(Admin.Get("belreviaCategory.aspx"), "- " + name + " <a href=\"belreviaCategoryEdit.aspx\\?sType=sT&amp;id=(\\d+)");
        }

        /// <summary>A new class in a new column, for articles whose place does not matter.</summary>
        public string NewClass()
        {
            return AddClass(AddColumn(Name("栏目")), Name("分类"));
        }

        public string AddArticle(string cls, string topic, string content = "正文", bool classic = false, string author = "作者")
        {
            List<string> form = new List<string> { "sTitle", topic, "sCla", cls, "sAuthor", author, "sTime", "", "s", content };
            if (classic)
                form.AddRange(new[] { "isClassic", "on" });
            Admin.Post("belreviaAddArt.aspx", form.ToArray());
            // The id comes from the title's edit link on the admin article list.
            return Admin.Find(Admin.Get("belreviaBody.aspx"), "belreviaEditArt.aspx\\?id=(\\d+)\">" + topic + "<");
        }

        public string AddLink(string name)
        {
            Admin.Post("belreviaLinkAdd.aspx", "sName", name, "sAddress", "http://example.org/" + name, "sPicUrl", "logo.gif");
            return Admin.Find(Admin.Get("belreviaLinkMan.aspx"), "belreviaLinkEdit.aspx\\?id=(\\d+)\">" + name + "<");
        }
    }

    /// <summary>
    /// xUnit builds one Site for every class in this collection and runs those classes one after
    /// another, not in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>A visitor with a cookie jar.</summary>
    public class Browser
    {
        public readonly CookieContainer Cookies = new CookieContainer();
        readonly HttpClient http;
        public Uri Url;
        public System.Net.Http.Headers.HttpRequestHeaders Headers { get { return http.DefaultRequestHeaders; } }

        public Browser()
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies }) { BaseAddress = new Uri(Site.Root), Timeout = TimeSpan.FromMinutes(5) };
        }

        public string Get(string url)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        /// <summary>Posts the form fields given as name, value, name, value...</summary>
        public string Post(string url, params string[] fields)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            // fields must come in name-value pairs, so its length must be even.
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) });
        }

        string Send(HttpRequestMessage request)
        {
            try
            {
                // .Result blocks for the response; non-success status codes do not throw here, so
                // error pages come back as text.
                HttpResponseMessage response = http.SendAsync(request).Result;
                Url = response.RequestMessage.RequestUri;
                return response.Content.ReadAsStringAsync().Result;
            }
            catch (AggregateException)
            {
                return "";
            }
        }

        public byte[] Bytes(string url)
        {
            return http.GetByteArrayAsync(url).Result;
        }

        public string Find(string html, string pattern)
        {
            Match m = Regex.Match(html, pattern);
            Assert.True(m.Success, pattern + " not in " + html);
            return m.Groups[1].Value;
        }

        /// <summary>
        /// Asks RndCode.aspx for a one-digit code and reads it as a person would: the digit whose
        /// drawing in the same font fits the image best, the red noise lines left aside.
        /// </summary>
        public string Code(bool login = false)
        {
            // Asks for one digit in a 12-pixel-wide image; s=L is added for the code the login
            // form checks.
            byte[] gif = Bytes("RndCode.aspx?n=1&w=12&ftcolor=Black&bgcolor=White&drcolor=Red" + (login ? "&s=L" : ""));
            using (Bitmap image = new Bitmap(new MemoryStream(gif)))
            using (Font font = new Font("Arial", 9, FontStyle.Bold))
            {
                // Each digit 0 to 9 is drawn in bold Arial at (1,1) on a white 12 by 18 canvas and
                // scored by mismatched pixels. OrderBy is stable, so the lowest score wins and a
                // tie goes to the smaller digit.
                return Enumerable.Range(0, 10).OrderBy(digit =>
                {
                    using (Bitmap drawn = new Bitmap(12, 18))
                    using (Graphics g = Graphics.FromImage(drawn))
                    {
                        g.Clear(Color.White);
                        g.DrawString(digit.ToString(), font, Brushes.Black, 1, 1);
                        int misses = 0;
                        for (int x = 0; x < 12; x++)
                            for (int y = 0; y < 18; y++)
                            {
                                Color c = image.GetPixel(x, y);
                                // Only dark pixels or pixels with high green are compared. White
                                // (255,255,255) counts as light and black as dark, while a red
                                // noise pixel such as (255,0,0) is skipped.
                                if (c.R < 128 || c.G >= 128)
                                    misses += (c.R < 128) == (drawn.GetPixel(x, y).R < 128) ? 0 : 1;
                            }
                        return misses;
                    }
                }).First().ToString();
            }
        }

        public string Remark(string article, string guest, string body)
        {
            // Code() runs before Post in the same browser, so the post carries the cookies set
            // with the code image.
            return Post("TopicRead.aspx?id=" + article, "Guest", guest, "Body", body, "Rnd", Code());
        }

        public string Login(string user, string password)
        {
            return Post("belreviaLogin.aspx", "u_name", user, "u_pwd", password, "r_code", Code(true));
        }
    }
}
