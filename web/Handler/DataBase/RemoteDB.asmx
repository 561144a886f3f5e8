<%@ WebService Language="C#" Class="RemoteDB" %>
