<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.PurviewToGroupOrPerson" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>拥有某权限的组/人员</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <p>点击一个末级菜单或功能：查看拥有它的人员，或填写组编码后查看组中的成员</p>
    <label>组编码 <input type="text" id="groupCode" /></label>
    <div id="menus"></div>
    <script>
<%= tree %>
        var openedMenus = '<%= HttpUtility.JavaScriptStringEncode(openedMenus) %>';
        // 节点 meta：编码-类型（2 末级菜单，3 功能）-分类
        renderTree(document.getElementById('menus'), false, function (node) {
            if (node.parts[1] != '2' && node.parts[1] != '3') return;
            var g = document.getElementById('groupCode').value;
            location.href = g != ''
                ? 'MembersOfGroup.aspx?GroupCode=' + encodeURIComponent(g) + '&code=' + encodeURIComponent(node.parts[0])
                : 'MembersOfPurview.aspx?code=' + encodeURIComponent(node.parts[0]);
        });
    </script>
</body>
</html>
