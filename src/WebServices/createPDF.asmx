<%@ WebService Language="C#" Class="WebServices.createPDF" %>
