using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 进销存统计、打印模板与编辑器图片上传：销售构成图、销售趋势图、库存分布、打印模板设计、HTML 编辑器的图片上传与删除
    /// （测试自己的分类 180xx、商品 9180000xx、单号 T18*，销售日期在 2031、2032 年）
    /// </summary>
    [Collection("site")]
    public class InventoryTests
    {
        const string Upload = "/hdgrid/htmleditor/plugins/blogimage/upload.aspx";
        readonly Site site;

        public InventoryTests(Site site)
        {
            this.site = site;
        }

        Browser Admin()
        {
            Browser browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login("100001", "123456"));
            return browser;
        }

        static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        /// <summary>图表 JSON 中 X 轴标签与元素值一一对应（柱取 top，饼取 value，线取数值）</summary>
        static Dictionary<string, decimal> Chart(Reply reply, out string type)
        {
            Assert.Equal(HttpStatusCode.OK, reply.Status);
            using (JsonDocument doc = JsonDocument.Parse(reply.Body))
            {
                JsonElement labels = doc.RootElement.GetProperty("x_axis").GetProperty("labels").GetProperty("labels");
                JsonElement element = doc.RootElement.GetProperty("elements")[0];
                type = element.GetProperty("type").GetString();
                var result = new Dictionary<string, decimal>();
                int i = 0;
                foreach (JsonElement v in element.GetProperty("values").EnumerateArray())
                {
                    decimal value = v.ValueKind == JsonValueKind.Object
                        ? (v.TryGetProperty("top", out JsonElement top) ? top.GetDecimal() : v.GetProperty("value").GetDecimal())
                        : v.GetDecimal();
                    result[labels[i++].GetString()] = value;
                }
                return result;
            }
        }

        static void Product(Site site, int id, string name, int classId, string brand)
        {
            site.Execute(string.Format("INSERT INTO JXCI_商品信息 (ID, 编号, 名称, 型号, 品牌, 类别编号, CorpID) VALUES ({0}, 'T{0}', N'{1}', '', {2}, {3}, 2)",
                id, name, brand ?? "NULL", classId));
        }

        static void Sale(Site site, string no, string date, params (int product, int qty, int price)[] items)
        {
            site.Execute(string.Format("INSERT INTO JXCX_销售订单 (单号, 单据日期, 销售日期, 经手人编号, CorpID) VALUES ('{0}', '{1}', '{1}', 100001, 2)", no, date));
            foreach (var item in items)
                site.Execute(string.Format("INSERT INTO JXCX_销售订单明细 (单号, 商品编号, 数量, 已出库数量, 单价, CorpID) VALUES ('{0}', {1}, {2}, {2}, {3}, 2)", no, item.product, item.qty, item.price));
        }

        static void Return(Site site, string no, string date, int product, int qty, int price, int state)
        {
            site.Execute(string.Format("IF NOT EXISTS (SELECT 1 FROM JXC_入库单 WHERE 单号='{0}') INSERT INTO JXC_入库单 (单号, 入库时间, 业务类型, CorpID) VALUES ('{0}', '{1}', 2, 2)", no, date));
            site.Execute(string.Format("INSERT INTO JXC_入库单明细 (单号, 商品编号, 数量, 单价, 入库状态, CorpID) VALUES ('{0}', {1}, {2}, {3}, {4}, 2)", no, product, qty, price, state));
        }

        [Fact]
        public void CompositionChartSumsSalesLessReturnsByClassAndBrand()
        {
            site.Execute("INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, CorpID) VALUES (18001, 1, N'测试果汁类', 1, 18001, 1, 2)");
            site.Execute("INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, CorpID) VALUES (18002, 1, N'测试饼干类', 1, 18002, 1, 2)");
            site.Execute("INSERT INTO CO_TypeName2 (t, f, v, s, d) VALUES (N'JXCI_商品信息', N'品牌', N'测试牌A', 9, 2)");
            string brand = site.Scalar("SELECT i FROM CO_TypeName2 WHERE t=N'JXCI_商品信息' AND f=N'品牌' AND v=N'测试牌A'").ToString();
            Product(site, 918000001, "测试橙汁", 18001, brand);
            Product(site, 918000002, "测试饼干", 18002, null);
            Sale(site, "T18XS01", "2031-03-10 10:00:00", (918000001, 3, 10), (918000002, 2, 7));
            Return(site, "T18TH01", "2031-03-12 09:00:00", 918000001, 1, 10, 1);
            Return(site, "T18TH01", "2031-03-12 09:00:00", 918000001, 5, 10, 0);

            using (Browser admin = Admin())
            {
                Assert.Contains("saleelement.aspx?act=query", admin.Get("/inv/stats/saleelement.aspx").Body);
                var byClass = Chart(admin.Get("/inv/stats/saleelement.aspx?act=query&df=2031-03-01&dt=2031-03-31&sb=class&si=sales&ct=bar"), out string type);
                Assert.Equal("bar", type);
                Assert.Equal(2, byClass.Count);
                Assert.Equal(20m, byClass["测试果汁类"]);
                Assert.Equal(14m, byClass["测试饼干类"]);

                var byBrand = Chart(admin.Get("/inv/stats/saleelement.aspx?act=query&df=2031-03-01&dt=2031-03-31&sb=brand&si=number&ct=pie"), out type);
                Assert.Equal("pie", type);
                Assert.Equal(2m, byBrand["测试牌A"]);
                Assert.Equal(2m, byBrand["其它"]);
            }
        }

        [Fact]
        public void TrendChartGroupsSalesByMonth()
        {
            Product(site, 918000011, "测试趋势品", 5, null);
            Sale(site, "T18XS11", "2032-01-05 10:00:00", (918000011, 2, 10));
            Sale(site, "T18XS12", "2032-01-20 10:00:00", (918000011, 1, 7));
            Sale(site, "T18XS13", "2032-02-03 10:00:00", (918000011, 4, 10));
            Return(site, "T18TH11", "2032-02-04 10:00:00", 918000011, 1, 10, 1);

            using (Browser admin = Admin())
            {
                var months = Chart(admin.Get("/inv/stats/saletrend.aspx?act=query&df=2032-01-01&dt=2032-02-28&su=month&si=sales&ct=line"), out string type);
                Assert.Equal("line", type);
                Assert.Equal(new[] { "2032-01", "2032-02" }, months.Keys);
                Assert.Equal(27m, months["2032-01"]);
                Assert.Equal(30m, months["2032-02"]);
            }
        }

        [Fact]
        public void StockIsListedPerWarehouseForAClassAndItsProducts()
        {
            site.Execute("INSERT INTO JXCI_仓库信息 (仓库名称, 排序号, 禁用, CorpID) VALUES (N'测试仓甲', 18, 0, 2)");
            site.Execute("INSERT INTO JXCI_仓库信息 (仓库名称, 排序号, 禁用, CorpID) VALUES (N'测试仓乙', 19, 0, 2)");
            string a = site.Scalar("SELECT Item FROM JXCI_仓库信息 WHERE 仓库名称=N'测试仓甲'").ToString();
            string b = site.Scalar("SELECT Item FROM JXCI_仓库信息 WHERE 仓库名称=N'测试仓乙'").ToString();
            site.Execute("INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, CorpID) VALUES (18010, 1, N'测试仓储类', 0, 18010, 1, 2)");
            site.Execute("INSERT INTO JXCI_商品分类 (id, pid, name, islast, sort, layer, CorpID) VALUES (18011, 18010, N'测试子类', 1, 18011, 2, 2)");
            Product(site, 918000021, "测试库存品", 18011, null);
            site.Execute("INSERT INTO JXC_库存状况表 (仓库, 商品编号, 库存数量, 进货单价, CorpID) VALUES (" + a + ", 918000021, 5, 50, 2)");
            site.Execute("INSERT INTO JXC_库存状况表 (仓库, 商品编号, 库存数量, 进货单价, CorpID) VALUES (" + b + ", 918000021, 7, 70, 2)");

            using (Browser admin = Admin())
            {
                string page = admin.Get("/inv/storedistribute.aspx").Body;
                Assert.Contains("this.nodes['18010_18011']='text:测试子类;nt:0;", page);

                string cells = "<td>5</td><td>50.00</td><td>7</td><td>70.00</td><td>12</td><td>120.00</td></tr>";
                string classes = admin.Get("/inv/storedistribute.aspx?act=getdatalist&t=0&sid=18010").Body;
                Assert.Contains("<th colspan=\"2\">测试仓甲</th><th colspan=\"2\">测试仓乙</th>", classes);
                Assert.Contains("<td class=\"classname\">测试子类</td><td>0</td><td>0</td><td>0</td><td>0</td>" + cells, classes);

                string products = admin.Get("/inv/storedistribute.aspx?act=getdatalist&t=1&sid=18011").Body;
                Assert.Contains("<td class=\"goodsid\">918000021</td><td class=\"goodsname\">测试库存品</td><td></td><td></td><td></td><td></td>" + cells, products);
            }
        }

        [Fact]
        public void TemplateForADocumentTypeIsSavedAndReadBack()
        {
            using (Browser admin = Admin())
            {
                string id = admin.PostForm("/inv/print/tdesign.aspx?act=save", Form("tid", "", "from", "", "pager", "", "type", "21", "name", "测试订单模板",
                    "config", "{\"us\":\"12\",\"ls\":\"8\"}", "content", "<table><tr><td>[ItemName]</td></tr></table>", "pos", "", "sid", "")).Body;
                Assert.Matches("^\\d+$", id);
                DataRowAssert(id, "测试订单模板", 21);

                string page = admin.Get("/inv/print/tdesign.aspx?t=21&id=" + id).Body;
                Assert.Equal("测试订单模板", Browser.Hidden(page, "templatename"));
                Assert.Equal("12", Browser.Hidden(page, "upwidth"));
                Assert.Equal("8", Browser.Hidden(page, "leftwidth"));
                Assert.Contains("<td>[ItemName]</td>", page);
                Assert.Contains("<option value=\"[DeliveryDate]\">交货日期</option>", page);

                Assert.Equal("", admin.PostForm("/inv/print/tdesign.aspx?act=save", Form("tid", id, "from", "", "pager", "1", "type", "21", "name", "测试订单模板",
                    "config", "{\"us\":\"12\",\"ls\":\"8\"}", "content", "<p>分页内容</p>", "pos", "", "sid", "")).Body);
                Assert.Equal("<p>分页内容</p>", site.Scalar("SELECT 分页模板内容 FROM CO_表单模板 WHERE 编号=" + id));
                Assert.Contains("<p>分页内容</p>", admin.Get("/inv/print/tdesign.aspx?t=21&p=1&id=" + id).Body);
            }
        }

        void DataRowAssert(string id, string name, int type)
        {
            var row = site.Query("SELECT 模板名称, 模板类型, CorpID, f FROM CO_表单模板 WHERE 编号=" + id).Rows[0];
            Assert.Equal(name, row["模板名称"]);
            Assert.Equal(type, System.Convert.ToInt32(row["模板类型"]));
            Assert.Equal(2, System.Convert.ToInt32(row["CorpID"]));
            Assert.Equal(1, System.Convert.ToInt32(row["f"]));
        }

        [Fact]
        public void StoreReceiptStartsFromTheBuiltInTemplateAndKeepsItsOwn()
        {
            site.Execute("INSERT INTO JXCI_仓库信息 (仓库名称, 排序号, 禁用, CorpID) VALUES (N'测试门店', 20, 1, 2)");
            string store = site.Scalar("SELECT Item FROM JXCI_仓库信息 WHERE 仓库名称=N'测试门店'").ToString();
            using (Browser admin = Admin())
            {
                string page = admin.Get("/inv/print/tdesign.aspx?t=24&pos=1&sid=" + store).Body;
                Assert.Equal("退货小票", Browser.Hidden(page, "templatename"));
                Assert.Equal("", Browser.Hidden(page, "templateid") ?? "");

                string id = admin.PostForm("/inv/print/tdesign.aspx?act=save", Form("tid", "", "from", "", "pager", "", "type", "24", "name", "测试门店退货小票",
                    "config", "{}", "content", "<div>[ReturnNO]</div>", "pos", "1", "sid", store)).Body;
                Assert.Matches("^\\d+$", id);
                Assert.Equal(id, site.Scalar("SELECT 退货小票模板 FROM JXCI_仓库信息 WHERE Item=" + store).ToString());

                page = admin.Get("/inv/print/tdesign.aspx?t=24&pos=1&sid=" + store).Body;
                Assert.Equal(id, Browser.Hidden(page, "templateid"));
                Assert.Equal("测试门店退货小票", Browser.Hidden(page, "templatename"));
            }
        }

        [Fact]
        public void FieldNamesFollowTheBrowserLanguage()
        {
            site.Execute("IF EXISTS (SELECT 1 FROM CO_Lang WHERE keyname=N'DG_到期日期' AND lang='en') UPDATE CO_Lang SET keyvalue=N'Expiry date' WHERE keyname=N'DG_到期日期' AND lang='en' "
                + "ELSE INSERT INTO CO_Lang (keyname, keyvalue, lang, pageurl, subs, flag) VALUES (N'DG_到期日期', N'Expiry date', 'en', '', 'INV', 0)");
            using (Browser admin = Admin())
            using (var http = new HttpClient(new HttpClientHandler { CookieContainer = admin.Cookies }) { BaseAddress = new System.Uri(site.BaseUrl) })
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "/inv/print/tdesign.aspx?t=22");
                request.Headers.Add("Accept-Language", "en-US,en;q=0.8");
                string english = http.SendAsync(request).GetAwaiter().GetResult().Content.ReadAsStringAsync().GetAwaiter().GetResult();
                Assert.Contains("<option value=\"[ExpireDate]\">Expiry date</option>", english);
                Assert.Contains("<option value=\"[ExpireDate]\">到期日期</option>", admin.Get("/inv/print/tdesign.aspx?t=22").Body);
            }
        }

        /// <summary>上传页的回发：multipart，带页面的 __VIEWSTATE 与按钮 btnAdd</summary>
        Reply PostImage(Browser browser, string fileName, byte[] content)
        {
            string viewState = Browser.Hidden(browser.Get(Upload).Body, "__VIEWSTATE");
            using (var http = new HttpClient(new HttpClientHandler { CookieContainer = browser.Cookies }) { BaseAddress = new System.Uri(site.BaseUrl) })
            using (var form = new MultipartFormDataContent())
            {
                form.Add(new StringContent(viewState), "__VIEWSTATE");
                form.Add(new StringContent("添加"), "btnAdd");
                form.Add(new ByteArrayContent(content), "uploadedFile", fileName);
                var resp = http.PostAsync(Upload, form).GetAwaiter().GetResult();
                return new Reply { Status = resp.StatusCode, Body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult() };
            }
        }

        [Fact]
        public void EditorImageIsUploadedServedAndDeleted()
        {
            using (Browser admin = Admin())
            {
                byte[] image = new byte[2000];
                new System.Random(18).NextBytes(image);
                Reply reply = PostImage(admin, "photo.PNG", image);
                Match m = Regex.Match(reply.Body, "onFileUploaded\\('(/upload/2/editor/\\d{4}/\\d{2}/\\d+\\.png)'\\)");
                Assert.True(m.Success, reply.Body);
                string url = m.Groups[1].Value;
                string file = System.IO.Path.Combine(site.Root, "web", url.TrimStart('/'));
                try
                {
                    Assert.Equal(image, System.IO.File.ReadAllBytes(file));
                    using (var http = new HttpClient(new HttpClientHandler { CookieContainer = admin.Cookies }) { BaseAddress = new System.Uri(site.BaseUrl) })
                        Assert.Equal(image, http.GetByteArrayAsync(url).GetAwaiter().GetResult());

                    // 只删本单位编辑器目录下的文件：目录外的地址不动
                    Assert.Equal("True", admin.PostForm(Upload + "?action=DeletePics", Form("fns", url + ",/Login.aspx")).Body);
                    Assert.False(System.IO.File.Exists(file));
                    Assert.True(System.IO.File.Exists(System.IO.Path.Combine(site.Root, "web", "Login.aspx")));
                }
                finally
                {
                    if (System.IO.File.Exists(file)) System.IO.File.Delete(file);
                }
            }
        }

        [Theory]
        [InlineData("tool.exe", 100, "上传的文件格式不符")]
        [InlineData("large.jpg", 600000, "文件大小不能超过500KB")]
        public void UploadWithRefusedExtensionOrSizeIsRefused(string fileName, int size, string message)
        {
            using (Browser admin = Admin())
            {
                Reply reply = PostImage(admin, fileName, new byte[size]);
                Assert.Contains("<script>alert('" + message + "');</script>", reply.Body);
                Assert.DoesNotContain("onFileUploaded('", reply.Body);
            }
        }

        [Fact]
        public void DateSpanWithoutSalesGivesAnEmptyChart()
        {
            using (Browser admin = Admin())
            {
                var empty = Chart(admin.Get("/inv/stats/saleelement.aspx?act=query&df=2040-01-01&dt=2040-01-31&sb=class&si=sales&ct=line"), out string type);
                Assert.Equal("line", type);
                Assert.Equal(new Dictionary<string, decimal> { ["暂无数据"] = 0m }, empty);
            }
        }

        [Fact]
        public void ChartPagesNeedTheirMenuPurview()
        {
            using (Browser user = site.NewBrowser())
            {
                Assert.StartsWith("1$", user.Login("100002", "123456"));
                Assert.Equal("您没有访问该页面的权限，请联系管理人员开通 *^_^*", user.Get("/inv/stats/saletrend.aspx?act=query&su=month").Body);
            }
        }
    }
}
