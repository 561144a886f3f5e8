<%@ Page Language="C#" AutoEventWireup="true" Inherits="perinfo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>个人资料</title>
</head>
<body>
    <h3>个人资料</h3>
    <form id="form1" runat="server">
        <p><label for="NickName">昵称：</label><asp:TextBox ID="NickName" runat="server" MaxLength="50"></asp:TextBox></p>
        <p>
            <label for="Avatar">头像地址：</label><asp:TextBox ID="Avatar" runat="server" MaxLength="200"></asp:TextBox>
            <a id="hrefViewAvatar" runat="server" target="_blank">查看头像</a>
        </p>
        <p><label for="Sign">个性签名：</label><br /><asp:TextBox ID="Sign" runat="server" TextMode="MultiLine" Rows="4" Columns="40"></asp:TextBox></p>
        <p><asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" /></p>
    </form>
</body>
</html>
