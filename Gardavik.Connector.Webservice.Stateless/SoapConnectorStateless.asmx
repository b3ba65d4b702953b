<%@ WebService Language="C#" Class="Gardavik.Connector.Webservice.SoapConnectorStateless" %>
