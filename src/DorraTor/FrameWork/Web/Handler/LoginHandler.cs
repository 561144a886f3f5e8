/*
 * Handles a login form post and replies in the plain-text form code$message. The code is 1 on
 * success, 0 with a message on failure, and 3 with a unit list when a name matches several units.
 * An all-digit UserID is checked directly by UserHandle.LoginCheck. Any other value is looked up
 * by username and MD5 password in EAE_User, optionally narrowed by CorpID, and a single match is
 * then checked by its ID.
 */
using System.Web;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Web;
using System.Data;
using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;
using System;
using System.Collections.Generic;
using DorraTor.EaLogin;
using System.Text.RegularExpressions;
using DorraTor.WebAdmin;
using DorraTor.ClassLib;

namespace DorraTor.FrameWork.Web.Handler
{
    public class Login : WebHandlerBase, IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            // Buffering, an expiry date in the past and no-cache headers keep browsers and proxies
            // from reusing a login reply.
            context.Response.Buffer = true;
            context.Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            context.Response.AddHeader("pragma", "no-cache");
            context.Response.AddHeader("cache-control", "");
            context.Response.CacheControl = "no-cache";
            string userName = PTNRequest.GetFormString("UserID");
            string pwd = PTNRequest.GetFormString("Pwd");
            int sessionDay = PTNRequest.GetFormInt32("SessionDay", 0);
            string corpID = PTNRequest.GetFormString("CorpID");
            // NowTime defaults to DateTime.Now and is passed on to LoginCheck.
            DateTime nowTime = PTNRequest.GetFormDateTime("NowTime", DateTime.Now);
            // An empty name or password is rejected before any database work, with the same
            // message as a wrong password.
            if (userName.Length == 0 || pwd.Length == 0)
            {
                context.Response.Write(string.Format("0${0}", "您的账号或密码输入有误，请重新输入！"));
                return;
            }
            string resultMsg = string.Empty;
            int resultState;
            try
            {
                long userID = 0;
                // A value such as 10025 is taken as a user ID, while zhang01 goes through the
                // username lookup. A digit string beyond the long range makes Convert.ToInt64
                // throw, and the catch below turns that into a 0$ reply.
                if(new Regex(@"^(\d+)$").IsMatch(userName))
                {
                    userID = Convert.ToInt64(userName);
                    resultState = UserHandle.LoginCheck(userID, pwd, nowTime, sessionDay, ref resultMsg);
                }
                else
                {
                    // The password is compared in the hashed form produced by StrLib.Encrypt_MD5,
                    // and both values are bound as parameters.
                    string sql = "SELECT userid,corpid FROM EAE_User WHERE username=@username AND pwd=@pwd";
                    List<SqlParameter> parameterList = new List<SqlParameter>
                    {
                        new SqlParameter("@username", userName),
                        new SqlParameter("@pwd", StrLib.Encrypt_MD5(pwd))
                    };
                    // Without CorpID, the same username and password can match rows in several
                    // units.
                    if (!string.IsNullOrEmpty(corpID))
                    {
                        sql += " AND corpid=@corpid";
                        parameterList.Add(new SqlParameter("@corpid", corpID));
                    }
                    SqlParameter[] parameters = parameterList.ToArray();
                    DataTable dt = StaticSqlDbOperator.ExecSqlForTable(DorraTor.FrameWork.Utility.Common.EACommonConnStr, sql, parameters);
                    if (dt == null || dt.Rows.Count == 0)
                    {
                        resultState = (int)LoginState.Failure;
                    }
                    else if (dt.Rows.Count > 1)
                    {
                        // Several matches have their corpids joined. For example, rows 3 and 7
                        // give ",3,7", which becomes "3,7" once the leading comma is dropped. That
                        // list then selects ZZ_Unit rows, and the text GetDataList returns becomes
                        // the message.
                        resultState = (int)LoginState.ManyCorp;
                        foreach (DataRow row in dt.Rows)
                        {
                            resultMsg += "," + row["corpid"];
                        }
                        resultMsg = resultMsg.Substring(1);
                        resultMsg = StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT ID,Name FROM ZZ_Unit WHERE ID IN({0})", resultMsg));
                    }
                    else
                    {
                        // With exactly one match, the login is checked again through LoginCheck
                        // using the found userid.
                        userID = Convert.ToInt64(dt.Rows[0]["userid"]);
                        resultState = UserHandle.LoginCheck(userID, pwd, nowTime, sessionDay, ref resultMsg);
                    }
                }
            }
            catch(Exception exp)
            {
                // Any exception, including a database error, is reported as 0$ followed by the
                // exception's message.
                context.Response.Write(string.Format("0${0}", exp.Message));
                return;
            }

            // UnCorp, NoLogin and any unlisted state write nothing, leaving an empty body.
            switch (resultState)
            {
                case ((int)LoginState.Success):
                    context.Response.Write("1$登录成功");
                    break;
                case ((int)LoginState.Failure):
                    context.Response.Write(string.Format("0${0}", "您的账号或密码输入有误，请重新输入！"));
                    break;
                case ((int)LoginState.FireOut):
                    context.Response.Write(string.Format("0${0}", "您的账号受限制（离职）不允许登录！"));
                    break;
                case ((int)LoginState.UnAllowLogin):
                    context.Response.Write(string.Format("0${0}", "您不允许使用该系统！请联系相关管理人员。"));
                    break;
                case ((int)LoginState.Expired):
                    context.Response.Write(string.Format("0${0}", "您的单位购买使用已到期不允许登录！"));
                    break;
                case ((int)LoginState.DbConnErr):
                    context.Response.Write(string.Format("0${0}", "数据库连接异常，请联系相关管理人员！"));
                    break;
                case ((int)LoginState.ManyCorp):
                    context.Response.Write(string.Format("3${0}", resultMsg));
                    break;
                case ((int)LoginState.UnCorp):
                case ((int)LoginState.NoLogin):
                default:
                    break;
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
