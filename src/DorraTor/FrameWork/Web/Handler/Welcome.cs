/*
 * Serves small text fragments for the welcome page, chosen by the request's Action. Each fragment
 * is an HTML snippet. Most of them are fixed placeholder messages, and only the knowledge entry
 * uses the signed-in user's name. Several actions have two aliases, such as "readm_1" and
 * "getKnowledge", that give the same output.
 */
using System;
using System.Web;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Web;

namespace DorraTor.FrameWork.Web.Handler
{
    /// <summary>
    /// Welcome 的摘要说明
    /// </summary>
    public class Welcome : WebHandlerBase, IHttpHandler
    {
        /// <summary>
        /// ea is read once when the handler is built; because IsReusable is false, each request
        /// gets a new handler and so reads the current user.
        /// </summary>
        DorraTor.EaLogin.EaUser ea = DorraTor.EaLogin.EaUser.Instance;
        public void ProcessRequest(HttpContext context)
        {
            // The content type is text/plain even though the fragments hold HTML markup such as
            // <br> and &nbsp;.
            context.Response.ContentType = "text/plain";
            // An Action not listed here writes nothing.
            switch (Action)
            {
                case "readm_1"://取知识中心
                case "getKnowledge":
                    {
                        context.Response.Write("<br>&nbsp;&nbsp;您好：" + ea.UserName + "！");
                        break;
                    }
                case "readm_2"://取新闻
                case "getNews":
                    {
                        context.Response.Write("&nbsp;&nbsp;无新闻");
                        break;
                    }
                case "readm_3"://导航
                case "getQuickMenu":
                    {
                        context.Response.Write("&nbsp;&nbsp;无导航");
                        break;
                    }
                case "readm_4"://WF
                    {
                        context.Response.Write("&nbsp;&nbsp;无工作");
                        break;
                    }
                case "readRSS"://RSS
                    {
                        context.Response.Write("&nbsp;&nbsp;无订阅");
                        break;
                    }
            }


        }
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
