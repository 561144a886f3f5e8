<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.ModifyPwd" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>修改密码</title>
</head>
<body>
    <h3>修改密码</h3>
    <form id="pwdForm" action="ModifyPwd.aspx" method="get" onsubmit="modify(); return false;">
        <p><label for="oldPwd">原密码：</label><input type="password" id="oldPwd" /></p>
        <p><label for="newPwd">新密码：</label><input type="password" id="newPwd" /></p>
        <p><label for="newPwd2">确认新密码：</label><input type="password" id="newPwd2" /></p>
        <p><input type="submit" id="btnSave" value="确定" /> <span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        function call(action, pwd, callback) {
            var xhr = new XMLHttpRequest();
            xhr.open("GET", "ModifyPwd.aspx?action=" + action + "&pwd=" + encodeURIComponent(pwd) + "&_=" + new Date().getTime(), true);
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                callback(xhr.status == 200 ? xhr.responseText : null);
            };
            xhr.send(null);
        }

        function showMsg(text) { document.getElementById("msg").textContent = text; }

        function modify() {
            var oldPwd = document.getElementById("oldPwd").value;
            var newPwd = document.getElementById("newPwd").value;
            var newPwd2 = document.getElementById("newPwd2").value;
            if (oldPwd == "") { showMsg("请输入原密码"); return; }
            if (newPwd == "") { showMsg("请输入新密码"); return; }
            if (newPwd != newPwd2) { showMsg("两次输入的新密码不一致"); return; }
            // 先核对原密码（返回空串为正确），再修改（返回 True/False）
            call("CheckOldPassword", oldPwd, function (text) {
                if (text == null) { showMsg("请求失败"); return; }
                if (text != "") { showMsg(text); return; }
                call("ModifyPassword", newPwd, function (result) {
                    if (result == "True") {
                        showMsg("密码修改成功");
                        document.getElementById("pwdForm").reset();
                    } else {
                        showMsg("密码修改失败");
                    }
                });
            });
        }
    </script>
</body>
</html>
