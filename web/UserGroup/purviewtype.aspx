<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.UserGroup.PurviewType" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组的功能权限范围</title>
    <script src="/Lib/Purview/tree.js"></script>
    <script src="/Lib/Purview/classpicker.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <p>每个分类填写项（以“,”分隔，* 为全部）</p>
        <asp:Repeater ID="typeList" runat="server">
            <ItemTemplate>
                <div><label><%# Eval("Name") %> <input type="text" class="classType" data-type="<%# Eval("Type") %>" /></label></div>
            </ItemTemplate>
        </asp:Repeater>
        <% if (IsHaveAdminPurview == 1) { %><button type="button" onclick="save()">保存</button><% } %>
        <span id="msg"></span>
    </form>
    <script>
<%= Names %>
<%= json %>
        var inputs = document.querySelectorAll('input.classType');
        for (var i = 0; i < inputs.length; i++) inputs[i].value = typeData['_' + inputs[i].getAttribute('data-type')] || '';
        addClassPickers(inputs, '/UserGroup/Tree.aspx', false);
        function esc(s) { return s.replace(/&/g, '&amp;').replace(/</g, '&lt;').replace(/>/g, '&gt;').replace(/"/g, '&quot;'); }
        function save() {
            var xml = '<Classes>';
            for (var i = 0; i < inputs.length; i++) {
                var items = inputs[i].value.split(','), c = '';
                for (var j = 0; j < items.length; j++) if (items[j].trim() != '') c += '<Item>' + esc(items[j].trim()) + '</Item>';
                if (c != '') xml += '<Class Type="' + esc(inputs[i].getAttribute('data-type')) + '">' + c + '</Class>';
            }
            xml += '</Classes>';
            postForm('/Handler/UserGroup/Handler.ashx?action=UpdateFunctionClassXml',
                { groupCode: '<%= HttpUtility.JavaScriptStringEncode(GroupCode) %>', functionCode: '<%= HttpUtility.JavaScriptStringEncode(FunctionCode) %>', classXml: xml, IsXmlChanged: 'true' },
                function (text) { document.getElementById('msg').innerHTML = text; });
        }
    </script>
</body>
</html>
