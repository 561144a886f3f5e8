<%@ Page Language="C#" AutoEventWireup="true" Inherits="oa_htmlview" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Server.HtmlEncode(Title) %></title>
</head>
<body>
    <asp:Literal ID="ltEdit" runat="server" />
    <asp:Literal ID="ltContent" runat="server" />
</body>
</html>
