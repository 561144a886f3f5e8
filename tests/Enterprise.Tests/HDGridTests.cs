using System.Net;
using System.Text;
using System.Text.Json;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// HDGrid 表格、表格设计、分类树与网盘：像表格页的脚本那样经 ajaxpro 处理程序调用 [AjaxMethod]
    /// </summary>
    [Collection("site")]
    public class HDGridTests
    {
        const string HDGrid = "QUALARA.AjaxInvoke.HDGrid,Enterprise.Web";
        const string GridDesign = "QUALARA.AjaxInvoke.GridDesign,Enterprise.Web";
        const string NetDisk = "QUALARA.Components.Ajax.AjaxInvoke_NetDisk,Enterprise.Web";
        const string SeedWhere = "d=2 AND ISNULL(isdel,0)=0 AND t IN ('OA_考勤设置','OA_通讯簿','KF_客户信息')";

        readonly Site site;

        public HDGridTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// POST /hdgrid/ajaxpro/类型.ashx?method=方法，正文为参数的 JSON；返回整个回答 {"value"} 或 {"error"}
        /// </summary>
        JsonElement Ajax(Browser browser, string type, string method, object args, string fc = "")
        {
            string body = browser.PostJson("/hdgrid/ajaxpro/" + type + ".ashx?method=" + method + "&fc=" + Uri.EscapeDataString(fc), args).Body;
            return JsonDocument.Parse(body).RootElement.Clone();
        }

        static JsonElement Value(JsonElement reply)
        {
            Assert.True(reply.TryGetProperty("value", out JsonElement value), reply.ToString());
            return value;
        }

        Browser LoggedIn(string user)
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login(user, "123456"));
            return browser;
        }

        JsonElement Page(Browser browser, string where, int pageIndex)
        {
            return Value(Ajax(browser, HDGrid, "GetPagingTable", new
            {
                connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", selectedFields = "i,t,f,v,s", keyField = "i",
                pageSize = 10, pageIndex, sqlWhere = where, orderBy = "ORDER BY t,f,s"
            }, "CO_TypeName2"));
        }

        [Fact]
        public void GridOpenedFromTheMenuIsListedAndPaged()
        {
            using (Browser browser = LoggedIn("100001"))
            {
                Assert.Equal("/hdgrid/hdgrid.aspx?fc=CO_TypeName2", site.Scalar("SELECT LinkUrl FROM EA_SystemMenu WHERE MenuCode='EAFXTPTYP'"));
                Reply page = browser.Get("/hdgrid/hdgrid.aspx?fc=CO_TypeName2");
                Assert.Equal(HttpStatusCode.OK, page.Status);
                Assert.Contains("/hdgrid/grid.js", page.Body);
                Assert.Contains("HDG.corpID = \"2\"", page.Body);

                JsonElement config = Value(Ajax(browser, HDGrid, "GetConfigDataSet", new { fc = "CO_TypeName2" }, "CO_TypeName2"));
                JsonElement pageSet = config.GetProperty("Tables")[0].GetProperty("Rows")[0];
                Assert.Equal("下拉选项", pageSet.GetProperty("Title").GetString());
                Assert.Contains("\"CurrentUser\":\"100001\"", pageSet.GetProperty("Info").GetString());
                Assert.Equal(5, config.GetProperty("Tables")[1].GetProperty("Rows").GetArrayLength());

                JsonElement first = Page(browser, SeedWhere, 1), second = Page(browser, SeedWhere, 2);
                Assert.Equal(10, first.GetProperty("Rows").GetArrayLength());
                Assert.Equal(2, second.GetProperty("Rows").GetArrayLength());
                Assert.Equal("12", first.GetProperty("Columns")[5].GetString());
                Assert.Equal("客户来源", first.GetProperty("Rows")[0].GetProperty("f").GetString());
            }
        }

        [Fact]
        public void RowIsAddedModifiedAndSoftDeleted()
        {
            using (Browser browser = LoggedIn("100001"))
            {
                string added = Value(Ajax(browser, HDGrid, "InsertRecord2", new
                {
                    connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", nv = new { t = "T_增删改", f = "F", v = "新选项", s = "1", d = "2" }, method = ""
                }, "CO_TypeName2")).GetString();
                Assert.Equal("1", added);
                object id = site.Scalar("SELECT i FROM CO_TypeName2 WHERE t='T_增删改' AND v='新选项' AND d=2");
                Assert.NotNull(id);

                Assert.True(Value(Ajax(browser, HDGrid, "ModifyRecord2", new
                {
                    connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", nv = new { v = "改后选项" }, keyWhere = Uri.EscapeDataString("i=" + id), method = ""
                }, "CO_TypeName2")).GetBoolean());
                Assert.Equal("改后选项", site.Scalar("SELECT v FROM CO_TypeName2 WHERE i=" + id));

                Assert.True(Value(Ajax(browser, HDGrid, "DeleteRecord2", new
                {
                    connStr = "HDSSqlConnStr", fc = "CO_TypeName2", tableName = "CO_TypeName2", keyWhere = Uri.EscapeDataString("i=" + id), method = ""
                }, "CO_TypeName2")).GetBoolean());
                // RealDelete=0 且表有 isdel：只置删除标记，表格不再列出
                Assert.Equal(1, Convert.ToInt32(site.Scalar("SELECT isdel FROM CO_TypeName2 WHERE i=" + id)));
                Assert.Equal(0, Page(browser, "d=2 AND ISNULL(isdel,0)=0 AND t='T_增删改'", 1).GetProperty("Rows").GetArrayLength());
                Assert.Contains("删除记录：表名(CO_TypeName2),记录行(i=" + id + ")", site.Scalar("SELECT TOP 1 LogDetail FROM EA_Log WHERE EventID='CO_TypeName2' AND SystemCode='EAFXTP' ORDER BY AutoCode DESC").ToString());
            }
        }

        [Fact]
        public void NewVoucherNumberFollowsTheLastOne()
        {
            using (Browser browser = LoggedIn("100001"))
            {
                string today = DateTime.Now.ToString("yyyyMMdd");
                string first = Value(Ajax(browser, HDGrid, "InsertRecord2", new
                {
                    connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", nv = new { t = "T_单号", f = "F", v = "@NewVoucher&VC&CO_TypeName2&v&3&&t='T_单号'", d = "2" }, method = ""
                }, "CO_TypeName2")).GetString();
                Assert.Equal("VC" + today + "001", first);
                Assert.Equal(first, site.Scalar("SELECT v FROM CO_TypeName2 WHERE t='T_单号'"));
                Assert.Equal("VC" + today + "002", Value(Ajax(browser, HDGrid, "GetNewVoucher", new
                {
                    connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", pre = "VC", fieldName = "v", len = 3, suf = "", where = "t='T_单号'"
                })).GetString());
            }
        }

        [Fact]
        public void ConfiguredListHookIsCalledThroughInvokeMethod()
        {
            using (Browser browser = LoggedIn("100001"))
            {
                JsonElement pageSet = Value(Ajax(browser, HDGrid, "GetConfigDataSet", new { fc = "CO_TypeName2_Type" })).GetProperty("Tables")[0].GetProperty("Rows")[0];
                string hook = pageSet.GetProperty("ListMethod").GetString();
                Assert.Equal("GetTypeName2DT,HDGrid_dll.AjaxInvoke_EA, Enterprise.Web", hook);
                JsonElement table = Value(Ajax(browser, HDGrid, "GetPagingTable_ByMethod", new { methodName = hook, sqlWhere = "t='OA_通讯簿'", orderBy = "ORDER BY t,f", pageSize = 10, pageIndex = 1 }));
                JsonElement row = Assert.Single(table.GetProperty("Rows").EnumerateArray());
                Assert.Equal("通讯簿", row.GetProperty("t2").GetString());
                Assert.Equal("分组", row.GetProperty("f2").GetString());
            }
        }

        [Fact]
        public void FailingInsertHookRollsTheRowBack()
        {
            using (Browser browser = LoggedIn("100001"))
            {
                // InsertMethod 名为“方法,类型”：插入后经 InvokeMethod2(method, objDB, nv) 调用，不返回 true 时整笔回滚
                string answer = Value(Ajax(browser, HDGrid, "InsertRecord2", new
                {
                    connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", nv = new { t = "T_钩子", f = "F", v = "x", d = "2" },
                    method = "NoSuchHook,HDGrid_dll.AjaxInvoke_EA, Enterprise.Web"
                })).GetString();
                Assert.Equal("", answer);
                Assert.Null(site.Scalar("SELECT i FROM CO_TypeName2 WHERE t='T_钩子'"));
            }
        }

        [Fact]
        public void TreeNodesAreListedAddedRenamedAndDeleted()
        {
            using (Browser browser = LoggedIn("100001"))
            {
                string tree = "/hdgrid/handler/tree.ashx?fc=" + "CO_Class";
                string nodes = browser.Get(tree + "&action=nodes").Body;
                Assert.Contains("this.nodes['0_1'] = 'text:全部分类';", nodes);
                Assert.Contains("this.nodes['2_3']='text:纸张;nt:0;showno:3;';", nodes);

                string id = browser.Get(tree + "&action=edit&subaction=add&ParentID=2&Layer=2&Name=" + Uri.EscapeDataString("印章")).Body;
                Assert.Equal(2, Convert.ToInt32(site.Scalar("SELECT pid FROM CO_分类 WHERE id=" + id + " AND name='印章' AND CorpID=2")));
                Assert.Equal("1", browser.Get(tree + "&action=edit&subaction=rename&ID=" + id + "&Name=" + Uri.EscapeDataString("印章盒")).Body);
                Assert.Contains("'text:印章盒;", browser.Get(tree + "&action=nodes").Body);
                Assert.Equal("1", browser.Get(tree + "&action=edit&subaction=delete&ID=" + id).Body);
                Assert.Null(site.Scalar("SELECT id FROM CO_分类 WHERE id=" + id));
            }
        }

        [Fact]
        public void NetDiskFolderIsMadeAndAFileUploadedListedAndRemoved()
        {
            using (Browser browser = LoggedIn("100001"))
            {
                Assert.Equal(HttpStatusCode.OK, browser.Get("/hdgrid/netdisk.aspx?fc=NetDisk").Status);
                JsonElement config = Value(Ajax(browser, NetDisk, "GetConfigInfo", new { fc = "NetDisk" }, "NetDisk")).GetProperty("Rows")[0];
                string root = config.GetProperty("RootPath").GetString();
                Assert.Contains("this.nodes['0_1']=\"text=网络硬盘;virpath=" + root + ";",
                    Value(Ajax(browser, NetDisk, "GetDirNodeInfo", new { path = root, name = "网络硬盘", parentId = "0", index = 0, bVirDir = false, bNetDisk = true, bOnlyDir = false })).GetString());

                string folder = "测试" + Guid.NewGuid().ToString("N").Substring(0, 8);
                Assert.Equal(folder, Value(Ajax(browser, NetDisk, "AddPath", new { text = folder, parentDir = root })).GetString());
                string dir = root + "/" + folder;
                try
                {
                    Assert.True(Directory.Exists(Path.Combine(site.Root, "web", root, folder)));
                    using (var http = new HttpClient(new HttpClientHandler { CookieContainer = browser.Cookies }) { BaseAddress = new Uri(site.BaseUrl) })
                    using (var form = new MultipartFormDataContent())
                    {
                        form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("网盘文件")), "file", "notes.txt");
                        string answer = http.PostAsync("/hdgrid/handler/upload.ashx?fc=NetDisk&path=" + Uri.EscapeDataString(dir), form).GetAwaiter().GetResult()
                            .Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        Assert.Equal("已上传：notes.txt", answer);
                    }
                    string listed = Value(Ajax(browser, NetDisk, "GetSubDirNodeInfo", new { path = dir, parentId = "1", index = 1, bVirDir = false, bNetDisk = true, bOnlyDir = false })).GetString();
                    Assert.Contains("text=notes.txt;virpath=" + dir + "/notes.txt;nt=0;ext=txt;", listed);
                    Assert.Contains("size=12;", listed);

                    Assert.True(Value(Ajax(browser, NetDisk, "DeletePath", new { path = dir + "/notes.txt" })).GetBoolean());
                    Assert.Equal("", Value(Ajax(browser, NetDisk, "GetSubDirNodeInfo", new { path = dir, parentId = "1", index = 1, bVirDir = false, bNetDisk = true, bOnlyDir = false })).GetString());
                    Assert.True(Value(Ajax(browser, NetDisk, "DeletePath", new { path = dir })).GetBoolean());
                    Assert.False(Directory.Exists(Path.Combine(site.Root, "web", root, folder)));
                }
                finally
                {
                    string left = Path.Combine(site.Root, "web", root, folder);
                    if (Directory.Exists(left)) Directory.Delete(left, true);
                }
            }
        }

        [Fact]
        public void GridConfigurationIsReadAndSaved()
        {
            string fc = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string data = Path.Combine(site.Root, "web", "hdgrid", "Data");
            File.Copy(Path.Combine(data, "CO_TypeName2.xml"), Path.Combine(data, fc + ".xml"));
            try
            {
                using (Browser browser = LoggedIn("100001"))
                {
                    Assert.Equal(HttpStatusCode.OK, browser.Get("/hdgrid/griddesign.aspx?fc=" + fc).Status);
                    JsonElement config = Value(Ajax(browser, GridDesign, "GetConfigDataSet", new { fc }, fc));
                    Assert.Equal("下拉选项", config.GetProperty("Tables")[0].GetProperty("Rows")[0].GetProperty("Title").GetString());

                    string change = JsonSerializer.Serialize(new
                    {
                        PageSet = new { Title = "选项设置", PageSize = "5" },
                        ColumnSet = new[] { new { ID = "4", Caption = "选项文字", Visible = "false" } }
                    });
                    Assert.Equal("ok", Value(Ajax(browser, GridDesign, "SaveConfigToDataSet", new { fc, config = change }, fc)).GetString());
                    Assert.True(Value(Ajax(browser, GridDesign, "SaveCacheConfigDataSet", new { fc }, fc)).GetBoolean());

                    var saved = new System.Data.DataSet();
                    saved.ReadXml(Path.Combine(data, fc + ".xml"));
                    Assert.Equal("选项设置", saved.Tables["PageSet"].Rows[0]["Title"]);
                    Assert.Equal(5, saved.Tables["PageSet"].Rows[0]["PageSize"]);
                    System.Data.DataRow column = saved.Tables["ColumnSet"].Rows.Find(4);
                    Assert.Equal("选项文字", column["Caption"]);
                    Assert.Equal(false, column["Visible"]);
                }
            }
            finally
            {
                File.Delete(Path.Combine(data, fc + ".xml"));
            }
        }

        [Fact]
        public void NewGridConfigurationIsMadeFromTheModel()
        {
            string fc = "N" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string data = Path.Combine(site.Root, "web", "hdgrid", "Data"), model = Path.Combine(data, "config_model.xml");
            byte[] original = File.ReadAllBytes(model);
            try
            {
                using (Browser browser = LoggedIn("100001"))
                {
                    // 表格设计页打开不存在的功能代码：按 config_model.xml 新建，模型第一次被用时记下试用的起始时间与期限
                    Assert.Equal(HttpStatusCode.OK, browser.Get("/hdgrid/griddesign.aspx?fc=" + fc).Status);
                    JsonElement pageSet = Value(Ajax(browser, GridDesign, "GetConfigDataSet", new { fc }, fc)).GetProperty("Tables")[0].GetProperty("Rows")[0];
                    Assert.Equal(fc, pageSet.GetProperty("FC").GetString());
                    Assert.Equal("HDSSqlConnStr", pageSet.GetProperty("Database").GetString());
                    var stamped = new System.Data.DataSet();
                    stamped.ReadXml(model);
                    Assert.NotEqual("", stamped.Tables["PageSet"].Rows[0]["CreatedTime"].ToString());
                    Assert.NotEqual("", stamped.Tables["PageSet"].Rows[0]["Code"].ToString());

                    string change = JsonSerializer.Serialize(new { PageSet = new { Title = "新表格", TableName = "CO_TypeName2", ViewTableName = "CO_TypeName2", KeyField = "i" } });
                    Assert.Equal("ok", Value(Ajax(browser, GridDesign, "SaveConfigToDataSet", new { fc, config = change }, fc)).GetString());
                    Assert.True(Value(Ajax(browser, GridDesign, "SaveCacheConfigDataSet", new { fc }, fc)).GetBoolean());
                    var saved = new System.Data.DataSet();
                    saved.ReadXml(Path.Combine(data, fc + ".xml"));
                    Assert.Equal("新表格", saved.Tables["PageSet"].Rows[0]["Title"]);
                    Assert.Equal(fc, saved.Tables["PageSet"].Rows[0]["FC"]);
                }
            }
            finally
            {
                File.WriteAllBytes(model, original);
                File.Delete(Path.Combine(data, fc + ".xml"));
            }
        }

        [Fact]
        public void TrialUnitIsRefusedChanges()
        {
            // 单位 1 是 HDGrid 的试用单位：种子里没有它的用户，这里临时建一个
            site.Execute("IF NOT EXISTS (SELECT 1 FROM ZZ_Unit WHERE ID=1) INSERT INTO ZZ_Unit (ID, PID, Name, AdminID, IsOA, CorpType) VALUES (1, 0, N'试用单位', 100091, 1, 1)");
            site.Execute("INSERT INTO EA_User (UserID, Password, CorpID, ClassCode, JobState, IsOpen, DefaultSystemCode) VALUES (100091, 'E10ADC3949BA59ABBE56E057F20F883E', 1, '01', 2, 1, 'EAF')");
            site.Execute("INSERT INTO EAE_User (userid, corpid, username, pwd) VALUES (100091, 1, N'trial14', 'E10ADC3949BA59ABBE56E057F20F883E')");
            site.Execute("INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'T_试用', N'F', N'原值', 1, 1)");
            object id = site.Scalar("SELECT i FROM CO_TypeName2 WHERE t='T_试用'");
            using (Browser browser = LoggedIn("100091"))
            {
                string keyWhere = Uri.EscapeDataString("i=" + id);
                Assert.True(Value(Ajax(browser, HDGrid, "ModifyRecord2", new { connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", nv = new { v = "试改" }, keyWhere, method = "" })).GetBoolean());
                Assert.Equal(1, Value(Ajax(browser, HDGrid, "ModifyField1", new { connStr = "HDSSqlConnStr", tableName = "CO_TypeName2", fieldName = "v", fieldValue = "'试改'", keyWhere, method = "" })).GetInt32());
                Assert.True(Value(Ajax(browser, HDGrid, "DeleteRecord2", new { connStr = "HDSSqlConnStr", fc = "CO_TypeName2", tableName = "CO_TypeName2", keyWhere, method = "" })).GetBoolean());
                Assert.Equal("原值", site.Scalar("SELECT v FROM CO_TypeName2 WHERE i=" + id));
                Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT isdel FROM CO_TypeName2 WHERE i=" + id)));
            }
        }

        [Fact]
        public void GridMenuPurviewIsChecked()
        {
            using (Browser user = LoggedIn("100002"))
            {
                Assert.Contains("您没有访问该页面的权限", user.Get("/hdgrid/hdgrid.aspx?fc=CO_TypeName2").Body);
                Assert.Contains("您没有访问该页面的权限", user.Get("/hdgrid/griddesign.aspx?fc=CO_TypeName2").Body);
                Assert.Contains("您没有访问该页面的权限", user.Get("/hdgrid/handler/tree.ashx?fc=" + "CO_Class" + "&action=nodes").Body);
                Assert.False(Value(Ajax(user, HDGrid, "CheckPurview", new { purviewCode = "EAFXTPHDG" })).GetBoolean());
            }
            using (Browser admin = LoggedIn("100001"))
            {
                Assert.DoesNotContain("您没有访问该页面的权限", admin.Get("/hdgrid/hdgrid.aspx?fc=CO_TypeName2").Body);
                Assert.True(Value(Ajax(admin, HDGrid, "CheckPurview", new { purviewCode = "EAFXTPHDG" })).GetBoolean());
            }
        }

        [Fact]
        public void BadConfigurationNameGivesTheCodesOwnAnswer()
        {
            using (Browser user = LoggedIn("100002"))
            {
                // 没有表格设计权限、CreateOpen=false：不存在的配置不新建，表格读不到配置
                Assert.Equal(JsonValueKind.Null, Value(Ajax(user, HDGrid, "GetConfigDataSet", new { fc = "NoSuchGrid" }, "NoSuchGrid")).ValueKind);
                Assert.False(File.Exists(Path.Combine(site.Root, "web", "hdgrid", "Data", "NoSuchGrid.xml")));
            }
            using (Browser admin = LoggedIn("100001"))
            {
                Assert.Contains("您没有访问该页面的权限", admin.Get("/hdgrid/hdgrid.aspx").Body);
                string change = JsonSerializer.Serialize(new { PageSet = new { FC = "CO_Class" } });
                Assert.Equal("1$功能代码已存在！", Value(Ajax(admin, GridDesign, "SaveConfigToDataSet", new { fc = "CO_TypeName2_Type", config = change })).GetString());
            }
        }

        [Fact]
        public void AjaxHandlerRunsOnlyAjaxMethods()
        {
            using (Browser admin = LoggedIn("100001"))
            {
                Assert.Equal("13", Value(Ajax(admin, HDGrid, "GetVal", new { connStr = "HDSSqlConnStr", sql = "SELECT COUNT(*) FROM CO_TypeName2 WHERE t IN ('OA_考勤设置','OA_通讯簿','KF_客户信息')" })).GetString());
                Assert.True(Ajax(admin, GridDesign, "GetRegisterKey", new { }).TryGetProperty("error", out _));
                Assert.True(Ajax(admin, "No.Such.Type", "X", new { }).TryGetProperty("error", out _));
            }
        }
    }
}
