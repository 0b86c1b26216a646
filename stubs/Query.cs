// Stand-in for the maker's query layer: where operators on common ids, nested groups, the schema
// loader, the data source and the SQL builder, all run over the in-memory store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Welririx.Core;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator
	{
		None, Equal, Equals = Equal, EqualTo = Equal, eq = Equal, NotEqual, Like, IsNull, IS = IsNull, NotIn,
		LessThan, LessThanEquals, GreaterThan, GreaterThanEquals
	}

	public enum Concatinator { None, And, AND = And, and = And, Or, OR = Or, or = Or }

	public enum DataType { String, Integer, Decimal, Date }

	/// <summary>A select column or a where condition.</summary>
	public abstract class DBOperative
	{
		public virtual object Value => null;
		/// <summary>How this condition joins the ones before it.</summary>
		public Concatinator Join = Concatinator.And;
		public abstract bool Matches(Store store, TableDef root, Dictionary<string, object> row);
		public abstract IEnumerable<string> Paths { get; }
	}

	public class IDOperativeByCommonID : DBOperative
	{
		object value;
		public IDOperativeByCommonID(string dbGroup, string qualifiedCommonID) : this(dbGroup, qualifiedCommonID, ComparisonOperator.None, null) { }
		public IDOperativeByCommonID(string dbGroup, string qualifiedCommonID, ComparisonOperator op) : this(dbGroup, qualifiedCommonID, op, null) { }
		public IDOperativeByCommonID(string dbGroup, string qualifiedCommonID, ComparisonOperator op, object value)
		{
			DBGroup = dbGroup; QualifiedCommonID = qualifiedCommonID; Operator = op; this.value = value;
		}

		public string DBGroup { get; set; }
		public string QualifiedCommonID { get; set; }
		public ComparisonOperator Operator { get; set; }
		public override object Value => value;
		public override IEnumerable<string> Paths { get { yield return QualifiedCommonID; } }

		public override bool Matches(Store store, TableDef root, Dictionary<string, object> row)
		{
			string[] path;
			var table = store.Root(QualifiedCommonID, out path);
			if (table != root) throw new ArgumentException(QualifiedCommonID + " is not a column of " + root.Name);
			object have = store.Resolve(table, row, path);
			var col = store.ColumnOf(QualifiedCommonID);
			// The text "null" stands for the database null, as in "IS null".
			object want = value is string s && s == "null" ? null : Operator == ComparisonOperator.NotIn ? value : col?.Coerce(value) ?? value;
			switch (Operator)
			{
				case ComparisonOperator.None: return true;
				case ComparisonOperator.Equal: return Store.Same(have, want);
				case ComparisonOperator.NotEqual: return !Store.Same(have, want);
				case ComparisonOperator.IsNull: return have == null;
				case ComparisonOperator.NotIn: return have == null || !((IEnumerable)value).Cast<object>().Any(v => Store.Same(have, col?.Coerce(v) ?? v));
				case ComparisonOperator.Like: return have != null && Like(have.ToString(), Converter.CastToString(value));
			}
			if (have == null || want == null) return false;
			int c = Store.Compare(have, want);
			switch (Operator)
			{
				case ComparisonOperator.LessThan: return c < 0;
				case ComparisonOperator.LessThanEquals: return c <= 0;
				case ComparisonOperator.GreaterThan: return c > 0;
				default: return c >= 0;
			}
		}

		/// <summary>SQL LIKE with % and _, case-insensitive; a pattern without wildcards matches as a prefix.</summary>
		public static bool Like(string text, string pattern)
		{
			if (pattern.IndexOfAny(new[] { '%', '_' }) < 0) pattern += "%";
			var rx = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
			return System.Text.RegularExpressions.Regex.IsMatch(text, rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
		}
	}

	/// <summary>A group of conditions joined by the inner concatinator, joined to the conditions before it by the outer one.</summary>
	public class IDOpNestCollection : DBOperative
	{
		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator inner, Concatinator outer)
		{
			Operatives = operatives; Inner = inner; Join = outer;
		}
		public DBOperativeCollection Operatives { get; }
		public Concatinator Inner { get; }
		public override IEnumerable<string> Paths => Operatives.SelectMany(o => o.Paths);

		public override bool Matches(Store store, TableDef root, Dictionary<string, object> row) =>
			Operatives.Count == 0 || (Inner == Concatinator.Or ? Operatives.Any(o => o.Matches(store, root, row)) : Operatives.All(o => o.Matches(store, root, row)));
	}

	public class DBOperativeCollection : List<DBOperative>
	{
		/// <summary>A condition written as a lambda over a business interface, e.g. x => x.LicenseApplication.GracePeriodExpireDate == null.</summary>
		public void Add<T>(Expression<Func<T, bool>> predicate)
		{
			var body = (BinaryExpression)predicate.Body;
			Expression member = Strip(body.Left), other = Strip(body.Right);
			bool swapped = !(member is MemberExpression m0 && Rooted(m0));
			if (swapped) { var t = member; member = other; other = t; }
			var names = new List<string>();
			for (var e = member as MemberExpression; e != null; e = Strip(e.Expression) as MemberExpression) names.Insert(0, e.Member.Name);
			string root = typeof(T).Name.StartsWith("I") ? typeof(T).Name.Substring(1) : typeof(T).Name;
			string path = root + "." + string.Join(".", names);
			object value = Expression.Lambda(other).Compile().DynamicInvoke();
			ComparisonOperator op;
			switch (body.NodeType)
			{
				case ExpressionType.Equal: op = value == null ? ComparisonOperator.IsNull : ComparisonOperator.Equal; break;
				case ExpressionType.NotEqual: op = ComparisonOperator.NotEqual; break;
				case ExpressionType.LessThan: op = swapped ? ComparisonOperator.GreaterThan : ComparisonOperator.LessThan; break;
				case ExpressionType.LessThanOrEqual: op = swapped ? ComparisonOperator.GreaterThanEquals : ComparisonOperator.LessThanEquals; break;
				case ExpressionType.GreaterThan: op = swapped ? ComparisonOperator.LessThan : ComparisonOperator.GreaterThan; break;
				case ExpressionType.GreaterThanOrEqual: op = swapped ? ComparisonOperator.LessThanEquals : ComparisonOperator.GreaterThanEquals; break;
				default: throw new NotSupportedException(body.NodeType.ToString());
			}
			Add(new IDOperativeByCommonID("", path, op, value));
		}

		static Expression Strip(Expression e)
		{
			while (e is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked)) e = u.Operand;
			return e;
		}
		static bool Rooted(MemberExpression m)
		{
			Expression e = m;
			while (Strip(e) is MemberExpression x) e = x.Expression;
			return Strip(e) is ParameterExpression;
		}

		/// <summary>True when a row meets every condition, each joined to those before it by its own concatinator.</summary>
		public bool Matches(Store store, TableDef root, Dictionary<string, object> row)
		{
			bool? result = null;
			foreach (var op in this)
			{
				bool v = op.Matches(store, root, row);
				result = result == null ? v : op.Join == Concatinator.Or ? result.Value || v : result.Value && v;
			}
			return result ?? true;
		}
	}

	/// <summary>The tables (as common-id paths) a query may use.</summary>
	public class CDBSchema
	{
		public CDBSchema(string dbGroup) { DBGroup = dbGroup; }
		public string DBGroup { get; }
		public readonly HashSet<string> Tables = new HashSet<string>();
	}

	/// <summary>Data connection of a user; here it only reads values from result rows.</summary>
	public class DataProvider
	{
		public int GetInt(object dbValue) => Converter.CastToInt(dbValue);
	}

	public class SchemaLoader
	{
		public SchemaLoader(DataProvider provider) { }

		public Result GenerateSchemaByCommonID(string dbGroup, string commonId, ref CDBSchema schema)
		{
			schema = new CDBSchema(dbGroup);
			return AddToSchemaByCommonID(dbGroup, commonId, ref schema);
		}

		public Result AddToSchemaByCommonID(string dbGroup, string commonId, ref CDBSchema schema)
		{
			if (schema == null) schema = new CDBSchema(dbGroup);
			return Query.AddTable(schema.Tables, commonId);
		}
	}

	/// <summary>Selects from the tables of a schema.</summary>
	public class DataSource
	{
		CDBSchema schema;

		public Result Init(CDBSchema schema, DataProvider provider)
		{
			this.schema = schema;
			return schema == null ? Result.Error("No schema") : Result.Success;
		}

		public Result Select_AsSingleTable(DBOperativeCollection columns, DBOperativeCollection where, object orderBy, ref DataSetPager result)
		{
			return Query.Run(schema?.Tables, columns.SelectMany(c => c.Paths), where, null, out result);
		}
	}

	public class SqlBuilder
	{
		readonly HashSet<string> tables = new HashSet<string>();
		readonly List<string> columns = new List<string>();
		readonly List<string> orderBy = new List<string>();
		DBOperativeCollection where = new DBOperativeCollection();

		public SqlBuilder(DataProvider provider) { }
		public void InitializeQuery() { tables.Clear(); columns.Clear(); orderBy.Clear(); where = new DBOperativeCollection(); }
		public void SetAllWhereOperatives(DBOperativeCollection ops) { where = ops; }
		public Result AddTableToQuery(string dbGroup, string commonId) => Query.AddTable(tables, commonId);
		public void AddSelectColumn(string dbGroup, string commonId) { columns.Add(commonId); }
		public void AddOrderBy(string dbGroup, string commonId) { orderBy.Add(commonId); }
		public Result ExecuteSql(out DataSetPager result) => Query.Run(tables, columns, where, orderBy, out result);
	}

	/// <summary>The query engine shared by DataSource, SqlBuilder and the search applet.</summary>
	public static class Query
	{
		/// <summary>Adds a table path and every table it is joined through.</summary>
		public static Result AddTable(HashSet<string> tables, string commonId)
		{
			string[] path;
			var store = Store.Current;
			var table = store.Root(commonId, out path);
			if (table == null) return Result.Error("Unknown table " + commonId);
			string prefix = table.Name;
			tables.Add(prefix);
			foreach (var seg in path)
			{
				var col = table.Column(seg);
				if (col == null || col.Ref == null) return Result.Error(commonId + " is not a table path");
				prefix += "." + seg;
				tables.Add(prefix);
				table = store.Table(col.Ref);
			}
			return Result.Success;
		}

		/// <summary>Runs a select; every path must lie in a table the query names (when it names any).</summary>
		public static Result Run(HashSet<string> tables, IEnumerable<string> columnPaths, DBOperativeCollection where, IEnumerable<string> orderBy, out DataSetPager result)
		{
			result = null;
			var store = Store.Current;
			var cols = columnPaths.ToList();
			where = where ?? new DBOperativeCollection();
			var all = cols.Concat(where.SelectMany(w => w.Paths)).ToList();
			if (all.Count == 0) return Result.Error("Nothing to select");
			string[] rest;
			var root = store.Root(all[0], out rest);
			if (root == null) return Result.Error("Unknown table in " + all[0]);
			foreach (var p in all)
			{
				if (store.ColumnOf(p) == null) return Result.Error("Unknown column " + p);
				string tablePath = p.Substring(0, p.LastIndexOf('.'));
				if (tables != null && !tables.Contains(tablePath)) return Result.Error("Table " + tablePath + " is not in the query");
			}
			var table = new DataTablePager();
			foreach (var p in cols)
			{
				var def = store.ColumnOf(p);
				string name = def.Db != null && !table.Columns.Contains(def.Db) ? def.Db : p;
				if (table.Columns.Contains(name)) continue;
				table.Columns.Add(name, typeof(object)).ExtendedProperties["Bind"] = p;
			}
			var rows = root.Rows.Where(r => where.Matches(store, root, r));
			foreach (var o in orderBy ?? Enumerable.Empty<string>())
			{
				string[] orderPath;
				store.Root(o, out orderPath);
				rows = rows.OrderBy(r => store.Resolve(root, r, orderPath), Comparer<object>.Create(CompareNullable));
			}
			foreach (var r in rows.ToList())
			{
				var dr = table.NewRow();
				foreach (DataColumn c in table.Columns)
				{
					string[] path;
					store.Root((string)c.ExtendedProperties["Bind"], out path);
					dr[c] = store.Resolve(root, r, path) ?? DBNull.Value;
				}
				table.Rows.Add(dr);
			}
			result = new DataSetPager();
			result.Tables.Add(table);
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		static int CompareNullable(object a, object b) => a == null ? (b == null ? 0 : -1) : b == null ? 1 : Store.Compare(a, b);
	}
}

namespace Welririx.Core.Data.Paging
{
	/// <summary>A result table; rows read by column name, columns carry their common id as "Bind".</summary>
	public class DataTablePager : DataTable
	{
		/// <summary>The result column a common id (or a physical column name) reads from.</summary>
		public DataColumn ColumnFor(string bindOrName)
		{
			foreach (DataColumn c in Columns)
				if ((string)c.ExtendedProperties["Bind"] == bindOrName) return c;
			return Columns.Contains(bindOrName) ? Columns[bindOrName] : null;
		}
	}

	public class DataSetPager
	{
		public List<DataTablePager> Tables { get; } = new List<DataTablePager>();
	}
}
