<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:EditBox ID="ebAddress" runat="server" Text="Address #" Bind="Review.LicenseApplication.Address.AddressKey" DataType="number" Rule="OnAddressInfoViewer" Enabled="false"/>
<wx:EditBox ID="ebApplLocation" runat="server" Text="Location" Bind="Review.LicenseApplication.Address.Street" Enabled="false"/>
<wx:EditBox ID="ebAsset" runat="server" Text="Asset #" Bind="Review.LicenseApplication.Asset.AssetKey" DataType="number" Rule="OnAssetInfoViewer" Enabled="false"/>
