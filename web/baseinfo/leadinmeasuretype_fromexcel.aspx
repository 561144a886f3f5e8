<%@ Page Language="C#" AutoEventWireup="true" Inherits="Baseinfo_leadinmeasuretype_fromexcel" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>从 Excel 导入措施类别</title>
    <script>
        function ErrorTip(msg) { document.getElementById('result').innerHTML = msg; }
        function ReturnResult(msg) { document.getElementById('result').innerHTML = msg == '' ? '导入完成' : msg; }
    </script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
    <p>Excel 文件首行为列名：工单类别、电器类别、电器名称、电器品牌、服务类别、故障现象、故障原因、措施类别、网点措施类别、工厂措施类别、需换配件（是/否）、上传附件、启用日期、失效日期、适用类型</p>
    文件 <input type="file" id="fileUpload" runat="server" />
    工作表 <input type="text" id="sheetName" runat="server" />
    <asp:Button ID="btnSubmit" runat="server" Text="导入" OnClick="btnSubmit_Click" />
    <div id="result"></div>
</form>
</body>
</html>
