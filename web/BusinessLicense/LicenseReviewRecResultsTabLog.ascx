<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<wx:UserControlContainer ID="uccLog" runat="server" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewLogGridApplet" KeyBind="Review.ReviewKey"/>
