<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewDeleteConfirm" %>
<html><head><title>Review Delete Confirm</title></head><body><form runat="server">
<wx:GroupBox ID="GroupBox1" runat="server" Text="Delete review">
<wx:Label ID="lblTradeDeleteConfirm" runat="server"/>
</wx:GroupBox>
<wx:NavigationBar ID="NavigationBar1" runat="server">
<wx:TextButton ID="tbTradeDeleteConfirm" runat="server" Text="OK" Rule="OnDeleteConfirmOK"/>
<wx:Button ID="btCancel" runat="server" Text="Cancel" Rule="OnDeleteConfirmCancel"/>
</wx:NavigationBar>
</form></body></html>
