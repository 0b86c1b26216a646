// Test harness: runs applets the way the stand-in platform does, on a fresh copy of the sample data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LicenseReview.Tests
{
	public class Platform
	{
		public readonly AppletHost Host = new AppletHost();

		public Platform(string employee = "EMP01")
		{
			string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
			ServerApplication.DataDirectory = dir;
			ServerApplication.Strings = null;
			ServerApplication.Today = new DateTime(2026, 12, 13);
			Store.Current = Store.Load(Path.Combine(dir, "data.xml"));
			AccessUser.Current = new AccessUser(employee);
			AppletHost.Current = Host;
		}

		/// <summary>Opens an applet by moniker as the start page does, then shows its view.</summary>
		public T Start<T>(params object[] args) where T : VisualApplet
		{
			VisualApplet applet;
			Assert.True(Host.Start(typeof(T).FullName, null, null, args, out applet).IsSuccess);
			Show();
			return (T)applet;
		}

		/// <summary>The first showing of the view on top: its applet's InitialLoad.</summary>
		public Result Show()
		{
			var view = Host.Top;
			if (view == null || view.Shown) return Result.Success;
			view.Shown = true;
			return view.Applet.CallInitialLoad();
		}

		/// <summary>Runs a rule of an applet by name, as a button does, then shows any new view.</summary>
		public Result Rule(VisualApplet applet, string rule, params object[] args)
		{
			string id = applet.VContext.InstanceId;
			Result r = VisualApplet.CallEventProc(new VisualContext(id, null, applet.VContext.SourceID, id, null, null, null), rule, args, false);
			Show();
			return r;
		}

		/// <summary>Posts a control's value, and into the component property it is bound to.</summary>
		public void Post(VisualApplet applet, string control, object value, string bind = null)
		{
			applet.VContext.ControlValues[control] = value;
			if (bind == null) return;
			applet.VContext.Binds[control] = bind;
			Binding.Set(applet.CompList, bind, value);
		}

		/// <summary>A grid as a page posts it, with its rows selected.</summary>
		public GridState Grid(VisualApplet applet, string id, string[] binds, params object[][] rows)
		{
			var table = new Welririx.Core.Data.Paging.DataTablePager();
			foreach (var b in binds) table.Columns.Add(b).ExtendedProperties["Bind"] = b;
			foreach (var r in rows) table.Rows.Add(r);
			var gs = new GridState(id, binds);
			gs.AddData(table);
			gs.Select(rows.Select(r => r[0]));
			applet.VContext.ControlValues[id] = gs;
			return gs;
		}

		/// <summary>A search window's result grid as the page registers it (review key and result code unless other binds are given).</summary>
		public static GridState SearchGrid(VisualApplet s, string id = "vsearch_gTradeReviews", params string[] binds)
		{
			var gs = new GridState(id, binds.Length > 0 ? binds : new[] { "Review.ReviewKey", "Review.ReviewResult.Code" });
			s.VContext.ControlValues[gs.ID] = gs;
			s.VContext.ControlValues[Welririx.Search.SearchApplet.EditBoxGridName] = gs.ID;
			return gs;
		}

		public IEnumerable<string> Messages => Host.Commands.OfType<CmdShowMessageBox>().Select(m => m.Message);
		public VisualApplet Top => Host.Top?.Applet;
		public Dictionary<string, object> Row(string table, object key) => Store.Current.Table(table).Find(Store.Current.Table(table).Key, key);
	}
}
