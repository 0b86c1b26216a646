<%@ Page Language="C#" Inherits="Welririx.UI.Web.Host.ExternalPage" %>
<html><head><title>Applet of another part</title></head><body><form runat="server"></form></body></html>
