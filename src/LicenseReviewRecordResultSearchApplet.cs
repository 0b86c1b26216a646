/*
 * Drives the business license review search screen. It limits the search to reviews without a
 * result code, optionally narrowed to one license number kept in session, and turns grid
 * selections into calls to the single-review or group result applets. InitView(oKey) stores the
 * license number that PerformSearch later reads, and CleanUpStateSettings removes it. Each popup
 * pairs an opening method with a callback, passing state through session or through the returned
 * GridState. OnUpdateGrid reruns the search after a result applet closes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Concrete;
using Welririx.Core.Data;
using Welririx.Core.Environment;
using Welririx.CDR;
using Welririx.Resources;
using Welririx.Search;
using Welririx.UI.Web.Events;
using Converter = Welririx.Core.Converter;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Summary description for LicenseReviewRecordResultSearchApplet.
    /// </summary>
    public class LicenseReviewRecordResultSearchApplet : SearchApplet
    {
        /// <summary>
        /// OnRecordResult shows this when GetMultipleReviewKeys finds no selected rows.
        /// </summary>
        private const string NOREVIEWMSG = "No reviews are selected in the grid.";
        /// <summary>
        /// Constructor for the class; nothing currently notable going on here.
        /// </summary>
        public LicenseReviewRecordResultSearchApplet()
        {
        }

        /// <summary>
        /// Session key for the license number passed to InitView(oKey); the VContext.InstanceId
        /// prefix gives each applet instance its own value.
        /// </summary>
        private string KeyValue
        {
            get 
            { 
                return VContext.InstanceId + "_InfoViewerInitVal"; 
            }
        }

        /// <summary>
        /// Session key for the ID of the control that TradeLicensesPopup was opened from;
        /// PopupClosed reads it back.
        /// </summary>
        protected string SessionPopupSource
        {
            get
            {
                return VContext.InstanceId + "_SOURCE";
            }
        }

        ///<summary>
        /// This method is called to intiate of the application;  As the user navigates from application to application
        ///    through the portal this method is called
        /// </summary>
        /// <param name="oKey">usually an id for one unit of an item; not used for this class.  Passed to instantiate the project variable
        ///  next</param>
        public override Result InitView(object oKey) 
        {
            Result res = Result.Success;
            // oKey must be a string or null, or this cast throws. A null is stored as is, and
            // PerformSearch then skips the license filter.
            string sLicNbr = (string)oKey;
            VContext.Session[KeyValue] = sLicNbr;
            
            //a filter to only select reviews that have no resultcode
            
            DBOperativeCollection whereOps = new DBOperativeCollection();
            whereOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult.Code", ComparisonOperator.Equal, " "));
            whereOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.LicenseApplication.LicenseNumber", ComparisonOperator.Equal, sLicNbr));
            // The assigned-employee condition is added only when the user's EmployeeID is not a
            // single space.
            if (CurrentUser.Employee.EmployeeID != " ")
            { 
                whereOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.AssignedTo.EmployeeID", ComparisonOperator.Equal, CurrentUser.Employee.EmployeeID.ToString()));
            }
            InitView(false, true, PagePath + "/LicenseReviewRecordResultSearch.ascx");
            return res;
        }

        public override Result InitView()
        {
            //a filter to only select reviews that have no resultcode            
            DBOperativeCollection whereOps = new DBOperativeCollection();
            whereOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult.Code", ComparisonOperator.Equal, " "));
            if (CurrentUser.Employee.EmployeeID != " ")
            { 
                whereOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.AssignedTo.EmployeeID", ComparisonOperator.Equal, CurrentUser.Employee.EmployeeID.ToString()));
            }
            // Passes the result-code and employee conditions to the base search setup together
            // with the user-control path.
            return base.InitView(true, this.PagePath + @"/LicenseReviewRecordResultSearch.ascx", whereOps);

        }

        public override Result PerformSearch()
        {
            Result res = Result.Success;
            DBOperativeCollection whereOps = new DBOperativeCollection();
            DBOperativeCollection codeFilter = new DBOperativeCollection();
            // A review counts as unresolved when its result code is null, empty or a single space.
            // The three conditions are nested and joined with OR, so a review that matches any one
            // of them passes this group.
            codeFilter.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult.Code", ComparisonOperator.IsNull));
            codeFilter.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult.Code", ComparisonOperator.Equal, ""));
            codeFilter.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult.Code", ComparisonOperator.Equal, " "));
            whereOps.Add(new IDOpNestCollection(codeFilter, Concatinator.OR, Concatinator.None));
                      
            // The license filter applies only after InitView(oKey) has stored a number in session.
            if (VContext.Session[KeyValue] != null)
            {
                string sKey = VContext.Session[KeyValue].ToString();
                whereOps.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.LicenseApplication.LicenseNumber", ComparisonOperator.Equal, sKey));
            }
                       
            res = base.PerformSearchAddingWhereOps(whereOps);
            return res;
        }

        public Result OnGroupNamePopup()
        {
            Result res = Result.Success;
            string groupName = GetControlValueContaining("ebGroupName").ToString();

            // The current group-name text is handed to the group popup, and OnGroupClosePopup
            // receives the popup's selection.
            res = CallChildApplet("Welririx.CDR.ApplicationGroupPopupApplet", new EventDelegate(OnGroupClosePopup), true, CDRProductFamily.BusinessLicense, groupName);

            return res;
        }

        public Result OnGroupClosePopup(params object[] val)
        {
            Result res = Result.Success;
            // The popup returns its grid as the first value; any other value leaves state
            // unchanged.
            if ((val != null) && (val.Length > 0) && (val[0] is GridState))
            {
                GridState gridState = val[0] as GridState;

                if ((gridState != null) && (gridState.SelectedRows.Count > 0))
                {
                    foreach (Welririx.UI.Web.Controls.GridState.GridRow row in gridState.SelectedRows)
                    {
                        foreach (Welririx.UI.Web.Controls.GridState.GridCell cell in row.Cells)
                        {
                            if (cell.Column.ID != null)
                            {
                                if (cell.Column.Bind.CompareTo("ApplicationGroup.ApplicationGroupKey") == 0)
                                {
                                    // int.Parse throws if the key cell is not numeric. Only keys
                                    // greater than 1 are saved, so a key of 1 or less leaves any
                                    // earlier ApGroupKey in place.
                                    int iGroupKey = int.Parse(cell.Value.ToString());
                                    if (iGroupKey > 1)
                                    {
                                        SaveStateValue("ApGroupKey", iGroupKey);
                                    }
                                }
                                else if (cell.Column.Bind.CompareTo("ApplicationGroup.ApplicationGroupName") == 0)
                                {
                                    // The chosen group name is written into the control identified
                                    // by VContext.SourceID.
                                    SetControlValue(VContext.SourceID, cell.Value.ToString());
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        public Result OnRecordResultFromGIS(ComponentList cl)
        {
            Result res = Result.Success;
            if (cl.Count > 0)
            {
                // Each component must implement IReview, or this cast throws. With keys {12, 15}
                // the group applet receives both; with {12} the single applet receives 12. An
                // empty list returns Success without opening anything.
                int[] keySet = cl.Select(x => ((IReview)x).ReviewKey).ToArray();
                if (keySet.Length > 1)
                { 
                    res += CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultGroupApplet", null, new object[] { keySet });
                }
                else
                { 
                    res += CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", null, new object[] { keySet[0] });                
                }
            }
            return res;
        }

        /// <summary>
        /// Supports the OnClick event for the result button on the Business License Review Query
        /// </summary>
        /// <returns></returns>
        public Result OnRecordResult()
        {
            Result res = Result.Success;
            // GetMultipleReviewKeys returns null when no rows are selected; otherwise it returns
            // an array with one slot per selected row.
            int[] reviewKeys = GetMultipleReviewKeys();
            if (reviewKeys != null)
            {
                if (reviewKeys.Length == 1)
                { 
                    // Both branches register OnUpdateGrid, so the grid can be refreshed when the
                    // child applet closes.
                    base.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", new EventDelegate(OnUpdateGrid), new object[] { reviewKeys[0] });
                }
                else
                    base.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultGroupApplet", new EventDelegate(OnUpdateGrid), new object[] { reviewKeys });
            }
            else
            {
                base.OpenMessageBox(NOREVIEWMSG);
            }
            return res;
        }

        public Result OnUpdateGrid(params object[] vals)
        {
            Result res = Result.Success;
            // The child applet reports back with a bool as its first value. The search reruns only
            // when that value is true, and a first value that is not a bool makes this cast throw.
            if (vals.Length > 0 && (bool)vals[0])
            {
                res = this.PerformSearch();
                if (res.IsSuccess)
                {                                        
                    GridState gridState = (GridState)GetControlValContaining("gTradeReviews");
                    if (gridState != null)
                    { 
                        // Selections are cleared after the refresh so that no rows stay selected
                        // in the new results.
                        res = gridState.ClearSelections();
                    }
                }
            }
            return res;
        }

        private int GetReviewKey()
        {
            int iReviewKey = 0;
            string sGrid = "";
            foreach (DictionaryEntry entry in VContext.ControlValues)
            {
                // The first control-value key that ends with gTradeReviews is taken as the grid's
                // ID.
                if (entry.Key.ToString().EndsWith("gTradeReviews"))
                {
                    sGrid = entry.Key.ToString();
                    break;
                }
            }
            if (sGrid != null)
            {
                GridState gridState = GetControlValue(sGrid) as GridState;
                if ((gridState != null) && (gridState.SelectedKey != null))
                {
                    if (gridState.SelectedRows.Count > 0)
                    {
                        // The break leaves only the cell loop. With several selected rows, the key
                        // from the last row that has a Review.ReviewKey cell is returned, and 0 is
                        // returned when no such cell is found.
                        foreach (GridState.GridRow row in gridState.SelectedRows)
                        {
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if (cell.Column.ID != null)
                                {
                                    if (cell.Column.Bind.CompareTo("Review.ReviewKey") == 0)
                                    { 
                                        iReviewKey = int.Parse(cell.Value.ToString());
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Shown when the grid has no selected key; the method then returns 0.
                    OpenMessageBox("Select a row from the grid.");
                }

            }

            return iReviewKey;
        }

        private int[] GetMultipleReviewKeys()
        {
            int[] reviewKeys = null;
            int i = 0;
            // The grid's control ID is looked up through SearchApplet.EditBoxGridName, not by name
            // suffix as in GetReviewKey.
            string gridWidget = VContext.ControlValues[SearchApplet.EditBoxGridName] as string;
            if (gridWidget != null)
            {
                GridState gridState = GetControlValue(gridWidget) as GridState;
                if ((gridState != null) && (gridState.SelectedRows.Count > 0))
                {
                    // The array is sized by the selected-row count and filled in row order, so
                    // three selected rows give three slots. A row without a Review.ReviewKey cell
                    // leaves a trailing slot at 0.
                    reviewKeys = new int[gridState.SelectedRows.Count];
                    foreach (GridState.GridRow row in gridState.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            if (cell.Column.ID != null)
                            {
                                if (cell.Column.Bind.CompareTo("Review.ReviewKey") == 0)
                                {
                                    reviewKeys[i] = int.Parse(cell.Value.ToString());
                                    i++;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return reviewKeys;
        } //GetMultipleReviewKeys

        public Result TradeLicensesPopup()
        {
            Result res = Result.Success;

            // The single true value is handed to the licenses popup as its startup argument.
            object[] infoObject = new object[] { true };

            // Remembers which control opened the popup, because PopupClosed needs that ID to write
            // the chosen license back.
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            res = CallChildApplet("Welririx.CDR.BusinessLicense.LicensesPopupApplet", new EventDelegate(PopupClosed), infoObject);

            return res;
        }

        public Result PopupClosed(params object[] info)
        {
            if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
            {
                string sWidgetId = (string)VContext.Session[SessionPopupSource];
                // Removing the entry here means the stored ID is used for one close only.
                VContext.Session.Remove(SessionPopupSource);

                GridState grd = info[0] as GridState;

                if (grd.SelectedKey != null)
                {
                    // The selected key is converted to a string and written into the remembered
                    // control. With no selected key, nothing is set and Success is returned.
                    return SetControlValue(sWidgetId, Converter.CastToString(grd.SelectedKey));
                }

            }
            return Result.Success;
        }

        /// <summary>
        /// This function cleans up session variable used in this applet
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Base cleanup runs first. Then the license number stored by InitView(oKey) is
            // removed, so later searches carry no license filter.
            base.CleanUpStateSettings();
            VContext.Session.Remove(KeyValue);

        }
    }
}
