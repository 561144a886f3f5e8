<%@ Page Language="C#" AutoEventWireup="true" Inherits="HDGrid_aspx_htmleditor" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>编辑 - <%= Server.HtmlEncode(Name) %></title>
</head>
<body>
    <h3><%= Server.HtmlEncode(Name) %></h3>
    <form id="form1" runat="server">
        <p><textarea id="h" runat="server" rows="16" cols="90"></textarea></p>
        <p><asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" /> <asp:Literal ID="ltMsg" runat="server" /></p>
    </form>
    <p>插入图片：</p>
    <iframe src="/hdgrid/htmleditor/plugins/blogimage/upload.aspx" width="600" height="160"></iframe>
    <script type="text/javascript">
        // 上传页上传成功后调用 parent.onFileUploaded(地址)：在光标处插入图片
        function onFileUploaded(url) {
            var t = document.getElementById("h"), i = t.selectionStart || t.value.length;
            t.value = t.value.substring(0, i) + "<img src=\"" + url + "\" />" + t.value.substring(i);
        }
    </script>
</body>
</html>
