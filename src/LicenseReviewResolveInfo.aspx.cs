/*
 * Code-behind for the resolution information page. It declares the navigation bar, text template
 * and edit boxes that its markup binds, and it sets the page header title.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core.Data;
using Welririx.CDR.DataElements;
using Welririx.CDR.WebUI;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Summary description for LicenseReviewResolveInfo.
    /// </summary>
    public class LicenseReviewResolveInfo : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.NavigationBar NBTradeResolveInfo;
        protected Welririx.UI.Web.Controls.TextTemplate ttResolveInfo;
        protected Welririx.UI.Web.Controls.EditBox EBResolution;                        
        protected Welririx.UI.Web.Controls.EditBox EBResolveDateTime;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Set Header Title
            HeaderTitle = "Resolution Information";
        } 


     override protected void OnInit(EventArgs e)
     {
          // The header title is set in InitializeComponent and again in Page_Load.
          // InitializeComponent runs before base.OnInit so that the Load handler is attached in
          // time.
          InitializeComponent();
          base.OnInit(e);
     }


    private void InitializeComponent()
    {          
       // Set Header Title
       HeaderTitle = "Resolution Information";
       this.Load += new System.EventHandler(this.Page_Load);
    }

}//Class
}//Namespace
