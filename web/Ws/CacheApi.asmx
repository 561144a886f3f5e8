<%@ WebService Language="C#" Class="DorraTor.FrameWork.Web.Ws.CacheApi" %>
