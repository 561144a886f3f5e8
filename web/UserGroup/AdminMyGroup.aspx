<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.AdminMyGroup" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组可管理的组</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3>《<%= name %>》的成员可管理的组</h3>
    <p><label><input type="checkbox" id="branch" /> 包括下级组</label></p>
    <div id="groupTree"></div>
    <div id="msg"></div>
    <script type="text/javascript">
        <%= json %>
        var tree = new WebFXTree('角色组');
        _t.kind = 'check';
        <%= tree %>
        var adminCodes = '<%= adminCodes %>'.split(',');
        for (var i = 1; i < adminCodes.length; i++) tree.checked[adminCodes[i].split('|')[0]] = true;
        tree.onCheck = function (value, checked) {
            send(groupHandler, 'action=' + (checked ? 'addAdmin' : 'delAdmin') + '&' + q({ groupCode: '<%= Code %>', beAdminGroupCode: value,
                adminType: '<%= sAdminType %>', IsContainsBranch: document.getElementById('branch').checked ? 1 : 0 }), null, function (r) {
                document.getElementById('msg').innerHTML = r;
            });
        };
        tree.write(document.getElementById('groupTree'));
    </script>
</body>
</html>
