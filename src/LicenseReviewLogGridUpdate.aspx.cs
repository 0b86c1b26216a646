/*
 * Code-behind for the modal page that the log grid applet opens from both OnLogAdd and
 * OnLogChange; the applet tells add from update only through its saved state flag.
 */
#region Using directives
using System;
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
using LicenseReviewLogGridUpdate = Welririx.CDR.BusinessLicense.LicenseReviewLogGridUpdate;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewLogGridUpdate.
	/// </summary>
	public class LicenseReviewLogGridUpdate : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// These protected fields are bound by ASP.NET to markup controls with the same IDs, so
		/// renaming one requires renaming its control.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected EditBox ebLogType;
		protected EditBox ebLogFromDate;
		protected EditBox ebTotalTime;
		protected EditBox ebStartedBy;
		protected EditBox ebStoppedBy;
		protected GroupBox GroupBox1;
		protected HTMLComments HTMLComments1;
		protected Welririx.UI.Web.Controls.EditBox ebLogToDate;
		protected NavigationBar NavigationBar1;
		
		#region Page
		/// <summary>
		/// Empty: the page does nothing on load.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion
	}
}
