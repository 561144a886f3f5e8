<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemMenu.SelectSystem" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择系统</title>
</head>
<body>
    <h3>请选择系统</h3>
    <ul id="systemList"></ul>
    <script type="text/javascript">
        // 系统节点：data 为系统编码
        function _t(text, action, parent, icon, openIcon, data) {
            this.text = text;
            this.data = data;
            this.childNodes = [];
        }
        _t.prototype.add = function (item) { this.childNodes.push(item); return item; };
        var tree = new _t('系统');

        <%= tree %>

        var url = '<%= HttpUtility.JavaScriptStringEncode(url ?? "") %>';
        // 选中系统：交给打开本页的窗口（有 selectSystem 时），否则带上 MenuCode 转到 url
        function pick(code, name) {
            var w = window.opener || (window.parent != window ? window.parent : null);
            if (w && typeof w.selectSystem == 'function') { w.selectSystem(code, name); return; }
            if (url) location.href = url + (url.indexOf('?') >= 0 ? '&' : '?') + 'MenuCode=' + encodeURIComponent(code);
        }
        var ul = document.getElementById('systemList');
        for (var i = 0; i < tree.childNodes.length; i++) {
            (function (item) {
                var li = document.createElement('li'), a = document.createElement('a');
                a.href = 'javascript:;';
                a.setAttribute('code', item.data);
                a.onclick = function () { pick(item.data, item.text); };
                a.appendChild(document.createTextNode(item.text + '（' + item.data + '）'));
                li.appendChild(a);
                ul.appendChild(li);
            })(tree.childNodes[i]);
        }
    </script>
</body>
</html>
