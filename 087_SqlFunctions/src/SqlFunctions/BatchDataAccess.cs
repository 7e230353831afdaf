/*
 * Serves a connection's data access over HTTP. Every operation turns its arguments into a URL
 * under the connection's base URL, adds a JSON body for queries, and passes both to
 * ConnectionHelper, which returns an IResultSet. Metadata lookups fill empty catalog and schema
 * arguments from connection defaults, send the request, convert the rows with ResultReader and
 * close the result set even when reading throws. Batching is stateful. AddBatch groups calls by
 * their original SQL text, and ExecuteBatch sends one request per distinct text and records a row
 * flag and an error for each call. GetBatchAffectedRows and GetBatchError then read those results
 * by call position. The transaction, isolation and cancellation members keep no state.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class BatchDataAccess : IDataAccess, IBatchOperationMgr, IExceptionFilter
    {
        /// <summary>
        /// Metadata adapter taken from the connection; GetColumns passes it to ReadColumns to
        /// derive column size, precision and scale.
        /// </summary>
        private DataTypeDescriptor dataTypes;
        private ProviderConnection2 connection;
        /// <summary>
        /// Pending batch work keyed by the statement's original text, so calls with identical text
        /// share one BatchEntry and one request.
        /// </summary>
        private TypedHashtable<string, BatchEntry> batches;
        /// <summary>
        /// Per-call results of the last ExecuteBatch, indexed by batch position; null until the
        /// first execution.
        /// </summary>
        private int[] affectedRows;
        private Exception[] errors;
        /// <summary>
        /// Number of AddBatch calls since the last clear. It sizes the result arrays, so it counts
        /// calls, not distinct statements.
        /// </summary>
        private int batchCount;
        private string baseUrl;

        /// <summary>
        /// The provider must be a ProviderConnection2; any other IDataContext makes the cast throw
        /// InvalidCastException here.
        /// </summary>
        public BatchDataAccess(IDataContext provider)
        {
            this.connection = (ProviderConnection2)provider;
            this.dataTypes = this.connection.GetMetadataAdapter();
            this.batches = new TypedHashtable<string, BatchEntry>();
            this.baseUrl = ConnectionHelper.GetBaseUrl(provider);
        }

        /// <summary>
        /// Registers one execution without parameters as a new entry with count 1, stored with Put
        /// under the statement's original text.
        /// </summary>
        public void AddBatch(SqlParser sql)
        {
            BatchEntry entry = new BatchEntry(sql);
            entry.IncrementCount();
            this.batches.Put(sql.GetOriginal(), entry);
            this.batchCount++;
        }

        /// <summary>
        /// A repeated text appends its parameter set to the existing entry, whose count rises by
        /// one; a new text starts an entry from this call. For example, three calls with the same
        /// INSERT text leave one entry with count 3 and, when every collection is non-empty, three
        /// parameter objects.
        /// </summary>
        public void AddBatch(SqlParser sql, QueryParameterCollection parameters)
        {
            if (this.batches.ContainsKey(sql.GetOriginal()))
            {
                this.batches.Get(sql.GetOriginal()).AddParameters(parameters);
            }
            else
            {
                BatchEntry entry = new BatchEntry(sql);
                entry.AddParameters(parameters);
                this.batches.Put(sql.GetOriginal(), entry);
            }
            this.batchCount++;
        }

        /// <summary>
        /// Resets the counter and drops all entries. Earlier result arrays stay readable until the
        /// next ExecuteBatch replaces them.
        /// </summary>
        public void ClearBatch()
        {
            this.batchCount = 0;
            if (this.batches != null)
            {
                this.batches.Clear();
            }
        }

        /// <summary>
        /// Sends each distinct statement, with all of its accumulated parameter sets, in one
        /// request to the batch endpoint and returns the per-call row flags.
        /// </summary>
        public int[] ExecuteBatch()
        {
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "batch");
            string catalog = this.GetDefaultCatalog();
            string schema = this.GetDefaultSchema();
            // The arrays get one slot per AddBatch call. Slots are filled in the order the key
            // reader yields the statements, and each statement's calls occupy consecutive slots.
            this.affectedRows = new int[this.batchCount];
            this.errors = new Exception[this.batchCount];
            int position = 0;
            ItemEnumerator enumerator = this.batches.GetKeyReader();
            while (enumerator.lA())
            {
                string query = (string)enumerator.lV();
                BatchEntry entry = this.batches.Get(query);
                // The body carries the query text, the default catalog and schema (empty strings
                // when null) and the entry's accumulated parameter objects inside a JSON array.
                string body = StringUtil2.om("{{  \"query\":\"{0}\",\n  \"defaultCatalog\": \"{1}\",\n  \"defaultSchema\": \"{2}\",\n  \"parameters\":[\n    {3}\n  ]\n}}", new string[]
				{
					StringUtil2.ce(query, false),
					(catalog != null) ? catalog : string.Empty,
					(schema != null) ? schema : string.Empty,
					entry.GetParameters().ToString()
				}, false);
                IResultSet resultSet = null;
                Exception error = null;
                // A failing request is not rethrown. Its exception is stored for every call of
                // this entry, so the remaining statements still run.
                try
                {
                    resultSet = ConnectionHelper.ExecuteResultSetWithBody(url, body, this.connection);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // A failed request counts as zero rows affected, so every call of that entry gets
                // 0.
                int rowsAffected = (resultSet == null) ? 0 : resultSet.GetRowsAffected();
                int count = entry.GetCount();
                // The server's row count marks the first calls of the entry as 1 and the rest as
                // 0. With count 3 and rowsAffected 2, the slots become 1, 1, 0.
                for (int i = 0; i < count; i++)
                {
                    this.errors[position] = error;
                    if (i < rowsAffected)
                    {
                        this.affectedRows[position] = 1;
                    }
                    else
                    {
                        this.affectedRows[position] = 0;
                    }
                    position++;
                }
            }
            return this.affectedRows;
        }

        /// <summary>
        /// Returns 0 before any execution and for positions past the end of the last batch.
        /// </summary>
        public int GetBatchAffectedRows(int n)
        {
            if (this.affectedRows != null && n < this.affectedRows.Length)
            {
                return this.affectedRows[n];
            }
            return 0;
        }

        /// <summary>
        /// Returns null before any execution, for positions past the end, and for calls whose
        /// request succeeded.
        /// </summary>
        public Exception GetBatchError(int n)
        {
            if (this.errors != null && n < this.errors.Length)
            {
                return this.errors[n];
            }
            return null;
        }

        public int GetBatchCount()
        {
            return this.batchCount;
        }

        /// <summary>
        /// No further data access is chained after this one.
        /// </summary>
        public IDataAccess GetNext()
        {
            return null;
        }

        public int GetIsolationLevel()
        {
            return 0;
        }

        public bool GetAutoCommit()
        {
            return false;
        }

        /// <summary>
        /// Lists catalogs through the catalogs endpoint. The finally block closes the result set
        /// even if ReadCatalogs throws, while a failed request propagates to the caller.
        /// </summary>
        public CatalogInfo[] GetCatalogs()
        {
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "catalogs");
            IResultSet resultSet = null;
            CatalogInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadCatalogs(resultSet);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// A catalog for which StringUtil2.ge holds is replaced by the default catalog. catalogName
        /// is sent only when the resulting value does not satisfy ge, and true marks it as the
        /// first query parameter because it is the only one.
        /// </summary>
        public SchemaInfo[] GetSchemas(string catalog)
        {
            if (StringUtil2.ge(catalog))
            {
                catalog = this.GetDefaultCatalog();
            }
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "schemas");
            if (!StringUtil2.ge(catalog))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "catalogName", catalog, true);
            }
            IResultSet resultSet = null;
            SchemaInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadSchemas(resultSet);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Each filter follows the same default-then-include rule as GetSchemas. first is cleared
        /// after every appended parameter, so whichever filter is present earliest is appended as
        /// the first query parameter.
        /// </summary>
        public TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
        {
            if (StringUtil2.ge(catalog))
            {
                catalog = this.GetDefaultCatalog();
            }
            if (StringUtil2.ge(schema))
            {
                schema = this.GetDefaultSchema();
            }
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "tables");
            bool first = true;
            if (!StringUtil2.ge(catalog))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "catalogName", catalog, first);
                first = false;
            }
            if (!StringUtil2.ge(schema))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "schemaName", schema, first);
                first = false;
            }
            if (!StringUtil2.ge(table))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "tableName", table, first);
                first = false;
            }
            if (types != null && types.Length != 0)
            {
                // All requested types go into a single tableType value with commas between them,
                // so { "TABLE", "VIEW" } is sent as "TABLE,VIEW".
                TextBuilder builder = new TextBuilder();
                for (int i = 0; i < types.Length; i++)
                {
                    if (builder.P() != 0)
                    {
                        builder.oS(",");
                    }
                    builder.oS(types[i]);
                }
                url = ConnectionHelper.AppendUrlQuery(url, "tableType", builder.ToString(), first);
            }
            IResultSet resultSet = null;
            TableInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadTables(resultSet);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same filter building as GetTables, without a type list. The dataTypes adapter
        /// is passed on so each column gets its size, precision and scale from it.
        /// </summary>
        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            if (StringUtil2.ge(catalog))
            {
                catalog = this.GetDefaultCatalog();
            }
            if (StringUtil2.ge(schema))
            {
                schema = this.GetDefaultSchema();
            }
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "columns");
            bool first = true;
            if (!StringUtil2.ge(catalog))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "catalogName", catalog, first);
                first = false;
            }
            if (!StringUtil2.ge(schema))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "schemaName", schema, first);
                first = false;
            }
            // first is not cleared after tableName because no parameter follows it.
            if (!StringUtil2.ge(table))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "tableName", table, first);
            }
            IResultSet resultSet = null;
            ColumnInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadColumns(resultSet, this.dataTypes);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Same catalog, schema and table rules as GetColumns, sent to the primaryKeys endpoint.
        /// </summary>
        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            if (StringUtil2.ge(catalog))
            {
                catalog = this.GetDefaultCatalog();
            }
            if (StringUtil2.ge(schema))
            {
                schema = this.GetDefaultSchema();
            }
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "primaryKeys");
            bool first = true;
            if (!StringUtil2.ge(catalog))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "catalogName", catalog, first);
                first = false;
            }
            if (!StringUtil2.ge(schema))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "schemaName", schema, first);
                first = false;
            }
            if (!StringUtil2.ge(table))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "tableName", table, first);
            }
            IResultSet resultSet = null;
            PrimaryKeyInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadPrimaryKeys(resultSet);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// keyType 1 selects the importedKeys endpoint and any other value selects exportedKeys.
        /// Filters follow the same rules as GetColumns.
        /// </summary>
        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
        {
            if (StringUtil2.ge(catalog))
            {
                catalog = this.GetDefaultCatalog();
            }
            if (StringUtil2.ge(schema))
            {
                schema = this.GetDefaultSchema();
            }
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, (keyType == 1) ? "importedKeys" : "exportedKeys");
            bool first = true;
            if (!StringUtil2.ge(catalog))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "catalogName", catalog, first);
                first = false;
            }
            if (!StringUtil2.ge(schema))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "schemaName", schema, first);
                first = false;
            }
            if (!StringUtil2.ge(table))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "tableName", table, first);
            }
            IResultSet resultSet = null;
            ForeignKeyInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadForeignKeys(resultSet);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// No index lookup is made; callers receive null rather than an empty array.
        /// </summary>
        public IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            return null;
        }

        /// <summary>
        /// Uses the catalog and schema defaulting of the table methods, with the procedure filter
        /// sent as procedureName.
        /// </summary>
        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            if (StringUtil2.ge(catalog))
            {
                catalog = this.GetDefaultCatalog();
            }
            if (StringUtil2.ge(schema))
            {
                schema = this.GetDefaultSchema();
            }
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "procedures");
            bool first = true;
            if (!StringUtil2.ge(catalog))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "catalogName", catalog, first);
                first = false;
            }
            if (!StringUtil2.ge(schema))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "schemaName", schema, first);
                first = false;
            }
            if (!StringUtil2.ge(procedure))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "procedureName", procedure, first);
            }
            IResultSet resultSet = null;
            SpInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadProcedures(resultSet);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Same filters as GetProcedures, sent to the ProcedureParameters endpoint, whose path
        /// segment is capitalized, unlike the other endpoints here.
        /// </summary>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            if (StringUtil2.ge(catalog))
            {
                catalog = this.GetDefaultCatalog();
            }
            if (StringUtil2.ge(schema))
            {
                schema = this.GetDefaultSchema();
            }
            string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "ProcedureParameters");
            bool first = true;
            if (!StringUtil2.ge(catalog))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "catalogName", catalog, first);
                first = false;
            }
            if (!StringUtil2.ge(schema))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "schemaName", schema, first);
                first = false;
            }
            if (!StringUtil2.ge(procedure))
            {
                url = ConnectionHelper.AppendUrlQuery(url, "procedureName", procedure, first);
            }
            IResultSet resultSet = null;
            SpParameterInfo[] result;
            try
            {
                resultSet = ConnectionHelper.ExecuteResultSet(url, this.connection);
                result = ResultReader.ReadProcedureParameters(resultSet);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Statements are wrapped in a CachingStatement bound to this connection; ExecuteQuery
        /// later reads the SQLQuery back through GetQuery.
        /// </summary>
        public IDataStatement CreateStatement(SQLQuery query)
        {
            return new CachingStatement(this.connection, query);
        }

        /// <summary>
        /// There is no preparation step; returns null.
        /// </summary>
        public PreparedResult PrepareQuery(IDataStatement stmt)
        {
            return null;
        }

        /// <summary>
        /// Plain text commands (command type 1 whose parser does not report a stored procedure) go
        /// to the query endpoint. Everything else is executed as a procedure through the exec
        /// endpoint.
        /// </summary>
        public IResultSet ExecuteQuery(IDataStatement stmt, QueryParameterCollection additionalParams, int direction)
        {
            string catalog = this.GetDefaultCatalog();
            string schema = this.GetDefaultSchema();
            SQLQuery query = stmt.GetQuery();
            SqlParser parser = query.GetQuery();
            if (query.GetCommandType() == 1 && !parser.IsStoredProcedure())
            {
                string sql;
                // When the connection's bool option is true, the original SQL text is sent.
                // Otherwise the parsed statement is regenerated by SqlBuilder.
                if (this.connection.GetBoolOption(string.Empty, true))
                {
                    sql = StringUtil2.ce(parser.GetOriginal(), false);
                }
                else
                {
                    // A statement that failed to parse is reported as a ProviderException carrying
                    // the parse failure's text instead of being rebuilt.
                    if (parser.GetStatement() == null)
                    {
                        Exception failedParseException = parser.GetFailedParseException();
                        if (failedParseException != null)
                        {
                            throw new ProviderException("EvdeFenCloud", StringUtil2.QA(failedParseException));
                        }
                    }
                    sql = StringUtil2.ce(SqlBuilder.CreateBuilder().Build(parser.GetStatement()), false);
                }
                // The direction flags decide schemaOnly. Parameters become an empty string when
                // none are given, which leaves an empty parameters object in the body.
                bool schemaOnly = FlagHelpers.HasOption2(direction);
                string url = ConnectionHelper.AppendUrlPath(this.baseUrl, "query");
                string parameters = (additionalParams != null) ? ConnectionHelper.BuildParameterList(additionalParams) : string.Empty;
                string body = StringUtil2.om("{{\n  \"query\": \"{0}\",\n  \"schemaOnly\": {1},\n  \"defaultCatalog\": \"{2}\",\n  \"defaultSchema\": \"{3}\",\n  \"parameters\": {{    {4}  }}\n}}", new string[]
				{
					sql,
					schemaOnly ? "true" : "false",
					(catalog != null) ? catalog : string.Empty,
					(schema != null) ? schema : string.Empty,
					parameters
				}, false);
                return ConnectionHelper.ExecuteResultSetWithBody(url, body, this.connection);
            }
            // The procedure path uses the table name resolved from the parser as the procedure's
            // full name. It sends the caller's parameters first, followed by any inline parameters
            // ConnectionHelper extracts from the statement.
            SqlTable sqlTable = ConnectionHelper.GetSqlTable(parser);
            string fullName = sqlTable.GetFullName();
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            if (additionalParams != null)
            {
                queryParameterCollection.AddAll(additionalParams);
            }
            QueryParameterCollection inlineParameters = ConnectionHelper.GetInlineParameters(parser, sqlTable, this.connection);
            if (inlineParameters.Size() != 0)
            {
                queryParameterCollection.AddAll(inlineParameters);
            }
            string procedureParameters = ConnectionHelper.BuildDetailedParameterList(queryParameterCollection);
            string execUrl = ConnectionHelper.AppendUrlPath(this.baseUrl, "exec");
            string execBody = StringUtil2.om("{{\n  \"procedure\": \"{0}\",\n  \"defaultCatalog\": \"{1}\",\n  \"defaultSchema\": \"{2}\",\n  \"parameters\": {{\n    {3}\n  }}\n }}", new string[]
			{
				StringUtil2.ce(fullName, false),
				(catalog != null) ? catalog : string.Empty,
				(schema != null) ? schema : string.Empty,
				procedureParameters
			}, false);
            return ConnectionHelper.ExecuteResultSetWithBody(execUrl, execBody, this.connection);
        }

        /// <summary>
        /// Connectivity is checked with a full catalogs request; any failure from it propagates to
        /// the caller.
        /// </summary>
        public void TestConnection()
        {
            this.GetCatalogs();
        }

        /// <summary>
        /// Connecting only performs the same catalogs request, so a bad configuration fails at this
        /// point.
        /// </summary>
        public void Connect()
        {
            this.GetCatalogs();
        }

        public void Disconnect()
        {
        }

        public void Reset()
        {
        }

        public void SetAutoCommit(bool autoCommit)
        {
        }

        public void BeginTransaction()
        {
        }

        public void CommitTransaction()
        {
        }

        public void RollbackTransaction()
        {
        }

        public void SetIsolationLevel(int isolationLevel)
        {
        }

        public void CancelQuery(IDataStatement stmt)
        {
        }

        /// <summary>
        /// Reports every exception as retryable.
        /// </summary>
        public bool ShouldRetry(Exception exception)
        {
            return true;
        }

        public void ReportError(Exception exception)
        {
        }

        /// <summary>
        /// The database connection property takes precedence. When ge holds for it, the
        /// connection's catalog name is used instead, and the body builders turn a null result into
        /// an empty string.
        /// </summary>
        private string GetDefaultCatalog()
        {
            string value = this.connection.GetConnectionProperty("database");
            if (StringUtil2.ge(value))
            {
                value = this.connection.GetCatalogName();
            }
            return value;
        }

        private string GetDefaultSchema()
        {
            return this.connection.GetSchemaName();
        }
    }
}
