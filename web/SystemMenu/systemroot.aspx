<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemMenu.SystemRoot" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择系统根</title>
</head>
<body>
    <div id="SystemRoots" runat="server"></div>
    <script type="text/javascript">
        // 选中的根：把父窗口中 id 为 obj 的地址框的开头换成 <KEY>
        var parentObjName = '<%= HttpUtility.JavaScriptStringEncode(parentObjName ?? "") %>';
        function selectSystem(key) {
            var w = window.parent != window ? window.parent : window.opener;
            var input = w ? w.document.getElementById(parentObjName) : null;
            if (!input) return;
            var path = input.value.replace(/^<[^>]+>/, '').replace(/^https?:\/\/[^\/]*/i, '');
            input.value = '<' + key + '>' + path;
        }
    </script>
</body>
</html>
