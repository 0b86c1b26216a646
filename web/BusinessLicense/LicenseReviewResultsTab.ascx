<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:EditBox ID="ebResult" runat="server" Text="Result" Bind="Review.ReviewResult.Code" Enabled="false"/>
<wx:EditBox ID="ebResultDesc" runat="server" Text="" Bind="Review.ReviewResult.Description" Enabled="false"/>
<wx:EditBox ID="ebResultDate" runat="server" Text="Recorded" Bind="Review.ResultDateTime" Enabled="false"/>
<wx:EditBox ID="ebResultBy" runat="server" Text="By" Bind="Review.ResultBy.EmployeeID" Enabled="false"/>
<wx:EditBox ID="ebStarted" runat="server" Text="Started" Bind="Review.StartDateTime" DataType="date" EditOnly="true"/>
<wx:EditBox ID="ebCompleted" runat="server" Text="Completed" Bind="Review.CompletedDateTime" DataType="date" EditOnly="true"/>
<wx:EditBox ID="ebActualTime" runat="server" Text="Actual time (h)" Bind="Review.ActualTime" DataType="number" EditOnly="true"/>
