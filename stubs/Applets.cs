// Stand-in for the maker's applet layer (Welririx.UI.Web): the applet base classes the module's
// controllers derive from, their context, and the host that keeps them per user session, opens
// their views and hands values back to their callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("LicenseReview.Tests")]

namespace Welririx.UI.Web.Events
{
	public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
	public enum PageValidationMode { Full, None, NoValidation = None }

	/// <summary>Values kept for the user's session (popup sources, filters) by key.</summary>
	public class SessionBag
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public object this[string key]
		{
			get { object v; return values.TryGetValue(key, out v) ? v : null; }
			set { values[key] = value; }
		}
		public void Remove(string key) { values.Remove(key); }
	}

	/// <summary>What an applet works in for a request: its id, page, source control, posted values and session.</summary>
	public class VisualContext
	{
		public VisualContext(string instanceId, Controls.Page page, string sourceId, string appletId, string moniker, Hashtable controlValues, SessionBag session)
		{
			InstanceId = instanceId; Page = page; SourceID = sourceId; AppletID = appletId; Moniker = moniker;
			ControlValues = controlValues ?? new Hashtable(); Session = session ?? AppletHost.Current.Session;
		}

		public string InstanceId { get; }
		public string AppletID { get; }
		public string Moniker { get; }
		public Controls.Page Page { get; set; }
		/// <summary>The control (or tab pane) that raised the running rule.</summary>
		public string SourceID { get; set; }
		public SessionBag Session { get; }
		/// <summary>Posted values by decorated control id: text, bool for check boxes, GridState for grids.</summary>
		public Hashtable ControlValues { get; }
		/// <summary>The bind path of each control that has one, by decorated id.</summary>
		public System.Collections.Specialized.OrderedDictionary Binds { get; } = new System.Collections.Specialized.OrderedDictionary();
		public IAccessUser CurrentUser => AccessUser.Current;
	}

	/// <summary>Names an applet for another: its moniker and instance id.</summary>
	public class VisualDelegate
	{
		public VisualDelegate(VisualApplet applet, EventDelegate callback) { Applet = applet; Callback = callback; }
		public VisualApplet Applet { get; }
		public EventDelegate Callback { get; }
		public string Moniker => Applet.GetType().FullName;
		public string AppletID => Applet.VContext.InstanceId;
	}

	public class BusObjPageItem
	{
		public BusObjPageItem(string pageName, string parentMoniker, string componentId) { PageName = pageName; ParentMoniker = parentMoniker; ComponentId = componentId; }
		public string PageName { get; }
		public string ParentMoniker { get; }
		public string ComponentId { get; }
	}

	/// <summary>The pages of an applet and the component each shows.</summary>
	public class BusObjPageCollection : List<BusObjPageItem> { }

	public interface IToDoList
	{
		Result SetToDoListGridId(string gridId);
		Result InitializeToDoListGrid(Grid grid, IAccessUser user, System.Collections.Specialized.StringDictionary parameters);
		Result UpdateToDoListGrid(string gridId, GridState gstate, IAccessUser user, System.Collections.Specialized.StringDictionary parameters);
		Result PopulateToDoListActionCommands(MenuCommandCollection commands);
	}

	/// <summary>One page an applet shows: the url, whether it opened modal, and what its tabs and swaps hold.</summary>
	public class View
	{
		public VisualApplet Applet;
		public string Url;
		public bool Modal, Shown, Custom;
		public EventDelegate CustomCallback;
		public readonly Dictionary<string, string> Contents = new Dictionary<string, string>();
		/// <summary>The commands that set how the view's controls show, carried out each time it renders.</summary>
		public readonly Dictionary<string, Command> Sticky = new Dictionary<string, Command>();
		public string Address => Url + (Url.Contains("?") ? "&" : "?") + "id=" + Applet.VContext.InstanceId + (Custom ? "&custom=1" : "");
	}

	/// <summary>
	/// The applets of one user session: creates them by moniker, keeps their views as a stack (the
	/// browser shows the top one), queues the commands for the next page, and closes them.
	/// </summary>
	public class AppletHost
	{
		[ThreadStatic] static AppletHost testHost;
		static AppletHost offline;
		int next;
		public readonly Dictionary<string, VisualApplet> Applets = new Dictionary<string, VisualApplet>();
		public readonly List<View> Views = new List<View>();
		public readonly List<Command> Commands = new List<Command>();
		public SessionBag Session { get; } = new SessionBag();
		public string HomeUrl { get; set; } = "~/Default.aspx";
		/// <summary>The applet that lives with the start page (the to-do list); going home keeps it.</summary>
		public string Resident { get; set; }

		/// <summary>The host of the current web session, else the one a test set, else one for the process.</summary>
		public static AppletHost Current
		{
			get
			{
				var http = System.Web.HttpContext.Current;
				if (http?.Session != null)
				{
					var h = http.Session["Welririx.AppletHost"] as AppletHost;
					if (h == null) http.Session["Welririx.AppletHost"] = h = new AppletHost();
					return h;
				}
				return testHost ?? offline ?? (offline = new AppletHost());
			}
			set { testHost = value; }
		}

		public View Top => Views.Count == 0 ? null : Views[Views.Count - 1];
		public string CurrentUrl => Top?.Address ?? HomeUrl;

		/// <summary>Creates an applet by moniker (or the stand-in for another module's), runs SetDefaultValues and the InitView its arguments fit.</summary>
		public Result Start(string moniker, VisualApplet parent, EventDelegate callback, object[] args, out VisualApplet applet)
		{
			Result r = Create(moniker, parent, callback, out applet);
			return r.IsSuccess ? applet.CallInitView(args ?? new object[0]) : r;
		}

		/// <summary>Creates an applet by moniker and runs its SetDefaultValues.</summary>
		public Result Create(string moniker, VisualApplet parent, EventDelegate callback, out VisualApplet applet)
		{
			Type t = ServerApplication.FindType(moniker);
			applet = t != null && typeof(VisualApplet).IsAssignableFrom(t) && !t.IsAbstract ? (VisualApplet)Activator.CreateInstance(t) : new ExternalApplet(moniker);
			string id = "A" + (++next);
			applet.Attach(this, id, parent == null ? null : new VisualDelegate(parent, callback));
			Applets[id] = applet;
			if (parent != null) parent.children.Add(applet);
			return applet.CallSetDefaultValues();
		}

		public VisualApplet Find(string id)
		{
			VisualApplet a;
			return id != null && Applets.TryGetValue(id, out a) ? a : null;
		}

		internal void Push(View v)
		{
			var top = Top;
			if (!v.Modal && !v.Custom && top != null && top.Applet == v.Applet && !top.Modal) Views.Remove(top);
			Views.Add(v);
		}

		/// <summary>Closes an applet and its children: cleans its state and drops its views.</summary>
		internal void Close(VisualApplet applet)
		{
			foreach (var child in applet.children.ToList()) Close(child);
			applet.CallCleanUp();
			Views.RemoveAll(v => v.Applet == applet);
			Applets.Remove(applet.VContext.InstanceId);
			applet.ParentDelegate?.Applet.children.Remove(applet);
			applet.closed = true;
		}

		/// <summary>Closes every applet and returns to the start page.</summary>
		public void Home()
		{
			foreach (var a in Applets.Values.Where(a => a.ParentDelegate == null && a.VContext.InstanceId != Resident).ToList()) Close(a);
			Views.Clear();
		}
	}

	public abstract class VisualApplet
	{
		Dictionary<string, object> state = new Dictionary<string, object>();
		internal readonly List<VisualApplet> children = new List<VisualApplet>();
		internal bool closed;
		Controls.Page offlinePage;

		public AppletHost Host { get; private set; }
		public VisualContext VContext { get; private set; }
		public VisualContext Context => VContext;
		public ComponentList CompList { get; private set; }
		public VisualDelegate ParentDelegate { get; private set; }
		public IEnumerable<VisualDelegate> ChildDelegates => children.Select(c => new VisualDelegate(c, null)).ToList();
		public IAccessUser CurrentUser => AccessUser.Current;
		public PageValidationMode PageValidationMode { get; set; }
		/// <summary>False while the page holds changes not yet saved.</summary>
		public bool IsClean { get; set; } = true;
		/// <summary>When true, a value handed back by a popup is followed by a refresh of the whole window.</summary>
		public bool PerformToWindow { get; set; } = true;
		public string DefaultTitle { get; set; }
		public string PagePath => "~/BusinessLicense";
		protected virtual string PageUrl => PagePath + "/" + GetType().Name + ".aspx";
		/// <summary>The page now showing this applet; an offline one that only queues commands when none is.</summary>
		public Controls.Page Page => VContext.Page ?? offlinePage ?? (offlinePage = new Controls.Page { Host = Host });
		public bool InViewPage => VContext.Page != null;

		internal void Attach(AppletHost host, string id, VisualDelegate parent)
		{
			Host = host;
			ParentDelegate = parent;
			VContext = new VisualContext(id, null, null, id, GetType().FullName, new Hashtable(), host.Session);
			CompList = new ComponentList { User = CurrentUser };
		}

		// ---- life cycle: the platform calls these ----
		internal Result CallSetDefaultValues() => SetDefaultValues();
		internal void CallCleanUp() => CleanUpStateSettings();
		internal Result CallInitialLoad() => InitialLoad();
		internal Result CallRetrieve() => RetrieveStateSettings();
		internal void CallSave() => SaveStateSettings();

		protected virtual Result SetDefaultValues() { CompList.User = CurrentUser; return Result.Success; }
		protected virtual Result RetrieveStateSettings()
		{
			state = VContext.Session["state:" + VContext.InstanceId] as Dictionary<string, object> ?? state;
			return Result.Success;
		}
		protected virtual void SaveStateSettings() { SaveStateSettings(true); }
		protected virtual void SaveStateSettings(bool final) { VContext.Session["state:" + VContext.InstanceId] = state; }
		protected virtual void CleanUpStateSettings() { state.Clear(); VContext.Session.Remove("state:" + VContext.InstanceId); }

		/// <summary>Runs when a view of the applet is first shown: fills its grids from their sources.</summary>
		protected virtual Result InitialLoad() => UpdateGridStates();

		public virtual Result InitView() => SetViewPage(PageUrl);
		public virtual Result InitView(object key) => InitView();
		public virtual Result OnValidate() => ValidatePageControls() ? Result.Success : Result.Error("The page holds invalid values");
		public virtual Result GetMainBusObjPageCollection(out BusObjPageCollection busObjColl)
		{
			busObjColl = new BusObjPageCollection { new BusObjPageItem(PageUrl.Substring(PageUrl.LastIndexOf('/') + 1), GetType().FullName, "") };
			return Result.Success;
		}

		/// <summary>Calls the InitView overload that fits the runtime types of the arguments.</summary>
		internal Result CallInitView(object[] args)
		{
			var best = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "InitView")
				.Select(m => new { m, score = Fit(m, args) }).Where(x => x.score >= 0).OrderByDescending(x => x.score).FirstOrDefault();
			if (best == null) return Result.Error("No InitView of " + GetType().Name + " takes these arguments");
			return Invoke(best.m, args);
		}

		/// <summary>True when a method takes all the values as one array (params, or a single object[]).</summary>
		static bool TakesArray(ParameterInfo[] ps, object[] args) =>
			ps.Length == 1 && ps[0].ParameterType.IsArray && (ps[0].IsDefined(typeof(ParamArrayAttribute), false) || ps[0].ParameterType == typeof(object[]))
			&& !(args.Length == 1 && ps[0].ParameterType.IsInstanceOfType(args[0]));

		static double Fit(MethodInfo m, object[] args)
		{
			var ps = m.GetParameters();
			if (TakesArray(ps, args))
				return args.Length == 0 || !args.All(a => a == null || ps[0].ParameterType.GetElementType().IsInstanceOfType(a)) ? -1 : 0.5;
			if (ps.Length != args.Length) return -1;
			double score = 0;
			for (int i = 0; i < ps.Length; i++)
			{
				Type p = ps[i].ParameterType;
				object a = args[i];
				if (a == null) { if (p.IsValueType) return -1; score += 1; }
				else if (a.GetType() == p) score += 3;
				else if (p.IsInstanceOfType(a)) score += p == typeof(object) ? 1 : 2;
				else return -1;
			}
			return score;
		}

		/// <summary>Runs a public method of the applet by name with the given values.</summary>
		internal Result Invoke(string method, object[] args)
		{
			var candidates = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == method).ToList();
			if (candidates.Count == 0) return Result.Error(GetType().Name + " has no rule " + method);
			args = args ?? new object[0];
			var m0 = candidates.OrderByDescending(m => Fit(m, args)).ThenByDescending(m => m.GetParameters().Length == args.Length).First();
			return Invoke(m0, args);
		}

		Result Invoke(MethodInfo m, object[] args)
		{
			var ps = m.GetParameters();
			object[] call;
			if (TakesArray(ps, args))
			{
				var arr = Array.CreateInstance(ps[0].ParameterType.GetElementType(), args.Length);
				Array.Copy(args, arr, args.Length);
				call = new object[] { arr };
			}
			else
			{
				call = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					call[i] = i < args.Length ? ConvertArg(args[i], ps[i].ParameterType) : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
			}
			try { return m.Invoke(this, call) as Result ?? Result.Success; }
			catch (TargetInvocationException e) { throw new ApplicationException(GetType().Name + "." + m.Name + " failed: " + e.InnerException.Message, e.InnerException); }
		}

		static object ConvertArg(object a, Type t)
		{
			if (a == null || t.IsInstanceOfType(a)) return a;
			if (t == typeof(int)) return Converter.CastToInt(a);
			if (t == typeof(bool)) return Convert.ToBoolean(a);
			if (t == typeof(string)) return a.ToString();
			return a;
		}

		/// <summary>Runs an applet's method by name in the given context (its AppletID names the applet).</summary>
		public static Result CallEventProc(VisualContext ctx, string methodName, object[] args, bool ignoreMissing)
		{
			var applet = AppletHost.Current.Find(ctx.AppletID);
			if (applet == null) return ignoreMissing ? Result.Success : Result.Error("No applet " + ctx.AppletID);
			if (ctx.SourceID != null) applet.VContext.SourceID = ctx.SourceID;
			if (applet.VContext.Page == null) applet.VContext.Page = ctx.Page;
			if (ignoreMissing && applet.GetType().GetMethod(methodName) == null) return Result.Success;
			return applet.Invoke(methodName, args);
		}

		// ---- state ----
		public object GetStateValue(string key) { object v; return state.TryGetValue(key, out v) ? v : null; }
		public void SaveStateValue(string key, object value) { state[key] = value; }
		public void ClearStateValue(string key) { state.Remove(key); }

		// ---- components ----
		public object NewComponent(string moniker) => ServerApplication.NewComponent(moniker, null, CurrentUser);
		public object NewComponent(string moniker, IAccessUser user) => ServerApplication.NewComponent(moniker, null, user);
		public T NewComponent<T>() => ServerApplication.NewComponent<T>(CurrentUser);

		// ---- windows ----
		Result Open(string url, bool modal)
		{
			Host.Push(new View { Applet = this, Url = url, Modal = modal });
			return Result.Success;
		}
		public Result SetViewPage(string url) => Open(url, false);
		public Result OpenWindow(string url, int width, int height) => Open(url, false);
		public Result OpenModalWindow(string url, int width, int height, string title) => Open(url, true);

		/// <summary>Opens a child applet; the callback gets the values it closes with.</summary>
		public Result CallChildApplet(string moniker, EventDelegate callback, params object[] args)
		{
			VisualApplet child;
			return Host.Start(moniker, this, callback, args, out child);
		}

		/// <summary>Closes this applet and hands the values to the caller's callback.</summary>
		public Result CloseView(params object[] values) => Close(true, values);
		public Result CloseView(bool notify, params object[] values) => Close(notify, values);

		Result Close(bool notify, object[] values)
		{
			var parent = ParentDelegate;
			Host.Close(this);
			if (notify && parent?.Callback != null && !parent.Applet.closed)
			{
				Result r = parent.Callback(values ?? new object[0]);
				parent.Applet.AfterPopup();
				return r;
			}
			return Result.Success;
		}

		internal void AfterPopup()
		{
			if (PerformToWindow) UpdateGridStates();
			PerformToWindow = true;
		}

		/// <summary>
		/// Closes the modal view on top. When it was the applet's own first view the applet closes
		/// and the values go to its caller; otherwise the applet stays and the named method runs.
		/// </summary>
		public Result CloseModalView(bool notify) => CloseModal(null, notify, new object[0]);
		public Result CloseModalView(string method, params object[] args) => CloseModal(method, true, args);
		public Result CloseModalView(params object[] values) => CloseModal(null, true, values);

		Result CloseModal(string method, bool notify, object[] args)
		{
			var top = Host.Top;
			if (top == null || top.Applet != this || !top.Modal) return Result.Success;
			bool onlyView = Host.Views.Count(v => v.Applet == this) == 1 && !(this is ContainedVisualApplet);
			if (onlyView && method == null) return Close(notify, args);
			if (onlyView) { var parent = ParentDelegate?.Applet; Close(false, args); return parent == null ? Result.Success : parent.Invoke(method, args); }
			Host.Views.Remove(top);
			return method == null ? Result.Success : Invoke(method, args);
		}

		public Result ReturnToHomePage() { Host.Home(); return Result.Success; }

		/// <summary>The callback a system popup answers: writes its first value into the control that opened it.</summary>
		public Result SystemPopupClosed(params object[] values)
		{
			if (values == null || values.Length == 0 || VContext.SourceID == null) return Result.NoDataFound;
			object v = values[0] is GridState gs ? gs.SelectedKey : values[0];
			return SetControlValue(VContext.SourceID, Converter.CastToString(v));
		}

		// ---- messages ----
		public Result OpenMessageBox(string message) => OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Information);
		public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type) => Page.AddCommand(new CmdShowMessageBox(message, type));
		public Result OpenErrorBox(Exception e) => OpenMessageBox(e.Message, CmdShowMessageBox.MessageBoxType.Error);
		public Result SetValidationMessage(string controlId, string message) => Page.AddCommand(new CmdSetValidationMsg(controlId, message));
		public Result ShowControl(string controlId, bool visible) => Page.AddCommand(new CmdSetControlAttribute(controlId, "Visible", visible));
		public Result SetControlAttribute(string controlId, string attribute, object value) => Page.AddCommand(new CmdSetControlAttribute(controlId, attribute, value));
		public Result SetCurrentTab(string tabPaneId, string tabPageId)
		{
			VContext.ControlValues[tabPaneId] = tabPageId;
			return Result.Success;
		}

		public string LoadLocalString(string key) => LoadLocalString(key, key);
		public string LoadLocalString(string key, string defaultOrArgument)
		{
			string text;
			return ServerApplication.Strings.TryGet(key, out text) ? string.Format(text, defaultOrArgument) : defaultOrArgument;
		}
		public Result LoadLocalString(ref string value, string id) => ServerApplication.Strings.LoadLocalString(ref value, this, id);

		// ---- controls and their values ----
		/// <summary>The posted-value key of a control: its id prefixed by its containers' ids; null when the page has none.</summary>
		public string GetDecoratedName(string id)
		{
			if (VContext.ControlValues.ContainsKey(id)) return id;
			foreach (var k in Keys().OrderBy(k => k.Length))
				if (k.EndsWith("_" + id)) return k;
			var c = VContext.Page?.FindDecorated(id, this);
			return c == null ? null : Controls.Page.Decorate(c);
		}

		IEnumerable<string> Keys() => VContext.ControlValues.Keys.Cast<object>().Select(k => k.ToString()).Concat(VContext.Binds.Keys.Cast<string>()).Distinct();

		public System.Web.UI.Control FindControl(string id) => VContext.Page?.FindDecorated(id, this);
		public T FindControl<T>(string id) where T : System.Web.UI.Control => FindControl(id) as T;

		public object GetControlValue(string id) => id == null ? null : VContext.ControlValues[id];
		public object GetControlValueContaining(string part)
		{
			if (part == null) return null;
			var key = Keys().Where(k => k.IndexOf(part, StringComparison.Ordinal) >= 0 && VContext.ControlValues.ContainsKey(k)).OrderBy(k => k.Length).FirstOrDefault();
			return key == null ? null : VContext.ControlValues[key];
		}
		public T GetControlValueContaining<T>(string part) where T : class => GetControlValueContaining(part) as T;
		public object GetControlValContaining(string part) => GetControlValueContaining(part);
		public T GetControlValContaining<T>(string part) where T : class => GetControlValueContaining(part) as T;

		/// <summary>Sets a control's value, and the component property it is bound to.</summary>
		public Result SetControlValue(string id, object value)
		{
			if (id == null) return Result.Error("No control");
			VContext.ControlValues[id] = value;
			var bind = VContext.Binds[id] as string;
			return bind == null ? Result.Success : Binding.Set(CompList, bind, value);
		}

		public Result SetControlValueContaining(string part, object value)
		{
			var key = Keys().Where(k => k.IndexOf(part, StringComparison.Ordinal) >= 0).OrderBy(k => k.Length).FirstOrDefault();
			return key == null ? Result.NoDataFound : SetControlValue(key, value);
		}

		/// <summary>Checks the required and typed controls of the page; a failing one gets a validation message.</summary>
		public bool ValidatePageControls()
		{
			if (PageValidationMode != PageValidationMode.Full || VContext.Page == null) return true;
			bool ok = true;
			foreach (var box in VContext.Page.Inputs(this).OfType<EditBox>().Where(b => b.Visible && b.Enabled))
			{
				string key = Controls.Page.Decorate(box);
				string text = Converter.CastToString(VContext.ControlValues[key]).Trim();
				string message = null;
				if (box.Required && text.Length == 0) message = "A value is required.";
				else if (text.Length > 0 && box.DataType == "date" && !DateTime.TryParse(text, out _)) message = "Not a date.";
				else if (text.Length > 0 && box.DataType == "number" && !double.TryParse(text, out _)) message = "Not a number.";
				if (message != null) { ok = false; SetValidationMessage(key, message); }
			}
			return ok;
		}

		// ---- grids, tabs and swapped views ----
		/// <summary>Refreshes every grid state of the applet from its source.</summary>
		public Result UpdateGridStates()
		{
			var r = Result.Success;
			foreach (var gs in VContext.ControlValues.Values.OfType<GridState>().ToList()) r += gs.Refresh(true);
			return r;
		}

		/// <summary>Deletes the grid's marked rows through their components and refreshes it; the marks stay for a caller walking them.</summary>
		protected Result DeleteGridRows(GridState gs)
		{
			var r = Result.Success;
			foreach (var key in gs.DeletedKeys.Cast<object>().ToList())
			{
				var c = gs.FindComponent(key) as IComponent;
				r += c == null ? Result.NoDataFound : c.Delete();
			}
			return r + gs.Refresh(false);
		}
		protected virtual Result DeleteGridRows(GridState gs, string compID) => DeleteGridRows(gs);
		internal Result CallDeleteGridRows(GridState gs, string compID) => DeleteGridRows(gs, compID);

		/// <summary>Puts a user control into a tab; the page loads it again on every request.</summary>
		public Result FillTab(string tabPaneId, string tabPageId, string contentPath, object options)
		{
			var view = Host.Views.LastOrDefault(v => v.Applet == this) ?? Host.Top;
			if (view == null) return Result.Error("No view to fill");
			string pane = tabPaneId.Contains("_") ? tabPaneId.Substring(tabPaneId.LastIndexOf('_') + 1) : tabPaneId;
			view.Contents[pane + "|" + tabPageId] = contentPath;
			VContext.Page?.LoadContent(pane, tabPageId, contentPath);
			return Result.Success;
		}
		public Result FillTab(string tabPaneId, string tabPageId, string contentPath) => FillTab(tabPaneId, tabPageId, contentPath, null);

		public Result SwapView(string containerId, string contentPath, out CmdSwapView cmd)
		{
			cmd = new CmdSwapView(containerId, contentPath);
			var view = Host.Views.LastOrDefault(v => v.Applet == this);
			if (view != null) view.Contents[containerId] = contentPath;
			VContext.Page?.LoadContent(containerId, null, contentPath);
			return Result.Success;
		}

		public object UnwrapArray(object key) => key is Array a && a.Length == 1 ? a.GetValue(0) : key;

		public object GetDelegateProperty(VisualDelegate d, string propertyName) =>
			d?.Applet.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(d.Applet);
	}

	public abstract class ChildVisualApplet : VisualApplet { }

	/// <summary>An applet shown inside a container of its parent's page.</summary>
	public abstract class ContainedVisualApplet : VisualApplet
	{
		/// <summary>The key of the parent's component this applet shows.</summary>
		public object PrimaryKey { get; set; }

		public virtual Result InitViewEx(object key, UserControlContainer ucc)
		{
			PrimaryKey = key;
			return Result.Success;
		}

		public override Result InitView(object key)
		{
			PrimaryKey = key;
			return Result.Success;
		}

		internal string ContentUrl => PageUrl;

		/// <summary>Reloads when the parent moves to another component.</summary>
		protected virtual Result LoadPrimaryComponent() => UpdateGridStates();
		internal Result CallLoadPrimaryComponent(object key) { PrimaryKey = key; return LoadPrimaryComponent(); }
	}

	/// <summary>An applet that shows one component at a time and steps through the grid it was opened from.</summary>
	public abstract class InfoViewerApplet : ChildVisualApplet
	{
		/// <summary>Remembers the component shown and the caller's grid, for next and previous.</summary>
		public virtual Result InitInfoViewer(object key, string componentName)
		{
			SaveStateValue("InfoViewerComponentName", componentName);
			SaveStateValue("InfoViewerInitVal", key);
			var parent = ParentDelegate?.Applet;
			var gridName = parent?.VContext.ControlValues.Cast<DictionaryEntry>().Where(e => e.Value is GridState g && g.IndexOf(key) >= 0)
				.Select(e => (string)e.Key).FirstOrDefault();
			SaveStateValue("InfoViewerGridName", gridName);
			return Result.Success;
		}

		/// <summary>The key of the row next to the one shown in the caller's grid, or null at either end.</summary>
		public object NeighbourKey(int step)
		{
			var values = ParentDelegate?.Applet.VContext.ControlValues;
			if (values == null) return null;
			object key = GetStateValue("InfoViewerInitVal");
			var grid = values[Converter.CastToString(GetStateValue("InfoViewerGridName"))] as GridState
				?? values.Values.OfType<GridState>().FirstOrDefault(g => g.IndexOf(key) >= 0);
			if (grid == null) return null;
			int i = grid.IndexOf(key);
			int j = i + step;
			return i < 0 || j < 0 || j >= grid.Rows.Count ? null : grid.Rows[j].Key;
		}

		public virtual Result InfoNextButtonClicked(object val, bool windowClosed) => Moved(val);
		public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed) => Moved(val);

		Result Moved(object val)
		{
			SaveStateValue("InfoViewerInitVal", val);
			var r = Result.Success;
			foreach (var c in children.OfType<ContainedVisualApplet>()) r += c.CallLoadPrimaryComponent(val);
			return r + UpdateGridStates();
		}

		/// <summary>Puts the page into edit mode.</summary>
		public virtual Result InfoEditButtonClicked(string editID)
		{
			SaveStateValue("EditMode", true);
			return Result.Success;
		}

		/// <summary>Runs when the content of one tab or part of the view is first shown.</summary>
		protected virtual Result InitialLoad(string id) => UpdateGridStates();
		internal Result CallInitialLoad(string id) => InitialLoad(id);
	}

	/// <summary>Stands in for an applet of another module: shows its name and arguments and returns the values the user types.</summary>
	public class ExternalApplet : ChildVisualApplet
	{
		public ExternalApplet(string moniker) { ExternalMoniker = moniker; }
		public string ExternalMoniker { get; }
		public object[] Arguments { get; private set; }

		public override Result InitView() => InitView(new object[0]);
		public override Result InitView(object key) => InitView(new[] { key });
		public Result InitView(params object[] args)
		{
			Arguments = args;
			return OpenWindow("~/Platform/External.aspx", 600, 400);
		}

		public Result Return(params object[] values) => CloseView(values);
		public Result Cancel() => CloseView(false);
	}
}
