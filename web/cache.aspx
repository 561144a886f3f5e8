<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Cache" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>缓存管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>缓存管理</h3>
        <p><asp:LinkButton ID="btnDeleteAll" runat="server" Text="清除全部缓存" OnClick="btnDeleteAll_Click" /></p>
        <asp:GridView ID="gvCache" runat="server" AutoGenerateColumns="false" OnRowDeleting="gvCache_RowDeleting" EmptyDataText="没有缓存项">
            <Columns>
                <asp:TemplateField HeaderText="键">
                    <ItemTemplate><asp:Label ID="key" runat="server" Text='<%# Eval("Key") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="值">
                    <ItemTemplate><%# Server.HtmlEncode(Eval("Value") + "") %></ItemTemplate>
                </asp:TemplateField>
                <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
