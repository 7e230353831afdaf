/*
 * Implements the shared core of a data-access layer over a ProviderConnection2: building
 * statements, turning parsed SQL into paged record sources, and wrapping those sources in result
 * sets. A query flows from ExecuteStatement, which picks an operation code and an optional query
 * slicer, through CreatePagedSource, which chooses a page reader from the paging-mode bits, to
 * CreateResultSet, which picks the result-set shape from the statement kind and the source's
 * outcome. Stored-procedure calls get their arguments from BuildProcedureParameters, which matches
 * them against procedure metadata and formats them through the connection's converters. Several
 * members (ignored types, script registry, cache manager, schema-file options) are built lazily on
 * first use and then reused for the life of the instance. Calls that this layer cannot serve go to
 * the next IDataAccess in the chain when one is set.
 */
using EvdeFen.Sql;
using System;
using System.Collections;
namespace SqlFunctions
{
    internal abstract partial class DataAccessBase : EvdeFen.Sql.IDataAccess, EvdeFen.Sql.INextPageWatcher
    {
        /// <summary>
        /// Lower-cased entries from the "ignoretypes" property; null until FilterIgnoredTypes first
        /// runs, then never rebuilt.
        /// </summary>
        private ItemList<string> ignoredTypes;
        /// <summary>
        /// Created once by GetSchemaSource and reused.
        /// </summary>
        private ScriptRegistry scriptRegistry;
        /// <summary>
        /// Created once by GetQueryExecutor; every request in this class is built through it.
        /// </summary>
        private MetadataCacheManager cacheManager;
        /// <summary>
        /// Next data access in the chain; may be null, in which case the delegating methods fall
        /// back or do nothing.
        /// </summary>
        protected internal IDataAccess innerDataAccess;
        protected internal IDataContext connectionConfig;
        protected internal ProviderConnection2 connection;
        protected internal int defaultLongVarCharSize;
        /// <summary>
        /// Cached by GetSchemaFileOptions; null until first requested.
        /// </summary>
        internal ReaderSession schemaFileOptions;
        /// <summary>
        /// Transaction, metadata, execution and connection members are left to subclasses; this
        /// base only supplies the shared plumbing around them.
        /// </summary>
        public abstract bool GetAutoCommit();
        public abstract void SetAutoCommit(bool p0);
        public abstract void BeginTransaction();
        public abstract void CommitTransaction();
        public abstract void RollbackTransaction();
        public abstract int GetIsolationLevel();
        public abstract void SetIsolationLevel(int p0);
        public abstract void Reset();
        public abstract CatalogInfo[] GetCatalogs();
        public abstract SchemaInfo[] GetSchemas(string p0);
        public abstract TableInfo[] GetTables(string p0, string p1, string p2, string[] p3);
        public abstract ColumnInfo[] GetColumns(string p0, string p1, string p2);
        public abstract PrimaryKeyInfo[] GetPrimaryKeys(string p0, string p1, string p2);
        public abstract ForeignKeyInfo[] GetForeignKeys(string p0, string p1, string p2, int p3);
        public abstract IndexInfo[] GetIndexes(string p0, string p1, string p2);
        public abstract SpInfo[] GetProcedures(string p0, string p1, string p2);
        public abstract SpParameterInfo[] GetProcedureParameters(string p0, string p1, string p2);
        public abstract IResultSet ExecuteQuery(IDataStatement p0, QueryParameterCollection p1, int p2);
        public abstract void TestConnection();
        public abstract void Connect();
        public abstract void Disconnect();
        /// <summary>
        /// The connection is taken from the context here, but SetConnection can replace it later.
        /// </summary>
        protected internal DataAccessBase(IDataContext context, IDataAccess next)
        {
            this.connectionConfig = context;
            connection = context.GetEngineMode();
            // An unset option falls back to 0x7fffffff, the largest int, as the long varchar
            // column size.
            defaultLongVarCharSize = context.GetIntOption("defaultlongvarcharcolumnsize", 0x7fffffff);
            innerDataAccess = next;
        }

        /// <summary>
        /// The cast throws InvalidCastException for any connection that is not a
        /// ProviderConnection2.
        /// </summary>
        public virtual void SetConnection(IDataConnection dataConnection)
        {
            connection = (ProviderConnection2) dataConnection;
        }

        public IDataAccess GetNext()
        {
            return innerDataAccess;
        }

        /// <summary>
        /// The next data access gets the first chance; a CachingStatement over this connection is
        /// used when there is none or when it returns null.
        /// </summary>
        public virtual IDataStatement CreateStatement(SQLQuery query)
        {
            IDataStatement statement = null;
            if (innerDataAccess != null)
            {
                statement = innerDataAccess.CreateStatement(query);
            }

            if (statement == null)
            {
                statement = new CachingStatement(connection, query);
            }

            return statement;
        }

        /// <summary>
        /// Returns null when nothing is chained, so callers must allow for a missing prepared
        /// result.
        /// </summary>
        public virtual PreparedResult PrepareQuery(IDataStatement statement)
        {
            if (innerDataAccess != null)
            {
                return innerDataAccess.PrepareQuery(statement);
            }

            return null;
        }

        /// <summary>
        /// Called back for result sets that CreateResultSet registered with AddNextPageWatcher;
        /// only PagedResultSet sources with a page source are handled, and the inner result set
        /// must be a SqlResultSetBase or the cast throws.
        /// </summary>
        public virtual void OnNextPage(object source)
        {
            if (source is PagedResultSet)
            {
                PagedResultSet resultSet = (PagedResultSet) source;
                IRecordStatus pageSource = resultSet.GetPageSource();
                if (pageSource != null)
                {
                    // The page source's name is stored under "NextPageToken" through pU, then
                    // handed to the inner result set as its value collection.
                    DataRow2 values = SessionFactory.CreateSession();
                    values.pU("NextPageToken", pageSource.GetName());
                    ((SqlResultSetBase) resultSet.GetInnerRS()).SetValueCollection(values);
                }
            }
        }

        /// <summary>
        /// No work is done at page end; only OnNextPage reacts to paging.
        /// </summary>
        public void OnPageEnd(EvdeFen.Sql.PageInfo pageInfo)
        {
        }

        public ItemList<DataRow2> ReadFileRows(string name, bool isScript)
        {
            SynchronizedHashtable properties = new SynchronizedHashtable();
            properties.Put("@info", "1");
            // The name goes through BuildFilePath, so "Orders" with isScript true resolves to
            // "Orders.rsd" under the schema location.
            RequestOptions options = RequestOptions.CreateForName(BuildFilePath(name, isScript), properties);
            MetadataCacheManager manager = GetQueryExecutor();
            StatementCollector collector = new StatementCollector();
            SchemaLocation location = manager.FindFile((string) options.GetName());
            if (location != null)
            {
                ConnectionProperties request = manager.BuildRequest(options, collector);
                manager.ExecuteFileLoad(request, location);
            }

            return collector.TakeStatements();
        }

        public IDataConnection GetConnection()
        {
            return connection;
        }

        public void CancelQuery(IDataStatement statement)
        {
            if (innerDataAccess != null)
            {
                innerDataAccess.CancelQuery(statement);
            }
        }

        /// <summary>
        /// Built on first call and then cached in schemaFileOptions.
        /// </summary>
        protected internal ReaderSession GetSchemaFileOptions()
        {
            if (schemaFileOptions == null)
            {
                // When DefaultSchemaFileOptions.e() gives a non-null value, a new session is built
                // whose path is the FileLockLocation property followed by "GenerateSchemaFiles"; a
                // null property concatenates as empty text, giving "GenerateSchemaFiles" alone.
                if (DefaultSchemaFileOptions.e() != null)
                {
                    schemaFileOptions = new ReaderSession(1, connection.GetConnectionProperty("FileLockLocation") + "GenerateSchemaFiles");
                }
                else
                {
                    // Otherwise the shared static default is used, so every instance on this
                    // branch shares one session object.
                    schemaFileOptions = DefaultSchemaFileOptions;
                }
            }

            return schemaFileOptions;
        }

        /// <summary>
        /// A name containing a dot is taken as already having an extension; otherwise ".rsd" is
        /// appended for scripts and ".mirorel" for schemas, e.g. "Orders" becomes ".../Orders.rsd".
        /// </summary>
        protected internal string BuildFilePath(string name, bool isScript)
        {
            if (name.IndexOf('.') >= 0)
            {
                return CombinePath(connection.GetSchemaLocation(), name);
            }

            return CombinePath(connection.GetSchemaLocation(), name) + (isScript ? ".rsd" : ".mirorel");
        }

        /// <summary>
        /// Command type 4 takes the stored-procedure path: the callable's procedure name first,
        /// then the EXEC target, and otherwise the table that AliasHelper.Y yields from tokenizing
        /// the original text.
        /// </summary>
        protected internal static string GetStatementTableName(SqlParser parser, int commandType)
        {
            if (commandType == 4)
            {
                if (parser.GetCallable() != null)
                {
                    return parser.GetCallable().GetSPName();
                }
                else if (parser.GetExec() != null)
                {
                    return parser.GetExec().GetTableName();
                }
                else
                {
                    SqlTable table = AliasHelper.Y(new SqlTokenizer(parser.GetOriginal()));
                    // The parsed name is returned only when the table has at least three parts,
                    // e.g. "cat.sch.proc"; shorter names give "".
                    if (table.GetParts().Length >= 3)
                    {
                        return table.GetName();
                    }

                    return "";
                }
            }
            else if (parser.GetStatement() != null)
            {
                // Other command types use the parsed statement's table name, or "" when nothing
                // was parsed.
                return parser.GetStatement().GetTableName();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the type name unchanged, or null when the connection's "ignoretypes" list
        /// contains it or contains "*".
        /// </summary>
        protected internal string FilterIgnoredTypes(string typeName)
        {
            string result = typeName;
            if (ignoredTypes == null)
            {
                ignoredTypes = new ItemList<string>();
                string property = connection.GetConnectionProperty("ignoretypes");
                // An unset or empty property leaves the list empty, and with an empty list every
                // type passes through.
                if (property != null && !property.Equals(""))
                {
                    // Both the property and the incoming name are lower-cased, so "INT" in the
                    // property matches a type named "int".
                    property = property.ToLower();
                    try
                    {
                        string[] types = StringUtil2.Sc(property, ',');
                        for (int index = 0; index < types.Length; index++)
                        {
                            ignoredTypes.Add(types[index]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while splitting the value is reported as an
                        // InvalidConnectionProperty error that quotes the lower-cased property
                        // text.
                        throw ErrorFactory2.c("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", ex, new object[] {property});
                    }
                }
            }

            if (ignoredTypes.CM() > 0)
            {
                if (ignoredTypes.Contains("*") || ignoredTypes.Contains(typeName.ToLower()))
                {
                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the registry keyed "Connect" when the connection supports multiple schemas, or when
        /// StringUtil2.ge holds for the connection's schema name; otherwise the schema name is the
        /// key.
        /// </summary>
        protected internal ScriptRegistry GetSchemaSource()
        {
            if (this.scriptRegistry == null)
            {
                string schemaName;
                if (connection.IsOptionEnabled(DbOptions.SupportsMultipleSchemas))
                {
                    schemaName = "Connect";
                }
                else
                {
                    schemaName = connection.GetSchemaName();
                    if (StringUtil2.ge(schemaName))
                    {
                        schemaName = "Connect";
                    }
                }

                this.scriptRegistry = ScriptRegistry.ForConnection(schemaName);
            }

            return this.scriptRegistry;
        }

        /// <summary>
        /// Builds a name-to-text map of stored-procedure arguments; for anything that is neither
        /// command type 4 nor a stored procedure by the parser, the map comes back empty.
        /// </summary>
        protected internal SynchronizedHashtable BuildProcedureParameters(SQLQuery query, QueryParameterCollection parameters, ProcedureParameterCollection procedureParameters)
        {
            SqlParser parser = query.GetQuery();
            SynchronizedHashtable result = new SynchronizedHashtable();
            if (query.GetCommandType() == 4 || parser.IsStoredProcedure())
            {
                SqlTable table = null;
                ConnectionTypeConverter formatter, converter;
                // Parsed CALL or EXEC statements supply their own table; otherwise the procedure
                // name is taken from the raw text.
                if (parser.GetCallable() != null || parser.GetExec() != null)
                {
                    table = parser.GetStatement().GetTable();
                }
                else
                {
                    SqlTable parsedTable = null;
                    try
                    {
                        parsedTable = AliasHelper.Y(new SqlTokenizer(parser.GetOriginal()));
                    }
                    catch (Exception)
                    {
                        // If the text cannot be parsed, the whole original text becomes the table
                        // name, and the following null check skips rebuilding it.
                        table = new SqlTable(parser.GetOriginal());
                    }

                    if (table == null)
                    {
                        table = new SqlTable(parsedTable.GetCatalog(), parsedTable.GetSchema(), parsedTable.GetName());
                    }
                }

                // Parameter metadata is fetched only when the caller did not pass it; a fetch
                // failure is logged and rethrown as a MIRORELContextBase error with the original
                // exception inside.
                if (procedureParameters == null)
                {
                    try
                    {
                        procedureParameters = new ProcedureParameterCollection(connection.GetProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName()));
                    }
                    catch (Exception ex)
                    {
                        connection.LogException(ex, 0);
                        throw ErrorFactory2.c("MIRORELContextBase", "Getting ProcedureParameters failed. Error:{0}", ex, new object[] {StringUtil2.QA(ex)});
                    }
                }

                formatter = connection.GetNamingRules();
                converter = connection.GetCaseRules();
                if (query.GetQuery().GetStatement() != null)
                {
                    // For EXEC, each column pairs a value with an optional name; named values are
                    // matched by name after passing through StringUtil2.Se with '@', unnamed ones
                    // by their position in the metadata.
                    if (query.GetQuery().GetStatementType() == StatementType.EXEC)
                    {
                        SqlCollection<SqlColumn> columns = query.GetQuery().GetStatement().GetColumns();
                        for (int index = 0; index < columns.Size(); index++)
                        {
                            SqlColumn column = columns.Get(index);
                            object value = ((SqlValueExpression) column.GetValueExpr()).GetParameterValue();
                            string name = column.GetColumnName();
                            SpParameterInfo info;
                            if (name != null)
                            {
                                name = StringUtil2.Se(name, '@');
                                info = FindParameter(procedureParameters, name);
                            }
                            else
                            {
                                info = procedureParameters.GetParameterAt(index);
                            }

                            // The EXEC path passes a null info through to AddNamedParameter
                            // without raising an error, unlike the CALL path below.
                            AddNamedParameter(result, name, value, info, formatter, converter);
                        }
                    }
                    else if (query.GetQuery().GetStatementType() == StatementType.CALL)
                    {
                        SqlCollection<SqlValueExpression> values = query.GetQuery().GetStatement().GetParameterList();
                        for (int index = 0; index < values.Size(); index++)
                        {
                            SqlValueExpression expression = values.Get(index);
                            object value = expression.GetParameterValue();
                            string name;
                            SpParameterInfo info;
                            // For CALL, placeholders are matched by name, while literal arguments
                            // are evaluated to strings and matched by position, e.g. the literal
                            // in the second slot takes the second metadata entry.
                            if (expression.IsParameter())
                            {
                                name = expression.GetParameterName();
                                if (name != null)
                                {
                                    name = StringUtil2.Se(name, '@');
                                }

                                info = FindParameter(procedureParameters, name);
                            }
                            else
                            {
                                value = expression.Evaluate().GetValueAsString((string) null);
                                info = procedureParameters.GetParameterAt(index);
                            }

                            // An argument with no matching metadata is an error, reported by
                            // parameter name for placeholders and by zero-based index for
                            // literals.
                            if (info == null)
                            {
                                if (expression.IsParameter())
                                {
                                    throw ErrorFactory2.d("MIRORELContextBase", "The parameter '{0}' does not exist.", new object[] {expression.GetParameterName()});
                                }
                                else
                                {
                                    throw ErrorFactory2.d("MIRORELContextBase", "The parameter '{0}' does not exist.", new object[] {index});
                                }
                            }

                            AddParameter(result, value, info, formatter, converter);
                        }
                    }
                    else
                    {
                        // Any other parsed statement type cannot supply arguments and is rejected
                        // with the original query text.
                        throw new ProviderException("MIRORELContextBase", "Retrieving SP args is failed. Query: " + query.GetQuery().GetOriginal());
                    }
                }
                else if (parameters != null)
                {
                    foreach (QueryParameter parameter in parameters)
                    {
                        string name = parameter.GetName();
                        SpParameterInfo info;
                        int position = name.IndexOf("#");
                        // A name such as "ids#2" is looked up as "ids", matching the keys
                        // AddNamedParameter writes for array values, while the full "ids#2" stays
                        // the map key; a '#' at position 0 does not split the name.
                        if (position > 0)
                        {
                            info = FindParameter(procedureParameters, parameter.GetName().Substring(0, position));
                        }
                        else
                        {
                            info = FindParameter(procedureParameters, parameter.GetName());
                        }

                        object value = parameter.GetOriginalValue();
                        AddNamedParameter(result, name, value, info, formatter, converter);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The name argument travels into RequestOptions and the page readers; the operation code
        /// follows the statement kind for non-procedure queries.
        /// </summary>
        protected virtual IResultSet ExecuteStatement(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int flags, string name, SynchronizedHashtable properties)
        {
            int operation = 0;
            int commandType = query.GetCommandType();
            SqlParser parser = query.GetQuery();
            if (commandType != 4 && !parser.IsStoredProcedure())
            {
                // UPDATE and MERGE give 2, INSERT and UPSERT give 1, DELETE gives 3, GETDELETED
                // gives 4, and anything else, including every stored-procedure call, keeps 0.
                if (parser.GetStatementType() == StatementType.UPDATE || parser.GetStatementType() == StatementType.MERGE)
                {
                    operation = 2;
                }
                else if (parser.GetStatementType() == StatementType.INSERT || parser.GetStatementType() == StatementType.UPSERT)
                {
                    operation = 1;
                }
                else if (parser.GetStatementType() == StatementType.DELETE)
                {
                    operation = 3;
                }
                else if (parser.GetStatementType() == StatementType.GETDELETED)
                {
                    operation = 4;
                }
            }

            IRecordStatus source = null;
            try
            {
                ColumnInfoCollection extensionColumns = connection.GetExtensionColumns();
                // The query is rewritten with the connection's extension columns first, and that
                // rewritten query is what gets paged or sliced.
                SQLQuery rewritten = QueryRewriter.b(query, extensionColumns);
                // A slicer is created only when the connection names a type for the QuerySlicer
                // option; that type needs a public parameterless constructor and must implement
                // IQueryRewriter.
                Type slicerType = (Type) connection.GetDbOption(DbOptions.QuerySlicer);
                IQueryRewriter slicer = slicerType == (Type) null ? null : (IQueryRewriter) Activator.CreateInstance(slicerType);
                if (slicer == null)
                {
                    source = CreatePagedSource(statement, rewritten, parameters, flags, operation, name, properties);
                }
                else
                {
                    SQLQuery[] slices = slicer.Rewrite(connection, rewritten);
                    // A slicer that returns null or no slices falls back to a single paged source
                    // for the rewritten query.
                    if (slices != null && slices.Length != 0)
                    {
                        source = new FallbackPageReader(this, statement, slices, parameters, flags, operation, name, properties);
                    }
                    else
                    {
                        source = CreatePagedSource(statement, rewritten, parameters, flags, operation, name, properties);
                    }
                }

                // The result set is shaped from the original query, not the rewritten one.
                return CreateResultSet(query, flags, source);
            }
            catch (Exception)
            {
                // Prepare is called on a source that was already created before the exception is
                // rethrown unchanged.
                if (source != null)
                {
                    source.Prepare();
                }

                throw;
            }
        }

        /// <summary>
        /// Chooses the result-set shape from the query and from what the source produced.
        /// </summary>
        protected internal IResultSet CreateResultSet(SQLQuery query, int flags, IRecordStatus source)
        {
            SqlParser parser = query.GetQuery();
            // Queries accepted by QueryRewriter.z return a SchemaResultSet built directly over the
            // source.
            if (QueryRewriter.z(query, connection))
            {
                SchemaResultSet schemaResult = new SchemaResultSet(connection, source, parser);
                schemaResult.Initialize();
                return schemaResult;
            }

            SqlTable table = GetTargetTable(parser, query.GetCommandType());
            int affectedRows = -1;
            if (table == null)
            {
                table = new SqlTable("DUMMY");
            }

            ItemList<DataRow2> rows = null;
            IPositionTracker tracker = null;
            // An extended source exposes a position tracker only once it has finished; its rows
            // are never read here, so rows stays null for it.
            if (source is IExtendedStatus)
            {
                if (source.IsFinished())
                {
                    tracker = ((IExtendedStatus) source).GetTracker();
                }
            }
            else
            {
                rows = source.GetRows();
            }

            // When the source recorded an exception, rows become an empty list, and for UPDATE,
            // INSERT or DELETE the affected count becomes 0 instead of -1.
            if (source.GetException() != null)
            {
                rows = new ItemList<DataRow2>();
                if (parser.GetStatement() != null)
                {
                    if (parser.GetUpdate() != null || parser.GetInsert() != null || parser.GetDelete() != null)
                    {
                        affectedRows = 0;
                    }
                }
            }

            // Statements accepted by QueryRewriter.Lu return here with a count read from the
            // LastResultInfo table, and the source's rows are not used.
            SqlResultSetBase resultSet = CreateLastResultSet(parser.GetStatement(), table, query.GetBatchId());
            if (resultSet != null)
            {
                source.Prepare();
                return resultSet;
            }

            ItemList<DataRow2> failedRows = source.GetFailed();
            // The first row can carry the affected count in "@affectedrows"; that value is parsed
            // with -1 as the default and the row is removed so it is not returned as data, e.g.
            // "5" gives 5 affected rows.
            if (rows != null && rows.CM() > 0)
            {
                string affected = rows.hx(0).UM("@affectedrows");
                if (!StringUtil2.ge(affected))
                {
                    affectedRows = StringUtil2.z(affected, -1);
                    rows.RemoveAt(0);
                }
            }

            SqlQueryStatement select;
            TypedHashtable<string, ColumnInfoCollection> tableColumns = null;
            ColumnResolver resolver;
            bool flexibleSchema = connection.GetBoolOptionFor(DbOptions.FlexibleSchema, false);
            // Failed rows take priority: the columns are loaded from those rows and the select is
            // built from them.
            if (failedRows != null && failedRows.CM() > 0)
            {
                ColumnInfo[] columnInfos = AliasColumnResolver.LoadColumns(connection, table.GetName(), failedRows);
                select = AliasColumnResolver.BuildSelect(columnInfos, table, false, parser.GetStatement());
                resolver = new IndexedColumnResolver(select.GetColumns(), columnInfos);
            }
            else
            {
                if (parser.GetSelect() != null)
                {
                    tableColumns = connection.Prepare(parser.GetStatement());
                    // "SELECT *" is expanded against the prepared table columns so the result set
                    // has an explicit column list.
                    if (parser.GetSelect().IsAsteriskQuery())
                    {
                        select = AsteriskExpander.r(parser, tableColumns, (SqlStatementExecutor) null, false).GetSelect();
                    }
                    else
                    {
                        select = parser.GetSelect();
                    }
                }
                else if (parser.GetGetDeleted() != null)
                {
                    flexibleSchema = true;
                    tableColumns = connection.Prepare(parser.GetStatement());
                    TextBuilder builder = new TextBuilder();
                    string tableName;
                    if (rows.CM() > 0)
                    {
                        string deleteBy = rows.hx(0).UM("DELETEBY");
                        if (!StringUtil2.ge(deleteBy))
                        {
                            foreach (string column in StringUtil2.ou(deleteBy, true, ','))
                            {
                                if (builder.P() > 0)
                                {
                                    builder.oS(", ");
                                }

                                // Each listed column is bracketed, e.g. DELETEBY "Id,Key" on table
                                // Orders gives "SELECT [Id], [Key] FROM [Orders]".
                                builder.oS("[").oS(column).oS("]");
                            }
                        }
                    }

                    tableName = table.GetName();
                    if (builder.P() > 0)
                    {
                        select = SqlParser.Parse("SELECT " + builder.ToString() + " FROM [" + tableName + "]").GetSelect();
                    }
                    else
                    {
                        // Without a DELETEBY list, the select is built from the metadata stored
                        // under the lower-cased table name.
                        select = AliasColumnResolver.ParseColumns(tableColumns.Get(tableName.ToLower()), tableName, true, parser.GetStatement()).GetSelect();
                    }
                }
                else
                {
                    // Every other statement kind, such as INSERT, UPDATE or DELETE, reports its
                    // count to the monitor and returns a result set with no select and no rows.
                    NotifyMonitor(table, rows, affectedRows, query.GetBatchId());
                    select = null;
                    rows = null;
                    source.Prepare();
                    resultSet = new QueryResultSet(connection, select, rows);
                    resultSet.SetRowsAffected(affectedRows);
                    return resultSet;
                }

                resolver = new ColumnInfoResolver2(connection, select, tableColumns, flexibleSchema);
            }

            // A finished extended source is read through its tracker; otherwise the collected rows
            // back the result set.
            if (tracker != null)
            {
                resultSet = new ExternalResultSet(connection, select, tracker);
            }
            else
            {
                resultSet = new QueryResultSet(connection, select, rows);
                bool fullColumnNames = connection.GetBoolOptionFor(DbOptions.ADOOpsFullColumnNameForJoins, false);
                bool aliasPrefix = connection.GetBoolOptionFor(DbOptions.ADOOpsTableAliasAsPrefix, true);
                ((QueryResultSet) resultSet).SetSkipQualifiers(fullColumnNames);
                ((QueryResultSet) resultSet).SetUseTableAlias(aliasPrefix);
                ((QueryResultSet) resultSet).SetQualifyColumns(parser.GetStatement() != null && parser.GetStatement().IsJoinQuery());
            }

            resultSet.SetMetaSource(resolver);
            resultSet.SetRowsAffected(affectedRows);
            resultSet.d(connection.GetConnectionProperty("ignoretypeerrors"));
            resultSet.Initialize(tableColumns);
            int maxPages = -1;
            // The page cache is capped only when FlagHelpers.HasOption16 holds for the flags; the
            // cap then comes from MaxCachePageCount with 5 as default, and -1 elsewhere.
            if (FlagHelpers.HasOption16(flags))
            {
                maxPages = connection.GetIntOptionFor(DbOptions.MaxCachePageCount, 5);
            }

            IResultSet result = new ResultSetBuilder(connection, resultSet).ApplyPaging(source, maxPages).GetResultSet();
            // Registering this instance lets OnNextPage pass the next-page token into the inner
            // result set.
            result.AddNextPageWatcher(this);
            return result;
        }

        /// <summary>
        /// Returns null unless QueryRewriter.Lu accepts the statement; otherwise it reads the
        /// LastResultInfo table and returns an empty result set carrying the summed count.
        /// </summary>
        private QueryResultSet CreateLastResultSet(SqlStatement statement, SqlTable table, string batchId)
        {
            if (QueryRewriter.Lu(statement))
            {
                BulkRowsTable bulkTable = connection.GetSettings();
                SqlTable infoTable = new SqlTable("LastResultInfo");
                IDataStatement dataStatement = null;
                IResultSet results = null;
                int affectedRows = 0;
                try
                {
                    dataStatement = bulkTable.CreateDataStatement(infoTable);
                    results = bulkTable.GetDataAccess(infoTable).ExecuteQuery(dataStatement, null, 0);
                    ColumnInfoCollection columns = new ColumnInfoCollection(results.GetMetadata());
                    int successIndex = columns.IndexOfColumn("Success", null);
                    int affectedIndex = columns.IndexOfColumn("AffectedRows", null);
                    // A row adds its integer AffectedRows value; when that value is missing or not
                    // an int, a true Success value counts as one row, e.g. rows (3) and (null,
                    // true) give 4.
                    while (results.Next())
                    {
                        object value = new object();
                        if (affectedIndex >= 0)
                        {
                            value = results.GetValue(affectedIndex, 11);
                        }

                        if (value is int)
                        {
                            affectedRows += (int) value;
                        }
                        else if (successIndex >= 0)
                        {
                            object success = results.GetValue(successIndex, 3);
                            if (success is bool && (bool) success)
                            {
                                affectedRows++;
                            }
                        }
                    }
                }
                finally
                {
                    if (results != null)
                    {
                        results.Close();
                    }

                    if (dataStatement != null)
                    {
                        dataStatement.Close();
                    }
                }

                QueryResultSet resultSet = new QueryResultSet(connection, null, null);
                resultSet.SetRowsAffected(affectedRows);
                NotifyMonitor(table, (ItemList<DataRow2>) null, affectedRows, batchId);
                return resultSet;
            }

            return null;
        }

        /// <summary>
        /// Command type 4 keeps only the last name part of a procedure name with at least three
        /// parts; shorter names and parser-less queries fall back to a table named "DUMMY".
        /// </summary>
        private SqlTable GetTargetTable(SqlParser parser, int commandType)
        {
            if (commandType == 4)
            {
                SqlTable parsed = AliasHelper.Y(new SqlTokenizer(parser.GetOriginal()));
                if (parsed.GetParts().Length >= 3)
                {
                    return new SqlTable(parsed.GetName());
                }
            }
            else if (parser.GetStatement() != null)
            {
                return parser.GetStatement().GetTable();
            }

            return new SqlTable("DUMMY");
        }

        private void NotifyMonitor(SqlTable table, ItemList<DataRow2> rows, int affectedRows, string batchId)
        {
            connection.GetEvaluator().f(table, batchId, rows, affectedRows);
        }

        /// <summary>
        /// Runs one request to completion and returns the stepper's records; the stepper comes from
        /// the virtual CreateCommandTask, so subclasses can replace it.
        /// </summary>
        protected internal ItemList<DataRow2> RunQuery(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int flags, object state, SynchronizedHashtable properties, int operation, ExecuteFlags mode)
        {
            StatementCollector collector = new StatementCollector();
            RequestOptions options = new RequestOptions(statement, query, parameters, flags, state, operation, mode, properties);
            ConnectionProperties request = GetQueryExecutor().BuildRequest(options, collector);
            IReaderStepper stepper = CreateCommandTask(request, state, properties);
            RetryingRequestExecutor executor = new RetryingRequestExecutor(connection, stepper);
            // Step is called once, with retries left to the executor; if errors were recorded, the
            // first one is thrown and no records are returned.
            executor.Step();
            ItemList<ExecutionError> errors = executor.GetRecordedErrors();
            if (errors.CM() > 0)
            {
                throw errors.hx(0);
            }

            return stepper.GetRecords();
        }

        /// <summary>
        /// Only null is replaced by the connection's catalog; an empty string passes through.
        /// </summary>
        protected internal string ResolveCatalog(string catalog)
        {
            if (catalog == null)
            {
                catalog = connection.GetCatalogName();
            }

            return catalog;
        }

        /// <summary>
        /// Only null is replaced by the connection's schema; an empty string passes through.
        /// </summary>
        protected internal string ResolveSchema(string schema)
        {
            if (schema == null)
            {
                schema = connection.GetSchemaName();
            }

            return schema;
        }

        /// <summary>
        /// Drops a trailing "db.rsc" and then one trailing "/" before joining, e.g. "data/db.rsc" and
        /// "a.rsd" give "data/a.rsd". A blank base yields the file name alone; a file name starting
        /// with "/" is appended without an extra separator.
        /// </summary>
        protected internal static string CombinePath(string basePath, string fileName)
        {
            if (basePath.EndsWith("db.rsc"))
            {
                basePath = StringHelper.e(basePath, 0, basePath.Length - "db.rsc".Length);
            }

            if (basePath.EndsWith("/"))
            {
                basePath = StringHelper.e(basePath, 0, basePath.Length - 1);
            }

            if (fileName.StartsWith("/"))
            {
                return basePath + fileName;
            }

            if (!StringUtil2.ge(basePath))
            {
                return basePath + "/" + fileName;
            }
            else
            {
                return fileName;
            }
        }

        /// <summary>
        /// The list holds alternating key and value entries; nothing changes when StringUtil2.ge
        /// holds for the key or the value.
        /// </summary>
        protected internal static void SetKeyValue(ItemList<string> list, string key, string value)
        {
            if (StringUtil2.ge(key) || StringUtil2.ge(value))
            {
                return;
            }

            if (list == null)
            {
                list = new ItemList<string>();
            }

            // An existing key, matched without regard to case, has the slot after it updated
            // through b; a new key is appended with its value as two entries.
            int index = IndexOfKey(list, key);
            if (index > -1)
            {
                list.b(index + 1, value);
            }
            else
            {
                list.Add(key);
                list.Add(value);
            }
        }

        /// <summary>
        /// Only even positions are compared, so values are never mistaken for keys; e.g. in
        /// ["Host","a","Port","b"], "port" gives 2.
        /// </summary>
        protected internal static int IndexOfKey(ItemList<string> list, string key)
        {
            for (int count = list.CM(), index = 0; index < count; index += 2)
            {
                string current = list.hx(index);
                if (key.Equals(current, StringComparison.OrdinalIgnoreCase))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// The default stepper is a SimplePageRequest over the shared cache manager.
        /// </summary>
        public virtual IReaderStepper CreateCommandTask(ConnectionProperties request, object state, SynchronizedHashtable properties)
        {
            return new SimplePageRequest(GetQueryExecutor(), request, state, properties);
        }

        /// <summary>
        /// The UseNewHttpApi option, off by default, chooses the provider-based request; otherwise
        /// an iterator request that also receives the query is used.
        /// </summary>
        internal virtual IReaderStepper CreateTask(ConnectionProperties request, object state, SQLQuery query, SynchronizedHashtable properties, IFeedBase feed)
        {
            if (connection.GetBoolOptionFor(DbOptions.UseNewHttpApi, false))
            {
                return new ProviderPageRequest(GetQueryExecutor(), request, state, properties, feed);
            }
            else
            {
                return new IteratorPageRequest(GetQueryExecutor(), request, state, properties, query, feed);
            }
        }

        /// <summary>
        /// Prefetch mode builds its request with no statement collector; every other mode builds a
        /// collector-backed request read sequentially.
        /// </summary>
        internal IRecordStatus CreateResultSource(int mode, RequestOptions options)
        {
            ConnectionProperties prefetchRequest;
            if ((mode & PagingMode.ModePrefetch) > 0)
            {
                prefetchRequest = GetQueryExecutor().BuildRequest(options, null);
                return new PrefetchingPageReader(this, connection, prefetchRequest, options.GetProperties(), options.GetStatement(), options.GetQuery(), options.GetName(), options.GetBehavior());
            }

            StatementCollector collector = new StatementCollector();
            ConnectionProperties request = GetQueryExecutor().BuildRequest(options, collector);
            return new SequentialPageReader(this, connection, request, options.GetProperties(), options.GetStatement(), options.GetQuery(), options.GetName(), options.GetBehavior());
        }

        /// <summary>
        /// The PagingMode option, defaulting to NoPagingMode, computes mode bits for this query,
        /// and those bits plus the statement's threading setting choose the reader.
        /// </summary>
        internal IRecordStatus CreatePagedSource(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int flags, int operation, string name, SynchronizedHashtable properties)
        {
            bool disableThreading = statement.GetDisableThreading();
            PagingMode pagingMode = (PagingMode) connection.GetOptionValueOrDefault(DbOptions.PagingMode, PagingMode.NoPagingMode);
            RequestOptions options = new RequestOptions(statement, query, parameters, flags, name, operation, (ExecuteFlags) 2, properties);
            int mode = pagingMode.ComputeMode(connection, query);
            // With threading disabled, client paging pairs a sequential primary reader, forced to
            // ModeNone, with a prefetching reader; every other mode reads sequentially.
            if (disableThreading)
            {
                PageProviderBase primary;
                ConnectionProperties prefetchRequest;
                PageProviderBase prefetch;
                if ((mode & PagingMode.ClientPagingFlag) > 0)
                {
                    primary = (PageProviderBase) CreateResultSource(PagingMode.ModeNone, options);
                    prefetchRequest = GetQueryExecutor().BuildRequest(options, null);
                    prefetch = new PrefetchingPageReader(this, connection, prefetchRequest, options.GetProperties(), options.GetStatement(), options.GetQuery(), options.GetName(), options.GetBehavior());
                    return new PagedResultProvider(connection, primary, prefetch);
                }

                StatementCollector collector = new StatementCollector();
                ConnectionProperties request = GetQueryExecutor().BuildRequest(options, collector);
                return new SequentialPageReader(this, connection, request, options.GetProperties(), options.GetStatement(), options.GetQuery(), options.GetName(), options.GetBehavior());
            }
            else if ((mode & PagingMode.ModeBuffered) > 0)
            {
                StatementCollector collector = new StatementCollector();
                ConnectionProperties request = GetQueryExecutor().BuildRequest(options, collector);
                return new BufferedPageReader(this, connection, request, options.GetProperties(), options.GetStatement(), options.GetQuery(), options.GetName(), options.GetBehavior());
            }
            else if ((mode & PagingMode.ClientPagingFlag) > 0)
            {
                // Here the primary reader uses the full mode, so it can itself prefetch when
                // ModePrefetch is also set.
                PageProviderBase primary = (PageProviderBase) CreateResultSource(mode, options);
                ConnectionProperties prefetchRequest = GetQueryExecutor().BuildRequest(options, null);
                PageProviderBase prefetch = new PrefetchingPageReader(this, connection, prefetchRequest, options.GetProperties(), options.GetStatement(), options.GetQuery(), options.GetName(), options.GetBehavior());
                return new PagedResultProvider(connection, primary, prefetch);
            }

            return CreateResultSource(mode, options);
        }

        /// <summary>
        /// Lazily creates one cache manager from the context and this instance; every request this
        /// class builds goes through it.
        /// </summary>
        internal MetadataCacheManager GetQueryExecutor()
        {
            if (cacheManager == null)
            {
                cacheManager = new MetadataCacheManager(this.connectionConfig, this);
            }

            return cacheManager;
        }

        /// <summary>
        /// Passing a null name makes AddNamedParameter take the key from the parameter metadata.
        /// </summary>
        private void AddParameter(SynchronizedHashtable target, object value, SpParameterInfo info, ConnectionTypeConverter formatter, ConnectionTypeConverter converter)
        {
            AddNamedParameter(target, null, value, info, formatter, converter);
        }

        /// <summary>
        /// Null values are skipped, so their names never appear in the map; without metadata the
        /// data type defaults to 16 and the scale to 0.
        /// </summary>
        private void AddNamedParameter(SynchronizedHashtable target, string name, object value, SpParameterInfo info, ConnectionTypeConverter formatter, ConnectionTypeConverter converter)
        {
            if (value == null)
            {
                return;
            }

            string text = null;
            int dataType = 16;
            string key = name;
            int scale = 0;
            if (info != null)
            {
                dataType = info.GetDataType();
                scale = info.GetScale();
                if (name == null)
                {
                    key = info.GetParameterName();
                }
            }

            if (value is string)
            {
                // Strings for data types 7, 8, 15 and 6 are converted with the case rules and then
                // formatted with the naming rules; other strings are stored as given.
                if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType)
                {
                    try
                    {
                        // A failed conversion is ignored, leaving the text null, and that null is
                        // still stored under the key.
                        object converted = converter.ConvertValue((string) value, dataType, scale);
                        text = formatter.FormatObject(converted);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    text = (string) value;
                }

                target.Put(key, text);
            }
            else if (value is DataRow2)
            {
                DataRow2 row = (DataRow2) value;
                // Array values expand into numbered keys, e.g. three array_value entries under
                // "ids" give "ids#1", "ids#2" and "ids#3".
                for (int count = row.Ux("array_value"), index = 0; index < count; index++)
                {
                    target.Put(string.Concat(key, "#", index + 1), row.pN("array_value", index));
                }
            }
            else if (value is DataStream)
            {
                // Streams are stored as the object itself, with no text formatting.
                target.Put(key, value);
            }
            else
            {
                text = formatter.FormatObject(value);
                target.Put(key, text);
            }
        }

        /// <summary>
        /// Returns null when the name is not found, which BuildProcedureParameters reports as an
        /// error on the CALL path.
        /// </summary>
        private SpParameterInfo FindParameter(ProcedureParameterCollection parameters, string name)
        {
            int index = parameters.FindIndexByName(name);
            if (index <= -1)
            {
                return null;
            }

            return ((ComparableList<SpParameterInfo>) parameters).Y(index);
        }

        /// <summary>
        /// One static session shared by all instances, handed out by GetSchemaFileOptions on its
        /// fallback branch.
        /// </summary>
        internal static ReaderSession DefaultSchemaFileOptions = new ReaderSession(1, "GenerateSchemaFiles");
    }

    /// <summary>
    /// Orders strings by the integer each one maps to in the given hashtable, with the table's keys
    /// loaded into doy.
    /// </summary>
    internal sealed class HashtableComparer : ComparableList<string>
    {
        public HashtableComparer(System.Collections.Hashtable order) : base(new string[0x0])
        {
            IEnumerator keys = order.Keys.GetEnumerator();
            while (keys.MoveNext())
            {
                doy.Add((string) keys.Current);
            }

            this.order = order;
        }

        /// <summary>
        /// For example, with order {"a":2, "b":1}, comparing "a" with "b" gives 1 and "b" with "a"
        /// gives -1.
        /// </summary>
        public override int CompareItems(string left, string right) { return Compare(left, right); }
        public int Compare(string left, string right)
        {
            // Both strings must be keys of the table holding int values; unboxing a missing key's
            // null throws NullReferenceException.
            int leftOrder = (int) this.order[left];
            int rightOrder = (int) this.order[right];
            if (leftOrder > rightOrder)
            {
                return 1;
            }
            else if (leftOrder < rightOrder)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Item names come from GetKey, which returns null for every item.
        /// </summary>
        protected internal override string GetItemName(string item) { return GetKey(item); }
        protected internal string GetKey(string item)
        {
            return null;
        }

        /// <summary>
        /// The key-to-rank table used by Compare; the constructor keeps the caller's table itself,
        /// so later changes to it affect ordering.
        /// </summary>
        private System.Collections.Hashtable order;
    }
}
