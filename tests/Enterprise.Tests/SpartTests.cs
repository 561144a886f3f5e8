using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// HDGrid 业务钩子：备件仓库与工程师库存（CALDATO.BIZ.Lib.AI_Spart / AI_RALVORIA）。
    /// 经菜单打开表格页，像 grid.js 那样按表格配置调 HDGrid 的 ajaxpro 方法；单据的明细行在明细表格里新增
    /// </summary>
    [Collection("site")]
    public class SpartTests
    {
        const string Now = "2026-12-10 10:00:00";
        readonly Site site;

        public SpartTests(Site site)
        {
            this.site = site;
        }

        GridPage Open(Browser browser, string fc) => new GridPage(site, browser, fc);

        Browser LogIn(string user)
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            return browser;
        }

        /// <summary>在明细表格 fc 里新增一行明细</summary>
        void AddItem(Browser browser, string fc, object values) => Assert.Equal("1", Open(browser, fc).Add(values));

        /// <summary>出库明细加上一行（数量 2）再在表格上删去：保存出库单时它不再出库</summary>
        void DeletedItem(Browser browser, string no, object values)
        {
            AddItem(browser, "BJ_OutDetail", values);
            GridPage detail = Open(browser, "BJ_OutDetail");
            Assert.True(detail.Delete(detail.Key(Int("SELECT AI FROM SBJ_出库单明细 WHERE 数量=2 AND 单号='" + no + "'"))));
        }

        int Int(string sql) => Convert.ToInt32(site.Scalar(sql));
        decimal Dec(string sql) => Convert.ToDecimal(site.Scalar(sql));
        static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>一个新工程师（押金、信用额度），返回编号</summary>
        long Engineer(decimal deposit, decimal credit)
        {
            long id = 170000 + Random.Shared.Next(10000);
            site.Execute($"INSERT INTO SBE_工程师 (UserID, CorpID, 工程师, 工程师类别, 押金余额, 临时额度, 备件领用信用额度) VALUES ({id}, 2, N'工程师{id}', '2', {deposit}, 0, {credit})");
            return id;
        }

        [Fact]
        public void ServiceNoteOutMovesStockToTheEngineerAndDeleteGivesItBack()
        {
            long eng = Engineer(0, 0);
            using Browser admin = LogIn("100001");
            GridPage g = Open(admin, "BJ_ServiceNodeOut");
            int before = Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701");
            Assert.Equal("1", g.Add(new { 服务单 = "1701", 数量 = "5", 起始编号 = "A001", 结尾编号 = "A005", 工程师编号 = eng.ToString(), 工程师 = "王工", 出库时间 = Now }));
            Assert.Equal(before - 5, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.Equal(5, Int("SELECT 库存数量 FROM SCK_服务单工程师库存 WHERE 服务单=1701 AND 工程师编号=" + eng));
            JsonElement row = g.Row("工程师编号", eng);
            Assert.True(g.Modify(row, new { 数量 = "3" }));
            Assert.Equal(before - 3, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_服务单工程师库存 WHERE 服务单=1701 AND 工程师编号=" + eng));
            Assert.True(g.Delete(row));
            Assert.Equal(before, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.Equal(0, Int("SELECT 库存数量 FROM SCK_服务单工程师库存 WHERE 服务单=1701 AND 工程师编号=" + eng));
        }

        [Fact]
        public void DirectBuyInAddsABatchAndThePartStock()
        {
            string no = Unique("BKRK");
            using Browser admin = LogIn("100001");
            site.Execute("INSERT INTO SBJ_备件订购单 (单号, 订购类型, 执行情况, CorpID) VALUES ('" + no + "D', 1, 0, 2)");
            site.Execute("INSERT INTO SBJ_备件订购单明细 (单号, 备件, 数量, 单价, 已入库数量, 执行情况, CorpID) VALUES ('" + no + "D', 1702, 10, 40, 0, 0, 2)");
            // 按单号归单的入库单：明细与单据填同一个单号
            AddItem(admin, "BJ_InDetail", new { 单号 = no, 业务单号 = no + "D", 备件 = "1702", 数量 = "4", 单价 = "40", 库位 = "2" });
            int before = Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702");
            Assert.Equal("1", Open(admin, "BJ_BuyOrderIn").Add(new { 单号 = no, 仓库 = "1", 直接入库 = "1", 入库人 = "系统管理员", 入库时间 = Now }));
            Assert.Equal(4, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1702 AND 备件批次='" + no + "'"));
            Assert.Equal(before + 4, Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702"));
            Assert.Equal(1, Int("SELECT 入库状态 FROM SBJ_入库单 WHERE 单号='" + no + "'"));
            // 订购 10 入库 4：明细与订购单都是“部分入库”；没填工单号的明细存为 NULL，按“工单号 IS NULL”找到订购明细
            Assert.Equal(2, Int("SELECT 执行情况 FROM SBJ_备件订购单明细 WHERE 单号='" + no + "D'"));
            Assert.Equal(2, Int("SELECT 执行情况 FROM SBJ_备件订购单 WHERE 单号='" + no + "D'"));
        }

        [Fact]
        public void PaperApplyOutMovesStockToTheEngineerAndChargesTheDeposit()
        {
            long eng = Engineer(500, 0);
            string no = Unique("LYCK");
            using Browser admin = LogIn("100001");
            int store = Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'");
            AddItem(admin, "BJ_OutDetail", new { 单号 = no, 仓库 = "1", 备件 = "1701", 备件批次 = "B17001", 数量 = "3", 单价 = "30", 金额 = "90" });
            DeletedItem(admin, no, new { 单号 = no, 仓库 = "1", 备件 = "1701", 备件批次 = "B17001", 数量 = "2", 单价 = "30", 金额 = "60" });
            Assert.Equal("1", Open(admin, "BJ_PaperApplyOut").Add(new { 单号 = no, 申请人编号 = eng.ToString(), 申请人 = "王工", 出库金额 = "90", 出库人 = "系统管理员", 出库时间 = Now }));
            Assert.Equal(store - 3, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(410m, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=" + eng));
            Assert.Equal(1, Int("SELECT 出库状态 FROM SBJ_出库单明细 WHERE 单号='" + no + "'"));
        }

        [Fact]
        public void EngineerCreditLimitsTheApplicationUntilATemporaryAmountIsAudited()
        {
            using Browser engineer = LogIn("100171");
            GridPage apply = Open(engineer, "RALVORIA_BKPartsApply");
            decimal deposit = Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171");
            decimal credit = deposit + Dec("SELECT 备件领用信用额度 FROM SBE_工程师 WHERE UserID=100171");
            decimal amount = credit + 100;
            Assert.Equal("1", apply.Add(new { 备件 = "1701", 数量 = "1", 单价 = amount.ToString(), 金额 = amount.ToString() }));
            // 押金 + 信用额度 + 临时额度不够：不提交
            Assert.Equal("对不起，您的配件申请额度不足，请先交纳配件款或申请临时额度！", apply.PageAction().GetString());
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_补库配件申请 WHERE 需求人编号=100171 AND 配件状态=4"));

            Assert.Equal("1", Open(engineer, "RALVORIA_PartTempAmountApply").Add(new { 申请额度 = "150", 申请理由 = "旺季", 申请时间 = Now }));
            Assert.Equal(0m, Dec("SELECT 临时额度 FROM SBE_工程师 WHERE UserID=100171"));
            using (Browser admin = LogIn("100001"))
            {
                GridPage audit = Open(admin, "BJ_PartTempAmountAudit");
                int id = Int("SELECT MAX(ID) FROM SBJ_备件领用临时额度申请 WHERE 工程师编号=100171");
                Assert.True(audit.Modify(audit.Row("ID", id), new { 审核结果 = "1", 审核人 = "系统管理员" }));
            }
            Assert.Equal(150m, Dec("SELECT 临时额度 FROM SBE_工程师 WHERE UserID=100171"));

            Assert.Equal("", apply.PageAction().GetString());
            Assert.StartsWith("SQBK", site.Scalar("SELECT 单号 FROM SBJ_补库配件申请 WHERE 需求人编号=100171 AND 配件状态=4").ToString());
            Assert.Equal(deposit - amount, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171"));
        }

        [Fact]
        public void DepositRefundWaitsForApprovalWithATip()
        {
            using Browser engineer = LogIn("100171");
            string no = Open(engineer, "RALVORIA_PartDeposit").Add(new { 工程师 = "王工", 交退类型 = "2", 押金金额 = "60", 申请时间 = Now });
            Assert.StartsWith("YJJT", no);
            int tip = Int("SELECT TipID FROM CW_工程师领用配件押金 WHERE 单号='" + no + "'");
            Assert.Equal("100001", site.Scalar("SELECT Persons FROM CO_MsgTip WHERE ID=" + tip).ToString());
            Assert.Contains("fc=CW_PartDepositApproval", site.Scalar("SELECT Url FROM CO_MsgTip WHERE ID=" + tip).ToString());
            Assert.Equal(0, Int("SELECT 状态 FROM CW_工程师领用配件押金 WHERE 单号='" + no + "'"));

            using Browser admin = LogIn("100001");
            GridPage approval = Open(admin, "CW_PartDepositApproval");
            Assert.True(approval.Modify(approval.Row("单号", no), new { 审批结果 = "1", 审批意见 = "同意", 状态 = "5", 审批人 = "系统管理员" }));
            Assert.Equal(5, Int("SELECT 状态 FROM CW_工程师领用配件押金 WHERE 单号='" + no + "'"));
            Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tip));
        }

        [Fact]
        public void StockCheckCorrectsTheBalance()
        {
            string batch = Unique("PD");
            site.Execute("INSERT INTO SCK_备件库存状况 (仓库, 备件, 备件批次, 进货单价, 入库数量, 库存数量, CorpID) VALUES (1, 1702, '" + batch + "', 40, 9, 9, 2)");
            using Browser admin = LogIn("100001");
            AddItem(admin, "BJ_NewPartsCheckDetail", new { 仓库 = "1", 备件 = "1702", 备件批次 = batch, 账面库存 = "9", 盘点库存 = "7", 库位 = "3" });
            GridPage g = Open(admin, "BJ_NewPartsStockCheck");
            string no = g.Add(new { 盘点人 = "系统管理员", 盘点时间 = Now, 调整库存 = "1" });
            Assert.StartsWith("XJPD", no);
            Assert.Equal(no, site.Scalar("SELECT 单号 FROM SCK_库存盘点明细 WHERE 备件批次='" + batch + "'").ToString());
            Assert.Equal(7, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'"));
            Assert.Equal(3, Int("SELECT 库位 FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'"));
            Assert.Equal(Int("SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件=1702 AND CorpID=2"), Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702"));
            // 没有未归单的盘点明细：盘点单不保存
            int checks = Int("SELECT COUNT(*) FROM SCK_库存盘点单");
            Assert.Equal("", g.Add(new { 盘点人 = "系统管理员", 调整库存 = "1" }));
            Assert.Equal(checks, Int("SELECT COUNT(*) FROM SCK_库存盘点单"));
        }

        [Fact]
        public void OutPricesAreCalculatedForTheSelectedPartsOrWhereTheyAreMissing()
        {
            using Browser admin = LogIn("100001");
            GridPage g = Open(admin, "BJ_OutPrice");
            // 选中的备件按第二个公式（零售价*0.8）算出库单价2，价格列先问、选中的备件随后
            Assert.Equal("", g.SelectAction(new[] { g.Row("ID", 1701) }, "2").GetString());
            Assert.Equal(40m, Dec("SELECT 出库单价2 FROM SBI_备件信息 WHERE ID=1701"));
            Assert.Equal(0m, Dec("SELECT 出库单价2 FROM SBI_备件信息 WHERE ID=1702"));
            // 页上的操作只填空的出库单价（进货价*1.5）
            Assert.Equal("", g.PageAction("1").GetString());
            Assert.Equal(60m, Dec("SELECT 出库单价 FROM SBI_备件信息 WHERE ID=1702"));
            Assert.Equal(30m, Dec("SELECT 出库单价 FROM SBI_备件信息 WHERE ID=1701"));
        }

        [Fact]
        public void OutPriceFormulasAreShownAndKeptBySavingTheSettings()
        {
            using Browser admin = LogIn("100001");
            // 业务参数页的保存提交 class="cfg" 的字段，这里取其中出库价公式的文本框，值为页面显示的
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(admin.Get("/admin/functionset.aspx").Body, "<input name=\"(BJ_\\w+)\"[^>]*class=\"cfg\"( value=\"([^\"]*)\")?"))
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[3].Value);
            Assert.Equal("进货价*1.5", form["BJ_OutPriceFomula"]);
            Assert.Equal("零售价*0.8", form["BJ_OutPriceFomula2"]);
            Assert.Equal("", admin.PostForm("/admin/functionset.aspx?act=save", form).Body);
            Assert.Contains("value=\"零售价*0.8\"", admin.Get("/admin/functionset.aspx").Body);
            Assert.Equal("进货价*1.5", site.Scalar("SELECT Value FROM CO_Config WHERE CorpID=2 AND Type=2 AND Name='BJ_OutPriceFomula'"));
        }

        [Fact]
        public void SelfBoughtPartClaimIsApprovedAutomatically()
        {
            using Browser engineer = LogIn("100171");
            GridPage g = Open(engineer, "RALVORIA_ZGJBaoXiao");
            string no = g.Add(new { 收款人 = "王工", 报销金额 = "35", 申请时间 = Now });
            Assert.StartsWith("ZGBX", no);
            Assert.Equal(5, Int("SELECT 状态 FROM CW_自购件报销 WHERE 单号='" + no + "'"));
            Assert.Equal("自动审批", site.Scalar("SELECT 审批人 FROM CW_自购件报销 WHERE 单号='" + no + "'").ToString());
            // 本人未报销的自购件填上报销单号；删除报销单放开所报的工单配件
            string gd = WorkOrder();
            site.Execute("INSERT INTO SGD_工单配件使用 (工单号, 备件, 数量, 配件来源, 工程师编号, CorpID) VALUES ('" + gd + "', 1701, 1, 3, 100171, 2)");
            GridPage parts = Open(engineer, "RALVORIA_ZGJBaoXiaoParts");
            Assert.True(parts.Modify(parts.Row("工单号", gd), new { 报销单号 = no }));
            Assert.False(parts.Lists("工单号", gd));
            Assert.Equal(no, site.Scalar("SELECT 报销单号 FROM SGD_工单配件使用 WHERE 工单号='" + gd + "'"));
            Assert.True(g.Delete(g.Row("单号", no)));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单配件使用 WHERE 报销单号 IS NULL AND 工单号='" + gd + "'"));
        }

        /// <summary>一个新工单（结算状态 2 = 已结算）</summary>
        string WorkOrder()
        {
            string gd = Unique("G17");
            site.Execute("INSERT INTO SGD_工单信息 (工单号, CorpID, 结算状态, 是否结算工资, 进程状态) VALUES ('" + gd + "', 2, 2, 0, 3)");
            return gd;
        }

        [Fact]
        public void ReconciledStockIsCopiedToTheEngineerStore()
        {
            long eng = Engineer(0, 0);
            site.Execute("INSERT INTO STAT_工程师出库配件明细对账 (工程师编号, 工程师, 备件, 期末数量, f, CorpID) VALUES (" + eng + ", N'赵工', 1701, 4, 0, 2)");
            int ai = Int("SELECT AI FROM STAT_工程师出库配件明细对账 WHERE 工程师编号=" + eng);
            using Browser admin = LogIn("100001");
            GridPage g = Open(admin, "BJ_StoreCopy");
            Assert.Equal("", g.RowAction(g.Row("AI", ai)).GetString());
            Assert.Equal(4, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件=1701 AND 备件批次='1'"));
            Assert.Equal(20m, Dec("SELECT 进货单价 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng));
            // 对账数变了：库存按领用数的差改
            site.Execute("UPDATE STAT_工程师出库配件明细对账 SET 期末数量=6 WHERE AI=" + ai);
            Assert.Equal("", g.RowAction(g.Row("AI", ai)).GetString());
            Assert.Equal(6, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件=1701 AND 备件批次='1'"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng));
        }

        [Fact]
        public void ServiceNoteInAddsToTheStockAndItsChangesFollow()
        {
            using Browser admin = LogIn("100001");
            GridPage g = Open(admin, "BJ_ServiceNodeIn");
            int before = Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701");
            Assert.Equal("1", g.Add(new { 服务单 = "1701", 数量 = "50", 入库人 = "系统管理员", 入库时间 = Now }));
            Assert.Equal(before + 50, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            JsonElement row = g.Row("ID", Int("SELECT MAX(ID) FROM SBJ_服务单入库"));
            Assert.True(g.Modify(row, new { 数量 = "40" }));
            Assert.Equal(before + 40, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.True(g.Delete(row));
            Assert.Equal(before, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
        }

        [Fact]
        public void WorkOrderBuyOrderIsFedBackCancelledAndDeleted()
        {
            string gd = WorkOrder(), no = Unique("GDDG");
            site.Execute("INSERT INTO SGD_工单配件申请 (单号, 工单号, 备件, 数量, 单价, 配件状态, CorpID) VALUES ('SQGD" + gd + "', '" + gd + "', 1702, 2, 40, 1, 2)");
            using Browser admin = LogIn("100001");
            // 待订购的配件申请填上要下的订购单号，订购明细行的单号留空，订购单保存时归单
            GridPage apply = Open(admin, "BJ_BuyOrderGDApply");
            Assert.True(apply.Modify(apply.Row("工单号", gd), new { 订购单号 = no }));
            AddItem(admin, "BJ_BuyOrderItem", new { 工单号 = gd, 备件 = "1702", 数量 = "2", 单价 = "40" });
            GridPage g = Open(admin, "BJ_BuyOrderGD");
            Assert.Equal("1", g.Add(new { 单号 = no, 供货商订单号 = "S-1", 订购人 = "系统管理员", 订购时间 = Now }));
            Assert.Equal(2, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + gd + "'"));
            Assert.False(apply.Lists("工单号", gd));
            Assert.Equal(no, site.Scalar("SELECT 单号 FROM SBJ_备件订购单明细 WHERE 工单号='" + gd + "'").ToString());
            Assert.Equal(7, Int("SELECT 进程状态 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));
            Assert.Contains("冰箱温控器 WK-17 2026-12-10 10:00:00 S-1", site.Scalar("SELECT 进程描述 FROM SGD_进程反馈 WHERE 工单号='" + gd + "' AND 状态原因=7").ToString());

            GridPage items = Open(admin, "BJ_BuyOrderItem");
            Assert.Equal("", items.RowAction(items.Row("工单号", gd)).GetString());
            Assert.Equal(5, Int("SELECT 执行情况 FROM SBJ_备件订购单明细 WHERE 工单号='" + gd + "'"));
            Assert.Equal(5, Int("SELECT 执行情况 FROM SBJ_备件订购单 WHERE 单号='" + no + "'"));
            Assert.Equal(-1, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + gd + "'"));
            Assert.Equal(9, Int("SELECT 状态原因 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));

            Assert.True(g.Delete(g.Row("单号", no)));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_备件订购单明细 WHERE 单号='" + no + "'"));
            Assert.Equal(1, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + gd + "'"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单配件申请 WHERE 订购单号 IS NULL AND 工单号='" + gd + "'"));
        }

        [Fact]
        public void StockBuyOrderIsTransferredIn()
        {
            string no = Unique("BKDG");
            using Browser admin = LogIn("100001");
            GridPage items = Open(admin, "BJ_BuyOrderItem");
            Assert.Equal("1", items.Add(new { 单号 = no, 备件 = "1702", 数量 = "3", 单价 = "40" }));
            Assert.Equal("1", items.Add(new { 单号 = no, 备件 = "1701", 数量 = "1", 单价 = "20" }));
            // 订购明细上删去的行只标删除，随订购单保存删去，其余确认
            Assert.True(items.Delete(items.Rows().First(r => GridPage.Text(r, "单号") == no && GridPage.Text(r, "备件") == "1701")));
            GridPage g = Open(admin, "BJ_BuyOrderBK");
            Assert.Equal("1", g.Add(new { 单号 = no, 订购人 = "系统管理员", 订购时间 = Now }));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SBJ_备件订购单明细 WHERE 单号='" + no + "' AND mt=1"));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_备件订购单明细 WHERE 单号='" + no + "' AND 备件=1701"));
            Assert.True(g.Modify(g.Row("单号", no), new { 供货商订单号 = "S-2" }));

            // 调入入库：明细的单号留空，入库单保存时归单
            AddItem(admin, "BJ_InDetail", new { 业务单号 = no, 备件 = "1702", 数量 = "3", 单价 = "40" });
            string rk = Open(admin, "BJ_BuyOrderIn0").Add(new { 仓库 = "1", 入库人 = "系统管理员", 入库时间 = Now });
            Assert.StartsWith("DRRK", rk);
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1702 AND 备件批次='" + rk + "'"));
            Assert.Equal(3, Int("SELECT 已入库数量 FROM SBJ_备件订购单明细 WHERE 单号='" + no + "'"));
            Assert.Equal(3, Int("SELECT 执行情况 FROM SBJ_备件订购单 WHERE 单号='" + no + "'"));
            Assert.Equal(Int("SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件=1702 AND CorpID=2"), Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702"));
        }

        [Fact]
        public void BuyInWaitsForItsConfirmation()
        {
            string no = Unique("BKRK");
            using Browser admin = LogIn("100001");
            AddItem(admin, "BJ_InDetail", new { 单号 = no, 备件 = "1702", 数量 = "2", 单价 = "40" });
            GridPage g = Open(admin, "BJ_BuyOrderIn");
            Assert.Equal("1", g.Add(new { 单号 = no, 仓库 = "1", 直接入库 = "0", 入库人 = "系统管理员" }));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SCK_备件库存状况 WHERE 备件批次='" + no + "'"));
            Assert.True(g.RowAction(g.Row("单号", no)).GetBoolean());
            Assert.Equal(2, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1702 AND 备件批次='" + no + "'"));
            Assert.Equal(1, Int("SELECT 入库状态 FROM SBJ_入库单明细 WHERE 单号='" + no + "'"));
        }

        [Fact]
        public void BuyReturnTakesStockOutAndDeleteGivesItBack()
        {
            string no = Unique("THCK");
            using Browser admin = LogIn("100001");
            int store = Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'");
            AddItem(admin, "BJ_OutDetail", new { 单号 = no, 仓库 = "1", 备件 = "1701", 备件批次 = "B17001", 数量 = "2", 单价 = "20" });
            GridPage g = Open(admin, "BJ_BuyReturnOut");
            Assert.Equal("1", g.Add(new { 单号 = no, 仓库 = "1", 出库人 = "系统管理员", 出库时间 = Now }));
            Assert.Equal(store - 2, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.True(g.Modify(g.Row("单号", no), new { 备注 = "质量问题" }));
            Assert.True(g.Delete(g.Row("单号", no)));
            Assert.Equal(store, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_出库单明细 WHERE 单号='" + no + "'"));
        }

        /// <summary>工程师 eng 的一张新工单，经“工单配件申请”与“提交配件需求”申请一个有库存的排水泵（待出库，状态 4），返回工单号</summary>
        string WorkOrderApplication(Browser admin, long eng)
        {
            string gd = WorkOrder();
            site.Execute("UPDATE SGD_工单信息 SET 工单状态=5, 工程师编号=" + eng + ", 工程师=N'钱工' WHERE 工单号='" + gd + "'");
            Assert.Equal("1", Open(admin, "EAFGDMPJS").Add(new { 工单号 = gd, 备件 = "1701", 数量 = "1", 单价 = "30" }));
            GridPage submit = Open(admin, "EAFGDMPJT");
            Assert.Equal("[洗衣机排水泵]有库存，备件状态为【待出库】", submit.RowAction(submit.Key(gd)).GetString());
            return gd;
        }

        [Fact]
        public void ElectronicApplicationIsTakenOutOrCancelled()
        {
            long eng = Engineer(0, 100);
            string sq = Unique("SQBK"), sq2 = Unique("SQBK");
            site.Execute("INSERT INTO SBJ_补库配件申请 (单号, 备件, 数量, 单价, 金额, 已出库数量, 配件状态, 需求人编号, CorpID) VALUES ('" + sq + "', 1701, 2, 30, 60, 0, 4, " + eng + ", 2)");
            site.Execute("INSERT INTO SBJ_补库配件申请 (单号, 备件, 数量, 单价, 金额, 已出库数量, 配件状态, 需求人编号, CorpID) VALUES ('" + sq2 + "', 1701, 3, 30, 90, 0, 4, " + eng + ", 2)");
            int store = Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'");
            using Browser admin = LogIn("100001");
            string gd = WorkOrderApplication(admin, eng), gd2 = WorkOrderApplication(admin, eng);
            string Apply(string order) => site.Scalar("SELECT 单号 FROM SGD_工单配件申请 WHERE 工单号='" + order + "'").ToString();
            // 补库申请与工单配件申请并列；选中的按“AI,申请单号”写成出库明细，出库单保存时归单
            GridPage list = Open(admin, "BJ_ElecApplyList");
            Assert.Equal("", list.SelectAction(new[] { list.Row("单号", sq), list.Row("单号", Apply(gd)) }).GetString());
            Assert.Equal(3, Int("SELECT SUM(数量) FROM SBJ_出库单明细 WHERE 单号 IS NULL AND UserID=100001 AND 申请单号 IN('" + sq + "','" + Apply(gd) + "')"));
            string no = Open(admin, "BJ_ElecApplyOut").Add(new { 申请人编号 = eng.ToString(), 申请人 = "钱工", 出库人 = "系统管理员", 出库时间 = Now });
            Assert.StartsWith("DZCK", no);
            Assert.Equal(6, Int("SELECT 配件状态 FROM SBJ_补库配件申请 WHERE 单号='" + sq + "'"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单配件申请 WHERE 工单号='" + gd + "' AND 配件状态=6 AND 已出库数量=1 AND 出库单号='" + no + "' AND 入库单号='B17001'"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_进程反馈 WHERE 工单号='" + gd + "' AND 进程状态=7 AND 状态原因=11"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单信息 WHERE 工单号='" + gd + "' AND 进程状态=7 AND 状态原因=11"));
            Assert.Equal(store - 3, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件批次='B17001'"));

            // 加入出库明细的工单配件申请与补库申请一并取消
            Assert.Equal("", list.SelectAction(new[] { list.Row("单号", Apply(gd2)) }).GetString());
            GridPage cancel = Open(admin, "BJ_ElecApplyCancel");
            Assert.False(cancel.Lists("单号", sq));
            Assert.Equal("", cancel.SelectAction(new[] { cancel.Row("单号", sq2), cancel.Row("单号", Apply(gd2)) }).GetString());
            Assert.Equal(8, Int("SELECT 配件状态 FROM SBJ_补库配件申请 WHERE 单号='" + sq2 + "'"));
            Assert.Equal(8, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + gd2 + "'"));
            // 提交配件需求扣的押金（两次 30）与补库申请的 90，取消的退回
            Assert.Equal(60m, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=" + eng));
        }

        [Fact]
        public void NewPartReturnIsAppliedCheckedAndTakenIn()
        {
            string batch = Unique("R17");
            site.Execute("INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 进货单价, 领用数量, 库存数量, CorpID) VALUES (100171, N'王工', 1701, '" + batch + "', 20, 5, 5, 2)");
            using Browser engineer = LogIn("100171");
            GridPage apply = Open(engineer, "RALVORIA_NewPartReturnApply");
            Assert.Equal("1", apply.Add(new { 备件 = "1701", 备件批次 = batch, 数量 = "2", 单价 = "30" }));
            Assert.Equal("", apply.PageAction().GetString());
            string sq = site.Scalar("SELECT 单号 FROM SBJ_新件退料申请 WHERE 备件批次='" + batch + "'").ToString();
            Assert.StartsWith("XJTL", sq);
            int ai = Int("SELECT AI FROM SBJ_新件退料申请 WHERE 备件批次='" + batch + "'");

            decimal deposit = Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171");
            using Browser admin = LogIn("100001");
            GridPage list = Open(admin, "BJ_NewPartReturnList");
            Assert.Equal("", list.RowAction(list.Row("AI", ai)).GetString());
            AddItem(admin, "BJ_InDetail", new { 申请单号 = sq, 备件 = "1701", 备件批次 = batch, 数量 = "2", 进货单价 = "20" });
            Assert.StartsWith("TLRK", Open(admin, "BJ_NewPartReturnIn").Add(new { 仓库 = "1", 申请人编号 = "100171", 申请人 = "王工", 入库金额 = "60", 入库人 = "系统管理员", 入库时间 = Now }));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=100171 AND 备件批次='" + batch + "'"));
            Assert.Equal(2, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 仓库=1 AND 备件=1701 AND 备件批次='" + batch + "'"));
            Assert.Equal(2, Int("SELECT 配件状态 FROM SBJ_新件退料申请 WHERE AI=" + ai));
            Assert.Equal(deposit + 60, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171"));
        }

        [Fact]
        public void NewPartReturnBeyondTheEngineerStockIsRefused()
        {
            string batch = Unique("R17");
            site.Execute("INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 库存数量, CorpID) VALUES (100171, N'王工', 1701, '" + batch + "', 1, 2)");
            using Browser engineer = LogIn("100171");
            GridPage apply = Open(engineer, "RALVORIA_NewPartReturnApply");
            Assert.Equal("1", apply.Add(new { 备件 = "1701", 备件批次 = batch, 数量 = "4" }));
            Assert.Equal("此批次备件库存不足，不能申请退料！", apply.PageAction().GetString());
            int ai = Int("SELECT AI FROM SBJ_新件退料申请 WHERE 备件批次='" + batch + "'");
            Assert.Equal(0, Int("SELECT 配件状态 FROM SBJ_新件退料申请 WHERE AI=" + ai));
            using (Browser admin = LogIn("100001"))
            {
                site.Execute("UPDATE SBJ_新件退料申请 SET 配件状态=1 WHERE AI=" + ai);
                GridPage list = Open(admin, "BJ_NewPartReturnList");
                Assert.Equal("选中的第1条记录的批次备件库存不足，不能提交入库！", list.RowAction(list.Row("AI", ai)).GetString());
            }
        }

        [Fact]
        public void OldPartReturnIsAppliedTakenInAndSentBackToTheFactory()
        {
            string gd = WorkOrder(), ck = Unique("FCCK");
            site.Execute("INSERT INTO SCK_工程师旧件库存 (工程师编号, 工程师, 新件, 旧件, 工单号, 库存数量, CorpID) VALUES (100171, N'王工', 1701, 1701, '" + gd + "', 1, 2)");
            site.Execute("INSERT INTO SGD_维修旧件登记 (ID, 工单号, 旧件, 数量, 旧件去向, 工程师编号, CorpID) VALUES ((SELECT ISNULL(MAX(ID),0)+1 FROM SGD_维修旧件登记), '" + gd + "', 1701, 1, 1, 100171, 2)");
            using (Browser engineer = LogIn("100171"))
            {
                GridPage apply = Open(engineer, "RALVORIA_OldPartReturnApply");
                Assert.Equal("1", apply.Add(new { 工单号 = gd, 旧件 = "1701", 数量 = "1" }));
                Assert.Equal("", apply.PageAction().GetString());
            }
            string sq = site.Scalar("SELECT 单号 FROM SBJ_旧件返库申请 WHERE 工单号='" + gd + "'").ToString();
            Assert.StartsWith("JJFK", sq);
            using Browser admin = LogIn("100001");
            AddItem(admin, "BJ_InDetail", new { 申请单号 = sq, 工单号 = gd, 备件 = "1701", 备件批次 = gd, 数量 = "1", 单价 = "30" });
            Assert.StartsWith("FKRK", Open(admin, "BJ_OldPartReturnIn").Add(new { 仓库 = "1", 申请人编号 = "100171", 申请人 = "王工", 入库金额 = "0", 入库人 = "系统管理员", 入库时间 = Now }));
            Assert.Equal(0, Int("SELECT 库存数量 FROM SCK_工程师旧件库存 WHERE 工单号='" + gd + "'"));
            Assert.Equal(1, Int("SELECT 库存数量 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
            Assert.Equal(4, Int("SELECT 旧件去向 FROM SGD_维修旧件登记 WHERE 工单号='" + gd + "'"));
            Assert.Equal(2, Int("SELECT 配件状态 FROM SBJ_旧件返库申请 WHERE 工单号='" + gd + "'"));
            // 旧件返还后工单可重新结算
            Assert.Equal(2, Int("SELECT 旧件返还 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));
            Assert.Equal(0, Int("SELECT 结算状态 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));

            AddItem(admin, "BJ_OutDetail", new { 单号 = ck, 仓库 = "1", 备件 = "1701", 备件批次 = gd, 数量 = "1" });
            DeletedItem(admin, ck, new { 单号 = ck, 仓库 = "1", 备件 = "1701", 备件批次 = gd, 数量 = "2" });
            Assert.Equal("1", Open(admin, "BJ_OldPartReturnOut").Add(new { 单号 = ck, 仓库 = "1", 出库人 = "系统管理员", 出库时间 = "2026-12-10 11:00:00" }));
            Assert.Equal(0, Int("SELECT 库存数量 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
            Assert.Equal(5, Int("SELECT 旧件去向 FROM SGD_维修旧件登记 WHERE 工单号='" + gd + "'"));
        }

        [Fact]
        public void OldPartsFromPaperApplicationAreTakenIn()
        {
            string gd = WorkOrder(), rk = Unique("JJRK");
            site.Execute("INSERT INTO SCK_工程师旧件库存 (工程师编号, 工程师, 新件, 旧件, 工单号, 库存数量, CorpID) VALUES (100171, N'王工', 1701, 1701, '" + gd + "', 2, 2)");
            site.Execute("INSERT INTO SGD_维修旧件登记 (ID, 工单号, 旧件, 数量, 旧件去向, 工程师编号, CorpID) VALUES ((SELECT ISNULL(MAX(ID),0)+1 FROM SGD_维修旧件登记), '" + gd + "', 1701, 2, 1, 100171, 2)");
            decimal deposit = Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171");
            using Browser admin = LogIn("100001");
            AddItem(admin, "BJ_InDetail", new { 单号 = rk, 工单号 = gd, 备件 = "1701", 备件批次 = gd, 数量 = "2", 单价 = "30", 进货单价 = "20" });
            Assert.Equal("1", Open(admin, "BJ_OldPartPaperIn").Add(new { 单号 = rk, 仓库 = "1", 申请人编号 = "100171", 申请人 = "王工", 入库金额 = "20", 入库人 = "系统管理员", 入库时间 = Now }));
            Assert.Equal(0, Int("SELECT 库存数量 FROM SCK_工程师旧件库存 WHERE 工单号='" + gd + "'"));
            Assert.Equal(2, Int("SELECT 库存数量 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
            Assert.Equal(30m, Dec("SELECT 新件单价 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
            Assert.Equal(4, Int("SELECT 旧件去向 FROM SGD_维修旧件登记 WHERE 工单号='" + gd + "'"));
            Assert.Equal(deposit + 20, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171"));
        }

        [Fact]
        public void RecycledOldPartsAreTakenInAndMarkedCollected()
        {
            string gd = WorkOrder(), rk = Unique("JJHS");
            site.Execute("INSERT INTO SGD_工单配件使用 (工单号, 备件, 数量, 旧件回收, CorpID) VALUES ('" + gd + "', 1701, 1, 0, 2)");
            int used = Int("SELECT AI FROM SGD_工单配件使用 WHERE 工单号='" + gd + "'");
            site.Execute("INSERT INTO SGD_维修旧件登记 (ID, 工单号, 旧件, 数量, 新件AI, 旧件去向, CorpID) VALUES ((SELECT ISNULL(MAX(ID),0)+1 FROM SGD_维修旧件登记), '" + gd + "', 1701, 1, " + used + ", 1, 2)");
            using Browser admin = LogIn("100001");
            AddItem(admin, "BJ_InDetail", new { 单号 = rk, 工单号 = gd, 备件 = "1701", 备件批次 = gd, 数量 = "1", 单价 = "30" });
            Assert.Equal("1", Open(admin, "BJ_OldPartRecycleIn").Add(new { 单号 = rk, 仓库 = "1", 入库人 = "系统管理员", 入库时间 = Now }));
            Assert.Equal(1, Int("SELECT 旧件回收 FROM SGD_工单配件使用 WHERE AI=" + used));
            Assert.Equal(4, Int("SELECT 旧件去向 FROM SGD_维修旧件登记 WHERE 工单号='" + gd + "'"));
            Assert.Equal(1, Int("SELECT 库存数量 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
        }

        [Fact]
        public void OldPartStockCheckCorrectsTheOldPartBalance()
        {
            string gd = WorkOrder();
            site.Execute("INSERT INTO SCK_旧件库存状况 (仓库, 备件, 工单号, 入库数量, 库存数量, CorpID) VALUES (1, 1701, '" + gd + "', 3, 3, 2)");
            using Browser admin = LogIn("100001");
            AddItem(admin, "BJ_OldPartsCheckDetail", new { 仓库 = "1", 备件 = "1701", 工单号 = gd, 账面库存 = "3", 盘点库存 = "1", 库位 = "4" });
            Assert.StartsWith("JJPD", Open(admin, "BJ_OldPartsStockCheck").Add(new { 盘点人 = "系统管理员", 调整库存 = "1" }));
            Assert.Equal(1, Int("SELECT 库存数量 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
            Assert.Equal(4, Int("SELECT 库位 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
        }

        [Fact]
        public void EngineerStockChecksTakeTheirItems()
        {
            string batch = Unique("E17"), gd = WorkOrder();
            using Browser engineer = LogIn("100171");
            AddItem(engineer, "RALVORIA_NewPartsCheckDetail", new { 备件 = "1701", 备件批次 = batch, 账面库存 = "2", 盘点库存 = "2" });
            string no = Open(engineer, "RALVORIA_NewPartsStockCheck").Add(new { 工程师 = "王工" });
            Assert.StartsWith("GXPD", no);
            Assert.Equal(no, site.Scalar("SELECT 单号 FROM SCK_工程师库存盘点明细 WHERE 备件批次='" + batch + "' AND 工程师编号=100171").ToString());

            AddItem(engineer, "RALVORIA_OldPartsCheckDetail", new { 旧件 = "1701", 工单号 = gd, 账面库存 = "1", 盘点库存 = "1" });
            GridPage old = Open(engineer, "RALVORIA_OldPartsStockCheck");
            string no2 = old.Add(new { 工程师 = "王工" });
            Assert.StartsWith("GJPD", no2);
            Assert.Equal(no2, site.Scalar("SELECT 单号 FROM SCK_工程师旧件盘点明细 WHERE 工单号='" + gd + "'").ToString());
            // 没有明细的盘点单不保存
            Assert.Equal("", old.Add(new { 工程师 = "王工" }));
        }

        [Fact]
        public void NewPartsAreTransferredBetweenEngineers()
        {
            long from = Engineer(0, 0), to = Engineer(0, 0);
            string batch = Unique("T17");
            site.Execute("INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 库存数量, CorpID) VALUES (" + from + ", N'甲', 1701, '" + batch + "', 5, 2)");
            using Browser admin = LogIn("100001");
            Assert.Equal("1", Open(admin, "RALVORIA_NewPartsTransfer").Add(new { 源工程师编号 = from.ToString(), 源工程师 = "甲", 目标工程师编号 = to.ToString(), 目标工程师 = "乙", 备件 = "1701", 备件批次 = batch, 数量 = "2", 调拨时间 = Now }));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + from));
            Assert.Equal(2, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + to + " AND 备件批次='" + batch + "'"));
        }

        [Fact]
        public void StockCorrectionsKeepThePartStockAndTheEngineerSubUnit()
        {
            string batch = Unique("C17");
            site.Execute("INSERT INTO SCK_备件库存状况 (仓库, 备件, 备件批次, 入库数量, 库存数量, CorpID) VALUES (1, 1702, '" + batch + "', 5, 5, 2)");
            site.Execute("INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 库存数量, CorpID) VALUES (100171, N'王工', 1702, '" + batch + "', 1, 2)");
            using Browser admin = LogIn("100001");
            // 逐列修改：库存修正的钩子自己改库存（答 0），子公司的钩子改工程师库存后由 ModifyField1 改本列
            GridPage g = Open(admin, "BJ_StockCorrect");
            Assert.Equal(0, g.ModifyField(g.Row("备件批次", batch), "库存数量", "8"));
            Assert.Equal(8, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'"));
            Assert.Equal(Int("SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件=1702 AND CorpID=2"), Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702"));

            GridPage sub = Open(admin, "BJ_StockSubUnit");
            Assert.Equal(1, sub.ModifyField(sub.Row("备件批次", batch), "子公司", "1"));
            Assert.Equal(1, Int("SELECT 子公司 FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'"));
            Assert.Equal(1, Int("SELECT 子公司 FROM SCK_工程师新件库存 WHERE 备件批次='" + batch + "'"));
        }

        [Fact]
        public void OldPartWriteOffMarksTheUsedPartsAndDeleteReleasesThem()
        {
            string gd = WorkOrder(), no = Unique("JJXZ");
            site.Execute("INSERT INTO SGD_工单配件使用 (工单号, 备件, 数量, 旧件处理, CorpID) VALUES ('" + gd + "', 1701, 1, 0, 2)");
            using Browser admin = LogIn("100001");
            // 未销账的配件填上销账单号，销账单保存时标为已处理
            GridPage parts = Open(admin, "GD_OldPartXiaoZhangParts");
            Assert.True(parts.Modify(parts.Row("工单号", gd), new { 消账单号 = no }));
            GridPage g = Open(admin, "GD_OldPartXiaoZhang");
            Assert.Equal("1", g.Add(new { 单号 = no, 销账人 = "系统管理员", 销账时间 = Now }));
            Assert.Equal(1, Int("SELECT 旧件处理 FROM SGD_工单配件使用 WHERE 工单号='" + gd + "'"));
            Assert.False(parts.Lists("工单号", gd));
            Assert.True(g.Modify(g.Row("单号", no), new { 备注 = "已核" }));
            Assert.True(g.Delete(g.Row("单号", no)));
            Assert.Equal(0, Int("SELECT 旧件处理 FROM SGD_工单配件使用 WHERE 工单号='" + gd + "'"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单配件使用 WHERE 消账单号 IS NULL AND 工单号='" + gd + "'"));
        }

        [Fact]
        public void EngineerOpensHisOwnGridsButNotTheWarehouse()
        {
            using Browser engineer = LogIn("100171");
            Assert.Contains("/hdgrid/grid.js", engineer.Get("/hdgrid/hdgrid.aspx?fc=RALVORIA_PartDeposit").Body);
            Assert.Contains("没有访问该页面的权限", engineer.Get("/hdgrid/hdgrid.aspx?fc=BJ_PaperApplyOut").Body);
        }
    }
}
