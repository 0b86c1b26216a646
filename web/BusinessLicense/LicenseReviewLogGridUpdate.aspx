<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewLogGridUpdate" %>
<html><head><title>Log</title></head><body><form id="Form1" runat="server">
<wx:GroupBox ID="GroupBox1" runat="server" Text="Log entry">
<wx:EditBox ID="ebLogType" runat="server" Text="Type" Bind="Log.LogType" Required="true"/>
<wx:EditBox ID="ebLogFromDate" runat="server" Text="From" Bind="Log.LogFromDate" DataType="date"/>
<wx:EditBox ID="ebLogToDate" runat="server" Text="To" Bind="Log.LogToDate" DataType="date"/>
<wx:EditBox ID="ebTotalTime" runat="server" Text="Total time (h)" Bind="Log.TotalTime" DataType="number"/>
<wx:EditBox ID="ebStartedBy" runat="server" Text="Started by" Bind="Log.StartedBy.EmployeeID"/>
<wx:EditBox ID="ebStoppedBy" runat="server" Text="Stopped by" Bind="Log.StoppedBy.EmployeeID"/>
<wx:HTMLComments ID="HTMLComments1" runat="server" Text="Comments" Bind="Log.Comments"/>
</wx:GroupBox>
<wx:NavigationBar ID="NavigationBar1" runat="server">
<wx:Button ID="btSave" runat="server" Text="Save" Rule="OnClickSaveEventLog"/>
<wx:Button ID="btClose" runat="server" Text="Close" Rule="OnCloseLogGrid"/>
</wx:NavigationBar>
</form></body></html>
