<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.SelectBox" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选中的人员</title>
</head>
<body>
    <select id="SelectUserID" runat="server" multiple="true" size="5"></select>
    <button type="button" onclick="ok()" <%= Disabled == "true" ? "disabled" : "" %>><%= HttpUtility.HtmlEncode(ButtonText) %></button>
    <script type="text/javascript">
        function ok() {
            var a = [], s = document.getElementById('SelectUserID');
            for (var i = 0; i < s.options.length; i++) a.push(s.options[i].value);
            var f = '<%= HttpUtility.JavaScriptStringEncode(CallBackFunctionName ?? "") %>';
            if (f && parent[f]) parent[f](a.join(','));
        }
    </script>
</body>
</html>
