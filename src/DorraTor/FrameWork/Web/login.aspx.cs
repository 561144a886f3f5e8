/*
 * Handles the login page's first load. It sends requests from two fixed client addresses to an
 * error page. When a session already exists, it shows a notice with the current user and a link
 * into the framework, unless the query asks to change user. It then builds InitUrl from the query
 * string, where frameUrl wraps initUrl and every other parameter is appended.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using Partner.Util;
using DorraTor.EaLogin;

// 用户登录
namespace DorraTor.FrameWork.Web
{
    public partial class Login : PageBase
    {
        /// <summary>
        /// 传入登录页面时用于跳转的URL参数
        /// </summary>
        public string InitUrl = string.Empty;

        /// <summary>
        /// 客户端的IP
        /// </summary>
        private string ClientIP
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    // The first non-empty source wins: the forwarded-for header, then REMOTE_ADDR,
                    // then UserHostAddress.
                    string ip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                    if (string.IsNullOrEmpty(ip))
                        ip = Request.ServerVariables["REMOTE_ADDR"];
                    if (string.IsNullOrEmpty(ip))
                        ip = Request.UserHostAddress;
                    return ip;
                }
                // With no current HTTP context, this placeholder is returned and never matches the
                // blocked addresses.
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect(string) ends the response, so blocked clients never reach the code
            // below.
            if (ClientIP == "203.0.113.1" || ClientIP == "203.0.113.2")
            {
                Response.Redirect("/error.htm");
            }

            title.InnerText = DorraTor.FrameWork.Utility.Const.SiteName;

            string action = this.PTNRequest.GetQueryString("action");
            if (EaUser.IsLogin)
            {
                EaUser client = EaUser.Instance;
                // With action=change, the notice stays hidden so the logged-in user can sign in as
                // someone else.
                if (action != "change")
                {
                    li_loginCheck_word.InnerHtml = string.Format("<p>您当前以<span style='font-weight: bold'>{0}({1})</span>登录，如需切换用户请点击<a href='javascript:void(0)' onclick='toggleLogin();'>切换登录</a>，否则点<a href='{2}'>这里>></a>直接访问EA</p>", HttpUtility.HtmlEncode(string.IsNullOrEmpty(client.UserName) ? client.Account : client.UserName), HttpUtility.HtmlEncode(client.UserID.ToString()), DorraTor.FrameWork.Utility.Const.FrameWorkUrl);
                    li_loginCheck.Style.Add(HtmlTextWriterStyle.Display, "block");
                    loginContainer.Style.Add(HtmlTextWriterStyle.Display, "none");
                    loginbtnContainer.Style.Add(HtmlTextWriterStyle.Display, "none");
                    checkLoginedIE6Bug.Style.Add(HtmlTextWriterStyle.Display, "block");
                }
                else
                {
                    checkLoginedIE6Bug.Style.Add(HtmlTextWriterStyle.Display, "none");
                }

                // Prefills the account box with the account name, or with the numeric UserID when
                // no account is set.
                if (!string.IsNullOrEmpty(client.Account))
                {
                    userID.Value = client.Account;
                }
                else
                {
                    userID.Value = client.UserID.ToString();
                }
            }

            // 解析入参
            string frameUrl = this.PTNRequest.GetQueryString("frameUrl");
            string initUrl = this.PTNRequest.GetQueryString("initUrl");

            // An empty initUrl falls back to the framework's home URL.
            if (initUrl.Length == 0)
                initUrl = DorraTor.FrameWork.Utility.Const.FrameWorkUrl;

            // For example, frameUrl=/f.aspx and initUrl=/a?b=1 give /f.aspx?initUrl=%2fa%3fb%3d1.
            if (string.IsNullOrEmpty(frameUrl))
                InitUrl = initUrl;
            else
                InitUrl = string.Format("{0}?initUrl={1}", frameUrl, HttpUtility.UrlEncode(initUrl));

            NameValueCollection rqs = Request.QueryString;
            foreach (string key in rqs.Keys)
            {
                if (key != "initUrl" && key != "frameUrl")
                {
                    // Uses "&" when a "?" appears after the first character, otherwise "?". For
                    // example, /main.aspx with action=change becomes /main.aspx?action=change.
                    InitUrl += InitUrl.IndexOf("?") > 0 ? "&" : "?";
                    InitUrl += key + "=" + rqs[key];
                }
            }

            userID.Attributes["title"] = "您的账号";
        }
    }
}
