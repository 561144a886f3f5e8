/*
 * Sends email over SMTP and text messages through two SMS gateway classes, taking sender settings
 * and message templates from the InformTool.Cache.DictionaryVar lookups. Every email path ends in
 * _SendEmail, which builds a UTF-8 HTML MailMessage, maps attachment URLs to server files through
 * HttpContext, and sends synchronously with one retry for busy or unavailable mailboxes.
 * CSSendEmail tries a corporation's own settings first and falls back to the "smtp_jqea" settings.
 * SMS paths fill a function template's {key} placeholders and end in the SMS_Type overload of
 * _SendSM. GetConfigValue reads COS_Config, and InformAdmin uses two of its entries to post tips
 * to administrators and mail them.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Net.Mail;
using System.IO;
using System.Net;
using QUALARA.Components.Database;

namespace InformTool
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public class Common
    {
        #region 邮件发送
        /// <summary>
        /// Overload for callers without attachments; it passes null, so the attachment block below
        /// is skipped.
        /// </summary>
        public static bool _SendEmail(string toAddr, string title, string body, string fromAddr, string showName, string sEmailUser, string sEmailPws, string sServer, int iPort)
        {
            return _SendEmail(toAddr, title, body, fromAddr, showName, sEmailUser, sEmailPws, sServer, iPort, null);
        }

        /// <summary>
        /// Builds and sends one message synchronously and returns true once Send returns. Only
        /// SmtpFailedRecipientsException is handled here; any other exception (malformed address,
        /// missing attachment file, SmtpException) leaves the method, which is why CSSendEmail
        /// wraps its call in try/catch.
        /// </summary>
        public static bool _SendEmail(string toAddr, string title, string body, string fromAddr, string showName, string sEmailUser, string sEmailPws, string sServer, int iPort, string attachments)
        {
            MailMessage MailMsg = new MailMessage();
            MailMsg.From = new MailAddress(fromAddr, showName);// 发送人和发件人
            // MailAddressCollection.Add parses the string, so a comma-separated list gives several
            // recipients and a malformed address throws FormatException here.
            MailMsg.To.Add(toAddr);//收件人

            ///  设置邮件内容
            MailMsg.Body = body;
            // The body is sent as HTML, which InformAdmin relies on for its <br/> and link markup.
            MailMsg.IsBodyHtml = true;//是否是HTML邮件
            MailMsg.BodyEncoding = System.Text.Encoding.UTF8;//正文编码
            MailMsg.Priority = MailPriority.Normal;//邮件优先级

            MailMsg.Subject = title;
            ///  设置邮件编码
            MailMsg.SubjectEncoding = System.Text.Encoding.UTF8;//邮件标题编码

            ///  添加附件
            if (!string.IsNullOrEmpty(attachments))
            {
                // Attachments are entries separated by ';', each shaped "url,extra", and only the
                // part before the first comma is used; the empty entry left by a trailing ';' is
                // skipped by the check below.
                string[] att = attachments.Split(';');
                string[] attUrl;
                string tempAtt = "";
                foreach (string str in att)
                {
                    if (string.IsNullOrEmpty(str))
                        continue;
                    attUrl = str.Split(',');//此处attUrl[1]暂不需要
                    tempAtt = attUrl[0].Replace(@"http://", "");
                    tempAtt = tempAtt.Substring(tempAtt.IndexOf("/"));
                    // Needs a current HTTP request, because HttpContext.Current is null outside
                    // one.
                    tempAtt = System.Web.HttpContext.Current.Server.MapPath(tempAtt);
                    // The file is attached as application/octet-stream and must exist on disk when
                    // the Attachment is created.
                    Attachment file = new Attachment(tempAtt, System.Net.Mime.MediaTypeNames.Application.Octet);
                    System.Net.Mime.ContentDisposition disposition = file.ContentDisposition;
                    // Copies the file-system timestamps into the Content-Disposition header so the
                    // attachment carries the file's own creation, change and access times.
                    disposition.CreationDate = System.IO.File.GetCreationTime(tempAtt);
                    disposition.ModificationDate = System.IO.File.GetLastWriteTime(tempAtt);
                    disposition.ReadDate = System.IO.File.GetLastAccessTime(tempAtt);
                    MailMsg.Attachments.Add(file);
                }
            }

            ///  设置SMTP发信服务器
            SmtpClient smtpclient = new SmtpClient();

            // The account and password are sent to the server as the login for this host.
            ICredentialsByHost histKey = new NetworkCredential(sEmailUser, sEmailPws);//邮箱的设置
            smtpclient.Host = sServer;// smtp 服务器
            smtpclient.Port = iPort;
            smtpclient.Credentials = histKey;

            ///发送邮件
            try
            {
                smtpclient.Send(MailMsg);
                return true;
            }
            catch (SmtpFailedRecipientsException ex)
            {
                // Only the first failed recipient decides the result: both branches of the loop
                // body return on the first pass, so the final return false is reached only when
                // InnerExceptions is empty.
                for (int i = 0; i < ex.InnerExceptions.Length; i++)
                {
                    SmtpStatusCode status = ex.InnerExceptions[i].StatusCode;
                    if (status == SmtpStatusCode.MailboxBusy ||
                      status == SmtpStatusCode.MailboxUnavailable)
                    {                       
                        // Waits half a second, then resends the whole message once; a second
                        // failure of any kind returns false.
                        System.Threading.Thread.Sleep(500);                        
                        try
                        {
                            smtpclient.Send(MailMsg);
                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 异步发送邮件
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="fromAddr"></param>
        /// <param name="showName"></param>
        /// <param name="sEmailUser"></param>
        /// <param name="sEmailPws"></param>
        /// <param name="sServer"></param>
        /// <param name="iPort"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        public static bool _AsyncSendEmail(string toAddr, string title, string body, string fromAddr, string showName, string sEmailUser, string sEmailPws, string sServer, int iPort, string attachments)
        {
            // Builds the message, attachments and client exactly as _SendEmail does; only the send
            // step below differs.
            MailMessage MailMsg = new MailMessage();
            MailMsg.From = new MailAddress(fromAddr, showName);// 发送人和发件人
            MailMsg.To.Add(toAddr);//收件人

            ///  设置邮件内容
            MailMsg.Body = body;
            MailMsg.IsBodyHtml = true;//是否是HTML邮件
            MailMsg.BodyEncoding = System.Text.Encoding.UTF8;//正文编码
            MailMsg.Priority = MailPriority.Normal;//邮件优先级

            MailMsg.Subject = title;
            ///  设置邮件编码
            MailMsg.SubjectEncoding = System.Text.Encoding.UTF8;//邮件标题编码

            ///  添加附件
            if (!string.IsNullOrEmpty(attachments))
            {
                string[] att = attachments.Split(';');
                string[] attUrl;
                string tempAtt = "";
                foreach (string str in att)
                {
                    if (string.IsNullOrEmpty(str))
                        continue;
                    attUrl = str.Split(',');//此处attUrl[1]暂不需要
                    tempAtt = attUrl[0].Replace(@"http://", "");
                    tempAtt = tempAtt.Substring(tempAtt.IndexOf("/"));
                    tempAtt = System.Web.HttpContext.Current.Server.MapPath(tempAtt);
                    Attachment file = new Attachment(tempAtt, System.Net.Mime.MediaTypeNames.Application.Octet);
                    System.Net.Mime.ContentDisposition disposition = file.ContentDisposition;
                    disposition.CreationDate = System.IO.File.GetCreationTime(tempAtt);
                    disposition.ModificationDate = System.IO.File.GetLastWriteTime(tempAtt);
                    disposition.ReadDate = System.IO.File.GetLastAccessTime(tempAtt);
                    MailMsg.Attachments.Add(file);
                }
            }

            ///  设置SMTP发信服务器
            SmtpClient smtpclient = new SmtpClient();

            ICredentialsByHost histKey = new NetworkCredential(sEmailUser, sEmailPws);//邮箱的设置
            smtpclient.Host = sServer;// smtp 服务器
            smtpclient.Port = iPort;
            smtpclient.Credentials = histKey;

            ///发送邮件
            try
            {
                // SendAsync starts the transfer and returns at once, so true here means the send
                // was started. Errors during the transfer are reported through the client's
                // SendCompleted event and are not thrown from this call.
                smtpclient.SendAsync(MailMsg, "");
                return true;
            }
            catch (SmtpFailedRecipientsException ex)
            {
                // A failure thrown at the start is retried with the synchronous Send, under the
                // same rules as _SendEmail.
                for (int i = 0; i < ex.InnerExceptions.Length; i++)
                {
                    SmtpStatusCode status = ex.InnerExceptions[i].StatusCode;
                    if (status == SmtpStatusCode.MailboxBusy ||
                      status == SmtpStatusCode.MailboxUnavailable)
                    {
                        System.Threading.Thread.Sleep(500);
                        try
                        {
                            smtpclient.Send(MailMsg);
                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
        }
        #endregion

        #region 发送E-mail

        /// <summary>
        /// 发送E-mail(弃用)
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="attachments"></param>
        /// <param name="fromSmtpCode"></param>
        /// <returns></returns>
        public static bool SSendEmail(string toAddr, string title, string body, string attachments, string fromSmtpCode)
        {
            // An empty recipient counts as success without sending, and an unknown fromSmtpCode
            // returns false. EmailSet maps a code to the sender address, display name, login,
            // server and port.
            if (string.IsNullOrEmpty(toAddr)) return true;
            if (!InformTool.Cache.DictionaryVar.EmailSet.ContainsKey(fromSmtpCode)) return false;
            InformTool.Entity.EmailSet es = InformTool.Cache.DictionaryVar.EmailSet[fromSmtpCode];
            return _SendEmail(toAddr, title, body, es.邮件地址, es.显示名, es.帐户, es.密码, es.发送服务器, es.发送端口, attachments);
        }

        /// <summary>
        /// 发送E-mail(弃用)
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="fromSmtpCode"></param>
        /// <returns></returns>
        public static bool SSendEmail(string toAddr, string title, string body, string fromSmtpCode)
        {
            // Passes null attachments through the five-argument overload.
            return SSendEmail(toAddr, title, body, null, fromSmtpCode);
        }

        /// <summary>
        /// 发送E-mail(弃用)
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        public static bool SSendEmail(string toAddr, string title, string body)
        {
            // "smtp_jqea" is the default settings key, also used by SSendEmailByAttachment, the
            // template overload and InformAdmin.
            return SSendEmail(toAddr, title, body, "smtp_jqea");
        }

        /// <summary>
        /// 发送E-mail(弃用)
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        public static bool SSendEmailByAttachment(string toAddr, string title, string body, string attachments)
        {
            // Same default settings key, with the caller's attachment list.
            return SSendEmail(toAddr, title, body, attachments, "smtp_jqea");
        }

        /// <summary>
        /// 发送E-mail(弃用)
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="attachments"></param>
        /// <param name="corpID"></param>
        /// <returns></returns>
        public static bool SSendEmail(string toAddr, string title, string body, string attachments, int corpID)
        {
            // Delegates to CSSendEmail, so this overload takes the corporation-first path with
            // fallback.
            return CSSendEmail(toAddr, title, body, attachments, corpID);
        }

        /// <summary>
        /// 发送E-mail(弃用)
        /// </summary>
        /// <param name="toMail">邮件接收地址</param>
        /// <param name="functionCode">邮件功能码</param>
        /// <param name="dic">邮件参数替换集合</param>
        /// <param name="fromSmtpCode">邮件发送人</param>
        /// <returns></returns>
        public static bool SSendEmail(string toMail, string functionCode, Dictionary<string, string> dic, string fromSmtpCode)
        {
            // Template path: an empty address returns true before any lookup is made.
            if (string.IsNullOrEmpty(toMail))
            {
                return true;
            }
            if (!InformTool.Cache.DictionaryVar.EmailFunction.ContainsKey(functionCode))
            {
                return false;
            }
            InformTool.Entity.EmailFunction ef = InformTool.Cache.DictionaryVar.EmailFunction[functionCode];
            // A 是否启用 value of 0 marks the function disabled and returns false; any other value
            // counts as enabled.
            if (ef.是否启用 == 0)
            {
                return false;
            }
            // The cached title and template are copied to locals; Replace returns new strings, so
            // the cached EmailFunction stays unchanged.
            string mailTitle = ef.邮件标题, mailContent = ef.内容模板;
            if (dic != null)
            {
                // Each key replaces every "{key}" in both title and content: with {"count":"42"},
                // "You have {count} items" becomes "You have 42 items". Placeholders with no
                // matching key are left as written.
                foreach (string key in dic.Keys)
                {
                    if (!string.IsNullOrEmpty(mailTitle))
                        mailTitle = mailTitle.Replace(@"{" + key + @"}", dic[key]);
                    if (!string.IsNullOrEmpty(mailContent))
                        mailContent = mailContent.Replace(@"{" + key + @"}", dic[key]);
                }
            }
            // The filled text goes through the four-argument overload, so template mail is sent
            // without attachments.
            return SSendEmail(toMail, mailTitle, mailContent, fromSmtpCode);
        }

        /// <summary>
        /// 发送E-mail(弃用)
        /// </summary>
        /// <param name="toMail">邮件接收地址</param>
        /// <param name="functionCode">邮件功能码</param>
        /// <param name="dic">邮件参数替换集合</param>
        /// <returns></returns>
        public static bool SSendEmail(string toMail, string functionCode, Dictionary<string, string> dic)
        {
            // Uses the default "smtp_jqea" sender settings.
            return SSendEmail(toMail, functionCode, dic, "smtp_jqea");
        }

        /// <summary>
        /// 发送E-mail(使用)
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="fromSmtpID"></param>
        /// <returns></returns>
        public static bool SendEmail(string toAddr, string title, string body, string fromSmtpID)
        {
            // Passes null attachments to the overload below.
            return SendEmail(toAddr, title, body, null, fromSmtpID);
        }

        /// <summary>
        /// 发送E-mail(使用)
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="attachments"></param>
        /// <param name="fromSmtpID"></param>
        /// <returns></returns>
        public static bool SendEmail(string toAddr, string title, string body, string attachments, string fromSmtpID)
        {
            // An empty recipient and an empty settings ID both return true without sending; unlike
            // SSendEmail, a missing ID does not count as a failure.
            if (string.IsNullOrEmpty(toAddr)) return true;
            if (string.IsNullOrEmpty(fromSmtpID)) return true;

            // GetEmailSet gives null for an unknown ID, and the method then returns false.
            InformTool.Entity.EmailSet es = InformTool.Cache.DictionaryVar.GetEmailSet(fromSmtpID);
            if (es == null) return false;

            return _SendEmail(toAddr, title, body, es.邮件地址, es.显示名, es.帐户, es.密码, es.发送服务器, es.发送端口, attachments);
        }

        /// <summary>
        /// Corporation-keyed variant: settings come from GetEmailSetByCorp, and a null result
        /// returns false, which lets CSSendEmail fall back.
        /// </summary>
        public static bool SendEmail(int corpID, string toAddr, string title, string body, string attachments)
        {
            if (string.IsNullOrEmpty(toAddr)) return true;

            InformTool.Entity.EmailSet es = InformTool.Cache.DictionaryVar.GetEmailSetByCorp(corpID);
            if (es == null) return false;

            return _SendEmail(toAddr, title, body, es.邮件地址, es.显示名, es.帐户, es.密码, es.发送服务器, es.发送端口, attachments);
        }

        /// <summary>
        /// 自动选择发送邮件服务
        /// </summary>
        /// <param name="toAddr"></param>
        /// <param name="title"></param>
        /// <param name="body"></param>
        /// <param name="attachments"></param>
        /// <param name="corpID"></param>
        /// <returns></returns>
        public static bool CSSendEmail(string toAddr, string title, string body, string attachments, int corpID)
        {
            // Cases: a successful corporation send returns true. If the corporation has no
            // settings (false) or the send throws, the mail is resent with the default "smtp_jqea"
            // settings and that result is returned. An empty toAddr returns true with no fallback.
            bool re = true;
            try
            {
                re = SendEmail(corpID, toAddr, title, body, attachments);
            }
            catch
            {
                re = false;
            }
            if (!re)
            {
                return SSendEmailByAttachment(toAddr, title, body, attachments);
            }
            return true;
        }
        #endregion

        #region 发送短信
        /// <summary>
        /// 发送短信(弃用)
        /// </summary>
        /// <param name="corpID"></param>
        /// <param name="toNumber"></param>
        /// <param name="functionCode"></param>
        /// <returns></returns>
        public static bool SendFSM(int corpID, string toNumber, string functionCode)
        {
            // SMFunction maps a function code to a template and a sender; an unknown or disabled
            // code returns false.
            if (!InformTool.Cache.DictionaryVar.SMFunction.ContainsKey(functionCode))
            {
                return false;
            }
            InformTool.Entity.SMFunction sf = InformTool.Cache.DictionaryVar.SMFunction[functionCode];
            if (sf.是否启用 == 0)
            {
                return false;
            }
            // The template is sent as it stands, with no placeholder substitution; an empty
            // template makes _SendSM return false.
            return _SendSM(corpID, toNumber, sf.内容模板, sf.发送者);
        }

        /// <summary>
        /// 发送短信(弃用)
        /// </summary>
        /// <param name="corpID"></param>
        /// <param name="toNumber"></param>
        /// <param name="functionCode"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static bool SendFSM(int corpID, string toNumber, string functionCode, Dictionary<string, string> dic)
        {
            if (!InformTool.Cache.DictionaryVar.SMFunction.ContainsKey(functionCode))
            {
                return false;
            }
            InformTool.Entity.SMFunction sf = InformTool.Cache.DictionaryVar.SMFunction[functionCode];
            if (sf.是否启用 == 0)
            {
                return false;
            }

            // Substitution runs only when both the dictionary and the template are present; each
            // "{key}" is replaced by its value.
            string body = sf.内容模板;
            if (dic != null)
            {
                if (!string.IsNullOrEmpty(body))
                {
                    foreach (string key in dic.Keys)
                    {
                        body = body.Replace(@"{" + key + @"}", dic[key]);
                    }
                }
            }

            return _SendSM(corpID, toNumber, body, sf.发送者);
        }

        /// <summary>
        /// 通过工号发送短信
        /// </summary>
        /// <param name="corpID"></param>
        /// <param name="gongHao"></param>
        /// <param name="functionCode"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public static bool SendSM_GF(int corpID, string gongHao, string functionCode, Dictionary<string, string> dic)
        {
            // Same function lookup as SendFSM, but the recipient is resolved from an employee
            // number rather than given directly.
            if (!InformTool.Cache.DictionaryVar.SMFunction.ContainsKey(functionCode))
            {
                return false;
            }
            InformTool.Entity.SMFunction sf = InformTool.Cache.DictionaryVar.SMFunction[functionCode];
            if (sf.是否启用 == 0)
            {
                return false;
            }

            string body = sf.内容模板;
            if (!string.IsNullOrEmpty(body) && dic != null)
            {
                foreach (string key in dic.Keys)
                {
                    body = body.Replace(@"{" + key + @"}", dic[key]);
                }
            }


            // Reads Mobile from HR_Person for the PersonCode. Single quotes are doubled inside the
            // literal, so O'x is queried as 'O''x', and a null gongHao is queried as an empty
            // code. An empty result makes _SendSM return false.
            string mobile = StaticSqlDbOperator.ExecuteScalarForNotNull(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT Mobile FROM HR_Person WHERE PersonCode='{0}'", (gongHao ?? "").Replace("'", "''")));

            return _SendSM(corpID, mobile, body, sf.发送者);
        }

        /// <summary>
        /// 发送短信(弃用)
        /// </summary>
        /// <param name="toNumber"></param>
        /// <param name="content"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        public static bool SendSM_Nexmo(string toNumber, string content, string from)
        {
            // Sends through Post_JQ, with "JQOA" as the sender when from is empty.
            return InformTool.SMS.Nexmo.Post_JQ((string.IsNullOrEmpty(from) ? "JQOA" : from), toNumber, content);
        }

        /// <summary>
        /// Same gateway class, but the caller's key and secret are passed to Post in place of
        /// built-in ones.
        /// </summary>
        public static bool SendSM_MyNexmo(string toNumber, string content, string from,string key,string secret)
        {
            return InformTool.SMS.Nexmo.Post((string.IsNullOrEmpty(from) ? "JQOA" : from), toNumber, content,key,secret);
        }

        /// <summary>
        /// 发送短信(使用)
        /// </summary>
        /// <param name="toNumber"></param>
        /// <param name="content"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        public static bool SendSM_ChnCat(string toNumber, string content, string from)
        {
            // Sends through CHNCat.Send, with "MSOA" as the sender when from is empty.
            return InformTool.SMS.CHNCat.Send((string.IsNullOrEmpty(from) ? "MSOA" : from), toNumber, content);
        }

        /// <summary>
        /// 发送短信(使用)
        /// </summary>
        /// <param name="corpID"></param>
        /// <param name="toNumber"></param>
        /// <param name="content"></param>
        /// <param name="from"></param>
        /// <returns></returns>
        public static bool SendSM(int corpID, string toNumber, string content, string from)
        {
            // Public entry point for the private overload chain below.
            return _SendSM(corpID, toNumber, content, from);
        }

        /// <summary>
        /// Overload without a sender; it passes null for from.
        /// </summary>
        private static bool _SendSM(int corpID, string toNumber, string content)
        {
            return _SendSM(corpID, toNumber, content, null);
        }

        /// <summary>
        /// Routes to the ChnCat case of the typed overload below.
        /// </summary>
        private static bool _SendSM(int corpID, string toNumber, string content, string from)
        {
            return _SendSM(InformTool.Enum.SMS_Type.ChnCat, toNumber, content, null);
        }

        private static bool _SendSM(InformTool.Enum.SMS_Type smsType, string toNumber, string content, string from)
        {
            // An empty number or empty content returns false before any gateway is called.
            if (string.IsNullOrEmpty(toNumber)) return false;
            if (string.IsNullOrEmpty(content)) return false;
            bool re = true;
            // An SMS_Type matched by neither case leaves re at true, so the method reports success
            // without sending.
            switch (smsType)
            {
                case Enum.SMS_Type.Nexmo:
                    re = InformTool.SMS.Nexmo.Post_JQ((string.IsNullOrEmpty(from) ? "JQOA" : from), toNumber, content);
                    break;
                case Enum.SMS_Type.ChnCat:
                    re = InformTool.SMS.CHNCat.Send((string.IsNullOrEmpty(from) ? "MSOA" : from), toNumber, content);
                    break;
            }
            return re;
        }
        #endregion

        /// <summary>
        /// 获取系统配置参数
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        public static string GetConfigValue(string varName)
        {
            // Returns the Value column of the COS_Config row whose Name matches; single quotes are
            // doubled and a null name is queried as an empty string.
            return QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT [Value] FROM COS_Config WHERE Name='{0}'", (varName ?? "").Replace("'", "''")));
        }

        /// <summary>
        /// 提醒管理员处理新建意见反馈问题
        /// </summary>
        /// <param name="url"></param>
        /// <param name="title"></param>
        /// <param name="content"></param>
        /// <param name="emailAdd"></param>
        /// <returns></returns>
        public static bool InformAdmin(string url, string title, string content, string emailAdd)
        {
            try
            {
                // Entries are separated by ';' and are either "userID" or "securityID,userID":
                // "3,1001;1002" posts tips for (3,1001) and for (0,1002).
                string TO_SYSTEMTEAM = Common.GetConfigValue("ToUserID_AdviceAndData");
                // Trim runs on the returned value; a null result throws NullReferenceException,
                // which the catch turns into false.
                if (!string.IsNullOrEmpty(TO_SYSTEMTEAM.Trim()))
                {
                    string[] security;
                    int securityID;
                    long userID;
                    foreach (string str in TO_SYSTEMTEAM.Split(';'))
                    {
                        security = str.Split(',');
                        if (security.Length == 1)
                        {
                            securityID = 0;
                            // Convert throws FormatException on an empty or non-numeric entry,
                            // such as the "" left by a trailing ';'. That exception ends the whole
                            // method with false and skips the remaining tips and every email.
                            userID = Convert.ToInt64(security[0]);
                        }
                        else
                        {
                            securityID = Convert.ToInt32(security[0]);
                            userID = Convert.ToInt64(security[1]);
                        }
                        // Posts one system tip per listed user, carrying the title, content and
                        // url.
                        InformTool.MsgTip.InsertTip_One(InformTool.MsgTip.TipType.系统提示, securityID, userID, title, content, url);
                    }
                }
                // ToEmail_AdviceAndData holds recipient addresses separated by ';'.
                string TO_EMAILTEAM = Common.GetConfigValue("ToEmail_AdviceAndData");
                if (!string.IsNullOrEmpty(TO_EMAILTEAM.Trim()))
                {
                    foreach (string str in TO_EMAILTEAM.Split(';'))
                    {
                        // mailContent is rebuilt from content on each pass, so the additions never
                        // repeat across recipients. emailAdd follows a <br/>, and url becomes a
                        // link that opens in a new window.
                        string mailContent = content;
                        if (!string.IsNullOrEmpty(emailAdd)) mailContent += "<br/>" + emailAdd;
                        if (!string.IsNullOrEmpty(url)) mailContent += string.Format(@"<div><a href='{0}' target='_blank'>{0}</a></div>", url);
                        // Sends with the default "smtp_jqea" settings and ignores the result; an
                        // empty entry returns true without sending. The final true therefore means
                        // no exception was thrown, not that every mail was delivered.
                        InformTool.Common.SSendEmail(str, title, mailContent);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
