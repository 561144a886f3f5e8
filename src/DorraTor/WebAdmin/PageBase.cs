/*
 * Checks, during the page's Init phase and so before its Load, whether the current user may open
 * the requested URL, and ends the response with a message when not. The constructor subscribes
 * Page_Init to the page's own Init event; Page_Init normalises the URL and passes it to
 * CheckUrlPurview, and a false result leads through NoRight to SetErrorMsg. The remaining members
 * repeat the user shortcuts, permission helpers and system URL lookup, all reading the user
 * captured from EaUser.Instance at construction.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.EaLogin;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DorraTor.WebAdmin
{
    public class PageBase : System.Web.UI.Page
    {
        EaUser user = EaUser.Instance;

        public PageBase()
        {
            // Page returns this page itself, so the handler runs in this page's own Init phase on
            // every request, postbacks included.
            this.Page.Init += new EventHandler(Page_Init);
        }

        private void Page_Init(object sender, System.EventArgs e)
        {
            // Drops an rnd parameter and everything after it, e.g. "…/List.aspx?id=3&rnd=42&x=1"
            // becomes "…/List.aspx?id=3", so an rnd value or anything following it never changes
            // the URL that is checked.
            string url = new Regex("(\\?|&)rnd.*$").Replace(Request.Url.ToString(), "");
            // Only an act placed first in the query is cut, e.g. "…/Edit.aspx?act=save" becomes
            // "…/Edit.aspx", while "&act=" stays; the full absolute URL, scheme and host included,
            // is what gets checked.
            int actIndex = url.IndexOf("?act");
            if (actIndex != -1)
                url = url.Substring(0, actIndex);
            // On a false result NoRight ends the response, so the page's later events do not run.
            if (!CheckUrlPurview(url))
                NoRight();
        }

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
            // Response.End raises a ThreadAbortException in classic ASP.NET to stop the request,
            // which is how a failed check in Page_Init keeps the page from rendering.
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
        protected IList<string> GetPurviewClassCode(string purviewCode, string classType)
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
            return GetSystemUrl(Const.SystemCode);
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
            return string.Empty;
        }

        #endregion

        public EaUser CurUser
        {
            get
            {
                return user;
            }
        }
        protected string LibUrl
        {
            get
            {
                return Const.LibUrl;
            }
        }

        /// <summary>
        /// 当前用户的样式
        /// </summary>
        protected string Style
        {
            get
            {
                // No fallback here: a null StyleName is returned as null.
                return user.StyleName;
            }
        }

        /// <summary>
        /// 当前用户ID
        /// </summary>
        protected string UserID
        {
            get
            {
                return user.UserID.ToString();
            }
        }
        /// <summary>
        /// 返回当前用户登录名，为空时返回用户ID
        /// </summary>
        protected string UserName
        {
            get
            {
                // ?? tests only for null, so an empty Account is returned instead of the ID.
                return user.Account ?? user.UserID.ToString();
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
                return user.UserName ?? user.Account;
            }
        }
        protected string CorpID
        {
            get
            {
                return user.CorpID.ToString();
            }
        }

        /// <summary>
        /// Same company value as CorpID, but as the unformatted int.
        /// </summary>
        protected int ICorpID
        {
            get
            {
                return user.CorpID;
            }
        }

        protected int UnitID
        {
            get
            {
                return user.UnitID;
            }
        }
    }
}
