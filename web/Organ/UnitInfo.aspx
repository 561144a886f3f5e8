<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Organ_UnitInfo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>单位信息</title>
</head>
<body>
    <h3>单位信息 <a href="unit.aspx">修改</a></h3>
    <table>
        <tr><th>单位名称</th><td><asp:Label ID="Name" runat="server"></asp:Label></td></tr>
        <tr><th>电话</th><td><asp:Label ID="Tel" runat="server"></asp:Label></td></tr>
        <tr><th>传真</th><td><asp:Label ID="Fax" runat="server"></asp:Label></td></tr>
        <tr><th>邮编</th><td><asp:Label ID="PostCode" runat="server"></asp:Label></td></tr>
        <tr><th>城市</th><td><asp:Label ID="City" runat="server"></asp:Label></td></tr>
        <tr><th>地址</th><td><asp:Label ID="Addr" runat="server"></asp:Label></td></tr>
        <tr><th>网址</th><td><asp:Label ID="WebSite" runat="server"></asp:Label></td></tr>
        <tr><th>电子邮件</th><td><asp:Label ID="Email" runat="server"></asp:Label></td></tr>
        <tr><th>开户行</th><td><asp:Label ID="KaiHuHang" runat="server"></asp:Label></td></tr>
        <tr><th>账号</th><td><asp:Label ID="BankAccount" runat="server"></asp:Label></td></tr>
        <tr><th>简介</th><td><asp:Label ID="Intro" runat="server"></asp:Label></td></tr>
        <tr><th>组织结构图</th><td><a id="hrefViewChart" runat="server" target="_blank">查看</a></td></tr>
    </table>
</body>
</html>
