using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Popup page showing a review detail's log entries in gDetailsLog.
	/// </summary>
	public class LicenseReviewDetailLog : Page
	{
		protected Welririx.UI.Web.Controls.EditBox ebDescription;		
		protected Welririx.UI.Web.Controls.Grid gDetailsLog;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.NavigationBar NBLicenseReviewDetailLog;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set again on load as well as in InitializeComponent, so the header keeps this title
			// on every request.
			base.HeaderTitle = "BusinessLicenseReviewApplet";
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.HeaderTitle = "BusinessLicenseReviewApplet";
			this.Load += new System.EventHandler(this.Page_Load);

		}
	}
}
