<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Agent.GroupPurview_Set" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>代理组权限</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3>我的代理组 <%= HttpUtility.HtmlEncode(GroupName) %> 可使用的菜单与功能</h3>
    <div id="menus"></div>
    <% if (IsHaveAdminPurview == 1) { %><button type="button" onclick="save()">保存</button><% } %>
    <span id="msg"></span>
    <script>
<%= tree %>
        var groupCode = '<%= HttpUtility.JavaScriptStringEncode(GroupCode) %>';
        var oldArr_Menu = '<%= HttpUtility.JavaScriptStringEncode(oldArr_Menu) %>';
        var oldArr_Func = '<%= HttpUtility.JavaScriptStringEncode(oldArr_Func) %>';
        // 节点 meta：编码-类型（1 菜单，2 末级菜单，3 功能）；只有末级菜单与功能可授予
        var nodes = renderTree(document.getElementById('menus'), true);
        for (var i = 0; i < nodes.length; i++) {
            var n = nodes[i];
            if (!n.checkbox) continue;
            if (n.parts[1] == '1') { n.checkbox.disabled = true; continue; }
            n.checkbox.checked = inList(n.parts[1] == '3' ? oldArr_Func : oldArr_Menu, n.parts[0]);
        }
        function save() {
            var f = { groupCode: groupCode, newMenuList: [], delMenuList: [], newFuncList: [], delFuncList: [] };
            for (var i = 0; i < nodes.length; i++) {
                var n = nodes[i], cb = n.checkbox;
                if (!cb || n.parts[1] == '1') continue;
                var isFunc = n.parts[1] == '3', was = inList(isFunc ? oldArr_Func : oldArr_Menu, cb.value);
                if (cb.checked && !was) f[isFunc ? 'newFuncList' : 'newMenuList'].push(cb.value);
                if (!cb.checked && was) f[isFunc ? 'delFuncList' : 'delMenuList'].push(cb.value);
            }
            for (var k in f) if (f[k].join) f[k] = f[k].join(',');
            postForm('/Handler/UserGroup/Handler.ashx?action=saveGroupPurview', f,
                function (text) { document.getElementById('msg').innerHTML = text; });
        }
    </script>
</body>
</html>
