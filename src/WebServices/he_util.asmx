<%@ WebService Language="C#" Class="WebServices.he_util" %>
