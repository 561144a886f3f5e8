<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.MemberList" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组成员</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3>组成员（<%= count %> 人）</h3>
    <table id="members">
        <tr id="trForAdmin" runat="server" visible="false"><td colspan="4"></td></tr>
        <asp:Repeater ID="list" runat="server">
            <ItemTemplate>
                <tr>
                    <td><input type="checkbox" name="uid" value="<%# Eval("UserID") %>"<%# GetCheckboxAttr((DorraTor.FrameWork.Entity.EnUserGroupUser)Container.DataItem) %> /></td>
                    <td class="name" data-uid="<%# Eval("UserID") %>"><%# Eval("UserID") %></td>
                    <td><%# (int)Eval("IsInherit") == 1 ? "继承权限" : "不继承" %></td>
                    <td><a href="MyGroupListTree.aspx?userid=<%# Eval("UserID") %>">所在的组</a> <a href="MyGroupList.aspx?userid=<%# Eval("UserID") %>">组列表</a></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <div id="LiTabForGroupMembers" runat="server">
        <p><button type="button" onclick="removeChecked()">移出选中的成员</button>
           <button type="button" onclick="inherit('setInherit')">选中的成员继承权限</button>
           <button type="button" onclick="inherit('cancelInherit')">取消继承</button></p>
        <form method="post" action="SelectBox.aspx?CallBackFunctionName=addUsers&amp;ButtonText=%E5%8A%A0%E5%85%A5%E8%AF%A5%E7%BB%84" target="selectBox">
            加入成员（用户号，逗号分隔）：<input type="text" name="UserId" /> <button type="submit">选择</button>
        </form>
        <iframe name="selectBox" style="width:100%;height:120px;border:0"></iframe>
    </div>
    <div id="msg"></div>
    <script type="text/javascript">
        var names = <%= UserNameList ?? "{}" %>;
        var cells = document.querySelectorAll('td.name');
        for (var i = 0; i < cells.length; i++) {
            var n = names['u_' + cells[i].getAttribute('data-uid')];
            if (n) cells[i].innerHTML = n;
        }
        function checkedIds() {
            var a = [], boxes = document.getElementsByName('uid');
            for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) a.push(boxes[i].value);
            return a.join(',');
        }
        function done(r) { document.getElementById('msg').innerHTML = r; if (r == '操作成功') location.reload(); }
        function addUsers(ids) { send(groupHandler + '?action=procGroupMember', '', q({ groupCode: '<%= GroupCode %>', newAddUserList: ids }), done); }
        function removeChecked() { send(groupHandler + '?action=procGroupMember', '', q({ groupCode: '<%= GroupCode %>', deletedUserList: checkedIds() }), done); }
        function inherit(action) {
            send(groupHandler, 'action=' + action + '&' + q({ groupCode: '<%= DorraTor.FrameWork.Web.Tools.Encode(GroupCode ?? "", "+gmem") %>', UserList: checkedIds() }), null, done);
        }
    </script>
</body>
</html>
