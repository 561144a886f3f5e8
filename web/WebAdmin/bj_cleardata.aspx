<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.WebAdmin.bj_cleardata" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>清除业务数据</title>
</head>
<body>
    <h3>清除本单位的业务数据</h3>
    <p>期初建账：<%= IsAccountOpen == "1" ? "已开启" : "未开启" %></p>
    <p><button type="button" onclick="clearData(1)">清除业务单据（保留基础资料，备件库存归零）</button></p>
    <p><button type="button" onclick="clearData(0)">清除全部业务数据（含客户、备件、仓库等基础资料）</button></p>
    <p id="message"></p>
    <script type="text/javascript">
        function clearData(type) {
            if (!confirm('清除后不能恢复，确定清除吗？')) return;
            var xhr = new XMLHttpRequest();
            xhr.open('GET', 'bj_cleardata.aspx?act=submit&type=' + type, true);
            xhr.onreadystatechange = function () {
                if (xhr.readyState == 4) document.getElementById('message').innerHTML = xhr.responseText;
            };
            xhr.send();
        }
    </script>
</body>
</html>
