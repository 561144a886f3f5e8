<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.UserGroupsAndPurviews" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>所在的组</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3>人员 <%= UserID %> 所在的组（点击查看组的权限）</h3>
    <div id="groups"></div>
    <script>
<%= tree %>
        renderTree(document.getElementById('groups'), false, function (node) {
            location.href = 'GroupPurviews_View.aspx?GroupCode=' + encodeURIComponent(node.parts[0]);
        });
    </script>
</body>
</html>
