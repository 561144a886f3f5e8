// HDGrid 表格页（hdgrid.aspx 可增删改，jqqrid.aspx 只查询）：按 ?fc= 的表格配置列出、分页、查询、增加、修改、删除，
// 增删改经 HDGrid 的 InsertRecord2/ModifyRecord2/DeleteRecord2 调用配置中的 InsertMethod/ModifyMethod/DeleteMethod，
// 有 ListMethod 时经 GetPagingTable_ByMethod 取行；有 TreeTable 时显示分类树（handler/tree.ashx）。
// InsertReturnID 为 true 时增加经 InsertRecordReturnID2（钩子多收新行的自增编号）；RowMethod 是每行一个操作（InvokeMethod1，参数为行的主键值），
// PageMethod 是页上一个操作（InvokeMethod0），按钮文字为 RowMethodText / PageMethodText；RowMethodArgs / PageMethodArgs 为操作另要的参数的提示；
// RowLinks 是每行的链接（“文字|地址”以 ; 分隔，地址中的 {字段} 换成该行的值）。
var fc = HDG.qs("fc"), cfg = null, columns = [], queries = [], edits = [], page = 1, pageCount = 1, editing = null, treeNode = null;

function rows(table) { return table ? table.Rows : []; }

HDG.call(HDG.HDGrid, "GetConfigDataSet", { fc: fc }, function (ds, err) {
    if (err || !ds) { HDG.msg(err ? err.Message : "表格配置不存在：" + fc); return; }
    cfg = rows(ds.Tables[0])[0];
    columns = rows(ds.Tables[1]); queries = rows(ds.Tables[2]); edits = rows(ds.Tables[3]);
    HDG.text(document.getElementById("title"), cfg.Title || fc);
    var head = document.getElementById("head");
    columns.forEach(function (c) { if (c.Visible !== false) { var th = document.createElement("th"); HDG.text(th, c.Caption || c.FieldName); head.appendChild(th); } });
    head.appendChild(document.createElement("th"));
    var q = document.getElementById("query");
    queries.forEach(function (c) {
        var input = document.createElement("input"); input.id = "q_" + c.FieldName; input.placeholder = c.Caption || c.FieldName; q.appendChild(input);
    });
    if (queries.length > 0) { var b = document.createElement("input"); b.type = "button"; b.value = "查询"; b.onclick = function () { load(1); }; q.appendChild(b); }
    document.getElementById("btnAdd").style.display = !HDG.readOnly && edits.length > 0 && cfg.TableName ? "" : "none";
    if (cfg.TreeTable) { document.getElementById("tree").style.display = ""; loadTree(); }
    if (cfg.PageMethod) {
        var pb = document.getElementById("btnPage"); pb.value = cfg.PageMethodText || cfg.PageMethod.split(",")[0]; pb.style.display = "";
        pb.onclick = function () { invoke(cfg.PageMethod, [], cfg.PageMethodArgs); };
    }
    load(1);
});

// 行或页上的操作做完：false 或非空的文字是失败
function acted(v, err) {
    HDG.msg(err ? err.Message : (v === false || (typeof v == "string" && v !== "") ? "操作失败：" + v : "已完成"));
    load(page);
}

// 行或页上的操作：RowMethodArgs / PageMethodArgs 是它另要的参数（逗号分隔的提示，逐个询问），
// 行的主键值在前，经 InvokeMethod0..4 调用
function invoke(method, args, prompts) {
    var asks = prompts ? prompts.split(",") : [];
    for (var i = 0; i < asks.length; i++) { var v = prompt(asks[i], ""); if (v === null) return; args.push(v); }
    var call = { method: method };
    if (args.length == 1) call.param = args[0];
    else args.forEach(function (a, j) { call["param" + j] = a; });
    HDG.call(HDG.HDGrid, "InvokeMethod" + args.length, call, acted);
}

function quote(v) { return "'" + String(v).replace(/'/g, "''") + "'"; }

function sqlWhere() {
    var parts = [];
    if (cfg.SqlWhere) parts.push("(" + HDG.vars(cfg.SqlWhere) + ")");
    queries.forEach(function (c) {
        var v = document.getElementById("q_" + c.FieldName).value;
        if (v === "") return;
        parts.push(c.Operator == "like" ? c.FieldName + " LIKE " + quote("%" + v + "%") : c.FieldName + "=" + quote(v));
    });
    if (treeNode && cfg.TreeTable == cfg.ViewTableName) parts.push("pid=" + parseInt(treeNode, 10));
    return parts.join(" AND ");
}

function load(p) {
    if (!cfg || p < 1 || p > pageCount && p > 1) return;
    var done = function (dt, err) {
        if (err || !dt) { HDG.msg(err ? err.Message : "读取失败"); return; }
        page = p;
        var count = parseInt(dt.Columns[dt.Columns.length - 1], 10) || 0;
        pageCount = Math.max(1, Math.ceil(count / cfg.PageSize));
        HDG.text(document.getElementById("pager"), "第 " + page + "/" + pageCount + " 页，共 " + count + " 行");
        var body = document.getElementById("rows");
        body.innerHTML = "";
        dt.Rows.forEach(function (r) {
            var tr = document.createElement("tr");
            columns.forEach(function (c) { if (c.Visible !== false) { var td = document.createElement("td"); HDG.text(td, r[c.FieldName]); tr.appendChild(td); } });
            var td = document.createElement("td");
            if (cfg.RowMethod) {
                var a = document.createElement("a"); a.href = "javascript:void(0)"; HDG.text(a, cfg.RowMethodText || cfg.RowMethod.split(",")[0]);
                a.onclick = function () { invoke(cfg.RowMethod, [r[cfg.KeyField]], cfg.RowMethodArgs); };
                td.appendChild(a); td.appendChild(document.createTextNode(" "));
            }
            if (cfg.RowLinks) cfg.RowLinks.split(";").forEach(function (link) {
                var p = link.split("|"), a = document.createElement("a");
                a.href = p[1].replace(/\{([^}]+)\}/g, function (m, f) { return encodeURIComponent(r[f]); });
                a.target = "_blank"; HDG.text(a, p[0]); td.appendChild(a); td.appendChild(document.createTextNode(" "));
            });
            if (!HDG.readOnly && cfg.TableName && edits.length > 0) {
                var e = document.createElement("a"); e.href = "javascript:void(0)"; HDG.text(e, "修改"); e.onclick = function () { editRow(r); }; td.appendChild(e);
                td.appendChild(document.createTextNode(" "));
                var d = document.createElement("a"); d.href = "javascript:void(0)"; HDG.text(d, "删除"); d.onclick = function () { deleteRow(r); }; td.appendChild(d);
            }
            tr.appendChild(td);
            body.appendChild(tr);
        });
    };
    var orderBy = cfg.OrderBy || "";
    if (cfg.ListMethod)
        HDG.call(HDG.HDGrid, "GetPagingTable_ByMethod", { methodName: cfg.ListMethod, sqlWhere: sqlWhere(), orderBy: orderBy, pageSize: cfg.PageSize, pageIndex: p }, done);
    else
        HDG.call(HDG.HDGrid, "GetPagingTable", { connStr: cfg.Database, tableName: cfg.ViewTableName, selectedFields: cfg.SelectFields || "*", keyField: cfg.KeyField, pageSize: cfg.PageSize, pageIndex: p, sqlWhere: sqlWhere(), orderBy: orderBy }, done);
}

function keyWhere(r) { return encodeURIComponent(cfg.KeyField + "=" + quote(r[cfg.KeyField])); }

function editRow(r) {
    editing = r;
    var box = document.getElementById("editFields");
    box.innerHTML = "";
    edits.forEach(function (c) {
        var input = document.createElement("input");
        input.id = "e_" + c.FieldName;
        input.value = r ? (r[c.FieldName] == null ? "" : r[c.FieldName]) : HDG.vars(c.DefaultValue);
        if (c.Visible === false) input.type = "hidden";
        else { var label = document.createElement("label"); HDG.text(label, (c.Caption || c.FieldName) + "："); box.appendChild(label); }
        box.appendChild(input);
        box.appendChild(document.createElement("br"));
    });
    document.getElementById("editForm").style.display = "";
}

function saveRow() {
    var nv = {};
    edits.forEach(function (c) { if (!(editing && c.Visible === false)) nv[c.FieldName] = document.getElementById("e_" + c.FieldName).value; });
    var after = function (ok, err) {
        HDG.msg(err ? err.Message : (ok && ok !== "" ? "已保存" : "保存失败"));
        if (ok && !err) { document.getElementById("editForm").style.display = "none"; load(page); }
    };
    if (editing)
        HDG.call(HDG.HDGrid, "ModifyRecord2", { connStr: cfg.Database, tableName: cfg.TableName, nv: nv, keyWhere: keyWhere(editing), method: cfg.ModifyMethod }, after);
    else if (cfg.InsertReturnID)
        HDG.call(HDG.HDGrid, "InsertRecordReturnID2", { connStr: cfg.Database, tableName: cfg.TableName, nv: nv, method: cfg.InsertMethod }, function (id, err) { after(id > 0, err); });
    else
        HDG.call(HDG.HDGrid, "InsertRecord2", { connStr: cfg.Database, tableName: cfg.TableName, nv: nv, method: cfg.InsertMethod }, after);
}

function deleteRow(r) {
    if (!confirm("删除这一行？")) return;
    HDG.call(HDG.HDGrid, "DeleteRecord2", { connStr: cfg.Database, fc: fc, tableName: cfg.TableName, keyWhere: keyWhere(r), method: cfg.DeleteMethod }, function (ok, err) {
        HDG.msg(err ? err.Message : (ok ? "已删除" : "删除失败"));
        load(page);
    });
}

function treeCall(query, callback) {
    var xhr = new XMLHttpRequest();
    xhr.open("GET", "/hdgrid/handler/tree.ashx?fc=" + encodeURIComponent(fc) + "&" + query + "&_=" + new Date().getTime(), true);
    xhr.onreadystatechange = function () { if (xhr.readyState == 4) callback(xhr.responseText); };
    xhr.send(null);
}

function loadTree() {
    treeCall("action=nodes", function (text) {
        var list = document.getElementById("treeNodes");
        list.innerHTML = "";
        HDG.nodes(text, ":").forEach(function (n) {
            var li = document.createElement("li");
            li.style.marginLeft = (n.pid == "0" || n.pid == "1" ? 0 : 1) + "em";
            var a = document.createElement("a"); a.href = "javascript:void(0)"; HDG.text(a, n.text);
            a.onclick = function () { treeNode = n.id; HDG.msg("选中：" + n.text); load(1); };
            li.appendChild(a); list.appendChild(li);
        });
    });
}

function treeEdit(sub) {
    var parent = treeNode || "1", name = document.getElementById("nodeName").value;
    var q = sub == "add" ? "ParentID=" + parent + "&Layer=1&Name=" + encodeURIComponent(name)
          : sub == "rename" ? "ID=" + parent + "&Name=" + encodeURIComponent(name) : "ID=" + parent;
    treeCall("action=edit&subaction=" + sub + "&" + q, function (r) { HDG.msg(r == "0" ? "操作失败" : "已完成"); treeNode = null; loadTree(); });
}
