<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<p>The selected reviews have no open problems.</p>
