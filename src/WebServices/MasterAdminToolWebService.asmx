<%@ WebService Language="C#" Class="WebServices.MasterAdminToolWebService" %>
