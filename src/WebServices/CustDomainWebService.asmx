<%@ WebService Language="C#" Class="WebServices.CustDomainWebService" %>
