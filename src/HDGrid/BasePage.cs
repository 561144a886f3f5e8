/*
 * Base ASP.NET page that exposes the current EaUser and its account details to derived pages,
 * forwards permission checks to static EaUser methods, and writes an error message and ends the
 * response when access or loading fails. It runs no check by itself, so a derived page has to call
 * CheckPurview or CheckUrlPurview and then NoRight.
 */
using DorraTor.EaLogin;
using System.Collections.Generic;

using DorraTor.FrameWork.Utility;
namespace HDGrid
{
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Read once when the page object is constructed; CurrentUser and CurUser both return this
        /// same instance.
        /// </summary>
        private EaUser user = EaUser.Instance ;
        public EaUser CurrentUser
        {
            get { return user; }
        }

        protected bool CheckPurview(string purviewCode)
        {
            return EaUser.CheckPurview(purviewCode);
        }

        protected bool CheckUrlPurview(string url)
        {
            return EaUser.CheckUrlPurview(url);
        }

        protected void NoRight()
        {
            SetErrorMsg("您没有访问该页面的权限，请联系管理人员开通 *^_^*");
        }

        protected void SetErrorMsg()
        {
            SetErrorMsg("载入页面错误，请联系管理人员！*^_^*");
        }

        /// <summary>
        /// Response.End stops the request after the message is written, so the rest of the page
        /// lifecycle does not run.
        /// </summary>
        protected void SetErrorMsg(string msg)
        {
            System.Web.HttpContext.Current.Response.Write(msg);
            System.Web.HttpContext.Current.Response.End();
        }

        protected EaUser CurUser
        {
            get { return user; }
        }

        protected IList<string> GetPurviewClassCode(string purviewCode, string classType)
        {
            return EaUser.GetPurviewClassCode(purviewCode, classType);
        }

        protected string LibUrl
        {
            get { return Const.LibUrl; }
        }

        protected string Style
        {
            get { return user.StyleName ?? "default"; }
        }

        protected string UserID
        {
            get { return user.UserID.ToString(); }
        }
        protected string UserName
        {
            // Uses the account name, or the numeric user ID when Account is null.
            get { return user.Account ?? user.UserID.ToString(); }
        }
        protected string RealName
        {
            get { return user.UserName; }
        }
        protected string CorpID
        {
            get { return user.CorpID.ToString(); }
        }

        protected string UnitID
        {
            get { return string.Empty; }
        }
    }
}
