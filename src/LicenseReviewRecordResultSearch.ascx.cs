/*
 * Code-behind for the review search user control. It holds no logic of its own: it declares the
 * grid, edit box, buttons and other controls that its markup binds by ID, and it attaches an empty
 * Load handler during initialization.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;

using Welririx.CDR.DataElements;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Concrete;
using Welririx.Core.Data;
using Welririx.Core.Environment;
using Welririx.Resources;
using Welririx.CDR;
using Welririx.Search;
using Welririx.StagingData;
using Converter = Welririx.Core.Converter;
using Welririx.UI.Web.Controls;
using DateField = Welririx.UI.Web.Controls.DateField;
using Button = Welririx.UI.Web.Controls.Button;

namespace Welririx.CDR.BusinessLicense
{    
    public abstract class LicenseReviewRecordResultSearch : UserControl
    {
        /// <summary>
        /// These protected fields are matched to markup controls by ID, so renaming one here needs
        /// the same change in the .ascx markup.
        /// </summary>
        protected Grid gTradeReviews;
        protected EditBox ebReviewer;
        protected Button button2;        
        protected Button button3;
        protected Button button4;
        protected Button button5;
        protected GroupBox gbSearchCriteria;
        protected NavigationBar NavigationBar1;
        protected GridColumn gcReviewDueDate;
        protected GridColumn gcReviewTypeNo;
        protected Button button1;

        private void Page_Load(object sender, System.EventArgs e) 
        {        
        }

        protected override void OnInit(EventArgs e)
        {		
            // InitializeComponent runs before base.OnInit so that the Load handler is attached
            // before the Load event can fire.
            InitializeComponent();
            base.OnInit(e);
        }


        private void InitializeComponent() 
        {      
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
