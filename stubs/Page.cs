// Stand-in for the maker's page base classes: joins a page to its applet, loads the user controls
// of tabs and swapped views, posts values into the applet and its bound components, runs the rule a
// button names, and carries out the queued commands when the page renders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;

namespace Welririx.UI.Web
{
	/// <summary>Reads and writes the component properties a bind path names ("Review.ReviewType.Code").</summary>
	public static class Binding
	{
		static PropertyInfo Property(Type t, string name) =>
			t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
			?? t.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);

		public static bool TryGet(ComponentList list, string path, out object value)
		{
			value = null;
			if (list == null || string.IsNullOrEmpty(path)) return false;
			int dot = path.IndexOf('.');
			object root = list[dot < 0 ? path : path.Substring(0, dot)];
			if (root == null) return false;
			value = dot < 0 ? root : GetPath(root, path.Substring(dot + 1));
			return true;
		}

		public static object Get(ComponentList list, string path) { object v; TryGet(list, path, out v); return v; }

		public static object GetPath(object target, string path)
		{
			foreach (var name in (path ?? "").Split('.'))
			{
				if (target == null || name.Length == 0) return target;
				var p = Property(target.GetType(), name);
				if (p == null || !p.CanRead) return null;
				target = p.GetValue(target);
			}
			return target;
		}

		/// <summary>Sets the property a bind path names, converting the posted text to its type.</summary>
		public static Result Set(ComponentList list, string path, object value)
		{
			int dot = path.LastIndexOf('.');
			if (dot < 0) return Result.NoDataFound;
			object owner;
			if (!TryGet(list, path.Substring(0, dot), out owner) || owner == null) return Result.NoDataFound;
			var p = Property(owner.GetType(), path.Substring(dot + 1));
			if (p == null || !p.CanWrite) return Result.NoDataFound;
			try { p.SetValue(owner, ConvertTo(value, p.PropertyType)); }
			catch (FormatException) { return Result.Error("'" + value + "' is no " + p.PropertyType.Name); }
			return Result.Success;
		}

		public static object ConvertTo(object value, Type t)
		{
			if (value != null && t.IsInstanceOfType(value)) return value;
			string s = Converter.CastToString(value).Trim();
			var u = Nullable.GetUnderlyingType(t);
			if (u != null) return s.Length == 0 ? null : ConvertTo(value, u);
			if (t == typeof(string)) return Converter.CastToString(value);
			if (t == typeof(bool)) return s == "Y" || s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
			if (t == typeof(int)) return s.Length == 0 ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
			if (t == typeof(double)) return s.Length == 0 ? 0d : double.Parse(s, CultureInfo.InvariantCulture);
			if (t == typeof(DateTime)) return s.Length == 0 ? NullDefault.DateTimeDefault : DateTime.Parse(s, CultureInfo.InvariantCulture);
			if (t.IsEnum) return Enum.Parse(t, s);
			return value;
		}
	}
}

namespace Welririx.UI.Web.Controls
{
	public class Page : System.Web.UI.Page
	{
		bool leaving;
		readonly Dictionary<Control, VisualApplet> contained = new Dictionary<Control, VisualApplet>();
		readonly Dictionary<Control, string> snapshot = new Dictionary<Control, string>();
		/// <summary>Applets just started in containers: their first load runs after the load or rule that started them.</summary>
		readonly List<VisualApplet> startedContained = new List<VisualApplet>();

		static string DisplayState(Control c) => c.Visible + "|" + (c as WxControl)?.Enabled + "|" + (c as WxControl)?.Required + "|" + (c as GridColumn)?.HideAlways;

		/// <summary>Keeps what the applet changed directly on controls for the later requests of this view.</summary>
		void KeepChanges()
		{
			foreach (var kv in snapshot.ToList())
			{
				var c = kv.Key;
				if (DisplayState(c) == kv.Value || c.Page != this) continue;
				var was = kv.Value.Split('|');
				string key = Decorate(c);
				if (was[0] != c.Visible.ToString()) Keep(new CmdSetControlAttribute(key, "Visible", c.Visible));
				if (c is WxControl w && was[1] != w.Enabled.ToString()) Keep(new CmdSetControlAttribute(key, "Enabled", w.Enabled));
				if (c is WxControl r && was[2] != r.Required.ToString()) Keep(new CmdSetControlAttribute(key, "Required", r.Required));
				if (c is GridColumn gc && was[3] != gc.HideAlways.ToString()) Keep(new CmdSetControlAttribute(key, "HideAlways", gc.HideAlways));
				snapshot[c] = DisplayState(c);
			}
		}

		internal void Keep(Command c) { if (View != null) View.Sticky[c.StickyKey] = c; }

		public string HeaderTitle { get; set; }
		public AppletHost Host { get; set; }
		public VisualApplet Applet { get; protected set; }
		public View View { get; protected set; }
		public List<string> Messages { get; } = new List<string>();
		/// <summary>On an info viewer: whether the fields marked EditOnly may be changed.</summary>
		public bool EditMode { get; set; } = true;

		public Result AddCommand(Command cmd)
		{
			var host = Host ?? AppletHost.Current;
			cmd.View = host.Top;
			host.Commands.Add(cmd);
			return Result.Success;
		}

		/// <summary>Joins this page to an applet and its top view, as the page base does for each request.</summary>
		public void Show(VisualApplet applet)
		{
			Host = applet.Host;
			Applet = applet;
			View = Host.Views.LastOrDefault(v => v.Applet == applet);
			applet.VContext.Page = this;
		}

		// ---- finding controls ----
		public static IEnumerable<Control> Descendants(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (var d in Descendants(child)) yield return d;
			}
		}

		public IEnumerable<T> All<T>() => Descendants(this).OfType<T>();

		/// <summary>A control's posted-value key: the ids of the user controls it sits in, then its own, joined by "_".</summary>
		public static string Decorate(Control c)
		{
			var ids = new List<string> { c.ID };
			for (var p = c.Parent; p != null && !(p is System.Web.UI.Page); p = p.Parent)
				if (p is UserControl) ids.Insert(0, p.ID);
			return string.Join("_", ids);
		}

		/// <summary>The applet a control belongs to: the contained applet of a container it sits in, else the page's.</summary>
		public VisualApplet Owner(Control c)
		{
			for (var p = c; p != null; p = p.Parent)
				if (contained.TryGetValue(p, out var a)) return a;
			return Applet;
		}

		/// <summary>A control by its id or its decorated id, among the controls of an applet (any applet when null).</summary>
		public Control FindDecorated(string id, VisualApplet applet)
		{
			if (id == null) return null;
			var all = Descendants(this).Where(c => c.ID != null && (applet == null || Owner(c) == applet)).ToList();
			return all.FirstOrDefault(c => Decorate(c) == id) ?? all.FirstOrDefault(c => c.ID == id) ?? all.FirstOrDefault(c => Decorate(c).EndsWith("_" + id));
		}

		internal IEnumerable<InputControl> Inputs(VisualApplet applet) => All<InputControl>().Where(c => Owner(c) == applet);

		// ---- joining the page to its applet ----
		protected virtual bool Join()
		{
			Host = AppletHost.Current;
			Applet = Host.Find(Request.QueryString["id"]);
			View = Applet == null ? null : Host.Views.LastOrDefault(v => v.Applet == Applet && (v.Custom == (Request.QueryString["custom"] == "1")));
			if (View == null || View != Host.Top) { Leave(Host.CurrentUrl); return false; }
			return true;
		}

		/// <summary>Whether the posted event moved the user to another view.</summary>
		protected virtual bool Navigated => Host.Top != View;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Join()) return;
			try
			{
				Applet.VContext.Page = this;
				Applet.CallRetrieve();
				foreach (var c in View.Contents.ToList()) LoadContent(c.Key.Split('|')[0], c.Key.Contains("|") ? c.Key.Split('|')[1] : null, c.Value);
				Register(this);
				AfterContents();
				if (IsPostBack) { Collect(); Dispatch(); }
				else if (!View.Shown)
				{
					View.Shown = true;
					Check(Applet.CallInitialLoad());
				}
				LoadStartedContained();
			}
			catch (Exception ex) { Fail(ex); }
			if (Navigated) Leave(Host.CurrentUrl);
		}

		/// <summary>Runs when the page holds all its content, before the posted event.</summary>
		protected virtual void AfterContents() { }

		protected void Fail(Exception ex)
		{
			Console.Error.WriteLine(ex);
			AddCommand(new CmdShowMessageBox((ex.InnerException ?? ex).Message, CmdShowMessageBox.MessageBoxType.Error));
		}

		protected void Check(Result r)
		{
			if (r != null && r.HasFailed && r.Description.Length > 0) AddCommand(new CmdShowMessageBox(r.Description, CmdShowMessageBox.MessageBoxType.Error));
		}

		protected void Leave(string url)
		{
			if (leaving) return;
			leaving = true;
			SaveAll();
			Response.Redirect(url, false);
			Context.ApplicationInstance.CompleteRequest();
		}

		/// <summary>Loads a user control into a tab of a pane, or into a container when no tab is named.</summary>
		public Result LoadContent(string containerId, string tabId, string path)
		{
			Control target;
			if (tabId != null)
			{
				var pane = FindDecorated(containerId, null) as TabPane;
				var tab = pane?.Tabs.FirstOrDefault(t => t.ID == tabId);
				if (tab == null) return Result.Error("No tab " + tabId + " in " + containerId);
				if (tab.LoadedPath == path) return Result.Success;
				tab.LoadedPath = path;
				target = tab;
			}
			else target = FindDecorated(containerId, null);
			if (target == null) return Result.Error("No container " + containerId);
			target.Controls.Clear();
			var uc = LoadControl(path);
			uc.ID = "v" + (tabId ?? target.ID);
			target.Controls.Add(uc);
			if (tabId != null && View != null) View.Contents[containerId + "|" + tabId] = path;
			Register(uc);
			return Result.Success;
		}

		/// <summary>Makes the grid states and bind entries of new controls, and starts the applets containers hold.</summary>
		void Register(Control root)
		{
			foreach (var ucc in (root is UserControlContainer u0 ? new[] { u0 } : new UserControlContainer[0]).Concat(Descendants(root).OfType<UserControlContainer>()).Where(u => u.Moniker != null).ToList())
				StartContained(ucc);
			foreach (var c in (root is WxControl w0 ? new[] { w0 } : new WxControl[0]).Concat(Descendants(root).OfType<WxControl>()))
			{
				var owner = Owner(c);
				string key = Decorate(c);
				if (c.Bind != null && !(c is Grid) && !(c is GridColumn)) owner.VContext.Binds[key] = c.Bind;
				if (c is InputControl && !owner.VContext.ControlValues.ContainsKey(key))
				{
					object v;
					owner.VContext.ControlValues[key] = c is CheckBox cb ? cb.Checked : c.Bind != null && Binding.TryGet(owner.CompList, c.Bind, out v) ? v : "";
				}
				if (c is Grid g) g.State = StateOf(g);
				if (c is TabPane tp && owner.VContext.ControlValues[key] is string cur) tp.CurrentTab = cur;
			}
			foreach (var c in new[] { root }.Concat(Descendants(root)).Where(x => x.ID != null)) snapshot[c] = DisplayState(c);
		}

		internal GridState StateOf(Grid g)
		{
			var owner = Owner(g);
			string key = Decorate(g);
			var gs = owner.VContext.ControlValues[key] as GridState;
			if (gs == null)
			{
				owner.VContext.ControlValues[key] = gs = new GridState(key, g, g.Bind, owner.CompList);
				gs.Refresh(false);
			}
			return gs;
		}

		void StartContained(UserControlContainer ucc)
		{
			var parent = Owner(ucc.Parent);
			string key = "contained:" + Decorate(ucc);
			var child = Host.Find(parent.VContext.ControlValues[key] as string);
			bool fresh = child == null;
			if (fresh)
			{
				Check(Host.Create(ucc.Moniker, parent, null, out child));
				child.VContext.ControlValues.Clear();
				parent.VContext.ControlValues[key] = child.VContext.InstanceId;
			}
			contained[ucc] = child;
			child.VContext.Page = this;
			var cva = child as ContainedVisualApplet;
			ucc.Controls.Clear();
			var uc = LoadControl(cva == null ? child.PagePath + "/" + child.GetType().Name + ".ascx" : cva.ContentUrl);
			uc.ID = "v" + ucc.ID;
			ucc.Controls.Add(uc);
			if (fresh && cva != null)
			{
				Register(uc);
				Check(cva.InitViewEx(Binding.Get(parent.CompList, ucc.KeyBind), ucc));
				startedContained.Add(child);
			}
		}

		void LoadStartedContained()
		{
			for (; startedContained.Count > 0; startedContained.RemoveAt(0)) Check(startedContained[0].CallInitialLoad());
		}

		// ---- a post back ----
		void Collect()
		{
			var present = new HashSet<string>(Request.Form.GetValues("__in") ?? new string[0]);
			foreach (var c in All<InputControl>().Where(c => c.Visible && c.Enabled))
			{
				string key = Decorate(c);
				object value;
				if (c is CheckBox) { if (!present.Contains(key)) continue; value = Request.Form[key] == "1"; }
				else { if (Request.Form[key] == null) continue; value = Request.Form[key]; }
				var owner = Owner(c);
				owner.VContext.ControlValues[key] = value;
				object old;
				if (c.Bind != null && Binding.TryGet(owner.CompList, c.Bind, out old) && WxControl.Shown(old) != Converter.CastToString(value))
				{
					owner.IsClean = false;
					Check(Binding.Set(owner.CompList, c.Bind, value));
				}
			}
			foreach (var g in All<Grid>().Where(g => g.State != null && present.Contains(Decorate(g) + "$sel")))
				g.State.Select(Request.Form.GetValues(Decorate(g) + "$sel") ?? new string[0]);
		}

		protected virtual void Dispatch()
		{
			string rule = Request.Form["__rule"], tab = Request.Form["__tab"], zoom = Request.Form["__zoom"], grid = Request.Form["__grid"];
			if (rule != null)
			{
				var parts = rule.Split('|');
				var source = FindDecorated(parts[1], null);
				var owner = source == null ? Applet : Owner(source);
				owner.VContext.SourceID = parts[1];
				RunRule(owner, parts[0], parts.Length > 2 ? new object[] { parts[2] } : new object[0], parts[1]);
			}
			else if (tab != null)
			{
				var parts = tab.Split('|');
				var pane = FindDecorated(parts[0], null) as TabPane;
				var owner = Owner(pane);
				owner.VContext.ControlValues[parts[0]] = parts[1];
				pane.CurrentTab = parts[1];
				var chosen = pane.Tabs.First(t => t.ID == parts[1]);
				if (chosen.LoadedPath == null) RunTab(pane, chosen);
			}
			else if (zoom != null)
			{
				var parts = zoom.Split('|');
				var g = FindDecorated(parts[0], null) as Grid;
				var row = g.State.Rows.First(r => Converter.CastToString(r.Key) == parts[1]);
				var col = g.State.Columns.First(c => (c.ID ?? c.Bind) == parts[2]);
				object key = col.ZoomColumn != null ? row.Cells[col.ZoomColumn]?.Value : row.Cells.ByColumn(col)?.Value ?? row.Key;
				Check(Owner(g).CallChildApplet(col.Zoom, null, key));
			}
			else if (grid != null)
			{
				var parts = grid.Split('|');
				var g = FindDecorated(parts[0], null) as Grid;
				var owner = Owner(g);
				owner.VContext.SourceID = parts[0];
				var gs = g.State;
				switch (parts[1])
				{
					case "select": RunRule(owner, g.SelectRule, new object[0], parts[0]); break;
					case "add": RunRule(owner, g.AddRule, new object[0], parts[0]); break;
					case "change":
						if (gs.SelectedKey == null) AddCommand(new CmdShowMessageBox("Select a row of the grid first.", CmdShowMessageBox.MessageBoxType.Exclamation));
						else RunRule(owner, g.ChangeRule, new[] { gs.SelectedKey }, parts[0]);
						break;
					case "delete":
						gs.DeletedKeys.Clear();
						gs.DeletedKeys.AddRange(gs.SelectedKeys);
						if (g.DeleteRule != null) RunRule(owner, g.DeleteRule, new object[0], parts[0]);
						else Check(owner.CallDeleteGridRows(gs, g.Bind?.Split('.')[0]));
						break;
				}
			}
		}

		protected virtual void RunRule(VisualApplet owner, string rule, object[] args, string source)
		{
			Check(owner.Invoke(rule, args));
		}

		/// <summary>Runs the method of a tab, which fills it, then the applet's load of that tab.</summary>
		void RunTab(TabPane pane, TabPage tab)
		{
			var owner = Owner(pane);
			if (tab.Method == null) return;
			owner.VContext.SourceID = pane.ID;
			Check(owner.Invoke(tab.Method, new object[] { tab.ID }));
			if (owner is InfoViewerApplet iv) Check(iv.CallInitialLoad(tab.ID));
		}

		// ---- rendering ----
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (leaving || Applet == null) return;
			try
			{
				KeepChanges();
				var left = Carry(Host.Commands.ToList());
				foreach (var pane in All<TabPane>().ToList())
				{
					var current = pane.Tabs.FirstOrDefault(t => t.ID == pane.CurrentTab && t.TabVisible) ?? pane.Tabs.FirstOrDefault(t => t.TabVisible);
					if (current == null) continue;
					pane.CurrentTab = current.ID;
					if (current.LoadedPath == null) RunTab(pane, current);
				}
				LoadStartedContained();
				if (Navigated) { Leave(Host.CurrentUrl); return; }
				KeepChanges();
				left = Carry(left.Concat(Host.Commands).ToList());
				foreach (var g in All<Grid>()) if (g.State != null && (g.Bind != null || g.State.BoundDataUpdated)) g.State.Refresh(true);
				Fill();
				foreach (var g in All<Grid>()) g.State = StateOf(g);
			}
			catch (Exception ex) { Fail(ex); Carry(Host.Commands.ToList()); }
			var html = new StringBuilder();
			if (!string.IsNullOrEmpty(HeaderTitle)) html.Append("<h2>").Append(System.Web.HttpUtility.HtmlEncode(HeaderTitle)).Append("</h2>");
			html.Append("<p><a href=\"").Append(ResolveUrl(Host.HomeUrl)).Append("\">Start page</a></p>");
			foreach (var m in Messages) html.Append("<p><strong>").Append(System.Web.HttpUtility.HtmlEncode(m)).Append("</strong></p>");
			if (!Applet.IsClean) html.Append("<p>(changes not saved)</p>");
			(Form ?? (Control)this).Controls.AddAt(0, new LiteralControl(html.ToString()));
			SaveAll();
		}

		/// <summary>Every open applet keeps its state for the next request.</summary>
		void SaveAll()
		{
			foreach (var a in (Host ?? AppletHost.Current).Applets.Values.ToList()) a.CallSave();
		}

		/// <summary>
		/// Carries out queued commands. One that sets how a control shows is kept with the view it was
		/// queued for and carried out again whenever that view renders; what they set is no direct change of the
		/// applet's to keep. Returns those this page could not carry out.
		/// </summary>
		List<Command> Carry(List<Command> commands)
		{
			Host.Commands.Clear();
			var left = new List<Command>();
			foreach (var c in commands)
			{
				if (c.StickyKey != null && c.View != null) { c.View.Sticky[c.StickyKey] = c; if (c.View != View) continue; }
				if (!c.Apply(this)) left.Add(c);
			}
			if (View != null) foreach (var c in View.Sticky.Values.ToList()) c.Apply(this);
			foreach (var c in snapshot.Keys.ToList()) snapshot[c] = DisplayState(c);
			return left;
		}

		/// <summary>Shows each control's value: from the component it is bound to, else from the posted values.</summary>
		void Fill()
		{
			foreach (var c in All<WxControl>())
			{
				var owner = Owner(c);
				string key = Decorate(c);
				object v = null;
				bool bound = c.Bind != null && Binding.TryGet(owner.CompList, c.Bind, out v);
				if (!bound) v = owner.VContext.ControlValues[key];
				if (c is InputControl input) input.Value = v;
				else if (c is Label label && (bound || v != null)) label.Text = Converter.CastToString(v);
				else if (c is AttachmentsCtl att && bound) att.Items = v as IEnumerable;
				if (c.EditOnly && !EditMode) c.Enabled = false;
			}
		}

		protected override void OnUnload(EventArgs e)
		{
			if (Applet != null && Applet.VContext.Page == this) Applet.VContext.Page = null;
			foreach (var c in contained.Values) if (c.VContext.Page == this) c.VContext.Page = null;
			base.OnUnload(e);
		}
	}

	/// <summary>A page that shows one component, steps to the next or previous, and edits on request.</summary>
	public class InfoViewerPage : Page
	{
		protected override void OnPreRender(EventArgs e)
		{
			if (Applet != null) EditMode = true.Equals(Applet.GetStateValue("EditMode"));
			base.OnPreRender(e);
			if (Applet != null && !EditMode) Applet.ClearStateValue("EditMode");
		}

		protected override void RunRule(VisualApplet owner, string rule, object[] args, string source)
		{
			var viewer = owner as InfoViewerApplet;
			if (viewer != null && (rule == "InfoNextButtonClicked" || rule == "InfoPreviousButtonClicked"))
			{
				object key = viewer.NeighbourKey(rule == "InfoNextButtonClicked" ? 1 : -1);
				if (key == null) AddCommand(new CmdShowMessageBox("There is no " + (rule == "InfoNextButtonClicked" ? "next" : "previous") + " row in the list this was opened from.", CmdShowMessageBox.MessageBoxType.Information));
				else base.RunRule(owner, rule, new[] { key, false }, source);
			}
			else if (viewer != null && rule == "InfoEditButtonClicked") base.RunRule(owner, rule, new object[] { source }, source);
			else base.RunRule(owner, rule, args, source);
		}
	}
}
