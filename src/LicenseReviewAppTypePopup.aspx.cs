using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Resources;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    ///		Summary description for LicenseReviewAppTypePopup.
    /// </summary>
    public abstract class LicenseReviewAppTypePopup : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.EditBox Editbox1;
        protected Welririx.UI.Web.Controls.EditBox Editbox2;
        protected Welririx.UI.Web.Controls.GridColumn gridColumn1;
        protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
        /// <summary>
        /// The grid lists review types; PopupClosed in the review applet reads the rows the user
        /// selects in it.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid gdSearch;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        /// <summary>
        /// The Load handler is wired before the base OnInit runs; Page_Load is empty, so this
        /// control adds no load-time behaviour.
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
    }
}
