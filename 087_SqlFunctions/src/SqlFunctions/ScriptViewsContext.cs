/*
 * Takes its views from a script object: EnsureLoaded calls the script's listViews for the names
 * and getView for each query. All requests to change views are refused.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ScriptViewsContext : ViewDataContext
	{
		private MethodBinder binder;

		private object scriptObject;
	
		public ScriptViewsContext(ProviderConnection2 ctx, object script) : base(ctx)
		{
			scriptObject = script;
			if (scriptObject != null)
			{
				// With a script present, the context is read-only, which makes the inherited
				// ContainsViews return true.
				ReadOnly = true;
			}
		}

		/* package internal */ protected internal override void EnsureLoaded()
		{
			if (ColumnNames != null)
			{
				return;
			}
	
			// Slot 0 binds listViews with no arguments; slot 1 binds getView with one string
			// argument.
			binder = new MethodBinder(scriptObject, 2);
			binder.DefineMethod(0, "listViews");
			binder.DefineMethod(1, "getView", typeof(string));
	
			object result = binder.Invoke(0);
			// Any result other than a List<string>, including null, leaves the context with no
			// views.
			if (result is List<string>)
			{
				List<string> viewL = (List<string>)result;
				ColumnNames = viewL.ToArray();
				ViewQueries = new string[ColumnNames.Length];
	
				for (int i = 0; i < ColumnNames.Length; i++)
				{
					object view = binder.Invoke(1, ColumnNames[i]);
					if (view == null)
					{
						// A missing query is stored as an empty string; a non-null result that is
						// not a string fails the cast.
						ViewQueries[i] = "";
					}
					else
					{
						ViewQueries[i] = (string)view;
					}
				}
			}
			else
			{
				ColumnNames = new string[0];
				ViewQueries = new string[0];
			}
		}
	
		/* package internal */ protected internal override bool ExecuteViewOperation(int tp, string nm, SqlQueryStatement st)
		{
			// Create, alter and drop all return false without changing anything.
			return false;
		}
	}
}
