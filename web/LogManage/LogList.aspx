<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.LogManage.LogList" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>日志查询</title>
</head>
<body>
    <h3>日志查询</h3>
    <p>
        <label for="SystemCode">系统：</label><select id="SystemCode" runat="server"></select>
        <label for="BeginDate">时间：</label><input type="date" id="BeginDate" value="<%= defaultBeginDate %>" />
        至 <input type="date" id="EndDate" value="<%= today %>" />
    </p>
    <p>
        <label for="LogType">类型：</label>
        <select id="LogType">
            <option value="-1">全部</option>
            <option value="0">信息</option>
            <option value="1">警告</option>
            <option value="2">错误</option>
            <option value="3">数据库</option>
            <option value="4">管理</option>
        </select>
        <label for="UserID">操作人账号：</label><input type="text" id="UserID" size="10" />
        <label for="EventID">事件ID：</label><input type="text" id="EventID" size="16" />
        <input type="button" value="查询" onclick="getLogList(1)" />
    </p>
    <div id="list"></div>
    <script type="text/javascript" src="/Lib/Script/ViewRepeater.js"></script>
    <script type="text/javascript">
        // 查询（分页栏的回调）
        function getLogList(page) {
            var fields = ["SystemCode", "BeginDate", "EndDate", "LogType", "UserID", "EventID"], body = ["CurPageIndex=" + page];
            for (var i = 0; i < fields.length; i++)
                body.push(fields[i] + "=" + encodeURIComponent(document.getElementById(fields[i]).value));
            var xhr = new XMLHttpRequest();
            xhr.open("POST", "/Handler/LogManage/Handler.ashx?action=GetLogList", true);
            xhr.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            xhr.onreadystatechange = function () { if (xhr.readyState == 4) document.getElementById("list").innerHTML = xhr.responseText; };
            xhr.send(body.join("&"));
        }

        getLogList(1);
    </script>
</body>
</html>
