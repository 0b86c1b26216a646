#pragma warning disable 0168
#pragma warning disable 0164

using System;
using System.Collections.Generic;
using System.Linq;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Authenticate;
using Welririx.Core.Business;
using Welririx.ExceptionHandling;
using Welririx.ExceptionHandling.AppletMessages;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using Welririx.CDR;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewRecordResultGroupApplet.
	/// </summary>
	public class LicenseReviewRecordResultGroupApplet : ChildVisualApplet
	{
		#region Constructor

		public LicenseReviewRecordResultGroupApplet() {}

		#endregion

		#region Applet Constants
		private const string REVIEWCOLLECTIONMONIKER = "Welririx.CDR.BusinessLicense.ReviewCollection";
		private const string REVIEWMONIKER = "Welririx.CDR.BusinessLicense.Review";
		private const string m_LICENSEREVIEWS = "Reviews";
		private const string m_LICENSEREVIEW = "Review";
		private const string m_LICENSEREREVIEW = "ReReview";
		private const string m_LICENSECOMPLIANCEINFO = "ReviewProblem";
		private const string m_LICENSEREVIEWPROBLEMINFO = "ReviewProblems";
		/// <summary>
		/// State lookup key for determining whether or not the current applet instance is dirty
		/// </summary>
		private const string UPDATED = "Updated";
		protected string SessionPopupSource { get { return this.VContext.InstanceId + "_SOURCE"; } }

		#endregion

		#region Protected Variables

		#endregion

		#region Result Code Structure

		public struct ResultCodesApplet
		{
			public static long FAILEDOperation	= 1;
			public static long UNABLEToReadResource = 2;
		}

		#endregion

		#region State Properties

		private bool DisplayViolations 
		{
			get 
			{
				// Unboxing throws if "bViolations" was never saved; LoadProblemCollection sets it
				// first, so that method must run before this getter is read.
				return (bool)GetStateValue("bViolations");
			}
			set 
			{
				SaveStateValue("bViolations",value);
			}
		}

		#endregion

		#region State Functions
		/// Summary
		///		This override loads whatever field values were saved into the applet state before leaving the
		///		previous page into the applet state. This allows the values to be used on the current page
		///		kept for subsequent pages.
		protected override Result RetrieveStateSettings()
		{
			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			// Clean up the state which was saved, used in order to prevent it from taking up 
			// extra resources on the server and ASP.NET layer.
			// Since we don't need the object anymore we delete it.
			base.CleanUpStateSettings();

			// These keys must match the literal names used in the getters and SaveStateValue
			// calls, or stale values survive into the next use of this applet.
			ClearStateValue("bViolations");
			ClearStateValue("CurrentPage");
			ClearStateValue(UPDATED);

			//clear the session if we haven.t
			base.VContext.Session.Remove(SessionPopupSource);
		}

		#endregion

		#region Functions

		private Result DisableSaveButton(bool Disable)
		{
			Result result = Result.Success;

			// The value read here is not used; only the button state changes.
			string strResultCode = (string) this.GetControlValueContaining("ebRevResult");

			result += base.Page.AddCommand(new CmdSetInternalButtonDisabled("nbReviewResults", "nbSave", Disable));

			return result;
		}

		protected override Result SetDefaultValues()
		{
			// Set the default values, if needed.
			Result result = Result.Success;

			result += base.SetDefaultValues();
			
			if (result.IsSuccess)
			{
                // InitialLoad, OnCancelClick and CloseGroupView unbox this value as bool, so it
                // must be set before any of them can run.
                SaveStateValue(UPDATED, false);

				// The "ReReview", "ReviewProblem", "ReviewProblems", "Reviews" and "Review"
				// entries registered here are what every later GetByID call looks up; a null
				// component leaves its entry out, and those handlers then skip their work.
				IReview newReReview = (IReview) ServerApplication.NewComponent(REVIEWMONIKER,null,CurrentUser);
				if(newReReview != null)
					this.CompList.Add(newReReview, m_LICENSEREREVIEW);
	
				IReviewProblem newReviewProblem = (IReviewProblem) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewProblem",null,CurrentUser);
				if(newReviewProblem != null)
					this.CompList.Add(newReviewProblem,m_LICENSECOMPLIANCEINFO);

				IReviewProblemCollection newProblems = (IReviewProblemCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewProblemCollection",null,CurrentUser);
				if(newProblems != null)
					this.CompList.Add(newProblems,m_LICENSEREVIEWPROBLEMINFO);

				IReviewCollection newReviews = (IReviewCollection) NewComponent(REVIEWCOLLECTIONMONIKER);
				if(newReviews != null)
					this.CompList.Add(newReviews, m_LICENSEREVIEWS);
	
				IReview newReview = (IReview) NewComponent(REVIEWMONIKER);
				if(newReview != null)
					this.CompList.Add(newReview,m_LICENSEREVIEW);
			}
		
			return result;
		}

		/// <summary>
		/// Converts each key with Converter.CastToInt, so the keys can come from any source that
		/// yields int-convertible values.
		/// </summary>
		public Result InitView(object[] ReviewKeys)
		{
			List<int> keys = new List<int>();
			foreach (object key in ReviewKeys)
			{
				keys.Add(Converter.CastToInt(key));
			}
			return InitView(keys.ToArray());
		}

		public Result InitView(int[] ReviewKeys)
		{
			Result result = Result.Success;
			try
			{
				IReviewCollection reviews = (IReviewCollection) this.CompList.GetByID(m_LICENSEREVIEWS);
				IReview review = (IReview) this.CompList.GetByID(m_LICENSEREVIEW);

				bool continueload = true;

				if (reviews != null && review != null)
				{
					for (int i = 0; i < ReviewKeys.Length; ++i)
					{
						IReview newReview = (IReview) NewComponent(REVIEWMONIKER);
						if(newReview != null)
						{
							newReview.ReviewKey = ReviewKeys[i];
							result += newReview.LoadByKey();

							// A failed load or one that finds no row stops the whole group: the
							// user is told which key failed and the window is not opened, so a
							// partial group is never shown.
							if (!result.IsSuccess || result.IsNoDataFound)
							{
								string msg = NullDefault.StringDefault;
								result += ServerApplication.Strings.LoadLocalString(ref msg, this, "LoadFailedMSG");

								// If the message text itself cannot be loaded, this review is
								// skipped, but result then holds that failure, so the window still
								// does not open.
								if(msg.Length == 0)
								{
									continue;
								}

								msg = String.Format(msg, ReviewKeys[i].ToString());

								OpenMessageBox(msg, CmdShowMessageBox.MessageBoxType.Information);

								continueload = false;
								break;
							}

							reviews.Add(newReview);
						}
					}

					if (result.IsSuccess)
					{
						if (continueload)
						{
                            // InitialLoad compares this exact page name to decide whether to swap
                            // in the problem grid, so both strings must stay in step.
                            this.SaveStateValue("CurrentPage", "LicenseReviewRecordResultGroup.aspx");
							result = this.OpenWindow(this.PagePath + @"/LicenseReviewRecordResultGroup.aspx", 800, 514);
						}
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}

			return result;
		}

		private Result SetAccessFromReviewType()
		{
			Result result = Result.Success;
			IReviewCollection reviews = (IReviewCollection) this.CompList.GetByID(m_LICENSEREVIEWS);
			if (reviews != null)
			{
				// Save stays enabled if the user has both rights on at least one review; it is
				// disabled only when every review fails a check. An empty collection leaves
				// noAccess true and disables Save.
				bool noAccess = true;
				foreach (IReview review in reviews)
				{
					//disable run if user does not have access
					string licensetype = review.ReviewType.LicenseType.LicenseType;
					string reviewtype  = review.ReviewType.Code;

					noAccess = noAccess
						&& (!CurrentUser.HasAccess("CDR", "Business License", "Application Types", licensetype, m_LICENSEREVIEW, reviewtype, "Record Review Results", "Record Review Results")
						|| !CurrentUser.HasAccess("CDR", "Business License", "Status Codes", m_LICENSEREVIEW, "Record Review Results", "View", "Status", review.LicenseApplication.BusinessLicenseStatus.Code));
				}

				this.DisableSaveButton(noAccess);
			}

			return result;
		}

		protected override Result InitialLoad()
		{
			//SCR#27754
			Result result = Result.Success;

			string strDestination = "";
			// Throws if "CurrentPage" was never saved; InitView saves it before opening the page.
			strDestination = (string)this.GetStateValue("CurrentPage");

			// Must run before DisplayViolations is read below, since it is what sets that state
			// value.
			result += this.LoadProblemCollection();

			// Only the group page swaps the problem grid in; after leaving for the reschedule or
			// resolve dialogs, CurrentPage names those pages and no swap happens.
			if(strDestination.Length > 0 && 
				(strDestination.CompareTo(@"LicenseReviewRecordResultGroup.aspx") == 0))	// Go back here
			{
				this.PageValidationMode = PageValidationMode.NoValidation;

				if(this.DisplayViolations)
				{
					CmdSwapView swapView;
					base.SwapView("uccSwap", base.PagePath + @"/LicenseReviewRecordResultProblemGrid.ascx", out swapView);
				}
				else
				{
					CmdSwapView swapView;
					base.SwapView("uccSwap", base.PagePath + @"/NoLicenseReviewProblemGrid.ascx", out swapView);
				}
			}

			result += this.SetAccessFromReviewType(); //disable if no access

			return result;
		}
		#endregion

		#region Event Handler - Button Events

		public Result OnResultCodePopup()
		{
			Result result = Result.Success;

			IReviewCollection reviews = (IReviewCollection) this.CompList.GetByID(m_LICENSEREVIEWS);

			// get the filtered list of result codes based upon the review type
			IReviewResult resultcode = (IReviewResult) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewResult", null, CurrentUser);

			if (resultcode != null)
			{
				resultcode.Code = (string) this.GetControlValueContaining("ebRevResult");
			}
			// PopupClosed only acts while this session entry exists and then removes it, so each
			// popup result is applied once to the control that opened it.
			base.VContext.Session[this.SessionPopupSource] = base.VContext.SourceID;

			result = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewResultCodePopupApplet", new EventDelegate(this.PopupClosed), resultcode, reviews);

			return result;
		}

		public Result OnRecordResultSave()
		{
			Result result = Result.Success;

			if(this.ValidatePageControls())
			{
				//controls all right !

				HashSet<string> CheckAccessKeys = new HashSet<string>(); //holds review keys for which access not available
				bool NoAccess = false;
				bool hasOpenViolations = false;

				IReviewCollection reviews = (IReviewCollection) this.CompList.GetByID(m_LICENSEREVIEWS);
				IReview review = (IReview) this.CompList.GetByID(m_LICENSEREVIEW);

				if (review != null && reviews != null)
				{
					foreach (IReview rev in reviews)
					{
						//If the ResultBy is empty get the user name and row update date time
						if (string.IsNullOrWhiteSpace(review.ResultBy.EmployeeID))
						{
							review.ResultBy.EmployeeID = this.CurrentUser.Employee.EmployeeID;
						}
					}

					// A result code that is empty or a single space counts as no result, and
					// nothing is recorded.
					if (review.ReviewResult.Code.Length > 0 && review.ReviewResult.Code.CompareTo(" ") != 0)
					{
						if (review.ReviewResult.ResultAction == LicenseReviewResultAction.RescheduleReview)
						{
							//Re Review Okay																												

							// Opens Modal Window for re-schedule review applet.												

							// If okay is pressed the Re Reschedule Review Applet opens Modal Window and closes modal window of this applet

							//	Store Review fields set here in applet state

							//	Call function on this applet after re-schedule review type and reason entered and validated

							result = this.OpenModalWindow(this.PagePath + @"/LicenseReReview.aspx", 500, 636, "Reschedule Review");

							this.SaveStateValue("CurrentPage", "LicenseReReview.aspx");

							// Nothing is recorded yet; OnReReviewOkay does the recording once the
							// reschedule dialog is confirmed.
							return result;
						}
					
						//Resolve result code that has Auto Resolution then check if Resolution code is empty or space, this indicates that it will
						//resolve any open violations

						else if (review.ReviewResult.ResultAction == LicenseReviewResultAction.ResolveProblems)		// ResultActionID = 2 is Resolve open violations
						{
							foreach	(IReview rev in reviews)
							{
								if (rev.GetOpenProblemCount() > 0)
								{
									hasOpenViolations = true;
									break;
								}
							}

							if (hasOpenViolations)
							{
								// Only a result with no auto-resolution code needs the resolve
								// dialog; with an auto-resolution code, or with no open problems,
								// recording goes straight on below.
								if (review.ReviewResult.AutoResolveProblem.Code.Length == 0 ||
									review.ReviewResult.AutoResolveProblem.Code.CompareTo(" ") == 0)
								{
									//Resolve Problems		

									// Loop through collection checking if an object has open violations, if even one has open violations
									// Open a new window

									result = this.OpenModalWindow(this.PagePath + @"/LicenseReviewResolveInfo.aspx", 500, 336, "Resolve Information");

									this.SaveStateValue("CurrentPage", "LicenseReviewResolveInfo.aspx");

									return result;
								}
							}
						}

						string invalidFilterCode = "";

						foreach (IReview rev in reviews)
						{
							// Set on every review before recording so that RecordReviewResult also
							// processes the review's child collections.
							rev.ProcessCollectionsRecursively = true;
							//we need to validate that each review can have a result code
							//the collections of possible result codes are not corralated with the review objects, this does the work for us

							if (CDRUtils.ValidateFilterCode(CDRProductFamily.BusinessLicense,
								CDRFilterCodeGroupType.ReviewResult,
								rev.ReviewType.ReviewTypeKey,
								review.ReviewResult.Code,
								CurrentUser))
							{
								//ok, go on

								//User should not be allowed to record review results without sufficient access rights
								string LicenseType = rev.ReviewType.LicenseType.LicenseType;
								string ReviewType  = rev.ReviewType.Code;

								if (!CurrentUser.HasAccess("CDR", "Business License", "Application Types", LicenseType, "Review", ReviewType, "Record Review Results", "Record Review Results")
									|| !CurrentUser.HasAccess("CDR", "Business License", "Status Codes", "Review", "Record Review Results", "View", "Status", rev.LicenseApplication.BusinessLicenseStatus.Code))
								{
									CheckAccessKeys.Add(rev.ReviewKey.ToString());
									NoAccess = true;
									// Reviews the user lacks rights for are skipped, not failed,
									// so the rest of the group is still recorded and the skipped
									// keys are listed afterwards.
									continue;
								}

								result = rev.RecordReviewResult(review, null, null, false, false);		// Review, ReviewProblem, ReReview, Resolve multiple violations?, ResolveReReview?

								// The first failed recording stops the loop, but reviews already
								// recorded stay recorded; the later messages still show.
								if (!result.IsSuccess)
								{
									break;
								}
							}
							else
							{
								invalidFilterCode += "Review# " + rev.ReviewKey + "\n";
							}
						}

						if (NoAccess)
						{
							//User should not be allowed to record review results without sufficient access rights
							string[] deniedKeys = new String[CheckAccessKeys.Count];
							CheckAccessKeys.CopyTo(deniedKeys);
							OpenMessageBox(this.LoadLocalString("RecordResultsInsufficientAccessRights", string.Join(", ", deniedKeys)));
						}

						if (invalidFilterCode != "")
						{
							//Show which review(s) do not support the result code.
							this.OpenMessageBox("Following Reveiw(s) do not allow result code (" + review.ReviewResult.Code + ") \n\n" + invalidFilterCode);
						}

						// UPDATED tells the caller, through CloseView, that at least one review
						// changed, so it can reload.
						if (result.IsSuccess)
						{
							this.SaveStateValue(UPDATED, true);

							if (result.IsSuccess)
							{
								result = this.CloseGroupView();
							}
						}
					}
				}
			}

			return result;
		}

		public Result OnReReviewOkay()
		{
			Result result = Result.Success;

			// Always true here, so the recording block below always runs after validation.
			bool closeModal = true;

			if (this.ValidatePageControls())
			{
				//Set IsAssigned based on if Employee info entered on  

				HashSet<string> CheckAccessKeys = new HashSet<string>(); //holds review keys for which access not available
				bool NoAccess = false;

				IReview rereview = (IReview) this.CompList.GetByID(m_LICENSEREREVIEW);

				if (rereview != null)
				{
					// A blank or single-space employee id counts as unassigned.
					if(rereview.AssignedTo != null &&
						rereview.AssignedTo.EmployeeID.Length > 0 &&
						rereview.AssignedTo.EmployeeID.CompareTo(" ") != 0)
					{
						rereview.IsAssigned = true;
					}
					else
					{
						rereview.IsAssigned = false;
					}
		
					if(closeModal)
					{
						// Re-reschedule date filled in so record result and close window...

						IReview review = (IReview) this.CompList.GetByID(m_LICENSEREVIEW);
						IReviewCollection reviews = (IReviewCollection) this.CompList.GetByID(m_LICENSEREVIEWS);

						if (review != null && rereview != null && reviews != null)
						{
							string invalidFilterCode = "";

							foreach (IReview rev in reviews)
							{
								rev.ProcessCollectionsRecursively = true;
								//we need to validate that each review can have a result code
								//the collections of possible result codes are not corralated with the review objects, this does the work for us

								if (CDRUtils.ValidateFilterCode(CDRProductFamily.BusinessLicense,
									CDRFilterCodeGroupType.ReviewResult,
									rev.ReviewType.ReviewTypeKey,
									review.ReviewResult.Code,
									CurrentUser))
								{
									//ok, go on

									//User should not be allowed to record review results without sufficient access rights
									string LicenseType = rev.ReviewType.LicenseType.LicenseType;
									string ReviewType  = rev.ReviewType.Code;

									if (!CurrentUser.HasAccess("CDR", "Business License", "Application Types", LicenseType, "Review", ReviewType, "Record Review Results", "Record Review Results")
										|| !CurrentUser.HasAccess("CDR", "Business License", "Status Codes", "Review", "Record Review Results", "View", "Status", rev.LicenseApplication.BusinessLicenseStatus.Code))
									{
										CheckAccessKeys.Add(rev.ReviewKey.ToString());
										NoAccess = true;
										continue;
									}

									// Unlike the plain save, the reReview component is passed,
									// along with true for the last flag.
									result = rev.RecordReviewResult(review, null, rereview, false, true);		// Review, ReviewProblem, ReReview, Resolve multiple violations?, ResolveReReviewToo?

									if (!result.IsSuccess)
									{
										break;
									}
								}
								else
								{
									invalidFilterCode += "Review# " + rev.ReviewKey + "\n";
								}
							}

							if (NoAccess)
							{
								//User should not be allowed to record review results without sufficient access rights
								string[] deniedKeys = new String[CheckAccessKeys.Count];
								CheckAccessKeys.CopyTo(deniedKeys);
								OpenMessageBox(this.LoadLocalString("RecordResultsInsufficientAccessRights", string.Join(", ", deniedKeys)));
							}

							if (invalidFilterCode != "")
							{
								//Show which review(s) do not support the result code.
								this.OpenMessageBox("Following Reveiw(s) do not allow result code (" + review.ReviewResult.Code + ") \n\n" + invalidFilterCode);
							}

							if (result.IsSuccess)
							{
                                this.SaveStateValue(UPDATED, true);

                                result = this.CloseModalView("SaveReview", false, false);
							}
						}
					}
				}
			}

			return result;
		}

		public Result OnResolveOkay()
		{
			Result result = Result.Success;

			if (this.ValidatePageControls())
			{
				HashSet<string> CheckAccessKeys = new HashSet<string>(); //holds review keys for which access not available
				bool NoAccess = false;

				IReviewCollection reviews = (IReviewCollection) this.CompList.GetByID(m_LICENSEREVIEWS);
				IReview review = (IReview) this.CompList.GetByID(m_LICENSEREVIEW);
				// The "ReviewProblem" component holds the resolution details entered on the
				// resolve page; it is passed to every review, with the multi-resolve flag true.
				IReviewProblem problem = (IReviewProblem) this.CompList.GetByID(m_LICENSECOMPLIANCEINFO);

				if (review != null && reviews != null && problem != null)
				{
					string invalidFilterCode = "";
					string LicenseType = "";
					string ReviewType = "";

					foreach (IReview rev in reviews)
					{
						rev.ProcessCollectionsRecursively = true;
						//we need to validate that each review can have a result code
						//the collections of possible result codes are not corralated with the review objects, this does the work for us

						if (CDRUtils.ValidateFilterCode(CDRProductFamily.BusinessLicense,
							CDRFilterCodeGroupType.ReviewResult,
							rev.ReviewType.ReviewTypeKey,
							review.ReviewResult.Code,
							CurrentUser))
						{
							//ok, go on
							//User should not be allowed to record review results without sufficient access rights
							LicenseType = rev.ReviewType.LicenseType.LicenseType;
							ReviewType  = rev.ReviewType.Code;

							if (!CurrentUser.HasAccess("CDR", "Business License", "Application Types", LicenseType, "Review", ReviewType, "Record Review Results", "Record Review Results")
								|| !CurrentUser.HasAccess("CDR", "Business License", "Status Codes", "Review", "Record Review Results", "View", "Status", rev.LicenseApplication.BusinessLicenseStatus.Code))
							{
								CheckAccessKeys.Add(rev.ReviewKey.ToString());
								NoAccess = true;
								continue;
							}

                            result = rev.RecordReviewResult(review, problem, null, true, false); // Review, ReviewProblem, ReReview, Resolve multiple violations?, ResolveReReview?

							if (!result.IsSuccess)
							{
								break;
							}
						}
						else
						{
							invalidFilterCode += "Review# " + rev.ReviewKey + "\n";
						}
					}

					if (NoAccess)
					{
						//User should not be allowed to record review results without sufficient access rights
						string[] deniedKeys = new String[CheckAccessKeys.Count];
						CheckAccessKeys.CopyTo(deniedKeys);
						OpenMessageBox(this.LoadLocalString("RecordResultsInsufficientAccessRights", string.Join(", ", deniedKeys)));
					}

					if (invalidFilterCode != "")
					{
						//Show which review(s) do not support the result code.
						this.OpenMessageBox("Following Reveiw(s) do not allow result code (" + review.ReviewResult.Code + ") \n\n" + invalidFilterCode);
					}

					if (result.IsSuccess)
					{
						this.SaveStateValue(UPDATED, true);

						result = this.CloseModalView("SaveReview", false, false);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Both flags are ignored; this only disables Save.
		/// </summary>
		public Result SaveReview(bool bLicenseDefault,bool bCloseStatus)
		{
			Result result = Result.Success;

			//disable button on close
			this.DisableSaveButton(true);

			return result;
		}

		public Result PopupClosed(params object[] info)
		{
			//The first parameter passed from the popup should always be of type Welririx.UI.Web.Controls.GridState.
			if ((info != null) && (info.Length > 0) && (info[0] is GridState) && (base.VContext.Session[this.SessionPopupSource] != null))
			{
				//This applet does not perform the common update of the entire window (which calls the events on all the controls).
				base.PerformToWindow = false;

				// The session value is the SourceID saved in OnResultCodePopup, i.e. the control
				// that opened the popup.
				string controlToUpdate = (string)base.VContext.Session[SessionPopupSource];

				base.VContext.Session.Remove(SessionPopupSource);

				GridState state = info[0] as GridState;

				//Check to see if the SelectedKey is not null; this value
				//would have been setted inside the Search Wrapper's "OnGridSelect()"
				//function.  We then return THE SUCCESS VARIABLE setted inside
				//this.SetControlValue(...).
				if(state.SelectedKey != null)
				{
					return this.SetControlValue(controlToUpdate, Converter.CastToString(state.SelectedKey));
				}
			}

			//Default return.
			return Result.Success;
		}

		public Result OnCancelClick()
		{
			// Throws if UPDATED was not set; SetDefaultValues sets it false.
			bool updated = (bool)GetStateValue(UPDATED);

			return base.CloseModalView(updated);
		}

		public Result CloseGroupView()
		{
			return base.CloseView(true, (bool)GetStateValue(UPDATED));
		}

		#endregion

		#region Violation Grid Event Handler

		public Result OnClickResolveProblems()
		{
			Result result = Result.Success;
			GridState grdReviewProblems = this.GetControlValue(this.GetDecoratedName("gReviewProblems")) as GridState;
			if (grdReviewProblems != null && grdReviewProblems.SelectedRows.Count > 0)
			{
				//Call the Popup Applet, It Returns ResolveDate, NoteResolver and Comments
				result = CallChildApplet(@"Welririx.CDR.BusinessLicense.LicenseResolveReviewProblemApplet", new EventDelegate(this.UpdateReviewProblemsResolutionStatus));
			}
			else
			{
				result += this.DisplayMessage("GridEntryMustBeSelected", this.GetDecoratedName("gReviewProblems"));
			}
			return result;
		}

		public Result UpdateReviewProblemsResolutionStatus(params object[] obj)
		{
			//This function is the output from the Popup Applet
			Result result = Result.Success;
			if (obj != null && obj.Length > 0)
			{
				GridState grdReviewProblems = this.GetControlValue(this.GetDecoratedName("gReviewProblems")) as GridState;
				if (grdReviewProblems != null)
				{
					if (grdReviewProblems.SelectedRows.Count > 0)
					{
						GridState.GridRowCollection selectedRows = grdReviewProblems.SelectedRows;

						IReviewProblemCollection reviewProblemCollection = (IReviewProblemCollection)NewComponent("Welririx.CDR.BusinessLicense.ReviewProblemCollection", CurrentUser);

						if (reviewProblemCollection != null)
						{
							foreach (GridState.GridRow grdRow in selectedRows)
							{
								GridState.GridCell cell = grdRow.Cells.GetByInternalColumnID("ReviewProblemKey");
								// Stops at the first failed load or a cell not bound to
								// ReviewProblemKey; loaded problems remain in the collection, but
								// the bulk update below runs only while result is still a success.
								if (!result.IsSuccess || !cell.Column.Bind.Equals("ReviewProblemKey"))
								{
									break;
								}
								IReviewProblem reviewProblem = (IReviewProblem)NewComponent("Welririx.CDR.BusinessLicense.ReviewProblem", CurrentUser);

								if (reviewProblem != null)
								{
									reviewProblem.ReviewProblemKey = Converter.CastToInt(cell.Value);
									result += reviewProblem.LoadByKey();

									if (result.IsSuccess)
									{
										//Result after cast
										//obj 0 = DateResolved, Obj 1 = Resolution Code, Obj 2 = Resolved By, Obj 3 = Resolution Version, Obj4 = Comment
										DateTime ResolutionDate = (DateTime)(obj[0]);
										string ResolutionCode = Converter.CastToString(obj[1]);
										string ResolvedBy = Converter.CastToString(obj[2]);
										string ResolutionVersion = Converter.CastToString(obj[3]);
										string ResolutionComments = Converter.CastToString(obj[4]);

										// Default values mean "not entered", so the field already
										// stored is kept.
										if (!ResolutionDate.Equals(NullDefault.DateTimeDefault))
										{
											reviewProblem.ResolutionDate = ResolutionDate;
										}
										if (!ResolutionCode.Equals(NullDefault.StringDefault))
										{
											reviewProblem.Resolution.Code = ResolutionCode;
										}
										if (!ResolvedBy.Equals(NullDefault.StringDefault))
										{
											reviewProblem.ResolvedBy.EmployeeID = ResolvedBy;
										}
										if (!ResolutionVersion.Equals(NullDefault.StringDefault))
										{
											reviewProblem.ResolutionVersion = ResolutionVersion;
										}

										//Original Comments (being appended with resolution comments)
										if (!reviewProblem.Comments.Equals(NullDefault.StringDefault))
										{
											//Resolution comments are not empty, append a line break and then
											//append the new comments
											if (!ResolutionComments.Equals(NullDefault.StringDefault))
											{
												// Existing double breaks are collapsed to single
												// first, so only the newest resolution comment
												// stands off by a blank line, e.g. "a<br><br>b" plus
												// "c" gives "a<br>b<br><br>c".
												reviewProblem.Comments =
													reviewProblem.Comments.Replace("<br><br>", "<br>")
													+ "<br><br>" + ResolutionComments;
											}
										}
										else
										{
											//the Original Comments are empty, so just insert the
											//resolution comments without a line break
											reviewProblem.Comments = ResolutionComments;
										}
										reviewProblemCollection.Add(reviewProblem);
									}
								}
							}
							if (result.IsSuccess)
							{
								//Process the Collection once all violations have been added to the collection.
								result += reviewProblemCollection.ManageBulkUpdateReviewProblems();

								if (result.IsSuccess)
								{
									result += this.RefreshGrids(grdReviewProblems);
								}
							}
						}
					}
				}
			}
			return result;
		}

		private Result RefreshGrids(GridState grdProblemState)
		{
			Result result = Result.Success;

			result += this.LoadProblemCollection();

			//Refresh the grid
			if (result.IsSuccess)
			{
				// Reloads the problem list first so resolved problems drop out of the grid.
				result += grdProblemState.Refresh(true);		// true will keep selected rows
			}
	
			return result;
		}
  
		#endregion

		#region Private methods

		private Result DisplayMessage(string p_strMsgID, string p_strControlID)
		{
			Result result = Result.Success;

			string strMsg = NullDefault.StringDefault;

			//Load the message to show to the user
			result += ServerApplication.Strings.LoadLocalString(ref strMsg, this, p_strMsgID);

			//SCR_21287 - If the string is not found in the bundle we need to go with an hard coded message
			if(result.IsSuccess)
			{
				//Did we want to show the message box to the user?
				if (p_strControlID.Equals(NullDefault.StringDefault))
				{
					result += base.OpenMessageBox(strMsg, CmdShowMessageBox.MessageBoxType.Information);
				}
				else
				{
					result += this.Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetValidationMsg(p_strControlID, strMsg));
				}

				if (!result.IsSuccess)
				{
					result += new Result(this, LicenseReviewRecordResultGroupApplet.ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "DisplayMessage() failed.");
				}
			}
			else
			{
				result += new Result(this, LicenseReviewRecordResultGroupApplet.ResultCodesApplet.UNABLEToReadResource, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
			}

			return result;
		}
		private Result LoadProblemCollection()
		{
			Result result = Result.Success;

			// Reset first, so a failed or empty load leaves the empty-grid view chosen.
			this.DisplayViolations = false;

			IReviewCollection reviews = (IReviewCollection) this.CompList.GetByID(m_LICENSEREVIEWS);
			IReviewProblemCollection problems = (IReviewProblemCollection) this.CompList.GetByID(m_LICENSEREVIEWPROBLEMINFO);

			if (reviews != null && problems != null)
			{
			   	result += problems.Clear();
				if (result.IsSuccess)
				{
					foreach	(IReview review in reviews)
					{
						foreach (IReviewProblem problem in review.ReviewProblems)
						{
							// Reloads the review once per problem it holds; a failed load skips
							// that problem but the loop goes on with result failed.
							result += review.LoadByKey();
							if (result.IsSuccess)
							{
								if(problem != null)
								{
									//Display only those selected Review Problems which are not resolved.
									if (problem.Resolution == null || problem.Resolution.Code.CompareTo(" ") == 0)
									{
										result += problems.Add(problem);
										if (result.HasFailed)
										{
											break;
										}
									}
								}
							}
						}
					}

					if (result.IsSuccess && problems.Count > 0)
					{
						this.DisplayViolations = true;
					}
				}
			}

			return result;
		}

		#endregion
	}
}
