<%@ WebService Language="C#" Class="ClearSystemMenu" %>
