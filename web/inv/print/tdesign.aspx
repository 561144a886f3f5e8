<%@ Page Language="C#" AutoEventWireup="true" Inherits="inv_print_tdesign" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>打印模板设计</title>
</head>
<body>
    <h3>打印模板设计</h3>
    <form id="form1" runat="server" onsubmit="save(); return false;">
        <input type="hidden" id="templateid" runat="server" />
        <p>模板名称 <input type="text" id="templatename" runat="server" />
           上边距 <input type="text" id="upwidth" runat="server" size="4" />
           左边距 <input type="text" id="leftwidth" runat="server" size="4" /></p>
        <p>插入字段 <select id="fields"><asp:Literal ID="ltFieldName" runat="server" /></select>
           <input type="button" value="插入" onclick="insertField()" /></p>
        <div id="content" contenteditable="true" style="border:1px solid #999;min-height:200px;"><asp:Literal ID="lt" runat="server" /></div>
        <p><input type="submit" value="保存" /> <span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        // 保存：POST ?act=save（tid 为空时新建本单位的自定义模板并回答其编号；pos 有值时把模板设为仓库 sid 的小票模板）
        function qs(name) {
            var m = new RegExp("[?&]" + name + "=([^&]*)").exec(location.search);
            return m ? decodeURIComponent(m[1]) : "";
        }
        function insertField() {
            var div = document.getElementById("content");
            div.innerHTML += document.getElementById("fields").value;
        }
        function save() {
            var tid = document.getElementById("templateid").value || qs("id");
            var form = "tid=" + encodeURIComponent(tid) + "&from=" + encodeURIComponent(qs("f")) + "&pager=" + encodeURIComponent(qs("p"))
                + "&type=" + encodeURIComponent(qs("t")) + "&name=" + encodeURIComponent(document.getElementById("templatename").value)
                + "&config=" + encodeURIComponent(JSON.stringify({ us: document.getElementById("upwidth").value, ls: document.getElementById("leftwidth").value }))
                + "&content=" + encodeURIComponent(document.getElementById("content").innerHTML)
                + "&pos=" + encodeURIComponent(qs("pos")) + "&sid=" + encodeURIComponent(qs("sid"));
            var x = new XMLHttpRequest();
            x.open("POST", "tdesign.aspx?act=save", true);
            x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            x.onreadystatechange = function () {
                if (x.readyState != 4) return;
                if (/^\d+$/.test(x.responseText)) document.getElementById("templateid").value = x.responseText;
                document.getElementById("msg").innerHTML = /^\d*$/.test(x.responseText) ? "已保存" : x.responseText;
            };
            x.send(form);
        }
    </script>
</body>
</html>
