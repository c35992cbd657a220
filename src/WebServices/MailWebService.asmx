<%@ WebService Language="C#" Class="WebServices.MailWebService" %>
