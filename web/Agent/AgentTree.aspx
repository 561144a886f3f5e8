<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Agent.AgentTree" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>代理人授权</title>
</head>
<body>
    <h3>代理人授权</h3>
    <p><a href="grouppurview_set.aspx?GroupCode=<%= HttpUtility.UrlEncode(groupCode) %>">所有代理人（代理组）的权限</a></p>
    <ul>
        <asp:Repeater ID="userlist" runat="server">
            <ItemTemplate>
                <li><a href="purview_set.aspx?agentID=<%# HttpUtility.UrlEncode((string)Eval("GroupCode")) %>" agentID="<%# Eval("GroupCode") %>"><%# HttpUtility.HtmlEncode(DorraTor.WebAdmin.HRDataProvider.UserNameDescript((long)Eval("UserID"), true)) %></a></li>
            </ItemTemplate>
        </asp:Repeater>
    </ul>
    <script>
        // ?setAgentID 指定的代理人直接打开其权限
        var defaultAgentID = '<%= HttpUtility.JavaScriptStringEncode(defaultAgentID) %>';
        if (defaultAgentID) location.href = 'purview_set.aspx?agentID=' + encodeURIComponent(defaultAgentID);
    </script>
</body>
</html>
