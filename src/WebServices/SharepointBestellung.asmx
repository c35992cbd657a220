<%@ WebService Language="C#" Class="WebServices.SharepointBestellung" %>
