<%@ Page Language="C#" Inherits="Welririx.UI.Web.Host.StartPage" %>
<html><head><title>License Review</title></head><body><form runat="server"></form></body></html>
