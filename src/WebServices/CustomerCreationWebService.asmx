<%@ WebService Language="C#" Class="WebServices.CustomerCreationWebService" %>
