<%@ WebService Language="C#" Class="WebServices.WebService1" %>
