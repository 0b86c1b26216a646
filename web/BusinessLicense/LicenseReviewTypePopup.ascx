<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:GroupBox ID="gbCriteria" runat="server" Text="Review types">
<wx:EditBox ID="ebCode" runat="server" Text="Code" Bind="ReviewType.Code"/>
<wx:EditBox ID="ebDescription" runat="server" Text="Description" Bind="ReviewType.Description"/>
<wx:CheckBox ID="ckEffectiveOnly" runat="server" Text="Effective only" Checked="true"/>
</wx:GroupBox>
<wx:Grid ID="gReviewTypes" runat="server" MultiSelect="false" KeyColumn="ReviewType.ReviewTypeKey">
<wx:GridColumn ID="gcKey" runat="server" Text="Key" Bind="ReviewType.ReviewTypeKey" HideAlways="true"/>
<wx:GridColumn ID="gcCode" runat="server" Text="Code" Bind="ReviewType.Code"/>
<wx:GridColumn ID="gcDescription" runat="server" Text="Description" Bind="ReviewType.Description"/>
<wx:GridColumn ID="gcLicenseType" runat="server" Text="Licence type" Bind="ReviewType.LicenseType.LicenseType" HideAlways="true"/>
</wx:Grid>
