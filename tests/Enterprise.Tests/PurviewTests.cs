using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 权限：组的可使用权限、个人自定义权限与其周边分类、组与个人的可授权菜单、各查看页，及授权的规则
    /// 本文件自己的数据：单位 2 的用户 100061–100066，组 ADMP06（普通员工下）
    /// </summary>
    [Collection("site")]
    public class PurviewTests
    {
        readonly Site site;

        public PurviewTests(Site site)
        {
            this.site = site;
            site.Execute(@"IF NOT EXISTS(SELECT 1 FROM EA_UserGroup WHERE GroupCode='ADMP06')
                INSERT INTO EA_UserGroup(GroupCode,GroupName,ParentCode,GroupMemo,GroupType,IsInherit,IsLastLevel,UserID,sort) VALUES('ADMP06',N'权限测试组','ADM','',0,0,1,0,9)");
            for (int id = 100061; id <= 100066; id++)
                site.Execute(string.Format(@"IF NOT EXISTS(SELECT 1 FROM EA_User WHERE UserID={0})
                BEGIN
                  INSERT INTO EA_User(UserID,Password,CorpID,ClassCode,JobState,IsOpen,DefaultSystemCode) VALUES({0},'E10ADC3949BA59ABBE56E057F20F883E',2,'03',2,1,'EAF')
                  INSERT INTO EAE_User(userid,corpid,username,pwd) VALUES({0},2,N'p{0}','E10ADC3949BA59ABBE56E057F20F883E')
                  INSERT INTO ZZ_Person(UserID,CorpID,PersonName,PersonCode,DeptID,JobState,IsAdmin) VALUES({0},2,N'权限{0}',N'p{0}','1',1,0)
                END", id));
        }

        static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        Browser LoginAs(long userID)
        {
            var browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(userID.ToString(), "123456"));
            return browser;
        }

        /// <summary>
        /// 树脚本中某编码节点的 meta（如 “编码密文-类型-分类-…”）
        /// </summary>
        static string Meta(string page, string varName)
        {
            Match m = Regex.Match(page, "var " + varName + " = new [^;]*'([^']*)'\\);");
            Assert.True(m.Success, varName + " not in the page");
            return m.Groups[1].Value;
        }

        /// <summary>
        /// 页面对编码的加密（Tools.Encode：DES，密钥 “前缀+用户编号” 的前 8 位，十六进制），用来伪造页面不会给出的请求
        /// </summary>
        static string Encode(string text, string prefix, long userID)
        {
            byte[] key = Encoding.UTF8.GetBytes((prefix + userID + "00000000").Substring(0, 8));
            using (var des = DES.Create())
            using (var enc = des.CreateEncryptor(key, key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return BitConverter.ToString(enc.TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
            }
        }

        static string Createmenu(Browser b)
        {
            return b.PostForm("/Handler/Default.ashx?action=Createmenu&Systemid=EAF", Form("menuType", "0")).Body;
        }

        Reply UpdateUserDefined(Browser b, string userEnc, string codeEnc, bool isMenu, bool type, int option, string classXml = null)
        {
            var f = Form("UserID", userEnc, "Code", codeEnc, "IsMenu", isMenu ? "true" : "false", "type", type ? "true" : "false",
                         "option", option.ToString(), "IsXmlChanged", classXml == null ? "false" : "true");
            if (classXml != null) f["classXml"] = classXml;
            return b.PostForm("/Handler/Purview/UserDefinedPurview.ashx?action=UpdateUserDefinedPurview", f);
        }

        int GrantProc(string args)
        {
            return Convert.ToInt32(site.Scalar("DECLARE @r int EXEC EA_spMenuOrFunctionPurviewGrant " + args + ", @result=@r OUTPUT SELECT @r"));
        }

        [Fact]
        public void MenusAndFunctionsOfAGroupReachItsMembersAtLogin()
        {
            site.Execute("DELETE FROM EA_UserGroupUser WHERE UserID=100061 INSERT INTO EA_UserGroupUser(GroupCode,UserID) VALUES('ADMP06',100061)");
            using (var refused = LoginAs(100002))
                Assert.Contains("您没有查看拥有某权限的组/人员的权限", refused.Get("/Purview/PurviewToGroupOrPerson.aspx").Body);
            using (var before = LoginAs(100061))
                Assert.DoesNotContain("menuEAFSYSPURGTPTGP", Createmenu(before));
            // 组可使用权限的保存在用户组的处理程序；这里直接写入组的菜单与功能
            site.Execute(@"DELETE FROM EA_GroupMenuPurview WHERE GroupCode='ADMP06' DELETE FROM EA_GroupFunctionPurview WHERE GroupCode='ADMP06'
                INSERT INTO EA_GroupMenuPurview(GroupCode,MenuCode) VALUES('ADMP06','EAFSYSPURGTPTGP')
                INSERT INTO EA_GroupMenuPurview(GroupCode,MenuCode) VALUES('ADMP06','EAFSYSPURGTPTSP')
                INSERT INTO EA_GroupFunctionPurview(GroupCode,FunctionCode,ClassXml) VALUES('ADMP06','EAFSYSLOGSEL',N'<Classes><Class Type=""SubSystems""><Item>EAF</Item></Class></Classes>')");
            using (var member = LoginAs(100061))
            {
                Reply page = member.Get("/Purview/PurviewToGroupOrPerson.aspx");
                Assert.Equal(HttpStatusCode.OK, page.Status);
                Assert.Contains("var tEAFSYSLOGSEL", page.Body);
                Assert.Contains("menuEAFSYSPURGTPTGP", Createmenu(member));
                Assert.Contains("权限100061", member.Get("/Purview/MembersOfPurview.aspx?code=EAFSYSLOGSEL").Body);
            }
            using (var admin = LoginAs(100001))
            {
                string group = Meta(admin.Get("/UserGroup/grouppurview.aspx").Body, "treeADMP06");
                string set = admin.Get("/UserGroup/grouppurview_set.aspx?SystemCode=&GroupCode=" + group).Body;
                string func = Meta(set, "treeEAFSYSLOGSEL").Split('-')[0];
                Assert.Contains("var oldArr_Func = '" + func + "'", set);
                Assert.Contains(Meta(set, "treeEAFSYSPURGTPTGP").Split('-')[0], Regex.Match(set, "var oldArr_Menu = '([^']*)'").Groups[1].Value);
                Assert.Contains("typeData[\"_SubSystems\"]=\"EAF\";",
                    admin.Get("/UserGroup/purviewtype.aspx?GroupCode=" + group + "&FunctionCode=" + func + "&zone=SubSystems").Body);
            }
        }

        /// <summary>
        /// 五个树页的脚本：父节点取编码去掉末 3 位，每个 X.add(...) 的 X 都须在前面以 var X 声明过，否则脚本停在那里、树画不出来
        /// </summary>
        [Fact]
        public void TreePagesDeclareEveryNodeTheyAddTo()
        {
            using (var admin = LoginAs(100001))
                foreach (string path in new[] { "/UserGroup/grouppurview_set.aspx?SystemCode=&GroupCode=", "/Purview/UserPurview_Set.aspx?SystemCode=&userid=100002",
                    "/Purview/PurviewToGroupOrPerson.aspx", "/Purview/GroupPurviews_View.aspx?GroupCode=ADMWDA", "/Purview/UserGroupsAndPurviews_View.aspx?userid=100002" })
                {
                    var declared = new HashSet<string> { "tree" };
                    MatchCollection nodes = Regex.Matches(admin.Get(path).Body, @"var (\w+) = new |(\w+)\.add\(");
                    foreach (Match m in nodes)
                        if (m.Groups[1].Success) declared.Add(m.Groups[1].Value);
                        else Assert.True(declared.Contains(m.Groups[2].Value), path + ": " + m.Groups[2].Value + " is used before it is declared");
                    Assert.True(nodes.Count > 200, path);
                }
        }

        [Fact]
        public void ViewPagesListWhatAGroupAndAUserWereGranted()
        {
            site.Execute(@"DELETE FROM EA_UserGroupUser WHERE UserID=100065 INSERT INTO EA_UserGroupUser(GroupCode,UserID) VALUES('ADMP06',100065)
                IF NOT EXISTS(SELECT 1 FROM EA_GroupMenuPurview WHERE GroupCode='ADMP06' AND MenuCode='EAFSYSPURGTPTSP') INSERT INTO EA_GroupMenuPurview(GroupCode,MenuCode) VALUES('ADMP06','EAFSYSPURGTPTSP')
                IF NOT EXISTS(SELECT 1 FROM EA_GroupFunctionPurview WHERE GroupCode='ADMP06' AND FunctionCode='EAFSYSNTCADM') INSERT INTO EA_GroupFunctionPurview(GroupCode,FunctionCode) VALUES('ADMP06','EAFSYSNTCADM')
                DELETE FROM EA_UserPurview WHERE UserID=100065 INSERT INTO EA_UserPurview(UserID,AgentID,Code,IsMenu,Type) VALUES(100065,0,'EAFSYSSMM',1,1)");
            using (var admin = LoginAs(100001))
            {
                string group = admin.Get("/Purview/GroupPurviews_View.aspx?GroupCode=ADMP06").Body;
                Assert.Equal(32, int.Parse(Meta(group, "treeEAFSYSPURGTPTSP").Split('-')[1]) & 32);
                Assert.Equal(32, int.Parse(Meta(group, "treeEAFSYSNTCADM").Split('-')[1]) & 32);
                Assert.Equal(0, int.Parse(Meta(group, "treeEAFONEPWD").Split('-')[1]) & 36);

                string user = admin.Get("/Purview/UserGroupsAndPurviews_View.aspx?userid=100065").Body;
                Assert.Contains("json[\"_ADMP06\"]=\"权限测试组\"", user);
                Assert.Contains("D[\"EAFSYSPURGTPTSP\"]= ( D[\"EAFSYSPURGTPTSP\"] || '0' ) + ','+ 'ADMP06'", user);
                Assert.Contains("D[\"EAFSYSSMM\"]= ( D[\"EAFSYSSMM\"] || '0' ) + ','+ ''", user);

                Assert.Contains("'ADMP06-0'", admin.Get("/Purview/UserGroupsAndPurviews.aspx?userid=100065").Body);
                string members = admin.Get("/Purview/MembersOfGroup.aspx?GroupCode=ADMP06&code=EAFSYSPURGTPTSP").Body;
                Assert.Contains("组拥有此权限", members);
                Assert.Contains("userid:'100065'", members);
                Assert.Contains("userid:'100065',isForbid:'0'", admin.Get("/Purview/MembersOfPurview.aspx?code=EAFSYSSMM").Body);
                Assert.Contains("张三", admin.Get("/UserGroup/UserPurview.aspx?userid=100002").Body);
                Assert.Equal(HttpStatusCode.Redirect, admin.Get("/UserGroup/UserPurview.aspx").Status);
            }
        }

        [Fact]
        public void AUserGrantedMenusGainsThemAndLosesThemWhenCancelled()
        {
            site.Execute("DELETE FROM EA_UserPurview WHERE UserID=100062");
            using (var user = LoginAs(100062))
            using (var admin = LoginAs(100001))
            {
                const string refusal = "您没有查看拥有某权限的组/人员的权限";
                Assert.Contains(refusal, user.Get("/Purview/PurviewToGroupOrPerson.aspx").Body);

                string page = admin.Get("/Purview/UserPurview_Set.aspx?SystemCode=&userid=100062").Body;
                string userEnc = Regex.Match(page, "var userID = '([0-9A-F]+)'").Groups[1].Value;
                string toGroup = Meta(page, "tEAFSYSPURGTPTGP").Split('-')[0], toPerson = Meta(page, "tEAFSYSPURGTPTSP").Split('-')[0];
                Assert.Equal("操作成功", UpdateUserDefined(admin, userEnc, toGroup, true, true, 0).Body);
                Assert.Equal("操作成功", UpdateUserDefined(admin, userEnc, toPerson, true, true, 0).Body);
                Assert.Equal(2L, Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_UserPurview WHERE UserID=100062 AND Type=1 AND IsMenu=1")));
                // 同一次登录中 EaUser.CheckPurview 的回答随授权改变
                Assert.Contains("var tEAFSYSPURGTPTGP", user.Get("/Purview/PurviewToGroupOrPerson.aspx").Body);
                Assert.Contains("menuEAFSYSPURGTPTSP", Createmenu(user));

                Assert.Equal("操作成功", UpdateUserDefined(admin, userEnc, toPerson, true, false, 4).Body);
                Assert.Null(site.Scalar("SELECT Type FROM EA_UserPurview WHERE UserID=100062 AND Code='EAFSYSPURGTPTSP'"));
                Assert.Contains(refusal, user.Get("/Purview/PurviewToGroupOrPerson.aspx").Body);
            }
        }

        [Fact]
        public void AMenuInheritedFromAGroupCanBeWithdrawnFromOneMember()
        {
            site.Execute(@"DELETE FROM EA_UserPurview WHERE UserID=100066
                DELETE FROM EA_UserGroupUser WHERE UserID=100066 INSERT INTO EA_UserGroupUser(GroupCode,UserID) VALUES('ADMP06',100066)
                IF NOT EXISTS(SELECT 1 FROM EA_GroupMenuPurview WHERE GroupCode='ADMP06' AND MenuCode='EAFSYSPURGTPTSP') INSERT INTO EA_GroupMenuPurview(GroupCode,MenuCode) VALUES('ADMP06','EAFSYSPURGTPTSP')");
            using (var admin = LoginAs(100001))
            {
                string page = admin.Get("/Purview/UserPurview_Set.aspx?SystemCode=&userid=100066").Body;
                string userEnc = Regex.Match(page, "var userID = '([0-9A-F]+)'").Groups[1].Value;
                string code = Meta(page, "tEAFSYSPURGTPTSP").Split('-')[0];
                Assert.Contains("D[\"" + code + "\"].G= ( D[\"" + code + "\"].G || '0' ) + ','+ 'ADMP06'", page);

                Assert.Equal("操作成功", UpdateUserDefined(admin, userEnc, code, true, false, 0).Body);
                Assert.Equal(0L, Convert.ToInt64(site.Scalar("SELECT Type FROM EA_UserPurview WHERE UserID=100066 AND Code='EAFSYSPURGTPTSP'")));
                using (var member = LoginAs(100066))
                    Assert.DoesNotContain("menuEAFSYSPURGTPTSP", Createmenu(member));
                Assert.Contains("userid:'100066',isForbid:'1'", admin.Get("/Purview/MembersOfPurview.aspx?code=EAFSYSPURGTPTSP").Body);

                Assert.Equal("操作成功", UpdateUserDefined(admin, userEnc, code, true, true, 4).Body);
                using (var member = LoginAs(100066))
                    Assert.Contains("menuEAFSYSPURGTPTSP", Createmenu(member));
            }
        }

        [Fact]
        public void ScopeXmlOfAUserDefinedFunctionIsSavedAndReadBack()
        {
            site.Execute("DELETE FROM EA_UserPurview WHERE UserID=100063");
            using (var admin = LoginAs(100001))
            {
                string page = admin.Get("/Purview/UserPurview_Set.aspx?SystemCode=&userid=100063").Body;
                string userEnc = Regex.Match(page, "var userID = '([0-9A-F]+)'").Groups[1].Value;
                string[] meta = Meta(page, "tEAFSYSLOGSEL").Split('-');
                Assert.Equal("SubSystems", meta[2]);
                string xml = "<Classes><Class Type=\"SubSystems\"><Item>EAF</Item><Item>OAS</Item></Class></Classes>";
                Assert.Equal("操作成功", UpdateUserDefined(admin, userEnc, meta[0], false, true, 0, xml).Body);
                Assert.Equal(xml, site.Scalar("SELECT ClassXml FROM EA_UserPurview WHERE UserID=100063 AND Code='EAFSYSLOGSEL'"));

                string edit = admin.Get("/Purview/PurviewType.aspx?UserID=" + userEnc + "&Code=" + meta[0] + "&IsMenu=false&type=true&zone=SubSystems").Body;
                Assert.Contains("Names[\"_SubSystems\"]=\"子系统\";", edit);
                Assert.Contains("typeData[\"_SubSystems\"]=\"EAF,OAS\";", edit);
                Assert.Contains("typeData[\"_SubSystems\"]=\"EAF,OAS\";",
                    admin.Get("/Purview/PurviewType_View.aspx?UserID=100063&Code=EAFSYSLOGSEL&zone=SubSystems").Body);
                // 登录后的权限检查带回这份范围
                Assert.Equal(xml, site.Query("EXEC EA_spCheckPurview @userID=100063, @agentUserID=0, @purviewCode='EAFSYSLOGSEL'").Rows[0]["ClassXml"]);
            }
        }

        [Fact]
        public void MenusAGroupMayGrantAreSaved()
        {
            site.Execute("DELETE FROM EA_GroupMenuGrant WHERE GroupCode='ADMP06'");
            using (var admin = LoginAs(100001))
            {
                string groups = admin.Get("/Purview/UserGroupGrant.aspx").Body;
                string group = Meta(groups, "treeADMP06").Split('-')[0];
                string set = admin.Get("/Purview/UserGroupGrant_Set.aspx?GroupCode=" + group).Body;
                Assert.Contains("权限测试组", set);
                string menu = Meta(set, "treeEAFSYS").Split('-')[0];
                Reply saved = admin.PostForm("/Handler/Purview/UserGroupGrant.ashx?action=saveUserGroupGrant",
                    Form("GroupCode", group, "newMenuList", menu, "delMenuList", ""));
                Assert.Equal("操作成功", saved.Body);
                Assert.Equal("EAFSYS", site.Scalar("SELECT MenuCode FROM EA_GroupMenuGrant WHERE GroupCode='ADMP06'"));
                Assert.Contains("var oldArr_Menu = '" + menu + "'", admin.Get("/Purview/UserGroupGrant_Set.aspx?GroupCode=" + group).Body);
            }
        }

        [Fact]
        public void MenusAUserMayGrantAreToggled()
        {
            site.Execute("DELETE FROM EA_UserMenuGrant WHERE UserID=100064");
            using (var admin = LoginAs(100001))
            {
                string search = admin.PostForm("/Handler/Purview/UserGrant.ashx?action=Search", Form("UserID", "100064")).Body;
                Match m = Regex.Match(search, "MenuCode=\"([0-9A-F]+)\" Custom=\"0\" Inherit=\"0\"[^>]*/><label[^>]*>系统管理<");
                Assert.True(m.Success, search);
                var change = Form("UserID", "100064", "MenuCode", m.Groups[1].Value);
                Assert.Equal("1$1$1", admin.PostForm("/Handler/Purview/UserGrant.ashx?action=ChangeUserGrant", change).Body);
                Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT Type FROM EA_UserMenuGrant WHERE UserID=100064 AND MenuCode='EAFSYS'")));
                Assert.Contains("Custom=\"1\"", admin.PostForm("/Handler/Purview/UserGrant.ashx?action=Search", Form("UserID", "100064")).Body);
                Assert.Equal("1$9$1", admin.PostForm("/Handler/Purview/UserGrant.ashx?action=ChangeUserGrant", change).Body);
                Assert.Null(site.Scalar("SELECT Type FROM EA_UserMenuGrant WHERE UserID=100064"));
                Assert.Equal("用户账号输入有误，请重新输入！", admin.PostForm("/Handler/Purview/UserGrant.ashx?action=Search", Form("UserID", "100003")).Body);
            }
        }

        [Fact]
        public void AUserMayNotGrantWhatHeDoesNotHold()
        {
            site.Execute(@"DELETE FROM EA_UserPurview WHERE UserID IN (100064,100065) AND Code IN ('EAFSYSSMM','EAFSYSPURUSGUUM','EAFSYSPURUSGUUMADM')
                INSERT INTO EA_UserPurview(UserID,AgentID,Code,IsMenu,Type) VALUES(100064,0,'EAFSYSPURUSGUUM',1,1)
                INSERT INTO EA_UserPurview(UserID,AgentID,Code,IsMenu,Type) VALUES(100064,0,'EAFSYSPURUSGUUMADM',0,1)");
            using (var grantor = LoginAs(100064))
            {
                string page = grantor.Get("/Purview/UserPurview_Set.aspx?SystemCode=&userid=100065").Body;
                Assert.DoesNotContain("var tEAFSYSSMM", page);
                string userEnc = Regex.Match(page, "var userID = '([0-9A-F]+)'").Groups[1].Value;
                Reply refused = UpdateUserDefined(grantor, userEnc, Encode("EAFSYSSMM", "upm", 100064), true, true, 0);
                Assert.NotEqual("操作成功", refused.Body);
                Assert.Null(site.Scalar("SELECT Code FROM EA_UserPurview WHERE UserID=100065 AND Code='EAFSYSSMM'"));

                Assert.Equal("操作成功", UpdateUserDefined(grantor, userEnc, Meta(page, "tEAFSYSPURUSGUUM").Split('-')[0], true, true, 0).Body);
                Assert.NotNull(site.Scalar("SELECT Code FROM EA_UserPurview WHERE UserID=100065 AND Code='EAFSYSPURUSGUUM' AND Type=1"));

                string self = Regex.Match(grantor.Get("/Purview/UserPurview_Set.aspx?SystemCode=&userid=100064").Body, "var userID = '([0-9A-F]+)'").Groups[1].Value;
                Assert.Equal("您不能对自己进行此操作", UpdateUserDefined(grantor, self, Encode("EAFSYSPURUSGUUMADM", "upm", 100064), false, false, 0).Body);
                Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT Type FROM EA_UserPurview WHERE UserID=100064 AND Code='EAFSYSPURUSGUUMADM'")));
            }
            Assert.Equal(4, GrantProc("@userID=100065, @purviewCode='EAFSYSSMM', @type=1, @grantorID=100064"));
        }

        [Fact]
        public void GrantToASuperiorOrAnotherUnitIsRefused()
        {
            site.Execute("IF NOT EXISTS(SELECT 1 FROM EA_UserGroupUser WHERE UserID=100001 AND GroupCode='ADM') INSERT INTO EA_UserGroupUser(GroupCode,UserID) VALUES('ADM',100001)");
            Assert.Equal(3, GrantProc("@userID=100001, @purviewCode='EAFSYSSMM', @type=1, @grantorID=100064"));
            Assert.Equal(2, GrantProc("@userID=100003, @purviewCode='EAFONEDSK', @type=1, @grantorID=100001"));
            using (var admin = LoginAs(100001))
            {
                Reply refused = UpdateUserDefined(admin, Encode("100003", "uid", 100001), Encode("EAFONEDSK", "upm", 100001), true, true, 0);
                Assert.NotEqual("操作成功", refused.Body);
                Assert.Null(site.Scalar("SELECT Code FROM EA_UserPurview WHERE UserID=100003"));
            }
        }

        [Fact]
        public void ParameterErrorsAndMissingRightsAreRefused()
        {
            Assert.Equal(1, GrantProc("@userID=0, @purviewCode='EAFSYSSMM', @type=1"));
            Assert.Equal(1, GrantProc("@userID=100065, @purviewCode='', @type=1"));
            Assert.Equal(1, GrantProc("@userID=100065, @purviewCode='EAFSYSSMM', @type=3"));
            Assert.Equal(4, GrantProc("@userID=100065, @purviewCode='EAFSYSXXX', @type=1"));
            using (var admin = LoginAs(100001))
                Assert.Equal("Code参数错误", UpdateUserDefined(admin, "100065", "", true, true, 0).Body);
            using (var user = LoginAs(100002))
            {
                Assert.Contains("您没有操作人员自定义权限管理的权限",
                    UpdateUserDefined(user, "100065", Encode("EAFONEDSK", "upm", 100002), true, true, 0).Body);
                Assert.Contains("您没有人员可授权管理的权限",
                    user.PostForm("/Handler/Purview/UserGrant.ashx?action=ChangeUserGrant", Form("UserID", "100065", "MenuCode", "x")).Body);
                Assert.Contains("您没有组可授权管理的权限", user.Get("/Purview/UserGroupGrant.aspx").Body);
            }
            Assert.Null(site.Scalar("SELECT Code FROM EA_UserPurview WHERE UserID=100065 AND Code='EAFONEDSK'"));
        }
    }
}
