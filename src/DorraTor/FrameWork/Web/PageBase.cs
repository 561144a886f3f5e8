/*
 * Base page class that gives pages shortcuts to the logged-in user's singleton, the request
 * helper, the query-string action, permission checks and a way to end the response early with an
 * error message.
 */
using System.Collections.Generic;
using System.Web;
using DorraTor.EaLogin;
using Partner.Util.Web;

namespace DorraTor.FrameWork.Web
{
    public class PageBase : System.Web.UI.Page
    {
        /// <summary>
        /// 当前用户
        /// </summary>
        protected EaUser CurUser
        {
            get
            {
                return EaUser.Instance;
            }
        }

        /// <summary>
        /// Request参数对象
        /// </summary>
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
                // The action is read only from the query string, not from form fields.
                return PTNRequest.GetQueryString("action");
            }
        }
        /// <summary>
        /// 检测权限
        /// </summary>
        protected bool CheckPurview(string purviewCode)
        {
            return EaUser.CheckPurview(purviewCode);
        }
        /// <summary>
        /// 设置错误信息并打印输出
        /// </summary>
        protected void SetErrorMsg()
        {
            // Writes the default load error and stops the page.
            SetErrorMsg("载入页面错误，请联系管理人员！*^_^*");
        }
        /// <summary>
        /// 设置错误信息并打印输出
        /// </summary>
        protected void SetErrorMsg(string msg)
        {
            HttpContext.Current.Response.Write(msg);
            // Response.End ends the request, so no code after a SetErrorMsg call in the caller
            // runs.
            HttpContext.Current.Response.End();
        }
        //获取权限相关分类信息
        protected IList<string> GetPurviewClassCode(string purviewCode, string classType)
        {
            return EaUser.GetPurviewClassCode(purviewCode, classType);
        }
        #region 常用属性
        protected string Style
        {
            get
            {
                return EaUser.Instance.StyleName;
            }
        }
        protected string UserID
        {
            get
            {
                // The numeric user ID is returned as a string, the same form that handlers compare
                // against decoded IDs.
                return EaUser.Instance.UserID.ToString();
            }
        }
        protected string UserName
        {
            get
            {
                return EaUser.Instance.Account;
            }
        }
        protected string CorpID
        {
            get
            {
                return EaUser.Instance.CorpID.ToString();
            }
        }
        #endregion

    }
}
