/*
 * Lets a user compose a mail and save it to OA_Email. On a first GET it fills the sender-mailbox
 * dropdown and can prefill the form from a customer contact, a reply, a forward or a draft. Any
 * postback without an act value goes through InitControl to btnSend_Click, which sends to external
 * addresses through InformTool.Common.SendEmail and then inserts or updates the row. The
 * act=SaveToDraftBox and act=SaveToTemplate requests skip the page instead: they read
 * Request.Form, write a draft or template row, and return a short result string. The hidden 编号
 * field ties the page to an existing row: empty means insert, set means update limited to the
 * current UserID and CorpID.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using QUALARA.Components.Database;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using System.Threading;
using InformTool;


public class Email_write : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// On first load these controls are prefilled from the database, and btnSend_Click reads them
    /// back. 编号 holds the OA_Email key of a draft being edited and stays empty for a new mail.
    /// </summary>
    protected HtmlInputHidden 编号;
    protected HtmlInputHidden 内部收件人账号;
    protected HtmlTextArea 内部收件人姓名;
    protected HtmlInputHidden 外部收件人账号;
    protected HtmlTextArea 外部收件人姓名;
    protected HtmlSelect 发送邮箱;
    protected Literal Tip_SendEmail;
    protected HtmlInputText 邮件主题;
    protected HtmlInputHidden 邮件重要度;
    protected HtmlTextArea 邮件内容;
    protected HtmlInputHidden 附件;
    /// <summary>
    /// A non-empty 发送时间 makes btnSend_Click store state "1" and skip the immediate external send.
    /// Its text is also parsed for the stored send time.
    /// </summary>
    protected HtmlInputHidden 发送时间;
    protected Button btnSend;
    protected Button btnDSSend;
    protected HtmlForm form1;

    /// <summary>
    /// 获取配置信息
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }

    /// <summary>
    /// 应用程序实例。
    /// </summary>
    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// The act query value picks the mode. Only the two save actions write a raw string instead of
    /// rendering the page.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        string act = Request.QueryString["act"];
        switch (act)
        {
            case "SaveToDraftBox":
                Response.Write(SaveToDraftBox());
                // Response.End ends the request (classic ASP.NET aborts the thread), so the client
                // gets only the written string and InitControl never runs.
                Response.End();
                break;
            case "SaveToTemplate":
                Response.Write(SaveToTemplate());
                Response.End();
                break;
            default:
                InitControl();
                break;
        }
    }

    /// <summary>
    /// 取地址栏中的邮件编号
    /// </summary>
    private long QueryId()
    {
        long id;
        long.TryParse(Request.QueryString["id"], out id);
        return id;
    }

    /// <summary>
    /// The button captions are set on every request. Data loading happens only on the first GET,
    /// and every postback is treated as a send.
    /// </summary>
    private void InitControl()
    {

        
        btnSend.Text = "立即发送";
        btnDSSend.Text = "定时发送";

        if (!IsPostBack)
        {
            DbOperator dbo = DbBridge.GetDbOperator();

            // Lists the user's own type-0 mailboxes and the company's type-1 mailboxes, type 0
            // first, each group ordered by 排序号. UserID and CorpID are formatted into the SQL text.
            DataTable dt= dbo.ExecSqlForTable(string.Format("select 编号,邮件地址 from OA_EmailSMTPSet WHERE (类型=0 AND UserID={0}) OR (类型=1 AND CorpID={1}) order by 类型,排序号", UserID, CorpID));
            发送邮箱.DataSource = dt;
            发送邮箱.DataTextField = "邮件地址";
            发送邮箱.DataValueField = "编号";
            发送邮箱.DataBind();
            // The placeholder has an empty value, so 发送邮箱.Value stays "" until the user picks a
            // mailbox.
            发送邮箱.Items.Insert(0, new ListItem("---请选择发送邮箱---", ""));
            发送邮箱.SelectedIndex = 0;

            // dt still holds only database rows; the placeholder was added to Items, not dt. A
            // user with no mailboxes therefore gets the setup hint.
            if (dt.Rows.Count == 0)
            {
                Tip_SendEmail.Text = "请到“我的SMTP邮箱管理”页面建立发送邮箱";
            }
            else
            {
                Tip_SendEmail.Text = "通过该邮箱发送邮件给外部收件人";

            }


            string khlxr = Request.QueryString["khlxr"];
            if (!string.IsNullOrEmpty(khlxr))
            {
                // Single quotes in the contact name are doubled before it is embedded in the
                // literal, so a'b becomes a''b. The name field shows "name(mail)" and the account
                // field holds just the address.
                string khmail = dbo.ExecuteScalarForNotNull(string.Format("SELECT 电子邮件 FROM KF_客户联系人 WHERE 联系人姓名='{0}'", khlxr.Replace("'", "''")));
                if (!string.IsNullOrEmpty(khmail))
                {
                    外部收件人姓名.Value = string.Format("{0}({1})", khlxr, khmail);
                    外部收件人账号.Value = khmail;
                }
            }



            //回复
            if (Request.QueryString["reply"] == "1")
            {

                // A row is found only if the user sent it or appears in the comma list 内部收件人账号.
                // Padding both sides with commas makes CHARINDEX match whole ids: for UserID 5 and
                // the list "15,25", it looks for ",5," in ",15,25," and finds nothing.
                DataRow dr = dbo.ExecSqlForDataRow(string.Format("SELECT * FROM OA_Email WHERE 编号={0} AND (UserID={1} OR CHARINDEX(',{1},',','+内部收件人账号+',')>0)", QueryId(), UserID));//发件人与内部收件人可回复
                内部收件人姓名.Value = dr["发件人"].ToString();
                // The reply goes to the original sender as an internal recipient, using that
                // sender's UserID as the account.
                内部收件人账号.Value = dr["UserID"].ToString();
                邮件主题.Value = "回复：" + dr["邮件主题"].ToString();


                StringBuilder oriContent = new StringBuilder();

                // Builds an HTML quote header (sender, time, recipients, subject, attachments)
                // above the original body, which is appended at the end.
                oriContent.Append("<br/>");
                oriContent.Append("<br/>");
                oriContent.Append("<br/>");
                oriContent.Append("<div style=\"font-size: 12px;font-family: Arial Narrow;padding:2px 0 2px 0;\">------------------&nbsp;原始邮件&nbsp;------------------</div>");
                oriContent.Append("<div style=\"font-size: 12px;background:#efefef;padding:8px;\">");
                oriContent.AppendFormat("<div><b>{0}:</b>&nbsp;\"{1};</div>", "发件人", dr["发件人"]);
                oriContent.AppendFormat("<div><b>{0}:</b>&nbsp;{1}</div>", "发送时间", dr["发送时间"]);
                oriContent.AppendFormat("<div><b>{0}:</b>&nbsp;{1}; <wbr></wbr></div><div></div>", "收件人", dr["内部收件人姓名"]);
                oriContent.AppendFormat("<div><b>{0}:</b>&nbsp;{1}</div>", "主题", dr["邮件主题"]);
                string att = dr["附件"].ToString();
                string attlist = "";
                if (!string.IsNullOrEmpty(att.Trim()))
                {
                    // Attachment entries are separated by ';' and split on ','. The first part is
                    // the link target and the second is shown in brackets, and entries without a
                    // comma are dropped. For example, "/up/a.doc,12KB;" yields a link labelled
                    // a.doc(12KB).
                    string[] wen = att.Split(';');
                    foreach (string w in wen)
                    {
                        if (!string.IsNullOrEmpty(w))
                        {
                            var ww = w.Split(',');
                            if (ww.Length != 1)
                            {
                                attlist += string.Format("<a href=\"{0}\" target=\"_blank\">{1}({2})</a>;", ww[0], ww[0].Substring(ww[0].LastIndexOf("/") + 1), ww[1]);
                            }
                        }
                    }

                    oriContent.AppendFormat("<div><b>{0}:</b>&nbsp;{1}</div>", "附件", attlist);


                }

                oriContent.Append("</div>");
                oriContent.Append(dr["邮件内容"].ToString());

                邮件内容.Value = oriContent.ToString(); //设置回复内容


                // Opening a reply also records the original as read for this user, once only, with
                // the time formatted in the server's culture.
                dbo.ExecSqlCommand(string.Format("IF NOT EXISTS(SELECT 1 FROM OA_EmailRead WHERE ID={0} AND UserID={1})INSERT INTO OA_EmailRead(ID,UserID,ViewTime)VALUES({0},{1},'{2}')", QueryId(), UserID, DateTime.Now.ToString())); //写入为已读状态

            }
            //转发
            else if (Request.QueryString["transfer"] == "1")
            {

                // Uses the same access check as reply. The recipient is set to the original
                // sender, and the body is copied without a quote header.
                DataRow dr = dbo.ExecSqlForDataRow(string.Format("SELECT * FROM OA_Email WHERE 编号={0} AND (UserID={1} OR CHARINDEX(',{1},',','+内部收件人账号+',')>0)", QueryId(), UserID));//发件人与内部收件人可转发
                内部收件人姓名.Value = dr["发件人"].ToString();
                内部收件人账号.Value = dr["UserID"].ToString();
                邮件主题.Value = "转发：" + dr["邮件主题"].ToString();
                邮件内容.Value = dr["邮件内容"].ToString();

            }
            else if (Request.QueryString["draft"] == "1")
            {
                // Only the sender's own row matches. Setting 编号 makes the next send or draft save
                // update this row instead of inserting a new one.
                DataRow dr = dbo.ExecSqlForDataRow(string.Format("SELECT * FROM OA_Email WHERE 编号={0} AND UserID={1}", QueryId(), UserID));//草稿只有发件人可改
                编号.Value = dr["编号"].ToString();
                内部收件人姓名.Value = dr["内部收件人姓名"].ToString();
                内部收件人账号.Value = dr["内部收件人账号"].ToString();
                外部收件人姓名.Value = dr["外部收件人姓名"].ToString();
                外部收件人账号.Value = dr["外部收件人账号"].ToString();
                发送邮箱.Value = dr["发送邮箱编号"].ToString();
                邮件主题.Value = dr["邮件主题"].ToString();
                邮件内容.Value = dr["邮件内容"].ToString();
                邮件重要度.Value = dr["邮件重要度"].ToString();
                附件.Value = dr["附件"].ToString();
            }

            // The operator is disposed only on this first-load path; the postback path uses
            // StaticSqlDbOperator instead.
            dbo.Dispose();
            return;
        }
        else
        {  //POST事件，执行SQL操作
            btnSend_Click(null, null);
        }
    }

    /// <summary>
    /// State "2" sends now. State "1" is chosen when a send time is given, and then only the row is
    /// stored.
    /// </summary>
    protected void btnSend_Click(object sender, EventArgs e)
    {
        string sql = "";
        string id = 编号.Value;
        string state = "2";
        if (!string.IsNullOrEmpty(发送时间.Value)) { state = "1"; }

        // Uses the external account field when it is not blank, else the free text of the name
        // field. That value is also stored as 外部收件人账号.
        string sendmail = string.IsNullOrEmpty(外部收件人账号.Value.Trim()) ? 外部收件人姓名.Value : 外部收件人账号.Value; //收件人地址



        bool sendok = false;
        if (state == "2" && !string.IsNullOrEmpty(sendmail))
        {


            // Sends to each comma-separated address separately, 500 ms apart, so "a@x,b@y" makes
            // two calls and waits about one second. sendok holds the last call's result and
            // becomes OutSendState.
            string[] wen = sendmail.Split(',');
            foreach (string w in wen)
            {
                Thread.Sleep(500);
                sendok = InformTool.Common.SendEmail(w, 邮件主题.Value, 邮件内容.Value, 附件.Value, 发送邮箱.Value);
            }

        }


        // State, CorpID, UserID and OutSendState are formatted into the SQL text. All user-entered
        // values go in as parameters.
        if (string.IsNullOrEmpty(id))
        { //新增
            sql = string.Format("INSERT INTO OA_Email(内部收件人姓名,内部收件人账号,外部收件人姓名,外部收件人账号,发送邮箱编号,邮件主题,邮件重要度,邮件内容,附件,发件人,发送时间,邮件状态,CorpID,UserID,OutSendState)VALUES(@内部收件人姓名,@内部收件人账号,@外部收件人姓名,@外部收件人账号,@发送邮箱编号,@邮件主题,@邮件重要度,@邮件内容,@附件,@发件人,@发送时间,{0},{1},{2},{3})", state, CorpID, UserID, sendok ? 1 : 0);
        }
        else
        { //编辑
            // The UserID and CorpID filter means an 编号 belonging to someone else updates 0 rows,
            // and the failure alert runs.
            sql = string.Format("UPDATE OA_Email SET 内部收件人姓名=@内部收件人姓名,内部收件人账号=@内部收件人账号,外部收件人姓名=@外部收件人姓名,外部收件人账号=@外部收件人账号,发送邮箱编号=@发送邮箱编号,邮件主题=@邮件主题,邮件重要度=@邮件重要度,邮件内容=@邮件内容,附件=@附件,发件人=@发件人,发送时间=@发送时间,邮件状态={0},OutSendState={1} WHERE 编号=@编号 AND UserID={2} AND CorpID={3}", state, sendok ? 1 : 0, UserID, CorpID);
        }

        // @编号 is only used by the UPDATE statement; on insert it is passed but not referenced.
        SqlParameter[] ps ={
                               new SqlParameter("@内部收件人姓名",内部收件人姓名.Value),
                               new SqlParameter("@内部收件人账号",内部收件人账号.Value),
                               new SqlParameter("@外部收件人姓名",外部收件人姓名.Value),
                                new SqlParameter("@外部收件人账号",sendmail),
                               new SqlParameter("@发送邮箱编号",发送邮箱.Value),
                               new SqlParameter("@邮件主题",邮件主题.Value),
                               new SqlParameter("@邮件重要度",邮件重要度.Value),
                               new SqlParameter("@邮件内容",邮件内容.Value),
                               new SqlParameter("@附件",附件.Value),
                               new SqlParameter("@发件人",UserName),
                               new SqlParameter("@发送时间", string.IsNullOrEmpty(发送时间.Value)?DateTime.Now:Convert.ToDateTime(发送时间.Value)),
                               new SqlParameter("@编号",id ?? "")
                           };
        // Success means at least one row was inserted or updated, whether or not the external send
        // worked.
        bool flag = StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, ps) > 0;
        if (flag)
        {
            // Windows opened for a reply or with kh=1 close after the alert. Otherwise the page
            // reloads its own URL, which clears the form with a fresh GET.
            if (Request.QueryString["reply"] == "1" || Request.QueryString["kh"] == "1")
            {
                Page.ClientScript.RegisterStartupScript(typeof(Page), "wjscsfdsb", "alert('发送成功');window.close();", true);
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(typeof(Page), "wjscsfdsb", "alert('发送成功');location.href=location.href;", true);
            }

            // Internal recipients get a new-mail notification only for immediate sends, not for
            // timed ones.
            if (state == "2" && !string.IsNullOrEmpty(内部收件人账号.Value))
            {
                DorraTor.WebAdmin.MsgTip.InsertTip_Some(DorraTor.WebAdmin.MsgTip.TipType.OANewEmail, 内部收件人账号.Value, null, string.Format("您有来自“{0}”的新邮件！", RealName),
                                          DorraTor.WebAdmin.SystemRootConfig.UrlTrans("<BIZ>/oa/email/email.aspx?p=unread"));
            }
        }
        else
        {
            Page.ClientScript.RegisterStartupScript(typeof(Page), "wjsdscsfdsb", "alert('发送失败');", true);
        }
    }





    /// <summary>
    /// 保存到草稿箱
    /// </summary>
    private string SaveToDraftBox()
    {
        string sql = "";
        string id = 编号.Value;
        string state = "0";
        if (string.IsNullOrEmpty(id))
        { //新增
            // SCOPE_IDENTITY returns the new key so the client can keep editing the same draft. On
            // insert the time goes into 发送时间; on update it goes into 修改时间.
            sql = string.Format("INSERT INTO OA_Email(内部收件人姓名,内部收件人账号,外部收件人姓名,外部收件人账号,发送邮箱编号,邮件主题,邮件重要度,邮件内容,附件,发件人,发送时间,邮件状态,CorpID,UserID)VALUES(@内部收件人姓名,@内部收件人账号,@外部收件人姓名,@外部收件人账号,@发送邮箱编号,@邮件主题,@邮件重要度,@邮件内容,@附件,@发件人,@修改时间,{0},{1},{2});select SCOPE_IDENTITY()", state, CorpID, UserID);
        }
        else
        { //编辑
            sql = string.Format("UPDATE OA_Email SET 内部收件人姓名=@内部收件人姓名,内部收件人账号=@内部收件人账号,外部收件人姓名=@外部收件人姓名,外部收件人账号=@外部收件人账号,发送邮箱编号=@发送邮箱编号,邮件主题=@邮件主题,邮件重要度=@邮件重要度,邮件内容=@邮件内容,附件=@附件,发件人=@发件人,修改时间=@修改时间,邮件状态={0} WHERE 编号=@编号 AND UserID={1} AND CorpID={2}", state, UserID, CorpID);
        }

        SqlParameter[] ps ={
                               new SqlParameter("@内部收件人姓名",Request.Form["内部收件人姓名"]),
                               new SqlParameter("@内部收件人账号",Request.Form["内部收件人账号"]),
                               new SqlParameter("@外部收件人姓名",Request.Form["外部收件人姓名"]),
                                new SqlParameter("@外部收件人账号",string.IsNullOrEmpty( Request.Form["外部收件人账号"])?Request.Form["外部收件人姓名"]:Request.Form["外部收件人账号"]),
                               new SqlParameter("@发送邮箱编号",Request.Form["发送邮箱"]),
                               new SqlParameter("@邮件主题",Request.Form["邮件主题"]),
                               new SqlParameter("@邮件重要度",Request.Form["邮件重要度"]),
                               new SqlParameter("@邮件内容",Request.Form["邮件内容"]),
                               new SqlParameter("@附件",Request.Form["附件"]),
                               new SqlParameter("@发件人",UserName),
                               new SqlParameter("@修改时间",DateTime.Now),
                               new SqlParameter("@编号",id ?? "")
                           };

        if (string.IsNullOrEmpty(id))
        { //新增
           
            string newid = StaticSqlDbOperator.ExecuteScalarForNotNull(sql, ps);
            
            return newid;
        }
        else
        {
            bool flag = StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, ps) > 0;
            if (flag)
            {
               
                return "ok";
            }
            
            return ""; 
        }
    }




    /// <summary>
    /// 存储到模版
    /// </summary>
    private string SaveToTemplate()
    {
        string sql = string.Format("IF EXISTS(SELECT 1 FROM OA_EmailTemplate WHERE UserID={0} AND 模板名称=@模板名称) UPDATE OA_EmailTemplate SET 模板内容=@模板内容 WHERE  UserID={0} AND 模板名称=@模板名称 ELSE INSERT INTO OA_EmailTemplate(模板名称,模板内容,CorpID,UserID)VALUES(@模板名称,@模板内容,{1},{0})", UserID, CorpID);
        SqlParameter[] ps ={
                               new SqlParameter("@模板内容",Request.Form["content"]),
                               new SqlParameter("@模板名称",Request.Form["name"] ?? "")
                           };
        if (StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, ps) > 0)
        {
            return "ok";
        }
        return "";
    }
}
