<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_gddeclaration" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工单报单</title>
    <script src="/gd/gd.js"></script>
</head>
<body>
<form id="f" onsubmit="return false;">
    <input type="hidden" id="brand" runat="server" />
    <input type="hidden" id="用户" runat="server" />
    <input type="hidden" id="IsOldUser" runat="server" />
    <input type="hidden" id="工程师编号" runat="server" />
    工单号 <input type="text" id="工单号" runat="server" readonly="readonly" />
    工单类别 <input type="text" id="工单类别" runat="server" readonly="readonly" />
    保修类型 <input type="text" id="保修类型" runat="server" readonly="readonly" />
    服务类别 <input type="text" id="服务类别" runat="server" readonly="readonly" />
    服务方式 <input type="text" id="服务方式" runat="server" readonly="readonly" /><br />
    接单时间 <input type="text" id="接单时间" runat="server" readonly="readonly" />
    派单时间 <input type="text" id="派单时间" runat="server" readonly="readonly" />
    录单人 <input type="text" id="录单人" runat="server" readonly="readonly" />
    录单时间 <input type="text" id="录单时间" runat="server" readonly="readonly" />
    回访时间 <input type="text" id="回访时间" runat="server" readonly="readonly" /><br />
    用户 <input type="text" id="用户姓名" runat="server" readonly="readonly" />
    电话 <input type="text" id="用户电话" runat="server" readonly="readonly" />
    地址 <input type="text" id="用户地址" runat="server" readonly="readonly" /><br />
    电器 <input type="text" id="电器名称" runat="server" readonly="readonly" />
    型号 <input type="text" id="电器型号" runat="server" readonly="readonly" />
    工程师 <input type="text" id="工程师" runat="server" readonly="readonly" />
    反映情况 <input type="text" id="反映情况" runat="server" readonly="readonly" />
    收费金额 <input type="text" id="收费金额" runat="server" readonly="readonly" />
    措施类别 <input type="text" id="措施类别" runat="server" readonly="readonly" />
    备注 <input type="text" id="备注" runat="server" readonly="readonly" /><br />
    报单区县 <select id="区县" runat="server"></select> 乡镇 <select id="乡镇" runat="server"></select> 村 <select id="村" runat="server"></select>
    交通距离 <input type="text" id="交通距离" runat="server" />
    子公司 <select id="SubID" runat="server"></select>
    <input type="hidden" name="报单区县" /><input type="hidden" name="报单乡镇" /><input type="hidden" name="报单村" /><input type="hidden" name="报单距离" />
    <div><asp:Literal ID="ltPartUsed" runat="server" /></div>
    <input type="button" value="报单" onclick="submitDecl()" />
</form>
<script>
    var page = 'gddeclaration.aspx', f = gdEl('f');
    gdArea(page, f);
    function subUnits() {
        gdFill(f.elements['SubID'], gdGet(page + '?act=getSubID&brand=' + f.elements['brand'].value + '&district=' + f.elements['区县'].value + '&town=' + f.elements['乡镇'].value));
    }
    var townChange = f.elements['乡镇'].onchange;
    f.elements['乡镇'].onchange = function () { if (townChange) townChange.call(this); subUnits(); };
    function submitDecl() {
        f.elements['报单区县'].value = f.elements['区县'].value;
        f.elements['报单乡镇'].value = f.elements['乡镇'].value;
        f.elements['报单村'].value = f.elements['村'].value;
        f.elements['报单距离'].value = f.elements['交通距离'].value;
        var r = gdPost(page + '?act=submit', f);
        alert(r == '' ? '已报单' : r);
    }
</script>
</body>
</html>
