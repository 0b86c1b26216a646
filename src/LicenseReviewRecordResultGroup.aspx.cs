using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.CDR;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Dialog page for recording a review result, built from the start, completion and result
	/// dates, the actual time, and the result value.
	/// </summary>
	public class LicenseReviewRecordResultGroup : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.UserControlContainer uccSwap;
		protected Welririx.UI.Web.Controls.GroupBox gbMain;
		protected Welririx.UI.Web.Controls.EditBox ebInspStartedDate;
		protected Welririx.UI.Web.Controls.EditBox ebInspComplDate;
		protected Welririx.UI.Web.Controls.EditBox ebInspResultDate;
		protected Welririx.UI.Web.Controls.EditBox ebActualTime;
		protected Welririx.UI.Web.Controls.EditBox ebRevResult;
		protected Welririx.UI.Web.Controls.NavigationBar nbReviewResults;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so that the Load handler is attached before
		/// the page's load phase begins.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
		#endregion

		/// <summary>
		/// The handler body is empty, so a change to the result date has no server-side effect
		/// here.
		/// </summary>
		private void ebInspResultDate_TextChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
