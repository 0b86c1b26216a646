using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewAssignTo.
	/// </summary>
	public class LicenseReviewAssignTo : Page
	{
		#region UI Controls
		protected Welririx.UI.Web.Controls.EditBox ebAssignedTo;
        protected Welririx.UI.Web.Controls.NavigationBar nbLicenseReviewAssignTo;
		protected Welririx.UI.Web.Controls.EditBox ebAssignToDepartment;
        /// <summary>
        /// The two check boxes decide, each on its own, whether the employee, the department or
        /// both are assigned on save.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox cbAssignToDepartment;
        protected Welririx.UI.Web.Controls.CheckBox cbAssignToEmp;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		#endregion
		#region Private Methods

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion
        #region Web Form Designer generated code
        /// <summary>
        /// Wiring runs before base OnInit, as designer code expects; Page_Load is empty.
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {   
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }//end class
}
