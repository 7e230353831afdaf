/*
 * Keeps user-defined views in a file at a given path. EnsureLoaded reads name and query pairs into
 * the base arrays. ExecuteViewOperation rewrites the whole file for a create, alter or drop, then
 * clears the arrays so the next lookup rereads the file. GetInstance shares one instance per
 * service registry.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class JsonViewsContext : ViewDataContext, IFlushable
	{
		private string path;

		private bool hasViewsFile;

		public static JsonViewsContext GetInstance(ProviderConnection2 ctx, string viewsPath)
		{
			INamedLocks registry = ctx.GetServiceRegistry();
			// Once an instance is registered, it is returned for any later viewsPath, so the first
			// caller's path stays in effect.
			JsonViewsContext instance = (JsonViewsContext)(object)registry.Lookup("JSONViewsInstance");

			if (instance != null)
			{
				return instance;
			}

			instance = new JsonViewsContext(ctx, viewsPath);
			registry.Register("JSONViewsInstance", instance);
			return instance;
		}
		
		public JsonViewsContext(ProviderConnection2 ctx, string viewsPath) : base(ctx)
		{
			path = viewsPath;

			// Checked only here; ContainsViews keeps this answer even if the file is created or
			// removed later.
			if (StringUtil2.FileExists(viewsPath))
			{
				hasViewsFile = true;
			}
			else
			{
				hasViewsFile = false;
			}
		}

		public override bool ContainsViews()
		{
			return hasViewsFile;
		}

		/* package internal */ protected internal override void EnsureLoaded()
		{
			if (ColumnNames == null)
			{
				if (StringUtil2.FileExists(path))
				{
					UserDefinedViewReader reader = new UserDefinedViewReader(path, Context.GetLogger());
					reader.Read();
				
					ItemList<string> vNames = new ItemList<string>();
					ItemList<string> vQueries = new ItemList<string>();
					while (reader.MoveNext())
					{
						// GetQuery supplies the view name and GetCurrentValue the query text,
						// which keeps both lists index-aligned.
						vNames.Add(reader.GetQuery());

						string query = reader.GetCurrentValue();
						vQueries.Add(query);
					}

					ColumnNames = vNames.ToArray(typeof(string));
					ViewQueries = vQueries.ToArray(typeof(string));
				}
				else 
				{
					// A missing file yields empty arrays rather than null, so EnsureLoaded does
					// not look again until ClearCache runs.
					ColumnNames = new string[0];
					ViewQueries = new string[0];
				}
			}
		}

		/* package internal */ protected internal override bool ExecuteViewOperation(int tp, string nm, SqlQueryStatement st)
		{
			EnsureLoaded();
	
			// Check the name is available.
			int index = GetView(nm);
			// Names match case-insensitively, so creating Orders fails when ORDERS exists.
			if (tp == ViewDataContext.ActionCreate)
			{
				if (index != -1) 
				{
					throw ErrorFactory2.Create("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", nm);
				}
			}
			else if (tp == ViewDataContext.ActionAlter)
			{
				if (index == -1)
				{
					throw ErrorFactory2.Create("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", nm);
				}
			}
			else if (tp == ViewDataContext.ActionDrop)
			{
				if (index == -1)
				{
					throw ErrorFactory2.Create("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", nm);
				}
			}
	
			UserDefinedViewWriter writer = null;
			try
			{
				string query = null;
				if (st != null)
				{
					query = SqlBuilder.CreateBuilder().Build(st);
				}
	
				writer = new UserDefinedViewWriter(path, Context.GetLogger());
				writer.BeginWrite();
	
				// Every entry is rewritten. With views A, B, C and index 1, drop writes A and C,
				// alter writes A, then B with the new query, then C, and create appends the new
				// name after all three.
				for (int i = 0; i < ColumnNames.Length; i++)
				{
					if (index == i)
					{
						if (tp == ViewDataContext.ActionAlter)
						{
							// The stored name keeps its original casing, not the casing passed in
							// nm.
							writer.WriteQuery(ColumnNames[i], query);
						}
					}
					else
					{
						writer.WriteQuery(ColumnNames[i], ViewQueries[i]);
					}
				}
	
				if (tp == ViewDataContext.ActionCreate)
				{
					writer.WriteQuery(nm, query);
				}
			}
			finally
			{
				if (writer != null)
				{
					// EndWrite runs even when a WriteQuery call throws; in that case ClearCache is
					// skipped.
					writer.EndWrite();
				}
			}

			// Dropping the arrays and ColumnCache forces the next EnsureLoaded to reread the file,
			// since indices may have shifted.
			ClearCache();
			return true;
		}

		private int GetView(string name)
		{
			if (ColumnNames != null)
			{
				for (int i = 0; i < ColumnNames.Length; i++)
				{
					if (StringUtil2.EqualsIgnoreCase(name, ColumnNames[i]))
					{
						return i;
					}
				}
			}
			return -1;
		}

		private void ClearCache()
		{
			ColumnNames = null;
			ViewQueries = null;
			ColumnCache = null;
		}
	}
}
