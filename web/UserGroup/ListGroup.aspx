<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.ListGroup" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>角色组管理</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3>角色组</h3>
    <p><a href="AddGroup.aspx">增加顶级组</a> |
       查找组：<input type="text" name="pickedGroup" /> <a href="/SystemMenu/SelectMenu.aspx?name=pickedGroup" target="_blank">选择</a>
       <a href="#" onclick="tree.onSelect(document.getElementsByName('pickedGroup')[0].value, document.getElementsByName('pickedGroup')[0].value);return false;">打开</a></p>
    <div id="groupTree"></div>
    <div id="ops" style="display:none">
        <b id="opName"></b>：
        <a id="opAdd" href="#">增加子组</a> |
        <a id="opModi" href="#">修改</a> |
        <a id="opMembers" href="#">组成员</a> |
        <a id="opMembers2" href="#">成员与继承</a> |
        <a id="opAdmin" href="#">可管理的组</a> |
        <a href="#" onclick="delGroup();return false;">删除</a>
    </div>
    <div id="msg"></div>
    <script type="text/javascript">
        var tree = new WebFXTree('角色组');
        <%= tree %>
        var current = '';
        tree.onSelect = function (value, text) {
            current = value.split('-')[0];
            document.getElementById('ops').style.display = '';
            document.getElementById('opName').innerHTML = text;
            document.getElementById('opAdd').href = 'AddGroup.aspx?ParentCode=' + current;
            document.getElementById('opModi').href = 'ModiGroup.aspx?GroupCode=' + current;
            document.getElementById('opMembers').href = 'MemberList.aspx?GroupCode=' + current;
            document.getElementById('opMembers2').href = 'groupmembers.aspx?GroupCode=' + current;
            document.getElementById('opAdmin').href = 'AdminGroup.aspx?Code=' + current;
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
