<%@ WebService Language="C#" Class="WebServices.SharePointWebService" %>
