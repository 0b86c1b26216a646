// Stand-in for the maker's business-component layer: the component base that loads, adds, updates
// and deletes its row in the in-memory store, its collections, and the applet's component list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	public interface IComponent
	{
		object PrimaryKey { get; set; }
		bool IsLoaded { get; }
		bool ProcessCollectionsRecursively { get; set; }
		IAccessUser UserInfo { get; }
		Result LoadByKey();
		Result LoadByID();
		Result Load();
		Result Load(DBOperativeCollection criteria);
		Result Add();
		Result Update();
		Result Delete();
		Result Clear();
		Result BeginTransaction();
		Result CommitTransaction();
		Result RollBackTransaction();
	}

	/// <summary>
	/// A business component over one table of the store. Values are kept by column name; a column
	/// that refers to another table is reached as a child component, created on first use and
	/// loaded by the value it refers with. The store keeps a blank text as a single space.
	/// </summary>
	public abstract class Component : IComponent
	{
		readonly string tableName;
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly HashSet<string> setColumns = new HashSet<string>();
		readonly Dictionary<string, Component> refs = new Dictionary<string, Component>();
		readonly Dictionary<string, object> collections = new Dictionary<string, object>();
		string autoLoadColumn;
		object loadedBy;
		bool loading;
		/// <summary>Set when the row is deleted: the component then leaves the collections it is in.</summary>
		internal bool Deleted;

		protected Component(string table) { tableName = table; }

		public IAccessUser UserInfo { get; set; }
		public bool IsLoaded { get; private set; }
		public bool ProcessCollectionsRecursively { get; set; }
		public string TableName => tableName;
		protected TableDef Table => Store.Current.Table(tableName) ?? throw new InvalidOperationException("No table " + tableName);
		protected string KeyColumn => Table.Key;

		public object PrimaryKey
		{
			get { return Value(KeyColumn); }
			set { Set(KeyColumn, value); }
		}

		public static bool HasValue(object v) =>
			v != null && !(v is DBNull) && !(v is string s && s.Trim().Length == 0) && !(v is int i && i == 0);

		/// <summary>A child reached through a reference loads itself when the value it refers with changes.</summary>
		void EnsureLoaded()
		{
			if (autoLoadColumn == null || loading) return;
			object by;
			values.TryGetValue(autoLoadColumn, out by);
			if (!HasValue(by) || Store.Same(by, loadedBy)) return;
			loadedBy = by;
			LoadWhere(autoLoadColumn, by);
		}

		protected object Value(string column)
		{
			EnsureLoaded();
			object v;
			return values.TryGetValue(column, out v) ? v : null;
		}

		protected string Text(string column) => Converter.CastToString(Value(column));
		protected int Int(string column) => Converter.CastToInt(Value(column));
		protected double Number(string column) => Value(column) is object v ? Convert.ToDouble(v) : 0;
		protected DateTime Date(string column) => Value(column) as DateTime? ?? NullDefault.DateTimeDefault;
		protected DateTime? NullableDate(string column) => Value(column) as DateTime?;
		protected bool Flag(string column) => Text(column).Trim() == "Y";

		protected void Set(string column, object value)
		{
			if (column != autoLoadColumn) EnsureLoaded();
			var def = Table.Column(column) ?? throw new ArgumentException("No column " + column + " in " + tableName);
			values[column] = def.Coerce(value);
			setColumns.Add(column);
			refs.Remove(column);
		}

		/// <summary>The component a reference column leads to, created with the value it refers with.</summary>
		protected T Ref<T>(string column) where T : Component, new()
		{
			Component child;
			if (!refs.TryGetValue(column, out child))
			{
				var def = Table.Column(column);
				child = new T { UserInfo = UserInfo };
				child.autoLoadColumn = Store.Current.RefTarget(def);
				child.values[child.autoLoadColumn] = Value(column);
				refs[column] = child;
			}
			return (T)child;
		}

		/// <summary>A collection of this component, made on first use and dropped when the component reloads.</summary>
		protected T Collection<T>(string name, Func<T> make) where T : class
		{
			object c;
			if (!collections.TryGetValue(name, out c)) collections[name] = c = make();
			return (T)c;
		}

		/// <summary>Copies the reference values of the child components into this component's columns.</summary>
		void SyncRefs()
		{
			foreach (var r in refs)
				values[r.Key] = Table.Column(r.Key).Coerce(r.Value.Value(r.Value.autoLoadColumn));
		}

		internal void LoadRow(Dictionary<string, object> row)
		{
			values.Clear();
			foreach (var kv in row) values[kv.Key] = kv.Value;
			refs.Clear(); collections.Clear(); setColumns.Clear();
			IsLoaded = true; Deleted = false;
			if (autoLoadColumn != null) loadedBy = values[autoLoadColumn];
		}

		Result LoadWhere(string column, object value)
		{
			if (!HasValue(value)) return Result.Error("No " + column + " given to load " + tableName);
			var row = Table.Find(column, value);
			if (row == null) { IsLoaded = false; return Result.NoDataFound; }
			loading = true;
			try { LoadRow(row); } finally { loading = false; }
			return Result.Success;
		}

		public virtual Result LoadByKey() => LoadWhere(KeyColumn, values.TryGetValue(KeyColumn, out var k) ? k : null);
		public virtual Result LoadByID() => LoadWhere(Table.Id, values.TryGetValue(Table.Id, out var k) ? k : null);

		/// <summary>Loads the first row that has every value set since the last load or clear.</summary>
		public virtual Result Load()
		{
			SyncRefs();
			var keys = setColumns.Concat(refs.Keys).Distinct().Where(c => HasValue(values[c])).ToList();
			var row = Table.Rows.FirstOrDefault(r => keys.All(c => Store.Same(r[c], values[c])));
			if (row == null) { IsLoaded = false; return Result.NoDataFound; }
			LoadRow(row);
			return Result.Success;
		}

		public virtual Result Load(DBOperativeCollection criteria)
		{
			var store = Store.Current;
			var row = Table.Rows.FirstOrDefault(r => criteria.Matches(store, Table, r));
			if (row == null) { IsLoaded = false; return Result.NoDataFound; }
			LoadRow(row);
			return Result.Success;
		}

		Dictionary<string, object> ToRow()
		{
			SyncRefs();
			var row = new Dictionary<string, object>();
			foreach (var c in Table.Columns)
			{
				object v;
				values.TryGetValue(c.Name, out v);
				row[c.Name] = c.Type == "string" && !HasValue(v) ? " " : v;
			}
			return row;
		}

		/// <summary>Inserts the row; a missing integer key (keys of 1 or less mean none) is the next free one.</summary>
		public virtual Result Add()
		{
			var t = Table;
			if (t.KeyColumn.Type == "int" && Converter.CastToInt(values.TryGetValue(t.Key, out var k) ? k : null) <= 1)
				values[t.Key] = Math.Max(1, t.Rows.Select(r => Converter.CastToInt(r[t.Key])).DefaultIfEmpty(0).Max()) + 1;
			if (t.Find(t.Key, values[t.Key]) != null) return Result.Error(tableName + " " + values[t.Key] + " exists already");
			var row = ToRow();
			t.Rows.Add(row);
			LoadRow(row);
			return ProcessCollections(c => c.Add());
		}

		public virtual Result Update()
		{
			var t = Table;
			int i = t.Rows.FindIndex(r => Store.Same(r[t.Key], PrimaryKey));
			if (i < 0) return Result.NoDataFound;
			t.Rows[i] = ToRow();
			setColumns.Clear();
			return ProcessCollections(c => c.Update());
		}

		Result ProcessCollections(Func<IComponent, Result> save)
		{
			var r = Result.Success;
			if (ProcessCollectionsRecursively)
				foreach (var c in collections.Values.OfType<IComponent>().Where(c => c.IsLoaded)) r += save(c);
			return r;
		}

		public virtual Result Delete()
		{
			var t = Table;
			int n = t.Rows.RemoveAll(r => Store.Same(r[t.Key], PrimaryKey));
			IsLoaded = false; Deleted = n > 0;
			return n == 0 ? Result.NoDataFound : Result.Success;
		}

		public virtual Result Clear()
		{
			values.Clear(); refs.Clear(); collections.Clear(); setColumns.Clear();
			IsLoaded = false; loadedBy = null;
			return Result.Success;
		}

		public Result BeginTransaction() { Store.Current.BeginTransaction(); return Result.Success; }
		public Result CommitTransaction() { Store.Current.CommitTransaction(); return Result.Success; }
		public Result RollBackTransaction() { Store.Current.RollBackTransaction(); return Result.Success; }
	}

	/// <summary>
	/// Components of one kind, usually those whose owner column holds the owner's key; loaded on
	/// first enumeration. Saving the collection saves each member.
	/// </summary>
	public class ComponentCollection<T> : IComponent, IEnumerable<T> where T : Component, new()
	{
		readonly List<T> items = new List<T>();
		readonly Component owner;
		readonly string ownerColumn;
		object ownerKey;

		public ComponentCollection() { }
		public ComponentCollection(Component owner, string ownerColumn) { this.owner = owner; this.ownerColumn = ownerColumn; UserInfo = owner.UserInfo; }
		public ComponentCollection(string ownerColumn) { this.ownerColumn = ownerColumn; }

		public IAccessUser UserInfo { get; set; }
		public bool IsLoaded { get; private set; }
		public bool ProcessCollectionsRecursively { get; set; }
		public int Count => Items.Count;
		public T this[int index] => Items[index];

		/// <summary>The owner key the members are loaded by: one set directly, else the owner's key.</summary>
		public object PrimaryKey
		{
			get { return ownerKey ?? owner?.PrimaryKey; }
			set { ownerKey = value; IsLoaded = false; }
		}

		List<T> Items
		{
			get { if (!IsLoaded && ownerColumn != null && Component.HasValue(PrimaryKey)) Load(); items.RemoveAll(c => c.Deleted); return items; }
		}

		Result Fill(Func<Dictionary<string, object>, bool> where)
		{
			items.Clear();
			var table = Store.Current.Table(new T().TableName);
			foreach (var row in table.Rows.Where(where))
			{
				var c = new T { UserInfo = UserInfo };
				c.LoadRow(row);
				items.Add(c);
			}
			IsLoaded = true;
			return items.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		public Result Load()
		{
			object key = PrimaryKey;
			if (ownerColumn == null) return Fill(r => true);
			return Fill(r => Store.Same(r[ownerColumn], key));
		}
		public Result LoadByKey() => Load();
		public Result LoadByID() => Load();

		public Result Load(DBOperativeCollection criteria)
		{
			var store = Store.Current;
			var table = store.Table(new T().TableName);
			return Fill(r => criteria.Matches(store, table, r));
		}

		public Result Add(T item) { items.Add(item); IsLoaded = true; return Result.Success; }
		public Result Add() => Each(c => c.Add());
		public Result Update() => Each(c => c.Update());
		public Result Delete() => Each(c => c.Delete());
		public Result Clear() { items.Clear(); IsLoaded = false; return Result.Success; }

		Result Each(Func<T, Result> save)
		{
			var r = Result.Success;
			foreach (var c in items.ToList()) r += save(c);
			return r;
		}

		public Result BeginTransaction() { Store.Current.BeginTransaction(); return Result.Success; }
		public Result CommitTransaction() { Store.Current.CommitTransaction(); return Result.Success; }
		public Result RollBackTransaction() { Store.Current.RollBackTransaction(); return Result.Success; }

		public IEnumerator<T> GetEnumerator() => Items.ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>The components an applet works on, by id.</summary>
	public class ComponentList : IEnumerable<object>
	{
		readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

		public IAccessUser User { get; set; }
		public int Count => items.Count;

		public Result Add(object component, string id)
		{
			items.RemoveAll(kv => kv.Key == id);
			items.Add(new KeyValuePair<string, object>(id, component));
			return Result.Success;
		}

		/// <summary>Creates the component its moniker names and keeps it under the id.</summary>
		public Result Add(string moniker, string id)
		{
			object c = ServerApplication.NewComponent(moniker, null, User);
			return c == null ? Result.Error("No component " + moniker) : Add(c, id);
		}

		public IComponent GetByID(string id) => items.FirstOrDefault(kv => kv.Key == id).Value as IComponent;
		public T GetById<T>(string id) => (T)(object)GetByID(id);
		public object this[string id] => items.FirstOrDefault(kv => kv.Key == id).Value;
		public Result Clear() { items.Clear(); return Result.Success; }

		public IEnumerator<object> GetEnumerator() => items.Select(kv => kv.Value).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
