<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.PurviewType_View" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>功能权限范围</title>
    <script src="/Lib/Purview/classpicker.js"></script>
</head>
<body>
    <h3><%= HttpUtility.HtmlEncode(Code) %> 的权限范围</h3>
    <dl id="types"></dl>
    <script>
<%= Names %>
<%= json %>
        var dl = document.getElementById('types');
        for (var k in Names) {
            var dt = document.createElement('dt'), dd = document.createElement('dd');
            dt.textContent = Names[k]; dd.textContent = typeData[k] || '';
            var item = document.createElement('input');
            item.type = 'hidden'; item.setAttribute('data-type', k.substring(1)); item.value = typeData[k] || '';
            dd.appendChild(item); addClassPickers([item], '/Purview/tree_view.aspx', true);
            dl.appendChild(dt); dl.appendChild(dd);
        }
    </script>
</body>
</html>
