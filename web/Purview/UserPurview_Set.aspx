<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.UserPurview_Set" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>人员自定义权限</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <h3>人员 <%= userID %> 的自定义权限（勾选即授予，取消即收回或取消自定义）</h3>
    <span id="msg"></span>
    <div id="menus"></div>
    <script>
<%= json %>
<%= Data %>
<%= tree %>
        var userID = '<%= HttpUtility.JavaScriptStringEncode(userID_Encoded) %>';
        var canEdit = <%= IsHaveAdminPurview %> == 1;
        // 节点 meta：编码-类型（1 菜单，2 末级菜单，3 功能）-分类-可否对自己操作；D[编码].I 为来源（1/8 组，2/16 个人授予，4/32 个人收回）
        var nodes = renderTree(document.getElementById('menus'), true, function (node) {
            if (node.parts[1] == '3' && node.parts[2])
                location.href = 'PurviewType.aspx?UserID=' + encodeURIComponent(userID) + '&Code=' + encodeURIComponent(node.parts[0])
                    + '&IsMenu=false&type=true&Disabled=' + (canEdit ? 'false' : 'true') + '&zone=' + encodeURIComponent(node.parts[2]);
        });
        function source(code) { return D[code] ? D[code].I : 0; }
        for (var i = 0; i < nodes.length; i++) {
            var n = nodes[i], cb = n.checkbox;
            if (!cb) continue;
            // 只有末级菜单（2）与功能（3）可授予；不可对自己操作的项（第 4 段为 0）与无修改权限时不可点
            cb.disabled = (n.parts[1] != '2' && n.parts[1] != '3') || !canEdit || n.parts[3] == '0';
            var s = source(cb.value);
            cb.checked = (s & (1 | 2 | 8 | 16)) != 0 && (s & (4 | 32)) == 0;
            (function (n) {
                n.checkbox.onclick = function () {
                    var s = source(n.parts[0]), isMenu = n.parts[1] != '3', custom = (s & (2 | 4 | 16 | 32)) != 0, inherit = (s & (1 | 8)) != 0;
                    // 勾选：已被个人收回的取消收回（回到继承），否则授予；取消：个人授予的取消自定义，继承的收回
                    var option = 0, type = n.checkbox.checked;
                    if ((type && (s & (4 | 32)) != 0 && inherit) || (!type && custom && !inherit)) option = 4;
                    postForm('/Handler/Purview/UserDefinedPurview.ashx?action=UpdateUserDefinedPurview',
                        { UserID: userID, Code: n.parts[0], IsMenu: isMenu ? 'true' : 'false', type: type ? 'true' : 'false', option: option, IsXmlChanged: 'false' },
                        function (text, status) { document.getElementById('msg').textContent = replyText(text, status); if (status == 200) location.reload(); });
                };
            })(n);
        }
    </script>
</body>
</html>
