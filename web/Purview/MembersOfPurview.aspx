<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.MembersOfPurview" %>
<%@ Register TagPrefix="uc" TagName="PurviewSettingTip" Src="~/Common/UserControl/PurviewSettingTip.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>拥有某权限的人员</title>
</head>
<body>
    <uc:PurviewSettingTip ID="Tip1" runat="server" Text="被个人收回的人员标为“收回”" />
    <h3><%= tip %>（<%= HttpUtility.HtmlEncode(code) %> <%= HttpUtility.HtmlEncode(name) %>），共 <%= allCount %> 人</h3>
    <table id="list"><tr><th>人员</th><th>状态</th></tr></table>
    <script>
        var data = <%= json %>;
        var t = document.getElementById('list');
        for (var i = 0; i < data.list.length; i++) {
            var u = data.list[i], r = t.insertRow(-1);
            r.insertCell(-1).textContent = u.username;
            r.insertCell(-1).textContent = u.isForbid == '1' ? '收回' : '拥有';
        }
    </script>
</body>
</html>
