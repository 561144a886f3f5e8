<%@ Page Language="C#" AutoEventWireup="true" Inherits="cw_settlewo" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工单结算</title>
    <script src="/cw/cw.js"></script>
</head>
<body>
    <h3>工单结算</h3>
    <p>工单号 <input type="text" id="gdh" /> <input type="button" value="结算" onclick="settleOne('')" /></p>
    <p><input type="button" value="结算全部已审核未结算的工单" onclick="cwShow(cwGet('settlewo.aspx?act=settleallunsettled'))" />
       <input type="button" value="重新结算全部未计入收入的工单" onclick="cwShow(cwGet('settlewo.aspx?act=settleallunpaid'))" /></p>
    <pre id="result"></pre>
    <script>
        // 回答 1 为已结算：确认后重新结算；空为结算成功
        function settleOne(again) {
            var gdh = cwEl('gdh').value;
            var r = cwGet('settlewo.aspx?act=settleone&gdh=' + encodeURIComponent(gdh) + again);
            if (r == '1') { if (confirm('工单已结算，重新结算？')) settleOne('&again=1'); return; }
            cwShow(r == '' ? '结算成功' : r);
        }
    </script>
</body>
</html>
