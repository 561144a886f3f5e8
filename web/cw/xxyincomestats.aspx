<%@ Page Language="C#" AutoEventWireup="true" Inherits="cw_xxyincomestats" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>信息员收入统计</title>
    <script src="/cw/cw.js"></script>
</head>
<body>
    <h3>信息员收入统计</h3>
    <p>编号 <input type="text" id="uid" /> 姓名 <input type="text" id="uname" />
       <input type="text" id="year" size="4" />年 <input type="text" id="month" size="2" />月
       <input type="button" value="统计" onclick="statsOne('')" /></p>
    <p><input type="button" value="统计全部人员上月收入" onclick="cwShow(cwGet('xxyincomestats.aspx?act=statsLastMonthAll'))" />
       <input type="button" value="统计全部人员本月收入" onclick="cwShow(cwGet('xxyincomestats.aspx?act=statsThisMonthAll'))" /></p>
    <pre id="result"></pre>
    <script>
        var now = new Date(); cwEl('year').value = now.getFullYear(); cwEl('month').value = now.getMonth() + 1;
        // 回答 1 为该月已统计：确认后重新统计；空为统计成功
        function statsOne(again) {
            var r = cwGet('xxyincomestats.aspx?act=statsOne&xxyid=' + encodeURIComponent(cwEl('uid').value) + '&xxy=' + encodeURIComponent(cwEl('uname').value)
                + '&year=' + cwEl('year').value + '&month=' + cwEl('month').value + again);
            if (r == '1') { if (confirm('该月已统计，重新统计？')) statsOne('&again=1'); return; }
            cwShow(r == '' ? '统计成功' : r);
        }
    </script>
</body>
</html>
