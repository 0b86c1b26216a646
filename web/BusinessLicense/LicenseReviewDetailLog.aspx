<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewDetailLog" %>
<html><head><title>Review Detail Log</title></head><body><form runat="server">
<wx:GroupBox ID="GroupBox1" runat="server" Text="Review detail">
<wx:EditBox ID="ebDescription" runat="server" Text="Detail" Bind="ReviewDetail.ReviewDetailType.Description" Enabled="false"/>
</wx:GroupBox>
<wx:Grid ID="gDetailsLog" runat="server" Bind="ReviewDetailLog">
<wx:GridColumn ID="gcDate" runat="server" Text="Date" Bind="LogDateTime"/>
<wx:GridColumn ID="gcDescription" runat="server" Text="Change" Bind="Description"/>
</wx:Grid>
<wx:NavigationBar ID="NBLicenseReviewDetailLog" runat="server">
<wx:Button ID="button1" runat="server" Text="Close" Rule="CloseView"/>
</wx:NavigationBar>
</form></body></html>
