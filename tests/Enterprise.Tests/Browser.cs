using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Enterprise.Tests
{
    /// <summary>
    /// 一次 HTTP 应答：状态、正文（UTF-8）、重定向地址
    /// </summary>
    public class Reply
    {
        public HttpStatusCode Status { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }

        public override string ToString()
        {
            return (int)Status + " " + Location + "\n" + Body;
        }
    }

    /// <summary>
    /// 像浏览器一样访问站点：自己的 Cookie（会话），默认不跟随重定向
    /// </summary>
    public class Browser : IDisposable
    {
        readonly HttpClient http;

        public CookieContainer Cookies { get; } = new CookieContainer();

        public Browser(string baseUrl, bool followRedirects = false)
        {
            var handler = new HttpClientHandler { CookieContainer = Cookies, UseCookies = true, AllowAutoRedirect = followRedirects };
            http = new HttpClient(handler) { BaseAddress = new Uri(baseUrl), Timeout = TimeSpan.FromMinutes(3) };
        }

        public Reply Get(string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, path));
        }

        public Reply PostForm(string path, IDictionary<string, string> fields)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new FormUrlEncodedContent(fields) });
        }

        /// <summary>
        /// 像 HDGrid 页的脚本那样 POST 一个 JSON 正文（ajaxpro 处理程序）
        /// </summary>
        public Reply PostJson(string path, object args)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(System.Text.Json.JsonSerializer.Serialize(args), Encoding.UTF8, "application/json") });
        }

        /// <summary>
        /// WebForms 回发：先 GET 页面，取出 __VIEWSTATE 等隐藏域，与给定字段一起 POST 回同一地址
        /// </summary>
        public Reply PostBack(string path, IDictionary<string, string> fields)
        {
            Reply page = Get(path);
            if (page.Status != HttpStatusCode.OK)
                throw new Exception("GET " + path + " before the post-back answered " + page);
            var form = new Dictionary<string, string> { ["__EVENTTARGET"] = "", ["__EVENTARGUMENT"] = "" };
            foreach (string name in new[] { "__VIEWSTATE", "__VIEWSTATEGENERATOR", "__EVENTVALIDATION" })
            {
                string value = Hidden(page.Body, name);
                if (value != null)
                    form[name] = value;
            }
            foreach (var field in fields)
                form[field.Key] = field.Value;
            return PostForm(path, form);
        }

        /// <summary>
        /// 登录处理程序：成功 "1$登录成功"，拒绝 "0$原因"，用户名属于多个单位时 "3$id,名称;..."
        /// </summary>
        public string Login(string user, string pwd, string corpId = "")
        {
            var reply = PostForm("/Handler/Login.ashx", new Dictionary<string, string>
            {
                ["UserID"] = user,
                ["Pwd"] = pwd,
                ["SessionDay"] = "0",
                ["CorpID"] = corpId,
                ["NowTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            });
            return reply.Body;
        }

        /// <summary>
        /// 页面中名为 name 的 input 的 value（没有时为 null）
        /// </summary>
        public static string Hidden(string html, string name)
        {
            foreach (Match input in Regex.Matches(html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                Match n = Regex.Match(input.Value, @"\bname\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase);
                if (n.Success && n.Groups[1].Value == name)
                {
                    Match v = Regex.Match(input.Value, @"\bvalue\s*=\s*""([^""]*)""", RegexOptions.IgnoreCase);
                    return v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
                }
            }
            return null;
        }

        /// <summary>
        /// WebForms 回发（multipart/form-data）：先 GET 页面取出 __VIEWSTATE 等隐藏域，与给定字段及一个文件一起 POST 回同一地址
        /// </summary>
        public Reply PostBackFile(string path, IDictionary<string, string> fields, string fileField, string fileName, byte[] content)
        {
            Reply page = Get(path);
            if (page.Status != HttpStatusCode.OK)
                throw new Exception("GET " + path + " before the post-back answered " + page);
            var form = new MultipartFormDataContent();
            foreach (string name in new[] { "__VIEWSTATE", "__VIEWSTATEGENERATOR", "__EVENTVALIDATION" })
            {
                string value = Hidden(page.Body, name);
                if (value != null)
                    form.Add(new StringContent(value), name);
            }
            foreach (var field in fields)
                form.Add(new StringContent(field.Value), field.Key);
            form.Add(new ByteArrayContent(content), fileField, fileName);
            return Send(new HttpRequestMessage(HttpMethod.Post, path) { Content = form });
        }

        Reply Send(HttpRequestMessage request)
        {
            using (request)
            using (var resp = http.SendAsync(request).GetAwaiter().GetResult())
            {
                byte[] bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                return new Reply
                {
                    Status = resp.StatusCode,
                    Body = Encoding.UTF8.GetString(bytes),
                    Location = resp.Headers.Location?.ToString(),
                };
            }
        }

        public void Dispose()
        {
            http.Dispose();
        }
    }
}
