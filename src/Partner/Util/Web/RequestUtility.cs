/*
 * Wraps reads from the current ASP.NET request behind one shared helper: HTTP method checks,
 * browser detection, client address, URL parts, and typed lookups of form fields, query-string
 * values, general request values and server variables. Every member reads HttpContext.Current at
 * call time, so it works only while a request is being handled and keeps no request data itself.
 * Typed getters return a fallback (empty string, 0, DateTime.MinValue or a caller default) when
 * the key is absent; otherwise they pass the raw text to TypeParse. PageBase gives pages short
 * properties for the helper and the action parameter.
 */
using System;
using System.Web;

namespace Partner.Util.Web
{
    /// <summary>
    /// Partner.Util.Web.RequestUtility
    /// </summary>
    public class RequestUtility
    {
        //静态私有变量
        private static RequestUtility _Current;

        /// <summary>
        /// 构造
        /// </summary>
        protected RequestUtility()
        {
        }

        /// <summary>
        /// 当前实例
        /// </summary>
        public static RequestUtility Instance
        {
            get
            {
                // Creates the instance on first access and returns the same object afterwards; the
                // constructor is protected, so other code reaches it only through here or a
                // subclass.
                if (_Current == null)
                {
                    _Current = new RequestUtility();
                }
                return _Current;
            }
        }

        /// <summary>
        /// 判断当前页面是否接收到了Post请求
        /// </summary>
        /// <returns>是否接收到了Post请求</returns>
        public bool IsPost()
        {
            // String.Equals compares ordinally and case-sensitively, so only the exact uppercase
            // method name matches.
            return HttpContext.Current.Request.HttpMethod.Equals("POST");
        }

        /// <summary>
        /// 判断当前页面是否接收到了Get请求
        /// </summary>
        /// <returns>是否接收到了Get请求</returns>
        public bool IsGet()
        {
            // Same exact, case-sensitive comparison as IsPost.
            return HttpContext.Current.Request.HttpMethod.Equals("GET");
        }

        /// <summary>
        /// 判断是否来自浏览器的请求
        /// </summary>
        public bool IsBrowserGet()
        {
            string[] strBrowsers = new string[]
				{
				  "ie" ,
				  "opera" ,
				  "netscape",
				  "mozilla",
				  "konqueror",
				  "firefox"
				};

            // Lowercases the reported browser type and looks for each listed name as a substring,
            // so a type such as firefox3 matches firefox. The first hit returns true; no hit
            // returns false.
            string currentBrowser = HttpContext.Current.Request.Browser.Type.ToLower();
            for (int i = 0; i < strBrowsers.Length; i++)
            {
                if (currentBrowser.IndexOf(strBrowsers[i]) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取用户的IP
        /// </summary>
        /// <returns>用户的IP</returns>
        public static string GetUserHostAddress()
        {
            // Static, unlike the other members, so it is called on the class rather than through
            // Instance.
            return HttpContext.Current.Request.UserHostAddress;
        }
        /// <summary>
        /// 获取URLReferrer
        /// </summary>
        public string GetUrlReferrer()
        {

            string retVal = null;
            try
            {
                // UrlReferrer is null when the request has no Referer header; the exception from
                // calling ToString on it is swallowed, and the method returns an empty string
                // instead.
                retVal = HttpContext.Current.Request.UrlReferrer.ToString();
            }
            catch
            {
            }
            return retVal == null ? "" : retVal;
        }

        /// <summary>
        /// 获取当前主机头部信息
        /// </summary>
        public string GetCurrentFullHost()
        {
            HttpRequest request = HttpContext.Current.Request;
            // Appends the port only when it is not the scheme's default: a request on port 8080
            // gives host:8080, while port 80 over http gives just host.
            if (!request.Url.IsDefaultPort)
            {
                return string.Format("{0}:{1}", request.Url.Host, request.Url.Port.ToString());
            }
            return request.Url.Host;
        }

        /// <summary>
        /// 获取当前请求的原始 URL(URL 中域信息之后的部分,包括查询字符串(如果存在))
        /// </summary>
        /// <returns>原始 URL</returns>
        public string GetRawUrl()
        {
            return HttpContext.Current.Request.RawUrl;
        }

        /// <summary>
        /// 得到当前页面的URL
        /// </summary>
        /// <returns>当前页面的URL</returns>
        public string GetUrl()
        {
            // Returns the whole absolute URL, including scheme, host and query string.
            return HttpContext.Current.Request.Url.ToString();
        }

        /// <summary>
        /// 获取主机名
        /// </summary>
        /// <returns>主机名</returns>
        public string GetHost()
        {
            return HttpContext.Current.Request.Url.Host;
        }

        /// <summary>
        /// 获取当前页面的Page名称
        /// </summary>
        /// <returns>当前页面的Page名称</returns>
        public string GetPageName()
        {
            // Takes the last segment of the path, which excludes the query string, and lowercases
            // it. /shop/Detail.aspx gives detail.aspx; a path ending in a slash gives an empty
            // string.
            string[] ssTemp = HttpContext.Current.Request.Url.AbsolutePath.Split('/');
            return ssTemp[ssTemp.Length - 1].ToLower();
        }

        #region  表单操作

        /// <summary>
        /// 获取String型的表单项的值
        /// </summary>
        /// <param name="paramName">表单项名称</param>
        /// <returns>表单项的值</returns>
        public string GetFormString(string paramName)
        {
            // A missing field returns an empty string rather than null.
            return HttpContext.Current.Request.Form[paramName] == null ? string.Empty : HttpContext.Current.Request.Form[paramName].ToString();
        }

        /// <summary>
        /// 获取Int32型的表单项的值
        /// </summary>
        /// <param name="paramName">表单项名称</param>
        /// <returns>表单项的值</returns>
        public int GetFormInt32(string paramName)
        {
            // A missing field returns 0 without calling TypeParse; a present field's text is
            // handed to TypeParse.ToInt32.
            return HttpContext.Current.Request.Form[paramName] == null ? 0 : TypeParse.ToInt32(HttpContext.Current.Request.Form[paramName]);
        }

		/// <summary>
        /// 获取Int32型的表单项的值
        /// </summary>
        /// <param name="paramName">表单项名称</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>表单项的值</returns>
        public int GetFormInt32(string paramName, int defaultValue)
        {
            // The caller's default is returned when the field is absent and is also passed to
            // TypeParse along with the text when it is present.
            return HttpContext.Current.Request.Form[paramName] == null ? defaultValue : TypeParse.ToInt32(HttpContext.Current.Request.Form[paramName], defaultValue);
        }

        /// <summary>
        /// 获取Int64型的表单项的值
        /// </summary>
        /// <param name="paramName">表单项名称</param>
        /// <returns>表单项的值</returns>
        public long GetFormInt64(string paramName)
        {
            return HttpContext.Current.Request.Form[paramName] == null ? 0 : TypeParse.ToInt64(HttpContext.Current.Request.Form[paramName]);
        }

        /// <summary>
        /// Takes an int default, widened to long for the absent case and passed to
        /// TypeParse.ToInt64 otherwise.
        /// </summary>
        public long GetFormInt64(string paramName, int defaultValue)
        {
            return HttpContext.Current.Request.Form[paramName] == null ? defaultValue : TypeParse.ToInt64(HttpContext.Current.Request.Form[paramName], defaultValue);
        }

        /// <summary>
        /// 获取DateTime型的表单项的值
        /// </summary>
        /// <param name="paramName">表单项名称</param>
        /// <returns>表单项的值</returns>
        public DateTime GetFormDateTime(string paramName)
        {
            // Delegates to the two-argument overload with DateTime.MinValue as the fallback.
            return GetFormDateTime(paramName, DateTime.MinValue);
        }

        /// <summary>
        /// 获取DateTime型的表单项的值
        /// </summary>
        /// <param name="paramName">表单项名称</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>表单项的值</returns>
        public DateTime GetFormDateTime(string paramName, DateTime defaultValue)
        {
            return (HttpContext.Current.Request.Form[paramName] == null) ? defaultValue : TypeParse.ToDateTime(HttpContext.Current.Request.Form[paramName], defaultValue);
        }

        #endregion

        #region QueryString操作

        /// <summary>
        /// 获取QueryString型的值
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <returns>参数的值</returns>
        /// <remarks>缺省返回值为System.String.Empty</remarks>
        public string GetQueryString(string paramName)
        {
            // A missing key returns an empty string; a present value is returned as received,
            // without conversion.
            return (HttpContext.Current.Request.QueryString[paramName] == null) ? string.Empty : HttpContext.Current.Request.QueryString[paramName];
        }

        /// <summary>
        /// 获取Int32型的QueryString的值
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <returns>参数的值</returns>
        /// <remarks>缺省返回值为0</remarks>
        public int GetQueryInt32(string paramName)
        {
            return (HttpContext.Current.Request.QueryString[paramName] == null) ? 0 : TypeParse.ToInt32(HttpContext.Current.Request.QueryString[paramName]);
        }

        /// <summary>
        /// 获取Int32型的QueryString的值
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>参数的值</returns>
        public int GetQueryInt32(string paramName, int defaultValue)
        {
            return HttpContext.Current.Request.QueryString[paramName] == null ? defaultValue : TypeParse.ToInt32(HttpContext.Current.Request.QueryString[paramName], defaultValue);
        }

        /// <summary>
        /// 获取Int64型的QueryString的值
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <returns>参数的值</returns>
        public long GetQueryInt64(string paramName)
        {
            return HttpContext.Current.Request.QueryString[paramName] == null ? 0 : TypeParse.ToInt64(HttpContext.Current.Request.QueryString[paramName]);
        }

        /// <summary>
        /// Mirrors the form variant, with the query string as the source and an int default widened
        /// to long.
        /// </summary>
        public long GetQueryInt64(string paramName, int defaultValue)
        {
            return HttpContext.Current.Request.QueryString[paramName] == null ? defaultValue : TypeParse.ToInt64(HttpContext.Current.Request.QueryString[paramName], defaultValue);
        }


        /// <summary>
        /// 获取DateTime型的QueryString的值
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <returns>参数的值</returns>
        /// <remarks>缺省返回值为System.DateTime.MinValue</remarks>
        public DateTime GetQueryDateTime(string paramName)
        {
            return GetQueryDateTime(paramName, DateTime.MinValue);
        }

        /// <summary>
        /// 获取DateTime型的QueryString的值
        /// </summary>
        /// <param name="paramName">参数名称</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>参数的值</returns>
        public DateTime GetQueryDateTime(string paramName, DateTime defaultValue)
        {
            return (HttpContext.Current.Request.QueryString[paramName] == null) ? defaultValue : TypeParse.ToDateTime(HttpContext.Current.Request.QueryString[paramName], defaultValue);
        }

        #endregion


        #region Request操作

        /// <summary>
        /// 获取Int32型的值(如果参数的值不是合法的整形字符, 则返回0).
        /// 
        /// 注意：不能保证用户的请求中一定带有指定字符串副本！
        /// </summary>
        /// <param name="paramName">要获取参数的名称</param>
        /// <returns>参数的值</returns>
        public int GetInt32(string paramName)
        {
            // The HttpRequest indexer searches the query string, form, cookies and server
            // variables in that order, so the value may come from any of them; absence returns 0.
            return (HttpContext.Current.Request[paramName] == null) ? 0 : TypeParse.ToInt32(HttpContext.Current.Request[paramName]);
        }

        /// <summary>
        /// 获取Int32型的值
        /// </summary>
        /// <param name="paramName">要获取参数的名称</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>参数的值</returns>
        public int GetInt32(string paramName, int defaultValue)
        {
            return HttpContext.Current.Request[paramName] == null ? defaultValue : TypeParse.ToInt32(HttpContext.Current.Request[paramName], defaultValue);
        }


        public long GetInt64(string paramName)
        {
            return HttpContext.Current.Request[paramName] == null ? 0 : TypeParse.ToInt64(HttpContext.Current.Request[paramName]);
        }

        public long GetInt64(string paramName, int defaultValue)
        {
            return HttpContext.Current.Request[paramName] == null ? defaultValue : TypeParse.ToInt64(HttpContext.Current.Request[paramName], defaultValue);
        }

        /// <summary>
        /// 获取DateTime型的值
        /// </summary>
        /// <param name="paramName">要获取参数的名称</param>
        /// <returns>参数的值</returns>
        public DateTime GetDateTime(string paramName)
        {
            // Delegates to the two-argument overload with DateTime.MinValue as the fallback.
            return GetDateTime(paramName, DateTime.MinValue);
        }

        /// <summary>
        /// 获取DateTime型的值
        /// </summary>
        /// <param name="paramName">要获取参数的名称</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>参数的值</returns>
        public DateTime GetDateTime(string paramName, DateTime defaultValue)
        {
            return (HttpContext.Current.Request[paramName] == null) ? defaultValue : TypeParse.ToDateTime(HttpContext.Current.Request[paramName], defaultValue);
        }

        /// <summary>
        /// 获取String型的值
        /// 注意：不能保证用户的请求中一定带有指定字符串副本，当不存在时返回String.Empty
        /// </summary>
        /// <param name="paramName">要获取参数的名称</param>
        /// <returns>参数的值</returns>
        public string GetString(string paramName)
        {
            // Uses the same combined lookup as the numeric getters and returns the first match's
            // text, or an empty string.
            return (HttpContext.Current.Request[paramName] == null) ? string.Empty : HttpContext.Current.Request[paramName];
        }
        #endregion

        /// <summary>
        /// 获取视图项服务器变量
        /// </summary>
        /// <param name="strName">Item名称</param>
        /// <returns>Item值</returns>
        public string GetServerString(string strName)
        {
            // Reads a server variable by name; a missing variable yields an empty string.
            return (HttpContext.Current.Request.ServerVariables[strName] == null) ? "" : HttpContext.Current.Request.ServerVariables[strName].ToString();
        }
    }

    /// <summary>
    /// Page基类
    /// </summary>
    public class PageBase : System.Web.UI.Page
    {
        /// <summary>
        /// 在页面内部 RequestUtility.Instance.GetString("action") 简写
        /// </summary>
        protected string Action
        {
            get
            {
                // Reads the action parameter from any request collection through the shared
                // helper; an absent parameter gives an empty string.
                return PTNRequest.GetString("action");
            }
        }

        /// <summary>
        /// 在页面内部 RequestUtility.Instance 简写
        /// </summary>
        protected RequestUtility PTNRequest
        {
            get
            {
                // Returns the shared instance, so every page uses the same helper object.
                return RequestUtility.Instance;
            }
        }
    }
}
