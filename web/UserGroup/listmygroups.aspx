<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.ListMyGroups" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>分管的角色组</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3>我可管理的角色组</h3>
    <div id="groupTree"></div>
    <div id="ops" style="display:none">
        <b id="opName"></b>：
        <a id="opAdd" href="#">增加子组</a> |
        <a id="opModi" href="#">修改</a> |
        <a id="opMembers" href="#">组成员</a> |
        <a id="opAdmin" href="#">可管理的组</a> |
        <a href="#" onclick="delGroup();return false;">删除</a>
    </div>
    <div id="msg"></div>
    <script type="text/javascript">
        <%= json %>
        var tree = new WebFXTree('角色组');
        <%= tree %>
        var current = '';
        tree.onSelect = function (value, text) {
            current = value.split('-')[0];
            var t = p['_' + current] ? p['_' + current].t : 0;   // 管理类型：0 所有，1 建组，2 权限，4 成员，8 删除
            var can = function (bit) { return t == 0 || (t & bit) == bit ? '' : 'none'; };
            document.getElementById('ops').style.display = '';
            document.getElementById('opName').innerHTML = text;
            document.getElementById('opAdd').href = 'AddGroup.aspx?ParentCode=' + current;
            document.getElementById('opAdd').style.display = can(1);
            document.getElementById('opModi').href = 'ModiGroup.aspx?GroupCode=' + current;
            document.getElementById('opModi').style.display = can(1);
            document.getElementById('opMembers').href = 'MemberList.aspx?GroupCode=' + current;
            document.getElementById('opMembers').style.display = can(4);
            document.getElementById('opAdmin').href = 'AdminMyGroup.aspx?Code=' + current;
        };
        tree.write(document.getElementById('groupTree'));
        function delGroup() {
            if (!confirm('删除该组？')) return;
            send(groupHandler + '?action=del', '', q({ GroupCode: current }), function (r) {
                document.getElementById('msg').innerHTML = r.split('$')[1] || r;
                if (r.indexOf('1$') == 0) location.reload();
            });
        }
    </script>
</body>
</html>
