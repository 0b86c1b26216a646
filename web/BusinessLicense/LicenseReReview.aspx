<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReReview" %>
<html><head><title>Re-Review</title></head><body><form runat="server">
<wx:GroupBox ID="Groupbox5" runat="server" Text="Schedule the re-review">
<wx:TextTemplate ID="ttNextSchedInfo" runat="server" Text="Next review">
<wx:EditBox ID="ebIssuedDate" runat="server" Text="Issued" Bind="ReReview.IssuedDateTime" DataType="date" Required="true"/>
<wx:EditBox ID="ebDueDate" runat="server" Text="Due" Bind="ReReview.DueDate" DataType="date"/>
<wx:EditBox ID="ebAssign" runat="server" Text="Assign to" Bind="ReReview.AssignedTo.EmployeeID"/>
<wx:EditBox ID="ebDepartment" runat="server" Text="Department" Bind="ReReview.Department.DepartmentCode"/>
<wx:HTMLComments ID="hcComments" runat="server" Text="Comments" Bind="ReReview.Comments"/>
</wx:TextTemplate>
</wx:GroupBox>
<wx:NavigationBar ID="NBTradeReReview" runat="server">
<wx:Button ID="btOkay" runat="server" Text="OK" Rule="OnReReviewOkay"/>
<wx:Button ID="btCancel" runat="server" Text="Cancel" Rule="OnCancelClick"/>
</wx:NavigationBar>
</form></body></html>
