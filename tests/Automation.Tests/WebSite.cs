using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Automation.Foundation;
using Automation.Foundation.Data;

namespace Automation.Tests
{
    /// <summary>
    /// The web interface as site.sh starts it, on its own port, for the tests of one class.
    /// </summary>
    public class WebSite : IDisposable
    {
        public const int Port = 8190;
        static readonly string Script = Path.Combine(TestEnvironment.Root, "003_AutomationInterface/site.sh");

        public WebSite()
        {
            TestEnvironment.Run("bash", Script + " start " + Port, TestEnvironment.Root, 60);
        }

        public void Dispose()
        {
            TestEnvironment.Run("bash", Script + " stop " + Port, TestEnvironment.Root, 60);
        }
    }

    /// <summary>
    /// A browser-like client: the user's name in a Basic header, the session cookie, redirects
    /// followed, and postbacks that send the page's form fields as a browser does.
    /// </summary>
    public class Browser
    {
        readonly CookieContainer cookies = new CookieContainer();
        readonly string authorization;
        public string Url { get; private set; }
        /// <summary>
        /// Every URL the last request reached, redirects included.
        /// </summary>
        public List<string> Trail { get; } = new List<string>();
        public string Html { get; private set; }
        public int Status { get; private set; }

        public Browser(string user)
        {
            authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":"));
        }

        /// <summary>
        /// A popup of the given page: the same user and session.
        /// </summary>
        public Browser(Browser opener)
        {
            authorization = opener.authorization;
            cookies = opener.cookies;
        }

        /// <summary>
        /// Another user posting back the page that the given browser holds.
        /// </summary>
        public Browser(string user, Browser page) : this(user)
        {
            Url = page.Url;
            Html = page.Html;
        }

        public string Get(string path)
        {
            return Send("GET", "http://127.0.0.1:" + WebSite.Port + path, null, null);
        }

        public byte[] GetBytes(string path)
        {
            using (var client = new WebClient())
            {
                client.Headers["Authorization"] = authorization;
                return client.DownloadData("http://127.0.0.1:" + WebSite.Port + path);
            }
        }

        /// <summary>
        /// Posts the current page's form back: target and argument name the event, and fields (by
        /// control ID) replace the values the page holds; a null value leaves a field out, as an
        /// unchecked box.
        /// </summary>
        public string PostBack(string target, string argument = "", params string[] fields)
        {
            var body = new StringBuilder();
            foreach (var field in Form(target, argument, fields)) body.Append(body.Length == 0 ? string.Empty : "&").Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value));
            return Send("POST", Url, Encoding.UTF8.GetBytes(body.ToString()), "application/x-www-form-urlencoded");
        }

        /// <summary>
        /// The fields a browser posts from the current page, with the event and the given changes.
        /// </summary>
        Dictionary<string, string> Form(string target, string argument, string[] fields)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input([^>]*)>", RegexOptions.IgnoreCase))
            {
                string type = Attribute(m.Groups[1].Value, "type") ?? "text", name = Attribute(m.Groups[1].Value, "name");
                if (name == null || type == "submit" || type == "image" || type == "button" || type == "file") continue;
                if ((type == "checkbox" || type == "radio") && !m.Groups[1].Value.Contains("checked")) continue;
                form[name] = WebUtility.HtmlDecode(Attribute(m.Groups[1].Value, "value") ?? (type == "checkbox" ? "on" : string.Empty));
            }
            foreach (Match m in Regex.Matches(Html, "<select([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                Match selected = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>", RegexOptions.IgnoreCase);
                if (!selected.Success) selected = Regex.Match(m.Groups[2].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
                if (selected.Success) form[Attribute(m.Groups[1].Value, "name")] = WebUtility.HtmlDecode(Attribute(selected.Value, "value") ?? string.Empty);
            }
            foreach (Match m in Regex.Matches(Html, "<textarea([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                form[Attribute(m.Groups[1].Value, "name")] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            }
            form["__EVENTTARGET"] = target == null ? string.Empty : Name(target);
            form["__EVENTARGUMENT"] = argument;
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                if (fields[i + 1] == null) form.Remove(Name(fields[i])); else form[Name(fields[i])] = fields[i + 1];
            }
            return form;
        }

        /// <summary>
        /// Clicks a button with a file chosen in the given file input: the page's form, the button
        /// and the file go as a multipart form, as a browser sends it.
        /// </summary>
        public string Upload(string input, string fileName, string contentType, byte[] content, string button, params string[] fields)
        {
            string boundary = "----AutomationTests" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            Action<string> write = s => { byte[] bytes = Encoding.UTF8.GetBytes(s); body.Write(bytes, 0, bytes.Length); };
            foreach (var field in Form(null, string.Empty, fields.Concat(new[] { button, ButtonText(button) }).ToArray()))
            {
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            }
            write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + Name(input) + "\"; filename=\"" + fileName + "\"\r\nContent-Type: " + contentType + "\r\n\r\n");
            body.Write(content, 0, content.Length);
            write("\r\n--" + boundary + "--\r\n");
            return Send("POST", Url, body.ToArray(), "multipart/form-data; boundary=" + boundary);
        }

        /// <summary>
        /// Clicks a button: its name and text go with the form.
        /// </summary>
        public string Click(string button, params string[] fields)
        {
            return PostBack(null, string.Empty, fields.Concat(new[] { button, ButtonText(button) }).ToArray());
        }

        string ButtonText(string button)
        {
            return WebUtility.HtmlDecode(Attribute(Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(Name(button)) + "\"[^>]*>").Value, "value"));
        }

        /// <summary>
        /// The form name of the control whose ID ends the name, or the name itself.
        /// </summary>
        public string Name(string id)
        {
            Match m = Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            if (!m.Success) m = Regex.Match(Html, "__doPostBack\\((?:'|&#39;)([^'&]*\\$" + Regex.Escape(id) + ")(?:'|&#39;)");
            return m.Success ? m.Groups[1].Value : id;
        }

        /// <summary>
        /// The value that the list with the given ID posts for the item with the given text.
        /// </summary>
        public string Option(string id, string text)
        {
            Match list = Regex.Match(Html, "<select[^>]*name=\"[^\"]*\\$" + Regex.Escape(id) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            return Regex.Match(list.Groups[1].Value, "<option[^>]*value=\"([^\"]*)\"[^>]*>" + Regex.Escape(text) + "</option>").Groups[1].Value;
        }

        /// <summary>
        /// The postback name of the control with the given ID in the grid row that holds a cell
        /// with the given text.
        /// </summary>
        public string Row(string cellText, string id)
        {
            foreach (Match row in Regex.Matches(Html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
            {
                if (!Regex.IsMatch(row.Value, ">\\s*" + Regex.Escape(cellText) + "\\s*<")) continue;
                Match m = Regex.Match(row.Value, "__doPostBack\\((?:'|&#39;)([^'&]*\\$" + Regex.Escape(id) + ")(?:'|&#39;)");
                if (!m.Success) m = Regex.Match(row.Value, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
                if (m.Success) return m.Groups[1].Value;
            }
            return null;
        }

        static string Attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        string Send(string method, string url, byte[] body, string contentType)
        {
            Trail.Clear();
            for (int hop = 0; hop < 10; hop++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.AllowAutoRedirect = false;
                request.CookieContainer = cookies;
                request.Headers["Authorization"] = authorization;
                if (body != null)
                {
                    request.ContentType = contentType;
                    using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
                }
                HttpWebResponse response;
                try { response = (HttpWebResponse)request.GetResponse(); }
                catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    Url = url;
                    Trail.Add(url);
                    Status = (int)response.StatusCode;
                    Html = reader.ReadToEnd();
                    string location = response.Headers["Location"];
                    if (Status < 300 || Status >= 400 || location == null) return Html;
                    url = new Uri(new Uri(url), location).ToString();
                    method = "GET";
                    body = null;
                }
            }
            return Html;
        }
    }
}
