<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:GroupBox ID="gbCriteria" runat="server" Text="Search licence reviews">
<wx:EditBox ID="ebLicenseNumber" runat="server" Text="Licence #" Bind="Review.LicenseApplication.LicenseNumber" Rule="LicensesPopup"/>
<wx:EditBox ID="ebReviewType" runat="server" Text="Review type" Bind="Review.ReviewType.Code" Rule="ShowReviewAppTypePopup"/>
<wx:EditBox ID="ebAssignedTo" runat="server" Text="Assigned to" Bind="Review.AssignedTo.EmployeeID"/>
<wx:CheckBox ID="cbUnassignedOnly" runat="server" Text="Unassigned only"/>
<wx:CheckBox ID="cbNoResultRecorded" runat="server" Text="No result recorded"/>
<cdr:AssetControl ID="assetControl" runat="server">Asset: <wx:EditBox ID="ebAsset" runat="server" Text="Asset #" Bind="Review.LicenseApplication.Asset.AssetKey" DataType="number"/></cdr:AssetControl>
</wx:GroupBox>
<wx:Grid ID="gTradeReviews" runat="server" KeyColumn="Review.ReviewKey">
<wx:GridColumn ID="gcReviewKey" runat="server" Text="Review #" Bind="Review.ReviewKey" Zoom="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet"/>
<wx:GridColumn ID="gcLicenseNumber" runat="server" Text="Licence #" Bind="Review.LicenseApplication.LicenseNumber"/>
<wx:GridColumn ID="gcReviewType" runat="server" Text="Type" Bind="Review.ReviewType.Code"/>
<wx:GridColumn ID="gcDescription" runat="server" Text="Description" Bind="Review.ReviewType.Description"/>
<wx:GridColumn ID="gcAssignedTo" runat="server" Text="Assigned to" Bind="Review.AssignedTo.EmployeeID"/>
<wx:GridColumn ID="gcDueDate" runat="server" Text="Due" Bind="Review.DueDate"/>
<wx:GridColumn ID="gcResult" runat="server" Text="Result" Bind="Review.ReviewResult.Code"/>
</wx:Grid>
<wx:NavigationBar ID="nbReviews" runat="server">
<wx:Button ID="btAssign" runat="server" Text="Assign" Rule="OnReviewAssignTo"/>
<wx:Button ID="btDelete" runat="server" Text="Delete" Rule="OnDeleteReview"/>
</wx:NavigationBar>
