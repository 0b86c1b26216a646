/*
 * Runs a license review search screen. Two checkboxes add extra where-clauses to the search, and
 * other handlers assign reviews, delete a review, and fill fields from popups and child applets.
 * Deleting takes several steps that share state: OnDeleteReview stores "DeletedKey" and
 * "CurrentPage" and opens a confirm page, InitialLoad reads both to fill that page's label, and
 * DeleteLicenseReview reads "DeletedKey" to delete the review and rerun the search.
 * CleanUpStateSettings clears these values along with "HasAsset". LicensesPopup passes the source
 * control id through the session under a key for this instance, and PopupClosed writes the chosen
 * key back to that control.
 */
using System;
using System.Collections;
using System.Linq;
using System.Resources;
using System.Security;
using Welririx.CDR;
using Welririx.CDR.BusinessLicense;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Search;

namespace Welririx.CDR.BusinessLicense
{
	public class SearchLicenseReviewsApplet : SearchApplet
	{
		/// <summary>
		/// License name checked with HasPurchasedServerLicense when HasAsset is worked out.
		/// </summary>
		private const string m_Asset = "Asset Management";
		
		/// <summary>
		/// Will determine if the user has purchased the Asset Management server license and if the
		/// template option is set to show asset management
		/// </summary>
		protected bool HasAsset
		{
			// The first read loads the template setup for the review product family and saves the
			// result under "HasAsset". Later reads return the saved bool until
			// CleanUpStateSettings clears it or the setter replaces it. Both the template's
			// ShowAsset flag and the purchased license must be true.
			get
			{
				if (GetStateValue("HasAsset") == null)
				{
					ITemplateSetup oSetup = NewComponent<ITemplateSetup>();
					oSetup.CDRProductFamily = CDRProductFamily.Review;
					oSetup.LoadByKey();
					bool hasAsset = (oSetup.ShowAsset && CurrentUser.HasPurchasedServerLicense(m_Asset));
					SaveStateValue("HasAsset", hasAsset);
					return hasAsset;
				}
				return (bool)GetStateValue("HasAsset");
			}
			set
			{
				SaveStateValue("HasAsset", value);
			}
		}

		protected string SessionPopupSource
		{
			// Builds the session key from the instance id, so the popup source is kept per applet
			// instance; an instance id "X" gives "X_SOURCE".
			get { return VContext.InstanceId + "_SOURCE"; }
		}

		public override Result InitView()
		{
			// Sets CurrentPage before loading, so InitialLoad finds a value and shows the search
			// view rather than the delete confirm label.
			SaveStateValue("CurrentPage", "SearchLicenseReviews.ascx");
			return InitView(false, PagePath + "/SearchLicenseReviews.ascx");
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("CurrentPage");
			ClearStateValue("DeletedKey");
			ClearStateValue("HasAsset");
		}

		protected override Result InitialLoad()
		{
			Result sResult = Welririx.Core.Result.Success;

			try
			{
				sResult = base.InitialLoad();

				if (sResult.IsSuccess)
				{
					string currentPage = (string)GetStateValue("CurrentPage");
					// Taken only when OnDeleteReview has recorded the confirm page as the current
					// page.
					if (currentPage.CompareTo("LicenseReviewDeleteConfirm.aspx") == 0)
					{
						int reviewKey = (int)GetStateValue("DeletedKey");
						Label lblDelConfirm = (Label)FindControl("lblTradeDeleteConfirm");
						// Keys of 1 or below are skipped; OnDeleteReview stores only keys above 1.
						if (lblDelConfirm != null && reviewKey > 1)
						{
							IReview iReview = (IReview)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.Review", null, CurrentUser);
							if (iReview != null)
							{
								iReview.ReviewKey = reviewKey;
								sResult = iReview.LoadByKey();
								if (sResult.IsSuccess)
								{
									// For a loaded key of 42 the label reads "  Delete Review #
									// 42?".
									lblDelConfirm.Text = "  Delete Review # " + iReview.ReviewKey + "?";
								}
							}
						}
					}

					// Hides the asset control unless both the template option and the server
					// license allow assets.
					if (!this.HasAsset)
					{
						AssetControl asc = (AssetControl)FindControl("assetControl");
						if (asc != null) asc.Visible = false;
					}
				}
			}
			catch (Exception ex)
			{
				// The error is shown to the user, and the last result assigned in the try block is
				// still returned.
				OpenErrorBox(ex);
			}

			return sResult;
		}

		public override Result PerformSearch()
		{
			Result sResult = Welririx.Core.Result.Success;
			string sKey = null;
			bool bCtrlVal = false;
			// Gathers extra where-operations; if it stays empty, the plain base search runs
			// instead.
			DBOperativeCollection dboColl = new DBOperativeCollection();

			IDictionaryEnumerator dEnum = VContext.ControlValues.GetEnumerator();

			if (dEnum != null)
			{
				while (dEnum.MoveNext())
				{
					sKey = dEnum.Key.ToString();
					// Control keys are matched by suffix, so any prefix on the control id is
					// ignored.
					if (sKey.EndsWith("cbUnassignedOnly"))
					{
						bCtrlVal = (bool)dEnum.Value;

						if (bCtrlVal)
						{
							dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.IsAssigned", ComparisonOperator.Equal, "N"));
						}
					}
					else if (sKey.EndsWith("cbNoResultRecorded"))
					{
						bCtrlVal = (bool)dEnum.Value;

						if (bCtrlVal)
						{
							// Builds a nested OR group: the result code is null or a single space.
							// If both boxes are checked, the filter becomes IsAssigned = "N" AND
							// (Code is null OR Code = " ").
							DBOperativeCollection dboResult = new DBOperativeCollection();

							dboResult.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult.Code", ComparisonOperator.IsNull, "null"));
							dboResult.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Review.ReviewResult.Code", ComparisonOperator.Equal, " "));

							dboColl.Add(new IDOpNestCollection(dboResult, Concatinator.Or, Concatinator.And));
						}
					}
				}
			}

			if (dboColl.Count > 0)
				sResult = PerformSearchAddingWhereOps(dboColl);
			else
				sResult = base.PerformSearch();

			return sResult;
		}

		public Result OnReviewAssignTo()
		{
			Result sResult = Welririx.Core.Result.Success;
			ArrayList keyArray = null;

			// Returns null when nothing is selected. Otherwise it returns one key per selected
			// row, and all of them go to the assign-to child applet.
			keyArray = GetSelectedReviews();

			if (keyArray != null && keyArray.Count > 0)
			{
				sResult = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewAssignToApplet", null, keyArray);
			}
			else
			{
				OpenMessageBox("Select a row from the grid.");
			}

			return sResult;
		}

		public Result OnReviewAssignToFromGIS(ComponentList cl)
		{
			Result sResult = Welririx.Core.Result.Success;
			if (cl.Count > 0)
			{
				// Each item in the component list is cast to IReview, and its key goes to the same
				// assign-to applet used for grid selections.
				var keys = cl.Select(x => ((IReview)x).ReviewKey);
				sResult += this.CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewAssignToApplet", null, new ArrayList(keys.ToList()));
			}
			return sResult;
		}

		public Result OnDeleteReview()
		{
			Result sResult = Welririx.Core.Result.Success;
			int reviewKey = 0;

			// GetReviewKey returns 0 after showing a message when zero rows or several rows are
			// selected, so neither branch below runs.
			reviewKey = GetReviewKey();

			// Keys above 1 go on to confirmation, a key of 1 gets its own message, and 0 just
			// returns success.
			if (reviewKey > 1)
			{
				SaveStateValue("DeletedKey", reviewKey);
				SaveStateValue("CurrentPage", "LicenseReviewDeleteConfirm.aspx");
				// Opens the confirm page as a 400 by 236 modal window. The state saved just above
				// is read back by InitialLoad and DeleteLicenseReview.
				sResult = OpenModalWindow(PagePath + "/LicenseReviewDeleteConfirm.aspx", 400, 236, "Review Delete Confirm");
			}
			else if (reviewKey == 1)
			{
				OpenMessageBox("There is no APLICKEY associated with the selected record");
			}

			return sResult;
		}

		public Result OnDeleteConfirmCancel()
		{
			// Closes without deleting. "DeletedKey" stays in state until CleanUpStateSettings
			// runs.
			return this.CloseModalView(false);
		}

		public Result OnDeleteConfirmOK()
		{
			return CloseModalView("DeleteLicenseReview");
		}
		
		public Result DeleteLicenseReview()
		{
			Welririx.Core.Result sResult = Welririx.Core.Result.Success;
			try
			{
				// Reads the key saved by OnDeleteReview; if it is missing, the unboxing cast
				// throws and the catch shows an error box.
				int iReviewKey = (int)GetStateValue("DeletedKey");
				if (iReviewKey > 1)
				{
					sResult = DoLicenseDelete(iReviewKey);
				}
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}
			return sResult;
		}

		public Result ShowReviewAppTypePopup()
		{
			// Opens the review type search window; ReviewAppTypePopupClosed receives what is
			// chosen there.
			return OpenCustomSearchWindow(new EventDelegate(ReviewAppTypePopupClosed), true, true, PagePath + "/LicenseReviewAppTypePopup.ascx");
		}

		public Result ReviewAppTypePopupClosed(params object[] info)
		{
			if (info != null && info.Length > 0 && info[0] is GridState)
			{
				GridState selectedValues = info[0] as GridState;
				string header = "ReviewType.Code";
				if (selectedValues.SelectedKey != null && header != null && selectedValues.SelectedRows.Count > 0)
				{
					int bindIndex = 0;
					// Finds the index of the column bound to "ReviewType.Code" so that the cell
					// can be read from the first selected row.
					for (bindIndex = 0; bindIndex < selectedValues.Columns.Count; bindIndex++)
					{
						if (selectedValues.Columns[bindIndex].Bind == header)
							break;
					}
					// Writes the code into the first control whose key contains "ebReviewType" and
					// returns that result. NoDataFound is returned when nothing was selected or no
					// control matched.
					IDictionaryEnumerator etor = VContext.ControlValues.GetEnumerator();
					while (etor.MoveNext())
					{
						if (etor.Key.ToString().IndexOf("ebReviewType") != -1)
						{
							return this.SetControlValue(etor.Key.ToString(), Converter.CastToString(selectedValues.SelectedRows[0].Cells[bindIndex].Value));
						}
					}
				}
			}
			return Result.NoDataFound;
		}

		Result DoLicenseDelete(int nSelectedKey)
		{
			Result result = Welririx.Core.Result.Success;

			// The review is loaded first because the delete goes through its LicenseApplication.
			IReview iReview = (IReview)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.Review", null, CurrentUser);
			if (iReview != null)
			{
				iReview.ReviewKey = nSelectedKey;
				result = iReview.LoadByKey();
				if (result.IsSuccess)
				{
					result = iReview.LicenseApplication.DeleteLicenseReview(iReview);
					if (result.IsSuccess)
					{
						// Shows the "ReviewDeleted" message with the key filled in, then reruns
						// the search so the grid is refreshed.
						DisplayMessage("ReviewDeleted", new Object[] { nSelectedKey });
						result = PerformSearch();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Get the selected review keys
		/// </summary>
		/// <returns></returns>
		ArrayList GetSelectedReviews()
		{
			// Returns null when no row is selected. Each selected row adds the int parsed from its
			// "Review.ReviewKey" cell, and a row without that cell adds nothing.
			ArrayList retVal = null;
			string gridKey = "";

			// Only the first control ending in gTradeReviews is used. If none matches, gridKey
			// stays empty rather than null.
			foreach (DictionaryEntry de in VContext.ControlValues)
			{
				if (de.Key.ToString().EndsWith("gTradeReviews"))
				{
					gridKey = de.Key.ToString();
					break;
				}
			}

			if (gridKey != null)
			{
				GridState gs = GetControlValue(gridKey) as GridState;
				if (gs != null && gs.SelectedRows.Count > 0)
				{
					retVal = new ArrayList(gs.SelectedRows.Count);
					foreach (GridState.GridRow gr in gs.SelectedRows)
					{
						foreach (GridState.GridCell gc in gr.Cells)
						{
							if (gc.Column.ID != null && gc.Column.Bind.CompareTo("Review.ReviewKey") == 0)
							{
								retVal.Add(Int32.Parse(gc.Value.ToString()));
								break;
							}
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Get the selected review key
		/// </summary>
		/// <returns></returns>
		int GetReviewKey()
		{
			int retVal = 0;
			// Uses the same grid lookup as GetSelectedReviews but needs exactly one selected row.
			// It returns 0 after showing "SingleGridEntryOnly" or "GridEntryMustBeSelected".
			string gridKey = "";

			foreach (DictionaryEntry de in VContext.ControlValues)
			{
				if (de.Key.ToString().EndsWith("gTradeReviews"))
				{
					gridKey = de.Key.ToString();
					break;
				}
			}

			if (gridKey != null)
			{
				GridState gs = GetControlValue(gridKey) as GridState;
				if (gs != null)
				{
					if (gs.SelectedRows.Count == 1)
					{
						foreach (GridState.GridRow gr in gs.SelectedRows)
						{
							foreach (GridState.GridCell gc in gr.Cells)
							{
								if (gc.Column.ID != null && gc.Column.Bind.CompareTo("Review.ReviewKey") == 0)
								{
									retVal = Int32.Parse(gc.Value.ToString());
									break;
								}
							}
						}
					}
					else
					{
						DisplayMessage("SingleGridEntryOnly");
					}
				}
				else
				{
					DisplayMessage("GridEntryMustBeSelected");
				}
			}
			return retVal;
		}


		/// <summary>
		/// Method to provide server-side error handling and client-side alert message
		/// </summary>
		/// <param name="sMsgID">Message key</param>
		/// <returns></returns>
		Result DisplayMessage(string sMsgID)
		{
			Result sResult = Welririx.Core.Result.Success;
			string sOutMsg = null;

			// Looks up the message text by key among the local strings; the box is skipped only
			// when the key is not found.
			sResult = LoadLocalString(ref sOutMsg, sMsgID);

			if (!sResult.IsNoDataFound)
				OpenMessageBox(sOutMsg);

			return sResult;
		}

		/// <summary>
		/// Method for server and client side alert msg with parameters to construct the message
		/// </summary>
		/// <param name="sMsgID">Message key</param>
		/// <param name="sParam">Message parameters</param>
		/// <returns></returns>
		Result DisplayMessage(string sMsgID, Object[] sParam)
		{
			Result sResult = Welririx.Core.Result.Success;
			string sOutMsg = "";

			// Without a string table, sOutMsg stays empty and sResult stays Success, so an empty
			// message box opens.
			if (ServerApplication.Strings != null)
				sResult = LoadLocalString(ref sOutMsg, sMsgID);

			if (!sResult.IsNoDataFound)
			{
				if (sParam != null)
				{
					// Only 1 to 5 parameters are formatted. With any other count, the loaded text
					// is shown unchanged, placeholders included.
					switch (sParam.Length)
					{
						case 1:
							sOutMsg = string.Format(sOutMsg, sParam[0]);
							break;
						case 2:
							sOutMsg = string.Format(sOutMsg, sParam[0], sParam[1]);
							break;
						case 3:
							sOutMsg = string.Format(sOutMsg, sParam[0], sParam[1], sParam[2]);
							break;
						case 4:
							sOutMsg = string.Format(sOutMsg, sParam[0], sParam[1], sParam[2], sParam[3]);
							break;
						case 5:
							sOutMsg = string.Format(sOutMsg, sParam[0], sParam[1], sParam[2], sParam[3], sParam[4]);
							break;
					}
				}
				OpenMessageBox(sOutMsg);
			}
			return sResult;
		}
		public Result LicensesPopup()
		{
			Result sResult = Welririx.Core.Result.Success;
			object[] nParam = new object[1];
			// The child applet gets a single argument, true.
			nParam[0] = true;

			// Records which control opened the popup, so PopupClosed knows where to write the
			// selected key.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			sResult = this.CallChildApplet("Welririx.CDR.BusinessLicense.LicensesPopupApplet", new EventDelegate(PopupClosed), nParam);
			return sResult;
		}

		public Result PopupClosed(params object[] info)
		{
			// Acts only when a grid state came back and the source id is still in the session. The
			// entry is removed before use, so a later close cannot reuse it.
			if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
			{
				string ebControlKey = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);

				GridState selectedValues = info[0] as GridState;
				if (selectedValues.SelectedKey != null)
				{
					return this.SetControlValue(ebControlKey, Converter.CastToString(selectedValues.SelectedKey));
				}
			}

			// Success is also returned when nothing was selected or the source entry is gone.
			return Result.Success;
		}
	}
}
