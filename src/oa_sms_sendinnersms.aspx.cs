/*
 * Handles an internal short-message page. When the query string has act=save, it inserts a message
 * row from the posted form, writes an empty string or a failure text, and ends the response.
 * Otherwise, if an id is given, it marks that message as read. A posted SendTime later than now
 * stores the message as scheduled, and only immediate sends raise a notification tip for the
 * receivers.
 */
using System;
using System.Data.SqlClient;
using DorraTor.WebAdmin;
public class oa_sms_sendinnersms : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlInputHidden ReceiverID;
    protected System.Web.UI.HtmlControls.HtmlTextArea ReceiverName;
    protected System.Web.UI.HtmlControls.HtmlTextArea Content;
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }
    protected System.Web.HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "save":
                Response.Write(save());
                // Ending here stops init and page rendering from running on a save request.
                Response.End();
                return;
            default:
                break;
        }

        init();
    }

    private void init()
    {
        if (Request.QueryString["id"] != null)
        {
            // Convert.ToInt64 throws if the id is not numeric.
            DRASANEX.OA.Lib.AjaxInvoke.SetOneSMSForRead(Convert.ToInt64( Request.QueryString["id"]));
        }
    }
    private string save()
    {
        const int objType = 3;
        string sendTime = Request.Form["SendTime"];
        // Stays true, meaning send now, when SendTime is empty, fails the 'T' type check, or is
        // not in the future.
        bool sendSendtime = true;
        //定时发送条件

        if (!string.IsNullOrEmpty(sendTime) && QUALARA.Components.Utility.CommonAPI.CheckValueType(sendTime, 'T'))
        {
            DateTime dateSendtime = Convert.ToDateTime(sendTime);
            // A SendTime one hour ahead compares greater than now, so the message becomes
            // scheduled.
            if (dateSendtime.CompareTo(DateTime.Now) > 0)
            {
                sendSendtime = false;
            }
        }

        // State is 1 for an immediate send and 0 for a scheduled one.
        string sql = String.Format(@"INSERT INTO CO_SMS(内容,发送者编号,发送者,对象类型,接收对象,接收对象名称,发送邮件,发送时间,EmailState,State,Viewed,CorpID,UserID,Lang,isdel)" +
                                   "VALUES(@内容,null,@发送者,@对象类型,@接收对象,@接收对象名称,@发送邮件,@发送时间,0,{0},0,@CorpID,@UserID,'{1}',0)",
                                   sendSendtime ? 1 : 0, "cn");
        string cont = Request.Form["Content"];

        SqlParameter[] parameters = {
                new SqlParameter("@内容",cont),
                new SqlParameter("@发送者", RealName),
                new SqlParameter("@对象类型", objType),
                new SqlParameter("@接收对象", Request.Form["ReceiverID"]),
                new SqlParameter("@接收对象名称", Request.Form["ReceiverName"]),
                new SqlParameter("@发送邮件", Request.Form["IsSendEmail"]),
                new SqlParameter("@发送时间", sendSendtime?DateTime.Now:Convert.ToDateTime(sendTime)),
                new SqlParameter("@CorpID", CorpID),
                new SqlParameter("@UserID", UserID)

                                    };
        bool save = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, parameters) > 0;
        if (save)
        {
            //若是未定时发送信息
            if (sendSendtime)
            {
                // The tip body is cut to 256 characters, so 300 characters of content keep the
                // first 256.
                DorraTor.WebAdmin.MsgTip.InsertTip_Some(MsgTip.TipType.系统内部短信, Request.Form["ReceiverID"], string.Format("收到来自“{0}”的内部短信！", RealName), cont.Length > 256 ? cont.Substring(0, 256) : cont, SystemRootConfig.UrlTrans("<BIZ>/hdgrid/hdgrid.aspx?fc=SMS_Unread"));
            }
            // An empty response tells the caller the save succeeded.
            return "";
        }
        else
        {
            return "发送失败";
        }
    }

}
