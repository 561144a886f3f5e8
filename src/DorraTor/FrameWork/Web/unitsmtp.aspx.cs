/*
 * Shows, saves and tests one company's outgoing SMTP settings, kept in the OA_EmailSMTPSet row
 * with 类型=1 for the current CorpID. Page_Load branches on the "action" query value. "Save" and
 * "Send" write a short status string as the whole response, and anything else fills the form from
 * the stored row. Save takes its values from the posted fields server, port, showname, email,
 * username and pwd. Send reads the row back from the database, so a test mail uses the last saved
 * settings rather than unsaved form input. Both return an empty string on success.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QUALARA.Components.Utility;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Web;
using DorraTor.FrameWork.Utility;

namespace DorraTor.FrameWork.Web
{
    public class Organ_unitsmtp : PageBase,IRequiresSessionState
    {
        protected HtmlInputText smtp_server;
        protected HtmlInputText smtp_port;
        protected HtmlInputText smtp_email;
        protected HtmlInputText smtp_username;
        protected HtmlInputPassword smtp_pwd;
        /// <summary>
        /// Set to the same stored password as smtp_pwd in initControl, so the page keeps a second
        /// copy of the loaded value.
        /// </summary>
        protected HtmlInputHidden hpwd;
        protected HtmlInputText smtp_showname;
        protected HtmlInputText smtp_test_email;
        protected void Page_Load(object sender, EventArgs e)
        {
            string action = Request.QueryString["action"];
            switch (action)
            {
                case "Save":
                    Response.Write(Save());
                    // Response.End stops further page processing, so nothing but the status string
                    // reaches the client.
                    Response.End();
                    break;
                //发送测试邮件
                case "Send":
                    Response.Write(Send());
                    Response.End();
                    break;
                // Any other value, including a missing action (null), renders the settings form.
                default:
                    initControl();
                    break;
            }
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void initControl()
        {
            if (Page.IsCallback == false)
            {
                //初始化时加载此区域
                DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, string.Format(@"SELECT 发送服务器,发送端口,显示名,邮件地址,帐户,密码 FROM OA_EmailSMTPSet WHERE 类型=1 AND CorpID={0}",CorpID));
                // With no stored row the fields keep their markup values, and neither default
                // below is applied.
                if (dr == null)
                    return;
                this.smtp_server.Value = dr["发送服务器"].ToString();
                this.smtp_port.Value = dr["发送端口"].ToString();
                // An empty stored port is shown as 25, the standard SMTP port.
                if (string.IsNullOrEmpty(this.smtp_port.Value)) this.smtp_port.Value = "25";
                this.smtp_showname.Value = dr["显示名"].ToString();
                if (string.IsNullOrEmpty(this.smtp_showname.Value)) this.smtp_showname.Value = "Online Ask Me";
                this.smtp_email.Value = dr["邮件地址"].ToString();
                this.smtp_username.Value = dr["帐户"].ToString();
                this.hpwd.Value = this.smtp_pwd.Value = dr["密码"].ToString();
            }
        }

        /// <summary>
        /// 保存SMTP设置
        /// </summary>
        /// <returns></returns>
        private string Save()
        {
             DbOperator op = DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.DataSqlConnStr);
            string sql = "";
            bool result = true;
            // One row per CorpID with 类型=1 is kept, so the first save inserts it and later saves
            // update it in place.
            if (op.CheckExistRecord("OA_EmailSMTPSet", string.Format("类型=1 AND CorpID={0}", CorpID)) == false)
            {
                // New rows get 类型=1 and 是否默认邮箱=1 as literals and record the saving UserID. The
                // update branch never changes CorpID or UserID.
                sql = @"INSERT INTO OA_EmailSMTPSet(发送服务器,发送端口,显示名,邮件地址,帐户,密码,CorpID,UserID,类型,是否默认邮箱)
VALUES(@发送服务器,@发送端口,@显示名,@邮件地址,@帐户,@密码,@CorpID,@UserID,1,1)";
                SqlParameter[] pams1 = {
                     new SqlParameter("@发送服务器",Request.Form["server"]),
                     new SqlParameter("@发送端口",Request.Form["port"]),
                     new SqlParameter("@显示名",Request.Form["showname"]),
                     new SqlParameter("@邮件地址",Request.Form["email"]),
                     new SqlParameter("@帐户",Request.Form["username"]),
                     new SqlParameter("@密码",Request.Form["pwd"]),
                     new SqlParameter("@CorpID",CorpID),
                     new SqlParameter("@UserID",UserID),
                                      };
                // Success means at least one row was affected.
                result = op.ExecSqlCommandForAffectRow(sql, pams1) > 0;
            }
            else
            {
                sql = string.Format(@"UPDATE OA_EmailSMTPSet SET 发送服务器=@发送服务器,发送端口=@发送端口,显示名=@显示名,邮件地址=@邮件地址,帐户=@帐户,密码=@密码 WHERE 类型=1 AND CorpID={0}",CorpID);
                SqlParameter[] pams2 = {
                     new SqlParameter("@发送服务器",Request.Form["server"]),
                     new SqlParameter("@发送端口",Request.Form["port"]),
                     new SqlParameter("@显示名",Request.Form["showname"]),
                     new SqlParameter("@邮件地址",Request.Form["email"]),
                     new SqlParameter("@帐户",Request.Form["username"]),
                     new SqlParameter("@密码",Request.Form["pwd"])
                                       };
              
                result = op.ExecSqlCommandForAffectRow(sql, pams2) > 0;
            }
            op.Dispose();
             // The client gets "error" on failure and an empty body on success.
             if(result == false) return "error";
            return "";
        }

        /// <summary>
        /// 发送测试邮件
        /// </summary>
        /// <returns></returns>
        private string Send()
        {
            DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, string.Format(@"SELECT 发送服务器,发送端口,显示名,邮件地址,帐户,密码 FROM OA_EmailSMTPSet WHERE 类型=1 AND CorpID={0}", CorpID));
            if (dr == null)
                return "error";
            string sname = dr["显示名"].ToString();
            string from = dr["邮件地址"].ToString();
            // "notset" tells the client that no sender address has been saved, which is distinct
            // from a send failure reported as "error".
            if (string.IsNullOrEmpty(from)) return "notset";
            // The port comes straight from the stored column. The 25 shown by initControl is
            // display-only and is never written back, so it does not reach this call.
            bool result = CommonAPI.SendEmail(Request.Form["testEmail"], sname, "来自星河OA系统的测试邮件", "这是一封测试邮件，请不要回复！", from, dr["帐户"].ToString(), dr["密码"].ToString(), dr["发送服务器"].ToString(), Convert.ToInt32(dr["发送端口"]));
            if (result == false) return "error";
            return string.Empty;
        }
    }
}
