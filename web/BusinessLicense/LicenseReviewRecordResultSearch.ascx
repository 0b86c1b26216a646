<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultSearch" %>
<wx:GroupBox ID="gbSearchCriteria" runat="server" Text="Reviews to record results for">
<wx:EditBox ID="ebLicenseNumber" runat="server" Text="Licence #" Bind="Review.LicenseApplication.LicenseNumber"/>
<wx:Button ID="button2" runat="server" Text="..." Rule="TradeLicensesPopup" For="ebLicenseNumber"/>
<wx:EditBox ID="ebReviewer" runat="server" Text="Reviewer" Bind="Review.AssignedTo.EmployeeID"/>
<wx:EditBox ID="ebGroupName" runat="server" Text="Application group"/>
<wx:Button ID="button3" runat="server" Text="..." Rule="OnGroupNamePopup" For="ebGroupName"/>
</wx:GroupBox>
<wx:Grid ID="gTradeReviews" runat="server" KeyColumn="Review.ReviewKey">
<wx:GridColumn ID="gcReviewKey" runat="server" Text="Review #" Bind="Review.ReviewKey" Zoom="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet"/>
<wx:GridColumn ID="gcLicenseNumber" runat="server" Text="Licence #" Bind="Review.LicenseApplication.LicenseNumber"/>
<wx:GridColumn ID="gcReviewType" runat="server" Text="Type" Bind="Review.ReviewType.Code"/>
<wx:GridColumn ID="gcReviewTypeNo" runat="server" Text="#" Bind="Review.ReviewTypeNumber"/>
<wx:GridColumn ID="gcReviewDueDate" runat="server" Text="Due" Bind="Review.DueDate"/>
<wx:GridColumn ID="gcAssignedTo" runat="server" Text="Assigned to" Bind="Review.AssignedTo.EmployeeID"/>
</wx:Grid>
<wx:NavigationBar ID="NavigationBar1" runat="server">
<wx:Button ID="button1" runat="server" Text="Record results" Rule="OnRecordResult"/>
</wx:NavigationBar>
