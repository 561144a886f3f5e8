using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 代理：我的代理（AgentList + AgentHandler）、切换代理（changeagent + ChangeAgent 处理程序）、代理人的权限（AgentTree → purview_set → UserDefinedPurview）
    /// 用户 100081~100087（单位 2，组 ADMWDA）与 100088（超级管理员组 ADM）：每个测试用自己的被代理人，100082 为共同的代理人
    /// </summary>
    [Collection("site")]
    public class AgentTests
    {
        readonly Site site;

        public AgentTests(Site site)
        {
            this.site = site;
            var users = new System.Text.StringBuilder();
            foreach (long id in new long[] { 100081, 100082, 100083, 100084, 100085, 100086, 100087 })
                users.Append($"INSERT INTO EA_User(UserID,Password,CorpID,ClassCode,JobState,IsOpen,DefaultSystemCode) VALUES({id},'E10ADC3949BA59ABBE56E057F20F883E',2,'03',2,1,'EAF') ")
                     .Append($"INSERT INTO EAE_User(userid,corpid,username,pwd) VALUES({id},2,N'a{id}','E10ADC3949BA59ABBE56E057F20F883E') ")
                     .Append($"INSERT INTO ZZ_Person(UserID,CorpID,PersonName,PersonCode,DeptID,JobState,IsAdmin) VALUES({id},2,N'代理{id}',N'a{id}','1',1,0) ")
                     .Append($"INSERT INTO EA_UserGroupUser(GroupCode,UserID,IsInherit) VALUES('ADMWDA',{id},1) ");
            site.Execute("IF NOT EXISTS(SELECT 1 FROM EA_User WHERE UserID=100087) BEGIN " + users + "END");
            site.Execute(@"IF NOT EXISTS(SELECT 1 FROM EA_User WHERE UserID=100088) BEGIN
                INSERT INTO EA_User(UserID,Password,CorpID,ClassCode,JobState,IsOpen,DefaultSystemCode) VALUES(100088,'E10ADC3949BA59ABBE56E057F20F883E',2,'03',2,1,'EAF')
                INSERT INTO EAE_User(userid,corpid,username,pwd) VALUES(100088,2,N'a100088','E10ADC3949BA59ABBE56E057F20F883E')
                INSERT INTO ZZ_Person(UserID,CorpID,PersonName,PersonCode,DeptID,JobState,IsAdmin) VALUES(100088,2,N'代理100088',N'a100088','1',1,0)
                INSERT INTO EA_UserGroupUser(GroupCode,UserID,IsInherit) VALUES('ADM',100088,1) END");
        }

        /// <summary> 像页面脚本那样 POST 表单：字段名、值交替 </summary>
        static string Post(Browser browser, string path, params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return browser.PostForm(path, form).Body;
        }

        Browser LoginAs(long userID)
        {
            var browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(userID.ToString(), "123456"));
            return browser;
        }

        static string Agent(Browser browser, string action, params string[] pairs)
        {
            return Post(browser, "/Handler/Agent/AgentHandler.ashx?action=" + action, pairs);
        }

        /// <summary> 被代理人 → 代理人 100082：启用，代理期从昨天到明年 </summary>
        void Appoint(long principal)
        {
            site.Execute($"DELETE FROM EA_UserGroupAgentUser WHERE UserID={principal}");
            site.Execute($"INSERT INTO EA_UserGroupAgentUser(UserID,AgentUserID,GroupCode,BeginTime,EndTime,IsInherit,Memo,AddTime) VALUES({principal},100082,'#{principal}',DATEADD(day,-1,GETDATE()),DATEADD(year,1,GETDATE()),1,'',GETDATE())");
        }

        static string Menus(Browser browser)
        {
            return browser.Get("/Default.aspx").Body;
        }

        [Fact]
        public void PrincipalAppointsAnAgentWithAPeriod()
        {
            site.Execute("DELETE FROM EA_UserGroupAgentUser WHERE UserID=100081");
            using (var browser = LoginAs(100081))
            {
                Assert.Contains("/Agent/AgentList.aspx", Menus(browser));
                Assert.StartsWith("1$", Agent(browser, "AddAgent", "UserID", "100081", "AgentID", "100082"));
                Assert.StartsWith("0$已存在", Agent(browser, "AddAgent", "UserID", "100081", "AgentID", "100082"));
                Assert.StartsWith("1$", Agent(browser, "UpdateAgent", "UserID", "100081", "AgentID", "100082", "IsInherit", "1",
                    "BeginTime", "2026-01-01 08:00", "EndTime", "2099-12-31 18:00", "Memo", "出差期间"));
                var row = site.Query("SELECT IsInherit, BeginTime, EndTime, Memo FROM EA_UserGroupAgentUser WHERE UserID=100081 AND AgentUserID=100082").Rows;
                Assert.Single(row);
                Assert.Equal("1", row[0]["IsInherit"].ToString());
                Assert.Equal(new System.DateTime(2026, 1, 1, 8, 0, 0), System.Convert.ToDateTime(row[0]["BeginTime"]));
                Assert.Equal(new System.DateTime(2099, 12, 31, 18, 0, 0), System.Convert.ToDateTime(row[0]["EndTime"]));
                Assert.Equal("出差期间", row[0]["Memo"]);
                string list = browser.Get("/Agent/AgentList.aspx").Body;
                Assert.Contains("<span agentID=\"100082\">代理100082(100082)</span>", list);
                Assert.Contains("已启用(代理时间内)", list);
            }
        }

        [Fact]
        public void AgentSwitchesToThePrincipalAndSeesItsAgentMenus()
        {
            Appoint(100083);
            using (var browser = LoginAs(100082))
            {
                string picker = browser.Get("/Agent/changeagent.aspx").Body;
                Assert.Matches("agentUserID=\"100083\"\\s+/>.*代理100083\\(代理时间内\\)", picker);
                Assert.StartsWith("1$", Post(browser, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "100083"));
                string menus = Menus(browser);
                // 被代理人的、代理人可用（CanAgent=1）的菜单；“我的代理”不可代理
                Assert.Contains("/mydesk.aspx", menus);
                Assert.Contains("/Agent/changeagent.aspx", menus);
                Assert.DoesNotContain("/Agent/AgentList.aspx", menus);
                Assert.Contains("agentUserID=\"100083\" checked=\"checked\"", browser.Get("/Agent/changeagent.aspx").Body);

                Assert.StartsWith("1$", Post(browser, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "0"));
                Assert.Contains("/Agent/AgentList.aspx", Menus(browser));
            }
        }

        [Fact]
        public void PrincipalSetsTheAgentsPurviewsOverTheInheritedOnes()
        {
            Appoint(100084);
            site.Execute("DELETE FROM EA_UserPurview WHERE UserID=100084");
            using (var principal = LoginAs(100084))
            {
                // 授权按钮 → AgentTree?setAgentID → purview_set?agentID=编码
                string tree = principal.Get("/Agent/AgentTree.aspx?setAgentID=100082").Body;
                string agentID = Regex.Match(tree, "var defaultAgentID = '([0-9A-F]+)'").Groups[1].Value;
                Assert.Contains("purview_set.aspx?agentID=" + agentID, tree);
                string page = principal.Get("/Agent/purview_set.aspx?agentID=" + agentID).Body;
                string userID = Regex.Match(page, "var userID = '([0-9A-F]+)'").Groups[1].Value;
                string pwd = Regex.Match(page, "treeEAFONEPWD = new WebFXCheckBoxTreeItem\\([^;]*'([0-9A-F]+)-2'\\)").Groups[1].Value;
                string orgUser = Regex.Match(page, "treeEAFONEORU = new WebFXCheckBoxTreeItem\\([^;]*'([0-9A-F]+)-2'\\)").Groups[1].Value;
                // 通讯录（CanAgent=1）沿用组 ADMWDA 的权限
                Assert.Contains("D[\"" + orgUser + "\"].G= ( D[\"" + orgUser + "\"].G || '0' ) + ','+ 'ADMWDA'", page);
                foreach (var (code, grant) in new[] { (pwd, "true"), (orgUser, "false") })
                    Assert.Equal("操作成功", Post(principal, "/Handler/Purview/UserDefinedPurview.ashx?action=UpdateUserDefinedPurview",
                        "agentID", agentID, "UserID", userID, "Code", code, "IsMenu", "true", "type", grant, "option", "0", "IsXmlChanged", "false", "from", "agent"));
                Assert.Equal("1", site.Scalar("SELECT Type FROM EA_UserPurview WHERE UserID=100084 AND AgentID=100082 AND Code='EAFONEPWD'").ToString());
                Assert.Equal("0", site.Scalar("SELECT Type FROM EA_UserPurview WHERE UserID=100084 AND AgentID=100082 AND Code='EAFONEORU'").ToString());
                // 禁用后代理人不能切换，再启用
                Assert.StartsWith("1$", Agent(principal, "SetInherit", "UserID", "100084", "AgentID", "100082", "IsInherit", "0"));
                Assert.Equal("0", site.Scalar("SELECT IsInherit FROM EA_UserGroupAgentUser WHERE UserID=100084").ToString());
                using (var agent = LoginAs(100082))
                    Assert.StartsWith("0$", Post(agent, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "100084"));
                Assert.StartsWith("1$", Agent(principal, "SetInherit", "UserID", "100084", "AgentID", "100082", "IsInherit", "1"));
            }
            using (var agent = LoginAs(100082))
            {
                Assert.StartsWith("1$", Post(agent, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "100084"));
                string menus = Menus(agent);
                Assert.Contains("/ModifyPwd.aspx", menus);
                Assert.DoesNotContain("/Organ/orguser.aspx", menus);
                Assert.Contains("/mydesk.aspx", menus);
            }
        }

        [Fact]
        public void AnAdministratorsRevokeHoldsForItsAgent()
        {
            Appoint(100088);
            site.Execute("DELETE FROM EA_UserPurview WHERE UserID=100088");
            using (var principal = LoginAs(100088))
            {
                string agentID = Regex.Match(principal.Get("/Agent/AgentTree.aspx?setAgentID=100082").Body, "var defaultAgentID = '([0-9A-F]+)'").Groups[1].Value;
                string page = principal.Get("/Agent/purview_set.aspx?agentID=" + agentID).Body;
                string userID = Regex.Match(page, "var userID = '([0-9A-F]+)'").Groups[1].Value;
                string desk = Regex.Match(page, "treeEAFONEDSK = new WebFXCheckBoxTreeItem\\([^;]*'([0-9A-F]+)-2'\\)").Groups[1].Value;
                Assert.Equal("操作成功", Post(principal, "/Handler/Purview/UserDefinedPurview.ashx?action=UpdateUserDefinedPurview",
                    "agentID", agentID, "UserID", userID, "Code", desk, "IsMenu", "true", "type", "false", "option", "0", "IsXmlChanged", "false", "from", "agent"));
                Assert.Equal("0", site.Scalar("SELECT Type FROM EA_UserPurview WHERE UserID=100088 AND AgentID=100082 AND Code='EAFONEDSK'").ToString());
            }
            using (var agent = LoginAs(100082))
            {
                Assert.StartsWith("1$", Post(agent, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "100088"));
                string menus = Menus(agent);
                Assert.DoesNotContain("menuEAFONEDSK", menus);
                Assert.Contains("menuEAFONEORU", menus);
            }
        }

        [Fact]
        public void AgentGroupPurviewsReachEveryAgentOfThePrincipalOnly()
        {
            Appoint(100087);
            site.Execute("DELETE FROM EA_GroupMenuPurview WHERE GroupCode='#100087'");
            using (var principal = LoginAs(100087))
            {
                string tree = principal.Get("/Agent/AgentTree.aspx").Body;
                string groupCode = Regex.Match(tree, "grouppurview_set.aspx\\?GroupCode=([0-9A-F]+)").Groups[1].Value;
                string page = principal.Get("/Agent/grouppurview_set.aspx?GroupCode=" + groupCode).Body;
                Assert.Contains("var groupCode = '#100087'", page);
                string pwd = Regex.Match(page, "treeEAFONEPWD = new _t\\([^;]*'([0-9A-F]+)-2'\\)").Groups[1].Value;
                Post(principal, "/Handler/UserGroup/Handler.ashx?action=saveGroupPurview", "groupCode", "#100087", "newMenuList", pwd);
                Assert.Equal("EAFONEPWD", site.Scalar("SELECT MenuCode FROM EA_GroupMenuPurview WHERE GroupCode='#100087'"));
            }
            using (var agent = LoginAs(100082))
            {
                Assert.StartsWith("1$", Post(agent, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "100087"));
                Assert.Contains("/ModifyPwd.aspx", Menus(agent));
            }
        }

        [Fact]
        public void PrincipalDeletesTheAgentWithItsPurviews()
        {
            Appoint(100085);
            site.Execute("INSERT INTO EA_UserPurview(UserID,AgentID,Code,IsMenu,Type) VALUES(100085,100082,'EAFONEPWD',1,1)");
            using (var browser = LoginAs(100085))
            {
                Assert.StartsWith("1$", Agent(browser, "DeleteAgent", "UserID", "100085", "AgentID", "100082"));
                Assert.Equal(0, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroupAgentUser WHERE UserID=100085")));
                Assert.Equal(0, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserPurview WHERE UserID=100085 AND AgentID=100082")));
                Assert.StartsWith("0$该代理人不存在", Agent(browser, "DeleteAgent", "UserID", "100085", "AgentID", "100082"));
                Assert.Contains("您暂时没有代理人员", browser.Get("/Agent/AgentList.aspx").Body);
            }
        }

        [Fact]
        public void AgentOutsideItsPeriodIsRefusedAtTheSwitchAndAtTheSessionCheck()
        {
            Appoint(100086);
            using (var agent = LoginAs(100082))
            {
                Assert.StartsWith("1$", Post(agent, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "100086"));
                Assert.Contains("/mydesk.aspx", Menus(agent));
                // 被代理人把代理期改到过去：正在代理的会话失效，也不能再切换
                using (var principal = LoginAs(100086))
                    Assert.StartsWith("1$", Agent(principal, "UpdateAgent", "UserID", "100086", "AgentID", "100082", "IsInherit", "1",
                        "BeginTime", "2020-01-01", "EndTime", "2020-02-01", "Memo", ""));
                Assert.Contains("/Login.aspx?frameUrl=", Menus(agent));
            }
            using (var agent = LoginAs(100082))
            {
                Assert.StartsWith("0$", Post(agent, "/Handler/Agent/ChangeAgent.ashx", "BeAgentUserID", "100086"));
                Assert.Matches("agentUserID=\"100086\"\\s+disabled=\"disabled\" />.*代理时间外", agent.Get("/Agent/changeagent.aspx").Body);
            }
        }

        [Fact]
        public void NoAgentForOneselfNorAnEmptyPeriodNorForAnotherUser()
        {
            site.Execute("DELETE FROM EA_UserGroupAgentUser WHERE UserID=100081 AND AgentUserID=100083");
            using (var browser = LoginAs(100081))
            {
                Assert.StartsWith("0$", Agent(browser, "AddAgent", "UserID", "100081", "AgentID", "100081"));
                Assert.Equal(0, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroupAgentUser WHERE UserID=100081 AND AgentUserID=100081")));
                Assert.StartsWith("1$", Agent(browser, "AddAgent", "UserID", "100081", "AgentID", "100083"));
                Assert.StartsWith("0$", Agent(browser, "UpdateAgent", "UserID", "100081", "AgentID", "100083", "IsInherit", "1",
                    "BeginTime", "2026-05-01", "EndTime", "2026-04-01", "Memo", "倒过来的代理期"));
                Assert.StartsWith("0$", Agent(browser, "UpdateAgent", "UserID", "100081", "AgentID", "100083", "IsInherit", "1",
                    "BeginTime", "2026-05-01 09:00", "EndTime", "2026-05-01 09:00", "Memo", "空的代理期"));
                var row = site.Query("SELECT IsInherit, Memo FROM EA_UserGroupAgentUser WHERE UserID=100081 AND AgentUserID=100083").Rows[0];
                Assert.Equal("0", row["IsInherit"].ToString());
                Assert.Equal("", row["Memo"].ToString());
                // 表单的 UserID 须是登录的本人
                Assert.StartsWith("9$", Agent(browser, "AddAgent", "UserID", "100084", "AgentID", "100083"));
            }
        }
    }
}
