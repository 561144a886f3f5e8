<%@ Page Language="C#" AutoEventWireup="true" Inherits="zxtd_ywyselfincomecalculate" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>我的收入计算</title>
    <script src="/Lib/Script/jquery.min.js"></script>
    <script src="/cw/cw.js"></script>
</head>
<body>
    <h3>我的收入计算</h3>
    <p><input type="text" id="year" size="4" />年 <input type="text" id="month" size="2" />月 <input type="button" value="查询" onclick="query()" /></p>
    <div id="result"><asp:Literal ID="ltProcess" runat="server" /></div>
    <script>
        var now = new Date(); now.setDate(1); now.setMonth(now.getMonth() - 1); cwEl('year').value = now.getFullYear(); cwEl('month').value = now.getMonth() + 1;
        function query() { cwEl('result').innerHTML = cwGet('ywyselfincomecalculate.aspx?action=Query&year=' + cwEl('year').value + '&month=' + cwEl('month').value); }
    </script>
</body>
</html>
