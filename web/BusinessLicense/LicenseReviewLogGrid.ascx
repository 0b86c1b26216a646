<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewLogGrid" %>
<wx:Grid ID="gEventLog" runat="server" Bind="Review.Logs" AddRule="OnLogAdd" ChangeRule="OnLogChange" DeleteRule="OnLogDelete">
<wx:GridColumn ID="gcKey" runat="server" Text="#" Bind="LogKey"/>
<wx:GridColumn ID="gcType" runat="server" Text="Type" Bind="LogType"/>
<wx:GridColumn ID="gcFrom" runat="server" Text="From" Bind="LogFromDate"/>
<wx:GridColumn ID="gcTo" runat="server" Text="To" Bind="LogToDate"/>
<wx:GridColumn ID="gdTotalTime" runat="server" Text="Total time" Bind="TotalTime"/>
<wx:GridColumn ID="gcStartedBy" runat="server" Text="Started by" Bind="StartedBy.EmployeeID"/>
<wx:GridColumn ID="gcComments" runat="server" Text="Comments" Bind="Comments"/>
</wx:Grid>
