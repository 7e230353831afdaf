/*
 * Base for sources of user-defined views. Subclasses fill ColumnNames with view names and
 * ViewQueries with the matching SELECT text in EnsureLoaded, and this class answers name, column
 * and table lookups from those arrays. ResolveTable turns a reference to a view into a nested
 * query table. GetViewColumns learns a view's columns by running its query once and caching the
 * metadata per index. Create, alter and drop requests go to the subclass's ExecuteViewOperation
 * with an action code.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class ViewDataContext : ViewDefinition
	{
		/* package internal */ protected internal string[] ColumnNames;

		/* package internal */ protected internal string[] ViewQueries;

		/* package internal */ protected internal ColumnInfo[][] ColumnCache;

		/* package internal */ protected internal ProviderConnection2 Context;

		/* package internal */ protected internal string SchemaName;

		/* package internal */ protected internal bool ReadOnly;

		/* package internal */ protected internal static readonly int ActionCreate = 0;
		
		/* package internal */ protected internal static readonly int ActionAlter = 1;

		/* package internal */ protected internal static readonly int ActionDrop = 2;

		public ViewDataContext(ProviderConnection2 ctx)
		{
			Context = ctx;
		}

		public override void SetSchemaName(string sc)
		{
			SchemaName = sc;
		}

		public override string[] GetViewNames(string sc)
		{
			EnsureLoaded();
			return ColumnNames;
		}

		public override ColumnInfo[] GetViewColumns(string cat, string sc, string nm)
		{
			EnsureLoaded();
			// An empty name, a schema that differs from SchemaName ignoring case, or an unknown
			// view each give null.
			if (StringUtil2.IsNullOrEmpty(nm))
			{
				return null;
			}
			if (!StringUtil2.EqualsIgnoreCase(sc, SchemaName))
			{
				return null;
			}
			int index = StringUtil2.IndexOfIgnoreCase(ColumnNames, nm);
			if (index < 0)
			{
				return null;
			}
			if (ColumnCache == null)
			{
				// The cache is allocated lazily with one slot per view, indexed like ColumnNames.
				ColumnCache = new ColumnInfo[ColumnNames.Length][];
			}

			ColumnInfo[] columns = ColumnCache[index];
			if (columns == null)
			{
				ColumnInfo[] cols = ResolveViewColumns(ViewQueries[index]);
				columns = new ColumnInfo[cols.Length];
				// Normalization applies only when the columns are first built; a cached hit
				// returns them with the names from that first call.
				bool normalize = Context.Settings.NormalizeNames;

				if (normalize)
				{
					cat = StringUtil2.NormalizeName(cat);
					sc = StringUtil2.NormalizeName(sc);
					nm = StringUtil2.NormalizeName(nm);
				}

				for (int i = 0; i < cols.Length; ++i)
				{
					ColumnInfo ci = cols[i];
					// The column alias, held in the local schemaName, is passed twice to
					// CreateFrom, along with the view's name twice.
					string schemaName = ci.GetColumnAlias();

					if (normalize)
					{
						schemaName = StringUtil2.NormalizeName(schemaName);
					}

					columns[i] = ColumnInfo.CreateFrom(ci, ci.GetOrdinal(), cat, sc, nm, nm, schemaName, schemaName, ci.GetDataType(), ci.GetBinaryDataType(), ci.GetColumnSize(), ci.GetPrecision(), ci.GetScale(), ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(), ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(), ci.GetIsAutoIncrement(), ci.GetDescription(), ci.GetReference());
				}
				ColumnCache[index] = columns;
			}
			return columns;
		}

		public override SqlTable ResolveTable(SqlTable table, bool ignoreSchema)
		{
			EnsureLoaded();
			// Unless ignoreSchema is set, only tables whose schema matches SchemaName, ignoring
			// case, can be views.
			if (!ignoreSchema && !StringUtil2.EqualsIgnoreCase(table.GetSchema(), SchemaName))
			{
				return table;
			}
			int index = StringUtil2.IndexOfIgnoreCase(ColumnNames, table.GetName());
			if (index < 0)
			{
				// Returning the same object tells NestedViewExpander that nothing was replaced.
				return table;
			}
			string query = ViewQueries[index];
			SqlParser parser = GetParser(query);

			// A view named orders becomes a table named NESTED_QUERYorders. It keeps the original
			// catalog, schema, alias and join parts and carries the view's parsed SELECT, which is
			// reparsed on every resolution.
			return new SqlTable(table.GetCatalog(), table.GetSchema(), "NESTED_QUERY" + table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), parser.GetSelect(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
		}

		public override bool ContainsViews()
		{
			// The base answer is the ReadOnly flag, which ScriptViewsContext sets when it has a
			// script.
			return ReadOnly;
		}

		public override bool CreateView(string name, SqlQueryStatement st)
		{
			return ExecuteViewOperation(ActionCreate, name, st);
		}

		public override bool AlterView(string name, SqlQueryStatement st)
		{
			return ExecuteViewOperation(ActionAlter, name, st);
		}

		public override bool DropView(string name)
		{
			return ExecuteViewOperation(ActionDrop, name, null);
		}

		/* package internal */ protected internal abstract void EnsureLoaded();

		/* package internal */ protected internal abstract bool ExecuteViewOperation(int tp, string nm, SqlQueryStatement st);

		public void Flush()
		{
		}

		private ColumnInfo[] ResolveViewColumns(string view)
		{
			IResultSet rsCol = null;
			CachedSelectQuery query = null;
			SqlParser sp = GetParser(view);

			ItemList<ViewDefinition> views = new ItemList<ViewDefinition>();
			views.Add(this);
	
			// Check-only and schema-ignoring, so any name of this context's views in the query
			// counts, whatever its schema.
			NestedViewExpander expander = new NestedViewExpander(true, true);
			expander.Rewrite(views, sp);
	
			if (expander.HasTopLevelChange())
			{
				// A view may not refer to another view of the same context.
				throw ErrorFactory2.Create("CustomizedSchemaDataContext", "The query \"{0}\" is an invalid user defined view's query. The query contains other user defined views.", view);
			}
	
			try
			{
				query = new CachedSelectQuery();
				query.Initialize(Context);
				query.SetParser(sp);
				
				// Timeout and execution mode are fixed values passed to the query; only the
				// result's metadata is used.
				query.SetCommandTimeout(1);
				query.RefreshTable();
				query.SetExecutionMode(2);
				rsCol = query.ExecuteQuery2(new QueryParameterCollection());
	
				return rsCol.GetMetadata();
			}
			catch (ProviderException ce)
			{
				throw ErrorFactory2.Wrap("CustomizedSchemaDataContext", "Retrieving view columns failed.", ce);
			}
			finally
			{
				// The result set and the statement are closed whether metadata retrieval succeeds
				// or fails.
				if (rsCol != null)
				{
					rsCol.Close();
				}
				if (query != null)
				{
					query.CloseStatement();
				}
			}
		}

		private SqlParser GetParser(string view)
		{
			if (view == null)
			{
				throw ErrorFactory2.Create("ViewDefinition", "The defined query is null.");
			}

			SqlParser sp = SqlParser.Parse(view);
			// Parse errors are reported through failedParseException rather than thrown, so this
			// check comes before the SELECT check.
			if (sp.failedParseException != null)
			{
				throw ErrorFactory2.Create("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", sp.GetOriginal(), StringUtil2.GetErrorMessage(sp.failedParseException));
			}
			// Statements other than SELECT are rejected, since only a select can be nested as a
			// table.
			if (sp.GetSelect() == null)
			{
				throw ErrorFactory2.Create("ViewDefinition", "The view query must be a select query. Query:{0}.", sp.GetOriginal());
			}
			return sp;
		}
	}
}
