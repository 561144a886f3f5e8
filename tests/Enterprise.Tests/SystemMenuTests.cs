using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 系统菜单管理：菜单、末级菜单与功能的增改删（/Handler/SystemMenu/Handler.ashx 与各页），系统选择，系统根地址。
    /// 每个测试用自己的系统编码（T7?），互不依赖。
    /// </summary>
    [Collection("site")]
    public class SystemMenuTests
    {
        const string HandlerUrl = "/Handler/SystemMenu/Handler.ashx?action=";
        readonly Site site;

        public SystemMenuTests(Site site)
        {
            this.site = site;
        }

        static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        static string Query(params string[] pairs)
        {
            var parts = new List<string>();
            for (int i = 0; i < pairs.Length; i += 2) parts.Add(pairs[i] + "=" + System.Uri.EscapeDataString(pairs[i + 1]));
            return "&" + string.Join("&", parts);
        }

        /// <summary>页面脚本中 var name = '...' 的值（页面为处理程序加密好的编码）</summary>
        static string ScriptVar(string html, string name)
        {
            Match m = Regex.Match(html, "var " + name + " = '([^']*)'");
            Assert.True(m.Success, "no var " + name + " in\n" + html);
            return Regex.Unescape(m.Groups[1].Value);
        }

        /// <summary>
        /// 以管理员 100001 登录后执行 body；之后删去系统 system 下的全部菜单与功能（工作台的系统列表不留下测试的系统）
        /// </summary>
        void AsAdmin(string system, System.Action<Browser> body)
        {
            try
            {
                using (Browser admin = site.NewBrowser())
                {
                    Assert.StartsWith("1$", admin.Login("100001", "123456"));
                    body(admin);
                }
            }
            finally
            {
                site.Execute("DELETE FROM EA_SystemFunction WHERE MenuCode LIKE '" + system + "%'");
                site.Execute("DELETE FROM EA_SystemMenu WHERE MenuCode LIKE '" + system + "%'");
            }
        }

        /// <summary>像 addmenu.aspx 的保存按钮一样添加菜单（parentCode 为空时添加系统）</summary>
        static string AddMenu(Browser b, string parentCode, string code, string name, string type = "0")
        {
            string page = b.Get("/SystemMenu/addmenu.aspx" + (parentCode == "" ? "" : "?ParentCode=" + parentCode)).Body;
            return b.PostForm(HandlerUrl + "add" + Query("MenuCode", code, "ParentCode", ScriptVar(page, "parentCode"), "MenuName", name,
                "MenuTip", name, "LinkUrl", "", "OrderNum", "1", "type", type, "CanDel", "1", "Deving", "0"), Form()).Body;
        }

        /// <summary>像 addlastmenu.aspx 的保存按钮一样添加末级菜单</summary>
        static string AddLastMenu(Browser b, string parentCode, string code, string name, string type, string linkUrl = "/mydesk.aspx")
        {
            string page = b.Get("/SystemMenu/addlastmenu.aspx?ParentCode=" + parentCode).Body;
            return b.PostForm(HandlerUrl + "addLastMenu" + Query("MenuCode", code, "ParentCode", ScriptVar(page, "parentCode"), "MenuName", name,
                "MenuTip", name, "LinkUrl", linkUrl, "OrderNum", "1", "type", type, "CanDel", "1", "IsOpen", "1", "CanAgent", "0", "Deving", "0", "RelateCode", ""), Form()).Body;
        }

        /// <summary>像 Functions.aspx 的保存按钮一样添加功能</summary>
        static string AddFunction(Browser b, string menuCode, string code, string name)
        {
            string page = b.Get("/SystemMenu/Functions.aspx?menuCode=" + menuCode).Body;
            return b.PostForm(HandlerUrl + "addFunction" + Query("FunctionCode", code, "ParentCode", ScriptVar(page, "menuCode"), "FunctionName", name,
                "FunctionTip", name, "zone", "SubSystems", "OrderNum", "1"), Form()).Body;
        }

        static string Workbench(Browser b, string system)
        {
            return b.PostForm("/Handler/Default.ashx?action=Createmenu&Systemid=" + system, Form("menuType", "0")).Body;
        }

        [Fact]
        public void AddedMenusShowOnTheWorkbenchAndTheMenuList()
        {
            AsAdmin("T7A", admin =>
            {
                Assert.Equal("操作成功", AddMenu(admin, "", "T7A", "测试系统A"));
                Assert.Equal("操作成功", AddMenu(admin, "T7A", "MNU", "测试菜单A"));
                Assert.Equal("操作成功", AddLastMenu(admin, "T7AMNU", "L01", "测试末级A", "0"));
                Assert.Equal("T7A", site.Scalar("SELECT ParentCode FROM EA_SystemMenu WHERE MenuCode='T7AMNU'"));
                Assert.Equal(1L, System.Convert.ToInt64(site.Scalar("SELECT IsLastMenu FROM EA_SystemMenu WHERE MenuCode='T7AMNUL01'")));

                string menu = Workbench(admin, "T7A");
                Assert.Contains("menu1T7AMNU", menu);
                Assert.Contains("menuT7AMNUL01", menu);
                Assert.Contains("treeT7AMNUL01", admin.Get("/SystemMenu/ListMenu.aspx").Body);
            });
        }

        [Fact]
        public void ModifiedMenusAreSavedAndShown()
        {
            AsAdmin("T7B", admin =>
            {
                AddMenu(admin, "", "T7B", "测试系统B");
                AddMenu(admin, "T7B", "MNU", "测试菜单B");
                AddLastMenu(admin, "T7BMNU", "L01", "测试末级B", "0");

                string page = admin.Get("/SystemMenu/ModiMenu.aspx?menuCode=T7BMNU").Body;
                Assert.Equal("操作成功", admin.PostForm(HandlerUrl + "modi" + Query("MenuCode", "MNU", "ParentCode", ScriptVar(page, "parentCode"),
                    "id", Browser.Hidden(page, "id"), "MenuName", "改过的菜单", "MenuTip", "t", "LinkUrl", "", "OrderNum", "2", "type", "0", "CanDel", "1", "Deving", "0"), Form()).Body);
                Assert.Equal("改过的菜单", site.Scalar("SELECT MenuName FROM EA_SystemMenu WHERE MenuCode='T7BMNU'"));
                Assert.Contains("value=\"改过的菜单\"", admin.Get("/SystemMenu/ModiMenu.aspx?menuCode=T7BMNU").Body);
                Assert.Contains("改过的菜单", Workbench(admin, "T7B"));

                page = admin.Get("/SystemMenu/modiLastMenu.aspx?menuCode=T7BMNUL01").Body;
                Assert.Equal("操作成功", admin.PostForm(HandlerUrl + "modiLastMenu" + Query("MenuCode", "L01", "ParentCode", ScriptVar(page, "parentCode"),
                    "id", Browser.Hidden(page, "id"), "MenuName", "改过的末级", "MenuTip", "t", "LinkUrl", "/ModifyPwd.aspx", "OrderNum", "2", "type", "0",
                    "CanDel", "1", "IsOpen", "1", "CanAgent", "1", "Deving", "0", "RelateCode", ""), Form()).Body);
                Assert.Equal("/ModifyPwd.aspx", site.Scalar("SELECT LinkUrl FROM EA_SystemMenu WHERE MenuCode='T7BMNUL01'"));
                Assert.Contains("改过的末级", Workbench(admin, "T7B"));
            });
        }

        [Fact]
        public void DeletedMenusLeaveTheWorkbench()
        {
            AsAdmin("T7C", admin =>
            {
                AddMenu(admin, "", "T7C", "测试系统C");
                AddMenu(admin, "T7C", "MNU", "测试菜单C");
                AddLastMenu(admin, "T7CMNU", "L01", "测试末级C", "0");
                Assert.Contains("menuT7CMNUL01", Workbench(admin, "T7C"));

                Assert.Equal("1$删除成功..", admin.PostForm(HandlerUrl + "delLastMenu", Form("MenuCode", "T7CMNUL01")).Body);
                Assert.DoesNotContain("menuT7CMNUL01", Workbench(admin, "T7C"));
                Assert.Equal("1$删除成功..", admin.PostForm(HandlerUrl + "delMenu", Form("MenuCode", "T7CMNU")).Body);
                Assert.Equal("1$删除成功..", admin.PostForm(HandlerUrl + "delMenu", Form("MenuCode", "T7C")).Body);
                Assert.Equal(0L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_SystemMenu WHERE MenuCode LIKE 'T7C%'")));
                Assert.Equal("9$记录不存在或已经删除！", admin.PostForm(HandlerUrl + "delMenu", Form("MenuCode", "T7C")).Body);
            });
        }

        [Fact]
        public void FunctionsAreAddedModifiedAndDeleted()
        {
            AsAdmin("T7D", admin =>
            {
                AddMenu(admin, "", "T7D", "测试系统D");
                AddMenu(admin, "T7D", "MNU", "测试菜单D");
                AddLastMenu(admin, "T7DMNU", "L01", "测试末级D", "0");

                string added = AddFunction(admin, "T7DMNUL01", "ADD", "增加");
                Assert.StartsWith("操作成功_", added);
                string id = added.Substring("操作成功_".Length);
                Assert.Equal("T7DMNUL01ADD", site.Scalar("SELECT FunctionCode FROM EA_SystemFunction WHERE AutoCode=" + id));
                string page = admin.Get("/SystemMenu/Functions.aspx?menuCode=T7DMNUL01").Body;
                Assert.Contains("T7DMNUL01ADD", page);
                Assert.Contains("useDefault('001'", page);

                Assert.Equal("操作成功", admin.PostForm(HandlerUrl + "modiFunction" + Query("FunctionCode", "ADD", "ParentCode", ScriptVar(page, "menuCode"),
                    "FunctionName", "新增", "FunctionTip", "t", "zone", "", "OrderNum", "3", "id", id), Form()).Body);
                Assert.Equal("新增", site.Scalar("SELECT FunctionName FROM EA_SystemFunction WHERE AutoCode=" + id));

                Assert.Equal("0$删除失败！", admin.PostForm(HandlerUrl + "delLastMenu", Form("MenuCode", "T7DMNUL01")).Body);
                Assert.Equal("操作成功", admin.PostForm(HandlerUrl + "delFunction" + Query("id", id, "ParentCode", ScriptVar(page, "menuCode")), Form()).Body);
                Assert.Null(site.Scalar("SELECT FunctionCode FROM EA_SystemFunction WHERE AutoCode=" + id));
            });
        }

        [Fact]
        public void EachModeOfALastMenuShowsAsTheFormSays()
        {
            AsAdmin("T7E", admin =>
            {
                AddMenu(admin, "", "T7E", "测试系统E");
                AddMenu(admin, "T7E", "MNU", "主菜单E", "0");
                AddMenu(admin, "T7E", "HID", "隐藏菜单E", "9");

                string form = admin.Get("/SystemMenu/addlastmenu.aspx?ParentCode=T7EMNU").Body;
                Assert.Matches("id=\"type0\"[^>]*checked=\"checked\"", form);
                Assert.Matches("id=\"type1\"[^>]*disabled=\"disabled\"", form);
                Assert.Matches("id=\"type9\"[^>]*checked=\"checked\"", admin.Get("/SystemMenu/addlastmenu.aspx?ParentCode=T7EHID").Body);

                Assert.Equal("操作成功", AddLastMenu(admin, "T7EMNU", "LM0", "主末级", "0"));
                Assert.Equal("操作成功", AddLastMenu(admin, "T7EMNU", "LM1", "关联末级", "1"));
                Assert.Equal("操作成功", AddLastMenu(admin, "T7EMNU", "LM9", "隐藏末级", "9"));
                Assert.Equal("操作成功", AddLastMenu(admin, "T7EHID", "LM0", "隐藏菜单下", "0"));
                Assert.Equal(0L, System.Convert.ToInt64(site.Scalar("SELECT Type FROM EA_SystemMenu WHERE MenuCode='T7EMNULM1'")));

                string menu = Workbench(admin, "T7E");
                Assert.Contains("menuT7EMNULM0", menu);
                Assert.Contains("menuT7EMNULM1", menu);
                Assert.DoesNotContain("menuT7EMNULM9", menu);
                Assert.DoesNotContain("T7EHID", menu);
            });
        }

        [Fact]
        public void SystemsAreListedAndPicked()
        {
            AsAdmin("T7F", admin =>
            {
                AddMenu(admin, "", "T7F", "测试系统F");
                AddMenu(admin, "T7F", "MNU", "测试菜单F");
                AddLastMenu(admin, "T7FMNU", "L01", "测试末级F", "0");

                string picker = admin.Get("/SystemMenu/selectsystem.aspx?url=/SystemMenu/ListMenu.aspx").Body;
                Assert.Contains("new _t('测试系统F',null,null,null,null,'T7F')", picker);
                Assert.Contains("new _t('企业应用平台',null,null,null,null,'EAF')", picker);
                Assert.Equal("/SystemMenu/ListMenu.aspx", ScriptVar(picker, "url"));

                string list = admin.Get("/SystemMenu/ListMenu.aspx?MenuCode=T7F").Body;
                Assert.Contains("treeT7FMNUL01", list);
                Assert.DoesNotContain("treeEAFSYS", list);
                Assert.Contains("var IsHaveAdminPurview = 1;", list);
            });
        }

        [Fact]
        public void SystemRootsAreListedSavedAndTranslateLinks()
        {
            AsAdmin("T7G", admin =>
            {
                string config = admin.Get("/SystemRootConfig.aspx").Body;
                // 种子中的根随 start.sh 本次的端口
                Assert.Contains("key=\"BIZ\" value=\"" + site.BaseUrl + "\"", config);
                Assert.Contains("url=\"[BIZ]\"", config);
                Assert.Contains("selectSystem('BIZ')", admin.Get("/SystemMenu/systemroot.aspx?obj=LinkUrl").Body);

                string xml = "<roots><root key=\"BIZ\" name=\"业务系统\" url=\"http://127.0.0.1:7777\" /></roots>";
                Assert.Equal("操作成功", admin.PostForm("/Handler/Default.ashx?action=SaveSystemConfig", Form("config", xml)).Body);
                Assert.Equal(xml, site.Scalar("SELECT Value FROM EA_Config WHERE Ip='100001' AND [Key]='SystemRoot'"));

                // 多单位运行（RunType=Mutil）时，单位用户的 <KEY> 按全局的 SystemRoot 配置翻译
                AddMenu(admin, "", "T7G", "测试系统G");
                AddMenu(admin, "T7G", "MNU", "测试菜单G");
                Assert.Equal("操作成功", AddLastMenu(admin, "T7GMNU", "L01", "业务链接", "0", "<BIZ>/oa/x.aspx"));
                Assert.Contains("href=\"" + site.BaseUrl + "/oa/x.aspx\"", Workbench(admin, "T7G"));
                admin.PostForm("/Handler/Default.ashx?action=DeleteSystemConfig", Form("key", "SystemRoot"));
            });
        }

        [Fact]
        public void CodesOfTheWrongLengthOrInUseAreRefused()
        {
            AsAdmin("T7H", admin =>
            {
                Assert.Equal("操作成功", AddMenu(admin, "", "T7H", "测试系统H"));
                Assert.Equal("菜单编号位数必须是3位", AddMenu(admin, "", "T7HH", "长"));
                Assert.Equal("菜单编号已经被使用", AddMenu(admin, "", "T7H", "重复"));
                Assert.Equal("操作成功", AddMenu(admin, "T7H", "MNU", "测试菜单H"));
                Assert.Equal("菜单编号位数必须是3位", AddLastMenu(admin, "T7HMNU", "L1", "短", "0"));
                Assert.Equal("操作成功", AddLastMenu(admin, "T7HMNU", "L01", "测试末级H", "0"));
                Assert.Equal("菜单编号已经被使用", AddLastMenu(admin, "T7HMNU", "L01", "重复", "0"));
                Assert.Equal("在末级菜单里有重复的菜单", AddMenu(admin, "T7HMNU", "L01", "与末级重复"));
                Assert.Equal("功能编号位数必须是3位", AddFunction(admin, "T7HMNUL01", "ADDX", "长"));
                Assert.StartsWith("操作成功_", AddFunction(admin, "T7HMNUL01", "ADD", "增加"));
                Assert.Equal("功能编号已经被使用", AddFunction(admin, "T7HMNUL01", "ADD", "重复"));
                Assert.Equal(1L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_SystemMenu WHERE MenuCode LIKE 'T7H%' AND LEN(MenuCode)=3")));
            });
        }

        [Fact]
        public void MenusWithChildrenOrMarkedUndeletableStay()
        {
            AsAdmin("T7I", admin =>
            {
                AddMenu(admin, "", "T7I", "测试系统I");
                AddMenu(admin, "T7I", "MNU", "测试菜单I");
                Assert.Equal("0$删除失败！", admin.PostForm(HandlerUrl + "delMenu", Form("MenuCode", "T7I")).Body);
                Assert.Equal("0$删除失败！", admin.PostForm(HandlerUrl + "delLastMenu", Form("MenuCode", "EAFSYSLOG")).Body);
                Assert.Equal("0$删除失败！", admin.PostForm(HandlerUrl + "delMenu", Form("MenuCode", "EAFONE")).Body);
                Assert.Equal(2L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_SystemMenu WHERE MenuCode IN ('T7I','EAFONE')")));
                Assert.NotNull(site.Scalar("SELECT MenuCode FROM EA_SystemMenu WHERE MenuCode='EAFSYSLOG'"));
            });
        }

        [Fact]
        public void ClearMenuCacheShowsMenusChangedOutsideThePages()
        {
            AsAdmin("T7J", admin =>
            {
                AddMenu(admin, "", "T7J", "缓存前");
                Assert.Contains("value=\"缓存前\"", admin.Get("/SystemMenu/ModiMenu.aspx?menuCode=T7J").Body);
                site.Execute("UPDATE EA_SystemMenu SET MenuName='缓存后' WHERE MenuCode='T7J'");
                Assert.Contains("value=\"缓存前\"", admin.Get("/SystemMenu/ModiMenu.aspx?menuCode=T7J").Body);
                Assert.Equal(System.Net.HttpStatusCode.OK, admin.PostForm("/Handler/ClearSystemMenu.asmx/ClearMenuCache", Form()).Status);
                Assert.Contains("value=\"缓存后\"", admin.Get("/SystemMenu/ModiMenu.aspx?menuCode=T7J").Body);
            });
        }

        [Fact]
        public void AUserWithoutMenuManagementIsRefused()
        {
            using (var user = site.NewBrowser())
            {
                Assert.StartsWith("1$", user.Login("100002", "123456"));
                Assert.StartsWith("您没有管理菜单的权限", user.PostForm(HandlerUrl + "add" + Query("MenuCode", "T7K", "ParentCode", "", "MenuName", "x", "OrderNum", "1"), Form()).Body);
                Assert.StartsWith("0$您没有删除菜单的权限", user.PostForm(HandlerUrl + "delMenu", Form("MenuCode", "EAFONE")).Body);
                Assert.StartsWith("您没有访问菜单配置的权限", user.Get("/SystemMenu/ListMenu.aspx").Body);
                Assert.StartsWith("您没有增加末级菜单的权限", user.Get("/SystemMenu/addlastmenu.aspx?ParentCode=EAFONE").Body);
                Assert.Null(site.Scalar("SELECT MenuCode FROM EA_SystemMenu WHERE MenuCode='T7K'"));
            }
        }
    }
}
