using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Empty user control shown as the detail tab placeholder.
	/// </summary>
	public class LicenseReviewDetailBlankPage : System.Web.UI.UserControl
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// InitializeComponent must run before base.OnInit so Load is wired.
		/// </summary>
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
