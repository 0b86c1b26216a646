<%@ Page Language="C#" Inherits="Welririx.UI.Web.Host.StartPage" %>
<%-- Stand-in for the maker's host program (see stubs/Host.cs). --%>
<html><head><title>License Review</title></head><body><form runat="server"></form></body></html>
