<%@ Page Language="C#" AutoEventWireup="true" Inherits="admin_setpurviewforacorp" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>单位授权</title>
</head>
<body>
    <h3>为单位的管理员授予角色</h3>
    <form id="form1" runat="server" onsubmit="collectChecks();">
        <div><asp:Literal ID="ltRole" runat="server"></asp:Literal></div>
        <asp:Literal ID="ltGXH" runat="server"></asp:Literal>
        <input type="hidden" id="hRoles" runat="server" />
        <input type="hidden" id="hGXHs" runat="server" />
        <input type="hidden" id="hUserID" runat="server" />
        <p><asp:Button ID="btnConfirm" runat="server" Text="确定" OnClick="btnConfirm_Click" /></p>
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
    </script>
</body>
</html>
