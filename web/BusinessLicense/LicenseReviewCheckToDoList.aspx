<%@ Page Language="C#" Inherits="Welririx.UI.Web.Host.ToDoListPage" %>
<%-- The to-do list applet's own page; the host (stubs/Host.cs) sets up its grid and actions through IToDoList. --%>
<html><head><title>To-do list</title></head><body><form runat="server">
<h2>Outstanding reviews</h2>
<wx:GroupBox ID="gbReviewer" runat="server" Text="Reviewer">
<wx:EditBox ID="ebReviewer" runat="server" Text="Employee (empty: you)" Rule="ReviewerPopupSearch"/>
</wx:GroupBox>
<wx:NavigationBar ID="nbToDo" runat="server">
<wx:Button ID="btReload" runat="server" Text="Reload" Rule="ReloadReview"/>
</wx:NavigationBar>
<wx:Grid ID="gToDo" runat="server" MultiSelect="false"/>
<wx:ActionButton ID="btToDoActions" runat="server" Text="Actions"/>
</form></body></html>
