<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.GroupPurview" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组可使用权限</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <p>选择一个角色组，设置它可使用的菜单与功能（灰色的组不能管理）</p>
    <div id="groups"></div>
    <script>
<%= json %>
<%= tree %>
        renderTree(document.getElementById('groups'), false, function (node) {
            if (node.kind == 'grey') return;
            location.href = 'grouppurview_set.aspx?SystemCode=&GroupCode=' + encodeURIComponent(node.meta);
        });
    </script>
</body>
</html>
