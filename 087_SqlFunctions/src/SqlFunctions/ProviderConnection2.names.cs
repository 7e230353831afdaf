namespace SqlFunctions
{
	/// <summary>The names that the commands and metadata code use for ProviderConnection2's members, one line each.</summary>
	internal partial class ProviderConnection2
	{
		/// <summary>The cached metadata of a table dropped (its comment: "invalidate a schema object"; RegisterAlias, the
		/// connection's only member of three texts and no result), as Statement.cs tells the connection of a table that a
		/// template created.</summary>
		public void JI(string catalog, string schema, string table) { this.RegisterAlias(catalog, schema, table); }

		public bool yl(EvdeFen.Sql.DbOptions option, bool defaultValue) { return this.GetBoolOptionFor(option, defaultValue); }

		public bool Cu(EvdeFen.Sql.DbOptions option) { return this.GetBoolOptionFor(option, false); }

		/// <summary>The connection's cache manager (its only getter of one), whose k is the cache database.</summary>
		public CacheManager MI() { return this.GetBatchScheduler(); }

		/// <summary>The connection's two converters as the value converters take them (ValueConverter2's GetSource and
		/// GetFormatter): xC the one that parses raw text (GetNamingRules), xS the one that renders values as text
		/// (GetCaseRules).</summary>
		public ConnectionTypeConverter xC() { return this.GetNamingRules(); }

		public ConnectionTypeConverter xS() { return this.GetCaseRules(); }

		/// <summary>The tables (H, with the table flags) and views (w, with the view flags) of a location, and the columns
		/// of a table read with the given flags (T) or with the pattern filter flag (GetColumns/4: GetColumnListFiltered,
		/// the connection's only member of that form).</summary>
		public EvdeFen.Sql.TableInfo[] H(string catalog, string schema, string table, ExecutionFlags flags) { return this.GetTableTypeInfos(catalog, schema, table, flags); }

		public EvdeFen.Sql.TableInfo[] w(string catalog, string schema, string table, ExecutionFlags flags) { return this.GetViewTypeInfos(catalog, schema, table, flags); }

		public EvdeFen.Sql.ColumnInfo[] T(string catalog, string schema, string table, TransactionFlags flags) { return this.QueryColumns(catalog, schema, table, flags); }

		public ColumnInfoCollection GetColumns(string catalog, string schema, string table, bool filter) { return this.GetColumnListFiltered(catalog, schema, table, filter); }

		public bool yI(string name, bool defaultValue) { return this.GetBoolOption(name, defaultValue); }

		public string CY(EvdeFen.Sql.DbOptions option) { return this.GetStringOption(option, null); }

		public BulkRowsTable xh() { return this.GetSettings(); }

		public string GetConnectionId() { return this.GetUserConnectionId(); }

		public void l(string message, int level, string category, string detail) { this.LogMessage(message, level, category, detail); }

		public DataTypeDescriptor vk() { return this.GetMetadataAdapter(); }

		public ResultContext Mo() { return this.GetEvaluator(); }

		public CacheConnection GetCacheConnection(bool readOnly) { return this.CreateTransaction(readOnly); }

		/// <summary>The tables and the views of the source as metadata lists (ReplicateCommand's names for GetTables/GetViews).</summary>
		public TableInfoCollection ListTables(string catalog, string schema, string table) { return new TableInfoCollection(this.GetTables(catalog, schema, table)); }

		public TableInfoCollection ListViews(string catalog, string schema, string table) { return new TableInfoCollection(this.GetViews(catalog, schema, table)); }

		/// <summary>The folder of the schema files.</summary>
		public string lB() { return this.GetLocation(); }

		public bool IsOptionSet(EvdeFen.Sql.DbOptions option) { return this.GetBoolOptionFor(option, false); }

		/// <summary>Whether the connection may run an operation of the given CacheOperations flag.</summary>
		public bool CL(uint operation) { return this.HasPermission(operation); }
	
		// More names that the commands, OAuth and metadata code call, each told by its arguments and result: a connection
		// property set (a), an integer property with its default (yq) and an integer option (yE), a text option with its
		// default (yo), the options as a list (Cf), the batch of a statement (Ca) and its bulk keywords (Cj), the column types'
		// descriptor (GetDataTypeDescriptor), upper-case identifiers (lF, IsUpperCaseMetadata), the token store (m), the
		// time-out in seconds (vo), an error logged at a level (yA), an operation allowed (IsOperationAllowed), the tables of a
		// name (Ct).
		public void a(string name, string value) { this.SetConnectionProperty(name, value); }

		public int yq(string name, int defaultValue) { return this.GetIntOption(name, defaultValue); }

		public string yo(EvdeFen.Sql.DbOptions option, string defaultValue) { return this.GetStringOption(option, defaultValue); }

		public string[] Cf(EvdeFen.Sql.DbOptions option) { return this.GetOptionStringArray(option); }

		public EvdeFen.Sql.IBatchOperationMgr Ca(EvdeFen.Sql.SqlStatement statement) { return this.CreateBatchOperation(statement); }

		public string[] Cj(EvdeFen.Sql.SqlStatement statement) { return this.GetBulkOperationKeywords(statement); }

		public DataTypeDescriptor GetDataTypeDescriptor() { return this.GetMetadataAdapter(); }

		public bool lF() { return this.IsUpperCaseIdentifiers(); }

		public bool IsUpperCaseMetadata() { return this.IsUpperCaseIdentifiers(); }

		public void yA(System.Exception ex, int level) { this.LogException(ex, level); }

		public bool IsOperationAllowed(uint operation) { return this.HasPermission(operation); }

		public TableInfoCollection Ct(string catalog, string schema, string table) { return this.GetTableList(catalog, schema, table); }

		/// <summary>Query passthrough: the statement goes to the source as it is, without variable binding or rewrites (and a
		/// read-only source then takes any statement).</summary>
		public bool vT() { return this.IsPassthroughEnabled(); }

		public EvdeFen.Sql.SourceDataTimeFormats xM() { return this.GetTimeFormats(); }

		public string vh() { return this.GetLocation(); }

		protected internal sealed partial class ConnectionSettings
		{
			// The cached column sizes under the names of ComputeColumnSizes, whose variables tell them.
			public int? o { get { return this.DefaultColumnSize; } }
			public int? p { get { return this.BooleanColumnSize; } }
			public int? A { get { return this.DateTimeColumnSize; } }
			public int? b { get { return this.DateColumnSize; } }
			public int? diq { get { return this.TimeColumnSize; } }
			public int? dip { get { return this.DefaultDecimalPrecision; } }
			public int? D { get { return this.DefaultDecimalScale; } }
			public int? l { get { return this.DefaultTimestampScale; } }
			public int? N { get { return this.MaxPrecision; } }
			public int? I { get { return this.MaxKeyColumnSize; } }
		}
}
}
