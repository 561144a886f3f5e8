<%@ Page Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Purview.UserGroupGrant" %>
<%@ Register TagPrefix="uc" TagName="PurviewSettingTip" Src="~/Common/UserControl/PurviewSettingTip.ascx" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>组可授权管理</title>
    <script src="/Lib/Purview/tree.js"></script>
</head>
<body>
    <uc:PurviewSettingTip ID="Tip1" runat="server" Text="选择一个角色组，设置它的成员可以授予别人的系统与菜单" />
    <div id="groups"></div>
    <script>
<%= tree %>
        renderTree(document.getElementById('groups'), false, function (node) {
            location.href = 'UserGroupGrant_Set.aspx?GroupCode=' + encodeURIComponent(node.parts[0]);
        });
    </script>
</body>
</html>
