<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:Grid ID="gConditions" runat="server" Bind="Review.LicenseApplication.LicenseDetails">
<wx:GridColumn ID="gcCondition" runat="server" Text="Condition" Bind="LicenseDetailType.Description"/>
</wx:Grid>
