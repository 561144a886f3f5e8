<%@ Page Language="C#" AutoEventWireup="true" Inherits="inv_storedistribute" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>库存分布</title>
</head>
<body>
    <h3>库存分布</h3>
    <table><tr>
        <td valign="top"><ul id="tree"></ul></td>
        <td valign="top"><div id="list"></div></td>
    </tr></table>
    <script type="text/javascript">
        // 商品分类树（this.nodes['上级_编号'] = 'text:名称;nt:1 有下级 0 末级;...'）：点有下级的类别列出其下级类别各仓库的库存，点末级类别列出其商品
        var tree = { nodes: {} };
        (function () { <%= TreeData %> }).call(tree);
        function get(url, done) {
            var x = new XMLHttpRequest();
            x.open("GET", url, true);
            x.onreadystatechange = function () { if (x.readyState == 4) done(x.responseText); };
            x.send(null);
        }
        function show(id, last) {
            get("storedistribute.aspx?act=getdatalist&t=" + (last ? 1 : 0) + "&sid=" + id + "&rnd=" + Math.random(), function (html) {
                document.getElementById("list").innerHTML = html;
            });
        }
        var html = "";
        for (var key in tree.nodes) {
            var ids = key.split("_"), attrs = {};
            tree.nodes[key].split(";").forEach(function (a) { var i = a.indexOf(":"); if (i > 0) attrs[a.substring(0, i)] = a.substring(i + 1); });
            html += "<li><a href=\"javascript:show(" + ids[1] + "," + (attrs.nt == "0") + ")\">" + attrs.text + "</a></li>";
        }
        document.getElementById("tree").innerHTML = html;
    </script>
</body>
</html>
