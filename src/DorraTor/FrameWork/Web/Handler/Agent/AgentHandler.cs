/*
 * Handles posted requests that let the logged-in user add, enable or disable, edit or remove an
 * agent user. ProcessRequest turns off caching and reads UserID and AgentID into instance fields.
 * It rejects a UserID that differs from the session's login user, or an AgentID with no HR record,
 * and then dispatches on Action to one of four private methods. Each method builds an
 * EnUserGroupAgentUser for the agent, calls the matching BizUserGroupAgentUser operation, and maps
 * its result code 0, 1 or 9 to a plain-text reply of the form code$message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;

using DorraTor.EaLogin;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web.Handler.Agent
{
    /// <summary>
    /// AgentHandler 的摘要说明
    /// </summary>
    public class AgentHandler : WebHandlerBase, IHttpHandler
    {
        #region private val  -----------------------------------------------------------

        /// <summary>
        /// Per-request values set at the start of ProcessRequest and read by the action methods.
        /// </summary>
        private long userID;
        private long agentID;

        #endregion

        #region Public Methods ---------------------------------------------------------

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            // Replies are plain text whose first character is a status code, followed by a dollar
            // sign and a message.
            context.Response.ContentType = "text/plain";
            context.Response.Buffer = true;

            // An expiry in the past, together with the no-cache headers, keeps browsers and
            // proxies from reusing an earlier reply.
            context.Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            context.Response.AddHeader("pragma", "no-cache");
            context.Response.AddHeader("cache-control", "");
            context.Response.CacheControl = "no-cache";

            #region get 传递的参数

            userID = PTNRequest.GetFormInt64("UserID");
            agentID = PTNRequest.GetFormInt64("AgentID");
            
            #endregion

            #region 判断是否超时

            HttpResponse response = context.Response;
            // Status 9 signals a session mismatch: a zero UserID, or one that differs from
            // EaUser.Instance.LoginUserID. HttpResponse.End aborts the request thread in
            // System.Web, so no action runs after it.
            if (userID == 0 || userID != EaUser.Instance.LoginUserID)
            {
                response.Write("9$您当前登录超时或者登录信息前后不一致，请稍候刷新页面后重试！");
                response.End();
            }

            #endregion

            #region 判断 agentID 的值

            // The agent must exist in HR data; checking it once here lets every action assume it.
            if (agentID == 0 || HRDataProvider.GetUserInfoByUserID(agentID) == null)
            {
                response.Write("0$操作失败，请稍候刷新页面后重试！");
                response.End();
            }

            #endregion

            // An unrecognised Action writes nothing, leaving an empty response.
            switch (Action)
            {
                case "AddAgent":
                    addAgent(context);
                    break;
                case "SetInherit":
                    setInherit(context);
                    break;
                case "UpdateAgent":
                    updateAgent(context);
                    break;
                case "DeleteAgent":
                    deleteAgent(context);
                    break;
                default:
                    break;
            }

        }

        #endregion

        #region private Methods

        private void addAgent(HttpContext context)
        {
            HttpResponse response = context.Response;

            EnUserGroupAgentUser agentEntity = new EnUserGroupAgentUser();
            agentEntity.UserID = agentID;
            // New agents get fixed far-past and far-future bounds, so the link has no time limit,
            // and they start with IsInherit 0; updateAgent can set other dates later.
            agentEntity.BeginTime = new DateTime(1900,1,1);
            agentEntity.EndTime = new DateTime(9999,12,31);
            agentEntity.IsInherit = 0;

            // Result 9 here means the agent is already linked to this user; any unlisted result
            // code writes nothing.
            int result = BizUserGroupAgentUser.Add(userID, agentEntity);
            switch (result)
            {
                case 0:
                    response.Write("0$操作失败，请稍候刷新页面后重试！");
                    break;
                case 1:
                    Log.Instance.Add(string.Format("添加代理人：{0}",HRDataProvider.GetUserName(agentID)));
                    response.Write("1$操作成功！");
                    break;
                case 9:
                    response.Write("0$已存在该代理人，请勿重复添加！");
                    break;
                default:
                    break;
            }
            // Ends the response for every result code, including unlisted ones.
            response.End();
        }
        private void setInherit(HttpContext context)
        {
            HttpResponse response = context.Response;

            int isInherit = PTNRequest.GetFormInt32("IsInherit");

            EnUserGroupAgentUser agentEntity = new EnUserGroupAgentUser();
            agentEntity.UserID = agentID;
            // Only UserID and IsInherit are filled in; the log records IsInherit 1 as enabled and
            // any other value as disabled.
            agentEntity.IsInherit = isInherit;

            int result = BizUserGroupAgentUser.SetInherit(userID, agentEntity);
            switch (result)
            {
                case 0:
                    response.Write("0$操作失败，请稍候刷新页面后重试！");
                    break;
                case 1:
                    Log.Instance.Add(string.Format("设置代理人《{0}》的状态:{1}",HRDataProvider.GetUserName(agentID), isInherit==1?"启用":"禁用"));

                    // The cache entries are dropped only on success; a failed or missing link
                    // leaves them alone.
                    UserHandle.RemoveCacheUser(userID, agentID);

                    response.Write("1$操作成功！");
                    break;
                case 9:
                    response.Write("0$不存在该代理人，请稍候刷新页面后重试！");
                    break;
                default:
                    break;
            }
        }
        private void updateAgent(HttpContext context)
        {
            HttpResponse response = context.Response;

            int isInherit = PTNRequest.GetFormInt32("IsInherit");
            // Absent dates fall back to the same far-past and far-future bounds that addAgent
            // uses, so an update without dates makes the window unlimited again.
            DateTime beginTime = PTNRequest.GetDateTime("BeginTime", new DateTime(1900,1,1));
            DateTime endTime = PTNRequest.GetDateTime("EndTime", new DateTime(9999, 12, 31));
            String memo = PTNRequest.GetFormString("Memo");

            EnUserGroupAgentUser agentEntity = new EnUserGroupAgentUser();
            agentEntity.UserID = agentID;
            agentEntity.IsInherit = isInherit;
            agentEntity.BeginTime = beginTime;
            agentEntity.EndTime = endTime;
            agentEntity.Memo = memo;

            // Result 9 means no such agent link exists for this user.
            int result = BizUserGroupAgentUser.Update(userID, agentEntity);
            switch (result)
            {
                case 0:
                    response.Write("0$操作失败，请稍候刷新页面后重试！");
                    break;
                case 1:
                    Log.Instance.Add(string.Format("修改代理人《{0}》的代理信息",HRDataProvider.GetUserName(agentID)));

                    UserHandle.RemoveCacheUser(userID, agentID);

                    response.Write("1$操作成功！");
                    break;
                case 9:
                    response.Write("0$不存在该代理人，请稍候刷新页面后重试！");
                    break;
                default:
                    break;
            }
        }
        private void deleteAgent(HttpContext context)
        {
            HttpResponse response = context.Response;

            EnUserGroupAgentUser agentEntity = new EnUserGroupAgentUser();
            // Delete needs only the agent's ID; the owning user is passed separately.
            agentEntity.UserID = agentID;

            int result = BizUserGroupAgentUser.Delete(userID, agentEntity);
            switch (result)
            {
                case 0:
                    response.Write("0$操作失败，请稍候刷新页面后重试！");
                    break;
                case 1:
                    Log.Instance.Add(string.Format("删除代理人：《{0}》", HRDataProvider.GetUserName(agentID)));
                    UserHandle.RemoveCacheUser(userID, agentID);

                    response.Write("1$操作成功！");
                    break;
                case 9:
                    response.Write("0$该代理人不存在或已删除！");
                    break;
                default:
                    break;
            }
        }

        #endregion

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET use a fresh handler for each request, which the
                // per-request userID and agentID fields require.
                return false;
            }
        }
    }
}
