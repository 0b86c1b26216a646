<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewAppTypePopup" %>
<wx:GroupBox ID="GroupBox1" runat="server" Text="Review types">
<wx:EditBox ID="Editbox1" runat="server" Text="Code" Bind="ReviewType.Code"/>
<wx:EditBox ID="Editbox2" runat="server" Text="Description" Bind="ReviewType.Description"/>
</wx:GroupBox>
<wx:SearchGridLayout ID="SearchGridLayout1" runat="server">
<wx:Grid ID="gdSearch" runat="server" MultiSelect="false" KeyColumn="ReviewType.ReviewTypeKey">
<wx:GridColumn ID="gcKey" runat="server" Text="Key" Bind="ReviewType.ReviewTypeKey" HideAlways="true"/>
<wx:GridColumn ID="gridColumn1" runat="server" Text="Code" Bind="ReviewType.Code"/>
<wx:GridColumn ID="gcDescription" runat="server" Text="Description" Bind="ReviewType.Description"/>
<wx:GridColumn ID="gcLicenseType" runat="server" Text="Licence type" Bind="ReviewType.LicenseType.LicenseType"/>
</wx:Grid>
</wx:SearchGridLayout>
