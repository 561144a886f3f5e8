<%@ Page Language="C#" AutoEventWireup="true" Inherits="Email_email" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的邮件</title>
</head>
<body>
    <p>
        <a href="email.aspx">收件箱</a>
        <a href="email.aspx?p=unread">未读邮件</a>
        <a href="email.aspx?p=draft">草稿箱</a>
        <a href="email.aspx?p=sent">已发送</a>
        <a href="write.aspx">写邮件</a>
    </p>
    <table>
        <tr><th><%= Request.QueryString["p"] == "draft" || Request.QueryString["p"] == "sent" ? "收件人" : "发件人" %></th><th>主题</th><th>时间</th></tr>
        <asp:Literal ID="ltList" runat="server" />
    </table>
</body>
</html>
