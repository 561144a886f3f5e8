<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.NoticeManage.NoticeList" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>公告管理</title>
</head>
<body>
    <h3>公告管理</h3>
    <p>
        <label for="SystemCode">系统：</label><select id="SystemCode" runat="server" onchange="getLogList(1)"></select>
        <input type="button" id="btnAdd" value="发布公告" onclick="edit_window('add')" />
    </p>
    <div id="list"></div>
    <script type="text/javascript" src="/Lib/Script/ViewRepeater.js"></script>
    <script type="text/javascript">
        var handler = "/Handler/NoticeManage/Handler.ashx";

        function post(action, fields, done) {
            var xhr = new XMLHttpRequest();
            xhr.open("POST", handler + "?action=" + action + "&_=" + new Date().getTime(), true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            xhr.onreadystatechange = function () { if (xhr.readyState == 4) done(xhr.responseText); };
            var body = [];
            for (var k in fields) body.push(k + "=" + encodeURIComponent(fields[k]));
            xhr.send(body.join("&"));
        }

        // 列表（分页栏的回调）
        function getLogList(page) {
            post("GetNoticeList", { CurPageIndex: page, SystemCode: document.getElementById("SystemCode").value }, function (html) {
                document.getElementById("list").innerHTML = html;
            });
        }

        // 发布（add）或修改（edit）公告
        function edit_window(action, id) {
            window.open("/NoticeManage/edit.aspx?action=" + action + (id ? "&noticeCode=" + id : ""), "noticeEdit");
        }

        function del(id) {
            if (!confirm("确定删除这条公告吗？")) return;
            post("Del", { NoticeCode: id }, function (text) {
                alert(text.substring(text.lastIndexOf("$") + 1));
                getLogList(1);
            });
        }

        getLogList(1);
    </script>
</body>
</html>
