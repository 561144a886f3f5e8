<%@ Page Language="C#" AutoEventWireup="true" Inherits="oa_sms_sendsms" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>手机短信</title>
</head>
<body>
    <h3>手机短信</h3>
    <p><asp:Label ID="ltOperationInfo" runat="server" /></p>
    <form id="smsForm" onsubmit="return false;">
        <input type="hidden" id="hEnabled" runat="server" />
        <input type="hidden" id="hCatInstallType" runat="server" />
        <input type="hidden" id="hPortNO" runat="server" />
        <input type="hidden" id="SendState" runat="server" value="0" />
        <input type="hidden" id="ReceiverID" runat="server" />
        <p><label for="numbers">接收号码（逗号分隔）：</label><input type="text" id="numbers" size="60" /></p>
        <p><label for="ReceiverName">接收者名称（与号码一一对应，逗号分隔）：</label><textarea id="ReceiverName" runat="server" rows="1" cols="60"></textarea></p>
        <p><label for="Content">内容：</label><textarea id="Content" runat="server" rows="5" cols="60"></textarea></p>
        <p><label for="SenderName">发送者：</label><input type="text" id="SenderName" runat="server" /></p>
        <p><label for="SendTime">定时发送时间：</label><input type="text" id="SendTime" placeholder="yyyy-MM-dd HH:mm" /></p>
        <p>
            <input type="button" value="发送" onclick="send()" />
            <input type="button" value="保存草稿" onclick="save('0')" />
            <span id="msg"></span>
        </p>
    </form>
    <script type="text/javascript">
        function $(id) { return document.getElementById(id); }
        function showMsg(text) { $("msg").textContent = text; }
        var query = location.search.match(/[?&]id=(\d+)/);
        var draftId = query ? query[1] : "";
        $("numbers").value = $("ReceiverID").value;

        // 发送方式：2 = 系统短信猫（扣减剩余条数），3 = 单位自己的 Nexmo 帐户
        function send() {
            if ($("hEnabled").value != "1") { showMsg("尚未启用短信平台"); return; }
            save($("hCatInstallType").value == "3" ? "3" : "2");
        }

        function save(type) {
            var numbers = $("numbers").value.replace(/\s/g, "");
            if (numbers == "") { showMsg("请填写接收号码"); return; }
            if ($("ReceiverName").value.replace(/\s/g, "") == "") $("ReceiverName").value = numbers;
            $("ReceiverID").value = numbers;
            var fields = { type: type, ReceiverID: numbers, ReceiverName: $("ReceiverName").value, Content: $("Content").value,
                SenderName: $("SenderName").value, SendTime: $("SendTime").value, SendState: $("SendState").value, id: draftId };
            var body = Object.keys(fields).map(function (k) { return k + "=" + encodeURIComponent(fields[k]); }).join("&");
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "sendsms.aspx?act=save", true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                var text = xhr.status == 200 ? xhr.responseText : "发送失败";
                // 系统短信猫发送成功时返回剩余条数（部分失败时为“剩余$说明”）
                var m = text.match(/^(-?\d+)(\$(.*))?$/);
                if (m) {
                    if ($("spRemainTimes")) $("spRemainTimes").textContent = m[1];
                    showMsg(m[3] || "发送成功");
                } else {
                    showMsg(text == "" ? (type == "0" ? "已保存" : "发送成功") : text);
                }
            };
            xhr.send(body);
        }
    </script>
</body>
</html>
