<%@ Page Language="C#" AutoEventWireup="true" Inherits="sys_selectcounty" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择区县</title>
    <script src="/gd/tree.js"></script>
</head>
<body>
<ul id="tree"></ul>
<script>
    // 点区县：打开者的服务区县（SYS_ServiceDistrictID）加上它
    treeShow(document.getElementById('tree'), function () { eval("<%= TreeData %>"); }, '', false, { '': 'SYS_ServiceDistrictID' });
</script>
</body>
</html>
