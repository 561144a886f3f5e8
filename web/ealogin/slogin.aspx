<%@ Page Language="C#" AutoEventWireup="true" Inherits="slogin" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>用户登录</title>
</head>
<body>
    <h1>用户登录</h1>
    <form id="loginForm" action="slogin.aspx?act=login" method="post" onsubmit="return login();">
        <p><label for="userName">用户名或编号：</label><input type="text" id="userName" name="userName" /></p>
        <p><label for="pwd">密码：</label><input type="password" id="pwd" name="pwd" /></p>
        <p><input type="submit" id="btnLogin" value="登录" /></p>
        <p id="msg"></p>
    </form>
    <script type="text/javascript">
        function login() {
            var userName = document.getElementById("userName").value;
            var pwd = document.getElementById("pwd").value;
            var msg = document.getElementById("msg");
            var d = new Date();
            var nowTime = d.getFullYear() + "-" + (d.getMonth() + 1) + "-" + d.getDate() + " " + d.getHours() + ":" + d.getMinutes() + ":" + d.getSeconds();
            var body = "userName=" + encodeURIComponent(userName) + "&pwd=" + encodeURIComponent(pwd) +
                "&CheckCode=&NowTime=" + encodeURIComponent(nowTime);
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "slogin.aspx?act=login", true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                if (xhr.status != 200) { msg.innerHTML = "登录失败（" + xhr.status + "）"; return; }
                var t = xhr.responseText;
                if (t == "0") {
                    msg.innerHTML = "登录成功";
                    location.href = "/Default.aspx";
                } else {
                    var i = t.indexOf("$");
                    msg.textContent = i >= 0 ? t.substring(i + 1) : t;
                    if (t.indexOf("2$") == 0) document.getElementById("pwd").focus();
                    else document.getElementById("userName").focus();
                }
            };
            xhr.send(body);
            return false;
        }
    </script>
</body>
</html>
