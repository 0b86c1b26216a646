<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewResultCodePopup" %>
<html><head><title>Result codes</title></head><body><form runat="server">
<wx:EditBox ID="ebResultCode" runat="server" Text="Code"/>
<wx:EditBox ID="ebCodeDesc" runat="server" Text="Description"/>
<wx:CheckBox ID="ckEffectiveOnly" runat="server" Text="Effective only" Checked="true"/>
<wx:Grid ID="gReviewResult" runat="server" MultiSelect="false" KeyColumn="ReviewResult.Code">
<wx:GridColumn ID="gcCode" runat="server" Text="Code" Bind="ReviewResult.Code"/>
<wx:GridColumn ID="gcDescription" runat="server" Text="Description" Bind="ReviewResult.Description"/>
</wx:Grid>
<wx:NavigationBar ID="NBTradeReviewResultCodePopup" runat="server">
<wx:Button ID="btSearch" runat="server" Text="Search" Rule="OnSearchCodes"/>
<wx:Button ID="btSelect" runat="server" Text="Select" Rule="OnSelectCode"/>
<wx:Button ID="btCancel" runat="server" Text="Cancel" Rule="OnCancelCode"/>
</wx:NavigationBar>
</form></body></html>
