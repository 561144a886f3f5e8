<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.Tree" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= name %></title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3><%= name %></h3>
    <div id="optionTree"></div>
    <button type="button" onclick="ok()">确定</button>
    <script type="text/javascript">
        <%= dict %>
        var tree = new WebFXTree('<%= name %>');
        tree.disabled = <%= Disabled ?? "false" %>;
        <%= tree %>
        var ids = '<%= HttpUtility.JavaScriptStringEncode(id ?? "") %>'.split(',');
        for (var i = 0; i < ids.length; i++) tree.checked[ids[i]] = true;
        tree.write(document.getElementById('optionTree'));
        function ok() {
            var a = [], boxes = document.querySelectorAll('#optionTree input:checked');
            for (var i = 0; i < boxes.length; i++) a.push(boxes[i].value);
            var f = '<%= HttpUtility.JavaScriptStringEncode(CallBackFunctionName ?? "") %>';
            if (f && parent[f]) parent[f](a.join(','), '<%= Type %>');
        }
    </script>
</body>
</html>
