<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Organ_Unit" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>单位信息</title>
</head>
<body>
    <h3>单位信息 <a href="UnitInfo.aspx">查看</a></h3>
    <form id="form1" runat="server">
        <p><label>单位名称：</label><asp:TextBox ID="Name" runat="server" MaxLength="100"></asp:TextBox></p>
        <p><label>负责人：</label><asp:TextBox ID="Leader" runat="server"></asp:TextBox> <label>负责人用户号：</label><input type="text" id="LeaderIDText" onchange="document.getElementById('LeaderID').value=this.value" /><input type="hidden" id="LeaderID" runat="server" /></p>
        <p><label>电话：</label><asp:TextBox ID="Tel" runat="server"></asp:TextBox> <label>传真：</label><asp:TextBox ID="Fax" runat="server"></asp:TextBox></p>
        <p><label>地区：</label>
            <select id="Province" runat="server" onchange="loadList('getcity&amp;ProvinceID=' + this.value, 'City', '请选择市'); loadList(null, 'County', '请选择区县');"></select>
            <select id="City" runat="server" onchange="loadList('getdistrict&amp;CityID=' + this.value, 'County', '请选择区县');"></select>
            <select id="County" runat="server"></select>
        </p>
        <p><label>地址：</label><asp:TextBox ID="Addr" runat="server"></asp:TextBox> <label>邮编：</label><asp:TextBox ID="PostCode" runat="server"></asp:TextBox></p>
        <p><label>网址：</label><asp:TextBox ID="WebSite" runat="server"></asp:TextBox> <label>电子邮件：</label><asp:TextBox ID="Email" runat="server"></asp:TextBox></p>
        <p><label>开户行：</label><asp:TextBox ID="KaiHuHang" runat="server"></asp:TextBox> <label>开户名：</label><asp:TextBox ID="KaiHuMing" runat="server"></asp:TextBox> <label>账号：</label><asp:TextBox ID="BankAccount" runat="server"></asp:TextBox></p>
        <p><label>支票抬头：</label><asp:TextBox ID="CheckHeader" runat="server"></asp:TextBox></p>
        <p><label>标志图片地址：</label><asp:TextBox ID="Logo" runat="server"></asp:TextBox> <a id="hrefViewLogo" runat="server" target="_blank">查看</a></p>
        <p><label>组织结构图地址：</label><asp:TextBox ID="OrganChart" runat="server"></asp:TextBox> <a id="hrefViewChart" runat="server" target="_blank">查看</a>
            <asp:TextBox ID="dOrganChart" runat="server" ReadOnly="true" Visible="false"></asp:TextBox></p>
        <p><label>简介：</label><br /><asp:TextBox ID="Intro" runat="server" TextMode="MultiLine" Rows="4" Columns="50"></asp:TextBox></p>
        <p><asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /></p>
    </form>
    <script type="text/javascript">
        document.getElementById('LeaderIDText').value = document.getElementById('LeaderID').value;
        // 下级地区：act=getcity / getdistrict 返回 “编号,名称;编号,名称”
        function loadList(act, id, title) {
            var select = document.getElementById(id);
            select.options.length = 0;
            select.options.add(new Option(title, ''));
            if (!act) return;
            var xhr = new XMLHttpRequest();
            xhr.open('GET', 'unit.aspx?act=' + act, true);
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4 || xhr.status != 200 || !xhr.responseText) return;
                xhr.responseText.split(';').forEach(function (row) {
                    var i = row.indexOf(',');
                    select.options.add(new Option(row.substring(i + 1), row.substring(0, i)));
                });
            };
            xhr.send(null);
        }
    </script>
</body>
</html>
