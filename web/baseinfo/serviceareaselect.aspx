<%@ Page Language="C#" AutoEventWireup="true" Inherits="baseinfo_serviceareaselect" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择服务区域</title>
    <script src="/gd/tree.js"></script>
</head>
<body>
<ul id="tree"></ul>
<script>
    treeShow(document.getElementById('tree'), function () { eval("<%= TreeData %>"); }, '', false);
</script>
</body>
</html>
