<%@ WebHandler Language="C#" Class="DorraTor.FrameWork.Web.Handler.UserGroup.Handler" %>
