// The review business component: a review of a licence application, its child collections and the rules for recording a result.
using System;
using System.Collections;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR.BusinessLicense
{
	public interface IReviewBase : IComponent
	{
		int ReviewKey { get; set; }
	}

	public interface IReview : IReviewBase
	{
		ILicenseApplication LicenseApplication { get; }
		IReviewType ReviewType { get; }
		IReviewResult ReviewResult { get; set; }
		IEmployee ResultBy { get; set; }
		IEmployee AssignedTo { get; set; }
		IEmployee ScheduledBy { get; }
		IDepartment Department { get; set; }
		DateTime ResultDateTime { get; set; }
		DateTime StartDateTime { get; set; }
		DateTime CompletedDateTime { get; set; }
		DateTime IssuedDateTime { get; set; }
		DateTime DueDate { get; set; }
		DateTime ScheduledDateTime { get; set; }
		DateTime LastModifiedDateTime { get; set; }
		double ActualTime { get; set; }
		string Comments { get; set; }
		bool IsAssigned { get; set; }
		Children<ReviewDetail, IReviewDetail> ReviewDetails { get; }
		IReviewProblemCollection ReviewProblems { get; }
		ComponentCollection<ReviewAttachment> ReviewAttachments { get; }
		LogCollection Logs { get; }
		Result RecordReviewResult();
		Result RecordReviewResult(IReview reReview, IReviewProblem resolveInfo);
		Result RecordReviewResult(IReview source, IReviewProblem resolveInfo, IReview reReview, bool resolveProblems, bool scheduleReReview);
		Result AssignReview(IEmployee employee);
		Result AssignDepartment(IDepartment department);
		int GetOpenProblemCount();
	}

	public interface IReviewCollection : IComponent, IEnumerable
	{
		Result Add(IReview review);
	}

	/// <summary>A review of a licence application (the Review table). A blank result code means no result yet.</summary>
	public class Review : Component, IReview
	{
		public Review() : base("Review") { }

		public int ReviewKey { get { return Int("ReviewKey"); } set { Set("ReviewKey", value); } }
		/// <summary>The review's number among the reviews of its type on its application.</summary>
		public int ReviewTypeNumber { get { return Int("ReviewTypeNumber"); } set { Set("ReviewTypeNumber", value); } }
		public ILicenseApplication LicenseApplication => Ref<LicenseApplication>("LicenseApplication");
		public IReviewType ReviewType => Ref<ReviewType>("ReviewType");
		public IReviewResult ReviewResult { get { return Ref<ReviewResult>("ReviewResult"); } set { Set("ReviewResult", value?.Code); } }
		public IEmployee ResultBy { get { return Ref<Employee>("ResultBy"); } set { Set("ResultBy", value?.EmployeeID); } }
		public IEmployee AssignedTo { get { return Ref<Employee>("AssignedTo"); } set { Set("AssignedTo", value?.EmployeeID); } }
		public IEmployee ScheduledBy => Ref<Employee>("ScheduledBy");
		public IDepartment Department { get { return Ref<Department>("Department"); } set { Set("Department", value?.DepartmentCode); } }
		public DateTime ResultDateTime { get { return Date("ResultDateTime"); } set { Set("ResultDateTime", value); } }
		public DateTime StartDateTime { get { return Date("StartDateTime"); } set { Set("StartDateTime", value); } }
		public DateTime CompletedDateTime { get { return Date("CompletedDateTime"); } set { Set("CompletedDateTime", value); } }
		public DateTime IssuedDateTime { get { return Date("IssuedDateTime"); } set { Set("IssuedDateTime", value); } }
		public DateTime DueDate { get { return Date("DueDate"); } set { Set("DueDate", value); } }
		public DateTime ScheduledDateTime { get { return Date("ScheduledDateTime"); } set { Set("ScheduledDateTime", value); } }
		public DateTime LastModifiedDateTime { get { return Date("LastModifiedDateTime"); } set { Set("LastModifiedDateTime", value); } }
		public double ActualTime { get { return Number("ActualTime"); } set { Set("ActualTime", value); } }
		public string Comments { get { return Text("Comments"); } set { Set("Comments", value); } }
		public bool IsAssigned { get { return Flag("IsAssigned"); } set { Set("IsAssigned", value); } }

		public Children<ReviewDetail, IReviewDetail> ReviewDetails => Collection("ReviewDetails", () => new Children<ReviewDetail, IReviewDetail>(this, "Review"));
		public IReviewProblemCollection ReviewProblems => Collection("ReviewProblems", () => new ReviewProblemCollection(this));
		public ComponentCollection<ReviewAttachment> ReviewAttachments => Collection("ReviewAttachments", () => new ComponentCollection<ReviewAttachment>(this, "Review"));
		public LogCollection Logs => Collection("Logs", () => new LogCollection(this));

		/// <summary>The signed-in employee, who signs what this review records when nobody else is named.</summary>
		internal string CurrentEmployee => UserInfo?.Employee?.EmployeeID ?? "";

		/// <summary>Saves the result entered: the result is dated now unless a date was given.</summary>
		public Result RecordReviewResult()
		{
			if (!HasValue(ReviewResult.Code)) return Result.Error("No result given for review " + ReviewKey);
			if (ResultDateTime == DateTime.MinValue) ResultDateTime = DateTime.Now;
			LastModifiedDateTime = DateTime.Now;
			return Update();
		}

		/// <summary>
		/// Records the result; a re-review result schedules reReview, a result that resolves
		/// problems resolves the open ones as resolveInfo gives.
		/// </summary>
		public Result RecordReviewResult(IReview reReview, IReviewProblem resolveInfo)
		{
			var action = ReviewResult.ResultAction;
			return RecordReviewResult(null, resolveInfo, reReview, action == LicenseReviewResultAction.ResolveProblems,
				action == LicenseReviewResultAction.ReReview);
		}

		/// <summary>
		/// Records on this review the result entered on another one (a group's shared result), then
		/// schedules reReview and resolves the open problems with resolveInfo when asked. A result
		/// that resolves problems and has an auto-resolve code resolves them with that code.
		/// </summary>
		public Result RecordReviewResult(IReview source, IReviewProblem resolveInfo, IReview reReview, bool resolveProblems, bool scheduleReReview)
		{
			if (source != null && source != this)
			{
				ReviewResult = source.ReviewResult;
				ResultDateTime = Given(source.ResultDateTime, ResultDateTime);
				StartDateTime = Given(source.StartDateTime, StartDateTime);
				CompletedDateTime = Given(source.CompletedDateTime, CompletedDateTime);
				if (source.ActualTime > 0) ActualTime = source.ActualTime;
				if (HasValue(source.ResultBy.EmployeeID)) ResultBy = source.ResultBy;
				if (HasValue(source.Comments)) Comments = source.Comments;
			}
			Result r = RecordReviewResult();
			if (r.IsSuccess && scheduleReReview && reReview != null) r += ScheduleReReview(reReview);
			string code = resolveProblems && resolveInfo != null ? resolveInfo.Resolution.Code
				: ReviewResult.ResultAction == LicenseReviewResultAction.ResolveProblems ? ReviewResult.AutoResolveProblem.Code : "";
			if (r.IsSuccess && HasValue(code)) r += ResolveOpenProblems(code, resolveInfo);
			return r;
		}

		static DateTime Given(DateTime value, DateTime old) => value == DateTime.MinValue ? old : value;

		/// <summary>Adds the next review of this type for the same application, dated, assigned and described as reReview gives.</summary>
		Result ScheduleReReview(IReview reReview)
		{
			var next = new Review { UserInfo = UserInfo };
			next.ReviewType.ReviewTypeKey = ReviewType.ReviewTypeKey;
			next.IssuedDateTime = reReview.IssuedDateTime;
			next.DueDate = reReview.DueDate;
			next.ScheduledDateTime = DateTime.Now;
			next.ScheduledBy.EmployeeID = Given(ResultBy.EmployeeID);
			next.AssignedTo = reReview.AssignedTo;
			next.Department = reReview.Department;
			next.Comments = reReview.Comments;
			return LicenseApplication.AddReview(next);
		}

		/// <summary>Resolves each problem with no resolution code: dated, signed and commented as info gives.</summary>
		Result ResolveOpenProblems(string code, IReviewProblem info)
		{
			Result r = Result.Success;
			foreach (ReviewProblem p in ReviewProblems)
			{
				if (HasValue(p.Resolution.Code)) continue;
				p.Resolution.Code = code;
				p.ResolutionDate = info != null && info.ResolutionDate != DateTime.MinValue ? info.ResolutionDate : DateTime.Now;
				p.ResolvedBy.EmployeeID = Given(info != null && HasValue(info.ResolvedBy.EmployeeID) ? info.ResolvedBy.EmployeeID : ResultBy.EmployeeID);
				if (info != null && HasValue(info.ResolutionVersion)) p.ResolutionVersion = info.ResolutionVersion;
				if (info != null && HasValue(info.Comments)) p.Comments = HasValue(p.Comments) ? p.Comments + "<br><br>" + info.Comments : info.Comments;
				r += p.Update();
			}
			return r;
		}

		string Given(string employeeId) => HasValue(employeeId) ? employeeId : CurrentEmployee;

		/// <summary>Assigns the review to an employee (none when the employee has no id) and saves it.</summary>
		public Result AssignReview(IEmployee employee)
		{
			AssignedTo = employee;
			IsAssigned = HasValue(AssignedTo.EmployeeID);
			LastModifiedDateTime = DateTime.Now;
			return Update();
		}

		public Result AssignDepartment(IDepartment department)
		{
			Department = department;
			LastModifiedDateTime = DateTime.Now;
			return Update();
		}

		/// <summary>The problems of this review with no resolution code.</summary>
		public int GetOpenProblemCount() => ReviewProblems.Cast<IReviewProblem>().Count(p => !HasValue(p.Resolution.Code));
	}

	/// <summary>Reviews: those of a licence application, or any gathered with Add.</summary>
	public class ReviewCollection : ComponentCollection<Review>, IReviewCollection
	{
		public ReviewCollection() { }
		public ReviewCollection(Component owner) : base(owner, "LicenseApplication") { }
		public Result Add(IReview review) => base.Add((Review)review);
	}

	/// <summary>Child components of an owner, with an Add that takes their interface.</summary>
	public class Children<T, TI> : ComponentCollection<T> where T : Component, TI, new()
	{
		public Children(Component owner, string ownerColumn) : base(owner, ownerColumn) { }
		public Result Add(TI item) => base.Add((T)item);
	}

	/// <summary>The log entries of a review.</summary>
	public class LogCollection : ComponentCollection<Log>
	{
		public LogCollection(Review owner) : base(owner, "Review") { }
		/// <summary>Names the review whose log entries these are.</summary>
		public int Review { set { PrimaryKey = value; } }
	}
}
