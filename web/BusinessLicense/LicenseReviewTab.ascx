<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:EditBox ID="ebDescription" runat="server" Text="Review type" Bind="Review.ReviewType.Description" Enabled="false"/>
<wx:EditBox ID="ebIssued" runat="server" Text="Issued" Bind="Review.IssuedDateTime" DataType="date" EditOnly="true"/>
<wx:EditBox ID="ebDueDate" runat="server" Text="Due" Bind="Review.DueDate" DataType="date" EditOnly="true"/>
<wx:EditBox ID="ebScheduled" runat="server" Text="Scheduled" Bind="Review.ScheduledDateTime" DataType="date" EditOnly="true"/>
<wx:EditBox ID="ebAssignedTo" runat="server" Text="Assigned to" Bind="Review.AssignedTo.EmployeeID" EditOnly="true"/>
<wx:EditBox ID="ebDepartment" runat="server" Text="Department" Bind="Review.Department.DepartmentCode" EditOnly="true"/>
<wx:HTMLComments ID="ebComments" runat="server" Text="Comments" Bind="Review.Comments" EditOnly="true"/>
