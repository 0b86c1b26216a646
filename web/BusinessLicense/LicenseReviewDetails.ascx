<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewDetailsTab" %>
<wx:Grid ID="gridLicenseDetails" runat="server" Bind="Review.LicenseApplication.LicenseDetails" AddRule="OnAddDetail" ChangeRule="OnEditDetail" CanAdd="true" CanEdit="true" CanDelete="true">
<wx:GridColumn ID="gcKey" runat="server" Text="#" Bind="LicenseDetailKey"/>
<wx:GridColumn ID="gridColumn1" runat="server" Text="Detail" Bind="LicenseDetailType.Description"/>
</wx:Grid>
