<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.MyGroupListTree" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>所在的组</title>
    <script type="text/javascript" src="/Lib/Script/tree.js"></script>
</head>
<body>
    <h3><%= HttpUtility.HtmlEncode(UserName) %> 所在的组</h3>
    <div id="groupTree"></div>
    <script type="text/javascript">
        var tree = new WebFXTree('所在的组');
        <%= tree %>
        tree.write(document.getElementById('groupTree'));
    </script>
</body>
</html>
