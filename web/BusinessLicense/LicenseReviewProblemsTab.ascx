<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:Grid ID="gReviewProblems" runat="server" Bind="Review.ReviewProblems">
<wx:GridColumn ID="gcKey" runat="server" Text="#" Bind="ReviewProblemKey"/>
<wx:GridColumn ID="gcDescription" runat="server" Text="Problem" Bind="Description"/>
<wx:GridColumn ID="gcResolution" runat="server" Text="Resolution" Bind="Resolution.Code"/>
<wx:GridColumn ID="gcResolved" runat="server" Text="Resolved" Bind="ResolutionDate"/>
<wx:GridColumn ID="gcComments" runat="server" Text="Comments" Bind="Comments"/>
</wx:Grid>
