<%@ Application Inherits="Dravafen.Automotive.WebClient.MvcApplication" Language="C#" %>
