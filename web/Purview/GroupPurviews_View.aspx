<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.GroupPurviews_View" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组的权限</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3>组 <%= HttpUtility.HtmlEncode(groupCode) %> 可使用的菜单与功能</h3>
    <div id="menus"></div>
    <script>
<%= tree %>
        // meta：编码-状态（按位：32 组授予的，4 组授予的（带 & 的项），256/128 开放的菜单/功能）-分类；组授予的标出
        var nodes = renderTree(document.getElementById('menus'), false);
        for (var i = 0; i < nodes.length; i++)
            if ((parseInt(nodes[i].parts[1], 10) & 36) != 0) {
                var span = document.querySelectorAll('#menus span')[i];
                span.appendChild(document.createTextNode(' （已授予）'));
                if (nodes[i].parts[2]) {
                    var a = document.createElement('a');
                    a.href = 'PurviewType_View.aspx?action=Group&groupCode=' + encodeURIComponent('<%= HttpUtility.JavaScriptStringEncode(groupCode) %>') + '&Code=' + encodeURIComponent(nodes[i].parts[0]) + '&zone=' + encodeURIComponent(nodes[i].parts[2]);
                    a.textContent = '范围'; span.appendChild(a);
                }
            }
    </script>
</body>
</html>
