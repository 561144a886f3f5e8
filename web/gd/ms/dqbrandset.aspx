<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_ms_dqbrandset" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>电器品牌设置</title>
    <script src="/gd/gd.js"></script>
    <script src="/gd/tree.js"></script>
</head>
<body>
<div id="TreeView"></div>
<ul id="tree"></ul>
<input type="button" value="保存" onclick="save()" />
<script>
    // 勾选本单位使用的项目；保存时新勾选的以 addids、去掉的以 delids 提交
    var checkedNodes = "<%= CheckedNodes %>";
    treeShow(document.getElementById('tree'), function () { eval("<%= TreeData %>"); }, checkedNodes, 'x');
    function save() {
        var r = treeSave('dqbrandset.aspx', checkedNodes);
        if (r == '') location.reload(); else alert(r);
    }
</script>
</body>
</html>
