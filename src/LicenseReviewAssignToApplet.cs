using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Resources;
using Welririx.CDR;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseReviewAssignToApplet.
	/// </summary>
    public class LicenseReviewAssignToApplet : ChildVisualApplet
    {
        #region Declarations
        /// <summary>
        /// The holder review only carries the chosen employee and department; each selected review
        /// is loaded separately on save.
        /// </summary>
        private const string m_TradeReview = "Review";
        private const string m_SelectedReviews = "SelectedReviews";

        /// <summary>
        /// Review keys passed to InitView; kept in state between requests because applet fields do
        /// not survive a postback.
        /// </summary>
        System.Collections.ArrayList m_ReviewArrayList =  null;

        #endregion
		#region Constructor
		public LicenseReviewAssignToApplet()
		{
		}
		#endregion Constructor
        #region Properties

        /// <summary>
        /// Returns the applet's target page's URL
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/LicenseReviewAssignTo.aspx";
            }//end get

        }//end PageUrl
		#endregion  Properties
		#region State
        
		#region Retrieve State

        protected override Result RetrieveStateSettings()
		{
            Result r = base.RetrieveStateSettings();
            m_ReviewArrayList = (ArrayList)GetStateValue(m_SelectedReviews);
            return r;
		}//end RetrieveStateSettings

		#endregion Retrieve State

		#region Save State

        protected override void SaveStateSettings(bool final)
		{
            base.SaveStateSettings(final);
            SaveStateValue(m_SelectedReviews, m_ReviewArrayList);
		}//end SaveStateSettings
		#endregion

		#region Cleanup State
        protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
            ClearStateValue(m_SelectedReviews);            
        }//end CleanUpStateSettings
		#endregion
		#endregion
        #region Public Methods
		#region Protected Methods

        protected override Result SetDefaultValues()
		{
            Result r = Result.Success;
            try
            {
                r = base.SetDefaultValues();
                if (CompList != null)
                {
                    // Clears components left from an earlier use so only the fresh holder review
                    // is present.
                    CompList.Clear();
                }

                IReview review = (IReview)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.Review", null, CurrentUser);
                if (review != null)
                {
                    CompList.Add(review, m_TradeReview);
                }
            }
            catch (Exception exc)
            {
                base.OpenErrorBox(exc);
            }//end catch

            return r;
        }//end SetDefaultValues()
		#endregion Protected Methods			
            #region Public Property accessor Methods
            /// <summary>
            /// returns the PageUrl for this applet to the calling program(BasePage.cs) so that this page gets setup 
            /// with all the programs that it'll need to navigate around with.
            /// </summary>
            /// <param name="BusObjColl">LicenseReviewAssignTo</param>
            /// <returns>Success</returns>
            public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
            {
                BusObjColl = new BusObjPageCollection();

                // One BusObjPageItem object is required for each page, where this page links to a page
                // in which you need to determine eligibility of use, or to assign a parent business object
                // For each page, the page name, parent object name and the Component Unique string must be provided
                BusObjColl.Add(new BusObjPageItem("LicenseReviewAssignTo.aspx", "Welririx.CDR.BusinessLicense.LicenseApplication" ,m_TradeReview));
                return Result.Success;
            }//end GetMainBusObjPageCollection
            /// <summary>
            /// opens the "LicenseReviewAssignTo'location on the webpage
            /// </summary>
            /// <param name="objKeys">LicenseReviewAssignTo</param>
            /// <returns>Success</returns>
            public override Result InitView(Object objKeys)
            {
                Result r = Result.Success;
                if (objKeys != null)
                {
                    try
                    {
                        // The keys must be an ArrayList of ints; any other type goes to the error
                        // box and no window opens.
                        m_ReviewArrayList = (ArrayList)objKeys;
                        if (r.IsSuccess) 
                        {
                            r = base.OpenModalWindow(PageUrl, 575, 465, "Assign Reviews");                        
                        }
                        else
                        {
                            throw new Exception(r.Description);
                        }
                    }
                    catch (Exception exc)
                    {
                        base.OpenErrorBox(exc);
                    }//end catch
                }
                return r;
            }    
             #endregion Public Property accessor Methods
		#region Command Methods

        /// <summary>
        /// clears and closes the page
        /// </summary>
        public void OnAssignToCancel()
        {
            CompList.Clear();
            base.CloseView();
        }//end OnAssignToCancel

        /// <summary>
        /// saves the assigned to information to the "LicenseReviewAssignTo" page
        /// </summary>
        /// <returns>Success</returns>
        public Result OnAssignToSave()
        {
            Result eResult = Result.Success;
            IReview objReview = (IReview)CompList.GetByID(m_TradeReview);
            // One component is reused for every key, reloaded by key on each pass.
            IReview objRev = (IReview)NewComponent("Welririx.CDR.BusinessLicense.Review");
            bool success = false;

            if (ValidatePageControls() && objReview != null && objRev != null)
            {

                // The list from state is read without a null check.
                foreach (int key in m_ReviewArrayList)
                {

                    // After the first failure, the remaining keys are skipped but the loop still
                    // runs to the end.
                    if (eResult.IsSuccess && objRev != null)
                    {
                        objRev.ReviewKey = key;
                        eResult += objRev.LoadByKey();

                        if (eResult.IsSuccess)
                        {

                            //set the AssingedTo employee
                            if ((bool)GetControlValue("cbAssignToEmp"))
                            {
                                // The department result replaces the employee result rather than
                                // adding to it, so only the last outcome for each review is kept.
                                eResult = objRev.AssignReview(objReview.AssignedTo);
                                success = true;
                            }//end if checked
                            if (eResult.IsSuccess)
                            {
                                //set the Department
                                if ((bool)GetControlValue("cbAssignToDepartment"))
                                {
                                    eResult = objRev.AssignDepartment(objReview.Department);
                                    success = true;
                                }//end if checked

                            }
                        }//end if success foreach
                    }//end if objRev
                }//end if foreach

                if (eResult.IsSuccess)
                {
                    // With neither box checked nothing is assigned, and the window stays open
                    // without a message.
                    if (success)
                    {
                        OpenMessageBox("Reviews assigned successfully");
                        CompList.Clear();
                        base.CloseView();
                    }//end if success
                }
                
            }
            return eResult;
        }//end OnAssignToSave

		#endregion Command Methods

    }//end class Assing to
    #endregion Public Method Controls
}//end namespace
