<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemMenu.SelectMenu" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择组</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <div id="groupTree"></div>
    <script type="text/javascript">
        var tree = new WebFXTree('角色组');
        <%= tree %>
        // 选中的组编码写回打开者页面中名为 name 的输入框
        tree.onSelect = function (value, text) {
            var target = window.opener || parent;
            var box = target.document.getElementsByName('<%= HttpUtility.JavaScriptStringEncode(name ?? "") %>')[0];
            if (box) box.value = value.split('-')[0];
            if (window.opener) window.close();
        };
        tree.write(document.getElementById('groupTree'));
    </script>
</body>
</html>
