<%@ Page Language="C#" AutoEventWireup="true" Inherits="admin_functionset" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>业务参数设置</title>
    <script type="text/javascript" src="/Lib/configsave.js"></script>
</head>
<body>
    <h3>业务参数设置</h3>
    <form id="form1" runat="server" onsubmit="saveConfig(); return false;">
        <p><label>服务区县：</label><input type="text" id="SYS_ServiceDistrictName" runat="server" readonly="readonly" />
           <label>区县编号（逗号分隔）：</label><input type="text" id="districtIDs" name="SYS_ServiceDistrictID" class="cfg" /><input type="hidden" id="SYS_ServiceDistrictID" runat="server" /> <a href="/sys/selectcounty.aspx" target="_blank">本市区县</a></p>
        <p><label>服务乡镇：</label><input type="text" id="SYS_ServiceTownName" runat="server" readonly="readonly" />
           <label>乡镇编号（逗号分隔）：</label><input type="text" id="townIDs" name="SYS_ServiceTownID" class="cfg" /><input type="hidden" id="SYS_ServiceTownID" runat="server" /> <a href="#" onclick="this.href='/sys/selecttown.aspx?districtids='+encodeURIComponent(document.getElementById('districtIDs').value)" target="_blank">所选区县的乡镇</a> <a href="/baseinfo/serviceareaselect.aspx" target="_blank">服务区域</a></p>
        <p><label>回访开场白：</label><br /><textarea id="GD_ReVisitOpeningWords" runat="server" class="cfg" rows="3" cols="50"></textarea></p>
        <p><label><input type="checkbox" id="CW_DirectlyReceive" runat="server" class="cfg" />直接收款</label>
           <label><input type="checkbox" id="CW_XXYQuantitativeAssessment" runat="server" class="cfg" />信息员量化考核</label></p>
        <p><label>出库价公式：</label><input type="text" id="BJ_OutPriceFomula" runat="server" class="cfg" />
           <label>出库价公式 2：</label><input type="text" id="BJ_OutPriceFomula2" runat="server" class="cfg" />
           <label>出库价公式 3：</label><input type="text" id="BJ_OutPriceFomula3" runat="server" class="cfg" /></p>
        <p><label>下级出库价公式：</label><input type="text" id="BJ_SubOutPriceFomula" runat="server" class="cfg" />
           <label>保外小额利润：</label><input type="text" id="GD_BaoWaiSmallProfitVal" runat="server" class="cfg" /></p>
        <p><input type="submit" value="保存" /> <span id="msg"></span></p>
    </form>
    <script type="text/javascript">
        document.getElementById('districtIDs').value = document.getElementById('SYS_ServiceDistrictID').value;
        document.getElementById('townIDs').value = document.getElementById('SYS_ServiceTownID').value;
        // 区域选择页点节点时（tree.js 的 treePick）：编号加进该设置的编号框，名称加进旁边的名称框
        function onTreePicked(id, name, field) {
            var ids = document.querySelector('input.cfg[name="' + field + '"]'), names = document.getElementById(field.replace(/ID$/, 'Name'));
            if (!ids || (',' + ids.value + ',').indexOf(',' + id + ',') >= 0) return;
            ids.value = ids.value ? ids.value + ',' + id : id;
            names.value = names.value ? names.value + ',' + name : name;
        }
    </script>
</body>
</html>
