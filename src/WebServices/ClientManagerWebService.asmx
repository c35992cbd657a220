<%@ WebService Language="C#" Class="WebServices.ClientManagerWebService" %>
