<%@ Page Language="C#" AutoEventWireup="true" Inherits="Organ_orguser" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>通讯录</title>
    <script type="text/javascript" src="organtree.js"></script>
</head>
<body>
    <h3>在线人员</h3>
    <div id="treeOnline"></div>
    <h3>全部人员</h3>
    <div id="treeAll"></div>
    <p>有新消息的人员：<span id="newMsgUsers"><%=NewMsgUsers%></span></p>
    <script type="text/javascript">
        new OrganTree("<%=TreeData_Online%>").render(document.getElementById('treeOnline'));
        new OrganTree("<%=TreeData_All%>").render(document.getElementById('treeAll'));
        // 每分钟刷新一次有新消息的人员
        setInterval(function () {
            organAjax('orguser.aspx?act=getnewmsgusers', null, function (text) {
                if (text != null) document.getElementById('newMsgUsers').textContent = text;
            });
        }, 60000);
    </script>
</body>
</html>
