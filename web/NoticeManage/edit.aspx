<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.NoticeManage.Edit" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>编辑公告</title>
</head>
<body>
    <h3>编辑公告</h3>
    <input type="hidden" id="NoticeCode" runat="server" />
    <p><label for="SystemCode">系统：</label><select id="SystemCode" runat="server"></select></p>
    <p><label for="Title">标题：</label><input type="text" id="Title" runat="server" size="60" /></p>
    <p><label for="Content">内容：</label><br /><textarea id="Content" runat="server" rows="12" cols="80"></textarea></p>
    <p><input type="button" id="btnSave" runat="server" value="保存" /> <span id="msg"></span></p>
    <script type="text/javascript">
        // 保存：add 发布，edit 修改；返回 "1$编号$操作成功" 或 "0$原因"
        function edit(action) {
            var fields = ["NoticeCode", "SystemCode", "Title", "Content"], body = [];
            for (var i = 0; i < fields.length; i++)
                body.push(fields[i] + "=" + encodeURIComponent(document.getElementById(fields[i]).value));
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "/Handler/NoticeManage/Handler.ashx?action=" + (action == "edit" ? "edit" : "add"), true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                var parts = xhr.responseText.split("$");
                document.getElementById("msg").textContent = parts[parts.length - 1];
                if (parts[0] == "1") {
                    if (parts[1] != "0") document.getElementById("NoticeCode").value = parts[1];
                    if (window.opener && window.opener.getLogList) window.opener.getLogList(1);
                }
            };
            xhr.send(body.join("&"));
        }
    </script>
</body>
</html>
