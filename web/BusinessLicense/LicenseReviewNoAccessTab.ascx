<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<p>You have no access to any part of this review.</p>
