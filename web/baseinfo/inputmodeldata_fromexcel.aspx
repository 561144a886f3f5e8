<%@ Page Language="C#" AutoEventWireup="true" Inherits="Baseinfo_inputmodeldata_fromexcel" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>从 Excel 导入电器型号</title>
    <script>
        function ErrorTip(msg) { document.getElementById('result').innerHTML = msg; }
        function ReturnResult(msg) { document.getElementById('result').innerHTML = msg == '' ? '导入完成' : msg; }
    </script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
    <p>Excel 文件首行为列名：电器类别、电器名称、电器品牌、电器型号、电器尺寸（、型号编码）</p>
    文件 <input type="file" id="fileUpload" runat="server" />
    工作表 <input type="text" id="sheetName" runat="server" />
    <asp:Button ID="btnSubmit" runat="server" Text="导入" OnClick="btnSubmit_Click" />
    <div id="result"></div>
</form>
</body>
</html>
