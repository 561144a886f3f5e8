<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_reg" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>工单登记</title>
    <script src="/gd/gd.js"></script>
</head>
<body>
<form id="f" onsubmit="return false;">
    <input type="hidden" id="用户ID" runat="server" />
    <input type="hidden" id="IsOldUser" runat="server" />
    <input type="hidden" id="省" runat="server" />
    <input type="hidden" id="市" runat="server" />
    <input type="hidden" id="交通距离" runat="server" />
    <input type="hidden" id="电器ID" runat="server" />
    <input type="hidden" id="IsNetSend" runat="server" />
    <input type="hidden" id="ModelID" runat="server" />
    <fieldset><legend>用户</legend>
        姓名 <input type="text" id="姓名" runat="server" />
        电话 <input type="text" id="电话1" runat="server" /> <input type="text" id="电话2" runat="server" />
        <input type="text" id="电话3" runat="server" /> <input type="text" id="电话4" runat="server" /><br />
        区县 <select id="区县" runat="server"></select> 乡镇 <select id="乡镇" runat="server"></select> 村 <select id="村" runat="server"></select>
        住址 <input type="text" id="住址" runat="server" />
        <input type="button" value="只保存用户" onclick="saveUser()" />
    </fieldset>
    <fieldset><legend>电器</legend>
        类别 <select name="电器类别s" id="电器类别s"></select><input type="hidden" id="电器类别" runat="server" /> <input type="text" id="电器类别n" runat="server" readonly="readonly" />
        名称 <select id="电器名称s"></select><input type="hidden" id="电器名称" runat="server" /> <input type="text" id="电器名称n" runat="server" readonly="readonly" />
        品牌 <select id="电器品牌s"></select><input type="hidden" id="电器品牌" runat="server" /> <input type="text" id="电器品牌n" runat="server" readonly="readonly" /><br />
        型号 <input type="text" id="ModelName" runat="server" /> 购买日期 <input type="text" id="购买日期" runat="server" />
        购买商场 <select id="购买商场" runat="server"></select> 台数 <input type="text" id="台数" runat="server" /> 工程审批号 <input type="text" id="工程审批号" runat="server" />
    </fieldset>
    <fieldset><legend>工单</legend>
        工单类别 <select id="工单类别" runat="server"></select> 工单号 <input type="text" id="工单号" runat="server" />
        保修类型 <select name="保修类型"><option value="0">保内</option><option value="1">保外</option></select>
        服务类别 <select id="服务类别" runat="server"></select> 服务方式 <select id="服务方式" runat="server"></select>
        信息来源 <select id="信息来源" runat="server"></select><br />
        系统单号 <input type="text" name="系统单号" /> 商场报单号 <input type="text" name="商场报单号" />
        要求服务时间 <input type="text" name="要求服务时间" /><br />
        <asp:Label ID="lblSubID" runat="server" Text="子公司" /> <select id="SubID" runat="server"></select><br />
        反映情况 <textarea name="反映情况"></textarea>
    </fieldset>
    <input type="button" value="提交" onclick="submitReg()" />
</form>
<script>
    var page = 'reg.aspx', f = gdEl('f');
    gdArea(page, f);
    // 电器类别取自单位选用的电器（/baseinfo/dqnamebrandselect.aspx 的类别节点）；选类别后取名称、选名称后取品牌，选品牌后取子公司
    gdDqTypes(gdEl('电器类别s'));
    f.elements['工单类别'].onchange = function () {
        var t = this.value;
        gdFill(f.elements['服务类别'], gdGet(page + '?act=getservicetype&wotypeid=' + t));
        f.elements['工单号'].value = gdGet(page + '?act=getvno&dqtypeid=' + t);
    };
    gdEl('电器名称s').onchange = function () {
        f.elements['电器名称'].value = this.value;
        f.elements['电器名称n'].value = this.value == '' ? '' : this.options[this.selectedIndex].text;
        gdFill(gdEl('电器品牌s'), gdGet(page + '?act=getdqbrand&dqnameid=' + this.value));
    };
    gdEl('电器类别s').onchange = function () {
        f.elements['电器类别'].value = this.value;
        f.elements['电器类别n'].value = this.value == '' ? '' : this.options[this.selectedIndex].text;
        gdFill(gdEl('电器名称s'), gdGet(page + '?act=getdqname&dqtypeid=' + this.value));
    };
    gdEl('电器品牌s').onchange = function () {
        f.elements['电器品牌'].value = this.value;
        f.elements['电器品牌n'].value = this.value == '' ? '' : this.options[this.selectedIndex].text;
        if (f.elements['SubID']) gdFill(f.elements['SubID'], gdGet(page + '?act=getSubID&brand=' + this.value));
    };
    function saveUser() {
        if (!gdRequired(f, ['姓名', '电话1', '区县'])) return;
        var r = gdPost(page + '?act=saveuser', f);
        if (/^\d+$/.test(r)) { f.elements['用户ID'].value = r; alert('用户已保存'); } else if (r == '') alert('用户已保存'); else alert(r);
    }
    function submitReg() {
        if (!gdRequired(f, ['姓名', '电话1', '区县', '电器类别', '电器名称', '电器品牌', '工单类别', '工单号', '服务类别', '服务方式'])) return;
        var r = gdPost(page + '?act=submit', f);
        if (r == '') { alert('工单已登记'); location.href = 'regentrance.aspx'; } else alert(r);
    }
</script>
</body>
</html>
