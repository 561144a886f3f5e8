using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("site")]
    public class WorkbenchTests
    {
        readonly Site site;

        public WorkbenchTests(Site site)
        {
            this.site = site;
        }

        static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        [Fact]
        public void MenuOfASystemFollowsThePurviews()
        {
            using (var admin = site.NewBrowser())
            using (var user = site.NewBrowser())
            {
                Assert.StartsWith("1$", admin.Login("100001", "123456"));
                string menu = admin.PostForm("/Handler/Default.ashx?action=Createmenu&Systemid=EAF", Form("menuType", "0")).Body;
                Assert.Contains("menuEAFSYSNTC", menu);
                Assert.Contains("menuEAFONEPWD", menu);

                Assert.StartsWith("1$", user.Login("100002", "123456"));
                menu = user.PostForm("/Handler/Default.ashx?action=Createmenu&Systemid=EAF", Form("menuType", "0")).Body;
                Assert.Contains("menuEAFONEPWD", menu);
                Assert.DoesNotContain("menuEAFSYSNTC", menu);
            }
        }

        [Fact]
        public void PersonalSettingsAreSaved()
        {
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100002", "123456"));
                Assert.Equal("0", browser.PostForm("/Handler/Default.ashx?action=SaveOrderedSystemList", Form("orderedSystemList", "EAF", "num", "5")).Body);
                Assert.Equal("EAF", site.Scalar("SELECT SystemCode FROM EA_UserSystemOrder WHERE UserID=100002"));
                Assert.Equal(5, System.Convert.ToInt32(site.Scalar("SELECT ShowSystemNum FROM EA_UserSystemConfig WHERE UserID=100002")));
                Assert.Contains("action=SaveShowSystemNum", browser.Get("/SystemOrder.aspx").Body);
                browser.PostForm("/Handler/Default.ashx?action=SaveShowSystemNum", Form("num", "6"));
                Assert.Equal(6, System.Convert.ToInt32(site.Scalar("SELECT ShowSystemNum FROM EA_UserSystemConfig WHERE UserID=100002")));

                Assert.Contains("post('SaveUserQuickStartMenu'", browser.Get("/Default.aspx").Body);
                browser.PostForm("/Handler/Default.ashx?action=SaveUserQuickStartMenu", Form("value", "EAF|EAFONEPWD/EAFONE", "lastSystemCode", "EAF"));
                Assert.Equal("EAFONEPWD/EAFONE", site.Scalar("SELECT MenuCode FROM EA_UserLastMenu WHERE UserID=100002 AND SystemCode='EAF'"));
                Assert.Contains("commonMenu:'EAFONEPWD'", browser.Get("/Default.aspx").Body);

                Assert.Equal("操作成功", browser.PostForm("/Handler/Default.ashx?action=SaveSystemConfig", Form("config", "<roots><root key=\"BIZ\" name=\"b\" url=\"http://127.0.0.1:1\"/></roots>")).Body);
                Assert.Contains("127.0.0.1:1", (string)site.Scalar("SELECT Value FROM EA_Config WHERE Ip='100002' AND [Key]='SystemRoot'"));
                Assert.Equal("操作成功", browser.PostForm("/Handler/Default.ashx?action=DeleteSystemConfig", Form("key", "SystemRoot")).Body);
                Assert.Null(site.Scalar("SELECT Value FROM EA_Config WHERE Ip='100002' AND [Key]='SystemRoot'"));
            }
        }

        [Fact]
        public void StyleChoiceIsSavedAndReadOnTheNextLoad()
        {
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100002", "123456"));
                string page = browser.Get("/Default.aspx").Body;
                Assert.Contains("onclick=\"setCss('style1')\"", page);
                Assert.Contains("function setCss(style)", page);
                Assert.Equal("1", browser.PostForm("/Handler/Default.ashx?action=setCss&StyleCss=style1", Form()).Body);
                Assert.Equal("style1", site.Scalar("SELECT StyleFolder FROM EA_User WHERE UserID=100002"));
            }
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100002", "123456"));
                Assert.Contains("<body class=\"style1\">", browser.Get("/Default.aspx").Body);
            }
        }

        [Fact]
        public void ANewTipIsListedWithTheRootOfThisPortUntilItIsViewed()
        {
            site.Execute("INSERT INTO CO_MsgTip(CorpID,UserID,Type,Title,Detail,Url) VALUES(2,100002,0,N'工作台提示',N'有新邮件','<OA>/oa/email/email.aspx?p=unread')");
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100002", "123456"));
                Assert.Contains("post('GetMsgTip'", browser.Get("/Default.aspx").Body);
                string tips = browser.PostForm("/Handler/Default.ashx?action=GetMsgTip", Form("msgids", "")).Body;
                Match tip = Regex.Match(tips, @"'(\d+)': \{ ""type"": ""\w+"", ""title"": ""工作台提示"", ""content"": ""有新邮件"", ""url"": ""([^""]*)""");
                Assert.True(tip.Success, tips);
                Assert.Equal(site.BaseUrl + "/oa/email/email.aspx?p=unread", tip.Groups[2].Value);
                Assert.Equal("True", browser.PostForm("/Handler/Default.ashx?action=SetMsgViewed", Form("msgid", tip.Groups[1].Value)).Body);
                Assert.DoesNotContain("工作台提示", browser.PostForm("/Handler/Default.ashx?action=GetMsgTip", Form("msgids", "")).Body);
            }
        }

        [Fact]
        public void WelcomeGreetsAndLogoutEndsTheSession()
        {
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("100001", "123456"));
                Assert.Contains("系统管理员", browser.Get("/Handler/Welcome.ashx?action=readm_1").Body);
                // 工作台的各欢迎栏（知识中心、新闻、导航、工作、订阅）都有回答
                MatchCollection panels = Regex.Matches(browser.Get("/Default.aspx").Body, @"welcome\('(\w+)', '\w+'\)");
                Assert.Equal(8, panels.Count);
                foreach (Match panel in panels)
                    Assert.StartsWith("&nbsp;&nbsp;", browser.Get("/Handler/Welcome.ashx?action=" + panel.Groups[1].Value).Body.Replace("<br>", ""));
                browser.PostForm("/Handler/Default.ashx?action=logout", Form());
                Reply page = browser.Get("/Default.aspx");
                Assert.Contains("/Login.aspx?frameUrl=", page.Body);
            }
        }
    }
}
