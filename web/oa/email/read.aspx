<%@ Page Language="C#" AutoEventWireup="true" Inherits="Email_read" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Server.HtmlEncode(EmailSubject) %></title>
</head>
<body>
    <h3><asp:Literal ID="ltSubject" runat="server" /></h3>
    <p>发件人：<asp:Literal ID="ltSender" runat="server" /></p>
    <p>收件人：<asp:Literal ID="ltReceiver" runat="server" /></p>
    <p>时间：<asp:Literal ID="ltSendTime" runat="server" /></p>
    <p>附件：<asp:Literal ID="ltAttachment" runat="server" /></p>
    <div><asp:Literal ID="ltContent" runat="server" /></div>
    <p>
        <a href="write.aspx?reply=1&amp;id=<%= Server.UrlEncode(Request.QueryString["id"]) %>">回复</a>
        <a href="write.aspx?transfer=1&amp;id=<%= Server.UrlEncode(Request.QueryString["id"]) %>">转发</a>
        <a href="javascript:void(0);" onclick="del()">删除</a>
        <span id="msg"></span>
    </p>
    <script type="text/javascript">
        function del() {
            if (!confirm("确定要删除此邮件吗？")) return;
            var xhr = new XMLHttpRequest();
            xhr.open("GET", "read.aspx?act=del&id=<%= Server.UrlEncode(Request.QueryString["id"]) %>", true);
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                document.getElementById("msg").textContent = xhr.responseText == "ok" ? "已删除" : "删除失败";
            };
            xhr.send(null);
        }
    </script>
</body>
</html>
