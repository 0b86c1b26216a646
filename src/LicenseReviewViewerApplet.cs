using Welririx.AssetManagement;
using Welririx.AssetManagement.Roadway;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Products;
using Welririx.Core.Server;
using Welririx.Core.SImpl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welririx.CDR.BusinessLicense
{
	public class LicenseReviewViewerApplet : InfoViewerApplet
	{
		#region Fields
		const string m_REV = "Review";
		const string m_TMPL = "TemplateSetup";

		const int m_nActionAdd = 1;
		const int m_nActionUpd = 2;

		const string m_Asset = "Asset Management";

		private const string NoSelectedReviewsLocalizedKey = "NoSelectedReviews";
		private const string HistoryGridKey = "historyGrid";

		protected bool HasAsset
		{
			// HasAsset is computed once and then cached in state. It is true only when the
			// business license template shows assets and the user holds the asset management
			// server license. CleanUpStateSettings clears the cache, so it is computed again for a
			// new viewer instance.
			get
			{
				object stateInfo = base.GetStateValue("HasAsset");
				if (stateInfo == null)
				{
					ITemplateSetup template = base.NewComponent<ITemplateSetup>();
					template.CDRProductFamily = CDRProductFamily.BusinessLicense;
					template.LoadByKey();
					// The template load result is not checked. If the load fails, ShowAsset keeps
					// whatever value the component holds by default.
					bool hasAsset = template.ShowAsset && this.CurrentUser.HasPurchasedServerLicense(LicenseReviewViewerApplet.m_Asset);
					base.SaveStateValue("HasAsset", hasAsset);
					return hasAsset;
				}
				else
				{
					return (bool)stateInfo;
				}
			}
			set
			{
				base.SaveStateValue("HasAsset", value);
			}
		}

		/// <summary>
		/// Key used to track the source ID of a grid that called the current tab, so can restore the correct grid row
		/// on cancel
		/// </summary>
		protected string SessionPopupSource
		{
			get { return VContext.InstanceId + "_SOURCE"; }
		}

		protected string CurrentRevType
		{
			get { return (string)base.GetStateValue("CurrentRevType"); }
			set { base.SaveStateValue("CurrentRevType", value); }
		}

		public string BaseAccessPath
		{
			// CurrentRevType is stored as "licenseType/reviewType", for example "Food/Fire" gives
			// ".../Application Types/Food/Review/Fire/View Review/". A value with no slash would
			// make the [1] index throw, and a license type containing "/" would split in the wrong
			// place.
			get
			{
				if (this.CurrentRevType != null)
				{
					string licType = this.CurrentRevType.Split('/')[0];
					string revType = this.CurrentRevType.Split('/')[1];
					return "CDR/Business License/Application Types/" + licType + "/Review/" + revType + "/View Review/";
				}
				else
				{
					return null;
				}
			}
		}

		public string AccessType
		{
			get
			{
				return "ReviewViewer";
			}
		}

		protected override string PageUrl
		{
			get { return PagePath + "/LicenseReviewViewer.aspx"; }
		}
		#endregion

		/// <summary>
		/// Editing needs two rights: the update right for this review type and the update right for
		/// the application's current status code.
		/// </summary>
		public override Result InfoEditButtonClicked(string editID)
		{
			Result r = Result.Success;

			//Check to see if the user has update access on the Review.
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			bool bAccess = true;
			// The Review object is used without a null check. This method assumes it is already
			// loaded in CompList.
			string[] sComAccessPath = new string[] { "CDR", "Business License", "Application Types",
			lrevRev.LicenseApplication.LicenseType.LicenseType, LicenseReviewViewerApplet.m_REV,
			lrevRev.ReviewType.Code, "View Review", "Update" };

			string[] sStatAccessPath = new string[] { "CDR", "Business License", "Status Codes",
			LicenseReviewViewerApplet.m_REV,"View Review","Update",
			"Status",lrevRev.LicenseApplication.BusinessLicenseStatus.Code };

			bAccess = (base.CurrentUser.HasAccess(sComAccessPath) && base.CurrentUser.HasAccess(sStatAccessPath));

			if (bAccess == true)
			{
				//No Problems, so return the results of InfoEditButtonClicked
				r = base.InfoEditButtonClicked(editID);
			}
			else
			{
				r = base.OpenMessageBox(base.LoadLocalString("NoEditAccess"));
			}

			return r;
		}

		#region Custom Methods
		/// <summary>
		/// Every state key this applet sets is cleared here, including the popup-source session
		/// entry, so a later instance with the same InstanceId starts clean.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue("CurrentRevType");
			this.ClearStateValue("InOriginalInitialLoad");
			this.ClearStateValue("IsZoomView");
			this.ClearStateValue("IsCheckStatusGrid");
			this.ClearStateValue("IsEndorsement");
			VContext.Session.Remove(SessionPopupSource);
			this.ClearStateValue("HasAsset");
		}

		/// <summary>
		/// InOriginalInitialLoad marks the first load. While it is set, the InitialLoad(id)
		/// override skips SetAccessOnTabSwap. The flag is cleared before base.InitialLoad runs, so
		/// tab loads after that are treated as swaps.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result r = Result.Success;
			//Variable used to initially set tabs accordingly.
			this.SaveStateValue("InOriginalInitialLoad", true);
			LicenseReviewViewer lrevPage = VContext.Page as LicenseReviewViewer;
			TabPane tpReview = (TabPane)lrevPage.FindControl("tpReviewApplInfo");
			TabPage tTab;
			// Only tabs bound to this applet's moniker get this applet's instance id and preloaded
			// content. Each control is cast with "as", so a child that is not a TabPage would be
			// null when its Moniker is read.
			foreach (System.Web.UI.Control oControl in tpReview.Controls)
			{
				tTab = oControl as TabPage;
				if (tTab.Moniker == "Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet")
				{
					tTab.AppletId = VContext.InstanceId;

					switch (tTab.Method)
					{
						case "Rule_swpSite":
							r = tTab.LoadContent(PagePath + "/LicenseReviewSiteTab.ascx");
							// The site tab content is loaded here, on the server, so the asset box
							// can be hidden straight away when asset support is off.
							if (!this.HasAsset)
							{
								//Hide the Asset edit box if we were loading it by default
								EditBox ebAsset = this.FindControl<EditBox>(this.GetDecoratedName("ebAsset"));
								if (ebAsset != null) ebAsset.Visible = false;
							}
							r += this.InitialLoadCheckConstraints("LicenseReviewSiteTab");
							break;
						case "Rule_swpProblems":
							r = tTab.LoadContent(PagePath + "/LicenseReviewProblemsTab.ascx");
							break;
						case "Rule_swpLog":
							r = tTab.LoadContent(PagePath + "/LicenseReviewRecResultsTabLog.ascx");
							break;
					}
				}
			}

			// Tab and action-button access depends on the loaded review's license type and review
			// type. That is why it runs after the tab content is in place.
			r += SetAccessFromReviewType();

			this.ClearStateValue("InOriginalInitialLoad");
			r += base.InitialLoad();

			//This functionality is used from the Case Review History grid when checking statuses.
			if (r.IsSuccess && this.GetStateValue("IsCheckStatusGrid") != null)
			{
				if ((bool)GetStateValue("IsCheckStatusGrid"))
				{
					Button btNext = (Button)FindControl("btNext");
					Button btPrevious = (Button)FindControl("btPrevious");
					if (btNext != null)
					{
						btNext.Visible = false;
					}
					if (btPrevious != null)
					{
						btPrevious.Visible = false;
					}
				}
				this.ClearStateValue("IsCheckStatusGrid");
			}
			return r;
		}

		protected override Result InitialLoad(string id)
		{
			Result r = Result.Success;

			r += base.InitialLoad(id);
			if (this.GetStateValue("InOriginalInitialLoad") == null)
			{
				r += this.SetAccessOnTabSwap();
			}

			return r;
		}

		public override Result InitView()
		{
			Result r = Result.Success;

			//Set a state variable to see if we have define a value for some visuals
			if (this.GetStateValue("IsZoomView") == null)
			{
				SaveStateValue("IsZoomView", false);
			}

			ITemplateSetup m_Template = (ITemplateSetup)CompList.GetByID(m_TMPL);
			if (m_Template != null)
			{
				r = OpenWindow(PagePath + "/LicenseReviewViewer.aspx", 900, 636);
			}
			return r;
		}

		/// <summary>
		/// This accepts the key either on its own or wrapped in an array. Convert.ToInt32 throws if
		/// the unwrapped value is not numeric.
		/// </summary>
		public override Result InitView(object key)
		{
			key = base.UnwrapArray(key);
			return this.InitView(Convert.ToInt32(key));
		}

		/// <summary>
		/// The review is loaded by key before the window opens. Passing an empty array to
		/// InitView(params) takes the path that only opens the window.
		/// </summary>
		public Result InitView(int nAPLicReviewKey)
		{
			Result r = Result.Success;

			// Initializes an info viewer with the specific record key and sets the primary key.
			base.InitInfoViewer(nAPLicReviewKey, LicenseReviewViewerApplet.m_REV);

			IComponent lrevRev = CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			lrevRev.PrimaryKey = nAPLicReviewKey;
			lrevRev.LoadByKey();
			r = this.InitView(new object[0] { });

			// The source id is checked for both "grevStatus" and "gRevStatus" because Contains is
			// case-sensitive.
			if (VContext.SourceID != null && (VContext.SourceID.Contains("grevStatus")
				|| VContext.SourceID.Contains("gRevStatus")))
			{
				this.SaveStateValue("IsCheckStatusGrid", true);
			}

			return r;
		}

		/// <summary>
		/// Initiate all needed controls and member variables and load the info viewer.
		/// </summary>
		/// <returns>Result of creation.</returns>
		public Result InitView(params object[] val)
		{
			Result r = Result.Success;

			if (val != null)
			{
				//Checks value of incoming object key before trying to initialize.
				if ((val.Length == 0) || (val.Length > 3))
				{
					//Set a state variable to see if we have define a value for zoom
					if (this.GetStateValue("IsZoomView") == null)
					{
						SaveStateValue("IsZoomView", false);
					}

					ITemplateSetup m_Template = (ITemplateSetup)CompList.GetByID(m_TMPL);
					if (m_Template != null)
					{
						r = OpenWindow(PagePath + "/LicenseReviewViewer.aspx", 900, 636);
					}
				}
				else
				{
					int nAPLicReviewKey;
					if (val[0].GetType() == typeof(string))
					{
						// Int32.Parse throws on a string that is not numeric. The cast to int on
						// the other branch throws for any boxed type other than int.
						nAPLicReviewKey = Int32.Parse((string)val[0]);
					}
					else
					{
						nAPLicReviewKey = (int)val[0];
					}

					//Set the flag for Endorsement.
					if (val.Length == 3)
					{
						if (val[2].GetType() == typeof(bool))
						{
							this.SaveStateValue("IsEndorsement", (bool)val[2]);
						}
					}

					//Set the flag for zoom.
					if ((val.Length == 2) || (val.Length == 3))
					{
						if (val[1].GetType() == typeof(bool))
						{
							SaveStateValue("IsZoomView", (bool)val[1]);
						}
					}
					r = this.InitView(nAPLicReviewKey);
				}
			}
			else
			{
				r = this.InitView(new object[0] { });
			}

			return r;
		}

		//sets default values for address comp
		protected override Result SetDefaultValues()
		{
			Result res = base.SetDefaultValues();

			//this happens after content is loaded
			if (res.IsSuccess)
			{
				// add this to CompList so we can use soft binding
				CompList.Add("Welririx.CDR.BusinessLicense.Review", LicenseReviewViewerApplet.m_REV);

				// add ITemplateSetup
				ITemplateSetup template = (ITemplateSetup)NewComponent("Welririx.CDR.TemplateSetup", Context.CurrentUser);
				if (template != null)
				{
					// get it by key
					template.PrimaryKey = CDRProductFamily.BusinessLicense;
					template.LoadByKey();
					// The template is registered only when it could be created. InitView opens the
					// window only when m_TMPL is found.
					CompList.Add(template, LicenseReviewViewerApplet.m_TMPL);
				}
			}

			return res;
		}

		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			// Instantiate the business object collection
			BusObjColl = new BusObjPageCollection();

			// Product Integrations:
			// =====================
			BusObjColl.Add(new BusObjPageItem("LicenseReviewViewer.aspx", "Welririx.CDR.BusinessLicense.LicenseApplication", LicenseReviewViewerApplet.m_REV));
			BusObjColl.Add(new BusObjPageItem("LicenseReviewViewerParcel.aspx", "Welririx.CDR.BusinessLicense.LicenseApplication", LicenseReviewViewerApplet.m_REV));

			return Result.Success;
		}

		#region VisualApplet Methods
		/// <summary>
		/// Loads the next review into the info viewer and resets the access settings.
		/// </summary>
		/// <returns>Result of loading the info viewer</returns>
		public override Result InfoNextButtonClicked(object val, bool windowClosed)
		{
			Result r = Result.Success;

			if (r.IsSuccess)
			{
				// A string value skips the reload. Any other value is cast to int and will throw
				// if it is not a boxed int.
				if (!(val is string))
				{
					IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
					if (lrevRev != null)
					{
						lrevRev.ReviewKey = (int)val;
						r = lrevRev.LoadByKey();
						// set current review type variable
						this.CurrentRevType = lrevRev.ReviewType.LicenseType.LicenseType + "/" + lrevRev.ReviewType.Code;
					}
				}
			}

			if (r.IsSuccess)
			{
				r = base.InfoNextButtonClicked(val, windowClosed);
			}

			if (r.IsSuccess)
			{
				r += this.SetAccessFromReviewType();
			}

			if (r.IsSuccess)
			{
				r = InfoNextPrevCheckConstraints();
			}

			if (r.IsSuccess)
			{
				SetAccessOnAttachmentArea();
			}

			if (r.IsSuccess)
			{
				r = SetAccessOnLicenseDetailArea();
			}

			if (r.IsSuccess)
			{
				r = SetAccessOnReviewDetailArea();
			}

			return r;
		}

		/// <summary>
		/// Loads the previous review into the info viewer and resets the access settings.
		/// </summary>
		/// <returns>Result of loading the info viewer</returns>
		public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
		{
			Result r = Result.Success;

			if (r.IsSuccess)
			{
				if (!(val is string))
				{
					IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
					if (lrevRev != null)
					{
						lrevRev.ReviewKey = (int)val;
						r = lrevRev.LoadByKey();
						// set current review type variable
						this.CurrentRevType = lrevRev.ReviewType.LicenseType.LicenseType + "/" + lrevRev.ReviewType.Code;
					}
				}
			}

			if (r.IsSuccess)
			{
				r = base.InfoPreviousButtonClicked(val, windowClosed);
			}

			if (r.IsSuccess)
			{
				r += this.SetAccessFromReviewType();
			}

			if (r.IsSuccess)
			{
				r = InfoNextPrevCheckConstraints();
			}

			if (r.IsSuccess)
			{
				SetAccessOnAttachmentArea();
			}

			if (r.IsSuccess)
			{
				r = SetAccessOnLicenseDetailArea();
			}

			if (r.IsSuccess)
			{
				r = SetAccessOnReviewDetailArea();
			}

			return r;
		}
		#endregion
		#endregion

		#region Rules
		public Result UpdateRule()
		{
			Result r = Result.Success;
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null)
			{
				r += lrevRev.Update();
			}
			if (r.IsSuccess)
			{
				base.Page.AddCommand(new CmdUpdateRecordSuccess());
			}
			return r;
		}

		/// <summary>
		/// Deletes grid rows; license detail rows are checked for delete access one by one.
		/// </summary>
		protected override Result DeleteGridRows(GridState gs, string compID)
		{
			Result res = Result.Success;
			//Delete processing is different for the License Detail area.
			if (gs.ID.IndexOf("gridLicenseDetails") != -1)
			{
				ILicenseDetail licDetail;
				foreach (int applDetKey in gs.DeletedKeys.ToArray())
				{
					licDetail = (ILicenseDetail)this.NewComponent("Welririx.CDR.BusinessLicense.LicenseDetail");
					licDetail.LicenseDetailKey = applDetKey;
					res = licDetail.LoadByKey();
					if (res.IsSuccess)
					{
						int accessId = licDetail.LicenseDetailType.AccessItem.AccessId;
						if (accessId != 0 && accessId != 1)
						{
							string sAccessPath = "";
							Result accessRes = CurrentUser.GetAccPath(accessId, ref sAccessPath);
							if (accessRes.IsSuccess)
							{
								// This removes the last path segment. For example, ".../Detail
								// Types/Parking/View" becomes ".../Detail Types/Parking", and the
								// check then uses ".../Detail Types/Parking/Delete".
								int nLastSlashPos = sAccessPath.LastIndexOf("/");
								sAccessPath = sAccessPath.Remove(nLastSlashPos, sAccessPath.Length - nLastSlashPos);
								if (CurrentUser.HaveAccRight(sAccessPath + "/Delete", "CDR/Business License/Status Codes/License Detail/Delete/Status/" + licDetail.LicenseApplication.BusinessLicenseStatus.Code))
								{
									// The base delete is given this row's key alone, and res adds
									// up the results across rows.
									gs.DeletedKeys.Clear();
									gs.DeletedKeys.Add(applDetKey);
									res = res + base.DeleteGridRows(gs);
								}
								else
								{
									this.SetValidationMessage(gs.ID, "User does not have access to delete " + licDetail.LicenseDetailType.Description + " license details.");
								}
							}
							else
							{
								this.OpenMessageBox("There was an error getting the access path from the access id.");
							}
						}
						else
						{
							this.SetValidationMessage(gs.ID, "User does not have access to delete " + licDetail.LicenseDetailType.Description + " license details.");
						}
					}
				}
				//Force Refresh Of License Details Grid.
				gs.Refresh(true);
			}
			else
			{
				res = base.DeleteGridRows(gs);
			}

			return res;
		}

		/// <summary>
		/// Loads applet that enables user to record a result.
		/// </summary>
		public Result OnPlanRecordResults()
		{
			Result r = Result.Success;

			//Loads up the Record Result applet.
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			// Only keys above 1 count as a loaded review. The child applet receives arguments in
			// the same shapes InitView(params) accepts: key alone, key with zoom, or key with zoom
			// and endorsement. When endorsement is set, the zoom flag is passed as it stands.
			if (lrevRev != null && lrevRev.ReviewKey > 1)
			{
				bool bIsZoomView = false;
				bool bIsEndorsement = false;

				if (GetStateValue("IsZoomView") != null)
				{
					bIsZoomView = (bool)GetStateValue("IsZoomView");
				}

				if (GetStateValue("IsEndorsement") != null)
				{
					bIsEndorsement = (bool)GetStateValue("IsEndorsement");
				}

				if (bIsEndorsement == true)
				{
					base.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", new EventDelegate(ReloadInfoViewer),
						lrevRev.ReviewKey, bIsZoomView, bIsEndorsement);
				}
				else if (bIsZoomView == true)
				{
					base.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", new EventDelegate(ReloadInfoViewer),
						lrevRev.ReviewKey, true);
				}
				else
				{
					base.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", new EventDelegate(ReloadInfoViewer),
						lrevRev.ReviewKey);
				}
			}
			return r;
		}

		/// <summary>
		/// Reloads the data stuffed into the component.
		/// </summary>
		public Result ReloadInfoViewer(params object[] val)
		{
			Result r = Result.Success;
			IReview m_Review = (IReview)CompList.GetByID(m_REV);
			IReview tmpRev = (IReview)this.NewComponent("Welririx.CDR.BusinessLicense.Review");
			if (m_Review != null && tmpRev != null && m_Review.ReviewKey > 1)
			{
				r = m_Review.LicenseApplication.LicenseDetails.Load();
				if (r.IsSuccess)
				{
					r = r + m_Review.ReviewDetails.Load();
				}
				if (r.IsSuccess)
				{
					r = r + m_Review.ReviewAttachments.Load();
				}
				if (r.IsSuccess)
				{
					r = r + m_Review.ReviewProblems.Load();
				}
				if (r.IsSuccess)
				{
					r = r + m_Review.Logs.Load();
				}
				tmpRev.ReviewKey = m_Review.ReviewKey;
				Result dataLoad = tmpRev.LoadByKey();
				if (dataLoad.IsSuccess)
				{
					//Now Do assignment for complete secured updates.
					m_Review.ResultDateTime = tmpRev.ResultDateTime;
					m_Review.ResultBy = tmpRev.ResultBy;
					m_Review.StartDateTime = tmpRev.StartDateTime;
					m_Review.CompletedDateTime = tmpRev.CompletedDateTime;
					m_Review.ActualTime = tmpRev.ActualTime;
					m_Review.ReviewResult = tmpRev.ReviewResult;
					m_Review.Comments = tmpRev.Comments;
					m_Review.AssignedTo = tmpRev.AssignedTo;
					m_Review.Department = tmpRev.Department;
					m_Review.IsAssigned = tmpRev.IsAssigned;
					m_Review.IssuedDateTime = tmpRev.IssuedDateTime;
					m_Review.DueDate = tmpRev.DueDate;
					m_Review.LastModifiedDateTime = tmpRev.LastModifiedDateTime;
				}
			}
			// Grid states are updated manually because the changed component is not saved here.
			// OnRecordResultCallback runs even if the reload failed, and it adds its own result.
			if (r.IsSuccess)
			{
				//We Need To Force The Update because we aren't saving the component that has changed.
				base.UpdateGridStates();
				this.RefreshReviewCodeViolationsGrid();
			}

			r += this.OnRecordResultCallback(val);

			return r;
		}

		private Result RefreshReviewCodeViolationsGrid()
		{
			Result r = Result.Success;
			foreach (VisualDelegate del in this.ChildDelegates)
			{
				// The problems grid is reloaded only through child delegates that carry the
				// problem-grid moniker. With no such child, nothing happens.
				if (del.Moniker.Equals("Welririx.CDR.BusinessLicense.LicenseReviewProblemGridApplet"))
				{
					r += VisualApplet.CallEventProc(
						 new VisualContext(VContext.InstanceId, VContext.Page, null, del.AppletID, del.Moniker, null, null),
						"ReloadProblemsGrid", null, true);
				}
			}
			return r;
		}

		/// <summary>
		/// Loads up the Address Info Viewer.
		/// </summary>
		public Result OnAddressInfoViewer()
		{
			Result r = Result.Success;

			//Loads up the Address Viewer applet.
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev == null)
			{
				return r;
			}
			// The review is loaded on demand. An address key of 1 or less means no address, and
			// then no viewer is opened.
			if (!lrevRev.IsLoaded)
			{
				lrevRev.LoadByKey();
			}
			int addrKey = lrevRev.LicenseApplication.Address.AddressKey;
			if (addrKey <= 1)
			{
				return r;
			}

			//Track the source of this so we can restore the record when the modal window returns
			VContext.Session[SessionPopupSource] = VContext.SourceID;

			r = base.CallChildApplet("Welririx.Property.AddressViewerApplet", null, addrKey, true);

			return r;
		}
		/// <summary>
		/// Call the license viewer with the Lic Key
		/// </summary>
		public Result OnLicenseViewer()
		{
			Result r = Result.Success;

			//Loads up the License Viewer applet.
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null && lrevRev.LicenseApplication.LicenseKey > 1)
			{
				base.CallChildApplet("Welririx.CDR.BusinessLicense.LicApplicationViewerApplet", null, lrevRev.LicenseApplication.LicenseKey);
			}
			return r;
		}
		#region Tab Routing Rules
		public Result Rule_swpReviewDetails(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewViewerDetails.ascx", null);

			if (r.IsSuccess)
			{
				r = this.SetAccessOnReviewDetailArea();
			}
			return r;
		}

		public Result Rule_swHistory(params object[] keys)
		{
			// The Record Results link needs both the review-type history right and the status-code
			// history right. It is set after the tab fills so the control exists.
			Result r = base.FillTab(VContext.SourceID, (string)keys[0],
									PagePath + "/LicenseReviewHistory.ascx", null);

			//Disable the record results buttons if no access.
			IReview lrevRev = this.CompList.GetById<IReview>(LicenseReviewViewerApplet.m_REV);
			string reviewType = lrevRev.ReviewType.Code;
			string licenseType = lrevRev.LicenseApplication.LicenseType.LicenseType;
			bool setButtonVisible =
				this.CurrentUser.HasAccess(new string[] { "CDR", "Business License",
				"Application Types", licenseType, LicenseReviewViewerApplet.m_REV, reviewType,
				"View Review", "View History", "Record Results" })
				&& this.CurrentUser.HasAccess(new string[] { "CDR", "Business License",
				"Status Codes", LicenseReviewViewerApplet.m_REV, "View Review", "View History",
				"Record Results", "Status", lrevRev.LicenseApplication.BusinessLicenseStatus.Code });

			this.SetControlAttribute("recordResultsLink", "Visible", setButtonVisible);
			return r;
		}

		public Result Rule_swpLicenseDetails(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewDetails.ascx", null);

			if (r.IsSuccess)
			{
				r = this.SetAccessOnLicenseDetailArea();
			}

			return r;
		}

		public Result Rule_swpReview(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewTab.ascx", null);
			return r;
		}

		public Result Rule_swpInfo(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewInfoTab.ascx", null);

			//this happens after content is loaded
			if (r.IsSuccess)
			{
				r = this.InitialLoadCheckConstraints("LicenseReviewInfoTab");
			}

			return r;
		}

		public Result Rule_swpSite(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewSiteTab.ascx", null);

			return r;
		}

		public Result Rule_swpResults(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewResultsTab.ascx", null);

			return r;
		}

		public Result Rule_swpProblems(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewProblemsTab.ascx", null);

			return r;
		}

		public Result Rule_swpAttachments(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewAttachmentsTab.ascx", null);

			if (r.IsSuccess)
			{
				SetAccessOnAttachmentArea();
			}
			return r;
		}

		public Result Rule_swpPermission(params object[] keys)
		{
			Result r = Result.Success;
			r = base.FillTab(VContext.SourceID, (string)keys[0],
							PagePath + "/LicenseReviewNoAccessTab.ascx", null);

			return r;
		}
		#endregion

		#region Handle Access For Grids
		/// <summary>
		/// Returns null if the grid state is not found.
		/// </summary> 
		private GridState FindGridState(string sGridID)
		{
			string sLookUpID = "_" + sGridID;
			System.Collections.IDictionaryEnumerator gridValueEnum = VContext.ControlValues.GetEnumerator();
			while (gridValueEnum.MoveNext())
			{
				if (gridValueEnum.Key.ToString() == sGridID || gridValueEnum.Key.ToString().IndexOf(sLookUpID) != -1)
				{
					if (gridValueEnum.Value.GetType().FullName == "Welririx.UI.Web.Controls.GridState")
					{
						return (GridState)gridValueEnum.Value;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Refreshes the license details grid.
		/// </summary> 
		public Result UpdateDetailsGrid(params object[] val)
		{
			Result r = Result.Success;
			//Perform a Refresh on the License Details Grid that was modified.
			GridState gLicenseDetails = this.FindGridState("gridLicenseDetails");
			if (gLicenseDetails != null)
			{
				//We're doing manual calls to InfoUpdateButtonClicked. We're not saving in the license details applet.
				//If we were we wouldn't need to do the refresh.
				gLicenseDetails.Refresh(true);
			}
			return r;
		}

		public Result OnAddReviewDetail()
		{
			Result r = Result.Success;

			//Get Review Type Component.
			IReviewType reviewType = ((IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV)).ReviewType;

			//Open Review Detail Popup.
			if (reviewType != null)
			{
				//Track the source of this so we can restore the record when the modal window returns
				VContext.Session[SessionPopupSource] = VContext.SourceID;

				r = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewDetailsPopupApplet", new EventDelegate(this.OnReviewDetailPopupClosed),
					reviewType.ReviewTypeKey, true);
			}
			return r;
		}

		/// <summary>
		/// Opens License Detail Popup to add details.
		/// </summary>
		public Result OnAddDetail()
		{
			Result r = Result.Success;

			//Get Application Component.
			ILicenseApplication lappApp = ((IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV)).LicenseApplication;

			//Open Applications Detail Popup.
			if (lappApp != null)
			{
				//Track the source of this so we can restore the record when the modal window returns
				VContext.Session[SessionPopupSource] = VContext.SourceID;

				r = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet", new EventDelegate(this.DetailPopupClosed),
					lappApp.LicenseType.LicenseTypeKey, true);
			}
			return r;
		}

		/// <summary>
		/// Handle Determine if the detail has been added to the grid.  If it already exists it doesn't add it.
		/// </summary> 
		public Result DetailPopupClosed(params object[] val)
		{
			Result res = Result.Success;
			int detType;
			//First Determine if this is not a duplicate detail.
			//We're doing a save within the popup and doing a refresh on the grid which will
			//clear the grid component so the popup doesn't know about the updated data.  We need
			//to ensure it does update the grid by adding the new detail.
			GridState gLicenseDetails = this.FindGridState("gridLicenseDetails");
			if (gLicenseDetails != null && val.Length > 2 && val[2].ToString().Length > 0)
			{
				bool bExists = false;
				detType = Int32.Parse(val[2].ToString());
				ILicenseApplication lapp = ((IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV)).LicenseApplication;
				foreach (ILicenseDetail ld in lapp.LicenseDetails)
				{
					if (ld.LicenseDetailType.LicenseDetailTypeKey == detType)
					{
						bExists = true;
						break;
					}
				}
				if (!bExists)
				{
					//Create the new license detail and save it.
					ILicenseDetail licDetail = (ILicenseDetail)this.NewComponent("Welririx.CDR.BusinessLicense.LicenseDetail");
					licDetail.LicenseDetailType.LicenseDetailTypeKey = detType;
					licDetail.LicenseApplication.LicenseKey = lapp.LicenseKey;
					// The new detail is added to the in-memory collection only after it saves, so
					// the collection and the grid never show an unsaved row.
					res = licDetail.AddApplicationDetail();
					if (res.IsSuccess)
					{
						lapp.LicenseDetails.Add(licDetail);
						//Refresh the grid if a value has been added
						gLicenseDetails.Refresh(true);
					}
				}
			}
			return res;
		}

		/// <summary> 
		/// Handle Determine if the detail has been added to the grid.  If it already exists it doesn't add it.
		/// </summary> 
		public Result OnReviewDetailPopupClosed(params object[] val)
		{
			Result res = Result.Success;
			int detType;
			//First Determine if this is not a duplicate detail.
			//We're doing a save within the popup and doing a refresh on the grid which will
			//clear the grid component so the popup doesn't know about the updated data.  We need
			//to ensure it does update the grid by adding the new detail.
			GridState gReviewDetails = this.FindGridState("gridReviewDetails");
			// The duplicate check runs only for detail type keys above 1. A key of 1 or less
			// always goes on to be added.
			if (gReviewDetails != null && val.Length > 2 && val[2].ToString().Length > 0)
			{
				IReview lrevRev = (IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV);
				bool bExists = false;
				detType = Int32.Parse(val[2].ToString());
				if (detType > 1)
				{
					foreach (IReviewDetail rd in lrevRev.ReviewDetails)
					{
						if (rd.ReviewDetailType.ReviewDetailTypeKey == detType)
						{
							bExists = true;
							break;
						}
					}
				}
				if (!bExists)
				{
					//Create the new review detail and save it.
					IReviewDetail revDetail = (IReviewDetail)this.NewComponent("Welririx.CDR.BusinessLicense.ReviewDetail");
					revDetail.ReviewDetailType.ReviewDetailTypeKey = detType;
					revDetail.Review.ReviewKey = lrevRev.ReviewKey;
					// The begin result is overwritten by Add. Commit or rollback is chosen only
					// from the Add result.
					res = revDetail.BeginTransaction();
					res = revDetail.Add();
					if (res.IsSuccess)
					{
						revDetail.CommitTransaction();
						lrevRev.ReviewDetails.Add(revDetail);

						//Refresh the grid if a value has been added
						gReviewDetails.Refresh(true);
					}
					else
					{
						revDetail.RollBackTransaction();
					}
				}

			}
			return res;
		}



		/// <summary>
		/// Opens License Detail Popup to Edit details.
		/// </summary>
		public Result OnEditDetail()
		{
			Result r = Result.Success;

			//Get Application Component.
			ILicenseApplication lapp = ((IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV)).LicenseApplication;

			//Open Edit License Detail Popup.
			if (lapp != null)
			{
				// The result of the child call is not returned. This method always reports
				// success.
				this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseDetailApplet", new EventDelegate(this.UpdateDetailsGrid), lapp);
			}

			return r;
		}
		#endregion

		#region Attachment Rule Methods
		/// <summary>
		/// Sets the view access id of the AttachmentsCtrl naming container.
		/// This is done so that if the user does not have access to a status
		/// specific action, Attachment control will not allow the action.
		/// </summary>
		private Result SetAccessOnAttachmentArea()
		{
			Result r = Result.Success;
			string licType = "";
			string revType = "";
			string status = "";
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			//First check that we're loaded.  Once that's done get the key off of the the component.
			if (lrevRev != null)
			{
				licType = lrevRev.LicenseApplication.LicenseType.LicenseType;
				revType = lrevRev.ReviewType.Code;
				status = lrevRev.LicenseApplication.BusinessLicenseStatus.Code;
			}
			if (licType.Trim() != "" && revType.Trim() != "" && status.Trim() != "")
			{
				string[] viewAttAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View Attachments", "View Attachments" };
				bool result = CurrentUser.HasAccess(viewAttAccessPath);
				string[] viewAttStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View Attachments", "View", "Status", status };
				bool vResult = (result && CurrentUser.HasAccess(viewAttStatAccessPath)); //Gets access for the view otherwise -1
				string[] deleteAttAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View Attachments", "Delete" };
				result = CurrentUser.HasAccess(deleteAttAccessPath);
				string[] deleteAttStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View Attachments", "Delete", "Status", status };
				bool dResult = (result && CurrentUser.HasAccess(deleteAttStatAccessPath)); //Gets access for the delete otherwise -1
				string[] addAttAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View Attachments", "Add" };
				result = CurrentUser.HasAccess(addAttAccessPath);
				string[] addAttStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View Attachments", "Add", "Status", status };
				bool addResult = (result && CurrentUser.HasAccess(addAttStatAccessPath)); //Gets access for the add otherwise -1
				string sAttachmentsCtl = "AttachmentsCtl1";
				AttachmentsCtl attachCtrl = (AttachmentsCtl)FindControl(this.GetDecoratedName(sAttachmentsCtl));
				if (attachCtrl != null)
				{
					attachCtrl.ViewAccessId = (vResult == true ? 0 : -1);
					attachCtrl.DeleteAccessId = (dResult == true ? 0 : -1);
					attachCtrl.AddAccessId = (addResult == true ? 0 : -1);
				}
				else
				{
					r += base.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(sAttachmentsCtl), "CanView", vResult));
					r += base.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(sAttachmentsCtl), "CanDelete", dResult));
					r += base.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName(sAttachmentsCtl), "CanAdd", addResult));
					r += base.Page.AddCommand(new CmdInvokeMethod(this.GetDecoratedName(sAttachmentsCtl), "RefreshButtonAccess"));
				}
			}
			return r;
		}
		#endregion

		#region License Detail Rule Methods
		/// <summary>
		/// Sets the view access id of the License Details grid.
		/// This is done so that if the user does not have access to a status
		/// specific action, Grid will not allow the action. 
		/// This sets the visibility of the grids.
		/// </summary>
		private Result SetAccessOnLicenseDetailArea()
		{
			Result r = Result.Success;
			string licType = "";
			string revType = "";
			string status = "";

			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			//First check that we're loaded.  Once that's done get the key off of the the component.
			if (lrevRev != null)
			{
				licType = lrevRev.LicenseApplication.LicenseType.LicenseType;
				revType = lrevRev.ReviewType.Code;
				status = lrevRev.LicenseApplication.BusinessLicenseStatus.Code;
			}
			if (licType.Trim() != "" && revType.Trim() != "" && status.Trim() != "")
			{
				bool result;
				string[] viewLicAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View License Details", "View License Details" };
				result = CurrentUser.HasAccess(viewLicAccessPath);
				string[] viewLicStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View License Details", "View", "Status", status };
				bool vResult = (result && CurrentUser.HasAccess(viewLicStatAccessPath)); //Gets access for the view otherwise -1
				string[] deleteLicAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View License Details", "Delete" };
				result = CurrentUser.HasAccess(deleteLicAccessPath);
				string[] deleteLicStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View License Details", "Delete", "Status", status };
				bool dResult = (result && CurrentUser.HasAccess(deleteLicStatAccessPath)); //Gets access for the delete otherwise -1
				string[] addLicAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View License Details", "Add" };
				result = CurrentUser.HasAccess(addLicAccessPath);
				string[] addLicStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View License Details", "Add", "Status", status };
				bool addResult = (result && CurrentUser.HasAccess(addLicStatAccessPath)); //Gets access for the add otherwise -1
				string sGrid = "gridLicenseDetails";
				Grid gridCtl = (Grid)FindControl(this.GetDecoratedName(sGrid));
				//On initial load the grids aren't created.  Will get a null reference exception
				//if add, delete, etc is invoked.
				if (gridCtl != null)
				{
					gridCtl.ViewAccessID = (vResult == true ? 0 : -1);
					gridCtl.DeleteAccessID = (dResult == true ? 0 : -1);
					gridCtl.AddAccessID = (addResult == true ? 0 : -1);
				}
				else
				{
					//This is a bit of a hack.  The grid isn't created yet we can't set the grid values yet.
					//The underlying gridState when exists is going to provide the same view access by id.
					//If the state value is null then move on as the bus object would be null as well.
					GridState gState = this.GetControlValueContaining<GridState>(this.GetDecoratedName(sGrid));
					if (gState != null)
					{
						gState.CanDelete = dResult;
						gState.CanAdd = addResult;
						//Set the outermost container of the control if fully inialized.
						//This will handle the hiding of the grid.
						r += this.ShowControl(this.GetDecoratedName(sGrid) + "_Outer", vResult);
					}
				}
			}
			return r;
		}
		#endregion

		#region Review Detail Rule Methods
		/// <summary>
		/// Sets the view access id of the Review Details grid.
		/// This is done so that if the user does not have access to a status
		/// specific action, Grid will not allow the action. 
		/// This sets the visibility of the grids.
		/// </summary>
		private Result SetAccessOnReviewDetailArea()
		{
			Result r = Result.Success;
			string licType = "";
			string revType = "";
			string status = "";

			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			//First check that we're loaded.  Once that's done get the key off of the the component.
			if (lrevRev != null)
			{
				licType = lrevRev.LicenseApplication.LicenseType.LicenseType;
				revType = lrevRev.ReviewType.Code;
				status = lrevRev.LicenseApplication.BusinessLicenseStatus.Code;
			}
			if (licType.Trim() != "" && revType.Trim() != "" && status.Trim() != "")
			{
				bool result;
				string[] viewRevDetAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View Review Details", "View Review Details" };
				result = CurrentUser.HasAccess(viewRevDetAccessPath);
				string[] viewRevDetStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View Review Details", "View", "Status", status };
				bool vResult = (result && CurrentUser.HasAccess(viewRevDetStatAccessPath)); //Gets access for the view otherwise -1
				string[] deleteRevDetAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View Review Details", "Delete" };
				result = CurrentUser.HasAccess(deleteRevDetAccessPath);
				string[] deleteRevDetStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View Review Details", "Delete", "Status", status };
				bool dResult = (result && CurrentUser.HasAccess(deleteRevDetStatAccessPath)); //Gets access for the delete otherwise -1
				string[] addRevDetAccessPath = new String[] { "CDR", "Business License", "Application Types", licType, "Review", revType,
					"View Review", "View Review Details", "Add" };
				result = CurrentUser.HasAccess(addRevDetAccessPath);
				string[] addRevDetStatAccessPath = new String[] { "CDR", "Business License", "Status Codes", "Review",
					"View Review", "View Review Details", "Add", "Status", status };
				bool addResult = (result && CurrentUser.HasAccess(addRevDetStatAccessPath)); //Gets access for the add otherwise -1
				string sGrid = "gridReviewDetails";
				Grid gridCtl = (Grid)FindControl(this.GetDecoratedName(sGrid));
				//On initial load the grids aren't created.  Will get a null reference exception
				//if add, delete, etc is invoked.
				if (gridCtl != null)
				{
					gridCtl.ViewAccessID = (vResult == true ? 0 : -1);
					gridCtl.DeleteAccessID = (dResult == true ? 0 : -1);
					gridCtl.AddAccessID = (addResult == true ? 0 : -1);
				}
				else
				{
					//This is a bit of a hack.  The grid isn't created yet we can't set the grid values yet.
					//The underlying gridState when exists is going to provide the same access by id.
					//We need to only call this if the GridState doesn't return null because that means
					//it doesn't exist.  If it is set that way then we can just move on as the business object
					//tied directly to grid must be null as well.
					GridState gState = this.GetControlValueContaining<GridState>(this.GetDecoratedName(sGrid));
					if (gState != null)
					{
						gState.CanDelete = dResult;
						gState.CanAdd = addResult;
						//Set the outermost container of the control if fully inialized.
						//This will handle the hiding of the grid.
						r += this.ShowControl(this.GetDecoratedName(sGrid) + "_Outer", vResult);
					}
				}
			}
			return r;
		}
		#endregion

		/// <summary>
		/// Sets the access to load the tabs and contents based on the incoming revType.
		/// </summary>
		private Result SetAccessFromReviewType()
		{
			Result r = Result.Success;

			//Set Access for the Tabs
			IReview lrevRev = (IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null)
			{
				string licType = lrevRev.LicenseApplication.LicenseType.LicenseType;
				string revType = lrevRev.ReviewType.Code;

				//Set the review type variable.
				this.CurrentRevType = licType + "/" + revType;

				//Set Access On Tab Panes
				r += this.SetAccessOnTabPanes(licType, revType);

				//Set Access On Buttons On The Action Button
				r += this.SetAccessOnActionButtons(licType, revType);
			}
			return r;
		}

		/// <summary>
		/// Sets the access to load the tabs from the details tab.
		/// </summary>
		private Result SetAccessOnTabSwap()
		{
			Result r = Result.Success;

			return r;
		}

		/// <summary>
		/// Used for contents not in tabs.
		/// </summary>
		private Result SetAccessGridItems(string licenseType, string revType)
		{
			Result r = Result.Success;
			return r;
		}

		/// <summary>
		/// Used for where controls are loaded during the OnLoad.
		/// </summary>
		private Result SetAccessGridItemsInOnLoad(string licenseType, string revType)
		{
			Result r = Result.Success;
			return r;
		}

		/// <summary>
		/// Sets the access to invisible on the tabs that the user doesn't have access to view for
		/// the tabs. The loads for tabs are based on the header access path.
		/// </summary>
		private Result SetAccessOnTabPanes(string licenseType, string revType)
		{
			Result r = Result.Success;
			bool bResult;
			string accessPath = "CDR/Business License/Application Types/" + licenseType + "/Review/" + revType + "/View Review/";
			string statusCodeAccessPath = "CDR/Business License/Status Codes/Review/View Review/";

			bool bHasAccess = false;
			IReview lrevRev = (IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null)
			{
				// Review APdetails
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View License Details/View License Details",
							statusCodeAccessPath + "View License Details/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tpgApplViewer8", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// Attachments
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View Attachments/View Attachments",
							statusCodeAccessPath + "View Attachments/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPage6", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// Log
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View Log/View Log/View Log",
							statusCodeAccessPath + "View Log/View Log/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPage7", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// Review Details
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View Review Details/View Review Details",
							statusCodeAccessPath + "View Review Details/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabReviewDetails", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// Problems
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View Problems/View Problems/View Problems",
							statusCodeAccessPath + "View Problems/View Problems/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPage5", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// Results
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View Results/View Results",
							statusCodeAccessPath + "View Results/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPage4", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// Info Tab
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View License Information/View License Information",
							statusCodeAccessPath + "View License Information/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPage2", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// License Review
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View License Review/View License Review",
									statusCodeAccessPath + "View License Review/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPage1", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// Site
				bResult = this.CurrentUser.HaveAccRight(accessPath + "View Site Property/View Site Property",
									statusCodeAccessPath + "View Site Property/View/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);

				// Milestone constraint - Site Tab
				if (bResult && lrevRev.LicenseApplication.ProcessState.ProcessStateKey > 1)
				{
					IConstraint constraint = (IConstraint)Core.ServerApplication.NewComponent(
												"Welririx.CDR.BusinessLicense.Constraint", null, this.CurrentUser);
					if (constraint != null)
					{
						// A Hide setting for the Site control type at the current milestone
						// overrides a granted access right. Only a successful load that returns
						// data can turn the tab off. A missing constraint leaves the access result
						// as it is.
						DBOperativeCollection d = new DBOperativeCollection();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType",
							ComparisonOperator.Equals, (int)CDRConstraintControlEnum.Site));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey",
							ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						// This assignment replaces the Result built up from the earlier CmdShowTab
						// commands, so those earlier results do not reach the caller past this
						// point.
						r = constraint.Load(d);
						// constraint found
						if (r.IsSuccess && !r.IsNoDataFound &&
							constraint.Setting == CDRConstraintsEnum.Hide)
						{
							bResult = false;
						}
					}
				}

				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPage3", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// History
				bResult = ((this.CurrentUser.HasAccess(new String[]
					{ "CDR", "Business License", "Application Types", licenseType, LicenseReviewViewerApplet.m_REV, revType,
					  "View Review", "View History", "View History" })
					  &&
					this.CurrentUser.HasAccess(new String[]
					{ "CDR", "Business License", "Status Codes", LicenseReviewViewerApplet.m_REV,
					  "View Review", "View History", "View", "Status", lrevRev.LicenseApplication.BusinessLicenseStatus.Code})));

				r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabHistory", bResult));
				if (bResult)
				{
					bHasAccess = true;
				}

				// If no tab passed its access check, the placeholder tab is shown and made
				// current, and reports are disabled. This keeps the pane from having only hidden
				// tabs to select. If any tab is visible, the placeholder stays hidden and reports
				// are enabled.
				if (bHasAccess)
				{
					r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPageHidden", false));
					r += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btReports", false));
				}
				else
				{
					r += this.Page.AddCommand(new CmdShowTab("tpReviewApplInfo", "tabPageHidden", true));
					base.SetCurrentTab(this.GetDecoratedName("tpReviewApplInfo"), "tabPageHidden");
					r += this.Page.AddCommand(new CmdSetInternalButtonDisabled("btReports", true));
				}
			}
			return r;
		}

		/// <summary>
		/// Sets the access to invisible on the action menu buttons the user doesn't
		/// have access to. Will have to do this for all records per the access rights
		/// that are granted.
		/// </summary>
		private Result SetAccessOnActionButtons(string licenseType, string revType)
		{
			Result r = Result.Success;
			bool bResult;
			string accessPath = "CDR/Business License/Application Types/" + licenseType + "/Review/" +
				revType + "/View Review/" + "Action Menu/";

			IReview lrevRev = (IReview)this.CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null)
			{
				//Note: Record Results has its own access path.
				bResult = this.CurrentUser.HaveAccRight(accessPath + "Record Results",
							"CDR/Business License/Status Codes/Review/View Review/Action Menu/Record Results/Status/" + lrevRev.LicenseApplication.BusinessLicenseStatus.Code);
				r += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility("btAction", true, "mcPlanRecordResults", bResult));
			}
			return r;
		}

		/// <summary>
		/// Checks constraints when a review is loaded for the
		/// first time.
		/// </summary>
		private Result InitialLoadCheckConstraints(string loadingPage)
		{
			Result result = Result.Success;

			//Get a handle on the component
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null && lrevRev.LicenseApplication.ProcessState.ProcessStateKey > 1)
			{
				// Create constraint
				IConstraint constraint = (IConstraint)Core.ServerApplication.NewComponent(
					"Welririx.CDR.BusinessLicense.Constraint", null, base.CurrentUser);

				if (constraint != null)
				{
					DBOperativeCollection d = new DBOperativeCollection();

					if (loadingPage == "LicenseReviewInfoTab")
					{
						// Milestone constraint - LicenseReviewInfoTab - Progress
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewProgress));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = result + constraint.Load(d);
							if (result.IsSuccess && !result.IsNoDataFound && constraint.Setting == CDRConstraintsEnum.Hide)
							{
								EditBox ebPriority = (EditBox)FindControl(base.GetDecoratedName("PriorityEditBox"));
								if (ebPriority != null) ebPriority.Visible = false;
							}
						}

						d = new DBOperativeCollection();
						// reload component
						result = result + constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewLICENSECATEGORY));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));
						// Load() returns 'no data found' if not in milestone
						result = result + constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = result + constraint.Load(d);
							if (result.IsSuccess && !result.IsNoDataFound && constraint.Setting == CDRConstraintsEnum.Hide)
							{
								EditBox ebLicCategory = (EditBox)FindControl(base.GetDecoratedName("ebLicenseCategory"));
								if (ebLicCategory != null) ebLicCategory.Visible = false;
							}
						}

						d = new DBOperativeCollection();
						// reload component
						result = result + constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewTYPEOFBUSINESS));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));
						// Load() returns 'no data found' if not in milestone
						result = result + constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = result + constraint.Load(d);
							if (result.IsSuccess && !result.IsNoDataFound && constraint.Setting == CDRConstraintsEnum.Hide)
							{
								EditBox ebType = (EditBox)FindControl(base.GetDecoratedName("ebTypeOfBusiness"));
								if (ebType != null) ebType.Visible = false;
							}
						}

						d = new DBOperativeCollection();
						// reload component
						result = result + constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewBUSINESSNAME));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));
						// Load() returns 'no data found' if not in milestone
						result = result + constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = result + constraint.Load(d);
							if (result.IsSuccess && !result.IsNoDataFound && constraint.Setting == CDRConstraintsEnum.Hide)
							{
								EditBox ebName = (EditBox)FindControl(base.GetDecoratedName("ebBusinessName"));
								if (ebName != null) ebName.Visible = false;
							}
						}

						d = new DBOperativeCollection();
						// reload component
						result = result + constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewDBANAME));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));
						// Load() returns 'no data found' if not in milestone
						result = result + constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = result + constraint.Load(d);
							if (result.IsSuccess && !result.IsNoDataFound && constraint.Setting == CDRConstraintsEnum.Hide)
							{
								EditBox ebDBA = (EditBox)FindControl(base.GetDecoratedName("ebDBAName"));
								if (ebDBA != null) ebDBA.Visible = false;
							}
						}

						d = new DBOperativeCollection();
						// reload component
						result = result + constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewCOMMENTS));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));
						// Load() returns 'no data found' if not in milestone
						result = result + constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result = result + constraint.Load(d);
							if (result.IsSuccess && !result.IsNoDataFound && constraint.Setting == CDRConstraintsEnum.Hide)
							{
								HTMLComments ebComments = (HTMLComments)FindControl(base.GetDecoratedName("ebComments"));
								if (ebComments != null) ebComments.Visible = false;
							}
						}

					}
					else if (loadingPage == "LicenseReviewSiteTab")
					{
						d = new DBOperativeCollection();
						// reload component
						constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.Site));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound
							&& constraint.Setting != CDRConstraintsEnum.Enable)
						{
							EditBox ebAddr = (EditBox)FindControl(base.GetDecoratedName("ebAddress"));
							EditBox ebLoc = (EditBox)FindControl(base.GetDecoratedName("ebApplLocation"));
							if (ebAddr != null && ebLoc != null)
							{
								EditBox ebAsset = (EditBox)FindControl(base.GetDecoratedName("ebAsset"));
								switch (constraint.Setting)
								{
									case CDRConstraintsEnum.Hide:
										ebAddr.Visible = false;
										ebLoc.Visible = false;
										if (ebAsset != null) ebAsset.Visible = false;
										break;
									case CDRConstraintsEnum.Disable:
										ebAddr.Enabled = false;
										ebLoc.Enabled = false;
										if (ebAsset != null) ebAsset.Enabled = false;
										break;
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Checks constraints in the Next Tab and Previous Tab events
		/// for dirty tabs.
		/// </summary>
		private Result InfoNextPrevCheckConstraints()
		{
			Result result = Result.Success;

			//Get a handle on the component
			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null)
			{
				if (lrevRev.LicenseApplication.ProcessState.ProcessStateKey > 1)
				{
					// Create constraint
					IConstraint constraint = (IConstraint)Core.ServerApplication.NewComponent(
						"Welririx.CDR.BusinessLicense.Constraint", null, base.CurrentUser);

					if (constraint != null)
					{
						// Milestone constraint - LicenseReviewInfoTab - Progress
						DBOperativeCollection d = new DBOperativeCollection();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewProgress));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							// Required is set to false on both branches. Only Visible depends on
							// the constraint, so a field hidden by Hide can never block a save as
							// a required field.
							if (constraint.Setting == CDRConstraintsEnum.Hide)
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("PriorityEditBox"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("PriorityEditBox"), "Visible", false));
							}
							else
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("PriorityEditBox"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("PriorityEditBox"), "Visible", true));
							}
						}

						d = new DBOperativeCollection();
						// reload component
						constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewLICENSECATEGORY));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (constraint.Setting == CDRConstraintsEnum.Hide)
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebLicenseCategory"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebLicenseCategory"), "Visible", false));
							}
							else
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebLicenseCategory"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebLicenseCategory"), "Visible", true));
							}
						}

						d = new DBOperativeCollection();
						// reload component
						constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewTYPEOFBUSINESS));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (constraint.Setting == CDRConstraintsEnum.Hide)
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebTypeOfBusiness"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebTypeOfBusiness"), "Visible", false));
							}
							else
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebTypeOfBusiness"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebTypeOfBusiness"), "Visible", true));
							}
						}

						d = new DBOperativeCollection();
						// reload component
						constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewBUSINESSNAME));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (constraint.Setting == CDRConstraintsEnum.Hide)
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBusinessName"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBusinessName"), "Visible", false));
							}
							else
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBusinessName"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBusinessName"), "Visible", true));
							}
						}

						d = new DBOperativeCollection();
						// reload component
						constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewDBANAME));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (constraint.Setting == CDRConstraintsEnum.Hide)
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDBAName"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDBAName"), "Visible", false));
							}
							else
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDBAName"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDBAName"), "Visible", true));
							}
						}

						d = new DBOperativeCollection();
						// reload component
						constraint.Clear();
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.LicenseReviewCOMMENTS));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (constraint.Setting == CDRConstraintsEnum.Hide)
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Visible", false));
							}
							else
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Visible", true));
							}
						}

						d = new DBOperativeCollection();
						// reload component
						constraint.Clear();
						// Constraints in Site tab - Milestone constraint
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equals, (int)CDRConstraintControlEnum.Site));
						d.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.ProcessStateKey", ComparisonOperator.Equals, lrevRev.LicenseApplication.ProcessState.ProcessStateKey));

						result = constraint.Load(d);
						// constraint found
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							if (constraint.Setting == CDRConstraintsEnum.Hide)
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Visible", false));
								// The asset box exists only when asset support is on (see
								// HasAsset). The site constraint therefore touches it only in that
								// case.
								if (this.HasAsset)
								{
									result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Required", false));
									result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Visible", false));
								}
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplLocation"), "Visible", false));
							}
							else
							{
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Required", false));
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Visible", true));
								if (this.HasAsset)
								{
									result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Required", false));
									result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Visible", true));
								}
								result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplLocation"), "Visible", true));
							}
						}
					}
				}
				else
				{
					// Milestone constraint - LicenseReviewInfoTab - Progress
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("PriorityEditBox"), "Required", false));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("PriorityEditBox"), "Visible", true));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebLicenseCategory"), "Required", false));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebLicenseCategory"), "Visible", true));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebTypeOfBusiness"), "Required", false));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebTypeOfBusiness"), "Visible", true));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBusinessName"), "Required", false));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebBusinessName"), "Visible", true));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDBAName"), "Required", false));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebDBAName"), "Visible", true));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Required", false));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebComments"), "Visible", true));
					// Constraints in Site tab - Milestone constraint
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Required", false));
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAddress"), "Visible", true));
					if (this.HasAsset)
					{
						result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Required", false));
						result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebAsset"), "Visible", true));
					}
					result = result + this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName("ebApplLocation"), "Visible", true));
				}
			}

			return result;
		}
		#endregion

		#region Widget Rules

		/// <summary>
		/// Calls the asset viewer, passing the Asset Key.
		/// </summary>
		public Result OnAssetInfoViewer()
		{
			Result r = Result.Success;

			IReview lrevRev = (IReview)CompList.GetByID(LicenseReviewViewerApplet.m_REV);
			if (lrevRev != null)
			{
				if (!lrevRev.LicenseApplication.IsLoaded)
				{
					lrevRev.LicenseApplication.LoadByKey();
				}
				int assetKey = lrevRev.LicenseApplication.Asset.AssetKey;
				// An asset key of 1 or less means no asset. When neither linear measure is
				// positive, the plain asset viewer opens. Otherwise the roadway viewer opens with
				// the from and to feet.
				if (assetKey > 1)
				{
					//Open the roadway viewer if linear measures on the license application are set.
					if (lrevRev.LicenseApplication.LinearFromFeet <= 0 && lrevRev.LicenseApplication.LinearToFeet <= 0)
					{
						r = base.CallChildApplet("Welririx.AssetManagement.AssetInfoViewerApplet", null, lrevRev.LicenseApplication.Asset.AssetKey);
					}
					else
					{
						r = base.CallChildApplet("Welririx.AssetManagement.Roadway.RoadwayInfoViewerApplet", null, lrevRev.LicenseApplication.Asset.AssetKey, lrevRev.LicenseApplication.LinearFromFeet,
							lrevRev.LicenseApplication.LinearToFeet, true);
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Loads applet that enables user to record a result.
		/// </summary>
		public Result OnRecordResult()
		{
			Result r = Result.Success;

			//Get a handle on the history grid and then refresh to get the latest info off of the database.
			GridState gridState = this.GetControlValContaining<GridState>(LicenseReviewViewerApplet.HistoryGridKey);
			gridState.Refresh(true);
			if (gridState.SelectedKeys != null && gridState.SelectedKeys.Length > 0)
			{
				if (gridState.SelectedKeys.Length == 1)
				{
					//Only one record is selected.
					base.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", new EventDelegate(this.ReloadInfoViewer), gridState.SelectedRows[0].Cells["ReviewKey"].Value);
				}
				else
				{
					base.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewRecordResultGroupApplet", new EventDelegate(this.ReloadInfoViewer), gridState.SelectedKeys);
				}
			}
			else
			{
				//The user didn't select anything.
				base.OpenMessageBox(base.LoadLocalString(LicenseReviewViewerApplet.NoSelectedReviewsLocalizedKey));
			}
			return r;
		}

		/// <summary>
		/// Performs security checks based on which reviews have been modified
		/// and then reloads them into the info viewer.
		/// </summary>
		/// <param name="values">array containing boolean at [0] that indicates if reset 
		/// is needed and additional information on what review was modified(not used for new rule)</param>
		/// <returns></returns>
		public Result OnRecordResultCallback(params object[] values)
		{
			Result r = Result.Success;
			
			// Reviews are reloaded only when the first value converts to true. A null or empty
			// array leaves everything as it is. An exception while finding the history grid
			// becomes an error Result instead of being thrown further.
			if (values != null && values.Length > 0 && System.Convert.ToBoolean(values[0]))
			{
				//Force An Update Of The Reviews In The Complist Insides.
				IReview mrevRev = this.CompList.GetById<IReview>(LicenseReviewViewerApplet.m_REV);
				r = mrevRev.LicenseApplication.Reviews.Load();

				//Need To Force An Update Of The History Grid View
				if (r.IsSuccess)
				{
					try
					{
						GridState mGridState = this.GetControlValContaining<GridState>(LicenseReviewViewerApplet.HistoryGridKey);
						if (mGridState != null)
						{
							r = mGridState.Refresh(true);
						}
					}
					catch (Exception ex)
					{
						//Could not get a handle on the grid to do the refresh
						r = new Result(-1, ResultSeverity.Error, "Could not find history gridstate.", ex);
					}
				}
			}
			return r;
		}

		#endregion
	}
}
