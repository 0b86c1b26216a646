<%@ Page Language="C#" Inherits="Welririx.UI.Web.Host.ExternalPage" %>
<%-- Stand-in for the maker's host program (see stubs/Host.cs). --%>
<html><head><title>Applet of another part</title></head><body><form runat="server"></form></body></html>
