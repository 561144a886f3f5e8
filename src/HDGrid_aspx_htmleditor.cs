using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using QUALARA.Components.Database;

/// <summary>
/// HTML 片段编辑（/hdgrid/aspx/htmleditor.aspx?k=键&amp;subs=子系统，oa/htmlview.aspx 的“编辑”）：编辑 CO_HtmlVar 中键 k 的 h。
/// 与 htmlview 一样先取本单位的行（c=单位），没有时取公共行（c=0）；保存只写本单位自己的行，没有时新建。
/// 图片经 /hdgrid/htmleditor/plugins/blogimage/upload.aspx 上传，该页回调 onFileUploaded(地址) 插入图片
/// </summary>
public class HDGrid_aspx_htmleditor : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlTextArea h;
    protected Button btnSave;
    protected Literal ltMsg;

    /// <summary>
    /// 片段名称
    /// </summary>
    protected string Name = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        btnSave.Text = "保存";
        DataRow r = StaticSqlDbOperator.ExecSqlForDataRow(string.Format("SELECT k,n,h,p,subs FROM CO_HtmlVar WHERE k='{0}' AND (c={1} OR c=0) ORDER BY c DESC", (Request.QueryString["k"] ?? "").Replace("'", "''"), CorpID));
        Name = r != null ? r["n"].ToString() : Request.QueryString["k"];
        if (!IsPostBack && r != null)
        {
            h.Value = r["h"].ToString();
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        SqlParameter[] ps ={
                               new SqlParameter("@k",Request.QueryString["k"] ?? ""),
                               new SqlParameter("@n",Name ?? ""),
                               new SqlParameter("@h",h.Value),
                               new SqlParameter("@subs",Request.QueryString["subs"] ?? "")
                           };
        StaticSqlDbOperator.ExecSqlCommandForAffectRow(string.Format("IF EXISTS(SELECT 1 FROM CO_HtmlVar WHERE k=@k AND c={0}) UPDATE CO_HtmlVar SET h=@h WHERE k=@k AND c={0} ELSE INSERT INTO CO_HtmlVar(k,n,h,subs,c)VALUES(@k,@n,@h,@subs,{0})", CorpID), ps);
        ltMsg.Text = "已保存";
    }
}
