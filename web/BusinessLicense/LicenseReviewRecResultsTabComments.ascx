<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:HTMLComments ID="ebComments" runat="server" Text="Comments" Bind="Review.Comments"/>
