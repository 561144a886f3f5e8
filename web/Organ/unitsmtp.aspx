<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Organ_unitsmtp" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>单位SMTP邮箱</title>
</head>
<body>
    <h3>单位SMTP邮箱</h3>
    <form id="smtpForm" onsubmit="save(); return false;">
        <p><label for="smtp_server">发送服务器：</label><input type="text" id="smtp_server" runat="server" /></p>
        <p><label for="smtp_port">端口：</label><input type="text" id="smtp_port" runat="server" value="25" /></p>
        <p><label for="smtp_showname">显示名：</label><input type="text" id="smtp_showname" runat="server" /></p>
        <p><label for="smtp_email">邮件地址：</label><input type="text" id="smtp_email" runat="server" /></p>
        <p><label for="smtp_username">帐户：</label><input type="text" id="smtp_username" runat="server" /></p>
        <p><label for="smtp_pwd">密码：</label><input type="password" id="smtp_pwd" runat="server" /><input type="hidden" id="hpwd" runat="server" /></p>
        <p><input type="submit" value="保存" /></p>
        <p><label for="smtp_test_email">测试收件地址：</label><input type="text" id="smtp_test_email" runat="server" />
            <input type="button" value="发送测试邮件" onclick="sendTest()" /></p>
        <p><span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        function $(id) { return document.getElementById(id); }
        function showMsg(text) { $("msg").textContent = text; }
        var query = location.search.match(/[?&]id=(\d+)/);
        var smtpId = query ? query[1] : "";

        function post(action, body, callback) {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "unitsmtp.aspx?action=" + action + (smtpId ? "&id=" + smtpId : ""), true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            xhr.onreadystatechange = function () {
                if (xhr.readyState == 4) callback(xhr.status == 200 ? xhr.responseText : "error");
            };
            xhr.send(body);
        }

        function field(name, value) { return name + "=" + encodeURIComponent(value); }

        // 保存：返回空串或新行的编号为成功，"error" 为失败
        function save() {
            var body = [field("server", $("smtp_server").value), field("port", $("smtp_port").value),
                field("showname", $("smtp_showname").value), field("email", $("smtp_email").value),
                field("username", $("smtp_username").value), field("pwd", $("smtp_pwd").value)].join("&");
            post("Save", body, function (text) {
                if (text == "error") { showMsg("保存失败"); return; }
                if (text != "" && !smtpId) { smtpId = text; history.replaceState(null, "", "?id=" + text); }
                showMsg("保存成功");
            });
        }

        // 发送测试邮件：空串为成功，"notset" 为未设邮件地址
        function sendTest() {
            post("Send", field("testEmail", $("smtp_test_email").value), function (text) {
                showMsg(text == "" ? "测试邮件已发送" : (text == "notset" ? "请先设置邮件地址" : "发送失败"));
            });
        }
    </script>
</body>
</html>
