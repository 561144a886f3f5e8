<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.AddGroup" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>增加角色组</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3>增加角色组</h3>
    <p>上级组：<asp:Literal ID="LiParentCode" runat="server" /></p>
    <p>编号（3 位）：<input type="text" id="GroupCode" maxlength="3" /></p>
    <p>名称：<input type="text" id="GroupName" /></p>
    <p>说明：<input type="text" id="GroupMemo" /></p>
    <p><button type="button" onclick="save()">保存</button></p>
    <div id="msg"></div>
    <script type="text/javascript">
        function v(id) { return document.getElementById(id).value; }
        function save() {
            send(groupHandler, 'action=add&' + q({ ParentCode: '<%= ParentCode %>', GroupCode: v('GroupCode'), GroupName: v('GroupName'), GroupMemo: v('GroupMemo') }), '', function (r) {
                document.getElementById('msg').innerHTML = r == 'ok' ? '已保存' : r;
            });
        }
    </script>
</body>
</html>
