using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 菜单打开的一个表格页（/hdgrid/hdgrid.aspx?fc=）：像页上的 grid.js 那样按表格配置调 HDGrid 的 ajaxpro 方法，
    /// 只用页面给用户的东西：列出的行、可见的编辑字段、页面显示的修改/删除/行/页/选中操作与逐列修改的字段
    /// </summary>
    public sealed class GridPage
    {
        const string HDGrid = "QUALARA.AjaxInvoke.HDGrid,Enterprise.Web";

        readonly Browser browser;
        readonly JsonElement cfg;
        readonly List<JsonElement> queries, edits;
        readonly string corpID, userID;
        readonly bool readOnly;
        readonly System.Collections.Specialized.NameValueCollection query;
        public readonly string Fc, Address;

        /// <summary>打开菜单（菜单编码或表格配置名）的表格页，读表格配置</summary>
        public GridPage(Site site, Browser browser, string menu)
            : this(browser, site.Scalar("SELECT LinkUrl FROM EA_SystemMenu WHERE MenuCode='" + menu + "' OR LinkUrl='/hdgrid/hdgrid.aspx?fc=" + menu + "'").ToString())
        {
        }

        /// <summary>打开地址为 url 的表格页（菜单或别的页面里 iframe 的地址；配置中的 @Q_名称 取自它的参数）</summary>
        public GridPage(Browser browser, string url)
        {
            this.browser = browser;
            Address = url;
            query = System.Web.HttpUtility.ParseQueryString(url.Contains('?') ? url.Substring(url.IndexOf('?') + 1) : "");
            Reply page = browser.Get(url);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("/hdgrid/grid.js", page.Body);
            corpID = Regex.Match(page.Body, "HDG.corpID = \"(\\d*)\"").Groups[1].Value;
            userID = Regex.Match(page.Body, "HDG.userID = \"(\\d*)\"").Groups[1].Value;
            readOnly = page.Body.Contains("HDG.readOnly = true");
            Fc = query["fc"];
            JsonElement tables = Call("GetConfigDataSet", new { fc = Fc }).GetProperty("Tables");
            cfg = tables[0].GetProperty("Rows")[0];
            queries = tables[2].GetProperty("Rows").EnumerateArray().ToList();
            edits = tables[3].GetProperty("Rows").EnumerateArray().ToList();
        }

        /// <summary>表格配置（PageSet）的一项，没有时为 ""</summary>
        public string this[string name] => Text(cfg, name);

        bool Flag(string name) => cfg.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.True;

        /// <summary>ajaxpro 的答复：成功时取 value，出错时取 error（页面显示其 Message）</summary>
        public JsonElement Call(string method, object args, string part = "value") => Call(browser, Fc, method, args, part);

        /// <summary>像 hdgrid.js 的 HDG.call 那样调 HDGrid 的 [AjaxMethod]</summary>
        public static JsonElement Call(Browser browser, string fc, string method, object args, string part = "value")
        {
            string body = browser.PostJson("/hdgrid/ajaxpro/" + HDGrid + ".ashx?method=" + method + "&fc=" + Uri.EscapeDataString(fc), args).Body;
            JsonElement reply = JsonDocument.Parse(body).RootElement.Clone();
            Assert.True(reply.TryGetProperty(part, out JsonElement value), body);
            return value;
        }

        /// <summary>行（或配置行）中一个字段在页上的文字，如 JavaScript 的 String(值)；没有或为 null 时为 ""</summary>
        public static string Text(JsonElement row, string field)
        {
            if (!row.TryGetProperty(field, out JsonElement v)) return "";
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.Number: return v.GetDouble().ToString("R", CultureInfo.InvariantCulture);
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                default: return "";
            }
        }

        string Vars(string text) => Regex.Replace(text.Replace("@CorpID", corpID).Replace("@UserID", userID), "@Q_(\\w+)", m => query[m.Groups[1].Value] ?? "");

        static string Quote(string v) => "'" + v.Replace("'", "''") + "'";

        static string Fill(string template, JsonElement row) => Regex.Replace(template, "\\{([^}]+)\\}", m => Text(row, m.Groups[1].Value));

        /// <summary>测试中输入的值（匿名对象的属性）</summary>
        static Dictionary<string, string> Typed(object values) =>
            JsonSerializer.SerializeToElement(values).EnumerateObject().ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());

        JsonElement Edit(string field)
        {
            JsonElement e = edits.FirstOrDefault(x => Text(x, "FieldName") == field);
            Assert.True(e.ValueKind == JsonValueKind.Object && Text(e, "Visible") != "false", Fc + " 的编辑表单没有可填的字段 " + field);
            return e;
        }

        /// <summary>按页读出全部行；query 是查询框里填的值（字段, 值）</summary>
        public List<JsonElement> Rows(params (string Field, string Value)[] query)
        {
            var parts = new List<string>();
            if (this["SqlWhere"] != "") parts.Add(Vars(this["SqlWhere"]));
            foreach (var (field, value) in query)
            {
                JsonElement q = queries.First(x => Text(x, "FieldName") == field);
                parts.Add(Text(q, "Operator") == "like" ? field + " LIKE " + Quote("%" + value + "%") : field + "=" + Quote(value));
            }
            string sqlWhere = parts.Count > 1 ? "(" + string.Join(") AND (", parts) + ")" : string.Join("", parts);
            int size = cfg.GetProperty("PageSize").GetInt32();
            var all = new List<JsonElement>();
            for (int p = 1, pages = 1; p <= pages; p++)
            {
                JsonElement dt = this["ListMethod"] != ""
                    ? Call("GetPagingTable_ByMethod", new { methodName = this["ListMethod"], sqlWhere, orderBy = this["OrderBy"], pageSize = size, pageIndex = p })
                    : Call("GetPagingTable", new { connStr = this["Database"], tableName = this["ViewTableName"], selectedFields = this["SelectFields"] == "" ? "*" : this["SelectFields"], keyField = this["KeyField"], pageSize = size, pageIndex = p, sqlWhere, orderBy = this["OrderBy"] });
                JsonElement columns = dt.GetProperty("Columns");
                int count = int.Parse(columns[columns.GetArrayLength() - 1].GetString());
                pages = Math.Max(1, (count + size - 1) / size);
                all.AddRange(dt.GetProperty("Rows").EnumerateArray());
            }
            return all;
        }

        public bool Lists(string field, object value) => Rows().Any(r => Text(r, field) == value.ToString());

        /// <summary>表格列出的、字段 field 为 value 的行</summary>
        public JsonElement Row(string field, object value)
        {
            JsonElement row = Rows().FirstOrDefault(r => Text(r, field) == value.ToString());
            Assert.True(row.ValueKind == JsonValueKind.Object, Fc + " 没有列出 " + field + "=" + value);
            return row;
        }

        /// <summary>行上名为 text 的链接（RowLinks 中的“文字|地址”，{字段} 换成该行的值）</summary>
        public string Link(JsonElement row, string text) =>
            Regex.Replace(this["RowLinks"].Split(';').Single(l => l.StartsWith(text + "|")).Split('|')[1], "\\{([^}]+)\\}", m => Uri.EscapeDataString(Text(row, m.Groups[1].Value)));

        /// <summary>表格列出的、主键为 key 的行</summary>
        public JsonElement Key(object key) => Row(this["KeyField"], key);

        string KeyWhere(JsonElement row) => Uri.EscapeDataString(this["KeyWhere"] != "" ? Fill(this["KeyWhere"], row) : this["KeyField"] + "=" + Quote(Text(row, this["KeyField"])));

        string KeysIn(IEnumerable<JsonElement> rows) => this["KeyField"] + " IN(" + string.Join(",", rows.Select(r => Quote(Text(r, this["KeyField"])))) + ")";

        /// <summary>“新增”：编辑表单填上缺省值，values 是用户改填的可见字段；空的字段不送。答 InsertRecord2 的值（"1"、生成的编号或 ""），InsertReturnID 时答新行编号</summary>
        public string Add(object values)
        {
            Assert.True(!readOnly && edits.Count > 0 && this["TableName"] != "", Fc + " 没有“新增”");
            Dictionary<string, string> typed = Typed(values);
            foreach (string field in typed.Keys) Edit(field);
            var nv = new Dictionary<string, string>();
            foreach (JsonElement e in edits)
            {
                string field = Text(e, "FieldName");
                string v = typed.TryGetValue(field, out string t) ? t : Vars(Text(e, "DefaultValue"));
                if (v != "") nv[field] = v;
            }
            object args = new { connStr = this["Database"], tableName = this["TableName"], nv, method = this["InsertMethod"] };
            return Flag("InsertReturnID") ? Call("InsertRecordReturnID2", args).GetInt32().ToString() : Call("InsertRecord2", args).GetString();
        }

        /// <summary>行上的“修改”：只送改过的可见字段；答 ModifyRecord2 的 true/false，ModifyReturnText 时答 ModifyRecord3 的文字（空为成功）</summary>
        public JsonElement Save(JsonElement row, object changes)
        {
            Assert.True(!readOnly && edits.Count > 0 && this["TableName"] != "", Fc + " 没有“修改”");
            var nv = new Dictionary<string, string>();
            foreach (var kv in Typed(changes))
            {
                Edit(kv.Key);
                if (kv.Value != Text(row, kv.Key)) nv[kv.Key] = kv.Value;
            }
            Assert.NotEmpty(nv);
            return Call(Flag("ModifyReturnText") ? "ModifyRecord3" : "ModifyRecord2", new { connStr = this["Database"], tableName = this["TableName"], nv, keyWhere = KeyWhere(row), method = this["ModifyMethod"] });
        }

        public bool Modify(JsonElement row, object changes) => Save(row, changes).GetBoolean();

        /// <summary>行上的“删除”（有编辑字段或 DeleteMethod 的表格才有）</summary>
        public bool Delete(JsonElement row)
        {
            Assert.True(!readOnly && this["TableName"] != "" && (edits.Count > 0 || this["DeleteMethod"] != ""), Fc + " 没有“删除”");
            return Remove(KeyWhere(row));
        }

        /// <summary>“删除选中”（MultiSelect 的表格）</summary>
        public bool DeleteSelected(params JsonElement[] rows)
        {
            Assert.True(!readOnly && Flag("MultiSelect"), Fc + " 不能选中多行");
            return Remove(Uri.EscapeDataString(KeysIn(rows)));
        }

        bool Remove(string keyWhere) => Call("DeleteRecord2", new { connStr = this["Database"], fc = Fc, tableName = this["TableName"], keyWhere, method = this["DeleteMethod"] }).GetBoolean();

        /// <summary>行上的操作（RowMethod），answers 是对 RowMethodArgs 各提示的回答</summary>
        public JsonElement RowAction(JsonElement row, params string[] answers) => Invoke("RowMethod", new object[] { row.GetProperty(this["KeyField"]) }, answers);

        /// <summary>页上的操作（PageMethod）</summary>
        public JsonElement PageAction(params string[] answers) => Invoke("PageMethod", new object[0], answers);

        /// <summary>对选中的行的操作（SelectMethod）：选中的行按 SelectParam 逐行写出、以 ; 分隔，没有 SelectParam 时为“主键 IN(...)”</summary>
        public JsonElement SelectAction(IEnumerable<JsonElement> rows, params string[] answers) =>
            Invoke("SelectMethod", new object[] { this["SelectParam"] != "" ? string.Join(";", rows.Select(r => Fill(this["SelectParam"], r))) : KeysIn(rows) }, answers);

        JsonElement Invoke(string key, object[] rowArgs, string[] answers)
        {
            Assert.True(this[key] != "", Fc + " 没有 " + key);
            string prompts = this[key + "Args"];
            string[] asks = prompts == "" ? new string[0] : prompts.Split(',');
            Assert.Equal(asks.Count(a => a != "@Selected"), answers.Length);
            var args = new List<object>(Array.IndexOf(asks, "@Selected") < 0 ? rowArgs : new object[0]);
            int next = 0;
            foreach (string ask in asks)
                if (ask == "@Selected") args.AddRange(rowArgs);
                else args.Add(answers[next++]);
            var call = new Dictionary<string, object> { ["method"] = this[key] };
            if (args.Count == 1) call["param"] = args[0];
            else for (int i = 0; i < args.Count; i++) call["param" + i] = args[i];
            return Call("InvokeMethod" + args.Count, call);
        }

        /// <summary>行、页或选中的行上的操作答 answer 后页上显示的文字：在 Jint 中运行站点的 grid.js 的 acted()</summary>
        public string Shown(JsonElement answer) => new Jint.Engine()
            .Execute("var shown, HDG = { qs: function () { return ''; }, call: function () { }, msg: function (m) { shown = m; } };")
            .Execute(browser.Get("/hdgrid/grid.js").Body)
            .Evaluate("acted(" + answer.GetRawText() + ", null); shown").ToString();

        /// <summary>逐列修改（ModifyFields 中的字段）：新值为数字或空时原样，否则加引号；答 ModifyField1 的值（-1 为失败）</summary>
        public int ModifyField(JsonElement row, string field, string value)
        {
            Assert.True(!readOnly && this["ModifyFields"].Split(',').Contains(field), Fc + " 不能逐列修改 " + field);
            string literal = value == "" || Regex.IsMatch(value, "^-?\\d+(\\.\\d+)?$") ? value : Quote(value);
            return Call("ModifyField1", new { connStr = this["Database"], tableName = this["TableName"], fieldName = Uri.EscapeDataString(field), fieldValue = Uri.EscapeDataString(literal), keyWhere = KeyWhere(row), method = this["ModifyMethod"] }).GetInt32();
        }
    }
}
