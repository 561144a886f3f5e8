<%@ Page Language="C#" AutoEventWireup="true" Inherits="inv_stats_saleelement" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>销售构成统计</title>
</head>
<body>
    <h3>销售构成统计</h3>
    <form id="queryForm" onsubmit="query(); return false;">
        <p>时间 从 <input type="text" id="df" /> 到 <input type="text" id="dt" /></p>
        <p>按 <select id="sb"><option value="class">商品类别</option><option value="brand">品牌</option></select>
           显示 <select id="si"><option value="sales">销售额</option><option value="number">商品数量</option></select>
           图表 <select id="ct"><option value="line">曲线图</option><option value="bar">柱状图</option><option value="3dbar">3D柱状图</option><option value="pie">饼图</option></select>
           <input type="submit" value="查询" /></p>
    </form>
    <!-- 页面回答 Open Flash Chart 2 的图表 JSON；画图的 Flash 播放器不在本站，这里列出图表的标签与数值 -->
    <h4 id="title"></h4>
    <table id="data" border="1" cellspacing="0" cellpadding="3"></table>
    <script type="text/javascript">
        function get(url, done) {
            var x = new XMLHttpRequest();
            x.open("GET", url, true);
            x.onreadystatechange = function () { if (x.readyState == 4) done(x.responseText); };
            x.send(null);
        }
        function val(id) { return encodeURIComponent(document.getElementById(id).value); }
        function query() {
            get("saleelement.aspx?act=query&df=" + val("df") + "&dt=" + val("dt") + "&sb=" + val("sb") + "&si=" + val("si") + "&ct=" + val("ct") + "&rnd=" + Math.random(), function (text) {
                var chart = text ? JSON.parse(text) : null, rows = "";
                if (!chart) return;
                document.getElementById("title").innerHTML = chart.title ? chart.title.text : "";
                var labels = chart.x_axis.labels.labels || [], values = chart.elements[0].values || [];
                for (var i = 0; i < values.length; i++) {
                    var v = values[i], label = v && v.label !== undefined ? v.label : labels[i];
                    rows += "<tr><td>" + label + "</td><td>" + (v && v.top !== undefined ? v.top : v && v.value !== undefined ? v.value : v) + "</td></tr>";
                }
                document.getElementById("data").innerHTML = rows;
            });
        }
        get("saleelement.aspx?act=getconfiginfo&rnd=" + Math.random(), function (text) {
            if (!text) return;
            document.getElementById("df").value = JSON.parse(text).DateFrom;
        });
    </script>
</body>
</html>
