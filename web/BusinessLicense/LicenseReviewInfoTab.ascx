<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewInfoTab" %>
<wx:EditBox ID="ebLicenseNo" runat="server" Text="Licence #" Bind="Review.LicenseApplication.LicenseNumber" Enabled="false"/>
<wx:EditBox ID="ebLicenseType" runat="server" Text="Licence type" Bind="Review.LicenseApplication.LicenseType.LicenseType" Enabled="false"/>
<wx:EditBox ID="PriorityEditBox" runat="server" Text="Priority" Bind="Review.LicenseApplication.Priority" Enabled="false"/>
<wx:EditBox ID="ebLicenseCategory" runat="server" Text="Category" Bind="Review.LicenseApplication.LicenseCategory" Enabled="false"/>
<wx:EditBox ID="ebTypeOfBusiness" runat="server" Text="Type of business" Bind="Review.LicenseApplication.TypeOfBusiness" Enabled="false"/>
<wx:EditBox ID="ebBusinessName" runat="server" Text="Business name" Bind="Review.LicenseApplication.BusinessName" Enabled="false"/>
<wx:EditBox ID="ebDBAName" runat="server" Text="Doing business as" Bind="Review.LicenseApplication.DBAName" Enabled="false"/>
<wx:HTMLComments ID="ebComments" runat="server" Text="Comments" Bind="Review.LicenseApplication.Comments" Enabled="false"/>
