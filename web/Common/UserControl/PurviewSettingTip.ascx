<%@ Control Language="C#" AutoEventWireup="true" Inherits="DorraTor.FrameWork.Web.Common.UserControl.PurviewSettingTip" %>
<div class="purviewTip"><%= Text %></div>
