// Stand-in for the maker's platform (Welririx.Core): results, conversions, the component factory,
// the date service and the local strings. Only what the License Review module calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core
{
	public enum ResultSeverity { Success, Information, Warning, Error, Critical }

	/// <summary>Outcome of an operation; immutable, so the shared Success may be summed freely.</summary>
	public class Result
	{
		public const long NoDataFoundCode = 100;
		public static readonly Result Success = new Result(0, ResultSeverity.Success, "");
		public static readonly Result NoDataFound = new Result(NoDataFoundCode, ResultSeverity.Warning, "No data found");

		public Result(long code, ResultSeverity severity, string description) : this(null, code, severity, description, null) { }
		public Result(long code, ResultSeverity severity, string description, Exception inner) : this(null, code, severity, description, inner) { }
		public Result(object source, long code, ResultSeverity severity, string description) : this(source, code, severity, description, null) { }
		Result(object source, long code, ResultSeverity severity, string description, Exception inner)
		{
			Source = source; Code = code; Severity = severity; Description = description ?? ""; Inner = inner;
		}

		public object Source { get; }
		public long Code { get; }
		public ResultSeverity Severity { get; }
		public string Description { get; }
		public Exception Inner { get; }
		public bool IsSuccess => Severity < ResultSeverity.Error;
		public bool HasFailed => !IsSuccess;
		public bool IsNoDataFound => IsSuccess && Code == NoDataFoundCode;

		/// <summary>The first failure wins; between successes the later outcome stands.</summary>
		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b ?? Success;
			if (b == null || a.HasFailed) return a;
			return b;
		}

		public static Result Error(string description) => new Result(-1, ResultSeverity.Error, description);
		public override string ToString() => Code + " " + Severity + ": " + Description;
	}

	public static class NullDefault
	{
		public static readonly string StringDefault = "";
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}

	public static class Converter
	{
		public static string CastToString(object o) => o == null || o is DBNull ? "" : o.ToString();

		public static int CastToInt(object o)
		{
			if (o == null || o is DBNull) return 0;
			if (o is int i) return i;
			int r;
			return int.TryParse(o.ToString().Trim(), out r) ? r : Convert.ToInt32(o);
		}
	}

	/// <summary>Local strings read from a plain key=value file; a missing key gives the caller's default.</summary>
	public class LocalStrings
	{
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public LocalStrings(string path)
		{
			if (path != null && File.Exists(path))
				foreach (var line in File.ReadAllLines(path))
				{
					int eq = line.IndexOf('=');
					if (eq > 0 && !line.StartsWith("#")) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
		}

		public bool TryGet(string key, out string text) => texts.TryGetValue(key ?? "", out text);

		public Result LoadLocalString(out string value, Welririx.UI.Web.ChildVisualApplet owner, string id)
		{
			return TryGet(id, out value) ? Result.Success : NotFound(id, out value);
		}

		public Result LoadLocalString(ref string value, object owner, string id)
		{
			string text;
			if (TryGet(id, out text)) { value = text; return Result.Success; }
			return NotFound(id, out value);
		}

		static Result NotFound(string id, out string value) { value = id; return Result.NoDataFound; }
	}

	/// <summary>The application object: component factory, today's date, strings and the schema loader.</summary>
	public static class ServerApplication
	{
		static LocalStrings strings;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		/// <summary>Where App_Data lives; the site sets it from its root, tests from their data folder.</summary>
		public static string DataDirectory { get; set; }

		public static LocalStrings Strings
		{
			get { return strings ?? (strings = new LocalStrings(DataDirectory == null ? null : Path.Combine(DataDirectory, "Strings.txt"))); }
			set { strings = value; }
		}

		/// <summary>Today, from the setting "Today" when one is given, else the clock.</summary>
		public static DateTime? Today { get; set; }
		public static DateTime GetDateToday() => (Today ?? DateTime.Now).Date;

		public static SchemaLoader GetSchemaLoader(DataProvider provider) => new SchemaLoader(provider);

		public static object NewComponent(string moniker, object parent, IAccessUser user)
		{
			Type t = FindType(moniker);
			if (t == null || t.IsAbstract) return null;
			object o = Activator.CreateInstance(t);
			if (o is Business.Component c) c.UserInfo = user;
			return o;
		}

		public static T NewComponent<T>(IAccessUser user) => (T)NewComponent(Implementation(typeof(T))?.FullName, null, user);

		/// <summary>The concrete, creatable class for an interface (or the class itself).</summary>
		public static Type Implementation(Type contract)
		{
			if (!contract.IsInterface && !contract.IsAbstract) return contract;
			return AllTypes().FirstOrDefault(t => !t.IsAbstract && !t.IsInterface && contract.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
		}

		/// <summary>A class of the platform or a loaded module by its full name (its moniker).</summary>
		public static Type FindType(string fullName)
		{
			if (string.IsNullOrEmpty(fullName)) return null;
			lock (types)
			{
				Type t;
				if (!types.TryGetValue(fullName, out t))
				{
					t = AllTypes().FirstOrDefault(x => x.FullName == fullName);
					if (t != null) types[fullName] = t;
				}
				return t;
			}
		}

		static bool modulesLoaded;
		static IEnumerable<Type> AllTypes()
		{
			if (!modulesLoaded)
			{
				modulesLoaded = true;
				var dirs = new[] { AppDomain.CurrentDomain.BaseDirectory, AppDomain.CurrentDomain.RelativeSearchPath };
				foreach (var dir in dirs.Where(d => d != null && Directory.Exists(d)))
					foreach (var file in Directory.GetFiles(dir, "Welririx*.dll"))
						try { Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch (Exception) { }
			}
			return AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => a.GetName().Name.StartsWith("Welririx"))
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } });
		}
	}
}

// Namespaces the module's files import although they use nothing visible from them.
namespace Welririx.Core.Products { public static class NamespaceMarker { } }
namespace Welririx.Core.Server { public static class NamespaceMarker { } }
namespace Welririx.Core.SImpl { public static class NamespaceMarker { } }
namespace Welririx.Core.Exceptions { public static class NamespaceMarker { } }
namespace Welririx.Core.Authenticate { public static class NamespaceMarker { } }
namespace Welririx.Core.BusObj { public static class NamespaceMarker { } }
namespace Welririx.Core.Concrete { public static class NamespaceMarker { } }
namespace Welririx.Core.Environment { public static class NamespaceMarker { } }
namespace Welririx.ExceptionHandling { public static class NamespaceMarker { } }
namespace Welririx.ExceptionHandling.AppletMessages { public static class NamespaceMarker { } }
namespace Welririx.UI.ServerControls { public static class NamespaceMarker { } }
namespace Welririx.CDR.DataElements { public static class NamespaceMarker { } }
namespace Welririx.CDR.WebUI { public static class NamespaceMarker { } }
namespace Welririx.CDR.CodeEnforcement { public static class NamespaceMarker { } }
namespace Welririx.StagingData { public static class NamespaceMarker { } }
namespace Welririx.AssetManagement.Roadway { public static class NamespaceMarker { } }
