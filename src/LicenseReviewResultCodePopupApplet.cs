using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Picker of the review result codes a group of reviews may all take: the codes that have a
	/// filter code for the type of each review, narrowed by the code and description typed and,
	/// while "Effective only" is ticked, to those not expired. Select hands the grid to the
	/// caller, its selected key being the chosen code; Cancel closes without an answer.
	/// </summary>
	public class LicenseReviewResultCodePopupApplet : ChildVisualApplet
	{
		private const string POPUPTITLE = "Review Result Codes";
		private const string REVIEWTYPES = "ReviewTypeKeys";
		private const string ResultCodeGridID = "gReviewResult";

		protected override string PageUrl
		{
			get { return PagePath + "/LicenseReviewResultCodePopup.aspx"; }
		}

		/// <summary>
		/// Keeps the type of each review for the searches and starts the code box with the code
		/// typed on the caller's page.
		/// </summary>
		public Result InitView(IReviewResult resultCode, IReviewCollection reviews)
		{
			List<int> reviewTypes = new List<int>();
			foreach (IReview review in reviews)
			{
				if (!reviewTypes.Contains(review.ReviewType.ReviewTypeKey))
				{
					reviewTypes.Add(review.ReviewType.ReviewTypeKey);
				}
			}
			this.SaveStateValue(REVIEWTYPES, reviewTypes.ToArray());
			this.VContext.ControlValues["ebResultCode"] = resultCode == null ? "" : resultCode.Code.Trim();

			return base.OpenModalWindow(this.PageUrl, 500, 400, POPUPTITLE);
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(REVIEWTYPES);
		}

		protected override Result InitialLoad()
		{
			return this.OnSearchCodes();
		}

		/// <summary>
		/// Fills the grid with the result codes that start with the code and description typed
		/// and that every review's type allows.
		/// </summary>
		public Result OnSearchCodes()
		{
			Result result = Result.Success;

			GridState gs = this.GetControlValue(ResultCodeGridID) as GridState;
			if (gs == null)
			{
				return new Result(32004, ResultSeverity.Error, "No result code grid to fill.");
			}

			DBOperativeCollection columns = new DBOperativeCollection();
			columns.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResult.Code"));
			columns.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResult.Description"));

			DBOperativeCollection wheres = new DBOperativeCollection();
			string code = Converter.CastToString(this.GetControlValue("ebResultCode")).Trim();
			if (code.Length > 0)
			{
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResult.Code", ComparisonOperator.Like, code));
			}
			string description = Converter.CastToString(this.GetControlValue("ebCodeDesc")).Trim();
			if (description.Length > 0)
			{
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResult.Description", ComparisonOperator.Like, description));
			}
			// The box starts ticked, so only an unticked box shows the expired codes too.
			if (!false.Equals(this.GetControlValue("ckEffectiveOnly")))
			{
				DBOperativeCollection effective = new DBOperativeCollection();
				effective.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResult.ExpireDate", ComparisonOperator.IsNull));
				effective.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResult.ExpireDate", ComparisonOperator.GreaterThan, ServerApplication.GetDateToday()));
				wheres.Add(new IDOpNestCollection(effective, Concatinator.or, Concatinator.and));
			}

			SchemaLoader sl = ServerApplication.GetSchemaLoader(this.CurrentUser.GetProvider());
			CDBSchema schema = null;
			result = sl.GenerateSchemaByCommonID("CDR.BusinessLicense", "ReviewResult", ref schema);

			DataSource ds = new DataSource();
			if (result.IsSuccess)
			{
				result = ds.Init(schema, this.CurrentUser.GetProvider());
			}

			DataSetPager dataSetPager = null;
			if (result.IsSuccess)
			{
				result = ds.Select_AsSingleTable(columns, wheres, null, ref dataSetPager);
			}

			if (result.IsSuccess)
			{
				DataTablePager table = dataSetPager.Tables[0];
				DataColumn codeColumn = table.ColumnFor("ReviewResult.Code");
				int[] reviewTypes = (int[])this.GetStateValue(REVIEWTYPES);
				foreach (DataRow row in table.Select())
				{
					string rowCode = Converter.CastToString(row[codeColumn]);
					if (!reviewTypes.All(type => CDRUtils.ValidateFilterCode(CDRProductFamily.BusinessLicense, CDRFilterCodeGroupType.ReviewResult, type, rowCode, this.CurrentUser)))
					{
						row.Delete();
					}
				}
				table.AcceptChanges();
				result = gs.AddData(table);
			}

			return result;
		}

		/// <summary>
		/// Answers the caller with the grid, whose selected key is the chosen code; without a
		/// selected row it asks for one.
		/// </summary>
		public Result OnSelectCode()
		{
			GridState gs = this.GetControlValue(ResultCodeGridID) as GridState;
			if (gs == null || gs.SelectedKey == null)
			{
				return this.SetValidationMessage(ResultCodeGridID, this.LoadLocalString("GridEntryMustBeSelected"));
			}

			return this.CloseModalView(gs);
		}

		public Result OnCancelCode()
		{
			return this.CloseModalView(false);
		}
	}
}
