<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.ModiGroup" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>修改角色组</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3>修改角色组</h3>
    <input type="hidden" id="id" runat="server" />
    <p>上级组：<asp:Literal ID="LiParentCode" runat="server" /></p>
    <p>编号：<input type="text" id="GroupCode" runat="server" readonly="readonly" /></p>
    <p>名称：<input type="text" id="GroupName" runat="server" /></p>
    <p>说明：<input type="text" id="GroupMemo" runat="server" /></p>
    <p>成员继承权限：<input type="radio" id="IsInherit1" name="IsInherit" value="1" runat="server" />是
        <input type="radio" id="IsInherit0" name="IsInherit" value="0" runat="server" />否</p>
    <p>末级组：<input type="radio" id="IsLastLevel1" name="IsLastLevel" value="1" runat="server" />是
        <input type="radio" id="IsLastLevel0" name="IsLastLevel" value="0" runat="server" />否</p>
    <p><button type="button" onclick="save()">保存</button></p>
    <div id="msg"></div>
    <script type="text/javascript">
        function v(id) { return document.getElementById(id).value; }
        function save() {
            send(groupHandler, 'action=modi&' + q({ ParentCode: '<%= ParentCode == "0" ? "" : ParentCode %>', GroupCode: v('GroupCode'), GroupName: v('GroupName'),
                GroupMemo: v('GroupMemo'), IsInherit: document.getElementById('IsInherit1').checked ? 1 : 0, id: v('id') }), '', function (r) {
                document.getElementById('msg').innerHTML = r == 'ok' ? '已保存' : r;
            });
        }
    </script>
</body>
</html>
