/*
 * Serves a two-step password change through query-string requests, where the action parameter
 * picks the step and its result is written as the whole response before the request ends. The
 * first step compares the MD5 of the submitted password with the stored value and, on a match,
 * records the user id in session. The second step goes ahead only when that session marker holds
 * the same user, then updates the password, clears the marker and logs the change.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Profile;

using DorraTor.EaLogin;
using DorraTor.ClassLib;
using DorraTor.WebAdmin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;


namespace DorraTor.FrameWork.Web
{
    /// <summary>
    /// 修改密码
    /// </summary>
    public class ModifyPwd : PageBase, IRequiresSessionState
    {
        /// <summary>
        /// useful system properties
        /// </summary>
        protected new System.Web.Profile.DefaultProfile  Profile
        {
            get{ return (System.Web.Profile.DefaultProfile)this.Context.Profile;}
        }
        protected System.Web.HttpApplication ApplicationInstance
        {
            get{ return this.Context.ApplicationInstance;}
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            string strAction = Request.QueryString["action"];
            // A missing or unknown action matches no case, so the page renders normally.
            switch (strAction)
            {
                case "CheckOldPassword":
                    Response.Write(CheckOldPassword());
                    Response.End();
                    break;
                case "ModifyPassword":
                    // The bool result is written as its text, "True" or "False".
                    Response.Write(ModifyPassword());
                    Response.End();
                    break;
            }
        }

        /// <summary>
        /// 检查原密码是否一致
        /// </summary>
        /// <returns></returns>
        private string CheckOldPassword()
        {
            if (!EaUser.IsLogin) { return "您尚未登录"; }

            string pwd = Request.QueryString["pwd"];
            string oldPwd = BizPassword.GetOldPassword(EaUser.Instance.UserID);
            // An empty return means the check passed; any other text is the message to show.
            if (StrLib.Encrypt_MD5(pwd).Equals(oldPwd))
            {
                Session["ModifyPwdOldPwdChecked"] = EaUser.Instance.UserID;
                return "";
            }
            else
                return "原密码不正确";
        }

        private bool ModifyPassword()
        {
            if (!EaUser.IsLogin) { return false; }

            string pwd = Request.QueryString["pwd"];
            long userid = EaUser.Instance.UserID;
            object oldPwdChecked = Session["ModifyPwdOldPwdChecked"];
            // Tying the marker to the user id stops a check passed under one login from allowing a
            // change for another user in the same session.
            if (oldPwdChecked == null || (long)oldPwdChecked != userid) { return false; }
            bool alSuccess = BizPassword.ModifyPassword(userid, pwd) == 1;
            if (alSuccess)
            {
                // Clearing the marker makes any later change repeat the old-password check.
                Session.Remove("ModifyPwdOldPwdChecked");
                // Runs only after the business-layer update returned 1, and also writes the MD5
                // hash to EAE_User through the common connection.
                StaticSqlDbOperator.ExecSqlCommandForAffectRow(DorraTor.FrameWork.Utility.Common.EACommonConnStr, 
                    string.Format("UPDATE EAE_User SET pwd='{0}' WHERE userid={1}", StrLib.Encrypt_MD5(pwd), userid));
                Log.Instance.Add("EAFONEPWD", "修改密码");
            }
            return alSuccess;
        }
    }
}
