<%@ WebService Language="C#" Class="WebServices.DV_WebServices" %>
