<%@ Page Language="C#" AutoEventWireup="true" Inherits="HDGrid.PageBase" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>HDGrid</title>
    <script type="text/javascript" src="/hdgrid/hdgrid.js"></script>
</head>
<body>
    <h3 id="title"></h3>
    <div id="tree" style="display:none">
        <ul id="treeNodes"></ul>
        <input type="text" id="nodeName" placeholder="节点名称" />
        <input type="button" value="加下级节点" onclick="treeEdit('add')" />
        <input type="button" value="改名" onclick="treeEdit('rename')" />
        <input type="button" value="删除节点" onclick="treeEdit('delete')" />
    </div>
    <div id="query"></div>
    <table id="grid" border="1" cellspacing="0" cellpadding="2"><thead><tr id="head"></tr></thead><tbody id="rows"></tbody></table>
    <p>
        <input type="button" value="上一页" onclick="load(page - 1)" />
        <span id="pager"></span>
        <input type="button" value="下一页" onclick="load(page + 1)" />
        <input type="button" id="btnAdd" value="新增" onclick="editRow(null)" />
        <input type="button" id="btnPage" style="display:none" />
        <input type="button" id="btnSelect" style="display:none" />
        <input type="button" id="btnDeleteSelected" style="display:none" />
    </p>
    <form id="editForm" style="display:none" onsubmit="saveRow(); return false;">
        <div id="editFields"></div>
        <input type="submit" value="保存" /> <input type="button" value="取消" onclick="document.getElementById('editForm').style.display='none'" />
    </form>
    <p id="msg"></p>
    <script type="text/javascript">
        HDG.corpID = "<%= CorpID %>";
        HDG.userID = "<%= UserID %>";
        HDG.readOnly = false;
    </script>
    <script type="text/javascript" src="/hdgrid/grid.js"></script>
</body>
</html>
