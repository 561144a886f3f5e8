using System.Net;
using System.Text.Json;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// HDGrid 业务钩子：OA 办公（DRASANEX.OA.Lib.AjaxInvoke）与 POS 会员（DRASANEX.JXC.Lib.AI_SY）。
    /// 像 grid.js 那样：先取表格配置，再按配置里的 ListMethod/InsertMethod/ModifyMethod/DeleteMethod/RowMethod/PageMethod 调 HDGrid 的 ajaxpro 方法
    /// </summary>
    [Collection("site")]
    public class OAOfficeTests
    {
        const string HDGrid = "QUALARA.AjaxInvoke.HDGrid,Enterprise.Web";

        readonly Site site;

        public OAOfficeTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// 登录后打开菜单里的表格页，返回浏览器与表格配置（PageSet 行）
        /// </summary>
        (Browser, JsonElement) Open(string user, string menuCode)
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            string url = site.Scalar("SELECT LinkUrl FROM EA_SystemMenu WHERE MenuCode='" + menuCode + "'").ToString();
            Reply page = browser.Get(url);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("/hdgrid/grid.js", page.Body);
            string fc = url.Substring(url.IndexOf("fc=") + 3);
            JsonElement config = Call(browser, fc, "GetConfigDataSet", new { fc });
            return (browser, config.GetProperty("Tables")[0].GetProperty("Rows")[0]);
        }

        static string Fc(JsonElement cfg) => cfg.GetProperty("FC").GetString();
        static string Cfg(JsonElement cfg, string name) => cfg.GetProperty(name).GetString();

        JsonElement Call(Browser browser, string fc, string method, object args)
        {
            string body = browser.PostJson("/hdgrid/ajaxpro/" + HDGrid + ".ashx?method=" + method + "&fc=" + Uri.EscapeDataString(fc), args).Body;
            JsonElement reply = JsonDocument.Parse(body).RootElement.Clone();
            Assert.True(reply.TryGetProperty("value", out JsonElement value), body);
            return value;
        }

        /// <summary>表格的行：有 ListMethod 时经它，否则按配置的表与条件（@CorpID/@UserID 换成当前用户的）</summary>
        JsonElement.ArrayEnumerator List(Browser browser, JsonElement cfg, string user, string where = "")
        {
            string sqlWhere = Cfg(cfg, "SqlWhere").Replace("@CorpID", "2").Replace("@UserID", user);
            if (where != "") sqlWhere = sqlWhere == "" ? where : "(" + sqlWhere + ") AND " + where;
            JsonElement table = Cfg(cfg, "ListMethod") != ""
                ? Call(browser, Fc(cfg), "GetPagingTable_ByMethod", new { methodName = Cfg(cfg, "ListMethod"), sqlWhere, orderBy = Cfg(cfg, "OrderBy"), pageSize = 50, pageIndex = 1 })
                : Call(browser, Fc(cfg), "GetPagingTable", new { connStr = Cfg(cfg, "Database"), tableName = Cfg(cfg, "ViewTableName"), selectedFields = "*", keyField = Cfg(cfg, "KeyField"), pageSize = 50, pageIndex = 1, sqlWhere, orderBy = Cfg(cfg, "OrderBy") });
            return table.GetProperty("Rows").EnumerateArray();
        }

        /// <summary>“新增”后保存：InsertReturnID 时回答新行编号，否则 "1" 或生成的编号；失败为 -1 或 ""</summary>
        string Insert(Browser browser, JsonElement cfg, object nv)
        {
            object args = new { connStr = Cfg(cfg, "Database"), tableName = Cfg(cfg, "TableName"), nv, method = Cfg(cfg, "InsertMethod") };
            return cfg.GetProperty("InsertReturnID").GetBoolean()
                ? Call(browser, Fc(cfg), "InsertRecordReturnID2", args).GetInt32().ToString()
                : Call(browser, Fc(cfg), "InsertRecord2", args).GetString();
        }

        string KeyWhere(JsonElement cfg, object key) => Uri.EscapeDataString(Cfg(cfg, "KeyField") + "='" + key + "'");

        bool Modify(Browser browser, JsonElement cfg, object key, object nv)
        {
            return Call(browser, Fc(cfg), "ModifyRecord2", new { connStr = Cfg(cfg, "Database"), tableName = Cfg(cfg, "TableName"), nv, keyWhere = KeyWhere(cfg, key), method = Cfg(cfg, "ModifyMethod") }).GetBoolean();
        }

        bool Delete(Browser browser, JsonElement cfg, object key)
        {
            return Call(browser, Fc(cfg), "DeleteRecord2", new { connStr = Cfg(cfg, "Database"), fc = Fc(cfg), tableName = Cfg(cfg, "TableName"), keyWhere = KeyWhere(cfg, key), method = Cfg(cfg, "DeleteMethod") }).GetBoolean();
        }

        /// <summary>行上的操作：RowMethod(行的主键值)</summary>
        JsonElement RowAction(Browser browser, JsonElement cfg, object key)
        {
            return Call(browser, Fc(cfg), "InvokeMethod1", new { method = Cfg(cfg, "RowMethod"), param = key });
        }

        /// <summary>页上的操作：PageMethod()</summary>
        JsonElement PageAction(Browser browser, JsonElement cfg)
        {
            return Call(browser, Fc(cfg), "InvokeMethod0", new { method = Cfg(cfg, "PageMethod") });
        }

        int Int(string sql) => Convert.ToInt32(site.Scalar(sql));

        [Fact]
        public void AttendanceIsRegisteredAndTheMonthReportCountsTheMachineDays()
        {
            var (browser, cfg) = Open("100001", "EAFOFFKQR");
            using (browser)
            {
                int setting = Int("SELECT 编号 FROM OA_考勤设置 WHERE CorpID=2 AND 登记类型=1");
                JsonElement row = List(browser, cfg, "100001").First(r => r.GetProperty("编号").GetInt32() == setting);
                Assert.Equal(JsonValueKind.Null, row.GetProperty("登记时间").ValueKind);
                Assert.True(RowAction(browser, cfg, setting).GetBoolean());
                Assert.Equal(1, Int("SELECT COUNT(*) FROM OA_考勤记录 WHERE UserID=100001 AND 登记编号=" + setting + " AND 登记类型=1 AND 姓名=N'系统管理员' AND 日期=" + DateTime.Now.Day));
                Assert.NotEqual(JsonValueKind.Null, List(browser, cfg, "100001").First(r => r.GetProperty("编号").GetInt32() == setting).GetProperty("登记时间").ValueKind);
            }

            var (admin, data) = Open("100001", "EAFOFFKQD");
            using (admin)
            {
                foreach (string day in new[] { "2026-11-02", "2026-11-03", "2026-11-04" })
                    Assert.Equal("1", Insert(admin, data, new { UserID = "100151", 姓名 = "考勤员", 部门 = "行政部", 日期 = day, 应到 = "8", 实到 = day.EndsWith("4") ? "6" : "8", 平日加班 = "0", 周末加班 = "0", 节假日加班 = "0", 是否旷工 = "0", CorpID = "2" }));
                var (_, report) = Open("100001", "EAFOFFKQM");
                JsonElement month = Assert.Single(List(admin, report, "100001", "UserID=100151"));
                Assert.Equal(11, month.GetProperty("月份").GetInt32());
                Assert.Equal(3, month.GetProperty("工作天数").GetInt32());
                Assert.Equal(24m, month.GetProperty("应到时间").GetDecimal());
                Assert.Equal(2m, month.GetProperty("少做时间").GetDecimal());
                var (_, dept) = Open("100001", "EAFOFFKQB");
                Assert.Contains(List(admin, dept, "100001"), r => r.GetProperty("部门").GetString() == "行政部");
            }
        }

        [Fact]
        public void SecondCheckInOnOneDayKeepsTheFirstTime()
        {
            var (browser, cfg) = Open("100002", "EAFOFFKQR");
            using (browser)
            {
                int setting = Int("SELECT 编号 FROM OA_考勤设置 WHERE CorpID=2 AND 登记类型=0");
                Assert.True(RowAction(browser, cfg, setting).GetBoolean());
                string first = site.Scalar("SELECT 登记时间 FROM OA_考勤记录 WHERE UserID=100002 AND 登记编号=" + setting).ToString();
                Thread.Sleep(1100);
                // 上班登记当天再登记：不新加一行，登记时间不变（只改备注与照片）
                Assert.True(RowAction(browser, cfg, setting).GetBoolean());
                Assert.Equal(1, Int("SELECT COUNT(*) FROM OA_考勤记录 WHERE UserID=100002 AND 登记编号=" + setting));
                Assert.Equal(first, site.Scalar("SELECT 登记时间 FROM OA_考勤记录 WHERE UserID=100002 AND 登记编号=" + setting).ToString());
            }
        }
    }
}
