<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_gdrevisit" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工单回访</title>
    <script src="/gd/gd.js"></script>
</head>
<body>
<form id="f" onsubmit="return false;">
    <asp:Literal ID="ltWOList" runat="server" />
    <input type="hidden" id="dqids" runat="server" />
    <input type="hidden" id="gdids" runat="server" />
    <label>工单号 <input type="text" id="工单号" runat="server" readonly="readonly" /></label>
    <label>用户姓名 <input type="text" id="用户姓名" runat="server" readonly="readonly" /></label>
    <label>用户电话 <input type="text" id="用户电话" runat="server" readonly="readonly" /></label>
    <label>用户地址 <input type="text" id="用户地址" runat="server" readonly="readonly" /></label>
    <label>工单类别 <input type="text" id="工单类别" runat="server" readonly="readonly" /></label>
    <label>保修类型 <input type="text" id="保修类型" runat="server" readonly="readonly" /></label>
    <label>服务类别 <input type="text" id="服务类别" runat="server" readonly="readonly" /></label>
    <label>服务方式 <input type="text" id="服务方式" runat="server" readonly="readonly" /></label>
    <label>电器名称 <input type="text" id="电器名称" runat="server" readonly="readonly" /></label>
    <label>电器型号 <input type="text" id="电器型号" runat="server" readonly="readonly" /></label>
    <label>接单时间 <input type="text" id="接单时间" runat="server" readonly="readonly" /></label>
    <label>派单时间 <input type="text" id="派单时间" runat="server" readonly="readonly" /></label>
    <label>工程师 <input type="text" id="工程师" runat="server" readonly="readonly" /></label>
    <input type="hidden" id="工程师编号" runat="server" />
    <label>措施类别 <input type="text" id="措施类别" runat="server" readonly="readonly" /></label>
    <label>结单时间 <input type="text" id="结单时间" runat="server" readonly="readonly" /></label>
    <label>安装材料金额 <input type="text" id="安装材料金额" runat="server" readonly="readonly" /></label>
    <label>加管收费金额 <input type="text" id="加管收费金额" runat="server" readonly="readonly" /></label>
    <label>维修收费金额 <input type="text" id="维修收费金额" runat="server" readonly="readonly" /></label>
    <label>其他收费金额 <input type="text" id="其他收费金额" runat="server" readonly="readonly" /></label>
    <label>总收费金额 <input type="text" id="总收费金额" runat="server" readonly="readonly" /></label>
    <p id="openingWords"><asp:Literal ID="ltOpeningWords" runat="server" /></p>
    <div id="items"><asp:Literal ID="ltReVisitItems" runat="server" /></div>
    <label>用户意见 <textarea name="用户意见" rows="3" cols="50"></textarea></label>
    <label>回访结果 <select id="回访结果" runat="server"></select></label>
    <input type="button" value="提交" onclick="doSubmit()" />
</form>
<script>
    var page = location.pathname, f = gdEl('f');
    // 选中某项后隐藏 / 显示的回访项目（编号以“,”分隔）
    function showItems(ids, show) {
        var a = (ids || '').split(',');
        for (var i = 0; i < a.length; i++) { var d = gdEl('item_' + a[i]); if (a[i] != '' && d) d.style.display = show ? '' : 'none'; }
    }
    function hideOtherItem(ids) { showItems(ids, false); }
    function showOtherItem(ids) { showItems(ids, true); }
    // 显示中的回访项目及其答案：[{回访项目, 选项答案}]
    function itemAnswers() {
        var list = [], divs = gdEl('items').getElementsByTagName('div');
        for (var i = 0; i < divs.length; i++) {
            var d = divs[i], ct = d.getAttribute('ct'), v = '';
            if (d.style.display == 'none') continue;
            if (ct == '1') v = d.getElementsByTagName('input')[0].value;
            else if (ct == '2') v = d.getElementsByTagName('select')[0].value;
            else {
                var r = d.getElementsByTagName('input');
                for (var j = 0; j < r.length; j++) if (r[j].checked) v = r[j].value;
            }
            list.push({ '回访项目': d.getAttribute('item'), '选项答案': v });
        }
        return list;
    }
    function doSubmit() {
        if (!gdRequired(f, ['回访结果'])) return;
        var x = new XMLHttpRequest();
        x.open('POST', page + '?act=submit' + location.search.replace(/^\?/, '&'), false);
        x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
        x.send(gdSerialize(f) + '&list=' + encodeURIComponent(JSON.stringify(itemAnswers())) + '&' + encodeURIComponent('结单收费金额') + '=' + encodeURIComponent(f.elements['总收费金额'].value));
        alert(/^\d+$/.test(x.responseText) ? '已回访' : x.responseText);
    }
</script>
</body>
</html>
