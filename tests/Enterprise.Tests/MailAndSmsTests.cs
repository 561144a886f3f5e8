using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// OA 邮件（写信、读信、草稿、模板、个人与单位的 SMTP 邮箱）、手机短信（Nexmo 网关替身、系统短信猫的剩余条数）与 HTML 片段页
    /// </summary>
    [Collection("site")]
    public class MailAndSmsTests
    {
        readonly Site site;

        public MailAndSmsTests(Site site)
        {
            this.site = site;
        }

        Browser LoggedIn(string user)
        {
            var browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            return browser;
        }

        static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void MailIsSentToTwoUsersAndOutsideThenRead()
        {
            string subject = Unique("周报");
            string outside = Unique("out") + "@example.com";
            string smtpId = site.Scalar(string.Format(
                "INSERT INTO OA_EmailSMTPSet(类型,发送服务器,发送端口,显示名,邮件地址,帐户,密码,是否默认邮箱,CorpID,UserID) VALUES(0,'127.0.0.1',{0},'管理员','admin13@example.com','admin13','x',1,2,100001); SELECT SCOPE_IDENTITY()",
                site.SmtpPort)).ToString();
            using (var admin = LoggedIn("100001"))
            {
                Assert.Contains("admin13@example.com", admin.Get("/oa/email/write.aspx").Body);
                var reply = admin.PostBack("/oa/email/write.aspx", new Dictionary<string, string>
                {
                    ["内部收件人账号"] = "100002,100171",
                    ["内部收件人姓名"] = "user1,gcs17",
                    ["外部收件人姓名"] = outside,
                    ["发送邮箱"] = smtpId,
                    ["邮件主题"] = subject,
                    ["邮件内容"] = "<p>本周工作</p>",
                    ["发送时间"] = "",
                    ["btnSend"] = "立即发送",
                });
                Assert.Contains("alert('发送成功')", reply.Body);
                Assert.Contains(subject, admin.Get("/oa/email/email.aspx?p=sent").Body);
            }
            var mail = site.Query("SELECT 编号,邮件状态,OutSendState,UserID FROM OA_Email WHERE 邮件主题='" + subject + "'").Rows;
            Assert.Equal(1, mail.Count);
            Assert.Equal("2", mail[0]["邮件状态"].ToString());
            Assert.Equal("1", mail[0]["OutSendState"].ToString());
            string id = mail[0]["编号"].ToString();
            Assert.Contains("To: " + outside, site.SmtpText());
            Assert.Equal("100002,100171", site.Scalar("SELECT Persons FROM CO_MsgTip WHERE Type=6 AND Persons='100002,100171'"));

            // 提示的链接打开收件人的未读邮件；读过后只在收件箱中，另一个收件人仍未读
            string unread = "<a href=\"read.aspx?id=" + id + "\">" + subject + "</a> (未读)";
            using (var user = LoggedIn("100002"))
            {
                string tip = user.Get("/Handler/Default.ashx?action=GetMsgTip").Body;
                Assert.Contains("新邮件", tip);
                Assert.Contains(unread, user.Get(new Uri(Regex.Match(tip, "\"url\": \"([^\"]*email\\.aspx[^\"]*)\"").Groups[1].Value).PathAndQuery).Body);
                Assert.Contains(subject, user.Get("/mydesk.aspx?action=getModuleData&mid=2&PageSize=5&CurPageIndex=1&type=0").Body);
                Reply read = user.Get("/oa/email/read.aspx?id=" + id);
                Assert.Equal(HttpStatusCode.OK, read.Status);
                Assert.Contains("本周工作", read.Body);
                Assert.Contains("<title>" + subject + " - 读邮件", read.Body);
                Assert.DoesNotContain(subject, user.Get("/oa/email/email.aspx?p=unread").Body);
                Assert.Contains("<a href=\"read.aspx?id=" + id + "\">" + subject + "</a></td>", user.Get("/oa/email/email.aspx").Body);
            }
            using (var engineer = LoggedIn("100171"))
                Assert.Contains(unread, engineer.Get("/oa/email/email.aspx?p=unread").Body);
            Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM OA_EmailRead WHERE ID=" + id + " AND UserID=100002")));
        }

        [Fact]
        public void MailIsKeptAsDraftAndAsTemplate()
        {
            string subject = Unique("草稿");
            string name = Unique("模板");
            using (var browser = LoggedIn("100002"))
            {
                string draftId = browser.PostForm("/oa/email/write.aspx?act=SaveToDraftBox", new Dictionary<string, string>
                {
                    ["内部收件人账号"] = "100001",
                    ["内部收件人姓名"] = "admin",
                    ["邮件主题"] = subject,
                    ["邮件内容"] = "未写完",
                }).Body.Trim();
                Assert.Matches(@"^\d+$", draftId);
                Assert.Equal("0", site.Scalar("SELECT 邮件状态 FROM OA_Email WHERE 编号=" + draftId).ToString());
                Assert.Contains("<a href=\"write.aspx?draft=1&amp;id=" + draftId + "\">" + subject + "</a>", browser.Get("/oa/email/email.aspx?p=draft").Body);
                Assert.Contains("value=\"" + subject + "\"", browser.Get("/oa/email/write.aspx?draft=1&id=" + draftId).Body);

                var template = new Dictionary<string, string> { ["name"] = name, ["content"] = "<p>模板正文</p>" };
                Assert.Equal("ok", browser.PostForm("/oa/email/write.aspx?act=SaveToTemplate", template).Body.Trim());
                template["content"] = "<p>改过的正文</p>";
                Assert.Equal("ok", browser.PostForm("/oa/email/write.aspx?act=SaveToTemplate", template).Body.Trim());
                string templateId = site.Scalar("SELECT 编号 FROM OA_EmailTemplate WHERE UserID=100002 AND 模板名称='" + name + "'").ToString();
                Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM OA_EmailTemplate WHERE 模板名称='" + name + "'")));
                Assert.Contains(name, browser.Get("/oa/email/mytemplate.aspx").Body);
                Assert.Equal("<p>改过的正文</p>", browser.Get("/oa/email/mytemplate.aspx?act=GetContent&id=" + templateId).Body);
                Assert.Equal("", browser.Get("/oa/email/mytemplate.aspx?act=del&id=" + templateId).Body);
                Assert.Null(site.Scalar("SELECT 编号 FROM OA_EmailTemplate WHERE 编号=" + templateId));
            }
        }

        [Fact]
        public void SmtpSettingsAreSavedAndTestMailsSent()
        {
            using (var browser = LoggedIn("100003"))
            {
                var fields = new Dictionary<string, string>
                {
                    ["server"] = "127.0.0.1", ["port"] = site.SmtpPort.ToString(), ["showname"] = "个人", ["email"] = "me13@example.com",
                    ["username"] = "me13", ["pwd"] = "x", ["isDefault"] = "1",
                };
                string id = browser.PostForm("/oa/email/mysmtp.aspx?action=Save", fields).Body.Trim();
                Assert.Matches(@"^\d+$", id);
                Assert.Equal("100003", site.Scalar("SELECT UserID FROM OA_EmailSMTPSet WHERE 类型=0 AND 编号=" + id).ToString());
                Assert.Contains("value=\"me13@example.com\"", browser.Get("/oa/email/mysmtp.aspx?id=" + id).Body);
                Assert.Equal("", browser.PostForm("/oa/email/mysmtp.aspx?action=Send&id=" + id, new Dictionary<string, string> { ["testEmail"] = "test13a@example.com" }).Body);
                Assert.Contains("To: test13a@example.com", site.SmtpText());

                fields["email"] = "unit13@example.com";
                Assert.Equal("", browser.PostForm("/Organ/unitsmtp.aspx?action=Save", fields).Body);
                fields["showname"] = "单位";
                Assert.Equal("", browser.PostForm("/Organ/unitsmtp.aspx?action=Save", fields).Body);
                Assert.Equal("单位", site.Scalar("SELECT 显示名 FROM OA_EmailSMTPSet WHERE 类型=1 AND CorpID=3"));
                Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM OA_EmailSMTPSet WHERE 类型=1 AND CorpID=3")));
                Assert.Contains("value=\"unit13@example.com\"", browser.Get("/Organ/unitsmtp.aspx").Body);
                Assert.Equal("", browser.PostForm("/Organ/unitsmtp.aspx?action=Send", new Dictionary<string, string> { ["testEmail"] = "test13b@example.com" }).Body);
                Assert.Contains("To: test13b@example.com", site.SmtpText());
            }
        }

        [Fact]
        public void TestMailToAnUnreachableSmtpServerFails()
        {
            using (var browser = LoggedIn("100002"))
            {
                var fields = new Dictionary<string, string>
                {
                    ["server"] = "127.0.0.1", ["port"] = "1", ["showname"] = "坏", ["email"] = "bad13@example.com",
                    ["username"] = "bad", ["pwd"] = "x", ["isDefault"] = "0",
                };
                string id = browser.PostForm("/oa/email/mysmtp.aspx?action=Save", fields).Body.Trim();
                Assert.Equal("error", browser.PostForm("/oa/email/mysmtp.aspx?action=Send&id=" + id, new Dictionary<string, string> { ["testEmail"] = "never13@example.com" }).Body);
                Assert.DoesNotContain("never13@example.com", site.SmtpText());
            }
        }

        [Fact]
        public void UserSeesOnlyHisOwnMailAndMailboxes()
        {
            string subject = Unique("私信");
            site.Execute("INSERT INTO OA_Email(内部收件人账号,内部收件人姓名,邮件主题,发件人,邮件状态,CorpID,UserID,isdel) VALUES('100002','user1','" + subject + "','admin',2,2,100001,0)");
            site.Execute("INSERT INTO OA_EmailSMTPSet(类型,发送服务器,发送端口,邮件地址,CorpID,UserID) VALUES(1,'127.0.0.1',25,'other-unit13@example.com',3,100003)");
            site.Execute("INSERT INTO OA_EmailSMTPSet(类型,发送服务器,发送端口,邮件地址,CorpID,UserID) VALUES(0,'127.0.0.1',25,'other-user13@example.com',2,100001)");
            using (var user = LoggedIn("100002"))
            {
                Assert.Contains(subject, user.Get("/mydesk.aspx?action=getModuleData&mid=2&PageSize=50&CurPageIndex=1&type=").Body);
                string write = user.Get("/oa/email/write.aspx").Body;
                Assert.DoesNotContain("other-unit13@example.com", write);
                Assert.DoesNotContain("other-user13@example.com", write);
            }
            using (var other = LoggedIn("100003"))
                Assert.DoesNotContain(subject, other.Get("/mydesk.aspx?action=getModuleData&mid=2&PageSize=50&CurPageIndex=1&type=").Body);
        }

        static Dictionary<string, string> Sms(string type, string numbers, string names, string content)
        {
            return new Dictionary<string, string>
            {
                ["type"] = type, ["ReceiverID"] = numbers, ["ReceiverName"] = names, ["Content"] = content,
                ["SenderName"] = "OA", ["SendTime"] = "", ["SendState"] = "0", ["id"] = "",
            };
        }

        [Fact]
        public void PhoneSmsGoesThroughTheNexmoGateway()
        {
            string content = Unique("会议通知");
            using (var browser = LoggedIn("100002"))
            {
                Assert.Equal("", browser.PostForm("/oa/sms/sendsms.aspx?act=save", Sms("3", "13900000001,13900000002", "张三,李四", content)).Body);
            }
            string log = site.SmsText();
            Assert.Contains("\"to\": \"13900000001\", \"text\": \"" + content + "\", \"api_key\": \"unit2key\", \"status\": \"0\"", log);
            Assert.Contains("\"to\": \"13900000002\", \"text\": \"" + content + "\"", log);
            var row = site.Query("SELECT 接收者号码,发送状态,CorpID FROM SMS_发送短信 WHERE CAST(短信内容 AS nvarchar(100))='" + content + "'").Rows;
            Assert.Equal(1, row.Count);
            Assert.Equal("13900000001,13900000002", row[0]["接收者号码"]);
            Assert.Equal("1", row[0]["发送状态"].ToString());
        }

        [Fact]
        public void PhoneSmsByTheSystemModemLowersTheQuota()
        {
            string content = Unique("提醒");
            using (var browser = LoggedIn("100002"))
            {
                Assert.Equal("", browser.Get("/oa/sms/sendsms.aspx?act=setremain&c=2&n=5").Body);
                Assert.Contains("<span id='spRemainTimes'>5</span>", browser.Get("/oa/sms/sendsms.aspx").Body);
                Assert.Equal("3", browser.PostForm("/oa/sms/sendsms.aspx?act=save", Sms("2", "13700000001,13700000002", "甲,乙", content)).Body);
                Assert.Contains("<span id='spRemainTimes'>3</span>", browser.Get("/oa/sms/sendsms.aspx").Body);
            }
            Assert.Equal(3, Convert.ToInt32(site.Scalar("SELECT 剩余条数 FROM SMS_短信余额 WHERE CorpID=2")));
            Assert.Equal("1", site.Scalar("SELECT 发送状态 FROM SMS_发送短信 WHERE CAST(短信内容 AS nvarchar(100))='" + content + "'").ToString());
        }

        [Fact]
        public void QuotaRunningOutStopsTheSend()
        {
            string content = Unique("余额");
            using (var browser = LoggedIn("100003"))
            {
                Assert.Equal("", browser.Get("/oa/sms/sendsms.aspx?act=setremain&c=3&n=1").Body);
                Assert.Equal("对不起，您可发送的短信数已不足，请充值！", browser.PostForm("/oa/sms/sendsms.aspx?act=save", Sms("2", "13600000001,13600000002", "甲,乙", content)).Body);
                Assert.Equal("", browser.Get("/oa/sms/sendsms.aspx?act=setremain&c=3&n=0").Body);
                Assert.Equal("发送失败", browser.PostForm("/oa/sms/sendsms.aspx?act=save", Sms("2", "13600000001", "甲", content)).Body);
            }
            Assert.Null(site.Scalar("SELECT Item FROM SMS_发送短信 WHERE CAST(短信内容 AS nvarchar(100))='" + content + "'"));
            Assert.Null(site.Scalar("SELECT 剩余条数 FROM SMS_短信余额 WHERE CorpID=3"));
        }

        [Fact]
        public void SmsWithoutContentOrReceiverSendsNothing()
        {
            using (var browser = LoggedIn("100002"))
            {
                Assert.Equal("发送失败", browser.PostForm("/oa/sms/sendsms.aspx?act=save", Sms("3", "13500000001", "丙", "")).Body);
                Assert.Contains("\"to\": \"13500000001\", \"text\": \"\", \"api_key\": \"unit2key\", \"status\": \"2\"", site.SmsText());
                Assert.Null(site.Scalar("SELECT Item FROM SMS_发送短信 WHERE 接收者号码='13500000001'"));

                string before = site.SmsText();
                string content = Unique("无人");
                browser.PostForm("/oa/sms/sendsms.aspx?act=save", Sms("3", "", "", content));
                Assert.Equal(before, site.SmsText());
            }
        }

        [Fact]
        public void SmsDraftIsSavedAndReopened()
        {
            string content = Unique("草稿短信");
            using (var browser = LoggedIn("100002"))
            {
                Assert.Equal("", browser.PostForm("/oa/sms/sendsms.aspx?act=save", Sms("0", "13400000001", "丁", content)).Body);
                string item = site.Scalar("SELECT Item FROM SMS_发送短信 WHERE CAST(短信内容 AS nvarchar(100))='" + content + "'").ToString();
                Assert.Contains(content, browser.Get("/oa/sms/sendsms.aspx?id=" + item).Body);
            }
            Assert.DoesNotContain(content, site.SmsText());
        }

        [Fact]
        public void HelpIsEditedWithAnUploadedImageInTheUnitsOwnRow()
        {
            string html;
            using (var admin = LoggedIn("100001"))
            {
                string editor = Regex.Match(admin.Get("/oa/htmlview.aspx?id=OA_EmailHelp").Body, "<a href=\"([^\"]*)\"[^>]*>编辑</a>").Groups[1].Value;
                string page = admin.Get(editor).Body;
                Assert.Contains("写邮件：内部收件人收到消息提示", page);
                Assert.Contains("<iframe src=\"/hdgrid/htmleditor/plugins/blogimage/upload.aspx\"", page);
                Reply upload = admin.PostBackFile("/hdgrid/htmleditor/plugins/blogimage/upload.aspx", new Dictionary<string, string> { ["btnAdd"] = "添加" }, "uploadedFile", "help.png", new byte[] { 137, 80, 78, 71 });
                string url = Regex.Match(upload.Body, "onFileUploaded\\('(/upload/2/editor/[^']+\\.png)'\\)").Groups[1].Value;
                Assert.NotEqual("", url);
                File.Delete(Path.Combine(site.Root, "web", url.TrimStart('/')));
                html = "<p>" + Unique("帮助") + "</p><img src=\"" + url + "\" />";
                Assert.Contains("已保存", admin.PostBack(editor, new Dictionary<string, string> { ["h"] = html, ["btnSave"] = "保存" }).Body);
                Assert.Contains(html, admin.Get("/oa/htmlview.aspx?id=OA_EmailHelp").Body);
            }
            Assert.Equal("OA", site.Scalar("SELECT subs FROM CO_HtmlVar WHERE k='OA_EmailHelp' AND c=2"));
            Assert.Contains("写邮件：", site.Scalar("SELECT h FROM CO_HtmlVar WHERE k='OA_EmailHelp' AND c=0").ToString());
            using (var user = LoggedIn("100002"))
                Assert.Contains(html, user.Get("/oa/htmlview.aspx?id=OA_EmailHelp").Body);
        }

        [Fact]
        public void HtmlSnippetOfTheUnitWinsOverTheDefault()
        {
            site.Execute("INSERT INTO CO_HtmlVar(k,n,h,subs,c) VALUES('T13','默认片段','<p>默认内容13</p>','OA',0)");
            site.Execute("INSERT INTO CO_HtmlVar(k,n,h,subs,c) VALUES('T13','单位片段','<p>单位内容13</p>','OA',2)");
            using (var browser = LoggedIn("100002"))
            {
                string body = browser.Get("/oa/htmlview.aspx?id=T13").Body;
                Assert.Contains("<p>单位内容13</p>", body);
                Assert.Contains("<title>单位片段</title>", body);
            }
            using (var other = LoggedIn("100003"))
                Assert.Contains("<p>默认内容13</p>", other.Get("/oa/htmlview.aspx?id=T13").Body);
        }
    }
}
