<%@ WebHandler Language="C#" Class="DorraTor.FrameWork.Web.Handler.SystemMenu.Handler" %>
