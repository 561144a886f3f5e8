<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Login" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>登录</title>
</head>
<body>
    <h1 id="title" runat="server"></h1>
    <div id="li_loginCheck" runat="server" style="display:none">
        <div id="li_loginCheck_word" runat="server"></div>
        <div id="li_loginCheck2" runat="server"></div>
    </div>
    <div id="checkLoginedIE6Bug" runat="server" style="display:none"></div>
    <div id="sysCheck" runat="server"></div>
    <div id="loginContainer" runat="server">
        <p>账号：<input type="text" id="userID" name="UserID" runat="server" /></p>
        <p>密码：<input type="password" id="pwd" name="Pwd" /></p>
        <p><label><input type="checkbox" id="sessionDay" value="7" />一周内自动登录</label></p>
        <p id="corpBox" style="display:none">单位：<select id="corpID"></select></p>
    </div>
    <div id="loginbtnContainer" runat="server">
        <button type="button" id="loginBtn" onclick="login()">登录</button>
    </div>
    <p id="message" style="color:red"></p>
    <script type="text/javascript">
        var initUrl = '<%= InitUrl.Replace("'", "\\'") %>';
        function toggleLogin() {
            document.getElementById('<%= loginContainer.ClientID %>').style.display = 'block';
            document.getElementById('<%= loginbtnContainer.ClientID %>').style.display = 'block';
            document.getElementById('<%= li_loginCheck.ClientID %>').style.display = 'none';
        }
        function pad(n) { return (n < 10 ? '0' : '') + n; }
        function login() {
            var d = new Date();
            var nowTime = d.getFullYear() + '-' + pad(d.getMonth() + 1) + '-' + pad(d.getDate()) + ' ' + pad(d.getHours()) + ':' + pad(d.getMinutes()) + ':' + pad(d.getSeconds());
            var corpBox = document.getElementById('corpBox');
            var fields = {
                UserID: document.getElementById('<%= userID.ClientID %>').value,
                Pwd: document.getElementById('pwd').value,
                SessionDay: document.getElementById('sessionDay').checked ? '7' : '0',
                CorpID: corpBox.style.display == 'none' ? '' : document.getElementById('corpID').value,
                NowTime: nowTime
            };
            var body = [];
            for (var k in fields) body.push(k + '=' + encodeURIComponent(fields[k]));
            var xhr = new XMLHttpRequest();
            xhr.open('POST', '/Handler/Login.ashx', true);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                var text = xhr.responseText, i = text.indexOf('$');
                var code = text.substring(0, i), msg = text.substring(i + 1);
                if (code == '1') {
                    location.href = initUrl;
                } else if (code == '3') {
                    // 同一用户名属于多个单位：选择单位后再次登录
                    var select = document.getElementById('corpID');
                    select.options.length = 0;
                    var items = msg.split(';');
                    for (var j = 0; j < items.length; j++) {
                        var p = items[j].split(',');
                        select.options.add(new Option(p[1], p[0]));
                    }
                    corpBox.style.display = 'block';
                    document.getElementById('message').innerHTML = '请选择单位后再次登录';
                } else {
                    document.getElementById('message').innerHTML = msg;
                }
            };
            xhr.send(body.join('&'));
        }
    </script>
</body>
</html>
