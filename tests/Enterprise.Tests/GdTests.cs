using System.Collections.Generic;
using System.Net;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 工单（gd）：用户查找、登记、工程师自接单、报单、地区选择，以及其处理与基础资料
    /// </summary>
    [Collection("site")]
    public class GdTests
    {
        readonly Site site;

        public GdTests(Site site)
        {
            this.site = site;
        }

        Browser Admin()
        {
            var browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login("100001", "123456"));
            return browser;
        }

        /// <summary>
        /// 登记页的表单字段：新用户 name/phone 的一台挂机维修单（工单号由页面的 getvno 取得）
        /// </summary>
        static Dictionary<string, string> RegForm(string name, string phone, string wo)
        {
            return new Dictionary<string, string>
            {
                ["用户ID"] = "", ["IsOldUser"] = "", ["姓名"] = name, ["电话1"] = phone, ["省"] = "11", ["市"] = "1101",
                ["区县"] = "110101", ["乡镇"] = "11010101", ["村"] = "", ["住址"] = "东华路 9 号", ["交通距离"] = "3",
                ["电器ID"] = "", ["电器类别"] = "1", ["电器名称"] = "11", ["电器品牌"] = "1", ["ModelID"] = "", ["ModelName"] = "KFR-35GW",
                ["购买日期"] = "2026-01-05", ["购买商场"] = "1", ["台数"] = "", ["工程审批号"] = "",
                ["工单类别"] = "1", ["工单号"] = wo, ["保修类型"] = "0", ["服务类别"] = "2", ["服务方式"] = "1", ["信息来源"] = "1",
                ["系统单号"] = "", ["商场报单号"] = "", ["要求服务时间"] = "2026-12-11 09:00", ["SubID"] = "1", ["反映情况"] = "不制冷",
            };
        }

        /// <summary>
        /// 在 page 上登记一张工单，返回其工单号
        /// </summary>
        string Register(Browser browser, string page, string name, string phone)
        {
            string wo = browser.Get(page + "?act=getvno&dqtypeid=1").Body;
            Assert.StartsWith("WX", wo);
            Assert.Equal("", browser.PostForm(page + "?act=submit", RegForm(name, phone, wo)).Body);
            return (string)site.Scalar("SELECT 工单号 FROM SGD_工单信息 WHERE 用户=(SELECT ID FROM SBI_用户信息 WHERE 电话1='" + phone + "')");
        }

        [Fact]
        public void CustomerIsLookedUpByPhoneOrName()
        {
            site.Execute("INSERT INTO SBI_用户信息(ID,姓名,电话1,电话2,CorpID) VALUES(209000001,'查找测试','13911110001','13911110002',2)");
            using (var browser = Admin())
            {
                Assert.Equal("209000001", browser.Get("/gd/regentrance.aspx?act=getuser&phone=13911110002").Body);
                Assert.Equal("209000001", browser.Get("/gds/regentrance.aspx?act=getuser&name=查找测试").Body);
                Assert.Equal("", browser.Get("/gd/regentrance.aspx?act=getuser&phone=13911119999").Body);
                Assert.Contains("13911110001", browser.Get("/gd/reg.aspx?userid=209000001&phone=13911110001").Body);
            }
        }

        [Fact]
        public void OrderIsRegisteredWithCustomerAndAppliance()
        {
            using (var browser = Admin())
            {
                string page = browser.Get("/gd/reg.aspx").Body;
                Assert.Contains("东城区", page);
                Assert.Contains("示例电器商场", page);
                Assert.Equal("11010101,东华街道,3.00;11010102,景山街道,5.00", browser.Get("/gd/reg.aspx?act=gettown&countyid=110101").Body);
                Assert.Equal("1,格力;2,美的", browser.Get("/gd/reg.aspx?act=getdqbrand&dqnameid=11").Body);
                Assert.Equal("1,东城网点", browser.Get("/gd/reg.aspx?act=getSubID&brand=1").Body);

                string wo = Register(browser, "/gd/reg.aspx", "登记测试", "13922220001");
                var order = site.Query("SELECT 工单状态,SubID,接单人编号,用户机器,预约上门时间 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").Rows[0];
                Assert.Equal(0, order["工单状态"]);
                Assert.Equal(1, order["SubID"]);
                Assert.Equal(100001L, order["接单人编号"]);
                Assert.Equal(1, site.Scalar("SELECT 电器型号 FROM SBI_用户电器信息 WHERE ID=" + order["用户机器"]));
                Assert.Equal("登记测试", site.Scalar("SELECT 姓名 FROM SBI_用户信息 WHERE 电话1='13922220001'"));
            }
        }

        [Fact]
        public void EngineerRegistersAndIsDispatchedAtOnce()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gds/reg.aspx", "自接单测试", "13922220002");
                var order = site.Query("SELECT 工单状态,工程师编号,派单人编号 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").Rows[0];
                Assert.Equal(5, order["工单状态"]);
                Assert.Equal(100001L, order["工程师编号"]);
                Assert.Equal(1, site.Scalar("SELECT COUNT(*) FROM SGD_工单派工 WHERE 工单号='" + wo + "' AND 工程师编号=100001 AND 单号 LIKE 'PG%'"));
            }
        }

        [Fact]
        public void OrderIsDeclaredWithTheCustomersArea()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gd/reg.aspx", "报单测试", "13922220003");
                string user = site.Scalar("SELECT 用户 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").ToString();
                string page = browser.Get("/gd/gddeclaration.aspx?gid=" + wo).Body;
                Assert.Equal("报单测试", Browser.Hidden(page, "用户姓名"));
                Assert.Equal("格力挂机", Browser.Hidden(page, "电器名称"));
                Assert.Equal("", browser.PostForm("/gd/gddeclaration.aspx?act=submit", new Dictionary<string, string>
                {
                    ["工单号"] = wo, ["用户"] = user, ["IsOldUser"] = "0", ["报单区县"] = "110101", ["报单乡镇"] = "11010102", ["报单村"] = "", ["报单距离"] = "5", ["SubID"] = "1",
                }).Body);
                Assert.Equal(1, site.Scalar("SELECT 是否报单 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
                Assert.Equal(11010102, site.Scalar("SELECT 报单乡镇 FROM SBI_用户信息 WHERE ID=" + user));
            }
        }

        [Fact]
        public void RegistrationWithoutOrderNumberIsRefusedAndLeavesNothing()
        {
            using (var browser = Admin())
            {
                var form = RegForm("缺工单号", "13922220004", "");
                string reply = browser.PostForm("/gd/reg.aspx?act=submit", form).Body;
                Assert.NotEqual("", reply);
                Assert.Equal(0, site.Scalar("SELECT COUNT(*) FROM SBI_用户信息 WHERE 电话1='13922220004'"));
            }
        }

        [Fact]
        public void AreaPickersShowTheUnitsDistrictsAndTowns()
        {
            using (var browser = Admin())
            {
                Assert.Contains("this.nodes['1_110102']=\\\"text:西城区", browser.Get("/sys/selectcounty.aspx").Body);
                Assert.Contains("xx11010201']=\\\"text:西长安街道", browser.Get("/sys/selecttown.aspx?districtids=110101,110102").Body);
                string area = browser.Get("/baseinfo/serviceareaselect.aspx").Body;
                Assert.Contains("d110102_t11010201", area);
                Assert.Contains("d110101_t11010101", area);
            }
        }
    }
}
