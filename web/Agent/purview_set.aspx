<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Agent.Purview_Set" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>代理人权限</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3>代理人 <%= HttpUtility.HtmlEncode(DorraTor.WebAdmin.HRDataProvider.UserNameDescript(agentID, true)) %> 的权限（灰勾为沿用我的、代理人可用的菜单；勾选即授予，取消即收回）</h3>
    <span id="msg"></span>
    <div id="menus"></div>
    <script>
<%= json %>
<%= tree %>
        var agentID = '<%= HttpUtility.JavaScriptStringEncode(agentID_encoded) %>';
        var userID = '<%= HttpUtility.JavaScriptStringEncode(userID_Encoded) %>';
        var canEdit = <%= IsHaveAdminPurview %> == 1;
        // 节点 meta：编码-类型（1 菜单，2 末级菜单，3 功能）；D[编码].I 为来源（1/8 沿用组，2/16 授予，4/32 收回）
        var nodes = renderTree(document.getElementById('menus'), true);
        function source(code) { return D[code] ? D[code].I : 0; }
        for (var i = 0; i < nodes.length; i++) {
            var n = nodes[i], cb = n.checkbox;
            if (!cb) continue;
            cb.disabled = (n.parts[1] != '2' && n.parts[1] != '3') || !canEdit;
            var s = source(cb.value);
            cb.checked = (s & (1 | 2 | 8 | 16)) != 0 && (s & (4 | 32)) == 0;
            (function (n) {
                n.checkbox.onclick = function () {
                    var s = source(n.parts[0]), type = n.checkbox.checked, inherit = (s & (1 | 8)) != 0, custom = (s & (2 | 4 | 16 | 32)) != 0;
                    // 勾选：已收回的沿用项取消收回，否则授予；取消：授予的取消，沿用的收回
                    var option = ((type && (s & (4 | 32)) != 0 && inherit) || (!type && custom && !inherit)) ? 4 : 0;
                    postForm('/Handler/Purview/UserDefinedPurview.ashx?action=UpdateUserDefinedPurview',
                        { agentID: agentID, UserID: userID, Code: n.parts[0], IsMenu: n.parts[1] != '3' ? 'true' : 'false',
                          type: type ? 'true' : 'false', option: option, IsXmlChanged: 'false', from: 'agent' },
                        function (text, status) { document.getElementById('msg').textContent = replyText(text, status); if (status == 200) location.reload(); });
                };
            })(n);
        }
    </script>
</body>
</html>
