using System.Collections.Generic;
using System.Net;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 组织与单位、单位设置：部门树、单位信息、注册单位、单位的角色与个性化功能、期初建账、四个设置页
    /// </summary>
    [Collection("site")]
    public class OrganTests
    {
        readonly Site site;

        public OrganTests(Site site)
        {
            this.site = site;
        }

        static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        static string Login(Browser browser, string user)
        {
            string reply = browser.Login(user, "123456");
            Assert.StartsWith("1$", reply);
            return reply;
        }

        /// <summary>注册页的回发：单位编号取页面给出的下一个编号（或 corpID）</summary>
        static Reply Register(Browser browser, string unitName, string userName, string corpID = null)
        {
            string proposed = Browser.Hidden(browser.Get("/admin/registeruser.aspx").Body, "CorpID");
            return browser.PostBack("/admin/registeruser.aspx", Form("CorpID", corpID ?? proposed, "UnitName", unitName, "UserName", userName,
                "Password", "pass10", "Province", "1", "City", "101", "County", "10101", "ParentUnit", "", "DNServer", "",
                "hRoles", "ADMWDA,ADMYJA", "hGXHs", "", "Button1", "注册"));
        }

        [Fact]
        public void DepartmentIsAddedMovedAndDescribedInTheTree()
        {
            using (var admin = site.NewBrowser())
            {
                Login(admin, "100001");
                string first = admin.Get("/Organ/DeptAdmin.aspx?action=EditTreeViewAction&subaction=add&Name=" + WebUtility.UrlEncode("研发部") + "&ParentID=1&Layer=1").Body;
                string second = admin.Get("/Organ/DeptAdmin.aspx?action=EditTreeViewAction&subaction=add&Name=" + WebUtility.UrlEncode("测试组") + "&ParentID=1&Layer=1").Body;
                Assert.Equal("1", admin.Get("/Organ/DeptAdmin.aspx?action=EditTreeViewAction&subaction=moveto&SrcID=" + second + "&DesID=" + first).Body);
                Assert.Equal(first, site.Scalar("SELECT pid FROM ZZ_Dept WHERE id=" + second).ToString());
                Assert.Equal(2, System.Convert.ToInt32(site.Scalar("SELECT CorpID FROM ZZ_Dept WHERE id=" + second)));

                Assert.Equal("", admin.PostForm("/Organ/DeptAdmin.aspx?action=SaveDeptInfo&classid=" + second, Form("name", "测试组", "fullname", "研发部测试组",
                    "layer", "2", "islast", "1", "IsAlone", "0", "phone", "021-1", "fax", "", "addr", "", "bmzg", "系统管理员", "bmzg_ids", "100001",
                    "sjzgld", "", "sjzgld_ids", "", "sjfgld", "", "sjfgld_ids", "", "bmzn", "测试")).Body);
                Assert.Contains("\"电话\":\"021-1\"", admin.Get("/Organ/DeptAdmin.aspx?action=GetDeptInfo&classid=" + second).Body);
                Assert.Contains("this.nodes['" + first + "_" + second + "']", admin.Get("/Organ/DeptAdmin.aspx").Body);
            }
        }

        [Fact]
        public void UnitIsRegisteredWithItsAdministratorWhoLogsInOncePurchased()
        {
            using (var admin = site.NewBrowser())
            using (var newcomer = site.NewBrowser())
            {
                Login(admin, "100001");
                Assert.Contains("注册成功", Register(admin, "注册测试单位", "reg10admin").Body);
                var unit = site.Query("SELECT ID,AdminID,City,County,IsOA FROM ZZ_Unit WHERE Name='注册测试单位'").Rows[0];
                Assert.Equal(101, System.Convert.ToInt32(unit["City"]));
                Assert.Equal(0, System.Convert.ToInt32(unit["IsOA"]));
                Assert.Equal(unit["AdminID"].ToString(), site.Scalar("SELECT userid FROM EAE_User WHERE username='reg10admin'").ToString());
                Assert.Equal(2L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_UserGroupUser WHERE UserID=" + unit["AdminID"] + " AND GroupCode IN ('ADMWDA','ADMYJA')")));

                // 新单位未购买：管理员的账号密码正确，登录仍被购买检查拒绝；购买开通后可以登录
                Assert.Contains("购买使用已到期", newcomer.Login("reg10admin", "pass10"));
                site.Execute("UPDATE ZZ_Unit SET IsOA=1 WHERE ID=" + unit["ID"]);
                Assert.StartsWith("1$", newcomer.Login("reg10admin", "pass10"));
            }
        }

        [Fact]
        public void UnitInformationIsEditedAndViewed()
        {
            using (var browser = site.NewBrowser())
            {
                Login(browser, "100003");
                Assert.Contains("保存成功", browser.PostBack("/Organ/unit.aspx", Form("Name", "示例科技第二分公司", "Tel", "021-10", "Fax", "021-11",
                    "Province", "1", "City", "101", "County", "10102", "Addr", "示例路 10 号", "PostCode", "200010", "WebSite", "", "Email", "u3@example.com",
                    "KaiHuHang", "示例银行", "KaiHuMing", "第二分公司", "BankAccount", "6222", "CheckHeader", "", "Logo", "", "OrganChart", "/chart.png",
                    "Intro", "单位简介", "LeaderID", "100003", "Leader", "李四", "btnSave", "保存")).Body);
                var unit = site.Query("SELECT Tel,City,County,LeaderID,Intro FROM ZZ_Unit WHERE ID=3").Rows[0];
                Assert.Equal("021-10", unit["Tel"]);
                Assert.Equal(10102, System.Convert.ToInt32(unit["County"]));
                Assert.Equal(100003L, System.Convert.ToInt64(unit["LeaderID"]));

                string view = browser.Get("/Organ/UnitInfo.aspx").Body;
                Assert.Contains("示例银行", view);
                Assert.Contains("单位简介", view);
                Assert.Contains("href=\"/chart.png\"", view);
            }
        }

        [Fact]
        public void RolesAndSpecialFunctionsAreGrantedToAUnit()
        {
            // 本测试的单位 61 及其管理员；种子中的维护账号 999999（只有它能授予个性化功能）
            site.Execute("INSERT INTO ZZ_Unit(ID,PID,Name,AdminID,IsOA,CorpType) VALUES(61,0,'授权测试单位',106101,1,1)");
            site.Execute("INSERT INTO ZZ_Person(UserID,CorpID,PersonName,PersonCode,JobState,IsAdmin) VALUES(106101,61,'单位管理员','grant10admin',1,1)");
            using (var browser = site.NewBrowser())
            {
                Login(browser, "999999");
                Assert.Equal("", browser.PostForm("/admin/setcorpsforarole.aspx?act=save", Form("rc", "ADMYJA", "oldCorpids", "", "newCorpids", "61")).Body);
                Assert.Equal(1L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_UserGroupUser WHERE GroupCode='ADMYJA' AND UserID=106101")));

                string page = browser.Get("/admin/setpurviewforacorp.aspx?id=61").Body;
                Assert.Contains("cb2_ZXT", page);
                Assert.Contains("value=\"ADMYJA\" checked", page);
                Assert.Contains("操作成功", browser.PostBack("/admin/setpurviewforacorp.aspx?id=61", Form("hRoles", "ADMWDA", "hGXHs", "ZXT,JXC", "hUserID", "106101", "btnConfirm", "确定")).Body);
                Assert.Equal("ZXT,JXC", site.Scalar("SELECT Belong FROM ZZ_Unit WHERE ID=61"));
                Assert.Equal("ADMWDA", site.Scalar("SELECT GroupCode FROM EA_UserGroupUser WHERE UserID=106101"));
                Assert.Contains("61", browser.Get("/admin/setcorpsforarole.aspx?rc=ADMWDA").Body.Split("oldCorpids = \"")[1].Split('"')[0].Split(';'));
            }
        }

        [Fact]
        public void SettingsPagesAreSavedAndReadBack()
        {
            using (var browser = site.NewBrowser())
            {
                Login(browser, "100003");
                Assert.Equal("", browser.PostForm("/zxtd/functionset.aspx?act=save", Form("ZXT_EnableTichen", "1", "ZXT_TiChenPriceType", "3", "ZXT_TiChenProportion", "0.05", "Other", "x")).Body);
                Assert.Equal("", browser.PostForm("/oa/functionset.aspx?act=save", Form("SMS_Enabled", "1", "SMS_CatFrom", "3", "SMS_PortNO", "COM3", "SMS_NexmoKey", "key10&secret10")).Body);
                Assert.Equal("", browser.PostForm("/admin/functionset.aspx?act=save", Form("SYS_ServiceDistrictID", "10101,10102", "GD_ReVisitOpeningWords", "您好", "CW_DirectlyReceive", "1")).Body);
                Assert.Equal("", browser.PostForm("/inv/functionset.aspx?act=save", Form("JXC_ProductTaxRate", "0.17", "JXC_StockByPatch", "1")).Body);

                Assert.Equal("ZXT", site.Scalar("SELECT subs FROM CO_Config WHERE CorpID=3 AND Type=2 AND Name='ZXT_TiChenProportion'"));
                Assert.Null(site.Scalar("SELECT Value FROM CO_Config WHERE CorpID=3 AND Name='Other'"));  // 销售团队设置只存它自己的 6 项
                Assert.Equal("OA", site.Scalar("SELECT subs FROM CO_Config WHERE CorpID=3 AND Name='SMS_NexmoKey'"));
                Assert.Equal("SYS", site.Scalar("SELECT subs FROM CO_Config WHERE CorpID=3 AND Name='GD_ReVisitOpeningWords'"));
                Assert.Equal("JXC", site.Scalar("SELECT subs FROM CO_Config WHERE CorpID=3 AND Name='JXC_ProductTaxRate'"));

                Assert.Contains("value=\"0.05\"", browser.Get("/zxtd/functionset.aspx").Body);
                string oa = browser.Get("/oa/functionset.aspx").Body;
                Assert.Contains("value=\"secret10\"", oa);
                Assert.Matches("txtSMSRemain\"[^>]*value=\"\\d+\"", oa);  // 剩余短信数只能查看
                string sys = browser.Get("/admin/functionset.aspx").Body;
                Assert.Contains("示例区,示例县", sys);
                Assert.Contains(">您好</textarea>", sys);
                Assert.Contains("value=\"0.17\"", browser.Get("/inv/functionset.aspx").Body);
            }
        }

        [Fact]
        public void OpeningBalanceSetupIsClosedAndReopened()
        {
            using (var browser = site.NewBrowser())
            {
                Login(browser, "100003");
                Assert.Contains("建账完毕", browser.PostBack("/bj/openaccount.aspx", Form("OpenAcc", "建账完毕")).Body);
                Assert.Equal("1", site.Scalar("SELECT Value FROM CO_Config WHERE CorpID=3 AND Name='IsAccountOpen'"));
                Assert.Contains("期初状态", browser.PostBack("/bj/openaccount.aspx", Form("CloseAcc", "恢复期初")).Body);
                Assert.Equal("0", site.Scalar("SELECT Value FROM CO_Config WHERE CorpID=3 AND Name='IsAccountOpen'"));
            }
        }

        [Fact]
        public void RegistrationRefusesADuplicateAccountOrUnit()
        {
            using (var admin = site.NewBrowser())
            {
                Login(admin, "100001");
                Assert.Contains("管理员账号 已存在", Register(admin, "重复账号单位", "admin").Body);
                Assert.Contains("公司编号 已存在", Register(admin, "重复编号单位", "dup10admin", "2").Body);
                Assert.Equal(0L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM ZZ_Unit WHERE Name IN ('重复账号单位','重复编号单位')")));
                Assert.Null(site.Scalar("SELECT userid FROM EAE_User WHERE username='dup10admin'"));
            }
        }

        [Fact]
        public void RegistrationRefusesAnEmptyUnitName()
        {
            using (var admin = site.NewBrowser())
            {
                Login(admin, "100001");
                Assert.Contains("注册失败", Register(admin, "", "empty10admin").Body);
                Assert.Null(site.Scalar("SELECT UserID FROM ZZ_Person WHERE PersonCode='empty10admin'"));
            }
        }

        [Fact]
        public void UserWithoutTheAdminPurviewCannotRegisterAUnit()
        {
            using (var user = site.NewBrowser())
            {
                Login(user, "100002");
                Assert.Contains("您没有访问该页面的权限", user.Get("/admin/registeruser.aspx").Body);
                Reply post = user.PostForm("/admin/registeruser.aspx", Form("CorpID", "70", "UnitName", "越权单位", "UserName", "nope10", "Password", "x", "Button1", "注册"));
                Assert.Contains("您没有访问该页面的权限", post.Body);
                Assert.Null(site.Scalar("SELECT ID FROM ZZ_Unit WHERE ID=70"));
            }
        }
    }
}
