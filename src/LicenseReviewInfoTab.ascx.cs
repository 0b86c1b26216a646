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
using LicenseReviewInfoTab = Welririx.CDR.BusinessLicense.LicenseReviewInfoTab;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	///		Summary description for LicenseReviewInfoTab.
	/// </summary>
	public abstract class LicenseReviewInfoTab : System.Web.UI.UserControl
	{
		/// <summary>
		/// These fields are bound by ID to the controls declared in the .ascx markup. Renaming one
		/// breaks that binding.
		/// </summary>
		protected EditBox ebLicenseType;
		protected EditBox ebLicenseNo;
		protected EditBox ebCategoryType;
		protected EditBox ebDBAName;
		protected Welririx.UI.Web.Controls.EditBox ebBusinessName;
		protected EditBox ebTypeOfBusiness;
		protected EditBox ebPriority;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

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
			// Wires Page_Load before base.OnInit, following the designer pattern. Page_Load itself
			// does nothing.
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
		#endregion
	}

}
