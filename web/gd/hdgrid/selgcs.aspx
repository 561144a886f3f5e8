<%@ Page Language="C#" AutoEventWireup="true" Inherits="gd_hdgrid_selgcs" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择工程师</title>
</head>
<body>
    <!-- 适合该工单的工程师条件（工程师类别、服务区域、保内/保外维修、安装与移装权限），供 HDGrid 工程师列表筛选 -->
    <input type="hidden" id="SqlWhere" value="<%= Server.HtmlEncode(SqlWhere) %>" />
    <input type="hidden" id="IsApplyPart" value="<%= IsApplyPart %>" />
</body>
</html>
