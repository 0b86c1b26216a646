/*
 * Drives a search popup that lists business license review types, narrowed by the caller's license
 * application type, process state, status code and the user's access rights. Each InitView
 * overload records its inputs in session entries keyed by instance ID and in applet state.
 * PerformSearch turns the stored type and process state into query criteria and adds effective and
 * expire date windows. LoadGridData then prunes rows by access, by whether a license type was
 * given, and by the endorsement use of each type's add-on process state. CleanUpStateSettings
 * removes the same entries, and every keyed InitView overload must store its key after calling
 * InitView(modal), which resets it to 1.
 */
using System;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Search;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
    public class LicenseReviewTypePopupApplet : SearchApplet
    {
        /// <summary>
        /// Key under which the review passed to InitView is kept in CompList;
        /// RemoveTypesWithoutAccess reads it back to find the application status.
        /// </summary>
        private const string m_Review = "Review";

        public LicenseReviewTypePopupApplet()
        {
            this.DefaultTitle = "Review Type Popup";
        }

        /// <summary>
        /// Prefixing with the instance ID keeps each popup instance's application type apart in the
        /// shared session; a stored value of 1 or less means no single license type.
        /// </summary>
        protected string SessionApplTypeKey
        {
            get
            {
                return this.VContext.InstanceId + "_APPLTYPEKEY";
            }
        }

        protected string SessionApplStatusCode
        {
            get
            {
                return this.VContext.InstanceId + "_APPSTATUSCODE";
            }
        }

        /// <summary>
        /// Set only by InitView overloads; when true, LoadGridData drops rows the user has no
        /// create rights for. Unset state reads as false.
        /// </summary>
        protected bool RestrictResults
        {
            get
            {
                return GetStateValue("RestrictResults") == null ? false : (bool)GetStateValue("RestrictResults");
            }
            set
            {
                SaveStateValue("RestrictResults", value);
            }
        }

        /// <summary>
        /// When true and the stored application type is 1 or less, LoadGridData empties the grid
        /// instead of listing every type.
        /// </summary>
        protected bool MustHaveLicenseType
        {
            get
            {
                if (GetStateValue("MustHaveLicenseType") == null)
                    return false;
                return (bool)GetStateValue("MustHaveLicenseType");
            }
            set
            {
                SaveStateValue("MustHaveLicenseType", value);
            }
        }

        /// <summary>
        /// Compared in LoadGridData with each review type's add-on process state: a type is kept
        /// only when its endorsement use matches this flag.
        /// </summary>
        protected bool ForEndorsements
        {
            get
            {
                if (GetStateValue("ForEndorsements") == null)
                    return false;
                return (bool)GetStateValue("ForEndorsements");
            }
            set
            {
                SaveStateValue("ForEndorsements", value);
            }
        }

        /// <summary>
        /// When true, LoadGridData skips the add-on process state check entirely; only the string
        /// overload of InitView sets it.
        /// </summary>
        protected bool ShowAllTypes
        {
            get
            {
                if (GetStateValue("ShowAllTypes") == null)
                    return false;
                return (bool)GetStateValue("ShowAllTypes");
            }
            set
            {
                SaveStateValue("ShowAllTypes", value);
            }
        }

        /// <summary>
        /// Every InitView overload stores the application type in session (1 when it is given none).
        /// A key of 1 or less shows the license type column, since rows are not
        /// narrowed to one type then.
        /// </summary>
        protected override Result InitialLoad()
        {
            // The cast relies on an InitView overload having stored the key before the first load.
            int nApplTypeKey = (int)this.VContext.Session[this.SessionApplTypeKey];
            if (nApplTypeKey <= 1)
            {
                // A missing column control is ignored, so templates without it still load.
                GridColumn gcLicenseType = (GridColumn)FindControl("gcLicenseType");
                if (gcLicenseType != null)
                    gcLicenseType.HideAlways = false;
            }

            return base.InitialLoad();
        }

        public override Result InitView()
        {
            // 1 is the marker for no license type; PerformSearch and LoadGridData treat any key of
            // 1 or less as unfiltered.
            this.VContext.Session[this.SessionApplTypeKey] = 1;
            return base.InitView(true, base.PagePath + "/" + "LicenseReviewTypePopup.ascx");
        }

        public Result InitView(bool modal)
        {
            this.VContext.Session[this.SessionApplTypeKey] = 1;
            return base.InitView(modal, true, base.PagePath + "/" + "LicenseReviewTypePopup.ascx");
        }

        public Result InitView(bool modal, DBOperativeCollection wheres)
        {
            this.VContext.Session[this.SessionApplTypeKey] = 1;
            return base.InitView(modal, true, base.PagePath + "/" + "LicenseReviewTypePopup.ascx", wheres);
        }

		public Result InitView(bool modal, int nLicenseApplTypeKey, int nProcessStateKey)
		{
			Result result = InitView(modal);

			// Written after InitView(modal), which stores 1, so this key is the one that remains.
			this.VContext.Session[this.SessionApplTypeKey] = nLicenseApplTypeKey;
            // Read by PerformSearch; a value above 1 adds a filter on the review type's add-on
            // process state.
            this.SaveStateValue("ProcessStateKey", nProcessStateKey);
			return result;
		}

        public Result InitView(bool modal, int nLicenseApplTypeKey, string sShowAll)
        {
            // Only "true" in any letter case sets the flag, e.g. "True" sets it and "yes" does
            // not; null, empty or other text leaves it as it was.
            if (sShowAll != null && sShowAll.Length > 0 && sShowAll.ToUpper() == "TRUE")
                this.ShowAllTypes = true;

            return InitView(modal, nLicenseApplTypeKey);

        }

		public Result InitView(bool modal, int nLicenseApplTypeKey)
		{
			Result result = InitView(modal);

			this.VContext.Session[this.SessionApplTypeKey] = nLicenseApplTypeKey;
			return result;
		}

		public Result InitView(bool modal, int nLicenseApplTypeKey, bool restrictResults)
		{
			Result result = InitView(modal);

            // Restriction needs a concrete license type; with a key of 1 or less the flag is left
            // as it was.
            if (nLicenseApplTypeKey > 1)
    			this.RestrictResults = restrictResults;
			this.VContext.Session[this.SessionApplTypeKey] = nLicenseApplTypeKey;
			return result;
		}

        public Result InitView(bool modal, int nLicenseApplTypeKey, string sLicenseAppStatusCode, bool restrictResults)
        {
            Result result = InitView(modal);

            // The status code must also be present and not a lone space, since
            // RemoveTypesWithoutAccess builds its status access path from it.
            if (nLicenseApplTypeKey > 1 && sLicenseAppStatusCode != null && sLicenseAppStatusCode.Length > 0 && sLicenseAppStatusCode != " ")
                this.RestrictResults = restrictResults;

            this.VContext.Session[this.SessionApplTypeKey] = nLicenseApplTypeKey;
            // Stored even when blank; RemoveTypesWithoutAccess falls back to it when no review is
            // held in CompList.
            this.VContext.Session[this.SessionApplStatusCode] = sLicenseAppStatusCode;
            return result;
        }

        public Result InitView(bool modal, int nLicenseApplTypeKey, string sLicenseAppStatusCode, bool restrictResults, bool bForEndorsements)
        {
            // Stored for the endorsement check in LoadGridData; the rest of the set-up is done by
            // the four-argument overload.
            this.ForEndorsements = bForEndorsements;
            return InitView(modal, nLicenseApplTypeKey, sLicenseAppStatusCode, restrictResults);
        }

        public Result InitView(bool modal, int nLicenseApplTypeKey, bool restrictResults, bool mustHaveLicenseType)
        {
            this.MustHaveLicenseType = mustHaveLicenseType;
			return InitView(modal, nLicenseApplTypeKey, restrictResults);
        }

		public Result InitView(bool modal, IReview oReview, bool restrictResults, string RevCode, string RevDescription)
        {
			Result result = Result.Success;
			DBOperativeCollection wheres = new DBOperativeCollection();
			
            // Code and description are matched with Like; an empty string adds no criterion, and
            // with neither the plain modal overload runs.
            if (RevCode.Length > 0)
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewType.Code", ComparisonOperator.Like, RevCode));
			
			if (RevDescription.Length > 0)
				wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewType.Description", ComparisonOperator.Like, RevDescription));

			if (wheres.Count > 0)
				result = InitView(modal, wheres);
			else
				result = InitView(modal);

			// Unlike the keyed overloads, the flag is set whatever the license type key is.
			this.RestrictResults = restrictResults;
			// Written after InitView, which stores 1; the type is taken from the review's own
			// application.
			this.VContext.Session[this.SessionApplTypeKey] =  oReview.LicenseApplication.LicenseType.LicenseTypeKey;
			// Holding the review lets RemoveTypesWithoutAccess take the status code from its
			// application rather than from session.
			CompList.Add(oReview, m_Review);
			return result;
        }

		/// <summary>
		/// Adds the popup's own filters to the caller's criteria and hands the combined list to the
		/// base search.
		/// </summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			Result result = Result.Success;
			int nApplTypeKey = (int)this.VContext.Session[this.SessionApplTypeKey];
			// Defaults to 1, meaning no process state filter unless InitView stored a higher key.
			int nProcessStateKey = 1;
			if (GetStateValue("ProcessStateKey") != null)
				nProcessStateKey = (int)GetStateValue("ProcessStateKey");

			if (wheres == null)
			{
				wheres = new DBOperativeCollection();
			}
			else if (wheres.Count > 0 &&  wheres[0].Value != null && wheres[0].Value.ToString().Length == 0)
			{
				// A first criterion whose value is an empty string, e.g. from a blank search
				// field, is dropped rather than sent to the search.
				wheres.RemoveAt(0);
			}
			else if (wheres.Count > 0)
			{
				// Reached only when the first value is null or non-empty; a dropped first
				// criterion skips this rename.
				IDOperativeByCommonID idObjOpTop = wheres[0] as IDOperativeByCommonID;
				// Only a code criterion is renamed; a description criterion keeps its column.
				if (idObjOpTop.QualifiedCommonID.EndsWith(".Code"))
					idObjOpTop.QualifiedCommonID = "ReviewType.Code";
			}

			if (wheres != null)
			{
				// For example, key 7 adds ReviewType.LicenseType.LicenseTypeKey = 7, while key 1
				// lists review types of every license type.
				if (nApplTypeKey > 1)
	                wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewType.LicenseType.LicenseTypeKey", ComparisonOperator.Equals, nApplTypeKey));

				if (nProcessStateKey > 1)
					wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewType.AddOnProcessState.ProcessStateKey", ComparisonOperator.Equals, nProcessStateKey));

				string effectCheck = GetDecoratedName("ckEffectiveOnly");
				// Without the checkbox in the template the date filter always applies; otherwise
				// it applies only when the box is ticked.
				if (effectCheck == null || (bool)GetControlValue(effectCheck))
				{
					string dbGroup = "CDR.BusinessLicense";
					string member = "ReviewType";

					// Each date group is ORed inside and ANDed to the rest, so a type is listed
					// when (EffectiveDate is null or on or before today) and (ExpireDate is null
					// or on or after today).
					DBOperativeCollection effectiveDateWheres = new DBOperativeCollection();
					effectiveDateWheres.Add(new IDOperativeByCommonID(dbGroup, member + ".EffectiveDate",
						ComparisonOperator.IS, "null"));
					effectiveDateWheres.Add(new IDOperativeByCommonID(dbGroup, member + ".EffectiveDate",
						ComparisonOperator.LessThanEquals, ServerApplication.GetDateToday()));
					wheres.Add(new IDOpNestCollection(effectiveDateWheres, Concatinator.OR, Concatinator.AND));

					DBOperativeCollection expireDateWheres = new DBOperativeCollection();
					expireDateWheres.Add(new IDOperativeByCommonID(dbGroup, member + ".ExpireDate",
						ComparisonOperator.IS, "null"));
					expireDateWheres.Add(new IDOperativeByCommonID(dbGroup, member + ".ExpireDate",
						ComparisonOperator.GreaterThanEquals, ServerApplication.GetDateToday()));
					wheres.Add(new IDOpNestCollection(expireDateWheres, Concatinator.OR, Concatinator.AND));
				}
				result = base.PerformSearch(wheres, substitute);
			}
			return result;
		}

		/// <summary>
		/// Session entries are removed only when present, and the outer check skips them when there
		/// is no session at all.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			if (this.VContext.Session != null)
			{
				if (this.VContext.Session[this.SessionApplTypeKey] != null)
					this.VContext.Session.Remove(this.SessionApplTypeKey);

				if (this.VContext.Session[this.SessionApplStatusCode] != null)
					this.VContext.Session.Remove(this.SessionApplStatusCode);
			}
			
			base.CleanUpStateSettings();
			// Clears every state value the InitView overloads and PerformSearch read, so a
			// reopened popup starts from defaults.
			ClearStateValue("RestrictResults");
			ClearStateValue("MustHaveLicenseType");
			ClearStateValue("ProcessStateKey");
            ClearStateValue("ForEndorsements");
            ClearStateValue("ShowAllTypes");
        }

        /// <summary>
        /// Prunes the fetched rows in three passes before the base class binds them: access rights,
        /// required license type, then add-on process state.
        /// </summary>
        protected override Result LoadGridData(DataTablePager table, GridState gridState)
        {
            Result result = Result.Success;
            if (RestrictResults)
            {
                // A failing result from the helper skips the process state pass below, though
                // base.LoadGridData still runs.
                result += RemoveTypesWithoutAccess(ref table);
            }

            if (MustHaveLicenseType)
            {
                int nApplTypeKey = (int)this.VContext.Session[this.SessionApplTypeKey];
                if (nApplTypeKey <= 1)
                {
                    table.Rows.Clear();
                }
            }

            if (result.IsSuccess)
            {
                // One component is reused for every row, cleared and reloaded by that row's
                // REVIEWTYPE code.
                IReviewType reviewType = (IReviewType)NewComponent("Welririx.CDR.BusinessLicense.ReviewType", CurrentUser);

                if (reviewType != null)
                {
                    //Build a list of rows that should not be displayed
                    System.Collections.ArrayList removeRows = new System.Collections.ArrayList();
                    foreach (System.Data.DataRow tableRow in table.Rows)
                    {
                        reviewType.Clear();
                        reviewType.Code = tableRow["REVIEWTYPE"].ToString();
                        reviewType.Load();
                        
                        // Together the two endorsement clauses mean the flags differ: with
                        // ForEndorsements false, a type whose add-on state is used for
                        // endorsements is removed; with it true, a type whose state is not used
                        // for them is removed. A state key of 1 or less keeps the row.
                        if (!this.ShowAllTypes && reviewType.AddOnProcessState.ProcessStateKey > 1 &&
                            (!reviewType.AddOnProcessState.IsUsedForEndorsement || !this.ForEndorsements) &&
                            (reviewType.AddOnProcessState.IsUsedForEndorsement || this.ForEndorsements))
                            removeRows.Add(tableRow);
                    }
                    //Remove rows that should not be displayed
                    foreach (System.Data.DataRow removeRow in removeRows)
                    {
                        // Rows are removed after the loop because changing table.Rows while
                        // enumerating it would throw.
                        table.Rows.Remove(removeRow);
                    }
                }
            }

            result += base.LoadGridData(table, gridState);
            return result;
        }

        /// <summary>
        /// Keeps a row when the user may create that review type for this license type, or may
        /// create reviews at the application's current status (or the status code stored by InitView).
        /// Does nothing without a stored review or status code, or without an application type.
        /// </summary>
        private Result RemoveTypesWithoutAccess(ref DataTablePager table)
        {
            Result result = Result.Success;
            System.Collections.ArrayList removeRows = new System.Collections.ArrayList();
            ILicenseType licenseType = (ILicenseType)NewComponent("Welririx.CDR.BusinessLicense.LicenseType");
            if (licenseType != null && this.VContext.Session[this.SessionApplTypeKey] != null)
            {
                IReview oReview = (IReview)CompList.GetByID(m_Review);
                // A stored review wins over the session status code; with neither, no rows are
                // removed.
                string sStatusCode = oReview != null ? oReview.LicenseApplication.BusinessLicenseStatus.Code : (string)this.VContext.Session[this.SessionApplStatusCode];
                if (sStatusCode != null)
                {
                    // The access path uses the license type's name, so the key is loaded to get
                    // it.
                    licenseType.LicenseTypeKey = (int)this.VContext.Session[this.SessionApplTypeKey];
                    licenseType.LoadByKey();

                    string strLicType = licenseType.LicenseType;

                    foreach (System.Data.DataRow tableRow in table.Rows)
                    {
                        string strReviewType = (string)tableRow["REVIEWTYPE"];

                        string[] checkCreateAccess =
                        {
                            "CDR", "Business License", "Application Types", strLicType, "Review", strReviewType, "Create Review", "Create Review"
                        };

                        string[] checkCreateStatusAccess =
                        {
                            "CDR", "Business License", "Status Codes", "Review",
                            "Create Review", "Create", "Status", sStatusCode
                        };

                        // Either right is enough to keep a row; only rows failing both are
                        // collected for removal.
                        if (!CurrentUser.HasAccess(checkCreateAccess) && !CurrentUser.HasAccess(checkCreateStatusAccess))
                            removeRows.Add(tableRow);
                    }

                    //Remove rows that should not be displayed
                    foreach (System.Data.DataRow removeRow in removeRows)
                    {
                        table.Rows.Remove(removeRow);
                    }
                }
            }

            return result;
        }
    }
}
