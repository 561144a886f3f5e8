<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_hdgrid_selgcs" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择工程师</title>
    <script type="text/javascript" src="/hdgrid/hdgrid.js"></script>
</head>
<body>
    <!-- 适合该工单的工程师条件（工程师类别、服务区域、保内/保外维修、安装与移装权限），供 HDGrid 工程师列表筛选 -->
    <input type="hidden" id="SqlWhere" value="<%= Server.HtmlEncode(SqlWhere) %>" />
    <input type="hidden" id="IsApplyPart" value="<%= IsApplyPart %>" />
    <h3>选择工程师</h3>
    <table border="1" cellspacing="0" cellpadding="2"><thead><tr><th>工号</th><th>工程师</th><th>工程师类别</th><th></th></tr></thead><tbody id="rows"></tbody></table>
    <p id="msg"></p>
    <script type="text/javascript">
        // 本单位符合条件的工程师（SBE_工程师），选中即派工（?gid= 可为以 ; 分隔的多张工单，WODispatch）；t=1 为改派（WOChangeDispatch，另问改派原因）
        var gids = HDG.qs("gid"), change = HDG.qs("t") == "1", where = document.getElementById("SqlWhere").value;
        var hook = ",CALDATO.BIZ.Lib.AjaxInvoke, Enterprise.Web";
        HDG.call(HDG.HDGrid, "GetPagingTable", {
            connStr: "HDSSqlConnStr", tableName: "SBE_工程师", selectedFields: "UserID,工程师,工程师类别", keyField: "UserID", pageSize: 100, pageIndex: 1,
            sqlWhere: "CorpID=<%= CorpID %>" + (where ? " AND " + where : ""), orderBy: "ORDER BY UserID"
        }, function (dt, err) {
            if (err || !dt) { HDG.msg(err ? err.Message : "读取失败"); return; }
            if (dt.Rows.length == 0) HDG.msg("没有适合该工单的工程师");
            dt.Rows.forEach(function (r) {
                var tr = document.createElement("tr");
                ["UserID", "工程师", "工程师类别"].forEach(function (f) { var td = document.createElement("td"); HDG.text(td, r[f]); tr.appendChild(td); });
                var td = document.createElement("td"), a = document.createElement("a");
                a.href = "javascript:void(0)"; HDG.text(a, change ? "改派给他" : "派工给他");
                a.onclick = function () { pick(r); };
                td.appendChild(a); tr.appendChild(td);
                document.getElementById("rows").appendChild(tr);
            });
        });
        function pick(r) {
            var done = function (v, err) { HDG.msg(err ? err.Message : (v === "" ? (change ? "已改派给 " : "已派工给 ") + r.工程师 : v)); };
            if (!change) { HDG.call(HDG.HDGrid, "InvokeMethod2", { method: "WODispatch" + hook, param0: gids, param1: String(r.UserID) }, done); return; }
            var cause = prompt((document.getElementById("IsApplyPart").value == "1" ? "该工单已申请配件，改派后其配件申请随之变更。" : "") + "改派原因", "");
            if (cause !== null) HDG.call(HDG.HDGrid, "InvokeMethod3", { method: "WOChangeDispatch" + hook, param0: gids, param1: String(r.UserID), param2: cause }, done);
        }
    </script>
</body>
</html>
