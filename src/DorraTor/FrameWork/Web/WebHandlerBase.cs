/*
 * Base class for HTTP handlers with the same request, action, permission and error helpers as
 * PageBase. Implementing IRequiresSessionState gives derived handlers access to session state.
 */
using System.Collections.Generic;
using DorraTor.EaLogin;
using Partner.Util.Web;
using System.Web;
using System.Web.SessionState;

namespace DorraTor.FrameWork.Web
{
    public class WebHandlerBase : IRequiresSessionState
    {
        public RequestUtility PTNRequest
        {
            get
            {
                return RequestUtility.Instance;
            }
        }
        /// <summary>
        /// 获取动作（Search：查询，Get：获取一个对象的所有属性）
        /// </summary>
        protected string Action
        {
            get
            {
                // The action is taken from the query string "action" parameter.
                return PTNRequest.GetQueryString("action");
            }
        }

        protected bool CheckPurview(string purviewCode)
        {
            return EaUser.CheckPurview(purviewCode);
        }
        protected void SetErrorMsg(string msg)
        {
            HttpContext.Current.Response.Write(msg);
            // Ends the response after writing, so the caller's remaining code does not run.
            HttpContext.Current.Response.End();
        }

        protected IList<string> GetPurviewClassCode(string purviewCode, string classType)
        {
            return EaUser.GetPurviewClassCode(purviewCode, classType);
        }
    }
}
