/*
 * Runs SQL queries over the provider's system and metadata tables on top of SchemaTableSource,
 * executing them through a metadata data-access object instead of the table-based evaluation of
 * the base class. PrepareStatement runs validation, pre-bind and BindAndResolve in order, and then
 * stores a TempTableLoader in Statement. ExecuteStatement builds a fresh loader and runs it
 * through GetMetadataAccess. The useWrappedAccess flag chooses between two lazily created access
 * objects, and BindAndResolve can clear it during binding, so the choice made before binding can
 * change afterwards. A private ConnectionWrapper passes most calls to the parent connection but
 * keeps its own data access, formula context and function resolver, which has two extra catalog
 * functions registered.
 */
using System;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal sealed partial class CatalogQuerySource : SchemaTableSource
	{
		/// <summary>
		/// Created on first use by GetMetadataAccess while useWrappedAccess is false: a bare
		/// MetadataConnection on the parent connection.
		/// </summary>
		private EvdeFen.Sql.IDataAccess directAccess;

		/// <summary>
		/// Created on first use while useWrappedAccess is true: a MetadataConnection wrapped in
		/// DebugLog and then Pdn, with Connect called once. Both this field and directAccess can
		/// end up set on the same instance.
		/// </summary>
		private EvdeFen.Sql.IDataAccess wrappedAccess;

		/// <summary>
		/// Read by both BindAndResolve and GetMetadataAccess. BindAndResolve sets it to false for a
		/// plain wildcard select, so any access made after binding uses directAccess.
		/// </summary>
		private bool useWrappedAccess;

		/// <summary>
		/// Shared by every loader and access object this source creates. Each call to
		/// CreateMetadataAccess stores its new access here, so the wrapper reports the most
		/// recently created one.
		/// </summary>
		private CatalogQuerySource.ConnectionWrapper connectionWrapper;

		public CatalogQuerySource(bool useWrappedAccess)
		{
			this.useWrappedAccess = useWrappedAccess;
		}

		/// <summary>
		/// Defaults to the wrapped access path.
		/// </summary>
		public CatalogQuerySource() : this(true)
		{
		}

		/// <summary>
		/// The bound statement is handed back through the Statement property, and the method itself
		/// returns null. IsPreparing is true only while these steps run, and the finally block
		/// resets it even when a step throws.
		/// </summary>
		public override EvdeFen.Sql.IDataStatement PrepareStatement()
		{
			IsPreparing = true;
			try
			{
				OnPreValidate();
				OnPreBind();
				BindAndResolve();
				Statement = new TempTableLoader(this.GetConnectionWrapper(), new EvdeFen.Sql.SQLQuery(Parser, 1));
				return null;
			}
			finally
			{
				IsPreparing = false;
			}
		}

		public override bool UsesCustomNormalization()
		{
			return false;
		}

		/// <summary>
		/// With wrapped access, both branches expand asterisks through AsteriskExpander and skip
		/// the base binding. Only a query that is not a plain wildcard select is also pre-evaluated
		/// and normalized here. Without wrapped access, unsupported catalog or schema criteria may
		/// be removed before the base binding runs.
		/// </summary>
		protected internal override void BindAndResolve()
		{
			if(this.useWrappedAccess)
			{
				// Stored before the parser is replaced, so sourceTable comes from the query as
				// written.
				sourceTable = this.GetSourceTable();
				if(IsSimpleWildcardSelect(Parser.GetSelect()))
				{
					ReplaceParser(AsteriskExpander.i(Parser, this));
					// The expanded SELECT * is then served by the unwrapped MetadataConnection,
					// because GetMetadataAccess now returns directAccess.
					this.useWrappedAccess = false;
					return;
				}
				else
				{
					ReplaceParser(AsteriskExpander.i(Parser, this));
					this.PreEvaluate();
					NormalizeParser(Parser);
					return;
				}
			}
			else
			{
				// Applies only when the source reports SupportsOnlyCatalogOrSchema. Multiple
				// catalogs without multiple schemas removes SchemaName criteria, and the reverse
				// removes CatalogName criteria. When both or neither are supported, ignoredColumns
				// stays null and the parser is left as it is.
				if(ParentConnection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsOnlyCatalogOrSchema, false))
				{
					bool multipleCatalogs = ParentConnection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
					bool multipleSchemas = ParentConnection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
					string[] ignoredColumns = null;
					if(multipleCatalogs && !multipleSchemas)
					{
						ignoredColumns = new string[]
						{"SchemaName"};
					}
					else if(!multipleCatalogs & multipleSchemas)
					{
						ignoredColumns = new string[]
						{"CatalogName"};
					}

					if(ignoredColumns != null && ignoredColumns.Length > 0)
					{
						new ColumnFilterModifier(ignoredColumns).Modify(Parser);
					}
				}

				// The base binding normalizes the parser and calls this class's LoadTableMap
				// override, so the column map comes from the metadata access.
				base.BindAndResolve();
				return;
			}
		}

		/// <summary>
		/// Rejects a query that touches the connection properties table when the connection lacks
		/// the ProviderFeature.T permission, but only once the source is initialized.
		/// </summary>
		protected internal override void OnPreValidate()
		{
			base.OnPreValidate();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = EvdeFen.Sql.SqlUtilities.GetSourceTables(Parser.GetStatement());
			bool isConnectionPropsTable = false;
			foreach(EvdeFen.Sql.SqlTable table in tables)
			{
				// Turns true as soon as StringUtil.TL returns true for any source table against
				// either spelling, and a later table cannot reset it.
				isConnectionPropsTable = isConnectionPropsTable || StringUtil.TL("sys_connection_properties", table.GetName()) || StringUtil.TL("sys_connection_props", table.GetName());
			}

			// The & binds tighter than &&, so this reads IsInitialized && (!HasPermission &
			// isConnectionPropsTable). The permission check runs only when IsInitialized is true.
			if(this.IsInitialized && !ParentConnection.HasPermission(ProviderFeature.T) & isConnectionPropsTable)
			{
				throw ErrorFactory.N("MetadataQueryStatement", "The provider does not allow the \"{0}\" operation.", new object[]
				{"SELECT SYS_CONNECTIONPROPS"});
			}
		}

		/// <summary>
		/// For a select, returns a fixed count chosen by the table name. sys_sqlinfo,
		/// sys_information and sys_connection_hierarchy give 0, either connection-properties name
		/// gives 1, sys_options gives 4, and a table matching none of these gives 6. Statements
		/// that are not selects use the base count.
		/// </summary>
		public override int GetFetchCount()
		{
			if(Parser.GetStatement() is EvdeFen.Sql.SqlSelectStatement)
			{
				string tableName = Parser.GetSelect().GetTableName();
				int count = 0;
				if(!StringUtil.TL("sys_sqlinfo", tableName) && !StringUtil.TL("sys_information", tableName) && !StringUtil.TL("sys_connection_hierarchy", tableName))
				{
					if(StringUtil.TL("sys_connection_properties", tableName) || StringUtil.TL("sys_connection_props", tableName))
					{
						count = 1;
					}
					else if(StringUtil.TL("sys_options", tableName))
					{
						count = 4;
					}
					else
					{
						count = 6;
					}
				}

				return count;
			}

			return base.GetFetchCount();
		}

		/// <summary>
		/// Asks the current metadata access for the table's columns and stores them under the
		/// lowercased table name. GetColumns is called before the name is checked, so a name for
		/// which StringUtil.Nm is true still triggers the lookup but yields an empty map.
		/// </summary>
		protected internal override KeyValueMap<string, ColumnSet> LoadTableMap(string catalog, string schema, string table, ItemList2<EvdeFen.Sql.SqlJoin> joins)
		{
			EvdeFen.Sql.ColumnInfo[] columns = this.GetMetadataAccess().GetColumns(catalog, schema, table, null);
			KeyValueMap<string, ColumnSet> map = new KeyValueMap<string, ColumnSet>();
			if(!StringUtil.Nm(table))
			{
				map.N(table.ToLower(), new ColumnSet(columns));
			}

			return map;
		}

		/// <summary>
		/// A new SQLQuery and loader are built on every run, replacing whatever PrepareStatement
		/// left in Statement. The access is chosen at this moment, after any change that
		/// BindAndResolve made to useWrappedAccess.
		/// </summary>
		protected internal override EvdeFen.Sql.IResultSet ExecuteStatement()
		{
			EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, Options, null, null);
			Statement = new TempTableLoader(this.GetConnectionWrapper(), query);
			return this.GetMetadataAccess().ExecuteQuery(Statement, Parameters, AttemptCount);
		}

		/// <summary>
		/// Caches each kind separately, so switching useWrappedAccess later creates the other kind
		/// once and keeps both.
		/// </summary>
		private EvdeFen.Sql.IDataAccess GetMetadataAccess()
		{
			if(this.useWrappedAccess)
			{
				if(wrappedAccess == null)
				{
					wrappedAccess = CreateMetadataAccess(true);
				}

				return wrappedAccess;
			}
			else
			{
				if(directAccess == null)
				{
					directAccess = CreateMetadataAccess(false);
				}

				return directAccess;
			}
		}

		/// <summary>
		/// Connect is tried only on the wrapped form, and any exception it throws is discarded, so
		/// a failed connect surfaces only on later use. Both forms are registered with the shared
		/// wrapper and replace the access it held before.
		/// </summary>
		private EvdeFen.Sql.IDataAccess CreateMetadataAccess(bool wrapped)
		{
			CatalogQuerySource.ConnectionWrapper wrapper = this.GetConnectionWrapper();
			EvdeFen.Sql.IDataAccess access;
			if(wrapped)
			{
				access = new DebugLog(wrapper, new MetadataConnection(ParentConnection));
				access = new Pdn(wrapper, access);
				try
				{
					access.Connect();
				}
				catch(System.Exception)
				{
				}
			}
			else
			{
				access = new MetadataConnection(ParentConnection);
			}

			wrapper.SetDataAccess(access);
			return access;
		}

		/// <summary>
		/// One wrapper per source, created on first use and shared by loaders and access objects.
		/// </summary>
		private CatalogQuerySource.ConnectionWrapper GetConnectionWrapper()
		{
			if(connectionWrapper == null)
			{
				connectionWrapper = new CatalogQuerySource.ConnectionWrapper(ParentConnection);
			}

			return connectionWrapper;
		}

		/// <summary>
		/// True only for a single-table select whose table resolves to itself, with no criteria, no
		/// join, an empty or null ORDER BY and GROUP BY, no limit, and exactly one column that is a
		/// wildcard. For example, SELECT * FROM t qualifies, while SELECT * FROM t WHERE x = 1 and
		/// SELECT a FROM t do not.
		/// </summary>
		private static bool IsSimpleWildcardSelect(EvdeFen.Sql.SqlQueryStatement select)
		{
			if(select.GetCriteria() == null && !select.IsJoinQuery())
			{
				if(select.GetOrderBy() == null || select.GetOrderBy().Size() == 0)
				{
					if(select.GetGroupBy() == null || select.GetGroupBy().Size() == 0)
					{
						if(select.GetTable() != null && select.GetTable().Resolve() == select.GetTable() && select.GetLimitExpr() == null && select.GetColumns().Size() == 1 && select.GetColumns().Get(0) is EvdeFen.Sql.SqlWildcardColumn)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private sealed partial class ConnectionWrapper : IDataConnection2, EvdeFen.Sql.IDataConnection, IStreamSink
		{
			/// <summary>
			/// The parent connection, which receives every call that the wrapper does not answer
			/// itself.
			/// </summary>
			private ODataConnection2 connection;

			/// <summary>
			/// Built on the result of CloneFunctionResolver and initialized before the catalog
			/// functions are registered. GetFunctionResolver hands it out.
			/// </summary>
			private FunctionResolver functionResolver;

			/// <summary>
			/// Null until CreateMetadataAccess sets it. While it is null, GetDataAccess falls back
			/// to the parent connection's access.
			/// </summary>
			private EvdeFen.Sql.IDataAccess dataAccess;

			/// <summary>
			/// Built on the first call to GetFormulaContext and reused afterwards.
			/// </summary>
			private EvdeFen.Sql.FormulaEvaluationContext formulaContext;

			public ConnectionWrapper(ODataConnection2 connection)
			{
				this.connection = connection;
				functionResolver = new FunctionResolver(this, this.connection.CloneFunctionResolver());
				functionResolver.Initialize();
				// A registration failure is discarded, so the wrapper still works, just without
				// _EF_DATA_TYPE_ or _EF_GET_SCALE_.
				try
				{
					functionResolver.Register(new CatalogQuerySource.DataTypeNameFunction());
					functionResolver.Register(new CatalogQuerySource.GetScaleFunction());
				}
				catch(System.Exception)
				{
				}
			}

			public EvdeFen.Sql.IDataAccess GetDataAccess()
			{
				if(this.dataAccess != null)
				{
					return this.dataAccess;
				}

				return connection.GetDataAccess();
			}

			public EvdeFen.Sql.IDataAccess GetReadAccess()
			{
				return connection.GetReadAccess();
			}

			public CacheSettings GetMetadata()
			{
				return connection.GetMetadata();
			}

			public CacheConnection GetTransaction(bool create)
			{
				return connection.GetTransaction(create);
			}

			public IParserFactory GetSession()
			{
				return connection.GetSession();
			}

			public string GetCatalogName()
			{
				return connection.GetCatalogName();
			}

			public string GetSchemaName()
			{
				return connection.GetSchemaName();
			}

			public ItemList2<string> ListConnectionPropertyNames()
			{
				return connection.ListConnectionPropertyNames();
			}

			public string GetConnectionProperty(string name)
			{
				if(StringUtil.TL("", name))
				{
					return "false";
				}

				return connection.GetConnectionProperty(name);
			}

			/// <summary>
			/// Reads through this wrapper's own GetConnectionProperty, and a ConnectorException
			/// while reading or converting gives defaultValue.
			/// </summary>
			public bool GetBoolProperty(string name, bool defaultValue)
			{
				try
				{
					return StringUtil.Tx(GetConnectionProperty(name), defaultValue);
				}
				catch(ConnectorException)
				{
					return defaultValue;
				}
			}

			public int GetIntProperty(string name, int defaultValue)
			{
				return connection.GetIntProperty(name, defaultValue);
			}

			public object GetOption(EvdeFen.Sql.DbOptions option)
			{
				return GetDbOption(option);
			}

			/// <summary>
			/// A string value is returned as it is. A string array is joined by StringUtil.TA with
			/// a comma. Any other value, including null, gives defaultValue.
			/// </summary>
			public string GetStringOption(EvdeFen.Sql.DbOptions option, string defaultValue)
			{
				object value = GetDbOption(option);
				if(value is string)
				{
					return (string)value;
				}
				else if(value is string[])
				{
					return StringUtil.TA(",", (string[])value, true);
				}
				else
				{
					return defaultValue;
				}
			}

			/// <summary>
			/// All the typed getters read through GetDbOption, so the SourceResolvesFunctions
			/// override applies to them too. A value of another type gives the default; for
			/// example, GetBoolOption(SourceResolvesFunctions, true) returns true, because that
			/// option is the string Disable.
			/// </summary>
			public string[] GetStringOptions(EvdeFen.Sql.DbOptions option, string[] defaultValue)
			{
				object value = GetDbOption(option);
				if(value is string[])
				{
					return (string[])value;
				}
				else
				{
					return defaultValue;
				}
			}

			public bool GetBoolOption(EvdeFen.Sql.DbOptions option, bool defaultValue)
			{
				object value = GetDbOption(option);
				if(value is bool)
				{
					return (bool)value;
				}
				else
				{
					return defaultValue;
				}
			}

			public int GetIntOption(EvdeFen.Sql.DbOptions option, int defaultValue)
			{
				object value = GetDbOption(option);
				if(value is int)
				{
					return (int)value;
				}
				else
				{
					return defaultValue;
				}
			}

			public bool HasFeature(string feature)
			{
				return connection.HasFeature(feature);
			}

			public string GetServerName()
			{
				return connection.GetServerName();
			}

			public EvdeFen.Sql.SourceDataTimeFormats GetDateTimeFormats()
			{
				return null;
			}

			public ConverterEngine GetPrimaryAccess()
			{
				return connection.GetPrimaryAccess();
			}

			public ConverterEngine GetSecondaryAccess()
			{
				return connection.GetSecondaryAccess();
			}

			public void SetConnectionProperty(string name, string value)
			{
				connection.SetConnectionProperty(name, value);
			}

			public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
			{
				return connection.GetCatalogs();
			}

			public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
			{
				return connection.GetSchemas(catalog);
			}

			public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table)
			{
				return connection.GetTables(catalog, schema, table);
			}

			public EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string view)
			{
				return connection.GetViews(catalog, schema, view);
			}

			public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
			{
				return connection.GetColumns(catalog, schema, table);
			}

			public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
			{
				return connection.GetProcedures(catalog, schema, procedure);
			}

			public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
			{
				return connection.GetProcedureParameters(catalog, schema, procedure);
			}

			/// <summary>
			/// SourceResolvesFunctions always reads as Disable through this wrapper, and every
			/// other option is the parent's value.
			/// </summary>
			public object GetDbOption(EvdeFen.Sql.DbOptions option)
			{
				if(option == EvdeFen.Sql.DbOptions.SourceResolvesFunctions)
				{
					return "Disable";
				}
				else
				{
					return connection.GetDbOption(option);
				}
			}

			/// <summary>
			/// The POP context is bound to this wrapper, not to the parent, and carries the same
			/// Disable setting that GetDbOption reports.
			/// </summary>
			public EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext()
			{
				if(formulaContext != null)
				{
					return formulaContext;
				}

				POP context = new POP(this, null, null);
				context.SetOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "Disable");
				formulaContext = context;
				return formulaContext;
			}

			/// <summary>
			/// Builds a new option from the defaults on each call instead of asking the parent
			/// connection.
			/// </summary>
			public EvdeFen.Sql.NormalizationOption GetNormalizationOption()
			{
				return EvdeFen.Sql.NormalizationOption.BuildNormalizationOption(EvdeFen.Sql.NormalizationOption.DEFAULT_NORMALIZATIONS);
			}

			public EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder()
			{
				return connection.GetFormulaBuilder();
			}

			public void RegisterFunction(EvdeFen.Sql.IFunction function)
			{
				connection.RegisterFunction(function);
			}

			/// <summary>
			/// A null statement gets the shared resolver that holds the two registered functions.
			/// Any other statement gets the resolver that CreateForStatement returns.
			/// </summary>
			public EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement)
			{
				if(statement == null)
				{
					return functionResolver;
				}

				return functionResolver.CreateForStatement(statement);
			}

			public EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation()
			{
				return connection.GetQueryEvaluation();
			}

			public QueryState GetSchemaProvider()
			{
				return connection.GetSchemaProvider();
			}

			public EvdeFen.Sql.ILogger GetLogger()
			{
				return connection.GetLogger();
			}

			public object GetTypeValue(System.Type type)
			{
				return connection.GetTypeValue(type);
			}

			[Obsolete]
			public void ObsoleteExecute(string module, int level, string message, string details)
			{
				connection.ObsoleteExecute(module, level, message, details);
			}

			public void ExecuteWithArgs(int level, LogModules module, string message, params object[] args)
			{
				connection.ExecuteWithArgs(level, module, message, args);
			}

			public void BeginTransaction()
			{
				connection.BeginTransaction();
			}

			public void SetContext(string catalog, string schema, string table)
			{
				connection.SetContext(catalog, schema, table);
			}

			public KeyValueMap<string, ColumnSet> PrepareStatement(EvdeFen.Sql.SqlStatement statement)
			{
				return connection.PrepareStatement(statement);
			}

			public FeatureSet GetCommandState()
			{
				return connection.GetCommandState();
			}

			public uint GetTimeout()
			{
				return connection.GetTimeout();
			}

			public ODataConnection2 GetSourceFactory()
			{
				return connection.GetSourceFactory();
			}

			public void CloseSession()
			{
				connection.CloseSession();
			}

			public BulkRowsManager GetConnectionSettings()
			{
				return connection.GetConnectionSettings();
			}

			public ItemList2<string> GetNameList(string name)
			{
				return connection.GetNameList(name);
			}

			/// <summary>
			/// Called from CreateMetadataAccess, and the last access set wins.
			/// </summary>
			internal void SetDataAccess(EvdeFen.Sql.IDataAccess access)
			{
				this.dataAccess = access;
			}

			public void WriteNamedCount(string name, int count)
			{
				connection.WriteNamedCount(name, count);
			}

			public void WriteErrorCode(System.Exception error, int code)
			{
				connection.WriteErrorCode(error, code);
			}
		}

		/// <summary>
		/// Registered as _EF_DATA_TYPE_. It maps an integer type code to a type name.
		/// </summary>
		public sealed class DataTypeNameFunction : SqlFunctionBase
		{
			public DataTypeNameFunction() : base("_EF_DATA_TYPE_", 16, 1, 1)
			{
			}

			public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
			{
				ValidateArguments(args);
				// A null argument gives varchar without reading a code.
				if(IsNullArgument(args[0]))
				{
					return "varchar";
				}

				// Codes missing from the switch fall to varchar, the same as code 16. For example,
				// 11 gives int and 4 gives varchar.
				switch(SqlFunctionBase.converter.GetValueAsInt(args[0], 16))
				{
					case 12:
					{
						return "bigint";
					}

					case 1:
					{
						return "binary";
					}

					case 3:
					{
						return "bool";
					}

					case 2:
					{
						return "tinyint";
					}

					case 5:
					{
						return "date";
					}

					case 7:
					{
						return "decimal";
					}

					case 8:
					{
						return "real";
					}

					case 11:
					{
						return "int";
					}

					case 15:
					{
						return "float";
					}

					case 10:
					{
						return "smallint";
					}

					case 17:
					{
						return "time";
					}

					case 6:
					{
						return "datetime";
					}

					case 16:
					{
						return "varchar";
					}

					case 9:
					{
						return "uuid";
					}

					default:
					{
						return "varchar";
					}
				}
			}
		}

		/// <summary>
		/// Registered as _EF_GET_SCALE_. A null argument gives 0, and any other argument is read as
		/// an int and passed to EdmTypeMapper.j, whose result is returned.
		/// </summary>
		public sealed class GetScaleFunction : SqlFunctionBase
		{
			public GetScaleFunction() : base("_EF_GET_SCALE_", 11, 1, 1)
			{
			}

			public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object[] args)
			{
				ValidateArguments(args);
				if(IsNullArgument(args[0]))
				{
					return 0;
				}

				return EdmTypeMapper.j(SqlFunctionBase.converter.GetValueAsInt(args[0], 0));
			}
		}
	}
}
