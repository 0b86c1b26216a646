/*
 * Tests the record-result screens over the sample store: the applet for one review, the group
 * applet for several, the record-result search that opens either of them, and the review to-do
 * list. The local Rule and Single attach the record-result page with its tab pane before
 * Platform.Show runs InitialLoad, so the first load of a single-review screen runs with that page.
 * Group and search applets run through Platform.Rule directly. External pickers and editors are
 * answered with Return on the ExternalApplet left on top. Each test checks the outcome through
 * Store.Current rows, grid keys, host commands and message boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Welririx.CDR.BusinessLicense;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace LicenseReview.Tests
{
	public class RecordResultTests
	{
		/// <summary>
		/// ResultBox is the result box in the results tab; Code is the bind that writes its posted
		/// value into the review's result code.
		/// </summary>
		const string ResultBox = "vtpgResults_ebReviewResult", Code = "Review.ReviewResult.Code";

		/// <summary>Runs a rule as Platform.Rule does; a record-result screen it opens first gets its page, as on the site.</summary>
		static Result Rule(Platform p, VisualApplet a, string rule, params object[] args)
		{
			string id = a.VContext.InstanceId;
			Result r = VisualApplet.CallEventProc(new VisualContext(id, null, a.VContext.SourceID, id, null, null, null), rule, args, false);
			// Join has to run before p.Show: Show runs InitialLoad only once per view, so a page
			// attached afterwards would miss that first load.
			Join(p);
			p.Show();
			return r;
		}

		/// <summary>The record-result page with its tab pane (the tabs' contents are user controls, which need the site).</summary>
		static void Join(Platform p)
		{
			// A page is added only when a record-result applet is on top with no page and its view
			// has not been shown. A screen returned to after a dialog keeps its page and state,
			// and any other applet on top is left alone.
			if (p.Top is LicenseReviewRecordResultApplet rr && rr.VContext.Page == null && !p.Host.Top.Shown)
			{
				var page = new LicenseReviewRecordResult();
				page.Controls.Add(new TabPane { ID = "tpResultInfo" });
				page.Show(rr);
			}
		}

		static LicenseReviewRecordResultApplet Single(Platform p, params object[] args)
		{
			VisualApplet a;
			Assert.True(p.Host.Start(typeof(LicenseReviewRecordResultApplet).FullName, null, null, args, out a).IsSuccess);
			Join(p);
			p.Show();
			return (LicenseReviewRecordResultApplet)a;
		}

		/// <summary>A problems grid as the page makes it from the markup, bound to the problems it shows.</summary>
		static GridState Problems(VisualApplet a, string id, string source)
		{
			var g = new Grid();
			g.Columns.Add(new GridColumn("ReviewProblemKey", "#", "ReviewProblemKey"));
			g.Columns.Add(new GridColumn("gcResolution", "Resolution", "Resolution.Code"));
			// The grid state binds its rows to the source path on the applet's components. Refresh
			// fills the rows now, and registering the state under its id lets the applet's rules
			// find the grid and its selection.
			var gs = new GridState(id, g, source, a.CompList);
			gs.Refresh(false);
			a.VContext.ControlValues[id] = gs;
			return gs;
		}

		static ExternalApplet External(Platform p, string moniker)
		{
			var e = Assert.IsType<ExternalApplet>(p.Top);
			Assert.Equal(moniker, e.ExternalMoniker);
			return e;
		}

		/// <summary>
		/// Keys gives the row keys in grid order, which the assertions compare in sequence.
		/// </summary>
		static object[] Keys(GridState gs) => gs.Rows.Select(r => r.Key).ToArray();
		static string Recorded(Platform p, int review) => (string)p.Row("Review", review)["ReviewResult"];
		static string Url(Platform p) => p.Host.Top?.Url;

		// ---- one review ----

		[Fact]
		public void RecordsTheResultOfOneReview()
		{
			var p = new Platform();
			var a = Single(p, 701);
			p.Post(a, ResultBox, "PASS", Code);
			Assert.True(Rule(p, a, "OnRecordResultSave").IsSuccess);
			Assert.Equal("PASS", Recorded(p, 701));
			// ResultBy is taken from the current user, EMP01 by default, because the test posts no
			// result-by value.
			Assert.Equal("EMP01", p.Row("Review", 701)["ResultBy"]);
			Assert.Contains("The review result was recorded.", p.Messages);
		}

		[Fact]
		public void RefusesACodeTheReviewTypeDoesNotHaveAndRecordsNoBlankCode()
		{
			var p = new Platform();
			var a = Single(p, 704, true, false);
			p.Post(a, ResultBox, "FAIL", Code);
			Rule(p, a, "OnRecordResultSave");
			// The code FAIL is expected to be refused on the result box for review 704.
			Assert.Contains(p.Host.Commands.OfType<CmdSetValidationMsg>(), m => m.ControlId == ResultBox && m.Message == "Invalid Review Result");
			p.Post(a, ResultBox, " ", Code);
			// Commands are cleared so that the checks below see only what the second save sends.
			p.Host.Commands.Clear();
			// A result of a single space, the same as an empty result in the store, is expected to
			// save with no validation and no message, and to leave the review at " ".
			Rule(p, a, "OnRecordResultSave");
			Assert.Empty(p.Host.Commands.OfType<CmdSetValidationMsg>());
			Assert.Empty(p.Messages);
			Assert.Equal(" ", Recorded(p, 704));
		}

		[Fact]
		public void APostponeCodeSchedulesTheReReviewGivenAndACancelLeavesIt()
		{
			var p = new Platform();
			var a = Single(p, 701);
			p.Post(a, ResultBox, "REREV", Code);
			Rule(p, a, "OnRecordResultSave");
			Assert.EndsWith("/LicenseReReview.aspx", Url(p));
			// Cancelling the re-review page returns to the record-result page without recording
			// the result.
			Rule(p, a, "OnCancelClick");
			Assert.EndsWith("/LicenseReviewRecordResult.aspx", Url(p));
			Assert.Equal(" ", Recorded(p, 701));

			Rule(p, a, "OnRecordResultSave");
			p.Post(a, "ebIssuedDate", "2026-12-20", "ReReview.IssuedDateTime");
			p.Post(a, "ebAssign", "EMP03", "ReReview.AssignedTo.EmployeeID");
			Assert.True(Rule(p, a, "OnReReviewOkay").IsSuccess);
			Assert.EndsWith("/LicenseReviewRecordResult.aspx", Url(p));
			Assert.Equal("REREV", Recorded(p, 701));
			// The follow-up is found as the only row with a key above 707. It is expected on
			// licence 401 with type 201 and type number 3, marked as assigned ("Y") to EMP03 on
			// the issued date.
			var next = Store.Current.Table("Review").Rows.Single(r => (int)r["ReviewKey"] > 707);
			Assert.Equal(new object[] { 401, 201, 3, "EMP03", "Y", new DateTime(2026, 12, 20) },
				new[] { next["LicenseApplication"], next["ReviewType"], next["ReviewTypeNumber"], next["AssignedTo"], next["IsAssigned"], next["IssuedDateTime"] });
		}

		[Fact]
		public void AResolveCodeAsksHowToResolveTheOpenProblemsOnlyWhenThereAreSome()
		{
			var p = new Platform();
			var a = Single(p, 701);
			p.Post(a, ResultBox, "RESOLVE", Code);
			Rule(p, a, "OnRecordResultSave");
			// RESOLVE on review 701 opens the resolve page first; the resolution code and date
			// posted there are expected on both of its problems, 801 and 802.
			Assert.EndsWith("/LicenseReviewResolveInfo.aspx", Url(p));
			p.Post(a, "EBResolution", "WAIV", "ReviewProblem.Resolution.Code");
			p.Post(a, "EBResolveDateTime", "2026-12-12", "ReviewProblem.ResolutionDate");
			Assert.True(Rule(p, a, "OnResolveOkay").IsSuccess);
			Assert.Equal("RESOLVE", Recorded(p, 701));
			foreach (int key in new[] { 801, 802 })
				Assert.Equal(new object[] { "WAIV", new DateTime(2026, 12, 12) }, new[] { p.Row("ReviewProblem", key)["Resolution"], p.Row("ReviewProblem", key)["ResolutionDate"] });

			// A second screen is started on the same platform. For review 707 the save is expected
			// to record RESOLVE with no resolve page, leaving the record-result page on top.
			var b = Single(p, 707);
			p.Post(b, ResultBox, "RESOLVE", Code);
			Rule(p, b, "OnRecordResultSave");
			Assert.EndsWith("/LicenseReviewRecordResult.aspx", Url(p));
			Assert.Equal("RESOLVE", Recorded(p, 707));
		}

		[Fact]
		public void AnAutoResolveCodeResolvesTheOpenProblemsWithItsCode()
		{
			var p = new Platform();
			var a = Single(p, 704);
			p.Post(a, ResultBox, "AUTORES", Code);
			// AUTORES is expected to record the result and resolve the problems of review 704
			// straight away, with no dialog. Problem 803 gets CORR and problem 804 the date
			// 2026-12-11.
			Rule(p, a, "OnRecordResultSave");
			Assert.Equal("AUTORES", Recorded(p, 704));
			Assert.Equal("CORR", p.Row("ReviewProblem", 803)["Resolution"]);
			Assert.Equal(new DateTime(2026, 12, 11), p.Row("ReviewProblem", 804)["ResolutionDate"]);
			Assert.Contains("The review result was recorded.", p.Messages);
		}

		[Fact]
		public void CancelAndCloseLeaveTheScreenTellingTheCallerWhetherAnythingWasSaved()
		{
			var p = new Platform();
			var s = p.Start<LicenseReviewRecordResultSearchApplet>("BL-1001");
			var gs = Platform.SearchGrid(s);
			// SearchGrid registers the result grid so that PerformSearch fills it. The local Rule
			// is used for OnRecordResult so the single-review screen it opens gets its page.
			p.Rule(s, "PerformSearch");
			gs.Select(new object[] { 707 });
			Rule(p, s, "OnRecordResult");
			Rule(p, p.Top, "OnRecordResultCancel");
			Assert.Same(s, p.Top);
			Rule(p, s, "OnRecordResult");
			Rule(p, p.Top, "OnClose");
			Assert.Same(s, p.Top);
			// After cancel and close, the search is back on top and its grid still selects 707. In
			// the save-and-close test the recorded row leaves the grid and the selection empties.
			Assert.Equal(new object[] { 707 }, gs.SelectedKeys);
		}

		// ---- its problems ----

		[Fact]
		public void ResolvesTheSelectedProblemsAsTheResolverSays()
		{
			var p = new Platform();
			var a = Single(p, 701);
			var gs = Problems(a, "vtpgProblems_gReviewProblems", "Review.ReviewProblems");
			Rule(p, a, "OnClickResolveProblems");
			// With no row selected, the rule is expected to answer with a validation message on
			// the problems grid and open nothing.
			Assert.Contains(p.Host.Commands.OfType<CmdSetValidationMsg>(), m => m.ControlId == gs.ID && m.Message == "Select an entry in the grid first.");
			gs.Select(new object[] { 801 });
			Rule(p, a, "OnClickResolveProblems");
			// The resolver returns the date, code, resolver, a version and a comment; the comment
			// is appended to the problem's existing comments after "<br><br>".
			External(p, "Welririx.CDR.BusinessLicense.LicenseResolveReviewProblemApplet").Return(new DateTime(2026, 12, 12), "WAIV", "EMP03", "2", "Boxes moved.");
			var row = p.Row("ReviewProblem", 801);
			Assert.Equal(new object[] { "WAIV", new DateTime(2026, 12, 12), "EMP03", "2", "Storage boxes in front of the sink.<br><br>Boxes moved." },
				new[] { row["Resolution"], row["ResolutionDate"], row["ResolvedBy"], row["ResolutionVersion"], row["Comments"] });
			Assert.Equal(" ", p.Row("ReviewProblem", 802)["Resolution"]);
			// The unselected problem 802 keeps " ", and the grid cell shows WAIV, so the grid is
			// expected to reload after the resolver returns.
			Assert.Equal("WAIV", gs.Rows[0].Cells["Resolution.Code"].Value);
		}

		[Fact]
		public void TheProblemEditorOfAnotherPartAddsOrChangesAProblemAndTheGridReloads()
		{
			var p = new Platform();
			var a = Single(p, 701);
			var gs = Problems(a, "vtpgProblems_gReviewProblems", "Review.ReviewProblems");
			Rule(p, a, "OnProblemAdd");
			var editor = External(p, "Welririx.CDR.BusinessLicense.LicenseReviewProblemApplet");
			// The editor is opened with the arguments 1, the review key 701 and "Add"; the change
			// case below passes the problem key in the first place instead.
			Assert.Equal(new object[] { 1, 701, "Add" }, editor.Arguments);
			var problems = Store.Current.Table("ReviewProblem");
			// The test adds problem 806 to the store itself, with every other column null, as the
			// external editor would. Return(true) is then expected to reload the grid with the new
			// row last.
			var added = problems.Columns.ToDictionary(c => c.Name, c => (object)null);
			added["ReviewProblemKey"] = 806;
			added["Review"] = 701;
			problems.Rows.Add(added);
			editor.Return(true);
			Assert.Equal(new object[] { 801, 802, 806 }, Keys(gs));
			Rule(p, a, "OnProblemChange", 802);
			Assert.Equal(new object[] { 802, 701, "Update" }, External(p, "Welririx.CDR.BusinessLicense.LicenseReviewProblemApplet").Arguments);
		}

		// ---- its other parts ----

		[Fact]
		public void ShowsTheTabsAndTheSaveButtonsByTheUsersRights()
		{
			var p = new Platform("EMP03");
			// EMP03 is granted two access paths, keys 2090 and 2091, each under the "CDR/Business
			// License/" prefix. These grants are expected to make only the problems tab visible
			// and to leave every save button disabled.
			Store.Current.Table("AccessGrant").Rows.AddRange(new[] { "Application Types/Food Service", "Status Codes/Review/Record Review Results/View Problems/View Problems/View/Status/ACTIVE" }
				.Select((path, i) => new Dictionary<string, object> { { "GrantKey", 2090 + i }, { "EmployeeID", "EMP03" }, { "Path", "CDR/Business License/" + path } }));
			Single(p, 701);
			// ToDictionary throws on a repeated TabPageId, so the test also requires one show
			// command per tab, six in all.
			var tabs = p.Host.Commands.OfType<CmdShowTab>().ToDictionary(t => t.TabPageId, t => t.Visible);
			Assert.Equal(6, tabs.Count);
			Assert.Equal(new[] { "tpgProblems" }, tabs.Where(t => t.Value).Select(t => t.Key));
			Assert.All(p.Host.Commands.OfType<CmdSetInternalButtonDisabled>(), b => Assert.True(b.Disabled));

			p = new Platform();
			Single(p, 704);
			// The default user on review 704 is expected to see every tab and to have both save
			// buttons enabled.
			Assert.All(p.Host.Commands.OfType<CmdShowTab>(), t => Assert.True(t.Visible));
			Assert.Equal(new[] { "btnRecordReviewResult", "btnSaveClose" }, p.Host.Commands.OfType<CmdSetInternalButtonDisabled>().Where(b => !b.Disabled).Select(b => b.ButtonId));
		}

		[Fact]
		public void ThePickersAnswerIntoTheBoxThatAskedAndTheLicenceOpens()
		{
			var p = new Platform();
			var a = Single(p, 701);
			p.Post(a, ResultBox, "P", Code);
			a.VContext.SourceID = ResultBox;
			Rule(p, a, "OnResultCodePopup");
			var picker = External(p, "Welririx.CDR.BusinessLicense.LicenseFilterCodePopupApplet");
			// The code picker receives the code group, the review type 201 and the typed text "P";
			// its grid answer sets both the box and the component's code to PASS.
			Assert.Equal(new object[] { Welririx.CDR.CDRFilterCodeGroupType.ReviewResult, 201, "P" }, picker.Arguments);
			picker.Return(p.Grid(picker, "g", new[] { "Code" }, new object[] { "PASS" }));
			Assert.Equal("PASS", a.VContext.ControlValues[ResultBox]);
			Assert.Equal("PASS", ((IReview)a.CompList.GetByID("Review")).ReviewResult.Code);

			a.VContext.SourceID = "vtpgResults_ebViolationType";
			Rule(p, a, "LicenseCVTypePopup");
			var cv = External(p, "Welririx.CDR.BusinessLicense.LicenseCodeViolationTypePopupApplet");
			// The violation-type picker receives true, "Review" and the review type 201; its
			// string answer goes into the box named by SourceID.
			Assert.Equal(new object[] { true, "Review", 201 }, cv.Arguments);
			cv.Return("NOISE");
			Assert.Equal("NOISE", a.VContext.ControlValues["vtpgResults_ebViolationType"]);

			Rule(p, a, "OnLicenseViewer");
			// The licence viewer is opened with the review's licence key 401 as its only argument.
			Assert.Equal(new object[] { 401 }, External(p, "Welririx.CDR.BusinessLicense.LicApplicationViewerApplet").Arguments);
		}

		[Fact]
		public void AddsLicenceAndReviewDetailsOnceEach()
		{
			var p = new Platform();
			var a = Single(p, 701);
			// Both detail grids are registered empty so that the rules which add details have
			// grids to reload.
			p.Grid(a, "vtpgApplViewer8_gridLicenseDetails", new[] { "LicenseDetailKey" });
			var review = p.Grid(a, "vtabReviewDetails_gridReviewDetails", new[] { "ReviewDetailKey" });
			Rule(p, a, "OnAddDetail");
			var ext = (ExternalApplet)p.Top;
			Assert.Equal("Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet", ext.ExternalMoniker);
			Assert.Equal(new object[] { 101, true }, ext.Arguments);
			// The details popup is opened with 101 and true and answered with an assembly, a type
			// name and the detail type 1202. The closing rules below add licence detail 1201 and
			// review details 902 then 901, each given as the third string argument.
			Assert.True(ext.Return("Welririx.CDR.BusinessLicense", "Detail", 1202).IsSuccess);
			Rule(p, a, "DetailPopupClosed", "", "", "1201");
			Rule(p, a, "OnReviewDetailPopupClosed", "", "", "902");
			Rule(p, a, "OnReviewDetailPopupClosed", "", "", "901");
			Assert.Equal(new object[] { 1201, 1202 }, Store.Current.Table("LicenseDetail").Rows.Where(r => (int)r["LicenseApplication"] == 401).Select(r => r["LicenseDetailType"]));
			Assert.Equal(new object[] { 901, 902 }, Store.Current.Table("ReviewDetail").Rows.Where(r => (int)r["Review"] == 701).Select(r => r["ReviewDetailType"]));
			// The store is expected to list review details 901 then 902 for review 701, and the
			// review grid is expected to be marked as updated.
			Assert.True(review.BoundDataUpdated);
		}

		[Theory]
		[InlineData("EMP01", false)]
		[InlineData("EMP03", true)]
		public void NextAndPreviousShowTheNeighbourReviewsOfTheCallersGrid(string employee, bool saveDisabled)
		{
			var p = new Platform(employee);
			var s = p.Start<LicenseReviewRecordResultSearchApplet>("BL-1001");
			var gs = Platform.SearchGrid(s);
			p.Rule(s, "PerformSearch");
			gs.Select(new object[] { 701 });
			Rule(p, s, "OnRecordResult");
			var a = (LicenseReviewRecordResultApplet)p.Top;
			// Commands are cleared so that the button assertions see only the commands sent while
			// moving to the next review.
			p.Host.Commands.Clear();
			// NeighbourKey(1) gives the key after the current one in the caller's search grid,
			// here 707; at the last row it is null, and NeighbourKey(-1) leads back to 701.
			Rule(p, a, "InfoNextButtonClicked", a.NeighbourKey(1), false);
			Assert.Equal(707, ((IReview)a.CompList.GetByID("Review")).ReviewKey);
			Assert.Equal("Follow-up of the kitchen fixes.", ((IReview)a.CompList.GetByID("Review")).Comments);
			// The save buttons follow the user's right to record results on this review too.
			Assert.Equal(new[] { saveDisabled, saveDisabled }, p.Host.Commands.OfType<CmdSetInternalButtonDisabled>().Select(b => b.Disabled));
			Assert.Null(a.NeighbourKey(1));
			Rule(p, a, "InfoPreviousButtonClicked", a.NeighbourKey(-1), false);
			Assert.Equal(701, ((IReview)a.CompList.GetByID("Review")).ReviewKey);
		}

		// ---- a group of reviews ----

		[Fact]
		public void RecordsOneResultForAGroupOfReviews()
		{
			var p = new Platform();
			// An int[] cannot convert to object[], so params wraps it and the group gets the whole
			// array as its single argument.
			var g = p.Start<LicenseReviewRecordResultGroupApplet>(new[] { 701, 707 });
			Assert.Equal("~/BusinessLicense/LicenseReviewRecordResultProblemGrid.ascx", p.Host.Top.Contents["uccSwap"]);
			// The group's one save button is expected to be enabled for the default user.
			Assert.False(p.Host.Commands.OfType<CmdSetInternalButtonDisabled>().Single().Disabled);
			p.Post(g, "ebRevResult", "PASS", Code);
			Assert.True(p.Rule(g, "OnRecordResultSave").IsSuccess);
			Assert.Equal(new[] { "PASS", "PASS" }, new[] { Recorded(p, 701), Recorded(p, 707) });
			Assert.Equal(new object[] { "EMP01", "EMP01" }, new[] { p.Row("Review", 701)["ResultBy"], p.Row("Review", 707)["ResultBy"] });
			// Started with no caller, the group is expected to leave no applet on top after its
			// save.
			Assert.Null(p.Top);
		}

		[Fact]
		public void AGroupWithoutProblemsOrRightsShowsNoProblemsAndNoSave()
		{
			var p = new Platform();
			// An object[] is taken as the params array itself, so 705 and 707 reach the group as
			// two separate arguments.
			p.Start<LicenseReviewRecordResultGroupApplet>(new object[] { 705, 707 });
			Assert.Equal("~/BusinessLicense/NoLicenseReviewProblemGrid.ascx", p.Host.Top.Contents["uccSwap"]);
			p = new Platform("EMP02");
			p.Start<LicenseReviewRecordResultGroupApplet>(new[] { 701, 704 });
			// EMP02 is expected to find the group's single save button disabled.
			Assert.True(p.Host.Commands.OfType<CmdSetInternalButtonDisabled>().Single().Disabled);
		}

		[Fact]
		public void AGroupSkipsTheReviewsTheCodeOrTheRightsDoNotAllowAndSaysWhich()
		{
			var p = new Platform();
			var g = p.Start<LicenseReviewRecordResultGroupApplet>(new[] { 701, 704, 705 });
			p.Post(g, "ebRevResult", "FAIL", Code);
			p.Rule(g, "OnRecordResultSave");
			// FAIL is expected to be recorded only on 701. Review 705 is refused for access and
			// 704 for the code, each named in its own message box, the access message first.
			Assert.Equal(new[] { "FAIL", " ", " " }, new[] { Recorded(p, 701), Recorded(p, 704), Recorded(p, 705) });
			Assert.Equal(new[] { "No result was recorded for review(s) 705: you do not have access to record their results.",
				"Following Reveiw(s) do not allow result code (FAIL) \n\nReview# 704\n" }, p.Messages);
		}

		[Theory]
		[InlineData(999)]
		[InlineData(0)]
		public void AGroupWithAReviewThatDoesNotLoadSaysWhichAndDoesNotOpen(int key)
		{
			var p = new Platform();
			VisualApplet g;
			// The array is wrapped in an object[] by hand so the group gets it as one argument;
			// keys 999 and 0 are each expected to produce a load message and leave no view open.
			p.Host.Start(typeof(LicenseReviewRecordResultGroupApplet).FullName, null, null, new object[] { new[] { 701, key } }, out g);
			Assert.Equal(new[] { "Review #" + key + " could not be loaded." }, p.Messages);
			Assert.Null(p.Host.Top);
		}

		[Fact]
		public void AGroupAsksForTheReReviewOrTheResolutionWhenTheCodeNeedsIt()
		{
			var p = new Platform();
			var g = p.Start<LicenseReviewRecordResultGroupApplet>(new[] { 701, 707 });
			p.Post(g, "ebRevResult", "REREV", Code);
			p.Rule(g, "OnRecordResultSave");
			Assert.EndsWith("/LicenseReReview.aspx", Url(p));
			p.Rule(g, "OnCancelClick");
			Assert.EndsWith("/LicenseReviewRecordResultGroup.aspx", Url(p));
			p.Post(g, "ebRevResult", "RESOLVE", Code);
			p.Rule(g, "OnRecordResultSave");
			Assert.EndsWith("/LicenseReviewResolveInfo.aspx", Url(p));
			p.Post(g, "EBResolution", "WAIV", "ReviewProblem.Resolution.Code");
			p.Rule(g, "OnResolveOkay");
			Assert.EndsWith("/LicenseReviewRecordResultGroup.aspx", Url(p));
			// The re-review cancel returns to the group page. RESOLVE then goes through the
			// resolve page and is expected to set WAIV on problems 801 and 802 of the two reviews.
			Assert.Equal(new[] { "RESOLVE", "RESOLVE", "WAIV", "WAIV" }, new[] { Recorded(p, 701), Recorded(p, 707), (string)p.Row("ReviewProblem", 801)["Resolution"], (string)p.Row("ReviewProblem", 802)["Resolution"] });
			Assert.Equal(new object[] { "EMP01", "EMP01" }, new[] { p.Row("Review", 701)["ResultBy"], p.Row("Review", 707)["ResultBy"] });
			// After the resolve, the last command for the save button is expected to disable it.
			Assert.True(p.Host.Commands.OfType<CmdSetInternalButtonDisabled>().Last().Disabled);

			p = new Platform();
			var s = p.Start<LicenseReviewRecordResultSearchApplet>("BL-1001");
			var gs = Platform.SearchGrid(s);
			p.Rule(s, "PerformSearch");
			gs.Select(new object[] { 701, 707 });
			p.Rule(s, "OnRecordResult");
			g = (LicenseReviewRecordResultGroupApplet)p.Top;
			p.Post(g, "ebRevResult", "REREV", Code);
			p.Rule(g, "OnRecordResultSave");
			p.Post(g, "ebIssuedDate", "2026-12-20", "ReReview.IssuedDateTime");
			// Only an issued date is posted before OnReReviewOkay. One follow-up is expected for
			// each selected review, with type numbers 3 and 4.
			p.Rule(g, "OnReReviewOkay");
			Assert.Equal(new[] { "REREV", "REREV" }, new[] { Recorded(p, 701), Recorded(p, 707) });
			Assert.Equal(new object[] { 3, 4 }, Store.Current.Table("Review").Rows.Where(r => (int)r["ReviewKey"] > 707).Select(r => r["ReviewTypeNumber"]));
			Assert.Equal(new object[] { "EMP01", "EMP01" }, new[] { p.Row("Review", 701)["ResultBy"], p.Row("Review", 707)["ResultBy"] });
			p.Rule(g, "CloseGroupView");
			Assert.Same(s, p.Top);
			// Closing the group returns to the search, whose grid is expected to list the new
			// follow-ups 708 and 709 as the reviews with no result.
			Assert.Equal(new object[] { 708, 709 }, Keys(gs));
		}

		[Fact]
		public void AGroupResolvesTheSelectedProblemsAndListsTheOpenOnesLeft()
		{
			var p = new Platform();
			var g = p.Start<LicenseReviewRecordResultGroupApplet>(new[] { 701, 704 });
			// The group's problems grid binds to ReviewProblems, not Review.ReviewProblems as on
			// the single screen, and is expected to list the problems of both reviews, 801 to 803.
			var gs = Problems(g, "vuccSwap_gReviewProblems", "ReviewProblems");
			Assert.Equal(new object[] { 801, 802, 803 }, Keys(gs));
			p.Rule(g, "OnClickResolveProblems");
			Assert.Contains(p.Host.Commands.OfType<CmdSetValidationMsg>(), m => m.ControlId == gs.ID && m.Message == "Select an entry in the grid first.");
			gs.Select(new object[] { 801, 803 });
			p.Rule(g, "OnClickResolveProblems");
			External(p, "Welririx.CDR.BusinessLicense.LicenseResolveReviewProblemApplet").Return(new DateTime(2026, 12, 12), "CORR", "", "", "");
			Assert.Equal(new object[] { "CORR", "CORR" }, new[] { p.Row("ReviewProblem", 801)["Resolution"], p.Row("ReviewProblem", 803)["Resolution"] });
			// Resolved problems 801 and 803 get CORR and leave the grid, so only the open problem
			// 802 is listed.
			Assert.Equal(new object[] { 802 }, Keys(gs));
		}

		[Fact]
		public void TheResultCodePickerOffersTheCodesEveryReviewMayTake()
		{
			var p = new Platform();
			var g = p.Start<LicenseReviewRecordResultGroupApplet>(new[] { 701, 704 });
			p.Post(g, "ebRevResult", "", Code);
			g.VContext.SourceID = "ebRevResult";
			p.Rule(g, "OnResultCodePopup");
			var picker = Assert.IsType<LicenseReviewResultCodePopupApplet>(p.Top);
			// The picker is an applet of this library on its own page, not an external one, so its
			// grid is registered by the test before OnSearchCodes.
			Assert.EndsWith("/LicenseReviewResultCodePopup.aspx", Url(p));
			var codes = p.Grid(picker, "gReviewResult", new[] { "ReviewResult.Code", "ReviewResult.Description" });
			p.Rule(picker, "OnSearchCodes");
			// For reviews 701 and 704 the search is expected to offer PASS, REREV and AUTORES;
			// picking with no selection gets a validation message on the grid.
			Assert.Equal(new object[] { "PASS", "REREV", "AUTORES" }, Keys(codes));
			p.Rule(picker, "OnSelectCode");
			Assert.Contains(p.Host.Commands.OfType<CmdSetValidationMsg>(), m => m.ControlId == "gReviewResult");
			p.Post(picker, "ebResultCode", "a");
			p.Rule(picker, "OnSearchCodes");
			// After the filter "a", every row left in the grid is selected, and the group's box
			// and review component are expected to end up with AUTORES.
			codes.Select(Keys(codes));
			p.Rule(picker, "OnSelectCode");
			Assert.Same(g, p.Top);
			Assert.Equal("AUTORES", g.VContext.ControlValues["ebRevResult"]);
			Assert.Equal("AUTORES", ((IReview)g.CompList.GetByID("Review")).ReviewResult.Code);

			g = p.Start<LicenseReviewRecordResultGroupApplet>(new[] { 701, 707 });
			g.VContext.SourceID = "ebRevResult";
			p.Post(g, "ebRevResult", "H", Code);
			p.Rule(g, "OnResultCodePopup");
			picker = (LicenseReviewResultCodePopupApplet)p.Top;
			codes = p.Grid(picker, "gReviewResult", new[] { "ReviewResult.Code", "ReviewResult.Description" });
			p.Rule(picker, "OnSearchCodes");
			// With the effective-only filter on, "H" finds nothing; posting false to
			// ckEffectiveOnly is expected to let HOLD through.
			Assert.Empty(codes.Rows);
			p.Post(picker, "ckEffectiveOnly", false);
			p.Rule(picker, "OnSearchCodes");
			Assert.Equal(new object[] { "HOLD" }, Keys(codes));
			p.Rule(picker, "OnCancelCode");
			Assert.Same(g, p.Top);
			// OnCancelCode returns to the group and leaves the typed "H" in its box.
			Assert.Equal("H", g.VContext.ControlValues["ebRevResult"]);
		}

		// ---- the record-result search ----

		[Fact]
		public void TheSearchFindsTheReviewsOfALicenceWithNoResultAndRecordsOne()
		{
			var p = new Platform();
			var s = p.Start<LicenseReviewRecordResultSearchApplet>("BL-1001");
			var gs = Platform.SearchGrid(s);
			Assert.True(p.Rule(s, "PerformSearch").IsSuccess);
			// For BL-1001 the search is expected to find reviews 701 and 707, which have no
			// result.
			Assert.Equal(new object[] { 701, 707 }, Keys(gs));
			gs.Select(new object[] { 701 });
			Rule(p, s, "OnRecordResult");
			var a = Assert.IsType<LicenseReviewRecordResultApplet>(p.Top);
			p.Post(a, ResultBox, "PASS", Code);
			Rule(p, a, "OnClickRecordCodeViolationSaveAndClose");
			Assert.Same(s, p.Top);
			Assert.Equal("PASS", Recorded(p, 701));
			// Save-and-close returns to the search, whose grid is expected to drop 701 and clear
			// its selection.
			Assert.Equal(new object[] { 707 }, Keys(gs));
			Assert.Empty(gs.SelectedKeys);
		}

		[Fact]
		public void TheSearchTakesANullOrEmptyCodeAsNoResult()
		{
			var p = new Platform();
			p.Row("Review", 702)["ReviewResult"] = null;
			// Review 702 is given a null code and 703 an empty one directly in the store; a search
			// with no licence is expected to list both with the other reviews that have no result.
			p.Row("Review", 703)["ReviewResult"] = "";
			var s = p.Start<LicenseReviewRecordResultSearchApplet>();
			var gs = Platform.SearchGrid(s);
			p.Rule(s, "PerformSearch");
			Assert.Equal(new object[] { 701, 702, 703, 704, 705, 707 }, Keys(gs));
		}

		[Fact]
		public void RecordsForSeveralSelectedReviewsInAGroupAndAsksForASelection()
		{
			var p = new Platform();
			var s = p.Start<LicenseReviewRecordResultSearchApplet>("BL-1001");
			var gs = Platform.SearchGrid(s);
			p.Rule(s, "PerformSearch");
			p.Rule(s, "OnRecordResult");
			// With nothing selected, OnRecordResult is expected only to show a message; with two
			// reviews selected it opens the group applet.
			Assert.Equal(new[] { "No reviews are selected in the grid." }, p.Messages);
			gs.Select(new object[] { 701, 707 });
			p.Rule(s, "OnRecordResult");
			var g = Assert.IsType<LicenseReviewRecordResultGroupApplet>(p.Top);
			p.Post(g, "ebRevResult", "FAIL", Code);
			p.Rule(g, "OnRecordResultSave");
			Assert.Same(s, p.Top);
			// After the group saves, it closes back to the search, whose grid is expected to be
			// empty because neither review lacks a result any more.
			Assert.Empty(gs.Rows);
		}

		[Fact]
		public void RecordsForReviewsChosenOnTheMap()
		{
			var p = new Platform();
			var s = p.Start<LicenseReviewRecordResultSearchApplet>();
			var map = new ComponentList();
			map.Add(new Review { ReviewKey = 704 }, "a");
			// One review picked on the map opens the single-review screen through the local Rule,
			// which adds its page; a second review in the same list opens the group instead.
			Rule(p, s, "OnRecordResultFromGIS", map);
			Assert.Equal(704, ((IReview)Assert.IsType<LicenseReviewRecordResultApplet>(p.Top).CompList.GetByID("Review")).ReviewKey);
			map.Add(new Review { ReviewKey = 705 }, "b");
			p.Rule(s, "OnRecordResultFromGIS", map);
			Assert.IsType<LicenseReviewRecordResultGroupApplet>(p.Top);
		}

		[Fact]
		public void TheGroupNameAndLicencePickersFillTheirBoxes()
		{
			var p = new Platform();
			var s = p.Start<LicenseReviewRecordResultSearchApplet>();
			var gs = Platform.SearchGrid(s);
			p.Post(s, "vsearch_ebGroupName", "Harb");
			s.VContext.SourceID = "vsearch_ebGroupName";
			p.Rule(s, "OnGroupNamePopup");
			var groups = External(p, "Welririx.CDR.ApplicationGroupPopupApplet");
			// The group picker receives true, the business-licence product family and the typed
			// text "Harb".
			Assert.Equal(new object[] { true, Welririx.CDR.CDRProductFamily.BusinessLicense, "Harb" }, groups.Arguments);
			groups.Return(p.Grid(groups, "g", new[] { "ApplicationGroup.ApplicationGroupKey", "ApplicationGroup.ApplicationGroupName" }, new object[] { 12, "Harbor vendors" }));
			Assert.Equal("Harbor vendors", s.VContext.ControlValues["vsearch_ebGroupName"]);
			// The name goes into the box and the picked group key 12 is kept in the applet state
			// under ApGroupKey.
			Assert.Equal(12, s.GetStateValue("ApGroupKey"));

			p.Post(s, "vsearch_ebLicenseNumber", "", "Review.LicenseApplication.LicenseNumber");
			s.VContext.SourceID = "vsearch_ebLicenseNumber";
			p.Rule(s, "TradeLicensesPopup");
			var licences = External(p, "Welririx.CDR.BusinessLicense.LicensesPopupApplet");
			// The licences picker answers with a grid holding only a licence number; the search
			// then narrows to licence BL-2001's reviews 704 and 705.
			licences.Return(p.Grid(licences, "g", new[] { "LicenseApplication.LicenseNumber" }, new object[] { "BL-2001" }));
			p.Rule(s, "PerformSearch");
			Assert.Equal(new object[] { 704, 705 }, Keys(gs));
		}

		// ---- the to-do list ----

		/// <summary>The to-do list with its grid set up as the host does; on the page given, when one is.</summary>
		static GridState ToDo(Platform p, out LicenseReviewCheckToDoListApplet list, Page page = null)
		{
			VisualApplet a;
			// Host.Create builds the to-do list applet; the grid is single-select and is put on
			// the page only when one is given.
			p.Host.Create(typeof(LicenseReviewCheckToDoListApplet).FullName, null, null, out a);
			list = (LicenseReviewCheckToDoListApplet)a;
			var grid = new Grid { ID = "gToDo", MultiSelect = false };
			if (page != null) { page.Controls.Add(grid); page.Show(list); }
			// The grid id is set before InitializeToDoListGrid fills the grid for the current user
			// with no options; its state is then registered under gToDo and returned.
			list.SetToDoListGridId("gToDo");
			list.InitializeToDoListGrid(grid, AccessUser.Current, new StringDictionary());
			return (GridState)(a.VContext.ControlValues["gToDo"] = grid.State);
		}

		[Fact]
		public void TheToDoListShowsTheUsersOutstandingReviewsAndRecordsOne()
		{
			var p = new Platform();
			var gs = ToDo(p, out var list);
			// The default user's outstanding reviews are expected to be 701 and 704.
			Assert.Equal(new object[] { 701, 704 }, Keys(gs));
			var commands = new MenuCommandCollection();
			list.PopulateToDoListActionCommands(commands);
			var record = commands.Single(c => c.Text == "Record Results");
			gs.Select(new object[] { 701 });
			// The command's rule is run with the grid id as its argument, opening the
			// single-review screen for the selected 701.
			Rule(p, list, record.Rule, "gToDo");
			var a = Assert.IsType<LicenseReviewRecordResultApplet>(p.Top);
			p.Post(a, ResultBox, "PASS", Code);
			Rule(p, a, "OnClickRecordCodeViolationSaveAndClose");
			// The to-do list has no view on the host, so after save-and-close nothing is on top,
			// and its grid is expected to reload without 701.
			Assert.Null(p.Top);
			Assert.Equal(new object[] { 704 }, Keys(gs));
		}

		[Fact]
		public void TheToDoListHasItsColumnsAndZoomsAndRefreshesForAUser()
		{
			var p = new Platform();
			var gs = ToDo(p, out var list);
			Assert.Equal(new[] { "Review.ReviewKey", "Review.LicenseApplication.Address", "Review.ReviewType.Code", "Review.ReviewTypeNumber", "Review.LicenseApplication.LicenseNumber",
				"Review.LicenseApplication.LicenseType.LicenseType", "Review.IssuedDateTime", "Review.DueDate", "Review.LicenseApplication.LicenseKey" }, gs.Columns.Select(c => c.Bind));
			Assert.Equal("Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet", gs.Columns[0].Zoom);
			// The grid's first row is expected to carry the hidden cell APTRADEKEY with the
			// licence key 401.
			Assert.Equal(new object[] { 701, 401 }, new[] { gs.Rows[0].Key, gs.Rows[0].Cells["APTRADEKEY"].Value });
			p.Row("Review", 704)["AssignedTo"] = "EMP02";
			// With 704 reassigned to EMP02, an update for the current user is expected to leave
			// only 701.
			list.UpdateToDoListGrid("gToDo", gs, AccessUser.Current, new StringDictionary());
			Assert.Equal(new object[] { 701 }, Keys(gs));
		}

		[Fact]
		public void OnItsPageTheToDoListReloadsTheReviewerTypedOrElseTheUser()
		{
			var p = new Platform();
			var page = new Page();
			page.Controls.Add(new EditBox { ID = "ebReviewer" });
			var gs = ToDo(p, out var list, page);
			p.Row("Review", 704)["AssignedTo"] = "EMP02";
			p.Post(list, "ebReviewer", "EMP02");
			// ReloadReview is expected to list the reviews of the reviewer typed in ebReviewer, or
			// those of the current user when the box is empty.
			Assert.True(p.Rule(list, "ReloadReview").IsSuccess);
			Assert.Equal(new object[] { 704 }, Keys(gs));
			p.Post(list, "ebReviewer", "");
			Assert.True(p.Rule(list, "ReloadReview").IsSuccess);
			Assert.Equal(new object[] { 701 }, Keys(gs));
		}

		[Fact]
		public void TheReviewerPickerOfAnotherPartFillsTheReviewerBox()
		{
			var p = new Platform();
			ToDo(p, out var list);
			list.VContext.SourceID = "ebReviewer";
			p.Rule(list, "ReviewerPopupSearch");
			var picker = External(p, "Welririx.Resources.InspectorPopupApplet");
			// The reviewer picker receives true, true, the employee component type and the
			// employee id bind; its string answer fills the box.
			Assert.Equal(new object[] { true, true, "Welririx.Resources.Employee", "Employee.EmployeeID" }, picker.Arguments);
			picker.Return("EMP02");
			Assert.Equal("EMP02", list.VContext.ControlValues["ebReviewer"]);
			p.Row("Review", 704)["AssignedTo"] = "EMP02";
			p.Rule(list, "ReloadReview");
			Assert.Equal(new object[] { 704 }, Keys((GridState)list.VContext.ControlValues["gToDo"]));
		}
	}
}
