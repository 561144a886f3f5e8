<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.UserGroupsAndPurviews_View" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>人员的权限</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3>人员 <%= userID %> 拥有的菜单与功能（括号内为授予它的组）</h3>
    <div id="menus"></div>
    <script>
<%= json %>
<%= Data %>
<%= tree %>
        var nodes = renderTree(document.getElementById('menus'), false);
        for (var i = 0; i < nodes.length; i++) {
            var g = D[nodes[i].parts[0]];
            if (!g) continue;
            var names = [], codes = g.split(',');
            for (var j = 1; j < codes.length; j++) names.push(codes[j] == '' ? '个人' : (json['_' + codes[j]] || codes[j]));
            var s = document.createElement('small');
            s.textContent = '（' + names.join('、') + '）';
            document.querySelectorAll('#menus span')[i].appendChild(s);
        }
    </script>
</body>
</html>
