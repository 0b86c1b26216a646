<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<html><head><title>Create Review</title></head><body><form runat="server">
<wx:GroupBox ID="gbReview" runat="server" Text="Create a licence review">
<wx:EditBox ID="ebLicenseNumber" runat="server" Text="Licence #" Bind="LicenseApplication.LicenseNumber" Rule="LicensesPopup" Required="true"/>
<wx:EditBox ID="ebReviewType" runat="server" Text="Review type" Bind="Review.ReviewType.Code" Rule="LicenseReviewTypePopup" Required="true"/>
<wx:EditBox ID="ebReviewDescription" runat="server" Text="Description"/>
<wx:EditBox ID="ebIssuedDate" runat="server" Text="Issued" Bind="Review.IssuedDateTime" DataType="date"/>
<wx:EditBox ID="ebDueDate" runat="server" Text="Due" Bind="Review.DueDate" DataType="date"/>
<wx:EditBox ID="ebScheduledDate" runat="server" Text="Scheduled" Bind="Review.ScheduledDateTime" DataType="date"/>
<wx:EditBox ID="ebAssignedTo" runat="server" Text="Assigned to" Bind="Review.AssignedTo.EmployeeID"/>
<wx:EditBox ID="ebReviewResult" runat="server" Text="Result" Bind="Review.ReviewResult.Code" Rule="OnResultCodePopup"/>
<wx:EditBox ID="ebResultBy" runat="server" Text="Result by" Bind="Review.ResultBy.EmployeeID"/>
<wx:EditBox ID="ebReviewActualTime" runat="server" Text="Actual time (h)" Bind="Review.ActualTime" DataType="number"/>
<wx:HTMLComments ID="ebComments" runat="server" Text="Comments" Bind="Review.Comments"/>
</wx:GroupBox>
<wx:NavigationBar ID="nbCreate" runat="server">
<wx:Button ID="btSave" runat="server" Text="Save" Rule="SaveLicenseReview"/>
</wx:NavigationBar>
</form></body></html>
