using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 用户组（角色组）：组的页面与 /Handler/UserGroup/Handler.ashx 的各动作。每个测试用自己的组编码（ADMA5x）。
    /// </summary>
    [Collection("site")]
    public class UserGroupTests
    {
        const string Handler = "/Handler/UserGroup/Handler.ashx";
        readonly Site site;

        public UserGroupTests(Site site)
        {
            this.site = site;
        }

        Browser LoggedIn(string user)
        {
            var browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            return browser;
        }

        /// <summary> 页面脚本中 key: '值' 的值 </summary>
        static string ScriptValue(string html, string key)
        {
            Match m = Regex.Match(html, key + @": '([^']*)'");
            Assert.True(m.Success, key + " not in page");
            return m.Groups[1].Value;
        }

        static string Q(string s) => Uri.EscapeDataString(s);

        void AddGroupRow(string code, string parent, string name)
        {
            site.Execute($"INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort) VALUES ('{code}', N'{name}', '{parent}', '', 0, 0, 1, 0, 9)");
        }

        [Fact]
        public void GroupIsCreatedModifiedAndDeleted()
        {
            using (var admin = LoggedIn("100001"))
            {
                string parent = ScriptValue(admin.Get("/UserGroup/AddGroup.aspx?ParentCode=ADM").Body, "ParentCode");
                Assert.Equal("ok", admin.Get($"{Handler}?action=add&ParentCode={Q(parent)}&GroupCode=A51&GroupName={Q("采购组")}&GroupMemo={Q("采购")}").Body);
                Assert.Equal("ADM", site.Scalar("SELECT ParentCode FROM EA_UserGroup WHERE GroupCode='ADMA51'"));
                Assert.Contains("'ADMA51-1-0'", admin.Get("/UserGroup/ListGroup.aspx").Body);

                string id = Browser.Hidden(admin.Get("/UserGroup/ModiGroup.aspx?GroupCode=ADMA51").Body, "id");
                Assert.Equal("ok", admin.Get($"{Handler}?action=modi&ParentCode=ADM&GroupCode=A51&GroupName={Q("采购部")}&GroupMemo=m&id={Q(id)}").Body);
                Assert.Equal("采购部", site.Scalar("SELECT GroupName FROM EA_UserGroup WHERE GroupCode='ADMA51'"));

                Assert.Equal("1$删除成功", admin.PostForm(Handler + "?action=del", new Dictionary<string, string> { ["GroupCode"] = "ADMA51" }).Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroup WHERE GroupCode='ADMA51'")));
            }
        }

        [Fact]
        public void MembersAreAddedAndRemoved()
        {
            AddGroupRow("ADMA52", "ADM", "成员测试组");
            using (var admin = LoggedIn("100001"))
            {
                var add = new Dictionary<string, string> { ["groupCode"] = "ADMA52", ["newAddUserList"] = "100002" };
                Assert.Equal("操作成功", admin.PostForm(Handler + "?action=procGroupMember", add).Body);
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroupUser WHERE GroupCode='ADMA52' AND UserID=100002")));

                string page = admin.Get("/UserGroup/MemberList.aspx?GroupCode=ADMA52").Body;
                Assert.Contains("'u_100002':'张三'", page);
                string encoded = ScriptValue(admin.Get("/UserGroup/groupmembers.aspx?GroupCode=ADMA52").Body, "groupCode");
                Assert.Contains("name:'张三(user1)',userid:100002", admin.PostForm(Handler + "?action=GetAllGroupUsers", new Dictionary<string, string> { ["groupCode"] = encoded }).Body);

                var remove = new Dictionary<string, string> { ["groupCode"] = "ADMA52", ["deletedUserList"] = "100002" };
                Assert.Equal("操作成功", admin.PostForm(Handler + "?action=procGroupMember", remove).Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroupUser WHERE GroupCode='ADMA52'")));
                Assert.Equal("{ dict:[],list:[]}", admin.PostForm(Handler + "?action=GetAllGroupUsers", new Dictionary<string, string> { ["groupCode"] = encoded }).Body);
            }
        }

        [Fact]
        public void InheritIsSetAndCancelled()
        {
            AddGroupRow("ADMA53", "ADM", "继承测试组");
            site.Execute("INSERT INTO EA_UserGroupUser (GroupCode, UserID, IsInherit) VALUES ('ADMA53', 100002, 1)");
            using (var admin = LoggedIn("100001"))
            {
                string page = admin.Get("/UserGroup/MemberList.aspx?GroupCode=ADMA53").Body;
                string encoded = Regex.Match(page, @"groupCode: '([^']*)', UserList").Groups[1].Value;
                Assert.Equal("操作成功", admin.Get($"{Handler}?action=cancelInherit&groupCode={Q(encoded)}&UserList=100002").Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT IsInherit FROM EA_UserGroupUser WHERE GroupCode='ADMA53'")));
                Assert.Contains("继承测试组(不继承)", admin.Get("/UserGroup/MyGroupListTree.aspx?userid=100002").Body);

                Assert.Equal("操作成功", admin.Get($"{Handler}?action=setInherit&groupCode={Q(encoded)}&UserList=100002").Body);
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT IsInherit FROM EA_UserGroupUser WHERE GroupCode='ADMA53'")));
            }
        }

        [Fact]
        public void GroupAdminsAreAddedAndRemoved()
        {
            AddGroupRow("ADMA54", "ADM", "管理测试组");
            using (var admin = LoggedIn("100001"))
            {
                string page = admin.Get("/UserGroup/AdminGroup.aspx?Code=ADMA54").Body;
                string code = ScriptValue(page, "groupCode");
                string adminType = ScriptValue(page, "adminType");
                string finance = Regex.Match(page, @"new _t\('财务组',null,null,null,'','','([^']*)'\)").Groups[1].Value;
                string query = $"groupCode={Q(code)}&beAdminGroupCode={Q(finance)}&adminType={Q(adminType)}&IsContainsBranch=1";

                Assert.Equal("操作成功", admin.Get($"{Handler}?action=addAdmin&{query}").Body);
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT IsContainsBranch FROM EA_GroupGroupAdmin WHERE GroupCode='ADMA54' AND BeAdminGroupCode='ADMFIN' AND AdminType=0")));
                Assert.Contains(finance + "|1", admin.Get("/UserGroup/AdminGroup.aspx?Code=ADMA54").Body);

                Assert.Equal("操作成功", admin.Get($"{Handler}?action=delAdmin&{query}").Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_GroupGroupAdmin WHERE GroupCode='ADMA54'")));
                Assert.Equal(HttpStatusCode.OK, admin.Get("/UserGroup/AdminMyGroup.aspx?Code=ADMA54&adminType=member").Status);
            }
        }

        [Fact]
        public void ListingPagesShowTheSeededGroups()
        {
            using (var admin = LoggedIn("100001"))
            {
                Assert.Contains("'ADMFINACC-1-0'", admin.Get("/UserGroup/ListGroup.aspx").Body);
                Assert.Contains("new _t('部门经理'", admin.Get("/UserGroup/listmygroups.aspx").Body);
                Assert.Contains("treeADMFIN.add(treeADMFINACC)", admin.Get("/SystemMenu/SelectMenu.aspx?name=g").Body);
                Assert.Contains("财务组", admin.Get("/UserGroup/MyGroupList.aspx?userid=100001").Body);
                Assert.Contains("'ADMMGR-1'", admin.Get("/UserGroup/MyGroupListTree.aspx?userid=100001").Body);
                Assert.Contains("var oldIds = '100001'", admin.Get("/UserGroup/groupmembers.aspx?GroupCode=ADMMGR").Body);
                Assert.Contains("<option value=\"100002\">张三</option>", admin.PostForm("/UserGroup/SelectBox.aspx?CallBackFunctionName=f", new Dictionary<string, string> { ["UserId"] = "100002" }).Body);

                string options = admin.PostForm("/UserGroup/Tree.aspx", new Dictionary<string, string> { ["Type"] = "1", ["id"] = "001001" }).Body;
                Assert.Contains("ti001.add(ti001001)", options);
                string view = admin.PostForm("/Purview/tree_view.aspx", new Dictionary<string, string> { ["Type"] = "1", ["id"] = "001001" }).Body;
                Assert.Contains("new WebFXTreeItem('家电'", view);
                Assert.DoesNotContain("办公设备", view);
            }
        }

        [Fact]
        public void UserWithoutTheGroupPurviewIsRefused()
        {
            using (var user = LoggedIn("100002"))
            {
                Assert.Contains("您没有访问组配置的权限", user.Get("/UserGroup/ListGroup.aspx").Body);
                Assert.Contains("您没有设置组对组管理的权限", user.Get("/UserGroup/listmygroups.aspx").Body);
                Assert.Equal("您没有管理角色组的权限，请联系管理人员开通 *^_^*", user.Get($"{Handler}?action=add&ParentCode=&GroupCode=A55&GroupName=x").Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroup WHERE GroupCode='A55'")));
            }
        }

        [Fact]
        public void GroupTheUserMayNotManageIsRefused()
        {
            // 张三所在的 ADMA56 组可管理 ADMA57 及其下级组（管理类型 1 = 建组）
            AddGroupRow("ADMA56", "ADM", "分管组");
            AddGroupRow("ADMA57", "ADM", "被分管组");
            site.Execute("INSERT INTO EA_UserGroupUser (GroupCode, UserID, IsInherit) VALUES ('ADMA56', 100002, 1)");
            site.Execute("INSERT INTO EA_GroupGroupAdmin (GroupCode, BeAdminGroupCode, AdminType, IsContainsBranch) VALUES ('ADMA56', 'ADMA57', 1, 1)");
            using (var user = LoggedIn("100002"))
            {
                string parent = ScriptValue(user.Get("/UserGroup/AddGroup.aspx?ParentCode=ADMA57").Body, "ParentCode");
                Assert.Equal("ok", user.Get($"{Handler}?action=add&ParentCode={Q(parent)}&GroupCode=S01&GroupName={Q("下级组")}").Body);
                Assert.Equal(100002L, Convert.ToInt64(site.Scalar("SELECT UserID FROM EA_UserGroup WHERE GroupCode='ADMA57S01'")));

                Assert.Contains("您没有增加子角色组的权限", user.Get("/UserGroup/AddGroup.aspx?ParentCode=ADMWDA").Body);
                var members = new Dictionary<string, string> { ["groupCode"] = "ADMA57", ["newAddUserList"] = "100001" };
                Assert.StartsWith("您没有操作组成员的权限", user.PostForm(Handler + "?action=procGroupMember", members).Body);
                Assert.StartsWith("0$您没有删除角色组的权限", user.PostForm(Handler + "?action=del", new Dictionary<string, string> { ["GroupCode"] = "ADMWDA" }).Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroupUser WHERE GroupCode='ADMA57'")));
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroup WHERE GroupCode='ADMWDA'")));
            }
        }

        [Fact]
        public void GroupFormIsChecked()
        {
            using (var admin = LoggedIn("100001"))
            {
                string parent = ScriptValue(admin.Get("/UserGroup/AddGroup.aspx?ParentCode=ADM").Body, "ParentCode");
                Assert.Equal("角色组名称不能为空", admin.Get($"{Handler}?action=add&ParentCode={Q(parent)}&GroupCode=A58&GroupName=").Body);
                Assert.Equal("菜单编号必须是3位", admin.Get($"{Handler}?action=add&ParentCode={Q(parent)}&GroupCode=A5&GroupName=x").Body);
                Assert.Equal("菜单编号已经被使用", admin.Get($"{Handler}?action=add&ParentCode={Q(parent)}&GroupCode=FIN&GroupName=x").Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroup WHERE GroupCode IN ('ADMA58','ADMA5')")));
            }
        }

        [Fact]
        public void GroupWithSubgroupsIsNotDeleted()
        {
            AddGroupRow("ADMA59", "ADM", "上级组");
            AddGroupRow("ADMA59X01", "ADMA59", "下级组");
            using (var admin = LoggedIn("100001"))
            {
                Assert.Equal("0$删除失败", admin.PostForm(Handler + "?action=del", new Dictionary<string, string> { ["GroupCode"] = "ADMA59" }).Body);
                Assert.Equal(2, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_UserGroup WHERE GroupCode LIKE 'ADMA59%'")));
                Assert.Equal("9$记录不存在或已经删除", admin.PostForm(Handler + "?action=del", new Dictionary<string, string> { ["GroupCode"] = "ADMA5Z" }).Body);
            }
        }

        [Fact]
        public void CacheServiceDropsAUserFromTheLoginCache()
        {
            using (var user = LoggedIn("100003"))
            {
                Assert.Contains("李四", user.Get("/Default.aspx").Body);
                site.Execute("UPDATE ZZ_Person SET PersonName=N'李四光' WHERE UserID=100003");
                Assert.DoesNotContain("李四光", user.Get("/Default.aspx").Body);
                Assert.Equal(HttpStatusCode.OK, user.PostForm("/Ws/CacheApi.asmx/RemoveUser", new Dictionary<string, string> { ["userID"] = "100003" }).Status);
                Assert.Contains("李四光", user.Get("/Default.aspx").Body);
                site.Execute("UPDATE ZZ_Person SET PersonName=N'李四' WHERE UserID=100003");
                user.PostForm("/Ws/CacheApi.asmx/RemoveUser", new Dictionary<string, string> { ["userID"] = "100003" });
            }
        }

        /// <summary> 页面对编码的加密（Tools.Encode：DES，密钥为前缀 + 用户号的前 8 位，密文为十六进制），如组权限页面给出的那样 </summary>
        static string Encode(string text, string prefix, string userID)
        {
            byte[] key = System.Text.Encoding.UTF8.GetBytes((prefix + userID + "00000000").Substring(0, 8));
            using (var des = System.Security.Cryptography.DES.Create())
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
                return Convert.ToHexString(des.CreateEncryptor(key, key).TransformFinalBlock(data, 0, data.Length));
            }
        }

        [Fact]
        public void GroupPurviewIsSavedAndItsClassXmlUpdated()
        {
            AddGroupRow("ADMA5A", "ADM", "权限测试组");
            using (var admin = LoggedIn("100001"))
            {
                var save = new Dictionary<string, string>
                {
                    ["groupCode"] = Encode("ADMA5A", "gum", "100001"),
                    ["newMenuList"] = Encode("EAFSYSNTC", "gume", "100001"),
                    ["newFuncList"] = Encode("EAFSYSNTCADM", "gume", "100001"),
                };
                Assert.StartsWith("设置已成功保存于", admin.PostForm(Handler + "?action=saveGroupPurview", save).Body);
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_GroupMenuPurview WHERE GroupCode='ADMA5A' AND MenuCode='EAFSYSNTC'")));

                var xml = new Dictionary<string, string>
                {
                    ["groupCode"] = save["groupCode"],
                    ["functionCode"] = save["newFuncList"],
                    ["classXml"] = "<Classes><Class Type=\"SubSystems\"><Item>EAF</Item></Class></Classes>",
                };
                Assert.StartsWith("设置已成功保存于", admin.PostForm(Handler + "?action=UpdateFunctionClassXml", xml).Body);
                Assert.Equal(xml["classXml"], site.Scalar("SELECT ClassXml FROM EA_GroupFunctionPurview WHERE GroupCode='ADMA5A' AND FunctionCode='EAFSYSNTCADM'"));

                save = new Dictionary<string, string> { ["groupCode"] = save["groupCode"], ["delMenuList"] = save["newMenuList"], ["delFuncList"] = save["newFuncList"] };
                Assert.StartsWith("设置已成功保存于", admin.PostForm(Handler + "?action=saveGroupPurview", save).Body);
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_GroupMenuPurview WHERE GroupCode='ADMA5A'")
                    ) + Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM EA_GroupFunctionPurview WHERE GroupCode='ADMA5A'")));
            }
        }
    }
}
