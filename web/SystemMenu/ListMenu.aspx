<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemMenu.ListMenu" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>菜单管理</title>
    <script type="text/javascript" src="/SystemMenu/systemmenu.js"></script>
</head>
<body>
    <h3>系统菜单</h3>
    <p>
        <a href="/SystemMenu/selectsystem.aspx?url=<%= HttpUtility.UrlEncode("/SystemMenu/ListMenu.aspx") %>">按系统查看</a>
        <a href="/SystemMenu/ListMenu.aspx">全部系统</a>
        <span id="adminLinks" style="display:none">
            <a href="/SystemMenu/addmenu.aspx" target="editFrame">添加系统</a>
            <a href="javascript:;" onclick="clearCache();">刷新菜单缓存</a>
        </span>
        <span id="msg"></span>
    </p>
    <div id="menuTree"></div>
    <iframe id="editFrame" name="editFrame" style="width:100%;height:480px;border:0"></iframe>
    <script type="text/javascript">
        var IsHaveAdminPurview = <%= IsHaveAdminPurview %>;
        var IsHavePurviewOnBranchSystem = <%= IsHavePurviewOnBranchSystem %>;

        // 菜单树节点：data 为 “编码-类型”（类型 0 有下级的菜单、1 有链接的菜单、2 末级菜单）
        function WebFXTreeItem(text, action, parent, icon, openIcon, data) {
            this.text = text;
            this.icon = icon;
            this.data = data || '';
            this.childNodes = [];
        }
        WebFXTreeItem.prototype.add = function (item) { this.childNodes.push(item); return item; };
        var tree = new WebFXTreeItem('系统菜单');

        <%= tree %>

        function link(text, href, onclick) {
            var a = document.createElement('a');
            a.href = href || 'javascript:;';
            if (href) a.target = 'editFrame';
            if (onclick) a.onclick = onclick;
            a.appendChild(document.createTextNode('[' + text + ']'));
            return a;
        }
        function render(item, ul) {
            var li = document.createElement('li');
            var dash = item.data.lastIndexOf('-');
            var code = item.data.substring(0, dash), type = item.data.substring(dash + 1);
            var label = document.createElement('span');
            label.innerHTML = item.text;
            li.appendChild(label);
            li.appendChild(document.createTextNode(' ' + code + ' '));
            li.id = 'node' + code;
            if (IsHaveAdminPurview) {
                if (type == '2') {
                    li.appendChild(link('修改', '/SystemMenu/modiLastMenu.aspx?menuCode=' + code));
                    li.appendChild(link('功能', '/SystemMenu/Functions.aspx?menuCode=' + code));
                    li.appendChild(link('删除', null, function () { del('delLastMenu', code); }));
                } else {
                    li.appendChild(link('添加子菜单', '/SystemMenu/addmenu.aspx?ParentCode=' + code));
                    if (code.length >= 6) li.appendChild(link('添加末级菜单', '/SystemMenu/addlastmenu.aspx?ParentCode=' + code));
                    li.appendChild(link('修改', '/SystemMenu/ModiMenu.aspx?menuCode=' + code));
                    li.appendChild(link('删除', null, function () { del('delMenu', code); }));
                }
            }
            if (item.childNodes.length) {
                var sub = document.createElement('ul');
                for (var i = 0; i < item.childNodes.length; i++) render(item.childNodes[i], sub);
                li.appendChild(sub);
            }
            ul.appendChild(li);
        }
        function reloadMenus() { location.reload(); }
        function del(action, code) {
            if (!confirm('确定删除 ' + code + ' 吗？')) return;
            menuHandler(action, {}, { MenuCode: code }, function (text) {
                var parts = text.split('$');
                alert(parts.length > 1 ? parts[1] : text);
                if (parts[0] == '1') reloadMenus();
            });
        }
        // 清除服务端的系统菜单缓存（ClearSystemMenu.asmx 的 ClearMenuCache）
        function clearCache() {
            var xhr = new XMLHttpRequest();
            xhr.open('POST', '/Handler/ClearSystemMenu.asmx/ClearMenuCache', true);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.onreadystatechange = function () {
                if (xhr.readyState == 4) showResult(xhr.status == 200 ? '菜单缓存已刷新' : '刷新失败：' + xhr.status);
            };
            xhr.send('');
        }
        if (IsHaveAdminPurview) document.getElementById('adminLinks').style.display = '';
        var root = document.createElement('ul');
        for (var i = 0; i < tree.childNodes.length; i++) render(tree.childNodes[i], root);
        document.getElementById('menuTree').appendChild(root);
    </script>
</body>
</html>
