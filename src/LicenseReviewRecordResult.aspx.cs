#region Using directives
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.ServerControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using LicenseReviewRecordResult = Welririx.CDR.BusinessLicense.LicenseReviewRecordResult;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewRecordResult.
	/// </summary>
	public class LicenseReviewRecordResult : InfoViewerPage
	{
		/// <summary>
		/// These fields map by ID to the controls in LicenseReviewRecordResult.aspx, so removing
		/// one while its markup control remains, or renaming either, breaks that binding.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebLicenseNumber;
		protected Welririx.UI.Web.Controls.TabPane tpResultInfo;
		protected Welririx.UI.Web.Controls.TabPage tpgProblems;
		protected Welririx.UI.Web.Controls.EditBox ebInspectionNo;
		protected Welririx.UI.Web.Controls.NavigationBar nbLicenseReviewRecordResult;
		protected Welririx.UI.Web.Controls.EditBox ebReviewNo;
		protected Welririx.UI.Web.Controls.EditBox ebReviewType;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.TabPage tpgAttachments;
		protected Welririx.UI.Web.Controls.EditBox ebReviewTypeNo;
		protected Welririx.UI.Web.Controls.TabPage tpgDetails;
		/// <summary>
		/// nbLicReviewRecordResult and nbLicenseReviewRecordResult are separate fields, and each
		/// must match its own control ID in the markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbLicReviewRecordResult;
		protected Welririx.UI.Web.Controls.EditBox ebInspectionType;
		
		#region Page
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion
		
		#region Web Form Designer generated code
		/// <summary>
		///		Raises the Init event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent sets the header, the page ID and the Load handler before base
			// initialisation, so the ID "LicenseReviewRecordResult" is in place for anything that
			// runs during base.OnInit.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "License Review - Record Result InfoViewer";
			this.ID = "LicenseReviewRecordResult";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
