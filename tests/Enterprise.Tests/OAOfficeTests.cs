using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// HDGrid 业务钩子：OA 办公（DRASANEX.OA.Lib.AjaxInvoke）与 POS 会员（DRASANEX.JXC.Lib.AI_SY）。
    /// 像 grid.js 那样（GridPage）：先取表格配置，再按配置里的 ListMethod/InsertMethod/ModifyMethod/DeleteMethod/RowMethod/PageMethod 调 HDGrid 的 ajaxpro 方法
    /// </summary>
    [Collection("site")]
    public class OAOfficeTests
    {
        readonly Site site;

        public OAOfficeTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// 登录后打开菜单里的表格页，返回浏览器与表格页
        /// </summary>
        (Browser, GridPage) Open(string user, string menuCode)
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            return (browser, new GridPage(site, browser, menuCode));
        }

        int Int(string sql) => Convert.ToInt32(site.Scalar(sql));

        [Fact]
        public void AttendanceIsRegisteredAndTheMonthReportCountsTheMachineDays()
        {
            var (browser, cfg) = Open("100001", "EAFOFFKQR");
            using (browser)
            {
                int setting = Int("SELECT 编号 FROM OA_考勤设置 WHERE CorpID=2 AND 登记类型=1");
                JsonElement row = cfg.Rows().First(r => r.GetProperty("编号").GetInt32() == setting);
                Assert.Equal(JsonValueKind.Null, row.GetProperty("登记时间").ValueKind);
                Assert.True(cfg.RowAction(cfg.Key(setting)).GetBoolean());
                Assert.Equal(1, Int("SELECT COUNT(*) FROM OA_考勤记录 WHERE UserID=100001 AND 登记编号=" + setting + " AND 登记类型=1 AND 姓名=N'系统管理员' AND 日期=" + DateTime.Now.Day));
                Assert.NotEqual(JsonValueKind.Null, cfg.Rows().First(r => r.GetProperty("编号").GetInt32() == setting).GetProperty("登记时间").ValueKind);
            }

            var (admin, data) = Open("100001", "EAFOFFKQD");
            using (admin)
            {
                foreach (string day in new[] { "2026-11-02", "2026-11-03", "2026-11-04" })
                    Assert.Equal("1", data.Add(new { UserID = "100151", 姓名 = "考勤员", 部门 = "行政部", 日期 = day, 应到 = "8", 实到 = day.EndsWith("4") ? "6" : "8", 平日加班 = "0", 周末加班 = "0", 节假日加班 = "0", 是否旷工 = "0" }));
                var (_, report) = Open("100001", "EAFOFFKQM");
                JsonElement month = Assert.Single(report.Rows().Where(r => GridPage.Text(r, "UserID") == "100151"));
                Assert.Equal(11, month.GetProperty("月份").GetInt32());
                Assert.Equal(3, month.GetProperty("工作天数").GetInt32());
                Assert.Equal(24m, month.GetProperty("应到时间").GetDecimal());
                Assert.Equal(2m, month.GetProperty("少做时间").GetDecimal());
                var (_, dept) = Open("100001", "EAFOFFKQB");
                Assert.Contains(dept.Rows(), r => r.GetProperty("部门").GetString() == "行政部");
            }
        }

        [Fact]
        public void SecondCheckInOnOneDayKeepsTheFirstTime()
        {
            var (browser, cfg) = Open("100002", "EAFOFFKQR");
            using (browser)
            {
                int setting = Int("SELECT 编号 FROM OA_考勤设置 WHERE CorpID=2 AND 登记类型=0");
                Assert.True(cfg.RowAction(cfg.Key(setting)).GetBoolean());
                string first = site.Scalar("SELECT 登记时间 FROM OA_考勤记录 WHERE UserID=100002 AND 登记编号=" + setting).ToString();
                Thread.Sleep(1100);
                // 上班登记当天再登记：不新加一行，登记时间不变（只改备注与照片）
                Assert.True(cfg.RowAction(cfg.Key(setting)).GetBoolean());
                Assert.Equal(1, Int("SELECT COUNT(*) FROM OA_考勤记录 WHERE UserID=100002 AND 登记编号=" + setting));
                Assert.Equal(first, site.Scalar("SELECT 登记时间 FROM OA_考勤记录 WHERE UserID=100002 AND 登记编号=" + setting).ToString());
            }
        }
        static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void PlanAndSummaryGoToTheSupervisor()
        {
            string plan = Unique("计划"), summary = Unique("总结");
            // 给主管的邮件经单位的 SMTP 邮箱发出
            site.Execute("IF NOT EXISTS (SELECT 1 FROM OA_EmailSMTPSet WHERE 类型=1 AND CorpID=2) INSERT INTO OA_EmailSMTPSet(类型,发送服务器,发送端口,显示名,邮件地址,帐户,密码,是否默认邮箱,CorpID,UserID) VALUES(1,'127.0.0.1'," + site.SmtpPort + ",N'单位','unit15@example.com','unit15','x',1,2,100001)");
            int mailed = Regex.Matches(site.SmtpText(), "To: admin@example.com").Count;
            var (user, cfg) = Open("100002", "EAFOFFJHW");
            using (user)
            {
                Assert.NotEqual("-1", cfg.Add(new { Type = "1", 姓名 = "张三", 计划日期 = "2026-12-07", 计划内容 = plan, 附件 = "", 上级主管 = "系统管理员", 上级主管编号 = "100001" }));
                var (_, sum) = Open("100002", "EAFOFFZJW");
                Assert.NotEqual("-1", sum.Add(new { Type = "2", 姓名 = "张三", 总结日期 = "2026-11-30", 总结内容 = summary, 附件 = "", 上级主管 = "系统管理员", 上级主管编号 = "100001" }));
            }
            for (int i = 0; i < 50 && Regex.Matches(site.SmtpText(), "To: admin@example.com").Count < mailed + 2; i++) Thread.Sleep(100);
            Assert.Equal(mailed + 2, Regex.Matches(site.SmtpText(), "To: admin@example.com").Count);
            int planTip = Int("SELECT TipID FROM OA_工作计划 WHERE 计划内容 LIKE '" + plan + "'");
            Assert.Equal(100001, Int("SELECT UserID FROM CO_MsgTip WHERE ID=" + planTip));
            Assert.Equal("收到来自张三的周计划，点击查看...", site.Scalar("SELECT Detail FROM CO_MsgTip WHERE ID=" + planTip).ToString());
            Assert.Contains("fc=WorkPlanQuery", site.Scalar("SELECT Url FROM CO_MsgTip WHERE ID=" + planTip).ToString());
            int summaryTip = Int("SELECT TipID FROM OA_工作总结 WHERE 总结内容 LIKE '" + summary + "'");
            Assert.Equal("收到来自张三的月总结，点击查看...", site.Scalar("SELECT Detail FROM CO_MsgTip WHERE ID=" + summaryTip).ToString());

            var (admin, query) = Open("100001", "EAFOFFJHQ");
            using (admin)
            {
                Assert.Contains(query.Rows(), r => r.GetProperty("计划内容").GetString() == plan);
                // 提示的地址带计划的类别（type=1）：按它只列这类计划
                string planUrl = site.Scalar("SELECT Url FROM CO_MsgTip WHERE ID=" + planTip).ToString();
                Assert.Contains(new GridPage(admin, planUrl).Rows(), r => r.GetProperty("计划内容").GetString() == plan);
                Assert.DoesNotContain(new GridPage(admin, planUrl.Replace("type=1", "type=2")).Rows(), r => r.GetProperty("计划内容").GetString() == plan);
                var (_, sumQuery) = Open("100001", "EAFOFFZJQ");
                Assert.Contains(sumQuery.Rows(), r => r.GetProperty("总结内容").GetString() == summary);
            }
        }

        [Fact]
        public void InnerMessageIsSentListedAndRead()
        {
            string text = Unique("开会");
            using (Browser admin = site.NewBrowser())
            {
                Assert.StartsWith("1$", admin.Login("100001", "123456"));
                Assert.Equal(HttpStatusCode.OK, admin.Get("/oa/sms/sendinnersms.aspx").Status);
                Assert.Equal("", admin.PostForm("/oa/sms/sendinnersms.aspx?act=save", new Dictionary<string, string>
                {
                    ["ReceiverID"] = "100002", ["ReceiverName"] = "张三", ["Content"] = text, ["IsSendEmail"] = "0", ["SendTime"] = ""
                }).Body);
            }
            int item = Int("SELECT Item FROM CO_SMS WHERE 内容 LIKE '" + text + "' AND State=1 AND 对象类型=3");
            Assert.Equal(1, Int("SELECT COUNT(*) FROM CO_MsgTip WHERE Persons='100002' AND Detail LIKE '" + text + "'"));

            var (user, unread) = Open("100002", "EAFOFFDXU");
            using (user)
            {
                Assert.Contains(unread.Rows(), r => r.GetProperty("Item").GetInt32() == item);
                Assert.True(unread.RowAction(unread.Key(item)).GetBoolean());
                Assert.Equal(1, Int("SELECT COUNT(*) FROM CO_SMSRead WHERE ID=" + item + " AND UserID=100002"));
                Assert.DoesNotContain(unread.Rows(), r => r.GetProperty("Item").GetInt32() == item);
                var (_, received) = Open("100002", "EAFOFFDXR");
                Assert.Equal(1, received.Rows().First(r => r.GetProperty("Item").GetInt32() == item).GetProperty("BRead").GetInt32());
            }
        }

        [Fact]
        public void ToDoIsMadeWithItsReminderAndEnded()
        {
            DateTime remind = new DateTime(2032, 1, 1).AddSeconds(Random.Shared.Next(1, 30000000));
            string title = Unique("待办");
            var (user, cfg) = Open("100002", "EAFOFFDBS");
            using (user)
            {
                string id = cfg.Add(new { 标题 = title, 内容 = "交报表", 提醒时间 = remind.ToString("yyyy-MM-dd HH:mm:ss") });
                Assert.Equal(title, site.Scalar("SELECT 标题 FROM OA_待办事宜 WHERE 编号=" + id));
                // 提醒时间已交给数据服务：同一时刻再交被宿主拒绝
                Assert.Equal("False", DataServiceTests.RunOnMono(site, "print(DRASANEX.DataService.DataServiceHandle.AddRemindTime(\"todo\", DateTime.Parse(\"" + remind.ToString("yyyy-MM-dd HH:mm:ss") + "\")));"));

                // 到时的提醒（Type=2 事件提醒，IFunc=3 待办事项提醒）在办完时关闭
                site.Execute("INSERT INTO CO_MsgTip (CorpID, UserID, Type, Title, IFunc, IKeyValue, Enabled) VALUES (2, 100002, 2, N'" + title + "', 3, " + id + ", 1)");
                Assert.True(cfg.Modify(cfg.Key(id), new { 状态 = "2" }));
                Assert.Equal(2, Int("SELECT 状态 FROM OA_待办事宜 WHERE 编号=" + id));
                Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE IKeyValue=" + id + " AND IFunc=3 AND Title=N'" + title + "'"));
            }
        }

        /// <summary>新的办公用品（期初库存 opening），回答其编号</summary>
        string NewSupply(Browser browser, int opening)
        {
            var (_, goods) = Open("100001", "EAFOAB001");
            string name = Unique("用品");
            Assert.NotEqual("", goods.Add(new { 名称 = name, 规格 = "", 单位 = "支", 进货价 = "2", 期初库存 = opening.ToString() }));
            return site.Scalar("SELECT ID FROM OAB_办公用品信息 WHERE 名称='" + name + "'").ToString();
        }

        /// <summary>一张单据：先在明细表格加一行明细，再在单据表格新增单据（钩子按单号改库存）</summary>
        string Voucher(Browser browser, string detailMenu, string menu, string id, int count, object extra)
        {
            string no = Unique("D");
            var (_, detail) = Open("100001", detailMenu);
            Assert.Equal("1", detail.Add(detailMenu == "EAFOAB003"
                ? (object)new { 单号 = no, 用品编号 = id, 用品名称 = "用品", 数量 = count.ToString(), 单价 = "2" }
                : new { 单号 = no, 用品编号 = id, 用品名称 = "用品", 数量 = count.ToString() }));
            var (_, voucher) = Open("100001", menu);
            var nv = JsonSerializer.Deserialize<Dictionary<string, string>>(JsonSerializer.Serialize(extra));
            nv["单号"] = no;
            return voucher.Add(nv);
        }

        int Stock(string id) => Int("SELECT 库存数量 FROM OAB_用品库存状况 WHERE 用品编号=" + id);

        [Fact]
        public void SuppliesAreBoughtUsedReturnedAndCounted()
        {
            var (admin, _) = Open("100001", "EAFOAB001");
            using (admin)
            {
                string id = NewSupply(admin, 5);
                Assert.Equal(5, Stock(id));
                Assert.Equal("1", Voucher(admin, "EAFOAB003", "EAFOAB005", id, 10, new { 直接入库 = "1", 供货商 = "文具店", 备注 = "" }));
                Assert.Equal(15, Stock(id));
                Assert.Equal(15, Int("SELECT 库存 FROM OAB_办公用品信息 WHERE ID=" + id));
                Assert.Equal("1", Voucher(admin, "EAFOAB004", "EAFOAB007", id, 4, new { 领用人 = "张三", 出库时间 = "@NowTime", 备注 = "" }));
                Assert.Equal(11, Stock(id));
                Assert.Equal(4, Int("SELECT 用量 FROM OAB_办公用品信息 WHERE ID=" + id));
                Assert.Equal("1", Voucher(admin, "EAFOAB003", "EAFOAB008", id, 1, new { 入库时间 = "@NowTime", 备注 = "" }));
                Assert.Equal(12, Stock(id));
                Assert.Equal(3, Int("SELECT 用量 FROM OAB_办公用品信息 WHERE ID=" + id));
                Assert.Equal("1", Voucher(admin, "EAFOAB004", "EAFOAB006", id, 2, new { 出库时间 = "@NowTime", 备注 = "" }));
                Assert.Equal(10, Stock(id));

                // 盘点：生成本人的盘点明细，改盘点库存，提交盘点单并调整库存
                var (_, check) = Open("100001", "EAFOAB009");
                Assert.Equal("", check.PageAction().GetString());
                var (_, checkDetail) = Open("100001", "EAFOAB010");
                JsonElement line = checkDetail.Rows().Where(r => GridPage.Text(r, "单号") == "" && GridPage.Text(r, "用品编号") == id).First();
                Assert.Equal(10, line.GetProperty("应有库存").GetInt32());
                Assert.True(checkDetail.Modify(checkDetail.Key(line.GetProperty("编号").GetInt32()), new { 盘点库存 = "9", 差异库存 = "-1" }));
                string no = Unique("PD");
                Assert.Equal("1", check.Add(new { 单号 = no, 盘点日期 = "@NowDate", 调整库存 = "1", 备注 = "" }));
                Assert.Equal(9, Stock(id));
                Assert.Equal(9, Int("SELECT 库存 FROM OAB_办公用品信息 WHERE ID=" + id));
                Assert.Equal(0, Int("SELECT COUNT(*) FROM OAB_库存盘点单明细 WHERE 单号 IS NULL AND UserID=100001"));

                // 待入库的采购入库单（直接入库 0）在修改时确认入库
                Assert.Equal("1", Voucher(admin, "EAFOAB003", "EAFOAB005", id, 3, new { 直接入库 = "0", 供货商 = "", 备注 = "待到货" }));
                Assert.Equal(9, Stock(id));
                var (_, buyIn) = Open("100001", "EAFOAB005");
                Assert.True(buyIn.Modify(buyIn.Row("备注", "待到货"), new { 备注 = "已到货" }));
                Assert.Equal(12, Stock(id));
                Assert.Equal(1, Int("SELECT 入库状态 FROM OAB_用品入库单 WHERE 备注=N'已到货'"));
            }
        }

        [Fact]
        public void OutVoucherWithoutLinesIsRefusedAndTheStockKept()
        {
            // 出库（领用、退货）钩子在单据没有明细时拒绝（库存不动，单据回滚）；首版不查库存是否够出
            var (admin, useOut) = Open("100001", "EAFOAB007");
            using (admin)
            {
                string id = NewSupply(admin, 1), no = Unique("LY");
                Assert.Equal("", useOut.Add(new { 单号 = no, 领用人 = "张三", 出库时间 = "@NowTime", 备注 = "" }));
                Assert.Null(site.Scalar("SELECT 单号 FROM OAB_用品出库单 WHERE 单号='" + no + "'"));
                Assert.Equal(1, Stock(id));
            }
        }

        [Fact]
        public void TaskIsDistributedFedBackAndEnded()
        {
            string name = Unique("任务");
            var (admin, assign) = Open("100001", "EAFOFFRWX");
            using (admin)
            {
                string id = assign.Add(new { 任务单号 = Unique("RW"), 任务名称 = name, 任务描述 = "整理档案", 附件 = "", 下达人 = "系统管理员", 执行人 = "张三", 执行人编号 = "100002", 完成期限 = "2026-12-31", 任务状态 = "0" });
                int tip = Int("SELECT TipID FROM XM_任务单 WHERE 编号=" + id);
                Assert.Equal(100002, Int("SELECT UserID FROM CO_MsgTip WHERE ID=" + tip));

                var (user, mine) = Open("100002", "EAFOFFRWM");
                using (user)
                {
                    Assert.Contains(mine.Rows(), r => r.GetProperty("任务名称").GetString() == name);
                    Assert.True(mine.RowAction(mine.Key(id)).GetBoolean());
                    Assert.Equal(1, Int("SELECT 任务状态 FROM XM_任务单 WHERE 编号=" + id));
                    Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tip));
                    int accepted = Int("SELECT TipID FROM XM_任务单 WHERE 编号=" + id);
                    Assert.StartsWith("张三已接受您下达的任务", site.Scalar("SELECT Detail FROM CO_MsgTip WHERE UserID=100001 AND ID=" + accepted).ToString());
                    Assert.True(mine.RowAction(mine.Key(id)).GetBoolean());
                    Assert.Equal(3, Int("SELECT 任务状态 FROM XM_任务单 WHERE 编号=" + id));
                }
                int endTip = Int("SELECT TipID FROM XM_任务单 WHERE 编号=" + id);
                Assert.StartsWith("张三申请结单", site.Scalar("SELECT Detail FROM CO_MsgTip WHERE ID=" + endTip).ToString());
                Assert.True(assign.Modify(assign.Key(id), new { 任务状态 = "2" }));
                Assert.Equal(2, Int("SELECT 任务状态 FROM XM_任务单 WHERE 编号=" + id));
                Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + endTip));
            }
        }

        [Fact]
        public void QuestionIsSubmittedAndSolved()
        {
            string title = Unique("问题");
            var (user, ask) = Open("100002", "EAFOFFWTF");
            using (user)
            {
                string no = ask.Add(new { 标题 = title, 内容 = "打印机坏了", 提交人 = "张三", 接收人 = "系统管理员", 接收人编号 = "100001" });
                Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd"), no);
                int tip = Int("SELECT TipID FROM XM_问题反馈 WHERE 编号='" + no + "'");
                Assert.Equal(1, Int("SELECT Enabled FROM CO_MsgTip WHERE UserID=100001 AND ID=" + tip));

                var (admin, deal) = Open("100001", "EAFOFFWTC");
                using (admin)
                {
                    Assert.Contains(deal.Rows(), r => r.GetProperty("标题").GetString() == title);
                    Assert.True(deal.Modify(deal.Key(no), new { 处理状态 = "2", 处理结果 = "已换硒鼓" }));
                }
                Assert.Equal(2, Int("SELECT 处理状态 FROM XM_问题反馈 WHERE 编号='" + no + "'"));
                Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tip));
            }
        }

        [Fact]
        public void NoticeIsShownOnlyAfterItsAudit()
        {
            string title = Unique("公告");
            var (admin, post) = Open("100001", "EAFOFFGGF");
            using (admin)
            {
                string id = post.Add(new { 标题 = title, 内容 = "元旦放假", 发布人 = "系统管理员", 审核人 = "系统管理员", 审核人编号 = "100001" });
                int tip = Int("SELECT TipID FROM OA_公告通知 WHERE AI=" + id);
                Assert.Equal("100001", site.Scalar("SELECT Persons FROM CO_MsgTip WHERE ID=" + tip));

                var (user, list) = Open("100002", "EAFOFFGGL");
                using (user)
                {
                    Assert.DoesNotContain(list.Rows(), r => r.GetProperty("标题").GetString() == title);
                    var (_, audit) = Open("100001", "EAFOFFGGS");
                    Assert.Contains(audit.Rows(), r => r.GetProperty("标题").GetString() == title);
                    Assert.True(audit.Modify(audit.Key(id), new { 状态 = "1" }));
                    Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tip));
                    Assert.Contains(list.Rows(), r => r.GetProperty("标题").GetString() == title);
                }
            }
        }

        [Fact]
        public void MemberPointsAreExchangedAndAChargeIsMade()
        {
            string card = Unique("VIP");
            var (admin, members) = Open("100001", "EAFPOS001");
            using (admin)
            {
                Assert.Equal("1", members.Add(new { 会员卡号 = card, 姓名 = "王会员", 手机 = "13900000000", 余额 = "0", 积分 = "1000" }));
                string member = site.Scalar("SELECT ID FROM SY_会员信息 WHERE 会员卡号='" + card + "'").ToString();
                decimal Balance() => Convert.ToDecimal(site.Scalar("SELECT 余额 FROM SY_会员信息 WHERE ID=" + member));

                // 单位设置 10 积分换 1 元
                var (_, exchange) = Open("100001", "EAFPOS002");
                string toMoney = exchange.Add(new { 会员标识 = member, 兑换类型 = "1", 兑换积分 = "200", 礼品 = "", 兑换时间 = "@NowTime" });
                Assert.Equal(20m, Balance());
                Assert.Equal(800, Int("SELECT 积分 FROM SY_会员信息 WHERE ID=" + member));
                // 修改只送改过的兑换积分：余额与积分按差额改
                Assert.True(exchange.Modify(exchange.Key(toMoney), new { 兑换积分 = "300" }));
                Assert.Equal(30m, Balance());
                Assert.Equal(700, Int("SELECT 积分 FROM SY_会员信息 WHERE ID=" + member));
                string gift = exchange.Add(new { 会员标识 = member, 兑换类型 = "2", 兑换积分 = "100", 礼品 = "水杯", 兑换时间 = "@NowTime" });
                Assert.Equal(600, Int("SELECT 积分 FROM SY_会员信息 WHERE ID=" + member));
                // 礼品改为兑换余额：余额加上这些积分换的钱
                Assert.True(exchange.Modify(exchange.Key(gift), new { 兑换类型 = "1" }));
                Assert.Equal(40m, Balance());
                Assert.True(exchange.Delete(exchange.Key(toMoney)));
                Assert.Equal(10m, Balance());
                Assert.Equal(900, Int("SELECT 积分 FROM SY_会员信息 WHERE ID=" + member));

                var (_, charge) = Open("100001", "EAFPOS003");
                string id = charge.Add(new { 会员标识 = member, 充值金额 = "100", 赠送金额 = "10", 当前余额 = "110", 充值时间 = "@NowTime" });
                Assert.Equal(110m, Balance());
                // 其后又充值一笔：改、删前一笔只按它的差额改余额
                Assert.NotEqual("-1", charge.Add(new { 会员标识 = member, 充值金额 = "50", 赠送金额 = "0", 当前余额 = "160", 充值时间 = "@NowTime" }));
                Assert.True(charge.Modify(charge.Key(id), new { 充值金额 = "200" }));
                Assert.Equal(260m, Balance());
                Assert.Equal(210m, Convert.ToDecimal(site.Scalar("SELECT 当前余额 FROM SY_充值 WHERE ID=" + id)));
                Assert.True(charge.Delete(charge.Key(id)));
                Assert.Equal(50m, Balance());
            }
        }
    }
}
