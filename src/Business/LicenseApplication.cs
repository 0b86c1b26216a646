// The licence application business component and what it refers to: licence type, status, process state, licence details, constraints and endorsements.
using System;
using System.Linq;
using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Property;

namespace Welririx.CDR.BusinessLicense
{
	public interface ILicenseApplication : IComponent
	{
		int LicenseKey { get; set; }
		string LicenseNumber { get; set; }
		ILicenseType LicenseType { get; }
		ILicenseStatus BusinessLicenseStatus { get; }
		IProcessState ProcessState { get; }
		IAddress Address { get; }
		IAsset Asset { get; }
		double LinearFromFeet { get; }
		double LinearToFeet { get; }
		DateTime? GracePeriodExpireDate { get; }
		Children<LicenseDetail, ILicenseDetail> LicenseDetails { get; }
		IReviewCollection Reviews { get; }
		Result AddReview(IReview review);
		Result ProcessNextState();
		Result DeleteLicenseReview(IReview review);
	}

	public interface ILicenseType : IComponent
	{
		int LicenseTypeKey { get; set; }
		string LicenseType { get; }
	}

	public interface ILicenseStatus : IComponent
	{
		string Code { get; }
	}

	public interface IProcessState : IComponent
	{
		int ProcessStateKey { get; }
		bool IsUsedForEndorsement { get; }
	}

	public interface ILicenseDetail : IComponent
	{
		int LicenseDetailKey { get; set; }
		ILicenseDetailType LicenseDetailType { get; }
		ILicenseApplication LicenseApplication { get; }
		Result AddApplicationDetail();
	}

	public interface ILicenseDetailType : IComponent
	{
		int LicenseDetailTypeKey { get; set; }
		string Description { get; }
		AccessItem AccessItem { get; }
	}

	public interface IConstraint : IComponent
	{
		CDRConstraintsEnum Setting { get; }
	}

	public interface IEndorsementBase : IComponent
	{
		ILicenseApplication LicenseApplication { get; }
	}

	public interface IEndorsement : IEndorsementBase { }

	public interface IEndorsementActivity : IComponent
	{
		IEndorsement Endorsement { set; }
		Result AddEndorsementActivity(ILicenseApplication application, IReview review);
	}

	/// <summary>An application for a business licence (the LicenseApplication table, found by its licence number).</summary>
	public class LicenseApplication : Component, ILicenseApplication
	{
		public LicenseApplication() : base("LicenseApplication") { }

		public int LicenseKey { get { return Int("LicenseKey"); } set { Set("LicenseKey", value); } }
		public string LicenseNumber { get { return Text("LicenseNumber"); } set { Set("LicenseNumber", value); } }
		public ILicenseType LicenseType => Ref<LicenseType>("LicenseType");
		public ILicenseStatus BusinessLicenseStatus => Ref<LicenseStatus>("BusinessLicenseStatus");
		public IProcessState ProcessState => Ref<ProcessState>("ProcessState");
		public IAddress Address => Ref<Address>("Address");
		public IAsset Asset => Ref<Asset>("Asset");
		public double LinearFromFeet => Number("LinearFromFeet");
		public double LinearToFeet => Number("LinearToFeet");
		public DateTime? GracePeriodExpireDate => NullableDate("GracePeriodExpireDate");
		public string BusinessName => Text("BusinessName");
		public string DBAName => Text("DBAName");
		public string LicenseCategory => Text("LicenseCategory");
		public string TypeOfBusiness => Text("TypeOfBusiness");
		public string Priority => Text("Priority");
		public string Comments => Text("Comments");

		public Children<LicenseDetail, ILicenseDetail> LicenseDetails => Collection("LicenseDetails", () => new Children<LicenseDetail, ILicenseDetail>(this, "LicenseApplication"));
		public IReviewCollection Reviews => Collection("Reviews", () => new ReviewCollection(this));

		/// <summary>
		/// Adds a review to this application (loaded first by its licence number). The review type
		/// must be one of the application's licence type and in effect today (4113004 otherwise).
		/// The issue date defaults to today, the review is numbered within its type, IsAssigned
		/// follows AssignedTo, and a result given is dated and signed.
		/// </summary>
		public Result AddReview(IReview review)
		{
			Result r = HasValue(LicenseNumber) ? LoadByID() : LoadByKey();
			if (!IsLoaded) return Result.Error("No licence application " + LicenseNumber + " to add the review to");
			var rev = (Review)review;
			rev.ReviewType.LicenseType.LicenseTypeKey = LicenseType.LicenseTypeKey;
			r = rev.ReviewType.ValidateReviewType();
			if (r.HasFailed) return r;
			int typeKey = rev.ReviewType.ReviewTypeKey;
			rev.LicenseApplication.LicenseKey = LicenseKey;
			rev.ReviewTypeNumber = 1 + Reviews.Cast<Review>().Where(x => x.ReviewType.ReviewTypeKey == typeKey).Select(x => x.ReviewTypeNumber).DefaultIfEmpty(0).Max();
			if (rev.IssuedDateTime == DateTime.MinValue) rev.IssuedDateTime = ServerApplication.GetDateToday();
			rev.IsAssigned = HasValue(rev.AssignedTo.EmployeeID);
			if (HasValue(rev.ReviewResult.Code))
			{
				if (rev.ResultDateTime == DateTime.MinValue) rev.ResultDateTime = DateTime.Now;
				if (!HasValue(rev.ResultBy.EmployeeID)) rev.ResultBy.EmployeeID = rev.CurrentEmployee;
			}
			rev.LastModifiedDateTime = DateTime.Now;
			return rev.Add();
		}

		/// <summary>Moves the application on to the state after its process state and saves it; NoDataFound when none follows.</summary>
		public Result ProcessNextState()
		{
			int next = ((ProcessState)ProcessState).NextState.ProcessStateKey;
			if (next <= 1) return Result.NoDataFound;
			Set("ProcessState", next);
			return Update();
		}

		/// <summary>Deletes a review of this application with its details (and their history), problems, attachments and log.</summary>
		public Result DeleteLicenseReview(IReview review)
		{
			var rev = (Review)review;
			if (rev.LicenseApplication.LicenseKey != LicenseKey)
				return Result.Error("Review " + rev.ReviewKey + " is not one of licence " + LicenseNumber);
			BeginTransaction();
			Result r = Result.Success;
			foreach (ReviewDetail d in rev.ReviewDetails) r += Purge(new ReviewDetailLogCollection { ReviewDetail = d.ReviewDetailKey });
			foreach (IComponent c in new IComponent[] { rev.ReviewDetails, rev.ReviewProblems, rev.ReviewAttachments, rev.Logs }) r += Purge(c);
			r += rev.Delete();
			if (r.HasFailed) RollBackTransaction(); else CommitTransaction();
			return r;
		}

		static Result Purge(IComponent children)
		{
			children.Load();
			return children.Delete();
		}
	}

	/// <summary>A kind of business licence.</summary>
	public class LicenseType : Component, ILicenseType
	{
		public LicenseType() : base("LicenseType") { }

		public int LicenseTypeKey { get { return Int("LicenseTypeKey"); } set { Set("LicenseTypeKey", value); } }
		string ILicenseType.LicenseType => Text("LicenseType");
	}

	/// <summary>The status of a licence (active, pending, ...).</summary>
	public class LicenseStatus : Component, ILicenseStatus
	{
		public LicenseStatus() : base("LicenseStatus") { }

		public string Code => Text("Code");
	}

	/// <summary>A stage of the licensing process; NextState is the stage an application moves on to.</summary>
	public class ProcessState : Component, IProcessState
	{
		public ProcessState() : base("ProcessState") { }

		public int ProcessStateKey => Int("ProcessStateKey");
		public string Description => Text("Description");
		public bool IsUsedForEndorsement => Flag("IsUsedForEndorsement");
		public IProcessState NextState => Ref<ProcessState>("NextState");
	}

	/// <summary>A detail of a licence application (seating, serving hours, ...).</summary>
	public class LicenseDetail : Component, ILicenseDetail
	{
		public LicenseDetail() : base("LicenseDetail") { }

		public int LicenseDetailKey { get { return Int("LicenseDetailKey"); } set { Set("LicenseDetailKey", value); } }
		public ILicenseDetailType LicenseDetailType => Ref<LicenseDetailType>("LicenseDetailType");
		public ILicenseApplication LicenseApplication => Ref<LicenseApplication>("LicenseApplication");

		/// <summary>Adds the detail; its type must be one of the application's licence type.</summary>
		public Result AddApplicationDetail()
		{
			if (((LicenseDetailType)LicenseDetailType).LicenseType.LicenseTypeKey != LicenseApplication.LicenseType.LicenseTypeKey)
				return Result.Error("Detail type " + LicenseDetailType.Description + " is not one of this licence's type");
			return Add();
		}
	}

	/// <summary>A kind of licence detail a licence type has, with the access item that guards it.</summary>
	public class LicenseDetailType : Component, ILicenseDetailType
	{
		public LicenseDetailType() : base("LicenseDetailType") { }

		public int LicenseDetailTypeKey { get { return Int("LicenseDetailTypeKey"); } set { Set("LicenseDetailTypeKey", value); } }
		public string Description => Text("Description");
		public ILicenseType LicenseType => Ref<LicenseType>("LicenseType");
		public AccessItem AccessItem => Ref<AccessItem>("AccessItem");
	}

	/// <summary>What a milestone (process state) does to a control of the review viewer.</summary>
	public class Constraint : Component, IConstraint
	{
		public Constraint() : base("Constraint") { }

		public CDRConstraintsEnum Setting => (CDRConstraintsEnum)Int("Setting");
	}

	/// <summary>An endorsement on a licence application.</summary>
	public class Endorsement : Component, IEndorsement
	{
		public Endorsement() : base("Endorsement") { }

		public ILicenseApplication LicenseApplication => Ref<LicenseApplication>("LicenseApplication");
	}

	/// <summary>A review done for an endorsement.</summary>
	public class EndorsementActivity : Component, IEndorsementActivity
	{
		public EndorsementActivity() : base("EndorsementActivity") { }

		public IEndorsement Endorsement { set { Set("Endorsement", value?.PrimaryKey); } }

		/// <summary>Adds the review to the application and records it as an activity of the endorsement, all or none.</summary>
		public Result AddEndorsementActivity(ILicenseApplication application, IReview review)
		{
			BeginTransaction();
			Result r = application.AddReview(review);
			if (r.IsSuccess)
			{
				Set("Review", review.ReviewKey);
				Set("ActivityDateTime", DateTime.Now);
				r += Add();
			}
			if (r.HasFailed) RollBackTransaction(); else CommitTransaction();
			return r;
		}
	}
}
