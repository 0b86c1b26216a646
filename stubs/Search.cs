// Stand-in for the maker's search applet base (Welririx.Search): shows a search form (.ascx) in the
// platform's search window, turns its bound criteria into where operators, runs the query over the
// store and fills the result grid; as a picker it hands the chosen rows to its caller.
using System;
using System.Collections;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Search
{
	public class SearchApplet : ChildVisualApplet
	{
		/// <summary>The posted-value key under which the search window names its result grid.</summary>
		public const string EditBoxGridName = "__SearchGrid";
		public const string CustomGridName = "__CustomGrid";
		public const string SearchWindow = "~/Platform/Search.aspx";
		DBOperativeCollection initialWheres;

		public Result InitView(bool modal, string url) => Open(modal, false, url, null);
		public Result InitView(bool modal, bool searchNow, string url) => Open(modal, searchNow, url, null);
		public Result InitView(bool modal, bool searchNow, string url, DBOperativeCollection wheres) => Open(modal, searchNow, url, wheres);
		public Result InitView(bool modal, string url, DBOperativeCollection wheres) => Open(modal, true, url, wheres);

		Result Open(bool modal, bool searchNow, string url, DBOperativeCollection wheres)
		{
			initialWheres = wheres;
			SaveStateValue("SearchNow", searchNow);
			var view = new View { Applet = this, Url = SearchWindow, Modal = modal };
			view.Contents["search"] = url;
			Host.Push(view);
			return Result.Success;
		}

		/// <summary>A second search form over this one; the callback gets the grid state chosen there.</summary>
		public Result OpenCustomSearchWindow(EventDelegate callback, bool modal, bool searchNow, string url)
		{
			SaveStateValue("CustomSearchNow", searchNow);
			var view = new View { Applet = this, Url = SearchWindow, Modal = true, Custom = true, CustomCallback = callback };
			view.Contents["custom"] = url;
			Host.Push(view);
			return Result.Success;
		}

		bool InCustom => Host.Top != null && Host.Top.Applet == this && Host.Top.Custom;

		/// <summary>The criteria typed into the form's bound controls, each as a "starts with" condition.</summary>
		protected DBOperativeCollection Criteria(bool custom)
		{
			var wheres = new DBOperativeCollection();
			foreach (DictionaryEntry e in VContext.Binds)
			{
				string key = (string)e.Key, bind = (string)e.Value;
				if (key.StartsWith("vcustom_") != custom || CompList[bind.Split('.')[0]] != null) continue;
				if (VContext.ControlValues[key] is string text && text.Trim().Length > 0)
					wheres.Add(new IDOperativeByCommonID("", bind, ComparisonOperator.Like, text.Trim()));
			}
			return wheres;
		}

		public virtual Result PerformSearch() => PerformSearch(Criteria(false), false);

		public Result PerformSearchAddingWhereOps(DBOperativeCollection extra)
		{
			var wheres = Criteria(false);
			wheres.AddRange(extra);
			return PerformSearch(wheres, false);
		}

		protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute) =>
			Search(VContext.ControlValues[EditBoxGridName] as string, wheres, LoadGridData);

		Result Search(string gridKey, DBOperativeCollection wheres, Func<DataTablePager, GridState, Result> load)
		{
			var gs = gridKey == null ? null : VContext.ControlValues[gridKey] as GridState;
			if (gs == null) return Result.Error("The search form has no result grid");
			DataSetPager pager;
			Result r = Query.Run(null, gs.Columns.Where(c => c.Bind != null).Select(c => c.Bind), wheres, null, out pager);
			if (r.HasFailed) return r;
			return load(pager.Tables[0], gs) + r;
		}

		protected virtual Result LoadGridData(DataTablePager table, GridState gridState) => gridState.AddData(table);

		protected override Result InitialLoad()
		{
			Result r = base.InitialLoad();
			if (InCustom) return true.Equals(GetStateValue("CustomSearchNow")) ? r + OnSearch() : r;
			if (!true.Equals(GetStateValue("SearchNow"))) return r;
			return r + (initialWheres != null ? PerformSearch(initialWheres, false) : PerformSearch());
		}

		// ---- the search window's buttons ----
		public Result OnSearch() =>
			InCustom ? Search(VContext.ControlValues[CustomGridName] as string, Criteria(true), (t, g) => g.AddData(t)) : PerformSearch();

		/// <summary>Hands the grid with its chosen rows to the caller.</summary>
		public Result OnSearchSelect()
		{
			if (!InCustom) return CloseView(VContext.ControlValues[VContext.ControlValues[EditBoxGridName] as string]);
			var view = Host.Top;
			Host.Views.Remove(view);
			return view.CustomCallback == null ? Result.Success : view.CustomCallback(VContext.ControlValues[VContext.ControlValues[CustomGridName] as string]);
		}

		public Result OnSearchCancel()
		{
			if (!InCustom) return CloseView(false);
			Host.Views.Remove(Host.Top);
			return Result.Success;
		}
	}
}
