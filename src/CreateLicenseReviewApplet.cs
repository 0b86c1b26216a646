/*
 * Drives the create-review screen for a business license. It opens the page for either a license
 * number or an endorsement, and it keeps the review, license application, re-review and
 * review-problem components in the applet's component list. When the save command runs, saving
 * goes through a review-type match check and the rights checks in Validate. It then adds the
 * review through either an endorsement activity or the license's own AddReview, followed by an
 * optional re-review and a state change. When the chosen result asks for a re-review, the save
 * stops and a modal re-review page opens; OnReReviewOkay then sets the SaveReview state flag and
 * closes the modal so SaveLicenseReview runs again without re-reading or validating. The license,
 * review-type and result-code popups store the calling control in session under SessionPopupSource
 * and all return through PopupClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Resources;
using Welririx.CDR;

namespace Welririx.CDR.BusinessLicense
{
    #region CreateLicenseReviewApplet
    /// <summary>
    /// Summary description for CreateLicenseReviewApplet.
    /// </summary>
    public class CreateLicenseReviewApplet : ChildVisualApplet
    {
        #region Declarations

        /// <summary>
        /// Component-list IDs: m_REVIEW is the review being created, m_LicReReview the follow-up
        /// review that ScheduleReReview records, m_LicResolutionInfo the review-problem record
        /// passed with it, and m_ENDRACT the endorsement activity used only in endorsement mode.
        /// m_REVIEW is also one segment of every access path built in Validate, so changing it
        /// changes those paths too.
        /// </summary>
        private const string m_REVIEW = "Review";
        private const string m_LicReReview = "ReReview";
        private const string m_LicResolutionInfo = "ReviewProblem";
        private const string m_ENDRACT = "EndorsementActivity";
        /// <summary>
        /// Only its ID is used, for the negative-time message. InitialLoad finds the page box, and
        /// the state methods carry it across requests; otherwise a new request would hold only the
        /// unattached box built here.
        /// </summary>
        private Welririx.UI.Web.Controls.EditBox ebActualTime = new Welririx.UI.Web.Controls.EditBox();

        #endregion Declarations

        #region Constructors

        public CreateLicenseReviewApplet()
        {
        }
        #endregion Constructors
        #region Properties
        protected override string PageUrl
        {
            get
            {
                return base.PagePath + "/CreateLicenseReview.aspx";
            }
            
        }

        protected string SessionPopupSource
        {
            // The session key is scoped to this applet instance: an InstanceId of "A7" gives
            // "A7_SOURCE". It holds the SourceID of the control that opened a popup until
            // PopupClosed or CleanUpStateSettings removes it.
            get { return VContext.InstanceId + "_SOURCE"; }
        }

        /// <summary>
        /// Set to true once InitView has been given an endorsement, and a missing state value reads
        /// as false. When it is true, SaveLicenseReview adds the review through the endorsement
        /// activity instead of the license application.
        /// </summary>
        protected bool ForEndorsements
        {
            get
            {
                if (GetStateValue("ForEndorsements") == null)
                    return false;
                else
                    return (bool)GetStateValue("ForEndorsements");
            }
            set
            {
                SaveStateValue("ForEndorsements", value);
            }
        }

        #endregion Properties
        #region Public Methods

        public override Result InitView()
        {
            // The parameterless entry shows the page in place, while the keyed overloads below
            // open it in an 800 by 636 window.
            return SetViewPage(PagePath + "/CreateLicenseReview.aspx");
        }

        /// <summary>
        /// Used in LicenseReview Hyperlink field
        /// </summary>
        public Result InitView(ILicenseApplication comp)
        {
            // Forwards the license number as a string, so the object overload takes its string
            // branch and no endorsement activity is created.
            return InitView(comp.LicenseNumber);
        }

        /// <summary>
        /// Object will be a LicenseKey, of type object
        /// </summary>
        public Result InitView(object objKey)
        {
            // Accepts either a license number string or an endorsement; any key that is not a
            // string is cast to IEndorsement. The number is saved as InitialAPNo so InitialLoad
            // can lock the license number box.
            Result eResult = Result.Success;
            string StrLicenseNumber = "";

            if (objKey.GetType() == typeof(string))
            {
                StrLicenseNumber = objKey.ToString();
                SaveStateValue("InitialAPNo", objKey);
            }
            else
            {
                StrLicenseNumber = ((IEndorsement)objKey).LicenseApplication.LicenseNumber;
                SaveStateValue("InitialAPNo", StrLicenseNumber);

                // The activity is created only for endorsements and is stored under m_ENDRACT.
                // SaveLicenseReview looks it up there and returns an error result when it is
                // absent.
                IEndorsementActivity objEndorsementActivity = (IEndorsementActivity)NewComponent("Welririx.CDR.BusinessLicense.EndorsementActivity"
                    , CurrentUser);
                if (objEndorsementActivity != null)
                {
                    objEndorsementActivity.Endorsement = (IEndorsement)objKey;
                    CompList.Add(objEndorsementActivity, m_ENDRACT);
                }

                ForEndorsements = true;
            }//end else


            // The window opens first, and its result is what this method returns. The license
            // number is then written both to the review's license application and to the separate
            // LicenseApplication component, which SaveLicenseReview uses as oLic.
            eResult = OpenWindow(PagePath + "/CreateLicenseReview.aspx", 800, 636);
            if (StrLicenseNumber != null && StrLicenseNumber.Length > 0)
            {
                IReview objTradeReview = (IReview)CompList.GetByID(m_REVIEW);
                objTradeReview.LicenseApplication.LicenseNumber = StrLicenseNumber;
                ILicenseApplication oLic = (ILicenseApplication)CompList.GetByID("LicenseApplication");
                if (oLic != null)
                {
                    oLic.LicenseNumber = StrLicenseNumber;
                }
            }//end if
            return eResult;
        }

        protected override Result InitialLoad()
        {

            Result eResult = base.InitialLoad();

            // When the screen was opened for a known license (InitialAPNo set), the license number
            // box is disabled. The state value is cleared straight afterwards, so it is read only
            // once.
            Welririx.UI.Web.Controls.EditBox ebLicenseNumber = (Welririx.UI.Web.Controls.EditBox)FindControl("ebLicenseNumber");
            string initialLicenseNumber = (string)GetStateValue("InitialAPNo");

            if (ebLicenseNumber != null)
            {
                if (initialLicenseNumber != null && initialLicenseNumber.Length > 0)
                {
                    ebLicenseNumber.Enabled = false;
                }
            }
            ClearStateValue("InitialAPNo");
            // The page's actual-time box is captured here and saved to state.
            // RetrieveStateSettings restores it on later requests so SaveLicenseReview can attach
            // the negative-time message to it.
            ebActualTime = FindControl<Welririx.UI.Web.Controls.EditBox>("ebReviewActualTime");
            SaveStateValue("ebActualTime", ebActualTime);
            return eResult;

        }



        protected override Result SetDefaultValues()
        {
            // Components are added only after the base defaults succeed. Review and
            // LicenseApplication are added only when absent, so their earlier values survive a
            // repeated call.
            Result eResult = base.SetDefaultValues();
            if (eResult.IsSuccess)
            {
                if (CompList.GetByID(m_REVIEW) == null)
                {
                    CompList.Add("Welririx.CDR.BusinessLicense.Review", m_REVIEW);
                }

                if (CompList.GetByID("LicenseApplication") == null)
                {
                    CompList.Add("Welririx.CDR.BusinessLicense.LicenseApplication", "LicenseApplication");
                }

                // A re-review component is created on every call but added only when none is
                // stored. The review-problem component is added whenever it was created, without a
                // presence check. ScheduleReReview reads both of them.
                IReview objReReview = ServerApplication.NewComponent<IReview>(CurrentUser);
                if (CompList.GetByID(m_LicReReview) == null)
                {
                    CompList.Add(objReReview, m_LicReReview);
                }

                IReviewProblem oLResolutionInfo = ServerApplication.NewComponent<IReviewProblem>(CurrentUser);
                if (oLResolutionInfo != null)
                {
                    CompList.Add(oLResolutionInfo, m_LicResolutionInfo);
                }

            }//end if success
            return eResult;
        }

        protected override void CleanUpStateSettings()
        {
            // Removes every state value this applet writes, plus the popup caller kept in session.
            // A reopened screen therefore starts without a locked license number, endorsement mode
            // or a pending re-review flag.
            base.CleanUpStateSettings();
            ClearStateValue("InitialAPNo");
            if (VContext.Session[this.SessionPopupSource] != null)
            {
                VContext.Session.Remove(this.SessionPopupSource);
            }

            ClearStateValue("ForEndorsements");
            ClearStateValue("SaveReview");
            ClearStateValue("ebActualTime");
           
        }//end sub cleanup


        protected override void SaveStateSettings()
        {
            base.SaveStateSettings();
            // Paired with RetrieveStateSettings: the box is written on every state save and read
            // back on the next request.
            SaveStateValue("ebActualTime", ebActualTime);
        }
        protected override Result RetrieveStateSettings()
        {
            Result eResult = base.RetrieveStateSettings();
            // The cast expects the box saved above; when no value is stored, the field is left
            // null.
            ebActualTime = (Welririx.UI.Web.Controls.EditBox)GetStateValue("ebActualTime");
            return eResult;
        }

        #endregion
        #region Public Command methods

        /// <summary>
        /// Runs in two modes chosen by the SaveReview state flag. On the first pass it reads the
        /// type, description and license number from the page, loads the license application,
        /// matches the review type and validates. If the result action is ReReview, it opens the
        /// re-review modal and returns. On the second pass, started by OnReReviewOkay, it goes
        /// straight to adding the review and then calls ScheduleReReview.
        /// </summary>
        public Result SaveLicenseReview()
        {
            Welririx.Core.Result eResult = Welririx.Core.Result.Success;
            bool boolFailed = false;
            string reReviewFlag = "";
            // Only the exact string "true" selects the second pass. A missing value leaves the
            // flag empty, and "True" or any other text counts as a first pass.
            if (GetStateValue("SaveReview") != null)
            {
                reReviewFlag = (string)GetStateValue("SaveReview");
            }

            // Any hyphen rejects the entry, so both "-2" and "1-2" show NegativeActualTime on the
            // actual-time box. The method then returns eResult, which is still Success, although
            // nothing was saved.
            string actualTime = Converter.CastToString(GetControlValueContaining("ebReviewActualTime"));
            //prevents user from having negative actual time 
            if (actualTime.Length > 0 && actualTime.Contains("-"))
            {
                string messageId = "NegativeActualTime";
                Page.AddCommand(new CmdSetValidationMsg(this.ebActualTime.ID,
                    this.LoadLocalString(messageId, messageId)));
                return eResult;
            }
            //- end check

            IReview objTradeReview = (IReview)CompList.GetByID(m_REVIEW);
            // Both the review and the separate license application component must exist. Otherwise
            // nothing is read or saved, and the result stays Success.
            ILicenseApplication oLic = (ILicenseApplication)CompList.GetByID("LicenseApplication");
            if (objTradeReview != null && oLic != null)
            {
                
                if (reReviewFlag.CompareTo("true") != 0)
                {
                    string StrReviewType = "";
                    string StrDescription = "";

                    StrReviewType = (string)GetControlValContaining("ebReviewType");
                    StrDescription = (string)GetControlValContaining("ebReviewDescription");
                    // The license number typed on the page replaces the one InitView set. LoadByID
                    // refills the review's license application so its license type key can be
                    // copied to the review type; the match search and Validate's access paths both
                    // use that license type.
                    objTradeReview.LicenseApplication.LicenseNumber = (string)GetControlValue("ebLicenseNumber");
                    objTradeReview.LicenseApplication.LoadByID();
                    objTradeReview.ReviewType.LicenseType.LicenseTypeKey = objTradeReview.LicenseApplication.LicenseType.LicenseTypeKey;

                    //check to see if duplicate records on a review type
                    if (StrDescription == "")
                    {
                        IReviewTypeCollection ReviewTypeColl = NewComponent<IReviewTypeCollection>();
                        DBOperativeCollection OpColl = new DBOperativeCollection();

                        // Runs only when the description is empty. It searches review types for
                        // this license type whose code is Like the typed code. More than one match
                        // opens the review-type popup and stops the save, exactly one match fills
                        // the description, and no match leaves the description blank and continues
                        // to Validate.
                        OpColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense"
                            , "ReviewType.LicenseType", ComparisonOperator.EqualTo,
                                objTradeReview.LicenseApplication.LicenseType.LicenseTypeKey));
                        OpColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense"
                                , "ReviewType.Code", ComparisonOperator.Like, StrReviewType));
                        ReviewTypeColl.Load(OpColl);

                        if (ReviewTypeColl.Count > 1)
                        {
                            eResult += LicenseReviewTypePopup();
                            return eResult;
                        }
                        if (ReviewTypeColl.Count == 1)
                        {
                            // The single match is reloaded by code and license type rather than
                            // taken from the collection, so the description written to the page
                            // comes from this Load.
                            IReviewType ReviewTypeBO = NewComponent<IReviewType>();
                            ReviewTypeBO.Code = StrReviewType;
                            ReviewTypeBO.LicenseType.LicenseTypeKey = objTradeReview.LicenseApplication.LicenseType.LicenseTypeKey;
                            ReviewTypeBO.Load();
                            // if we are here we have either had a match of review type or a single 
                            //review type pulled from the PopulatePickListGrid redirect
                            eResult += SetControlValueContaining("ebReviewDescription", ReviewTypeBO.Description);

                        }
                    }

                    // Validate may also fill the license number and the result-by employee. It
                    // sets boolFailed when the page controls or rights fail, which blocks the add
                    // below even while eResult is a success.
                    eResult += Validate(objTradeReview, oLic, out boolFailed);
                    
                }

                // On the second pass, boolFailed is still false and eResult is still Success from
                // the start, so this gate passes without any validation having run in this
                // request.
                if (eResult.IsSuccess && !eResult.IsNoDataFound && !boolFailed)
                {

                    // The modal opens only on the first pass; on the second pass the flag is
                    // "true", so a ReReview result does not reopen it.
                    if (reReviewFlag.CompareTo("true") != 0 && objTradeReview.ReviewResult.ResultAction == Welririx.CDR.BusinessLicense.LicenseReviewResultAction.ReReview)
                    {
                        eResult += OpenModalWindow(PagePath + "/LicenseReReview.aspx", 700, 636, LoadLocalString("Welririx.CDR.ScheduleReReview", "Schedule Re-Review"));
                        return eResult;
                    }

                    // Any scheduled date other than DateTime.MinValue counts as set, and the
                    // current user's employee ID is then recorded as the scheduler.
                    if (objTradeReview.ScheduledDateTime != DateTime.MinValue)
                    {
                        objTradeReview.ScheduledBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                    }
                    
                    // Unlike the license path below, the endorsement path does not call
                    // ProcessNextState, and it closes with CloseView(true) instead of passing back
                    // the new review's key.
                    if (ForEndorsements)
                    {
                        IEndorsementActivity oEndrAct = (IEndorsementActivity)CompList.GetByID(m_ENDRACT);
                        if (oEndrAct != null)
                        {
                            eResult += oEndrAct.AddEndorsementActivity(oLic, objTradeReview);
                            if (eResult.HasFailed)
                            {
                                // A failed add whose code is 4113004 puts the InvalidReviewType
                                // message on the review-type box. Other failure codes are returned
                                // without a page message.
                                if (eResult.Code == 4113004)
                                {
                                    eResult += DisplayMessage("InvalidReviewType", "ebReviewType");
                                }
                            }
                            else if (eResult.IsSuccess)
                            {
                                // As for a licence, the re-review is recorded once the review
                                // itself was added.
                                if (reReviewFlag.CompareTo("true") == 0)
                                {
                                    eResult += ScheduleReReview(objTradeReview);
                                }
                                CloseView(true);
                            }
                        }
                        else
                        {
                            // Reached when ForEndorsements is true but no activity is stored under
                            // m_ENDRACT.
                            eResult += new Result(4113999, ResultSeverity.Error, "Unexpected error during endorsement review add");
                        }
                    }
                    else
                    {

                        // The review is saved through the license application itself.
                        eResult += oLic.AddReview(objTradeReview);
                        if (eResult.HasFailed)
                        {
                            // Handles code 4113004 the same way as the endorsement path.
                            if (eResult.Code == 4113004)
                            {
                                eResult += DisplayMessage("InvalidReviewType", "ebReviewType");
                            }
                        }
                        else if (eResult.IsSuccess)
                        {
                            if (reReviewFlag.CompareTo("true") == 0)
                            {
                                eResult += ScheduleReReview(objTradeReview);
                            }
                            if (eResult.IsSuccess)
                            {


                                //process the next state
                                if (objTradeReview.ReviewResult.Code.Trim() != "")
                                {
                                    // The state change runs only when a result code was entered; a
                                    // blank result leaves the license state as it was.
                                    eResult += oLic.ProcessNextState();
                                }//end if statement - Determine state change
                                if (eResult.IsSuccess)
                                {
                                    // The license key and the new review key, both as a number and
                                    // as text, are passed with the success message and the review
                                    // viewer applet name.
                                    int licKey = objTradeReview.LicenseApplication.LicenseKey;
                                    string reviewKeyText = objTradeReview.ReviewKey.ToString();
                                    int reviewKey = objTradeReview.ReviewKey;

                                    // With a parent delegate, the view closes and hands these
                                    // values back. Without one, the user is sent to the home page
                                    // and the status applet is opened with the same values. The
                                    // flag passed first is the user's access to the five-part
                                    // review-viewing path.
                                    if (ParentDelegate != null)
                                        CloseView(licKey, CurrentUser.HasAccess(new string[] { Constants.ProductFamilyCode,
                                            Welririx.CDR.BusinessLicense.ConstantsLine.EMPLOYEEMODULE, Welririx.CDR.BusinessLicense.ConstantsLine.VIEWREVIEWS, Welririx.CDR.BusinessLicense.ConstantsLine.LABELVIEWASSIGNED
                                            ,Welririx.CDR.BusinessLicense.ConstantsLine.ACTIONVIEW})
                                        , "1"
                                        , licKey
                                        , LoadLocalString("Welririx.CDR.Msg.SuccessfullyCreated", "Successfully created Review #")
                                        , reviewKeyText
                                        , ""
                                        , "Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet"
                                        , reviewKey
                                        );
                                    else
                                    {
                                        ReturnToHomePage();
                                        CallChildApplet("Welririx.CDR.BusinessLicense.LicenseApplicationStatusApplet", null
                                        , CurrentUser.HasAccess(new string[] { Constants.ProductFamilyCode
                                            , Welririx.CDR.BusinessLicense.ConstantsLine.EMPLOYEEMODULE, Welririx.CDR.BusinessLicense.ConstantsLine.VIEWREVIEWS, Welririx.CDR.BusinessLicense.ConstantsLine.LABELVIEWASSIGNED
                                            ,Welririx.CDR.BusinessLicense.ConstantsLine.ACTIONVIEW})
                                        , "1"
                                        , licKey
                                        , LoadLocalString("Welririx.CDR.Msg.SuccessfullyCreated", "Successfully created Review #")
                                        , reviewKeyText
                                        , ""
                                        , "Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet"
                                        , reviewKey
                                        );
                                    }
                                }//end if success - if change state
                            }//end if succeed - re-review
                        }
                    }
                }//end if success Activity add
            }//end if trade review
            return eResult;
        }


        /// <summary>
        /// validates before saving 
        /// </summary>
        /// <returns></returns>
        public Result Validate(IReview objReview, ILicenseApplication oLic, out bool failed)
        {
            // Reports messages through eResult and the pass or fail outcome through failed. With a
            // null review or license application it does nothing and reports neither.
            Result eResult = Result.Success;
            failed = false;
            if (objReview != null && oLic != null)
            {
                // The review type is validated only when it is set: its key must be at least 1 and
                // its code neither empty nor a single space.
                if (objReview != null && oLic != null
                        && objReview.ReviewType.ReviewTypeKey >= 1
                        && objReview.ReviewType.Code.Length > 0
                        && objReview.ReviewType.Code.CompareTo(" ") != 0)
                {
                    objReview.ReviewType.ValidateReviewType();
                }
                // When the result code trims to NullDefault.StringDefault, the result and
                // result-by are cleared, so a review saved without a result carries neither.
                if (objReview.ReviewResult.Code.Trim().Equals(NullDefault.StringDefault))
                {
                    objReview.ReviewResult.Clear();
                    objReview.ResultBy.Clear();
                }

                // Failing page validation sets failed without adding a message of its own.
                if (ValidatePageControls() && eResult.IsSuccess)
                {
                    Result eResultType;
                    Result eResultStatus;
                    string licenseType = objReview.LicenseApplication.LicenseType.LicenseType;
                    string reviewCode = objReview.ReviewType.Code;


                    //IF we are creating this Review AND we have create access THEN
                    //this is a valid create
                    string[] reviewAccess = new string[] { "CDR", "Business License", "Application Types"
                                                , licenseType, m_REVIEW, reviewCode, "Create Review"
                                                ,"Create Review"};


                    // Two eight-part paths are checked: one by license type and review code, the
                    // other by the license's current status code. GetAccessId must return success
                    // for both before HasAccess is asked. A GetAccessId failure shows
                    // InvalidReviewTypeAccess, while a missing right shows
                    // InvalidUserAccessReviewType.
                    string[] reviewStatusAccess = new string[] { "CDR", "Business License", "Status Codes"
                                                , m_REVIEW, "Create Review", "Create", "Status"
                                                , objReview.LicenseApplication.BusinessLicenseStatus.Code };

                    CurrentUser.GetAccessId(reviewAccess, out eResultType);
                    CurrentUser.GetAccessId(reviewStatusAccess, out eResultStatus);

                    if (eResultType.IsSuccess && eResultStatus.IsSuccess)
                    {
                        if (CurrentUser.HasAccess(reviewAccess) && CurrentUser.HasAccess(reviewStatusAccess))
                        {
                            // A license number that is empty or a single space is filled from the
                            // review's license application, which SaveLicenseReview loaded from
                            // the page's number.
                            if (oLic.LicenseNumber.Length == 0 || oLic.LicenseNumber.CompareTo(" ") == 0)
                            {
                                oLic.LicenseNumber = objReview.LicenseApplication.LicenseNumber;
                            }


                            // The same paths are rebuilt for recording results, with the status
                            // path using the View action. They are checked only when a result code
                            // was entered.
                            reviewAccess = new string[] { "CDR", "Business License", "Application Types"
                                                , licenseType, m_REVIEW, reviewCode, "Record Review Results"
                                                ,"Record Review Results"};


                            reviewStatusAccess = new string[] { "CDR", "Business License", "Status Codes"
                                                , m_REVIEW, "Record Review Results", "View", "Status"
                                                , objReview.LicenseApplication.BusinessLicenseStatus.Code };

                            if (objReview.ReviewResult.Code.Trim() != "")
                            {
                                if (!CurrentUser.HasAccess(reviewAccess)
                                    || !CurrentUser.HasAccess(reviewStatusAccess))
                                {
                                    eResult += DisplayMessage("InvalidResultsAccess", "ebReviewResult");
                                    failed = true;
                                }
                                else
                                {

                                    // The result code must also pass the review-result filter for
                                    // this review type. A failure adds InvalidResult, but
                                    // result-by is still filled below.
                                    if (!CDRUtils.ValidateFilterCode(CDRProductFamily.BusinessLicense, CDRFilterCodeGroupType.ReviewResult,
                                        objReview.ReviewType.ReviewTypeKey, objReview.ReviewResult.Code, CurrentUser))
                                    {
                                        eResult += DisplayMessage("InvalidResult", "ebReviewResult");
                                        failed = true;
                                    }
                                    
                                    // Result-by defaults to the current user when it is empty or a
                                    // single space, so a result entered with no employee is
                                    // stamped with the user who saves it.
                                    if (objReview.ResultBy.EmployeeID.CompareTo(" ") == 0 || objReview.ResultBy.EmployeeID.Length <= 0)
                                    {
                                        objReview.ResultBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                                    }
                                }
                            }

                        }//end if user has access
                        else
                        {
                            eResult += DisplayMessage("InvalidUserAccessReviewType", "ebReviewType");
                            failed = true;
                        }
                    }
                    else
                    {
                        eResult += DisplayMessage("InvalidReviewTypeAccess", "ebReviewType");
                        failed = true;
                    }  
                }
                else
                {
                    failed = true;
                }

            }
            return eResult;
        }

        public Result ScheduleReReview(IReview objReview)
        {
            // Records the re-review and problem components against the saved review. If any of the
            // three components is missing, it returns Success without recording anything.
            Result eResult = Result.Success;
            IReview objReReview = (IReview)CompList.GetByID(m_LicReReview);
            IReviewProblem oResolution = (IReviewProblem)CompList.GetByID(m_LicResolutionInfo);
            if (objReview != null && objReReview != null && oResolution != null)
            {
                eResult += objReview.RecordReviewResult(objReReview, oResolution);
            }

            return eResult;
        }


        private Result DisplayMessage(string p_strMsgID, string p_strControlID)
        {
            // Looks up the message text by ID from local strings; if the lookup fails, nothing is
            // shown and the failing result is returned. A control ID equal to
            // NullDefault.StringDefault opens an error message box, and any other ID puts the text
            // on that control.
            Result eResult = Result.Success;
            string strMessage = NullDefault.StringDefault;
            eResult += ServerApplication.Strings.LoadLocalString(out strMessage, this, p_strMsgID);
            if (eResult.IsSuccess)
            {
                if (p_strControlID.Equals(NullDefault.StringDefault))
                {
                    eResult += OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.Error);
                }
                else
                {
                    eResult += SetValidationMessage(p_strControlID, strMessage);
                }
            }
            return eResult;
        }


        public Result LicensesPopup()
        {
            // Stores the calling control's SourceID before opening the license popup with a single
            // true argument. PopupClosed needs that session entry to apply the returned values.
            Result eResult = Result.Success;

            object[] objParams = new object[1];
            objParams[0] = true;
            VContext.Session[SessionPopupSource] = VContext.SourceID;
            eResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicensesPopupApplet",
                    new Welririx.UI.Web.Events.EventDelegate(PopupClosed), objParams);

            return eResult;
        }


        public Result LicenseReviewTypePopup()
        {
            Result eResult = Result.Success;
            string sType = "";
            string sDesc = "";
            // Passes the typed code and description to the review-type popup along with the
            // review. The review's license application is first reloaded from the page's number.
            // SaveLicenseReview calls this when more than one review type matches.
            sType = (string)GetControlValContaining("ebReviewType");
            sDesc = (string)GetControlValContaining("ebReviewDescription");


            IReview objReview = (IReview)CompList.GetByID(m_REVIEW);
            if (objReview != null)
            {
                objReview.LicenseApplication.LicenseNumber = (string)GetControlValue("ebLicenseNumber");
                objReview.LicenseApplication.LoadByID();
            }

            VContext.Session[SessionPopupSource] = VContext.SourceID;
            eResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewTypePopupApplet",
                    new Welririx.UI.Web.Events.EventDelegate(PopupClosed), true, objReview, true, sType, sDesc);

            
            return eResult;
        }


        /// <summary>
        /// Handles the return of every popup. A GridState is a grid pick, and each selected cell is
        /// routed by its column binding to the type, description or license number box, or to the
        /// review's type key. Any other first argument is a single value written into the control
        /// whose ID was stored when the popup opened. In both cases the session entry is removed,
        /// and without one nothing is set.
        /// </summary>
        public Result PopupClosed(params object[] info)
        {
            string sTargetId;
            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                if (VContext.Session[SessionPopupSource] != null)
                {
                    sTargetId = (string)VContext.Session[SessionPopupSource];
                    VContext.Session.Remove(SessionPopupSource);

                    GridState state = info[0] as GridState;

                    if (state != null && state.SelectedRows.Count > 0)
                    {
                        // All selected rows are walked, so with several rows the last row's values
                        // are the ones left in the boxes.
                        foreach (GridState.GridRow objGridRow in state.SelectedRows)
                        {
                            foreach (GridState.GridCell objGridCell in objGridRow.Cells)
                            {
                                if (objGridCell.Column.ID != null)
                                {
                                    if (objGridCell.Column.Bind.CompareTo("ReviewType.Code") == 0)
                                    {
                                        // Code, description and license number each go to their
                                        // own control.
                                        SetControlValue("ebReviewType", objGridCell.Value.ToString());
                                    }
                                    else if (objGridCell.Column.Bind.CompareTo("ReviewType.Description") == 0)
                                    {
                                        SetControlValue("ebReviewDescription", objGridCell.Value.ToString());
                                    }
                                    else if (objGridCell.Column.Bind.CompareTo("ReviewType.ReviewTypeKey") == 0)
                                    {
                                        // The key is parsed with int.Parse and applied only when
                                        // it is above 1. A cell of "7" sets key 7 on the review,
                                        // while "1" leaves the current key.
                                        int ReviewTypeKey = int.Parse(objGridCell.Value.ToString());
                                        if (ReviewTypeKey > 1)
                                        {
                                            IReview objReview = (IReview)CompList.GetByID(m_REVIEW);
                                            if (objReview != null)
                                            {
                                                objReview.ReviewType.ReviewTypeKey = ReviewTypeKey;
                                            }
                                        }
                                    }
                                    else if (objGridCell.Column.Bind.CompareTo("LicenseApplication.LicenseNumber") == 0)
                                    {
                                        SetControlValue("ebLicenseNumber", objGridCell.Value.ToString());
                                    }

                                }
                            }
                        }//end foreach
                    }
                }
            }//end if
            else
            {//see if filter code popup closed with a value
                // Covers popups that return a plain value, such as the code chosen in the
                // filter-code popup.
                if (info != null && info.Length > 0 && VContext.Session[SessionPopupSource] != null)
                {
                    sTargetId = (string)VContext.Session[SessionPopupSource];
                    VContext.Session.Remove(SessionPopupSource);
                    SetControlValue(sTargetId, info[0].ToString());
                }
            }
            // Returns Success whatever was applied.
            return Result.Success;
        }

        public Result OnResultCodePopup()
        {
            Result eResult = Result.Success;
            // A ReviewResult is created only to carry the code typed in ebReviewResult. That code
            // and the review's type key go to the filter-code popup for the ReviewResult group.
            // Without a review component, no popup opens and the session key is not set.
            IReviewResult oReviewResult = (IReviewResult)ServerApplication.NewComponent(
                            "Welririx.CDR.BusinessLicense.ReviewResult", null, CurrentUser);
            if (oReviewResult != null)
            {
                oReviewResult.Code = (string)GetControlValueContaining("ebReviewResult");
            }
            IReview objReview = (IReview)CompList.GetByID(m_REVIEW);
            if (objReview != null)
            {
                VContext.Session[SessionPopupSource] = VContext.SourceID;
                eResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseFilterCodePopupApplet",
                    new Welririx.UI.Web.Events.EventDelegate(PopupClosed),
                    CDRFilterCodeGroupType.ReviewResult , objReview.ReviewType.ReviewTypeKey,
                    oReviewResult.Code);
            }


            return eResult;
        }





        public Result OnReReviewOkay()
        {
            Result eResult = Result.Success;
            // Runs from the re-review modal. Once the page controls validate, the re-review is
            // marked assigned when AssignedTo has an employee ID that is neither empty nor a
            // single space: "E100" gives true and " " gives false.
            if (ValidatePageControls())
            {
                IReview objReReview = (IReview)CompList.GetByID(m_LicReReview);
                if (objReReview != null)
                {
                    if (objReReview.AssignedTo != null && objReReview.AssignedTo.EmployeeID.Length > 0 && objReReview.AssignedTo.EmployeeID.CompareTo(" ") != 0)
                    {
                        objReReview.IsAssigned = true;
                    }
                    else
                    {
                        objReReview.IsAssigned = false;
                    }
                    // The modal closes by naming SaveLicenseReview to run next, which reads the
                    // flag, so the flag is saved first.
                    SaveStateValue("SaveReview", "true");
                    eResult = CloseModalView("SaveLicenseReview");
                }
            }
            return eResult;
        }

        public Result OnCancelClick()
        {
            // Sets no SaveReview flag, so a later save runs as a first pass.
            return CloseModalView(false);
        }



        #endregion Public Command methods

    }//end class -  Create Review
    #endregion
}
