/*
 * Provides two layers that wrap an optional next IDataAccess in a chain: a CSV-file layer and a
 * layer that adds local user views. CsvDataAccess passes transaction and metadata calls to the
 * next layer when there is one. Without one, it reads column metadata from the file's first line,
 * writes a header line for CREATE TABLE, appends delimited rows for prepared INSERTs and parses
 * the whole file on SELECT. ViewProxyDataAccess merges local user views into catalog, schema,
 * table and column listings, rewrites SELECTs that reference them, and handles CREATE, ALTER and
 * DROP LOCAL VIEW itself. LocalViewBase loads view names and queries and caches the columns it
 * derives from them. JsonViewDefinition saves every change by writing all definitions again
 * through ViewWriter2, then clears its caches so the next access reloads them.
 */
namespace ODataProvider
{
	using System;
	using System.IO;
	using EvdeFen.Sql;

	internal partial class CsvDataAccess : IDataAccess
	{
		/// <summary>
		/// Static, so opening the writer, writing, closing and dropping the file are serialized
		/// across every CsvDataAccess instance in the process, not only within one connection.
		/// </summary>
		private static object LOCK = new object();
		private static byte[] BOM_BYTES = new byte[] { 239, 187, 191 };

		/// <summary>
		/// Next layer in the chain. When null, this class answers from the CSV file itself, and the
		/// metadata calls return empty arrays.
		/// </summary>
		private IDataAccess _next;
		private IDataConnection2 context;
		/// <summary>
		/// Assigned only in Connect, so GetColumns, Select, CreateTable and Insert depend on
		/// Connect having run first.
		/// </summary>
		private string delimiter;
		/// <summary>
		/// Opened lazily by output and kept across calls until closeWriter sets it to null; every
		/// access to it happens under LOCK.
		/// </summary>
		private TextWriter writer;
		private string filename;
		/// <summary>
		/// Assigned only by PrepareQuery when there is no next layer. ExecuteQuery uses it only as
		/// a flag that allows INSERT to write.
		/// </summary>
		private IDataStatement preparedStatement;
		private bool outputBom;
		private KeyValueMap<string, TempTableStore> _columnCache = new KeyValueMap<string, TempTableStore>();

		/// <summary>
		/// next may be null; in that case every forwarding method below falls back to its
		/// file-based or empty behavior.
		/// </summary>
		public CsvDataAccess(IDataAccess next)
		{
			_next = next;
		}

		public virtual void SetConnectionProperties(IDataConnection2 context)
		{
			this.context = context;
		}

		public virtual void SetFilePath(string filename)
		{
			this.filename = filename;
		}

		public virtual bool GetAutoCommit()
		{
			// With no next layer, auto-commit is reported as on, which matches the no-op
			// transaction methods that follow.
			return _next == null || _next.GetAutoCommit();
		}

		public virtual void SetAutoCommit(bool autoCommit)
		{
			if (_next != null)
			{
				_next.SetAutoCommit(autoCommit);
			}
		}

		public virtual void BeginTransaction()
		{
			// With no next layer, transaction calls do nothing, and rows go straight to the file
			// stream whatever the commit state.
			if (_next != null)
			{
				_next.BeginTransaction();
			}
		}

		public virtual void CommitTransaction()
		{
			if (_next != null)
			{
				_next.CommitTransaction();
			}
		}

		public virtual void RollbackTransaction()
		{
			if (_next != null)
			{
				_next.RollbackTransaction();
			}
		}

		public virtual int GetIsolationLevel()
		{
			if (_next != null)
			{
				return _next.GetIsolationLevel();
			}
			// Reports level 0 when there is no next layer to ask.
			return 0;
		}

		public virtual void SetIsolationLevel(int level)
		{
			if (_next != null)
			{
				_next.SetIsolationLevel(level);
			}
		}

		/// <summary>
		/// Nothing is reset here; an open writer stays open until Disconnect.
		/// </summary>
		public virtual void Reset()
		{
		}

		public virtual CatalogInfo[] GetCatalogs()
		{
			if (_next != null)
			{
				return _next.GetCatalogs();
			}
			return new CatalogInfo[0];
		}

		public virtual SchemaInfo[] GetSchemas(string @catalog)
		{
			if (_next != null)
			{
				return _next.GetSchemas(@catalog);
			}
			return new SchemaInfo[0];
		}

		public virtual TableInfo[] GetTables(string @catalog, string schemaPattern, string tableNamePattern, string[] types)
		{
			if (_next != null)
			{
				return _next.GetTables(@catalog, schemaPattern, tableNamePattern, types);
			}
			return new TableInfo[0];
		}

		public virtual ColumnInfo[] GetColumns(string catalog, string schemaPattern, string tableNamePattern, string columnNamePattern)
		{
			if (_next != null)
			{
				return _next.GetColumns(catalog, schemaPattern, tableNamePattern, columnNamePattern);
			}

			// Used only when there is no next layer. The catalog, schema, table and column
			// patterns are ignored, and only the file's first line is read. Each value NU returns
			// for it becomes one column, with that value as both name and label, ordinal n, and
			// the same fixed remaining arguments for every column.
			TextReader reader = new StreamReader((Stream)(IRequestBody)ViewWriter.E(ViewFormat.D, filename, 2));
			ColumnInfo[] columns;
			try
			{
				string[] values = StringUtil.NU(reader.@ReadLine(), delimiter);
				columns = new ColumnInfo[values.Length];
				for (int n = 0; n < values.Length; n++)
				{
					columns[n] = new ColumnInfo(n, (string)null, (string)null, (string)null, (string)null, values[n], values[n], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, (string)null, (string)null, (System.Collections.Hashtable)null);
				}
			}
			finally
			{
				// Errors from Close are swallowed so they cannot replace an exception raised in
				// the try block or discard the columns already built.
				try
				{
					if (reader != null)
					{
						reader.Close();
					}
				}
				catch (Exception)
				{
				}
			}
			return columns;
		}

		public virtual PrimaryKeyInfo[] GetPrimaryKeys(string @catalog, string @schema, string table)
		{
			if (_next != null)
			{
				return _next.GetPrimaryKeys(@catalog, @schema, table);
			}
			return new PrimaryKeyInfo[0];
		}

		public virtual ForeignKeyInfo[] GetForeignKeys(string @catalog, string @schema, string table, int direction)
		{
			if (_next != null)
			{
				return _next.GetForeignKeys(@catalog, schema, table, direction);
			}
			return new ForeignKeyInfo[0];
		}

		public virtual IndexInfo[] GetIndexes(string @catalog, string @schema, string table)
		{
			if (_next != null)
			{
				return _next.GetIndexes(@catalog, @schema, table);
			}
			return new IndexInfo[0];
		}

		public virtual SpInfo[] GetProcedures(string @catalog, string schemaPattern, string procedureNamePattern)
		{
			if (_next != null)
			{
				return _next.GetProcedures(@catalog, schemaPattern, procedureNamePattern);
			}
			return new SpInfo[0];
		}

		public virtual SpParameterInfo[] GetProcedureParameters(string @catalog, string schemaPattern, string procedureNamePattern)
		{
			if (_next != null)
			{
				return _next.GetProcedureParameters(@catalog, schemaPattern, procedureNamePattern);
			}
			return new SpParameterInfo[0];
		}

		public virtual SpInfo[] GetFunctions(string @catalog, string schemaPattern, string functionNamePattern)
		{
			if (_next != null)
			{
				return _next.GetFunctions(@catalog, schemaPattern, functionNamePattern);
			}
			return new SpInfo[0];
		}

		public virtual SpParameterInfo[] GetFunctionParameters(string @catalog, string schemaPattern, string functionNamePattern)
		{
			if (_next != null)
			{
				return _next.GetFunctionParameters(@catalog, schemaPattern, functionNamePattern);
			}
			return new SpParameterInfo[0];
		}

		public virtual IDataStatement CreateStatement(SQLQuery query)
		{
			// The next layer's statement is preferred. A TempTableLoader is created only when
			// there is no next layer or when that layer returns null.
			IDataStatement stmt = null;
			if (_next != null)
			{
				stmt = _next.CreateStatement(query);
			}
			if (stmt == null)
			{
				stmt = new TempTableLoader(context, query);
			}
			return stmt;
		}

		public virtual PreparedResult PrepareQuery(IDataStatement stmt)
		{
			if (_next != null)
			{
				return _next.PrepareQuery(stmt);
			}
			// Stored only when no next layer exists. The null return means callers receive no
			// prepared result from this layer.
			this.preparedStatement = stmt;
			return null;
		}

		/// <summary>
		/// The statement passed here always supplies the query; a statement given to PrepareQuery
		/// only marks that one was prepared.
		/// </summary>
		public virtual IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameter, int fetchSize)
		{
			// The query always comes from stmt; a statement given to PrepareQuery is not used
			// here.
			SQLQuery query = stmt.GetQuery();
			SqlParser parser = query.GetQuery();

			// The statement kinds are tested in order: create, insert, select, drop. Only the
			// first non-null kind is handled.
			if (parser.GetCreateTable() != null)
			{
				CreateTable(parser.GetCreateTable());
			}
			else if (parser.GetInsert() != null)
			{
				// An INSERT before any PrepareQuery writes nothing and still gets the same generic
				// result as the other non-SELECT statements.
				if (this.preparedStatement != null) //Prepared Statement
				{
					Insert(parameter);
				}
			}
			else if ((parser.GetSelect() != null && !StringUtil.TL(parser.GetSelect().GetTableName(), "sys_sqlinfo")))
			{
				// Only a SELECT whose table name does not TL-match "sys_sqlinfo" reads the file;
				// that one falls through to the generic result.
				return Select();
			}
			else if (parser.GetDrop() != null)
			{
				// Whatever table the DROP names, the configured file is what gets dropped.
				Drop(filename);
			}
			// CREATE, INSERT, DROP and unmatched statements all return this same result, built
			// from H(1).
			return new ResultFactory(context, null).H(1).W();
		}

		public virtual void TestConnection()
		{
		}

		public virtual void Connect()
		{
			// File path precedence: a path set through SetFilePath wins, then the "filename"
			// property, then "_connection".
			if (StringUtil.Nm(filename))
			{
				filename = context.GetConnectionProperty("filename");
			}
			if (StringUtil.Nm(filename))
			{
				filename = context.GetConnectionProperty("_connection");
			}
			// The byte-order mark is on unless OutputBom says otherwise.
			this.outputBom = context.GetBoolProperty("OutputBom", true);
			string d = context.GetConnectionProperty("delimiter");
			// The words tab, semicolon and comma (matched through StringUtil2.f) become their
			// characters, and any other value is used as given. Example: "semicolon" gives ";",
			// while "|" stays "|". When Nm holds for the property, comma is used.
			if (StringUtil.Nm(d))
			{
				d = ",";
			}
			else if (StringUtil2.f(d, "tab"))
			{
				d = "\t";
			}
			else if (StringUtil2.f(d, "semicolon"))
			{
				d = ";";
			}
			else if (StringUtil2.f(d, "comma"))
			{
				d = ",";
			}
			this.delimiter = d;
		}

		public virtual void Disconnect()
		{
			// StreamWriter.Close flushes first, so a header line written by CreateTable without a
			// flush reaches the file at the latest here.
			closeWriter();
		}

		public virtual IDataAccess GetNext()
		{
			return _next;
		}

		public virtual void CancelQuery(IDataStatement stmt)
		{
		}

		private void CreateTable(SqlCreateTableStatement createTableNode)
		{
			// When TN reports the file already present, no header is written; an error is raised
			// unless the statement carries the if-not-exists flag.
			if (StringUtil.TN(filename))
			{
				if (!createTableNode.GetCreateIfNotExists())
				{
					throw new ConnectorException("csv", "Table already exists");
				}
				// otherwise do nothing
				return;
			}

			// The header is only the column names, in declaration order; types and constraints
			// from the statement are not written.
			SqlCollection<SqlColumnDefinition> columns = createTableNode.GetColumnDefinitions();
			ObjectList sb = new ObjectList();
			for (int i = 0; i < columns.Size(); i++)
			{
				SqlColumnDefinition column = columns.Get(i);
				sb.Add(column.ColumnName);
			}
			string line = StringUtil.Nr(new ObjectList() { sb }, delimiter, false);
			// The header line is not flushed here. It goes out with the next Insert's flush or
			// when the writer is closed.
			output(line, false);
		}

		private int Insert(QueryParameterCollection parameters)
		{
			// Values are taken by position from the bound parameters, not from the INSERT column
			// list, so parameter order must match the header order. No parameters gives a row with
			// no values. ExecuteQuery ignores the returned count of 1.
			int size = parameters == null ? 0 : parameters.Size();

			ObjectList sb = new ObjectList();
			for (int i = 0; i < size; i++)
			{
				sb.Add(parameters.Get(i).GetOriginalValue());
			}
			string line = StringUtil.Nr(new ObjectList() { sb }, delimiter, false);
			// Each row is flushed at once so it reaches the stream before the call returns.
			output(line, true);
			return 1;
		}

		private IResultSet Select()
		{
			// Every SELECT reads the whole file. This method applies no filtering, projection or
			// paging from the query.
			TextReader reader = new StreamReader((Stream)(IRequestBody)ViewWriter.E(ViewFormat.D, filename, 2));
			MetaInfo[] columns;
			ItemList<ObjectList> datalist;
			try
			{
				// The first line supplies the metadata. Since ReadLine has already consumed it,
				// the chunk loop below sends only the lines after it to the CsvWriter.
				string[] values = StringUtil.NU(reader.ReadLine(), delimiter);
				columns = new MetaInfo[values.Length];
				for (int n = 0; n < values.Length; n++)
				{
					columns[n] = new MetaInfo(n, null, null, null, null, values[n], values[n], 16, 16, 255, 0, 0, false, false, false, false, false, false, false, null, null, null);
				}

				RowCollector2 listWriter = new RowCollector2();
				// RowCollector2 is passed in as the IAliasResolver that collects the rows.
				CsvWriter writer = new CsvWriter((IAliasResolver) listWriter, delimiter, false);

				char[] buffer = new char[4096];
				int length;
				// The rest of the file is passed in chunks of up to 4096 characters; the loop ends
				// when Read returns 0.
				while ((length = reader.Read(buffer, 0, 4096)) > 0)
				{
					writer.MD(buffer, 0, length);
				}
				// Rows are taken after Ds is called, so anything the parser still holds when Ds
				// runs also appears in this list.
				writer.Ds();
				// GetRows returns null if ClearAliases was never called on the collector.
				datalist = listWriter.GetRows();
			}
			finally
			{
				try
				{
					if (reader != null)
					{
						reader.Close();
					}
				}
				catch (Exception)
				{
				}
			}
			ResultFactory result = new ResultFactory(context, null);
			// Assigning MetaInfo[] to ColumnInfo[] compiles only because MetaInfo is a ColumnInfo
			// subtype.
			ColumnInfo[] resultColumns = columns;
			return result.H(resultColumns, datalist).W();
		}

		private void Drop(string filename)
		{
			// Taking LOCK stops the file from being dropped while output or openWriter is using
			// the shared writer. The writer itself is not closed here.
			lock (LOCK)
			{
				if (StringUtil.TN(filename))
				{
					StringUtil.TH(filename);
				}
			}
		}

		private void openWriter(string filename, bool outputBom)
		{
			lock (LOCK)
			{
				// Checked again under LOCK, which output already holds (C# locks are reentrant),
				// so only one stream is created until closeWriter sets the field to null.
				if (writer == null)
				{
					StringUtil.TN(filename);
					IRequestBody output = (IRequestBody)ViewWriter.bY(ViewFormat.D, filename, 2, true);
					System.Text.Encoding encoding;
					// Encoding.UTF8 emits a byte-order mark at the start of the stream; new
					// UTF8Encoding(false) does not.
					if (outputBom)
					{
						encoding = System.Text.Encoding.UTF8;
					}
					else
					{
						encoding = new System.Text.UTF8Encoding(false);
					}
					writer = new StreamWriter((Stream)output, encoding);
				}
			}
		}

		private void output(string output, bool flush)
		{
			lock (LOCK)
			{
				if (writer == null)
				{
					openWriter(filename, this.outputBom);
				}

				// A null line still opens the writer, and so the file, but writes nothing.
				if (output != null)
				{
					writer.Write(output);

					if (flush)
					{
						writer.Flush();
					}
				}
			}
		}

		private void closeWriter()
		{
			lock (LOCK)
			{
				if (writer != null)
				{
					writer.Close();
				}
				// Set to null even when it was already null, so the next output opens a fresh
				// stream.
				writer = null;
			}
		}
	}


	/// <summary>
	/// Builds a list of rows: ResolveAlias adds a string to the current row, and ClearAliases ends
	/// that row and appends it to the list.
	/// </summary>
	internal sealed class RowCollector2 : IAliasResolver
	{
		private ItemList<ObjectList> rows;
		private ObjectList row;

		/// <summary>
		/// Starts a new row on the first value after the previous row ended.
		/// </summary>
		public void ResolveAlias(string @string)
		{
			if (row == null)
			{
				row = new ObjectList();
			}
			row.Add(@string);
		}

		public void ClearAliases()
		{
			if (rows == null)
			{
				rows = new ItemList<ObjectList>();
			}
			// If no ResolveAlias came before this call, row is still null and a null entry is
			// added to rows.
			rows.Add(row);
			row = null;
		}

		public ItemList<ObjectList> GetRows()
		{
			return rows;
		}
	}

	internal class ProviderMarker
	{
	}

	/// <summary>
	/// Returns an empty array for any arguments.
	/// </summary>
	internal class EmptyNameProvider : IKeyLookup
	{
		public virtual string[] LookupKeys(string s, string s1, string s2)
		{
			return new string[0];
		}
	}

	/// <summary>
	/// Adds local user views on top of the next data access. Metadata calls merge view entries into
	/// what the next layer reports, SELECTs that touch views are rewritten, and view DDL is handled
	/// here.
	/// </summary>
	internal class ViewProxyDataAccess : ProxyIDataAccess
	{
		private IDataConnection2 connection;
		/// <summary>
		/// Every registered UserView. CREATE, ALTER and DROP LOCAL VIEW are sent to each one in
		/// turn.
		/// </summary>
		private ItemList2<UserView> localViews;
		private string userViewsSchema;
		/// <summary>
		/// When true, GetColumns first passes the schema and, for the view schema, the table
		/// through StringUtil.GH before matching them.
		/// </summary>
		private bool supportMetaQueryFilter;

		public ViewProxyDataAccess(IDataConnection2 connection, IDataAccess next) : base(connection, next)
		{
			this.connection = connection;
			localViews = new ItemList2<UserView>();
			supportMetaQueryFilter = connection.GetBoolOption(DbOptions.SupportMetaQueryFilter, false);
		}

		public void AddLocalView(UserView view)
		{
			// For LocalViewBase views this value becomes schemaName, which GetViewColumns and
			// ResolveTable compare requests against.
			view.SetViewName(GetUserViewsSchemaName());
			localViews.Add(view);
		}

		public override CatalogInfo[] GetCatalogs()
		{
			CatalogList catalogs = null;
			if (_next != null)
			{
				catalogs = new CatalogList(_next.GetCatalogs());
			}
			if (catalogs == null)
			{
				catalogs = new CatalogList();
			}
			// The default catalog is added only when some view reports local views and u does not
			// find a catalog of that name among the next layer's entries.
			foreach (CatalogInfo catalog in GetViewCatalogs())
			{
				if (catalogs.u(catalog.GetCatalogName()) == -1)
				{
					catalogs.g(catalog);
				}
			}
			return catalogs.R();
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			SchemaInfoCollection schemas = null;
			if (_next != null)
			{
				schemas = new SchemaInfoCollection(_next.GetSchemas(catalog));
			}
			// When there is a next layer, the view schema is added only for a null catalog or one
			// that TL-matches the default catalog. Without a next layer, the view schemas are
			// returned whatever catalog was asked for.
			if (schemas != null)
			{
				string catalogName = GetDefaultCatalogName();
				if (catalog == null || StringUtil.TL(catalog, catalogName))
				{
					foreach (SchemaInfo schema in GetViewSchemas())
					{
						if (schemas.FindSchemaIndex(schema.GetCatalogName(), schema.GetSchemaName()) == -1)
						{
							schemas.g(schema);
						}
					}
				}
				return schemas.GetAllSchemas();
			}
			return GetViewSchemas();
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			string catalogName = GetDefaultCatalogName();
			string schemaName = GetUserViewsSchemaName();
			ItemList2<ColumnInfo> columns;
			if (supportMetaQueryFilter)
			{
				string unquotedSchema = StringUtil.GH(schema);
				if (catalog == null || StringUtil.TL(catalog, catalogName))
				{
					if (StringUtil.TL(unquotedSchema, schemaName))
					{
						schema = unquotedSchema;
						table = StringUtil.GH(table);
					}
				}
			}
			columns = new ItemList2<ColumnInfo>();
			if (catalog == null || StringUtil.TL(catalog, catalogName))
			{
				if (schema == null || StringUtil.TL(schema, schemaName))
				{
					string tableName = table;
					// When Nm holds for the table, the columns of every view name in every
					// UserView are gathered. Otherwise the first UserView in which TE finds the
					// name supplies them.
					if (StringUtil.Nm(tableName))
					{
						using (ItemEnumerator<UserView> views = localViews.A())
						{
							while (views.MoveNext())
							{
								UserView view = views.Current;
								foreach (string name in view.GetViewNames(UserView.ViewsKind))
								{
									columns.W(view.GetViewColumns(catalogName, schemaName, name));
								}
							}
						}
					}
					else
					{
						ColumnInfo[] found = null;
						using (ItemEnumerator<UserView> views = localViews.A())
						{
							while (views.MoveNext())
							{
								UserView view = views.Current;
								string[] names = view.GetViewNames(UserView.ViewsKind);
								int index = StringUtil.TE(names, tableName);
								if (index >= 0)
								{
									// The stored spelling of the name replaces the requested one
									// before the columns are fetched.
									tableName = names[index];
									found = view.GetViewColumns(catalogName, schemaName, tableName);
									break;
								}
							}
						}
						if (found != null)
						{
							// With a schema given, the view's columns are returned alone and the
							// next layer is not asked. With a null schema they are merged with the
							// next layer's columns.
							if (schema == null)
							{
								columns.W(found);
							}
							else
							{
								return found;
							}
						}
					}
				}
			}
			// Both remaining paths call the next layer, so this method expects _next to be set.
			if (columns.Ux() == 0)
			{
				return _next.GetColumns(catalog, schema, table, column);
			}
			ColumnInfo[] nextColumns = _next.GetColumns(catalog, schema, table, column);
			columns.W(nextColumns);
			return columns.H();
		}

		public override TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types)
		{
			TableInfoList tables = new TableInfoList();
			string catalogName = GetDefaultCatalogName();
			string schemaName = GetUserViewsSchemaName();
			// Views are listed only when types is null or contains "VIEW", and only for the
			// default catalog and the user-views schema, or for null filters.
			if (types == null || StringUtil.TA(types, "VIEW"))
			{
				if (catalog == null || StringUtil.TL(catalog, catalogName))
				{
					if (schema == null || StringUtil.TL(schema, schemaName))
					{
						if (localViews != null)
						{
							for (int i = 0; i < localViews.Ux(); i++)
							{
								string[] names = localViews.VI(i).GetViewNames(UserView.ViewsKind);
								// When the command state's P() is true, the catalog, schema and
								// view names go through Nx before being reported.
								bool upperCase = connection.GetCommandState().P();
								if (upperCase)
								{
									catalogName = StringUtil.Nx(catalogName);
									schemaName = StringUtil.Nx(schemaName);
								}
								foreach (string name in names)
								{
									if (tableName == null || StringUtil.TL(tableName, name))
									{
										string viewName = name;
										if (upperCase)
										{
											viewName = StringUtil.Nx(viewName);
										}
										tables.g(new TableInfo(catalogName, schemaName, viewName, "VIEW", null, null, false, null));
									}
								}
							}
						}
					}
				}
			}
			// The next layer is skipped only when both catalog and schema TL-match. catalogName
			// and schemaName may already have gone through Nx in the loop above.
			if (!StringUtil.TL(catalog, catalogName) || !StringUtil.TL(schema, schemaName))
			{
				if (_next != null)
				{
					tables.K(_next.GetTables(catalog, schema, tableName, types));
				}
			}
			return tables.N();
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedureName)
		{
			if (_next != null)
			{
				string catalogName = GetDefaultCatalogName();
				string schemaName = GetUserViewsSchemaName();
				// A request that TL-matches both the default catalog and the view schema returns
				// empty without asking the next layer; so does any request when there is no next
				// layer.
				if (!StringUtil.TL(catalog, catalogName) || !StringUtil.TL(schema, schemaName))
				{
					return _next.GetProcedures(catalog, schema, procedureName);
				}
			}
			return new SpInfo[0];
		}

		public override SpInfo[] GetFunctions(string catalog, string schema, string functionName)
		{
			if (_next != null)
			{
				string catalogName = GetDefaultCatalogName();
				string schemaName = GetUserViewsSchemaName();
				if (!StringUtil.TL(catalog, catalogName) || !StringUtil.TL(schema, schemaName))
				{
					return _next.GetFunctions(catalog, schema, functionName);
				}
			}
			return new SpInfo[0];
		}

		public override IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int fetchSize)
		{
			SQLQuery sqlQuery = stmt.GetQuery();
			SqlParser parser = sqlQuery.GetQuery();
			if (parser.GetSelect() != null)
			{
				// If Rewrite changes the parsed tree, the select is rebuilt as SQL in the source
				// dialect, parsed again and run through a new DataQueryBase. Otherwise the
				// statement goes to the base class unchanged.
				if (new TableRuleRewriter(false, false).Rewrite(localViews, sqlQuery.GetQuery()))
				{
					DataQueryBase query = new DataQueryBase();
					query.S(connection.GetSourceFactory());
					SqlBuilder builder = SqlBuilder.CreateBuilder(connection.GetSourceFactory().GetDialect());
					query.OOa(SqlParser.Parse(builder.Build((SqlStatement)parser.GetSelect())));
					query.u(1);
					query.Oab();
					return query.OOr(parameters);
				}
			}
			else if (parser.GetCreateView() != null)
			{
				SqlCreateViewStatement createView = parser.GetCreateView();
				// Only LOCAL views are handled here; any other CREATE VIEW falls through to the
				// base class. A column list is rejected.
				if (createView.IsLocalView())
				{
					if (createView.GetColumns() != null && createView.GetColumns().Size() > 0)
					{
						throw ErrorFactory.N("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.");
					}
					// The create is applied to every registered UserView, not only the first one.
					using (ItemEnumerator<UserView> views = localViews.A())
					{
						while (views.MoveNext())
						{
							SqlTable table = createView.GetTable();
							views.Current.CreateView(table.GetName(), createView.GetViewQuery());
						}
					}
					return new ResultFactory(connection, null).H(0).W();
				}
			}
			else if (parser.GetAlterView() != null)
			{
				SqlAlterViewStatement alterView = parser.GetAlterView();
				if (alterView.IsLocalView())
				{
					if (alterView.GetColumns() != null && alterView.GetColumns().Size() > 0)
					{
						throw ErrorFactory.N("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.");
					}
					// Like create, the alter is sent to every registered UserView.
					using (ItemEnumerator<UserView> views = localViews.A())
					{
						while (views.MoveNext())
						{
							SqlTable table = alterView.GetTable();
							views.Current.AlterView(table.GetName(), alterView.GetViewQuery());
						}
					}
					return new ResultFactory(connection, null).H(0).W();
				}
			}
			else if (parser.GetDrop() != null)
			{
				SqlDropStatement drop = parser.GetDrop();
				// Only a drop whose target type TL-matches "LOCAL VIEW" is handled here; other
				// drops go to the base class.
				if (StringUtil.TL(drop.DropTargetType(), "LOCAL VIEW"))
				{
					if (drop.GetColumns() != null && drop.GetColumns().Size() > 0)
					{
						throw ErrorFactory.N("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.");
					}
					using (ItemEnumerator<UserView> views = localViews.A())
					{
						while (views.MoveNext())
						{
							SqlTable table = drop.GetTable();
							views.Current.DropView(table.GetName());
						}
					}
					return new ResultFactory(connection, null).H(0).W();
				}
			}
			// Every statement not handled above, including a SELECT that Rewrite left unchanged,
			// runs through the base class.
			return base.ExecuteQuery(stmt, parameters, fetchSize);
		}

		public CatalogInfo[] GetViewCatalogs()
		{
			if (HasViews())
			{
				// At most one catalog, the default one, and only while some view reports local
				// views.
				return new CatalogInfo[] { new CatalogInfo(GetDefaultCatalogName(), null) };
			}
			return new CatalogInfo[0];
		}

		public SchemaInfo[] GetViewSchemas()
		{
			if (HasViews())
			{
				return new SchemaInfo[] { new SchemaInfo(GetDefaultCatalogName(), GetUserViewsSchemaName(), null) };
			}
			return new SchemaInfo[0];
		}

		/// <summary>
		/// True as soon as any registered view reports local views; false when none are registered.
		/// </summary>
		public bool HasViews()
		{
			using (ItemEnumerator<UserView> views = localViews.A())
			{
				while (views.MoveNext())
				{
					if (views.Current.HasLocalViews())
					{
						return true;
					}
				}
			}
			return false;
		}

		private string GetUserViewsSchemaName()
		{
			// Cached after the first read: the "UserViewsSchemaName" property if Nm does not hold
			// for it, else "UserViews".
			if (StringUtil.Nm(userViewsSchema))
			{
				userViewsSchema = connection.GetConnectionProperty("UserViewsSchemaName");
				if (StringUtil.Nm(userViewsSchema))
				{
					userViewsSchema = "UserViews";
				}
			}
			return userViewsSchema;
		}

		private string GetDefaultCatalogName()
		{
			// Not cached: the property is read on every call and defaults to "EvdeFen".
			string catalog = connection.GetConnectionProperty("CustomizedDefaultCatalogName");
			if (!StringUtil.Nm(catalog))
			{
				return catalog;
			}
			return "EvdeFen";
		}
	}

	internal abstract class UserView
	{
		/// <summary>
		/// Kind strings passed to GetViewNames; LocalViewBase ignores the argument.
		/// </summary>
		public static readonly string TablesKind = "TABLES";
		public static readonly string ViewsKind = "VIEWS";

		protected UserView()
		{
		}

		public abstract void SetViewName(string p0);
		public abstract string[] GetViewNames(string p0);
		public abstract ColumnInfo[] GetViewColumns(string p0, string p1, string p2);
		public abstract SqlTable ResolveTable(SqlTable p0, bool p1);
		public abstract bool HasLocalViews();
		public abstract bool CreateView(string p0, SqlQueryStatement p1);
		public abstract bool AlterView(string p0, SqlQueryStatement p1);
		public abstract bool DropView(string p0);
	}

	/// <summary>
	/// Holds parallel arrays: viewNames[i] and viewQueries[i] describe one view, and columnCache[i]
	/// holds its derived columns. Subclasses fill the first two in LoadViews.
	/// </summary>
	internal abstract class LocalViewBase : UserView
	{
		protected internal string[] viewNames;
		protected internal string[] viewQueries;
		/// <summary>
		/// Created on the first column request with the length of viewNames; each entry is filled
		/// when that view is first asked for.
		/// </summary>
		protected internal ColumnInfo[][] columnCache;
		protected internal ODataConnection2 provider;

		protected internal string schemaName;
		protected internal bool hasViews;

		protected internal abstract void LoadViews();
		protected internal abstract bool ApplyChange(int code, string definitionName, SqlQueryStatement query);

		public LocalViewBase(ODataConnection2 provider)
		{
			this.provider = provider;
		}

		public override void SetViewName(string authId)
		{
			this.schemaName = authId;
		}

		/// <summary>
		/// The argument is ignored; LoadViews runs first so the names are in place.
		/// </summary>
		public override string[] GetViewNames(string authId)
		{
			LoadViews();
			return viewNames;
		}

		public override ColumnInfo[] GetViewColumns(string catalog, string schema, string table)
		{
			LoadViews();

			// A null return means this object does not answer: Nm holds for the table, the schema
			// does not TL-match schemaName, or TE does not find the name.
			if (StringUtil.Nm(table))
			{
				return null;
			}

			if (!StringUtil.TL(schema, schemaName))
			{
				return null;
			}

			int index = StringUtil.TE(viewNames, table);
			if (index < 0)
			{
				return null;
			}

			// Sized from viewNames at first use. Whatever sets viewNames to null must also set
			// columnCache to null, as JsonViewDefinition.reset does, or the indices would no
			// longer line up.
			if (columnCache == null)
			{
				columnCache = new ColumnInfo[viewNames.Length][];
			}
			ColumnInfo[] columns = columnCache[index];
			if (columns == null)
			{
				// The view's query is executed to learn the metadata of its result, once per view
				// until the cache is cleared.
				ColumnInfo[] origin = retrieveColumns(viewQueries[index]);
				columns = new ColumnInfo[origin.Length];
				// When upper-case identifiers are on, the catalog, schema, table and each alias go
				// through Nx.
				bool isNameUpper = provider.metadataSettings.upperCaseIdentifiers;
				if (isNameUpper)
				{
					catalog = StringUtil.Nx(catalog);
					schema = StringUtil.Nx(schema);
					table = StringUtil.Nx(table);
				}
				for (int i = 0; i < origin.Length; i++)
				{
					ColumnInfo o = origin[i];
					string alias = o.GetColumnAlias();
					if (isNameUpper)
					{
						alias = StringUtil.Nx(alias);
					}
					// Each column is copied with the requested catalog, schema and table, and with
					// its alias in both name positions; the type, size and flag values come from
					// the query's metadata.
					columns[i] = ColumnInfo.CreateFrom(o, o.GetOrdinal(), catalog, schema, table, table, alias, alias, o.GetDataType(), o.GetBinaryDataType(), o.GetColumnSize(), o.GetPrecision(), o.GetScale(), o.GetIsDbGenerated(), o.GetIsOwnedByDB(), o.GetIsHidden(), o.GetIsNullable(), o.GetIsReadonly(), o.GetIsKey(), o.GetIsAutoIncrement(), o.GetDescription(), o.GetReference());
				}
				columnCache[index] = columns;
			}
			return columns;
		}

		public override SqlTable ResolveTable(SqlTable source, bool force)
		{
			LoadViews();
			// Unless force is set, only tables in this object's schema are replaced. A matching
			// view name gives a table named "NESTED_QUERY" plus the name, whose query is the
			// view's parsed select; alias, joins, table-valued function, cross apply and pivot are
			// carried over.
			if (!force && !StringUtil.TL(source.GetSchema(), schemaName))
			{
				return source;
			}
			int index = StringUtil.TE(viewNames, source.GetName());
			if (index < 0)
			{
				return source;
			}
			string viewQuery = viewQueries[index];
			SqlParser parsed = parseQuery(viewQuery);
			return SqlTable.CreateBuilder(source.GetCatalog(), source.GetSchema(), "NESTED_QUERY" + source.GetName()).SetAlias(source.GetAlias()).SetJoin(source.GetJoin()).SetNestedJoin(source.GetNestedJoin()).SetQuery(parsed.GetSelect()).SetTableValueFunction(source.GetTableValueFunction()).SetCrossApply(source.GetCrossApply()).SetPivot(source.GetPivot()).Build();
		}

		public override bool HasLocalViews()
		{
			return hasViews;
		}

		public override bool CreateView(string name, SqlQueryStatement query)
		{
			// All three changes go through ApplyChange with a kind code; DropView passes no query.
			return ApplyChange(CreateKind, name, query);
		}

		public override bool AlterView(string name, SqlQueryStatement query)
		{
			return ApplyChange(AlterKind, name, query);
		}

		public override bool DropView(string name)
		{
			return ApplyChange(DropKind, name, null);
		}

		protected internal void ValidateViewNames()
		{
			if (viewNames != null)
			{
				// The map is given StringComparer.CurrentCultureIgnoreCase. The first repeated
				// non-null name raises a ProviderException that wraps the ErrorFactory error.
				FunctionMap<string, string> sc = new FunctionMap<string, string>((System.Collections.Generic.IComparer<string>) StringComparer.CurrentCultureIgnoreCase);
				for (int i = 0; i < viewNames.Length; i++)
				{
					string tableName = viewNames[i];
					if (tableName != null)
					{
						if (sc.ContainsKey(tableName))
						{
							System.Exception e = ErrorFactory.N("SchemaProxy", "Invalid User Defined View configuration. There are multiple views with the name: {0}", new object[]{tableName});
							string message = e.InnerException.Message;
							throw new ProviderException("SchemaProxy", message, e);
						}
						sc.OF(tableName, tableName);
					}
				}
			}
		}

		public void Initialize()
		{
		}

		private ColumnInfo[] retrieveColumns(string viewQuery)
		{
			IResultSet cursor = null;
			DataQueryBase bean = null;
			// The view query must not reference any user view. It is rewritten against this view
			// alone, and rejected if the rewrite changed anything.
			SqlParser parsed = parseQuery(viewQuery);
			ItemList2<UserView> list = new ItemList2<UserView>();
			list.Add(this);
			TableRuleRewriter visitor = new TableRuleRewriter(true, false);
			visitor.Rewrite(list, parsed);
			if (visitor.IsOriginalModified())
			{
				throw ErrorFactory.N("CustomizedSchemaDataContext", "The query \"{0}\" is an invalid user defined view's query. The query contains other user defined views.", new object[]{viewQuery});
			}
			try
			{
				bean = new DataQueryBase();
				bean.S(provider);
				bean.OOa(parsed);
				bean.u(1);
				bean.Oab();
				bean.g(2);
				// Runs with an empty parameter collection, and only the result metadata is kept.
				// The finally block closes the cursor and calls bean.OaO even when this fails.
				cursor = bean.OOr(new QueryParameterCollection());
				return cursor.GetMetadata();
			}
			catch (ConnectorException e)
			{
				// Only ConnectorException is wrapped; other exceptions pass through unchanged.
				throw ErrorFactory.N("CustomizedSchemaDataContext", "Retrieving view columns failed.", e);
			}
			finally
			{
				if (cursor != null)
				{
					cursor.Close();
				}
				if (bean != null)
				{
					bean.OaO();
				}
			}
		}

		private SqlParser parseQuery(string query)
		{
			// Null text, a failed parse and a non-SELECT statement are each rejected with a
			// ViewDefinition error.
			if (query == null)
			{
				throw ErrorFactory.N("ViewDefinition", "The defined query is null.");
			}
			SqlParser select = SqlParser.Parse(query);
			if (select.failedParseException != null)
			{
				throw ErrorFactory.N("ViewDefinition", "Invalid view query. Query:{0}, Error:{1}", new object[]{select.GetOriginal(), StringUtil.CJ(select.failedParseException)});
			}
			if (select.GetSelect() == null)
			{
				throw ErrorFactory.N("ViewDefinition", "The view query must be a select query. Query:{0}.", new object[]{select.GetOriginal()});
			}
			return select;
		}

		/// <summary>
		/// Kind codes that CreateView, AlterView and DropView pass to ApplyChange.
		/// </summary>
		protected internal static readonly int CreateKind = 0;
		protected internal static readonly int AlterKind = 1;
		protected internal static readonly int DropKind = 2;
	}

	internal sealed class JsonViewDefinition : LocalViewBase, ILifecycle
	{
		private string viewRootDir;
		private bool noDefinition;
		public static JsonViewDefinition GetInstance(ODataConnection2 context, string viewRootDir)
		{
			// There is one instance per file store, under the key "JSONViewsInstance". The first
			// caller's viewRootDir is kept, and later callers' values are ignored.
			ILifecycleRegistry properties = context.GetFileStore();
			JsonViewDefinition instance = (JsonViewDefinition) properties.Resolve("JSONViewsInstance");
			if (instance != null)
			{
				return instance;
			}
			instance = new JsonViewDefinition(context, viewRootDir);
			properties.Register("JSONViewsInstance", instance);
			return instance;
		}

		public JsonViewDefinition(ODataConnection2 context, string viewRootDir) : base(context)
		{
			this.viewRootDir = viewRootDir;
			if (StringUtil.TN(viewRootDir))
			{
				noDefinition = true;
			}
			else
			{
				noDefinition = false;
			}
		}

		public override bool HasLocalViews()
		{
			return noDefinition;
		}

		protected internal override void LoadViews()
		{
			// Loads only while viewNames is null, so the result stays until reset. When TN does
			// not hold for the directory, both arrays become empty and no reader is created.
			if (viewNames == null)
			{
				if (StringUtil.TN(viewRootDir))
				{
					ViewReader reader = new ViewReader(viewRootDir, provider.GetLogger());
					try
					{
						reader.Load();
					}
					catch (Exception e)
					{
						string message = e.InnerException.Message;
						throw new ProviderException("JSONViews", message, e);
					}
					ItemList2<string> names = new ItemList2<string>();
					ItemList2<string> queries = new ItemList2<string>();
					// Names and queries are collected in reader order, which keeps the two arrays
					// aligned by index.
					while (reader.MoveNext())
					{
						names.Add(reader.CurrentName());
						queries.Add(reader.CurrentQuery());
					}
					viewNames = names.K(typeof(string));
					viewQueries = queries.K(typeof(string));

					// Runs after both arrays are assigned, so if it throws they stay set and later
					// LoadViews calls do not read the directory again.
					ValidateViewNames();
				}
				else
				{
					viewNames = new string[0];
					viewQueries = new string[0];
				}
			}
		}

		protected internal override bool ApplyChange(int code, string definitionName, SqlQueryStatement query)
		{
			LoadViews();
			// indexOf uses TL against each stored name. Create requires the name to be absent;
			// alter and drop require it to be present.
			int index = indexOf(definitionName);

			if (code == CreateKind)
			{
				if (index != -1)
				{
					throw ErrorFactory.N("CustomizedSchemaDataContext", "CREATE LOCAL VIEW failed. The local view already exists. View: {0}", new object[]{definitionName});
				}
			}
			else if (code == AlterKind)
			{
				if (index == -1)
				{
					throw ErrorFactory.N("CustomizedSchemaDataContext", "ALTER LOCAL VIEW failed. The local view does not exist. View: {0}", new object[]{definitionName});
				}
			}
			else if (code == DropKind)
			{
				if (index == -1)
				{
					throw ErrorFactory.N("CustomizedSchemaDataContext", "DROP LOCAL VIEW failed. The local view does not exist. View: {0}", new object[]{definitionName});
				}
			}

			ViewWriter2 writer = null;
			try
			{
				string queryText = null;
				if (query != null)
				{
					// The stored text is rebuilt from the parsed statement with a default builder,
					// so what is saved is that builder's rendering.
					queryText = SqlBuilder.CreateBuilder().Build(query);
				}
				writer = new ViewWriter2(viewRootDir, provider.GetLogger());
				writer.Open();
				// Writes the whole set again: each existing view is written back, the altered one
				// with its new text and the dropped one left out, and a created view is added
				// last. Example: views A and B with DROP B write only A.
				for (int i = 0; i < viewNames.Length; i++)
				{
					if (index == i)
					{
						if (code == AlterKind)
						{
							writer.WriteView(viewNames[i], queryText);
						}
						else if (code == DropKind)
						{
							// not writing
						}
					}
					else
					{
						writer.WriteView(viewNames[i], viewQueries[i]);
					}
				}
				if (code == CreateKind)
				{
					writer.WriteView(definitionName, queryText);
				}
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
			}
			// Runs only if writing finished without an exception. Clearing names, queries and the
			// column cache makes the next access reload from disk.
			reset();
			return true;
		}

		private int indexOf(string name)
		{
			if (viewNames != null)
			{
				for (int i = 0; i < viewNames.Length; i++)
				{
					if (StringUtil.TL(name, viewNames[i]))
					{
						return i;
					}
				}
			}
			return -1;
		}

		private void reset()
		{
			viewNames = null;
			viewQueries = null;
			columnCache = null;
		}
	}
}
