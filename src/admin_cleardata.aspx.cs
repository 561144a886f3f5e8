/*
 * Runs SQL against the database through StaticSqlDbOperator.ExecSqlCommand, using either the whole
 * script read from /data/cleardata.sql or text typed into txtSql. Page_Load switches both buttons
 * on when UserID equals "999999" and leaves them untouched otherwise. Each click handler then
 * executes its SQL and registers a client-side alert reporting whether ExecSqlCommand returned
 * true.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Text;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
public class admin_cleardata : PageBase, System.Web.SessionState.IRequiresSessionState
{
    protected Button Button1;
    protected TextBox txtSql;
    protected Button btnExecSql;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (UserID == "999999")
        {
            Button1.Enabled = true;
            btnExecSql.Enabled = true;
        }
    }


    protected void Button1_Click(object sender, EventArgs e)
    {

        // Encoding.Default is the server's system code page, so the script file must be saved in
        // that encoding. The whole file is sent as one command.
        StreamReader objReader = new StreamReader(HttpContext.Current.Server.MapPath("/data/cleardata.sql"), Encoding.Default);
        string strSql = objReader.ReadToEnd();
        objReader.Close();
        if (StaticSqlDbOperator.ExecSqlCommand(strSql) == true)
        {
            Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "ksdddjf", "alert('操作成功');", true);
        }
        else
        {
            Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "ksdddjf", "alert('操作失败');", true);
        }

    }


    protected void btnExecSql_Click(object sender, EventArgs e)
    {
        string strSql = txtSql.Text.Trim();
        // Trimming first means input that is only whitespace also returns here, with no execution
        // and no alert.
        if (string.IsNullOrEmpty(strSql))
            return;

        if (StaticSqlDbOperator.ExecSqlCommand(strSql) == true)
        {
            Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "ksdcdddjf", "alert('操作成功');", true);
        }
        else
        {
            Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "ksdsdddjf", "alert('操作失败');", true);
        }

    }
}
