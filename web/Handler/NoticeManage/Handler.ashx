<%@ WebHandler Language="C#" Class="DorraTor.FrameWork.Web.Handler.NoticeManage.Handler" %>
