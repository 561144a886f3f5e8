using System.Collections.Generic;
using System.Net;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("site")]
    public class LoginTests
    {
        readonly Site site;

        public LoginTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void LoginPageShowsTheForm()
        {
            using (var browser = site.NewBrowser())
            {
                Reply page = browser.Get("/Login.aspx");
                Assert.Equal(HttpStatusCode.OK, page.Status);
                Assert.Matches(@"<input\b[^>]*\b(name|id)\s*=\s*""(?i:UserID)""", page.Body);
            }
        }

        [Fact]
        public void AdministratorLogsInAndSeesTheWorkbench()
        {
            using (var browser = site.NewBrowser())
            {
                string answer = browser.Login("100001", "123456");
                Assert.StartsWith("1$", answer);

                Reply workbench = browser.Get("/Default.aspx");
                Assert.Equal(HttpStatusCode.OK, workbench.Status);
                Assert.Contains("系统管理", workbench.Body);
                Assert.Contains("公告管理", workbench.Body);
            }
        }

        [Fact]
        public void UserNameInSeveralUnitsChoosesTheUnit()
        {
            using (var browser = site.NewBrowser())
            {
                string answer = browser.Login("admin", "123456");
                Assert.StartsWith("3$", answer);
                Assert.Contains("2,", answer);
                Assert.Contains("3,", answer);

                Assert.StartsWith("1$", browser.Login("admin", "123456", "3"));
                Assert.Equal(HttpStatusCode.OK, browser.Get("/Default.aspx").Status);
            }
        }

        [Fact]
        public void WrongPasswordOrEmptyFieldIsRefused()
        {
            using (var browser = site.NewBrowser())
            {
                Assert.Equal("0$您的账号或密码输入有误，请重新输入！", browser.Login("100001", "654321"));
                Assert.Equal("0$您的账号或密码输入有误，请重新输入！", browser.Login("user1", "654321"));
                Assert.Equal("0$您的账号或密码输入有误，请重新输入！", browser.Login("100001", ""));
                Assert.Equal("0$您的账号或密码输入有误，请重新输入！", browser.Login("999998", "123456"));
            }
        }

        [Fact]
        public void DisabledUserAndUnpurchasedUnitAreRefused()
        {
            const string md5 = "E10ADC3949BA59ABBE56E057F20F883E";
            site.Execute("INSERT INTO ZZ_Unit(ID,PID,Name,IsOA,CorpType) VALUES(20,0,'未购买单位',0,1)");
            site.Execute($"INSERT INTO EA_User(UserID,Password,CorpID,JobState,IsOpen) VALUES(200001,'{md5}',20,2,1)");
            site.Execute($"INSERT INTO EA_User(UserID,Password,CorpID,JobState,IsOpen) VALUES(200002,'{md5}',2,1,1)");
            using (var browser = site.NewBrowser())
            {
                Assert.Equal("0$您的单位购买使用已到期不允许登录！", browser.Login("200001", "123456"));
                Assert.Equal("0$您的账号受限制（离职）不允许登录！", browser.Login("200002", "123456"));
            }
        }

        [Fact]
        public void PagesNeedALogin()
        {
            using (var browser = site.NewBrowser())
            {
                Reply page = browser.Get("/Default.aspx");
                Assert.Contains("/Login.aspx?frameUrl=", page.Body);
                Assert.DoesNotContain("系统管理", page.Body);
            }
        }

        [Fact]
        public void SecondLoginEntryLogsIn()
        {
            using (var browser = site.NewBrowser())
            {
                var form = new Dictionary<string, string> { { "userName", "" }, { "pwd", "123456" }, { "NowTime", "" } };
                Assert.Equal("1$请输入用户名！", browser.PostForm("/ealogin/slogin.aspx?act=login", form).Body.Trim());
                form["userName"] = "user1";
                Assert.Equal("0", browser.PostForm("/ealogin/slogin.aspx?act=login", form).Body.Trim());
                Assert.Contains("个人办公", browser.Get("/Default.aspx").Body);
            }
        }

        [Fact]
        public void AgentSessionHoldsOnlyInsideItsPeriod()
        {
            site.Execute("INSERT INTO EA_UserGroupAgentUser(UserID,AgentUserID,BeginTime,EndTime,IsInherit) VALUES(100003,100001,'2020-01-01','2020-02-01',1)");
            site.Execute("INSERT INTO EA_UserGroupAgentUser(UserID,AgentUserID,BeginTime,EndTime,IsInherit) VALUES(100002,100001,'2020-01-01','2099-01-01',1)");
            foreach (var (principal, inPeriod) in new[] { ("100002", true), ("100003", false) })
            {
                using (var browser = site.NewBrowser())
                {
                    Assert.StartsWith("1$", browser.Login("100001", "123456"));
                    var uri = new System.Uri(site.BaseUrl);
                    Cookie cookie = browser.Cookies.GetCookies(uri)["EAWebAdmin"];
                    // 代理人以委托人的身份登录：UserID=委托人，AgentUserID=登录的代理人（ChangeAgent 处理程序这样写 cookie）
                    string value = System.Text.RegularExpressions.Regex.Replace(cookie.Value, "(^|&)UserID=\\d+", "$1UserID=" + principal);
                    browser.Cookies.Add(uri, new Cookie("EAWebAdmin", value.Replace("AgentUserID=0", "AgentUserID=100001")));
                    string page = browser.Get("/Default.aspx").Body;
                    if (inPeriod)
                    {
                        Assert.Contains("个人办公", page);
                        Assert.DoesNotContain("menu1EAFSYS", page);
                    }
                    else
                    {
                        Assert.Contains("/Login.aspx?frameUrl=", page);
                    }
                }
            }
        }
    }
}
