<%@ Page Language="C#" AutoEventWireup="true" Inherits="oa_functionset" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>短信设置</title>
    <script type="text/javascript" src="/Lib/configsave.js"></script>
</head>
<body>
    <h3>短信设置</h3>
    <form id="form1" runat="server" onsubmit="save(); return false;">
        <p><label><input type="checkbox" id="SMS_Enabled" runat="server" class="cfg" />启用短信平台</label></p>
        <p>短信猫位置：
            <label><input type="radio" name="SMS_CatFrom" value="0" />本机</label>
            <label><input type="radio" name="SMS_CatFrom" value="1" />单位服务器</label>
            <label><input type="radio" name="SMS_CatFrom" value="2" />系统公用短信猫</label>
            <label><input type="radio" name="SMS_CatFrom" value="3" />自己的 Nexmo 账号</label>
            <input type="hidden" id="hSMS_CatFrom" runat="server" /></p>
        <p><label>短信猫端口：</label>
            <select id="SMS_PortNO" runat="server" class="cfg">
                <option value="COM1">COM1</option><option value="COM2">COM2</option><option value="COM3">COM3</option><option value="COM4">COM4</option>
                <option value="COM5">COM5</option><option value="COM6">COM6</option><option value="COM7">COM7</option><option value="COM8">COM8</option>
            </select></p>
        <p><label>系统短信猫剩余可发送短信数：</label><input type="text" id="txtSMSRemain" runat="server" readonly="readonly" /></p>
        <p><label>Nexmo Key：</label><input type="text" id="txtNexmoKey" runat="server" /> <label>Secret：</label><input type="text" id="txtNexmoSecret" runat="server" /></p>
        <p><label>每条短信最多字数：</label><input type="text" id="SMS_MaximumWordsOfOne" runat="server" class="cfg" /></p>
        <p><input type="submit" value="保存" /> <span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        var catFrom = document.getElementById('hSMS_CatFrom').value || '2';
        var radios = document.getElementsByName('SMS_CatFrom');
        for (var i = 0; i < radios.length; i++) radios[i].checked = radios[i].value == catFrom;
        // 短信猫位置与 Nexmo 的 “key&secret” 一并保存
        function save() {
            var from = '';
            for (var i = 0; i < radios.length; i++) if (radios[i].checked) from = radios[i].value;
            var key = document.getElementById('txtNexmoKey').value, secret = document.getElementById('txtNexmoSecret').value;
            saveConfig({ SMS_CatFrom: from, SMS_NexmoKey: key || secret ? key + '&' + secret : '' });
        }
    </script>
</body>
</html>
