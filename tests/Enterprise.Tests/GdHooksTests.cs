using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// HDGrid 业务钩子：工单流程（CALDATO.BIZ.Lib.AjaxInvoke）。每个菜单打开一个表格页，像 grid.js 那样按表格配置调用 HDGrid 的 ajaxpro 方法（GridPage），
    /// 钩子由配置里的 InsertMethod/ModifyMethod/DeleteMethod/RowMethod/PageMethod 按名称调用；工单由测试自己写入
    /// </summary>
    [Collection("site")]
    public class GdHooksTests
    {
        readonly Site site;

        public GdHooksTests(Site site)
        {
            this.site = site;
        }

        /// <summary>从菜单 menu 打开它的表格页</summary>
        GridPage Open(Browser browser, string menu) => new GridPage(site, browser, menu);

        Browser Login(string user = "100001")
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            return browser;
        }

        /// <summary>测试自己的工单：单位 2，给定状态，工程师 100001</summary>
        string Order(int state = 5, string extra = "", string values = "")
        {
            string wo = "T16" + Guid.NewGuid().ToString("N").Substring(0, 10);
            site.Execute("INSERT INTO SGD_工单信息(工单号,CorpID,工单状态,工单类别,保修类型,服务方式,工程师编号,工程师,劳务费" + extra + ") VALUES('" + wo + "',2," + state + ",1,0,1,100001,N'系统管理员',30" + values + ")");
            return wo;
        }

        object Scalar(string sql) => site.Scalar(sql);
        int Int(string sql) => Convert.ToInt32(site.Scalar(sql));
        static Dictionary<string, string> Nv(params string[] kv)
        {
            var nv = new Dictionary<string, string>();
            for (int i = 0; i < kv.Length; i += 2) nv[kv[i]] = kv[i + 1];
            return nv;
        }

        /// <summary>钩子给审核人的提示：发给 100001，地址是下一步的表格</summary>
        void AssertTip(object tipId, string fc, int enabled = 1)
        {
            Assert.Equal("100001", Scalar("SELECT Persons FROM CO_MsgTip WHERE ID=" + tipId).ToString());
            Assert.EndsWith("fc=" + fc, Scalar("SELECT Url FROM CO_MsgTip WHERE ID=" + tipId).ToString());
            Assert.Equal(enabled, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tipId));
        }

        [Fact]
        public void ServiceAreaTownsAreThoseOfTheUnitsDistricts()
        {
            using Browser admin = Login();
            GridPage towns = Open(admin, "EAFGDMTWN");
            List<string> names = towns.Rows().Select(r => r.GetProperty("TownName").GetString()).ToList();
            Assert.Equal(new[] { "东华街道", "景山街道", "西长安街道" }, names);
        }

        [Fact]
        public void SelfCheckNotesAreTheUnusedNumbersOfTheTwoLatestIssues()
        {
            // 最近两次领用（较早的在前）里未用的单号；用完的一次略去，更早的不算
            site.Execute("INSERT INTO SBJ_服务单领用(服务单,数量,起始编号,结尾编号,已使用,工程师编号,出库时间,CorpID) VALUES(1,3,'0001','0003',',0002',100001,'2026-12-01',2)");
            site.Execute("INSERT INTO SBJ_服务单领用(服务单,数量,起始编号,结尾编号,已使用,工程师编号,出库时间,CorpID) VALUES(2,2,'120','121',',120,121',100001,'2026-12-02',2)");
            site.Execute("INSERT INTO SBJ_服务单领用(服务单,数量,起始编号,结尾编号,已使用,工程师编号,出库时间,CorpID) VALUES(3,2,'500','501','',100001,'2026-11-01',2)");
            using Browser admin = Login();
            GridPage notes = Open(admin, "EAFGDMZJD");
            Assert.Equal(new[] { "1:0001", "1:0003" }, notes.Rows().Select(r => r.GetProperty("服务单") + ":" + r.GetProperty("单号").GetString()).ToArray());
        }

        [Fact]
        public void DeletingUnitsDeletesTheirContacts()
        {
            using Browser admin = Login();
            GridPage units = Open(admin, "EAFGDMUNT"), contacts = Open(admin, "EAFGDMUNC"), batch = Open(admin, "EAFGDMUNB");
            var ids = new List<int>();
            foreach (string name in new[] { "甲", "乙", "丙" })
            {
                string unit = "往来" + name + Guid.NewGuid().ToString("N").Substring(0, 6);
                Assert.Equal("1", units.Add(Nv("客户名称", unit, "销售商场", "0", "序号", "1")));
                int id = Int("SELECT ID FROM CRM_客户信息 WHERE 客户名称=N'" + unit + "'");
                Assert.Equal("1", contacts.Add(Nv("单位编号", id.ToString(), "联系人", "联系人" + name, "电话", "010-1")));
                ids.Add(id);
            }
            Assert.True(units.Delete(units.Key(ids[0])));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM CRM_客户联系人 WHERE 单位编号=" + ids[0]));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM CRM_客户联系人 WHERE 单位编号=" + ids[1]));

            Assert.True(batch.DeleteSelected(batch.Key(ids[1]), batch.Key(ids[2])));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM CRM_客户信息 WHERE ID IN(" + ids[1] + "," + ids[2] + ")"));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM CRM_客户联系人 WHERE 单位编号 IN(" + ids[1] + "," + ids[2] + ")"));
        }

        [Fact]
        public void NewOrdersAreAcceptedOneByOneOrTogether()
        {
            string one = Order(0), two = Order(0), three = Order(0);
            using Browser admin = Login();
            GridPage accept = Open(admin, "EAFGDMACC");
            Assert.True(accept.Lists("工单号", one));
            Assert.True(accept.RowAction(accept.Key(one)).GetBoolean());
            Assert.Equal(1, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + one + "'"));
            Assert.Equal(100001, Int("SELECT 接收人编号 FROM SGD_工单信息 WHERE 工单号='" + one + "'"));
            Assert.False(accept.Lists("工单号", one));

            Assert.True(accept.PageAction(two + ";" + three).GetBoolean());
            Assert.Equal(2, Int("SELECT COUNT(*) FROM SGD_工单信息 WHERE 工单号 IN('" + two + "','" + three + "') AND 工单状态=1 AND 接收人=N'系统管理员'"));
        }

        [Fact]
        public void ComplaintGoesToTheHandlerAndCanPenaliseTheEngineer()
        {
            string wo = Order();
            using Browser admin = Login();
            GridPage complaint = Open(admin, "EAFGDMTSD"), deal = Open(admin, "EAFGDMTSA");
            string id = complaint.Add(Nv("工单号", wo, "投诉对象编号", "100001", "投诉对象", "系统管理员", "投诉内容", "迟到两小时", "投诉人", "王五"));
            Assert.StartsWith("2", id);
            object tip = Scalar("SELECT TipID FROM SGD_用户投诉 WHERE ID=" + id);
            AssertTip(tip, "GD_UserComplaint_Admin");
            Assert.Equal("迟到两小时", Scalar("SELECT Detail FROM CO_MsgTip WHERE ID=" + tip));

            Assert.True(deal.Lists("ID", id));
            Assert.True(deal.Modify(deal.Key(id), Nv("受理状态", "5", "受理说明", "属实", "负激励原因", "1", "负激励金额", "-50")));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_正负激励 WHERE 工单号='" + wo + "' AND 激励类型=-1 AND 激励金额=-50 AND 激励对象编号=100001 AND 处理状态=0"));
            AssertTip(tip, "GD_UserComplaint_Admin", 0);
            Assert.False(deal.Lists("ID", id));
        }

        [Fact]
        public void FeedbackMovesAnAcceptedOrderOnAndKeepsTheAppointment()
        {
            string wo = Order(1);
            using Browser user = Login("100002");
            GridPage feedback = Open(user, "EAFGDMFKD");
            Assert.StartsWith("2", feedback.Add(Nv("工单号", wo, "进程状态", "3", "状态原因", "2", "预约上门时间", "2026-12-12 10:00", "进程描述", "约好上门")));
            Assert.Equal(5, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
            Assert.Equal(3, Int("SELECT 进程状态 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
            Assert.Equal(new DateTime(2026, 12, 12, 10, 0, 0), Convert.ToDateTime(Scalar("SELECT 预约上门时间 FROM SGD_工单信息 WHERE 工单号='" + wo + "'")));
        }

        [Fact]
        public void ExpensePassesThreeAuditLevelsInTurnAndIsThenNoLongerEditable()
        {
            string wo = Order();
            using Browser admin = Login();
            GridPage expense = Open(admin, "EAFGDMFYD"), one = Open(admin, "EAFGDMFY1"), two = Open(admin, "EAFGDMFY2"), three = Open(admin, "EAFGDMFY3");
            // 服务费（费用名称 1）改记工单的服务方式
            string id = expense.Add(Nv("工单号", wo, "费用名称", "1", "服务方式2", "2", "费用金额", "40", "费用说明", "远程上门费"));
            Assert.Equal(2, Int("SELECT 服务方式 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
            AssertTip(Scalar("SELECT TipID FROM SGD_工单费用 WHERE ID=" + id), "GD_ExpenseAudit1");
            Assert.True(expense.Lists("ID", id));

            // 每一级只列出前一级通过的费用
            Assert.True(one.Lists("ID", id));
            Assert.False(two.Lists("ID", id));
            Assert.False(three.Lists("ID", id));
            Assert.True(one.Modify(one.Key(id), Nv("审核结果1", "1")));
            Assert.Equal(3, Int("SELECT 状态 FROM SGD_工单费用 WHERE ID=" + id));
            AssertTip(Scalar("SELECT TipID FROM SGD_工单费用 WHERE ID=" + id), "GD_ExpenseAudit2");
            // 审核过的费用不再列在登记表格里，不能再改
            Assert.False(expense.Lists("ID", id));
            Assert.False(one.Lists("ID", id));
            Assert.False(three.Lists("ID", id));

            Assert.True(two.Modify(two.Key(id), Nv("审核结果2", "1")));
            Assert.Equal(4, Int("SELECT 状态 FROM SGD_工单费用 WHERE ID=" + id));
            AssertTip(Scalar("SELECT TipID FROM SGD_工单费用 WHERE ID=" + id), "GD_ExpenseAudit3");
            Assert.True(three.Lists("ID", id));
            Assert.True(three.Modify(three.Key(id), Nv("审核结果3", "1")));
            Assert.Equal(5, Int("SELECT 状态 FROM SGD_工单费用 WHERE ID=" + id));
            Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + Scalar("SELECT TipID FROM SGD_工单费用 WHERE ID=" + id)));
            Assert.False(expense.Lists("ID", id));
        }

        [Fact]
        public void ExpenseRejectedAtTheSecondLevelGoesBackToTheFirst()
        {
            string wo = Order();
            using Browser admin = Login();
            GridPage expense = Open(admin, "EAFGDMFYD"), one = Open(admin, "EAFGDMFY1"), two = Open(admin, "EAFGDMFY2");
            string id = expense.Add(Nv("工单号", wo, "费用名称", "2", "服务方式2", "", "费用金额", "15", "费用说明", "停车费"));
            Assert.True(one.Modify(one.Key(id), Nv("审核结果1", "1")));
            Assert.True(two.Modify(two.Key(id), Nv("审核结果2", "0")));
            Assert.Equal(1, Int("SELECT 状态 FROM SGD_工单费用 WHERE ID=" + id));
            Assert.True(expense.Lists("ID", id));
            Assert.True(one.Lists("ID", id));
        }

        [Fact]
        public void SpecialApplicationPassesThreeLevelsAndItsEffectFollows()
        {
            string wo = Order();
            site.Execute("INSERT INTO SGD_工单附件(工单号,业务类型,附件类型,文件,UserID,CorpID) VALUES('" + wo + "',1,N'照片','a.jpg',100001,2)");
            using Browser admin = Login();
            GridPage apply = Open(admin, "EAFGDMTSQ"), one = Open(admin, "EAFGDMTS1"), two = Open(admin, "EAFGDMTS2"), three = Open(admin, "EAFGDMTS3");
            // 责任认定：审核完毕后写一条服务责任兑现
            string id = apply.Add(Nv("单号", "ZRDX" + wo, "工单号", wo, "申请类别", "6", "申请说明", "工程师损坏面板",
                "EXTS1", "", "EXTI1", "100002", "EXTS2", "张三", "EXTN1", "80"));
            Assert.Equal(id, Scalar("SELECT 业务单号 FROM SGD_工单附件 WHERE 工单号='" + wo + "'").ToString());
            AssertTip(Scalar("SELECT TipID FROM SGD_特殊申请 WHERE ID=" + id), "GD_SpecialApplyAudit1");

            Assert.False(two.Lists("ID", id));
            Assert.True(one.Modify(one.Key(id), Nv("审核结果1", "1")));
            Assert.Equal(3, Int("SELECT 状态 FROM SGD_特殊申请 WHERE ID=" + id));
            Assert.False(three.Lists("ID", id));
            Assert.True(two.Modify(two.Key(id), Nv("审核结果2", "1")));
            Assert.Equal(4, Int("SELECT 状态 FROM SGD_特殊申请 WHERE ID=" + id));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SGD_服务责任兑现 WHERE 工单号='" + wo + "'"));
            Assert.True(three.Modify(three.Key(id), Nv("审核结果3", "1")));
            Assert.Equal(5, Int("SELECT 状态 FROM SGD_特殊申请 WHERE ID=" + id));
            Assert.Equal(80m, Convert.ToDecimal(Scalar("SELECT 责任兑现金额 FROM SGD_服务责任兑现 WHERE 单号='DXZR" + wo + "' AND 责任人编号=100002")));

            // 一键完工：一级审核不通过退回
            string done = apply.Add(Nv("单号", "YJWG" + wo, "工单号", wo, "申请类别", "8", "申请说明", "已修好", "EXTS1", "", "EXTI1", "", "EXTS2", "", "EXTN1", ""));
            Assert.True(one.Modify(one.Key(done), Nv("审核结果1", "0")));
            Assert.Equal(1, Int("SELECT 状态 FROM SGD_特殊申请 WHERE ID=" + done));
            Assert.Equal(5, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
        }

        [Fact]
        public void PartsDemandIsCheckedAgainstTheEngineersQuotaAndTakenFromIt()
        {
            string wo = Order(), big = Order();
            using Browser admin = Login();
            GridPage parts = Open(admin, "EAFGDMPJS"), submit = Open(admin, "EAFGDMPJT");
            Assert.Equal("1", parts.Add(Nv("工单号", wo, "备件", "1", "数量", "2", "单价", "15")));
            Assert.Equal("1", parts.Add(Nv("工单号", big, "备件", "1", "数量", "1000", "单价", "15")));
            decimal deposit = Convert.ToDecimal(Scalar("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100001"));

            // 额度（信用额度 + 押金余额 + 临时额度）不够：不改任何行
            Assert.Equal("对不起，工程师的配件申请额度不足，请先交纳配件款或申请临时额度！", submit.RowAction(submit.Key(big)).GetString());
            Assert.Equal(0, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + big + "'"));

            Assert.True(submit.Lists("工单号", wo));
            // 钩子答各配件的状态，页上原样显示
            Assert.Equal("[压缩机电容]库存不足，备件状态为【待定购】", submit.Shown(submit.RowAction(submit.Key(wo))));
            Assert.Equal(1, Int("SELECT 配件状态 FROM SGD_工单配件申请 WHERE 工单号='" + wo + "' AND 单号 LIKE 'SQGD%' AND 金额=30"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_进程反馈 WHERE 工单号='" + wo + "' AND 进程状态=7 AND 状态原因=5"));
            Assert.Equal(deposit - 30, Convert.ToDecimal(Scalar("SELECT 押金余额 FROM SBE_工程师 WHERE UserID=100001")));
            site.Execute("UPDATE SBE_工程师 SET 押金余额=" + deposit + " WHERE UserID=100001");
        }

        [Fact]
        public void FuzzyPartApplicationIsDealtIntoAPartApplication()
        {
            string wo = Order(), wo2 = Order();
            using Browser admin = Login();
            GridPage fuzzy = Open(admin, "EAFGDMMHS"), deal = Open(admin, "EAFGDMMHL"), deal2 = Open(admin, "EAFGDMMH2");
            string id = fuzzy.Add(Nv("工单号", wo, "备件名称", "电容", "备件描述", "外机启动电容", "机器型号", "KFR-35GW", "机器编号", "A1", "申请数量", "1", "申请人", "系统管理员"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_进程反馈 WHERE 工单号='" + wo + "' AND 进程状态=7 AND 状态原因=4"));
            object tip = Scalar("SELECT TipID FROM SGD_备件模糊申请 WHERE ID=" + id);
            AssertTip(tip, "BJ_FuzzyApply_Deal");

            Assert.True(deal.Modify(deal.Key(id), Nv("指定备件ID", "1", "受理状态", "1")));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单配件申请 WHERE 工单号='" + wo + "' AND 模糊申请ID=" + id + " AND 备件=1 AND 单价=15 AND 配件状态=1"));
            AssertTip(tip, "BJ_FuzzyApply_Deal", 0);

            // 说明原因的受理（ModifyRecord3 答空串为成功）：申请数量超出额度时答原因，不加配件申请
            string many = fuzzy.Add(Nv("工单号", wo2, "备件名称", "电容", "备件描述", "", "机器型号", "", "机器编号", "", "申请数量", "1000", "申请人", "系统管理员"));
            Assert.Equal("对不起，工程师的配件申请额度不足，请先交纳配件款或申请临时额度！", deal2.Save(deal2.Key(many), Nv("指定备件ID", "1", "受理状态", "1")).GetString());
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SGD_工单配件申请 WHERE 模糊申请ID=" + many));
            Assert.True(fuzzy.Modify(fuzzy.Key(many), Nv("申请数量", "2")));
            Assert.Equal("", deal2.Save(deal2.Key(many), Nv("指定备件ID", "1", "受理状态", "1")).GetString());
            Assert.Equal(2, Int("SELECT 数量 FROM SGD_工单配件申请 WHERE 模糊申请ID=" + many));
        }

        [Fact]
        public void AuditedOrderIsSettledAndItsAuditCanNoLongerBeWithdrawn()
        {
            string passed = Order(12, ",措施类别", ",1"), failed = Order(12, ",措施类别", ",1");
            using Browser admin = Login();
            GridPage audit = Open(admin, "EAFGDMGSH");
            Assert.Equal("1", audit.Add(Nv("工单号", passed, "系统单号", "XT1", "审核结果", "1", "措施类别", "1", "审核人", "系统管理员")));
            // 审核通过：工单结算（劳务费 30）
            Assert.Equal(16, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + passed + "'"));
            Assert.Equal(30m, Convert.ToDecimal(Scalar("SELECT 结算金额 FROM SCW_工单结算表 WHERE 工单号='" + passed + "' AND 结算状态=1 AND 工程师编号=100001")));
            int id = Int("SELECT ID FROM SGD_工单审核 WHERE 工单号='" + passed + "'");
            Assert.False(audit.Delete(audit.Key(id)));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单审核 WHERE ID=" + id));

            // 维修不规范：负激励 20 待审核，不结算；删去审核记录则工单回到待审核
            Assert.Equal("1", audit.Add(Nv("工单号", failed, "系统单号", "XT2", "审核结果", "2", "措施类别", "1", "审核人", "系统管理员")));
            Assert.Equal(14, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + failed + "' AND 审核通过=0"));
            object tip = Scalar("SELECT TipID FROM SGD_正负激励 WHERE 工单号='" + failed + "' AND 激励类型=-1 AND 激励金额=-20 AND 激励原因=2");
            AssertTip(tip, "GD_ZFIncentiveAudit");
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SCW_工单结算表 WHERE 工单号='" + failed + "'"));
            Assert.True(audit.Delete(audit.Key(Int("SELECT ID FROM SGD_工单审核 WHERE 工单号='" + failed + "'"))));
            Assert.Equal(12, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + failed + "' AND 审核结果 IS NULL"));
        }

        [Fact]
        public void OrdersAreDispatchedAndRedispatchedButNotToAnUnknownEngineer()
        {
            string wo = Order(1);
            using Browser admin = Login();
            GridPage dispatch = Open(admin, "EAFGDMPGD"), change = Open(admin, "EAFGDMGPD");
            Assert.Equal("工程师编号", dispatch["RowMethodArgs"]);
            Assert.Equal("", dispatch.RowAction(dispatch.Key(wo), "100002").GetString());
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单信息 WHERE 工单号='" + wo + "' AND 工单状态=5 AND 工程师编号=100002 AND 工程师=N'张三' AND 派单人编号=100001"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单派工 WHERE 工单号='" + wo + "' AND 工程师编号=100002 AND 是否改派=0 AND 单号 LIKE 'PG%'"));

            // 改派：改派记录，未定购的配件申请作废
            site.Execute("INSERT INTO SGD_工单配件申请(工单号,备件,数量,单价,配件状态,CorpID) VALUES('" + wo + "',1,1,15,1,2)");
            Assert.True(change.Lists("工单号", wo));
            Assert.Equal("", change.RowAction(change.Key(wo), "100001", "张三请假").GetString());
            Assert.Equal(1, Int("SELECT COUNT(*) FROM SGD_工单派工 WHERE 工单号='" + wo + "' AND 工程师编号=100001 AND 是否改派=1 AND 改派原因=N'张三请假'"));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SGD_工单配件申请 WHERE 工单号='" + wo + "'"));

            // 不在人员表里的工程师：改派失败，工单不变
            Assert.Equal("派工失败，请重试！", change.RowAction(change.Key(wo), "999001", "试试").GetString());
            Assert.Equal(100001, Int("SELECT 工程师编号 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
            Assert.Equal(2, Int("SELECT COUNT(*) FROM SGD_工单派工 WHERE 工单号='" + wo + "'"));

            // 派工给不在人员表里的工程师：开了事务后出错，事务没有结束；此后别的页面写入的照样生效
            string other = Order(1), next = Order(0);
            JsonElement error = dispatch.Call("InvokeMethod2", new { method = dispatch["RowMethod"], param0 = other, param1 = "999001" }, "error");
            Assert.Equal("System.NullReferenceException", error.GetProperty("Type").GetString());
            Assert.Equal(1, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + other + "'"));
            GridPage accept = Open(admin, "EAFGDMACC");
            Assert.True(accept.RowAction(accept.Key(next)).GetBoolean());
            Assert.Equal(1, Int("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + next + "'"));
        }

        [Fact]
        public void PartsUsedLowerTheEngineersStockAndCancellingPutsThemBack()
        {
            string wo = Order();
            using Browser admin = Login();
            GridPage used = Open(admin, "EAFGDMPJY"), submit = Open(admin, "EAFGDMPJU"), old = Open(admin, "EAFGDMJJD"), cancel = Open(admin, "EAFGDMQXP");
            int stock = Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=100001 AND 备件=1 AND 备件批次='P2026001'");
            Assert.Equal("1", used.Add(Nv("工单号", wo, "备件", "1", "备件批次", "P2026001", "数量", "2", "单价", "15", "配件来源", "0", "工程师编号", "100001", "工程师", "系统管理员")));
            int ai = Int("SELECT AI FROM SGD_工单配件使用 WHERE 工单号='" + wo + "'");
            // 换下的旧件登记到新件上
            string oldId = old.Add(Nv("工单号", wo, "旧件", "1", "数量", "2", "新件AI", ai.ToString(), "旧件去向", "1", "是否返厂", "1"));
            Assert.Equal(oldId, Scalar("SELECT 旧件登记 FROM SGD_工单配件使用 WHERE AI=" + ai).ToString());
            Assert.Equal(1, Int("SELECT 是否返厂 FROM SGD_工单配件使用 WHERE AI=" + ai));
            Assert.True(old.Modify(old.Key(oldId), Nv("数量", "1")));

            Assert.True(submit.Lists("工单号", wo));
            Assert.Equal("", submit.RowAction(submit.Key(wo)).GetString());
            Assert.Equal(stock - 2, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=100001 AND 备件=1 AND 备件批次='P2026001'"));
            Assert.Equal(1, Int("SELECT 状态 FROM SGD_工单配件使用 WHERE AI=" + ai));
            Assert.False(submit.Lists("工单号", wo));

            // 取消已提交的配件使用：库存还回，旧件登记删去
            Assert.True(cancel.Lists("AI", ai.ToString()));
            Assert.True(cancel.Delete(cancel.Key(ai)));
            Assert.Equal(stock, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=100001 AND 备件=1 AND 备件批次='P2026001'"));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SGD_维修旧件登记 WHERE ID=" + oldId));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SGD_工单配件使用 WHERE AI=" + ai));
        }

        [Fact]
        public void DeletingAnUnsubmittedPartUseDeletesItsOldPart()
        {
            string wo = Order();
            using Browser admin = Login();
            GridPage used = Open(admin, "EAFGDMPJY"), old = Open(admin, "EAFGDMJJD");
            Assert.Equal("1", used.Add(Nv("工单号", wo, "备件", "1", "备件批次", "P2026001", "数量", "1", "单价", "15", "配件来源", "0", "工程师编号", "100001", "工程师", "系统管理员")));
            int ai = Int("SELECT AI FROM SGD_工单配件使用 WHERE 工单号='" + wo + "'");
            string oldId = old.Add(Nv("工单号", wo, "旧件", "1", "数量", "1", "新件AI", ai.ToString(), "旧件去向", "1", "是否返厂", "0"));
            int stock = Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=100001 AND 备件=1 AND 备件批次='P2026001'");
            Assert.True(used.Delete(used.Key(ai)));
            Assert.Equal(0, Int("SELECT COUNT(*) FROM SGD_维修旧件登记 WHERE ID=" + oldId));
            Assert.Equal(stock, Int("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号=100001 AND 备件=1 AND 备件批次='P2026001'"));
        }

        [Fact]
        public void OrdersAreHandedInCollectedAndReceived()
        {
            string a = Order(10, ",交单金额", ",50"), b = Order(10, ",交单金额", ",70"), c = Order(10);
            site.Execute("INSERT INTO SCW_工单结算表(工单号,结算状态,是否结算工资,CorpID) VALUES('" + a + "',3,0,2)");
            string vno = "SD" + a;
            using Browser admin = Login();
            GridPage hand = Open(admin, "EAFGDMJDD"), hand2 = Open(admin, "EAFGDMJD2"), collect = Open(admin, "EAFGDMJDH"), get = Open(admin, "EAFGDMSDD");
            // 交单：收单金额按工单的交单金额合计
            Assert.Equal("1", hand.Add(Nv("单号", vno, "工单号", a + "," + b, "收单金额", "0", "备注", "")));
            Assert.Equal(120m, Convert.ToDecimal(Scalar("SELECT 收单金额 FROM SGD_工单收单 WHERE 单号='" + vno + "'")));
            Assert.Equal(2, Int("SELECT COUNT(*) FROM SGD_工单收单明细 WHERE 收单号='" + vno + "' AND 状态=0"));
            Assert.Equal(2, Int("SELECT COUNT(*) FROM SGD_工单信息 WHERE 工单号 IN('" + a + "','" + b + "') AND 收单状态=1 AND 交单人=N'系统管理员'"));
            Assert.Equal(2, Int("SELECT 结算状态 FROM SCW_工单结算表 WHERE 工单号='" + a + "'"));

            // 汇总交单给呼叫中心，呼叫中心收单
            Assert.Equal("交单汇总", collect["PageMethodText"]);
            Assert.Equal("", collect.PageAction(a + ";" + b, "两单").GetString());
            string jd = Scalar("SELECT 交单号 FROM SGD_工单收单明细 WHERE 工单号='" + a + "'").ToString();
            Assert.Equal(2, Int("SELECT 工单数 FROM SGD_工单交单 WHERE 单号='" + jd + "' AND 备注=N'两单'"));
            Assert.True(get.Lists("单号", jd));
            Assert.True(get.RowAction(get.Key(jd)).GetBoolean());
            Assert.Equal(2, Int("SELECT COUNT(*) FROM SGD_工单信息 WHERE 工单号 IN('" + a + "','" + b + "') AND 收单状态=2 AND 收单人=N'系统管理员'"));
            Assert.Equal(2, Int("SELECT COUNT(*) FROM SGD_工单收单明细 WHERE 交单号='" + jd + "' AND 状态=1"));
            Assert.False(get.Lists("单号", jd));

            // 交单并直接收单
            Assert.Equal("1", hand2.Add(Nv("单号", "SD" + c, "工单号", c, "收单金额", "0", "备注", "")));
            Assert.Equal(2, Int("SELECT 收单状态 FROM SGD_工单信息 WHERE 工单号='" + c + "'"));
            Assert.Equal(1, Int("SELECT 状态 FROM SGD_工单收单明细 WHERE 工单号='" + c + "'"));
        }

        [Fact]
        public void MachineTakenWithAnOtherAmountWaitsForAudit()
        {
            string wo = Order(10), same = Order(10);
            using Browser admin = Login();
            GridPage take = Open(admin, "EAFGDMQJD"), audit = Open(admin, "EAFGDMQJS");
            Assert.Equal("1", take.Add(Nv("工单号", same, "结单金额", "100", "实收金额", "100")));
            Assert.Equal(1, Int("SELECT 审核状态 FROM SGD_工单取机 WHERE 工单号='" + same + "'"));
            Assert.Equal("1", take.Add(Nv("工单号", wo, "结单金额", "100", "实收金额", "80")));
            Assert.Equal(1, Int("SELECT 取机状态 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
            int id = Int("SELECT ID FROM SGD_工单取机 WHERE 工单号='" + wo + "' AND 审核状态=0");
            Assert.True(audit.Lists("ID", id.ToString()));
            Assert.False(audit.Lists("工单号", same));
            Assert.True(audit.Modify(audit.Key(id), Nv("审核状态", "1")));
            Assert.Equal(80m, Convert.ToDecimal(Scalar("SELECT 收费金额 FROM SGD_工单信息 WHERE 工单号='" + wo + "'")));
        }

        [Fact]
        public void PenaltyIsAuditedAppealedByTheEngineerAndAuditedAgain()
        {
            string wo = Order();
            using Browser admin = Login();
            GridPage add = Open(admin, "EAFGDMJLD"), audit = Open(admin, "EAFGDMJLS"), again = Open(admin, "EAFGDMJLR");
            string id = add.Add(Nv("工单号", wo, "激励对象编号", "100002", "激励对象", "张三", "激励类型", "-1", "激励原因", "1", "激励金额", "-30", "激励说明", ""));
            AssertTip(Scalar("SELECT TipID FROM SGD_正负激励 WHERE ID=" + id), "GD_ZFIncentiveAudit");
            Assert.Equal("用户投诉", Scalar("SELECT Detail FROM CO_MsgTip WHERE ID=" + Scalar("SELECT TipID FROM SGD_正负激励 WHERE ID=" + id)));

            Assert.True(audit.Modify(audit.Key(id), Nv("处理状态", "1", "审核意见", "属实")));
            object toEngineer = Scalar("SELECT TipID FROM SGD_正负激励 WHERE ID=" + id);
            Assert.Equal("100002", Scalar("SELECT Persons FROM CO_MsgTip WHERE ID=" + toEngineer).ToString());
            Assert.Equal("用户投诉(-30.00)", Scalar("SELECT Detail FROM CO_MsgTip WHERE ID=" + toEngineer).ToString());
            Assert.EndsWith("fc=RALVORIA_ZFIncentiveAppeal", Scalar("SELECT Url FROM CO_MsgTip WHERE ID=" + toEngineer).ToString());

            using (Browser engineer = Login("100002"))
            {
                GridPage appeal = Open(engineer, "EAFGDMJLA");
                Assert.True(appeal.Lists("ID", id));
                Assert.True(appeal.Modify(appeal.Key(id), Nv("申诉理由", "用户不在家", "处理状态", "3")));
            }
            object toAuditor = Scalar("SELECT TipID FROM SGD_正负激励 WHERE ID=" + id);
            AssertTip(toAuditor, "GD_ZFIncentiveAppealAudit");
            Assert.Equal("工程师【张三】负激励申诉再审核", Scalar("SELECT Title FROM CO_MsgTip WHERE ID=" + toAuditor));
            Assert.True(again.Lists("ID", id));
            Assert.True(again.Modify(again.Key(id), Nv("处理状态", "4", "审核意见", "撤销")));
            Assert.Equal(4, Int("SELECT 处理状态 FROM SGD_正负激励 WHERE ID=" + id));
            Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + toAuditor));
        }

        [Fact]
        public void OrderChangeRequestIsTippedAndAudited()
        {
            string wo = Order();
            using Browser admin = Login();
            GridPage request = Open(admin, "EAFGDMXGD"), audit = Open(admin, "EAFGDMXGS");
            string ai = request.Add(Nv("工单号", wo, "修改原因", "1", "修改说明", "电话登记错"));
            Assert.True(int.Parse(ai) > 0);
            object tip = Scalar("SELECT TipID FROM SGD_工单信息修改 WHERE AI=" + ai);
            AssertTip(tip, "GD_WOInfoModifyAudit");
            Assert.Equal("登记错误", Scalar("SELECT Detail FROM CO_MsgTip WHERE ID=" + tip));
            Assert.True(audit.Modify(audit.Key(ai), Nv("审核状态", "3")));
            Assert.Equal(0, Int("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tip));
            Assert.False(audit.Lists("AI", ai));
        }
    }
}
