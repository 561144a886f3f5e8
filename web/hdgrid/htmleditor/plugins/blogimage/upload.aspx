<%@ Page Language="C#" AutoEventWireup="true" Inherits="HDGrid_htmleditor_plugins_blogimage_upload" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>上传图片</title>
    <script type="text/javascript">
        // 上传成功后页面调用 onFileUploaded(地址)：交给打开本页的编辑器（有 parent.onFileUploaded 时），并列在下面可删除
        function onFileUploaded(url) {
            if (window.parent && window.parent !== window && window.parent.onFileUploaded) window.parent.onFileUploaded(url);
            var li = document.createElement("li");
            li.innerHTML = "<img src=\"" + url + "\" height=\"60\" /> " + url + " <a href=\"javascript:void(0)\">删除</a>";
            li.getElementsByTagName("a")[0].onclick = function () { deletePics([url], li); };
            document.getElementById("pics").appendChild(li);
        }
        // 删除：POST ?action=DeletePics，fns 为逗号分隔的地址（只删本单位编辑器目录下的文件）
        function deletePics(urls, li) {
            var x = new XMLHttpRequest();
            x.open("POST", "upload.aspx?action=DeletePics", true);
            x.setRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            x.onreadystatechange = function () { if (x.readyState == 4 && li) li.parentNode.removeChild(li); };
            x.send("fns=" + encodeURIComponent(urls.join(",")));
        }
    </script>
</head>
<body>
    <ul id="pics"></ul>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <input type="file" id="uploadedFile" runat="server" />
        <asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" />
    </form>
</body>
</html>
