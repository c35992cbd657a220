<%@ WebService Language="C#" Class="WebServices.DV_Dopoly" %>
