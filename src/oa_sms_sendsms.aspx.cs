/*
 * Serves an SMS sending page for the current CorpID in three modes, chosen by the act query value:
 * the default renders the form, "save" writes save()'s text result as the whole response, and
 * "setremain" overwrites a company's cached count of remaining messages. Rendering reads an
 * optional draft row from SMS_发送短信, then the company's OA config rows, to decide whether SMS is
 * enabled and which modem location or account is in use. Saving either stores one row for later,
 * or sends to each comma-separated receiver and logs the succeeded and failed numbers as separate
 * rows, then deletes the edited draft. Quota held in CorpCache is checked and deducted only for
 * the shared system modem.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using System.Web.SessionState;
using QUALARA.Components.Database;
using QUALARA.Components.Utility;
using HDGrid;
using DorraTor.FrameWork.Utility;
using System.Collections.Generic;

/// <summary>
/// 短信发送
/// </summary>
public class oa_sms_sendsms : HDGrid.BasePage, IRequiresSessionState
{
    /// <summary>
    /// Status text shown above the form; init fills it with either an enable link or a description
    /// of the configured sending channel.
    /// </summary>
    protected Label ltOperationInfo;
    /// <summary>
    /// Hidden values set by init: hEnabled becomes "1" only when SMS_Enabled is "1",
    /// hCatInstallType holds the channel code (defaulting to "2"), and hPortNO is set only when
    /// SMS_PortNO exists.
    /// </summary>
    protected HtmlInputHidden hEnabled;
    protected HtmlInputHidden hCatInstallType;
    protected HtmlInputHidden hPortNO;
    protected HtmlInputHidden SendState;
    protected HtmlInputHidden ReceiverID;
    protected HtmlTextArea ReceiverName;
    protected HtmlTextArea Content;
    protected HtmlInputText SenderName;
    /// <summary>
    /// Response.End after "save" and "setremain" stops the normal page rendering, so those requests
    /// return only the written text or nothing at all.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string action = Request.QueryString["act"];
        switch (action)
        {
            case "save":
                Response.Write(save());
                Response.End();
                break;
            case "setremain":
                setremain();
                Response.End();
                break;
            default:
                init();
                break;
        }
    }
    private void setremain()
    {
        // A missing n becomes 0, while a non-numeric n makes Convert.ToInt32 throw.
        int n = Convert.ToInt32(Request.QueryString["n"] ?? "0");
        // Only the cached value is changed here; save, by contrast, also calls SaveSMSRemain after
        // deducting.
        CorpCache.Get(Request.QueryString["c"]).SMSRemain = n;
    }
    private void init()
    {
        string id = Request.QueryString["id"];
        long itemID;
        // A draft is loaded only when id parses as a long, and the query also filters by CorpID,
        // so another company's Item yields no row and leaves the form empty.
        if (!string.IsNullOrEmpty(id) && long.TryParse(id, out itemID))
        {
            DataRow row = StaticSqlDbOperator.ExecSqlForDataRow(string.Format("SELECT * FROM SMS_发送短信 WHERE Item={0} AND CorpID={1}", itemID, CorpID));
            if (row != null)
            {
                ReceiverID.Value = row["接收者号码"].ToString();
                ReceiverName.Value = row["接收者名称"].ToString();
                Content.Value = row["短信内容"].ToString();
                SenderName.Value = row["发送者名称"].ToString();//发送者名称
            }
        }
        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT Name,Value FROM CO_Config WHERE Type=2 AND CorpID={0} AND subs='OA'", CorpID));
        // Keying the table on Name lets Rows.Find look settings up by name; duplicate Name values
        // for this company would make setting the key throw.
        dt.PrimaryKey = new DataColumn[] { dt.Columns[0] };
        DataRow r = null;
        r = dt.Rows.Find("SMS_Enabled");
        // A missing setting counts as disabled: the enable link is shown and hEnabled stays unset.
        if (r == null || r["Value"].ToString() != "1")
        {
            ltOperationInfo.Text = string.Format("{0}<a href=\"/oa/functionset.aspx?f=send\">{1}>>></a>", "您尚未启用短信平台。", "立即启用");
            return;
        }
        else
        {
            hEnabled.Value = "1";
            r = dt.Rows.Find("SMS_CatFrom");
            if (r != null)
            {
                hCatInstallType.Value = r["Value"].ToString();
            }
            else
            {
                // When no SMS_CatFrom row exists, the shared system modem (case "2") is assumed,
                // which is the only case that shows the remaining count.
                hCatInstallType.Value = "2";
            }
            r = dt.Rows.Find("SMS_PortNO");
            if (r != null)
            {
                hPortNO.Value = r["Value"].ToString();
            }
            switch (hCatInstallType.Value)
            {
                case "0":
                    ltOperationInfo.Text = "您的短信猫设置位置是本机。";
                    break;
                case "1":
                    ltOperationInfo.Text = "您的短信猫设置位置是单位服务器。";
                    break;
                case "2":
                    {
                        int remain = CorpCache.Get(Convert.ToInt32(CorpID)).GetSMSRemain();
                        // The count is placed in the span spRemainTimes, and a recharge link is
                        // added only when the count is 0 or below.
                        ltOperationInfo.Text = string.Format("{0}<span id='spRemainTimes'>{1}</span> &nbsp;{2}", "您的短信猫设置位置是系统公用的短信猫，剩余可发送短信数是：", remain, remain <= 0 ? string.Format("<a href='javascript:' title='{1}'>{0}</a>", "请充值", "请联系客服人员充值") : "");
                    }
                    break;
                case "3":
                    ltOperationInfo.Text = "您使用自己的Nexmo账号发送短信。";
                    // Any other channel code leaves ltOperationInfo unchanged.
                    break;
            }
        }
    }
    private string save()
    {
        int corpID = Convert.ToInt32(CorpID);
        string dateTime = Request.Form["SendTime"];
        string SendState = Request.Form["type"];
        string content = Request.Form["Content"];
        // IsTiming ends false only when type is not "0", SendTime is non-empty, passes
        // CheckValueType with 'T', and lies after the current time; it is stored inverted, as
        // 是否定时发送 = IsTiming ? 0 : 1.
        bool IsTiming = true;
        bool result = false;
        string strResult = "";
        string sql;
        #region 逻辑判断
        if (SendState != "0" && !string.IsNullOrEmpty(dateTime) && CommonAPI.CheckValueType(dateTime, 'T'))
        {
            DateTime tSendTime = Convert.ToDateTime(dateTime);
            if (tSendTime.CompareTo(DateTime.Now) > 0)
                IsTiming = false;
        }
        string sendWhat = Request.Form["type"];
        #endregion
        // This branch sends nothing and only stores a row. Example: type "2" with SendTime
        // tomorrow gives IsTiming false, so the row gets 是否定时发送 1, 发送时间 tomorrow and 发送状态 "0".
        // With type "0", the time is now and the state comes from the posted SendState.
        if (sendWhat == "0" || !IsTiming)
        {
            sql = string.Format(@"INSERT INTO SMS_发送短信(接收者号码,接收者名称,短信类型,短信内容,发送者名称,是否定时发送,
                发送时间,发送状态,操作员,CorpID,UserID,Lang)VALUES(@接收者号码,@接收者名称,@短信类型,@短信内容,@发送者名称,
                @是否定时发送,@发送时间,@发送状态,@操作员,{0},{1},'{2}')"
            , CorpID, UserID, "cn");
            result = StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[]
                {
                    new SqlParameter("@接收者号码",Request.Form["ReceiverID"]),
                    new SqlParameter("@接收者名称",Request.Form["ReceiverName"]),
                    new SqlParameter("@短信类型","0"),
                    new SqlParameter("@短信内容",Request.Form["Content"]),
                    new SqlParameter("@发送者名称",Request.Form["SenderName"]),
                    new SqlParameter("@是否定时发送",IsTiming?0:1),
                    new SqlParameter("@发送时间",IsTiming?DateTime.Now:Convert.ToDateTime(dateTime)),
                    new SqlParameter("@发送状态",IsTiming?Request.Form["SendState"]:"0"),
                    new SqlParameter("@操作员",this.RealName)
                }) > 0;

            // The old draft (form id) is deleted only after the new row is inserted, so a failed
            // insert returns "保存失败" and keeps the draft.
            if (result)
            {
                //需要清除草稿
                if (!string.IsNullOrEmpty(Request.Form["id"]))
                {
                    sql = "DELETE FROM SMS_发送短信 WHERE Item=@Item AND CorpID=" + corpID;
                    StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[] { new SqlParameter("@Item", Request.Form["id"]) });
                }
                return "";
            }
            return "保存失败";
        }
        else if ((sendWhat == "2") || (sendWhat == "3"))
        {
            string senderName = Request.Form["SenderName"];
            List<string> sucReceiverNum = new List<string>();
            List<string> sucReceiverName = new List<string>();
            List<string> errReceiverNum = new List<string>();
            List<string> errReceiverName = new List<string>();
            // Names are paired with numbers by position, so ReceiverName needs at least as many
            // comma-separated entries as ReceiverID, or cc2[i] throws.
            string[] cc = Request.Form["ReceiverID"].Split(',');
            string[] cc2 = Request.Form["ReceiverName"].Split(',');
            if (sendWhat == "2")//本系统猫
            {
                bool chnCat = true;
                int sendTimes = 0;
                // The quota check counts every entry of cc, including empty ones. Example: remain
                // 5 and "a,b,c," gives 4 entries, so the check passes; three successful sends
                // leave sendTimes at 2.
                sendTimes = CorpCache.Get(corpID).SMSRemain;
                if (sendTimes <= 0)
                {
                    return "发送失败";
                }
                else if (sendTimes < cc.Length)
                {
                    return "对不起，您可发送的短信数已不足，请充值！";
                }
                for (int i = 0, m = cc.Length; i < m; i++)
                {
                    // Empty entries are skipped and go into neither the success list nor the
                    // failure list.
                    if (cc[i] != "")
                    {
                        if (chnCat)
                            result = InformTool.Common.SendSM_ChnCat(cc[i], content, senderName);
                        else
                            result = InformTool.Common.SendSM_Nexmo(cc[i], content, senderName);
                        if (result)
                        {
                            sucReceiverNum.Add(cc[i]);
                            sucReceiverName.Add(cc2[i]);
                            sendTimes--;
                        }
                        else
                        {
                            errReceiverNum.Add(cc[i]);
                            errReceiverName.Add(cc2[i]);
                        }
                    }
                }
                // All successful numbers are logged as one row with state 1. The deducted count is
                // written back and saved even if that insert fails, and it becomes the response
                // when every entry succeeded.
                if (sucReceiverNum.Count > 0)
                {
                    sql = string.Format(@"INSERT INTO SMS_发送短信(接收者号码,接收者名称,短信类型,短信内容,发送者名称,是否定时发送,
                        发送时间,发送状态,操作员,CorpID,UserID,Lang)VALUES(@接收者号码,@接收者名称,0,@短信内容,@发送者名称,
                        0,@发送时间,1,@操作员,{0},{1},'{2}')"
                        , CorpID, UserID, "cn");
                    result = StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[]
                    {
                        new SqlParameter("@接收者号码",string.Join(",",sucReceiverNum.ToArray())),
                        new SqlParameter("@接收者名称",string.Join(",",sucReceiverName.ToArray())),
                        new SqlParameter("@短信内容",content),
                        new SqlParameter("@发送者名称",Request.Form["SenderName"]),
                        new SqlParameter("@发送时间",DateTime.Now),
                        new SqlParameter("@操作员",this.RealName)
                    }) > 0;
                    if (result && !string.IsNullOrEmpty(Request.Form["id"]))
                    {
                        sql = "DELETE FROM SMS_发送短信 WHERE Item=@Item AND CorpID=" + corpID;
                        StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[] { new SqlParameter("@Item", Request.Form["id"]) });
                    }
                    //减扣
                    CorpCache.Get(corpID).SMSRemain = sendTimes;
                    CorpCache.Get(corpID).SaveSMSRemain();
                    strResult = sendTimes.ToString();
                }
                // Because cc.Length also counts empty entries, "a,b," with both sent gives 2
                // successes against a length of 3, which takes the partial path with 0 failures.
                if (sucReceiverNum.Count != cc.Length)
                {
                    if (errReceiverNum.Count == cc.Length)
                    {
                        strResult = "发送失败";
                    }
                    else
                    {
                        // The partial result puts the remaining count before '$', followed by the
                        // success and failure counts. The failed numbers are logged as one row
                        // with state 0.
                        strResult = string.Format("{2}$发送成功{0}个号码，发送失败{1}个号码！", sucReceiverNum.Count, errReceiverNum.Count, sendTimes);
                        sql = string.Format(@"INSERT INTO SMS_发送短信(接收者号码,接收者名称,短信类型,短信内容,发送者名称,是否定时发送,
                        发送时间,发送状态,操作员,CorpID,UserID,Lang)VALUES(@接收者号码,@接收者名称,0,@短信内容,@发送者名称,
                        0,@发送时间,0,@操作员,{0},{1},'{2}')"
                        , CorpID, UserID, "cn");
                        result = StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[]
                        {
                            new SqlParameter("@接收者号码",string.Join(",",errReceiverNum.ToArray())),
                            new SqlParameter("@接收者名称",string.Join(",",errReceiverName.ToArray())),
                            new SqlParameter("@短信内容",content),
                            new SqlParameter("@发送者名称",Request.Form["SenderName"]),
                            new SqlParameter("@发送时间",DateTime.Now),
                            new SqlParameter("@操作员",this.RealName)
                        }) > 0;
                    }
                }
            }
            else if (sendWhat == "3")//自定义Nexmo
            {
                string name = "";
                string pwd = "";
                // The setting must hold exactly two non-empty parts separated by '&'; they are
                // used as the name and password for each send. Otherwise the request fails before
                // anything is sent.
                string sNexmo = CorpCache.Get(corpID).GetConfig("SMS_NexmoKey");
                if (string.IsNullOrEmpty(sNexmo))
                {
                    return "发送失败";
                }
                string[] arr = sNexmo.Split('&');
                if (arr.Length != 2 || string.IsNullOrEmpty(arr[0]) || string.IsNullOrEmpty(arr[1]))
                {
                    return "发送失败";
                }
                name = arr[0];
                pwd = arr[1];
                // No quota is read or deducted on this channel, so when every entry succeeds
                // strResult stays empty.
                for (int i = 0, m = cc.Length; i < m; i++)
                {
                    if (cc[i] != "")
                    {
                        result = InformTool.Common.SendSM_MyNexmo(cc[i], content, senderName, name, pwd);

                        if (result)
                        {
                            sucReceiverNum.Add(cc[i]);
                            sucReceiverName.Add(cc2[i]);
                        }
                        else
                        {
                            errReceiverNum.Add(cc[i]);
                            errReceiverName.Add(cc2[i]);
                        }
                    }
                }
                if (sucReceiverNum.Count > 0)
                {
                    sql = string.Format(@"INSERT INTO SMS_发送短信(接收者号码,接收者名称,短信类型,短信内容,发送者名称,是否定时发送,
                        发送时间,发送状态,操作员,CorpID,UserID,Lang)VALUES(@接收者号码,@接收者名称,0,@短信内容,@发送者名称,
                        0,@发送时间,1,@操作员,{0},{1},'{2}')"
                        , CorpID, UserID, "cn");
                    result = StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[]
                    {
                        new SqlParameter("@接收者号码",string.Join(",",sucReceiverNum.ToArray())),
                        new SqlParameter("@接收者名称",string.Join(",",sucReceiverName.ToArray())),
                        new SqlParameter("@短信内容",content),
                        new SqlParameter("@发送者名称",Request.Form["SenderName"]),
                        new SqlParameter("@发送时间",DateTime.Now),
                        new SqlParameter("@操作员",this.RealName)
                    }) > 0;
                    if (result && !string.IsNullOrEmpty(Request.Form["id"]))
                    {
                        sql = "DELETE FROM SMS_发送短信 WHERE Item=@Item AND CorpID=" + corpID;
                        StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[] { new SqlParameter("@Item", Request.Form["id"]) });
                    }
                }
                // Same outcome rules as the system modem, but the partial message has no leading
                // count and '$'.
                if (sucReceiverNum.Count != cc.Length)
                {
                    if (errReceiverNum.Count == cc.Length)
                    {
                        strResult = "发送失败";
                    }
                    else
                    {
                        strResult = string.Format("发送成功{0}个号码，发送失败{1}个号码！", sucReceiverNum.Count, errReceiverNum.Count);
                        sql = string.Format(@"INSERT INTO SMS_发送短信(接收者号码,接收者名称,短信类型,短信内容,发送者名称,是否定时发送,
                        发送时间,发送状态,操作员,CorpID,UserID,Lang)VALUES(@接收者号码,@接收者名称,0,@短信内容,@发送者名称,
                        0,@发送时间,0,@操作员,{0},{1},'{2}')"
                        , CorpID, UserID, "cn");
                        result = StaticSqlDbOperator.ExecSqlCommandForAffectRow(sql, new SqlParameter[]
                        {
                            new SqlParameter("@接收者号码",string.Join(",",errReceiverNum.ToArray())),
                            new SqlParameter("@接收者名称",string.Join(",",errReceiverName.ToArray())),
                            new SqlParameter("@短信内容",content),
                            new SqlParameter("@发送者名称",Request.Form["SenderName"]),
                            new SqlParameter("@发送时间",DateTime.Now),
                            new SqlParameter("@操作员",this.RealName)
                        }) > 0;
                    }
                }
            }
            return strResult;
        }
        // Reached for type values other than "0", "2" and "3" when no future time was given;
        // nothing is stored or sent, and the response is empty.
        return strResult;
    }
}
