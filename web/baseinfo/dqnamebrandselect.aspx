<%@ Page Language="C#" AutoEventWireup="true" Inherits="baseinfo_dqnamebrandselect" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择电器名称品牌</title>
    <script src="/gd/tree.js"></script>
</head>
<body>
<ul id="tree"></ul>
<script>
    // 类别 → 名称 → 品牌（末级为电器名称品牌编号 n名称_p名称品牌）
    treeShow(document.getElementById('tree'), function () { eval("<%= TreeData %>"); }, "<%= CheckedNodes %>", false);
</script>
</body>
</html>
