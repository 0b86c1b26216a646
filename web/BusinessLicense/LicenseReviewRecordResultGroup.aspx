<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultGroup" %>
<html><head><title>Record Results</title></head><body><form runat="server">
<wx:GroupBox ID="gbMain" runat="server" Text="One result for the selected reviews">
<wx:EditBox ID="ebRevResult" runat="server" Text="Result" Bind="Review.ReviewResult.Code" Rule="OnResultCodePopup" Required="true"/>
<wx:EditBox ID="ebInspStartedDate" runat="server" Text="Started" Bind="Review.StartDateTime" DataType="date"/>
<wx:EditBox ID="ebInspComplDate" runat="server" Text="Completed" Bind="Review.CompletedDateTime" DataType="date"/>
<wx:EditBox ID="ebInspResultDate" runat="server" Text="Recorded" Bind="Review.ResultDateTime" DataType="date"/>
<wx:EditBox ID="ebActualTime" runat="server" Text="Actual time (h)" Bind="Review.ActualTime" DataType="number"/>
</wx:GroupBox>
<wx:UserControlContainer ID="uccSwap" runat="server"/>
<wx:NavigationBar ID="nbReviewResults" runat="server">
<wx:Button ID="nbSave" runat="server" Text="Save" Rule="OnRecordResultSave"/>
<wx:Button ID="btClose" runat="server" Text="Close" Rule="CloseGroupView"/>
</wx:NavigationBar>
</form></body></html>
