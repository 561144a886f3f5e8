<%@ Page Language="C#" AutoEventWireup="true" Inherits="sys_selecttown" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择乡镇街道</title>
    <script src="/gd/tree.js"></script>
</head>
<body>
<ul id="tree"></ul>
<script>
    // 点乡镇：打开者的服务乡镇（SYS_ServiceTownID）加上它（districtids 时乡镇为 xx 编号，districtid 时为 x 编号）
    treeShow(document.getElementById('tree'), function () { eval("<%= TreeData %>"); }, '', false,
        <%= Request.QueryString["districtids"] != null ? "{ 'xx': 'SYS_ServiceTownID' }" : "{ 'x': 'SYS_ServiceTownID' }" %>);
</script>
</body>
</html>
