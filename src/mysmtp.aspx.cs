/*
 * Serves an SMTP-account form for the signed-in user, chosen by the query-string action. Save and
 * Send write a bare text result and end the response. Any other action fills the form inputs from
 * a stored row. Every read and update filters OA_EmailSMTPSet on type 0 plus the page's CorpID and
 * UserID, and inserts stamp those same ids. Client script has to read the returned text: a new id,
 * an empty string, "error" or "notset".
 */
using System;
using System.Data;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using QUALARA.Components.Utility;

public class mysmtp : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlInputText smtp_server;
    protected HtmlInputText smtp_port;
    protected HtmlInputText smtp_email;
    protected HtmlInputCheckBox isDefault;
    protected HtmlInputText smtp_username;
    protected HtmlInputPassword smtp_pwd;
    /// <summary>
    /// Gets the same stored password as smtp_pwd when a row is loaded into the form.
    /// </summary>
    protected HtmlInputHidden hpwd;
    protected HtmlInputText smtp_showname;
    protected HtmlInputText smtp_test_email;

    #region 仅公共使用
    /// <summary>
    /// Hides the base member and casts the context profile, so a configured profile of any other
    /// type throws InvalidCastException.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected new System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
    #endregion

    /// <summary>
    /// Response.End stops page processing after the result string, so the page markup is not
    /// rendered after it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string action = Request.QueryString["action"];
        switch (action)
        {
            case "Save":
                this.Response.Write(Save());
                this.Response.End();
                break;
            case "Send":
                this.Response.Write(Send());
                this.Response.End();
                break;
            default:
                initControl();
                break;
        }
    }

    private void initControl()
    {
        // Callback requests skip loading, so the inputs keep whatever values they already have.
        if (!this.Page.IsCallback)
        {
            long smtpId;
            // A missing or non-numeric id leaves the markup defaults, as for a new account.
            // Parsing to long keeps the value formatted into the query numeric.
            if (!long.TryParse(Request.QueryString["id"], out smtpId))
            { return; }
            DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(string.Format("SELECT 发送服务器,发送端口,显示名,邮件地址,帐户,密码,是否默认邮箱 FROM OA_EmailSMTPSet WHERE 类型=0 AND 编号={0} AND CorpID='{1}' AND UserID='{2}'", smtpId, this.CorpID, this.UserID));
            if (dr == null)
            { return; }

            smtp_server.Value = dr["发送服务器"].ToString();
            smtp_port.Value = dr["发送端口"].ToString();
            // An empty stored port shows 25, the standard SMTP port.
            if (string.IsNullOrEmpty(smtp_port.Value))
            {
                smtp_port.Value = "25";
            }
            smtp_showname.Value = dr["显示名"].ToString();
            // An empty stored display name is shown as the fixed fallback text below.
            if (string.IsNullOrEmpty(smtp_showname.Value))
            {
                smtp_showname.Value = "Online Ask Me";
            }
            smtp_email.Value = dr["邮件地址"].ToString();
            smtp_username.Value = dr["帐户"].ToString();
            hpwd.Value = smtp_pwd.Value = dr["密码"].ToString();
            // The box is ticked only when the stored flag's text is exactly "1".
            isDefault.Checked = dr["是否默认邮箱"].ToString() == "1" ? true : false;
        }
    }

    /// <summary>
    /// 增加、修改SMTP服务器
    /// </summary>
    /// <returns></returns>
    private string Save()
    {
        DbOperator Dboperator = QUALARA.Components.Database.DbBridge.GetDbOperator();
        string Insertsql = "";
        string id = "";
        bool isSuccess = true;
        // Only a null or empty id inserts. Any other id, even a non-numeric one, takes the update
        // path, where it is bound as a parameter.
        if (string.IsNullOrEmpty(Request.QueryString["id"]))//增加SMTP服务器。
        {
            Insertsql = string.Format(@"INSERT INTO OA_EmailSMTPSet(发送服务器,发送端口,显示名,邮件地址,帐户,密码,是否默认邮箱,CorpID,UserID,类型)
VALUES(@发送服务器,@发送端口,@显示名,@邮件地址,@帐户,@密码,@是否默认邮箱,@CorpID,@UserID,0)");
            SqlParameter[] ps = new SqlParameter[9]{ 
                new SqlParameter("@发送服务器",Request.Form["server"]),
                new SqlParameter("@发送端口",Request.Form["port"]),
                new SqlParameter("@显示名",Request.Form["showname"]),
                new SqlParameter("@邮件地址",Request.Form["email"]),
                new SqlParameter("@帐户",Request.Form["username"]),
                new SqlParameter("@密码",Request.Form["pwd"]),
                new SqlParameter("@是否默认邮箱",Request.Form["isDefault"]),
                new SqlParameter("@CorpID",this.CorpID),
                new SqlParameter("@UserID",this.UserID)
            };
            // SCOPE_IDENTITY in the same batch returns the identity just inserted, and that
            // becomes the response text.
            Insertsql += ";select SCOPE_IDENTITY()";
            object scalar = StaticSqlDbOperator.ExecuteScalar(Insertsql, ps);

            if (scalar == null)
            { isSuccess = false; }
            else
            { id = scalar.ToString(); }
        }
        else//修改SMTP服务器。
        {
            Insertsql = "UPDATE OA_EmailSMTPSet SET 发送服务器=@发送服务器,发送端口=@发送端口,显示名=@显示名,邮件地址=@邮件地址,帐户=@帐户,密码=@密码,是否默认邮箱=@是否默认邮箱 WHERE 类型=0 AND 编号=@编号 AND CorpID=@CorpID AND UserID=@UserID";
            SqlParameter[] ps = new SqlParameter[10]{ 
                new SqlParameter("@发送服务器",Request.Form["server"]),
                new SqlParameter("@发送端口",Request.Form["port"]),
                new SqlParameter("@显示名",Request.Form["showname"]),
                new SqlParameter("@邮件地址",Request.Form["email"]),
                new SqlParameter("@帐户",Request.Form["username"]),
                new SqlParameter("@密码",Request.Form["pwd"]),
                new SqlParameter("@是否默认邮箱",Request.Form["isDefault"]),
                new SqlParameter("@编号",Request.QueryString["id"]),
                new SqlParameter("@CorpID",this.CorpID),
                new SqlParameter("@UserID",this.UserID)
            };
            // Success needs at least one row matching id, corp and user, so a foreign or unknown
            // id returns "error". On success id stays empty and the response is an empty string.
            isSuccess = Dboperator.ExecSqlCommandForAffectRow(Insertsql, ps) > 0;
        }
        Dboperator.Dispose();
        if (!isSuccess) return "error";
        return id;
    }
    /// <summary>
    /// 发送测试邮件。
    /// </summary>
    /// <returns></returns>
    private string Send()
    {
        long smtpId;
        // A test needs a saved row, so an unsaved form gets "error".
        if (!long.TryParse(Request.QueryString["id"], out smtpId))
            return "error";
        DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(string.Format("SELECT 发送服务器,发送端口,显示名,邮件地址,帐户,密码 FROM OA_EmailSMTPSet WHERE 类型=0 AND 编号={0} AND CorpID='{1}' AND UserID='{2}'", smtpId, this.CorpID, this.UserID));
        if (dr == null)
            return "error";
        string showName = dr["显示名"].ToString();
        string fromAddress = dr["邮件地址"].ToString();
        // "notset" separates a missing sender address from other failures.
        if (string.IsNullOrEmpty(fromAddress))         
            return "notset";

        // Only the recipient comes from the posted form. Server, port, credentials and sender come
        // from the stored row, so unsaved edits are not what gets tested.
        bool flag = CommonAPI.SendEmail(Request.Form["testEmail"], showName, "来自云帆OA系统的测试邮件", "这是一封测试邮件，请不要回复！", fromAddress, dr["帐户"].ToString(), dr["密码"].ToString(), dr["发送服务器"].ToString(), Convert.ToInt32(dr["发送端口"]));
        if (!flag) return "error";
        // An empty string tells the caller the send succeeded.
        return string.Empty;
    }
}
