/*
 * Code-behind for an ASP.NET info viewer page showing a license review, declaring its review
 * fields, navigation buttons, applicant grid columns and tabs as control fields. OnInit attaches
 * the empty Page_Load handler through InitializeComponent before base initialization, so the
 * page's behaviour comes from InfoViewerPage.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Core.Business;
using Welririx.Core.Data;

using Welririx.UI.Web.Controls;
using Welririx.Core.Exceptions;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Inherits display and data handling from InfoViewerPage; this class adds control references
	/// and event wiring only.
	/// </summary>
	public class LicenseReviewViewer : Welririx.UI.Web.Controls.InfoViewerPage
	{
		#region Web Controls

		/// <summary>
		/// Protected fields whose names match control IDs in the page markup are filled by ASP.NET
		/// when the page is built.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox TextBox1;

        protected NavigationBar NavigationBar1;
        protected GridColumn gcApplicantCapacity;
        protected GridColumn gcApplicantCapacityType;
        protected GridColumn gcApplicantCoName;
        protected GridColumn gcPrimaryApplicant;
        protected GridColumn gcApplicantEffective;
        protected GridColumn gcApplicantExpire;
        protected GridColumn gcApplicantComments;
        protected NavigationBar nbTradeReviewViewer;
        protected GroupBox GroupBox1;
        protected EditBox ebReviewTypeNo;
        protected EditBox ebReviewType;
        protected EditBox ebReviewNo;
        protected Welririx.UI.Web.Controls.Button btPrevious;
        protected Welririx.UI.Web.Controls.Button btNext;
        protected MenuCommand mcPlanRecordResults;
    
        protected TabPage tabPage7;
        protected TabPane tpReviewApplInfo;
        protected TabPage tpgDetails;
        protected System.Web.UI.WebControls.Label Label1;


		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the Load handler is attached before the base class
			// continues initialization.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

        private void ebOccupancyType_TextChanged(object sender, System.EventArgs e)
        {

        }

        private void ebLicenseName_TextChanged(object sender, System.EventArgs e)
        {

        }

        private void ebInspSchedTime_TextChanged(object sender, System.EventArgs e)
        {
        }

        private void ebReviewTypeNo_TextChanged(object sender, EventArgs e)
        {
        }
    }
}
