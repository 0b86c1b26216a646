/*
 * Runs the modal page where a user records the result of a business license review and manages its
 * problems, details and attachments. SetDefaultValues fills the component list with two review
 * components and one review problem component. InitView loads the review by key, opens
 * LicenseReviewRecordResult.aspx and stores the page name in "CurrentPage". InitialLoad then fills
 * the tabs and applies access rights worked out from the license type, review type and license
 * status. OnRecordResultSave either records the result at once or opens a re-review or
 * resolve-information window whose OK handler closes the window naming SaveReview. State values
 * such as "CurrentPage", "CurrentAction", "CurrentReviewType" and "Updated", plus a per-instance
 * session key holding the control that opened a popup, carry data between these postback events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Keeps its working objects in CompList under the three IDs below, and its per-window flags in
	/// state values and the session, so every event handler starts by fetching them again.
	/// </summary>
	public class LicenseReviewRecordResultApplet : InfoViewerApplet
        {
            /// <summary>
            /// CompList IDs: the review being recorded, a second review instance that collects
            /// re-review input, and the problem that carries resolve information. The value of
            /// m_Review also serves as the "Review" segment of the HasAccess paths in the
            /// SetAccessOn...Area methods.
            /// </summary>
            const string m_Review = "Review";
            const string m_LicReReview = "ReReview";
            const string m_LicResolutionInfo = "ReviewProblem";
            /// <summary>
            /// State key for whether anything was saved. SetDefaultValues sets it to false and each
            /// successful save sets it to true. OnClose and OnCancelClick hand it back when the
            /// view closes, and both unbox it as a bool, so it must be set before they run.
            /// </summary>
            const string UPDATED = "Updated";

            public LicenseReviewRecordResultApplet()
            {
            }

            protected override string PageUrl
            {
                get
                {
                    return this.PagePath + "/LicenseReviewRecordResult.aspx";
                }
            }

            protected string SessionPopupSource
            {
                get
                {
                    // Session key, unique to this applet instance, that holds the ID of the
                    // control which opened a popup. PopupClosed reads it to know where the chosen
                    // value goes, then removes it so a later popup cannot write to the old
                    // control.
                    return this.VContext.InstanceId + "_SOURCE";
                }
            }

            /// <summary>
            /// Gets or sets the current license type and review type, separated by a slash.
            /// </summary>
            protected string CurrentReviewType
            {
                get
                {
                    return (string)GetStateValue("CurrentReviewType");
                }
                set
                {
                    SaveStateValue("CurrentReviewType", value);
                }
            }

            /// <summary>
            /// Gets the base of the access path to the Record Review Results
            /// section of the current license type and review type.
            /// </summary>
            public string BaseAccessPath
            {
                get
                {
                    // The stored value must hold a slash, because index 1 of the split is read.
                    // SetAccessFromReviewType is the setter, and it always writes
                    // "licenseType/reviewType".
                    if (CurrentReviewType != null)
                    {
                        // Example: "Retail/INIT" yields "CDR/Business License/Application
                        // Types/Retail/Review/INIT/Record Review Results/". A third segment after
                        // a second slash is dropped.
                        string sTradeType = CurrentReviewType.Split('/')[0];
                        string sRevType = CurrentReviewType.Split('/')[1];

                        return "CDR/Business License/Application Types/" + sTradeType + "/Review/" + sRevType + "/Record Review Results/";
                    }
                    return null;
                }
            }

            public string AccessType
            {
                get
                {
                    return "RecordReviewResult";
                }
            }

            /// <summary>
            /// These four instance-prefixed names serve in this class only as session keys, which
            /// CleanUpStateSettings removes. InitInfoViewer writes the matching data under the
            /// plain state keys "InfoViewerGridName" and the rest instead.
            /// </summary>
            string InitialValue
            {
                get { return this.VContext.InstanceId + "_InfoViewerInitVal"; }
            }

            public string ComponentName
            {
                get { return this.VContext.InstanceId + "_InfoViewerComponentName"; }
            }

            string GridName
            {
                get { return this.VContext.InstanceId + "_InfoViewerGridName"; }
            }

            string ZoomColumn
            {
                get { return this.VContext.InstanceId + "_LastZoomColumn"; }
            }


            protected override Result RetrieveStateSettings()
            {
                return base.RetrieveStateSettings();
            }
            protected override void SaveStateSettings(bool final)
            {
                base.SaveStateSettings(final);
            }

            protected override void CleanUpStateSettings()
            {
                // Clears both stores this applet writes to: the plain state keys set by InitView,
                // InitialLoad, InitInfoViewer, SetAccessFromReviewType and the save handlers, and
                // the session entries under the instance-prefixed keys. If "CurrentReviewType"
                // were left behind, the next window would skip SetAccessOnTabPanes, because the
                // type would look unchanged.
                base.CleanUpStateSettings();

                this.ClearStateValue("CurrentPage");
                this.ClearStateValue("IsZoomView");
                this.ClearStateValue(UPDATED);
                this.ClearStateValue("CurrentReviewType");

                this.ClearStateValue("InfoViewerGridName");

                this.ClearStateValue("InfoViewerInitVal");

                this.ClearStateValue("LastZoomColumn");
                this.ClearStateValue("InfoViewerComponentName");

                this.ClearStateValue("CurrentAction");
                this.VContext.Session.Remove(this.SessionPopupSource);
                this.VContext.Session.Remove(this.GridName);
                this.VContext.Session.Remove(this.ZoomColumn);
                this.VContext.Session.Remove(this.ComponentName);
                this.VContext.Session.Remove(this.InitialValue);
                ClearStateValue(SessionPopupSource);
                ClearStateValue("IsEndorsement");

            }

            protected override Result SetDefaultValues()
            {
                Result result = Result.Success;
                // Validation is switched off while the defaults are built, so empty controls on
                // the first load raise no messages.
                this.PageValidationMode = PageValidationMode.None;

                try
                {
                    result = base.SetDefaultValues();

                    // Clearing first makes each call start with exactly the three components added
                    // below. Any objects from an earlier view under the same IDs are dropped.
                    if (this.CompList != null)
                        this.CompList.Clear();

                    //
                    //add the review object
                    //
                    IReview reviewObj = (IReview)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.Review", null, this.CurrentUser);
                    if (reviewObj != null)
                    {
                        // Each add is skipped when NewComponent returns null, so later GetByID
                        // calls may return null. Most handlers below test for that before they use
                        // the component.
                        this.CompList.Add(reviewObj, m_Review);
                    }

                    //
                    //add the review rereview object
                    //
                    IReview reReviewObj = (IReview)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.Review", null, this.CurrentUser);
                    // A second, separate Review instance. It is never loaded by key here; it only
                    // gathers re-review input, such as AssignedTo, and is passed as the first
                    // argument of RecordReviewResult in SaveReview.
                    if (reReviewObj != null)
                    {
                        this.CompList.Add(reReviewObj, m_LicReReview);
                    }
                    //
                    // add the Review Problem object
                    //
                    IReviewProblem resolutionInfoObj = (IReviewProblem)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewProblem", null, this.CurrentUser);
                    if (resolutionInfoObj != null)
                    {
                        this.CompList.Add(resolutionInfoObj, m_LicResolutionInfo);
                    }

                    // Starts the saved flag at false, so cancelling before any save reports no
                    // change to the parent.
                    this.SaveStateValue(UPDATED, false);
                }

                catch (System.Exception e)
                {
                    this.OpenErrorBox(e);
                }

                return result;
            }

            private Result DisableSaveButton(bool Disable)
            {
                Result result = Result.Success;
                // Both navigation bar buttons, record and save-and-close, are switched together.
                // The two command results are combined, so a failure of either shows in the
                // returned Result.
                result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("nbLicReviewRecordResult", "btnRecordReviewResult", Disable));
                result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("nbLicReviewRecordResult", "btnSaveClose", Disable));

                return result;
            }

            /// <summary>
            /// Gets a reference to the Navigation Bar to display as the page's Navigation Bar
            /// </summary>
            /// <returns>The NavigationBar component on success, null on failure.</returns>
            private NavigationBar findNavBar(System.Web.UI.Control cont)
            {
                // Depth-first search over the control tree. It returns the control itself when it
                // is a NavigationBar, otherwise the first bar found in child order, and null when
                // the subtree holds none.
                if (cont is NavigationBar)
                {
                    return cont as NavigationBar;
                }
                else if (cont.HasControls())
                {
                    for (int pos = 0; pos < cont.Controls.Count; pos++)
                    {
                        NavigationBar nb = this.findNavBar(cont.Controls[pos]);
                        if (nb != null)
                        {
                            return nb;
                        }
                    }
                }

                return null;
            }

            public override Result InitView(object objKey)
            {
                Result result = Result.Success;
                try
                {
                    // The key must be a boxed int. Any other type throws here, and the catch below
                    // turns that into an error box.
                    int nKey = (int)objKey;
                    // Defaults the zoom flag only when it is absent, so a value already saved by
                    // InitView(object[]) is kept.
                    if (this.GetStateValue("IsZoomView") == null)
                    {
                        this.SaveStateValue("IsZoomView", false);
                    }

                    //
                    //Init info viewer
                    //
                    this.InitInfoViewer(objKey, m_Review);

                    // InitInfoViewer has just recorded this key and the "Review" component ID for
                    // the info viewer's navigation. The review object is then pointed at the same
                    // key, so the grid and the loaded record agree.
                    IReview reviewObj = (IReview)this.CompList.GetByID(m_Review);
                    reviewObj.ReviewKey = nKey;
                    // Collections load as well, so ReviewProblems, ReviewDetails and the license
                    // application's details are ready for the tabs and the duplicate checks below.
                    reviewObj.ProcessCollectionsRecursively = true;
                    // A failed load is turned into an exception in the else branch and shown in an
                    // error box. The failed Result is still what the method returns, because it
                    // was assigned before the throw.
                    result = reviewObj.LoadByKey();
                    //
                    //open view
                    //
                    if (result.IsSuccess)
                    {
                        // The page name stored next is what InitialLoad compares against. If it is
                        // not set, InitialLoad neither fills the tabs nor applies access.
                        result = OpenWindow(this.PagePath + "/LicenseReviewRecordResult.aspx", 800, 636);
                        this.SaveStateValue("CurrentPage", "LicenseReviewRecordResult.aspx");
                    }
                    else
                    {
                        //
                        //throw error
                        //
                        throw new Exception(result.Description);
                    }
                }

                catch (System.Exception e)
                {
                    this.OpenErrorBox(e);

                }

                return result;
            }

            /// <summary>
            /// This method will be called when clicking on RecordReviewResults from the Navigation
            /// Panel in the ElectronicReview Module.
            /// </summary>
            /// <param name="oParam">The passed in parameter.  The Key to the Review is passed in
            /// in the first element.  If a second element is also supplied, it is expected to
            /// be a Boolean defining if this call is a ZoomView.  A third element, if supplied,
            /// is a Boolean defining if this call is for an endorsement.</param>
            /// <returns>Success on success or else a valid Result failure object.</returns>
            public Result InitView(object[] oParam)
            {
                Result result = Result.Success;

                if (oParam != null)
                {
                    // The first element must be a boxed int review key; it is read even when the
                    // array is empty, which throws.
                    int nKey = (int)oParam[0];

                    // Exactly two elements sets the zoom flag, and exactly three also sets the
                    // endorsement flag. One element, or more than three, sets neither, and the
                    // boolean elements must be boxed bools.
                    if (oParam.Length == 2)
                    {
                        this.SaveStateValue("IsZoomView", (bool)oParam[1]);
                    }
                    else if(oParam.Length == 3)
                    {
                        this.SaveStateValue("IsZoomView", (bool)oParam[1]);
                        this.SaveStateValue("IsEndorsement", (bool)oParam[2]);
                    }
                    // The key is boxed again so the call binds to the object overload, not back to
                    // this array overload.
                    result = this.InitView((object)nKey);
                }
                else
                {
                    // A null array gets an error Result and nothing is loaded or opened.
                    result = new Result(4113002L, ResultSeverity.Error, "No Review Key Provided");
                }

                return result;
            }

            protected override Result InitialLoad()
            {
                Result result = Result.Success;
                string pageToLoad = "";

                //
                // we need to ensure that the modal window has 
                // been redirected to the custom page.
                //
                pageToLoad = (string)this.GetStateValue("CurrentPage");
                // Reads the page name saved by InitView or by the save handlers. The tabs are
                // filled only when the current page is the main result page, not the re-review or
                // resolve-information windows. "CurrentPage" must have been set first, since
                // .Length is read without a null test.
                if (pageToLoad.Length > 0 &&
                    pageToLoad.CompareTo("LicenseReviewRecordResult.aspx") == 0)
                {
                    // The page must be a LicenseReviewRecordResult holding a TabPane named
                    // "tpResultInfo", and each control in that pane must be a TabPage; otherwise
                    // the member accesses below throw.
                    LicenseReviewRecordResult resultPage = this.VContext.Page as LicenseReviewRecordResult;
                    TabPane tbResultInfo = (TabPane)resultPage.FindControl("tpResultInfo");
                    // Only tabs whose Moniker names this applet are claimed. Each one gets this
                    // instance's ID, and its Method picks the user control to load; tab methods
                    // not listed in the switch are left without content.
                    foreach (Control ctl in tbResultInfo.Controls)
                    {
                        TabPage resultTab = ctl as TabPage;
                        if (resultTab.Moniker == "Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet")
                        {
                            resultTab.AppletId = this.VContext.InstanceId;

                            // Example: a tab with Method "Rule_swpLog" loads
                            // LicenseReviewRecResultsTabLog.ascx from PagePath. Each load result
                            // is added to the running Result.
                            switch (resultTab.Method)
                            {
                                case "Rule_swpResults":
                                    result = result + resultTab.LoadContent(PagePath + "/LicenseReviewRecResultsTabResults.ascx");
                                    break;
                                case "Rule_swpProblems":
                                    result = result + resultTab.LoadContent(PagePath + "/LicenseReviewRecResultsTabProblems.ascx");
                                    break;
                                case "Rule_swpLog":
                                    result = result + resultTab.LoadContent(PagePath + "/LicenseReviewRecResultsTabLog.ascx");
                                    break;
                                case "Rule_swpConditions":
                                    result = result + resultTab.LoadContent(PagePath + "/LicenseReviewRecResultsTabConditions.ascx");
                                    break;
                            }
                        }
                    }

                    // A failed tab load above is kept with the base load result and the access
                    // result.
                    result = result + base.InitialLoad();

                    // Passing false means the save buttons are set only when the type differs from
                    // the stored CurrentReviewType, as it does on the first load, when that value
                    // is still null.
                    result = result + SetAccessFromReviewType(false);
                }
                return result;
            }

            public override Result InitInfoViewer(object key, string componentName)
            {
                //
                //Initialize with grid name, gridkey, and key to open
                //
                this.SaveStateValue("InfoViewerGridName", GetDecoratedName("gTradeReviews"));
                // The key is stored as given, so a key boxed as int stays an int. The zoom column
                // names the review key field of the grid decorated from "gTradeReviews".
                this.SaveStateValue("InfoViewerInitVal", key);
                this.SaveStateValue("InfoViewerComponentName", componentName);
                this.SaveStateValue("LastZoomColumn", "Review.ReviewKey");

                return Result.Success;
            }

            public Result Rule_swpLicenseDetails(params object[] keys)
            {
                Result result = Result.Success;

                // keys[0] must be the ID of the tab to fill within the source tab pane. Access on
                // the details grid is applied only after the control loaded, since the grid does
                // not exist before that.
                result = this.FillTab(this.VContext.SourceID, (string)keys[0], this.PagePath + "/LicenseReviewDetails.ascx");

                if (result.IsSuccess)
                {
                    result = SetAccessOnLicenseDetailArea();
                }

                return result;
            }

            public Result Rule_swpComments(params object[] keys)
            {
                Result result = Result.Success;

                result = this.FillTab(this.VContext.SourceID, (string)keys[0], this.PagePath + "/LicenseReviewRecResultsTabComments.ascx");

                return result;
            }

            public Result Rule_swpProblems(params object[] keys)
            {
                Result result = Result.Success;

                result = this.FillTab(this.VContext.SourceID, (string)keys[0], this.PagePath + "/LicenseReviewProblemGrid.ascx");

                return result;
            }

            private Result ReloadAttachments()
            {
                Result result = Result.Success;

                // Reloads the attachments tab by fixed pane and tab IDs, unlike the Rule_swp
                // handlers, which take the IDs from the event source and keys.
                result = this.FillTab("tpResultInfo", "tpgAttachments", this.PagePath + "/LicenseReviewAttachmentsTab.ascx");

                return result;
            }

            public Result Rule_swpAttachments(params object[] keys)
            {
                Result result = Result.Success;

                result = this.FillTab(this.VContext.SourceID, (string)keys[0], this.PagePath + "/LicenseReviewAttachmentsTab.ascx");

                if (result.IsSuccess)
                {
                    // The access Result is not kept, so an access failure does not turn a
                    // successful tab load into a failure.
                    SetAccessOnAttachmentArea();
                }

                return result;
            }

            public Result Rule_swpReviewDetails(params object[] keys)
            {
                Result result = Result.Success;

                result = this.FillTab(this.VContext.SourceID, (string)keys[0], this.PagePath + "/LicenseReviewViewerDetails.ascx");

                if (result.IsSuccess)
                {
                    result = this.SetAccessOnReviewDetailArea();
                }

                return result;
            }

            /// <summary>
            /// Opens the codes popup applet for the review result code
            /// </summary>
            /// <returns></returns>
            public Result OnResultCodePopup()
            {
                Result result = Result.Success;

                IReviewResult resultObj = (IReviewResult)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewResult", null, this.CurrentUser);
                if(resultObj != null)
                    resultObj.Code = (string)this.GetControlValueContaining("ebReviewResult");

                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    // Records the requesting control, so PopupClosed writes the chosen code back
                    // into it. The popup is filtered by review result codes for this review's type
                    // and opened with the code currently typed.
                    this.VContext.Session[this.SessionPopupSource] = this.VContext.SourceID;
                    result = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFilterCodePopupApplet",
                                            new EventDelegate(this.PopupClosed),
                                            CDRFilterCodeGroupType.ReviewResult,
                                            review.ReviewType.ReviewTypeKey,
                                            resultObj.Code);
                }

                return result;
            }

            /// <summary>
            /// When user selects a result code from the popup, the
            ///     code is set in the code edit box.
            /// </summary>
            /// <param name="info"></param>
            /// <returns></returns>
            public Result PopupClosed(params object[] info)
            {
                // Two reply shapes are handled. A GridState brings the selected key from a grid
                // popup, and any other first element is written with ToString. Both paths need the
                // session source set by the opener, and both remove it.
                if (info != null && info.Length > 0 && info[0] is GridState)
                {
                    if (this.VContext.Session[this.SessionPopupSource] != null)
                    {
                        // Only the grid reply clears PerformToWindow before writing the value.
                        this.PerformToWindow = false;
                        string source = (string)this.VContext.Session[this.SessionPopupSource];
                        this.VContext.Session.Remove(this.SessionPopupSource);
                        GridState gs = info[0] as GridState;
                        // With no selection, the source key has still been removed, so a later
                        // reply for this popup writes nothing.
                        if (gs.SelectedKey != null)
                        {
                            return this.SetControlValue(source, Converter.CastToString(gs.SelectedKey));
                        }
                    }
                }
                else if (info != null && info.Length > 0 && this.VContext.Session[this.SessionPopupSource] != null)
                {
                    // Here the SetControlValue Result is not returned, and the method reports
                    // success either way.
                    string source = (string)this.VContext.Session[this.SessionPopupSource];
                    this.VContext.Session.Remove(this.SessionPopupSource);
                    this.SetControlValue(source, info[0].ToString());
                }

                return Result.Success;
            }
            /// <summary>
            /// Remove all components and close view
            /// </summary>
            public void OnRecordResultCancel()
            {
                // The component list is emptied before closing, so none of the loaded review
                // objects outlive the view.
                this.CompList.Clear();
                CloseView();
            }

            /// <summary>
            /// When Navigation Previous button was clicked.
            /// </summary>
            /// <param name="val">key passed in to be opened</param>
            /// <param name="windowClosed">boolean to denote that window was closed in parent page</param>
            /// <returns></returns>
            public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
            {
                Result result = Result.Success;


                // A string val is not treated as a review key, so no load takes place and only the
                // base navigation and the area access below run. Any other value must be a boxed
                // int key.
                if (!(val is string))
                {
                    IReview reviewObj = (IReview)this.CompList.GetByID(m_Review);
                    if (reviewObj != null)
                    {
                        reviewObj.ReviewKey = (int)val;
                        // A failed load is returned, and no access is worked out from the old
                        // fields.
                        result = reviewObj.LoadByKey();
                    }
                    // The flag true makes the save buttons follow the edit right even when the new
                    // review has the same license type and review type as the last.
                    if (result.IsSuccess)
                        result = result + this.SetAccessFromReviewType(true);
                }

                // The base Result is added even after a failed load, so the combined Result keeps
                // the load failure and the three area access steps below are skipped.
                result += base.InfoPreviousButtonClicked(val, windowClosed);

                if (result.IsSuccess)
                {
                    // The attachment area Result is not kept; the license details and review
                    // details steps run only while the Result stays successful.
                    SetAccessOnAttachmentArea();
                }

                if (result.IsSuccess)
                {
                    result = this.SetAccessOnLicenseDetailArea();
                }
                if (result.IsSuccess)
                {
                    result = this.SetAccessOnReviewDetailArea();
                }
                return result;
            }

                /// <summary>
            /// When Navigation Next button was clicked.
            /// </summary>
            /// <param name="val">key passed in to be opened</param>
            /// <param name="windowClosed">boolean to denote that window was closed in parent page</param>
            /// <returns></returns>
            public override Result InfoNextButtonClicked(object val, bool windowClosed)
            {
                Result result = Result.Success;

                // Same sequence as InfoPreviousButtonClicked: load the new key, refresh the
                // type-based access, run the base navigation, then apply the access of each area.
                if (!(val is string))
                {
                    IReview reviewObj = (IReview)this.CompList.GetByID(m_Review);
                    if (reviewObj != null)
                    {
                        reviewObj.ReviewKey = (int)val;
                        result = reviewObj.LoadByKey();
                    }
                    if (result.IsSuccess)
                        result = result + this.SetAccessFromReviewType(true);
                }

                result += base.InfoNextButtonClicked(val, windowClosed);

                if (result.IsSuccess)
                {
                    this.SetAccessOnAttachmentArea();
                }
                if (result.IsSuccess)
                {
                    result = this.SetAccessOnLicenseDetailArea();
                }
                if (result.IsSuccess)
                {
                    result = this.SetAccessOnReviewDetailArea();
                }
                return result;
            }

            public Result OnCancelClick()
            {
                // Unboxes the flag set by SetDefaultValues or a save, so the parent learns whether
                // this window saved anything before it was cancelled.
                bool updated = (bool)this.GetStateValue(UPDATED);
                return this.CloseModalView(updated);
            }

            public Result OnReReviewOkay()
            {
                Result result = Result.Success;
                bool bUseDefault = true;

                if( base.ValidatePageControls() )
                {
                    //
                    //Set the IsAssigned flag
                    //
                    IReview review = (IReview)this.CompList.GetByID(m_LicReReview);
                    if (review != null)
                    {
                        // Assigned only when AssignedTo exists and its EmployeeID is neither empty
                        // nor a single space. For example, EmployeeID " " gives IsAssigned false.
                        if (review.AssignedTo != null && review.AssignedTo.EmployeeID.Length > 0 && review.AssignedTo.EmployeeID.CompareTo(" ") != 0)
                        {
                            review.IsAssigned = true;
                        }
                        else
                        {
                            review.IsAssigned = false;
                        }

                        if (bUseDefault)
                        {
                            this.SaveStateValue(UPDATED, true);
                            // Marks the view as updated and closes the re-review window, naming
                            // SaveReview with two false values that match its parameters.
                            result = this.CloseModalView("SaveReview", false, false);
                        }
                    }
                }
                return result;
            }

            public Result OnResolveOkay()
            {
                Result result = Result.Success;

                if (base.ValidatePageControls())
                {
                    this.SaveStateValue(UPDATED, true);
                    result = this.CloseModalView("SaveReview", false, false);
                }
                return result;
            }

            /// <summary>
            /// performs the real record review result save and
            /// sets various controls and messages
            /// </summary>
            /// <param name="bUseDefault">not used</param>
            /// <param name="bCloseProblem">not used</param>
            /// <returns></returns>
            public Result SaveReview(bool bUseDefault, bool bCloseProblem)
            {
                Result result = Result.Success;
                IReview review = (IReview)this.CompList.GetByID(m_Review);
                IReview reReview = (IReview)this.CompList.GetByID(m_LicReReview);
                IReviewProblem resolveInfo = (IReviewProblem)this.CompList.GetByID(m_LicResolutionInfo);

                // All three components are required. If any is missing, nothing is recorded and
                // the method returns success.
                if (review != null && reReview != null && resolveInfo != null)
                {
                        result = result + review.RecordReviewResult(reReview, resolveInfo);

                        if (result.IsSuccess)
                        {
                            // "CurrentAction" is written by OnRecordResultSave before it opened
                            // the re-review or resolve window, so it tells whether the original
                            // click was save-and-close. When it is absent, or any value other than
                            // "Save&Close", the view stays open and the problems grid reloads.
                            if (this.GetStateValue("CurrentAction") != null)
                            {
                                string strCurrentAction = Converter.CastToString(this.GetStateValue("CurrentAction"));
                                if (strCurrentAction.Equals("Save&Close"))
                                {
                                    this.SaveStateValue(UPDATED, true);
                                    result = result + this.OnClose();
                                }
                                else
                                {
                                    // The LoadProblem Result is not kept, so a reload failure does
                                    // not change the Result of the recorded save.
                                    this.LoadProblem(true);
                                }
                            }
                            else
                            {
                                this.LoadProblem(true);
                            }
                        }
                }

                return result;
            }

            public Result OnClickRecordCodeViolationSaveAndClose()
            {
                Result result = Result.Success;
                // Routes through the same save with the action name "Save&Close", which sets
                // CurrentAction and closes the view after a direct save.
                result = result + OnRecordResultSave("Save&Close");
                return result;
            }

            /// <summary>
            /// checks rules for complete review; if all rules pass,
            /// sets there record review result flags to passed
            /// </summary>
            /// <returns></returns>
            public Result OnRecordResultSave(params object[] objValues)
            {
                Result result = Result.Success;
                const string COMPLETE = "RecordResultSuccess";

                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    if (this.GetStateValue("IsEndorsement") != null)
                    {
                        bool IsEndorsement = (bool)this.GetStateValue("IsEndorsement");
                    }

                    bool isResultCodeValid = true;
                    // A blank code skips the lookup. A non-blank code must pass the filter-code
                    // check for this review type, otherwise a validation message goes on the
                    // result code box and saving is blocked further down.
                    if (review.ReviewResult.Code.Trim() != "" && !CDRUtils.ValidateFilterCode(CDRProductFamily.BusinessLicense, CDRFilterCodeGroupType.ReviewResult, review.ReviewType.ReviewTypeKey, review.ReviewResult.Code, this.CurrentUser ))
                    {
                        result = result + this.SetValidationMessage(this.GetDecoratedName("ebReviewResult"), "Invalid Review Result");
                        isResultCodeValid = false;
                    }

                    if (this.ValidatePageControls())
                    {
                        // Saving needs page validation, a valid code and a code that is neither
                        // empty nor a single space. When any of these fails, the method returns
                        // with only the validation messages set.
                        if (isResultCodeValid && review.ReviewResult.Code.Length > 0 && review.ReviewResult.Code.CompareTo(" ") != 0)
                        {
                            string strSave = NullDefault.StringDefault;

                            // CurrentAction is updated only when an action name is passed. With no
                            // arguments strSave keeps its default, the state value from an earlier
                            // click is left unchanged, and the direct-save paths below do not
                            // close the view.
                            if (objValues != null && objValues.Length > 0)
                            {
                                strSave = Converter.CastToString(objValues[0]);
                                if (strSave.Equals("Save&Close"))
                                {
                                    this.SaveStateValue("CurrentAction", "Save&Close");
                                }
                                else
                                {
                                    this.SaveStateValue("CurrentAction", "Save");
                                }
                            }
                            // The problem count is taken before any save, so it decides the
                            // resolve-information branch for the RESOLVED action.
                            bool hasOpenProblems = false;
                            if (review.GetOpenProblemCount() > 0)
                            {
                                hasOpenProblems = true;
                            }

                            // Fills the result-by employee with the current user's when it is
                            // null, empty or whitespace. An employee already set is kept.
                            if (String.IsNullOrWhiteSpace(review.ResultBy.EmployeeID))
                            {
                                review.ResultBy.EmployeeID = this.CurrentUser.Employee.EmployeeID;
                            }

                            // Reloads the chosen result code record, so ResultAction reflects the
                            // code just validated. A failed load falls through every branch below
                            // and is returned.
                            result = review.ReviewResult.LoadByKey();

                            // POSTPONE opens the re-review window and returns without recording.
                            // The save happens later, when OnReReviewOkay closes that window
                            // naming SaveReview.
                            if (result.IsSuccess && review.ReviewResult.ResultAction == LicenseReviewResultAction.eResAction_POSTPONE)
                            {
                                result = OpenModalWindow(this.PagePath + "/LicenseReReview.aspx", 500, 636, "Schedule Re-Review");
                                this.SaveStateValue("CurrentPage", "LicenseReReview.aspx");
                                return result;
                            }
                            else if (result.IsSuccess && review.ReviewResult.ResultAction == LicenseReviewResultAction.eResAction_RESOLVED)
                            {
                                // When the result code has no auto-resolve code and there are open
                                // problems, the user must give resolve information in a window
                                // whose OK handler leads to SaveReview. If there are no open
                                // problems, the code falls through to the automatic path with an
                                // empty resolution code.
                                if (String.IsNullOrEmpty(review.ReviewResult.AutoResolveProblem.Code.Trim()))
                                {
                                    if (hasOpenProblems)
                                    {
                                        result = OpenModalWindow(this.PagePath + "/LicenseReviewResolveInfo.aspx", 500, 336, "Resolve Information");
                                        this.SaveStateValue("CurrentPage", "LicenseReviewResolveInfo.aspx");
                                        return result;
                                    }
                                }

                                // The resolution code and date come from the result code's
                                // auto-resolve setting and the current time, and the review
                                // records the result with no re-review.
                                IReviewProblem autoResolveProblem = base.NewComponent<IReviewProblem>();
                                if (autoResolveProblem != null)
                                {
                                    autoResolveProblem.Resolution.Code = review.ReviewResult.AutoResolveProblem.Code;
                                    autoResolveProblem.ResolutionDate = DateTime.Now;
                                    // On success the view is marked saved. Save-and-close closes
                                    // at once; otherwise a success message shows and the child
                                    // problems grid applet reloads, so the newly resolved problems
                                    // appear.
                                    result = review.RecordReviewResult(null, autoResolveProblem);//record review result
                                    if (result.IsSuccess)
                                    {
                                        this.IsClean = true;
                                        this.SaveStateValue(UPDATED, true);
                                        // strSave matches only when the caller passed
                                        // "Save&Close"; the default value from a call with no
                                        // arguments never does.
                                        if (strSave.Equals("Save&Close"))
                                        {
                                            result = OnClose();
                                        }
                                        else
                                        {
                                            this.OpenMessageBox(this.LoadLocalString(COMPLETE));
                                            result = ReloadProblemsGrid();
                                        }
                                    }
                                }
                                else
                                {
                                    result = this.OpenMessageBox("Cannot create ReviewProblem Component");
                                }
                            }
                            else if (result.IsSuccess)
                            {
                                // Every other action records the result with no re-review or
                                // resolve data. On success the path matches the auto-resolve path,
                                // except that it reloads the problems grid through LoadProblem in
                                // this applet.
                                result = review.RecordReviewResult();
                                if (result.IsSuccess)
                                {
                                    if (this.GetStateValue("IsZoomView") != null)
                                    {
                                        bool IsZoomView = (bool)this.GetStateValue("IsZoomView");
                                    }
                                    this.IsClean = true;
                                    this.SaveStateValue(UPDATED, true);
                                    if (strSave.Equals("Save&Close"))
                                    {
                                        result = result + OnClose();
                                    }
                                    else
                                    {
                                        this.OpenMessageBox(this.LoadLocalString(COMPLETE));
                                        this.LoadProblem(true);
                                    }
                                }
                            }
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// reloads the review problems grid
            /// </summary>
            /// <returns></returns>
            public Result ReloadProblemsGrid()
            {
                Result result = Result.Success;
                // Every child applet with the problem-grid moniker gets a "ReloadProblemsGrid"
                // event call, and the results are combined. With no such child the method returns
                // success.
                foreach (VisualDelegate vd in this.ChildDelegates)
                {
                    if (vd.Moniker.Equals("Welririx.CDR.BusinessLicense.LicenseReviewProblemGridApplet"))
                    {
                        result = result + VisualApplet.CallEventProc(new VisualContext(this.VContext.InstanceId, this.VContext.Page, null, vd.AppletID, vd.Moniker, null, null), "ReloadProblemsGrid", null, true);
                    }
                }
                return result;
            }

            /// <summary>
            /// Opens the license application viewer in order to
            /// bring up the standard license application screen
            /// </summary>
            /// <returns></returns>
            public Result OnLicenseViewer()
            {
                Result result = Result.Success;

                IReview reviewObj = (IReview)this.CompList.GetByID(m_Review);
                // The viewer opens only for a license key above 1. The child applet call's Result
                // is not kept, so the method returns success in every case.
                if (reviewObj != null && reviewObj.LicenseApplication.LicenseKey > 1)
                {
                    this.CallChildApplet("Welririx.CDR.BusinessLicense.LicApplicationViewerApplet",
                                            null, reviewObj.LicenseApplication.LicenseKey);
                }

                return result;

            }


            /// <summary>
            /// Close this applet
            /// </summary>
            /// <returns></returns>
            public Result OnClose()
            {
                // Unboxes the saved flag and passes it as the single close argument, so the parent
                // can decide whether to refresh. The flag must already exist, as SetDefaultValues
                // ensures.
                return CloseView(true, new object[] { (bool)this.GetStateValue(UPDATED) });
            }

            private GridState FindGridState(string sGridID)
            {
                // A control value matches when its key equals the grid ID or contains it after an
                // underscore. For example, "inst1_gridLicenseDetails" matches
                // "gridLicenseDetails". The first match in enumeration order whose value is a
                // GridState wins.
                string sDecGridID = "_" + sGridID;
                System.Collections.IDictionaryEnumerator idEnum =
                    this.VContext.ControlValues.GetEnumerator();
                while (idEnum.MoveNext())
                {
                    if (idEnum.Key.ToString() == sGridID || idEnum.Key.ToString().IndexOf(sDecGridID) != -1)
                    {
                        // The type is compared by full name, so a match only counts when the value
                        // is exactly a GridState, not a subclass.
                        if (idEnum.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
                            return (GridState)idEnum.Value;
                    }
                }

                return null;
            }

            public Result UpdateDetailsGrid(params object[] val)
            {
                Result result = Result.Success;

                // Callback for the license detail applet. It refreshes the details grid if its
                // state is on this postback and ignores the arguments passed to it.
                GridState gs = FindGridState("gridLicenseDetails");
                if (gs != null)
                {
                    gs.Refresh(true);
                }

                return result;
            }


            /// <summary>
            /// Opens the licence application's detail picker for the application's licence type.
            /// DetailPopupClosed adds the chosen type. This throws if the review component is
            /// missing, because of the cast and member access before the null test.
            /// </summary>
            public Result OnAddDetail()
            {
                Result result = Result.Success;

                ILicenseApplication licApp = ((IReview)this.CompList.GetByID(m_Review)).LicenseApplication;
                if (licApp != null)
                {
                    this.VContext.Session[this.SessionPopupSource] = this.VContext.SourceID;
                    result = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet",
                                        new EventDelegate(this.DetailPopupClosed), licApp.LicenseType.LicenseTypeKey, true);
                }

                return result;
            }


            public Result DetailPopupClosed(params object[] val)
            {
                Result result = Result.Success;

                GridState gs = FindGridState("gridLicenseDetails");

                if (gs != null)
                {
                    // The popup's reply carries the chosen detail type key as text in the third
                    // element. A shorter reply or an empty key adds nothing, and a non-numeric key
                    // throws in int.Parse.
                    if (val.Length > 2 && val[2].ToString().Length > 0)
                    {
                        bool alreadyAdded = false;
                        int detailTypeToAdd = int.Parse(val[2].ToString());
                        ILicenseApplication licApp = ((IReview)this.CompList.GetByID(m_Review)).LicenseApplication;
                        // Duplicate check: if the application already has a detail of this type,
                        // nothing is added and the method returns success.
                        foreach (ILicenseDetail licDet in licApp.LicenseDetails)
                        {
                            if (licDet.LicenseDetailType.LicenseDetailTypeKey == detailTypeToAdd)
                            {
                                alreadyAdded = true;
                                break;
                            }
                        }

                        if (!alreadyAdded)
                        {
                            // The new detail is bound to the chosen type and to this application's
                            // key before it is stored.
                            ILicenseDetail licDetail = (ILicenseDetail)this.NewComponent("Welririx.CDR.BusinessLicense.LicenseDetail");
                            licDetail.LicenseDetailType.LicenseDetailTypeKey = detailTypeToAdd;
                            licDetail.LicenseApplication.LicenseKey = licApp.LicenseKey;

                            // The in-memory collection and grid are updated only after the
                            // database add succeeds, so a failed add leaves the view unchanged and
                            // returns the failure.
                            result = licDetail.AddApplicationDetail();

                            if (result.IsSuccess)
                            {
                                licApp.LicenseDetails.Add(licDetail);
                                gs.Refresh(true);
                            }
                        }
                    }
                }

                return result;
            }

            public Result OnEditDetail()
            {
                Result result = Result.Success;

                ILicenseApplication app = ((IReview)this.CompList.GetByID(m_Review)).LicenseApplication;

                if (app != null)
                {
                    // Passes the whole application object to the detail applet, and
                    // UpdateDetailsGrid refreshes the grid when that applet calls back. The call's
                    // Result is not kept.
                    this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseDetailApplet",
                            new EventDelegate(this.UpdateDetailsGrid), app);
                }

                return result;
            }
            /// <summary>
            /// reloads the review problems and refreshes the review problems grid when requested
            /// </summary>
            /// <returns></returns>
            public Result LoadProblem(params object[] keys)
            {
                Result result = Result.Success;
                // keys[0] must be a boxed bool; the save paths pass true, and the problem applets
                // call back with their own arguments.
                bool bReload = (bool)keys[0];
                if (bReload)
                {
                    // The grid state is looked up by partial name. If the grid is not on this
                    // postback, the problems are not reloaded either.
                    GridState gs = (GridState)this.GetControlValueContaining("gReviewProblems");
                    if (gs != null)
                    {
                        IReview reviewObj = (IReview)this.CompList.GetByID(m_Review);
                        // The review's problems collection is reloaded from storage before the
                        // refresh, so the grid shows rows the child applet added or changed.
                        reviewObj.ReviewProblems.Load();
                        gs.Refresh(true);
                    }
                }
                return result;
            }

            /// <summary>
            /// add a review problem in popup window
            /// </summary>
            /// <returns></returns>
            public Result OnProblemAdd()
            {
                Result result = Result.Success;

                try
                {
                    IReview review = (IReview)this.CompList.GetByID(m_Review);
                    // Opens the problem applet in add mode with a literal 1 in the key position,
                    // the review key and "Add". LoadProblem is the callback, so the grid reloads
                    // when the popup reports back.
                    if (review != null)
                        result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewProblemApplet", new EventDelegate(this.LoadProblem),
                            1, review.ReviewKey, "Add");
                }

                catch (System.Exception e)
                {
                    this.OpenErrorBox(e);
                }

                return result;
            }

            /// <summary>
            /// change grid record in popup window
            /// </summary>
            /// <param name="key"></param>
            /// <returns></returns>
            public Result OnProblemChange(object key)
            {
                Result result = Result.Success;

                try
                {
                    IReview review = (IReview)this.CompList.GetByID(m_Review);
                    // Same as OnProblemAdd, but passes the selected problem's key and "Update".
                    if (review != null)
                        result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewProblemApplet", new EventDelegate(this.LoadProblem),
                            key, review.ReviewKey, "Update");
                }

                catch (System.Exception e)
                {
                    this.OpenErrorBox(e);
                }

                return result;
            }

            /// <summary>
            /// displays a localized message in a message box or as a validation message on a control
            /// </summary>
            /// <param name="p_strMsgID"></param>
            /// <param name="p_strControlID"></param>
            /// <returns></returns>
            private Result DisplayMessage(string p_strMsgID, string p_strControlID)
            {
                Result result = Result.Success;
                String strMessage = NullDefault.StringDefault;

                // Loads the message text by its ID for this applet. The result decides between
                // showing it and reporting that the resource could not be read.
                result = result + ServerApplication.Strings.LoadLocalString(ref strMessage, this, p_strMsgID);

                if (result.IsSuccess)
                {
                    // A control ID equal to the default string means no control, so the text shows
                    // in an exclamation message box. Any other ID puts the text on that control as
                    // a validation message.
                    if (p_strControlID.Equals(NullDefault.StringDefault))
                    {
                        result = result +
                            this.OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.Exclamation);
                    }
                    else
                    {
                        result = result + this.Page.AddCommand(new CmdSetValidationMsg(p_strControlID,
                            strMessage));
                    }

                    // A failed display adds an applet-level failure Result with its own code on
                    // top of the original failure.
                    if (!result.IsSuccess)
                    {
                        result = result +
                            new Result(
                                this,
                                ResultCodesApplet.FAILEDOperation,
                                ResultSeverity.Error,
                                "DisplayMessage() failed."
                                );
                    }
                }

                else
                {
                    result = result +
                        new Result(
                            this,
                            ResultCodesApplet.UNABLEToReadResource,
                            ResultSeverity.Error,
                            "Unable to read resource file in DisplayMessage()."
                            );
                }

                return result;
            }

            public Result LicenseCVTypePopup()
            {
                Result result = Result.Success;

                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    // Same popup pattern as OnResultCodePopup: the source control is recorded for
                    // PopupClosed, and the popup gets true, the "Review" component ID and this
                    // review's type key.
                    this.VContext.Session[this.SessionPopupSource] = this.VContext.SourceID;
                    result = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseCodeViolationTypePopupApplet",
                                        new EventDelegate(this.PopupClosed), true, m_Review, review.ReviewType.ReviewTypeKey);
                }
                else
                {
                    this.OpenMessageBox("Unable to load Review component.");
                }

                return result;
            }

            /// <summary>
            /// sets the resolution status for the review problems selected
            /// </summary>
            /// <param name="obj">array of objects
            /// obj[0] = resolution date
            /// obj[1] = resolution code
            /// obj[2] = resolver's employeeid
            /// obj[3] = resolution version
            /// obj[4] = resolution comments
            /// </param>
            /// <returns></returns>
            public Result UpdateReviewProblemsResolutionStatus(params object[] obj)
            {
                Result result = Result.Success;
                // The resolve applet's reply must hold the five elements listed above, and obj[0]
                // must be a boxed DateTime. Only a null or empty array is rejected here.
                if (obj != null && obj.Length > 0)
                {
                    GridState gsReviewProblems = this.GetControlValue(GetDecoratedName("gReviewProblems")) as GridState;
                    if (gsReviewProblems != null && gsReviewProblems.SelectedRows.Count > 0)
                    {
                        GridState.GridRowCollection gRows = gsReviewProblems.SelectedRows;

                        IReviewProblemCollection iprobColl = (IReviewProblemCollection)this.NewComponent("Welririx.CDR.BusinessLicense.ReviewProblemCollection", this.CurrentUser);
                        if (iprobColl != null)
                        {
                            foreach (GridState.GridRow gRow in gRows)
                            {
                                // The first cell of each selected row must be bound to
                                // "ReviewProblemKey". The loop stops at the first row where it is
                                // not, or at the first failed load, and only the problems
                                // collected so far remain for the save below.
                                GridState.GridCell gCell = gRow.Cells[0];

                                if (!result.IsSuccess || !gCell.Column.Bind.Equals("ReviewProblemKey"))
                                {
                                    break;
                                }

                                IReviewProblem iprob = (IReviewProblem)this.NewComponent("Welririx.CDR.BusinessLicense.ReviewProblem", this.CurrentUser);
                                if (iprob != null)
                                {
                                    iprob.ReviewProblemKey = Converter.CastToInt(gCell.Value);
                                    result += iprob.LoadByKey();
                                    if (result.IsSuccess)
                                    {
                                        // Each reply field is applied only when it differs from
                                        // its default, so leaving a field blank in the resolve
                                        // popup keeps the problem's stored value.
                                        DateTime dtResolution = (DateTime)obj[0];
                                        string sResCode = Converter.CastToString(obj[1]);
                                        string sResolverEmpID = Converter.CastToString(obj[2]);
                                        string sVersion = Converter.CastToString(obj[3]);
                                        string sComments = Converter.CastToString(obj[4]);

                                        if (!dtResolution.Equals(NullDefault.DateTimeDefault))
                                        {
                                            iprob.ResolutionDate = dtResolution;
                                        }
                                        if (!sResCode.Equals(NullDefault.StringDefault))
                                        {
                                            iprob.Resolution.Code = sResCode;
                                        }
                                        if (!sResolverEmpID.Equals(NullDefault.StringDefault))
                                        {
                                            iprob.ResolvedBy.EmployeeID = sResolverEmpID;
                                        }
                                        if (!sVersion.Equals(NullDefault.StringDefault))
                                        {
                                            iprob.ResolutionVersion = sVersion;
                                        }
                                        // Existing comments are kept and the new text is appended.
                                        // Example: stored "A<br><br>B" plus new "C" gives
                                        // "A<br>B<br><br>C", because doubled breaks collapse first
                                        // and the new text follows a doubled break. With no stored
                                        // comments, the new text replaces them as given.
                                        if (!iprob.Comments.Equals(NullDefault.StringDefault))
                                        {
                                            if (!sComments.Equals(NullDefault.StringDefault))
                                            {
                                                iprob.Comments = iprob.Comments.Replace("<br><br>", "<br>") + "<br><br>" + sComments;
                                            }
                                        }
                                        else
                                        {
                                            iprob.Comments = sComments;
                                        }
                                        // Problems are gathered in a new collection so all
                                        // selected rows are saved in one bulk update rather than
                                        // one by one.
                                        iprobColl.Add(iprob);
                                    }
                                }
                            }

                            if (result.IsSuccess)
                            {
                                // The bulk update runs only if every row loaded successfully.
                                result += iprobColl.ManageBulkUpdateReviewProblems();
                                if (result.IsSuccess)
                                {
                                    IReview iReview = (IReview)this.CompList.GetByID(m_Review);
                                    if (iReview != null)
                                    {
                                        // The review is reloaded only for keys above 1. The key is
                                        // saved before Clear and restored after it, so the reload
                                        // picks up the updated problems under the same review.
                                        if (iReview.ReviewKey > 1)
                                        {
                                            int iReviewKey = iReview.ReviewKey;
                                            result += iReview.Clear();
                                            if (result.IsSuccess)
                                            {
                                                iReview.ReviewKey = iReviewKey;
                                                result += iReview.LoadByKey();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        result +=
                                            new Result(
                                            ResultCodesApplet.NULLComplist,
                                            ResultSeverity.Error,
                                            "Unable to retrieve Review object from the complist in RefreshComplist()");
                                    }

                                }
                                if (result.IsSuccess)
                                {
                                    // The grid refreshes only after both the save and the reload
                                    // succeed, so it never shows rows that failed to update.
                                    result += gsReviewProblems.Refresh(true);
                                }
                            }
                        }
                    }
                }
                return result;
            }

            public Result OnClickResolveProblems()
            {
                Result result = Result.Success;
                GridState gsReviewProblems = this.GetControlValue(GetDecoratedName("gReviewProblems")) as GridState;
                // Needs at least one selected problem row. Otherwise a localized validation
                // message goes on the grid and no popup opens.
                if (gsReviewProblems != null && gsReviewProblems.SelectedRows.Count > 0)
                {
                    result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseResolveReviewProblemApplet", new EventDelegate(UpdateReviewProblemsResolutionStatus));
                }
                else
                {
                    result += DisplayMessage("GridEntryMustBeSelected", GetDecoratedName("gReviewProblems"));
                }
                return result;
            }

            public Result OnReviewDetailPopupClosed(params object[] val)
            {
                Result result = Result.Success;

                GridState gs = FindGridState("gridReviewDetails");

                if (gs != null)
                {
                    if (val.Length > 2 && val[2].ToString().Length > 0)
                    {
                        IReview iRev = (IReview)this.CompList.GetByID(m_Review);
                        bool alreadyAdded = false;
                        int detailTypeToAdd = int.Parse(val[2].ToString());
                        // The duplicate check runs only for type keys above 1. For other keys a
                        // new detail is always added.
                        if (detailTypeToAdd > 1)
                        {
                            foreach (IReviewDetail revDet in iRev.ReviewDetails)
                            {
                                if (revDet.ReviewDetailType.ReviewDetailTypeKey == detailTypeToAdd)
                                {
                                    alreadyAdded = true;
                                    break;
                                }
                            }
                        }
                        if (!alreadyAdded)
                        {
                            IReviewDetail newReviewDetail = (IReviewDetail)this.NewComponent("Welririx.CDR.BusinessLicense.ReviewDetail");
                            newReviewDetail.ReviewDetailType.ReviewDetailTypeKey = detailTypeToAdd;
                            newReviewDetail.Review.ReviewKey = iRev.ReviewKey;

                            // The add runs in a transaction: commit and add to the in-memory
                            // collection on success, roll back on failure. The returned Result is
                            // the Add result.
                            result = newReviewDetail.BeginTransaction();
                            result = newReviewDetail.Add();
                            if (result.IsSuccess)
                            {
                                newReviewDetail.CommitTransaction();
                                iRev.ReviewDetails.Add(newReviewDetail);
                                // The grid is marked as changed instead of refreshed here.
                                gs.BoundDataUpdated = true;
                            }
                            else
                            {
                                newReviewDetail.RollBackTransaction();
                            }
                        }
                    }
                }

                return result;
            }

            public Result OnAddReviewDetail()
            {
                Result result = Result.Success;

                // The review component must exist, because its ReviewType is read before any null
                // test. The popup gets the review type key, and OnReviewDetailPopupClosed adds the
                // chosen type.
                IReviewType revType = ((IReview)this.CompList.GetByID(m_Review)).ReviewType;

                if (revType != null)
                {
                    this.VContext.Session[this.SessionPopupSource] = this.VContext.SourceID;
                    result = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewDetailsPopupApplet",
                                        new EventDelegate(this.OnReviewDetailPopupClosed), revType.ReviewTypeKey, true);
                }

                return result;
            }

            private Result SetAccessOnAttachmentArea()
            {
                Result result = Result.Success;

                string tradeType = "";
                string revType = "";
                string tradeStatus = "";
                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    tradeType = review.LicenseApplication.LicenseType.LicenseType;
                    revType = review.ReviewType.Code;
                    tradeStatus = review.LicenseApplication.BusinessLicenseStatus.Code;
                }
                // All three values must be non-blank, otherwise no access is applied and the area
                // keeps whatever access it had. The review must also have its license application,
                // license type, review type and status loaded, since they are read without null
                // tests.
                if (!string.IsNullOrEmpty(tradeType.Trim()) && !string.IsNullOrEmpty(revType.Trim()) && !string.IsNullOrEmpty(tradeStatus.Trim()))
                {
                    // Each right needs both the type-based path and the status-based path. The
                    // non-short-circuit & still evaluates both HasAccess calls when the first one
                    // is false.
                    bool canView =
                        this.CurrentUser.HasAccess(
                            "CDR", "Business License", "Application Types", tradeType,
                            m_Review, revType, "Record Review Results", "View Attachments", "View Attachments") &
                        this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                            m_Review, "Record Review Results", "View Attachments", "View", "Status", tradeStatus);

                    bool canDelete =
                    this.CurrentUser.HasAccess(
                    "CDR", "Business License", "Application Types", tradeType,
                                m_Review, revType, "Record Review Results", "View Attachments", "Delete") &
                    this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                    m_Review, "Record Review Results", "View Attachments", "Delete", "Status", tradeStatus);

                    bool canAdd =
                    this.CurrentUser.HasAccess(
                    "CDR", "Business License", "Application Types", tradeType,
                                m_Review, revType, "Record Review Results", "View Attachments", "Add") &
                    this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                    m_Review, "Record Review Results", "View Attachments", "Add", "Status", tradeStatus);

                    // When the attachments control is in the server control tree, its access IDs
                    // are set directly. Otherwise the rights go to the client as attribute
                    // commands followed by a button-access refresh.
                    AttachmentsCtl attachCtl = (AttachmentsCtl)this.FindControl(this.GetDecoratedName("AttachmentsCtl1"));

                    if (attachCtl != null)
                    {
                        // An access ID of 0 grants the action and -1 denies it. For example,
                        // canAdd false gives AddAccessId -1.
                        attachCtl.ViewAccessId = canView ? 0 : -1;
                        attachCtl.DeleteAccessId = canDelete ? 0 : -1;
                        attachCtl.AddAccessId = canAdd ? 0 : -1;
                    }
                    else
                    {
                        result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanView", canView));
                        result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanDelete", canDelete));
                        result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("AttachmentsCtl1"), "CanAdd", canAdd));
                        result = result + this.Page.AddCommand(new CmdInvokeMethod(GetDecoratedName("AttachmentsCtl1"), "RefreshButtonAccess"));
                    }
                }

                return result;
            }

            private Result SetAccessOnLicenseDetailArea()
            {
                Result result = Result.Success;

                string tradeType = "";
                string revType = "";
                string tradeStatus = "";
                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    tradeType = review.LicenseApplication.LicenseType.LicenseType;
                    revType = review.ReviewType.Code;
                    tradeStatus = review.LicenseApplication.BusinessLicenseStatus.Code;
                }
                // Same pattern as the attachment area, with the "View Application Details" paths
                // for view, delete and add.
                if (!string.IsNullOrEmpty(tradeType.Trim()) && !string.IsNullOrEmpty(revType.Trim()) && !string.IsNullOrEmpty(tradeStatus.Trim()))
                {
                    bool canView =
                    this.CurrentUser.HasAccess(
                    "CDR", "Business License", "Application Types", tradeType,
                    m_Review, revType, "Record Review Results", "View Application Details", "View Application Details") &
                    this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                    m_Review, "Record Review Results", "View Application Details", "View", "Status", tradeStatus);

                    bool canDelete =
                    this.CurrentUser.HasAccess(
                    "CDR", "Business License", "Application Types", tradeType,
                    m_Review, revType, "Record Review Results", "View Application Details", "Delete") &
                    this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                    m_Review, "Record Review Results", "View Application Details", "Delete", "Status", tradeStatus);

                    bool canAdd =
                    this.CurrentUser.HasAccess(
                    "CDR", "Business License", "Application Types", tradeType,
                    m_Review, revType, "Record Review Results", "View Application Details", "Add") &
                    this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                    m_Review, "Record Review Results", "View Application Details", "Add", "Status", tradeStatus);

                    string gridName = "gridLicenseDetails";
                    // A grid in the server tree gets its access IDs set. Otherwise its GridState
                    // gets delete and add rights, and view access shows or hides the grid's
                    // "_Outer" wrapper.
                    Grid gridProvided = (Grid)this.FindControl(this.GetDecoratedName(gridName));

                    if (gridProvided != null)
                    {
                        gridProvided.ViewAccessID = canView ? 0 : -1;
                        gridProvided.DeleteAccessID = canDelete ? 0 : -1;
                        gridProvided.AddAccessID = canAdd ? 0 : -1;
                    }
                    else
                    {
                        // Grid was not found.  Try to find grid state.
                        GridState gridState = this.GetControlValueContaining<GridState>(this.GetDecoratedName(gridName));
                        if (gridState != null)
                        {
                            gridState.CanDelete = canDelete;
                            gridState.CanAdd = canAdd;
                            result +=
                                this.ShowControl(this.GetDecoratedName(gridName) + "_Outer", canView);
                        }
                    }
                }

                return result;
            }

            private Result SetAccessOnReviewDetailArea()
            {
                Result result = Result.Success;

                string tradeType = "";
                string revType = "";
                string tradeStatus = "";
                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    tradeType = review.LicenseApplication.LicenseType.LicenseType;
                    revType = review.ReviewType.Code;
                    tradeStatus = review.LicenseApplication.BusinessLicenseStatus.Code;
                }
                // Same pattern again, with the "View Review Details" paths and the
                // gridReviewDetails grid.
                if (!string.IsNullOrEmpty(tradeType.Trim()) && !string.IsNullOrEmpty(revType.Trim()) && !string.IsNullOrEmpty(tradeStatus.Trim()))
                {
                    bool canView =
                        this.CurrentUser.HasAccess(
                            "CDR", "Business License", "Application Types", tradeType,
                            m_Review, revType, "Record Review Results", "View Review Details", "View Review Details") &
                        this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                            m_Review, "Record Review Results", "View Review Details", "View", "Status", tradeStatus);

                    bool canDelete =
                        this.CurrentUser.HasAccess(
                            "CDR", "Business License", "Application Types", tradeType,
                            m_Review, revType, "Record Review Results", "View Review Details", "Delete") &
                        this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                            m_Review, "Record Review Results", "View Review Details", "Delete", "Status", tradeStatus);
                    bool canAdd =
                        this.CurrentUser.HasAccess(
                            "CDR", "Business License", "Application Types", tradeType,
                            m_Review, revType, "Record Review Results", "View Review Details", "Add") &
                        this.CurrentUser.HasAccess("CDR", "Business License", "Status Codes",
                            m_Review, "Record Review Results", "View Review Details", "Add", "Status", tradeStatus);

                    string gridName = "gridReviewDetails";
                    Grid gridProvided = (Grid)this.FindControl(this.GetDecoratedName(gridName));

                    if (gridProvided != null)
                    {
                        gridProvided.ViewAccessID = canView ? 0 : -1;
                        gridProvided.DeleteAccessID = canDelete ? 0 : -1;
                        gridProvided.AddAccessID = canAdd ? 0 : -1;
                    }
                    else
                    {
                        // Grid was not found.  Try to find grid state.
                        GridState gridState = this.GetControlValueContaining<GridState>(this.GetDecoratedName(gridName));
                        if (gridState != null)
                        {
                            gridState.CanDelete = canDelete;
                            gridState.CanAdd = canAdd;
                            result +=
                                this.ShowControl(this.GetDecoratedName(gridName) + "_Outer", canView);
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Recomputes the tab visibility and the save-button state only when the license type
            /// or review type changes, which avoids repeating the access checks on every postback.
            /// Editing needs both the type path and the status path to grant access. Moving with
            /// next or previous to a review of the same type sets the save buttons by that right too.
            /// </summary>
            private Result SetAccessFromReviewType(bool cameFromNextPrevious)
            {
                Result result = Result.Success;

                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    string tradeType = review.LicenseApplication.LicenseType.LicenseType;
                    string revType = review.ReviewType.Code;
                    // The edit right uses the type path ending in "Record Review Results" twice
                    // and the status path for the "View" right under the current status code.
                    bool bCanEdit = this.CurrentUser.HaveAccRight(
                        "CDR" + "/" + "Business License" + "/" + "Application Types" + "/" + tradeType + "/" +
                                            "Review" + "/" + revType + "/" + "Record Review Results" + "/" + "Record Review Results",
                        "CDR" + "/" + "Business License" + "/" + "Status Codes" + "/" + "Review" + "/" + "Record Review Results" + "/" + "View" + "/" + "Status" + "/" +
                            review.LicenseApplication.BusinessLicenseStatus.Code);

                    // The stored type acts as a cache key. Example: a review of license type
                    // "Retail" and review type "INIT" stores "Retail/INIT". The next review with
                    // the same pair skips the tab checks, and one of type "Food/INIT" runs them
                    // again.
                    if (this.CurrentReviewType == null ||
                        this.CurrentReviewType != tradeType + "/" + revType)
                    {
                        this.CurrentReviewType = tradeType + "/" + revType;
                        result = result + SetAccessOnTabPanes(tradeType, revType);
                        if (bCanEdit)
                        {
                            DisableSaveButton(false);
                        }
                        else
                        {
                            DisableSaveButton(true);
                        }
                    }
                    else if (cameFromNextPrevious)
                    {
                        // Here the type is unchanged, so the tab panes keep their state and only
                        // the save buttons follow the edit right. The DisableSaveButton Results
                        // are not kept in either branch.
                        DisableSaveButton(!bCanEdit);
                    }
                }

                return result;
            }

            /// <summary>
            /// Helper function used to set the access on the tab swap panes.
            /// </summary>
            /// <returns></returns>
            private Result SetAccessOnTabSwap()
            {
                Result result = Result.Success;

                return result;
            }

            /// <summary>
            /// A helper function used to set the access on certain grid items
            /// based on the happenings of certain controls.
            /// </summary>
            /// <param name="licenseType">License Type</param>
            /// <param name="revType">Review Type</param>
            /// <returns>Success on success or failure</returns>
            private Result SetAccessGridItems(string licenseType, string revType)
            {
                Result result = Result.Success;

                return result;
            }

            /// <summary>
            /// A helper function used to set the access on certain grid items
            /// based on the happenings of certain controls. Specific to OnLoad.
            /// </summary>
            /// <param name="licenseType">License Type</param>
            /// <param name="revType">Review Type</param>
            /// <returns>Success on success or failure</returns>
            private Result SetAccessGridItemsInOnLoad(string licenseType, string revType)
            {
                Result result = Result.Success;

                return result;
            }

            /// <summary>
            /// A helper function used to set the access on certain tab panes
            /// bas on the selection of a different review type.
            /// </summary>
            /// <param name="licenseType">License Type</param>
            /// <param name="revType">Review Type</param>
            /// <returns>Success or failure.</returns>
            private Result SetAccessOnTabPanes(string licenseType, string revType)
            {
                Result result = Result.Success;

                bool CanView;

                // Both prefixes end with a slash, so each tab appends its own segments. Example:
                // license type "Retail" and review type "INIT" give "CDR/Business
                // License/Application Types/Retail/Review/INIT/Record Review Results/View Log/View
                // Log/View Log" for the log tab.
                string tpPath = "CDR" + "/" + "Business License" + "/" + "Application Types" + "/" + licenseType + "/" +
                                        "Review" + "/" + revType + "/" + "Record Review Results" + "/";
                string statusPath = "CDR" + "/" + "Business License" + "/" + "Status Codes" + "/" + "Review" + "/" + "Record Review Results" + "/";
                IReview review = (IReview)this.CompList.GetByID(m_Review);
                if (review != null)
                {
                    // Application Details
                    CanView = this.CurrentUser.HaveAccRight(tpPath + "View Application Details" + "/" + "View Application Details",
                                                            statusPath + "View Application Details" + "/" + "View" + "/" + "Status" + "/" + review.LicenseApplication.BusinessLicenseStatus.Code);
                    // Each of the six tabs in "tpResultInfo" is shown or hidden by its own right.
                    // The command results are combined, so one failed command shows in the
                    // returned Result.
                    result = result + this.Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgApplViewer8", CanView));

                    // Attachments
                    CanView = this.CurrentUser.HaveAccRight(tpPath + "View Attachments" + "/" + "View Attachments",
                                                            statusPath + "View Attachments" + "/" + "View" + "/" + "Status" + "/" + review.LicenseApplication.BusinessLicenseStatus.Code);
                    result = result + this.Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgAttachments", CanView));


                    // Conditions
                    CanView = this.CurrentUser.HaveAccRight(tpPath + "View Conditions" + "/" + "View Conditions" + "/" + "View Conditions",
                                                            statusPath + "View Conditions" + "/" + "View Conditions" + "/" + "View" + "/" + "Status" + "/" + review.LicenseApplication.BusinessLicenseStatus.Code);
                    result = result + this.Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgConditions", CanView));

                    // Log
                    CanView = this.CurrentUser.HaveAccRight(tpPath + "View Log" + "/" + "View Log" + "/" + "View Log",
                                                            statusPath + "View Log" + "/" + "View Log" + "/" + "View" + "/" + "Status" + "/" + review.LicenseApplication.BusinessLicenseStatus.Code);
                    result = result + this.Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgLog", CanView));

                    // Review Details
                    CanView = this.CurrentUser.HaveAccRight(tpPath + "View Review Details" + "/" + "View Review Details",
                                                            statusPath + "View Review Details" + "/" + "View" + "/" + "Status" + "/" + review.LicenseApplication.BusinessLicenseStatus.Code);
                    result = result + this.Page.AddCommand(new CmdShowTab("tpResultInfo", "tabReviewDetails", CanView));

                    // Problems
                    CanView = this.CurrentUser.HaveAccRight(tpPath + "View Problems" + "/" + "View Problems" + "/" + "View Problems",
                                                            statusPath + "View Problems" + "/" + "View Problems" + "/" + "View" + "/" + "Status" + "/" + review.LicenseApplication.BusinessLicenseStatus.Code);
                    result = result + this.Page.AddCommand(new CmdShowTab("tpResultInfo", "tpgProblems", CanView));
                }
                return result;
            }

            protected override Result DeleteGridRows(GridState gs, string compID)
            {
                Result result = Result.Success;

                // Only the license details grid gets per-row checks; any other grid goes straight
                // to the base delete with its component ID.
                if (gs.ID.IndexOf("gridLicenseDetails") != -1)
                {
                    foreach (int detKey in gs.DeletedKeys.ToArray())
                    {
                        ILicenseDetail licDetail =
                            (ILicenseDetail)this.NewComponent("Welririx.CDR.BusinessLicense.LicenseDetail");
                        licDetail.LicenseDetailKey = detKey;
                        result = licDetail.LoadByKey();
                        if (result.IsSuccess)
                        {
                            // The row's detail type must carry an access ID other than 0 or 1.
                            // Rows with 0 or 1 are refused with a validation message naming the
                            // detail type.
                            int accessid = licDetail.LicenseDetailType.AccessItem.AccessId;
                            if (accessid != 0 && accessid != 1)
                            {
                                string accpath = NullDefault.StringDefault;
                                Result resAccPath = this.CurrentUser.GetAccPath(accessid, ref accpath);
                                if (resAccPath.IsSuccess)
                                {
                                    // Drops the last path segment and adds "/Delete". Example:
                                    // "CDR/Business License/Details/Signage/View" becomes
                                    // "CDR/Business License/Details/Signage/Delete". The status
                                    // path for the license's status must also grant the right.
                                    int index = accpath.LastIndexOf("/");
                                    accpath = accpath.Remove(index, accpath.Length - index);
                                    bool bHaveDelRight;
                                    bHaveDelRight = this.CurrentUser.HaveAccRight(accpath + "/Delete", "CDR/Business License/Status Codes/License Detail/Delete/Status/" + licDetail.LicenseApplication.BusinessLicenseStatus.Code);
                                    if (bHaveDelRight)
                                    {
                                        // The base method is given this permitted key alone.
                                        gs.DeletedKeys.Clear();
                                        gs.DeletedKeys.Add(detKey);
                                        result += base.DeleteGridRows(gs);
                                    }
                                    else
                                    {
                                        // A refused row is not deleted, and the loop goes on with
                                        // the remaining keys from the array copied before the
                                        // loop.
                                        this.SetValidationMessage(gs.ID, "User does not have access to delete " + licDetail.LicenseDetailType.Description + " application details.");
                                    }
                                }
                                else
                                {
                                    this.OpenMessageBox("There was an error getting the access path from the access id.");
                                }
                            }
                            else
                            {
                                this.SetValidationMessage(gs.ID, "User does not have access to delete " + licDetail.LicenseDetailType.Description + " application details.");
                            }
                        }
                    }

                    // Refreshes once after all rows, so the grid shows the deleted and refused
                    // rows together.
                    gs.Refresh(true);
                }
                else
                {
                    result = base.DeleteGridRows(gs, compID);
                }
                return result;
            }

            /// <summary>
            /// Codes for the Result objects built in DisplayMessage and
            /// UpdateReviewProblemsResolutionStatus. They are static fields, not constants, so the
            /// stored values can be reassigned at run time.
            /// </summary>
            public struct ResultCodesApplet
            {
                public static long NULLComplist = 0x0L;
                public static long FAILEDOperation = 0x1L;
                public static long UNABLEToReadResource = 0x2L;
            }
        }
    }
