// The License Review module's enums and access-path constants.
namespace Welririx.CDR.BusinessLicense
{
	/// <summary>What recording a result code leads to (the ReviewResult table's ResultAction column).</summary>
	public enum LicenseReviewResultAction
	{
		None = 0,
		/// <summary>A re-review is scheduled.</summary>
		ReReview = 1,
		RescheduleReview = ReReview,
		eResAction_POSTPONE = ReReview,
		/// <summary>The review's open problems are resolved (ResultActionID = 2).</summary>
		ResolveProblems = 2,
		eResAction_RESOLVED = ResolveProblems
	}

	/// <summary>What a milestone constraint does to a control.</summary>
	public enum CDRConstraintsEnum { Hide = 1, Disable = 2, Enable = 3 }

	/// <summary>The controls of the review viewer a milestone constraint may apply to.</summary>
	public enum CDRConstraintControlEnum
	{
		Site = 1, LicenseReviewProgress, LicenseReviewLICENSECATEGORY, LicenseReviewTYPEOFBUSINESS,
		LicenseReviewBUSINESSNAME, LicenseReviewDBANAME, LicenseReviewCOMMENTS
	}

	/// <summary>Segments of the access path for viewing the reviews assigned to an employee.</summary>
	public static class ConstantsLine
	{
		public const string EMPLOYEEMODULE = "Employee";
		public const string VIEWREVIEWS = "View Reviews";
		public const string LABELVIEWASSIGNED = "View Assigned";
		public const string ACTIONVIEW = "View";
	}
}
