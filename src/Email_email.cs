using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using QUALARA.Components.Database;

/// <summary>
/// 我的邮件（/oa/email/email.aspx）：收件箱（p=unread 只列未读）、草稿箱（p=draft）、已发送（p=sent）。
/// 收到与发出的邮件链到读邮件页，草稿链到写邮件页接着写
/// </summary>
public class Email_email : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected Literal ltList;

    protected void Page_Load(object sender, EventArgs e)
    {
        string p = Request.QueryString["p"];
        string received = string.Format("邮件状态=2 AND isdel=0 AND CHARINDEX(',{0},',','+内部收件人账号+',')>0", UserID);
        string unread = string.Format("NOT EXISTS(SELECT 1 FROM OA_EmailRead WHERE ID=OA_Email.编号 AND UserID={0})", UserID);
        string where;
        switch (p)
        {
            case "unread":
                where = received + " AND " + unread;
                break;
            case "draft":
                where = string.Format("邮件状态=0 AND isdel=0 AND UserID={0}", UserID);
                break;
            case "sent":
                where = string.Format("邮件状态>0 AND isdel=0 AND UserID={0}", UserID);
                break;
            default:
                where = received;
                break;
        }
        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(string.Format(
            "SELECT 编号,发件人,内部收件人姓名,邮件主题,发送时间,CASE WHEN {0} THEN 0 ELSE 1 END AS BRead FROM OA_Email WHERE {1} ORDER BY 发送时间 DESC", unread, where));

        bool mine = p == "draft" || p == "sent";
        StringBuilder sb = new StringBuilder();
        foreach (DataRow dr in dt.Rows)
        {
            string url = p == "draft" ? "write.aspx?draft=1&amp;id=" + dr["编号"] : "read.aspx?id=" + dr["编号"];
            sb.AppendFormat("<tr><td>{0}</td><td><a href=\"{1}\">{2}</a>{3}</td><td>{4}</td></tr>",
                HttpUtility.HtmlEncode((mine ? dr["内部收件人姓名"] : dr["发件人"]).ToString()), url,
                HttpUtility.HtmlEncode(dr["邮件主题"].ToString()), !mine && dr["BRead"].ToString() == "0" ? " (未读)" : "", dr["发送时间"]);
        }
        ltList.Text = dt.Rows.Count == 0 ? "<tr><td colspan=\"3\">暂无邮件</td></tr>" : sb.ToString();
    }
}
