<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewAttachmentsTab" %>
<wx:AttachmentsCtl ID="AttachmentsCtl1" runat="server" Bind="Review.ReviewAttachments"/>
