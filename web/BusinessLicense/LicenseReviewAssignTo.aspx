<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewAssignTo" %>
<html><head><title>Assign Reviews</title></head><body><form runat="server">
<wx:GroupBox ID="GroupBox1" runat="server" Text="Assign the selected reviews">
<wx:CheckBox ID="cbAssignToEmp" runat="server" Text="Assign to employee"/>
<wx:EditBox ID="ebAssignedTo" runat="server" Text="Employee" Bind="Review.AssignedTo.EmployeeID"/>
<wx:CheckBox ID="cbAssignToDepartment" runat="server" Text="Assign to department"/>
<wx:EditBox ID="ebAssignToDepartment" runat="server" Text="Department" Bind="Review.Department.DepartmentCode"/>
</wx:GroupBox>
<wx:NavigationBar ID="nbLicenseReviewAssignTo" runat="server">
<wx:Button ID="btSave" runat="server" Text="Save" Rule="OnAssignToSave"/>
<wx:Button ID="btCancel" runat="server" Text="Cancel" Rule="OnAssignToCancel"/>
</wx:NavigationBar>
</form></body></html>
