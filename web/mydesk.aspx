<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.mydesk" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的桌面</title>
</head>
<body>
    <div id="desk">
        <asp:Literal ID="ltModule" runat="server"></asp:Literal>
    </div>

    <div id="configBox" style="display:none">
        <h4>模块设置</h4>
        <input type="hidden" id="cfgModuleID" />
        <p><label for="cfgLineCount">显示行数：</label><input type="text" id="cfgLineCount" size="4" /></p>
        <p>
            显示方式：
            <label><input type="radio" name="cfgShowType" id="cfgShowType0" value="0" checked="checked" />列表</label>
            <label><input type="radio" name="cfgShowType" id="cfgShowType1" value="1" />滚动</label>
        </p>
        <p><label for="cfgColLeftWidth">左栏宽度（%）：</label><input type="text" id="cfgColLeftWidth" size="4" /></p>
        <p>
            <input type="button" value="保存" onclick="saveConfig();" />
            <input type="button" value="取消" onclick="document.getElementById('configBox').style.display='none';" />
        </p>
    </div>

    <script type="text/javascript">
        var pageUrl = "mydesk.aspx";
        var curPage = {};   // 各模块的当前页
        var curType = {};   // 各模块的当前类型（页面初次输出的是类型 ""）

        // 模块里的链接调用 (parent||window).OpenR(url, {title:...})：没有框架时在新窗口打开
        if (typeof window.OpenR != "function") {
            window.OpenR = function (url, opt) { window.open(url, "_blank"); };
        }

        function $(id) { return document.getElementById(id); }

        function request(query, callback) {
            var xhr = new XMLHttpRequest();
            xhr.open("GET", pageUrl + "?" + query + "&_=" + new Date().getTime(), true);
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                callback(xhr.status == 200 ? xhr.responseText : null);
            };
            xhr.send(null);
        }

        // 折叠/展开模块
        function resize_module(mid) {
            var body = $("module_" + mid + "_body");
            var img = $("img_resize_" + mid);
            if (!body) return;
            var hidden = body.style.display == "none";
            body.style.display = hidden ? "" : "none";
            if (img) img.className = hidden ? "expand" : "collapse";
        }

        // 取一页模块数据（返回“总数$HTML”）
        function loadData(mid, pageIndex, type) {
            var m = $("module_" + mid);
            var pageSize = m.getAttribute("pagesize") || 10;
            request("action=getModuleData&mid=" + mid + "&PageSize=" + pageSize + "&CurPageIndex=" + pageIndex + "&type=" + encodeURIComponent(type),
                function (text) {
                    if (text == null) return;
                    var i = text.indexOf("$");
                    var ul = $("module_" + mid + "_ul");
                    ul.setAttribute("totalcount", i > 0 ? text.substring(0, i) : "0");
                    ul.innerHTML = text.substring(i + 1);
                    curPage[mid] = pageIndex;
                    curType[mid] = type;
                });
        }

        // 切换类型（全部/未读/已读）
        function getData(mid, type) {
            var links = $("module_" + mid + "_type_link");
            if (links) {
                var as = links.getElementsByTagName("a");
                for (var i = 0; i < as.length; i++) as[i].className = "";
                var a = $("module_" + mid + "_type_" + type);
                if (a) a.className = "active";
            }
            loadData(mid, 1, type);
        }

        // 上一页/下一页
        function nextPage(mid, step) {
            var m = $("module_" + mid);
            var ul = $("module_" + mid + "_ul");
            var pageSize = parseInt(m.getAttribute("pagesize"), 10) || 10;
            var total = parseInt(ul.getAttribute("totalcount"), 10) || 0;
            var pageCount = Math.max(1, Math.ceil(total / pageSize));
            var page = (curPage[mid] || 1) + step;
            if (page < 1 || page > pageCount) return;
            loadData(mid, page, curType[mid] || "");
        }

        // 关闭模块
        function hide(mid) {
            if (!confirm("确定关闭该模块吗？")) return;
            request("action=hideModule&mid=" + mid, function (text) {
                if (text == "True") {
                    var m = $("module_" + mid);
                    m.parentNode.removeChild(m);
                } else {
                    alert("关闭失败");
                }
            });
        }

        // 模块设置
        function config(mid) {
            var m = $("module_" + mid);
            $("cfgModuleID").value = mid;
            $("cfgLineCount").value = m.getAttribute("pagesize") || "";
            $("cfgShowType" + ($("module_" + mid + "_marquee") ? "1" : "0")).checked = true;
            var colL = $("col_l");
            $("cfgColLeftWidth").value = colL ? (colL.getAttribute("width") || "").replace("%", "") : "";
            $("configBox").style.display = "";
        }

        function saveConfig() {
            var mid = $("cfgModuleID").value;
            var lineCount = $("cfgLineCount").value;
            var showType = $("cfgShowType1").checked ? "1" : "0";
            var colLeftWidth = $("cfgColLeftWidth").value;
            if (!/^\d*$/.test(lineCount) || !/^\d*$/.test(colLeftWidth)) { alert("请输入数字"); return; }
            request("action=saveModuleSet&mid=" + mid + "&LineCount=" + lineCount + "&ShowType=" + showType + "&ColLeftWidth=" + colLeftWidth,
                function (text) {
                    if (text == "True") location.reload();
                    else alert("保存失败");
                });
        }

        // 模块的 refreshm（分钟）大于 0 时定时刷新当前页
        (function () {
            var divs = document.getElementsByTagName("div");
            for (var i = 0; i < divs.length; i++) {
                var d = divs[i];
                if (d.className != "module") continue;
                var mid = d.id.substring(7);
                var minutes = parseInt(d.getAttribute("refreshm"), 10);
                curPage[mid] = 1;
                if (minutes > 0) {
                    (function (mid) {
                        setInterval(function () {
                            loadData(mid, curPage[mid] || 1, curType[mid] || "");
                        }, minutes * 60000);
                    })(mid);
                }
            }
        })();
    </script>
</body>
</html>
