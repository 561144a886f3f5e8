<%@ WebHandler Language="C#" Class="DorraTor.FrameWork.Web.Handler.Purview.UserGrant" %>
