<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.MyGroupList" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>所在的组</title>
</head>
<body>
    <h3>所在的组</h3>
    <table>
        <asp:Repeater ID="list" runat="server">
            <ItemTemplate>
                <tr><td><%# Eval("GroupName") %></td><td><%# Eval("GroupCode") %></td>
                    <td><%# (int)Eval("IsInherit") == 1 ? "继承权限" : (int)Eval("IsInherit") == 0 ? "不继承" : "上级组" %></td></tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</body>
</html>
