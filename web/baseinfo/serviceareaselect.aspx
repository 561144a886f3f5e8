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
    // 点区县（d 编号）或乡镇（t 编号）：打开者的服务区县或服务乡镇加上它
    treeShow(document.getElementById('tree'), function () { eval("<%= TreeData %>"); }, '', false, { 'd': 'SYS_ServiceDistrictID', 't': 'SYS_ServiceTownID' });
</script>
</body>
</html>
