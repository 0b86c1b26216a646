<%@ Application Inherits="Welririx.UI.Web.Host.Global" %>
