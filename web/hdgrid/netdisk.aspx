<%@ Page Language="C#" AutoEventWireup="true" Inherits="HDGrid.PageBase" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>网络硬盘</title>
    <script type="text/javascript" src="/hdgrid/hdgrid.js"></script>
</head>
<body>
    <h3 id="title">网络硬盘</h3>
    <p>当前目录：<span id="current"></span> <input type="button" value="上一级" onclick="up()" /></p>
    <table border="1" cellspacing="0" cellpadding="2">
        <thead><tr><th>名称</th><th>大小</th><th>修改时间</th><th></th></tr></thead>
        <tbody id="items"></tbody>
    </table>
    <p><input type="text" id="folderName" placeholder="目录名称" /> <input type="button" value="新建目录" onclick="addFolder()" /></p>
    <form id="uploadForm" method="post" enctype="multipart/form-data" onsubmit="upload(); return false;">
        <input type="file" name="file" id="file" /> <input type="submit" value="上传" />
    </form>
    <p id="msg"></p>
    <script type="text/javascript">
        // 网盘：GetConfigInfo 取根目录，GetDirNodeInfo/GetSubDirNodeInfo 列出目录与文件，AddPath 新建目录，RenameFile 改名，DeletePath 删除，handler/upload.ashx 上传
        var fc = HDG.qs("fc"), root = null, current = null;

        HDG.call(HDG.NetDisk, "GetConfigInfo", { fc: fc }, function (dt, err) {
            if (err || !dt) { HDG.msg(err ? err.Message : "网盘配置不存在：" + fc); return; }
            var cfg = dt.Rows[0];
            HDG.text(document.getElementById("title"), cfg.Title);
            root = cfg.RootPath;
            HDG.call(HDG.NetDisk, "GetDirNodeInfo", { path: root, name: cfg.Title, parentId: "0", index: 0, bVirDir: false, bNetDisk: true, bOnlyDir: false }, function () { open(root); });
        });

        function open(path) {
            current = path;
            HDG.text(document.getElementById("current"), path);
            HDG.call(HDG.NetDisk, "GetSubDirNodeInfo", { path: path, parentId: "1", index: 1, bVirDir: false, bNetDisk: true, bOnlyDir: false }, function (text, err) {
                if (err) { HDG.msg(err.Message); return; }
                var body = document.getElementById("items");
                body.innerHTML = "";
                HDG.nodes(text || "", "=").forEach(function (n) {
                    var tr = document.createElement("tr"), name = document.createElement("td");
                    if (n.nt == "1") { var a = document.createElement("a"); a.href = "javascript:void(0)"; HDG.text(a, n.text + "/"); a.onclick = function () { open(n.virpath); }; name.appendChild(a); }
                    else { var f = document.createElement("a"); f.href = "/" + n.virpath; HDG.text(f, n.text); name.appendChild(f); }
                    tr.appendChild(name);
                    var size = document.createElement("td"); HDG.text(size, n.size); tr.appendChild(size);
                    var time = document.createElement("td"); HDG.text(time, n.modtime); tr.appendChild(time);
                    var ops = document.createElement("td");
                    var rn = document.createElement("a"); rn.href = "javascript:void(0)"; HDG.text(rn, "改名"); rn.onclick = function () { rename(n); }; ops.appendChild(rn);
                    ops.appendChild(document.createTextNode(" "));
                    var del = document.createElement("a"); del.href = "javascript:void(0)"; HDG.text(del, "删除"); del.onclick = function () { remove(n); }; ops.appendChild(del);
                    tr.appendChild(ops);
                    body.appendChild(tr);
                });
            });
        }

        function up() { if (current && current != root) open(current.substring(0, current.lastIndexOf("/"))); }

        function addFolder() {
            HDG.call(HDG.NetDisk, "AddPath", { text: document.getElementById("folderName").value, parentDir: current }, function (name, err) {
                HDG.msg(err ? err.Message : (name ? "已新建：" + name : "新建失败"));
                open(current);
            });
        }

        function rename(n) {
            var text = prompt("新名称", n.text);
            if (!text) return;
            HDG.call(HDG.NetDisk, "RenameFile", { newText: text, path: n.virpath }, function (ok, err) { HDG.msg(err ? err.Message : (ok ? "已改名" : "改名失败")); open(current); });
        }

        function remove(n) {
            if (!confirm("删除 " + n.text + "？")) return;
            HDG.call(HDG.NetDisk, "DeletePath", { path: n.virpath }, function (ok, err) { HDG.msg(err ? err.Message : (ok ? "已删除" : "删除失败")); open(current); });
        }

        function upload() {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "/hdgrid/handler/upload.ashx?fc=" + encodeURIComponent(fc) + "&path=" + encodeURIComponent(current), true);
            xhr.onreadystatechange = function () { if (xhr.readyState == 4) { HDG.msg(xhr.responseText); open(current); } };
            xhr.send(new FormData(document.getElementById("uploadForm")));
        }
    </script>
</body>
</html>
