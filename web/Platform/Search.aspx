<%@ Page Language="C#" Inherits="Welririx.UI.Web.Host.SearchPage" %>
<%-- Stand-in for the maker's host program (see stubs/Host.cs). --%>
<html><head><title>Search</title></head><body><form runat="server">
<wx:UserControlContainer ID="search" runat="server"/>
<wx:UserControlContainer ID="custom" runat="server"/>
<wx:NavigationBar ID="nbSearch" runat="server">
<wx:Button ID="btSearch" runat="server" Text="Search" Rule="OnSearch"/>
<wx:Button ID="btSelect" runat="server" Text="Select" Rule="OnSearchSelect"/>
<wx:Button ID="btClose" runat="server" Text="Close" Rule="OnSearchCancel"/>
</wx:NavigationBar>
</form></body></html>
