<%@ WebService Language="C#" Class="WebServices.ActivationWebService" %>
