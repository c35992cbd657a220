<%@ WebService Language="C#" Class="WebServices.HostedExchangeWebService" %>
