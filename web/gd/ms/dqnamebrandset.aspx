<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_ms_dqnamebrandset" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>电器名称品牌设置</title>
    <script src="/gd/gd.js"></script>
    <script src="/gd/tree.js"></script>
</head>
<body>
<div id="TreeView" runat="server"></div>
<ul id="tree"></ul>
<input type="button" value="保存" onclick="save()" />
<script>
    // 勾选本单位使用的项目；保存时新勾选的以 addids、去掉的以 delids 提交
    var checkedNodes = "<%= CheckedNodes %>";
    treeShow(document.getElementById('tree'), function () { eval("<%= TreeData %>"); }, checkedNodes, 'xxx');
    function save() {
        var r = treeSave('dqnamebrandset.aspx', checkedNodes);
        if (r == '') location.reload(); else alert(r);
    }
</script>
</body>
</html>
