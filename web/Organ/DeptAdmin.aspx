<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Organ_DeptAdmin" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组织机构</title>
    <script type="text/javascript" src="organtree.js"></script>
</head>
<body>
    <h3>组织机构</h3>
    <div id="tree"></div>
    <p>当前选中：<b id="selName">（请点击左侧的单位或部门）</b> <span id="msg"></span></p>
    <p>
        <label for="newName">名称：</label><input type="text" id="newName" />
        <button type="button" onclick="treeAction('add')">增加下级部门</button>
        <button type="button" onclick="treeAction('rename')">重命名</button>
        <button type="button" onclick="treeAction('delete')">删除</button>
        <button type="button" onclick="treeAction('moveup')">上移</button>
        <button type="button" onclick="treeAction('movedown')">下移</button>
        <label for="desID">移到部门编号：</label><input type="text" id="desID" size="6" />
        <button type="button" onclick="treeAction('moveto')">移动</button>
    </p>
    <form id="info" onsubmit="saveInfo(); return false;">
        <h4>部门信息（编号 <span id="infoID"></span>）</h4>
        <p><label>名称：</label><input type="text" name="name" /> <label>全称：</label><input type="text" name="fullname" /> <label>层级：</label><input type="text" name="layer" size="3" /></p>
        <p><label><input type="checkbox" name="islast" value="1" />末级部门</label> <label><input type="checkbox" name="IsAlone" value="1" />独立核算</label></p>
        <p><label>电话：</label><input type="text" name="phone" /> <label>传真：</label><input type="text" name="fax" /> <label>地址：</label><input type="text" name="addr" /></p>
        <p><label>部门主管：</label><input type="text" name="bmzg" /> <label>用户号：</label><input type="text" name="bmzg_ids" /></p>
        <p><label>上级主管领导：</label><input type="text" name="sjzgld" /> <label>用户号：</label><input type="text" name="sjzgld_ids" /></p>
        <p><label>上级分管领导：</label><input type="text" name="sjfgld" /> <label>用户号：</label><input type="text" name="sjfgld_ids" /></p>
        <p><label>部门职能：</label><br /><textarea name="bmzn" rows="3" cols="50"></textarea></p>
        <p><input type="submit" value="保存部门信息" /></p>
    </form>
    <script type="text/javascript">
        var tree = new OrganTree("<%=TreeData%>");
        var selected = null;
        // 部门信息的表单字段 ← ZZ_Dept 的列
        var infoColumns = { name: 'name', fullname: 'FullName', layer: 'layer', islast: 'islast', IsAlone: 'IsAlone', phone: '电话', fax: '传真', addr: '部门地址',
            bmzg: '部门主管', bmzg_ids: '部门主管IDs', sjzgld: '上级主管领导', sjzgld_ids: '上级主管领导IDs', sjfgld: '上级分管领导', sjfgld_ids: '上级分管领导IDs', bmzn: '部门职能' };
        function msg(text) { document.getElementById('msg').textContent = text; }

        tree.render(document.getElementById('tree'), function (node) {
            selected = node;
            document.getElementById('selName').textContent = node.text + '（编号 ' + node.id + '）';
            document.getElementById('newName').value = node.text;
            if (node.id == '1') return;  // 单位本身
            organAjax('DeptAdmin.aspx?action=GetDeptInfo&classid=' + node.id, null, function (text) {
                if (!text) { msg('读取部门信息失败'); return; }
                var info = JSON.parse(text.replace(/^\(|\)$/g, ''));
                var form = document.getElementById('info');
                document.getElementById('infoID').textContent = node.id;
                for (var f in infoColumns) {
                    var col = infoColumns[f], v = info[col] == null ? '' : info[col];
                    for (var c in info) if (c.toLowerCase() == col.toLowerCase()) v = info[c];
                    if (form[f].type == 'checkbox') form[f].checked = v == '1'; else form[f].value = v;
                }
            });
        });

        function treeAction(sub) {
            if (!selected) { msg('请先选中一个部门'); return; }
            var q = 'DeptAdmin.aspx?action=EditTreeViewAction&subaction=' + sub;
            var name = encodeURIComponent(document.getElementById('newName').value);
            if (sub == 'add') q += '&Name=' + name + '&ParentID=' + selected.id + '&Layer=' + (selected.depth + 1);
            else if (selected.id == '1') { msg('单位本身不能' + (sub == 'rename' ? '在这里改名' : '移动或删除')); return; }
            else if (sub == 'rename') q += '&Name=' + name + '&FullName=' + name + '&ID=' + selected.id;
            else if (sub == 'delete') { if (!confirm('删除该部门及其下级部门？')) return; q += '&ID=' + selected.id; }
            else if (sub == 'moveto') q += '&SrcID=' + selected.id + '&DesID=' + encodeURIComponent(document.getElementById('desID').value);
            else {
                var other = tree.sibling(selected, sub == 'moveup' ? -1 : 1);
                if (!other) { msg('已经到头了'); return; }
                q += '&SrcID=' + selected.id + '&SrcShowNO=' + selected.showno + '&DesID=' + other.id + '&DesShowNO=' + other.showno;
            }
            organAjax(q, null, function (text) {
                if (text == null || text == '0') { msg('操作失败'); return; }
                location.reload();
            });
        }

        function saveInfo() {
            var form = document.getElementById('info'), body = [];
            if (!selected || selected.id == '1') { msg('请先选中一个部门'); return; }
            for (var f in infoColumns)
                body.push(f + '=' + encodeURIComponent(form[f].type == 'checkbox' ? (form[f].checked ? '1' : '0') : form[f].value));
            organAjax('DeptAdmin.aspx?action=SaveDeptInfo&classid=' + selected.id, body.join('&'), function (text) {
                msg(text == null ? '保存失败' : (text == '' ? '保存成功' : text));
                if (text == '') location.reload();
            });
        }
    </script>
</body>
</html>
