<%@ Page Language="C#" AutoEventWireup="true" Inherits="HDGrid.PageBase" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>表格设计</title>
    <script type="text/javascript" src="/hdgrid/hdgrid.js"></script>
</head>
<body>
    <h3>表格设计</h3>
    <form id="designForm" onsubmit="save(); return false;">
        <p>功能代码：<input type="text" id="fcInput" /> <input type="button" value="打开" onclick="location.href='griddesign.aspx?fc=' + encodeURIComponent(document.getElementById('fcInput').value)" /></p>
        <div id="pageSet"></div>
        <p>数据库连接：<select id="Database"></select></p>
        <table border="1" cellspacing="0" cellpadding="2">
            <thead><tr><th>ID</th><th>字段</th><th>标题</th><th>宽度</th><th>显示</th></tr></thead>
            <tbody id="columnSet"></tbody>
        </table>
        <p><input type="submit" value="保存配置" /> <a id="open" href="#">打开表格</a></p>
    </form>
    <p id="msg"></p>
    <script type="text/javascript">
        // 读出 ?fc= 的表格配置（GridDesign.GetConfigDataSet），改页面设置与列设置后 SaveConfigToDataSet，再 SaveCacheConfigDataSet 写回配置文件
        var fc = HDG.qs("fc"), pageFields = ["FC", "Title", "TableName", "ViewTableName", "KeyField", "SelectFields", "SqlWhere", "OrderBy", "PageSize", "ListMethod", "InsertMethod", "ModifyMethod", "DeleteMethod"], cfg = null, cols = [];
        document.getElementById("fcInput").value = fc;
        document.getElementById("open").href = "hdgrid.aspx?fc=" + encodeURIComponent(fc);

        HDG.call(HDG.GridDesign, "GetConnectionStrings", {}, function (json) {
            var sel = document.getElementById("Database");
            (json ? JSON.parse(json) : []).concat([{ name: "HDSSqlConnStr" }, { name: "DataSqlConnStr" }, { name: "FrameSqlConnStr" }]).forEach(function (c) {
                var o = document.createElement("option"); o.value = o.textContent = c.name; sel.appendChild(o);
            });
            if (cfg) sel.value = cfg.Database;
        });

        HDG.call(HDG.GridDesign, "GetConfigDataSet", { fc: fc }, function (ds, err) {
            if (err || !ds) { HDG.msg(err ? err.Message : "表格配置不存在：" + fc); return; }
            cfg = ds.Tables[0].Rows[0];
            cols = ds.Tables[1].Rows;
            var box = document.getElementById("pageSet");
            pageFields.forEach(function (f) {
                if (!(f in cfg)) return;
                var label = document.createElement("label"); HDG.text(label, f + "：");
                var input = document.createElement("input"); input.id = "p_" + f; input.size = 60; input.value = cfg[f] == null ? "" : cfg[f];
                box.appendChild(label); box.appendChild(input); box.appendChild(document.createElement("br"));
            });
            document.getElementById("Database").value = cfg.Database;
            var body = document.getElementById("columnSet");
            cols.forEach(function (c) {
                var tr = document.createElement("tr");
                [["ID", false], ["FieldName", false], ["Caption", true], ["Width", true], ["Visible", true]].forEach(function (p) {
                    var td = document.createElement("td");
                    if (p[1]) { var input = document.createElement("input"); input.id = "c_" + c.ID + "_" + p[0]; input.value = c[p[0]] == null ? "" : c[p[0]]; td.appendChild(input); }
                    else HDG.text(td, c[p[0]]);
                    tr.appendChild(td);
                });
                body.appendChild(tr);
            });
        });

        function save() {
            var pageSet = { Database: document.getElementById("Database").value };
            pageFields.forEach(function (f) { var el = document.getElementById("p_" + f); if (el) pageSet[f] = el.value; });
            var columnSet = cols.map(function (c) {
                return { ID: String(c.ID), Caption: document.getElementById("c_" + c.ID + "_Caption").value, Width: document.getElementById("c_" + c.ID + "_Width").value, Visible: document.getElementById("c_" + c.ID + "_Visible").value };
            });
            HDG.call(HDG.GridDesign, "SaveConfigToDataSet", { fc: fc, config: JSON.stringify({ PageSet: pageSet, ColumnSet: columnSet }) }, function (r, err) {
                if (err || r != "ok") { HDG.msg(err ? err.Message : String(r).replace(/^1\$/, "")); return; }
                var newFc = pageSet.FC || fc;
                HDG.call(HDG.GridDesign, "SaveCacheConfigDataSet", { fc: newFc }, function (ok, err2) {
                    HDG.msg(err2 ? err2.Message : (ok ? "已保存" : "保存失败"));
                    if (ok && newFc != fc) location.href = "griddesign.aspx?fc=" + encodeURIComponent(newFc);
                });
            });
        }
    </script>
</body>
</html>
