<%@ Page Language="C#" %>
<%-- HDGrid 查询表格（同 jqqrid.aspx，只查询）：地址参数原样带过去，表格配置的 @Q_名称 取自这些参数 --%>
<% Server.Transfer("/hdgrid/jqqrid.aspx" + Request.Url.Query); %>
