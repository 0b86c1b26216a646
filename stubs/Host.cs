// Stand-in for the maker's host program: the start page (the module's entry applets and the signed-in
// user's to-do list), the search window, and the page that stands in for applets of other modules.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Search;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web.Host
{
	/// <summary>Joins the site to the stand-in platform: data folder, today's date and the signed-in user.</summary>
	public class Global : HttpApplication
	{
		protected void Application_Start(object sender, EventArgs e)
		{
			var settings = System.Configuration.ConfigurationManager.AppSettings;
			ServerApplication.DataDirectory = Server.MapPath("~/App_Data");
			if (!string.IsNullOrEmpty(settings["Welririx.Today"])) ServerApplication.Today = DateTime.Parse(settings["Welririx.Today"], CultureInfo.InvariantCulture);
			AccessUser.Current = new AccessUser(settings["Welririx.User"]);
		}
	}

	/// <summary>
	/// A page that shows an applet's to-do grid (gToDo) and its actions (btToDoActions), set up through
	/// its IToDoList as the host does: the grid once, the action commands on every request.
	/// </summary>
	public class ToDoListPage : Controls.Page
	{
		protected const string ToDoGrid = "gToDo";

		protected override void AfterContents()
		{
			var list = (IToDoList)Applet;
			var actions = (ActionButton)FindDecorated("btToDoActions", null);
			var commands = new MenuCommandCollection();
			Check(list.PopulateToDoListActionCommands(commands));
			foreach (var c in commands) { c.ID = "mc" + actions.Controls.Count; c.Argument = ToDoGrid; actions.Controls.Add(c); }
			if (!(Applet.VContext.ControlValues[ToDoGrid] is GridState gs) || gs.Columns.Count == 0)
			{
				Applet.VContext.ControlValues.Remove(ToDoGrid);
				Check(list.SetToDoListGridId(ToDoGrid));
				Check(list.InitializeToDoListGrid((Grid)FindDecorated(ToDoGrid, null), AccessUser.Current, new StringDictionary()));
			}
		}
	}

	public class StartPage : ToDoListPage
	{
		const string ToDoMoniker = "Welririx.CDR.BusinessLicense.LicenseReviewCheckToDoListApplet";
		const string CreateMoniker = "Welririx.CDR.BusinessLicense.CreateLicenseReviewApplet";
		/// <summary>Moniker, caption, what the field holds (an entry asking for a key opens nothing without one), and the component loaded by that key, if any.</summary>
		static readonly string[][] Entries =
		{
			new[] { "Welririx.CDR.BusinessLicense.SearchLicenseReviewsApplet", "Search reviews", "" },
			new[] { CreateMoniker, "Create a review", "licence number (optional)" },
			new[] { CreateMoniker, "Create a review for an endorsement", "endorsement key", "Welririx.CDR.BusinessLicense.Endorsement" },
			new[] { "Welririx.CDR.BusinessLicense.LicenseReviewRecordResultSearchApplet", "Record results: search", "licence number (optional)" },
			new[] { "Welririx.CDR.BusinessLicense.LicenseReviewViewerApplet", "View a review", "review key" },
			new[] { "Welririx.CDR.BusinessLicense.LicenseReviewRecordResultApplet", "Record the result of a review", "review key" },
			new[] { "Welririx.CDR.BusinessLicense.LicenseReviewDetailLogApplet", "Log of a review detail", "review detail key" },
		};

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			HeaderTitle = "License Review (stand-in start page)";
			var html = new StringBuilder("<h3>Open</h3>");
			for (int i = 0; i < Entries.Length; i++)
				html.AppendFormat("<p>{0} <input type=\"text\" name=\"arg{1}\" placeholder=\"{2}\"> <button type=\"submit\" name=\"__start\" value=\"{1}\">Open</button></p>",
					HttpUtility.HtmlEncode(Entries[i][1]), i, HttpUtility.HtmlEncode(Entries[i][2]));
			html.AppendFormat("<h3>To-do list of {0}</h3><p><button type=\"submit\" name=\"__todo\" value=\"1\">Open the to-do list page</button></p>", HttpUtility.HtmlEncode(AccessUser.Current?.Employee.EmployeeID));
			Form.Controls.Add(new LiteralControl(html.ToString()));
			Form.Controls.Add(new Grid { ID = ToDoGrid, MultiSelect = false });
			Form.Controls.Add(new ActionButton { ID = "btToDoActions", Text = "Actions" });
		}

		protected override bool Join()
		{
			Host = AppletHost.Current;
			if (!IsPostBack) Host.Home();
			Applet = Host.Find(Host.Resident);
			if (Applet == null)
			{
				VisualApplet todo;
				Check(Host.Create(ToDoMoniker, null, null, out todo));
				Applet = todo;
				Host.Resident = todo.VContext.InstanceId;
			}
			View = new View { Applet = Applet, Url = Host.HomeUrl, Shown = true };
			return true;
		}

		protected override bool Navigated => Host.Top != null;

		/// <summary>Sets up the to-do grid, and shows the signed-in user's list again each time the start page opens.</summary>
		protected override void AfterContents()
		{
			var gs = Applet.VContext.ControlValues[ToDoGrid] as GridState;
			base.AfterContents();
			if (gs != null && gs.Columns.Count > 0 && !IsPostBack) Check(((IToDoList)Applet).UpdateToDoListGrid(ToDoGrid, gs, AccessUser.Current, new StringDictionary()));
		}

		protected override void Dispatch()
		{
			if (Request.Form["__todo"] != null)
			{
				// The host opens an applet's main page: the first page its page collection names.
				BusObjPageCollection pages;
				Check(Applet.GetMainBusObjPageCollection(out pages));
				Check(Applet.SetViewPage(Applet.PagePath + "/" + pages[0].PageName));
				return;
			}
			string start = Request.Form["__start"];
			if (start == null) { base.Dispatch(); return; }
			var entry = Entries[int.Parse(start)];
			string arg = (Request.Form["arg" + start] ?? "").Trim();
			if (arg.Length == 0 && entry[2].EndsWith("key"))
			{
				AddCommand(new CmdShowMessageBox("Enter the " + entry[2] + " to open \"" + entry[1] + "\".", CmdShowMessageBox.MessageBoxType.Exclamation));
				return;
			}
			int key;
			object[] args = arg.Length == 0 ? new object[0] : int.TryParse(arg, out key) ? new object[] { key } : new object[] { arg };
			if (entry.Length > 3)
			{
				var component = (Welririx.Core.Business.IComponent)ServerApplication.NewComponent(entry[3], null, AccessUser.Current);
				component.PrimaryKey = args[0];
				Result loaded = component.LoadByKey();
				if (!loaded.IsSuccess || loaded.IsNoDataFound)
				{
					AddCommand(new CmdShowMessageBox("No " + entry[2].Replace(" key", "") + " " + arg + ".", CmdShowMessageBox.MessageBoxType.Exclamation));
					return;
				}
				args = new object[] { component };
			}
			VisualApplet applet;
			Check(Host.Start(entry[0], null, null, args, out applet));
		}
	}

	/// <summary>The search window: the applet's search form, or its custom one, with Search, Select and Close.</summary>
	public class SearchPage : Controls.Page
	{
		protected override void AfterContents()
		{
			bool custom = View.Custom;
			var active = FindDecorated(custom ? "custom" : "search", null);
			FindDecorated(custom ? "search" : "custom", null).Visible = false;
			var grid = Descendants(active).OfType<Grid>().FirstOrDefault();
			if (grid != null) Applet.VContext.ControlValues[custom ? SearchApplet.CustomGridName : SearchApplet.EditBoxGridName] = Decorate(grid);
			FindDecorated("btSelect", null).Visible = custom || Applet.ParentDelegate?.Callback != null;
			if (HeaderTitle == null) HeaderTitle = Applet.DefaultTitle ?? Applet.GetType().Name;
		}
	}

	/// <summary>Stands in for an applet of another module: names it and its arguments and returns typed values.</summary>
	public class ExternalPage : Controls.Page
	{
		static readonly string[] Kinds = { "none", "text", "number", "yes/no", "date", "grid row" };

		protected override void AfterContents()
		{
			var applet = (ExternalApplet)Applet;
			var html = new StringBuilder();
			HeaderTitle = "Applet of another part: " + applet.ExternalMoniker;
			html.Append("<p>Called with: ").Append(HttpUtility.HtmlEncode(string.Join(", ", (applet.Arguments ?? new object[0]).Select(a => a == null ? "null" : a + " (" + a.GetType().Name + ")")))).Append("</p>");
			html.Append("<p>Values it returns to the caller (a grid row is its key, or Bind=value pairs separated by ';', the first being the key):</p>");
			for (int i = 0; i < 5; i++)
			{
				html.AppendFormat("<p>{0}. <select name=\"kind{0}\">", i);
				foreach (var k in Kinds) html.AppendFormat("<option>{0}</option>", k);
				html.AppendFormat("</select> <input type=\"text\" name=\"value{0}\" size=\"60\"></p>", i);
			}
			html.Append("<button type=\"submit\" name=\"__rule\" value=\"Return|\">Return values</button> <button type=\"submit\" name=\"__rule\" value=\"Cancel|\">Cancel</button>");
			Form.Controls.Add(new LiteralControl(html.ToString()));
		}

		protected override void RunRule(VisualApplet owner, string rule, object[] args, string source)
		{
			if (rule != "Return") { base.RunRule(owner, rule, args, source); return; }
			var values = Enumerable.Range(0, 5).Select(i => new { kind = Request.Form["kind" + i], text = (Request.Form["value" + i] ?? "").Trim() })
				.Where(v => v.kind != null && v.kind != "none").Select(v => Parse(v.kind, v.text)).ToArray();
			Check(((ExternalApplet)owner).Return(values));
		}

		/// <summary>Turns a typed value into the kind the caller expects.</summary>
		public static object Parse(string kind, string text)
		{
			switch (kind)
			{
				case "number": return int.Parse(text, CultureInfo.InvariantCulture);
				case "yes/no": return text.StartsWith("y", StringComparison.OrdinalIgnoreCase) || text == "true" || text == "1";
				case "date": return DateTime.Parse(text, CultureInfo.InvariantCulture);
				case "grid row":
					var pairs = text.Split(';').Select(p => p.Split(new[] { '=' }, 2)).ToList();
					var gs = new GridState("external", pairs.Select(p => p.Length == 2 ? p[0].Trim() : "Key").ToArray());
					var table = new Welririx.Core.Data.Paging.DataTablePager();
					foreach (var c in gs.Columns) table.Columns.Add(c.Bind).ExtendedProperties["Bind"] = c.Bind;
					table.Rows.Add(pairs.Select(p => { string v = (p.Length == 2 ? p[1] : p[0]).Trim(); int n; return int.TryParse(v, out n) ? (object)n : v; }).ToArray());
					gs.AddData(table);
					gs.Select(new[] { gs.Rows[0].Key });
					return gs;
				default: return text;
			}
		}
	}
}
