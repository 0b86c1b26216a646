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
using LicenseReviewLogGrid = Welririx.CDR.BusinessLicense.LicenseReviewLogGrid;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	///		Summary description for LicenseReviewLogGrid.
	/// </summary>
	public abstract class LicenseReviewLogGrid : System.Web.UI.UserControl
	{
		protected GridColumn gdTotalTime;
		/// <summary>
		/// Its ID "gEventLog" is the name the log grid applet looks up through FindControl and the
		/// grid-name list, so it must stay unchanged.
		/// </summary>
		protected Grid gEventLog;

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
			// The control has no logic of its own. Behaviour comes from
			// LicenseReviewLogGridApplet, whose PageUrl points at this .ascx.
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
