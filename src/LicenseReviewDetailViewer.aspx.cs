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
using LicenseReviewDetailViewer = Welririx.CDR.BusinessLicense.LicenseReviewDetailViewer;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewDetailViewer.
	/// </summary>
	public class LicenseReviewDetailViewer : InfoViewerPage
	{
		protected Welririx.UI.Web.Controls.TabPane tpApplicationDetail;
		protected Welririx.UI.Web.Controls.NavigationBar NBLicenseReviewDetailViewer;

		/// <summary>
		/// The header set here replaces the one assigned in InitializeComponent, because Load runs
		/// after Init.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.HeaderTitle = "Business License Review InfoViewer";}


		#region Web Form Designer generated code
		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e">An <see cref="System.EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so the Load handler and the initial
			// header are in place when base initialisation happens.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "BusinessLicenseReviewApplet";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
