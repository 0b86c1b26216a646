<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:Grid ID="gridReviewDetails" runat="server" Bind="Review.ReviewDetails" AddRule="OnAddReviewDetail" CanAdd="true" CanDelete="true">
<wx:GridColumn ID="gcKey" runat="server" Text="#" Bind="ReviewDetailKey" Zoom="Welririx.CDR.BusinessLicense.LicenseReviewDetailLogApplet"/>
<wx:GridColumn ID="gcType" runat="server" Text="Detail" Bind="ReviewDetailType.Description"/>
</wx:Grid>
