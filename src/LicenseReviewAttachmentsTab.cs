using Welririx.Core;
using Welririx.Resources;
using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Code-behind for the attachments tab; all attachment behaviour comes from the declared
	/// AttachmentsCtl1 control, and this class adds no logic of its own.
	/// </summary>
	public abstract class LicenseReviewAttachmentsTab : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.AttachmentsCtl AttachmentsCtl1;

		private void Page_Load(object sender, System.EventArgs e)
		{			
		}

		protected override void OnInit(System.EventArgs e)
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
