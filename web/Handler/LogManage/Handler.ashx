<%@ WebHandler Language="C#" Class="DorraTor.FrameWork.Web.Handler.LogManage.Handler" %>
