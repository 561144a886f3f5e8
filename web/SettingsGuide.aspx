<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SettingsGuide" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>设置向导</title>
</head>
<body>
    <h3>设置向导</h3>
    <ol id="steps">
        <li id="step_MenuAdmin"><a href="<%= urlPrefix %>/SystemMenu/ListMenu.aspx">系统菜单管理</a>：建立系统、菜单与功能</li>
        <li id="step_GroupAdmin"><a href="<%= urlPrefix %>/UserGroup/ListGroup.aspx">角色组管理</a>：建立部门与角色组</li>
        <li id="step_GroupMemberAdmin"><a href="<%= urlPrefix %>/UserGroup/ListGroup.aspx">组成员管理</a>：把人员加入角色组</li>
        <li id="step_PurviewGrantGroupAdmin"><a href="<%= urlPrefix %>/Purview/purviewindex.aspx">组的授权权限</a>：设定角色组可以授出的菜单</li>
        <li id="step_PurviewUseGroupAdmin"><a href="<%= urlPrefix %>/Purview/purviewindex.aspx?type=Usage">组的使用权限</a>：设定角色组可以使用的菜单与功能</li>
        <li id="step_PurviewGrantUserAdmin"><a href="<%= urlPrefix %>/Purview/purviewindex.aspx">个人的授权权限</a>：设定人员可以授出的菜单</li>
        <li id="step_PurviewUseUserAdmin"><a href="<%= urlPrefix %>/Purview/purviewindex.aspx?type=Usage">个人的使用权限</a>：设定人员可以使用的菜单与功能</li>
    </ol>

    <h3>最新公告</h3>
    <ul id="notices">
        <asp:Repeater ID="list" runat="server">
            <ItemTemplate>
                <li><a href="<%# urlPrefix %>/NoticeManage/NoticeView.aspx?id=<%# Eval("AutoCode") %>" target="_blank"><%# Server.HtmlEncode(Eval("Title") + "") %></a>
                    （<%# Server.HtmlEncode(Eval("RealName") + "") %> <%# Eval("AddTime", "{0:yyyy-MM-dd HH:mm}") %>）</li>
            </ItemTemplate>
        </asp:Repeater>
    </ul>

    <script type="text/javascript">
        <%= json %>
        // 没有权限的步骤只显示文字，不给链接
        for (var key in purviews) {
            var li = document.getElementById("step_" + key);
            if (!li || purviews[key]) continue;
            var a = li.getElementsByTagName("a")[0];
            if (a) li.replaceChild(document.createTextNode(a.textContent || a.innerText), a);
            li.appendChild(document.createTextNode("（无权限）"));
        }
    </script>
</body>
</html>
