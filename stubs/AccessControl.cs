// Stand-in for the maker's sign-in and access control: the signed-in user is read from the settings
// (web.config "Welririx.User" names the employee) and the access paths granted to that employee
// from the store's AccessGrant table. A granted path covers the paths below it.
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.AccessControl
{
	public interface IAccessUser
	{
		IEmployee Employee { get; }
		DataProvider UsersDefaultProvider { get; }
		DataProvider GetProvider();
		bool HasAccess(params string[] path);
		bool HaveAccRight(string path);
		bool HaveAccRight(string path, string statusPath);
		Result GetAccPath(int accessId, ref string path);
		int GetAccessId(string[] path, out Result result);
		bool HasPurchasedServerLicense(string licenseName);
	}

	/// <summary>A node of the rights tree, by id (the data file's AccessItem table).</summary>
	public class AccessItem : Component
	{
		public AccessItem() : base("AccessItem") { }
		public int AccessId { get { return Int("AccessId"); } set { Set("AccessId", value); } }
		public string Path => Text("Path");
	}

	public class AccessUser : IAccessUser
	{
		static readonly HashSet<string> purchased = new HashSet<string>();
		readonly DataProvider provider = new DataProvider();
		readonly Employee employee = new Employee();

		/// <summary>The signed-in user of this site or test run.</summary>
		public static IAccessUser Current { get; set; }

		public AccessUser(string employeeId)
		{
			employee.EmployeeID = employeeId;
			employee.LoadByKey();
		}

		public IEmployee Employee => employee;
		public DataProvider UsersDefaultProvider => provider;
		public DataProvider GetProvider() => provider;

		/// <summary>No server licence is purchased here; only a test may buy one for its own run.</summary>
		public bool HasPurchasedServerLicense(string licenseName) => purchased.Contains(licenseName);
		public static void PurchaseServerLicenseForTest(string licenseName, bool bought)
		{
			if (bought) purchased.Add(licenseName); else purchased.Remove(licenseName);
		}

		IEnumerable<string> Grants => Store.Current.Table("AccessGrant").Rows
			.Where(r => Store.Same(r["EmployeeID"], employee.EmployeeID)).Select(r => Converter.CastToString(r["Path"]));

		public bool HaveAccRight(string path) => path != null && Grants.Any(g => path == g || path.StartsWith(g + "/"));
		public bool HaveAccRight(string path, string statusPath) => HaveAccRight(path) && HaveAccRight(statusPath);
		public bool HasAccess(params string[] path) => HaveAccRight(string.Join("/", path));

		public Result GetAccPath(int accessId, ref string path)
		{
			var item = new AccessItem { AccessId = accessId };
			Result r = item.LoadByKey();
			if (!r.IsSuccess || r.IsNoDataFound) return Result.Error("No access item " + accessId);
			path = item.Path;
			return Result.Success;
		}

		public int GetAccessId(string[] path, out Result result)
		{
			string joined = string.Join("/", path);
			var row = Store.Current.Table("AccessItem").Find("Path", joined);
			result = row == null ? Result.Error("No access item for " + joined) : Result.Success;
			return row == null ? 0 : Converter.CastToInt(row["AccessId"]);
		}
	}
}
