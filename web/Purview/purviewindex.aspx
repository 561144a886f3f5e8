<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.PurviewIndex" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>权限管理</title>
</head>
<body>
    <ul id="tabs"><%= menutext %></ul>
    <iframe id="PurviewIframe" name="PurviewIframe" style="width:100%;height:600px;border:0"></iframe>
    <script>
        var first = document.querySelector('#tabs a');
        if (first) document.getElementById('PurviewIframe').src = first.getAttribute('href');
    </script>
</body>
</html>
