<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_gddetail" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工单详情</title>
    <script src="/gd/gd.js"></script>
</head>
<body>
<form id="f" onsubmit="return false;">
    <input type="hidden" id="工单状态" runat="server" />
    <asp:Label ID="进程状态" runat="server" />
    <input type="hidden" id="gid" runat="server" />
    <input type="hidden" id="revisitid" runat="server" />
    <label>姓名 <input type="text" id="姓名" runat="server" /></label>
    <label>电话1 <input type="text" id="电话1" runat="server" /></label>
    <label>电话2 <input type="text" id="电话2" runat="server" /></label>
    <label>电话3 <input type="text" id="电话3" runat="server" /></label>
    <label>电话4 <input type="text" id="电话4" runat="server" /></label>
    <label>住址 <input type="text" id="住址" runat="server" /></label>
    <label>交通距离 <input type="text" id="交通距离" runat="server" /></label>
    <label><input type="checkbox" id="是否黑名单" runat="server" value="1" />是否黑名单</label>
    <input type="hidden" id="电器ID" runat="server" />
    <input type="hidden" id="IsOldDQ" runat="server" />
    <label>电器类别 <input type="text" id="电器类别" runat="server" /></label>
    <label>电器名称 <input type="text" id="电器名称" runat="server" /></label>
    <label>电器品牌 <input type="text" id="电器品牌" runat="server" /></label>
    <label>ModelName <input type="text" id="ModelName" runat="server" /></label>
    <label>购买日期 <input type="text" id="购买日期" runat="server" /></label>
    <label>购买商场 <input type="text" id="购买商场" runat="server" /></label>
    <label>购买价格 <input type="text" id="购买价格" runat="server" /></label>
    <label>发票号码 <input type="text" id="发票号码" runat="server" /></label>
    <label>房间号码 <input type="text" id="房间号码" runat="server" /></label>
    <label>机器号 <input type="text" id="机器号" runat="server" /></label>
    <input type="hidden" id="分机数" runat="server" />
    <label>室外机号 <input type="text" id="室外机号" runat="server" /></label>
    <label><input type="checkbox" id="是否工程机" runat="server" value="1" />是否工程机</label>
    <label>台数 <input type="text" id="台数" runat="server" /></label>
    <label>工程审批号 <input type="text" id="工程审批号" runat="server" /></label>
    <asp:Label ID="子公司" runat="server" />
    <label>工单号 <input type="text" id="工单号" runat="server" /></label>
    <label>工单类别 <input type="text" id="工单类别" runat="server" /></label>
    <input type="hidden" id="wotype" runat="server" />
    <label>信息来源 <input type="text" id="信息来源" runat="server" /></label>
    <label>系统单号 <input type="text" id="系统单号" runat="server" /></label>
    <label>商场报单号 <input type="text" id="商场报单号" runat="server" /></label>
    <label>反映情况 <input type="text" id="反映情况" runat="server" /></label>
    <label>要求服务时间 <input type="text" id="要求服务时间" runat="server" /></label>
    <label>服务单号 <input type="text" id="服务单号" runat="server" /></label>
    <input type="hidden" id="保修类型" runat="server" />
    <label>保修类型2 <input type="text" id="保修类型2" runat="server" /></label>
    <label>服务方式 <input type="text" id="服务方式" runat="server" /></label>
    <label>服务类别 <input type="text" id="服务类别" runat="server" /></label>
    <label>工程师 <input type="text" id="工程师" runat="server" /></label>
    <label>故障现象 <input type="text" id="故障现象" runat="server" /></label>
    <label>现象描述 <input type="text" id="现象描述" runat="server" /></label>
    <label>故障原因 <input type="text" id="故障原因" runat="server" /></label>
    <label>原因描述 <input type="text" id="原因描述" runat="server" /></label>
    <label>措施类别 <input type="text" id="措施类别" runat="server" /></label>
    <label>SFee <input type="text" id="SFee" runat="server" /></label>
    <label>措施描述 <input type="text" id="措施描述" runat="server" /></label>
    <label>保修部位 <input type="text" id="保修部位" runat="server" /></label>
    <label>保修元件 <input type="text" id="保修元件" runat="server" /></label>
    <label>元件位号 <input type="text" id="元件位号" runat="server" /></label>
    <label>收费金额 <input type="text" id="收费金额" runat="server" /></label>
    <label>保外结算单位 <input type="text" id="保外结算单位" runat="server" /></label>
    <input type="hidden" id="保外结算单位ID" runat="server" />
    <label>安装材料金额 <input type="text" id="安装材料金额" runat="server" /></label>
    <label>维修配件金额 <input type="text" id="维修配件金额" runat="server" /></label>
    <label>加管收费金额 <input type="text" id="加管收费金额" runat="server" /></label>
    <label>工单费用金额 <input type="text" id="工单费用金额" runat="server" /></label>
    <label>销售增值金额 <input type="text" id="销售增值金额" runat="server" /></label>
    <label>其他收费金额 <input type="text" id="其他收费金额" runat="server" /></label>
    <label>其他收费说明 <input type="text" id="其他收费说明" runat="server" /></label>
    <label>备注 <input type="text" id="备注" runat="server" /></label>
    <label>接单人 <input type="text" id="接单人" runat="server" /></label>
    <label>接单时间 <input type="text" id="接单时间" runat="server" /></label>
    <label>派单人 <input type="text" id="派单人" runat="server" /></label>
    <label>派单时间 <input type="text" id="派单时间" runat="server" /></label>
    <label>收单状态 <input type="text" id="收单状态" runat="server" /></label>
    <label>交单人 <input type="text" id="交单人" runat="server" /></label>
    <label>交单时间 <input type="text" id="交单时间" runat="server" /></label>
    <label>收单人 <input type="text" id="收单人" runat="server" /></label>
    <label>收单时间 <input type="text" id="收单时间" runat="server" /></label>
    <label>录单人 <input type="text" id="录单人" runat="server" /></label>
    <label>录单时间 <input type="text" id="录单时间" runat="server" /></label>
    <label>回访人 <input type="text" id="回访人" runat="server" /></label>
    <label>回访时间 <input type="text" id="回访时间" runat="server" /></label>
    <label>审核人 <input type="text" id="审核人" runat="server" /></label>
    <label>审核时间 <input type="text" id="审核时间" runat="server" /></label>
</form>
<script>
    var page = location.pathname, f = gdEl('f');
    gdArea(page, f);
    function doAct(act) {
        var r = gdPost(page + '?act=' + act + location.search.replace(/^\?/, '&'), f);
        alert(r == '' ? '已保存' : r);
    }
</script>
</body>
</html>
