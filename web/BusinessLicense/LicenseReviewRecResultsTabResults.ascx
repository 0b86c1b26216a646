<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:EditBox ID="ebReviewResult" runat="server" Text="Result" Bind="Review.ReviewResult.Code" Rule="OnResultCodePopup" Required="true"/>
<wx:EditBox ID="ebResultBy" runat="server" Text="Result by" Bind="Review.ResultBy.EmployeeID"/>
<wx:EditBox ID="ebResultDate" runat="server" Text="Recorded" Bind="Review.ResultDateTime" DataType="date"/>
<wx:EditBox ID="ebStarted" runat="server" Text="Started" Bind="Review.StartDateTime" DataType="date"/>
<wx:EditBox ID="ebCompleted" runat="server" Text="Completed" Bind="Review.CompletedDateTime" DataType="date"/>
<wx:EditBox ID="ebActualTime" runat="server" Text="Actual time (h)" Bind="Review.ActualTime" DataType="number"/>
<wx:EditBox ID="ebViolationType" runat="server" Text="Violation type" Rule="LicenseCVTypePopup"/>
