<%@ Page Language="C#" AutoEventWireup="true" Inherits="admin_setcorpsforarole" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>角色授予单位</title>
</head>
<body>
    <h3>角色授予单位</h3>
    <form method="get" action="setcorpsforarole.aspx">
        <p><label for="rc">角色编码：</label><input type="text" id="rc" name="rc" value="<%=HttpUtility.HtmlAttributeEncode(Request.QueryString["rc"] ?? "")%>" />
           <input type="submit" value="查看拥有该角色的单位" /></p>
    </form>
    <p>拥有该角色的单位（单位编号，点击为其授权）：<span id="corpLinks"></span></p>
    <p><label for="newCorpids">单位编号（用分号分隔）：</label><input type="text" id="newCorpids" size="40" />
       <button type="button" onclick="save()">保存</button> <span id="msg"></span></p>
    <p><label for="corpID">为单位授权（单位编号）：</label><input type="text" id="corpID" size="6" />
       <button type="button" onclick="location.href='setpurviewforacorp.aspx?id=' + encodeURIComponent(document.getElementById('corpID').value)">授权</button></p>
    <script type="text/javascript">
        var oldCorpids = "<%=selectedCorpIDs%>";
        var links = document.getElementById('corpLinks');
        oldCorpids.split(';').forEach(function (id) {
            if (!id) return;
            var a = document.createElement('a');
            a.href = 'setpurviewforacorp.aspx?id=' + id;
            a.textContent = id;
            links.appendChild(a);
            links.appendChild(document.createTextNode(' '));
        });
        document.getElementById('newCorpids').value = oldCorpids;

        // act=save：rc、oldCorpids、newCorpids（分号分隔）；返回空串为成功
        function save() {
            var rc = document.getElementById('rc').value;
            if (!rc) { document.getElementById('msg').textContent = '请先输入角色编码并查看'; return; }
            var body = 'rc=' + encodeURIComponent(rc) + '&oldCorpids=' + encodeURIComponent(oldCorpids)
                + '&newCorpids=' + encodeURIComponent(document.getElementById('newCorpids').value.replace(/[,，\s]+/g, ';'));
            var xhr = new XMLHttpRequest();
            xhr.open('POST', 'setcorpsforarole.aspx?act=save', true);
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.onreadystatechange = function () {
                if (xhr.readyState != 4) return;
                if (xhr.status == 200 && xhr.responseText == '') location.href = 'setcorpsforarole.aspx?rc=' + encodeURIComponent(rc);
                else document.getElementById('msg').textContent = '保存失败';
            };
            xhr.send(body);
        }
    </script>
</body>
</html>
