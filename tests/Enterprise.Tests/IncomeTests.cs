using System.Data;
using System.Net;
using System.Text.Json;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 收入统计与结算：工单结算（/cw/settlewo.aspx）、工程师与信息员月度收入（/cw/gcsincomestats.aspx、/cw/xxyincomestats.aspx），
    /// 业务员业绩结算（HDGrid 表格的 ZXTManager 钩子）、收入计算（/employee/xtsz/incomestats.aspx）、本人收入（/zxtd/ywyselfincomecalculate.aspx）
    /// 与导师奖金规则（/zxtd/leaderbonusrule.aspx）。工程师 120101（接单人 120102）、业务员 1202xx 是这些测试自己的
    /// </summary>
    [Collection("site")]
    public class IncomeTests
    {
        readonly Site site;

        public IncomeTests(Site site)
        {
            this.site = site;
            // 工程师（定额结算类别 7）与兼做信息员的接单人，均在单位 2
            site.Execute(@"IF NOT EXISTS(SELECT 1 FROM SBE_工程师 WHERE UserID=120101)
BEGIN
INSERT INTO ZZ_Person (UserID, CorpID, PersonName) VALUES (120101, 2, N'结算工程师')
INSERT INTO ZZ_Person (UserID, CorpID, PersonName) VALUES (120102, 2, N'结算信息员')
INSERT INTO SBE_工程师 (UserID, CorpID, 工程师, 定额结算类别) VALUES (120101, 2, N'结算工程师', 7)
INSERT INTO SBE_工程师 (UserID, CorpID, 工程师, 定额结算类别) VALUES (120102, 2, N'结算信息员', 7)
INSERT INTO SBI_措施类别金额 (措施类别, 型号尺寸, 结算类别, 结算金额, CorpID) VALUES (99001, NULL, 7, 80, 2)
END");
        }

        Browser Admin()
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login("100001", "123456"));
            return browser;
        }

        /// <summary>已审核通过的工单（交单已收、没有旧件），劳务费 50，审核通过的费用 20 与未审完的费用 30</summary>
        void Order(string gdh, long engineer = 120101, int state = 14, int audited = 1, int handed = 1, string measure = "99000", string auditMeasure = "99000")
        {
            site.Execute($@"INSERT INTO SGD_工单信息 (工单号, CorpID, 工单状态, 审核通过, 工程师编号, 工程师, 接单人编号, 接单人, 劳务费, 措施类别, 审核措施类别, 收费金额, 其他收费金额, 收单状态)
VALUES ('{gdh}', 2, {state}, {audited}, {engineer}, N'结算工程师', 120102, N'结算信息员', 50, {measure}, {auditMeasure}, 100, 10, {handed})
INSERT INTO SGD_工单费用 (ID, 工单号, 费用金额, 费用说明, 状态, CorpID) VALUES ((SELECT ISNULL(MAX(ID),0)+1 FROM SGD_工单费用), '{gdh}', 20, N'路费', 5, 2)
INSERT INTO SGD_工单费用 (ID, 工单号, 费用金额, 费用说明, 状态, CorpID) VALUES ((SELECT ISNULL(MAX(ID),0)+1 FROM SGD_工单费用), '{gdh}', 30, N'待审', 3, 2)");
        }

        static string Text(Reply reply)
        {
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            return reply.Body;
        }

        DataRow Settled(string gdh) => site.Query($"SELECT * FROM SCW_工单结算表 WHERE 工单号='{gdh}'").Rows[0];

        [Fact]
        public void AnOrderIsSettledFromTheSettlePage()
        {
            using Browser browser = Admin();
            Assert.Contains("settleone", Text(browser.Get("/cw/settlewo.aspx")));
            Order("CW12A1");
            Assert.Equal("", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12A1")));
            DataRow row = Settled("CW12A1");
            Assert.Equal(50m, row["工时费"]);
            Assert.Equal(20m, row["费用金额"]);
            Assert.Equal(70m, row["结算金额"]);
            Assert.Equal(110m, row["收费金额"]);
            Assert.Equal(0, row["结算状态"]);
            Assert.Equal(1, row["是否结算工资"]);
            Assert.Equal(120102L, row["信息员编号"]);
            Assert.Equal(16, Convert.ToInt32(site.Scalar("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='CW12A1'")));
        }

        [Fact]
        public void SettlingAnOrderTwiceIsRefusedUnlessAskedAgain()
        {
            using Browser browser = Admin();
            Order("CW12B1");
            Assert.Equal("", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12B1")));
            site.Execute("UPDATE SGD_工单信息 SET 劳务费=60 WHERE 工单号='CW12B1'");
            Assert.Equal("1", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12B1")));
            Assert.Equal(50m, Settled("CW12B1")["工时费"]);
            Assert.Equal("", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12B1&again=1")));
            Assert.Equal(60m, Settled("CW12B1")["工时费"]);
            Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM SCW_工单结算表 WHERE 工单号='CW12B1'")));
        }

        [Fact]
        public void UnauditedOrdersAreNotSettledAndPendingHandInOrOldPartsHoldTheWage()
        {
            using Browser browser = Admin();
            Order("CW12C1", audited: 0);
            Assert.Contains("未审核通过", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12C1")));
            Assert.Null(site.Scalar("SELECT ID FROM SCW_工单结算表 WHERE 工单号='CW12C1'"));
            Assert.Contains("不存在", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12NONE")));

            Order("CW12C2", handed: 0);
            site.Execute("INSERT INTO SGD_维修旧件登记 (ID, 工单号, 旧件, 数量, 旧件去向, CorpID) VALUES ((SELECT ISNULL(MAX(ID),0)+1 FROM SGD_维修旧件登记), 'CW12C2', 1, 1, 0, 2)");
            Assert.Equal("", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12C2")));
            Assert.Equal(3, Settled("CW12C2")["结算状态"]);
            Assert.Equal(0, Settled("CW12C2")["是否结算工资"]);
        }

        [Fact]
        public void AUserWithoutTheMenuCannotSettle()
        {
            using Browser user = site.NewBrowser();
            Assert.StartsWith("1$", user.Login("100002", "123456"));
            Order("CW12H1");
            Assert.Contains("没有访问该页面的权限", Text(user.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12H1")));
            Assert.Null(site.Scalar("SELECT ID FROM SCW_工单结算表 WHERE 工单号='CW12H1'"));
        }

        [Fact]
        public void AnAuditedMeasureTakesItsFixedFeeInsteadOfTheOrdersLabourFee()
        {
            using Browser browser = Admin();
            Order("CW12D1", auditMeasure: "99001");
            Assert.Equal("", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12D1")));
            Assert.Equal(80m, Settled("CW12D1")["工时费"]);
            Assert.Equal(100m, Settled("CW12D1")["结算金额"]);
        }

        [Fact]
        public void AllAuditedOrdersAreSettledAndSettledOnesSettledAgain()
        {
            using Browser browser = Admin();
            Order("CW12E1");
            Order("CW12E2");
            string reply = Text(browser.Get("/cw/settlewo.aspx?act=settleallunsettled"));
            Assert.StartsWith("共结算成功", reply);
            Assert.Equal(16, Convert.ToInt32(site.Scalar("SELECT MIN(工单状态) FROM SGD_工单信息 WHERE 工单号 IN('CW12E1','CW12E2')")));
            site.Execute("UPDATE SGD_工单信息 SET 劳务费=55 WHERE 工单号='CW12E2'");
            Assert.StartsWith("共重新结算成功", Text(browser.Get("/cw/settlewo.aspx?act=settleallunpaid")));
            Assert.Equal(55m, Settled("CW12E2")["工时费"]);
        }

        [Fact]
        public void AnEngineersMonthCountsHisPayableSettledOrdersOnce()
        {
            using Browser browser = Admin();
            Assert.Contains("statsOne", Text(browser.Get("/cw/gcsincomestats.aspx")));
            site.Execute("INSERT INTO ZZ_Person (UserID, CorpID, PersonName) VALUES (120103, 2, N'月度工程师') INSERT INTO SBE_工程师 (UserID, CorpID, 工程师, 定额结算类别) VALUES (120103, 2, N'月度工程师', 7)");
            Order("CW12F1", engineer: 120103);
            Order("CW12F2", engineer: 120103);
            Order("CW12F3", engineer: 120103, handed: 0);
            foreach (string g in new[] { "CW12F1", "CW12F2", "CW12F3" })
                Assert.Equal("", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=" + g)));
            DateTime now = DateTime.Now;
            string stats = $"/cw/gcsincomestats.aspx?act=statsOne&gcsid=120103&ralvoria={Uri.EscapeDataString("月度工程师")}&year={now.Year}&month={now.Month}";
            Assert.Equal("", Text(browser.Get(stats)));
            DataRow row = site.Query($"SELECT * FROM SCW_工程师月度收入统计 WHERE 工程师编号=120103 AND 年度={now.Year} AND 月份={now.Month}").Rows[0];
            Assert.Equal(2, row["工单数"]);
            Assert.Equal(100m, row["工时费"]);
            Assert.Equal(40m, row["费用金额"]);
            Assert.Equal(140m, row["收入合计"]);
            Assert.Equal(18, Convert.ToInt32(site.Scalar("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='CW12F1'")));

            // 已统计的月份要 again 才重做；交单收到后重做把第三张也算进来；计入收入的工单不再重新结算
            Assert.Equal("1", Text(browser.Get(stats)));
            site.Execute("UPDATE SCW_工单结算表 SET 结算状态=0, 是否结算工资=1 WHERE 工单号='CW12F3'");
            Assert.Equal("", Text(browser.Get(stats + "&again=1")));
            Assert.Equal(3, site.Scalar($"SELECT 工单数 FROM SCW_工程师月度收入统计 WHERE 工程师编号=120103 AND 年度={now.Year} AND 月份={now.Month}"));
            Assert.Equal(1, Convert.ToInt32(site.Scalar($"SELECT COUNT(*) FROM SCW_工程师月度收入统计 WHERE 工程师编号=120103")));
            Assert.Contains("已计入", Text(browser.Get("/cw/settlewo.aspx?act=settleone&gdh=CW12F1&again=1")));
        }

        [Fact]
        public void AllEngineersOfLastAndThisMonthAreCountedAndAnEmptyMonthIsZero()
        {
            using Browser browser = Admin();
            int engineers = Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM SBE_工程师 T INNER JOIN ZZ_Person T1 ON T.UserID=T1.UserID WHERE T.CorpID=2"));
            Assert.StartsWith($"共统计成功 {engineers} 个工程师，统计失败 0 个工程师！", Text(browser.Get("/cw/gcsincomestats.aspx?act=statsLastMonthAll")));
            Assert.StartsWith("共统计成功", Text(browser.Get("/cw/gcsincomestats.aspx?act=statsThisMonthAll")));
            DateTime last = DateTime.Now.AddMonths(-1);
            DataRow row = site.Query($"SELECT * FROM SCW_工程师月度收入统计 WHERE 工程师编号=120101 AND 年度={last.Year} AND 月份={last.Month}").Rows[0];
            Assert.Equal(0, row["工单数"]);
            Assert.Equal(0m, row["收入合计"]);
            Assert.Equal(1, Convert.ToInt32(site.Scalar($"SELECT COUNT(*) FROM SCW_工程师月度收入统计 WHERE 工程师编号=120101 AND 年度={DateTime.Now.Year} AND 月份={DateTime.Now.Month}")));
            Assert.Contains("不是本单位的工程师", Text(browser.Get($"/cw/gcsincomestats.aspx?act=statsOne&gcsid=100002&ralvoria=x&year={last.Year}&month={last.Month}")));
        }

        [Fact]
        public void AnInformationOfficerEarnsTheFeeForEachSettledOrderHeTookIn()
        {
            using Browser browser = Admin();
            Assert.Contains("statsOne", Text(browser.Get("/cw/xxyincomestats.aspx")));
            site.Execute("INSERT INTO ZZ_Person (UserID, CorpID, PersonName) VALUES (120104, 2, N'信息员二') INSERT INTO SBE_工程师 (UserID, CorpID, 工程师, 定额结算类别) VALUES (120104, 2, N'信息员二', 7)");
            Order("CW12G1");
            Order("CW12G2");
            site.Execute("UPDATE SGD_工单信息 SET 接单人编号=120104 WHERE 工单号 IN('CW12G1','CW12G2')");
            Assert.StartsWith("共结算成功", Text(browser.Get("/cw/settlewo.aspx?act=settleallunsettled")));
            DateTime now = DateTime.Now;
            Assert.Equal("", Text(browser.Get($"/cw/xxyincomestats.aspx?act=statsOne&xxyid=120104&xxy=x&year={now.Year}&month={now.Month}")));
            DataRow row = site.Query($"SELECT * FROM SCW_信息员月度收入统计 WHERE 信息员编号=120104").Rows[0];
            Assert.Equal(2, row["工单数"]);
            Assert.Equal(5m, row["信息费标准"]);
            Assert.Equal(10m, row["信息费"]);
            Assert.Equal("1", Text(browser.Get($"/cw/xxyincomestats.aspx?act=statsOne&xxyid=120104&xxy=x&year={now.Year}&month={now.Month}")));
            Assert.StartsWith("共统计成功", Text(browser.Get("/cw/xxyincomestats.aspx?act=statsLastMonthAll")));
        }

        /// <summary>菜单 menu 打开的表格页（GridPage：像 grid.js 那样调 HDGrid）</summary>
        GridPage Grid(Browser browser, string menu) => new GridPage(site, browser, menu);

        /// <summary>上月的一张销售单：经手人 seller，金额 amount（商品 120299：团队结算 1，提成比例 0.1）</summary>
        void Sale(string no, long seller, decimal amount)
        {
            string day = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-01");
            string name = seller == 100001 ? "系统管理员" : "业务员" + seller;   // 结算按经手人编号与经手人分组：管理员用种子销售单上的名字
            site.Execute($@"IF NOT EXISTS(SELECT 1 FROM JXCI_商品信息 WHERE ID=120299)
INSERT INTO JXCI_商品信息 (ID, 编号, 名称, 团队结算, 提成比例, 兼职提成, CorpID) VALUES (120299, 'ZXT12', N'提成商品', 1, 0.1, 0.05, 2)
INSERT INTO JXCX_销售订单 (单号, 单据日期, 经手人编号, 经手人, CorpID) VALUES ('{no}', '{day}', {seller}, N'{name}', 2)
INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 单价, 金额, CorpID) VALUES ('{no}', 120299, 1, {amount}, {amount}, 2)");
        }

        [Fact]
        public void TheSeededTeamsSalesAreSettledAndSalesmenIncomeAndLeaderBonusCalculated()
        {
            using Browser browser = Admin();
            // 种子的团队：管理员 100001 领导业务员赵 100121（上月销售 8000）与钱 100122（6000），自己销售 3000；
            // 此外 120202 在赵之下，另一团队 120211（名字带撇号）领导 120212（下级销售差一元不到一万）与上月没有销售的 120213
            site.Execute(@"INSERT INTO ZZ_Person (UserID, CorpID, PersonName, IsSalesman, PUserID) VALUES (120202, 2, N'业务员乙', 1, 100121)
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, IsSalesman, PUserID) VALUES (120211, 2, N'O''Brien', 1, NULL)
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, IsSalesman, PUserID) VALUES (120212, 2, N'业务员丁', 1, 120211)
INSERT INTO ZZ_Person (UserID, CorpID, PersonName, IsSalesman, PUserID) VALUES (120213, 2, N'业务员戊', 1, 120211)");
            Sale("ZXT12-3", 120202, 40000);
            Sale("ZXT12-4", 120211, 1000);
            Sale("ZXT12-5", 120212, 9999);

            // 业绩结算表格的页上操作：结算上月及以前的销售
            Assert.Equal("", Grid(browser, "EAFCWMYWJ").PageAction().GetString());
            DateTime last = DateTime.Now.AddMonths(-1);
            Assert.Equal(2, Convert.ToInt32(site.Scalar("SELECT MIN(结算状态) FROM JXCX_销售订单明细 WHERE 单号 LIKE 'ZXT12-%' OR 单号 LIKE 'XSZXT%'")));
            Assert.Equal(8000m, site.Scalar($"SELECT 团队结算金额 FROM ZXT_业务员业绩结算 WHERE 业务员编号=100121 AND 年度={last.Year} AND 月份={last.Month}"));

            Assert.Contains("CalAll", Text(browser.Get("/employee/xtsz/incomestats.aspx")));
            Assert.Equal("", Text(browser.Get($"/employee/xtsz/incomestats.aspx?action=CalAll&year={last.Year}&month={last.Month}&flag=0")));
            Assert.Equal("O'Brien", site.Scalar($"SELECT 业务员 FROM ZXT_业务员收入统计 WHERE 业务员编号=120211 AND 年度={last.Year} AND 月份={last.Month}"));
            DataTable income = site.Query($"SELECT 业务员编号,下级团队结算金额,提成收入,奖金收入,总收入 FROM ZXT_业务员收入统计 WHERE 年度={last.Year} AND 月份={last.Month} AND 业务员编号 IN(100001,100121,100122,120202,120211,120212) ORDER BY 业务员编号");
            decimal Col(long id, string col) => (decimal)income.Select("业务员编号=" + id)[0][col];
            // 钱：没有下级，提成 6000×10%
            Assert.Equal(600m, Col(100122, "总收入"));
            // 赵：下级 40000 ≥ 10000 一档 2% = 800
            Assert.Equal(800m, Col(100121, "提成收入"));
            Assert.Equal(40000m, Col(100121, "下级团队结算金额"));
            Assert.Equal(800m, Col(100121, "奖金收入"));
            Assert.Equal(1600m, Col(100121, "总收入"));
            // 管理员：下级团队 8000+6000+40000=54000 到 5 万一档 4% = 2160，减去赵的 800
            Assert.Equal(54000m, Col(100001, "下级团队结算金额"));
            Assert.Equal(1360m, Col(100001, "奖金收入"));
            Assert.Equal(300m, Col(100001, "提成收入"));
            // 丙：下级 9999 不到一万，没有奖金
            Assert.Equal(0m, Col(120211, "奖金收入"));
            Assert.Equal(100m, Col(120211, "总收入"));

            // 已计算的不重算；一个人的重算；没有业绩结算的月份
            Assert.Equal("1", Text(browser.Get($"/employee/xtsz/incomestats.aspx?action=CalOne&year={last.Year}&month={last.Month}&userid=120211&flag=0")));
            Assert.Equal("", Text(browser.Get($"/employee/xtsz/incomestats.aspx?action=CalOne&year={last.Year}&month={last.Month}&userid=120211&flag=1")));
            Assert.Equal("-1", Text(browser.Get($"/employee/xtsz/incomestats.aspx?action=CalOne&year={last.Year}&month={last.Month}&userid=100002&flag=1")));
            Assert.Equal("0", Text(browser.Get("/employee/xtsz/incomestats.aspx?action=CalAll&year=2001&month=1&flag=1")));

            // 本人收入：页面打开即是上月的公式，展开链接用 jQuery（npm 包 jquery，页上载入）
            string self = Text(browser.Get("/zxtd/ywyselfincomecalculate.aspx"));
            Assert.Contains("<script src=\"/Lib/Script/jquery.min.js\"></script>", self);
            Assert.StartsWith("/*! jQuery v", Text(browser.Get("/Lib/Script/jquery.min.js")));
            Assert.Contains("您的收入=300+1360", self);
            // 年、月框由页上脚本填为结果所属的上个月，“查询”即查它
            Jint.Engine script = new Jint.Engine().Execute("var boxes = {}; function cwEl(id) { return boxes[id] = boxes[id] || {}; }");
            script.Execute(System.Text.RegularExpressions.Regex.Match(self, "<script>(.*?)</script>", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value);
            Assert.Equal(last.Year + "-" + last.Month, script.Evaluate("boxes.year.value + '-' + boxes.month.value").ToString());
            Assert.Contains("onclick=\"$(this).hide();$(this.nextSibling).show();\">54000</a><a style=\"display:none;\"  onclick=\"$(this).hide();$(this.previousSibling).show();\">(8000+40000) + (6000+0)</a>", self);
            Assert.Contains("对不起", Text(browser.Get("/zxtd/ywyselfincomecalculate.aspx?action=Query&year=2001&month=1")));

            // 我的团队、下级结算与收入记录（ListMethod）
            List<JsonElement> Sub(string menu) => Grid(browser, menu).Rows().Where(r => !r.TryGetProperty("年度", out JsonElement y) || y.GetInt32() == last.Year && r.GetProperty("月份").GetInt32() == last.Month).ToList();
            Assert.Equal("100121,100122,120202", string.Join(",", Sub("EAFCWMTDC").Select(r => r.GetProperty("UserID").ToString())));
            Assert.Equal(3, Sub("EAFCWMXSJ").Count);
            Assert.Equal(800m + 600m + 4000m, Sub("EAFCWMXSR").Sum(r => r.GetProperty("提成收入").GetDecimal()));

            // 取消结算与重新结算（行上操作）
            int ai = Convert.ToInt32(site.Scalar("SELECT AI FROM JXCX_销售订单明细 WHERE 单号='ZXT12-3'"));
            GridPage settle = Grid(browser, "EAFCWMYWJ");
            Assert.Equal("", settle.RowAction(settle.Key(ai)).GetString());
            Assert.Equal(1, Convert.ToInt32(site.Scalar($"SELECT 结算状态 FROM JXCX_销售订单明细 WHERE AI={ai}")));
            object voucher = site.Scalar($"SELECT ID FROM ZXT_业务员业绩结算 WHERE 业务员编号=120202 AND 年度={last.Year} AND 月份={last.Month}");
            GridPage vouchers = Grid(browser, "EAFCWMJSD");
            Assert.True(vouchers.RowAction(vouchers.Key(voucher)).GetBoolean());
            Assert.Null(site.Scalar($"SELECT 结算金额 FROM ZXT_业务员业绩结算 WHERE ID={voucher}"));
        }

        [Fact]
        public void SelectedSalesAreSettledIntoTheMonthAsked()
        {
            using Browser browser = Admin();
            Sale("ZXT26-1", 120221, 300);
            Sale("ZXT26-2", 120221, 500);
            Sale("ZXT26-3", 120221, 700);
            Sale("ZXT26-4", 120222, 900);
            int Line(string no) => Convert.ToInt32(site.Scalar("SELECT AI FROM JXCX_销售订单明细 WHERE 单号='" + no + "'"));
            // 业绩结算表格上选中两个业务员的三条销售明细，“结算选中的销售”问结算月份（0 为本月）：每人一张结算单，各自的明细带各自的单号
            GridPage settle = Grid(browser, "EAFCWMYWJ");
            Assert.Equal("", settle.SelectAction(new[] { settle.Key(Line("ZXT26-1")), settle.Key(Line("ZXT26-4")), settle.Key(Line("ZXT26-2")) }, "0").GetString());
            DateTime now = DateTime.Now;
            DataRow voucher = site.Query($"SELECT ID,结算金额 FROM ZXT_业务员业绩结算 WHERE 业务员编号=120221 AND 年度={now.Year} AND 月份={now.Month}").Rows[0];
            Assert.Equal(800m, voucher["结算金额"]);
            Assert.Equal("ZXT26-1,ZXT26-2", string.Join(",", site.Query($"SELECT 单号 FROM JXCX_销售订单明细 WHERE 结算状态=2 AND 结算单号={voucher["ID"]} ORDER BY 单号").Rows.Cast<DataRow>().Select(r => r[0])));
            object other = site.Scalar($"SELECT ID FROM ZXT_业务员业绩结算 WHERE 业务员编号=120222 AND 年度={now.Year} AND 月份={now.Month} AND 结算金额=900");
            Assert.Equal("ZXT26-4", site.Scalar($"SELECT 单号 FROM JXCX_销售订单明细 WHERE 结算单号={other}"));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT 结算状态 FROM JXCX_销售订单明细 WHERE 单号='ZXT26-3'")));
        }

        [Fact]
        public void DeletingAProductSaleOrderDeletesItsLines()
        {
            using Browser browser = Admin();
            site.Execute(@"INSERT INTO ZXT_产品销售单 (单号, 销售日期, 业务员编号, 业务员, CorpID) VALUES ('ZXTD12', GETDATE(), 100001, N'系统管理员', 2)
INSERT INTO ZXT_产品销售单明细 (单号, 商品编号, 数量, 单价, 金额, CorpID) VALUES ('ZXTD12', 1, 1, 5, 5, 2)");
            GridPage orders = Grid(browser, "EAFCWMCPX");
            Assert.True(orders.Delete(orders.Key("ZXTD12")));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM ZXT_产品销售单明细 WHERE 单号='ZXTD12'")));
            Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM ZXT_产品销售单 WHERE 单号='ZXTD12'")));
        }

        [Fact]
        public void TheLeaderBonusRuleIsShownWithItsWorkedExamples()
        {
            using Browser browser = Admin();
            string page = Text(browser.Get("/zxtd/leaderbonusrule.aspx"));
            Assert.Contains("<td>2%</td>", page);
            Assert.Contains("3*10000=30000元", page);
            // 一：3 个下级各销售 10000，团队 30000 在一万档（2%）：10000*10%+30000*2%=1000+600=1600 元
            Assert.Contains("=1000+600=1600元", page);
        }
    }
}
