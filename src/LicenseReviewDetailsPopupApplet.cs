#region Using directives
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.ServerControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using LicenseReviewDetailsPopupApplet = Welririx.CDR.BusinessLicense.LicenseReviewDetailsPopupApplet;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	///  LicenseReviewDetailsPopupApplet
	/// </summary>
	public class LicenseReviewDetailsPopupApplet : ChildVisualApplet
	{
		#region Constants
		/// <summary>
		/// Title shown on the modal window. Both InitView overloads pass it with the same 625 by
		/// 296 size.
		/// </summary>
		private const string POPUPTITLE = "Review Detail Types";

		/// <summary>
		/// Component ID under which the ReviewDetailType component is registered in
		/// SetDefaultValues and later fetched with CompList.GetByID.
		/// </summary>
		private const string m_DETAIL = "ReviewDetailType";
		private const string ReviewTypeMoniker = "Welririx.CDR.BusinessLicense.ReviewType";
		private const string NavigationBarID = "PageNavBar";
		private const string NavigationBarSelectButtonID = "NavBarSelectButton";
		private const string ReviewDetailTypeGridID = "ReviewDetailTypeGrid";
		#endregion

		#region Constructors/Destructors
		#endregion

		#region Properties
		/// <summary>
		/// The path to the corresponding view (.aspx) file
		/// </summary>
		protected override string PageUrl
		{
			get { return PagePath + "/LicenseReviewDetailsPopup.aspx"; }
		}

		/// <summary>
		/// The RestrictResults property specifies whether to return all the results or only the ones the user has permission to(has scope rights to)
		/// </summary>
		protected bool RestrictResults
		{
			// An unset state value reads as false, so the full unfiltered list is returned unless
			// a caller opts in through InitView(key, true).
			get
			{
				if (GetStateValue("RestrictResults") == null)
				{
					return false;
				}
				else
				{
					return Convert.ToBoolean(GetStateValue("RestrictResults"));
				}
			}
			set { SaveStateValue("RestrictResults", value); }
		}

		/// <summary>
		/// Check if the 'Select' button is Disabled or not in the Navigation bar
		/// </summary>
		protected bool SelectBtnDisabled
		{
			// Unset reads as false. InitialLoad sets it to true on a successful load, so the
			// Select button starts disabled until a row is picked.
			get
			{
				if (GetStateValue("SelectBtnDisabled") == null)
				{
					return false;
				}
				else
				{
					return Convert.ToBoolean(GetStateValue("SelectBtnDisabled"));
				}
			}
			set { SaveStateValue("SelectBtnDisabled", value); }
		}
		#endregion

		#region Operations
		/// <summary>
		/// Set the default values
		/// </summary>
		protected override Result SetDefaultValues()
		{
			// The component is registered only if the base defaults succeeded. Otherwise later
			// GetByID calls return null and the null checks skip loading.
			Result result = base.SetDefaultValues();

			if (result.IsSuccess)
			{
				this.CompList.Add("Welririx.CDR.BusinessLicense.ReviewDetailType", m_DETAIL);
			}

			return result;
		}

		/// <summary>
		/// Load the initial info of the applet object. This is called whenever the applet page is first invoked.
		/// i.e. when its render-mode is "New"
		/// </summary>
		public override Result InitView()
		{
			Result oResult = Result.Success;

			try
			{
				// Any exception is reported through the error box, and the method still returns
				// the last Result, which is Success if OpenModalWindow itself threw.
				oResult = base.OpenModalWindow(this.PageUrl, 625, 296, POPUPTITLE);
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return oResult;
		}

		/// <summary>
		/// Load the initial info of the applet object. This is called whenever the applet page is first invoked with a key.
		/// i.e. when its render-mode is "Edit"
		/// </summary>
		public override Result InitView(object key)
		{
			Result oResult = Result.Success;

			try
			{
				// The key must be a boxed int. Any other type throws an InvalidCastException here,
				// which the catch below turns into an error box.
				IReviewDetailType reviewDetailType = (IReviewDetailType)base.CompList.GetByID(m_DETAIL);
				if (reviewDetailType != null)
				{
					reviewDetailType.ReviewType.ReviewTypeKey = (int)key;
				}

				oResult = base.OpenModalWindow(this.PageUrl, 625, 296, POPUPTITLE);
			}
			catch (Exception ex)
			{
				base.OpenErrorBox(ex);
			}
			return oResult;
		}

		/// <summary>
		/// Load the initial info of the applet object. This is called whenever the applet page is first invoked with a key.
		/// and with a RestrictResults flag
		/// </summary>
		public Result InitView(object key, bool restrictResults)
		{
			// Stored in state before InitView(key) so that it survives until InitialLoad runs the
			// query on a later request.
			RestrictResults = restrictResults;
			return InitView(key);
		}

		/// <summary>
		/// Is loaded each time the review detail popup is displayed.
		/// Retrieve the Review Detail informations and populate the Grid.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			// Results are accumulated with +=, so one failure anywhere makes the whole result fail
			// and skips disabling the Select button.
			result += base.InitialLoad();
			IReviewDetailType reviewDetailType = (IReviewDetailType)base.CompList.GetByID(m_DETAIL);

			if (reviewDetailType != null)
			{
				result += LoadReviewDetailType(reviewDetailType);
			}

			if (result.IsSuccess)
			{
				SelectBtnDisabled = true;
				result += base.Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, SelectBtnDisabled));
			}

			return result;
		}
		#endregion

		/// <summary>
		/// Clears both per-popup flags so a later opening of the popup starts from the defaults of
		/// false.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue("RestrictResults");
			this.ClearStateValue("SelectBtnDisabled");
		}

		#region Externalized Event Handlers
		/// <summary>
		/// OnRowSelected Event Handler
		/// </summary>
		/// <returns></returns>
		public Result OnRowSelected()
		{
			Result result = Result.Success;
			bool disableSelect = false;

			GridState grid = (GridState)GetControlValueContaining(ReviewDetailTypeGridID);
			if (grid != null)
			{
				disableSelect = grid.SelectedRows.Count == 0;
			}

			SelectBtnDisabled = disableSelect;
			result += base.Page.AddCommand(new CmdSetInternalButtonDisabled(NavigationBarSelectButtonID, disableSelect));

			return result;
		}

		public Result OnGridSelected()
		{
			// Defaults returned when nothing is selected: two empty name parts and a key of 1.
			object[] SelectedValue = { "", "", 1 };
			GridState grid = (GridState)GetControlValue(ReviewDetailTypeGridID);
			if (grid.SelectedRows.Count > 0)
			{
				// Splits a dotted class name at its last dot. For example, "A.B.C" gives "A.B" and
				// "C". A non-empty name with no dot makes LastIndexOf return -1, and Substring(0,
				// -1) throws.
				string className = grid.SelectedRows[0].Cells[m_DETAIL + ".ClassName"].Value.ToString();
				if (className.Length > 0)
				{
					SelectedValue[0] = className.Substring(0, className.LastIndexOf("."));
					SelectedValue[1] = className.Substring(className.LastIndexOf(".") + 1);
				}
				SelectedValue[2] = grid.SelectedKey;
			}
			return this.CloseModalView(SelectedValue);
		}
		#endregion

		#region Internalized Event Handlers
		#endregion

		#region Implementation
		private Result LoadReviewDetailType(IReviewDetailType reviewDetailType)
		{
			Result result = Result.Success;

			SqlBuilder sqlBuilder = new SqlBuilder(reviewDetailType.UserInfo.UsersDefaultProvider);
			sqlBuilder.InitializeQuery();

			DBOperativeCollection dbOperatives = new DBOperativeCollection();
			int licType = reviewDetailType.ReviewType.LicenseType.LicenseTypeKey;

			// Keys of 1 or below apply no license-type filter. Only rows whose ClassName is not
			// the literal string "null" are kept then.
			if (licType > 1)
			{
				dbOperatives.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewDetailType.ReviewType.LicenseType", ComparisonOperator.Equal, reviewDetailType.ReviewType.LicenseType.LicenseTypeKey));
			}
			else
			{
				dbOperatives.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewDetailType.ClassName", ComparisonOperator.NotEqual, "null"));
			}	

			// Always true at this point, because both branches above add exactly one operative.
			if (dbOperatives.Count > 0)
			{
				sqlBuilder.SetAllWhereOperatives(dbOperatives);
			}

			//Add the tables
			sqlBuilder.AddTableToQuery("CDR.BusinessLicense", m_DETAIL);
			sqlBuilder.AddTableToQuery("CDR.BusinessLicense", "ReviewDetailType.ReviewType.LicenseType");
			sqlBuilder.AddTableToQuery("CDR.BusinessLicense", "ReviewDetailType.AddOnConditionFormula");
			sqlBuilder.AddTableToQuery("CDR.BusinessLicense", "ReviewDetailType.ReviewType.AddOnProcessState");

			//Add the columns
			sqlBuilder.AddSelectColumn("CDR.BusinessLicense", "ReviewDetailType.ReviewDetailTypeKey");
			sqlBuilder.AddSelectColumn("CDR.BusinessLicense", "ReviewDetailType.Description");
			sqlBuilder.AddSelectColumn("CDR.BusinessLicense", "ReviewDetailType.AddOnConditionFormula.HandlerDisplayName");
			sqlBuilder.AddSelectColumn("CDR.BusinessLicense", "ReviewDetailType.DisplayOrder");
			sqlBuilder.AddSelectColumn("CDR.BusinessLicense", "ReviewDetailType.PagePath");
			sqlBuilder.AddSelectColumn("CDR.BusinessLicense", "ReviewDetailType.ClassName");
			sqlBuilder.AddSelectColumn("CDR.BusinessLicense", "ReviewDetailType.AccessItem");

			//Add OrderBy
			sqlBuilder.AddOrderBy("CDR.BusinessLicense", "ReviewDetailType.Description");

			// Execute the SQL
			DataSetPager revPager;
			// With RestrictResults set, this first query only gathers candidate rows. Rows the
			// user may not add are collected and excluded by re-running the query with a NotIn
			// filter on their keys.
			result = sqlBuilder.ExecuteSql(out revPager);
			if (result.IsSuccess && RestrictResults)
			{
				ArrayList deleteRows = new ArrayList();

				foreach (DataRow row in revPager.Tables[0].Rows)
				{
					// These are raw database column names, not the logical "ReviewDetailType..."
					// paths used when building the query.
					int currentReviewDetailTypeKey = Converter.CastToInt(row["APLICREVDTLTYPEKEY"]);
					int accIntValue = this.CurrentUser.GetProvider().GetInt(row["ACCESSID"]);
					// Access IDs of 0 and 1 are treated as unassigned, and those rows are always
					// excluded.
					if(accIntValue != 0 && accIntValue != 1)
					{
						string accCodeValue = "";
						Result tempResult = this.CurrentUser.GetAccPath(accIntValue, ref accCodeValue);
						if (tempResult.IsSuccess)
						{
							// Drops the last path segment and checks "<parent>/Add" instead. For
							// example, "X/Y/Z" is checked as "X/Y/Add". A path with no "/" gives
							// loc -1, and Remove then throws.
							int loc = accCodeValue.LastIndexOf("/");
							accCodeValue = accCodeValue.Remove(loc, accCodeValue.Length - loc);
							if (!CurrentUser.HaveAccRight(accCodeValue + "/Add"))
							{
								deleteRows.Add(currentReviewDetailTypeKey);
							}
						}
						else
						{
							deleteRows.Add(currentReviewDetailTypeKey);
						}
					}
					else
					{
						deleteRows.Add(currentReviewDetailTypeKey);
					}
				}

				if(result.IsSuccess && deleteRows.Count > 0)
				{
					// Reuses the same operative collection, so the original license-type or
					// ClassName filter stays in place alongside the exclusion list.
					dbOperatives.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewDetailType.ReviewDetailTypeKey", ComparisonOperator.NotIn, deleteRows));
					sqlBuilder.SetAllWhereOperatives(dbOperatives);
					result = sqlBuilder.ExecuteSql(out revPager);
				}
			}

			if(result.IsSuccess)
			{
				GridState grid = (GridState) GetControlValue(ReviewDetailTypeGridID);

				// If the query failed, revPager may be unassigned or null here. The result check
				// above prevents reaching this point in that case.
				if (revPager.Tables.Count > 0)
				{
					DataTablePager table = revPager.Tables[0];
					if (grid != null)
					{
						grid.AddData(table);
					}
					else if (grid == null)
					{
						//If the grid is not found in the search 
						Grid g = (Grid) FindControl(ReviewDetailTypeGridID);
						if (g != null)
						{
							g.AddData(table);
						}
					}
				}
			}
			return result;
		}
		#endregion
	}
}
