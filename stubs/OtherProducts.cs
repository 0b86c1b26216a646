// Stand-ins for the pieces of the maker's other products that the module calls: the CDR template
// setup and filter codes, employees and departments, addresses and assets.
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CDR
{
	public enum CDRProductFamily { Review = 1, BusinessLicense = 2 }
	public enum CDRFilterCodeGroupType { ReviewResult = 1 }

	public static class Constants
	{
		public const string ProductFamilyCode = "CDR";
	}

	public static class CDRUtils
	{
		/// <summary>True when the code belongs to the filter-code group of the given owner (here a review type).</summary>
		public static bool ValidateFilterCode(CDRProductFamily family, CDRFilterCodeGroupType group, int ownerKey, string code, Welririx.Core.AccessControl.IAccessUser user)
		{
			code = (code ?? "").Trim();
			return Store.Current.Table("FilterCode").Rows.Any(r =>
				Converter.CastToInt(r["ProductFamily"]) == (int)family && Converter.CastToInt(r["GroupType"]) == (int)group &&
				Converter.CastToInt(r["OwnerKey"]) == ownerKey && Converter.CastToString(r["Code"]).Trim() == code);
		}
	}

	public interface ITemplateSetup : IComponent
	{
		CDRProductFamily CDRProductFamily { get; set; }
		bool ShowAsset { get; }
	}

	/// <summary>Per product family options of the CDR template (the data file's TemplateSetup table).</summary>
	public class TemplateSetup : Component, ITemplateSetup
	{
		public TemplateSetup() : base("TemplateSetup") { }
		public CDRProductFamily CDRProductFamily { get { return (CDRProductFamily)Int("ProductFamily"); } set { Set("ProductFamily", value); } }
		public bool ShowAsset => Flag("ShowAsset");
	}

	/// <summary>The asset panel of a search form.</summary>
	public class AssetControl : System.Web.UI.WebControls.Panel { }
}

namespace Welririx.Resources
{
	public interface IEmployee : IComponent
	{
		string EmployeeID { get; set; }
	}

	public class Employee : Component, IEmployee
	{
		public Employee() : base("Employee") { }
		public string EmployeeID { get { return Text("EmployeeID"); } set { Set("EmployeeID", value); } }
		public string Name => Text("Name");
	}

	public interface IDepartment : IComponent
	{
		string DepartmentCode { get; set; }
	}

	public class Department : Component, IDepartment
	{
		public Department() : base("Department") { }
		public string DepartmentCode { get { return Text("DepartmentCode"); } set { Set("DepartmentCode", value); } }
		public string Description => Text("Description");
	}
}

namespace Welririx.Property
{
	public interface IAddress : IComponent
	{
		int AddressKey { get; set; }
		Result GetSearchParams(string dbGroup, string commonId, DBOperativeCollection columns, object orderBy, object where, bool compact, bool distinct);
		Result AddTablesToSchema(SchemaLoader loader, string dbGroup, string commonId, ref CDBSchema schema);
	}

	public class Address : Component, IAddress
	{
		public Address() : base("Address") { }
		public int AddressKey { get { return Int("AddressKey"); } set { Set("AddressKey", value); } }
		public string Street => Text("Street");

		/// <summary>Adds the address columns found under a common id to a select.</summary>
		public Result GetSearchParams(string dbGroup, string commonId, DBOperativeCollection columns, object orderBy, object where, bool compact, bool distinct)
		{
			columns.Add(new IDOperativeByCommonID(dbGroup, commonId));
			columns.Add(new IDOperativeByCommonID(dbGroup, commonId + ".Street"));
			columns.Add(new IDOperativeByCommonID(dbGroup, commonId + ".City"));
			return Result.Success;
		}

		public Result AddTablesToSchema(SchemaLoader loader, string dbGroup, string commonId, ref CDBSchema schema)
		{
			return loader.AddToSchemaByCommonID(dbGroup, commonId, ref schema);
		}
	}
}

namespace Welririx.AssetManagement
{
	public interface IAsset : IComponent
	{
		int AssetKey { get; set; }
	}

	public class Asset : Component, IAsset
	{
		public Asset() : base("Asset") { }
		public int AssetKey { get { return Int("AssetKey"); } set { Set("AssetKey", value); } }
	}
}
