<%@ Page Language="C#" AutoEventWireup="true" Inherits="admin_registeruser" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>注册单位</title>
</head>
<body>
    <h3>注册新单位及其管理员</h3>
    <form id="form1" runat="server" onsubmit="collectChecks();">
        <p><label>单位编号：</label><asp:TextBox ID="CorpID" runat="server"></asp:TextBox>
           <asp:CheckBox ID="cbNoWay" runat="server" Text="暂不开通（管理员账号不能登录）" /></p>
        <p><label>单位名称：</label><asp:TextBox ID="UnitName" runat="server" MaxLength="100"></asp:TextBox></p>
        <p><label>上级单位：</label><asp:DropDownList ID="ParentUnit" runat="server"></asp:DropDownList>
           <label>节点服务器：</label><asp:DropDownList ID="DNServer" runat="server"></asp:DropDownList></p>
        <p><label>地区：</label>
            <select id="Province" runat="server" onchange="loadList('getcity&amp;ProvinceID=' + this.value, 'City', '请选择市'); loadList(null, 'County', '请选择区县');"></select>
            <select id="City" onchange="loadList('getdistrict&amp;CityID=' + this.value, 'County', '请选择区县');" runat="server"></select>
            <select id="County" runat="server"></select>
        </p>
        <p><label>管理员账号：</label><asp:TextBox ID="UserName" runat="server" MaxLength="50"></asp:TextBox>
           <label>密码：</label><asp:TextBox ID="Password" runat="server" TextMode="Password"></asp:TextBox></p>
        <div><b>授予角色：</b><asp:Literal ID="ltRole" runat="server"></asp:Literal></div>
        <asp:Literal ID="ltGXH" runat="server"></asp:Literal>
        <input type="hidden" id="hRoles" runat="server" />
        <input type="hidden" id="hGXHs" runat="server" />
        <p><asp:Button ID="Button1" runat="server" Text="注册" OnClick="Button1_Click" />
           <asp:Button ID="Button2" runat="server" Text="取消" OnClick="Button2_Click" /></p>
    </form>
    <script type="text/javascript">
        // 选中的角色、个性化功能 → 隐藏域（逗号分隔）
        function checkedValues(cls) {
            var list = [], inputs = document.querySelectorAll('input.' + cls);
            for (var i = 0; i < inputs.length; i++) if (inputs[i].checked) list.push(inputs[i].value);
            return list.join(',');
        }
        function collectChecks() {
            document.getElementById('hRoles').value = checkedValues('input_role');
            document.getElementById('hGXHs').value = checkedValues('input_gxh');
        }
        // 下级地区：act=getcity / getdistrict 返回 “编号,名称;编号,名称”
        function loadList(act, id, title) {
            var select = document.getElementById(id);
            select.options.length = 0;
            select.options.add(new Option(title, ''));
            if (!act) return;
            var xhr = new XMLHttpRequest();
            xhr.open('GET', 'registeruser.aspx?act=' + act, true);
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
