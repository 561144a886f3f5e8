<%@ Page Language="C#" AutoEventWireup="true" Inherits="bj_openaccount" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>期初建账</title>
</head>
<body>
    <h3>期初建账</h3>
    <form id="form1" runat="server">
        <p>期初数据录入完毕后，点击“建账完毕”开始录入业务；需要再修改期初数据时，点击“恢复期初”。</p>
        <p><asp:Button ID="OpenAcc" runat="server" Text="建账完毕" OnClick="OpenAcc_Click" />
           <asp:Button ID="CloseAcc" runat="server" Text="恢复期初" OnClick="CloseAcc_Click" /></p>
    </form>
</body>
</html>
