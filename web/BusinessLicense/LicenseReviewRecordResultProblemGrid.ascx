<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultProblemGrid" %>
<wx:Grid ID="gReviewProblems" runat="server" Bind="ReviewProblems">
<wx:GridColumn ID="ReviewProblemKey" runat="server" Text="#" Bind="ReviewProblemKey"/>
<wx:GridColumn ID="gcReview" runat="server" Text="Review #" Bind="Review.ReviewKey"/>
<wx:GridColumn ID="gcDescription" runat="server" Text="Problem" Bind="Description"/>
<wx:GridColumn ID="gcResolution" runat="server" Text="Resolution" Bind="Resolution.Code"/>
</wx:Grid>
<wx:Button ID="btResolve" runat="server" Text="Resolve the selected problems" Rule="OnClickResolveProblems"/>
