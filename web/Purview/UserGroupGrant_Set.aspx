<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.UserGroupGrant_Set" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组可授权管理</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3>角色组《<%= HttpUtility.HtmlEncode(GroupName) %>》可授权的系统与菜单</h3>
    <div id="menus"></div>
    <% if (IsHaveAdminPurview == 1) { %><button type="button" onclick="save()">保存</button><% } %>
    <span id="msg"></span>
    <script>
<%= tree %>
        var groupCode = '<%= HttpUtility.JavaScriptStringEncode(GroupCode) %>';
        var oldArr_Menu = '<%= HttpUtility.JavaScriptStringEncode(oldArr_Menu) %>';
        var nodes = renderTree(document.getElementById('menus'), true);
        for (var i = 0; i < nodes.length; i++) if (nodes[i].checkbox) nodes[i].checkbox.checked = inList(oldArr_Menu, nodes[i].parts[0]);
        function save() {
            var add = [], del = [];
            for (var i = 0; i < nodes.length; i++) {
                var cb = nodes[i].checkbox; if (!cb) continue;
                var was = inList(oldArr_Menu, cb.value);
                if (cb.checked && !was) add.push(cb.value);
                if (!cb.checked && was) del.push(cb.value);
            }
            postForm('/Handler/Purview/UserGroupGrant.ashx?action=saveUserGroupGrant',
                { GroupCode: groupCode, newMenuList: add.join(','), delMenuList: del.join(',') },
                function (text) { document.getElementById('msg').innerHTML = text; });
        }
    </script>
</body>
</html>
