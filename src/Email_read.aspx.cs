/*
 * Shows one message from OA_Email to its sender or an internal recipient, or deletes it when the
 * query string asks. Page_Load checks "act": "del" writes the delete result and ends the response.
 * Otherwise InitControl loads the row, fills the literals, builds attachment links and records the
 * first time this user viewed the message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;

public class Email_read : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected Literal ltSubject;
    protected Literal ltSender;
    protected Literal ltReceiver;
    protected Literal ltSendTime;
    protected Literal ltAttachment;
    protected Literal ltContent;

    /// <summary>
    /// locate the profile service
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// 邮件主题
    /// </summary>
    protected string EmailSubject = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        string act = Request.QueryString["act"];
        switch (act)
        {
            case "del":
                Response.Write(del());
                // Ending here skips InitControl and page rendering, so the caller receives only
                // "ok" or an empty body.
                Response.End();
                return;
        }

        InitControl();
    }

    /// <summary>
    /// 初始化控件
    /// </summary>
    private void InitControl()
    {
        int id;
        // A missing or non-numeric id leaves id at 0.
        int.TryParse(Request.QueryString["id"], out id);

        //根据参数找到对应的邮件实体
        DbOperator db = DbBridge.GetDbOperator();
        // Both the user id and the recipient list are wrapped in commas before matching. For
        // example, for user 5 the list "3,15" becomes ",3,15,", which does not contain ",5,", so
        // partial numbers never match.
        DataRow dr = db.ExecSqlForDataRow(string.Format("SELECT * FROM OA_Email WHERE 编号={0} AND (UserID={1} OR CHARINDEX(',{1},',','+内部收件人账号+',')>0)", id, UserID));//只有发件人与内部收件人可读
        EmailSubject = dr["邮件主题"] + " - 读邮件 - " + Const.SystemName;

        ltSubject.Text = HttpUtility.HtmlEncode(dr["邮件主题"].ToString());
        ltSender.Text = dr["发件人"].ToString();
        ltReceiver.Text = dr["内部收件人姓名"].ToString();
        ltSendTime.Text = dr["发送时间"].ToString();
        ltContent.Text = dr["邮件内容"].ToString();
        string fj = dr["附件"].ToString();
        if (!string.IsNullOrEmpty(fj.Trim()))
        {
            string[] fjs, attach;
            string attachs = "";
            // Entries are separated by ';' and each has the form "path,size". For example,
            // "/up/a.doc,12KB;" gives the link text "a.doc(12KB)". Empty pieces and entries
            // without a comma add nothing.
            fjs = fj.Split(new char[] { ';' });
            attach = null;
            foreach (string str in fjs)
            {
                if (!string.IsNullOrEmpty(str))
                {
                    attach = str.Split(new char[] { ',' });
                    if (attach.Length != 1)
                    {
                        attachs += string.Format("<a href=\"{0}\" target=\"_blank\">{1}({2})</a>;",
                                    attach[0],
                                    attach[0].Substring(attach[0].LastIndexOf("/") + 1), //文件名
                                    attach[1]); //文件大小
                    }
                }
            }
            ltAttachment.Text = attachs;
        }

        //查看时记录阅读时间
        db.ExecSqlCommand(string.Format("IF NOT EXISTS(SELECT 1 FROM OA_EmailRead WHERE ID={0} AND UserID={1})INSERT INTO OA_EmailRead(ID,UserID,ViewTime)VALUES({0},{1},'{2}')",
            id, UserID, DateTime.Now.ToString()));

        db.Dispose();
    }

    private string del()
    {
        int id;
        int.TryParse(Request.QueryString["id"], out id);

        // Uses the same sender-or-recipient condition as reading, so a user who cannot read the
        // message deletes no rows and gets an empty result.
        if (
            StaticSqlDbOperator.ExecSqlCommandForAffectRow(string.Format("DELETE FROM OA_Email WHERE 编号={0} AND (UserID={1} OR CHARINDEX(',{1},',','+内部收件人账号+',')>0)", id, UserID))>0
           )
        {
            return "ok";
        }
        else
        {
            return "";
        }
    }
}
