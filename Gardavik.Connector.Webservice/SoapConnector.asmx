<%@ WebService Language="C#" Class="Gardavik.Connector.Webservice.SoapConnector" %>
