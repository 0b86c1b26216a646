<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:Grid ID="historyGrid" runat="server" Bind="Review.LicenseApplication.Reviews" KeyColumn="ReviewKey">
<wx:GridColumn ID="gcKey" runat="server" Text="Review #" Bind="ReviewKey"/>
<wx:GridColumn ID="gcType" runat="server" Text="Type" Bind="ReviewType.Code"/>
<wx:GridColumn ID="gcDue" runat="server" Text="Due" Bind="DueDate"/>
<wx:GridColumn ID="gcResult" runat="server" Text="Result" Bind="ReviewResult.Code"/>
<wx:GridColumn ID="gcResultDate" runat="server" Text="Recorded" Bind="ResultDateTime"/>
</wx:Grid>
<wx:Button ID="recordResultsLink" runat="server" Text="Record results for the selected reviews" Rule="OnRecordResult"/>
