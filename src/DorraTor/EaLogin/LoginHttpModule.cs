/*
 * Checks login state before each page handler runs. For .aspx requests from users who are not
 * logged in, it replaces the response with a script that sends the browser to the login page. The
 * result of the check is kept in the session under IsLogin, which is removed for exempt pages and
 * for requests that are not pages. UserHandle decides which pages are exempt, which skip the
 * redirect, and where the user goes after logging in.
 */
using System;
using System.Web;
using DorraTor.FrameWork.Utility;

namespace DorraTor.EaLogin
{
    public class LoginHttpModule : IHttpModule
    {
        #region IHttpModule 成员

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            // PreRequestHandlerExecute runs after session state is acquired, so Session can be
            // read and written in the handler.
            context.PreRequestHandlerExecute += new EventHandler(context_PreRequestHandlerExecute);
        }

        #endregion

        void context_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;

            string domain = app.Request.Url.Authority;
            string url = app.Request.Url.LocalPath;

            bool isWeb = false;
            // Tests, ignoring case, that the path ends in .aspx. For example, "/Home/List.aspx"
            // has length 15 and LastIndexOf returns 10, which equals 15 - 5.
            if (url.ToUpper().LastIndexOf(".ASPX") == url.Length - 5)
            {
                isWeb = true;
            }

            if (UserHandle.PageCheck(url, UserHandle.CheckType.NoCheck))
            {
                if (HttpContext.Current.Session != null)
                {
                    app.Session.Remove("IsLogin");
                }

                return;
            }
            if (isWeb)
            {
                bool isLogin = UserHandle.LoginCheck() == 1;
                // The second check, LoginCheck3, is tried only for local requests addressed to
                // localhost.
                if (!isLogin && HttpContext.Current.Request.IsLocal && HttpContext.Current.Request.Url.Host == "localhost")
                {
                    isLogin = UserHandle.LoginCheck3() == 1;
                }

                if (HttpContext.Current.Session != null)
                {
                    app.Session["IsLogin"] = isLogin;
                }

                if (isLogin)
                {
                    return;
                }

                bool check = UserHandle.PageCheck(url, UserHandle.CheckType.NoRedirect);
                if (!check)
                {
                    string initUrl = UserHandle.LoginDirect(url);
                    bool isPopWindow = UserHandle.PageCheck(initUrl, UserHandle.CheckType.NoFrame);
                    // When LoginDirect gives back the requested path, the full request URL, query
                    // string included, becomes the return address.
                    if (initUrl == url)
                    {
                        initUrl = app.Request.Url.ToString();
                    }

                    string frameUrl = string.Empty;
                    if (!isPopWindow)
                    {
                        frameUrl = HttpUtility.UrlEncode(Const.FrameWorkUrl);
                    }

                    // A relative return address is made absolute with http plus the request's host
                    // and port.
                    if (initUrl.IndexOf("http://") != 0 && initUrl.IndexOf("https://") != 0)
                    {
                        initUrl = "http://" + domain + initUrl;
                    }

                    // The root default page redirects its own window. Other pages set
                    // top.location, so a page inside a frame replaces the whole frameset.
                    // Response.End then keeps the page handler from running.
                    if (url.ToLower().Equals("/default.aspx"))
                        app.Response.Write("<script type=\"text/javascript\">location='" + Const.LoginUrl + "?frameUrl=" + frameUrl + "&initUrl=" + HttpUtility.UrlEncode(initUrl) + "';</script>");
                    else
                        app.Response.Write("<script type=\"text/javascript\">top.location='" + Const.LoginUrl + "?frameUrl=" + frameUrl + "&initUrl=" + HttpUtility.UrlEncode(initUrl) + "';</script>");

                    app.Response.End();
                }
            }
            else
            {
                if (HttpContext.Current.Session != null)
                {
                    app.Session.Remove("IsLogin");
                }
            }
        }
    }
}
