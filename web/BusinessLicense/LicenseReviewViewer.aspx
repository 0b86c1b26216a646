<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewViewer" %>
<html><head><title>License Review</title></head><body><form runat="server">
<wx:NavigationBar ID="nbTradeReviewViewer" runat="server">
<wx:Button ID="btPrevious" runat="server" Text="Previous" Rule="InfoPreviousButtonClicked"/>
<wx:Button ID="btNext" runat="server" Text="Next" Rule="InfoNextButtonClicked"/>
<wx:Button ID="btEdit" runat="server" Text="Edit" Rule="InfoEditButtonClicked"/>
<wx:Button ID="btSave" runat="server" Text="Save" Rule="UpdateRule" EditOnly="true"/>
<wx:Button ID="btReports" runat="server" Text="Licence" Rule="OnLicenseViewer"/>
</wx:NavigationBar>
<wx:ActionButton ID="btAction" runat="server" Text="Actions">
<wx:MenuCommand ID="mcPlanRecordResults" runat="server" Text="Record Results" Rule="OnPlanRecordResults"/>
</wx:ActionButton>
<wx:GroupBox ID="GroupBox1" runat="server" Text="Review">
<wx:EditBox ID="ebReviewNo" runat="server" Text="Review #" Bind="Review.ReviewKey" DataType="number" Enabled="false"/>
<wx:EditBox ID="ebReviewType" runat="server" Text="Type" Bind="Review.ReviewType.Code" Enabled="false"/>
<wx:EditBox ID="ebReviewTypeNo" runat="server" Text="#" Bind="Review.ReviewTypeNumber" DataType="number" Enabled="false"/>
</wx:GroupBox>
<wx:TabPane ID="tpReviewApplInfo" runat="server">
<wx:TabPage ID="tabPage1" runat="server" Text="License Review" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpReview"/>
<wx:TabPage ID="tabPage2" runat="server" Text="Info" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpInfo"/>
<wx:TabPage ID="tabPage3" runat="server" Text="Site" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpSite"/>
<wx:TabPage ID="tabPage4" runat="server" Text="Results" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpResults"/>
<wx:TabPage ID="tabPage5" runat="server" Text="Problems" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpProblems"/>
<wx:TabPage ID="tabPage6" runat="server" Text="Attachments" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpAttachments"/>
<wx:TabPage ID="tabPage7" runat="server" Text="Log" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpLog"/>
<wx:TabPage ID="tpgApplViewer8" runat="server" Text="License Details" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpLicenseDetails"/>
<wx:TabPage ID="tabReviewDetails" runat="server" Text="Review Details" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpReviewDetails"/>
<wx:TabPage ID="tabHistory" runat="server" Text="History" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swHistory"/>
<wx:TabPage ID="tabPageHidden" runat="server" Text="No access" Moniker="Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet" Method="Rule_swpPermission" TabVisible="false"/>
</wx:TabPane>
</form></body></html>
