<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.UserPurview" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>人员权限</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3><%= HttpUtility.HtmlEncode(UserName) %>（<%= HttpUtility.HtmlEncode(UserId) %>）</h3>
    <p>
        <a href="/Purview/UserPurview_Set.aspx?SystemCode=&amp;userid=<%= HttpUtility.UrlEncode(UserId) %>">设置自定义权限</a>
        <a href="/Purview/UserGroupsAndPurviews_View.aspx?userid=<%= HttpUtility.UrlEncode(UserId) %>">查看拥有的权限</a>
        <a href="/Purview/UserGroupsAndPurviews.aspx?userid=<%= HttpUtility.UrlEncode(UserId) %>">所在的组</a>
        <a href="UserPurview_SelectUser.aspx">重新选择</a>
    </p>
    <div id="menus"></div>
    <script>
<%= tree %>
        renderTree(document.getElementById('menus'), false);
    </script>
</body>
</html>
