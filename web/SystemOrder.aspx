<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemOrder" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>系统排序</title>
</head>
<body>
    <h3>系统排序</h3>
    <p>用户：<%= Server.HtmlEncode(ea.UserName + "") %>（<%= ea.UserID %>）</p>
    <table id="systemTable" border="1" cellspacing="0" cellpadding="3">
        <thead><tr><th>序号</th><th>编码</th><th>系统</th><th>排序</th></tr></thead>
        <tbody id="systemList"></tbody>
    </table>
    <p>
        <label for="num">工作台首页显示的系统数：</label>
        <input type="text" id="num" name="num" size="4" value="<%= defaultNum %>" onchange="saveNum(this.value);" />
    </p>
    <p>
        <input type="button" id="btnSave" value="保存" onclick="save();" />
        <span id="msg"></span>
    </p>
    <script type="text/javascript">
        var systems = <%= sb %>;

        function render() {
            var tbody = document.getElementById("systemList");
            while (tbody.firstChild) tbody.removeChild(tbody.firstChild);
            for (var i = 0; i < systems.length; i++) {
                var tr = document.createElement("tr");
                var td = document.createElement("td"); td.appendChild(document.createTextNode(i + 1)); tr.appendChild(td);
                td = document.createElement("td"); td.appendChild(document.createTextNode(systems[i].code)); tr.appendChild(td);
                td = document.createElement("td"); td.appendChild(document.createTextNode(systems[i].menu)); tr.appendChild(td);
                td = document.createElement("td");
                td.appendChild(button("上移", i, -1, i == 0));
                td.appendChild(button("下移", i, 1, i == systems.length - 1));
                tr.appendChild(td);
                tbody.appendChild(tr);
            }
        }

        function button(text, index, step, disabled) {
            var b = document.createElement("input");
            b.type = "button";
            b.value = text;
            b.disabled = disabled;
            b.onclick = function () { move(index, step); };
            return b;
        }

        function move(index, step) {
            var j = index + step;
            if (j < 0 || j >= systems.length) return;
            var t = systems[index]; systems[index] = systems[j]; systems[j] = t;
            render();
        }

        function save() {
            var num = document.getElementById("num").value;
            var msg = document.getElementById("msg");
            if (!/^\d+$/.test(num) || parseInt(num, 10) < 1) { msg.innerHTML = "显示的系统数须为正整数"; return; }
            var codes = [];
            for (var i = 0; i < systems.length; i++) codes.push(systems[i].code);
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "/Handler/Default.ashx?action=SaveOrderedSystemList", true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                msg.innerHTML = (xhr.status == 200 && xhr.responseText == "0") ? "保存成功" : "保存失败";
            };
            xhr.send("orderedSystemList=" + encodeURIComponent(codes.join(",")) + "&num=" + encodeURIComponent(num));
        }

        // 只改显示的系统数时立即保存
        function saveNum(num) {
            var msg = document.getElementById("msg");
            if (!/^\d+$/.test(num) || parseInt(num, 10) < 1) { msg.innerHTML = "显示的系统数须为正整数"; return; }
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "/Handler/Default.ashx?action=SaveShowSystemNum", true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            xhr.onreadystatechange = function () { if (xhr.readyState == 4) msg.innerHTML = xhr.status == 200 ? "显示的系统数已保存" : "保存失败"; };
            xhr.send("num=" + encodeURIComponent(num));
        }

        render();
    </script>
</body>
</html>
