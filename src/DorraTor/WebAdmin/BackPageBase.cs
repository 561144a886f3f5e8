/*
 * Gives admin pages a base that exposes the signed-in user and passes permission checks,
 * class-code lookups and system URL lookups to static EaUser and SystemRootConfig members. The
 * user object is read once from EaUser.Instance when the page is constructed, and every shortcut
 * property reads from that stored reference. Failure paths write a message and end the response,
 * so code placed after NoRight or SetErrorMsg does not run for that request. Nothing here runs a
 * permission check on load; a derived page gets one only by calling CheckPurview or
 * CheckUrlPurview itself.
 */
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.EaLogin;

namespace DorraTor.WebAdmin
{
    /// <summary>
    /// 作为后台页面基础类使用
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Captured at construction; CurrentUser and CurUser both return this same reference.
        /// </summary>
        EaUser user = EaUser.Instance;
        #region 用户
        /// <summary>
        /// 当前用户
        /// </summary>
        public EaUser CurrentUser
        {
            get
            {
                return this.user;
            }
        }
        #endregion 用户

        #region 权限验证
        /// <summary>
        /// 权限验证
        /// </summary>
        /// <param name="purviewCode">权限编码</param>
        protected bool CheckPurview(string purviewCode)
        {
            return EaUser.CheckPurview(purviewCode);
        }

        /// <summary>
        /// 验证Url权限
        /// </summary>
        /// <param name="url">页面地址</param>
        protected bool CheckUrlPurview(string url)
        {
            return EaUser.CheckUrlPurview(url);
        }

        /// <summary>
        /// 没有权限的处理
        /// </summary>
        protected void NoRight()
        {
            // Goes through SetErrorMsg, so the request stops here and the caller's following code
            // is not reached.
            SetErrorMsg("您没有访问该页面的权限，请联系管理人员开通 *^_^*");
        }
        #endregion 权限验证

        #region 出错处理
        /// <summary>
        /// 出错处理
        /// </summary>
        protected void SetErrorMsg()
        {
            SetErrorMsg("载入页面错误，请联系管理人员！*^_^*");
        }

        /// <summary>
        /// 出错处理
        /// </summary>
        /// <param name="msg">出错信息</param>
        protected void SetErrorMsg(string msg)
        {
            HttpContext.Current.Response.Write(msg);
            // In classic ASP.NET, Response.End stops the request by raising a
            // ThreadAbortException, so a catch-all around a call to this method would also catch
            // that exception.
            HttpContext.Current.Response.End();
        }
        #endregion 出错处理

        #region 获取权限的产品分类

        /// <summary>
        /// 获取权限的产品分类
        /// </summary>
        /// <param name="purviewCode">权限编码</param>
        /// <param name="classType">分类类别(pro2,GL002)</param>
        /// <returns>分类编码集合</returns>
        protected System.Collections.Generic.IList<string> GetPurviewClassCode(string purviewCode, string classType)
        {
            return EaUser.GetPurviewClassCode(purviewCode, classType);
        }

        #endregion

        #region 系统虚拟目录转换

        /// <summary>
        /// 获取系统虚拟目录(默认key为当前系统)
        /// </summary>
        public static string GetSystemUrl()
        {
            return GetSystemUrl(DorraTor.FrameWork.Utility.Const.SystemCode);
        }
        /// <summary>
        /// 获取系统虚拟目录([需要key]:可以利用sqlserver)
        /// </summary>
        /// <param name="key">根key</param>
        public static string GetSystemUrl(string key)
        {
            Entity.EnSystemRoot enSystem = SystemRootConfig.GetRootConfigByKey(key);
            if (enSystem != null)
            {
                return enSystem.Url;
            }
            // An unknown key gives an empty string rather than null, so callers can concatenate
            // the result directly.
            return string.Empty;
        }

        #endregion

        #region 快捷属性
        /// <summary>
        /// 当前用户
        /// </summary>
        protected EaUser CurUser
        {
            get
            {
                return this.user;
            }
        }

        /// <summary>
        /// 公共库路径
        /// </summary>
        protected string LibUrl
        {
            get
            {
                return DorraTor.FrameWork.Utility.Const.LibUrl;
            }
        }

        /// <summary>
        /// 当前用户的样式
        /// </summary>
        protected string Style
        {
            get
            {
                // Falls back to "default" only when StyleName is null; an empty string is returned
                // as is.
                return this.user.StyleName ?? "default";
            }
        }

        /// <summary>
        /// 当前用户ID
        /// </summary>
        protected string UserID
        {
            get
            {
                return this.user.UserID.ToString();
            }
        }
        /// <summary>
        /// 返回当前用户登录名，为空时返回用户ID
        /// </summary>
        protected string UserName
        {
            get
            {
                // ?? tests only for null, so an empty Account is returned rather than the ID; with
                // Account null and UserID 42 the result is "42".
                return this.user.Account ?? this.user.UserID.ToString();
            }
        }
        /// <summary>
        /// 返回当前用户姓名，为空时返回登录名
        /// </summary>
        protected string RealName
        {
            get
            {
                // Can still be null when both UserName and Account are null.
                return this.user.UserName ?? this.user.Account;
            }
        }
        /// <summary>
        /// 返回当前公司编码
        /// </summary>
        protected string CorpID
        {
            get
            {
                return this.user.CorpID.ToString();
            }
        }

        /// <summary>
        /// Same company value as CorpID, but as the unformatted int.
        /// </summary>
        protected int ICorpID
        {
            get
            {
                return this.user.CorpID;
            }
        }

        /// <summary>
        /// Unit of the current user, read straight from the captured user.
        /// </summary>
        protected int UnitID
        {
            get
            {
                return this.user.UnitID;
            }
        }
        #endregion 快捷属性
    }
}
