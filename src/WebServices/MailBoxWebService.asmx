<%@ WebService Language="C#" Class="WebServices.MailBoxWebService" %>
