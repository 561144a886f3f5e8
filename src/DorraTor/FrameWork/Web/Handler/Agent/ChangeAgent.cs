/*
 * Switches the signed-in user into acting as another user, or back to themselves, by rewriting the
 * login cookie. The target comes from the BeAgentUserID form field: zero means return to self, and
 * any other ID must first pass BizUserGroupAgentUser.Validate. On each switch the cached user is
 * dropped through UserHandle.RemoveCacheUser and the cookie's UserID and AgentUserID values are
 * rewritten. The reply is plain text of the form "code$message", with 1 for success and 0 for
 * failure.
 */
using System;
using System.Text;
using System.Web.SessionState;
using System.Web;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.ClassLib;
using DorraTor.WebAdmin;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;

namespace DorraTor.FrameWork.Web.Handler.Agent
{
    /// <summary>
    /// 代理切换
    /// </summary>
    public class ChangeAgent : WebHandlerBase, System.Web.IHttpHandler
    {
        private Encoding encoding = Encoding.GetEncoding("gb2312");
        /// <summary>
        /// 统一ashx处理请求方法
        /// </summary>
        /// <param name="context">上下文</param>
        public void ProcessRequest(HttpContext context)
        {
            // A past expiry date plus the no-cache headers keep browsers from reusing an earlier
            // reply, because each answer depends on the cookie state at that call.
            context.Response.ContentType = "text/plain";
            context.Response.Buffer = true;
            context.Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
            context.Response.AddHeader("pragma", "no-cache");
            context.Response.AddHeader("cache-control", "");
            context.Response.CacheControl = "no-cache";
            EaUser eaUser = EaUser.Instance;
            // loginUserID is the real signed-in user; it is used both to validate a switch and to
            // restore the own identity.
            long loginUserID = eaUser.LoginUserID;

            long agentUserID = this.PTNRequest.GetFormInt64("BeAgentUserID");
            String requestInfo = string.Format("CMD=202,U={0},A={1}", loginUserID, agentUserID);
            // A target of 0 selects the switch back to the signed-in user's own identity.
            if (agentUserID == 0)
            {
                Log.Instance.Add("代理切换回自己");
                UserHandle.RemoveCacheUser();
                //重置cookie
                HttpCookie objCookie;
                objCookie = context.Request.Cookies[Const.CookieName];
                // The cookie is rewritten only while it records an agent; if AgentUserID is
                // already "0" it is left alone, but the cache is still cleared and success is
                // still reported.
                if (objCookie["AgentUserID"] != "0")
                {
                    // Example: login user 5 acting for 9 holds UserID=9 and AgentUserID=5; after
                    // this block it holds UserID=5 and AgentUserID=0.
                    objCookie["UserID"] = loginUserID.ToString();
                    objCookie["AgentUserID"] = "0";
                    objCookie.Expires = DateTime.Now.AddMonths(1);
                    // A domain is applied only when a non-empty name other than DEFAULT (in any
                    // letter case) is configured; otherwise no domain is set here.
                    if ((!String.IsNullOrEmpty(Const.DomainName))
                       && Const.DomainName.ToUpper() != "DEFAULT")
                    {
                        objCookie.Domain = Const.DomainName;
                    }
                    context.Response.Cookies.Set(objCookie);
                }
                context.Response.Write("1$更改代理成功！");
            }
            else
            {
                EnUserGroupAgentUser entity = new EnUserGroupAgentUser();
                entity.UserID = loginUserID;
                // Validate gets the target ID and an entity carrying the signed-in user's ID; only
                // a return value of 1 allows the switch.
                int flag = BizUserGroupAgentUser.Validate(agentUserID, entity);
                if (flag == 1)
                {
                    Log.Instance.Add(String.Format("代理切换至：{0}", HRDataProvider.GetUserName(agentUserID)));
                    UserHandle.RemoveCacheUser();
                    HttpCookie objCookie;
                    objCookie = context.Request.Cookies[Const.CookieName];
                    // The identities swap: login 5 switching to 9 stores UserID=9 and
                    // AgentUserID=5, which is the value the switch-back branch checks.
                    objCookie["UserID"] = agentUserID.ToString();
                    objCookie["AgentUserID"] = loginUserID.ToString();
                    objCookie.Expires = DateTime.Now.AddMonths(1);
                    if ((!String.IsNullOrEmpty(Const.DomainName))
                       && Const.DomainName.ToUpper() != "DEFAULT")
                    {
                        objCookie.Domain = Const.DomainName;
                    }
                    context.Response.Cookies.Set(objCookie);
                    context.Response.Write("1$更改代理成功！");
                }
                else
                {
                    // Any flag other than 1 gives the 0$ failure text and leaves both the cookie
                    // and the cache untouched.
                    context.Response.Write("0$更改代理失败，可能原因是代理者未在代理成员内、代理未启用或当前时间未在代理时间段内！");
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
