/*
 * Acts as a small browser against Site: Get and Post both go through Send, which retries and calls
 * SendOnce, and every call overwrites Status, Location, Html and Url with the latest answer. Post
 * builds its body from the Html and Url left by the previous call, so a page must be read before
 * it is posted. The CookieContainer carries the sign-in cookie between calls on the same instance,
 * and SignedIn only inspects it. Methods return this, so calls chain as in Admin.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Appform.Tests
{
    /// <summary>
    /// A browser for the started site (README's start): keeps cookies, follows no redirect by itself, and posts a
    /// page's form back with its hidden fields and the button pressed.
    /// </summary>
    public class Http
    {
        /// <summary>
        /// SITE_URL overrides the address; the default includes the port, which tests compare
        /// against in redirect targets.
        /// </summary>
        public static string Site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";

        private readonly CookieContainer cookies = new CookieContainer();

        public CookieContainer Cookies { get { return cookies; } }

        public int Status;
        public string Location;
        public string Html;
        public string Url;

        /// <summary>
        /// Whether the site's sign-in cookie is held.
        /// </summary>
        public bool SignedIn
        {
            get
            {
                foreach (Cookie c in cookies.GetCookies(new Uri(Site)))
                {
                    // Any cookie whose name ends in AUTH counts, but only while its value is
                    // non-empty.
                    if (c.Name.EndsWith("AUTH") && c.Value != "")
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A browser signed in as the administrator.
        /// </summary>
        public static Http Admin()
        {
            return new Http().Get("/Appform/login.aspx").Post("Button1", "txt_username", "admin", "txt_pwd", "123456");
        }

        public Http Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>
        /// Posts the form of the page last read, with its fields changed as given, pressing the button.
        /// </summary>
        public Http Post(string button, params string[] fields)
        {
            NameValueCollection form = new NameValueCollection();
            // Only hidden inputs whose type is written in double quotes are copied, which carries
            // WebForms state such as the view state; visible inputs must be given in fields.
            foreach (Match m in Regex.Matches(Html, @"<input[^>]*type=""hidden""[^>]*>"))
            {
                string name = Attr(m.Value, "name");
                if (name != null)
                {
                    // A hidden input without a value is sent as an empty string.
                    form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
                }
            }
            // fields alternates name and value; a trailing name without a value is ignored, and a
            // given field replaces a hidden field of the same name.
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            if (button != null)
            {
                // The pressed button is sent by name with an arbitrary value; WebForms identifies
                // the clicked button by its name being present.
                form[button] = "x";
            }
            StringBuilder body = new StringBuilder();
            foreach (string key in form)
            {
                // Each pair ends with an ampersand, so the body carries one trailing separator.
                body.Append(WebUtility.UrlEncode(key) + "=" + WebUtility.UrlEncode(form[key]) + "&");
            }
            // The first form tag's action is resolved against the page's own address, so action
            // "login.aspx" read from /Appform/login.aspx posts to /Appform/login.aspx.
            string action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action"));
            return Send(new Uri(new Uri(Url), action).PathAndQuery, body.ToString());
        }

        private static string Attr(string tag, string name)
        {
            // Matches only attributes preceded by whitespace and written in double quotes; name is
            // put into the pattern as given.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// A GET is asked again while the site answers as it does when it restarts (after a test saved web.config).
        /// </summary>
        private Http Send(string path, string body)
        {
            // A GET is tried up to eleven times, one second apart, while the answer is 500 or
            // above or an empty 200; a POST is sent once, so a form is never submitted twice.
            for (int i = 0; ; i++)
            {
                SendOnce(path, body);
                if (body != null || i == 10 || (Status < 500 && !(Status == 200 && Html == "")))
                {
                    return this;
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        private void SendOnce(string path, string body)
        {
            Url = Site + path;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            request.CookieContainer = cookies;
            // Redirects are not followed, so tests can check the 3xx status and the Location
            // header themselves.
            request.AllowAutoRedirect = false;
            request.UserAgent = "Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0";
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.ContentLength = data.Length;
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(data, 0, data.Length);
                }
            }
            HttpWebResponse response;
            // Error statuses such as 404 or 500 throw WebException; their response is read anyway
            // so Status and Html reflect it, while failures with no response at all still throw.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // The body is always decoded as UTF-8, whatever charset the response declares.
                Status = (int)response.StatusCode;
                Location = response.Headers["Location"];
                Html = reader.ReadToEnd();
            }
        }
    }
}
