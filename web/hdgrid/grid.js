// HDGrid 表格页（hdgrid.aspx 可增删改，jqqrid.aspx 只查询）：按 ?fc= 的表格配置列出、分页、查询、增加、修改、删除，
// 增删改经 HDGrid 的 InsertRecord2/ModifyRecord2/DeleteRecord2 调用配置中的 InsertMethod/ModifyMethod/DeleteMethod，
// 有 ListMethod 时经 GetPagingTable_ByMethod 取行；有 TreeTable 时显示分类树（handler/tree.ashx）。
// 新增不送空字段（存为 NULL），修改只送改过的字段；有编辑字段或 DeleteMethod 的表格每行可删除。
// InsertReturnID 为 true 时增加经 InsertRecordReturnID2（钩子多收新行的自增编号）；ModifyReturnText 为 true 时修改经 ModifyRecord3（钩子答空串为成功，否则答原因）；
// RowMethod 是每行一个操作（InvokeMethod1，参数为行的主键值），PageMethod 是页上一个操作（InvokeMethod0），
// 按钮文字为 RowMethodText / PageMethodText；RowMethodArgs / PageMethodArgs 为操作另要的参数的提示；
// MultiSelect 为 true 时每行有选择框，可“删除选中”；SelectMethod 是对选中的行的操作（文字 SelectMethodText，提示 SelectMethodArgs，
// 其中 @Selected 处放选中的行，缺省在最前），选中的行按 SelectParam（如 {AI},{单号}）逐行写出、以 ; 分隔，没有 SelectParam 时为“主键 IN(...)”；
// ModifyFields 是逐列修改的字段（逗号分隔，经 ModifyField1 调 ModifyMethod）；KeyWhere 是行的条件（如 [备件]={备件} AND ID={ID}），缺省为“主键='值'”；
// RowLinks 是每行的链接（“文字|地址”以 ; 分隔，地址中的 {字段} 换成该行的值）。
var fc = HDG.qs("fc"), cfg = null, columns = [], queries = [], edits = [], page = 1, pageCount = 1, editing = null, treeNode = null, shown = [];

function rows(table) { return table ? table.Rows : []; }

HDG.call(HDG.HDGrid, "GetConfigDataSet", { fc: fc }, function (ds, err) {
    if (err || !ds) { HDG.msg(err ? err.Message : "表格配置不存在：" + fc); return; }
    cfg = rows(ds.Tables[0])[0];
    columns = rows(ds.Tables[1]); queries = rows(ds.Tables[2]); edits = rows(ds.Tables[3]);
    HDG.text(document.getElementById("title"), cfg.Title || fc);
    var head = document.getElementById("head");
    columns.forEach(function (c) { if (c.Visible !== false) { var th = document.createElement("th"); HDG.text(th, c.Caption || c.FieldName); head.appendChild(th); } });
    head.appendChild(document.createElement("th"));
    if (selectable()) head.insertBefore(document.createElement("th"), head.firstChild);
    var q = document.getElementById("query");
    queries.forEach(function (c) {
        var input = document.createElement("input"); input.id = "q_" + c.FieldName; input.placeholder = c.Caption || c.FieldName; q.appendChild(input);
    });
    if (queries.length > 0) { var b = document.createElement("input"); b.type = "button"; b.value = "查询"; b.onclick = function () { load(1); }; q.appendChild(b); }
    document.getElementById("btnAdd").style.display = !HDG.readOnly && edits.length > 0 && cfg.TableName ? "" : "none";
    if (cfg.TreeTable) { document.getElementById("tree").style.display = ""; loadTree(); }
    if (cfg.PageMethod) button("btnPage", cfg.PageMethodText || cfg.PageMethod.split(",")[0], function () { invoke(cfg.PageMethod, [], cfg.PageMethodArgs); });
    if (cfg.SelectMethod) button("btnSelect", cfg.SelectMethodText || cfg.SelectMethod.split(",")[0], function () {
        var rs = selected();
        if (rs.length > 0) invoke(cfg.SelectMethod, [cfg.SelectParam ? rs.map(function (r) { return fill(cfg.SelectParam, r); }).join(";") : keysIn(rs)], cfg.SelectMethodArgs);
    });
    if (cfg.MultiSelect === true && deletable()) button("btnDeleteSelected", "删除选中", function () { var rs = selected(); if (rs.length > 0 && confirm("删除选中的行？")) remove(encodeURIComponent(keysIn(rs))); });
    load(1);
});

// 行或页上的操作做完：false 是失败，非空的文字是钩子的回答（失败的原因或结果），原样显示
function acted(v, err) {
    HDG.msg(err ? err.Message : (v === false ? "操作失败" : typeof v == "string" && v !== "" ? v : "已完成"));
    load(page);
}

function button(id, text, onclick) { var b = document.getElementById(id); b.value = text; b.style.display = ""; b.onclick = onclick; }

function deletable() { return !HDG.readOnly && !!cfg.TableName && (edits.length > 0 || !!cfg.DeleteMethod); }

function selectable() { return cfg.MultiSelect === true || !!cfg.SelectMethod; }

function selected() {
    var rs = shown.filter(function (s) { return s.box.checked; }).map(function (s) { return s.row; });
    if (rs.length == 0) HDG.msg("请先选中行");
    return rs;
}

function keysIn(rs) { return cfg.KeyField + " IN(" + rs.map(function (r) { return quote(r[cfg.KeyField]); }).join(",") + ")"; }

// 模板中的 {字段} 换成行的值
function fill(template, r, encode) {
    return template.replace(/\{([^}]+)\}/g, function (m, f) { return encode ? encodeURIComponent(r[f]) : (r[f] == null ? "" : r[f]); });
}

// 行、页或选中的行上的操作：args 是行的主键值或选中的行，prompts 是另要的参数（逗号分隔的提示，逐个询问），
// args 在前，提示中有 @Selected 时放在它的位置，经 InvokeMethod0..4 调用
function invoke(method, rowArgs, prompts) {
    var asks = prompts ? prompts.split(",") : [], args = asks.indexOf("@Selected") < 0 ? rowArgs.slice() : [];
    for (var i = 0; i < asks.length; i++) {
        if (asks[i] == "@Selected") { args = args.concat(rowArgs); continue; }
        var v = prompt(asks[i], ""); if (v === null) return; args.push(v);
    }
    var call = { method: method };
    if (args.length == 1) call.param = args[0];
    else args.forEach(function (a, j) { call["param" + j] = a; });
    HDG.call(HDG.HDGrid, "InvokeMethod" + args.length, call, acted);
}

function quote(v) { return "'" + String(v).replace(/'/g, "''") + "'"; }

// 只有配置的条件时原样送出（ListMethod 可能只收一个值，如服务单自检单的工程师编号），几个条件各加括号以 AND 连接
function sqlWhere() {
    var parts = [];
    if (cfg.SqlWhere) parts.push(HDG.vars(cfg.SqlWhere));
    queries.forEach(function (c) {
        var v = document.getElementById("q_" + c.FieldName).value;
        if (v === "") return;
        parts.push(c.Operator == "like" ? c.FieldName + " LIKE " + quote("%" + v + "%") : c.FieldName + "=" + quote(v));
    });
    if (treeNode && cfg.TreeTable == cfg.ViewTableName) parts.push("pid=" + parseInt(treeNode, 10));
    return parts.length > 1 ? "(" + parts.join(") AND (") + ")" : parts.join("");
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
        shown = [];
        dt.Rows.forEach(function (r) {
            var tr = document.createElement("tr");
            if (selectable()) {
                var box = document.createElement("input"); box.type = "checkbox"; shown.push({ row: r, box: box });
                var cell = document.createElement("td"); cell.appendChild(box); tr.appendChild(cell);
            }
            columns.forEach(function (c) { if (c.Visible !== false) { var td = document.createElement("td"); HDG.text(td, r[c.FieldName]); tr.appendChild(td); } });
            var td = document.createElement("td");
            var act = function (text, onclick) {
                var a = document.createElement("a"); a.href = "javascript:void(0)"; HDG.text(a, text); a.onclick = onclick; td.appendChild(a); td.appendChild(document.createTextNode(" "));
            };
            if (cfg.RowMethod) act(cfg.RowMethodText || cfg.RowMethod.split(",")[0], function () { invoke(cfg.RowMethod, [r[cfg.KeyField]], cfg.RowMethodArgs); });
            if (cfg.RowLinks) cfg.RowLinks.split(";").forEach(function (link) {
                var p = link.split("|"), a = document.createElement("a");
                a.href = fill(p[1], r, true);
                a.target = "_blank"; HDG.text(a, p[0]); td.appendChild(a); td.appendChild(document.createTextNode(" "));
            });
            if (!HDG.readOnly && cfg.ModifyFields) cfg.ModifyFields.split(",").forEach(function (f) { act("改" + f, function () { modifyField(r, f); }); });
            if (!HDG.readOnly && cfg.TableName && edits.length > 0) act("修改", function () { editRow(r); });
            if (deletable()) act("删除", function () { if (confirm("删除这一行？")) remove(keyWhere(r)); });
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

function keyWhere(r) { return encodeURIComponent(cfg.KeyWhere ? fill(cfg.KeyWhere, r) : cfg.KeyField + "=" + quote(r[cfg.KeyField])); }

// 逐列修改：新值为数字或空时原样，否则加引号，经 ModifyField1 调 ModifyMethod（答 -1 为失败）
function modifyField(r, f) {
    var v = prompt(f, r[f] == null ? "" : r[f]);
    if (v === null) return;
    HDG.call(HDG.HDGrid, "ModifyField1", { connStr: cfg.Database, tableName: cfg.TableName, fieldName: encodeURIComponent(f),
        fieldValue: encodeURIComponent(v === "" || /^-?\d+(\.\d+)?$/.test(v) ? v : quote(v)), keyWhere: keyWhere(r), method: cfg.ModifyMethod }, function (n, err) {
        HDG.msg(err ? err.Message : (n < 0 ? "修改失败" : "已修改"));
        load(page);
    });
}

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
    var nv = {}, changed = 0;
    edits.forEach(function (c) {
        if (editing && c.Visible === false) return;
        var v = document.getElementById("e_" + c.FieldName).value;
        if (editing ? v === (editing[c.FieldName] == null ? "" : String(editing[c.FieldName])) : v === "") return;
        nv[c.FieldName] = v; changed++;
    });
    if (editing && changed == 0) { HDG.msg("没有修改"); return; }
    var after = function (ok, err) {
        HDG.msg(err ? err.Message : (ok ? "已保存" : "保存失败"));
        if (ok && !err) { document.getElementById("editForm").style.display = "none"; load(page); }
    };
    var args = { connStr: cfg.Database, tableName: cfg.TableName, nv: nv, method: editing ? cfg.ModifyMethod : cfg.InsertMethod };
    if (editing) args.keyWhere = keyWhere(editing);
    if (editing && cfg.ModifyReturnText === true)
        HDG.call(HDG.HDGrid, "ModifyRecord3", args, function (info, err) { after(info === "", err || (info ? { Message: "保存失败：" + info } : null)); });
    else if (editing)
        HDG.call(HDG.HDGrid, "ModifyRecord2", args, after);
    else if (cfg.InsertReturnID)
        HDG.call(HDG.HDGrid, "InsertRecordReturnID2", args, function (id, err) { after(id > 0, err); });
    else
        HDG.call(HDG.HDGrid, "InsertRecord2", args, function (ok, err) { after(!!ok, err); });
}

function remove(where) {
    HDG.call(HDG.HDGrid, "DeleteRecord2", { connStr: cfg.Database, fc: fc, tableName: cfg.TableName, keyWhere: where, method: cfg.DeleteMethod }, function (ok, err) {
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
