/*
 * Tests for the licence review viewer applet and the applets it opens: the log grid, the detail
 * types popup, record results, the licence detail editors and the detail log. Each test makes its
 * own Platform, starts the viewer through Viewer, and drives it by running rules with p.Rule or
 * Call. Viewer builds a control tree that mirrors the viewer's page. Rules queue host commands,
 * and Render applies them to that tree, so visibility checks come after Render. Grids must be
 * registered with Bound or DetailTypes before the rule that refreshes them. Tests read and change
 * the shared tables of Store.Current directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Welririx.CDR.BusinessLicense;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;
using Page = Welririx.UI.Web.Controls.Page;

namespace LicenseReview.Tests
{
	/// <summary>
	/// The class has no fields. The Store.Current tables are the only state the tests write to
	/// outside their own Platform, as the theory at 295 does when it adds grants and a detail row.
	/// </summary>
	public class ViewerTests
	{
		/// <summary>
		/// The same moniker starts the viewer and is set on every tab in Tabs. Only tabs carrying
		/// it get the viewer's AppletId, as the test at 126 and 127 checks. It is const because an
		/// InlineData attribute uses it.
		/// </summary>
		const string Moniker = "Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet";

		// The viewer's page once each tab holds its content: tab, method, content, controls in it.
		static readonly string[][] Tabs =
		{
			new[] { "tabPage1", "Rule_swpReview", "LicenseReviewTab" },
			new[] { "tabPage2", "Rule_swpInfo", "LicenseReviewInfoTab", "PriorityEditBox", "ebLicenseCategory", "ebTypeOfBusiness", "ebBusinessName", "ebDBAName" },
			new[] { "tabPage3", "Rule_swpSite", "LicenseReviewSiteTab", "ebAddress", "ebApplLocation", "ebAsset" },
			new[] { "tabPage4", "Rule_swpResults", "LicenseReviewResultsTab" },
			new[] { "tabPage5", "Rule_swpProblems", "LicenseReviewProblemsTab" },
			new[] { "tabPage6", "Rule_swpAttachments", "LicenseReviewAttachmentsTab", "AttachmentsCtl1" },
			new[] { "tabPage7", "Rule_swpLog", "LicenseReviewRecResultsTabLog" },
			new[] { "tpgApplViewer8", "Rule_swpLicenseDetails", "LicenseReviewDetails", "gridLicenseDetails" },
			new[] { "tabReviewDetails", "Rule_swpReviewDetails", "LicenseReviewViewerDetails", "gridReviewDetails" },
			new[] { "tabHistory", "Rule_swHistory", "LicenseReviewHistory", "recordResultsLink" },
			new[] { "tabPageHidden", "Rule_swpPermission", "LicenseReviewNoAccessTab" },
		};

		/// <summary>Opens the viewer as the start page does, on its page, and shows it.</summary>
		static LicenseReviewViewerApplet Viewer(Platform p, out LicenseReviewViewer page, params object[] args)
		{
			// This is declared separately because Start returns the applet only through an out
			// parameter.
			VisualApplet a;
			// The args become the start arguments. The first is the review key, for example 701,
			// and may be followed by the zoom and endorsement flags used in the test at 360.
			Assert.True(p.Host.Start(Moniker, null, null, args, out a).IsSuccess);
			page = new LicenseReviewViewer();
			// These IDs are the ones the tests later look up with Find, so they must match what
			// the applet's commands target.
			var bar = new NavigationBar { ID = "nbTradeReviewViewer" };
			bar.Controls.Add(new Button { ID = "btReports" });
			var actions = new ActionButton { ID = "btAction" };
			actions.Controls.Add(new MenuCommand { ID = "mcPlanRecordResults" });
			// The same ID is used for HiddenTabs, for the Contents keys checked at 162, for the
			// ControlValues entry at 145 and for SourceID at 57.
			var pane = new TabPane { ID = "tpReviewApplInfo" };
			foreach (var t in Tabs)
			{
				// For example, tabPage2 gets "~/BusinessLicense/LicenseReviewInfoTab.ascx", and
				// the test at 162 compares the host's contents against exactly this path.
				var tab = new TabPage { ID = t[0], Moniker = Moniker, Method = t[1], LoadedPath = "~/BusinessLicense/" + t[2] + ".ascx" };
				// The control type is picked by ID: any ID starting with "grid" gets a Grid,
				// AttachmentsCtl1 an AttachmentsCtl, recordResultsLink a Button, and every other
				// ID an EditBox, so "ebAsset" becomes an EditBox.
				foreach (var id in t.Skip(3))
					tab.Controls.Add(id.StartsWith("grid") ? new Grid { ID = id } : id == "AttachmentsCtl1" ? new AttachmentsCtl { ID = id }
						: id == "recordResultsLink" ? new Button { ID = id } : (Control)new EditBox { ID = id });
				pane.Controls.Add(tab);
			}
			// This tab has a foreign moniker and no method, so the test at 127 can check that the
			// viewer leaves it without an AppletId.
			pane.Controls.Add(new TabPage { ID = "tabOther", Moniker = "Welririx.CDR.Other" });
			foreach (var c in new Control[] { bar, actions, pane }) page.Controls.Add(c);
			// The page is bound to the applet before SourceID is set and before the platform shows
			// it.
			page.Show(a);
			a.VContext.SourceID = "tpReviewApplInfo";
			// Showing must succeed before the tests inspect tabs or run rules.
			Assert.True(p.Show().IsSuccess);
			return (LicenseReviewViewerApplet)a;
		}

		/// <summary>Carries out the queued commands on the page, as it renders.</summary>
		static void Render(Platform p, Page page)
		{
			// Each queued command is applied in order. Tests that inspect p.Host.Commands, as at
			// 242, 307 and 334, do so before any Render.
			foreach (var c in p.Host.Commands) c.Apply(page);
			// Clearing stops commands from an earlier step from being applied again at the next
			// Render.
			p.Host.Commands.Clear();
		}

		/// <summary>
		/// This returns the IDs of invisible tabs in pane order, and tabOther is listed too if it
		/// is hidden. Tests that only care about the tabs in Tabs use Except on Tabs, as at 144,
		/// which ignores it.
		/// </summary>
		static string[] HiddenTabs(Page page) =>
			((TabPane)page.FindDecorated("tpReviewApplInfo", null)).Tabs.Where(t => !t.TabVisible).Select(t => t.ID).ToArray();

		/// <summary>
		/// The cast throws if the control found has another type. A control that is not found comes
		/// back as null.
		/// </summary>
		static T Find<T>(Page page, string id) where T : Control => (T)page.FindDecorated(id, null);

		/// <summary>Runs a rule as a button does, without showing the view it opens.</summary>
		static Result Call(VisualApplet a, string rule, params object[] args) =>
			VisualApplet.CallEventProc(new VisualContext(a.VContext.InstanceId, null, null, a.VContext.InstanceId, null, null, null), rule, args, false);

		/// <summary>The state of a grid bound to a component collection, as the page makes it.</summary>
		static GridState Bound(VisualApplet a, string key, string source, params string[] binds)
		{
			// Each bind string serves as all three column arguments, so the first cell of a row
			// holds the value of the first bind.
			var g = new Grid();
			foreach (var b in binds) g.Columns.Add(new GridColumn(b, b, b));
			// The source is a path from the applet's component list, such as
			// "Review.ReviewDetails".
			var gs = new GridState(key, g, source, a.CompList);
			// The rows are filled here, before the applet ever sees the grid.
			gs.Refresh(false);
			// The keys the tests pass follow "v" + tab ID + "_" + grid ID, for example
			// "vtpgApplViewer8_gridLicenseDetails". The log grid uses its ClientID instead.
			a.VContext.ControlValues[key] = gs;
			return gs;
		}

		static object[] Keys(GridState gs) => gs.Rows.Select(r => r.Key).ToArray();

		/// <summary>Starts the log grid in the log tab's container as the page does.</summary>
		static LicenseReviewLogGridApplet Log(Platform p, VisualApplet viewer, object key, out Grid grid)
		{
			VisualApplet a;
			// The log grid is created with the viewer as its parent. The test at 494 shows that it
			// takes its rights from that parent.
			Assert.True(p.Host.Create(typeof(LicenseReviewLogGridApplet).FullName, viewer, null, out a).IsSuccess);
			// The nesting is container uccLog, then user control vuccLog, then grid gEventLog. The
			// grid is handed back so tests can read its CanAdd, CanEdit and CanDelete.
			var ucc = new UserControlContainer { ID = "uccLog" };
			var uc = new UserControl { ID = "vuccLog" };
			uc.Controls.Add(grid = new Grid { ID = "gEventLog" });
			ucc.Controls.Add(uc);
			var page = new Page();
			page.Controls.Add(ucc);
			page.Show(a);
			// InitViewEx receives the review key and the container before the initial load, which
			// then loads that review's log.
			Assert.True(((ContainedVisualApplet)a).InitViewEx(key, ucc).IsSuccess);
			Assert.True(a.CallInitialLoad().IsSuccess);
			return (LicenseReviewLogGridApplet)a;
		}

		static ExternalApplet Opened(Platform p, VisualApplet a, string rule)
		{
			Assert.True(p.Rule(a, rule).IsSuccess);
			// The rule may open nothing, as for review 703 without an asset, and then this is
			// null.
			var ext = p.Top as ExternalApplet;
			// Cancelling returns to the viewer, so the next rule run by the test at 415 starts
			// from it. The closed applet is still returned so its moniker and arguments can be
			// checked.
			ext?.Cancel();
			return ext;
		}

		// ---- 1. view a review ----

		[Fact]
		public void ViewShowsTheReviewWithTheTabsAndActionsItsRightsAllow()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			Assert.Equal("FS-HLTH", v.CompList.GetById<IReview>("Review").ReviewType.Code);
			// The access path is built from the review's type, FS-HLTH under Food Service. Rights
			// for tabs and actions are looked up below it.
			Assert.Equal("CDR/Business License/Application Types/Food Service/Review/FS-HLTH/View Review/", v.BaseAccessPath);
			Assert.Equal(v.VContext.InstanceId, Find<TabPage>(page, "tabPage7").AppletId);
			Assert.Null(Find<TabPage>(page, "tabOther").AppletId);
			// Visibility is only set once the queued commands are applied.
			Render(p, page);
			// At the Inspections milestone the site tab and its fields are hidden; no asset licence hides the asset.
			Assert.Equal(new[] { "tabPage3", "tabPageHidden" }, HiddenTabs(page));
			Assert.False(Find<EditBox>(page, "ebAddress").Visible || Find<EditBox>(page, "ebApplLocation").Visible || Find<EditBox>(page, "ebAsset").Visible);
			Assert.True(Find<MenuCommand>(page, "mcPlanRecordResults").Visible);
		}

		[Theory]
		[InlineData("EMP01", 705, "tabPageHidden")] // no right for the review type: the no-access tab
		[InlineData("EMP03", 702, "tpgApplViewer8")] // the review type's rights, and for the status only licence details
		public void ViewShowsOnlyTheTabsBothTypeAndStatusRightsAllow(string employee, int key, string shown)
		{
			var p = new Platform(employee);
			LicenseReviewViewer page;
			var v = Viewer(p, out page, key);
			Render(p, page);
			// Except leaves exactly the visible tabs: only the no-access tab for EMP01 on 705, and
			// only the licence details tab for EMP03 on 702.
			Assert.Equal(new[] { shown }, Tabs.Select(t => t[0]).Except(HiddenTabs(page)));
			// The pane's value names the no-access tab only when that tab is the one left.
			// Otherwise it stays null.
			Assert.Equal(shown == "tabPageHidden" ? shown : null, v.VContext.ControlValues["tpReviewApplInfo"]);
			Assert.Equal(shown != "tabPageHidden", Find<Button>(page, "btReports").Enabled);
			Assert.False(Find<MenuCommand>(page, "mcPlanRecordResults").Visible);
		}

		// ---- 2. the tabs ----

		[Fact]
		public void EachTabFillsWithItsContentAndAppliesItsAreaRights()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			// The log tab has no method: InitialLoad fills it.
			var filled = Tabs.Where(t => t[0] != "tabPage7").ToList();
			foreach (var t in filled)
				Assert.True(p.Rule(v, t[1], t[0]).IsSuccess, t[1]);
			// The content is keyed by pane ID and tab ID, for example "tpReviewApplInfo|tabPage2".
			Assert.Equal(filled.Select(t => "~/BusinessLicense/" + t[2] + ".ascx"), filled.Select(t => p.Host.Top.Contents["tpReviewApplInfo|" + t[0]]));
			foreach (var g in new[] { "gridLicenseDetails", "gridReviewDetails" })
				Assert.True(Find<Grid>(page, g).CanView && Find<Grid>(page, g).CanAdd && Find<Grid>(page, g).CanDelete, g);
			// The attachments control gets its rights as client attributes rather than as
			// properties.
			Assert.Equal(new object[] { true, true, true }, new[] { "CanView", "CanAdd", "CanDelete" }.Select(a => Find<AttachmentsCtl>(page, "AttachmentsCtl1").ClientAttributes[a]));
			Render(p, page);
			Assert.True(Find<Button>(page, "recordResultsLink").Visible);
			// The milestone hides the DBA name on the info tab, nothing else.
			Assert.Equal(new[] { "ebDBAName" }, Tabs[1].Skip(3).Where(id => !Find<EditBox>(page, id).Visible));
		}

		[Fact]
		public void ATabTheUserMayOnlyViewGetsNoAddOrDelete()
		{
			var p = new Platform("EMP03");
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 702);
			// EMP03 may only view the licence details area of review 702, so the grid gets view
			// without add or delete.
			Assert.True(p.Rule(v, "Rule_swpLicenseDetails", "tpgApplViewer8").IsSuccess);
			var grid = Find<Grid>(page, "gridLicenseDetails");
			Assert.Equal(new[] { true, false, false }, new[] { grid.CanView, grid.CanAdd, grid.CanDelete });
			Assert.True(p.Rule(v, "Rule_swHistory", "tabHistory").IsSuccess);
			Render(p, page);
			// The history tab's record results link is hidden for this user, while the test at 167
			// shows it visible for the default user.
			Assert.False(Find<Button>(page, "recordResultsLink").Visible);
		}

		// ---- 3. next and previous ----

		[Fact]
		public void NextAndPreviousLoadTheNeighbourAndApplyItsRightsAgain()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 703);
			Grid grid;
			// The log grid is started for 703 so the test can check that moving to a neighbour
			// carries the log along, as at 200 and 206.
			var log = Log(p, v, 703, out grid);
			Render(p, page);
			Assert.Equal(new[] { "tabPageHidden" }, HiddenTabs(page));
			// The arguments are the key to move to and false.
			Assert.True(p.Rule(v, "InfoNextButtonClicked", 702, false).IsSuccess);
			Assert.Equal(702, v.CompList.GetById<IReview>("Review").ReviewKey);
			Assert.Equal(702, log.CompList.GetById<IReview>("Review").ReviewKey);
			Render(p, page);
			Assert.Equal(new[] { "tabPage3", "tabPageHidden" }, HiddenTabs(page));
			Assert.False(Find<EditBox>(page, "ebDBAName").Visible);
			Assert.True(p.Rule(v, "InfoPreviousButtonClicked", 705, false).IsSuccess);
			Assert.Equal("CDR/Business License/Application Types/Liquor/Review/LQ-BG/View Review/", v.BaseAccessPath);
			// Review 705 is of the Liquor type, for which the default user has no rights, so the
			// log grid loses add, edit and delete.
			Assert.False(grid.CanAdd || grid.CanEdit || grid.CanDelete);
			Render(p, page);
			Assert.Equal(new[] { "tabPageHidden" }, Tabs.Select(t => t[0]).Except(HiddenTabs(page)));
		}

		[Fact]
		public void SteppingBackFromAHiddenSiteShowsTheNextMilestonesFieldsAndTheLicenceButtonAgain()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			// The route runs 706, then 705, then 704. The middle step is the no-access review,
			// which disables btReports, and 704 restores the site tab and its fields.
			var v = Viewer(p, out page, 706);
			Render(p, page);
			Assert.Contains("tabPage3", HiddenTabs(page));
			Assert.True(p.Rule(v, "InfoPreviousButtonClicked", 705, false).IsSuccess);
			Render(p, page);
			Assert.False(Find<Button>(page, "btReports").Enabled);
			Assert.True(p.Rule(v, "InfoPreviousButtonClicked", 704, false).IsSuccess);
			Render(p, page);
			Assert.True(Find<Button>(page, "btReports").Enabled);
			Assert.DoesNotContain("tabPage3", HiddenTabs(page));
			Assert.True(new[] { "ebAddress", "ebApplLocation", "ebDBAName" }.All(id => Find<EditBox>(page, id).Visible));
		}

		// ---- 4. edit and save ----

		[Fact]
		public void EditThenSaveStoresTheReview()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			Assert.True(p.Rule(v, "InfoEditButtonClicked", "btEdit").IsSuccess);
			// The state value reads true only after a successful edit. The test at 254 shows it
			// stays null when rights are lacking.
			Assert.Equal(true, v.GetStateValue("EditMode"));
			// This posts the value for the control ID and names the component property it binds
			// to.
			p.Post(v, "vtabPage1_ebComments", "Sink cleared.", "Review.Comments");
			Assert.True(p.Rule(v, "UpdateRule").IsSuccess);
			Assert.Equal("Sink cleared.", p.Row("Review", 701)["Comments"]);
			// No Render has run since the viewer opened, so this success command is still queued
			// and must be the only one.
			Assert.Single(p.Host.Commands.OfType<CmdUpdateRecordSuccess>());
		}

		[Theory]
		[InlineData("EMP01", 705)]
		[InlineData("EMP03", 702)]
		public void EditNeedsTheUpdateRightsOfTheTypeAndTheStatus(string employee, int key)
		{
			var p = new Platform(employee);
			LicenseReviewViewer page;
			var v = Viewer(p, out page, key);
			Assert.True(p.Rule(v, "InfoEditButtonClicked", "btEdit").IsSuccess);
			Assert.Null(v.GetStateValue("EditMode"));
			// Edit needs update rights for both the review type and the status, and lacking either
			// gives the same message.
			Assert.Contains("You do not have access to edit this review.", p.Messages);
		}

		// ---- 5. licence details ----

		[Fact]
		public void LicenceDetailsAddOnceFromThePickerAndEditRefreshes()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			var gs = Bound(v, "vtpgApplViewer8_gridLicenseDetails", "Review.LicenseApplication.LicenseDetails", "LicenseDetailType.Description");
			// Type 1202 is added before 1201, and each pass opens the picker afresh and returns
			// one type.
			foreach (var type in new[] { 1202, 1201 })
			{
				Assert.True(p.Rule(v, "OnAddDetail").IsSuccess);
				var ext = (ExternalApplet)p.Top;
				Assert.Equal("Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet", ext.ExternalMoniker);
				// The picker gets 101 and true as its arguments.
				Assert.Equal(new object[] { 101, true }, ext.Arguments);
				Assert.True(ext.Return("Welririx.CDR.BusinessLicense", "Detail", type).IsSuccess);
			}
			var added = Store.Current.Table("LicenseDetail").Rows.Where(r => Store.Same(r["LicenseApplication"], 401)).Select(r => r["LicenseDetailType"]).ToArray();
			// The stored order is 1201 then 1202, which is the reverse of the adding order.
			Assert.Equal(new object[] { 1201, 1202 }, added);
			Assert.Equal(new object[] { "Seating", "Outdoor patio" }, gs.Rows.Select(r => r.Cells[0].Value));
			// The rows are emptied so that the count of 2 at 284 can only come from the refresh
			// after the editor returns.
			gs.Rows.Clear();
			Assert.True(p.Rule(v, "OnEditDetail").IsSuccess);
			var editor = (ExternalApplet)p.Top;
			Assert.Equal("Welririx.CDR.BusinessLicense.LicenseDetailApplet", editor.ExternalMoniker);
			// The editor receives the very LicenseApplication object the review holds, not a copy
			// loaded again.
			Assert.Same(v.CompList.GetById<IReview>("Review").LicenseApplication, editor.Arguments[0]);
			Assert.True(editor.Return().IsSuccess);
			Assert.Equal(2, gs.Rows.Count);
		}

		/// <summary>Each marked licence detail of BL-1001 (Seating, Outdoor patio) goes only with its own delete right; EMP04, granted here, may delete Seating alone.</summary>
		[Theory]
		[InlineData(Moniker, "EMP01", new int[0], "license")]
		[InlineData(Moniker, "EMP03", new[] { 1301, 1303 }, "license")]
		[InlineData(Moniker, "EMP04", new[] { 1303 }, "license")]
		[InlineData("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", "EMP04", new[] { 1303 }, "application")]
		public void LicenceDetailRowsAreDeletedOnlyWithTheirOwnDeleteRight(string moniker, string employee, int[] left, string kind)
		{
			var p = new Platform(employee);
			var grants = Store.Current.Table("AccessGrant").Rows;
			// These three grants give EMP04 the Food Service review area, the Seating licence
			// detail and the status codes, but not Outdoor patio.
			grants.Add(new Dictionary<string, object> { ["GrantKey"] = 2031, ["EmployeeID"] = "EMP04", ["Path"] = "CDR/Business License/Application Types/Food Service/Review" });
			grants.Add(new Dictionary<string, object> { ["GrantKey"] = 2032, ["EmployeeID"] = "EMP04", ["Path"] = "CDR/Business License/Application Types/Food Service/License Details/Seating" });
			grants.Add(new Dictionary<string, object> { ["GrantKey"] = 2033, ["EmployeeID"] = "EMP04", ["Path"] = "CDR/Business License/Status Codes" });
			// This adds a second detail of type 1202 to application 401, so 1301 and 1303 are both
			// candidates for deletion.
			Store.Current.Table("LicenseDetail").Rows.Add(new Dictionary<string, object> { ["LicenseDetailKey"] = 1303, ["LicenseApplication"] = 401, ["LicenseDetailType"] = 1202 });
			VisualApplet a;
			Assert.True(p.Host.Start(moniker, null, null, new object[] { 702 }, out a).IsSuccess);
			var gs = Bound(a, "vtpgApplViewer8_gridLicenseDetails", "Review.LicenseApplication.LicenseDetails", "LicenseDetailKey");
			// Both rows are marked, and whichever the user may not delete must survive in the
			// store and in the grid.
			gs.DeletedKeys.AddRange(new[] { 1301, 1303 });
			a.CallDeleteGridRows(gs, "Review");
			Assert.Equal(left, Store.Current.Table("LicenseDetail").Rows.Where(r => Store.Same(r["LicenseApplication"], 401)).Select(r => (int)r["LicenseDetailKey"]));
			// One message is expected for each surviving row. Key 1301 names Seating, and any
			// other key names Outdoor patio. The wording ends in "license" from the viewer and
			// "application" from the record result applet.
			Assert.Equal(left.Select(k => "User does not have access to delete " + (k == 1301 ? "Seating " : "Outdoor patio ") + kind + " details."),
				p.Host.Commands.OfType<CmdSetValidationMsg>().Select(m => m.Message));
			Assert.Equal(left.Cast<object>(), Keys(gs));
		}

		// ---- 6. review details ----

		/// <summary>Opens the review detail types popup and shows it with its grid.</summary>
		static GridState DetailTypes(Platform p, VisualApplet popup)
		{
			// The grid is keyed by the type key and shows the class name.
			var gs = new GridState("ReviewDetailTypeGrid", "ReviewDetailType.ReviewDetailTypeKey", "ReviewDetailType.ClassName");
			// It is registered before Show so the popup fills it while being shown.
			popup.VContext.ControlValues[gs.ID] = gs;
			Assert.True(p.Show().IsSuccess);
			return gs;
		}

		[Fact]
		public void ReviewDetailAddedFromTheDetailTypesPopup()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			var details = Bound(v, "vtabReviewDetails_gridReviewDetails", "Review.ReviewDetails", "ReviewDetailType.Description");
			Assert.True(Call(v, "OnAddReviewDetail").IsSuccess);
			var popup = (LicenseReviewDetailsPopupApplet)p.Top;
			var types = DetailTypes(p, popup);
			Assert.Equal(new object[] { 901, 902 }, Keys(types));
			// The select button is disabled until a row is selected, and the test at 337 shows it
			// enabled afterwards.
			Assert.True(p.Host.Commands.OfType<CmdSetInternalButtonDisabled>().Last().Disabled);
			// The key is given as the string "902", while the store holds 902, and the row at 340
			// is still matched through Store.Same.
			types.Select(new object[] { "902" });
			Assert.True(p.Rule(popup, "OnRowSelected").IsSuccess);
			Assert.False(p.Host.Commands.OfType<CmdSetInternalButtonDisabled>().Last().Disabled);
			// Confirming adds the detail and closes the popup, which leaves the viewer on top.
			Assert.True(p.Rule(popup, "OnGridSelected").IsSuccess);
			Assert.Same(v, p.Top);
			Assert.Single(Store.Current.Table("ReviewDetail").Rows, r => Store.Same(r["Review"], 701) && Store.Same(r["ReviewDetailType"], 902));
			Assert.Equal(new object[] { "Kitchen checklist", "Seating count" }, details.Rows.Select(r => r.Cells[0].Value));
		}

		[Theory]
		[InlineData(true, new[] { 903 })]
		[InlineData(false, new[] { 904, 903 })]
		public void DetailTypesPopupListsTheLicenceTypesDetailsTheUserMayAdd(bool restrict, int[] expected)
		{
			var p = new Platform();
			VisualApplet popup;
			// Passing true after licence type 205 narrows the list to 903. Without it, 904 and 903
			// are listed.
			Assert.True(p.Host.Start(typeof(LicenseReviewDetailsPopupApplet).FullName, null, null, restrict ? new object[] { 205, true } : new object[] { 205 }, out popup).IsSuccess);
			Assert.Equal(expected.Cast<object>(), Keys(DetailTypes(p, popup)));
		}

		// ---- 7. record results ----

		[Theory]
		[InlineData("701", null, null)]
		[InlineData(701, true, null)]
		[InlineData("701", false, true)]
		public void RecordResultsOpensForThisReviewWithTheViewersFlags(object key, object zoom, object endorsement)
		{
			var p = new Platform();
			LicenseReviewViewer page;
			// Null flags are dropped, so each case passes one to three start arguments. The key
			// loads review 701 whether it is given as a string or an int.
			var v = Viewer(p, out page, new[] { key, zoom, endorsement }.Where(a => a != null).ToArray());
			Assert.Equal(701, v.CompList.GetById<IReview>("Review").ReviewKey);
			Assert.True(Call(v, "OnPlanRecordResults").IsSuccess);
			var rr = (LicenseReviewRecordResultApplet)p.Top;
			Assert.Equal(701, rr.CompList.GetById<IReview>("Review").ReviewKey);
			// A missing zoom flag arrives as false, while a missing endorsement flag stays null at
			// 371.
			Assert.Equal(zoom ?? false, rr.GetStateValue("IsZoomView"));
			Assert.Equal(endorsement, rr.GetStateValue("IsEndorsement"));
		}

		[Fact]
		public void ReturnFromRecordResultsReloadsTheReviewAndItsHistory()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			var history = Bound(v, "vtabHistory_historyGrid", "Review.LicenseApplication.Reviews", "ReviewResult.Code");
			Assert.True(Call(v, "OnPlanRecordResults").IsSuccess);
			// The stored result is changed while the record results screen is open, so the reload
			// on close can be seen.
			p.Row("Review", 701)["ReviewResult"] = "PASS";
			// Closing with true hands true back to the viewer, which then reloads the review and
			// its history grid.
			Assert.True(p.Top.CloseView(true, new object[] { true }).IsSuccess);
			Assert.Equal("PASS", v.CompList.GetById<IReview>("Review").ReviewResult.Code);
			Assert.Equal("PASS", history.Rows.Single(r => Equals(r.Key, 701)).Cells[0].Value);
			p.Row("Review", 707)["ReviewResult"] = "FAIL";
			// Run directly with false, the callback leaves row 707 showing a single space rather
			// than the stored FAIL.
			Assert.True(p.Rule(v, "OnRecordResultCallback", false).IsSuccess);
			Assert.Equal(" ", history.Rows.Single(r => Equals(r.Key, 707)).Cells[0].Value);
		}

		[Theory]
		[InlineData(new int[0], null)]
		[InlineData(new[] { 707 }, typeof(LicenseReviewRecordResultApplet))]
		[InlineData(new[] { 701, 707 }, typeof(LicenseReviewRecordResultGroupApplet))]
		public void RecordResultFromTheHistoryOpensTheScreenForTheSelectedReviews(int[] selected, System.Type screen)
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			var history = Bound(v, "vtabHistory_historyGrid", "Review.LicenseApplication.Reviews", "ReviewKey");
			// With no rows selected the viewer stays on top and shows a message. One review opens
			// the single screen, and two open the group screen.
			history.Select(selected.Cast<object>());
			Assert.True(Call(v, "OnRecordResult").IsSuccess);
			Assert.Equal(screen ?? v.GetType(), p.Top.GetType());
			Assert.Equal(screen == null ? new[] { "Select one or more reviews first." } : new string[0], p.Messages);
		}

		// ---- 8. other viewers ----

		[Fact]
		public void AddressLicenceAndAssetViewersOpenWithTheirKeys()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			var opened = new[] { "OnAddressInfoViewer", "OnLicenseViewer", "OnAssetInfoViewer" }.Select(r => Opened(p, v, r)).ToArray();
			Assert.Equal(new[] { "Welririx.Property.AddressViewerApplet", "Welririx.CDR.BusinessLicense.LicApplicationViewerApplet", "Welririx.AssetManagement.AssetInfoViewerApplet" },
				opened.Select(e => e.ExternalMoniker));
			// The address viewer gets 501 and true, the licence viewer the application key 401,
			// and the asset viewer the asset key 601.
			Assert.Equal(new object[] { 501, true }, opened[0].Arguments);
			Assert.Equal(new object[] { 401 }, opened[1].Arguments);
			Assert.Equal(new object[] { 601 }, opened[2].Arguments);
		}

		[Theory]
		[InlineData(704, "Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet")]
		[InlineData(703, null)]
		public void AssetViewerIsTheRoadwayOneForALinearAssetAndNoneWithoutAsset(int key, string moniker)
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, key);
			var ext = Opened(p, v, "OnAssetInfoViewer");
			Assert.Equal(moniker, ext?.ExternalMoniker);
			// The roadway viewer's arguments follow the asset key 602 with two numbers and true.
			if (ext != null) Assert.Equal(new object[] { 602, 120d, 340d, true }, ext.Arguments);
		}

		// ---- 9. the review's log ----

		[Fact]
		public void LogEntriesAreAddedChangedAndDeletedInTheLogTab()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			Grid grid;
			var log = Log(p, v, 701, out grid);
			Assert.True(grid.CanAdd && grid.CanEdit && grid.CanDelete);
			// The grid is registered under the grid's ClientID, which is where the log applet
			// looks for it.
			var gs = Bound(log, grid.ClientID, "Review.Logs", "LogType");
			Assert.True(p.Rule(log, "OnLogAdd").IsSuccess);
			Assert.Equal("~/BusinessLicense/LicenseReviewLogGridUpdate.aspx", p.Host.Top.Url);
			p.Post(log, "ebLogType", "Report", "Log.LogType");
			p.Post(log, "ebLogFromDate", "2026-12-13 08:00", "Log.LogFromDate");
			// Saving stores the entry and returns to the viewer.
			Assert.True(p.Rule(log, "OnClickSaveEventLog").IsSuccess);
			Assert.Same(v, p.Top);
			var added = Store.Current.Table("Log").Rows.Last();
			// The new entry is linked to both the review and its licence application 401.
			Assert.Equal(new object[] { 701, 401, "Report" }, new[] { added["Review"], added["LicenseApplication"], added["LogType"] });
			// Changing loads entry 1401, with its stored type Travel, into the applet's "Log"
			// component.
			Assert.True(p.Rule(log, "OnLogChange", 1401).IsSuccess);
			Assert.Equal("Travel", ((Log)log.CompList.GetByID("Log")).LogType);
			p.Post(log, "ebLogType", "Travel back", "Log.LogType");
			Assert.True(p.Rule(log, "OnClickSaveEventLog").IsSuccess);
			Assert.Equal("Travel back", p.Row("Log", 1401)["LogType"]);
			gs.DeletedKeys.Add(1401);
			Assert.True(p.Rule(log, "OnLogDelete").IsSuccess);
			Assert.Null(p.Row("Log", 1401));
			// After 1401 is deleted, the two remaining entries are left in the grid.
			Assert.Equal(new object[] { "On site", "Report" }, gs.Rows.Select(r => r.Cells[0].Value));
		}

		[Fact]
		public void LogRefusesBadEntriesAndOnlyDeletesOneMarkedRow()
		{
			var p = new Platform();
			LicenseReviewViewer page;
			var v = Viewer(p, out page, 701);
			Grid grid;
			var log = Log(p, v, 701, out grid);
			var gs = Bound(log, grid.ClientID, "Review.Logs", "LogType");
			int logs = Store.Current.Table("Log").Rows.Count;
			Assert.True(p.Rule(log, "OnLogAdd").IsSuccess);
			p.Post(log, "ebLogFromDate", "2026-12-13 10:00", "Log.LogFromDate");
			p.Post(log, "ebLogToDate", "2026-12-13 09:00", "Log.LogToDate");
			// A from date later than the to date makes the save fail, and the update view stays
			// open.
			Assert.False(p.Rule(log, "OnClickSaveEventLog").IsSuccess);
			Assert.Same(log, p.Top);
			Assert.True(p.Rule(log, "OnCloseLogGrid").IsSuccess);
			Assert.Same(v, p.Top);
			// Two rows are marked, and the delete removes neither of them, so the table keeps its
			// count.
			gs.DeletedKeys.AddRange(new[] { 1401, 1402 });
			Assert.True(p.Rule(log, "OnLogDelete").IsSuccess);
			Assert.Equal(logs, Store.Current.Table("Log").Rows.Count);
			// Opened on its own by key, it loads that review's log.
			VisualApplet alone;
			// Started alone with key 704, the log grid loads that review's single entry, 1403.
			Assert.True(p.Host.Start(typeof(LicenseReviewLogGridApplet).FullName, v, null, new object[] { 704 }, out alone).IsSuccess);
			Assert.Equal(new[] { 1403 }, alone.CompList.GetById<IReview>("Review").Logs.Select(l => l.LogKey));
			// Without the parent's rights for the review type, the grid allows nothing.
			var denied = Viewer(p, out page, 705);
			log = Log(p, denied, 705, out grid);
			Assert.False(grid.CanAdd || grid.CanEdit || grid.CanDelete);
		}

		// ---- 10. a review detail's log ----

		[Fact]
		public void DetailLogShowsTheDetailAndItsHistory()
		{
			var p = new Platform();
			var a = p.Start<LicenseReviewDetailLogApplet>(1001);
			Assert.Equal("~/BusinessLicense/LicenseReviewDetailLog.aspx", p.Host.Top.Url);
			// Detail 1001 loads with its type's description.
			Assert.Equal("Kitchen checklist", ((ReviewDetailType)((IReviewDetail)a.CompList.GetByID("ReviewDetail")).ReviewDetailType).Description);
			Assert.Equal(new object[] { 1051, 1052 }, Keys(Bound(a, "gDetailsLog", "ReviewDetailLog", "Description")));
			var bad = new Platform();
			// A key that is not numeric leaves nothing open and produces exactly one message.
			bad.Start<LicenseReviewDetailLogApplet>("x");
			Assert.Null(bad.Top);
			Assert.Single(bad.Messages);
		}
	}
}
