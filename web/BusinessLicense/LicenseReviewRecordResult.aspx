<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewRecordResult" %>
<html><head><title>Record Result</title></head><body><form runat="server">
<wx:NavigationBar ID="nbLicenseReviewRecordResult" runat="server">
<wx:Button ID="button1" runat="server" Text="Previous" Rule="InfoPreviousButtonClicked"/>
<wx:Button ID="button2" runat="server" Text="Next" Rule="InfoNextButtonClicked"/>
<wx:Button ID="btLicense" runat="server" Text="Licence" Rule="OnLicenseViewer"/>
</wx:NavigationBar>
<wx:GroupBox ID="GroupBox1" runat="server" Text="Review">
<wx:EditBox ID="ebReviewNo" runat="server" Text="Review #" Bind="Review.ReviewKey" DataType="number" Enabled="false"/>
<wx:EditBox ID="ebLicenseNumber" runat="server" Text="Licence #" Bind="Review.LicenseApplication.LicenseNumber" Enabled="false"/>
<wx:EditBox ID="ebReviewType" runat="server" Text="Type" Bind="Review.ReviewType.Code" Enabled="false"/>
<wx:EditBox ID="ebInspectionType" runat="server" Text="Description" Bind="Review.ReviewType.Description" Enabled="false"/>
<wx:EditBox ID="ebReviewTypeNo" runat="server" Text="#" Bind="Review.ReviewTypeNumber" DataType="number" Enabled="false"/>
<wx:EditBox ID="ebInspectionNo" runat="server" Text="Due" Bind="Review.DueDate" Enabled="false"/>
</wx:GroupBox>
<wx:TabPane ID="tpResultInfo" runat="server">
<wx:TabPage ID="tpgResults" runat="server" Text="Results" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpResults"/>
<wx:TabPage ID="tpgProblems" runat="server" Text="Problems" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpProblems"/>
<wx:TabPage ID="tpgLog" runat="server" Text="Log" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpLog"/>
<wx:TabPage ID="tpgConditions" runat="server" Text="Conditions" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpConditions"/>
<wx:TabPage ID="tpgDetails" runat="server" Text="Comments" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpComments"/>
<wx:TabPage ID="tpgApplViewer8" runat="server" Text="License Details" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpLicenseDetails"/>
<wx:TabPage ID="tabReviewDetails" runat="server" Text="Review Details" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpReviewDetails"/>
<wx:TabPage ID="tpgAttachments" runat="server" Text="Attachments" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet" Method="Rule_swpAttachments"/>
</wx:TabPane>
<wx:NavigationBar ID="nbLicReviewRecordResult" runat="server">
<wx:Button ID="btnRecordReviewResult" runat="server" Text="Save" Rule="OnRecordResultSave"/>
<wx:Button ID="btnSaveClose" runat="server" Text="Save &amp; Close" Rule="OnClickRecordCodeViolationSaveAndClose"/>
<wx:Button ID="btClose" runat="server" Text="Close" Rule="OnClose"/>
<wx:Button ID="btCancel" runat="server" Text="Cancel" Rule="OnRecordResultCancel"/>
</wx:NavigationBar>
</form></body></html>
