<%@ Page Language="C#" AutoEventWireup="true" Inherits="inv_functionset" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>进销存设置</title>
    <script type="text/javascript" src="/Lib/configsave.js"></script>
</head>
<body>
    <h3>进销存设置</h3>
    <form id="form1" runat="server" onsubmit="saveConfig(); return false;">
        <p><label>商品税率：</label><input type="text" id="JXC_ProductTaxRate" runat="server" class="cfg" /></p>
        <p><label>市场价：</label><input type="text" id="JXC_SCPrice" runat="server" class="cfg" />
           <label>零售价：</label><input type="text" id="JXC_LSPrice" runat="server" class="cfg" />
           <label>批发价：</label><input type="text" id="JXC_PFPrice" runat="server" class="cfg" /></p>
        <p><label>会员价：</label><input type="text" id="JXC_HYPrice" runat="server" class="cfg" />
           <label>最低价：</label><input type="text" id="JXC_ZDPrice" runat="server" class="cfg" /></p>
        <p><label><input type="checkbox" id="JXC_StockByPatch" runat="server" class="cfg" />按批次管理库存</label>
           <label><input type="checkbox" id="JXC_DirectlySaleOut" runat="server" class="cfg" />销售直接出库</label></p>
        <p><input type="submit" value="保存" /> <span id="msg"></span></p>
    </form>
</body>
</html>
