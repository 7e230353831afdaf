/*
 * DataAccessBase2 turns parsed SQL into requests run through a lazily created MetadataSource, and
 * wraps the page providers those requests produce into result sets. A statement enters through
 * ExecuteStatement, which classifies it into an operation code. CreateResultSetWithPaging then
 * picks a page provider from connection options, and WrapResultSet builds the column mapping and
 * result set and registers the instance as the next-page watcher. Statement creation, preparation
 * and cancellation are passed to an optional next IDataAccess first. Several values are built from
 * the connection on first use and cached in fields: ignored types, schema file lock, schema
 * resolver and request context. HashtableKeyComparer orders strings by the integers a Hashtable
 * stores under them.
 */
namespace OAuthClient
{
    using System;
    using System.Collections;
    using EvdeFen.Sql;

    abstract internal partial class DataAccessBase2 : IDataAccess, INextPageWatcher
    {
        /// <summary>
        /// The method flags are distinct powers of two, so GetHttpMethodFlags can OR several into
        /// one mask and ValidateOperation can test each bit with &amp;. For example, get plus
        /// delete gives 1 | 8 = 9.
        /// </summary>
        private const int MethodGet = 1;
        private const int MethodPost = 2;
        private const int MethodMerge = 4;
        private const int MethodDelete = 8;
        private const int MethodGetDeleted = 16;

        /// <summary>
        /// Shared by every instance. GetSchemaFileLocator hands it out unless it reports an error,
        /// in which case a per-instance lock is built under the FileLockLocation property.
        /// </summary>
        internal static ProcessLock defaultSchemaFileLocator = new ProcessLock(1, "GenerateSchemaFiles");
        /// <summary>
        /// Built and lowercased on the first FilterIgnoredTypes call, then reused. An empty list
        /// means the property was read and nothing is ignored.
        /// </summary>
        private ItemList<string> ignoredTypes;
        /// <summary>
        /// Set lazily by GetSchemaFileLocator to either the shared default lock or a per-instance
        /// fallback.
        /// </summary>
        internal ProcessLock schemaFileLocator;
        private ResourceProvider schemaResolver;
        /// <summary>
        /// Created on first use by GetRequestContext. Every request context, operation lookup and
        /// page provider in this class goes through it.
        /// </summary>
        private MetadataSource requestContext;

        /// <summary>
        /// The next layer in the chain, or null. CreateStatement, PrepareQuery and CancelQuery
        /// consult it before doing their own work.
        /// </summary>
        protected internal IDataAccess nextDataAccess;
        /// <summary>
        /// The session passed to the constructor. It is later handed to the MetadataSource built in
        /// GetRequestContext.
        /// </summary>
        protected internal IDataSession settings;
        /// <summary>
        /// Starts as the value of session.GetSessionLimits() and can be replaced through
        /// SetConnection. Nearly every option, property and formatter lookup below reads from it.
        /// </summary>
        protected internal IConnection connection;
        protected internal int defaultLongVarcharSize;

        /// <summary>
        /// Stores the session and the next layer, takes the connection from the session, and reads
        /// the "defaultlongvarcharcolumnsize" option, passing int.MaxValue as the default argument.
        /// </summary>
        protected internal DataAccessBase2(IDataSession session, IDataAccess dataAccess)
        {
            this.settings = session;
            this.connection = session.GetSessionLimits();
            this.defaultLongVarcharSize = session.GetIntOption("defaultlongvarcharcolumnsize", int.MaxValue);
            this.nextDataAccess = dataAccess;
        }

        public abstract bool GetAutoCommit();
        public abstract void SetAutoCommit(bool autoCommit);
        public abstract void BeginTransaction();
        public abstract void CommitTransaction();
        public abstract void RollbackTransaction();
        public abstract int GetIsolationLevel();
        public abstract void SetIsolationLevel(int level);

        public virtual void SetConnection(IDataConnection connection)
        {
            // The parameter is cast to IConnection, so passing an IDataConnection that does not
            // implement IConnection throws InvalidCastException here.
            this.connection = (IConnection)connection;
        }
        public IDataAccess GetNext()
        {
            return this.nextDataAccess;
        }

        public abstract void Reset();
        public abstract CatalogInfo[] GetCatalogs();
        public abstract SchemaInfo[] GetSchemas(string catalog);
        public abstract TableInfo[] GetTables(string catalog, string schema, string table, string[] types);
        public abstract ColumnInfo[] GetColumns(string catalog, string schema, string table, string column);
        public abstract PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
        public abstract ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType);
        public abstract IndexInfo[] GetIndexes(string catalog, string schema, string table);
        public abstract SpInfo[] GetProcedures(string catalog, string schema, string procedure);
        public abstract SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
        public abstract SpInfo[] GetFunctions(string catalog, string schema, string function);
        public abstract SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function);
        public abstract IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection parameters, int generalSelectMode);

        /// <summary>
        /// The next layer gets the first chance to build the statement. A DataStatement over the
        /// current connection is created only when there is no next layer or it returns null.
        /// </summary>
        public virtual IDataStatement CreateStatement(SQLQuery query)
        {
            IDataStatement statement = null;
            if (this.nextDataAccess != null)
            {
                statement = this.nextDataAccess.CreateStatement(query);
            }
            if (statement == null)
            {
                statement = new DataStatement(connection, query);
            }
            return statement;
        }
        /// <summary>
        /// Returns the next layer's prepared result, or null when no next layer exists, so callers
        /// must handle a null result.
        /// </summary>
        public virtual PreparedResult PrepareQuery(IDataStatement statement)
        {
            if (this.nextDataAccess != null)
            {
                return this.nextDataAccess.PrepareQuery(statement);
            }
            return null;
        }

        /// <summary>
        /// Called back because WrapResultSet registers this instance with AddNextPageWatcher. Only
        /// a PagedResultSet that has a page source is handled: its current page token is stored as
        /// "NextPageToken" on a fresh empty item, and that item is set on the inner result set.
        /// </summary>
        public virtual void OnNextPage(Object source)
        {
            if (source is PagedResultSet)
            {
                PagedResultSet resultSet = (PagedResultSet)source;
                PageProvider2 pageSource = resultSet.GetPageSource();
                if (pageSource != null)
                {
                    // The inner result set is cast to BaseResultSet when the item is set on it, so
                    // an inner result set of another type throws InvalidCastException.
                    MelmeTro.MIRORELItem item = ItemFactory.CreateEmptyItem();
                    item.SetAttr("NextPageToken", pageSource.GetPageToken());
                    ((BaseResultSet)resultSet.GetInnerRS()).SetItem(item);
                }
            }
        }
        /// <summary>
        /// Intentionally has no body; page-end notifications cause no action here.
        /// </summary>
        public void OnPageEnd(PageInfo pageInfo)
        {
        }
        public abstract void TestConnection();
        public abstract void Connect();
        public abstract void Disconnect();

        public ItemList<MelmeTro.MIRORELItem> GetRequestItems(string resourceName, bool useRSDOnly)
        {
            HeaderCollection headers = new HeaderCollection();
            headers.Set("@info", "1");

            MirorelCallBinder binder = MirorelCallBinder.Create(this.BuildResourcePath(resourceName, useRSDOnly), headers);
            MetadataSource source = this.GetRequestContext();
            ResultCollector collector = new ResultCollector();
            // The operation is looked up by the binder's resource, cast to string, not by
            // resourceName itself.
            OperationDefinition operation = source.FindOperation((string)binder.GetResource());
            if (operation != null)
            {
                MelmeTro.MIRORELContext context = source.CreateContext(binder, collector);
                source.RunOperation(context, operation);
            }

            return collector.GetItems();
        }

        public IDataConnection GetConnection()
        {
            return connection;
        }
        public void CancelQuery(IDataStatement statement)
        {
            if (this.nextDataAccess != null)
            {
                this.nextDataAccess.CancelQuery(statement);
            }
        }
        /// <summary>
        /// Lazily picks the lock and then keeps it for the life of the instance. The fallback name
        /// is a plain concatenation with no separator: a FileLockLocation of "/locks/" gives
        /// "/locks/GenerateSchemaFiles".
        /// </summary>
        protected internal ProcessLock GetSchemaFileLocator()
        {
            if (this.schemaFileLocator == null)
            {
                if (defaultSchemaFileLocator.GetError() != null)
                {
                    this.schemaFileLocator = new ProcessLock(1, this.connection.GetConnectionProperty("FileLockLocation") + "GenerateSchemaFiles");
                }
                else
                {
                    this.schemaFileLocator = defaultSchemaFileLocator;
                }
            }
            return this.schemaFileLocator;
        }
        protected internal string BuildResourcePath(string resourceName, bool useRSD)
        {
            // A name that contains a dot is taken as already carrying its extension. Otherwise
            // ".rsd" or ".mirorel" is appended. For example, "Orders" becomes ".../Orders.rsd" when
            // useRSD is true.
            if (resourceName.IndexOf('.') >= 0)
            {
                return CombinePath(this.connection.GetResourceLocation(), resourceName);
            }

            return CombinePath(this.connection.GetResourceLocation(), resourceName) + (useRSD ? ".rsd" : ".mirorel");
        }

        /// <summary>
        /// Thin pass-through to the request context's GetOperation with the same name and detect
        /// value.
        /// </summary>
        protected internal OperationDefinition GetResponseItem(string resourceName, int detect)
        {
            return this.GetRequestContext().GetOperation(resourceName, detect);
        }

        /// <summary>
        /// A command type of 4 takes the stored-procedure path. It tries, in order, the callable
        /// statement's SP name, the EXEC statement's table name, and finally an "SpName" entry in
        /// the query settings. Any other command type returns the table name of the parsed
        /// statement, or "" when there is none.
        /// </summary>
        protected internal static string GetProcedureName(SQLQuery query, int commandType)
        {
            SqlParser parser = query.GetQuery();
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
                else if (query.GetSettings() != null && query.GetSettings().ContainsKey("SpName"))
                {
                    SqlTable table = (SqlTable)query.GetSettings().Get("SpName");
                    // The SpName setting is used only when its table has at least three name
                    // parts; fewer parts fall through and give "".
                    if (table.GetParts().Length >= 3)
                    {
                        return table.GetName();
                    }
                }
                return "";
            }
            if (parser.GetStatement() != null)
            {
                return parser.GetStatement().GetTableName();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns typeName unchanged, or null when that type is listed in the "ignoretypes"
        /// connection property. Matching is case-insensitive because both the list and the lookup
        /// are lowercased. For example, "Blob,CLOB" gives null for "clob" and "Clob" but returns
        /// "Text" as it is; a "*" entry makes every type null.
        /// </summary>
        protected internal string FilterIgnoredTypes(string typeName)
        {
            string ret = typeName;

            if (this.ignoredTypes == null)
            {
                this.ignoredTypes = new ItemList<string>();

                // The property is read only once: after this block ignoredTypes is non-null, even
                // when empty, so later calls skip straight to the lookup.
                string ignoreTypes = this.connection.GetConnectionProperty("ignoretypes");
                if (ignoreTypes != null && !ignoreTypes.Equals(""))
                {
                    ignoreTypes = ignoreTypes.ToLower();
                    try
                    {
                        string[] types = StringUtil2.Split(ignoreTypes, ',');
                        for (int index = 0; index < types.Length; index++)
                        {
                            this.ignoredTypes.Add(types[index]);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while splitting or storing the entries is rethrown as an
                        // InvalidConnectionProperty error quoting the lowercased value, with the
                        // original exception as cause.
                        throw ErrorFactory.CreateWithCause("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", e, new object[] { ignoreTypes });
                    }
                }
            }
            if (this.ignoredTypes.Size() > 0)
            {
                if (this.ignoredTypes.Contains("*") || this.ignoredTypes.Contains(typeName.ToLower()))
                {
                    ret = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Creates the resource provider once and caches it. The schema name is "REST" when
        /// multiple schemas are enabled or when the connection's schema name is null or empty;
        /// otherwise it is the connection's schema name.
        /// </summary>
        protected internal ResourceProvider GetSchemaResolver()
        {
            if (this.schemaResolver == null)
            {
                string schema;
                if (this.connection.IsDbOptionEnabled(DbOptions.SupportsMultipleSchemas))
                {
                    schema = "REST";  // SupportsMultipleSchemas should always use "REST" as the schema name.
                }
                else
                {
                    schema = this.connection.GetSchemaName();
                    if (StringUtil2.IsNullOrEmpty(schema))
                    {
                        schema = "REST";
                    }
                }
                this.schemaResolver = ResourceProvider.Create(schema);
            }
            return this.schemaResolver;
        }

        /// <summary>
        /// Builds the header arguments for a stored-procedure call. A query that is neither command
        /// type 4 nor a stored procedure gets an empty collection back. Otherwise the procedure
        /// name is resolved and parameter metadata is fetched if none was passed in. Values then
        /// come from one of three sources: an EXEC statement's columns, a CALL statement's
        /// parameter list, or the query parameters when no statement was parsed.
        /// </summary>
        protected internal HeaderCollection BuildProcedureParameters(SQLQuery query, QueryParameterCollection parameters, ProcedureParameterList procedureParameterList)
        {
            SqlParser parser = query.GetQuery();
            HeaderCollection argStr = new HeaderCollection();
            if (query.GetCommandType() == 4 || parser.IsStoredProcedure())
            {

                SqlTable name = null;
                if ((parser.GetCallable() != null) || (parser.GetExec() != null))
                {
                    //If Exec or Call command
                    name = parser.GetStatement().GetTable();
                }
                else
                {
                    //If IsStoredProcedure
                    SqlTable tokenizedTable = null;
                    String original = parser.GetOriginal();
                    try
                    {
                        // When tokenizing the raw text throws, the whole original text becomes the
                        // procedure name. Because name is then non-null, the catalog, schema and
                        // name split below is skipped.
                        tokenizedTable = SqlTableParser.ParseTable(new SqlTokenizer(original));
                    }
                    catch (Exception)
                    {
                        name = SqlTable.CreateBuilder(original).Build();
                    }
                    if(name == null)
                    {
                        name = SqlTable.CreateBuilder(tokenizedTable.GetCatalog(), tokenizedTable.GetSchema(), tokenizedTable.GetName()).Build();
                    }
                }

                // Metadata passed in by the caller is used as it is; only a null list triggers a
                // lookup by the resolved catalog, schema and name.
                if (procedureParameterList == null)
                {
                    try
                    {
                        // these parameters are not cached; they are fetched locally within this method call and discarded
                        procedureParameterList = new ProcedureParameterList(this.connection.GetProcedureParameters(name.GetCatalog(), name.GetSchema(), name.GetName()));
                    }
                    catch (Exception e)
                    {
                        // The error is reported to the connection first and then wrapped, so the
                        // cause is both reported and rethrown.
                        this.connection.ReportError(e, 0);
                        throw ErrorFactory.CreateWithCause("MIRORELContextBase", "Getting ProcedureParameters failed. Error:{0}", e, new object[] { StringUtil2.GetMessage(e) });
                    }
                }

                // envFormatter parses incoming string values and resultsDateFormatter formats them
                // for the request. AddNamedParameter applies both, in that order.
                SessionSettings resultsDateFormatter = this.connection.GetTimeFormatAlt();
                SessionSettings envFormatter = this.connection.GetTimeFormat();

                if (query.GetQuery().GetStatement() != null)
                {
                    if (query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.EXEC)
                    {
                        // EXEC branch. A named column such as "@City" is matched to metadata by
                        // "City", with the leading '@' stripped. An unnamed column is matched by
                        // its position i. Each value expression is cast to SqlValueExpression.
                        SqlCollection<SqlColumn> cols = query.GetQuery().GetStatement().GetColumns();
                        for (int i = 0; i < cols.Size(); i++)
                        {
                            SqlColumn column = cols.Get(i);
                            object param = ((SqlValueExpression)column.GetValueExpr()).GetParameterValue();
                            string colName = column.GetColumnName();
                            SpParameterInfo s;
                            if (colName != null)
                            {
                                colName = StringUtil2.TrimStart(colName, '@');
                                s = this.FindParameter(procedureParameterList, colName);
                            }
                            else
                            {
                                s = procedureParameterList.GetParameterInfo(i);
                            }
                            // Unlike the CALL branch, a missing metadata match is not an error
                            // here. AddNamedParameter then uses its default type 16, and colName
                            // as the header key.
                            this.AddNamedParameter(argStr, colName, param, s, resultsDateFormatter, envFormatter);
                        }
                    }
                    else if (query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CALL)
                    {
                        // CALL branch. A parameter marker is matched by name with any leading '@'
                        // removed. A literal is evaluated to a string and matched by position.
                        // Either kind throws when no metadata entry matches.
                        SqlCollection<SqlValueExpression> cols = query.GetQuery().GetStatement().GetParameterList();
                        for (int i = 0; i < cols.Size(); i++)
                        {
                            SqlValueExpression expr = cols.Get(i);
                            object param = expr.GetParameterValue();
                            String name2;
                            SpParameterInfo s;
                            if (expr.IsParameter())
                            {
                                name2 = expr.GetParameterName();
                                if (name2 != null)
                                {
                                    name2 = StringUtil2.TrimStart(name2, '@');
                                }
                                s = this.FindParameter(procedureParameterList, name2);
                            }
                            else
                            {
                                // For literals the evaluated string replaces the value returned by
                                // GetParameterValue.
                                param = expr.Evaluate().GetValueAsString(null);
                                s = procedureParameterList.GetParameterInfo(i);
                            }
                            if (s == null)
                            {
                                if (expr.IsParameter())
                                {
                                    throw ErrorFactory.Create("MIRORELContextBase", "The parameter '{0}' does not exist.", new object[] { expr.GetParameterName() });
                                }
                                else
                                {
                                    // A positional parameter has no name, so the error message
                                    // reports its zero-based index instead.
                                    throw ErrorFactory.Create("MIRORELContextBase", "The parameter '{0}' does not exist.", new object[] { i });
                                }
                            }
                            // AddParameter passes no name, so the header key becomes the parameter
                            // name from the metadata.
                            AddParameter(argStr, param, s, resultsDateFormatter, envFormatter);
                        }
                    }
                    else
                    {
                        // An EXEC or CALL statement is required at this point; any other parsed
                        // statement type is rejected.
                        throw new MelmeTro.MIRORELException("MIRORELContextBase", "Retrieving SP args is failed. Query: " + query.GetQuery().GetOriginal());
                    }
                }
                else if(parameters != null)
                {
                    //To support the case where eg. param "Path=byProvince" has been defined in original query.
                    foreach (QueryParameter param in parameters)
                    {
                        String param_name = param.GetName();
                        SpParameterInfo s;
                        int qindex = param_name.IndexOf("#");
                        if (qindex > 0)
                        {
                            s = this.FindParameter(procedureParameterList, param.GetName().Substring(0, qindex));
                        }
                        else
                        {
                            s = this.FindParameter(procedureParameterList, param.GetName());
                        }
                        object param2 = param.GetOriginalValue();
                        this.AddNamedParameter(argStr, param_name, param2, s, resultsDateFormatter, envFormatter);
                    }
                }
            }
            return argStr;
        }

        /// <summary>
        /// The flags come from the item's "mirorel:methods" attribute.
        /// </summary>
        protected internal int GetHttpMethodFlags(MelmeTro.MIRORELItem soStore)
        {
            // Unknown method names are ignored. A missing or empty "mirorel:methods" attribute gives
            // 0. For example, "get, post" gives 3 (MethodGet | MethodPost).
            string[] methods = StringUtil2.SplitList(soStore.GetAttr("mirorel:methods"), true, ",", true);
            int methodTypes = 0;

            if (methods != null)
            {
                // Matching is case-insensitive and repeated names only set the same bit again, so
                // "GET,get" still gives 1.
                foreach (string method in methods)
                {
                    if (StringUtil2.EqualsIgnoreCase(method, "get"))
                    {
                        methodTypes |= MethodGet;
                        continue;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(method, "post"))
                    {
                        methodTypes |= MethodPost;
                        continue;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(method, "merge"))
                    {
                        methodTypes |= MethodMerge;
                        continue;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(method, "delete"))
                    {
                        methodTypes |= MethodDelete;
                        continue;
                    }
                    else if (StringUtil2.EqualsIgnoreCase(method, "getdeleted"))
                    {
                        methodTypes |= MethodGetDeleted;
                        continue;
                    }
                }
            }
            return methodTypes;
        }

        /// <summary>
        /// Checks the parsed statement against a mask from GetHttpMethodFlags. A write statement is
        /// rejected outright when the mask is exactly MethodGet. Otherwise INSERT needs MethodPost,
        /// UPDATE needs MethodMerge and DELETE needs MethodDelete. For example, mask 3 (get and
        /// post) allows INSERT but rejects UPDATE, because 3 &amp; 4 is 0.
        /// </summary>
        protected internal void ValidateOperation(SqlParser query, int methodTypes)
        {
            if (query.GetInsert() != null || query.GetUpsert() != null || query.GetUpdate() != null || query.GetDelete() != null)
            {
                // check if this operation is allowed based on the ssstore info.
                if (methodTypes == MethodGet)
                {
                    // Views cannot be updated
                    throw ErrorFactory.Create("ExecutionException", "Views cannot be updated.");
                }
            }
            // A mask of 0, meaning no methods were declared, places no restriction on any
            // statement.
            if (methodTypes == 0)
            {
                return;
            }
            else
            {
                if (query.GetInsert() != null)
                {
                    if ((methodTypes & MethodPost) == 0)
                    {
                        throw ErrorFactory.Create("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", new object[] { "INSERT", query.GetStatement().GetTableName() });
                    }
                }
                else if (query.GetUpdate() != null)
                {
                    if ((methodTypes & MethodMerge) == 0)
                    {
                        throw ErrorFactory.Create("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", new object[] { "UPDATE", query.GetStatement().GetTableName() });
                    }
                }
                else if (query.GetDelete() != null)
                {
                    if ((methodTypes & MethodDelete) == 0)
                    {
                        throw ErrorFactory.Create("ExecutionException", "Unable to perform '{0}' operation on '{1}' table.", new object[] { "DELETE", query.GetStatement().GetTableName() });
                    }
                }
            }
        }

        /// <summary>
        /// Maps the statement type to an operation code: 1 for INSERT and UPSERT, 2 for UPDATE and
        /// MERGE, 3 for DELETE, 4 for GETDELETED, and 0 for everything else. Stored procedures keep
        /// 0. It then builds a page provider, optionally splitting the query into slices, and hands
        /// it to WrapResultSet.
        /// </summary>
        protected virtual IResultSet ExecuteStatement(IDataStatement statement, SQLQuery query, QueryParameterCollection parameters, int executionMode, string tag, HeaderCollection headers)
        {
            int operation = 0;
            int queryFunction = query.GetCommandType();
            SqlParser parser = query.GetQuery();

            // Stored procedures skip classification, so their operation code stays 0.
            if (queryFunction != 4 && (!parser.IsStoredProcedure()))
            {
                if (parser.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE)
                {
                    operation = 2;
                }
                else if (parser.GetStatementType() == EvdeFen.Sql.StatementType.MERGE)
                {
                    operation = 2;
                }
                else if (parser.GetStatementType() == EvdeFen.Sql.StatementType.INSERT)
                {
                    operation = 1;
                }
                else if (parser.GetStatementType() == EvdeFen.Sql.StatementType.UPSERT)
                {
                    operation = 1;
                }
                else if (parser.GetStatementType() == EvdeFen.Sql.StatementType.DELETE)
                {
                    operation = 3;
                }
                else if (parser.GetStatementType() == EvdeFen.Sql.StatementType.GETDELETED)
                {
                    operation = 4;
                }
            }

            PageProvider2 pageSource = null;
            try
            {
                ColumnInfoCollection mirorelHeaders = this.connection.GetColumnInfoCollection();
                // Only the column-filtered copy is used for fetching; WrapResultSet later receives
                // the original query.
                SQLQuery phasedOutQuery = ProviderUtilities.FilterColumns(query, mirorelHeaders);
                Type querySlicerType = (Type)this.connection.GetDbOption(DbOptions.QuerySlicer);
                // The slicer type comes from a connection option and is instantiated by
                // reflection, so it needs a public parameterless constructor and must derive from
                // QueryRewriterBase.
                QueryRewriterBase querySlicer = querySlicerType == null ? null :(QueryRewriterBase)Activator.CreateInstance(querySlicerType);

                if (querySlicer == null)
                {
                    pageSource = this.CreateResultSetWithPaging(statement, phasedOutQuery, parameters, executionMode, operation, tag, headers);
                }
                else
                {
                    // A null or empty slice array falls back to the single unsliced provider.
                    // Otherwise MultiQueryPageReader reads all slices through this instance.
                    SQLQuery[] slices = querySlicer.Slice(this.connection, phasedOutQuery);
                    if (slices == null || slices.Length == 0)
                    {
                        pageSource = this.CreateResultSetWithPaging(statement, phasedOutQuery, parameters, executionMode, operation, tag, headers);
                    }
                    else
                    {
                        pageSource = new MultiQueryPageReader(this, statement, slices, parameters, executionMode, operation, tag, headers);
                    }
                }
                return this.WrapResultSet(query, executionMode, pageSource);
            }
            catch (Exception)
            {
                // pageSource is set only once a provider was built. A failure in WrapResultSet
                // therefore resets the page, while a failure during creation just rethrows; throw;
                // keeps the original stack trace.
                if (pageSource != null)
                {
                    pageSource.ResetPage();
                }
                throw;
            }
        }

        /// <summary>
        /// Turns a page provider into a result set. Stored-procedure queries get an opened
        /// multi-result set. Other queries fetch the first page, then either short-circuit through
        /// GetLastResultInfo or build a column mapper. The mapper comes from schema rows, a SELECT,
        /// a synthesized GETDELETED select, or nothing; in the last case only the affected-row
        /// count is returned.
        /// </summary>
        protected internal IResultSet WrapResultSet(SQLQuery query, int executionMode, PageProvider2 pageSource)
        {
            SqlParser parser = query.GetQuery();

            if (ProviderUtilities.IsStoredProcedureQuery(query, this.connection))
            {
                MirorelMultiResultSet multiResultSet = new MirorelMultiResultSet(this.connection, pageSource, query);
                multiResultSet.Open();
                return multiResultSet;
            }

            SqlTable table = this.GetTargetTable(parser, query.GetCommandType());
            // GetTargetTable can still return null when the parsed statement has no table, so
            // DUMMY is substituted here as well.
            if (table == null)
            {
                table = EvdeFen.Sql.SqlTable.CreateBuilder("DUMMY").Build();
            }

            ItemList<MelmeTro.MIRORELItem> items = null;
            RowSource2 rowSource = null;
            // A cursor source yields a row source only while it has more pages; otherwise both
            // rowSource and items stay null. Other sources return the first page as an item list.
            if (pageSource is CursorPageSource)
            {
                if (pageSource.HasMorePages())
                {
                    rowSource = ((CursorPageSource)pageSource).GetCurrentPage();
                }
            }
            else
            {
                items = pageSource.GetPage();
            }

            int affectedRows = -1;
            // After a provider error the page is replaced by an empty list. A DML statement then
            // reports 0 affected rows instead of -1.
            if (pageSource.GetLastError() != null)
            {
                items = new ItemList<MelmeTro.MIRORELItem>();
                if (parser.GetStatement() != null)
                {
                    if (parser.GetUpdate() != null || parser.GetInsert() != null || parser.GetDelete() != null)
                    {
                        affectedRows = 0;
                    }
                }
            }

            // Only statements with a select subquery produce a result here. The page is reset
            // because its items are not used.
            BaseResultSet resultSet = this.GetLastResultInfo(parser.GetStatement(), table, query.GetBatchId());
            if (resultSet != null)
            {
                pageSource.ResetPage();
                return resultSet;
            }

            ItemList<MelmeTro.MIRORELItem> schemaRows = pageSource.GetSchemaRows();

            SqlQueryStatement select;
            VariableDictionary<String, ColumnInfoCollection> columnMap;
            ColumnMapper2 mapper;
            bool flexibleSchema = false;

            // A first item carrying "@affectedrows" is a count row, not data, so it is removed
            // after being read. For example, "5" sets affectedRows to 5; an unparsable value gives
            // -1, the fallback passed to ToInt.
            if (items != null && items.Size() > 0)
            {
                String affectedRowsAttr = items.Get(0).GetAttr("@affectedrows");
                if (!StringUtil2.IsNullOrEmpty(affectedRowsAttr))
                {
                    affectedRows = StringUtil2.ToInt(affectedRowsAttr, -1);
                    items.RemoveAt(0);
                }
            }

            columnMap = null;
            flexibleSchema = this.connection.GetDbOptionFlag(DbOptions.FlexibleSchema, false);
            // Schema rows sent by the provider take priority over the statement plan when defining
            // columns.
            if (schemaRows != null && schemaRows.Size() > 0)
            {
                ColumnInfo[] cis = AliasColumnMapper.BuildColumnInfos(this.connection, table.GetName(), schemaRows);
                select = AliasColumnMapper.BuildSelectStatement(cis, table, false, parser.GetStatement());
                mapper = new ArrayColumnMapper(select.GetColumns(), cis);
            }
            else
            {
                if (parser.GetSelect() != null)
                {
                    columnMap = this.connection.GetStatementPlan(parser.GetStatement());

                    // SELECT * is expanded against the column map so the result set has explicit
                    // columns.
                    if (parser.GetSelect().IsAsteriskQuery())
                    {
                        select = SqlStatementBuilder.ExpandSelect(parser, columnMap, null, false).GetSelect();
                    }
                    else
                    {
                        select = parser.GetSelect();
                    }
                }
                else if (parser.GetGetDeleted() != null)
                {
                    // GETDELETED always uses a flexible schema, whatever the connection option
                    // says.
                    flexibleSchema = true;
                    columnMap = this.connection.GetStatementPlan(parser.GetStatement());

                    TextBuilder2 fieldList = new TextBuilder2();
                    // The "DELETEBY" attribute of the first item names the returned fields. Each
                    // field and the table are bracket-quoted with ']' doubled. For example, fields
                    // "Id, Na]me" on table "T" give "SELECT [Id], [Na]]me] FROM [T]".
                    if (items.Size() > 0)
                    {
                        string fieldNameList = items.Get(0).GetAttr("DELETEBY");
                        if (!StringUtil2.IsNullOrEmpty(fieldNameList))
                        {
                            foreach (string fieldName in StringUtil2.SplitTrimmed(fieldNameList, true, ','))
                            {
                                if (fieldList.Length() > 0)
                                {
                                    fieldList.Append(", ");
                                }
                                fieldList.Append("[").Append(fieldName.Replace("]", "]]")).Append("]");
                            }
                        }
                    }

                    string tn = table.GetName();
                    if (fieldList.Length() > 0)
                    {
                        select = SqlParser.Parse("SELECT " + fieldList.ToString() + " FROM [" + tn.Replace("]", "]]") + "]").GetSelect();
                    }
                    else
                    {
                        // Without a field list, columns come from the column-map entry keyed by
                        // the lowercased table name.
                        select = AliasColumnMapper.BuildParser(columnMap.Get(tn.ToLower()), tn, true, parser.GetStatement()).GetSelect();
                    }
                }
                else
                {
                    // nothing to return here.
                    this.RecordResult(table, items, affectedRows, query.GetBatchId());
                    // Statements with no rows to return are recorded in the evaluation context,
                    // and an empty result set carrying only the affected-row count is returned.
                    select = null;
                    items = null;
                    pageSource.ResetPage();
                    resultSet = new ItemResultSet(this.connection, select, items);
                    ((ItemResultSet)resultSet).SetRowsAffected(affectedRows);
                    return resultSet;
                }

                mapper = new ColumnResolver(this.connection, select, columnMap, flexibleSchema);
            }

            if (rowSource != null)
            {
                // Cursor pages stream through a ReaderResultSet. Item pages get an ItemResultSet
                // whose naming flags are set below.
                resultSet = new ReaderResultSet(this.connection, select, rowSource);
            }
            else
            {
                resultSet = new ItemResultSet(this.connection, select, items);
                // ADOOpsFullColumnNameForJoins defaults to false and ADOOpsTableAliasAsPrefix to
                // true. Name qualification is switched on only for join queries.
                bool useFullColumnNames = this.connection.GetDbOptionFlag(DbOptions.ADOOpsFullColumnNameForJoins, false);
                bool ignoreAliasPrefix = this.connection.GetDbOptionFlag(DbOptions.ADOOpsTableAliasAsPrefix, true);
                ((ItemResultSet)resultSet).SetPrefixDisabled(useFullColumnNames);
                ((ItemResultSet)resultSet).SetUseTableAlias(ignoreAliasPrefix);
                ((ItemResultSet)resultSet).SetQualifyNames(parser.GetStatement() != null && parser.GetStatement().IsJoinQuery());
            }

            resultSet.SetColumnResolver(mapper);
            resultSet.SetRowsAffected(affectedRows);
            resultSet.SetIgnoreTypeErrors(this.connection.GetConnectionProperty("ignoretypeerrors"));
            resultSet.Initialize(columnMap);

            // -1 is used unless the execution mode is cacheable, in which case the
            // MaxCachePageCount option applies, with 5 as its default.
            int maxCachePageCount = -1;
            if (ExecutionModes.IsCacheable(executionMode))
            {
                maxCachePageCount = this.connection.GetDbOptionNumber(DbOptions.MaxCachePageCount, 5);
            }

            IResultSet wrapped = new ResultSetFactory(this.connection, resultSet).SetPageSource(pageSource, maxCachePageCount).Build();
            // Registering this instance routes next-page events to OnNextPage.
            wrapped.AddNextPageWatcher(this);
            return wrapped;
        }
        /// <summary>
        /// Totals results of a select-subquery statement from the session's "LastResultInfo" table.
        /// Integer AffectedRows values are summed. A row whose value is not an integer counts 1
        /// when its Success column is true. For example, AffectedRows 3 and 2 give 5, and two rows
        /// with no count but Success true give 2. Results and statement are closed in finally.
        /// </summary>
        private ItemResultSet GetLastResultInfo(SqlStatement statement, SqlTable table, string batchId)
        {
            if (ProviderUtilities.HasSelectSubquery(statement))
            {
                BulkRowsManager bulkRows = this.connection.GetSessionTimer();
                SqlTable infoTable = EvdeFen.Sql.SqlTable.CreateBuilder("LastResultInfo").Build();
                IDataStatement selectStatement = null;
                IResultSet results = null;
                int affected = 0;
                try
                {
                    selectStatement = bulkRows.CreateSelectStatement(infoTable);
                    results = bulkRows.GetTableAccess(infoTable).ExecuteQuery(selectStatement, null, 0);
                    ColumnInfoCollection columns = new ColumnInfoCollection(results.GetMetadata());
                    int successIndex = columns.IndexOfColumn("Success", null);
                    int affectedIndex = columns.IndexOfColumn("AffectedRows", null);
                    while (results.Next())
                    {
                        // The placeholder object is never an int, so when there is no AffectedRows
                        // column each row falls through to the Success check.
                        Object value = new Object();
                        if (affectedIndex >= 0)
                        {
                            value = results.GetValue(affectedIndex, 11);
                        }
                        if (value is int)
                        {
                            affected += (int)value;
                        }
                        else if (successIndex >= 0)
                        {
                            Object success = results.GetValue(successIndex, 3);
                            if (success is bool && (bool)success == true)
                                ++affected;
                        }
                    }
                }
                finally
                {
                    if (results != null)
                        results.Close();
                    if (selectStatement != null)
                        selectStatement.Close();
                }

                ItemResultSet resultSet = new ItemResultSet(this.connection, null, null);
                resultSet.SetRowsAffected(affected);
                // The total is recorded in the evaluation context with no items before the result
                // set is returned.
                this.RecordResult(table, null, affected, batchId);
                return resultSet;
            }
            return null;
        }
        /// <summary>
        /// For command type 4 the original text is parsed as a table name. Only a name with at
        /// least three parts yields a table built from its last name; parse exceptions propagate.
        /// Other command types use the statement's table, and everything else gets DUMMY.
        /// </summary>
        private SqlTable GetTargetTable(SqlParser parser, int commandType)
        {
            if (commandType == 4)
            {
                SqlTable procedure = SqlTableParser.ParseTable(new SqlTokenizer(parser.GetOriginal()));
                if (procedure.GetParts().Length >= 3)
                {
                    return EvdeFen.Sql.SqlTable.CreateBuilder(procedure.GetName()).Build();
                }
            }
            else if (parser.GetStatement() != null)
            {
                return parser.GetStatement().GetTable();
            }
            return EvdeFen.Sql.SqlTable.CreateBuilder("DUMMY").Build();
        }
        /// <summary>
        /// Adds the items and affected-row count to the connection's evaluation context under the
        /// table and batch id.
        /// </summary>
        private void RecordResult(SqlTable table, ItemList<MelmeTro.MIRORELItem> items, int affectedRows, string batchId)
        {
            this.connection.GetEvaluationContext().AddResult(table, batchId, items, affectedRows);
        }

        /// <summary>
        /// Runs one request outside paging: builds a binder and context, creates the request
        /// through the overridable CreateRequest, and wraps it in a RetryingRequestExecutor. The
        /// first recorded retry error is thrown; otherwise the request's items are returned.
        /// </summary>
        protected internal ItemList<MelmeTro.MIRORELItem> ExecuteRequest(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int executionMode, object state, HeaderCollection headers, int operation, AccessKind access)
        {
            ResultCollector collector = new ResultCollector();
            MirorelCallBinder binder = new MirorelCallBinder(statement, query, parameters, executionMode, state, operation, access, headers);
            MelmeTro.MIRORELContext context = this.GetRequestContext().CreateContext(binder, collector);
            IRowSource request = this.CreateRequest(context, state, headers);
            RetryingRequestExecutor executor = new RetryingRequestExecutor(this.connection, request);
            // The returned name is not used.
            executor.GetRowSourceName();
            ItemList<FilterCondition> errors = executor.GetRetryErrors();
            if (errors.Size() > 0)
            {
                throw errors.Get(0);
            }
            return request.GetRowSourceItems();
        }

        /// <summary>
        /// Only null is replaced by the connection's catalog name; an empty string is returned as
        /// it is. GetSchemaOrDefault follows the same rule for schemas.
        /// </summary>
        protected internal string GetCatalogOrDefault(string catalog)
        {
            if (catalog == null)
            {
                catalog = this.connection.GetCatalogName();
            }
            return catalog;
        }
        protected internal string GetSchemaOrDefault(string schema)
        {
            if (schema == null)
            {
                schema = this.connection.GetSchemaName();
            }
            return schema;
        }

        /// <summary>
        /// A base of just "db.rsc" becomes empty, so ("db.rsc", "x") gives "x", and ("res/", "/x")
        /// gives "res/x".
        /// </summary>
        protected internal static string CombinePath(string basePath, string path)
        {
            // A trailing "db.rsc" is removed first, and then one trailing slash. For example,
            // "/res/db.rsc" and "x" give "/res/x". A path that starts with "/" is appended as it
            // is, and an empty base path returns the path unchanged.
            if (basePath.EndsWith("db.rsc"))
            {
                basePath = StringHelper.Substring(basePath, 0, basePath.Length - "db.rsc".Length);
            }
            if (basePath.EndsWith("/"))
            {
                basePath = StringHelper.Substring(basePath, 0, basePath.Length - 1);
            }
            if (path.StartsWith("/"))
            {
                return basePath + path;
            }
            else
            {
                if (!StringUtil2.IsNullOrEmpty(basePath))
                {
                    return basePath + "/" + path;
                }
                else
                {
                    return path;
                }
            }
        }

        /// <summary>
        /// The list holds alternating keys and values. A null or empty key or value is ignored. An
        /// existing key, matched without regard to case, gets its value replaced, so ["a","1"] with
        /// ("A","2") becomes ["a","2"]; a new key appends the pair.
        /// </summary>
        protected internal static void SetKeyValue(ItemList<string> list, string key, string value)
        {
            if (StringUtil2.IsNullOrEmpty(key) || (StringUtil2.IsNullOrEmpty(value)))
            {
                return;
            }
            if (list == null)
            {
                list = new ItemList<string>();
            }
            int i = IndexOfKey(list, key);
            if (i > -1)
            {
                list.Set(i + 1, value);
                return;
            }
            list.Add(key);
            list.Add(value);
        }

        /// <summary>
        /// Steps by two so only key slots are compared; the matching value sits at the returned
        /// index + 1. The comparison is ordinal and ignores case, and calling Equals on key throws
        /// for a null key.
        /// </summary>
        protected internal static int IndexOfKey(ItemList<string> list, string key)
        {
            for (int i = list.Size(), j = 0; j < i; j += 2)
            {
                string current = list.Get(j);
                if (key.Equals(current, StringComparison.OrdinalIgnoreCase))
                {
                    return j;
                }
            }

            return -1;
        }

        /// <summary>
        /// Default request factory used by ExecuteRequest; subclasses may override it to supply
        /// another IRowSource.
        /// </summary>
        public virtual IRowSource CreateRequest(MelmeTro.MIRORELContext context, object state, HeaderCollection appProps)
        {
            return new DirectRequest(this.GetRequestContext(), context, state, appProps);
        }

        /// <summary>
        /// The UseNewHttpApi option, false by default, selects PageRequest. Otherwise
        /// PagedIteratorRequest is used, which also receives the query.
        /// </summary>
        internal virtual IRowSource CreateHttpRequest(MelmeTro.MIRORELContext context, object state, EvdeFen.Sql.SQLQuery query, HeaderCollection appProps, ICompilable columnFilter)
        {
            if (this.connection.GetDbOptionFlag(DbOptions.UseNewHttpApi, false))
            {
                return new PageRequest(this.GetRequestContext(), context, state, appProps, columnFilter);
            }
            else
            {
                return new PagedIteratorRequest(this.GetRequestContext(), context, state, appProps, query, columnFilter);
            }
        }

        /// <summary>
        /// With the Standard bit set the context has no collector and pages come from a
        /// ThreadedPageProvider. Otherwise a collector is attached and a SyncPageProvider is
        /// returned.
        /// </summary>
        internal PageProvider2 CreateResultSet(int flags, MirorelCallBinder binder)
        {
            if ((flags & ExecutionFlags.Standard) > 0)
            {
                MelmeTro.MIRORELContext context = this.GetRequestContext().CreateContext(binder, (ResultCollector)null);
                return new ThreadedPageProvider(this, this.connection, context, binder.GetProperties(), binder.GetStatement(), binder.GetQuery(), binder.GetResource(), binder.GetBehavior());
            }
            else
            {
                ResultCollector collector = new ResultCollector();
                MelmeTro.MIRORELContext context = this.GetRequestContext().CreateContext(binder, collector);
                return new SyncPageProvider(this, this.connection, context, binder.GetProperties(), binder.GetStatement(), binder.GetQuery(), binder.GetResource(), binder.GetBehavior());
            }
        }

        /// <summary>
        /// Chooses the page provider for a paged request. A factory type from the
        /// PageProviderFactory option wins when it can be created; any exception on that path is
        /// swallowed and the PagingMode flags decide instead. The flags are tested in a fixed
        /// order, Streaming, then ClientPaging, then Sequential, so when several bits are set the
        /// first match wins.
        /// </summary>
        internal PageProvider2 CreateResultSetWithPaging(IDataStatement stmt, SQLQuery query, QueryParameterCollection parameters, int executionMode, int operation, string tag, HeaderCollection headers)
        {
            MirorelCallBinder queryArgs = new MirorelCallBinder(stmt, query, parameters, executionMode, tag, operation, AccessKind.Paged, headers);

            int flags;
            try
            {
                Type pageProviderType = ((Type)this.connection.GetDbOption2(DbOptions.PageProviderFactory));
                IPageProviderFactory pageProviderFactory = pageProviderType == null ? null : (IPageProviderFactory)Activator.CreateInstance(pageProviderType);
                if (pageProviderFactory != null)
                {
                    MelmeTro.MIRORELContext qContext = this.GetRequestContext().CreateContext(queryArgs, new ResultCollector());
                    return pageProviderFactory.CreatePageProvider(this, this.connection, qContext, queryArgs.GetProperties(), queryArgs.GetStatement(), queryArgs.GetQuery(), queryArgs.GetResource(), queryArgs.GetBehavior());
                }
            }
            catch (Exception)
            {
                // if some exception happens, proceed with the paging mode.
            }

            // When PagingMode is unset, ExecutionFlags.NoneInstance supplies the flags for this
            // connection and query.
            flags = ((ExecutionFlags)this.connection.GetDbOptionOrDefault(DbOptions.PagingMode, ExecutionFlags.NoneInstance)).GetFlags(this.connection, query);

            if ((ExecutionFlags.Streaming & flags) > 0)
            {
                // Lazy page fetching is needed regardless of the PagingMode in order to break a MIRORELContext into multiple pages.
                ResultCollector collector = new ResultCollector();
                MelmeTro.MIRORELContext context = this.GetRequestContext().CreateContext(queryArgs, collector);
                return new BufferedPageReader(this, this.connection, context, queryArgs.GetProperties(), queryArgs.GetStatement(), queryArgs.GetQuery(), queryArgs.GetResource(), queryArgs.GetBehavior());
            }
            else if ((ExecutionFlags.ClientPaging & flags) > 0)
            {
                // Client paging pairs a provider from CreateResultSet with ExecutionFlags.None,
                // cast to PageProvider, with a ThreadedPageProvider. PagedResultReader combines
                // the two.
                PageProvider first = (PageProvider)this.CreateResultSet(ExecutionFlags.None, queryArgs);
                MelmeTro.MIRORELContext context = this.GetRequestContext().CreateContext(queryArgs, null);
                PageProvider second = new ThreadedPageProvider(this, this.connection, context, queryArgs.GetProperties(), queryArgs.GetStatement(), queryArgs.GetQuery(), queryArgs.GetResource(), queryArgs.GetBehavior());
                return new PagedResultReader(this.connection, first, second);
            }
            else if ((ExecutionFlags.Sequential & flags) > 0)
            {
                ResultCollector collector = new ResultCollector();
                MelmeTro.MIRORELContext context = this.GetRequestContext().CreateContext(queryArgs, collector);
                // In sequential mode, stored-procedure queries are read synchronously and all
                // other queries through an asynchronous buffered reader.
                if (ProviderUtilities.IsStoredProcedureQuery(query, this.connection))
                {
                    return new SyncPageProvider(this, this.connection, context, queryArgs.GetProperties(), queryArgs.GetStatement(), queryArgs.GetQuery(), queryArgs.GetResource(), queryArgs.GetBehavior());
                }
                else
                {
                    return new AsyncBufferedPageReader(this, this.connection, context, queryArgs.GetProperties(), queryArgs.GetStatement(), queryArgs.GetQuery(), queryArgs.GetResource(), queryArgs.GetBehavior());
                }
            }
            else
            {
                return this.CreateResultSet(flags, queryArgs);
            }
        }
        /// <summary>
        /// Built on first call from the session and this instance, then reused for every later
        /// request.
        /// </summary>
        internal MetadataSource GetRequestContext()
        {
            if (this.requestContext == null)
            {
                this.requestContext = new MetadataSource(this.settings, this);
            }
            return this.requestContext;
        }

        /// <summary>
        /// Passing a null name makes AddNamedParameter use the metadata's parameter name as the
        /// key.
        /// </summary>
        private void AddParameter(HeaderCollection args, object value, SpParameterInfo paramMetadata, SessionSettings resultsFormatter, SessionSettings envFormatter)
        {
            this.AddNamedParameter(args, null, value, paramMetadata, resultsFormatter, envFormatter);
        }

        /// <summary>
        /// Adds one value to the header arguments and skips null values. Without metadata the type
        /// is 16 and the scale 0. A supplied name always beats the metadata name. Array items
        /// expand into numbered keys, binary values are stored as objects, and every other value is
        /// formatted with resultsFormatter.
        /// </summary>
        private void AddNamedParameter(HeaderCollection args, string name, object value, SpParameterInfo paramMetadata, SessionSettings resultsFormatter, SessionSettings envFormatter)
        {
            if (value == null)
            {
                return;
            }

            string paramStr = null;
            int dataType = 16;
            string paramName = name;
            int scale = 0;

            if (paramMetadata != null)
            {
                dataType = paramMetadata.GetDataType();
                scale = paramMetadata.GetScale();
                if (name == null)
                {
                    paramName = paramMetadata.GetParameterName();
                }
            }

            if (value is string)
            {
                // Strings of these four type codes are parsed with envFormatter under the
                // parameter's type and scale, then reformatted with resultsFormatter; parse errors
                // propagate. Other strings pass through unchanged.
                if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType)
                {
                    try
                    {
                        object parsed = envFormatter.ParseValue((string)value, dataType, scale);
                        paramStr = resultsFormatter.Format(parsed);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    paramStr = (string)value;
                }
                args.Set(paramName, paramStr);
            }
            else if (value is MelmeTro.MIRORELItem)
            {
                MelmeTro.MIRORELItem array = (MelmeTro.MIRORELItem)value;
                int count = array.GetAttrCount("array_value");
                for (int i = 0; i < count; i++)
                {
                    // Keys are numbered from 1, so three array values for "Ids" become "Ids#1",
                    // "Ids#2" and "Ids#3". BuildProcedureParameters strips this suffix again when
                    // it looks up metadata.
                    args.Set(paramName + "#" + (i + 1), array.GetAttr("array_value", i));
                }
            }
            else if (value is BinaryValue)
            {
                args.Set(paramName, value);
            }
            else
            {
                paramStr = resultsFormatter.Format(value);
                args.Set(paramName, paramStr);
            }
        }

        /// <summary>
        /// Returns null when FindParameterIndex reports a negative index; otherwise the entry at
        /// that index.
        /// </summary>
        private EvdeFen.Sql.SpParameterInfo FindParameter(ProcedureParameterList procedureParameterList, string paramName)
        {
            int i = procedureParameterList.FindParameterIndex(paramName);
            if (i <= -1)
            {
                return null;
            }
            return procedureParameterList.GetAt(i);
        }
    }

    /// <summary>
    /// Holds the keys of a Hashtable and orders them by the integer values stored under them. For
    /// example, {"b": 1, "a": 2} puts "b" before "a". Every key must be a string and every value an
    /// int, or the casts in the constructor or Compare throw.
    /// </summary>
    internal sealed class HashtableKeyComparer : IndexedList<string>
    {
        public HashtableKeyComparer(Hashtable root) : base(new string[] { })
        {
            foreach (string s in root.Keys)
            {
                base.Items.Add(s);
            }
            // The table is kept so Compare can look up each key's position value.
            this.order = root;
        }

        private Hashtable order;

        public override int Compare(string x, string y)
        {
            // A key missing from the table yields null, and unboxing null to int throws
            // NullReferenceException.
            int o = (int)this.order[x];
            int p = (int)this.order[y];
            if (o > p)
            {
                return 1;
            }
            else if (o < p)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Returns null for every input.
        /// </summary>
        protected internal override string GetKey(string k)
        {
            return null;
        }

    }
}
