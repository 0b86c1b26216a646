/*
 * Opens a popup that shows one review detail and its log. InitView creates both components,
 * registers them in the component list, loads them by the given key and then opens the log page
 * window.
 */
using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.BusObj;
using Welririx.Core.AccessControl;

namespace Welririx.CDR.BusinessLicense
{
	public class LicenseReviewDetailLogApplet : ChildVisualApplet
	{
		private const string m_REVIEWDETAIL = "ReviewDetail";
		private const string m_REVIEWDETAILLOG = "ReviewDetailLog";

		private const string ReviewDetailLogCollectionMoniker = "Welririx.CDR.BusinessLicense.ReviewDetailLogCollection";
		private const string ReviewDetailMoniker = "Welririx.CDR.BusinessLicense.ReviewDetail";

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseReviewDetailLogApplet"/> class.
		/// </summary>
		public LicenseReviewDetailLogApplet()
		{
		}

		/// <summary>
		/// Sets the defaults values.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result rtn = Result.Success;
			try
			{
				rtn = base.SetDefaultValues();
			}
			catch (Exception ex)
				{ OpenErrorBox(ex); }
			
			return rtn;
		}

		/// <summary>
		/// Initialize the Applet with the key values
		/// </summary>
		public override Result InitView(object oKey)
		{
			Result rtn = Result.Success;

			try
			{		
				string sKey = oKey.ToString();
				
				IReviewDetail oReviewDetail = (IReviewDetail) NewComponent(ReviewDetailMoniker);
				IReviewDetailLogCollection oReviewDetailLog = (IReviewDetailLogCollection) NewComponent(ReviewDetailLogCollectionMoniker);

				if (oReviewDetail != null && oReviewDetailLog != null)
				{
					CompList.Add(oReviewDetail, m_REVIEWDETAIL);
					CompList.Add(oReviewDetailLog, m_REVIEWDETAILLOG);
					if (sKey.Length > 0)
					{
						oReviewDetail.ReviewDetailKey = Int32.Parse(sKey);
						oReviewDetailLog.ReviewDetail = Int32.Parse(sKey);
						rtn = oReviewDetail.LoadByKey();
						if (rtn.IsSuccess)
							rtn = oReviewDetailLog.Load();
					}
					base.OpenWindow(PagePath + "/LicenseReviewDetailLog.aspx", 673, 536);
					
				}
			}
			catch (Exception ex)
				{ OpenErrorBox(ex); }
			
			return rtn;
		}
	}
}
