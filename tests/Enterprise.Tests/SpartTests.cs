using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// HDGrid 业务钩子：备件仓库与工程师库存（CALDATO.BIZ.Lib.AI_Spart / AI_RALVORIA）。
    /// 经菜单打开表格页，取表格配置，再按配置里的方法名调 HDGrid 的 ajaxpro 方法（明细行按编辑明细时那样直接写入明细表）
    /// </summary>
    [Collection("site")]
    public class SpartTests
    {
        const string HDGrid = "QUALARA.AjaxInvoke.HDGrid,Enterprise.Web";
        readonly Site site;

        public SpartTests(Site site)
        {
            this.site = site;
        }

        /// <summary>表格页上的一个用户：浏览器与表格配置</summary>
        sealed class Grid
        {
            public Browser B;
            public JsonElement Cfg;
            public string this[string name] => Cfg.GetProperty(name).GetString();
        }

        Grid Open(Browser browser, string fc)
        {
            string url = site.Scalar("SELECT LinkUrl FROM EA_SystemMenu WHERE LinkUrl LIKE '%fc=" + fc + "'").ToString();
            Reply page = browser.Get(url);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("/hdgrid/grid.js", page.Body);
            JsonElement ds = Ajax(browser, fc, "GetConfigDataSet", new { fc });
            return new Grid { B = browser, Cfg = ds.GetProperty("Tables")[0].GetProperty("Rows")[0] };
        }

        Browser LogIn(string user)
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            return browser;
        }

        JsonElement Ajax(Browser browser, string fc, string method, object args)
        {
            string body = browser.PostJson("/hdgrid/ajaxpro/" + HDGrid + ".ashx?method=" + method + "&fc=" + Uri.EscapeDataString(fc), args).Body;
            JsonElement reply = JsonDocument.Parse(body).RootElement.Clone();
            Assert.True(reply.TryGetProperty("value", out JsonElement value), body);
            return value;
        }

        string Add(Grid g, object nv) => Ajax(g.B, g["FC"], "InsertRecord2", new { connStr = g["Database"], tableName = g["TableName"], nv, method = g["InsertMethod"] }).GetString();

        /// <summary>编辑明细：明细行写入明细表（无钩子）</summary>
        void AddItem(Grid g, string table, object nv) => Assert.Equal("1", Ajax(g.B, g["FC"], "InsertRecord2", new { connStr = g["Database"], tableName = table, nv, method = "" }).GetString());

        bool Modi(Grid g, object key, object nv) => Ajax(g.B, g["FC"], "ModifyRecord2", new { connStr = g["Database"], tableName = g["TableName"], nv, keyWhere = Uri.EscapeDataString(g["KeyField"] + "='" + key + "'"), method = g["ModifyMethod"] }).GetBoolean();

        bool Del(Grid g, object key) => Ajax(g.B, g["FC"], "DeleteRecord2", new { connStr = g["Database"], fc = g["FC"], tableName = g["TableName"], keyWhere = Uri.EscapeDataString(g["KeyField"] + "='" + key + "'"), method = g["DeleteMethod"] }).GetBoolean();

        JsonElement Row(Grid g, object param) => Ajax(g.B, g["FC"], "InvokeMethod1", new { method = g["RowMethod"], param });

        string Page(Grid g) => Ajax(g.B, g["FC"], "InvokeMethod0", new { method = g["PageMethod"] }).GetString();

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
            Grid g = Open(admin, "BJ_ServiceNodeOut");
            int before = Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701");
            Assert.Equal("1", Add(g, new { 服务单 = "1701", 数量 = "5", 起始编号 = "A001", 结尾编号 = "A005", 工程师编号 = eng.ToString(), 工程师 = "王工", 出库时间 = "2026-12-10 10:00:00", CorpID = "2" }));
            Assert.Equal(before - 5, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.Equal(5, Int("SELECT 库存数量 FROM SCK_服务单工程师库存 WHERE 服务单=1701 AND 工程师编号=" + eng));
            int id = Int("SELECT ID FROM SBJ_服务单领用 WHERE 工程师编号=" + eng);
            Assert.True(Modi(g, id, new { 数量 = "3" }));
            Assert.Equal(before - 3, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_服务单工程师库存 WHERE 服务单=1701 AND 工程师编号=" + eng));
            Assert.True(Del(g, id));
            Assert.Equal(before, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.Equal(0, Int("SELECT 库存数量 FROM SCK_服务单工程师库存 WHERE 服务单=1701 AND 工程师编号=" + eng));
        }

        [Fact]
        public void DirectBuyInAddsABatchAndThePartStock()
        {
            string no = Unique("BKRK");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_BuyOrderIn");
            site.Execute("INSERT INTO SBJ_备件订购单 (单号, 订购类型, 执行情况, CorpID) VALUES ('" + no + "D', 1, 0, 2)");
            site.Execute("INSERT INTO SBJ_备件订购单明细 (单号, 备件, 数量, 单价, 已入库数量, 执行情况, CorpID) VALUES ('" + no + "D', 1702, 10, 40, 0, 0, 2)");
            AddItem(g, "SBJ_入库单明细", new { 单号 = no, 业务单号 = no + "D", 备件 = "1702", 数量 = "4", 单价 = "40", 库位 = "2", CorpID = "2", UserID = "100001" });
            int before = Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702");
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 业务类型 = "1", 仓库 = "1", 直接入库 = "1", 入库人编号 = "100001", 入库人 = "系统管理员", 入库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(4, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1702 AND 备件批次='" + no + "'"));
            Assert.Equal(before + 4, Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702"));
            Assert.Equal(1, Int("SELECT 入库状态 FROM SBJ_入库单 WHERE 单号='" + no + "'"));
            // 订购 10 入库 4：明细与订购单都是“部分入库”
            Assert.Equal(2, Int("SELECT 执行情况 FROM SBJ_备件订购单明细 WHERE 单号='" + no + "D'"));
            Assert.Equal(2, Int("SELECT 执行情况 FROM SBJ_备件订购单 WHERE 单号='" + no + "D'"));
        }

        [Fact]
        public void PaperApplyOutMovesStockToTheEngineerAndChargesTheDeposit()
        {
            long eng = Engineer(500, 0);
            string no = Unique("LYCK");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_PaperApplyOut");
            int store = Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'");
            AddItem(g, "SBJ_出库单明细", new { 单号 = no, 仓库 = "1", 备件 = "1701", 备件批次 = "B17001", 数量 = "3", 单价 = "30", 金额 = "90", CorpID = "2", UserID = "100001" });
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 业务类型 = "20", 申请人编号 = eng.ToString(), 申请人 = "王工", 出库金额 = "90", 出库人编号 = "100001", 出库人 = "系统管理员", 出库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(store - 3, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(410m, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=" + eng));
            Assert.Equal(1, Int("SELECT 出库状态 FROM SBJ_出库单明细 WHERE 单号='" + no + "'"));
        }

        [Fact]
        public void EngineerCreditLimitsTheApplicationUntilATemporaryAmountIsAudited()
        {
            using Browser engineer = LogIn("100171");
            Grid apply = Open(engineer, "RALVORIA_BKPartsApply");
            decimal deposit = Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171");
            decimal credit = deposit + Dec("SELECT 备件领用信用额度 FROM SBE_工程师 WHERE UserID=100171");
            decimal amount = credit + 100;
            Assert.Equal("1", Add(apply, new { 备件 = "1701", 数量 = "1", 单价 = amount.ToString(), 金额 = amount.ToString(), 配件状态 = "0", 需求人编号 = "100171", 需求人 = "王工", CorpID = "2", UserID = "100171" }));
            // 押金 + 信用额度 + 临时额度不够：不提交
            Assert.Equal("对不起，您的配件申请额度不足，请先交纳配件款或申请临时额度！", Page(apply));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_补库配件申请 WHERE 需求人编号=100171 AND 配件状态=4"));

            Grid temp = Open(engineer, "RALVORIA_PartTempAmountApply");
            Assert.Equal("1", Add(temp, new { 工程师编号 = "100171", 工程师 = "王工", 申请额度 = "150", 申请理由 = "旺季", 申请时间 = "2026-12-10 10:00:00", CorpID = "2" }));
            Assert.Equal(0m, Dec("SELECT 临时额度 FROM SBE_工程师 WHERE UserID=100171"));
            using (Browser admin = LogIn("100001"))
            {
                Grid audit = Open(admin, "BJ_PartTempAmountAudit");
                int id = Int("SELECT MAX(ID) FROM SBJ_备件领用临时额度申请 WHERE 工程师编号=100171");
                Assert.True(Modi(audit, id, new { 审核结果 = "1", 审核人 = "系统管理员" }));
            }
            Assert.Equal(150m, Dec("SELECT 临时额度 FROM SBE_工程师 WHERE UserID=100171"));

            Assert.Equal("", Page(apply));
            Assert.StartsWith("SQBK", site.Scalar("SELECT 单号 FROM SBJ_补库配件申请 WHERE 需求人编号=100171 AND 配件状态=4").ToString());
            Assert.Equal(deposit - amount, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171"));
        }

        [Fact]
        public void DepositRefundWaitsForApprovalWithATip()
        {
            using Browser engineer = LogIn("100171");
            Grid g = Open(engineer, "RALVORIA_PartDeposit");
            string no = Add(g, new { 单号 = "@NewVoucher&YJJT&CW_工程师领用配件押金&单号&3&&", 工程师编号 = "100171", 工程师 = "王工", 交退类型 = "2", 押金金额 = "60", 状态 = "0", 申请时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100171" });
            Assert.StartsWith("YJJT", no);
            int tip = Int("SELECT TipID FROM CW_工程师领用配件押金 WHERE 单号='" + no + "'");
            Assert.Equal("100001", site.Scalar("SELECT Persons FROM CO_MsgTip WHERE ID=" + tip).ToString());
            Assert.Contains("fc=CW_PartDepositApproval", site.Scalar("SELECT Url FROM CO_MsgTip WHERE ID=" + tip).ToString());
            Assert.Equal(0, Int("SELECT 状态 FROM CW_工程师领用配件押金 WHERE 单号='" + no + "'"));

            using Browser admin = LogIn("100001");
            Grid approval = Open(admin, "CW_PartDepositApproval");
            Assert.True(Modi(approval, no, new { 审批结果 = "1", 审批意见 = "同意", 状态 = "5", 审批人 = "系统管理员" }));
            Assert.Equal(5, Int("SELECT 状态 FROM CW_工程师领用配件押金 WHERE 单号='" + no + "'"));
            Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tip));
        }

        [Fact]
        public void StockCheckCorrectsTheBalance()
        {
            string batch = Unique("PD");
            site.Execute("INSERT INTO SCK_备件库存状况 (仓库, 备件, 备件批次, 进货单价, 入库数量, 库存数量, CorpID) VALUES (1, 1702, '" + batch + "', 40, 9, 9, 2)");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_NewPartsStockCheck");
            AddItem(g, "SCK_库存盘点明细", new { 仓库 = "1", 备件 = "1702", 备件批次 = batch, 账面库存 = "9", 盘点库存 = "7", 库位 = "3", CorpID = "2", UserID = "100001" });
            string no = Add(g, new { 单号 = "@NewVoucher&XJPD&SCK_库存盘点单&单号&3&&", 盘点人 = "系统管理员", 盘点时间 = "2026-12-10 10:00:00", 调整库存 = "1", CorpID = "2", UserID = "100001" });
            Assert.StartsWith("XJPD", no);
            Assert.Equal(no, site.Scalar("SELECT 单号 FROM SCK_库存盘点明细 WHERE 备件批次='" + batch + "'").ToString());
            Assert.Equal(7, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'"));
            Assert.Equal(3, Int("SELECT 库位 FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'"));
            Assert.Equal(Int("SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件=1702 AND CorpID=2"), Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702"));
        }

        [Fact]
        public void StockCheckWithoutItemsIsRefused()
        {
            string no = Unique("XJPD");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_NewPartsStockCheck");
            // 没有未归单的盘点明细：盘点单不保存
            Assert.Equal("", Add(g, new { 单号 = "@@" + no, 盘点人 = "系统管理员", 调整库存 = "1", CorpID = "2", UserID = "100001" }));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SCK_库存盘点单 WHERE 单号='" + no + "'"));
        }

        [Fact]
        public void NullOutPricesAreCalculatedFromTheFormula()
        {
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_OutPrice");
            Assert.Equal("", Row(g, "1,2").GetString());
            Assert.Equal(60m, Dec("SELECT 出库单价 FROM SBI_备件信息 WHERE ID=1702"));
            // 已有出库单价的不变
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
            Grid g = Open(engineer, "RALVORIA_ZGJBaoXiao");
            string no = Add(g, new { 单号 = "@NewVoucher&ZGBX&CW_自购件报销&单号&3&&", 收款人编号 = "100171", 收款人 = "王工", 报销金额 = "35", 状态 = "0", 申请时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100171" });
            Assert.StartsWith("ZGBX", no);
            Assert.Equal(5, Int("SELECT 状态 FROM CW_自购件报销 WHERE 单号='" + no + "'"));
            Assert.Equal("自动审批", site.Scalar("SELECT 审批人 FROM CW_自购件报销 WHERE 单号='" + no + "'").ToString());
            // 删除报销单放开所报的工单配件
            string gd = WorkOrder();
            site.Execute("INSERT INTO SGD_工单配件使用 (工单号, 备件, 数量, 配件来源, 报销单号, CorpID) VALUES ('" + gd + "', 1701, 1, 3, '" + no + "', 2)");
            Assert.True(Del(g, no));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单配件使用 WHERE 报销单号 IS NULL AND 工单号='" + gd + "'"));
        }

        const string Spart = "CALDATO.BIZ.Lib.AI_Spart, Enterprise.Web";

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
            Grid g = Open(admin, "BJ_StoreCopy");
            Assert.Equal("", Row(g, ai).GetString());
            Assert.Equal(4, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件=1701 AND 备件批次='1'"));
            Assert.Equal(20m, Dec("SELECT 进货单价 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng));
            // 对账数变了：库存按领用数的差改
            site.Execute("UPDATE STAT_工程师出库配件明细对账 SET 期末数量=6 WHERE AI=" + ai);
            Assert.Equal("", Row(g, ai).GetString());
            Assert.Equal(6, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件=1701 AND 备件批次='1'"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng));
        }

        [Fact]
        public void SelectedOutPricesFollowTheSecondFormula()
        {
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_OutPrice");
            Assert.Equal("", Ajax(admin, g["FC"], "InvokeMethod2", new { method = "CalSelectedOutPrice," + Spart, param0 = "2", param1 = "1701" }).GetString());
            Assert.Equal(40m, Dec("SELECT 出库单价2 FROM SBI_备件信息 WHERE ID=1701"));
            Assert.Equal(0m, Dec("SELECT 出库单价2 FROM SBI_备件信息 WHERE ID=1702"));
        }

        [Fact]
        public void ServiceNoteInAddsToTheStockAndItsChangesFollow()
        {
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_ServiceNodeIn");
            int before = Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701");
            Assert.Equal("1", Add(g, new { 服务单 = "1701", 数量 = "50", 入库人 = "系统管理员", 入库时间 = "2026-12-10 10:00:00", CorpID = "2" }));
            Assert.Equal(before + 50, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            int id = Int("SELECT MAX(ID) FROM SBJ_服务单入库");
            Assert.True(Modi(g, id, new { 数量 = "40" }));
            Assert.Equal(before + 40, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
            Assert.True(Del(g, id));
            Assert.Equal(before, Int("SELECT 库存数量 FROM SBI_服务单信息 WHERE ID=1701"));
        }

        [Fact]
        public void WorkOrderBuyOrderIsFedBackCancelledAndDeleted()
        {
            string gd = WorkOrder(), no = Unique("GDDG");
            site.Execute("INSERT INTO SGD_工单配件申请 (单号, 工单号, 备件, 数量, 单价, 配件状态, 订购单号, CorpID) VALUES ('SQGD" + gd + "', '" + gd + "', 1702, 2, 40, 1, '" + no + "', 2)");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_BuyOrderGD");
            AddItem(g, "SBJ_备件订购单明细", new { 工单号 = gd, 备件 = "1702", 数量 = "2", 单价 = "40", CorpID = "2", UserID = "100001" });
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 订购类型 = "0", 供货商订单号 = "S-1", 订购人编号 = "100001", 订购人 = "系统管理员", 订购时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(2, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + gd + "'"));
            Assert.Equal(no, site.Scalar("SELECT 单号 FROM SBJ_备件订购单明细 WHERE 工单号='" + gd + "'").ToString());
            Assert.Equal(7, Int("SELECT 进程状态 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));
            Assert.Contains("冰箱温控器 WK-17 2026-12-10 10:00:00 S-1", site.Scalar("SELECT 进程描述 FROM SGD_进程反馈 WHERE 工单号='" + gd + "' AND 状态原因=7").ToString());

            Grid items = Open(admin, "BJ_BuyOrderItem");
            Assert.Equal("", Row(items, Int("SELECT AI FROM SBJ_备件订购单明细 WHERE 工单号='" + gd + "'")).GetString());
            Assert.Equal(5, Int("SELECT 执行情况 FROM SBJ_备件订购单明细 WHERE 工单号='" + gd + "'"));
            Assert.Equal(5, Int("SELECT 执行情况 FROM SBJ_备件订购单 WHERE 单号='" + no + "'"));
            Assert.Equal(-1, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + gd + "'"));
            Assert.Equal(9, Int("SELECT 状态原因 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));

            Assert.True(Del(g, no));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_备件订购单明细 WHERE 单号='" + no + "'"));
            Assert.Equal(1, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + gd + "'"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单配件申请 WHERE 订购单号 IS NULL AND 工单号='" + gd + "'"));
        }

        [Fact]
        public void StockBuyOrderIsTransferredIn()
        {
            string no = Unique("BKDG"), rk = Unique("DRRK");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_BuyOrderBK");
            AddItem(g, "SBJ_备件订购单明细", new { 单号 = no, 备件 = "1702", 数量 = "3", 单价 = "40", CorpID = "2", UserID = "100001" });
            AddItem(g, "SBJ_备件订购单明细", new { 单号 = no, 备件 = "1701", 数量 = "1", 单价 = "20", isdel = "1", CorpID = "2", UserID = "100001" });
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 订购类型 = "1", 订购人编号 = "100001", 订购人 = "系统管理员", 订购时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            // 编辑时标了删除的明细随单据保存删去，其余确认
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SBJ_备件订购单明细 WHERE 单号='" + no + "' AND mt=1"));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_备件订购单明细 WHERE 单号='" + no + "' AND 备件=1701"));
            Assert.True(Modi(g, no, new { 备注 = "加急" }));

            Grid inG = Open(admin, "BJ_BuyOrderIn0");
            AddItem(inG, "SBJ_入库单明细", new { 业务单号 = no, 备件 = "1702", 数量 = "3", 单价 = "40", CorpID = "2", UserID = "100001" });
            Assert.Equal(rk, Add(inG, new { 单号 = "@@" + rk, 业务类型 = "0", 仓库 = "1", 入库人编号 = "100001", 入库人 = "系统管理员", 入库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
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
            Grid g = Open(admin, "BJ_BuyOrderIn");
            AddItem(g, "SBJ_入库单明细", new { 单号 = no, 备件 = "1702", 数量 = "2", 单价 = "40", CorpID = "2", UserID = "100001" });
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 业务类型 = "1", 仓库 = "1", 直接入库 = "0", 入库人编号 = "100001", 入库人 = "系统管理员", CorpID = "2", UserID = "100001" }));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SCK_备件库存状况 WHERE 备件批次='" + no + "'"));
            Assert.True(Row(g, no).GetBoolean());
            Assert.Equal(2, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1702 AND 备件批次='" + no + "'"));
            Assert.Equal(1, Int("SELECT 入库状态 FROM SBJ_入库单明细 WHERE 单号='" + no + "'"));
        }

        [Fact]
        public void BuyReturnTakesStockOutAndDeleteGivesItBack()
        {
            string no = Unique("THCK");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_BuyReturnOut");
            int store = Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'");
            AddItem(g, "SBJ_出库单明细", new { 单号 = no, 仓库 = "1", 备件 = "1701", 备件批次 = "B17001", 数量 = "2", 单价 = "20", CorpID = "2", UserID = "100001" });
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 业务类型 = "11", 仓库 = "1", 出库人编号 = "100001", 出库人 = "系统管理员", 出库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(store - 2, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.True(Modi(g, no, new { 备注 = "质量问题" }));
            Assert.True(Del(g, no));
            Assert.Equal(store, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SBJ_出库单明细 WHERE 单号='" + no + "'"));
        }

        [Fact]
        public void ElectronicApplicationIsTakenOutOrCancelled()
        {
            long eng = Engineer(0, 0);
            string sq = Unique("SQBK"), sq2 = Unique("SQBK"), no = Unique("DZCK");
            site.Execute("INSERT INTO SBJ_补库配件申请 (单号, 备件, 数量, 单价, 金额, 已出库数量, 配件状态, 需求人编号, CorpID) VALUES ('" + sq + "', 1701, 2, 30, 60, 0, 4, " + eng + ", 2)");
            site.Execute("INSERT INTO SBJ_补库配件申请 (单号, 备件, 数量, 单价, 金额, 已出库数量, 配件状态, 需求人编号, CorpID) VALUES ('" + sq2 + "', 1701, 3, 30, 90, 0, 4, " + eng + ", 2)");
            int ai = Int("SELECT AI FROM SBJ_补库配件申请 WHERE 单号='" + sq + "'"), ai2 = Int("SELECT AI FROM SBJ_补库配件申请 WHERE 单号='" + sq2 + "'");
            int store = Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'");
            using Browser admin = LogIn("100001");
            Grid list = Open(admin, "BJ_ElecApplyList");
            Assert.Equal("", Row(list, ai + "," + sq).GetString());
            Assert.Equal(2, Int("SELECT SUM(数量) FROM SBJ_出库单明细 WHERE 单号 IS NULL AND UserID=100001 AND 申请单号='" + sq + "'"));
            Grid g = Open(admin, "BJ_ElecApplyOut");
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 业务类型 = "21", 申请人编号 = eng.ToString(), 申请人 = "钱工", 出库人编号 = "100001", 出库人 = "系统管理员", 出库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(6, Int("SELECT 配件状态 FROM SBJ_补库配件申请 WHERE AI=" + ai));
            Assert.Equal(store - 2, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件=1701 AND 备件批次='B17001'"));
            Assert.Equal(2, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + eng + " AND 备件批次='B17001'"));

            Grid cancel = Open(admin, "BJ_ElecApplyCancel");
            Assert.Equal("", Row(cancel, ai2 + "," + sq2).GetString());
            Assert.Equal(8, Int("SELECT 配件状态 FROM SBJ_补库配件申请 WHERE AI=" + ai2));
            // 取消的申请退回押金
            Assert.Equal(90m, Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=" + eng));
        }

        [Fact]
        public void NewPartReturnIsAppliedCheckedAndTakenIn()
        {
            string batch = Unique("R17"), rk = Unique("TLRK");
            site.Execute("INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 进货单价, 领用数量, 库存数量, CorpID) VALUES (100171, N'王工', 1701, '" + batch + "', 20, 5, 5, 2)");
            using Browser engineer = LogIn("100171");
            Grid apply = Open(engineer, "RALVORIA_NewPartReturnApply");
            Assert.Equal("1", Add(apply, new { 备件 = "1701", 备件批次 = batch, 数量 = "2", 单价 = "30", 配件状态 = "0", 申请人编号 = "100171", 申请人 = "王工", CorpID = "2" }));
            Assert.Equal("", Page(apply));
            string sq = site.Scalar("SELECT 单号 FROM SBJ_新件退料申请 WHERE 备件批次='" + batch + "'").ToString();
            Assert.StartsWith("XJTL", sq);
            int ai = Int("SELECT AI FROM SBJ_新件退料申请 WHERE 备件批次='" + batch + "'");

            decimal deposit = Dec("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100171");
            using Browser admin = LogIn("100001");
            Assert.Equal("", Row(Open(admin, "BJ_NewPartReturnList"), ai).GetString());
            Grid g = Open(admin, "BJ_NewPartReturnIn");
            AddItem(g, "SBJ_入库单明细", new { 申请单号 = sq, 备件 = "1701", 备件批次 = batch, 数量 = "2", 进货单价 = "20", CorpID = "2", UserID = "100001" });
            Assert.Equal(rk, Add(g, new { 单号 = "@@" + rk, 业务类型 = "31", 仓库 = "1", 申请人编号 = "100171", 申请人 = "王工", 入库金额 = "60", 入库人编号 = "100001", 入库人 = "系统管理员", 入库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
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
            Grid apply = Open(engineer, "RALVORIA_NewPartReturnApply");
            Assert.Equal("1", Add(apply, new { 备件 = "1701", 备件批次 = batch, 数量 = "4", 配件状态 = "0", 申请人编号 = "100171", 申请人 = "王工", CorpID = "2" }));
            Assert.Equal("此批次备件库存不足，不能申请退料！", Page(apply));
            int ai = Int("SELECT AI FROM SBJ_新件退料申请 WHERE 备件批次='" + batch + "'");
            Assert.Equal(0, Int("SELECT 配件状态 FROM SBJ_新件退料申请 WHERE AI=" + ai));
            using (Browser admin = LogIn("100001"))
            {
                site.Execute("UPDATE SBJ_新件退料申请 SET 配件状态=1 WHERE AI=" + ai);
                Assert.Equal("选中的第1条记录的批次备件库存不足，不能提交入库！", Row(Open(admin, "BJ_NewPartReturnList"), ai).GetString());
            }
        }

        [Fact]
        public void OldPartReturnIsAppliedTakenInAndSentBackToTheFactory()
        {
            string gd = WorkOrder(), rk = Unique("FKRK"), ck = Unique("FCCK");
            site.Execute("INSERT INTO SCK_工程师旧件库存 (工程师编号, 工程师, 新件, 旧件, 工单号, 库存数量, CorpID) VALUES (100171, N'王工', 1701, 1701, '" + gd + "', 1, 2)");
            site.Execute("INSERT INTO SGD_维修旧件登记 (ID, 工单号, 旧件, 数量, 旧件去向, 工程师编号, CorpID) VALUES ((SELECT ISNULL(MAX(ID),0)+1 FROM SGD_维修旧件登记), '" + gd + "', 1701, 1, 1, 100171, 2)");
            using (Browser engineer = LogIn("100171"))
            {
                Grid apply = Open(engineer, "RALVORIA_OldPartReturnApply");
                Assert.Equal("1", Add(apply, new { 工单号 = gd, 旧件 = "1701", 数量 = "1", 配件状态 = "0", 申请人编号 = "100171", 申请人 = "王工", CorpID = "2" }));
                Assert.Equal("", Page(apply));
            }
            string sq = site.Scalar("SELECT 单号 FROM SBJ_旧件返库申请 WHERE 工单号='" + gd + "'").ToString();
            Assert.StartsWith("JJFK", sq);
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_OldPartReturnIn");
            AddItem(g, "SBJ_入库单明细", new { 申请单号 = sq, 工单号 = gd, 备件 = "1701", 备件批次 = gd, 数量 = "1", 单价 = "30", CorpID = "2", UserID = "100001" });
            Assert.Equal(rk, Add(g, new { 单号 = "@@" + rk, 业务类型 = "43", 仓库 = "1", 申请人编号 = "100171", 申请人 = "王工", 入库金额 = "0", 入库人编号 = "100001", 入库人 = "系统管理员", 入库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(0, Int("SELECT 库存数量 FROM SCK_工程师旧件库存 WHERE 工单号='" + gd + "'"));
            Assert.Equal(1, Int("SELECT 库存数量 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
            Assert.Equal(4, Int("SELECT 旧件去向 FROM SGD_维修旧件登记 WHERE 工单号='" + gd + "'"));
            Assert.Equal(2, Int("SELECT 配件状态 FROM SBJ_旧件返库申请 WHERE 工单号='" + gd + "'"));
            // 旧件返还后工单可重新结算
            Assert.Equal(2, Int("SELECT 旧件返还 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));
            Assert.Equal(0, Int("SELECT 结算状态 FROM SGD_工单信息 WHERE 工单号='" + gd + "'"));

            Grid outG = Open(admin, "BJ_OldPartReturnOut");
            AddItem(outG, "SBJ_出库单明细", new { 单号 = ck, 仓库 = "1", 备件 = "1701", 备件批次 = gd, 数量 = "1", CorpID = "2", UserID = "100001" });
            Assert.Equal(ck, Add(outG, new { 单号 = "@@" + ck, 业务类型 = "43", 仓库 = "1", 出库人编号 = "100001", 出库人 = "系统管理员", 出库时间 = "2026-12-10 11:00:00", CorpID = "2", UserID = "100001" }));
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
            Grid g = Open(admin, "BJ_OldPartPaperIn");
            AddItem(g, "SBJ_入库单明细", new { 单号 = rk, 工单号 = gd, 备件 = "1701", 备件批次 = gd, 数量 = "2", 单价 = "30", 进货单价 = "20", CorpID = "2", UserID = "100001" });
            Assert.Equal(rk, Add(g, new { 单号 = "@@" + rk, 业务类型 = "41", 仓库 = "1", 申请人编号 = "100171", 申请人 = "王工", 入库金额 = "20", 入库人编号 = "100001", 入库人 = "系统管理员", 入库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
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
            Grid g = Open(admin, "BJ_OldPartRecycleIn");
            AddItem(g, "SBJ_入库单明细", new { 单号 = rk, 工单号 = gd, 备件 = "1701", 备件批次 = gd, 数量 = "1", 单价 = "30", CorpID = "2", UserID = "100001" });
            Assert.Equal(rk, Add(g, new { 单号 = "@@" + rk, 业务类型 = "42", 仓库 = "1", 入库人编号 = "100001", 入库人 = "系统管理员", 入库时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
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
            Grid g = Open(admin, "BJ_OldPartsStockCheck");
            AddItem(g, "SCK_旧件盘点明细", new { 仓库 = "1", 备件 = "1701", 工单号 = gd, 账面库存 = "3", 盘点库存 = "1", 库位 = "4", CorpID = "2", UserID = "100001" });
            Assert.StartsWith("JJPD", Add(g, new { 单号 = "@NewVoucher&JJPD&SCK_旧件盘点单&单号&3&&", 盘点人 = "系统管理员", 调整库存 = "1", CorpID = "2", UserID = "100001" }));
            Assert.Equal(1, Int("SELECT 库存数量 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
            Assert.Equal(4, Int("SELECT 库位 FROM SCK_旧件库存状况 WHERE 工单号='" + gd + "'"));
        }

        [Fact]
        public void EngineerStockChecksTakeTheirItems()
        {
            string batch = Unique("E17"), gd = WorkOrder();
            using Browser engineer = LogIn("100171");
            Grid g = Open(engineer, "RALVORIA_NewPartsStockCheck");
            AddItem(g, "SCK_工程师库存盘点明细", new { 工程师编号 = "100171", 备件 = "1701", 备件批次 = batch, 账面库存 = "2", 盘点库存 = "2", CorpID = "2", UserID = "100171" });
            string no = Add(g, new { 单号 = "@NewVoucher&GXPD&SCK_工程师库存盘点单&单号&3&&", 工程师编号 = "100171", 工程师 = "王工", CorpID = "2", UserID = "100171" });
            Assert.Equal(no, site.Scalar("SELECT 单号 FROM SCK_工程师库存盘点明细 WHERE 备件批次='" + batch + "'").ToString());

            Grid old = Open(engineer, "RALVORIA_OldPartsStockCheck");
            AddItem(old, "SCK_工程师旧件盘点明细", new { 工程师编号 = "100171", 旧件 = "1701", 工单号 = gd, 账面库存 = "1", 盘点库存 = "1", CorpID = "2", UserID = "100171" });
            string no2 = Add(old, new { 单号 = "@NewVoucher&GJPD&SCK_工程师旧件盘点单&单号&3&&", 工程师编号 = "100171", 工程师 = "王工", CorpID = "2", UserID = "100171" });
            Assert.StartsWith("GJPD", no2);
            Assert.Equal(no2, site.Scalar("SELECT 单号 FROM SCK_工程师旧件盘点明细 WHERE 工单号='" + gd + "'").ToString());
            // 没有明细的盘点单不保存
            Assert.Equal("", Add(old, new { 单号 = "@NewVoucher&GJPD&SCK_工程师旧件盘点单&单号&3&&", 工程师编号 = "100171", 工程师 = "王工", CorpID = "2", UserID = "100171" }));
        }

        [Fact]
        public void NewPartsAreTransferredBetweenEngineers()
        {
            long from = Engineer(0, 0), to = Engineer(0, 0);
            string batch = Unique("T17");
            site.Execute("INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 库存数量, CorpID) VALUES (" + from + ", N'甲', 1701, '" + batch + "', 5, 2)");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "RALVORIA_NewPartsTransfer");
            Assert.Equal("1", Add(g, new { 源工程师编号 = from.ToString(), 源工程师 = "甲", 目标工程师编号 = to.ToString(), 目标工程师 = "乙", 备件 = "1701", 备件批次 = batch, 数量 = "2", 调拨时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(3, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + from));
            Assert.Equal(2, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=" + to + " AND 备件批次='" + batch + "'"));
        }

        int Column(Grid g, string field, string value, string keyWhere) => Ajax(g.B, g["FC"], "ModifyField1", new { connStr = g["Database"], tableName = g["TableName"], fieldName = Uri.EscapeDataString(field), fieldValue = value, keyWhere = Uri.EscapeDataString(keyWhere), method = g["ModifyMethod"] }).GetInt32();

        [Fact]
        public void StockCorrectionsKeepThePartStockAndTheEngineerSubUnit()
        {
            string batch = Unique("C17");
            site.Execute("INSERT INTO SCK_备件库存状况 (仓库, 备件, 备件批次, 入库数量, 库存数量, CorpID) VALUES (1, 1702, '" + batch + "', 5, 5, 2)");
            site.Execute("INSERT INTO SCK_工程师新件库存 (工程师编号, 工程师, 备件, 备件批次, 库存数量, CorpID) VALUES (100171, N'王工', 1702, '" + batch + "', 1, 2)");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "BJ_StockCorrect");
            Assert.Equal(0, Column(g, "库存数量", "8", "[备件]=1702 AND 备件批次='" + batch + "'"));
            Assert.Equal(8, Int("SELECT 库存数量 FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'"));
            Assert.Equal(Int("SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件=1702 AND CorpID=2"), Int("SELECT 库存 FROM SBI_备件信息 WHERE ID=1702"));

            Grid sub = Open(admin, "BJ_StockSubUnit");
            int id = Int("SELECT ID FROM SCK_备件库存状况 WHERE 备件批次='" + batch + "'");
            Assert.Equal(1, Column(sub, "子公司", "1", "ID=" + id));
            Assert.Equal(1, Int("SELECT 子公司 FROM SCK_备件库存状况 WHERE ID=" + id));
            Assert.Equal(1, Int("SELECT 子公司 FROM SCK_工程师新件库存 WHERE 备件批次='" + batch + "'"));
        }

        [Fact]
        public void OldPartWriteOffMarksTheUsedPartsAndDeleteReleasesThem()
        {
            string gd = WorkOrder(), no = Unique("JJXZ");
            site.Execute("INSERT INTO SGD_工单配件使用 (工单号, 备件, 数量, 消账单号, 旧件处理, CorpID) VALUES ('" + gd + "', 1701, 1, '" + no + "', 0, 2)");
            using Browser admin = LogIn("100001");
            Grid g = Open(admin, "GD_OldPartXiaoZhang");
            Assert.Equal(no, Add(g, new { 单号 = "@@" + no, 销账人 = "系统管理员", 销账时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100001" }));
            Assert.Equal(1, Int("SELECT 旧件处理 FROM SGD_工单配件使用 WHERE 工单号='" + gd + "'"));
            Assert.True(Modi(g, no, new { 备注 = "已核" }));
            Assert.True(Del(g, no));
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
