/*
 * Tests for the licence review search window and its pickers, run on a Platform test host. Each
 * test starts or creates an applet, posts control values and fires named rules. It then checks the
 * outcome, the keys in a grid, the messages, the applet on top and the stored Review rows. Helper
 * methods prepare shared states: a completed search with a selection, a page holding the delete
 * confirmation label, and a type picker whose grid and licence type column exist before it
 * initialises. The expected key lists assume reviews keyed 701 to 707 and review types keyed 201
 * to 207 on each fresh Platform.
 */
using System.Linq;
using Welririx.CDR.BusinessLicense;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Xunit;

namespace LicenseReview.Tests
{
	public class SearchTests
	{
		/// <summary>
		/// The only bound column when a test fills the result grid by hand, so each row array holds
		/// just a review key.
		/// </summary>
		const string GridBinds = "Review.ReviewKey";

		/// <summary>
		/// Keeps row order, so assertions on these arrays check order as well as membership.
		/// </summary>
		static object[] Keys(GridState gs) => gs.Rows.Select(r => r.Key).ToArray();

		/// <summary>A search with its result grid filled and the given reviews selected.</summary>
		static SearchLicenseReviewsApplet Searched(Platform p, out GridState gs, params object[] selected)
		{
			var s = p.Start<SearchLicenseReviewsApplet>();
			gs = Platform.SearchGrid(s);
			// Asserting here makes a failed search fail during setup rather than as a wrong key
			// list later.
			Assert.True(p.Rule(s, "PerformSearch").IsSuccess);
			// Selection follows the search, so the keys refer to rows the search has just filled.
			gs.Select(selected);
			return s;
		}

		// ---- 1. search reviews ----

		[Fact]
		public void SearchFindsUnassignedReviewsWithNoResult()
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			var gs = Platform.SearchGrid(s);
			p.Post(s, "vsearch_cbUnassignedOnly", true);
			p.Post(s, "vsearch_cbNoResultRecorded", true);
			Assert.True(p.Rule(s, "PerformSearch").IsSuccess);
			// Both filters together keep 705 and 707, the same set as the unassigned filter alone
			// in the theory below.
			Assert.Equal(new object[] { 705, 707 }, Keys(gs));
		}

		/// <summary>
		/// The rows show that criteria narrow each other: "LQ" with no result gives 704 and 705, a
		/// subset of the no-result set 701, 703, 704, 705, 707.
		/// </summary>
		[Theory]
		[InlineData("", false, false, new[] { 701, 702, 703, 704, 705, 706, 707 })]
		[InlineData("FS-H", false, false, new[] { 701, 707 })]
		[InlineData("", true, false, new[] { 705, 707 })]
		[InlineData("", false, true, new[] { 701, 703, 704, 705, 707 })]
		[InlineData("LQ", false, true, new[] { 704, 705 })]
		public void SearchJoinsCriteriaAndFilters(string type, bool unassigned, bool noResult, int[] expected)
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			var gs = Platform.SearchGrid(s);
			// The last argument is the bind path the typed value is posted under.
			p.Post(s, "vsearch_ebReviewType", type, "Review.ReviewType.Code");
			p.Post(s, "vsearch_cbUnassignedOnly", unassigned);
			p.Post(s, "vsearch_cbNoResultRecorded", noResult);
			Assert.True(p.Rule(s, "PerformSearch").IsSuccess);
			Assert.Equal(expected.Cast<object>(), Keys(gs));
		}

		[Theory]
		[InlineData(false, false)]
		[InlineData(true, true)]
		public void AssetPanelShowsOnlyWithThePurchasedLicence(bool purchased, bool shown)
		{
			var p = new Platform();
			// The purchase flag is set through a static call, so the finally block always resets
			// it to false.
			AccessUser.PurchaseServerLicenseForTest("Asset Management", purchased);
			try
			{
				var page = new Page();
				var asset = new Welririx.CDR.AssetControl { ID = "assetControl" };
				page.Controls.Add(asset);
				VisualApplet s;
				// Created through the host rather than Start so the page with the asset control
				// can be shown before the view initialises.
				Assert.True(p.Host.Create(typeof(SearchLicenseReviewsApplet).FullName, null, null, out s).IsSuccess);
				page.Show(s);
				Assert.True(s.CallInitView(new object[0]).IsSuccess);
				Assert.True(p.Show().IsSuccess);
				Assert.Equal(shown, asset.Visible);
			}
			finally { AccessUser.PurchaseServerLicenseForTest("Asset Management", false); }
		}

		// ---- 2. assign reviews ----

		[Fact]
		public void AssignGivesSelectedReviewsAnEmployeeAndDepartment()
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			// Passing rows to Grid makes them the selection, so reviews 705 and 707 both get
			// assigned.
			p.Grid(s, "vsearch_gTradeReviews", new[] { GridBinds }, new object[] { 705 }, new object[] { 707 });
			Assert.True(p.Rule(s, "OnReviewAssignTo").IsSuccess);
			var a = Assert.IsType<LicenseReviewAssignToApplet>(p.Top);
			p.Post(a, "cbAssignToEmp", true);
			p.Post(a, "ebAssignedTo", "EMP02", "Review.AssignedTo.EmployeeID");
			p.Post(a, "cbAssignToDepartment", true);
			p.Post(a, "ebAssignToDepartment", "FIRE", "Review.Department.DepartmentCode");
			// With both boxes checked, the save writes both fields, reports success and returns to
			// the search window.
			Assert.True(p.Rule(a, "OnAssignToSave").IsSuccess);
			Assert.Contains("Reviews assigned successfully", p.Messages);
			Assert.Same(s, p.Top);
			foreach (int key in new[] { 705, 707 })
			{
				var row = p.Row("Review", key);
				// IsAssigned is set to "Y" along with the employee and department.
				Assert.Equal(new object[] { "EMP02", "FIRE", "Y" }, new[] { row["AssignedTo"], row["Department"], row["IsAssigned"] });
			}
		}

		[Fact]
		public void AssignNeedsASelectionAndCancelOrNoChoiceChangesNothing()
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			// A grid with no rows selected makes the rule report the message and open nothing.
			p.Grid(s, "vsearch_gTradeReviews", new[] { GridBinds });
			Assert.True(p.Rule(s, "OnReviewAssignTo").IsSuccess);
			Assert.Equal(new[] { "Select a row from the grid." }, p.Messages);
			Assert.Same(s, p.Top);

			p.Grid(s, "vsearch_gTradeReviews", new[] { GridBinds }, new object[] { 705 });
			p.Rule(s, "OnReviewAssignTo");
			var a = p.Top;
			// Both boxes unchecked, so the typed employee is ignored and the save changes nothing.
			p.Post(a, "cbAssignToEmp", false);
			p.Post(a, "ebAssignedTo", "EMP02", "Review.AssignedTo.EmployeeID");
			p.Post(a, "cbAssignToDepartment", false);
			Assert.True(p.Rule(a, "OnAssignToSave").IsSuccess);
			// The assign window stays open after a save with no choice.
			Assert.Same(a, p.Top);
			Assert.True(p.Rule(a, "OnAssignToCancel").IsSuccess);
			Assert.Same(s, p.Top);
			// AssignedTo keeps its stored single space.
			Assert.Equal(" ", p.Row("Review", 705)["AssignedTo"]);
			// Only the earlier selection message is present, so the no-choice save reported
			// nothing.
			Assert.Single(p.Messages);
		}

		[Fact]
		public void AssignFromGisTakesTheReviewsItIsHanded()
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			// The GIS path hands over loaded Review objects in a list instead of reading the grid
			// selection.
			var list = new ComponentList();
			foreach (int key in new[] { 701, 704 })
			{
				var r = new Review { ReviewKey = key };
				r.LoadByKey();
				list.Add(r, "R" + key);
			}
			Assert.True(p.Rule(s, "OnReviewAssignToFromGIS", list).IsSuccess);
			var a = Assert.IsType<LicenseReviewAssignToApplet>(p.Top);
			p.Post(a, "cbAssignToEmp", false);
			p.Post(a, "cbAssignToDepartment", true);
			p.Post(a, "ebAssignToDepartment", "FIRE", "Review.Department.DepartmentCode");
			Assert.True(p.Rule(a, "OnAssignToSave").IsSuccess);
			// Only the department was chosen, so 701 keeps its employee EMP01.
			Assert.Equal(new object[] { "FIRE", "FIRE", "EMP01" }, new[] { p.Row("Review", 701)["Department"], p.Row("Review", 704)["Department"], p.Row("Review", 701)["AssignedTo"] });
		}

		// ---- 3. delete a review ----

		static Label ConfirmLabel(VisualApplet s)
		{
			// The label must be on a page shown with the applet for the rule to write the
			// confirmation text into it.
			var page = new Page();
			var lbl = new Label { ID = "lblTradeDeleteConfirm" };
			page.Controls.Add(lbl);
			page.Show(s);
			return lbl;
		}

		[Fact]
		public void DeleteConfirmedRemovesTheReviewAndSearchesAgain()
		{
			var p = new Platform();
			GridState gs;
			var s = Searched(p, out gs, 701);
			var lbl = ConfirmLabel(s);
			// Opens a modal confirmation, and its text has two leading spaces.
			Assert.True(p.Rule(s, "OnDeleteReview").IsSuccess);
			Assert.True(p.Host.Top.Modal);
			Assert.Equal("  Delete Review # 701?", lbl.Text);
			Assert.True(p.Rule(s, "OnDeleteConfirmOK").IsSuccess);
			Assert.Null(p.Row("Review", 701));
			// Deleting review 701 also removes ReviewProblem row 801.
			Assert.Null(p.Row("ReviewProblem", 801));
			Assert.Contains("Review #701 was deleted.", p.Messages);
			// The search runs again, so 701 leaves the grid.
			Assert.Equal(new object[] { 702, 703, 704, 705, 706, 707 }, Keys(gs));
			Assert.Same(s, p.Top);
			Assert.False(p.Host.Top.Modal);
		}

		[Fact]
		public void DeleteCancelledKeepsTheReviewAndTheSearch()
		{
			var p = new Platform();
			GridState gs;
			var s = Searched(p, out gs, 707);
			// The result is not checked here; the call only opens the confirmation.
			p.Rule(s, "OnDeleteReview");
			Assert.True(p.Rule(s, "OnDeleteConfirmCancel").IsSuccess);
			Assert.Same(s, p.Top);
			Assert.False(p.Host.Top.Modal);
			Assert.NotNull(p.Row("Review", 707));
			Assert.Empty(p.Messages);
		}

		[Theory]
		[InlineData(false, new int[0], "Select an entry in the grid first.")]
		[InlineData(true, new[] { 705, 707 }, "Select only one entry in the grid.")]
		[InlineData(true, new[] { 1 }, "There is no APLICKEY associated with the selected record")]
		public void DeleteNeedsOneRealReviewSelected(bool grid, int[] selected, string message)
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			// Without the grid flag no grid state exists at all, and the message matches the
			// empty-selection case.
			if (grid) p.Grid(s, "vsearch_gTradeReviews", new[] { GridBinds }, selected.Select(k => new object[] { k }).ToArray());
			Assert.True(p.Rule(s, "OnDeleteReview").IsSuccess);
			Assert.Equal(new[] { message }, p.Messages);
			// A single view means no confirmation was opened.
			Assert.Single(p.Host.Views);
		}

		// ---- 4. pick a review type code into the criteria ----

		static GridState TypeGrid(SearchApplet t, string id, string key, params string[] binds)
		{
			// The grid state is stored under its own ID, and that ID is stored under the key name,
			// so the applet can find the custom grid.
			var gs = new GridState(id, binds);
			t.VContext.ControlValues[id] = gs;
			t.VContext.ControlValues[key] = id;
			return gs;
		}

		[Fact]
		public void ReviewTypePopupWritesTheChosenCode()
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			p.Post(s, "vsearch_ebReviewType", "", "Review.ReviewType.Code");
			var gs = TypeGrid(s, "vcustom_gdSearch", SearchApplet.CustomGridName, "ReviewType.ReviewTypeKey", "ReviewType.Code", "ReviewType.Description");
			Assert.True(p.Rule(s, "ShowReviewAppTypePopup").IsSuccess);
			Assert.True(p.Host.Top.Custom);
			// All seven review types are listed, since the criterion is empty.
			Assert.Equal(7, gs.Rows.Count);
			// Type 205 has the code LQ-INSP, which the select writes back into the criteria box.
			gs.Select(new object[] { 205 });
			Assert.True(p.Rule(s, "OnSearchSelect").IsSuccess);
			Assert.Equal("LQ-INSP", s.VContext.ControlValues["vsearch_ebReviewType"]);
			Assert.False(p.Host.Top.Custom);
		}

		// ---- 5. the review type picker ----

		static Review Review(int key)
		{
			var r = new Review { ReviewKey = key };
			// Asserting the load makes a missing review fail here rather than inside the picker.
			Assert.True(r.LoadByKey().IsSuccess);
			return r;
		}

		/// <summary>Opens the picker as the search window does: its grid and licence type column are on the page before InitialLoad.</summary>
		static GridState OpenTypes(Platform p, out LicenseReviewTypePopupApplet t, out GridColumn gc, VisualApplet caller, EventDelegate back, params object[] args)
		{
			VisualApplet a;
			Assert.True(p.Host.Create(typeof(LicenseReviewTypePopupApplet).FullName, caller, back, out a).IsSuccess);
			t = (LicenseReviewTypePopupApplet)a;
			// The grid is registered before initialisation so InitialLoad fills it.
			var gs = Platform.SearchGrid(t, "vsearch_gReviewTypes", "ReviewType.ReviewTypeKey", "ReviewType.Code");
			var page = new Page();
			// The column starts hidden, so a later false HideAlways shows that initialisation
			// revealed it.
			page.Controls.Add(gc = new GridColumn { ID = "gcLicenseType", HideAlways = true });
			page.Show(t);
			Assert.True(t.CallInitView(args).IsSuccess);
			Assert.True(p.Show().IsSuccess);
			return gs;
		}

		/// <summary>
		/// Opens with no caller or callback and returns only the row keys.
		/// </summary>
		static object[] OpenTypes(Platform p, params object[] args)
		{
			LicenseReviewTypePopupApplet t;
			GridColumn gc;
			return Keys(OpenTypes(p, out t, out gc, null, null, args));
		}

		[Fact]
		public void TypePickerOpenedForAReviewOffersItsLicenceTypesAndHandsBackTheChoice()
		{
			var p = new Platform();
			var caller = p.Start<SearchLicenseReviewsApplet>();
			object[] back = null;
			LicenseReviewTypePopupApplet t;
			GridColumn gc;
			// These arguments open the picker for review 701.
			var gs = OpenTypes(p, out t, out gc, caller, v => { back = v; return Welririx.Core.Result.Success; }, true, Review(701), true, "", "");
			// Review 701 offers only types 201 and 202.
			Assert.Equal(new object[] { 201, 202 }, Keys(gs));
			// In this form the licence type column stays hidden.
			Assert.True(gc.HideAlways);
			gs.Select(new object[] { 202 });
			Assert.True(p.Rule(t, "OnSearchSelect").IsSuccess);
			// The callback gets the grid state first, and its selected row carries the chosen
			// code.
			Assert.Equal("FS-FIRE", ((GridState)back[0]).SelectedRows[0].Cells["ReviewType.Code"].Value);
			// Selecting closes the picker and puts the caller back on top.
			Assert.Same(caller, p.Top);
		}

		/// <summary>
		/// Each entry holds the arguments passed to CallInitView, the keys the grid should hold,
		/// and whether the licence type column shows. With no arguments the grid stays empty. A
		/// leading true with 0 lists the same types as true alone.
		/// </summary>
		public static readonly object[][] Forms =
		{
			new object[] { new object[0], new int[0], true },
			new object[] { new object[] { true }, new[] { 201, 202, 205, 206, 207 }, true },
			new object[] { new object[] { true, new DBOperativeCollection { new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewType.Code", ComparisonOperator.Like, "LQ") } }, new[] { 205, 206, 207 }, true },
			new object[] { new object[] { true, 102 }, new[] { 205, 206, 207 }, false },
			new object[] { new object[] { true, 102, 302 }, new[] { 207 }, false },
			new object[] { new object[] { true, 101, "true" }, new[] { 201, 202, 203 }, false },
			new object[] { new object[] { true, 101, true }, new[] { 201, 202 }, false },
			new object[] { new object[] { true, 101, "ACTIVE", true }, new[] { 201, 202 }, false },
			new object[] { new object[] { true, 1, "ACTIVE", true, true }, new[] { 201, 202, 203, 205, 206 }, true },
			new object[] { new object[] { true, 1, false, true }, new int[0], true },
			new object[] { new object[] { true, 0 }, new[] { 201, 202, 205, 206, 207 }, true },
		};

		[Theory]
		[MemberData(nameof(Forms))]
		public void EveryTypePickerFormOpensAndFilters(object[] args, int[] expected, bool licenceTypeShown)
		{
			var p = new Platform();
			LicenseReviewTypePopupApplet t;
			GridColumn gc;
			var gs = OpenTypes(p, out t, out gc, null, null, args);
			Assert.Same(t, p.Top);
			Assert.Equal(expected.Cast<object>(), Keys(gs));
			// Shown means the column no longer has HideAlways set.
			Assert.Equal(licenceTypeShown, !gc.HideAlways);
		}

		/// <summary>
		/// Without the filter, type 204 also appears, so 204 is not in effect today.
		/// </summary>
		[Theory]
		[InlineData(true, new[] { 201, 202, 205, 206, 207 })]
		[InlineData(false, new[] { 201, 202, 204, 205, 206, 207 })]
		public void TypePickerEffectiveOnlyKeepsTypesInEffectToday(bool effectiveOnly, int[] expected)
		{
			var p = new Platform();
			LicenseReviewTypePopupApplet t;
			GridColumn gc;
			var gs = OpenTypes(p, out t, out gc, null, null);
			p.Post(t, "vsearch_ckEffectiveOnly", effectiveOnly);
			Assert.True(p.Rule(t, "OnSearch").IsSuccess);
			Assert.Equal(expected.Cast<object>(), Keys(gs));
		}

		[Theory]
		[InlineData("vsearch_ebDescription", "ReviewType.Description", "Zon", 207)]
		[InlineData("vsearch_ebCode", "ReviewType.Code", "FS-F", 202)]
		public void TypePickerSearchesByTheCriterionTyped(string box, string bind, string text, int expected)
		{
			var p = new Platform();
			LicenseReviewTypePopupApplet t;
			GridColumn gc;
			var gs = OpenTypes(p, out t, out gc, null, null);
			p.Post(t, box, text, bind);
			Assert.True(p.Rule(t, "OnSearch").IsSuccess);
			Assert.Equal(new object[] { expected }, Keys(gs));
		}

		[Fact]
		public void TypePickerRestrictedDropsTypesTheUserMayNotCreate()
		{
			// The platform runs as user EMP02.
			var p = new Platform("EMP02");
			// With the third argument true the list empties for EMP02, while false keeps 201 and
			// 202.
			Assert.Equal(new object[] { 201, 202 }, OpenTypes(p, true, Review(701), false, "", ""));
			Assert.Empty(OpenTypes(p, true, Review(701), true, "", ""));
			Assert.Empty(OpenTypes(p, true, 101, "ACTIVE", true));
		}

		// ---- 6. pick a licence ----

		[Fact]
		public void LicencePickerWritesTheReturnedKeyIntoItsControl()
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			var gs = Platform.SearchGrid(s);
			p.Post(s, "vsearch_ebLicenseNumber", "", "Review.LicenseApplication.LicenseNumber");
			// SourceID names the control that opened the picker, and the returned licence number
			// is written into it.
			s.VContext.SourceID = "vsearch_ebLicenseNumber";
			Assert.True(p.Rule(s, "LicensesPopup").IsSuccess);
			// The licence picker is an external applet, known only by its moniker.
			var ext = Assert.IsType<ExternalApplet>(p.Top);
			Assert.Equal("Welririx.CDR.BusinessLicense.LicensesPopupApplet", ext.ExternalMoniker);
			var pick = p.Grid(ext, "gLicenses", new[] { "LicenseApplication.LicenseNumber" }, new object[] { "BL-2001" });
			// Return hands back the picker grid with BL-2001 chosen.
			Assert.True(p.Rule(ext, "Return", pick).IsSuccess);
			Assert.Same(s, p.Top);
			Assert.Equal("BL-2001", s.VContext.ControlValues["vsearch_ebLicenseNumber"]);
			p.Rule(s, "PerformSearch");
			// The written licence number then works as a search criterion, matching reviews 704
			// and 705.
			Assert.Equal(new object[] { 704, 705 }, Keys(gs));
		}
	}
}
