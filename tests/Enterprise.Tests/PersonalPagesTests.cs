using System.Collections.Generic;
using System.Net;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("site")]
    public class PersonalPagesTests
    {
        readonly Site site;

        public PersonalPagesTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void PasswordChangeChecksTheOldPassword()
        {
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100002", "123456"));
                Assert.Equal("原密码不正确", browser.Get("/ModifyPwd.aspx?action=CheckOldPassword&pwd=000000").Body.Trim());
                Assert.Equal("", browser.Get("/ModifyPwd.aspx?action=CheckOldPassword&pwd=123456").Body.Trim());
                Assert.Equal("True", browser.Get("/ModifyPwd.aspx?action=ModifyPassword&pwd=654321").Body.Trim());
                Assert.StartsWith("1$", browser.Login("100002", "654321"));
                Assert.StartsWith("1$", browser.Login("user1", "654321"));
                Assert.Equal("", browser.Get("/ModifyPwd.aspx?action=CheckOldPassword&pwd=654321").Body.Trim());
                Assert.Equal("True", browser.Get("/ModifyPwd.aspx?action=ModifyPassword&pwd=123456").Body.Trim());
            }
        }

        [Fact]
        public void DeskAndSystemOrderPagesShowTheUsersData()
        {
            site.Execute("INSERT INTO OA_Email(内部收件人账号,邮件主题,发件人,邮件状态,CorpID,UserID,isdel) VALUES(',100001,','桌面测试邮件','张三',2,2,100002,0)");
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100001", "123456"));
                Assert.Equal(HttpStatusCode.OK, browser.Get("/mydesk.aspx").Status);
                Assert.Contains("桌面测试邮件", browser.Get("/mydesk.aspx?action=getModuleData&mid=2&PageSize=5&CurPageIndex=1&type=").Body);

                Reply order = browser.Get("/SystemOrder.aspx");
                Assert.Equal(HttpStatusCode.OK, order.Status);
                Assert.Matches(@"\[\{ code:'EAF',menu:'[^']+'\}\s*\]", order.Body);
                Assert.Contains("个人办公", browser.Get("/SystemMenu/LoadSystem.aspx?SystemCode=EAF").Body);
                Assert.Equal(HttpStatusCode.OK, browser.Get("/SettingsGuide.aspx").Status);
            }
        }

        [Fact]
        public void PersonalInformationIsSaved()
        {
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100002", "123456"));
                var fields = new Dictionary<string, string> { { "NickName", "小张" }, { "Avatar", "/a.png" }, { "Sign", "你好" }, { "btnSave", "保存" } };
                Assert.Contains("保存成功", browser.PostBack("/abc/perinfo.aspx", fields).Body);
                Assert.Equal("小张", site.Scalar("SELECT 昵称 FROM ZZ_Person WHERE UserID=100002"));
                Assert.Contains("小张", browser.Get("/abc/perinfo.aspx").Body);
            }
        }
    }
}
