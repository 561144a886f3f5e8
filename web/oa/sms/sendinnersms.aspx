<%@ Page Language="C#" AutoEventWireup="true" Inherits="oa_sms_sendinnersms" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>内部短信</title>
</head>
<body>
    <h3>内部短信</h3>
    <form id="smsForm" onsubmit="return false;">
        <input type="hidden" id="ReceiverID" runat="server" />
        <p><label for="receivers">接收人编号（逗号分隔）：</label><input type="text" id="receivers" size="60" /></p>
        <p><label for="ReceiverName">接收人姓名：</label><textarea id="ReceiverName" runat="server" rows="1" cols="60"></textarea></p>
        <p><label for="Content">内容：</label><textarea id="Content" runat="server" rows="5" cols="60"></textarea></p>
        <p><label><input type="checkbox" id="IsSendEmail" value="1" />同时发邮件</label></p>
        <p><label for="SendTime">定时发送时间：</label><input type="text" id="SendTime" placeholder="yyyy-MM-dd HH:mm" /></p>
        <p>
            <input type="button" value="发送" onclick="send()" />
            <a href="/hdgrid/hdgrid.aspx?fc=SMS_Unread">未读内部短信</a>
            <span id="msg"></span>
        </p>
    </form>
    <script type="text/javascript">
        function $(id) { return document.getElementById(id); }
        function send() {
            $("ReceiverID").value = $("receivers").value;
            if ($("ReceiverID").value.replace(/\s/g, "") == "" || $("Content").value == "") { $("msg").textContent = "请填写接收人与内容"; return; }
            var fields = { ReceiverID: $("ReceiverID").value.replace(/\s/g, ""), ReceiverName: $("ReceiverName").value, Content: $("Content").value,
                IsSendEmail: $("IsSendEmail").checked ? "1" : "0", SendTime: $("SendTime").value };
            var body = Object.keys(fields).map(function (k) { return k + "=" + encodeURIComponent(fields[k]); }).join("&");
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "sendinnersms.aspx?act=save", true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                var text = xhr.status == 200 ? xhr.responseText : "发送失败";
                $("msg").textContent = text == "" ? "已发送" : text;
            };
            xhr.send(body);
        }
    </script>
</body>
</html>
