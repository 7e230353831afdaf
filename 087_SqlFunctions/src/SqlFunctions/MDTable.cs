/*
 * Supports metadata queries and paged query operations for a SQL provider. ExtraInfoFormatter
 * writes name/value pairs as a JSON object string, and parses such a string back into alternating
 * names and values through a JSON event handler. MetadataStatementBase answers selects over a
 * one-row dual table built from cached dummy columns. MetadataStatement sends metadata queries
 * through lazily created data-access objects installed on a ConnectionWrapper, which delegates to
 * the real connection but keeps its own function resolver with two type-helper functions.
 * CriteriaColumnFilter prunes WHERE conditions on unsupported catalog or schema columns,
 * PagedQueryOperation streams schema and data rows with a next-page token, and the Reflected
 * classes bind a token store and its factory through reflection.
 */
using SqlFunctions;
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed partial class ExtraInfoFormatter
	{
		/// <summary>
		/// Created on the first ParseNames call and reused on later calls, so one formatter
		/// instance should not parse from two threads at once.
		/// </summary>
		private JsonNavigator parser;
		/// <summary>
		/// Shared output buffer for Serialize, kept across calls; concurrent Serialize calls on one
		/// instance would write into the same buffer.
		/// </summary>
		private TextBuilder builder;
		/// <summary>
		/// Returns a string representation of the extra info name/value pairs as
		/// a JSON object.
		/// </summary>
		/// <param name="extraInfo">an extra info.</param>
		/// <returns>the extra info as a String, null if the input object
		/// has no name/value pairs.</returns>
		public string Serialize(IExtraInfo extraInfo) {
            // A null source yields null, the same result as a source whose values are all null.
            if (extraInfo == null) {
                return null;
            }
            // The first call allocates the builder; later calls reuse it after calling n(0), so
            // every result is produced by this one buffer.
            if (builder == null) {
                builder = new TextBuilder(100);
            } else {
                builder.n(0);
            }

            builder.oS('{');
            // A null name array is treated like an empty one by the loop condition, giving a null
            // result.
            string[] extraInfoNames = extraInfo.ListExtraInfoNames();
            for (int i = 0; extraInfoNames != null && i < extraInfoNames.Length; i++) {
                string extraName = extraInfoNames[i];
                string extraValue = extraInfo.GetExtraInfo(extraName);
                // Names whose value is null are skipped entirely, so they produce neither a key
                // nor a separating comma. For example, names a and b where only a has a value give
                // {"a":...} with no trailing comma.
                if (extraValue != null) {
                    // The comma is written only when P() reports more than 1, which comes after
                    // the opening brace and at least one written pair.
                    if (builder.P() > 1) {
                        builder.oS(',');
                    }
                    StringUtil2.oo(extraName, true, builder);
                    builder.oS(':');
                    StringUtil2.oo(extraValue, true, builder);
                }
            }
            // The same P() test decides whether any pair was written; when none was, the opened
            // brace is discarded and null is returned instead of "{}".
            if (builder.P() > 1) {
                builder.oS('}');
                return builder.ToString();
            } else {
                return null;
            }
        }

		/// <summary>
		/// Parses a JSON object string and returns its members as a flat list
		/// of alternating names and values.
		/// </summary>
		/// <param name="query">the JSON text to parse.</param>
		/// <returns>a list of name/value pairs for extra info, null if
		/// the input is empty.</returns>
		public System.Collections.Generic.IList<string> ParseNames(string query) {
			// Input that StringUtil2.ge accepts returns null before any parser is created.
			if (StringUtil2.ge(query))
				return null;
			// The parser is configured once with these options and then kept; later calls only
			// call k() on it before reuse.
			if (parser == null) {
				parser = new JsonNavigator();
				parser.e(false);
				parser.m("CacheContent=false");
				parser.m("FireEventsOnBrackets=false");
				parser.m("StringProcessingOptions=3");
			} else
				parser.k();
            // A fresh collector is attached for each call, so names and errors from an earlier
            // parse never leak into this result.
            ExtraInfoFormatter.TokenCollector b = new ExtraInfoFormatter.TokenCollector();
            parser.a(b);
            parser.G(query);
            // Errors are not thrown from inside the parser callbacks; the collector records them
            // and the exception is rethrown here after G returns.
            System.Exception exc = b.GetError();
			if (exc != null)
				throw exc;
			// The list alternates name and value, so index 2n is a member name and 2n+1 its value
			// text.
			return b.GetNames();
		}

        internal sealed partial class TokenCollector : IJsonParserHandler, IJsonHandler {
            /// <summary>
            /// Holds only the most recent parse error, since each OnError call replaces it.
            /// </summary>
            private System.Exception error;
            /// <summary>
            /// Gathers the text of the value being parsed; SetCurrentName calls n(0) on it when a
            /// new member name arrives.
            /// </summary>
            private TextBuilder valueBuffer;
            private string currentName;
            private readonly IList<String> names;

            public TokenCollector() {
                this.names = new List<string>();
                valueBuffer = new TextBuilder(100);
            }

            public Exception GetError() {
                return this.error;
            }

            public IList<String> GetNames() {
                return this.names;
            }

            public void AppendText(String s) {
                valueBuffer.oS(s);
            }

            public void OnBeginValue() {
            }

            /// <summary>
            /// The name argument is ignored; the pair uses the name saved by SetCurrentName, and
            /// the value is whatever AppendText gathered since then.
            /// </summary>
            public void OnEndValue(String name) {
                names.Add(this.currentName);
                names.Add(valueBuffer.ToString());
            }

            /// <summary>
            /// The position argument is dropped and only the message text is wrapped in the
            /// exception that ParseNames rethrows.
            /// </summary>
            public void OnError(int i, String e) {
                this.error = new Exception(e);
            }

            public void OnComment(String s) {
            }

            public void OnWhitespace(String s) {
            }

            public void OnFinish() {
            }

            /// <summary>
            /// Must be called before the value text of each member arrives, because it calls n(0)
            /// on the value buffer that OnEndValue later reads.
            /// </summary>
            public void SetCurrentName(String attr) {
                this.currentName = attr;
                valueBuffer.n(0);
            }
        }
    }

	/// <summary>
	/// Executes selects against a single-row dual table whose columns are created once and shared
	/// by all instances.
	/// </summary>
	internal class MetadataStatementBase : SqlStatementExecutor
	{
		/// <summary>
		/// Table of the current statement, set during PrepareQuery and read by ExecuteCore for its
		/// alias.
		/// </summary>
		protected internal SqlTable sqlTable;
		public MetadataStatementBase() {
		}

		/// <summary>
		/// Order matters: base preparation and normalization run before the table is resolved, and
		/// the table map must exist before the select list is rewritten.
		/// </summary>
		protected internal override void PrepareQuery() {
            base.PrepareQuery();
            this.NormalizeStatement(this.Parser);
            sqlTable = this.ResolveStatementTable();
			// Looks up the table map with empty catalog and schema names; subclasses that override
			// ResolveTableMap supply their own columns here.
			this.TableCache = this.ResolveTableMap("", "", sqlTable.GetName(), null);
			// The parser is replaced with the result of AsteriskExpander.j only when the statement
			// is a select and StringUtil2.ge rejects the table name.
			if (!StringUtil2.ge(sqlTable.GetName()) && this.Parser.GetSelect() != null)
				this.ReplaceParser(AsteriskExpander.j(this.Parser, (SqlStatementExecutor)this));
		}

		/// <summary>
		/// Builds a one-row result over the dual columns and evaluates the parsed select on top of
		/// it, so expressions are computed locally rather than by a data source.
		/// </summary>
		protected internal override IResultSet ExecuteCore() {
            SqlQueryStatement select = this.Parser.GetSelect();
			// When the table has no alias, each column is labelled with its table name instead, as
			// the ternary inside the loop shows.
			string tableAlias = sqlTable.HasAlias() ? sqlTable.GetAlias() : null;
			ColumnInfoCollection metadataTable = this.GetDualColumns(null, null, "dual");
            ColumnInfoCollection columns = new ColumnInfoCollection();
            // Each dual column is rebuilt as metadata carrying the same ordinal, table name and
            // column name, plus the alias chosen above as its table alias.
            foreach (ColumnInfo column in metadataTable.ToArray()) {
                columns.Q(MetaInfo.CreateFrom(column.GetOrdinal(), column.GetTableName(), StringUtil2.ge(tableAlias) ? column.GetTableName() : tableAlias, column.GetColumnName(), column.GetColumnName(), column));
            }

			// Exactly one row is added, and it is a null entry, so the base result set has one row
			// even though no stored values exist.
			ObjectList rows = new ObjectList();
			rows.Add(null);
            IResultSet baseResults = new ResultSetBuilder(this.Connection, null).ApplySingleProjection(columns.ToArray(), rows).GetResultSet();
			ProviderFormulaContext formulaContext = new ProviderFormulaContext(this.Connection, null, new ColumnInfo[0]);
			// Function resolution by the source is turned off, so the wrapper evaluates functions
			// in the select itself.
			formulaContext.SetOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "Disable");
            WrapperResultSet wrapper = new WrapperResultSet(this.Connection, select, baseResults);
			wrapper.SetMetadataSource(new AliasColumnResolver(baseResults.GetMetadata()));
			wrapper.SetFormulaContext(formulaContext);
			// The wrapper is set up before Prepare runs: metadata source, formula context and
			// alias mode must all be in place first.
			wrapper.SetUseAliases(false);
			wrapper.Prepare();
			return (IResultSet)wrapper;
		}

		/// <summary>
		/// Returns an empty map unless StringHelper.n accepts the table name against "DUAL"; the
		/// key is always the lower-cased table name.
		/// </summary>
		protected internal virtual TypedHashtable<String, ColumnInfoCollection> ResolveTableMap(String catalogName, String schemaName, String tableName, ItemList<SqlJoin> joinsRight) {
			TypedHashtable<String, ColumnInfoCollection> tableMap = new TypedHashtable<String, ColumnInfoCollection>();
            if (StringHelper.n(tableName, "DUAL")) {
                tableMap.Put(tableName.ToLower(), this.GetDualColumns(catalogName, schemaName, tableName.ToLower()));
            }
            return tableMap;
		}

		/// <summary>
		/// The first caller's catalog, schema and table names are used to create the dummy columns,
		/// and every later caller gets those same columns whatever names it passes.
		/// </summary>
		private ColumnInfoCollection GetDualColumns(String catalogName, String schemaName, String tableName) {
            // The lock guards only the one-time creation, so concurrent first calls cannot build
            // two column arrays.
            lock (cacheLock) {
                if (dualColumns == null) {
                    dualColumns = SqlMetadataHelpers.CreateDummyColumns(catalogName, schemaName, tableName);
                }
            }
            return new ColumnInfoCollection(dualColumns);
        }

		/// <summary>
		/// Static, so the lock is shared by every statement instance in the process.
		/// </summary>
		protected internal static object cacheLock = new object();
		private static ColumnInfo[] dualColumns = null;
	}

	/// <summary>
	/// Runs metadata queries either through a connected data-access chain or a detached metadata
	/// access object, chosen by the needTables flag.
	/// </summary>
	internal sealed class MetadataStatement : MetadataStatementBase
    {
        /// <summary>
        /// Lazily created access used once needTables is false; kept apart from the connected one
        /// so each is built at most once.
        /// </summary>
        private IDataAccess detachedAccess;
        private IDataAccess connectedAccess;
		/// <summary>
		/// Created on first use and shared by both access objects and every CachingStatement this
		/// instance builds.
		/// </summary>
		private MetadataStatement.ConnectionWrapper connectionWrapper;
		/// <summary>
		/// Selects the connected path in PrepareQuery and GetAccess; PrepareQuery can clear it for
		/// a simple select-all, which makes later calls use the detached access.
		/// </summary>
		private bool needTables;
		public MetadataStatement(bool needTables) {
			this.needTables = needTables;
		}

		/// <summary>
		/// The default constructor takes the connected path.
		/// </summary>
		public MetadataStatement() : this(true) {
		}

		/// <summary>
		/// Runs the steps in a fixed order: BeforePrepare checks permissions, BeforeParse, then
		/// PrepareQuery rewrites the parser before the statement is built from it. Always returns
		/// null; the prepared statement is kept in the Statement property.
		/// </summary>
		public override IDataStatement PrepareStatement() {
			this.IsBuildingStatement = true;
			try {
				this.BeforePrepare();
				this.BeforeParse();
                this.PrepareQuery();
                Statement = new CachingStatement(GetConnectionWrapper(), new SQLQuery(this.Parser, 1));
				return null;
			} finally {
				this.IsBuildingStatement = false;
			}
		}

		public override bool IsBatchSupported() {
			return false;
		}

		/// <summary>
		/// With needTables set, the select list is expanded; a plain select-all also switches the
		/// instance to the detached access path and skips normalization. Otherwise, when the source
		/// supports only one of catalog or schema, conditions on the other column are dropped
		/// before the base preparation runs.
		/// </summary>
		protected internal override void PrepareQuery() {
			// This branch never calls base.PrepareQuery, so no table map is built here.
			if (this.needTables) {
				sqlTable = this.ResolveStatementTable();
				if (IsSimpleSelectAll(this.Parser.GetSelect())) {
					this.ReplaceParser(AsteriskExpander.j(this.Parser, (SqlStatementExecutor)this));
					needTables = false;
					return;
				}
                // Reached for any select that is not a plain select-all; needTables stays true, so
                // the connected access is used later.
                this.ReplaceParser(AsteriskExpander.j(this.Parser, (SqlStatementExecutor)this));
				this.NormalizeStatement(this.Parser);
				return;
			}
            // Both the option read here and the two below default to false when the connection
            // gives no boolean for them.
            if (Connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsOnlyCatalogOrSchema, false)) {
                bool supportsCatalog = Connection.GetBoolOptionFor(DbOptions.SupportsMultipleCatalogs, false);
                bool supportsSchema = Connection.GetBoolOptionFor(DbOptions.SupportsMultipleSchemas, false);
                String[] optionalColumns = null;
                // For example, catalogs supported and schemas not gives ["SchemaName"], so WHERE
                // SchemaName = 'x' is removed from the criteria; when both or neither are
                // supported, nothing is filtered.
                if (supportsCatalog && !supportsSchema) {
                    optionalColumns = new String[] { "SchemaName" };
                } else if (!supportsCatalog & supportsSchema) {
                    optionalColumns = new String[] { "CatalogName" };
                }
                if (optionalColumns != null && optionalColumns.Length > 0) {
                    CriteriaColumnFilter filter = new CriteriaColumnFilter(optionalColumns);
                    filter.Modify(this.Parser);
                }
            }
            // The base preparation calls this class's ResolveTableMap, so the table map comes from
            // GetAccess().GetColumns rather than the dual table.
            base.PrepareQuery();
		}

		/// <summary>
		/// Checks every source table of the statement, not only the first, for a
		/// connection-properties table before preparation continues.
		/// </summary>
		protected internal override void BeforePrepare() {
            base.BeforePrepare();
            SqlCollection<SqlTable> sourceTables = SqlUtilities.GetSourceTables(this.Parser.GetStatement());
			bool isConnProps = false;
			foreach (SqlTable item in sourceTables) {
                // Once set, isConnProps stays true through the rest of the loop because of the
                // short-circuit OR.
                isConnProps = isConnProps || StringUtil2.ch("sys_connection_properties", item.GetName()) || StringUtil2.ch("sys_connection_props", item.GetName());
			}
            // Throws only when the statement is initialized, the connection lacks the
            // SysConnectionPropsFlag permission, and a connection-properties table was found.
            if ((this.IsInitialized && !Connection.HasPermission(CacheOperations.SysConnectionPropsFlag)) & isConnProps) {
                throw ErrorFactory2.d("MetadataQueryStatement", "The provider does not allow the \"{0}\" operation.", "SELECT SYS_CONNECTIONPROPS");
			}
		}

		/// <summary>
		/// Returns a fixed fetch size chosen by the select's table name: 0 for sys_sqlinfo,
		/// sys_information and sys_connection_hierarchy, 1 for the connection-properties tables, 4
		/// for sys_options and 6 for any other table. Statements that are not selects use the base
		/// value.
		/// </summary>
		public override int GetFetchSize() {
            if (this.Parser.GetStatement() is SqlSelectStatement) {
				int i = 0;
				if (!StringUtil2.ch("sys_sqlinfo", this.Parser.GetSelect().GetTableName()) && !StringUtil2.ch("sys_information", this.Parser.GetSelect().GetTableName()) && !StringUtil2.ch("sys_connection_hierarchy", this.Parser.GetSelect().GetTableName())) {
                    if (StringUtil2.ch("sys_connection_properties", this.Parser.GetSelect().GetTableName()) || StringUtil2.ch("sys_connection_props", this.Parser.GetSelect().GetTableName())) {
                        i = 1;
                    } else if (StringUtil2.ch("sys_options", this.Parser.GetSelect().GetTableName())) {
                        i = 4;
                    } else {
                        i = 6;
                    }
                }
                return i;
            }
            return base.GetFetchSize();
        }

		/// <summary>
		/// Columns are always fetched through GetAccess, which can create and connect an access
		/// object as a side effect. They are stored under the lower-cased table name only when
		/// StringUtil2.ge rejects the name.
		/// </summary>
		protected internal override TypedHashtable<String, ColumnInfoCollection> ResolveTableMap(String catalogName, String schemaName, String tableName, ItemList<SqlJoin> joinsRight) {
			ColumnInfo[] metaCols = this.GetAccess().GetColumns(catalogName, schemaName, tableName);
			TypedHashtable<String, ColumnInfoCollection> result = new TypedHashtable<String, ColumnInfoCollection>();
            if (!StringUtil2.ge(tableName)) {
                result.Put(tableName.ToLower(), new ColumnInfoCollection(metaCols));
            }
            return result;
        }

		/// <summary>
		/// A new SQLQuery and CachingStatement replace any statement built by PrepareStatement, so
		/// execution reflects the parser as it stands now.
		/// </summary>
		protected internal override IResultSet ExecuteCore() {
			SQLQuery sQLQuery = new SQLQuery(this.Parser, ParseMode, (String)null, (String)null);
			this.Statement = new CachingStatement(this.GetConnectionWrapper(), sQLQuery);
			return this.GetAccess().ExecuteQuery(this.Statement, this.Parameters, this.ExecutionMode);
		}

        /// <summary>
        /// Each access object is created at most once per instance; which one is returned depends
        /// on needTables at the time of the call.
        /// </summary>
        private IDataAccess GetAccess() {
			if (this.needTables) {
				if (this.connectedAccess == null) {
					this.connectedAccess = this.CreateAccess(true);
				}
				return this.connectedAccess;
			}
			if (detachedAccess == null) {
				detachedAccess = this.CreateAccess(false);
			}
			return detachedAccess;
		}

		/// <summary>
		/// Every call also installs the new access as the wrapper's override, so the access created
		/// most recently is what the wrapper's GetReadAccess returns.
		/// </summary>
		private IDataAccess CreateAccess(bool needConnection) {
			MetadataStatement.ConnectionWrapper container = this.GetConnectionWrapper();
			IDataAccess wrapper;
			if (needConnection) {
				// The connected chain is MetadataDataAccess inside ExecModel inside
				// DataAccessWrapper, all bound to the same connection wrapper.
				wrapper = new ExecModel((IDataConnection)container, new MetadataDataAccess(this.Connection));
				wrapper = new DataAccessWrapper(container, wrapper);
				try {
					// Any exception from Connect is caught and discarded, so the access object is
					// still installed and returned when connecting fails.
					wrapper.Connect();
				} catch (Exception) {
				}
			} else {
				wrapper = new MetadataDataAccess(this.Connection);
			}
			container.SetOverrideAccess(wrapper);
			return wrapper;
		}

		private MetadataStatement.ConnectionWrapper GetConnectionWrapper() {
			if (connectionWrapper == null) {
				connectionWrapper = new MetadataStatement.ConnectionWrapper(this.Connection);
			}
			return connectionWrapper;
		}

        /// <summary>
        /// True only for a single wildcard column over one table that resolves to itself, with no
        /// WHERE, join, ORDER BY, GROUP BY or limit. For example, SELECT * FROM t gives true, while
        /// SELECT * FROM t WHERE x = 1 or SELECT a FROM t gives false.
        /// </summary>
        private static bool IsSimpleSelectAll(SqlQueryStatement select) {
            if (select.GetCriteria() == null && !select.IsJoinQuery()) {
                if (select.GetOrderBy() == null || select.GetOrderBy().Size() == 0) {
                    if (select.GetGroupBy() == null || select.GetGroupBy().Size() == 0) {
                        if (select.GetTable() != null && select.GetTable().Resolve() == select.GetTable() && select.GetLimitExpr() == null && select.GetColumns().Size() == 1 && select.GetColumns().Get(0) is SqlWildcardColumn)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Passes nearly every call to the wrapped connection. It differs in read access (an
        /// installed override wins), in option lookups (source function resolution is always
        /// reported as disabled), in time formats (null), in normalization (the defaults) and in
        /// function resolution (a private resolver).
        /// </summary>
        private sealed class ConnectionWrapper : IDataContext, IDataConnection, IProviderHost {
            private ProviderConnection2 connection;
            private FunctionResolver functionResolver;
            /// <summary>
            /// Set through SetOverrideAccess by CreateAccess; while null, read access comes from
            /// the connection.
            /// </summary>
            private IDataAccess overrideAccess;

            public ConnectionWrapper(ProviderConnection2 connection) {
                this.connection = connection;
                // The resolver works on a clone of the connection's function registry, so the two
                // functions registered below are seen only through this wrapper.
                functionResolver = new FunctionResolver((IDataContext)this, this.connection.CloneFunctionRegistry());
                functionResolver.Initialize();
                // Registration failures are caught and ignored, so the wrapper is still built
                // without the helper functions.
                try {
                    functionResolver.Register(new DataTypeNameFunction());
                    functionResolver.Register(new ScaleFunction());
                } catch (System.Exception) {
                }
            }

            public IDataAccess GetReadAccess() {
                if (this.overrideAccess != null)
                    return overrideAccess;
                return connection.GetReadAccess();
            }

            /// <summary>
            /// Write access always comes from the connection; the override affects reads only.
            /// </summary>
            public IDataAccess GetWriteAccess() {
                return connection.GetWriteAccess();
            }

            public CacheManager GetBatchScheduler() {
                return connection.GetBatchScheduler();
            }

            public CacheConnection CreateTransaction(bool j) {
                return connection.CreateTransaction(j);
            }

            public IParserFactory GetParserFactory() {
                return connection.GetParserFactory();
            }

            public string GetCatalogName() {
                return connection.GetCatalogName();
            }

            public string GetSchemaName() {
                return connection.GetSchemaName();
            }

            public ItemList<string> ListConnectionPropertyNames() {
                return connection.ListConnectionPropertyNames();
            }

            public string GetConnectionProperty(string key) {
                if (StringUtil2.ch("", key))
                    return "false";
                return connection.GetConnectionProperty(key);
            }

            /// <summary>
            /// Reads the value through GetConnectionProperty and converts it with StringUtil2.cS; a
            /// ProviderException on either step returns the given default.
            /// </summary>
            public bool GetBoolOption(string k, bool v) {
                try {
                    return StringUtil2.cS(GetConnectionProperty(k), v);
                } catch (ProviderException) {
                    return v;
                }
            }

            public int GetIntOption(String s, int value) {
                return connection.GetIntOption(s, value);
            }

            public Object GetOption(DbOptions s) {
                return GetDbOption(s);
            }

            /// <summary>
            /// A string option is returned as is, a string array is passed to StringUtil2.oa with
            /// "," as separator, and any other value, null included, gives the default.
            /// </summary>
            public string GetStringOption(DbOptions option, string value) {
                Object tmp = GetDbOption(option);
                if (tmp is string)
                    return (string)tmp;
                if (tmp is string[])
                    return StringUtil2.oa(",", (string[])tmp, true);
                return value;
            }

            public string[] GetStringArrayOption(DbOptions option, string[] value) {
                Object tmp = GetDbOption(option);
                if (tmp is string[])
                    return (string[])tmp;
                return value;
            }

            /// <summary>
            /// Falls back to the default when the stored value is not a bool;
            /// SourceResolvesFunctions always does, since GetDbOption reports it as a string.
            /// </summary>
            public bool GetBoolOptionFor(DbOptions option, bool value) {
                Object tmp = GetDbOption(option);
                if (tmp is bool)
                    return (bool)tmp;
                return value;
            }

            public int GetIntOptionFor(DbOptions o, int value) {
                Object tmp = GetDbOption(o);
                if (tmp is int)
                    return (int)tmp;
                return value;
            }

            public bool IsFeatureEnabled(string t) {
                return connection.IsFeatureEnabled(t);
            }

            public string GetVersion() {
                return connection.GetVersion();
            }

            public SourceDataTimeFormats GetTimeFormats() {
                return null;
            }

            public ConnectionTypeConverter GetCaseRules() {
                return connection.GetCaseRules();
            }

            public ConnectionTypeConverter GetNamingRules() {
                return connection.GetNamingRules();
            }

            public void SetConnectionProperty(string name, String value) {
                connection.SetConnectionProperty(name, value);
            }

            public CatalogInfo[] GetCatalogs() {
                return connection.GetCatalogs();
            }

            public SchemaInfo[] GetSchemas(string catalog) {
                return connection.GetSchemas(catalog);
            }

            public TableInfo[] GetTables(string c, string s, string t) {
                return connection.GetTables(c, s, t);
            }

            public TableInfo[] GetViews(string c, string s, string t) {
                return connection.GetViews(c, s, t);
            }

            public ColumnInfo[] GetColumns(string c, string s, string t) {
                return connection.GetColumns(c, s, t);
            }

            public SpInfo[] GetProcedures(string c, string s, string p) {
                return connection.GetProcedures(c, s, p);
            }

            public SpParameterInfo[] GetProcedureParameters(string c, string s, string p) {
                return connection.GetProcedureParameters(c, s, p);
            }

            /// <summary>
            /// The only option this wrapper answers itself, so every typed getter above sees
            /// "Disable" for it no matter what the connection holds.
            /// </summary>
            public Object GetDbOption(DbOptions option) {
                if (option == DbOptions.SourceResolvesFunctions)
                    return "Disable";
                return connection.GetDbOption(option);
            }

            public FormulaEvaluationContext GetFormulaContext() {
                return connection.GetFormulaContext();
            }

            public NormalizationOption GetNormalization() {
                return NormalizationOption.BuildNormalizationOption(NormalizationOption.DEFAULT_NORMALIZATIONS);
            }

            public IFormulaBuilder GetFormulaBuilder() {
                return connection.GetFormulaBuilder();
            }

            public void RegisterFunction(IFunction x) {
                connection.RegisterFunction(x);
            }

            /// <summary>
            /// A null statement gets the root resolver holding the two registered helpers;
            /// otherwise a scope for the statement is created on each call.
            /// </summary>
            public IFunctionResolver GetFunctionResolver(SqlStatement statement) {
                if (statement == null)
                    return functionResolver;
                return functionResolver.CreateScope(statement);
            }

            public IQueryEvaluation GetQueryEvaluation() {
                return connection.GetQueryEvaluation();
            }

            public ResultContext GetEvaluator() {
                return connection.GetEvaluator();
            }

            public ILogger GetLogger() {
                return connection.GetLogger();
            }

            public Object CreateInstance(Type type) {
                return connection.CreateInstance(type);
            }

            public void LogMessage(string item, int h, string originalQuery, string pageToken) {
                connection.LogMessage(item, h, originalQuery, pageToken);
            }

            public void Reset() {
                connection.Reset();
            }

            public void RegisterAlias(string s, string v, string qualifiedName) {
                connection.RegisterAlias(s, v, qualifiedName);
            }

            public TypedHashtable<String, ColumnInfoCollection> Prepare(SqlStatement stmt) {
                return connection.Prepare(stmt);
            }

            public ConnectionSettings GetSession() {
                return connection.GetSession();
            }

            public uint GetHandle() {
                return connection.GetHandle();
            }

            public ProviderConnection2 GetEngineMode() {
                return connection.GetEngineMode();
            }

            public void Disconnect2() {
                connection.Disconnect2();
            }

            public BulkRowsTable GetSettings() {
                return connection.GetSettings();
            }

            public ItemList<string> GetStrings(string p) {
                return connection.GetStrings(p);
            }

            internal void SetOverrideAccess(IDataAccess dataAccess) {
                this.overrideAccess = dataAccess;
            }

            public void WriteMetaLog(string sql, int maxRows) {
                connection.WriteMetaLog(sql, maxRows);
            }

            public void LogException(Exception exception, int code) {
                connection.LogException(exception, code);
            }
        }

        /// <summary>
        /// Maps a numeric data type code to a type name used by metadata queries. Null, codes not
        /// listed and values the converter cannot read all give "varchar"; Double maps to "real"
        /// while Float maps to "float".
        /// </summary>
        public sealed class DataTypeNameFunction : SqlFunctionBase {
            public DataTypeNameFunction() : base("_EF_DATA_TYPE_", 16, 1, 1) { }

            public override Object Evaluate(FunctionEvaluationContext context, Object[] args) {
                ValidateArgCount(args);
                if (IsNullValue(args[0]))
                    return "varchar";
                switch (SqlFunctionBase.Converter.GetValueAsInt(args[0], ((int)SourceDataTypes.VarChar))) {
                    case ((int)SourceDataTypes.BigInt): return "bigint";
                    case ((int)SourceDataTypes.Binary): return "binary";
                    case ((int)SourceDataTypes.Boolean): return "bool";
                    case ((int)SourceDataTypes.TinyInt): return "tinyint";
                    case ((int)SourceDataTypes.Date): return "date";
                    case ((int)SourceDataTypes.Decimal): return "decimal";
                    case ((int)SourceDataTypes.Double): return "real";
                    case ((int)SourceDataTypes.Int): return "int";
                    case ((int)SourceDataTypes.Float): return "float";
                    case ((int)SourceDataTypes.SmallInt): return "smallint";
                    case ((int)SourceDataTypes.Time): return "time";
                    case ((int)SourceDataTypes.DateTime): return "datetime";
                    case ((int)SourceDataTypes.VarChar): return "varchar";
                    case ((int)SourceDataTypes.Guid): return "uuid";
                    default: return "varchar";
                }
            }
        }

        /// <summary>
        /// Returns 0 for a null argument; otherwise the argument is read as an int, defaulting to 0
        /// if it cannot be converted, and passed to SqlMetadataHelpers.NormalizeNumericTypeCode.
        /// </summary>
        public sealed class ScaleFunction : SqlFunctionBase {
            public ScaleFunction() : base("_EF_GET_SCALE_", 11, 1, 1) { }

            public override Object Evaluate(FunctionEvaluationContext context, Object[] args) {
                ValidateArgCount(args);
                if (IsNullValue(args[0]))
                    return 0;
                return SqlMetadataHelpers.NormalizeNumericTypeCode(SqlFunctionBase.Converter.GetValueAsInt(args[0], 0));
            }
        }
    }

	/// <summary>
	/// Removes conditions on the given column names from a statement's WHERE clause while leaving
	/// the other conditions in place.
	/// </summary>
	internal sealed class CriteriaColumnFilter : SqlModifier
	{
		private string[] optionalColumns;
		public CriteriaColumnFilter(string[] optionalColumns) {
			this.optionalColumns = optionalColumns;
		}

        /// <summary>
        /// Inside the criteria clause, a column matched by StringUtil2.ch against any configured
        /// name is replaced with null, which the condition visitor treats as removed; other
        /// expressions go through base handling.
        /// </summary>
        protected override SqlExpression Visit(SqlExpression expression) {
            if (CLAUSE_TYPE.CRITERIA == this._clause && expression is SqlGeneralColumn) {
                string value = ((SqlGeneralColumn)expression).GetColumnName();
				foreach (string item in this.optionalColumns) {
					if (StringUtil2.ch(item, value))
                        return null;
				}
			}
			return base.Visit(expression);
		}

        /// <summary>
        /// Detects removal by reference comparison with the original children. A logical condition
        /// whose side was removed collapses to the surviving side, while a comparison with a
        /// removed side is dropped entirely. For example, CatalogName = 'x' AND TableName = 't'
        /// drops the first comparison and collapses to TableName = 't'.
        /// </summary>
        protected override SqlConditionNode Visit(SqlConditionNode conditionNode) {
            if (conditionNode is SqlCondition) {
                SqlCondition condition = (SqlCondition)conditionNode;
                SqlExpression left = this.Visit(condition.GetLeft());
                SqlExpression right = this.Visit(condition.GetRight());
                // Unchanged children keep the original node, so unaffected conditions are not
                // rebuilt.
                if (left != condition.GetLeft() || right != condition.GetRight()) {
                    if (left != null && right != null) {
                        return new SqlCondition(left, condition.GetLogicOp(), right);
                    }
                    if (left != null) {
                        return (SqlConditionNode)left;
                    }
                    if (right != null) {
                        return (SqlConditionNode)right;
                    }
                    // Both sides were removed, so the whole condition is removed as well and the
                    // removal propagates upward.
                    return null;
                }
                return condition;
            } else if (conditionNode is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)conditionNode;
                SqlExpression left2 = this.Visit(criteria.GetLeft());
                SqlExpression right2 = this.Visit(criteria.GetRight());
                if (left2 != criteria.GetLeft() || right2 != criteria.GetRight()) {
                    if (left2 != null && right2 != null) {
                        return new SqlCriteria(left2, criteria.GetOperator(), right2);
                    } else {
                        return null;
                    }
                }
                return criteria;
            } else {
                return base.Visit(conditionNode);
            }
        }
    }

    internal sealed partial class PagedQueryOperation : OperationBase, INextPageWatcher {
        /// <summary>
        /// Formats non-string values; replaced by the connection's case rules when the context
        /// supplies a ProviderConnection2.
        /// </summary>
        private ConnectionTypeConverter converter = ConnectionTypeConverter.Default;
        /// <summary>
        /// Set by OnPageEnd while rows are read and written into the rows@next slot of a data row.
        /// </summary>
        private string nextPageToken;
        /// <summary>
        /// True when the request carried a rows@next token; FillResultRows then skips the schema
        /// rows, so they appear only on the first page.
        /// </summary>
        private bool isContinuation;
        public string GetDefaultPrefix() {
            return "";
        }

        /// <summary>
        /// Uses the query text in the request when present; otherwise it takes a prepared parser,
        /// its parameters and a query id from the context and passes every request entry to the
        /// query as settings. Execution prefers the access returned by GetNext.
        /// </summary>
        public void ExecuteOperation(ConnectionProperties context) {
            DataRow2 deOperationDescriptor = context.BB();
            QueryParameterCollection queryParameters = new QueryParameterCollection();
            SqlParser sqlParser = PagedQueryOperation.ParseQuery(deOperationDescriptor, queryParameters);
            SQLQuery sQLQuery = null;
            string next = context.No("rows@next");
            if (context.UR("connection") is ProviderConnection2) {
                converter = ((ProviderConnection2)context.UR("connection")).GetCaseRules();
            }
            if (sqlParser == null) {
                sqlParser = (SqlParser)context.UR("query");
                queryParameters = (QueryParameterCollection)context.UR("parameters");
                string queryId = (string)context.UR("queryid");
                // Parse mode 4 is used when the parser holds no statement and 1 otherwise; the
                // same rule applies in the else branch.
                sQLQuery = new SQLQuery(sqlParser, (sqlParser.GetStatement() == null ? 4 : 1), queryId);
                TypedHashtable<string, object> dictionary = new TypedHashtable<string, object>();
                sQLQuery.SetSettings(dictionary);
                foreach (string text in deOperationDescriptor.BV()) {
                    object value;
                    int num = deOperationDescriptor.Ux(text);
                    // Entries with more than one value are stored as string arrays; single entries
                    // are stored as their plain value.
                    if (num > 1) {
                        string[] array = new string[num];
                        for (int i = 0; i < num; i++) {
                            array[i] = deOperationDescriptor.pN(text, i);
                        }
                        value = array;
                    } else {
                        value = deOperationDescriptor.UM(text);
                    }
                    dictionary.Put(text, value);
                }
                // A non-empty continuation token is passed as a PageInfo under rows@next and marks
                // this run as a continuation.
                if (next != null && next.Length > 0) {
                    dictionary.Put("rows@next", new PageInfo(next));
                    isContinuation = true;
                }
            } else {
                sQLQuery = new SQLQuery(sqlParser, (sqlParser.GetStatement() == null ? 4 : 1));
            }
            if (sqlParser == null) {
                return;
            }
            IDataAccess dataAccess = (IDataAccess)context.UR("dataaccess");
            IDataStatement dataStatement = null;
            IResultSet resultSet = null;
            try {
                IDataAccess next2 = dataAccess.GetNext();
                if (next2 != null) {
                    dataStatement = next2.CreateStatement(sQLQuery);
                    resultSet = next2.ExecuteQuery(dataStatement, queryParameters, 0);
                } else {
                    dataStatement = dataAccess.CreateStatement(sQLQuery);
                    resultSet = dataAccess.ExecuteQuery(dataStatement, queryParameters, 0);
                }
                // Registered before rows are read so OnPageEnd can supply the token while
                // FillResultRows runs.
                resultSet.AddNextPageWatcher(this);
                this.FillResultRows(context, resultSet);
            } catch (Exception exception) {
                // Any failure, including one from the callback, is rethrown as a ProviderException
                // with the original as inner exception.
                throw new ProviderException("ExecOperation", StringUtil2.QA(exception), exception);
            } finally {
                // The result set and statement are closed separately, each with its own errors
                // ignored, so a failing close cannot skip the other.
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }
                if (dataStatement != null) {
                    try {
                        dataStatement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Maps each column's lower-cased alias, or its name when there is no alias, to its
        /// ordinal, and reserves one extra slot after the last column for rows@next. With 3
        /// columns, the rows have 4 slots and rows@next is index 3.
        /// </summary>
        public void FillResultRows(ConnectionProperties context, IResultSet resultSet) {
            SynchronizedHashtable columnIndexes = new SynchronizedHashtable();
            ColumnInfo[] metadata = resultSet.GetMetadata();
            // A result without metadata produces no schema rows and no data rows.
            if (metadata == null) {
                return;
            }
            for (int i = 0; i < metadata.Length; i++) {
                ColumnInfo columnInfo = metadata[i];
                string text = ((columnInfo.GetColumnAlias() == null) ? columnInfo.GetColumnName() : columnInfo.GetColumnAlias());
                columnIndexes.Put(text.ToLower(), (object)i);
            }
            columnIndexes.Put("rows@next", (object)metadata.Length);
            if (!isContinuation) {
                // Writes one schema row per column, made of py calls followed by BW, ordered by
                // ordinal and marked with @isschema.
                for (int j = 0; j < metadata.Length; j++) {
                    ColumnInfo columnInfo2 = metadata[j];
                    context.py("Ordinal", string.Concat((object)j));
                    context.py("@isschema", "true");
                    context.py("IsKey", columnInfo2.GetIsKey() ? "true" : "false");
                    context.py("NumericScale", string.Concat((object)columnInfo2.GetScale()));
                    context.py("NumericPrecision", string.Concat((object)columnInfo2.GetPrecision()));
                    context.py("ColumnSize", string.Concat((object)columnInfo2.GetColumnSize()));
                    context.py("DataTypeName", SqlMetadataHelpers.CodeToTypeName(columnInfo2.GetDataType()));
                    context.py("Description", columnInfo2.GetDescription());
                    context.py("IsAutoIncrement", columnInfo2.GetIsAutoIncrement() ? "true" : "false");
                    context.py("BaseCatalogName", columnInfo2.GetCatalogName());
                    context.py("BaseSchemaName", columnInfo2.GetSchemaName());
                    context.py("BaseTableName", columnInfo2.GetTableName());
                    context.py("TableName", columnInfo2.GetTableAlias());
                    context.py("BaseColumnName", columnInfo2.GetColumnName());
                    context.py("ColumnName", columnInfo2.GetColumnAlias());
                    context.BW();
                }
            }
            RequestContext requestContext = ((OperationContext)context).n();
            ObjectList row = null;
            bool flag = false;
            // A new row object is created for each result row, so each callback receives its own
            // list.
            while (resultSet.Next()) {
                row = new ObjectList(metadata.Length + 1);
                row.Resize(metadata.Length + 1);
                for (int k = 0; k < metadata.Length; k++) {
                    object value = resultSet.GetValue(k, 16);
                    // Only non-string values go through the converter; strings are stored
                    // unchanged.
                    if (!(value is string)) {
                        row.ReplaceAt(k, converter.FormatObject(value));
                    } else {
                        row.ReplaceAt(k, (string)value);
                    }
                }
                // The token goes into the first row read after it becomes known, and only once.
                if (!flag && this.nextPageToken != null) {
                    row.ReplaceAt((int)columnIndexes.GetValue((object)"rows@next"), this.nextPageToken);
                    flag = true;
                }
                MirorelItem2 rowItem = new MirorelItem2(false, columnIndexes, row, (ObjectList)null);
                AttributeItem item = new AttributeItem((string)null, rowItem);
                requestContext.InvokeCurrentCallback(item);
            }
            // When the token was never placed during the loop, it is written into the extra slot
            // of the last row object read.
            if (!flag && this.nextPageToken != null && row != null) {
                row.ReplaceAt((int)columnIndexes.GetValue((object)"rows@next"), this.nextPageToken);
            }
        }

        /// <summary>
        /// Returns null when StringUtil2.ge accepts the request's query text, so the caller falls
        /// back to the prepared query in the context. Otherwise it parses the text, binds each
        /// parameter from the request and rewrites the parser with the bound values.
        /// </summary>
        private static SqlParser ParseQuery(DataRow2 deOperationDescriptor, QueryParameterCollection queryParameters) {
            string text = deOperationDescriptor.UM("query");
            if (StringUtil2.ge(text)) {
                return null;
            }
            SqlParser sqlParser = SqlParser.Parse(text);
            // A parse failure is raised only when no statement was produced and the parser
            // recorded an exception.
            if (sqlParser.GetStatement() == null && sqlParser.GetFailedParseException() != null) {
                throw new ProviderException("", StringUtil2.QA(sqlParser.GetFailedParseException()));
            }
            SqlCollection<SqlValueExpression> parameterList = sqlParser.GetStatement().GetParameterList();
            for (int i = 0; i < parameterList.Size(); i++) {
                string parameterName = parameterList.Get(i).GetParameterName();
                string text2;
                string paramName = parameterName;
                // A name with a leading "@" is passed to StringHelper.Y with 1 before being used
                // as the request key.
                if (parameterName.StartsWith("@")) {
                    paramName = StringHelper.Y(parameterName, 1);
                }
                text2 = deOperationDescriptor.UM(paramName);
                // When the request has no value under the name, the i-th value of the repeated
                // "param" entry is used, so positional and named binding both work.
                if (StringUtil2.ge(text2)) {
                    text2 = deOperationDescriptor.pN("param", i);
                }
                // The parameter keeps its original name, including any "@".
                QueryParameter parameter = new QueryParameter(parameterName, text2);
                queryParameters.Add(parameter);
            }
            try {
                QueryRewriter.s(sqlParser, queryParameters, SqlValue.DEFAULTDATETIMEFORMATS);
            } catch (Exception exc) {
                throw new ProviderException("ExecOperation", StringUtil2.QA(exc), exc);
            }
            return sqlParser;
        }

        public void OnNextPage(object token) {
        }

        /// <summary>
        /// Called by the result set when a page ends; the token it stores is read by
        /// FillResultRows.
        /// </summary>
        public void OnPageEnd(PageInfo pageInfo) {
            this.nextPageToken = pageInfo.GetPageToken();
        }

    }

    /// <summary>
    /// Adapts any object that exposes ReadToken, WriteToken, AcquireLock and ReleaseLock methods to
    /// IConfigStore by calling those methods through reflection.
    /// </summary>
    internal class ReflectedTokenStore : IConfigStore {
        private System.Reflection.MethodInfo readTokenMethod;
        private System.Reflection.MethodInfo writeTokenMethod;
        private System.Reflection.MethodInfo acquireLockMethod;
        private System.Reflection.MethodInfo releaseLockMethod;
        private object store;
		/// <summary>
		/// Binds all four methods by exact parameter types up front, so a store missing any of them
		/// fails here rather than on first use. A null store throws ArgumentNullException.
		/// </summary>
		public ReflectedTokenStore(object arg1) {
			if (arg1 == null) {
				throw new System.ArgumentNullException(ErrorFactory2.b("ITokenStore implementation cannot return null token store", new object[0]));
			}
			this.store = arg1;
							this.readTokenMethod = arg1.GetType().GetMethod("ReadToken", new System.Type[]{
							typeof(string)
					});
							this.writeTokenMethod = arg1.GetType().GetMethod("WriteToken", new System.Type[]{
							typeof(string),
							typeof(string)
					});
							this.acquireLockMethod = arg1.GetType().GetMethod("AcquireLock", new System.Type[]{
							typeof(string),
							typeof(int)
					});
							this.releaseLockMethod = arg1.GetType().GetMethod("ReleaseLock", new System.Type[]{
							typeof(string)
					});
			if (this.readTokenMethod == null) {
				throw new System.Exception(ErrorFactory2.b("Cannot bind method with signature ReadToken(string)", new object[0]));
			}
			if (this.writeTokenMethod == null) {
				throw new System.Exception(ErrorFactory2.b("Cannot bind method with signature WriteToken(string, string)", new object[0]));
			}
			if (this.acquireLockMethod == null) {
				throw new System.Exception(ErrorFactory2.b("Cannot bind method with signature AcquireLock(string, int)", new object[0]));
			}
			if (this.releaseLockMethod == null) {
				throw new System.Exception(ErrorFactory2.b("Cannot bind method with signature ReleaseLock(string)", new object[0]));
			}
		}

		/// <summary>
		/// Reports true for every key without asking the store.
		/// </summary>
		public bool Contains(string arg1) {
			return true;
		}

		/// <summary>
		/// Forwards to ReadToken; a return value that is neither null nor a string throws
		/// InvalidCastException, and exceptions thrown by the store arrive wrapped in
		/// TargetInvocationException.
		/// </summary>
		public string GetValue(string arg1) {
			return (string)this.readTokenMethod.Invoke(this.store, new object[]{
					arg1
			});
		}

		public void SetValue(string arg1, string arg2) {
			this.writeTokenMethod.Invoke(this.store, new object[]{
					arg1,
					arg2
			});
		}

		/// <summary>
		/// Forwards the key and number to the bound AcquireLock method.
		/// </summary>
		public void SetNumber(string arg1, int arg2) {
			this.acquireLockMethod.Invoke(this.store, new object[]{
					arg1,
					arg2
			});
		}

		/// <summary>
		/// Forwards the key to the bound ReleaseLock method.
		/// </summary>
		public void Remove(string arg1) {
			this.releaseLockMethod.Invoke(this.store, new object[]{
					arg1
			});
		}
	}

	/// <summary>
	/// Wraps a factory object exposing GetStore(string) and turns each store it returns into a
	/// ReflectedTokenStore.
	/// </summary>
	internal class ReflectedTokenStoreFactory
	{
		private System.Reflection.MethodInfo getStoreMethod;
		private object factory;
		/// <summary>
		/// A null factory fails at GetType with NullReferenceException before the method lookup.
		/// </summary>
		public ReflectedTokenStoreFactory(object arg1) {
            factory = arg1;
			this.getStoreMethod = arg1.GetType().GetMethod("GetStore", new System.Type[]{
					typeof(string)
			});
			if (this.getStoreMethod == null) {
				throw new System.Exception(ErrorFactory2.b("Cannot bind method with signature GetStore(string)", new object[0]));
			}
		}

		/// <summary>
		/// Each call asks the factory for a new store; a null store makes the ReflectedTokenStore
		/// constructor throw ArgumentNullException.
		/// </summary>
		public IConfigStore CreateStore(string arg1) {
			return new ReflectedTokenStore(this.getStoreMethod.Invoke(factory, new object[]{
					arg1
			}));
		}
	}
}
