<%@ Page Language="C#" AutoEventWireup="true" Inherits="admin_cleardata" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>清除数据</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>清除数据</h3>
        <p><asp:Button ID="Button1" runat="server" Text="清除业务数据（执行 /data/cleardata.sql）" Enabled="false" OnClick="Button1_Click" OnClientClick="return confirm('确定清除全部单位的业务数据吗？');" /></p>
        <p><asp:TextBox ID="txtSql" runat="server" TextMode="MultiLine" Rows="8" Columns="80" /></p>
        <p><asp:Button ID="btnExecSql" runat="server" Text="执行 SQL" Enabled="false" OnClick="btnExecSql_Click" /></p>
    </form>
</body>
</html>
