<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Agent.ChangeAgent" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>代理人切换</title>
    <script src="/Lib/Script/ViewRepeater.js"></script>
</head>
<body>
    <h3>以被代理人的身份工作</h3>
    <div id="agentList" runat="server"></div>
    <input type="button" id="btnConfirm" runat="server" value="切换" onclick="change(selected())" />
    <input type="button" value="切换回自己" onclick="change(0)" />
    <span id="msg"></span>
    <script>
        var BeAgentUserID = '<%= BeAgentUserID %>';
        function selected() {
            var r = document.querySelector('input[name=agentName]:checked');
            return r ? r.getAttribute('agentUserID') : null;
        }
        function change(id) {
            if (id == null) return;
            var x = new XMLHttpRequest();
            x.open('POST', '/Handler/Agent/ChangeAgent.ashx', true);
            x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            x.onreadystatechange = function () {
                if (x.readyState != 4) return;
                var r = x.responseText.split('$');
                document.getElementById('msg').textContent = r[1] || x.responseText;
                if (r[0] == '1') top.location.href = '/Default.aspx';
            };
            x.send('BeAgentUserID=' + encodeURIComponent(id));
        }
    </script>
</body>
</html>
