using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Net;
using System.Text.RegularExpressions;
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

        /// <summary>
        /// 页面上的表单字段，如同浏览器提交时：有 name 的 input（未勾选的复选框除外，禁用的除外）与 select 的选中项
        /// </summary>
        static Dictionary<string, string> FormOf(string html)
        {
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, @"<input\b[^>]*>"))
            {
                Match n = Regex.Match(input.Value, @"\bname=""([^""]*)""");
                if (!n.Success || input.Value.Contains("disabled=") || (input.Value.Contains("type=\"checkbox\"") && !input.Value.Contains("checked"))) continue;
                Match v = Regex.Match(input.Value, @"\bvalue=""([^""]*)""");
                form[n.Groups[1].Value] = v.Success ? WebUtility.HtmlDecode(v.Groups[1].Value) : "";
            }
            foreach (Match select in Regex.Matches(html, @"<select name=""([^""]*)""([^>]*)>(.*?)</select>", RegexOptions.Singleline))
            {
                if (select.Groups[2].Value.Contains("disabled=")) continue;
                Match sel = Regex.Match(select.Groups[3].Value, @"<option selected=""selected"" value=""([^""]*)""");
                if (!sel.Success) sel = Regex.Match(select.Groups[3].Value, @"<option\b[^>]*\bvalue=""([^""]*)""");
                form[select.Groups[1].Value] = sel.Success ? sel.Groups[1].Value : "";
            }
            return form;
        }

        /// <summary>
        /// 打开 page（带查询串），改动 changes 中的字段后以 act 提交，返回页面的答复
        /// </summary>
        static string Submit(Browser browser, string page, string query, string act, Dictionary<string, string> changes)
        {
            var form = FormOf(browser.Get(page + "?" + query).Body);
            foreach (var c in changes) form[c.Key] = c.Value;
            return browser.PostForm(page + "?act=" + act + "&" + query, form).Body;
        }

        /// <summary>
        /// 工程师 100001 名下一批新件（批次 batch，库存 stock）与工单 wo 使用其中 used 个（如同配件使用表格录入的未提交行）
        /// </summary>
        void PartsUsed(string wo, string batch, int stock, int used)
        {
            site.Execute("INSERT INTO SCK_工程师新件库存(工程师编号,工程师,备件,备件批次,进货单价,领用数量,库存数量,子公司,CorpID) VALUES(100001,'系统管理员',1,'" + batch + "',10," + stock + "," + stock + ",1,2)");
            site.Execute("INSERT INTO SGD_工单配件使用(工单号,备件,备件批次,数量,单价,配件来源,状态,工程师编号,工程师,CorpID) VALUES('" + wo + "',1,'" + batch + "'," + used + ",15,1,0,100001,'系统管理员',2)");
        }

        object Stock(string batch)
        {
            return site.Scalar("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 备件批次='" + batch + "'");
        }

        /// <summary>
        /// 一个 .xlsx 文件：一个名为 sheet 的工作表，rows 的每一项为一行（首行为列名），字符串放在共享字符串表中
        /// </summary>
        static byte[] Xlsx(string sheet, params string[][] rows)
        {
            var strings = rows.SelectMany(r => r).Distinct().ToList();
            string Cell(int r, int c, string v) => "<c r=\"" + (char)('A' + c) + (r + 1) + "\" t=\"s\"><v>" + strings.IndexOf(v) + "</v></c>";
            string ns = "http://schemas.openxmlformats.org/";
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"" + ns + "package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\"/>"
                    + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = "<Relationships xmlns=\"" + ns + "package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + ns + "officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = "<workbook xmlns=\"" + ns + "spreadsheetml/2006/main\" xmlns:r=\"" + ns + "officeDocument/2006/relationships\"><sheets><sheet name=\"" + sheet + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = "<Relationships xmlns=\"" + ns + "package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + ns + "officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/>"
                    + "<Relationship Id=\"rId2\" Type=\"" + ns + "officeDocument/2006/relationships/sharedStrings\" Target=\"sharedStrings.xml\"/></Relationships>",
                ["xl/sharedStrings.xml"] = "<sst xmlns=\"" + ns + "spreadsheetml/2006/main\">" + string.Concat(strings.Select(x => "<si><t>" + SecurityElement.Escape(x) + "</t></si>")) + "</sst>",
                ["xl/worksheets/sheet1.xml"] = "<worksheet xmlns=\"" + ns + "spreadsheetml/2006/main\"><sheetData>"
                    + string.Concat(rows.Select((r, i) => "<row r=\"" + (i + 1) + "\">" + string.Concat(r.Select((v, c) => Cell(i, c, v))) + "</row>")) + "</sheetData></worksheet>",
            };
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
                    foreach (var part in parts)
                        using (var w = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                            w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + part.Value);
                return ms.ToArray();
            }
        }

        static string Import(Browser browser, string page, byte[] file)
        {
            string body = browser.PostBackFile(page, new Dictionary<string, string> { ["sheetName"] = "", ["btnSubmit"] = "导入" }, "fileUpload", "import.xlsx", file).Body;
            return Regex.Match(body, @"ReturnResult\('([^']*)'\)").Groups[1].Value;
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
                PartsUsed(wo, "BD-1", 3, 1);
                string page = browser.Get("/gd/gddeclaration.aspx?gid=" + wo).Body;
                Assert.Equal("报单测试", Browser.Hidden(page, "用户姓名"));
                Assert.Equal("格力挂机", Browser.Hidden(page, "电器名称"));
                // 配件框：只查询的表格页列出该工单用的配件
                var parts = new GridPage(browser, Regex.Match(page, "<iframe src=\"([^\"]+)\"").Groups[1].Value);
                Assert.StartsWith("/hdgrid/hdqrid.aspx?fc=GD_PartUsedQuery", parts.Address);
                Assert.Equal("压缩机电容:BD-1:1", string.Join(";", parts.Rows().Select(r => r.GetProperty("备件名称") + ":" + r.GetProperty("备件批次") + ":" + r.GetProperty("数量"))));
                // 如同页上的“报单”：改乡镇，报单地区取表单的地区，整个表单提交
                var form = FormOf(page);
                form["乡镇"] = "11010102"; form["交通距离"] = "5"; form["SubID"] = "1";
                form["报单区县"] = form["区县"]; form["报单乡镇"] = form["乡镇"]; form["报单村"] = form["村"]; form["报单距离"] = form["交通距离"];
                Assert.Equal("", browser.PostForm("/gd/gddeclaration.aspx?act=submit", form).Body);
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
        public void AreaPickersShowTheUnitsDistrictsAndTownsAndFillTheSettings()
        {
            using (var browser = Admin())
            {
                string county = browser.Get("/sys/selectcounty.aspx").Body, town = browser.Get("/sys/selecttown.aspx?districtids=110101,110102").Body;
                Assert.Contains("this.nodes['1_110102']=\\\"text:西城区", county);
                Assert.Contains("xx11010201']=\\\"text:西长安街道", town);
                string area = browser.Get("/baseinfo/serviceareaselect.aspx").Body;
                Assert.Contains("d110102_t11010201", area);
                Assert.Contains("d110101_t11010101", area);

                // 业务参数打开的选择页：点节点时交给打开者的字段与编号；字段是业务参数页上的编号框，旁有名称框
                var picks = new[] { Picked(county, "西城区"), Picked(town, "西长安街道"), Picked(area, "东城区"), Picked(area, "东华街道") };
                Assert.Equal(new[] { "SYS_ServiceDistrictID", "110102", "SYS_ServiceTownID", "11010201", "SYS_ServiceDistrictID", "110101", "SYS_ServiceTownID", "11010101" }, picks.SelectMany(p => p));
                string set = browser.Get("/admin/functionset.aspx").Body;
                foreach (var pick in picks)
                {
                    Assert.Contains("name=\"" + pick[0] + "\" class=\"cfg\"", set);
                    Assert.Contains("id=\"" + pick[0].Replace("ID", "Name") + "\"", set);
                }
            }
        }

        /// <summary>
        /// 选择页上点名为 name 的节点时 tree.js 交给打开者 onTreePicked 的字段与编号：节点编号去掉前缀，字段取自页上 treeShow 的选取表
        /// </summary>
        static string[] Picked(string page, string name)
        {
            Match node = Regex.Match(page, @"nodes\['\w+?_(\D*)(\d+)'\]=\\""text:" + name + ";");
            Assert.True(node.Success, page);
            return new[] { Regex.Match(page, "'" + node.Groups[1].Value + "': '(\\w+)'").Groups[1].Value, node.Groups[2].Value };
        }
        [Fact]
        public void OrderIsViewedInDetail()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gd/reg.aspx", "详情测试", "13922220005");
                string page = browser.Get("/gd/gddetail.aspx?gid=" + wo).Body;
                Assert.Equal("详情测试", Browser.Hidden(page, "姓名"));
                Assert.Equal(wo, Browser.Hidden(page, "工单号"));
                Assert.Equal("0", Browser.Hidden(page, "工单状态"));
            }
        }

        [Fact]
        public void ResultFeedbackCompletesOrderAndTakesPartsFromEngineerStock()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gds/reg.aspx", "反馈测试", "13922220006");
                PartsUsed(wo, "RF-1", 5, 2);
                Assert.Equal("1,缺氟", browser.Get("/gd/resultfeedback.aspx?act=getmalcause&malcase=1").Body);
                Assert.Equal("1,加氟", browser.Get("/gd/resultfeedback.aspx?act=getmeasuretype&malcause=1&brand=1").Body);
                Assert.Equal("80.00$", browser.Get("/gd/resultfeedback.aspx?act=getSFee&maltype=1&model=1&ralvoria=100001").Body);
                Assert.Equal("", Submit(browser, "/gd/resultfeedback.aspx", "gid=" + wo, "submit", new Dictionary<string, string>
                {
                    ["故障现象"] = "1", ["故障原因"] = "1", ["措施类别"] = "1", ["SFee"] = "80", ["机器号"] = "RF-MACHINE-1",
                }));
                var order = site.Query("SELECT 工单状态,措施类别,劳务费,录单人编号,机器号 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").Rows[0];
                Assert.Equal(10, order["工单状态"]);
                Assert.Equal(1, order["措施类别"]);
                Assert.Equal(100001L, order["录单人编号"]);
                Assert.Equal("RF-MACHINE-1", order["机器号"]);
                Assert.Equal(3, Stock("RF-1"));
                Assert.Equal(1, site.Scalar("SELECT 状态 FROM SGD_工单配件使用 WHERE 工单号='" + wo + "'"));
            }
        }

        [Fact]
        public void OutOfWarrantySettlementWaitsForItsAuditToDoneOrBack()
        {
            using (var browser = Admin())
            {
                // 单位设置 BaoWaiSettleAudit：填了保外结算单位的工单提交后待审核（9），提醒审核人
                string yes = Register(browser, "/gds/reg.aspx", "保外结算甲", "13922220027"), no = Register(browser, "/gds/reg.aspx", "保外结算乙", "13922220028");
                foreach (string wo in new[] { yes, no })
                    Assert.Equal("", Submit(browser, "/gd/resultfeedback.aspx", "gid=" + wo, "submit", new Dictionary<string, string> { ["措施类别"] = "1", ["保外结算单位ID"] = "1", ["保外结算单位"] = "保外单位" }));
                Assert.Equal(9, site.Scalar("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + yes + "'"));
                object tip = site.Scalar("SELECT TipID FROM SGD_工单信息 WHERE 工单号='" + yes + "'");
                Assert.Equal("100001", site.Scalar("SELECT Persons FROM CO_MsgTip WHERE ID=" + tip));
                Assert.EndsWith("fc=GD_WOBaoWaiSettleAudit", site.Scalar("SELECT Url FROM CO_MsgTip WHERE ID=" + tip).ToString());

                var settle = new GridPage(site, browser, "EAFGDMBWS");
                Assert.True(settle.RowAction(settle.Key(yes), "1").GetBoolean());
                Assert.True(settle.RowAction(settle.Key(no), "0").GetBoolean());
                Assert.Equal(10, site.Scalar("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + yes + "'"));
                Assert.Equal(5, site.Scalar("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + no + "'"));
                Assert.Equal(0, site.Scalar("SELECT Enabled FROM CO_MsgTip WHERE ID=" + tip));
                Assert.False(settle.Lists("工单号", yes));
            }
        }

        [Fact]
        public void ResultSavedAsDraftKeepsStateAndStock()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gds/reg.aspx", "暂存测试", "13922220007");
                PartsUsed(wo, "RF-2", 4, 1);
                Assert.Equal("", Submit(browser, "/gd/resultfeedback.aspx", "gid=" + wo, "save", new Dictionary<string, string> { ["措施描述"] = "待换件" }));
                Assert.Equal(5, site.Scalar("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
                Assert.Equal("待换件", site.Scalar("SELECT 措施描述 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
                Assert.Equal(4, Stock("RF-2"));
                // 电器名称已不在基础资料中的工单照样打开
                site.Execute("UPDATE SBI_用户电器信息 SET 电器名称=99 WHERE ID=(SELECT 用户机器 FROM SGD_工单信息 WHERE 工单号='" + wo + "')");
                Assert.Equal(HttpStatusCode.OK, browser.Get("/gd/resultfeedback.aspx?gid=" + wo).Status);
            }
        }

        [Fact]
        public void ModificationOfAFinishedOrderIsApprovedAndBooksItsNewParts()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gds/reg.aspx", "修改审核测试", "13922220008");
                Assert.Equal("", Submit(browser, "/gd/resultfeedback.aspx", "gid=" + wo, "submit", new Dictionary<string, string> { ["措施类别"] = "1" }));
                string ai = site.Scalar("INSERT INTO SGD_工单信息修改(工单号,修改说明,CorpID,审核状态) VALUES('" + wo + "','补录配件',2,0);SELECT SCOPE_IDENTITY()").ToString();
                PartsUsed(wo, "MD-1", 6, 2);
                Assert.Equal("", Submit(browser, "/gd/gdmoidfy.aspx", "gid=" + wo + "&ai=" + ai, "submit", new Dictionary<string, string> { ["备注"] = "已补录" }));
                Assert.Equal(3, site.Scalar("SELECT 审核状态 FROM SGD_工单信息修改 WHERE AI=" + ai));
                Assert.Equal("已补录", site.Scalar("SELECT 备注 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
                Assert.Equal(4, Stock("MD-1"));
            }
        }

        [Fact]
        public void ModifyingAnUnfinishedOrderNeedsItsRequestAndBooksNoParts()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gds/reg.aspx", "未完工修改", "13922220009");
                PartsUsed(wo, "MD-2", 6, 2);
                Assert.NotEqual("", Submit(browser, "/gd/gdmoidfy.aspx", "gid=" + wo, "save", new Dictionary<string, string> { ["备注"] = "没有修改申请" }));
                Assert.Null(site.Scalar("SELECT 备注 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));

                // 修改申请（表格 GD_WOInfoModify 新增），审核表格该行的“修改工单”打开修改页（gid 与 ai）
                string ai = new GridPage(site, browser, "GD_WOInfoModify").Add(new { 工单号 = wo, 修改原因 = "1", 修改说明 = "改备注" });
                var audit = new GridPage(site, browser, "GD_WOInfoModifyAudit");
                string link = audit.Link(audit.Key(ai), "修改工单");
                Assert.Equal("/gd/gdmoidfy.aspx?gid=" + wo + "&ai=" + ai, link);
                Assert.Equal("", Submit(browser, "/gd/gdmoidfy.aspx", link.Split('?')[1], "save", new Dictionary<string, string> { ["备注"] = "只改备注" }));
                Assert.Equal("只改备注", site.Scalar("SELECT 备注 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
                Assert.Equal(3, site.Scalar("SELECT 审核状态 FROM SGD_工单信息修改 WHERE AI=" + ai));
                Assert.False(audit.Lists("AI", ai));
                Assert.Equal(6, Stock("MD-2"));
                Assert.Equal(0, site.Scalar("SELECT 状态 FROM SGD_工单配件使用 WHERE 工单号='" + wo + "'"));
                Assert.Equal(5, site.Scalar("SELECT 工单状态 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
            }
        }

        [Fact]
        public void OrderIsModifiedAndAFinishedCustomerStaysFixed()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gd/reg.aspx", "工单修改测试", "13922220010");
                Assert.Equal("", Submit(browser, "/gd/modi.aspx", "id=" + wo, "submit", new Dictionary<string, string> { ["反映情况"] = "改为漏水", ["住址"] = "新住址 1 号" }));
                Assert.Equal("改为漏水", site.Scalar("SELECT 反映情况 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
                Assert.Equal("新住址 1 号", site.Scalar("SELECT 住址 FROM SBI_用户信息 WHERE 电话1='13922220010'"));
                // 保外的工单打开时选中保外，只改别的字段保存后仍是保外
                Assert.Equal("", Submit(browser, "/gd/modi.aspx", "id=" + wo, "submit", new Dictionary<string, string> { ["保修类型"] = "1" }));
                Assert.Equal("", Submit(browser, "/gd/modi.aspx", "id=" + wo, "submit", new Dictionary<string, string> { ["反映情况"] = "又漏水" }));
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT 保修类型 FROM SGD_工单信息 WHERE 工单号='" + wo + "'")));

                // 没有乡镇的老用户的工单也能打开
                site.Execute("UPDATE SBI_用户信息 SET 乡镇=NULL WHERE 电话1='13922220010'");
                Assert.Contains("name=\"姓名\"", browser.Get("/gd/modi.aspx?id=" + wo).Body);
                site.Execute("UPDATE SGD_工单信息 SET 工单状态=10 WHERE 工单号='" + wo + "'");
                string page = browser.Get("/gd/modi.aspx?id=" + wo).Body;
                Assert.Matches("<input name=\"姓名\"[^>]*disabled=\"disabled\"", page);
            }
        }

        [Fact]
        public void EngineersFitForTheOrderAreListedAndOnePicked()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gd/reg.aspx", "派工筛选测试", "13922220011");
                string where = WebUtility.HtmlDecode(Regex.Match(browser.Get("/gd/hdgrid/selgcs.aspx?gid=" + wo).Body, "id=\"SqlWhere\" value=\"([^\"]*)\"").Groups[1].Value);
                Assert.Contains("CHARINDEX('2',工程师类别)>0", where);
                Assert.Contains("CHARINDEX('t11010101',服务区域)>0", where);
                Assert.Contains("CHARINDEX('p1',保内维修权限)>0", where);
                // 页面脚本：本单位符合条件的工程师，选中的派工（WODispatch）；t=1 时改派（WOChangeDispatch，另带改派原因）
                var engineers = GridPage.Call(browser, "", "GetPagingTable", new { connStr = "HDSSqlConnStr", tableName = "SBE_工程师", selectedFields = "UserID,工程师,工程师类别", keyField = "UserID", pageSize = 100, pageIndex = 1, sqlWhere = "CorpID=2 AND " + where, orderBy = "ORDER BY UserID" })
                    .GetProperty("Rows").EnumerateArray().Select(r => r.GetProperty("UserID").ToString()).ToList();
                Assert.Contains("100001", engineers);
                Assert.DoesNotContain("100171", engineers);
                const string hooks = ",CALDATO.BIZ.Lib.AjaxInvoke, Enterprise.Web";
                Assert.Equal("", GridPage.Call(browser, "", "InvokeMethod2", new { method = "WODispatch" + hooks, param0 = wo, param1 = "100001" }).GetString());
                var order = site.Query("SELECT 工单状态,工程师编号,工程师 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").Rows[0];
                Assert.Equal(new object[] { 5, 100001L, "系统管理员" }, order.ItemArray);
                // 改派表格的行链接打开改派模式（t=1）的本页，选中的工程师经 WOChangeDispatch 改派，另带改派原因
                GridPage change = new GridPage(site, browser, "GD_WOChangeDispatch");
                string link = change.Link(change.Key(wo), "选工程师改派");
                Assert.Equal("/gd/hdgrid/selgcs.aspx?gid=" + wo + "&t=1", link);
                Assert.Contains("id=\"IsApplyPart\"", browser.Get(link).Body);
                Assert.Equal("", GridPage.Call(browser, "", "InvokeMethod3", new { method = "WOChangeDispatch" + hooks, param0 = wo, param1 = "100001", param2 = "用户改约" }).GetString());
                Assert.Equal("0:;1:用户改约", string.Join(";", site.Query("SELECT 是否改派,改派原因 FROM SGD_工单派工 WHERE 工单号='" + wo + "' ORDER BY 单号").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + ":" + r[1])));
            }
        }
        [Fact]
        public void BaseDataPagesSaveTheUnitsChoices()
        {
            using (var browser = Admin())
            {
                Assert.Contains("var checkedNodes = \"1\"", browser.Get("/gd/ms/dqtypeset.aspx").Body);
                Assert.Equal("", browser.Get("/gd/ms/dqtypeset.aspx?act=save&addids=2").Body);
                Assert.Equal(1, site.Scalar("SELECT COUNT(*) FROM SBS_电器类别设置 WHERE CorpID=2 AND 电器类别=2"));
                Assert.Equal("", browser.Get("/gd/ms/dqnameset.aspx?act=save&addids=21").Body);
                Assert.Contains("x2_xx21", browser.Get("/gd/ms/dqnameset.aspx").Body);
                Assert.Equal("", browser.Get("/gd/ms/dqbrandset.aspx?act=save&addids=3").Body);
                Assert.Equal("", browser.Get("/gd/ms/dqbrandset.aspx?act=save&addids=3").Body);
                Assert.Equal(1, site.Scalar("SELECT COUNT(*) FROM SBS_电器品牌设置 WHERE CorpID=2 AND 电器品牌=3"));
                Assert.Equal("", browser.Get("/gd/ms/servicetypeset.aspx?act=save&addids=7").Body);
                Assert.Equal("", browser.Get("/gd/ms/servicetypeset.aspx?act=save&delids=7").Body);
                Assert.Equal(0, site.Scalar("SELECT COUNT(*) FROM SBS_服务类别设置 WHERE CorpID=2 AND 服务类别=7"));
                Assert.Contains("var checkedNodes = \"1,2\"", browser.Get("/gd/ms/servicetypeset.aspx").Body);

                Assert.Equal("", browser.Get("/gd/ms/dqnamebrandset.aspx?act=save&addids=213").Body);
                Assert.Equal(1, site.Scalar("SELECT COUNT(*) FROM SBS_电器名称品牌设置 WHERE CorpID=2 AND 电器名称品牌=213"));
            }
        }

        [Fact]
        public void NameBrandTreesShowTheUnitsChoices()
        {
            using (var browser = Admin())
            {
                Assert.Contains("n11_p111", browser.Get("/baseinfo/dqnamebrandselect.aspx").Body);
                Assert.Contains("xx11_xxx111", browser.Get("/gd/ms/dqnamebrandset.aspx").Body);
            }
        }

        [Fact]
        public void ModelsAreImportedFromExcelOnce()
        {
            byte[] file = Xlsx("型号",
                new[] { "电器类别", "电器名称", "电器品牌", "电器型号", "电器尺寸" },
                new[] { "空调", "挂机", "格力", "IMP-26GW", "1P" },
                new[] { "空调", "柜机", "美的", "IMP-72LW", "3P" });
            using (var browser = Admin())
            {
                Assert.Equal("成功导入2条记录！忽略已存在0记录！", Import(browser, "/baseinfo/inputmodeldata_fromexcel.aspx", file));
                Assert.Equal("成功导入0条记录！忽略已存在2记录！", Import(browser, "/baseinfo/inputmodeldata_fromexcel.aspx", file));
                var row = site.Query("SELECT 电器类别,电器名称,电器品牌,电器尺寸,状态,录入单位 FROM SBI_电器型号 WHERE 电器型号='IMP-72LW'").Rows;
                Assert.Single(row);
                Assert.Equal(new object[] { 1, 12, 2, "3P", 1, 2 }, row[0].ItemArray);
            }
        }

        [Fact]
        public void ImportWithWrongColumnsIsRefused()
        {
            byte[] file = Xlsx("型号", new[] { "类别", "名称", "品牌", "型号", "尺寸" }, new[] { "空调", "挂机", "格力", "BAD-1", "1P" });
            using (var browser = Admin())
            {
                Assert.Equal("数据格式有误！", Import(browser, "/baseinfo/inputmodeldata_fromexcel.aspx", file));
                Assert.Equal("数据格式有误！", Import(browser, "/baseinfo/leadinmeasuretype_fromexcel.aspx", file));
                Assert.Equal(0, site.Scalar("SELECT COUNT(*) FROM SBI_电器型号 WHERE 电器型号='BAD-1'"));
            }
        }

        [Fact]
        public void MeasureTypesAreImportedFromExcel()
        {
            byte[] file = Xlsx("措施",
                new[] { "工单类别", "电器类别", "电器名称", "电器品牌", "服务类别", "故障现象", "故障原因", "措施类别", "网点措施类别", "工厂措施类别", "需换配件", "上传附件", "启用日期", "失效日期", "适用类型" },
                new[] { "维修", "空调", "挂机", "格力", "故障维修", "1", "1", "换电容", "二级", "A类", "是", "", "2026-01-01", "2027-12-31", "保内" });
            using (var browser = Admin())
            {
                Assert.StartsWith("成功导入1条", Import(browser, "/baseinfo/leadinmeasuretype_fromexcel.aspx", file));
                Assert.StartsWith("成功导入0条", Import(browser, "/baseinfo/leadinmeasuretype_fromexcel.aspx", file));
                var row = site.Query("SELECT ID,工单类别,电器品牌,服务类别,措施等级,工厂措施等级,需换配件,适用类型,CorpID FROM SBI_措施类别 WHERE 措施类别='换电容'").Rows;
                Assert.Single(row);
                Assert.StartsWith("2", row[0]["ID"].ToString());
                Assert.Equal(new object[] { 1, 1, 2, 2, 1, 1, 0, 2 }, row[0].ItemArray.Skip(1).ToArray());
                Assert.Equal(row[0]["ID"] + ",换电容", browser.Get("/gd/resultfeedback.aspx?act=getmeasuretype&malcause=1&brand=1").Body);
            }
        }
        [Fact]
        public void WorkOrderMenusAreOnTheAdministratorsWorkbenchOnly()
        {
            var menuType = new Dictionary<string, string> { ["menuType"] = "0" };
            using (var browser = Admin())
            {
                string menu = browser.PostForm("/Handler/Default.ashx?action=Createmenu&Systemid=EAF", menuType).Body;
                Assert.Contains("工单管理", menu);
                Assert.Contains("/gd/regentrance.aspx", menu);
                Assert.Contains("/gd/ms/dqtypeset.aspx", menu);
                Assert.Contains("/baseinfo/inputmodeldata_fromexcel.aspx", menu);
            }
            using (var user = site.NewBrowser())
            {
                Assert.StartsWith("1$", user.Login("100002", "123456"));
                Assert.DoesNotContain("/gd/regentrance.aspx", user.PostForm("/Handler/Default.ashx?action=Createmenu&Systemid=EAF", menuType).Body);
            }
        }

            /// <summary>
        /// 一张已完工（工单状态 10）的工程师自接单：保内维修，格力挂机
        /// </summary>
        string Finished(Browser browser, string name, string phone)
        {
            string wo = Register(browser, "/gds/reg.aspx", name, phone);
            Assert.Equal("", Submit(browser, "/gd/resultfeedback.aspx", "gid=" + wo, "submit", new Dictionary<string, string> { ["措施类别"] = "1" }));
            return wo;
        }

        /// <summary>
        /// 如同回访页的“提交”：页面的表单字段与回访结果，加上各回访项目的答案（list）与页面上的总收费金额（结单收费金额）
        /// </summary>
        static string Revisit(Browser browser, string wo, string result, params (string Item, string Answer)[] answers)
        {
            var form = FormOf(browser.Get("/gd/gdrevisit.aspx?gid=" + wo).Body);
            form["回访结果"] = result;
            form["用户意见"] = "回访测试";
            form["list"] = "[" + string.Join(",", answers.Select(a => "{\"回访项目\":\"" + a.Item + "\",\"选项答案\":\"" + a.Answer + "\"}")) + "]";
            form["结单收费金额"] = form["总收费金额"];
            return browser.PostForm("/gd/gdrevisit.aspx?act=submit&gid=" + wo, form).Body;
        }

        [Fact]
        public void FinishedOrderIsVisitedBackAndClosed()
        {
            using (var browser = Admin())
            {
                string wo = Finished(browser, "回访测试", "13922220101");
                string page = browser.Get("/gd/gdrevisit.aspx?gid=" + wo).Body;
                Assert.Contains("您好，这里是示例服务中心", page);
                Assert.Equal("格力挂机", Browser.Hidden(page, "电器名称"));
                Assert.Contains("id='item_2' class='item' item='2' ct='4'>是否按时上门", page);
                Assert.Contains("id='item_10'", page);
                Assert.DoesNotContain("id='item_5'", page);
                Assert.Contains("<option value=\"2\">不满意</option>", page);
                Assert.DoesNotContain("<option value=\"3\">", page);

                string id = Revisit(browser, wo, "1", ("1", "1"), ("2", "1"), ("10", "0"));
                Assert.Matches("^2\\d{8}$", id);
                var visit = site.Query("SELECT 工单号,用户意见,回访结果,回访人编号,CorpID FROM SGD_工单回访 WHERE ID=" + id).Rows[0];
                Assert.Equal(new object[] { wo, "回访测试", 1, 100001L, 2 }, visit.ItemArray);
                Assert.Equal("1;1;0", string.Join(";", site.Query("SELECT 选项答案 FROM SGD_工单回访选项值 WHERE 回访=" + id + " ORDER BY 回访项目").Rows.Cast<System.Data.DataRow>().Select(r => r[0])));
                var order = site.Query("SELECT 工单状态,回访,回访结果,回访人编号,收费异常 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").Rows[0];
                Assert.Equal(new object[] { 12, int.Parse(id), 1, 100001L, 0 }, order.ItemArray);
                Assert.Equal(0, site.Scalar("SELECT COUNT(*) FROM SGD_正负激励 WHERE 工单号='" + wo + "'"));
            }
        }

        [Fact]
        public void DissatisfiedVisitChargesTheEngineerForAuditWithATip()
        {
            using (var browser = Admin())
            {
                string wo = Finished(browser, "回访不满意", "13922220102");
                string id = Revisit(browser, wo, "2", ("1", "2"), ("10", "0"));
                var incentive = site.Query("SELECT ID,激励对象编号,激励类型,激励原因,激励金额,激励说明,处理状态,TipID FROM SGD_正负激励 WHERE 工单号='" + wo + "'").Rows;
                Assert.Single(incentive);
                Assert.Equal(id, incentive[0]["ID"].ToString());
                Assert.Equal(new object[] { 100001L, -1, 1, -50m, "不满意", 0 }, incentive[0].ItemArray.Skip(1).Take(6).ToArray());
                var tip = site.Query("SELECT Type,Persons,Title,Detail FROM CO_MsgTip WHERE ID=" + incentive[0]["TipID"]).Rows[0];
                Assert.Equal(new object[] { 7, "100001", "正负激励审核", "工单回访-不满意" }, tip.ItemArray);
                var order = site.Query("SELECT 工单状态,回访结果 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").Rows[0];
                Assert.Equal(new object[] { 10, 2 }, order.ItemArray);
            }
        }

        [Fact]
        public void PaidAmountOtherThanTheChargesMarksAChargeAnomaly()
        {
            using (var browser = Admin())
            {
                string wo = Finished(browser, "回访收费异常", "13922220103");
                Assert.Matches("^\\d+$", Revisit(browser, wo, "1", ("1", "1"), ("10", "30")));
                Assert.Equal(1, site.Scalar("SELECT 收费异常 FROM SGD_工单信息 WHERE 工单号='" + wo + "'"));
            }
        }

        [Fact]
        public void OrdersOfTheSameApplianceAreVisitedTogether()
        {
            using (var browser = Admin())
            {
                string wo = Finished(browser, "同机多单", "13922220104"), wo2 = wo + "B";
                site.Execute("UPDATE SGD_工单信息 SET 收费金额=60 WHERE 工单号='" + wo + "'");
                site.Execute("INSERT INTO SGD_工单信息(工单号,用户,用户机器,CorpID,工单类别,保修类型,服务类别,服务方式,工单状态,收费金额,工程师编号,工程师) "
                    + "SELECT '" + wo2 + "',用户,用户机器,CorpID,工单类别,保修类型,服务类别,服务方式,10,40,工程师编号,工程师 FROM SGD_工单信息 WHERE 工单号='" + wo + "'");
                string page = browser.Get("/gd/gdrevisit.aspx?gid=" + wo).Body;
                Assert.Equal(wo2, Browser.Hidden(page, "gdids"));
                var same = new GridPage(browser, Regex.Match(page, "<iframe src=\"([^\"]+)\"").Groups[1].Value);
                Assert.Equal("GD_WOReVisit_Same", same.Fc);
                Assert.Equal(new[] { wo, wo2 }, same.Rows().Select(r => r.GetProperty("工单号").GetString()));
                Assert.Equal("100", Browser.Hidden(page, "维修收费金额"));

                string id = Revisit(browser, wo, "1", ("1", "1"), ("10", "100"));
                foreach (string w in new[] { wo, wo2 })
                {
                    var order = site.Query("SELECT 工单状态,回访,收费异常 FROM SGD_工单信息 WHERE 工单号='" + w + "'").Rows[0];
                    Assert.Equal(new object[] { 12, int.Parse(id), 0 }, order.ItemArray);
                }
            }
        }

        [Fact]
        public void InstallationOfMachinesSettledOneByOneIsSplitWhenTheVisitIsSatisfied()
        {
            using (var browser = Admin())
            {
                string wo = Finished(browser, "分机结算", "13922220105");
                site.Execute("UPDATE SGD_工单信息 SET 工单类别=0,服务类别=1,机器号='M1,M2,M3' WHERE 工单号='" + wo + "'");
                site.Execute("UPDATE SBI_用户电器信息 SET 电器名称=12,电器品牌=2 WHERE ID=(SELECT 用户机器 FROM SGD_工单信息 WHERE 工单号='" + wo + "')");
                Assert.Matches("^\\d+$", Revisit(browser, wo, "1", ("1", "1"), ("10", "0")));
                var orders = site.Query("SELECT 工单号,工单状态,机器号 FROM SGD_工单信息 WHERE 工单号 LIKE '" + wo + "%' ORDER BY 工单号").Rows.Cast<System.Data.DataRow>();
                Assert.Equal(new[] { wo + ":12:M1,M2,M3", wo + "-1:12:M1,M2,M3", wo + "-2:12:M1,M2,M3" }, orders.Select(r => string.Join(":", r.ItemArray)));
            }
        }

        [Fact]
        public void TheUnitsOwnVisitQuestionsComeBeforeThePublicOnes()
        {
            using (var browser = Admin())
            {
                string wo = Finished(browser, "单位回访项目", "13922220106");
                site.Execute("UPDATE SBI_用户电器信息 SET 电器名称=12 WHERE ID=(SELECT 用户机器 FROM SGD_工单信息 WHERE 工单号='" + wo + "')");
                string page = browser.Get("/gd/gdrevisit.aspx?gid=" + wo).Body;
                Assert.Contains("id='item_4' class='item' item='4' ct='2'>上门次数<select class='item_select'><option value=''></option><option value='5'", page);
                Assert.DoesNotContain("id='item_1'", page);
            }
        }

        [Fact]
        public void VisitWithoutAResultIsRefusedAndLeavesNothing()
        {
            using (var browser = Admin())
            {
                string wo = Finished(browser, "回访缺结果", "13922220107");
                object answers = site.Scalar("SELECT COUNT(*) FROM SGD_工单回访选项值");
                Assert.DoesNotMatch("^\\d+$", Revisit(browser, wo, "", ("1", "1")));
                Assert.Equal(0, site.Scalar("SELECT COUNT(*) FROM SGD_工单回访 WHERE 工单号='" + wo + "'"));
                Assert.Equal(answers, site.Scalar("SELECT COUNT(*) FROM SGD_工单回访选项值"));
                var order = site.Query("SELECT 工单状态,回访 FROM SGD_工单信息 WHERE 工单号='" + wo + "'").Rows[0];
                Assert.Equal(new object[] { 10, System.DBNull.Value }, order.ItemArray);
            }
        }

        [Fact]
        public void WorkOrderListLinksEachOrderToItsHandlingPages()
        {
            using (var browser = Admin())
            {
                string wo = Register(browser, "/gd/reg.aspx", "列表测试", "13922220099");
                Assert.Equal(HttpStatusCode.OK, browser.Get((string)site.Scalar("SELECT LinkUrl FROM EA_SystemMenu WHERE MenuCode='EAFGDMCXG'")).Status);
                string links = System.Xml.Linq.XDocument.Load(Path.Combine(site.Root, "web", "hdgrid", "Data", "GD_WorkOrders.xml")).Root.Element("PageSet").Element("RowLinks").Value;
                foreach (string link in links.Split(';'))
                {
                    Reply page = browser.Get(link.Split('|')[1].Replace("{工单号}", WebUtility.UrlEncode(wo)));
                    Assert.Equal(HttpStatusCode.OK, page.Status);
                    Assert.DoesNotContain("Exception", page.Body);
                }
            }
        }
    }
}
