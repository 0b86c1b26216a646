/*
 * Builds a to-do list of open license reviews assigned to an employee. ReturnDataTable runs the
 * single query behind the list: review, license and address columns, filtered by assignee, by a
 * blank review result and by a grace period that has not expired. InitializeToDoListGrid defines
 * the grid columns and loads the first data. UpdateToDoListGrid and LoadNotResolvedReview reload
 * the same query later. The "Record Results" command opens a child applet on the selected review,
 * and closing it reloads the list. Grid ids and the reviewer id are kept in applet state between
 * requests.
 */
using System;
using System.Collections.Specialized;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Property;

namespace Welririx.CDR.BusinessLicense
{

	public class LicenseReviewCheckToDoListApplet : VisualApplet, IToDoList
	{
		private const string m_REV = "Review";
		private const string m_REV_GRID_ID = "gTradeReview";

		/// <summary>
		/// Kept in applet state under "gTradeReview" so it lasts between requests. It stays null
		/// until SetToDoListGridId runs, and then LoadDataTableToGridState falls back to the
		/// "GridID" state value.
		/// </summary>
		private string m_DispGridId
		{
			get
			{
				return GetStateValue(m_REV_GRID_ID) as string;
			}
			set
			{
				SaveStateValue(m_REV_GRID_ID, value);
			}
		}

		/// <summary>
		/// Replaces the component list with one new Review whose AssignedTo is the current user's
		/// employee, registered as "Review". This runs only if the base defaults succeed. On an
		/// exception the error box opens and the last result is returned.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result rtn = Result.Success;

			try
			{
				rtn = base.SetDefaultValues();
				if (rtn.IsSuccess)
				{
					rtn = this.CompList.Clear();

					if (rtn.IsSuccess)
					{
						IReview review = (IReview)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.Review", null, this.CurrentUser);

						if (review != null)
						{
							review.AssignedTo.EmployeeID = this.CurrentUser.Employee.EmployeeID;
							this.CompList.Add(review, m_REV);
						}
					}
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rtn;
		}      

		/// <summary>
		/// Removes the state keys this applet writes, plus "CurrentPage", so a later session starts
		/// without stale grid or reviewer ids.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_REV_GRID_ID);
			ClearStateValue("CurrentPage");
			ClearStateValue("ReviewerID");
			ClearStateValue("GridID");
		}

		/// <summary>
		/// Maps the "Review" component to the to-do list page.
		/// </summary>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			BusObjColl.Add(new BusObjPageItem("LicenseReviewCheckToDoList.aspx", "Welririx.CDR.BusinessLicense", m_REV));
			return Result.Success;
		}

		public Result InitView(object key)
		{
			return Result.Success;
		}

		/// <summary>
		/// Filters by the passed user's employee, not the current user, and ignores gridId and
		/// parameters. A null gstate receives no data, but Success is still returned.
		/// </summary>
		public Result UpdateToDoListGrid(string gridId, GridState gstate, IAccessUser user, StringDictionary parameters)
		{
			DataTablePager dt;

			ReturnDataTable(user.Employee.EmployeeID, out dt);

			if (gstate != null)
				gstate.AddData(dt, false);

			return Result.Success;
		}

		public Result SetToDoListGridId(string gridId)
		{
			this.m_DispGridId = gridId;

			return Result.Success;
		}

		/// <summary>
		/// Clears any existing columns before adding new ones, so repeated calls don't duplicate
		/// them. The sort column "SUSPDT" is the Due Date column added below. GridID saved here is
		/// the fallback for LoadDataTableToGridState.
		/// </summary>
		public Result InitializeToDoListGrid(Welririx.UI.Web.Controls.Grid grid, IAccessUser user, StringDictionary parameters)
		{
			Welririx.UI.Web.Controls.Grid gGrid = grid;
			gGrid.Columns.Clear();
			gGrid.UseBindForId = true;
			gGrid.MultiSelect = false;
			gGrid.SortColumn = "SUSPDT";

			SaveStateValue("GridID", grid.ID);

			SaveStateValue("ReviewerID", user.Employee.EmployeeID);

			DataTablePager dataTablePager;
			ReturnDataTable(user.Employee.EmployeeID, out dataTablePager);
			
			// Zooming opens the review viewer applet with this row's review key.
			GridColumn gc = new GridColumn("APTRADEREVIEWKEY", "Review #", "Review.ReviewKey");
			gc.DataType = DataType.String;
			gc.ZoomColumn = "APTRADEREVIEWKEY";
			gc.DecimalPlaces = 0;
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gc.Zoom = "Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet";

			gGrid.Columns.Add(gc);

			// Drawn by the address columns applet in compact mode, from the address columns that
			// address.GetSearchParams adds in ReturnDataTable.
			gc = new GridColumn("ADDRKEY", "Address", "Review.LicenseApplication.Address");
			gc.SourceMoniker = "Welririx.Property.AddressColumnsApplet";
			gc.SourceMode = "Compact";
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

			gc = new GridColumn("REVIEWTYPE", "Review Type", "Review.ReviewType.Code");
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

			gc = new GridColumn("TYPENO", "#", "Review.ReviewTypeNumber");
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

			// Zooms on APTRADEKEY, so the hidden license key column added below must stay in the
			// grid.
			gc = new GridColumn("APNO", "License #", "Review.LicenseApplication.LicenseNumber");
			gc.ZoomColumn = "APTRADEKEY";
			gc.Zoom = "Welririx.CDR.BusinessLicense.LicApplicationViewerApplet";
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

			gc = new GridColumn("APTYPE", "License Type", "Review.LicenseApplication.LicenseType.LicenseType");
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

			gc = new GridColumn("ISSDTTM", "Issued", "Review.IssuedDateTime");
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

			gc = new GridColumn("SUSPDT", "Due Date", "Review.DueDate");
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

            gc = new GridColumn("APTRADEKEY", "", "Review.LicenseApplication.LicenseKey");
			gc.HideAlways = true;
			gc.Moniker = "Welririx.CDR.BusinessLicense.Review";
			gGrid.Columns.Add(gc);

			// SelectedKey read in OnRecordResult comes from this column.
			gGrid.KeyColumn = "APTRADEREVIEWKEY";

			gGrid.AddData(dataTablePager);

			return Result.Success;
		}

		public Result PopulateToDoListActionCommands(MenuCommandCollection commands)
		{
			commands.Add(new MenuCommand("Record Results", "OnRecordResult"));
			return Result.Success;
		}

		/// <summary>
		/// Reads the selected review key from the grid state and opens the record-result applet for
		/// it. With nothing selected, Key stays 0 and the method returns Success without opening
		/// anything. Only keys greater than 1 open the applet, and the unboxing cast needs the
		/// stored key to be an int.
		/// </summary>
		public Result OnRecordResult(string sGridId)
		{
			Result rtn = Result.Success;
			GridState gs =  GetControlValue(sGridId) as GridState;
			int Key = 0;
			object o = gs.SelectedKey;
			if(o != null)
				Key = (int)o;
            if (Key > 1)
				CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", new EventDelegate(OnRecordResultClosed), Key);
			return rtn;
		}

		public Result OnValidate()
		{
			return Result.Success;
		}

		/// <summary>
		/// An "ebReviewer" value that is null, empty or only whitespace (for example "  ") becomes
		/// null. LoadNotResolvedReview then uses the current user's employee.
		/// </summary>
		public Result ReloadReview()
		{
			Result rtn = Result.Success;

			try
			{
				object o = GetControlValue("ebReviewer");
				string sEmployeeID = null;
				if (o != null && o.ToString().Trim().Length > 0)
					sEmployeeID = o.ToString();
                
                rtn = LoadNotResolvedReview(sEmployeeID);
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			
			return rtn;
		}

		/// <summary>
		/// Refreshes the list after results are recorded, because a recorded review can drop out of
		/// the blank-result filter.
		/// </summary>
		public Result OnRecordResultClosed(params object[] obj)
		{
			return ReloadReview();
		}

		public Result ReviewerPopupSearch()
		{
			// The popup searches Employee records by EmployeeID. Its result goes back through
			// SystemPopupClosed.
			return CallChildApplet("Welririx.Resources.InspectorPopupApplet", new EventDelegate(SystemPopupClosed), true, true, "Welririx.Resources.Employee", "Employee.EmployeeID");
		}

		/// <summary>
		/// In a view page the live Grid control gets the data. Otherwise the stored GridState does,
		/// keyed by the display grid id.
		/// </summary>
		private Result LoadNotResolvedReview(string sEmployeeID)
		{
			Result rtn = Result.Success;

			try
			{
				bool inViewPage = base.InViewPage;
				DataTablePager dataTablePager = null;
								
                if (sEmployeeID == null)
                    sEmployeeID = this.CurrentUser.Employee.EmployeeID;

				rtn = ReturnDataTable(sEmployeeID, out dataTablePager);

				if (rtn.IsSuccess)
				{
					if (inViewPage)
						rtn = LoadDataTableToGrid(dataTablePager, m_DispGridId);
					else
						rtn = LoadDataTableToGridState(dataTablePager, m_DispGridId);
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rtn;
		}

		/// <summary>
		/// Returns error 32004 when the table is null or no control has this id. A control of
		/// another type fails the cast and goes to the error box.
		/// </summary>
		private Result LoadDataTableToGrid(DataTablePager table, string sGridName)
		{
			Result rtn = Result.Success;
			try
			{
				Welririx.UI.Web.Controls.Grid gridControl = (Welririx.UI.Web.Controls.Grid)this.FindControl(sGridName);
				if (table != null && gridControl != null)
				{
					rtn = gridControl.AddData(table);
				}
				else
					rtn = new Result(32004, ResultSeverity.Error, "Invalid data table or grid found while loading search results.");
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rtn;
		}

		private Result LoadDataTableToGridState(DataTablePager table, string sGridName)
		{
			Result rtn = Result.Success;
			try
			{
				if(sGridName == null)
					sGridName = (string) GetStateValue("GridID");
				GridState gStateControl = GetControlValue(sGridName) as GridState;
				if (table != null && gStateControl != null)
				{
					rtn = gStateControl.AddData(table);
				}
				else
					rtn = new Result(32004, ResultSeverity.Error, "Invalid data table or grid found while loading search results.");
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rtn;
		}

		/// <summary>
		/// dt stays null unless every schema step and the select succeed. A failed schema step
		/// returns its result at once.
		/// </summary>
		private Result ReturnDataTable(string sEmployeeID, out DataTablePager dt)
		{
			Result rtn = Result.Success;
			dt = null;

			try
			{
                DBOperativeCollection dbCols = new DBOperativeCollection();

				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewKey"));
				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewType.Code"));
				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewTypeNumber"));
				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.DueDate"));
				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.IssuedDateTime"));

				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.LicenseApplication.LicenseNumber"));
				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.LicenseApplication.LicenseType.LicenseType"));
				dbCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.LicenseApplication.LicenseKey"));

				Welririx.Property.IAddress address = (IAddress)ServerApplication.NewComponent("Welririx.Property.Address", null, base.CurrentUser);
				rtn = address.GetSearchParams("CDR.BusinessLicense", "Review.LicenseApplication.Address", dbCols, null, null, false, false);

				DBOperativeCollection dbOps = new DBOperativeCollection();
				dbOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.AssignedTo", ComparisonOperator.eq, sEmployeeID));
				// Only reviews whose result equals a single space are listed.
				dbOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult", ComparisonOperator.eq, " "));

                // The two grace-period conditions are joined with OR, and the group is joined with
                // AND to the assignee and result filters. So a review shows if its license's grace
                // period ends after today or has no end date.
                DBOperativeCollection outstandingReviewClause = new DBOperativeCollection();
                outstandingReviewClause.Add<IReview>(x => x.LicenseApplication.GracePeriodExpireDate > ServerApplication.GetDateToday());
                outstandingReviewClause.Add<IReview>(x => x.LicenseApplication.GracePeriodExpireDate == null);
                dbOps.Add(new IDOpNestCollection(outstandingReviewClause, Concatinator.or, Concatinator.and));
				
				DataSource dataSource = new DataSource();
				if (dataSource != null)
				{
					// The schema is built from the license application, then extended with license
					// type, address tables and review type, to cover every column in dbCols.
					SchemaLoader sl = ServerApplication.GetSchemaLoader(base.CurrentUser.GetProvider());
					CDBSchema Schema = null;
					rtn = sl.GenerateSchemaByCommonID("CDR.BusinessLicense", "Review.LicenseApplication", ref Schema);
					if (!rtn.IsSuccess)
						return rtn;
					rtn = sl.AddToSchemaByCommonID("CDR.BusinessLicense", "Review.LicenseApplication.LicenseType", ref Schema);
					if (!rtn.IsSuccess)
						return rtn;
					rtn = address.AddTablesToSchema(sl, "CDR.BusinessLicense", "Review.LicenseApplication.Address", ref Schema);
					if (!rtn.IsSuccess)
						return rtn;
					rtn = sl.AddToSchemaByCommonID("CDR.BusinessLicense", "Review.ReviewType", ref Schema);
					if (!rtn.IsSuccess)
						return rtn;

					rtn = dataSource.Init(Schema, base.CurrentUser.GetProvider());
					if (rtn.IsSuccess)
					{
						DataSetPager dataSetPager = null;
						// The select flattens the joined schema into one table, and that first
						// table becomes the result.
						rtn = dataSource.Select_AsSingleTable(dbCols, dbOps, null, ref dataSetPager);
						if (rtn.IsSuccess)
							dt = dataSetPager.Tables[0];
					}					
				}
			}
			catch (Exception ex)
				{ OpenErrorBox(ex); }
			
			return rtn;
		}
	}
}
