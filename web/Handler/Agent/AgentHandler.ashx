<%@ WebHandler Language="C#" Class="DorraTor.FrameWork.Web.Handler.Agent.AgentHandler" %>
