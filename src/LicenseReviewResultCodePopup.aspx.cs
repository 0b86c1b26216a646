/*
 * Code-behind for the review result code popup page. It declares the code and description edit
 * boxes, the effective-only check box, the result grid and the navigation bar that its markup
 * binds.
 */
using System;
using Welririx.CDR.DataElements;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewResultCodePopup.
	/// </summary>
	public class LicenseReviewResultCodePopup : Welririx.UI.Web.Controls.Page
	{
        protected Welririx.UI.Web.Controls.EditBox ebResultCode;
        protected Welririx.UI.Web.Controls.EditBox ebCodeDesc;
        protected Welririx.UI.Web.Controls.CheckBox ckEffectiveOnly;
        protected Welririx.UI.Web.Controls.Grid gReviewResult;


        protected Welririx.UI.Web.Controls.NavigationBar NBTradeReviewResultCodePopup;

        


		private void Page_Load(object sender, System.EventArgs e)
		{
			// Set Header Title
            HeaderTitle = "BusinessLicenseReviewApplet";
		}

        override protected void OnInit(EventArgs e)
        {
            // InitializeComponent sets the header title and attaches Page_Load before base.OnInit;
            // Page_Load then sets the same title again.
            InitializeComponent();
            base.OnInit(e);
        }


        private void InitializeComponent()
        {
            // Set Header Title
            HeaderTitle = "BusinessLicenseReviewApplet";
            this.Load += new System.EventHandler(this.Page_Load);
        }

    }
}
