<%@ Page Language="C#" AutoEventWireup="true" Inherits="Email_write" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>写邮件</title>
</head>
<body>
    <h3>写邮件</h3>
    <form id="form1" runat="server" onsubmit="return beforeSend();">
        <input type="hidden" id="编号" runat="server" />
        <input type="hidden" id="内部收件人账号" runat="server" />
        <input type="hidden" id="外部收件人账号" runat="server" />
        <input type="hidden" id="邮件重要度" runat="server" value="0" />
        <input type="hidden" id="附件" runat="server" />
        <input type="hidden" id="发送时间" runat="server" />
        <p><label for="receiverIds">内部收件人（用户号，逗号分隔）：</label><input type="text" id="receiverIds" onchange="copyIds()" /></p>
        <p><label for="内部收件人姓名">内部收件人姓名：</label><textarea id="内部收件人姓名" runat="server" rows="1" cols="60"></textarea></p>
        <p><label for="外部收件人姓名">外部收件人（邮件地址，逗号分隔）：</label><textarea id="外部收件人姓名" runat="server" rows="1" cols="60"></textarea></p>
        <p><label for="发送邮箱">发送邮箱：</label><select id="发送邮箱" runat="server"></select>
            <asp:Literal ID="Tip_SendEmail" runat="server" /> <a href="mysmtp.aspx">我的SMTP邮箱</a></p>
        <p><label for="邮件主题">主题：</label><input type="text" id="邮件主题" runat="server" size="60" /></p>
        <p><textarea id="邮件内容" runat="server" rows="12" cols="80"></textarea></p>
        <p><label for="dsTime">定时发送时间：</label><input type="text" id="dsTime" placeholder="yyyy-MM-dd HH:mm" /></p>
        <p>
            <asp:Button ID="btnSend" runat="server" OnClientClick="document.getElementById('发送时间').value='';" />
            <asp:Button ID="btnDSSend" runat="server" OnClientClick="document.getElementById('发送时间').value=document.getElementById('dsTime').value;" />
            <input type="button" value="存草稿" onclick="saveDraft()" />
            <input type="button" value="存为模板" onclick="saveTemplate()" />
            <a href="mytemplate.aspx">我的模板</a>
            <span id="msg"></span>
        </p>
    </form>
    <script type="text/javascript">
        function $(id) { return document.getElementById(id); }
        function showMsg(text) { $("msg").textContent = text; }
        function copyIds() { $("内部收件人账号").value = $("receiverIds").value; }
        $("receiverIds").value = $("内部收件人账号").value;

        function beforeSend() {
            copyIds();
            if ($("内部收件人账号").value == "" && $("外部收件人姓名").value == "") { showMsg("请填写收件人"); return false; }
            if ($("邮件主题").value == "") { showMsg("请填写主题"); return false; }
            return true;
        }

        function post(url, body, callback) {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", url, true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            xhr.onreadystatechange = function () {
                if (xhr.readyState == 4) callback(xhr.status == 200 ? xhr.responseText : null);
            };
            xhr.send(body);
        }

        // 存草稿：整张表单（含 __VIEWSTATE）发到 act=SaveToDraftBox；新草稿返回其编号
        function saveDraft() {
            copyIds();
            var body = new URLSearchParams(new FormData($("form1"))).toString();
            post("write.aspx?act=SaveToDraftBox", body, function (text) {
                if (!text) { showMsg("保存失败"); return; }
                if (text != "ok") $("编号").value = text;
                showMsg("已存入草稿箱");
            });
        }

        function saveTemplate() {
            var name = prompt("模板名称：", $("邮件主题").value);
            if (!name) return;
            var body = "name=" + encodeURIComponent(name) + "&content=" + encodeURIComponent($("邮件内容").value);
            post("write.aspx?act=SaveToTemplate", body, function (text) {
                showMsg(text == "ok" ? "已存为模板" : "保存失败");
            });
        }
    </script>
</body>
</html>
