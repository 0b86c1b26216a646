// Stand-in for the maker's database: an in-memory store loaded from the data file (App_Data/data.xml).
// Tables have columns, a key, and columns that refer to another table; common ids such as
// "Review.LicenseApplication.LicenseType.LicenseType" are resolved by following those references.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welririx.Core;

namespace Welririx.Core.Data
{
	public class ColumnDef
	{
		public string Name, Type = "string", Ref, On, Db;
		public object Parse(string text)
		{
			if (text == null) return null;
			switch (Type)
			{
				case "int": return text.Trim().Length == 0 ? null : (object)int.Parse(text, CultureInfo.InvariantCulture);
				case "decimal": return text.Trim().Length == 0 ? null : (object)double.Parse(text, CultureInfo.InvariantCulture);
				case "date": return Store.ParseDate(text);
				default: return text;
			}
		}
		/// <summary>Brings a value from a component, a control or a query to this column's type.</summary>
		public object Coerce(object v)
		{
			if (v == null || v is DBNull) return null;
			if (Type == "date" && v is DateTime d) return d == DateTime.MinValue ? null : (object)d;
			if (Type == "int" && v is Enum) return Convert.ToInt32(v);
			if (Type == "string") return v is bool b ? (b ? "Y" : "N") : v.ToString();
			if (v is string s) { try { return Parse(s); } catch (FormatException) { return s; } }
			if (Type == "int") return Convert.ToInt32(v, CultureInfo.InvariantCulture);
			if (Type == "decimal") return Convert.ToDouble(v, CultureInfo.InvariantCulture);
			return v;
		}
	}

	public class TableDef
	{
		public string Name, Key, Id;
		public readonly List<ColumnDef> Columns = new List<ColumnDef>();
		public List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
		public ColumnDef Column(string name) => Columns.FirstOrDefault(c => c.Name == name);
		public ColumnDef KeyColumn => Column(Key);
		public Dictionary<string, object> Find(string column, object value)
		{
			var col = Column(column);
			object v = col == null ? value : col.Coerce(value);
			return Rows.FirstOrDefault(r => Store.Same(r.TryGetValue(column, out var x) ? x : null, v));
		}
	}

	public class Store
	{
		static Store current;
		readonly Dictionary<string, TableDef> tables = new Dictionary<string, TableDef>();
		Dictionary<string, List<Dictionary<string, object>>> snapshot;

		/// <summary>The store of this site or test run, loaded from DataDirectory/data.xml on first use.</summary>
		public static Store Current
		{
			get { return current ?? (current = Load(Path.Combine(ServerApplication.DataDirectory ?? ".", "data.xml"))); }
			set { current = value; }
		}

		public static Store Load(string path)
		{
			var store = new Store();
			foreach (var t in XDocument.Load(path).Root.Elements("table"))
			{
				var def = new TableDef { Name = (string)t.Attribute("name"), Key = (string)t.Attribute("key") };
				def.Id = (string)t.Attribute("id") ?? def.Key;
				foreach (var c in t.Elements("column"))
					def.Columns.Add(new ColumnDef
					{
						Name = (string)c.Attribute("name"), Type = (string)c.Attribute("type") ?? "string",
						Ref = (string)c.Attribute("ref"), On = (string)c.Attribute("on"), Db = (string)c.Attribute("db")
					});
				foreach (var r in t.Elements("row"))
					def.Rows.Add(def.Columns.ToDictionary(c => c.Name, c => c.Parse((string)r.Attribute(c.Name))));
				store.tables[def.Name] = def;
			}
			return store;
		}

		public TableDef Table(string name) => name != null && tables.TryGetValue(name, out var t) ? t : null;

		/// <summary>The column a reference points at: its "on" column, else the key of the table it names.</summary>
		public string RefTarget(ColumnDef c) => c.On ?? Table(c.Ref)?.Key;

		public static DateTime? ParseDate(string text)
		{
			text = text.Trim();
			if (text.Length == 0) return null;
			if (text.StartsWith("today"))
				return ServerApplication.GetDateToday().AddDays(text.Length > 5 ? int.Parse(text.Substring(5), CultureInfo.InvariantCulture) : 0);
			return DateTime.Parse(text, CultureInfo.InvariantCulture);
		}

		public static bool Same(object a, object b)
		{
			if (a == null || a is DBNull) return b == null || b is DBNull;
			if (b == null || b is DBNull) return false;
			return Compare(a, b) == 0;
		}

		public static int Compare(object a, object b)
		{
			if (a is string || b is string) return string.CompareOrdinal(a.ToString(), b.ToString());
			if (a is DateTime || b is DateTime) return Convert.ToDateTime(a).CompareTo(Convert.ToDateTime(b));
			return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
		}

		/// <summary>Splits a common id into its root table and the path below it; null when the root is no table.</summary>
		public TableDef Root(string commonId, out string[] path)
		{
			var parts = commonId.Split('.');
			path = parts.Skip(1).ToArray();
			return Table(parts[0]);
		}

		/// <summary>The value a path below a row names, following references; null when the chain breaks.</summary>
		public object Resolve(TableDef table, Dictionary<string, object> row, string[] path)
		{
			for (int i = 0; i < path.Length; i++)
			{
				if (row == null) return null;
				var col = table.Column(path[i]);
				if (col == null) throw new ArgumentException("No column " + path[i] + " in table " + table.Name);
				object v = row[col.Name];
				if (i == path.Length - 1) return v;
				if (col.Ref == null) throw new ArgumentException(path[i] + " in table " + table.Name + " refers to no table");
				table = Table(col.Ref);
				if (path[i + 1] == RefTarget(col) && i + 1 == path.Length - 1) return v;
				row = v == null ? null : table.Find(RefTarget(col), v);
			}
			return row;
		}

		/// <summary>The definition of the last column a path names (for its type and physical name).</summary>
		public ColumnDef ColumnOf(string commonId)
		{
			string[] path;
			var table = Root(commonId, out path);
			ColumnDef col = null;
			foreach (var seg in path)
			{
				if (table == null) return null;
				col = table.Column(seg);
				if (col == null) return null;
				table = col.Ref != null ? Table(col.Ref) : null;
			}
			return col;
		}

		public void BeginTransaction()
		{
			snapshot = tables.ToDictionary(t => t.Key, t => t.Value.Rows.Select(r => new Dictionary<string, object>(r)).ToList());
		}
		public void CommitTransaction() { snapshot = null; }
		public void RollBackTransaction()
		{
			if (snapshot == null) return;
			foreach (var t in snapshot) tables[t.Key].Rows = t.Value;
			snapshot = null;
		}
	}
}
