using System.Net;
using System.Text.Json;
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
        public void SelfBoughtPartClaimIsApprovedAutomatically()
        {
            using Browser engineer = LogIn("100171");
            Grid g = Open(engineer, "RALVORIA_ZGJBaoXiao");
            string no = Add(g, new { 单号 = "@NewVoucher&ZGBX&CW_自购件报销&单号&3&&", 收款人编号 = "100171", 收款人 = "王工", 报销金额 = "35", 状态 = "0", 申请时间 = "2026-12-10 10:00:00", CorpID = "2", UserID = "100171" });
            Assert.StartsWith("ZGBX", no);
            Assert.Equal(5, Int("SELECT 状态 FROM CW_自购件报销 WHERE 单号='" + no + "'"));
            Assert.Equal("自动审批", site.Scalar("SELECT 审批人 FROM CW_自购件报销 WHERE 单号='" + no + "'").ToString());
        }
    }
}
