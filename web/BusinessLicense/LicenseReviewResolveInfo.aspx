<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewResolveInfo" %>
<html><head><title>Resolve Information</title></head><body><form runat="server">
<wx:TextTemplate ID="ttResolveInfo" runat="server" Text="Resolve the open problems">
<wx:EditBox ID="EBResolution" runat="server" Text="Resolution" Bind="ReviewProblem.Resolution.Code" Required="true"/>
<wx:EditBox ID="EBResolveDateTime" runat="server" Text="Resolved on" Bind="ReviewProblem.ResolutionDate" DataType="date" Required="true"/>
<wx:EditBox ID="ebResolvedBy" runat="server" Text="Resolved by" Bind="ReviewProblem.ResolvedBy.EmployeeID"/>
<wx:HTMLComments ID="ebComments" runat="server" Text="Comments" Bind="ReviewProblem.Comments"/>
</wx:TextTemplate>
<wx:NavigationBar ID="NBTradeResolveInfo" runat="server">
<wx:Button ID="btOkay" runat="server" Text="OK" Rule="OnResolveOkay"/>
<wx:Button ID="btCancel" runat="server" Text="Cancel" Rule="OnCancelClick"/>
</wx:NavigationBar>
</form></body></html>
