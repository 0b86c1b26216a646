using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	///		Summary description for LicenseReviewRecordResultProblemGrid.
	/// </summary>
	public class LicenseReviewRecordResultProblemGrid : System.Web.UI.UserControl
	{
		#region Controls

		protected Grid gReviewProblems;

		#endregion

		#region Page_Load

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here.
		}

		#endregion

		#region OnInit event handler

		/// <summary>
		/// InitializeComponent must run before base.OnInit so the Load handler is attached in time.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// Required method for Designer support - do not modify the contents of this method.
			// Minimly contains calls to InitializeComponent() method.
			InitializeComponent();
			base.OnInit(e);
		}

		#endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
	}
}
