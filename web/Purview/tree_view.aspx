<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.Tree_View" %>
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
    <script type="text/javascript">
        var tree = new WebFXTree('<%= name %>');
        <%= tree %>
        tree.write(document.getElementById('optionTree'));
    </script>
</body>
</html>
