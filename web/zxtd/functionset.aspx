<%@ Page Language="C#" AutoEventWireup="true" Inherits="zxtd_functionset" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>销售团队设置</title>
    <script type="text/javascript" src="/Lib/configsave.js"></script>
</head>
<body>
    <h3>销售团队设置</h3>
    <form id="form1" runat="server" onsubmit="saveConfig(); return false;">
        <p><label><input type="checkbox" id="ZXT_EnableTichen" runat="server" class="cfg" />启用提成</label>
           <label><input type="checkbox" id="ZXT_NonGoodsSale" runat="server" class="cfg" />非商品销售</label></p>
        <p><label>提成计算价格：</label>
            <select id="ZXT_TiChenPriceType" runat="server" class="cfg">
                <option value="1">金额</option>
                <option value="2">毛利（数量×(单价-进货价)）</option>
                <option value="3">进货价</option>
                <option value="4">市场价</option>
                <option value="5">零售价</option>
                <option value="6">最低售价</option>
            </select></p>
        <p><label>提成比例：</label><input type="text" id="ZXT_TiChenProportion" runat="server" class="cfg" /></p>
        <p><label>月均销售额：</label><input type="text" id="ZXT_AverageMonthlySales" runat="server" class="cfg" />
           <label>月均开发数：</label><input type="text" id="ZXT_AverageMonthlyDevelop" runat="server" class="cfg" /></p>
        <p><input type="submit" value="保存" /> <span id="msg"></span></p>
    </form>
</body>
</html>
