// Stand-in for the maker's server controls (Welririx.UI.Web.Controls): each renders the plainest
// HTML that shows its value, with no styling and no script. Buttons post the rule they run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	/// <summary>Base of the controls: a caption, a bind path, the rule a click runs, enabled and required flags.</summary>
	public abstract class WxControl : Control
	{
		public string Text { get; set; }
		public string Bind { get; set; }
		public string Rule { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Required { get; set; }
		public string ValidationMessage { get; set; }
		/// <summary>On an info viewer page, enabled only in edit mode.</summary>
		public bool EditOnly { get; set; }
		/// <summary>The control a button acts for (a lookup button beside its edit box): the rule's source.</summary>
		public string For { get; set; }
		public Hashtable ClientAttributes { get; } = new Hashtable();

		protected static string E(object o) => HttpUtility.HtmlEncode(Converter.CastToString(o));
		/// <summary>A value as the controls show it: a date by its day (and time when it has one), a blank date empty.</summary>
		internal static string Shown(object v) =>
			v is DateTime d ? (d == DateTime.MinValue ? "" : d.ToString(d.TimeOfDay.Ticks == 0 ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm")) : Converter.CastToString(v);
		protected string Key => Welririx.UI.Web.Controls.Page.Decorate(this);
		protected void RenderRuleButton(HtmlTextWriter w, string rule, string caption, string source)
		{
			w.Write("<button type=\"submit\" name=\"__rule\" value=\"{0}|{1}\"{3}>{2}</button> ", E(rule), E(source), E(caption), Enabled ? "" : " disabled");
		}
		protected void RenderMessage(HtmlTextWriter w)
		{
			if (!string.IsNullOrEmpty(ValidationMessage)) w.Write(" <strong>{0}</strong>", E(ValidationMessage));
		}
	}

	/// <summary>A value the page posts back and fills from its binding.</summary>
	public abstract class InputControl : WxControl
	{
		public object Value { get; set; }
	}

	public class EditBox : InputControl
	{
		/// <summary>"date" or "number" when the value must have that form.</summary>
		public string DataType { get; set; }
		public int Rows { get; set; } = 1;
		protected override void Render(HtmlTextWriter w)
		{
			w.Write("<label>{0}{1} ", E(Text), Required ? "*" : "");
			string value = Shown(Value);
			if (Rows > 1) w.Write("<textarea name=\"{0}\" rows=\"{1}\"{3}>{2}</textarea>", Key, Rows, E(value), Enabled ? "" : " disabled");
			else w.Write("<input type=\"text\" name=\"{0}\" value=\"{1}\"{2}>", Key, E(value), Enabled ? "" : " disabled");
			w.Write("</label>");
			if (Rule != null) RenderRuleButton(w, Rule, "...", Key);
			RenderMessage(w);
			w.Write("<br>");
		}
	}

	public class DateField : EditBox
	{
		public DateField() { DataType = "date"; }
	}

	public class HTMLComments : EditBox
	{
		public HTMLComments() { Rows = 4; }
	}

	public class CheckBox : InputControl
	{
		/// <summary>Whether the box starts checked.</summary>
		public bool Checked { get; set; }
		protected override void Render(HtmlTextWriter w)
		{
			w.Write("<input type=\"hidden\" name=\"__in\" value=\"{0}\">", Key);
			w.Write("<label><input type=\"checkbox\" name=\"{0}\" value=\"1\"{1}{2}> {3}</label>", Key, true.Equals(Value) ? " checked" : "", Enabled ? "" : " disabled", E(Text));
			RenderMessage(w);
			w.Write("<br>");
		}
	}

	public class Label : WxControl
	{
		protected override void Render(HtmlTextWriter w) { w.Write("<span>{0}</span>", E(Text)); }
	}

	public class Button : WxControl
	{
		protected override void Render(HtmlTextWriter w)
		{
			var target = For == null ? null : (Page as Page)?.FindDecorated(For, null);
			RenderRuleButton(w, Rule, Text ?? ID, target == null ? Key : Welririx.UI.Web.Controls.Page.Decorate(target));
		}
	}

	/// <summary>A link-styled button; here a button like the others.</summary>
	public class TextButton : Button { }

	/// <summary>A row of buttons (its "internal buttons").</summary>
	public class NavigationBar : WxControl
	{
		protected override void Render(HtmlTextWriter w)
		{
			w.Write("<p>");
			RenderChildren(w);
			w.Write("</p>");
		}
	}

	public class GroupBox : WxControl
	{
		protected override void Render(HtmlTextWriter w)
		{
			w.Write("<fieldset><legend>{0}</legend>", E(Text));
			RenderChildren(w);
			w.Write("</fieldset>");
		}
	}

	/// <summary>Lays out the criteria of a search form.</summary>
	public class SearchGridLayout : GroupBox { }

	public class TextTemplate : GroupBox { }

	/// <summary>A place on a page whose content is swapped, or that holds a contained applet (Moniker, keyed by KeyBind).</summary>
	public class UserControlContainer : WxControl
	{
		public string Moniker { get; set; }
		public string KeyBind { get; set; }
		protected override void Render(HtmlTextWriter w) { w.Write("<div>"); RenderChildren(w); w.Write("</div>"); }
	}

	/// <summary>A command of an action menu: a caption and the rule it runs.</summary>
	public class MenuCommand : WxControl
	{
		public MenuCommand() { }
		public MenuCommand(string caption, string rule) { Text = caption; Rule = rule; }
		/// <summary>A value handed to the rule, such as the id of the grid the command acts on.</summary>
		public string Argument { get; set; }
		protected override void Render(HtmlTextWriter w) { RenderRuleButton(w, Rule, Text, Argument == null ? Key : Key + "|" + Argument); }
	}

	public class MenuCommandCollection : List<MenuCommand> { }

	/// <summary>A button with a menu of commands: shown as the commands themselves.</summary>
	public class ActionButton : WxControl
	{
		protected override void Render(HtmlTextWriter w) { w.Write("<p>{0}: ", E(Text)); RenderChildren(w); w.Write("</p>"); }
	}

	/// <summary>A set of tabs; only the current one shows its content.</summary>
	public class TabPane : WxControl
	{
		public string CurrentTab { get; set; }
		public IEnumerable<TabPage> Tabs => Controls.OfType<TabPage>();
		/// <summary>Holds tab pages only: the text between them in markup is dropped.</summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (!(obj is LiteralControl)) base.AddParsedSubObject(obj);
		}
		protected override void Render(HtmlTextWriter w)
		{
			w.Write("<div><p>");
			foreach (var t in Tabs.Where(t => t.TabVisible))
				w.Write("<button type=\"submit\" name=\"__tab\" value=\"{0}|{1}\"{3}>{2}</button> ", Key, t.ID, E(t.Text ?? t.ID), t.ID == CurrentTab ? " disabled" : "");
			w.Write("</p>");
			Tabs.FirstOrDefault(t => t.ID == CurrentTab)?.RenderControl(w);
			w.Write("</div>");
		}
	}

	public class TabPage : WxControl
	{
		/// <summary>The applet whose Method fills this tab.</summary>
		public string Moniker { get; set; }
		public string Method { get; set; }
		public string AppletId { get; set; }
		public bool TabVisible { get; set; } = true;
		internal string LoadedPath;

		/// <summary>Loads a user control as the tab's content, here and on every later request.</summary>
		public Result LoadContent(string path)
		{
			var page = Page as Page;
			if (page == null) return Result.Error("The tab is on no page");
			return page.LoadContent(Parent.ID, ID, path);
		}
		protected override void Render(HtmlTextWriter w) { RenderChildren(w); }
	}

	/// <summary>A column of a grid, declared in markup or made by code.</summary>
	public class GridColumn : WxControl
	{
		public GridColumn() { }
		public GridColumn(string id, string caption, string bind) { ID = id; Text = caption; Bind = bind; }
		public Welririx.Core.Data.DataType DataType { get; set; }
		public int DecimalPlaces { get; set; }
		public string Zoom { get; set; }
		public string ZoomColumn { get; set; }
		public string Moniker { get; set; }
		public string SourceMoniker { get; set; }
		public string SourceMode { get; set; }
		public bool HideAlways { get; set; }
		protected override void Render(HtmlTextWriter w) { }
	}

	public class GridColumnCollection : List<GridColumn> { }

	/// <summary>
	/// A table of rows with a select box each. Its rows live in a GridState among the applet's
	/// posted values; a grid bound to a component collection (Bind) fills them from it.
	/// </summary>
	public class Grid : WxControl
	{
		public GridColumnCollection Columns { get; } = new GridColumnCollection();
		public string KeyColumn { get; set; }
		public string SortColumn { get; set; }
		public bool MultiSelect { get; set; } = true;
		public bool UseBindForId { get; set; }
		bool canAdd, canEdit, canDelete, canView = true;
		/// <summary>The rights write through to the grid's state, which outlives the request.</summary>
		public bool CanAdd { get { return canAdd; } set { canAdd = value; if (State != null) State.CanAdd = value; } }
		public bool CanEdit { get { return canEdit; } set { canEdit = value; if (State != null) State.CanEdit = value; } }
		public bool CanDelete { get { return canDelete; } set { canDelete = value; if (State != null) State.CanDelete = value; } }
		public bool CanView { get { return canView; } set { canView = value; if (State != null) State.CanView = value; } }
		public string AddRule { get; set; }
		public string ChangeRule { get; set; }
		public string DeleteRule { get; set; }
		public string SelectRule { get; set; }
		public int ViewAccessID { set { CanView = Right(value); } }
		public int AddAccessID { set { CanAdd = Right(value); } }
		public int DeleteAccessID { set { CanDelete = Right(value); } }
		internal GridState State;

		/// <summary>Whether the signed-in user holds the right an access item names; 0 means no restriction, a negative id no access.</summary>
		internal static bool Right(int accessId)
		{
			if (accessId <= 0) return accessId == 0;
			string path = null;
			var user = AccessUser.Current;
			return user.GetAccPath(accessId, ref path).IsSuccess && user.HaveAccRight(path);
		}

		/// <summary>A column of the markup goes into Columns and among the controls, where FindControl finds it.</summary>
		protected override void AddParsedSubObject(object obj)
		{
			if (obj is GridColumn c) Columns.Add(c);
			base.AddParsedSubObject(obj);
		}

		/// <summary>Shows the rows of a result table.</summary>
		public Result AddData(Welririx.Core.Data.Paging.DataTablePager table)
		{
			var page = Page as Page;
			if (page != null) State = page.StateOf(this);
			if (State == null) State = new GridState(ID, this, null, (Welririx.Core.Business.ComponentList)null);
			return State.AddData(table);
		}

		protected override void Render(HtmlTextWriter w)
		{
			var gs = State;
			w.Write("<div id=\"{0}_Outer\"><table border=\"1\"><tr><th></th>", Key);
			var cols = gs?.Columns.Where(c => !(Columns.FirstOrDefault(x => x.ID != null && x.ID == c.ID)?.HideAlways ?? c.Hidden)).ToList() ?? new List<GridState.ColumnInfo>();
			foreach (var c in cols) w.Write("<th>{0}</th>", E(c.Caption));
			w.Write("</tr>");
			bool view = gs?.CanView ?? CanView;
			foreach (var row in view && gs != null ? gs.Rows.Cast<GridState.GridRow>() : Enumerable.Empty<GridState.GridRow>())
			{
				string k = E(row.Key);
				w.Write("<tr><td><input type=\"{0}\" name=\"{1}$sel\" value=\"{2}\"{3}></td>", MultiSelect ? "checkbox" : "radio", Key, k, gs.IsSelected(row.Key) ? " checked" : "");
				foreach (var c in cols)
				{
					var cell = row.Cells.ByColumn(c);
					string text = Shown(cell?.Value);
					if (c.Zoom != null) w.Write("<td><button type=\"submit\" name=\"__zoom\" value=\"{0}|{1}|{2}\">{3}</button></td>", Key, k, E(c.ID ?? c.Bind), E(text));
					else w.Write("<td>{0}</td>", E(text));
				}
				w.Write("</tr>");
			}
			w.Write("</table>");
			if (!view) w.Write("<em>No access</em> ");
			w.Write("<input type=\"hidden\" name=\"__in\" value=\"{0}$sel\">", Key);
			if (SelectRule != null) w.Write("<button type=\"submit\" name=\"__grid\" value=\"{0}|select\">Select rows</button> ", Key);
			if (AddRule != null && (gs?.CanAdd ?? CanAdd)) w.Write("<button type=\"submit\" name=\"__grid\" value=\"{0}|add\">Add</button> ", Key);
			if (ChangeRule != null && (gs?.CanEdit ?? CanEdit)) w.Write("<button type=\"submit\" name=\"__grid\" value=\"{0}|change\">Change</button> ", Key);
			if (gs?.CanDelete ?? CanDelete) w.Write("<button type=\"submit\" name=\"__grid\" value=\"{0}|delete\">Delete selected</button> ", Key);
			RenderMessage(w);
			w.Write("</div>");
		}
	}

	/// <summary>The attachments of the bound component, with the rights to view, add and delete them.</summary>
	public class AttachmentsCtl : WxControl
	{
		public int ViewAccessId { set { Allow("CanView", value); } }
		public int DeleteAccessId { set { Allow("CanDelete", value); } }
		public int AddAccessId { set { Allow("CanAdd", value); } }

		/// <summary>Sets a right from an access id, shows it, and keeps it for the later requests of the view.</summary>
		void Allow(string attribute, int accessId)
		{
			ClientAttributes[attribute] = Grid.Right(accessId);
			RefreshButtonAccess();
			var page = Page as Page;
			page?.Keep(new CmdSetControlAttribute(Key, attribute, ClientAttributes[attribute]));
			page?.Keep(new CmdInvokeMethod(Key, "RefreshButtonAccess"));
		}
		internal IEnumerable Items;
		string shown = "";

		/// <summary>Brings the shown actions in line with the rights now set.</summary>
		public void RefreshButtonAccess()
		{
			shown = string.Join(" ", new[] { "CanAdd", "CanDelete" }.Where(a => true.Equals(ClientAttributes[a])).Select(a => a.Substring(3)));
		}

		protected override void Render(HtmlTextWriter w)
		{
			w.Write("<fieldset><legend>Attachments</legend>");
			if (false.Equals(ClientAttributes["CanView"])) w.Write("<em>No access</em>");
			else foreach (var item in Items ?? new object[0]) w.Write("<div>{0}</div>", E(item));
			if (shown.Length > 0) w.Write("<p>Allowed: {0}</p>", E(shown));
			w.Write("</fieldset>");
		}
	}

	/// <summary>The posted state of a grid: its columns, rows, selection and deletions.</summary>
	public class GridState
	{
		public class ColumnInfo
		{
			public string ID, Bind, Caption, Zoom, ZoomColumn;
			public bool Hidden;
		}

		public class GridCell
		{
			public ColumnInfo Column { get; set; }
			public object Value { get; set; }
		}

		public class GridCellCollection : List<GridCell>
		{
			public GridCell this[string bindOrId] => this.FirstOrDefault(c => c.Column.Bind == bindOrId) ?? GetByInternalColumnID(bindOrId);
			public GridCell GetByInternalColumnID(string id) => this.FirstOrDefault(c => c.Column.ID == id);
			internal GridCell ByColumn(ColumnInfo c) => this.FirstOrDefault(x => x.Column == c);
		}

		public class GridRow
		{
			public object Key { get; set; }
			public GridCellCollection Cells { get; } = new GridCellCollection();
		}

		public class GridRowCollection : List<GridRow> { }

		public class ColumnCollection : List<ColumnInfo> { }

		readonly string keyColumn;
		readonly string source;
		readonly Welririx.Core.Business.ComponentList components;
		readonly List<object> selected = new List<object>();

		/// <summary>A grid state with its columns; source names the component collection it shows, if any.</summary>
		public GridState(string id, Grid grid, string source, Welririx.Core.Business.ComponentList components)
		{
			ID = id; this.source = source; this.components = components;
			if (grid != null)
			{
				keyColumn = grid.KeyColumn;
				foreach (var c in grid.Columns)
					Columns.Add(new ColumnInfo { ID = c.ID, Bind = c.Bind, Caption = c.Text ?? c.ID, Zoom = c.Zoom, ZoomColumn = c.ZoomColumn, Hidden = c.HideAlways });
				CanAdd = grid.CanAdd; CanEdit = grid.CanEdit; CanDelete = grid.CanDelete; CanView = grid.CanView;
			}
		}

		/// <summary>A grid state for the given column binds, as a page posts it.</summary>
		public GridState(string id, params string[] columnBinds) : this(id, (Grid)null, null, null)
		{
			foreach (var b in columnBinds) Columns.Add(new ColumnInfo { ID = b, Bind = b, Caption = b });
		}

		public string ID { get; }
		public ColumnCollection Columns { get; } = new ColumnCollection();
		public GridRowCollection Rows { get; } = new GridRowCollection();
		public GridRowCollection AddedRows { get; } = new GridRowCollection();
		public GridRowCollection UpdatedRows { get; } = new GridRowCollection();
		public ArrayList DeletedKeys { get; } = new ArrayList();
		public bool CanAdd { get; set; }
		public bool CanEdit { get; set; }
		public bool CanDelete { get; set; }
		public bool CanView { get; set; } = true;
		/// <summary>Set when the data under the grid changed; the grid reloads before it shows.</summary>
		public bool BoundDataUpdated { get; set; }

		public object[] SelectedKeys => selected.ToArray();
		public object SelectedKey => selected.Count == 0 ? null : selected[0];
		public GridRowCollection SelectedRows
		{
			get { var r = new GridRowCollection(); r.AddRange(Rows.Where(x => IsSelected(x.Key))); return r; }
		}

		public bool IsSelected(object key) => selected.Any(s => Core.Data.Store.Same(s, key) || Converter.CastToString(s) == Converter.CastToString(key));
		public int IndexOf(object key) => Rows.FindIndex(r => Converter.CastToString(r.Key) == Converter.CastToString(key));

		/// <summary>Selects the rows with the given keys (as posted: text or values).</summary>
		public void Select(IEnumerable<object> keys)
		{
			selected.Clear();
			foreach (var k in keys)
			{
				var row = Rows.FirstOrDefault(r => Converter.CastToString(r.Key) == Converter.CastToString(k));
				if (row != null) selected.Add(row.Key);
			}
		}

		public Result ClearSelections() { selected.Clear(); return Result.Success; }

		ColumnInfo KeyInfo => Columns.FirstOrDefault(c => c.ID == keyColumn || c.Bind == keyColumn) ?? Columns.FirstOrDefault();

		/// <summary>Shows the rows of a result table; without columns yet, takes the table's columns.</summary>
		public Result AddData(Welririx.Core.Data.Paging.DataTablePager table) => AddData(table, false);
		public Result AddData(Welririx.Core.Data.Paging.DataTablePager table, bool append)
		{
			if (table == null) return Result.Error("No data");
			if (Columns.Count == 0)
				foreach (System.Data.DataColumn c in table.Columns)
					Columns.Add(new ColumnInfo { ID = c.ColumnName, Bind = (string)c.ExtendedProperties["Bind"] ?? c.ColumnName, Caption = c.ColumnName });
			if (!append) Rows.Clear();
			foreach (System.Data.DataRow dr in table.Rows)
			{
				var row = new GridRow();
				foreach (var c in Columns)
				{
					var dc = table.ColumnFor(c.Bind) ?? (c.ID == null ? null : table.ColumnFor(c.ID));
					row.Cells.Add(new GridCell { Column = c, Value = dc == null || dr[dc] is DBNull ? null : dr[dc] });
				}
				row.Key = row.Cells.ByColumn(KeyInfo)?.Value;
				Rows.Add(row);
			}
			Select(selected.ToList());
			return Result.Success;
		}

		/// <summary>Reloads the rows from the component collection the grid is bound to (a query grid keeps its rows).</summary>
		public Result Refresh(bool keepSelection)
		{
			BoundDataUpdated = false;
			if (!keepSelection) selected.Clear();
			if (source == null || components == null) return Result.Success;
			var items = Binding.Get(components, source) as IEnumerable;
			Rows.Clear();
			foreach (var item in items?.Cast<object>() ?? Enumerable.Empty<object>())
			{
				var row = new GridRow { Key = (item as Welririx.Core.Business.IComponent)?.PrimaryKey };
				foreach (var c in Columns) row.Cells.Add(new GridCell { Column = c, Value = Binding.GetPath(item, c.Bind) });
				if (keyColumn != null && KeyInfo != null) row.Key = row.Cells.ByColumn(KeyInfo).Value;
				Rows.Add(row);
			}
			Select(selected.ToList());
			return Result.Success;
		}

		/// <summary>The component a row of a bound grid shows.</summary>
		public object FindComponent(object key)
		{
			var items = source == null || components == null ? null : Binding.Get(components, source) as IEnumerable;
			return items?.Cast<object>().FirstOrDefault(i => Converter.CastToString((i as Welririx.Core.Business.IComponent)?.PrimaryKey) == Converter.CastToString(key));
		}
	}

	// ---- commands: queued by applets, carried out when the next page renders ----

	public abstract class Command
	{
		/// <summary>Carries the command out on a page; false when the page has nothing it names.</summary>
		public abstract bool Apply(Page page);
		/// <summary>For a command that sets how a control shows: what it sets, so that it holds on later requests of its view.</summary>
		public virtual string StickyKey => null;
		/// <summary>The view that was on top when the command was queued.</summary>
		internal View View;
	}

	public class CmdShowMessageBox : Command
	{
		public enum MessageBoxType { Information, Exclamation, Error }
		public CmdShowMessageBox(string message, MessageBoxType type) { Message = message; Type = type; }
		public string Message { get; }
		public MessageBoxType Type { get; }
		public override bool Apply(Page page) { page.Messages.Add((Type == MessageBoxType.Information ? "" : Type + ": ") + Message); return true; }
	}

	public class CmdUpdateRecordSuccess : Command
	{
		public override bool Apply(Page page)
		{
			page.Messages.Add("Record updated.");
			page.EditMode = false;
			(View?.Applet ?? page.Applet).IsClean = true;
			return true;
		}
	}

	public class CmdSetValidationMsg : Command
	{
		public CmdSetValidationMsg(string controlId, string message) { ControlId = controlId; Message = message; }
		public string ControlId { get; }
		public string Message { get; }
		public override bool Apply(Page page)
		{
			if (!(page.FindDecorated(ControlId, null) is WxControl c)) { page.Messages.Add(Message); return false; }
			c.ValidationMessage = Message;
			return true;
		}
	}

	public class CmdSetControlAttribute : Command
	{
		public CmdSetControlAttribute(string controlId, string attribute, object value) { ControlId = controlId; Attribute = attribute; Value = value; }
		public string ControlId { get; }
		public string Attribute { get; }
		public object Value { get; }
		public override string StickyKey => "attr|" + ControlId + "|" + Attribute;
		public override bool Apply(Page page)
		{
			string id = ControlId != null && ControlId.EndsWith("_Outer") ? ControlId.Substring(0, ControlId.Length - 6) : ControlId;
			var c = page.FindDecorated(id, null);
			if (c == null) return false;
			if (Attribute == "Visible") c.Visible = Convert.ToBoolean(Value);
			else if (Attribute == "Enabled" && c is WxControl en) en.Enabled = Convert.ToBoolean(Value);
			else if (Attribute == "HideAlways" && c is GridColumn gc) gc.HideAlways = Convert.ToBoolean(Value);
			else if (Attribute == "Required" && c is WxControl r) r.Required = Convert.ToBoolean(Value);
			else if (c is WxControl w) w.ClientAttributes[Attribute] = Value;
			return true;
		}
	}

	/// <summary>Calls a method of a control (a client method in the real product).</summary>
	public class CmdInvokeMethod : Command
	{
		public CmdInvokeMethod(string controlId, string method) { ControlId = controlId; Method = method; }
		public string ControlId { get; }
		public string Method { get; }
		public override string StickyKey => "invoke|" + ControlId + "|" + Method;
		public override bool Apply(Page page)
		{
			var c = page.FindDecorated(ControlId, null);
			var m = c?.GetType().GetMethod(Method, Type.EmptyTypes);
			m?.Invoke(c, null);
			return m != null;
		}
	}

	public class CmdShowTab : Command
	{
		public CmdShowTab(string tabPaneId, string tabPageId, bool visible) { TabPaneId = tabPaneId; TabPageId = tabPageId; Visible = visible; }
		public string TabPaneId { get; }
		public string TabPageId { get; }
		public bool Visible { get; }
		public override string StickyKey => "tab|" + TabPaneId + "|" + TabPageId;
		public override bool Apply(Page page)
		{
			var tab = (page.FindDecorated(TabPaneId, null) as TabPane)?.Tabs.FirstOrDefault(t => t.ID == TabPageId);
			if (tab == null) return false;
			tab.TabVisible = Visible;
			return true;
		}
	}

	public class CmdSetInternalButtonDisabled : Command
	{
		public CmdSetInternalButtonDisabled(string buttonId, bool disabled) : this(null, buttonId, disabled) { }
		public CmdSetInternalButtonDisabled(string navigationBarId, string buttonId, bool disabled) { NavigationBarId = navigationBarId; ButtonId = buttonId; Disabled = disabled; }
		public string NavigationBarId { get; }
		public string ButtonId { get; }
		public bool Disabled { get; }
		public override string StickyKey => "button|" + NavigationBarId + "|" + ButtonId;
		public override bool Apply(Page page)
		{
			var bars = NavigationBarId == null ? page.All<NavigationBar>() : page.All<NavigationBar>().Where(b => b.ID == NavigationBarId);
			var button = bars.SelectMany(b => Page.Descendants(b)).OfType<WxControl>().FirstOrDefault(b => b.ID == ButtonId);
			if (button == null) return false;
			button.Enabled = !Disabled;
			return true;
		}
	}

	public class CmdSetActionButtonCommandsVisibility : Command
	{
		public CmdSetActionButtonCommandsVisibility(string actionButtonId, bool byId, string menuCommandId, bool visible) { ActionButtonId = actionButtonId; MenuCommandId = menuCommandId; Visible = visible; }
		public string ActionButtonId { get; }
		public string MenuCommandId { get; }
		public bool Visible { get; }
		public override string StickyKey => "menu|" + ActionButtonId + "|" + MenuCommandId;
		public override bool Apply(Page page)
		{
			var cmd = page.All<ActionButton>().Where(b => b.ID == ActionButtonId).SelectMany(b => Page.Descendants(b)).OfType<MenuCommand>().FirstOrDefault(m => m.ID == MenuCommandId);
			if (cmd == null) return false;
			cmd.Visible = Visible;
			return true;
		}
	}

	/// <summary>The swap of a container's content (done when SwapView runs).</summary>
	public class CmdSwapView : Command
	{
		public CmdSwapView(string containerId, string path) { ContainerId = containerId; Path = path; }
		public string ContainerId { get; }
		public string Path { get; }
		public override bool Apply(Page page) => page.LoadContent(ContainerId, null, Path).IsSuccess;
	}
}
