using System.Linq;
using Welririx.CDR.BusinessLicense;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Xunit;

namespace LicenseReview.Tests
{
	public class SearchTests
	{
		static GridState ResultGrid(SearchLicenseReviewsApplet s)
		{
			var gs = new GridState("vsearch_gTradeReviews", "Review.ReviewKey", "Review.ReviewResult.Code");
			s.VContext.ControlValues[gs.ID] = gs;
			s.VContext.ControlValues[SearchApplet.EditBoxGridName] = gs.ID;
			return gs;
		}

		[Fact]
		public void SearchFindsUnassignedReviewsWithNoResult()
		{
			var p = new Platform();
			var s = p.Start<SearchLicenseReviewsApplet>();
			var gs = ResultGrid(s);
			p.Post(s, "vsearch_cbUnassignedOnly", true);
			p.Post(s, "vsearch_cbNoResultRecorded", true);
			Assert.True(p.Rule(s, "PerformSearch").IsSuccess);
			Assert.Equal(new object[] { 705, 707 }, gs.Rows.Select(r => r.Key));
		}
	}
}
