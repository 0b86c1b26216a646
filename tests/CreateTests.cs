/*
 * Tests the review-creation applet against the sample store, one fresh Platform per test. Open
 * starts the applet with a parent, a callback and an argument that is a licence number, a loaded
 * LicenseApplication, an Endorsement or nothing. Fill posts the form, SaveLicenseReview runs
 * through Platform.Rule, and the rows written are read back from Store.Current. Pickers and the
 * re-review dialog are answered by running their rules or calling Return on the applet they push.
 * A refused save is checked by the last validation message on a control and by the Review table
 * keeping its row count.
 */
using System;
using System.Linq;
using Welririx.CDR;
using Welririx.CDR.BusinessLicense;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Xunit;

namespace LicenseReview.Tests
{
	public class CreateTests
	{
		/// <summary>Opens the create applet as its caller does, its page holding the licence and actual-time boxes.</summary>
		static CreateLicenseReviewApplet Open(Platform p, VisualApplet parent, EventDelegate callback, params object[] args)
		{
			VisualApplet a;
			// Host.Start receives the parent and the callback, so a save can hand its result back
			// to a caller; a failed start stops the test here rather than at the cast below.
			Assert.True(p.Host.Start(typeof(CreateLicenseReviewApplet).FullName, parent, callback, args, out a).IsSuccess);
			// The page and its two boxes are shown on the applet before p.Show runs InitialLoad,
			// so that first load already finds them. The tests read the licence box's Enabled
			// state from this page, and the time box carries the number data type that the
			// text-as-time test posts "abc" into.
			var page = new Page();
			page.Controls.Add(new EditBox { ID = "ebLicenseNumber" });
			page.Controls.Add(new EditBox { ID = "ebReviewActualTime", DataType = "number" });
			page.Show(a);
			p.Show();
			return (CreateLicenseReviewApplet)a;
		}

		/// <summary>Posts the create form as the page does: every box, bound ones into the review.</summary>
		static void Fill(Platform p, VisualApplet a, string licence, string type, string result = "", string time = "")
		{
			// Post stores each value under its control id and, when a bind is given, also records
			// the bind and writes the value into the applet's components through Binding.Set.
			// ebReviewDescription is posted unbound, so only its control value is set; result and
			// time default to empty strings, which are still posted into their bound properties.
			p.Post(a, "ebLicenseNumber", licence, "LicenseApplication.LicenseNumber");
			p.Post(a, "ebReviewType", type, "Review.ReviewType.Code");
			p.Post(a, "ebReviewDescription", "");
			p.Post(a, "ebReviewResult", result, "Review.ReviewResult.Code");
			p.Post(a, "ebResultBy", "", "Review.ResultBy.EmployeeID");
			p.Post(a, "ebReviewActualTime", time, "Review.ActualTime");
		}

		static Endorsement Endorsement1601()
		{
			var e = new Endorsement { PrimaryKey = 1601 };
			// LoadByKey has to succeed, or the endorsement tests would run on an endorsement with
			// no loaded data.
			Assert.True(e.LoadByKey().IsSuccess);
			return e;
		}

		/// <summary>
		/// Counts the rows in the store's Review table; each test that expects a refused or pending
		/// save checks that it is still 7.
		/// </summary>
		static int Reviews => Store.Current.Table("Review").Rows.Count;

		/// <summary>
		/// Takes the message of the last validation command sent for the given control, or null
		/// when none was sent, so a later message replaces an earlier one in the check.
		/// </summary>
		static string Validation(Platform p, string control) =>
			p.Host.Commands.OfType<CmdSetValidationMsg>().Where(c => c.ControlId == control).Select(c => c.Message).LastOrDefault();

		[Fact]
		public void CreatesAReviewForALicenceAndClosesToTheParent()
		{
			var p = new Platform();
			VisualApplet viewer;
			// The viewer is started with no parent to act as the caller; the create applet is then
			// opened over it with a callback that keeps the values it is handed.
			p.Host.Start("Welririx.CDR.BusinessLicense.LicenseApplicationViewerApplet", null, null, new object[0], out viewer);
			object[] back = null;
			var lic = new LicenseApplication { LicenseNumber = "BL-1001" };
			lic.LoadByID();
			var a = Open(p, viewer, v => { back = v; return Welririx.Core.Result.Success; }, lic);
			// When a licence is given, the licence box is expected to be disabled; in the
			// empty-page test it stays enabled.
			Assert.False(((EditBox)a.FindControl("ebLicenseNumber")).Enabled);
			Fill(p, a, "BL-1001", "FS-HLTH", "PASS", "1.5");
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			// The new review is expected at key 708. The expected 1.5 is a boxed double, and
			// ColumnDef parses and coerces decimal columns to double, so the arrays match only if
			// the stored time is a double. ResultBy is EMP01, the Platform's default employee,
			// although ebResultBy was posted empty.
			var row = p.Row("Review", 708);
			Assert.Equal(new object[] { 401, 201, "PASS", "EMP01", 1.5 }, new[] { row["LicenseApplication"], row["ReviewType"], row["ReviewResult"], row["ResultBy"], row["ActualTime"] });
			Assert.Equal(304, p.Row("LicenseApplication", 401)["ProcessState"]);
			// The callback's fifth and sixth values are joined to give the confirmation text;
			// after that the parent viewer is expected back on top.
			Assert.Equal("Successfully created Review #708", "" + back[4] + back[5]);
			Assert.Same(viewer, p.Top);
		}

		[Fact]
		public void StandaloneGoesOnToTheLicenceStatus()
		{
			var p = new Platform();
			// Opened with only a licence number, no parent and no callback, so after the save the
			// applet goes on to the status applet instead of closing back to a caller.
			var a = Open(p, null, null, "BL-1001");
			Fill(p, a, "BL-1001", "FS-FIRE");
			p.Post(a, "ebResultBy", "EMP03", "Review.ResultBy.EmployeeID");
			p.Post(a, "ebScheduledDate", "2026-12-15", "Review.ScheduledDateTime");
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			// The description box, posted empty by Fill, is expected to be filled from the chosen
			// review type.
			Assert.Equal("Fire safety inspection", a.GetControlValue("ebReviewDescription"));
			var status = Assert.IsType<ExternalApplet>(p.Top);
			Assert.Equal("Welririx.CDR.BusinessLicense.LicenseApplicationStatusApplet", status.ExternalMoniker);
			// On the status applet the message is in its fourth and fifth arguments, one place
			// earlier than in the callback values of the first test.
			Assert.Equal("Successfully created Review #708", "" + status.Arguments[3] + status.Arguments[4]);
			var row = p.Row("Review", 708);
			// With no result given, ReviewResult and ResultBy are expected to hold a single space
			// even though EMP03 was posted as result-by, while ScheduledBy takes the current user
			// EMP01.
			Assert.Equal(new object[] { " ", " ", "EMP01" }, new[] { row["ReviewResult"], row["ResultBy"], row["ScheduledBy"] });
			Assert.Equal(302, p.Row("LicenseApplication", 401)["ProcessState"]);
		}

		[Fact]
		public void AReReviewResultAsksForTheReReviewAndSchedulesIt()
		{
			var p = new Platform();
			var a = Open(p, null, null, "BL-1001");
			Fill(p, a, "BL-1001", "FS-HLTH", "REREV");
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			// A REREV result opens a modal re-review page instead of saving; a count of 7 at this
			// point shows that nothing is written before OnReReviewOkay.
			Assert.True(p.Host.Top.Modal && p.Host.Top.Url.EndsWith("/LicenseReReview.aspx"));
			Assert.Equal(7, Reviews);
			// The date string goes into the component through Binding.Set; the store then holds it
			// as a DateTime, which is what new DateTime(2026, 12, 20) in the assertion matches.
			p.Post(a, "ebIssuedDate", "2026-12-20", "ReReview.IssuedDateTime");
			p.Post(a, "ebAssign", "EMP03", "ReReview.AssignedTo.EmployeeID");
			Assert.True(p.Rule(a, "OnReReviewOkay").IsSuccess);
			Assert.Equal("REREV", p.Row("Review", 708)["ReviewResult"]);
			// Review 709 is the follow-up: it keeps review type 201 from review 708 and is
			// assigned to EMP03 on the issued date.
			var next = p.Row("Review", 709);
			Assert.Equal(new object[] { 201, "EMP03", new DateTime(2026, 12, 20) }, new[] { next["ReviewType"], next["AssignedTo"], next["IssuedDateTime"] });
			Assert.Equal("Welririx.CDR.BusinessLicense.LicenseApplicationStatusApplet", ((ExternalApplet)p.Top).ExternalMoniker);
		}

		[Fact]
		public void CancellingTheReReviewSavesNothing()
		{
			var p = new Platform();
			var a = Open(p, null, null, "BL-1001");
			Fill(p, a, "BL-1001", "FS-HLTH", "REREV");
			// The result of this save is not checked; it only has to open the re-review dialog
			// that the cancel then closes.
			p.Rule(a, "SaveLicenseReview");
			Assert.True(p.Rule(a, "OnCancelClick").IsSuccess);
			// Cancelling closes the modal view and leaves the create applet on top, on a view that
			// is not modal.
			Assert.Same(a, p.Top);
			Assert.False(p.Host.Top.Modal);
			Assert.Equal(7, Reviews);
		}

		[Fact]
		public void CreatesAReviewForAnEndorsement()
		{
			var p = new Platform();
			var e = Endorsement1601();
			// The endorsement is passed instead of a licence number. The review is expected to
			// belong to licence 402, and EndorsementActivity row 1652 is expected to link
			// endorsement 1601 to the new review 708.
			var a = Open(p, null, null, e);
			Fill(p, a, "BL-1002", "FS-ENDR");
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			Assert.Equal(402, p.Row("Review", 708)["LicenseApplication"]);
			var act = p.Row("EndorsementActivity", 1652);
			Assert.Equal(new object[] { 1601, 708 }, new[] { act["Endorsement"], act["Review"] });
		}

		[Fact]
		public void AnEndorsementsReReviewIsScheduledWithItsReview()
		{
			var p = new Platform();
			var e = Endorsement1601();
			var a = Open(p, null, null, e);
			Fill(p, a, "BL-1002", "FS-HLTH", "REREV");
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			p.Post(a, "ebIssuedDate", "2026-12-20", "ReReview.IssuedDateTime");
			p.Post(a, "ebAssign", "EMP03", "ReReview.AssignedTo.EmployeeID");
			Assert.True(p.Rule(a, "OnReReviewOkay").IsSuccess);
			// With a REREV result the endorsement link is expected on the first review, 708, while
			// the follow-up 709 gets the same licence 402 and the assignee.
			Assert.Equal(new object[] { 402, "REREV" }, new[] { p.Row("Review", 708)["LicenseApplication"], p.Row("Review", 708)["ReviewResult"] });
			Assert.Equal(708, p.Row("EndorsementActivity", 1652)["Review"]);
			Assert.Equal(new object[] { 402, "EMP03" }, new[] { p.Row("Review", 709)["LicenseApplication"], p.Row("Review", 709)["AssignedTo"] });
		}

		[Fact]
		public void TextAsActualTimeSavesNothing()
		{
			var p = new Platform();
			var a = Open(p, null, null, "BL-1001");
			Fill(p, a, "BL-1001", "FS-HLTH", "", "abc");
			// The rule still reports success; the refusal shows only as a validation message on
			// the time box, and no review is added.
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			Assert.Equal("Not a number.", Validation(p, "ebReviewActualTime"));
			Assert.Equal(7, Reviews);
		}

		[Fact]
		public void TheEmptyPageTakesATypedLicenceNumber()
		{
			var p = new Platform();
			// No arguments: the licence box stays enabled, the typed number BL-2001 is expected to
			// resolve to licence 403, and LQ-INSP to review type 205.
			var a = Open(p, null, null);
			Assert.True(((EditBox)a.FindControl("ebLicenseNumber")).Enabled);
			Fill(p, a, "BL-2001", "LQ-INSP");
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			Assert.Equal(new object[] { 403, 205 }, new[] { p.Row("Review", 708)["LicenseApplication"], p.Row("Review", 708)["ReviewType"] });
		}

		[Fact]
		public void PickersFillTheLicenceTheReviewTypeAndTheResult()
		{
			var p = new Platform();
			var a = Open(p, null, null);
			Fill(p, a, "", "FS");
			// SourceID names the box that opened each picker; the picker's answer is expected to
			// go back into that box.
			a.VContext.SourceID = "ebLicenseNumber";
			p.Rule(a, "LicensesPopup");
			var licences = (ExternalApplet)p.Top;
			Assert.Equal("Welririx.CDR.BusinessLicense.LicensesPopupApplet", licences.ExternalMoniker);
			// The licences picker is answered with a posted grid whose selected row has the key
			// 401 in its first column; the box then shows BL-1001, taken from the same row.
			licences.Return(p.Grid(licences, "g", new[] { "LicenseApplication.LicenseKey", "LicenseApplication.LicenseNumber" }, new object[] { 401, "BL-1001" }));
			Assert.Equal("BL-1001", a.GetControlValue("ebLicenseNumber"));

			a.VContext.SourceID = "ebReviewType";
			p.Rule(a, "LicenseReviewTypePopup");
			var types = Assert.IsType<LicenseReviewTypePopupApplet>(p.Top);
			// The type picker is a search applet. SearchApplet.Search looks up the grid id under
			// EditBoxGridName and then the GridState under that id, and returns an error when it
			// finds none, so both entries are set before OnSearch.
			var gs = new GridState("vsearch_gReviewTypes", "ReviewType.ReviewTypeKey", "ReviewType.Code", "ReviewType.Description");
			types.VContext.ControlValues[gs.ID] = gs;
			types.VContext.ControlValues[SearchApplet.EditBoxGridName] = gs.ID;
			p.Rule(types, "OnSearch");
			// Searching with the partial code FS is expected to list types 201 and 202.
			Assert.Equal(new object[] { 201, 202 }, gs.Rows.Select(r => r.Key));
			gs.Select(new object[] { 202 });
			// Outside a custom search, OnSearchSelect closes the view with the result grid; this
			// fills the type box, the description and the review component's type key 202.
			p.Rule(types, "OnSearchSelect");
			Assert.Equal(new object[] { "FS-FIRE", "Fire safety inspection", 202 },
				new[] { a.GetControlValue("ebReviewType"), a.GetControlValue("ebReviewDescription"), ((IReview)a.CompList.GetByID("Review")).ReviewType.ReviewTypeKey });

			a.VContext.SourceID = "ebReviewResult";
			p.Rule(a, "OnResultCodePopup");
			var codes = (ExternalApplet)p.Top;
			// The result-code picker receives the code group, the review type key (now 202) and
			// the box text, which is empty here.
			Assert.Equal(new object[] { CDRFilterCodeGroupType.ReviewResult, 202, "" }, codes.Arguments);
			// This picker answers with a bare code string rather than a grid.
			codes.Return("PASS");
			Assert.Equal("PASS", ((IReview)a.CompList.GetByID("Review")).ReviewResult.Code);
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			Assert.Equal(new object[] { 202, "PASS" }, new[] { p.Row("Review", 708)["ReviewType"], p.Row("Review", 708)["ReviewResult"] });
		}

		[Fact]
		public void ATypeCodeMatchingSeveralTypesOpensTheTypePicker()
		{
			var p = new Platform();
			var a = Open(p, null, null, "BL-1001");
			Fill(p, a, "BL-1001", "FS");
			// FS matches more than one type, so the save is expected to open the type picker and
			// write no review.
			Assert.True(p.Rule(a, "SaveLicenseReview").IsSuccess);
			Assert.IsType<LicenseReviewTypePopupApplet>(p.Top);
			Assert.Equal(7, Reviews);
		}

		/// <summary>
		/// Each row gives the employee, the licence number (null opens the applet on endorsement
		/// 1601 with BL-1002 posted), the type, result and time, then the control that should carry
		/// the refusal and the key of its text in ServerApplication.Strings.
		/// </summary>
		[Theory]
		[InlineData("EMP01", "BL-1001", "FS-HLTH", "", "-1", "ebReviewActualTime", "NegativeActualTime")]
		[InlineData("EMP01", "BL-1001", "FS-OLD", "", "", "ebReviewType", "InvalidReviewType")]
		[InlineData("EMP01", null, "FS-OLD", "", "", "ebReviewType", "InvalidReviewType")]
		[InlineData("EMP02", "BL-1001", "FS-HLTH", "", "", "ebReviewType", "InvalidUserAccessReviewType")]
		[InlineData("EMP01", "BL-2001", "LQ-ZONE", "", "", "ebReviewType", "InvalidReviewTypeAccess")]
		[InlineData("EMP01", "BL-1001", "FS-FIRE", "FAIL", "", "ebReviewResult", "InvalidResult")]
		public void RefusedSavesShowWhyAndSaveNothing(string employee, string licence, string type, string result, string time, string control, string message)
		{
			var p = new Platform(employee);
			var e = Endorsement1601();
			// The endorsement is loaded in every case but passed only when licence is null; the
			// cast gives both operands of ?? the type object.
			var a = Open(p, null, null, licence ?? (object)e);
			Fill(p, a, licence ?? "BL-1002", type, result, time);
			p.Rule(a, "SaveLicenseReview");
			string text;
			// The message key must resolve in the strings table, and the last validation message
			// on the named control must be that text.
			Assert.True(Welririx.Core.ServerApplication.Strings.TryGet(message, out text));
			Assert.Equal(text, Validation(p, control));
			Assert.Same(a, p.Top);
			Assert.Equal(7, Reviews);
			// The Review count stays at 7 and EndorsementActivity keeps a single row, so neither a
			// review nor an endorsement link was written.
			Assert.Single(Store.Current.Table("EndorsementActivity").Rows);
		}
	}
}
