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
    ///		Summary description for LicenseReReview.
    /// </summary>
    public class LicenseReReview : InfoViewerPage
    {
        protected TextTemplate ttNextSchedInfo;
        protected Welririx.UI.Web.Controls.EditBox ebIssuedDate;
        protected Welririx.UI.Web.Controls.EditBox ebDepartment;
        protected Welririx.UI.Web.Controls.EditBox ebAssign;
        protected Welririx.UI.Web.Controls.EditBox ebDueDate;
        protected Welririx.UI.Web.Controls.HTMLComments hcComments;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox5;
        protected Welririx.UI.Web.Controls.NavigationBar NBTradeReReview;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // The title is also set in InitializeComponent; this repeats it on each load.
            HeaderTitle = "Re-Review";
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent must run before the base OnInit so the Load handler is wired before
        /// the page lifecycle starts.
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
            HeaderTitle = "Re-Review";
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
