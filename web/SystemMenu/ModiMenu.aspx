<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.SystemMenu.ModiMenu" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>修改菜单</title>
    <script type="text/javascript" src="/SystemMenu/systemmenu.js"></script>
</head>
<body>
    <h3>修改菜单</h3>
    <input type="hidden" id="id" runat="server" />
    <table border="1" cellspacing="0" cellpadding="3">
        <tr><td>上级菜单</td><td><asp:Literal ID="LiParentCode" runat="server"></asp:Literal></td></tr>
        <tr><td>菜单编号</td><td><input type="text" id="MenuCode" runat="server" readonly="readonly" size="4" /></td></tr>
        <tr><td>菜单名称</td><td><input type="text" id="MenuName" runat="server" /></td></tr>
        <tr><td>菜单提示</td><td><input type="text" id="MenuTip" runat="server" /></td></tr>
        <tr id="trLinkUrl" runat="server"><td><%= LinkUrlText %></td><td><input type="text" id="LinkUrl" runat="server" size="50" /></td></tr>
        <tr><td>排序号</td><td><input type="text" id="OrderNum" runat="server" size="4" /></td></tr>
        <tr id="MenuType" runat="server"><td>类型</td><td>
            <input type="radio" id="type0" name="type" value="0" runat="server" /><label for="type0">主菜单</label>
            <input type="radio" id="type1" name="type" value="1" runat="server" /><label for="type1">关联菜单</label>
            <input type="radio" id="type9" name="type" value="9" runat="server" /><label for="type9">隐藏菜单</label></td></tr>
        <tr><td>可删除</td><td>
            <input type="radio" id="CanDel1" name="CanDel" value="1" runat="server" /><label for="CanDel1">是</label>
            <input type="radio" id="CanDel0" name="CanDel" value="0" runat="server" /><label for="CanDel0">否</label></td></tr>
        <tr><td>开发中</td><td>
            <input type="radio" id="Deving0" name="Deving" value="0" runat="server" /><label for="Deving0">否</label>
            <input type="radio" id="Deving1" name="Deving" value="1" runat="server" /><label for="Deving1">是</label></td></tr>
    </table>
    <p><input type="button" id="btnSave" value="保存" onclick="save();" /> <span id="msg"></span></p>
    <script type="text/javascript">
        // 系统的上级编码为 0，处理程序要的是空
        var parentCode = '<%= HttpUtility.JavaScriptStringEncode(ParentCode == "0" ? "" : ParentCode) %>';
        function save() {
            var q = menuFields();
            q.ParentCode = parentCode;
            q.id = val('id');
            menuHandler('modi', q, {}, showResult);
        }
    </script>
</body>
</html>
