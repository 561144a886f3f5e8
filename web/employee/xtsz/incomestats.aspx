<%@ Page Language="C#" AutoEventWireup="true" Inherits="incomestats" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>业务员收入计算</title>
    <script src="/cw/cw.js"></script>
</head>
<body>
    <h3>业务员收入计算</h3>
    <p><input type="text" id="year" size="4" />年 <input type="text" id="month" size="2" />月
       <label><input type="checkbox" id="flag" />已计算的重新计算</label></p>
    <p><input type="button" value="计算全部业务员" onclick="cal('CalAll', '')" />
       业务员编号 <input type="text" id="userid" /> <input type="button" value="计算该业务员" onclick="cal('CalOne', '&userid=' + encodeURIComponent(cwEl('userid').value))" /></p>
    <pre id="result"></pre>
    <script>
        var now = new Date(); cwEl('year').value = now.getFullYear(); cwEl('month').value = now.getMonth() + 1;
        // 回答：空为成功，0 该月没有业绩结算，1 已计算（勾选后重算），-1 不是业务员，其余为说明
        function cal(action, more) {
            var r = cwGet('incomestats.aspx?action=' + action + '&year=' + cwEl('year').value + '&month=' + cwEl('month').value
                + '&flag=' + (cwEl('flag').checked ? '1' : '0') + more);
            var text = { '': '计算成功', '0': '该月没有业绩结算记录', '1': '该月已计算，勾选“已计算的重新计算”后再算', '-1': '不是业务员' };
            cwShow(text.hasOwnProperty(r) ? text[r] : r);
        }
    </script>
</body>
</html>
