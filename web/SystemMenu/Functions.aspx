<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemMenu.Functions" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>功能管理</title>
    <script type="text/javascript" src="/SystemMenu/systemmenu.js"></script>
</head>
<body>
    <h3>末级菜单 <%= Server.HtmlEncode(menuCode_Use) %> 的功能</h3>
    <table border="1" cellspacing="0" cellpadding="3">
        <thead><tr><th>功能编码</th><th>名称</th><th>提示</th><th>周边分类</th><th>排序</th><th></th></tr></thead>
        <tbody>
        <asp:Repeater ID="list" runat="server">
            <ItemTemplate>
                <tr id="f<%# Eval("AutoCode") %>" code="<%# getCode(Eval("FunctionCode") + "") %>" name="<%# Server.HtmlEncode(Eval("FunctionName") + "") %>"
                    tip="<%# Server.HtmlEncode(Eval("FunctionTip") + "") %>" zone="<%# Server.HtmlEncode(Eval("TypeSelectionZone") + "") %>" order="<%# Eval("OrderNum") %>">
                    <td><%# Server.HtmlEncode(Eval("FunctionCode") + "") %></td>
                    <td><%# Server.HtmlEncode(Eval("FunctionName") + "") %></td>
                    <td><%# Server.HtmlEncode(Eval("FunctionTip") + "") %></td>
                    <td><%# Server.HtmlEncode(Eval("TypeSelectionZone") + "") %></td>
                    <td><%# Eval("OrderNum") %></td>
                    <td><a href="javascript:;" onclick="edit(<%# Eval("AutoCode") %>);">修改</a>
                        <a href="javascript:;" onclick="del(<%# Eval("AutoCode") %>);">删除</a></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        </tbody>
    </table>
    <h4 id="formTitle">添加功能</h4>
    <table border="1" cellspacing="0" cellpadding="3">
        <tr><td>功能号</td><td><input type="text" id="FunctionCode" maxlength="3" size="4" />（3 位）默认功能：
            <asp:Repeater ID="listXML" runat="server">
                <ItemTemplate><a href="javascript:;" onclick="useDefault('<%# Eval("FunctionCode") %>', this);"><%# Server.HtmlEncode(Eval("FunctionName") + "") %></a></ItemTemplate>
            </asp:Repeater></td></tr>
        <tr><td>功能名称</td><td><input type="text" id="FunctionName" /></td></tr>
        <tr><td>功能提示</td><td><input type="text" id="FunctionTip" /></td></tr>
        <tr><td>排序号</td><td><input type="text" id="OrderNum" value="0" size="4" /></td></tr>
        <tr><td>周边分类</td><td>
            <asp:Repeater ID="zoneList" runat="server">
                <ItemTemplate><label><input type="checkbox" name="zone" value="<%# Server.HtmlEncode(Eval("Type") + "") %>" /><%# Server.HtmlEncode(Eval("Name") + "") %></label></ItemTemplate>
            </asp:Repeater></td></tr>
    </table>
    <p><input type="button" id="btnSave" value="保存" onclick="save();" />
       <input type="button" value="新增" onclick="edit(0);" /> <span id="msg"></span></p>
    <script type="text/javascript">
        var menuCode = '<%= HttpUtility.JavaScriptStringEncode(menuCode ?? "") %>';
        var usedCodes = ',<%= functionCodeList %>,';
        var editing = 0;
        function zones(value) {
            var boxes = document.getElementsByName('zone'), picked = [];
            for (var i = 0; i < boxes.length; i++) {
                if (value != null) boxes[i].checked = ('|' + value + '|').indexOf('|' + boxes[i].value + '|') >= 0;
                if (boxes[i].checked) picked.push(boxes[i].value);
            }
            return picked.join('|');
        }
        function useDefault(code, a) {
            if (usedCodes.indexOf(',' + code + ',') >= 0) { alert('该功能已添加'); return; }
            document.getElementById('FunctionCode').value = code;
            document.getElementById('FunctionName').value = a.textContent || a.innerText;
        }
        function edit(id) {
            editing = id;
            var row = id ? document.getElementById('f' + id) : null;
            document.getElementById('formTitle').innerHTML = id ? '修改功能' : '添加功能';
            document.getElementById('FunctionCode').value = row ? row.getAttribute('code') : '';
            document.getElementById('FunctionCode').readOnly = !!row;
            document.getElementById('FunctionName').value = row ? row.getAttribute('name') : '';
            document.getElementById('FunctionTip').value = row ? row.getAttribute('tip') : '';
            document.getElementById('OrderNum').value = row ? row.getAttribute('order') : '0';
            zones(row ? row.getAttribute('zone') : '');
        }
        function done(text) {
            showResult(text);
            if (text.indexOf('操作成功') == 0) location.reload();
        }
        function save() {
            var q = { FunctionCode: val('FunctionCode'), ParentCode: menuCode, FunctionName: val('FunctionName'),
                      FunctionTip: val('FunctionTip'), OrderNum: val('OrderNum'), zone: zones(null) };
            if (editing) q.id = editing;
            menuHandler(editing ? 'modiFunction' : 'addFunction', q, {}, done);
        }
        function del(id) {
            if (!confirm('确定删除该功能吗？')) return;
            menuHandler('delFunction', { id: id, ParentCode: menuCode }, {}, done);
        }
    </script>
</body>
</html>
