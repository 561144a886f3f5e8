<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.NoticeManage_NoticeView" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Server.HtmlEncode(NoticeTitle) %></title>
</head>
<body>
    <h2><asp:Literal ID="ltTitle" runat="server" /></h2>
    <div><asp:Literal ID="ltTypeName" runat="server" /></div>
    <asp:Literal ID="ltHead" runat="server" />
    <hr />
    <div><asp:Literal ID="ltContent" runat="server" /></div>
    <div><asp:Literal ID="ltPZ" runat="server" /></div>
</body>
</html>
