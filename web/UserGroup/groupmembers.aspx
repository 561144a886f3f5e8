<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.GroupMembers" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组成员</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3>组成员</h3>
    <ul id="members"></ul>
    <p>加入成员（用户号，逗号分隔）：<input type="text" id="newIds" /> <button type="button" onclick="save()">保存</button></p>
    <div id="msg"></div>
    <script type="text/javascript">
        var oldIds = '<%= UseridList %>';
        function load() {
            send(groupHandler + '?action=GetAllGroupUsers', '', q({ groupCode: '<%= DorraTor.FrameWork.Web.Tools.Encode(GroupCode_True ?? "", "+gmem") %>' }), function (r) {
                var data = eval('(' + r + ')'), h = '';
                for (var i = 0; data.list && i < data.list.length; i++)
                    h += '<li><label><input type="checkbox" name="uid" value="' + data.list[i].userid + '" /> ' + data.list[i].name + '</label></li>';
                document.getElementById('members').innerHTML = h;
            });
        }
        function save() {
            var removed = [], boxes = document.getElementsByName('uid');
            for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) removed.push(boxes[i].value);
            send(groupHandler + '?action=procGroupMember', '', q({ groupCode: '<%= GroupCode %>', newAddUserList: document.getElementById('newIds').value, deletedUserList: removed.join(',') }), function (r) {
                document.getElementById('msg').innerHTML = r; load();
            });
        }
        load();
    </script>
    <p>勾选成员后保存即移出该组。</p>
</body>
</html>
