/*
 * Converts extra-info name/value pairs into brace-delimited text and parses such text back into a
 * flat list of names and values, using a reusable JsonReader with a ResultCollector handler.
 * SessionRegistry hands out reference-counted entries by key under a lock, creating a DefaultEntry
 * on first use and dropping it when its count reaches zero. DualTableQuery answers DUAL queries
 * from one null item, and DataSourceQuery extends it to run metadata queries either through a
 * connected SqlDataAccess chain or through MetadataDataAccess alone, with ConnectionAdapter
 * forwarding connection calls and overriding a few answers. NextPageExecutor runs a query taken
 * from a cache request, writes column schema and rows, and stamps a page token into a row.
 * ReflectedTokenStore and TokenStoreFactory2 bind token-store methods by reflection.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
using System.Reflection;

namespace DataAccess
{
  internal sealed partial class ExtraInfoFormatter
  {
		/// <summary>
		/// Shared by every SerializeExtraInfo call on this instance: allocated with capacity 100 on
		/// the first call and truncated to length zero at the start of each later call.
		/// </summary>
		private TextBuffer buffer;
		/// <summary>
		/// Created and configured on the first ParseQuery call only; later calls reuse the same
		/// reader.
		/// </summary>
		private JsonReader reader;

		/// <summary>
		/// Create a javascript string from IExtraInfo.
		/// </summary>
		/// <param name="info">null or IExtraInfo </param>
		/// <returns>null or javascript string</returns>
		public string SerializeExtraInfo(IExtraInfo info) {
			// A null info gives null, not an empty object.
			if (info == null)
			{
				return null;
			}
			if (string.ReferenceEquals(buffer, null))
			{
				buffer = new TextBuffer(100);
			}
			else
			{
				// Truncating rather than reallocating keeps the capacity grown by earlier calls.
				buffer.Truncate(0);
			}
			buffer.Append('{');
			// A null name array skips the loop, so only the opening brace is in the buffer.
			string[] names = info.ListExtraInfoNames();
			for (int i = 0; names != null && i < names.Length; i++)
			{
				string name = names[i];
				string value = info.GetExtraInfo(name);
				// Names whose value is null are left out of the output entirely.
				if (value != null)
				{
					// The separator is written before each emitted pair whose index is above zero.
					if (i > 0)
					{
						buffer.Append(',');
					}
					// Name and value are both written through StringUtil.Cd with the same flag,
					// appending straight into the buffer.
					StringUtil.Cd(name, true, buffer);
					buffer.Append(':');
					StringUtil.Cd(value, true, buffer);
				}
			}

			string result = null;
			// A length of 1 means only "{" was written, so no pair had a value and null is
			// returned instead of "{}". Example: names {"a"} with value null leaves "{" and
			// returns null; with value "x" the pair is written and "}" is appended.
			if (buffer.GetLength() > 1)
			{
				buffer.Append('}');
				result = buffer.ToString();
			}
			return result;
			}

		/// <summary>
		/// Return the references defined in the javascript.
		/// </summary>
		/// <param name="str"> javascript </param>
		/// <returns>list of references</returns>
		public IList<string> ParseQuery(string str) {
			// Null or empty text returns null rather than an empty list.
			if (StringUtil.IsNullOrEmpty(str))
			{
				return null;
			}
			// The b(false) call and the three option strings are applied only when the reader is
			// first created.
			if (string.ReferenceEquals(reader, null))
			{
				reader = new JsonReader();
				reader.b(false);
				reader.V("CacheContent=false");
				reader.V("FireEventsOnBrackets=false");
				reader.V("StringProcessingOptions=3");
			}
			else
			{
				// Later calls use a() on the existing reader instead of building and configuring a
				// new one.
				reader.a();
			}
			// A fresh collector per call keeps results and errors of earlier parses out of this
			// one.
			ResultCollector listener = new ResultCollector();
			// The collector is handed to the reader through f before the text is given to T.
			reader.f(listener);
			reader.T(str);
			// An error recorded through SetError is rethrown only after T returns; if several were
			// recorded, the last one is thrown.
			Exception e = listener.GetError();
			if (e != null)
			{
				throw e;
			}
			// The list alternates field name and value: even indexes hold names, odd indexes the
			// text. Example: two recorded values give [field1, text1, field2, text2].
			return listener.GetResults();
		}

		internal sealed partial class ResultCollector : IJsonHandler, IChangeSink
		{
			/// <summary>
			/// Flat list receiving two entries per RecordValue call.
			/// </summary>
			private readonly IList<string> values;
			private readonly TextBuffer text;
			/// <summary>
			/// Holds the last error passed to SetError; null when none occurred.
			/// </summary>
			private System.Exception error;
			/// <summary>
			/// Set by BeginField; stays null if RecordValue comes before any BeginField.
			/// </summary>
			private string currentField;

			public ResultCollector()
			{
				this.values = new List<string>();
				text = new TextBuffer(100);
			}

			public System.Exception GetError()
			{
				return error;
			}

			public IList<string> GetResults()
			{
				return this.values;
			}

			/// <summary>
			/// Pieces are concatenated until the next BeginField clears the buffer.
			/// </summary>
			public void AppendText(string str)
			{
				text.Append(str);
			}

			public void OnDocumentStart()
			{
			}

			/// <summary>
			/// The str argument is not used; the stored value is the text accumulated since the
			/// last BeginField. The text is not cleared here, so two RecordValue calls with no
			/// BeginField between them store the same text twice.
			/// </summary>
			public void RecordValue(string str)
			{
				this.values.Add(currentField);
				this.values.Add(text.ToString());
			}

			/// <summary>
			/// The num argument is not kept; only the message survives in the new exception.
			/// </summary>
			public void SetError(int num, string str)
			{
				error = new Exception(str);
			}

			public void OnNodeStart(string str)
			{
			}

			public void OnNodeEnd(string str)
			{
			}

			public void OnDocumentEnd()
			{
			}

			public void BeginField(string str)
			{
				currentField = str;
				// Clearing here is what separates one field's text from the next.
				text.Truncate(0);
			}
		}
	}
    /*
      Provide shared, reference counted entries by key.
     */
    internal sealed class SessionRegistry
  {
		/// <summary>
		/// Both Acquire and Release lock on this map, so lookups, insertions and removals never
		/// interleave.
		/// </summary>
		private KeyValueMap<string, RefCountedEntry> entries = new KeyValueMap<string, RefCountedEntry>();

		/// <summary>
		/// Increment the usage count and return an entry.
		/// </summary>
		/// <param name="key"></param>
		/// <returns>entry with increased usage count</returns>
		public RefCountedEntry Acquire(string key) {
			// Creation and AddRef happen under one lock, so a concurrent Release cannot remove a
			// new entry before its count is raised.
			lock (entries)
			{
				if (!entries.ContainsKey(key))
				{
					// A new entry starts with a count of zero, and the AddRef below raises it to
					// one.
					entries.x(key, new DefaultEntry());
				}
				RefCountedEntry qc = entries.J(key);
				qc.AddRef();
				return qc;
			}
		}

		/// <summary>
		/// Decrement the usage count and delete the entry if zero.
		/// </summary>
		/// <param name="key"></param>
		public void Release(string key) {
			lock (entries)
			{
				RefCountedEntry qc = entries.J(key);
				// A null lookup result skips the decrement. Example: two Acquire calls then one
				// Release leave the count at 1 and the entry in place; a second Release reaches 0
				// and removes it, so the next Acquire builds a fresh DefaultEntry with new
				// objects.
				if (qc != null && qc.ReleaseRef() == 0)
				{
					entries.k(key);
				}
			}
		}
	}
	/// <summary>
	/// Each instance owns two objects created once in the constructor and hands back the same one
	/// from every call, whatever the arguments, so all callers sharing an entry from
	/// SessionRegistry share those objects.
	/// </summary>
	internal sealed class DefaultEntry : RefCountedEntry
  {
		private object readerLock;
		private object completionTracker;

		/// <summary>
		/// Create an instance.
		/// </summary>
		public DefaultEntry()
		{
			readerLock = new object();
			completionTracker = new object();
		}

		/// <summary>
		/// Return the completion tracker.
		/// </summary>
		/// <param name="catalog"></param>
		/// <param name="schema"></param>
		/// <param name="tableName"></param>
		/// <param name="id"></param>
		/// <returns>completion tracker</returns>
		public override object CreateFirst(string catalog, string schema, string tableName, string id) {
			// The catalog, schema, table and id arguments are ignored.
			return completionTracker;
		}

		/// <summary>
		/// Return the reader lock.
		/// </summary>
		/// <param name="catalog"></param>
		/// <param name="schema"></param>
		/// <param name="tableName"></param>
		/// <param name="id"></param>
		/// <returns>reader lock</returns>
		public override object CreateSecond(string catalog, string schema, string tableName, string id) {
			return readerLock;
		}
	}
	/// <summary>
	/// Manage the result of a query.
	/// </summary>
	internal abstract class RefCountedEntry : IFactory
  {
		/// <summary>
		/// Changed only through Interlocked, so AddRef and ReleaseRef are atomic even when called
		/// outside the registry lock.
		/// </summary>
		private int refCount;

		/// <summary>
		/// Return the completion state tracker.
		/// </summary>
		/// <param name="catalog"></param>
		/// <param name="schema"></param>
		/// <param name="tableName"></param>
		/// <param name="id"></param>
		/// <returns>object</returns>
		public abstract object CreateFirst(string catalog, string schema, string tableName, string id);

		/// <summary>
		/// Return the object used to synchronize queries.
		/// </summary>
		/// <param name="catalog"></param>
		/// <param name="schema"></param>
		/// <param name="tableName"></param>
		/// <param name="id"></param>
		/// <returns>object</returns>
		public abstract object CreateSecond(string catalog, string schema, string tableName, string id);

		/// <summary>
		/// Increment the number of users.
		/// </summary>
		public void AddRef()
		{
			System.Threading.Interlocked.Increment(ref refCount);
		}

		/// <summary>
		/// Decrement the number of users.
		/// </summary>
		/// <returns>the count of users</returns>
		public int ReleaseRef()
		{
			// Returns the count after the decrement; SessionRegistry removes the entry when this
			// reaches 0.
			return System.Threading.Interlocked.Decrement(ref refCount);
		}
	}
    /// <summary>
    /// Resolves the statement's table and builds a column map only for a table named DUAL, then
    /// serves results built from one null item.
    /// </summary>
    internal class DualTableQuery : QueryExecutor
  {
		/// <summary>
		/// The table resolved during RefreshTable; ExecuteResult reads its alias, so RefreshTable
		/// must run first.
		/// </summary>
		protected internal SqlTable sqlTable;
		/// <summary>
		/// Static and filled once under syncRoot, then shared by all instances; the arguments of
		/// the first caller decide its contents.
		/// </summary>
		private static ColumnInfo[] dualColumns = null;
		protected internal static object syncRoot = new object();

		public DualTableQuery()
		{
		}

		protected internal override void RefreshTable() {
			base.RefreshTable();
			// Normalization runs before the table is resolved, so resolution sees the normalized
			// statement.
			Normalize(Parser);
			sqlTable = ResolveTableForParser();
			// TableCache is assigned before ApplyMetaFilter receives this query below. Catalog and
			// schema are passed empty, and the map gets an entry only when the name passes
			// StringSlicer.o against "DUAL".
			this.TableCache = BuildTableMap("", "", sqlTable.GetName(), null);
			// The parser is replaced only when the table has a name and the statement has a select
			// part.
			if (!StringUtil.IsNullOrEmpty(sqlTable.GetName()) && Parser.GetSelect() != null)
			{
				ReplaceParser(WildcardExpander.ApplyMetaFilter(Parser, this));
			}
		}

		protected internal override IResultSet ExecuteResult() {
			SqlQueryStatement ff = Parser.GetSelect();
			// When present, the alias becomes the table alias of every copied column; otherwise
			// each column keeps its table name there.
			string alias = sqlTable.HasAlias() ? sqlTable.GetAlias() : null;
			ColumnInfoCollection columns = GetDualColumns(null, null, "dual");
			ColumnInfoCollection clone = new ColumnInfoCollection();
			foreach (ColumnInfo ci in columns.GetCount())
			{
				// Each column is copied with its ordinal, table name, alias-or-table name, and its
				// column name used twice.
				clone.f(MetaInfo.CreateFrom(ci.GetOrdinal(), ci.GetTableName(), StringUtil.IsNullOrEmpty(alias) ? ci.GetTableName() : alias, ci.GetColumnName(), ci.GetColumnName(), ci));
			}
			ObjectList item = new ObjectList();
			// One item holding null is the only data handed to the result set builder.
			item.Add(null);
			IResultSet rs = new ResultSetBuilder(Connection, null).ApplySingleColumnFilter(clone.GetCount(), item).GetResultSet();
			FormulaContext2 info = new FormulaContext2(Connection, null, new ColumnInfo[0]);
			// SourceResolvesFunctions is set to "Disable", the same value
			// ConnectionAdapter.GetDbOption reports for that option.
			info.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
			WrapperResultSet rc = new WrapperResultSet(Connection, ff, rs);
			rc.SetColumnResolver(new AliasColumnResolver(rs.GetMetadata()));
			rc.SetRowState(info);
			rc.SetUseAlias(false);
			// Prepare is called only after the resolver, row state and alias flag are set.
			rc.Prepare();
			return rc;
		}

		protected internal virtual KeyValueMap<string, ColumnInfoCollection> BuildTableMap(string catalog, string schema, string tablename, ItemList2<SqlJoin> joins) {
			KeyValueMap<string, ColumnInfoCollection> holders = new KeyValueMap<string, ColumnInfoCollection>();
			// Any other table name produces an empty map; the key and the name passed on are
			// lowercased.
			if (StringSlicer.o(tablename, "DUAL"))
			{
				holders.x(tablename.ToLower(), GetDualColumns(catalog, schema, tablename.ToLower()));
			}
			return holders;
		}

		/// <summary>
		/// The lock covers only the lazy creation; each call then wraps the shared array in a new
		/// collection.
		/// </summary>
		private ColumnInfoCollection GetDualColumns(string catalog, string schema, string tablename) {
			lock (syncRoot)
			{
				if (dualColumns == null)
				{
					dualColumns = TypeNames.V(catalog, schema, tablename);
				}
			}
			return new ColumnInfoCollection(dualColumns);
		}
	}
	/// <summary>
	/// Implement Any Data EvdeFen.Sql.IDataStatement.
	/// </summary>
	internal sealed partial class DataSourceQuery : DualTableQuery
  {
		/// <summary>
		/// Each access is created lazily and cached separately; GetDataAccess picks one by
		/// needsConnection.
		/// </summary>
		private IDataAccess localAccess;
		private IDataAccess connectedAccess;
		/// <summary>
		/// Starts from the constructor argument (true by default); RefreshTable clears it for a
		/// simple SELECT *, after which GetDataAccess and BuildTableMap use the metadata-only
		/// access.
		/// </summary>
		private bool needsConnection;
		/// <summary>
		/// Created once and shared by every DataStatement and data access of this query.
		/// </summary>
		private ConnectionAdapter connectionAdapter;

		/// <summary>
		/// Create an instance.
		/// </summary>
		/// <param name="needsConnection"></param>
		public DataSourceQuery(bool needsConnection)
		{
			this.needsConnection = needsConnection;
		}

		/// <summary>
		/// Create an instance.
		/// </summary>
		public DataSourceQuery() : this(true)
		{
		}

		/// <summary>
		/// ivh stays true while BeforePrepare, BeforeBind and RefreshTable run in that order, and
		/// the finally block clears it even when a step throws. The new DataStatement is left in
		/// base.Statement; the method itself returns null.
		/// </summary>
		public override EvdeFen.Sql.IDataStatement PrepareStatement() {
			ivh = true;
			try
			{
				BeforePrepare();
				BeforeBind();
				RefreshTable();
				base.Statement = new DataStatement(GetConnectionAdapter(), new EvdeFen.Sql.SQLQuery(base.Parser, 1));
				return null;
			}
			finally
			{
				ivh = false;
			}
		}

		/// <summary>
		/// Return whether normalization is used.
		/// </summary>
		/// <returns>whether normalization is used.</returns>
		public override bool UsesNormalization() {
			return false;
		}

		protected internal override void RefreshTable() {
			if (needsConnection)
			{
				// Connected mode: the table is resolved before the select is tested, and both
				// branches expand the statement through ApplyMetaFilter.
				sqlTable = ResolveTableForParser();
				// A statement such as "SELECT * FROM t" qualifies and switches this query to
				// metadata-only mode, skipping PreEvaluate and Normalize; adding a WHERE clause
				// sends it down the full path below.
				if (IsSimpleSelectAll(base.Parser.GetSelect()))
				{
					ReplaceParser(WildcardExpander.ApplyMetaFilter(base.Parser, this));
					needsConnection = false;
					return;
				}
				ReplaceParser(WildcardExpander.ApplyMetaFilter(base.Parser, this));
				PreEvaluate();
				Normalize(base.Parser);
			}
			else
			{
				// When the connection supports only catalog or schema, criteria on the unsupported
				// level are removed: catalogs only removes SchemaName, schemas only removes
				// CatalogName. If both flags are equal, names stays null and nothing is removed.
				if (Connection.GetBoolOption(DbOptions.SupportsOnlyCatalogOrSchema, false))
				{
					bool catalog = Connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
					bool schema = Connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
					string[] names = null;
					if (catalog && !schema)
					{
						names = new string[] {"SchemaName"};
					}
					else if (!catalog & schema)
					{
						names = new string[] {"CatalogName"};
					}
					if (names != null && names.Length != 0)
					{
						new CriteriaColumnRemover(names).Modify(base.Parser);
					}
				}
				// The base refresh runs after the criteria are pruned, so it sees the modified
				// statement.
				base.RefreshTable();
			}
		}

		/// <summary>
		/// Prepare the connection to check the privileges.
		/// </summary>
		protected internal override void BeforePrepare() {
			// Every source table is checked, and any one named sys_connection_properties or
			// sys_connection_props per StringUtil.Iq marks the statement.
			base.BeforePrepare();
			/* Check the privileges on the requested source columns */
			SqlCollection<SqlTable> tables = SqlUtilities.GetSourceTables(base.Parser.GetStatement());
			bool isInfoTable = false;
			foreach (EvdeFen.Sql.SqlTable table in tables)
			{
				isInfoTable = isInfoTable || StringUtil.Iq("sys_connection_properties", table.GetName()) || StringUtil.Iq("sys_connection_props", table.GetName());
			}
			// The exception is raised only when ivg is set, the SelectIntoFlag permission is
			// missing, and an info table was found.
			if(ivg && !Connection.HasPermission(OperationNames.SelectIntoFlag) && isInfoTable)
				throw ErrorFactory.Y("MetadataQueryStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"SELECT SYS_CONNECTIONPROPS"});
				
		}
		
		/// <summary>
		/// For select statements the timeout comes from the table name: sys_sqlinfo,
		/// sys_information and sys_connection_hierarchy give 0, the two connection-properties names
		/// give 1, sys_options gives 4, and any other table 6. Example: SELECT * FROM sys_options
		/// returns 4. Other statement kinds use the base value.
		/// </summary>
		public override int GetDefaultTimeout() {
			if (Parser.GetStatement() is SqlSelectStatement)
			{
				int rc = 0;
				if (!StringUtil.Iq("sys_sqlinfo", base.Parser.GetSelect().GetTableName()) && !StringUtil.Iq("sys_information", base.Parser.GetSelect().GetTableName()) && !StringUtil.Iq("sys_connection_hierarchy", base.Parser.GetSelect().GetTableName()))
				{
					if (StringUtil.Iq("sys_connection_properties", base.Parser.GetSelect().GetTableName()) || StringUtil.Iq("sys_connection_props", base.Parser.GetSelect().GetTableName()))
					{
						rc = 1;
					}
					else if (StringUtil.Iq("sys_options", base.Parser.GetSelect().GetTableName()))
					{
						rc = 4;
					}
					else
					{
						rc = 6;
					}
				}
				return rc;
			}
			return base.GetDefaultTimeout();
		}

		protected internal override KeyValueMap<string, ColumnInfoCollection> BuildTableMap(string catalog, string schema, string tablename, ItemList2<SqlJoin> joins) {
			// Columns come from whichever access needsConnection selects at call time, and are
			// fetched even when the name is empty; joins are not used.
			ColumnInfo[] columns = GetDataAccess().GetColumns(catalog, schema, tablename, null);
			KeyValueMap<string, ColumnInfoCollection> holders = new KeyValueMap<string, ColumnInfoCollection>();
			// A null or empty table name yields an empty map; otherwise the key is lowercased.
			if (!StringUtil.IsNullOrEmpty(tablename))
			{
				holders.x(tablename.ToLower(), new ColumnInfoCollection(columns));
			}
			return holders;
		}
		
		protected internal override IResultSet ExecuteResult() {
			// Each execution builds a new statement with MaxRows and replaces base.Statement
			// before running it with iva and Timeout.
			SQLQuery query = new SQLQuery(base.Parser, MaxRows, null, null);
			base.Statement = new DataStatement(GetConnectionAdapter(), query);
			return GetDataAccess().ExecuteQuery(base.Statement, iva, Timeout);
		}

		private EvdeFen.Sql.IDataAccess GetDataAccess() {
			// Switching modes picks the other cached instance; both may exist once each mode has
			// been used.
			if (needsConnection)
			{
				if (object.ReferenceEquals(connectedAccess, null))
				{
					connectedAccess = CreateDataAccess(true);
				}
				return connectedAccess;
			}
			else
			{
				if (object.ReferenceEquals(localAccess, null))
				{
					localAccess = CreateDataAccess(false);
				}
				return localAccess;
			}
		}

		private EvdeFen.Sql.IDataAccess CreateDataAccess(bool connect) {
			ConnectionAdapter connection = GetConnectionAdapter();
			IDataAccess rc;
			if (connect)
			{
				// Connected mode layers SqlDataAccess over DataAccessBase3, which combines the
				// adapter with a MetadataDataAccess.
				rc = new DataAccessBase3((IDataConnection) connection, new MetadataDataAccess(Connection));
				rc = new SqlDataAccess(connection, rc);
				try
				{
					rc.Connect();
				}
				catch (Exception)
				{
				}
			}
			else
			{
				rc = new MetadataDataAccess(Connection);
			}
			// The adapter records the access so its GetPrimaryAccess returns it; the most recently
			// created access wins.
			connection.SetDataAccess(rc);
			return rc;
		}

		private ConnectionAdapter GetConnectionAdapter() {
			if (object.ReferenceEquals(connectionAdapter, null))
			{
				connectionAdapter = new ConnectionAdapter(Connection);
			}
			return connectionAdapter;
		}

		/// <summary>
		/// True only for a single wildcard column from one table that resolves to itself, with no
		/// criteria, join, ORDER BY, GROUP BY or limit.
		/// </summary>
		private static bool IsSimpleSelectAll(EvdeFen.Sql.SqlQueryStatement ff) {
			if (ff.GetCriteria() == null && !ff.IsJoinQuery())
			{
				if (ff.GetOrderBy() == null || ff.GetOrderBy().Size() == 0)
				{
					if (ff.GetGroupBy() == null || ff.GetGroupBy().Size() == 0)
					{
						if (ff.GetTable() != null && ReferenceEquals(ff.GetTable().Resolve(), ff.GetTable()) && ff.GetLimitExpr() == null && ff.GetColumns().Size() == 1 && ff.GetColumns().Get(0) is EvdeFen.Sql.SqlWildcardColumn)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private sealed partial class ConnectionAdapter : IConnectionHost, IDataConnection, IErrorSink
    {
			/// <summary>
			/// The ProviderConnection given to the constructor.
			/// </summary>
			private ProviderConnection F;
			/// <summary>
			/// Resolver built from this adapter and F.iU(); the two functions below are registered
			/// into it.
			/// </summary>
			private SqlFunctionResolver J;
			private IDataAccess h;
			private FormulaEvaluationContext formulaContext;

			public ConnectionAdapter(ProviderConnection dao)
			{
				this.F = dao;
				J = new SqlFunctionResolver(this, this.F.iU());
				J.InitializeOptions();
				try
				{
					J.Register(new DataTypeNameFunction());
					J.Register(new ScaleFunction());
				}
				catch (Exception)
				{
				}
			}

			public IDataAccess GetPrimaryAccess()
			{
				// The access set through SetDataAccess takes precedence over the provider's own.
				if (!ReferenceEquals(h, null))
				{
					return h;
				}
				return F.GetPrimaryAccess();
			}

			public IDataAccess GetSecondaryAccess()
			{
				return F.GetSecondaryAccess();
			}

			public CacheSettings2 GetSessionState()
			{
				return F.GetSessionState();
			}

			public ISessionAccess CreateSession(bool b)
			{
				return F.CreateSession(b);
			}

			public IRowLocator GetStatementCache()
			{
				return F.GetStatementCache();
			}

			public string GetCatalogName()
			{
				return F.GetCatalogName();
			}

			public string GetSchemaName()
			{
				return F.GetSchemaName();
			}

			public ItemList2<string> ListConnectionPropertyNames()
			{
				return F.ListConnectionPropertyNames();
			}

			public string GetConnectionProperty(string key)
			{
				// When StringUtil.Iq matches the key against the empty string, "false" is returned
				// without consulting F.
				if (StringUtil.Iq("", key))
				{
					return "false";
				}
				return F.GetConnectionProperty(key);
			}

			public bool GetBoolSetting(string key, bool def)
			{
				try
				{
					// The property is parsed through StringUtil.Id with def; a ProviderException
					// during the lookup also gives def.
					return StringUtil.Id(GetConnectionProperty(key), def);
				}
				catch (ProviderException)
				{
					return def;
				}
			}

			public int GetIntSetting(string key, int def)
			{
				return F.GetIntSetting(key, def);
			}

			public object GetOption(DbOptions option)
			{
				return GetDbOption(option);
			}

			public string GetStringOption(DbOptions option, string def)
			{
				// A string is returned as is, a string array is joined with "," through
				// StringUtil.CI, and anything else, including null, gives def.
				object rc = GetDbOption(option);
				if (rc is string)
				{
					return (string) rc;
				}
				else if (rc is string[])
				{
					return StringUtil.CI(",", (string[]) rc, true);
				}
				else
				{
					return def;
				}
			}

			public string[] GetListOption(DbOptions option, string[] def)
			{
				object rc = GetDbOption(option);
				if (rc is string[])
				{
					return (string[]) rc;
				}
				else
				{
					return def;
				}
			}

			public bool GetBoolOption(DbOptions option, bool def)
			{
				// Only a boxed bool counts; any other type or null gives def.
				object rc = GetDbOption(option);
				if (rc is bool)
				{
					return (bool) rc;
				}
				else
				{
					return def;
				}
			}

			public int GetIntOption(DbOptions option, int def)
			{
				object rc = GetDbOption(option);
				// Requires a boxed int exactly, so a boxed long such as 5L gives def.
				if (rc is int)
				{
					return (int) rc;
				}
				else
				{
					return def;
				}
			}

			public bool IsFeatureEnabled(string key)
			{
				return F.IsFeatureEnabled(key);
			}

			public string GetDateFormat()
			{
				return F.GetDateFormat();
			}

			public SourceDataTimeFormats GetTimeFormats()
			{
				return null;
			}

			public CoreTypeConverter GetLogSink()
			{
				return F.GetLogSink();
			}

			public CoreTypeConverter GetTraceSink()
			{
				return F.GetTraceSink();
			}

			public void SetConnectionProperty(string key, string val)
			{
				F.SetConnectionProperty(key, val);
			}

			public CatalogInfo[] GetCatalogs()
			{
				return F.GetCatalogs();
			}

			public SchemaInfo[] GetSchemas(string catalog)
			{
				return F.GetSchemas(catalog);
			}

			public TableInfo[] GetTables(string catalog, string schema, string tablename)
			{
				return F.GetTables(catalog, schema, tablename);
			}

			public TableInfo[] GetViews(string catalog, string schema, string tablename)
			{
				return F.GetViews(catalog, schema, tablename);
			}

			public ColumnInfo[] GetColumns(string catalog, string schema, string tablename)
			{
				return F.GetColumns(catalog, schema, tablename);
			}

			public SpInfo[] GetProcedures(string catalog, string schema, string procedurename)
			{
				return F.GetProcedures(catalog, schema, procedurename);
			}

			public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedurename)
			{
				return F.GetProcedureParameters(catalog, schema, procedurename);
			}

			public object GetDbOption(DbOptions option)
			{
				// Every typed getter goes through here, so GetStringOption for
				// SourceResolvesFunctions also yields "Disable" whatever F reports.
				if (option == DbOptions.SourceResolvesFunctions)
				{
					return "Disable";
				}
				return F.GetDbOption(option);
			}

			public FormulaEvaluationContext GetFormulaContext()
			{
				// Built once with the same SourceResolvesFunctions override and reused afterwards.
				if (!ReferenceEquals(formulaContext, null))
				{
					return formulaContext;
				}
				FormulaContext2 context = new FormulaContext2(this, null, null);
				context.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
				formulaContext = context;
				return formulaContext;
			}

			public NormalizationOption GetNormalization()
			{
				// A new option object is built from the defaults on each call.
				return NormalizationOption.BuildNormalizationOption(NormalizationOption.DEFAULT_NORMALIZATIONS);
			}

			public EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder()
			{
				return F.GetFormulaBuilder();
			}

			public void RegisterFunction(EvdeFen.Sql.IFunction fd)
			{
				F.RegisterFunction(fd);
			}

			public EvdeFen.Sql.IFunctionResolver GetFunctionResolver(SqlStatement ff)
			{
				// A null statement gets the shared resolver; otherwise J.CreateForStatement
				// supplies one for that statement.
				if (ff == null)
				{
					return J;
				}
				return J.CreateForStatement(ff);
			}

			public IQueryEvaluation GetQueryEvaluation()
			{
				return F.GetQueryEvaluation();
			}

			public ResultSetState GetEventHub()
			{
				return F.GetEventHub();
			}

			public EvdeFen.Sql.ILogger GetLogger()
			{
				return F.GetLogger();
			}

			public object CreateInstance(System.Type cl)
			{
				return F.CreateInstance(cl);
			}

			[Obsolete]
			public void LogLegacy(string level, int code, string caller, string message)
			{
				F.LogLegacy(level, code, caller, message);
			}

			public void LogEvent(int logMask, LogEntry2 severity, string format, params object[] passthruArgs)
			{
				F.LogEvent(logMask, severity, format, passthruArgs);
			}

			public void Reconnect()
			{
				F.Reconnect();
			}

			public void SetCredentials(string catalog, string schema, string connectionAttempts)
			{
				F.SetCredentials(catalog, schema, connectionAttempts);
			}

			public KeyValueMap<string, ColumnInfoCollection> PrepareStatement(SqlStatement ff)
			{
				return F.PrepareStatement(ff);
			}

			public ConnectionSettings4 GetTransactionState()
			{
				return F.GetTransactionState();
			}

			public uint GetConnectionId()
			{
				return F.GetConnectionId();
			}

			public ProviderConnection GetPool()
			{
				return F.GetPool();
			}

			public void Disconnect2()
			{
				F.Disconnect2();
			}

			public BulkRowsTable GetDiagnostics()
			{
				return F.GetDiagnostics();
			}

			public ItemList2<string> GetWarnings(string lib)
			{
				return F.GetWarnings(lib);
			}

			internal void SetDataAccess(IDataAccess access)
			{
				h = access;
			}

			public void ReportMessage(string exLevel, int ctxCode)
			{
				F.ReportMessage(exLevel, ctxCode);
			}

			public void LogException(Exception e, int errCode)
			{
				F.LogException(e, errCode);
			}
		}

		/// <summary>
		/// Registered as _EF_DATA_TYPE_; maps the integer argument to a type-name string, with
		/// varchar for a value n accepts and for any unlisted code. Example: an argument of 11
		/// returns "int" and 16 returns "varchar".
		/// </summary>
		public sealed class DataTypeNameFunction : FunctionBase
    {
			public DataTypeNameFunction() : base("_EF_DATA_TYPE_", 16, 1, 1)
			{
			}

			public override object Evaluate(FunctionEvaluationContext ec, object[] args)
			{
				f(args);
				if (n(args[0]))
				{
					return "varchar";
				}
				switch (FunctionBase.x.GetValueAsInt(args[0], 16))
				{
				case 12:
					return "bigint";
				case 1:
					return "binary";
				case 3:
					return "bool";
				case 2:
					return "tinyint";
				case 5:
					return "date";
				case 7:
					return "decimal";
				case 8:
					return "real";
				case 11:
					return "int";
				case 15:
					return "float";
				case 10:
					return "smallint";
				case 17:
					return "time";
				case 6:
					return "datetime";
				case 16:
					return "varchar";
				case 9:
					return "uuid";
				default:
					return "varchar";
				}
			}
		}

		public sealed class ScaleFunction : FunctionBase
    {

			public ScaleFunction() : base("_EF_GET_SCALE_", 11, 1, 1)
			{
			}

			/// <summary>
			/// Returns 0 when n accepts the argument; otherwise the integer value is passed to
			/// TypeNames.q.
			/// </summary>
			public override object Evaluate(FunctionEvaluationContext ec, object[] args)
			{
				f(args);
				if (n(args[0]))
				{
					return 0;

				}
				else
				{
					return TypeNames.q(FunctionBase.x.GetValueAsInt(args[0], 0));
				}
			}
		}
	}
	/// <summary>
	/// Removes criteria that refer to the given column names and prunes the conditions around them;
	/// columns outside the criteria clause are kept.
	/// </summary>
	internal sealed class CriteriaColumnRemover : EvdeFen.Sql.SqlModifier
    {
		private string[] columnNames;

		public CriteriaColumnRemover(string[] names)
		{
			columnNames = names;
		}

		/// <summary>
		/// A general column inside the criteria clause whose name StringUtil.Iq matches any listed
		/// name becomes null; everything else goes to the base visitor.
		/// </summary>
		protected override SqlExpression Visit(SqlExpression e) {
			if (_clause == CLAUSE_TYPE.CRITERIA && e is SqlGeneralColumn)
			{
				string t = ((SqlGeneralColumn) e).GetColumnName();
				foreach (var name in columnNames)
				{
					if (StringUtil.Iq(name, t))
					{
						return null;
					}
				}
			}
			return base.Visit(e);
		}

		/// <summary>
		/// Both sides are visited first, and an untouched node is returned as the same instance.
		/// For a logical condition, a removed side leaves the other side alone. Example with
		/// CatalogName listed: "CatalogName = 'x' AND Name = 'y'" loses its left comparison and
		/// reduces to "Name = 'y'"; if both sides are removed, the whole condition becomes null.
		/// </summary>
		protected override SqlConditionNode Visit(SqlConditionNode e) {
			if (e is SqlCondition)
			{
				SqlCondition cond = (SqlCondition) e;
				var lhs = Visit(cond.GetLeft());
				var rhs = Visit(cond.GetRight());
				if (!ReferenceEquals(lhs, cond.GetLeft()) || !ReferenceEquals(rhs, cond.GetRight()))
				{
					if (lhs != null && rhs != null) {
						return new SqlCondition(lhs, cond.GetLogicOp(), rhs);
					} else if(lhs != null) {
						return (SqlConditionNode)lhs;
					} else if(rhs != null) {
						return (SqlConditionNode)rhs;
					} else {
						return null;
					}
				}
				return cond;
			}
			else if (e is SqlCriteria)
			{
				SqlCriteria cr = (SqlCriteria) e;
				var lhs = Visit(cr.GetLeft());
				var rhs = Visit(cr.GetRight());
				// In a comparison, losing either side drops the whole comparison, which the
				// enclosing condition then prunes.
				if (!ReferenceEquals(lhs, cr.GetLeft()) || !ReferenceEquals(rhs, cr.GetRight()))
				{
					if (lhs != null && rhs != null) {
						return new SqlCriteria(lhs, cr.GetOperator(), rhs);
					} else {
						return null;
					}
				}
				return cr;
			}
			return base.Visit(e);
		}
	}
	internal sealed class NextPageExecutor : CacheHandlerBase, INextPageWatcher
    {
		/// <summary>
		/// Set by OnPageEnd and written into the rows@next slot of a row by WriteRows.
		/// </summary>
		private string pageToken;
		/// <summary>
		/// Set when the request carries a rows@next marker; suppresses schema output in WriteRows
		/// and stays set for later calls on this instance.
		/// </summary>
		private bool continuingPage;
		/// <summary>
		/// Replaced by the connection's GetLogSink when the request holds a ProviderConnection;
		/// formats non-string values in WriteRows.
		/// </summary>
		private CoreTypeConverter converter = CoreTypeConverter.Default;

		public string GetPageMarker()
		{
			return "";
		}

		public void Execute(CacheContext req) {
			ConnectionProperties2 hdrs = req.PH();
			string query = hdrs.dL("query");
			// Returns null for empty query text, which selects the second path below that uses a
			// parser already stored in the request.
			SqlParser Fp = ParseRequestQuery(req, query);
			
			string nextPage = req.dN("rows@next");
			if(req.dH("connection") is ProviderConnection)
				this.converter = ((ProviderConnection) req.dH("connection")).GetLogSink();

			SQLQuery query2;
			QueryParameterCollection kh = new EvdeFen.Sql.QueryParameterCollection();

			if (Fp == null)
			{
				Fp = (EvdeFen.Sql.SqlParser)req.dH("query");
				// On this path the parameters come from the request, while on the text path they
				// are bound during parsing and kh stays the empty collection created above.
				kh = (EvdeFen.Sql.QueryParameterCollection)req.dH("parameters");
				string queryid = (string)req.dH("queryid");
				// The second SQLQuery argument depends on whether the parser holds a statement;
				// the same test is used on both paths.
				query2 = new SQLQuery(Fp, Fp.GetStatement() == null ? 4 : 1, queryid);
				SqlFunctions.TypedHashtable<string, object> props = new SqlFunctions.TypedHashtable<string, object>();
				query2.SetSettings(props);
				foreach (string key in hdrs.Ps())
				{
					object value;
					int length = hdrs.ds(key);
					// A header with several values is stored as a string array; a single value is
					// stored as a string.
					if (length > 1)
					{
						string[] values = new string[length];
						for (int i = 0; i < length; i++)
						{
							values[i] = hdrs.cQ(key, i);
						}
						value = values;
					}
					else
					{
						value = hdrs.dL(key);
					}
					props.x(key, value);
				}
				// A non-empty marker is passed to the query as a PageInfo and marks this execution
				// as a continuation.
				if (nextPage != null && nextPage.Length > 0)
				{
					props.x("rows@next", new PageInfo(nextPage));
					continuingPage = true;
				}
			}
			else
			{
				query2 = new SQLQuery(Fp, Fp.GetStatement() == null ? 4 : 1);
			}

			// Both sources can yield null, in which case nothing is executed.
			if (Fp == null)
			{
				return;
			}

			IDataAccess defaccess = (IDataAccess)req.dH("dataaccess");
			IDataStatement query3 = null;
			IResultSet rs2 = null;
			try
			{
				// An access returned by GetNext is preferred over the request's access itself.
				IDataAccess access = defaccess.GetNext();
				if (access != null)
				{
					query3 = access.CreateStatement(query2);
					rs2 = access.ExecuteQuery(query3, kh, 0);
				}
				else
				{
					query3 = defaccess.CreateStatement(query2);
					rs2 = defaccess.ExecuteQuery(query3, kh, 0);
				}
				// Registering before WriteRows lets an OnPageEnd call made while rows are read
				// update pageToken.
				rs2.AddNextPageWatcher(this);
				/* Pass the metadata to the caller and pass the data when read */
				WriteRows(req, rs2);
			}
			catch (Exception ex)
			{
				// Any failure, including one from WriteRows, is rethrown as a ProviderException
				// carrying the original as inner exception.
				throw new ProviderException("ExecOperation", StringUtil.sw(ex), ex);
			}
			finally
			{
				// The result set is closed before the statement; exceptions from either close are
				// discarded so they do not replace the original outcome.
				if (rs2 != null)
				{
					try
					{
						rs2.Close();
					}
					catch (Exception)
					{
					}
				}
				if (query3 != null)
				{
					try
					{
						query3.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Builds a lowercase name-to-ordinal index with an extra rows@next slot after the last
		/// column. Example: columns Id and Name map to id 0, name 1 and rows@next 2.
		/// </summary>
		public void WriteRows(CacheContext req, IResultSet R2n) {
			ColumnIndex index = new ColumnIndex();
			ColumnInfo[] md = R2n.GetMetadata();
			if (md == null)
			{
				return;
			}
			/* Create a MAP from column name to ordinal */
			for (int i = 0; i < md.Length; i++)
			{
				ColumnInfo ci = md[i];
				// The alias is preferred over the column name as the key.
				string colname = ci.GetColumnAlias() != null ? ci.GetColumnAlias() : ci.GetColumnName();
				index.Y(colname.ToLower(), i);
			}
			index.Y("rows@next", md.Length);

			// Schema records are written only on a first page, one per column, each closed by Pu.
			if (!continuingPage)
			{
				/* Return information regarding the columns so intrinsic updates can be performed */
				for (int i = 0; i < md.Length; i++)
				{
					ColumnInfo ci = md[i];
					req.WA("Ordinal", i + "");
					req.WA("@isschema", "true");
					req.WA("IsKey", ci.GetIsKey() ? "true" : "false");
					req.WA("NumericScale", ci.GetScale() + "");
					req.WA("NumericPrecision", ci.GetPrecision() + "");
					req.WA("ColumnSize", ci.GetColumnSize() + "");
					req.WA("DataTypeName", TypeNames.f(ci.GetDataType()));
					req.WA("Description", ci.GetDescription());
					req.WA("IsAutoIncrement", ci.GetIsAutoIncrement() ? "true" : "false");
					req.WA("BaseCatalogName", ci.GetCatalogName());
					req.WA("BaseSchemaName", ci.GetSchemaName());
					req.WA("BaseTableName", ci.GetTableName());
					req.WA("TableName", ci.GetTableAlias());
					req.WA("BaseColumnName", ci.GetColumnName());
					req.WA("ColumnName", ci.GetColumnAlias());
					req.Pu();
				}
			}
			ExecutionContext parts = ((ListenerHost) req).Y();
			ObjectList row = null;
			bool specialpageinforeturned = false;
			while (R2n.Next())
			{
				row = new ObjectList(index.b());
				row.D(index.b());
				for (int i = 0; i < md.Length; i++)
				{
					// Values are requested with 16; anything that is not already a string is
					// formatted through the converter.
					object val = R2n.GetValue(i, 16);
					if (!(val is string))
					{
						row.S(i, converter.FormatForOutput(val));
					}
					else
					{
						row.S(i, (string) val);
					}
				}
				// The token is written into the first row read after it becomes available, and
				// only once.
				if (!specialpageinforeturned && !ReferenceEquals(pageToken, null))
				{
					row.S((int) index.T("rows@next"), pageToken);
					specialpageinforeturned = true;
				}
				MirorelItem dfr = new MirorelItem(false, index, row, null);
				DataItem part = new DataItem(null, dfr);
				parts.xp(part);
			}
			// If no row received the token inside the loop, it is written into the last row
			// object.
			if (!specialpageinforeturned && !ReferenceEquals(pageToken, null) && row != null)
			{
				row.S((int) index.T("rows@next"), pageToken);
			}
		}

		/// <summary>
		/// Empty text returns null; a parse that produced no statement but recorded an exception
		/// becomes a ProviderException, and binding failures are wrapped too.
		/// </summary>
		private static SqlParser ParseRequestQuery(CacheContext req, string query) {
			if (StringUtil.IsNullOrEmpty(query))
			{
				return null;
			}
			SqlParser Fp = EvdeFen.Sql.SqlParser.Parse(query);
			if (Fp.GetStatement() == null && Fp.GetFailedParseException() != null)
			{
				throw new ProviderException("", StringUtil.sw(Fp.GetFailedParseException()));
			}
			
			try
			{
				QueryParameterCollection kh = (EvdeFen.Sql.QueryParameterCollection)req.dH("parameters");
				ProviderHelpers.BindParameters(Fp, kh, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMATS);
			}
			catch (Exception e)
			{
				throw new ProviderException("ExecOperation", StringUtil.sw(e), e);
			}
			return Fp;
		}

		/// <summary>
		/// Intentionally empty; only page ends are tracked.
		/// </summary>
		public void OnNextPage(object state) {
		}

		public void OnPageEnd(PageInfo p) {
			// Later page ends overwrite the token kept from earlier ones.
			pageToken = p.GetPageToken();
		}
	}
	/// <summary>
	/// Adapts any object exposing ReadToken, WriteToken, AcquireLock and ReleaseLock to
	/// IPropertyStore, mapping GetProperty, SetProperty, SetIntProperty and RemoveProperty onto
	/// them in that order.
	/// </summary>
	internal class ReflectedTokenStore : IPropertyStore
  {
		private object store;
		private MethodInfo readToken;
		private MethodInfo writeToken;
		private MethodInfo acquireLock;
		private MethodInfo releaseLock;

		public ReflectedTokenStore(object store)
		{
			if (store == null)
			{
				throw new ArgumentNullException(ErrorFactory.a("ITokenStore implementation cannot return null token store"));
			}
			this.store = store;
			// Methods are looked up by exact parameter types among public methods; binding all
			// four here makes a store lacking any one fail at construction rather than at first
			// use.
			readToken = store.GetType().GetMethod("ReadToken", new System.Type[]{typeof(string)});
            		writeToken = store.GetType().GetMethod("WriteToken", new System.Type[]{typeof(string), typeof(string)});
            		acquireLock = store.GetType().GetMethod("AcquireLock", new System.Type[]{typeof(string), typeof(int)});
            		releaseLock = store.GetType().GetMethod("ReleaseLock", new System.Type[]{typeof(string)});
            if (readToken == null)
            {
                throw new Exception(ErrorFactory.a("Cannot bind method with signature ReadToken(string)"));
            }
            if (writeToken == null)
            {
                throw new Exception(ErrorFactory.a("Cannot bind method with signature WriteToken(string, string)"));
            }
            if (acquireLock == null)
            {
                throw new Exception(ErrorFactory.a("Cannot bind method with signature AcquireLock(string, int)"));
            }
            if (releaseLock == null)
            {
                throw new Exception(ErrorFactory.a("Cannot bind method with signature ReleaseLock(string)"));
            }
        }

       	public bool HasProperty(string key) {
			// Reports every key as present without calling the store.
			return true;
		}

		public string GetProperty(string key) {
			try
			{
				// A non-string return value from ReadToken fails the cast.
				return (string)readToken.Invoke(store, new object[]{key});
            }
			catch (TargetInvocationException ex)
			{
				// TargetInvocationException is unwrapped so callers see the exception the store
				// method threw.
				Exception nested = ex.InnerException;
				if (nested != null)
				{
					throw nested;
				}
				throw;
			}
		}

		public void SetProperty(string key, string val) {
			try
			{
				writeToken.Invoke(store, new object[]{key, val});
			}
			catch (TargetInvocationException ex)
			{
				Exception nested = ex.InnerException;
				if (nested != null)
				{
					throw nested;
				}
				throw;
			}
		}

		public void SetIntProperty(string key, int mode) {
			try
			{
				acquireLock.Invoke(store, new object[]{key, mode});
			}
			catch (TargetInvocationException ex)
			{
				Exception nested = ex.InnerException;
				if (nested != null)
				{
					throw nested;
				}
				throw;
			}
		}

		public void RemoveProperty(string key) {
			try
			{
				releaseLock.Invoke(store, new object[]{key});
			}
			catch (TargetInvocationException ex)
			{
				Exception nested = ex.InnerException;
				if (nested != null)
				{
					throw nested;
				}
				throw;
			}
		}
	}
	/// <summary>
	/// Provide a TokenStore directly.
	/// </summary>
	internal class TokenStoreFactory2
  {
		private object factory;
		private MethodInfo getStoreMethod;

		public TokenStoreFactory2(object store)
		{
			factory = store;
			// The factory must expose a public GetStore(string) method, or construction fails.
			getStoreMethod = store.GetType().GetMethod("GetStore", new System.Type[]{typeof(string)});
			if (getStoreMethod == null)
			{
				throw new Exception(ErrorFactory.a("Cannot bind method with signature GetStore(string)"));
			}
		}
		public IPropertyStore GetStore2(string connectionString) {
			object inner = null;
			try
			{
				// Each call asks the factory for a new store object; the same unwrapping of
				// TargetInvocationException as in ReflectedTokenStore applies.
				inner = getStoreMethod.Invoke(factory, new object[]{connectionString});
			}
			catch (TargetInvocationException ex)
			{
				Exception nested = ex.InnerException;
				if (nested != null)
				{
					throw nested;
				}
				throw;
			}
			// A null store from the factory makes the ReflectedTokenStore constructor throw
			// ArgumentNullException.
			return new ReflectedTokenStore(inner);
		}
	}
}
