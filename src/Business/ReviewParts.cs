// The business components a review is made of: its type, result, problems, details, attachments and log.
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CDR.BusinessLicense
{
	public interface IReviewType : IComponent
	{
		int ReviewTypeKey { get; set; }
		string Code { get; set; }
		string Description { get; }
		ILicenseType LicenseType { get; }
		IProcessState AddOnProcessState { get; }
		Result ValidateReviewType();
	}

	public interface IReviewTypeCollection : IComponent
	{
		int Count { get; }
	}

	public interface IReviewResult : IComponent
	{
		string Code { get; set; }
		LicenseReviewResultAction ResultAction { get; }
		IResolutionCode AutoResolveProblem { get; }
	}

	public interface IResolutionCode : IComponent
	{
		string Code { get; set; }
	}

	public interface IReviewProblem : IComponent
	{
		int ReviewProblemKey { get; set; }
		IResolutionCode Resolution { get; }
		DateTime ResolutionDate { get; set; }
		IEmployee ResolvedBy { get; }
		string ResolutionVersion { get; set; }
		string Comments { get; set; }
	}

	public interface IReviewProblemCollection : IComponent, IEnumerable
	{
		int Count { get; }
		Result Add(IReviewProblem problem);
		Result ManageBulkUpdateReviewProblems();
	}

	public interface IReviewDetail : IComponent
	{
		int ReviewDetailKey { get; set; }
		IReviewDetailType ReviewDetailType { get; }
		IReview Review { get; }
	}

	public interface IReviewDetailType : IComponent
	{
		int ReviewDetailTypeKey { get; set; }
		IReviewType ReviewType { get; }
	}

	public interface IReviewDetailLogCollection : IComponent
	{
		int ReviewDetail { set; }
	}

	public interface ILog : IComponent
	{
		int LogKey { get; set; }
		IReview Review { get; }
		ILicenseApplication LicenseApplication { get; }
		Result AddLog();
		Result UpdateLog();
	}

	/// <summary>A kind of review a licence type has, in effect between its effective and expiry dates.</summary>
	public class ReviewType : Component, IReviewType
	{
		public ReviewType() : base("ReviewType") { }

		public int ReviewTypeKey { get { return Int("ReviewTypeKey"); } set { Set("ReviewTypeKey", value); } }
		/// <summary>Setting the code looks the review type up by it, within its licence type when that is set.</summary>
		public string Code
		{
			get { return Text("Code"); }
			set
			{
				if (!Find(value)) Set("ReviewTypeKey", null);
				Set("Code", value);
			}
		}
		public string Description => Text("Description");
		public ILicenseType LicenseType => Ref<LicenseType>("LicenseType");
		public IProcessState AddOnProcessState => Ref<ProcessState>("AddOnProcessState");
		public DateTime? EffectiveDate => NullableDate("EffectiveDate");
		public DateTime? ExpireDate => NullableDate("ExpireDate");

		/// <summary>
		/// Loads the review type with this code for this licence type; 4113004 when there is none
		/// or it is not in effect today.
		/// </summary>
		public Result ValidateReviewType()
		{
			DateTime today = ServerApplication.GetDateToday();
			if (LicenseType.LicenseTypeKey <= 1 || !Find(Code) || EffectiveDate > today || ExpireDate < today)
				return new Result(4113004, ResultSeverity.Error, "Review type " + Code + " is not valid for this licence type");
			return Result.Success;
		}

		bool Find(string code)
		{
			var where = new DBOperativeCollection();
			where.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewType.Code", ComparisonOperator.Equal, Converter.CastToString(code).Trim()));
			int licenseTypeKey = LicenseType.LicenseTypeKey;
			if (licenseTypeKey > 1) where.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewType.LicenseType", ComparisonOperator.Equal, licenseTypeKey));
			Load(where);
			return IsLoaded;
		}
	}

	public class ReviewTypeCollection : ComponentCollection<ReviewType>, IReviewTypeCollection { }

	/// <summary>A result code and what recording it leads to.</summary>
	public class ReviewResult : Component, IReviewResult
	{
		public ReviewResult() : base("ReviewResult") { }

		public string Code { get { return Text("Code"); } set { Set("Code", value); } }
		public string Description => Text("Description");
		public LicenseReviewResultAction ResultAction => (LicenseReviewResultAction)Int("ResultAction");
		/// <summary>The resolution given to open problems without asking, when the action resolves them (blank: ask).</summary>
		public IResolutionCode AutoResolveProblem => Ref<ResolutionCode>("AutoResolveProblem");
	}

	/// <summary>A code a review problem is resolved with.</summary>
	public class ResolutionCode : Component, IResolutionCode
	{
		public ResolutionCode() : base("ResolutionCode") { }

		public string Code { get { return Text("Code"); } set { Set("Code", value); } }
	}

	/// <summary>A problem found by a review; open while it has no resolution code.</summary>
	public class ReviewProblem : Component, IReviewProblem
	{
		public ReviewProblem() : base("ReviewProblem") { }

		public int ReviewProblemKey { get { return Int("ReviewProblemKey"); } set { Set("ReviewProblemKey", value); } }
		public IReview Review => Ref<Review>("Review");
		public string Description => Text("Description");
		public IResolutionCode Resolution => Ref<ResolutionCode>("Resolution");
		public DateTime ResolutionDate { get { return Date("ResolutionDate"); } set { Set("ResolutionDate", value); } }
		public IEmployee ResolvedBy => Ref<Employee>("ResolvedBy");
		public string ResolutionVersion { get { return Text("ResolutionVersion"); } set { Set("ResolutionVersion", value); } }
		public string Comments { get { return Text("Comments"); } set { Set("Comments", value); } }
	}

	/// <summary>Review problems: those of a review, or any gathered with Add to be saved together.</summary>
	public class ReviewProblemCollection : ComponentCollection<ReviewProblem>, IReviewProblemCollection
	{
		public ReviewProblemCollection() { }
		public ReviewProblemCollection(Review owner) : base(owner, "Review") { }
		public Result Add(IReviewProblem problem) => base.Add((ReviewProblem)problem);

		/// <summary>Saves every problem of the collection, all or none.</summary>
		public Result ManageBulkUpdateReviewProblems()
		{
			BeginTransaction();
			Result r = Update();
			if (r.HasFailed) RollBackTransaction(); else CommitTransaction();
			return r;
		}
	}

	/// <summary>A detail recorded on a review (a checklist, a count, ...).</summary>
	public class ReviewDetail : Component, IReviewDetail
	{
		public ReviewDetail() : base("ReviewDetail") { }

		public int ReviewDetailKey { get { return Int("ReviewDetailKey"); } set { Set("ReviewDetailKey", value); } }
		public IReviewDetailType ReviewDetailType => Ref<ReviewDetailType>("ReviewDetailType");
		public IReview Review => Ref<Review>("Review");
	}

	/// <summary>A kind of review detail a review type offers.</summary>
	public class ReviewDetailType : Component, IReviewDetailType
	{
		public ReviewDetailType() : base("ReviewDetailType") { }

		public int ReviewDetailTypeKey { get { return Int("ReviewDetailTypeKey"); } set { Set("ReviewDetailTypeKey", value); } }
		public string Description => Text("Description");
		public IReviewType ReviewType => Ref<ReviewType>("ReviewType");
	}

	/// <summary>An entry of a review detail's history.</summary>
	public class ReviewDetailLog : Component
	{
		public ReviewDetailLog() : base("ReviewDetailLog") { }

		public DateTime LogDateTime => Date("LogDateTime");
		public string Description => Text("Description");
	}

	public class ReviewDetailLogCollection : ComponentCollection<ReviewDetailLog>, IReviewDetailLogCollection
	{
		public ReviewDetailLogCollection() : base("ReviewDetail") { }
		/// <summary>The key of the review detail whose history this is.</summary>
		public int ReviewDetail { set { PrimaryKey = value; } }
	}

	/// <summary>A file attached to a review.</summary>
	public class ReviewAttachment : Component
	{
		public ReviewAttachment() : base("ReviewAttachment") { }

		public string FileName => Text("FileName");
		public string Description => Text("Description");
		public override string ToString() => FileName;
	}

	/// <summary>A time entry of a review (travel, on site, ...).</summary>
	public class Log : Component, ILog
	{
		public Log() : base("Log") { }

		public int LogKey { get { return Int("LogKey"); } set { Set("LogKey", value); } }
		public IReview Review => Ref<Review>("Review");
		public ILicenseApplication LicenseApplication => Ref<LicenseApplication>("LicenseApplication");
		public string LogType { get { return Text("LogType"); } set { Set("LogType", value); } }
		public DateTime LogFromDate { get { return Date("LogFromDate"); } set { Set("LogFromDate", value); } }
		public DateTime LogToDate { get { return Date("LogToDate"); } set { Set("LogToDate", value); } }
		public double TotalTime { get { return Number("TotalTime"); } set { Set("TotalTime", value); } }
		public IEmployee StartedBy => Ref<Employee>("StartedBy");
		public IEmployee StoppedBy => Ref<Employee>("StoppedBy");
		public string Comments { get { return Text("Comments"); } set { Set("Comments", value); } }

		public Result AddLog() => DatesInOrder ? Add() : DatesError;
		public Result UpdateLog() => DatesInOrder ? Update() : DatesError;

		/// <summary>A log may not end before it starts.</summary>
		bool DatesInOrder => LogFromDate == DateTime.MinValue || LogToDate == DateTime.MinValue || LogToDate >= LogFromDate;
		Result DatesError => Result.Error("The log ends (" + LogToDate + ") before it starts (" + LogFromDate + ")");
	}
}
