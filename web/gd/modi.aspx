<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_modi" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工单修改</title>
    <script src="/gd/gd.js"></script>
</head>
<body>
<form id="f" onsubmit="return false;">
    <input type="hidden" id="省" runat="server" />
    <input type="hidden" id="市" runat="server" />
    <input type="hidden" id="gid" runat="server" />
    <input type="hidden" id="用户ID" runat="server" />
    <input type="hidden" id="IsOldUser" runat="server" />
    <input type="hidden" id="电器ID" runat="server" />
    <input type="hidden" id="ModelID" runat="server" />
    <label>区县 <select id="区县" runat="server"></select></label>
    <label>乡镇 <select id="乡镇" runat="server"></select></label>
    <label>村 <select id="村" runat="server"></select></label>
    <label>电器类别 <select id="电器类别" runat="server"></select></label>
    <label>电器名称 <select id="电器名称" runat="server"></select></label>
    <label>电器品牌 <select id="电器品牌" runat="server"></select></label>
    <label>购买商场 <select id="购买商场" runat="server"></select></label>
    <label>工单类别 <select id="工单类别" runat="server"></select></label>
    <label>服务类别 <select id="服务类别" runat="server"></select></label>
    <label>服务方式 <select id="服务方式" runat="server"></select></label>
    <label>信息来源 <select id="信息来源" runat="server"></select></label>
    <label>姓名 <input type="text" id="姓名" runat="server" /></label>
    <label>电话1 <input type="text" id="电话1" runat="server" /></label>
    <label>电话2 <input type="text" id="电话2" runat="server" /></label>
    <label>电话3 <input type="text" id="电话3" runat="server" /></label>
    <label>电话4 <input type="text" id="电话4" runat="server" /></label>
    <label>住址 <input type="text" id="住址" runat="server" /></label>
    <label>交通距离 <input type="text" id="交通距离" runat="server" /></label>
    <label>ModelName <input type="text" id="ModelName" runat="server" /></label>
    <label>购买日期 <input type="text" id="购买日期" runat="server" /></label>
    <label>台数 <input type="text" id="台数" runat="server" /></label>
    <label>工程审批号 <input type="text" id="工程审批号" runat="server" /></label>
    <label>工单号 <input type="text" id="工单号" runat="server" /></label>
    <label>要求服务时间 <input type="text" id="要求服务时间" runat="server" /></label>
    <label>反映情况 <input type="text" id="反映情况" runat="server" /></label>
    <label>系统单号 <input type="text" id="系统单号" runat="server" /></label>
    <label>商场报单号 <input type="text" id="商场报单号" runat="server" /></label>
    <label><input type="checkbox" id="是否工程机" runat="server" value="1" />是否工程机</label>
    <label>保修类型 <select id="保修类型" runat="server"><option value="0">保内</option><option value="1">保外</option></select></label>
    <input type="button" value="提交" onclick="doAct('submit')" />
</form>
<script>
    var page = location.pathname, f = gdEl('f');
    gdArea(page, f);
    function doAct(act) {
        var r = gdPost(page + '?act=' + act + location.search.replace(/^\?/, '&'), f);
        alert(r == '' ? '已保存' : r);
    }
    // 电器类别 → 名称 → 品牌；工单类别 → 服务类别
    f.elements['电器类别'].onchange = function () { gdFill(f.elements['电器名称'], gdGet(page + '?act=getdqname&dqtypeid=' + this.value)); gdFill(f.elements['电器品牌'], ''); };
    f.elements['电器名称'].onchange = function () { gdFill(f.elements['电器品牌'], gdGet(page + '?act=getdqbrand&dqnameid=' + this.value)); };
    f.elements['工单类别'].onchange = function () { gdFill(f.elements['服务类别'], gdGet(page + '?act=getservicetype&wotypeid=' + this.value)); };
</script>
</body>
</html>
