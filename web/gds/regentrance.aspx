<%@ Page Language="C#" AutoEventWireup="true" Inherits="gds_regentrance" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工程师自接单 - 查找用户</title>
    <script src="/gd/gd.js"></script>
</head>
<body>
    <form id="f" onsubmit="return find();">
        电话 <input type="text" name="phone" id="phone" />
        或 姓名 <input type="text" name="name" id="name" />
        <input type="submit" value="查找" />
    </form>
    <div id="result"></div>
    <script>
        // 按电话或姓名查找已有用户；找到时列出，点选后登记；找不到时直接登记新用户
        var regPage = 'reg.aspx';
        function find() {
            var phone = gdEl('phone').value, name = gdEl('name').value;
            if (phone == '' && name == '') { alert('请输入电话或姓名'); return false; }
            var ids = gdGet('regentrance.aspx?act=getuser&phone=' + encodeURIComponent(phone) + '&name=' + encodeURIComponent(phone == '' ? name : ''));
            var q = '&phone=' + encodeURIComponent(phone) + '&name=' + encodeURIComponent(name);
            if (ids == '') { location.href = regPage + '?' + q.substring(1); return false; }
            var html = '', list = ids.split(',');
            for (var i = 0; i < list.length; i++) html += '<a href="' + regPage + '?userid=' + list[i] + q + '">用户 ' + list[i] + '</a><br/>';
            html += '<a href="' + regPage + '?' + q.substring(1) + '">登记为新用户</a>';
            gdEl('result').innerHTML = html;
            return false;
        }
    </script>
</body>
</html>
