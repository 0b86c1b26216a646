#region Using directives
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Xsl;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.ServerControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using LicenseReviewLogGridApplet = Welririx.CDR.BusinessLicense.LicenseReviewLogGridApplet;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewLogGridApplet.
	/// </summary>
	public class LicenseReviewLogGridApplet : ContainedVisualApplet
	{
		#region Constant
		private const string m_TradeReview		= "Review";
		/// <summary>
		/// Flags for GetGridCellData: 1 reads the grid's added rows, and any other value reads its
		/// updated rows.
		/// </summary>
		private const int m_nActionAdd			= 1;
		private const int m_nActionUpd			= 2;
		#endregion

		#region Constructors/Destructors
		#endregion

		#region Properties
		protected override string PageUrl
		{
			get { return this.PagePath + "/LicenseReviewLogGrid.ascx"; }
		}
		private const string						m_GridNames	= "GridNames";
		/// <summary>
		/// Client IDs of the grids found in this applet's containers. It is persisted in state
		/// because the field is rebuilt empty on each request.
		/// </summary>
		private ArrayList							m_GridNamesList;
		private const string						m_Log				= "Log";
		/// <summary>
		/// State key recording whether the open log popup is adding (true) or editing (false).
		/// OnClickSaveEventLog reads it on submit.
		/// </summary>
		private const string						m_STATE_IsAddNotUpdate = "IsAddNotUpdate";
		#endregion

		#region Operations
		protected override Result SetDefaultValues()
		{
			Result result = base.SetDefaultValues();
			
			m_GridNamesList = new ArrayList();

			if (result.IsSuccess)
			{
				// Review is registered only after the base defaults succeed, but Log is always
				// registered.
				this.CompList.Add("Welririx.CDR.BusinessLicense.Review", m_TradeReview);
			}

			this.CompList.Add("Welririx.CDR.BusinessLicense.Log", m_Log);

			return result;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

      this.ClearStateValue(m_GridNames);
      this.ClearStateValue( m_STATE_IsAddNotUpdate);
		}

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			
			// Restores the grid ID list. It may be null if nothing was saved, and the Add calls
			// that guard on null then skip.
			m_GridNamesList	= (ArrayList)this.GetStateValue(m_GridNames);
			return result;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			this.SaveStateValue(m_GridNames,			m_GridNamesList);
		}

		/// <summary>
		/// Load the initial info of the applet object. This is called whenever the applet page is first invoked with a key.
		/// </summary>
		public override Result InitView(object key)
		{
			Result result = Result.Success;

			result = base.InitView(key);
			// Only integer keys greater than 1 load a review. Null, non-int or small keys leave
			// the component unloaded.
			if (result.IsSuccess && (key != null) && (key is int) && ((int)key > 1))
			{
				IReview review = (IReview)CompList.GetByID(m_TradeReview);
				review.Clear();
				// Sets ReviewKey before LoadByKey, as InitViewEx does.
				review.ReviewKey = (int)key;
				result = review.LoadByKey();
			}

			return (result);
		}

		/// <summary>
		/// Load the initial info of the applet object. This is called whenever the applet page is first invoked with a key.
		/// </summary>
		/// <param name="key">Input key value</param>
		/// <param name="ucc">The container for the dynamic controls. In this case this is the div tag.
		/// The div tag is used by the subviews container.</param>
		public override Result InitViewEx(object key, UserControlContainer ucc)
		{
			Result result = Result.Success;
			result = base.InitViewEx(key, ucc);
			if (result.IsSuccess)
			{
				if (ucc.Controls.Count > 0)
				{
					// Walks only two levels (container, then its direct children), so grids nested
					// deeper are not recorded in m_GridNamesList.
					foreach( Control containerControl in ucc.Controls )
					{
						foreach( Control c in containerControl.Controls )
						{	
							if( c != null )
							{
								Grid grid = c as Grid;
								if( ( grid != null ) && ( m_GridNamesList != null) && ( grid.ClientID.Length > 0 ) ) 
									m_GridNamesList.Add( grid.ClientID.ToString() );
					}
				}
			}
		}

				if (key != null && key is int && (int)key > 1)
			{
				IReview review = (IReview)CompList.GetByID(m_TradeReview);
				review.Clear();
				review.ReviewKey = (int)key;
				result = review.LoadByKey();
			}
			}
			
			return (result);
		}

		/// <summary>
		/// Event Handler that is raised when the sub view (Applet) that is based on this business class 
		/// and sub view file (asx) is initially load. 
		/// </summary>
		/// <remarks>The values displayed in the sub view is based on the type of action sent from the Search 
		/// sub view and the primary key.
		/// For more information checkout the Apllet.cs InitialLoad method</remarks>
		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			// appId is read but not used further in this method.
			object appId = this.ParentDelegate.AppletID;

			Grid g = (Grid) FindControl("gEventLog");
			if (g != null)
			{
				// Access rights are applied only when the server-side grid control is found.
				result += SetAccessIdsFromRevType();

				if( ( g != null ) && ( m_GridNamesList != null) && ( g.ClientID.Length > 0 ) ) 
					m_GridNamesList.Add( g.ClientID.ToString() );
			}
			return result;
		}

		/// <summary>
		/// Validate user controls.
		/// </summary>
		/// <returns></returns>
		public override Result OnValidate()
		{
			Result result = Result.Success;
			result = base.OnValidate();
			return result;
		}

		/// <summary>
		/// Populates the BusObjPageCollection
		/// </summary>
		/// <param name="BusObjColl">PagePath\UI\LicenseReviewLogGrid.ascx</param>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			BusObjColl.Add(new BusObjPageItem("LicenseReviewLogGrid.ascx", "Welririx.CDR.BusinessLicense.Review", m_TradeReview));
			return Result.Success;
		}
		#endregion

		#region Externalized Event Handlers
		public Result OnClickSaveEventLog(params object[] obj)
		{
			Result result = Result.Success;

			if (ValidatePageControls())
			{
				ILog eventLog	= (ILog)CompList.GetByID(m_Log);
				if (eventLog != null)
				{
					IReview review = (IReview)CompList.GetByID(m_TradeReview);
					if (review != null)
					{
						// If the flag is missing from state, neither add nor update runs. The flag
						// is still cleared and the popup closed when result is success.
						if (this.GetStateValue(m_STATE_IsAddNotUpdate) != null)
						{
							bool isAddNotUpdate = (bool)this.GetStateValue(m_STATE_IsAddNotUpdate);
							if (isAddNotUpdate == false)
							{
								//Update the event log through generic update
								result += UpdateEventLog(eventLog, review);
							}
							else
							{
								//Add the new log through generic add
								result += AddEventLog(eventLog, review);
							}
						}
					}

					if (result.IsSuccess)
					{
						// Clearing the flag here means a repeated submit without reopening the
						// popup saves nothing.
						this.ClearStateValue(m_STATE_IsAddNotUpdate);
						//close pop-up window
						CloseModalView("UpdateEventLogGrid");
					}
				}
			}

			return result;
		}

		public Result UpdateEventLogGrid(params object[] obj)
		{
			Result result				= Result.Success;

			IReview review					= (IReview)CompList.GetByID(m_TradeReview);
			if (review != null)
			{
				//Refresh the loaded review so it contain latest data from the database
				result					+= review.LoadByKey();
				if (result.IsSuccess)
				{
					//Refresh the data within the grid table
					GridState grid	= (GridState)GetControlValueContaining("gEventLog");
					if (grid != null)
					{
						// The review is reloaded first so the grid refresh reflects the saved log.
						result			+= grid.Refresh(true);
					}
				}
			}

			return result;
		}

		public Result AddEventLog(ILog eventLog, IReview review)
		{
			Result result						= Result.Success;

			// A new log is tied to both the current review and its license application before
			// insert.
			eventLog.Review.ReviewKey			= review.ReviewKey;
			eventLog.LicenseApplication.LicenseKey = review.LicenseApplication.LicenseKey;

			result								+= eventLog.AddLog();

			return result;
		}

		public Result UpdateEventLog(ILog eventLog, IReview review)
		{
			Result result						= Result.Success;

			result								+= eventLog.UpdateLog();
		
			return result;
		}

		public Result OnCloseLogGrid()
		{
			Result result						= Result.Success;

			result								= this.CloseModalView(false, false);

			return result;
		}

		// Once the 'Add' button on the grid has been click the new popup window will enable the user to enter a new Log information
		// Only business logic is perform here. The actual popup window display out side this business logic scope

		public Result OnLogAdd()
		{
			Result result						= Result.Success;

			//Create a new instance of the log
			ILog eventLog	= (ILog)CompList.GetByID(m_Log);
			if (eventLog != null)
			{
				result							+= eventLog.Clear();
				
				//Store the action flag as add new. This add flag will be retrieve when the popup window is sumbit.
				this.SaveStateValue(m_STATE_IsAddNotUpdate, true);

				//Open the pop-up windows for the event log detail
				result							+= OpenModalWindow(PagePath + "/LicenseReviewLogGridUpdate.aspx", 620, 436, m_Log);
			}

			return result;
		}

		public Result OnLogChange(params object[] obj)
		{
			Result result					= Result.Success;

			if (obj != null)
			{
				//Create a new instance of the log
				ILog eventLog	= (ILog)CompList.GetByID(m_Log);
				if (eventLog != null)
				{
					result						+= eventLog.Clear();

					if (result.IsSuccess)
					{
						GridState grid			= (GridState)GetControlValueContaining("gEventLog");
						// obj[0] must be a boxed int log key. Any other type throws an
						// InvalidCastException.
						eventLog.LogKey				= (int)obj[0];

						//Retrieve the details for this log based on the id.
						result					+= eventLog.LoadByKey();
					}

					if (result.IsSuccess)
					{
						//store the action flag as update by store in state Value. This add flag will be retrieve when the popup window is sumbit.
						this.SaveStateValue(m_STATE_IsAddNotUpdate, false);
						
						//Open the pop-up windows for the event log detail
						result				+= OpenModalWindow(PagePath + "/LicenseReviewLogGridUpdate.aspx", 620, 436, m_Log);
					}
				}
			}

			return result;
		}

		public Result OnLogDelete()
		{
			Result result		= Result.Success;
			ILog log			= (ILog)NewComponent("Welririx.CDR.BusinessLicense.Log");
			const int CURRENT	= 0;
			string id			= "";

			string gridID = GetGridID("gEventLog");
			if (gridID != null)
			{
				object gridValue	= GetControlValue(gridID);
				if (gridValue is GridState)
				{
					ArrayList deletedKeyList = ((GridState)gridValue).DeletedKeys;
					// A delete runs only when exactly one key was marked. With zero or several
					// keys, nothing is deleted, but the grid is still refreshed.
					if (deletedKeyList.Count == 1)
					{
						id = deletedKeyList[CURRENT].ToString();
						try
						{
							// A parse failure becomes a critical Result 1004 instead of an
							// exception. Keys of 1 or below are skipped.
							log.LogKey	= (int)System.ComponentModel.TypeDescriptor.GetConverter(typeof(int)).ConvertFromString(id);
						}
						catch(Exception ex)
						{
							result	= new Result(1004, ResultSeverity.Critical, ex.ToString());
						}
						if ((result.IsSuccess) && (log.LogKey > 1))
						{
							result	= log.LoadByKey();
							if (result.IsSuccess)
							{
								result	= log.Delete();
							}
						}
					}
					IReview review	= (IReview)CompList.GetByID(m_TradeReview);
					if (review != null && review.ReviewKey > 1)
					{
						review.LoadByKey();
						GridState grid	= (GridState)GetControlValue(gridID);
						if (grid != null)
						{
							grid.Refresh(true);
						}
					}
				}
			}
			return result;
		}
		#endregion

		#region Internalized Event Handlers
		private string GetGridCellData(string sBind, string sGridName, int nActionFlag)
		{
			string retVal		= "";
			string gridId			= "";
			
			if (sGridName != null && sGridName.Length > 0)
			{
				gridId			= GetGridID(sGridName);
				if (gridId != null)
				{
					GridState grid = this.GetControlValue(gridId) as GridState;
					if (grid != null)
					{
						
						GridState.GridRowCollection rows			= null;
						if (nActionFlag == m_nActionAdd)
						{
							rows								= grid.AddedRows;
						}
						else
						{
							rows								= grid.UpdatedRows;
						}
						
						// Values are read only when exactly one row was added or updated.
						// Otherwise an empty string is returned.
						if (rows.Count == 1)
						{					
							//Loop through all cell by using the cell Id to locate the required value
							foreach (GridState.GridCell cell in rows[0].Cells)
							{
								if (cell.Column.ID != null && cell.Column.Bind.CompareTo(sBind) == 0)
								{
									retVal					= cell.Value.ToString();
									break;
								}
							}
						}
					}
				}
			}
			return retVal;
		}

		private string GetGridID(string sGridID)
		{
			string retVal		= "";
			// Returns the first stored ID ending with the given name, or null when none does.
			// A null list throws.
			foreach (object gridID in m_GridNamesList)
			{
				retVal			= (string)gridID;
				if (retVal.EndsWith(sGridID))
					break;
			}
			return retVal.EndsWith(sGridID) ? retVal : null;
		}
		#endregion

		#region Implementation
		private Result SetAccessIdsFromRevType()
		{
			Result result			= Result.Success;
			
			//Set the addition access rights for this LICENSE GRID based on the Revision type
			if (ParentDelegate != null)
			{
				string baseAccessPath		= (string)GetDelegateProperty(ParentDelegate, "BaseAccessPath");
				string accessType			= (string)GetDelegateProperty(ParentDelegate, "AccessType");
				string reviewPath			= "";

				if (baseAccessPath != null && accessType != null)
				{
					bool hasAdd				= false;
					bool hasUpdate			= false;
					bool hasDelete			= false;
					bool hasView			= false;

					// Any other access type leaves reviewPath empty, so the secondary paths start
					// at "Add/Status/..." and so on.
					switch (accessType)
					{
						case "RecordReviewResult" :
							reviewPath		= "CDR/Business License/Status Codes/Review/Record Review Results/View Log/View Log/";
							break;

						case "ReviewViewer" :
							reviewPath		= "CDR/Business License/Status Codes/Review/View Review/View Log/View Log/";
							break;

						default:
							break;

					}
					
					IReview review				= (IReview)(CompList.GetByID(m_TradeReview));
					if (review != null)
					{
						// Each right combines the parent's base path with a status-specific path,
						// using the status code of the application's current license. With no
						// review loaded, every right stays false.
						hasAdd				= CurrentUser.HaveAccRight(baseAccessPath + "View Log/View Log/Add", reviewPath + "Add/Status/" + review.LicenseApplication.BusinessLicenseStatus.Code);
						hasUpdate			= CurrentUser.HaveAccRight(baseAccessPath + "View Log/View Log/Update", reviewPath + "Update/Status/" + review.LicenseApplication.BusinessLicenseStatus.Code);
						hasDelete			= CurrentUser.HaveAccRight(baseAccessPath + "View Log/View Log/Delete", reviewPath + "Delete/Status/" + review.LicenseApplication.BusinessLicenseStatus.Code);
						hasView				= CurrentUser.HaveAccRight(baseAccessPath + "View Log/View Log/View Log", reviewPath + "View/Status/" + review.LicenseApplication.BusinessLicenseStatus.Code);
					}

					Grid grid				= (Grid)FindControl(GetDecoratedName("gEventLog"));
					if (grid != null)
					{
						grid.CanAdd			= hasAdd;
						grid.CanEdit		= hasUpdate;
						grid.CanDelete		= hasDelete;
						result				+= ShowControl(GetDecoratedName("gEventLog"), hasView);
					}
					else
					{
						// When no server control is found, the posted GridState is used instead,
						// and visibility is set on its "_Outer" wrapper element.
						GridState gridState = GetControlValContaining<GridState>(GetDecoratedName("gEventLog"));
						if (gridState != null)
						{
							gridState.CanAdd = hasAdd;
							gridState.CanEdit = hasUpdate;
							gridState.CanDelete = hasDelete;
							result += ShowControl(GetDecoratedName("gEventLog") + "_Outer", hasView);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Loads the primary component based on the PrimaryKey from AppletPage.aspx
		/// </summary>
		protected override Result LoadPrimaryComponent()
		{
			Result result				= Result.Success;

			IReview review					= (IReview)CompList.GetByID(m_TradeReview);
			if (review != null)
			{
				review.Clear();
				// PrimaryKey must be a boxed int, otherwise the cast throws. Rights are recomputed
				// only after a successful load, because they depend on the loaded status.
				review.ReviewKey			= (int)PrimaryKey;
				result					= review.LoadByKey();

				GridState grid			= (GridState)GetControlValueContaining("gEventLog");
				if (grid != null)
				{
					grid.Refresh(true);
				}
			}

			if (result.IsSuccess)
			{
				result					= SetAccessIdsFromRevType();
			}

			return result;
		}
		#endregion
	}
}
