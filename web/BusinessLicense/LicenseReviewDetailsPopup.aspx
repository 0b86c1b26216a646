<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewDetailsPopupEditor" %>
<html><head><title>Review Detail Types</title></head><body><form runat="server">
<wx:Grid ID="ReviewDetailTypeGrid" runat="server" MultiSelect="false" KeyColumn="intName" SelectRule="OnRowSelected">
<wx:GridColumn ID="intName" runat="server" Text="#" Bind="ReviewDetailType.ReviewDetailTypeKey"/>
<wx:GridColumn ID="gridColumn1" runat="server" Text="Detail type" Bind="ReviewDetailType.Description"/>
<wx:GridColumn ID="gridColumn2" runat="server" Text="Condition" Bind="ReviewDetailType.AddOnConditionFormula.HandlerDisplayName"/>
<wx:GridColumn ID="gridColumn3" runat="server" Text="Order" Bind="ReviewDetailType.DisplayOrder"/>
<wx:GridColumn ID="gridColumn4" runat="server" Text="Page" Bind="ReviewDetailType.PagePath" HideAlways="true"/>
<wx:GridColumn ID="gridColumn5" runat="server" Text="Class" Bind="ReviewDetailType.ClassName" HideAlways="true"/>
<wx:GridColumn ID="gridColumn6" runat="server" Text="Access" Bind="ReviewDetailType.AccessItem" HideAlways="true"/>
</wx:Grid>
<wx:NavigationBar ID="PageNavBar" runat="server">
<wx:Button ID="NavBarSelectButton" runat="server" Text="Select" Rule="OnGridSelected"/>
</wx:NavigationBar>
</form></body></html>
