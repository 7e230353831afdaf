/*
 * Runs SQL INSERT statements for the provider by choosing one of four execution paths.
 * BindAndResolve checks the statement and sets ExecutionMode through ResolveInsertMode, and
 * ExecuteStatement dispatches on that mode. Mode 0 runs the statement as a single query. Mode 1
 * stages the VALUES rows in a BulkRowsManager table and runs an INSERT ... SELECT from it. Mode 3
 * queues one parameterized insert per row in a batch manager, and any other mode runs one
 * parameterized insert per row. Each path returns a count-only result built by ResultFactory;
 * TargetColumns, BatchLimit and retainedResults are cached on the instance, and CloseStatement
 * releases them.
 */
using System;
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Command object for one INSERT; the lifecycle overrides inherited from StatementBase decide
    /// the execution path before ExecuteStatement runs.
    /// </summary>
    internal class InsertCommand : StatementBase
    {
        /// <summary>
        /// 0 single query, 1 staged bulk insert, 3 batch manager; any other value runs rows one at
        /// a time. BindAndResolve overwrites it, so the constructor's 0 applies only if binding is
        /// skipped.
        /// </summary>
        protected internal int ExecutionMode;
        /// <summary>
        /// Option key whose connection value can override the computed mode in ResolveInsertMode.
        /// </summary>
        protected internal DbOptions Options3;
        /// <summary>
        /// Filled on the first GetColumnInfo call and reused afterwards, even if Table is
        /// reassigned later.
        /// </summary>
        protected internal ColumnInfo[] TargetColumns;
        /// <summary>
        /// When true, each row's parameter collection in ExecuteWithBatchManager is cleared right
        /// after it is queued.
        /// </summary>
        protected internal bool PreBuildParameters;
        /// <summary>
        /// Caches the value returned by BatchWriteValidator; 0 means it has not been resolved yet.
        /// </summary>
        protected internal int BatchLimit;
        /// <summary>
        /// Lets the execution paths fall back to column info built from the inserted values when
        /// the metadata lookup throws.
        /// </summary>
        protected internal bool AllowInsertWithoutTable;
        /// <summary>
        /// Result set kept by WrapResultSet when bit 32 of AttemptCount is set, and closed only in
        /// CloseStatement.
        /// </summary>
        private IResultSet retainedResults;

        public InsertCommand()
        {
            this.ExecutionMode = 0;
            this.Options3 = DbOptions.InsertOptimizationBehavior;
        }

        /// <summary>
        /// Refreshes the two option-driven flags each time the table is resolved, after the base
        /// class has resolved the table.
        /// </summary>
        public override void ResolveTable()
        {
            base.ResolveTable();
            this.AllowInsertWithoutTable = this.ParentConnection.Vb(DbOptions.SupportInsertWithoutCreateTable, false);
            // PreBuildParameters is only ever set to true here, so once set it stays true for the
            // life of the command.
            if (StringUtil.TA(this.ParentConnection.VG(DbOptions.OptimizationEtc, null), "PreBuildBatchParameters"))
            {
                this.PreBuildParameters = true;
            }
        }

        public override void CloseStatement()
        {
            // Repeats the staged-select cleanup that GetParameters2 does in its finally block; the
            // TableExists check means a table that is already gone is not dropped twice.
            if (this.IsInsertFromSelect() && this.UseCache)
            {
                BulkRowsManager rowsManager = this.ParentConnection.JG();
                SqlTable sqlTable = this.GetSelectTable();
                if (sqlTable != null && rowsManager.TableExists(sqlTable))
                {
                    rowsManager.DropTable(sqlTable);
                }
            }
            if (this.retainedResults != null)
            {
                // Close errors are swallowed so that base.CloseStatement still runs.
                try
                {
                    this.retainedResults.Close();
                }
                catch (Exception)
                {
                }
                // Cleared so that a second CloseStatement does not close the same result set
                // again.
                this.retainedResults = (IResultSet)null;
            }
            base.CloseStatement();
        }

        protected internal override IResultSet ExecuteStatement()
        {
            // For example, ExecutionMode 2, or any value not listed, goes to ExecuteMultiple.
            switch (this.ExecutionMode)
            {
                case 0:
                    return this.GetParameters2();
                case 1:
                    return this.ExecuteBulkInsert();
                case 3:
                    return this.ExecuteWithBatchManager();
                default:
                    return this.ExecuteMultiple();
            }
        }

        /// <summary>
        /// Mode 0 path. It reuses the prepared Statement when both Statement and PreparedQuery
        /// exist; otherwise it re-derives Table and builds a fresh data statement from Parser.
        /// </summary>
        protected internal new IResultSet GetParameters2()
        {
            // base.GetDataAccess returns the data access object; the local GetDataAccess of the
            // same name instead resets the result-info table.
            IDataAccess iDataAccess = base.GetDataAccess();
            IResultSet resultSet;
            try
            {
                if (this.Statement != null && this.PreparedQuery != null)
                {
                    resultSet = iDataAccess.ExecuteQuery(this.Statement, this.Parameters, this.AttemptCount);
                }
                else
                {
                    this.Table = this.GetSourceTable();
                    SQLQuery query = new SQLQuery(this.Parser, this.Options, (string)null, this.GetTag());
                    this.Statement = this.CreateDataStatement((IDataAccess)iDataAccess, query);
                    resultSet = iDataAccess.ExecuteQuery(this.Statement, this.Parameters, this.AttemptCount);
                }
            }
            catch (Exception ex)
            {
                // On failure, when "UpdateLastResultInfo" is on and the insert has no SELECT, one
                // failure row is recorded before the exception is rethrown unchanged.
                if (this.ParentConnection.Vr("UpdateLastResultInfo", false) && !this.IsInsertFromSelect())
                {
                    BulkRowsManager rowsManager = this.ParentConnection.JG();
                    // The local GetDataAccess drops and recreates ResultInfoTable, so the failure
                    // row written below is the only row in it.
                    this.GetDataAccess();
                    // The new row is padded to the result table's column count; for example, with
                    // 8 columns the five fixed fields are followed by three nulls.
                    int num = rowsManager.GetResultColumns().Ux();
                    ObjectList records = new ObjectList();
                    // The first five positions are fixed fields; WrapResultSet fills the same five
                    // positions with "true", three nulls and the query index.
                    records.Add((object)"false");
                    records.Add((object)null);
                    records.Add((object)StringUtil.CJ(ex));
                    records.Add((object)null);
                    records.Add((object)"0");
                    while (records.W() < num)
                    {
                        records.Add((object)null);
                    }
                    rowsManager.ApplyUpdates(BulkRowsManager.ResultInfoTable, records);
                }
                throw;
            }
            finally
            {
                // Runs on both success and failure, so a staged SELECT table never outlives the
                // execution.
                if (this.UseCache && this.IsInsertFromSelect())
                {
                    BulkRowsManager rowsManager = this.ParentConnection.JG();
                    SqlTable sqlTable = this.GetSelectTable();
                    if (sqlTable != null && rowsManager.TableExists(sqlTable))
                    {
                        rowsManager.DropTable(sqlTable);
                    }
                }
            }
            // If the post-execution step throws, the result set is closed before the exception
            // propagates, so it is not left open.
            try
            {
                this.AfterExecute();
                return resultSet;
            }
            catch (Exception ex)
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// For INSERT ... SELECT with statement reuse, the result-info table is reset before the
        /// base class records the start.
        /// </summary>
        protected internal override void RecordExecutionStart()
        {
            if (this.ReuseStatement && this.IsInsertFromSelect())
            {
                this.GetDataAccess();
            }
            base.RecordExecutionStart();
        }

        /// <summary>
        /// Skips rebinding whenever ParentConnection.QR() returns true.
        /// </summary>
        protected internal override void OnPreExecute()
        {
            if (this.ParentConnection.QR())
                return;
            base.RebindIfNeeded();
        }

        /// <summary>
        /// Order matters: rewrites can change the parser and table, so the view check, the
        /// validations and the mode resolution all run after ApplyRewrites.
        /// </summary>
        protected internal override void BindAndResolve()
        {
            if (this.ParentConnection.QR())
                return;
            
            base.RebindIfNeeded();
            // A rewrite may change which table the statement targets, so Table is re-derived from
            // the rewritten source.
            if (this.ApplyRewrites())
            {
                this.Table = this.GetSourceTable();
            }
            if (!this.ParentConnection.P().j() && this.TrackPerformance)
            {
                // The local IsCancelRequested throws when the target resolves to a view, unless
                // AllowUpdateView is set.
                this.IsCancelRequested();
            }
            // The option list can contain "ReadOnly", "Nullable" and "NotExists";
            // ValidateInsertColumns turns on each check by name.
            string[] validateOptions = this.ParentConnection.VG(DbOptions.ValidateInsertColumns, null);
            if (!this.ParentConnection.P().j() && validateOptions != null && validateOptions.Length != 0)
            {
                InsertCommand.ValidateInsertColumns(this.Parser.GetInsert(), this.GetColumnInfo(base.GetMetadata()), validateOptions);
            }
            // Type checks run only when Parameters exists and is empty, so statements with bound
            // parameters, or with Parameters null, are not checked.
            if (!this.ParentConnection.P().j() && this.ParentConnection.Vb(DbOptions.ValidateColumnType, false) && this.Parameters != null && this.Parameters.Size() == 0)
            {
                InsertCommand.ValidateValueTypes(this.Parser.GetInsert(), this.GetColumnInfo(base.GetMetadata()));
            }
            if (this.IsInsertFromSelect())
            {
                SqlInsertStatement insert = this.Parser.GetInsert();
                // INSERT INTO t (a, b) SELECT x FROM s compares 2 with 1 and throws; with no
                // column list the size is 0 and the check is skipped.
                if (insert.GetColumns().Size() > 0 && insert.GetColumns().Size() != insert.GetSelect().GetColumns().Size())
                {
                    throw ErrorFactory.N("Core", "Column count does not match value count.", new object[0]);
                }
            }
            // Computed last because it reads the VALUES rows and the options of the rewritten
            // statement.
            this.ExecutionMode = this.ResolveInsertMode();
        }

        /// <summary>
        /// Rejects writes on a read-only source, inserts when the provider lacks feature R, and
        /// INSERT ... SELECT without batch mode, after the base checks.
        /// </summary>
        protected internal override void OnPreValidate()
        {
            base.OnPreValidate();
            if (this.ParentConnection.Vr("readonly", false) && !this.ParentConnection.QR())
            {
                throw ErrorFactory.N("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
            }
            if (base.IsInitialized && !this.ParentConnection.me(ProviderFeature.R) && this.Parser.GetInsert() != null)
            {
                throw ErrorFactory.N("InsertStatement", "The provider does not allow the \"{0}\" operation.", new object[1]
                {
          (object) "INSERT"
                });
            }
            // INSERT ... SELECT is accepted only when UsesBatchMode is true, unless
            // ParentConnection.QR() returns true.
            if (!this.ParentConnection.QR() && this.IsInsertFromSelect() && !this.UsesBatchMode())
            {
                throw ErrorFactory.N("", ErrorFactory.m("Batch operations are not supported.", new object[0]), new object[0]);
            }
        }

        /// <summary>
        /// Records the query results in the connection's query state, optionally logs success rows,
        /// then replaces the result with a count-only result.
        /// </summary>
        protected internal override IResultSet WrapResultSet(IResultSet resultSet)
        {
            resultSet = base.WrapResultSet(resultSet);
            QueryState queryState = this.ParentConnection.Mk();
            queryState.SetResultSources(this.Table, this.Parser, resultSet);
            // Writes one success row to the result-info table for each row held by the query
            // state.
            if (this.ParentConnection.Vr("UpdateLastResultInfo", false) && !this.IsInsertFromSelect())
            {
                this.GetDataAccess();
                BulkRowsManager rowsManager = this.ParentConnection.JG();
                ItemList2<DataRow2> results = queryState.GetResults();
                for (int index = 0; index < results.Ux(); ++index)
                {
                    DataRow2 row = results.VI(index);
                    ObjectList records = new ObjectList();
                    records.Add((object)"true");
                    records.Add((object)null);
                    records.Add((object)null);
                    records.Add((object)null);
                    // The fifth fixed field holds the query state's index as a string.
                    records.Add((object)("" + (object)queryState.GetIndex()));
                    ItemList2<ColumnInfo> resultColumns = rowsManager.GetResultColumns();
                    // Starting at 5 skips the fixed fields; each later column is filled from the
                    // result row by that column's name.
                    for (int column = 5; column < resultColumns.Ux(); ++column)
                    {
                        records.Add((object)row.Dq(resultColumns.VI(column).GetColumnName()));
                    }
                    rowsManager.ApplyUpdates(BulkRowsManager.ResultInfoTable, records);
                }
            }
            // The count is read first because the result set may be closed in the next step.
            int num = resultSet.GetRowsAffected();
            // When bit 32 of AttemptCount is set, the query state's result set is kept for
            // CloseStatement; otherwise the wrapped result is closed now. Either way the caller
            // gets a new count-only result.
            if ((this.AttemptCount & 32) > 0)
            {
                this.retainedResults = queryState.GetResultSet();
            }
            else
            {
                resultSet.Close();
            }
            return (IResultSet)new ResultFactory(this.ParentConnection, (IPropertyRetriever)null).H(num).W();
        }

        /// <summary>
        /// Returns true when any step may have changed the statement: bit normalization replacing
        /// the parser, asterisk expansion, object-name normalization, the base rewrites, or
        /// implicit column filling.
        /// </summary>
        public override bool ApplyRewrites()
        {
            if (!this.ParentConnection.QR())
            {
                // Bit normalization is skipped when ParentConnection.QR() returns true; it
                // receives the target columns only when "AllowNormalizeBitAsBool" is on.
                BitNormalizer bitNormalizer = new BitNormalizer(this.ParentConnection);
                if (this.ParentConnection.Vr("AllowNormalizeBitAsBool", false))
                {
                    bitNormalizer.N(this.GetColumnInfo(base.GetMetadata()));
                }
                if (bitNormalizer.Modify(this.Parser))
                {
                    this.ReplaceParser(this.Parser);
                }
            }
            bool flag = this.ExpandAsteriskSelect();
            // Uses the session's NormalizationOptions when custom normalization is on, otherwise
            // the default set.
            NormalizationOption normalizationOption = NormalizationOption.BuildNormalizationOption(this.UsesCustomNormalization() ? (string[])this.Session.FF(DbOptions.NormalizationOptions) : NormalizationOption.DEFAULT_NORMALIZATIONS);
            this.NormalizeWith(this.Parser, normalizationOption);
            int num = flag ? 1 : 0;
            // Counts as a change whenever object-name resolution is enabled, whether or not any
            // name was actually altered.
            int normalizeResolveObjectNames = normalizationOption.NormalizeResolveObjectNames() ? 1 : 0;
            // The non-short-circuit | guarantees that base.ApplyRewrites always runs, even when an
            // earlier step already reported a change.
            int num1 = num | normalizeResolveObjectNames | (base.ApplyRewrites() ? 1 : 0);
            if (this.Parser.GetStatementType() == StatementType.INSERT)
            {
                SqlInsertStatement insert = this.Parser.GetInsert();
                // Only an INSERT ... VALUES with no column list gets its columns filled in from
                // table metadata.
                if (!this.ParentConnection.P().j() && insert.GetColumns().Size() == 0 && insert.GetSelect() == null)
                {
                    num1 |= this.FillImplicitColumns(insert) ? 1 : 0;
                }
            }
            return num1 != 0;
        }

        /// <summary>
        /// False when there is no parser or the statement is not an INSERT.
        /// </summary>
        protected internal virtual bool IsInsertFromSelect()
        {
            if (this.Parser != null && this.Parser.GetInsert() != null)
                return this.Parser.GetInsert().GetSelect() != null;
            return false;
        }

        /// <summary>
        /// Returns the FROM table of the inner SELECT, or null under the same conditions in which
        /// IsInsertFromSelect is false.
        /// </summary>
        protected internal virtual SqlTable GetSelectTable()
        {
            if (this.Parser != null && this.Parser.GetInsert() != null && this.Parser.GetInsert().GetSelect() != null)
                return this.Parser.GetInsert().GetSelect().GetTable();
            return (SqlTable)null;
        }

        /// <summary>
        /// True when BatchOperationMode is "General"; otherwise decided by checking the statement's
        /// value from ParentConnection.mD against "BULK_INSERT".
        /// </summary>
        protected internal virtual bool UsesBatchMode()
        {
            if (!StringUtil.TL("General", this.ParentConnection.eQ(DbOptions.BatchOperationMode)))
                return StringUtil.TA(this.ParentConnection.mD(this.Parser.GetStatement()), "BULK_INSERT");
            return true;
        }

        /// <summary>
        /// Produces INSERT INTO &lt;Table&gt; (&lt;cols&gt;) SELECT &lt;cols&gt; FROM &lt;temp
        /// table for Table&gt;, with the same column text on both sides, so the staged rows are
        /// copied in column order.
        /// </summary>
        protected internal virtual string BuildInsertFromTemp(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos)
        {
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
            string str = sqlBuilder.BuildColumns(columns);
            return new SqlStringBuilder().OGI("INSERT INTO ").OGI(sqlBuilder.BuildTable(this.Table)).OGI(" (").OGI(str).OGI(") ").OGI("SELECT ").OGI(str).OGI(" FROM " + sqlBuilder.BuildTable(SqlUtilities.BuildTempTable(this.Table))).ToString();
        }

        /// <summary>
        /// INSERT ... SELECT always uses mode 0. Otherwise the statement-based default stands
        /// unless the Options3 value is set, in which case NONE gives 0, BULK 1, MULTIPLE 2 and
        /// BATCH_MANAGER 3; any other text keeps the default.
        /// </summary>
        protected internal int ResolveInsertMode()
        {
            if (this.IsInsertFromSelect())
                return 0;
            int mode = this.GetModeForStatement(base.GetMetadata(), this.Parser.GetStatement());
            string behavior = this.ParentConnection.eQ(this.Options3);
            if (!StringUtil.Nm(behavior))
            {
                if (StringUtil.TL(behavior, "NONE"))
                    mode = 0;
                else if (StringUtil.TL(behavior, "BULK"))
                    mode = 1;
                else if (StringUtil.TL(behavior, "MULTIPLE"))
                    mode = 2;
                else if (StringUtil.TL(behavior, "BATCH_MANAGER"))
                    mode = 3;
            }
            return mode;
        }

        /// <summary>
        /// With zero or one VALUES row the mode is 0. With more rows, "General" gives 3; since that
        /// case has already returned, UsesBatchMode can give 1 here only through the "BULK_INSERT"
        /// check; otherwise the mode is 2. Example: three rows, BULK_INSERT and no "General" give
        /// 1.
        /// </summary>
        protected internal virtual int GetModeForStatement(IDataMetadata metadata, SqlStatement statement)
        {
            if (statement is SqlInsertStatement)
            {
                if (((SqlInsertStatement)statement).GetValues().Size() <= 1)
                    return 0;
                if (StringUtil.TL("General", this.ParentConnection.eQ(DbOptions.BatchOperationMode)))
                    return 3;
                if (this.UsesBatchMode())
                    return 1;
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Returns quietly when view updates are allowed or no table is resolved; otherwise any
        /// view metadata found for the table aborts the insert.
        /// </summary>
        protected internal new void IsCancelRequested()
        {
            if (this.ParentConnection.eB(DbOptions.AllowUpdateView) || this.Table == null)
                return;
            TableInfo[] tableInfoArray = this.FindViewMetadata(base.GetMetadata());
            if (tableInfoArray != null && tableInfoArray.Length != 0)
            {
                throw ErrorFactory.N("Statement", "Views cannot be inserted, updated or deleted.", new object[0]);
            }
        }

        /// <summary>
        /// A resolved value of 0 is not cached, so in that case the validator is asked again on the
        /// next call.
        /// </summary>
        protected internal virtual int GetCachedLimit()
        {
            if (this.BatchLimit == 0)
                this.BatchLimit = BatchWriteValidator.ResolveNullFlags(this.ParentConnection, 1);
            return this.BatchLimit;
        }

        /// <summary>
        /// The metadata argument is used only on the first call; after that the cached array is
        /// returned.
        /// </summary>
        protected internal override ColumnInfo[] GetColumnInfo(IDataMetadata metadata)
        {
            if (this.TargetColumns == null)
            {
                this.TargetColumns = metadata.GetColumnMetadata(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName());
            }
            return this.TargetColumns;
        }

        /// <summary>
        /// Executes one statement on a new parser rebuilt from the statement's SQL text, normalized
        /// and bound, and stores the new data statement in Statement.
        /// </summary>
        protected internal IResultSet ExecuteSingle(SqlParser parser, QueryParameterCollection parameters)
        {
            SqlStatement statement = parser.GetStatement();
            // Later normalization and binding act on this re-parsed copy, not on the parser passed
            // in.
            parser = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(statement));
            this.NormalizeParser(parser);
            // Values are bound only when there are parameters; an empty or null collection skips
            // binding.
            if (parameters != null && parameters.Size() > 0)
                this.BindParameterValues(parser, parameters, this.Session.JJ());
            IDataAccess dataAccess = base.GetDataAccess();
            SQLQuery query = new SQLQuery(parser, this.GetOptions2(), (string)null, (string)null);
            this.Statement = this.CreateDataStatement((IDataAccess)dataAccess, query);
            return dataAccess.ExecuteQuery(this.Statement, parameters, this.GetAttemptCount());
        }

        /// <summary>
        /// Hides the base method of the same name; it leaves an empty result-info table for the
        /// next run, dropping the old one if it exists.
        /// </summary>
        protected internal new void GetDataAccess()
        {
            BulkRowsManager rowsManager = this.ParentConnection.JG();
            if (rowsManager.TableExists(BulkRowsManager.ResultInfoTable))
                rowsManager.DropTable(BulkRowsManager.ResultInfoTable);
            rowsManager.CreateResultsTable();
        }

        /// <summary>
        /// Runs a statement whose per-row outcomes land in the result-info table, then totals them.
        /// A success row counts as its affected rows, or as 1 when that is 0 or less; for example,
        /// counts 3 and 0 give 4.
        /// </summary>
        protected internal IResultSet ExecuteStagedBatch(SqlParser parser, QueryParameterCollection parameters)
        {
            this.GetDataAccess();
            this.ExecuteSingle(parser, parameters);
            RowSource rowSource = this.ParentConnection.JG().OpenRowSource(BulkRowsManager.ResultInfoTable);
            int total = 0;
            int successOrdinal = rowSource.GetOrdinal("Success");
            int affectedRowsOrdinal = rowSource.GetOrdinal("AffectedRows");
            int errorMessageOrdinal = rowSource.GetOrdinal("ErrorMessage");
            int errorCodeOrdinal = rowSource.GetOrdinal("ErrorStatusCode");
            while (rowSource.Advance())
            {
                int affected = StringUtil.Tk(rowSource.GetStringValue(affectedRowsOrdinal), 1);
                string success = rowSource.GetStringValue(successOrdinal);
                // The first row that is not a success ends the loop with an exception named by its
                // status code; a generic message is used when StringUtil.Nm holds for the stored
                // message.
                if (StringUtil.Tx(success, false))
                {
                    total += affected > 0 ? affected : 1;
                }
                else
                {
                    string errorCode = StringUtil.Tf(rowSource.GetStringValue(errorCodeOrdinal), "BatchException");
                    string message = rowSource.GetStringValue(errorMessageOrdinal);
                    if (StringUtil.Nm(message))
                        throw ErrorFactory.N(errorCode, "An unknown exception occurred.", new object[0]);
                    throw ErrorFactory.N(errorCode, message, new object[0]);
                }
            }
            return (IResultSet)new ResultFactory(this.ParentConnection, (IPropertyRetriever)null).H(total).W();
        }

        /// <summary>
        /// The table's own catalog and schema take priority; session names fill the gaps, and an
        /// empty session name becomes null rather than "". A null Table gives null.
        /// </summary>
        protected internal TableInfo[] FindViewMetadata(IDataMetadata metadata)
        {
            if (this.Table == null)
                return (TableInfo[])null;
            string catalog;
            if (!StringUtil.Nm(this.Table.GetCatalog()))
            {
                catalog = this.Table.GetCatalog();
            }
            else
            {
                catalog = this.Session.GetCatalogName();
                if (catalog != null && catalog.Length == 0)
                    catalog = (string)null;
            }
            string schema;
            if (!StringUtil.Nm(this.Table.GetSchema()))
            {
                schema = this.Table.GetSchema();
            }
            else
            {
                schema = this.Session.GetSchemaName();
                if (schema != null && schema.Length == 0)
                    schema = (string)null;
            }
            return metadata.GetViewMetadata(catalog, schema, this.Table.GetName());
        }

        private IResultSet ExecuteWithBatchManager()
        {
            IBatchOperationMgr batchManager = this.ParentConnection.ej(this.Parser.GetStatement());
            SqlInsertStatement insert = this.Parser.GetInsert();
            SqlCollection<SqlColumn> columns = insert.GetColumns();
            ColumnInfo[] columnInfoArray1 = (ColumnInfo[])null;
            try
            {
                columnInfoArray1 = this.GetColumnInfo(base.GetMetadata());
            }
            catch (Exception ex)
            {
                // The fallback is tried only when AllowInsertWithoutTable is set; if it also
                // fails, the original metadata exception is rethrown.
                if (this.AllowInsertWithoutTable)
                {
                    try
                    {
                        columnInfoArray1 = this.BuildColumnsFromValues(insert.GetColumns());
                    }
                    catch (Exception)
                    {
                        throw ex;
                    }
                }
                else
                    throw ex;
            }
            // The result follows the order of the insert column list, so index2 below picks the
            // type for column index2 when each name matches exactly one entry.
            ColumnInfo[] columnInfoArray2 = this.MatchColumns(columns, columnInfoArray1);
            SqlCollection<SqlExpression[]> values = insert.GetValues();
            SqlStringBuilder sqlText = new SqlStringBuilder();
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
            // For columns a and b the text reads INSERT INTO <full table name> (<column list>)
            // VALUES (@a, @b).
            sqlText.OGI("INSERT INTO ").OGI(this.Table.GetFullName()).OGI(" (").OGI(sqlBuilder.BuildColumns(columns)).OGI(") VALUES (");
            for (int index = 0; index < columns.Size(); ++index)
            {
                if (index != 0)
                    sqlText.OGI(", ");
                sqlText.OGI("@" + columns.Get(index).GetColumnName());
            }
            sqlText.OGI(")");
            // The single parse is shared by every queued entry; only the parameter collections
            // differ.
            SqlParser parse = SqlParser.Parse(sqlText.ToString());
            int num = 0;
            int count = values.Size();
            for (int index1 = 0; index1 < count; ++index1)
            {
                QueryParameterCollection QueryParameterCollection = new QueryParameterCollection(count);
                SqlExpression[] sqlExpressionArray = values.Get(index1);
                for (int index2 = 0; index2 < sqlExpressionArray.Length; ++index2)
                {
                    // Each VALUES expression is evaluated to its literal value, which is bound
                    // under the name of the column at the same position.
                    object originalValue = sqlExpressionArray[index2].Evaluate().GetOriginalValue();
                    QueryParameterCollection.Add(new QueryParameter(columns.Get(index2).GetColumnName(), columnInfoArray2[index2].GetDataType(), originalValue));
                }
                batchManager.AddBatch((IDataStatement)null, parse, QueryParameterCollection);
                // Each row slot is released once it is queued, and all VALUES rows are cleared
                // afterwards, so the insert statement holds no rows when this method returns.
                values.Set(index1, (SqlExpression[])null);
                if (this.PreBuildParameters)
                    QueryParameterCollection.Clear();
            }
            values.Clear();
            try
            {
                // A null count array leaves the total at 0.
                int[] counts = batchManager.ExecuteBatch();
                if (counts != null)
                {
                    for (int index = 0; index < counts.Length; ++index)
                    {
                        Exception error = batchManager.GetBatchError(index);
                        if (error == null)
                        {
                            num += counts[index];
                        }
                        else
                        {
                            // The first entry with an error aborts the method with that exception,
                            // and the partial total is discarded.
                            throw error;
                        }
                    }
                }
            }
            finally
            {
                // The batch is cleared on both success and failure, so no entries remain queued on
                // the manager.
                batchManager.ClearBatch();
            }
            return (IResultSet)new ResultFactory(this.ParentConnection, (IPropertyRetriever)null).H(num).W();
        }

        /// <summary>
        /// Stages the rows in a BulkRowsManager table created for the target, then copies them with
        /// one INSERT ... SELECT through ExecuteStagedBatch, which returns the total.
        /// </summary>
        private IResultSet ExecuteBulkInsert()
        {
            SqlInsertStatement insert = this.Parser.GetInsert();
            SqlTable sqlTable = this.Table;
            SqlCollection<SqlColumn> columns = insert.GetColumns();
            BulkRowsManager rowsManager = this.ParentConnection.JG();
            ConverterEngine converter = this.ParentConnection.Jb();
            ColumnInfo[] columnInfoArray1 = (ColumnInfo[])null;
            try
            {
                columnInfoArray1 = this.GetColumnInfo(base.GetMetadata());
            }
            catch (Exception ex)
            {
                if (this.AllowInsertWithoutTable)
                {
                    try
                    {
                        columnInfoArray1 = this.BuildColumnsFromValues(insert.GetColumns());
                    }
                    catch (Exception)
                    {
                        throw ex;
                    }
                }
                else
                    throw ex;
            }
            try
            {
                // The staging table's columns come from MatchColumns, so they follow the insert
                // column order.
                rowsManager.CreateTable(sqlTable, this.MatchColumns(insert.GetColumns(), columnInfoArray1));
                SqlCollection<SqlExpression[]> values = insert.GetValues();
                for (int index1 = 0; index1 < values.Size(); ++index1)
                {
                    SqlExpression[] sqlExpressionArray = values.Get(index1);
                    ObjectList instance = new ObjectList();
                    for (int index2 = 0; index2 < sqlExpressionArray.Length; ++index2)
                    {
                        // Only literal value expressions can be staged; any other expression
                        // throws, naming the column at the same position.
                        if (sqlExpressionArray[index2] is SqlValueExpression)
                        {
                            SqlValue sqlValue = sqlExpressionArray[index2].Evaluate();
                            if (SqlValueType.NULL == sqlValue.GetValueType())
                            {
                                // NULL literals are stored as the value from
                                // BatchWriteValidator.ApplyNullRule, using the cached limit.
                                instance.Add(BatchWriteValidator.ApplyNullRule((object)null, this.GetCachedLimit()));
                                continue;
                            }
                            // IRequestBody values are stored unchanged; every other literal goes
                            // through the connection's converter.
                            if (sqlValue.GetOriginalValue() is IRequestBody)
                            {
                                instance.Add(sqlValue.GetOriginalValue());
                                continue;
                            }
                            instance.Add((object)converter.NG(sqlValue.GetOriginalValue()));
                            continue;
                        }
                        throw ErrorFactory.N("Core", "Invalid value for the insert column '{0}'", new object[1]
                        {
              (object) columns.Get(index2).GetColumnName()
                        });
                    }
                    rowsManager.ApplyUpdates(sqlTable, instance);
                }
                return this.ExecuteStagedBatch(SqlParser.Parse(this.BuildInsertFromTemp(columns, (ColumnInfo[])null)), (QueryParameterCollection)null);
            }
            finally
            {
                // Runs even when staging or the copy fails, so the staging table is removed and
                // the manager reset after every call.
                rowsManager.DropTable(sqlTable);
                rowsManager.Reset();
            }
        }

        /// <summary>
        /// Runs one ExecuteSingle per VALUES row with that row's values as parameters and sums the
        /// affected rows; each per-row result is closed in the finally block.
        /// </summary>
        private IResultSet ExecuteMultiple()
        {
            SqlInsertStatement insert = this.Parser.GetInsert();
            SqlCollection<SqlColumn> columns = insert.GetColumns();
            ColumnInfo[] columnInfoArray = (ColumnInfo[])null;
            try
            {
                // Unlike the other two paths, MatchColumns runs inside the try, so a failure while
                // matching also triggers the value-based fallback.
                columnInfoArray = this.MatchColumns(columns, this.GetColumnInfo(base.GetMetadata()));
            }
            catch (Exception ex)
            {
                if (this.AllowInsertWithoutTable)
                {
                    try
                    {
                        columnInfoArray = this.BuildColumnsFromValues(columns);
                    }
                    catch (Exception)
                    {
                        throw ex;
                    }
                }
                else
                    throw ex;
            }
            SqlCollection<SqlExpression[]> values = insert.GetValues();
            SqlStringBuilder sqlText = new SqlStringBuilder();
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
            sqlText.OGI("INSERT INTO ").OGI(this.Table.GetFullName()).OGI(" (").OGI(sqlBuilder.BuildColumns(columns)).OGI(") VALUES (");
            for (int index = 0; index < columns.Size(); ++index)
            {
                if (index != 0)
                    sqlText.OGI(", ");
                sqlText.OGI("@" + columns.Get(index).GetColumnName());
            }
            sqlText.OGI(")");
            int num = 0;
            for (int index = 0; index < values.Size(); ++index)
            {
                SqlExpression[] sqlExpressionArray = values.Get(index);
                // A fresh parameter collection is built for each row, so no values carry over
                // between rows.
                QueryParameterCollection extraParameters = new QueryParameterCollection();
                for (int index2 = 0; index2 < sqlExpressionArray.Length; ++index2)
                {
                    object originalValue = sqlExpressionArray[index2].Evaluate().GetOriginalValue();
                    extraParameters.Add(new QueryParameter(columns.Get(index2).GetColumnName(), columnInfoArray[index2].GetDataType(), originalValue));
                }
                IResultSet resultSet = (IResultSet)null;
                try
                {
                    // The same SQL text is parsed again for every row, so each ExecuteSingle call
                    // gets its own parse tree.
                    resultSet = (IResultSet)this.ExecuteSingle(SqlParser.Parse(sqlText.ToString()), extraParameters);
                    num += resultSet.GetRowsAffected();
                }
                finally
                {
                    if (resultSet != null)
                        resultSet.Close();
                }
            }
            return (IResultSet)new ResultFactory(this.ParentConnection, (IPropertyRetriever)null).H(num).W();
        }

        /// <summary>
        /// Without FlexibleSchema, every metadata entry whose name matches an insert column is
        /// added, in insert-column order; insert (b, a) against table columns a, b, c gives [b, a].
        /// With FlexibleSchema, metadata is ignored and entries are made from the insert columns'
        /// names and aliases.
        /// </summary>
        private ColumnInfo[] MatchColumns(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos)
        {
            bool flexibleSchema = this.ParentConnection.Vb(DbOptions.FlexibleSchema, false);
            ColumnSet columnSet = new ColumnSet();
            if (!flexibleSchema)
            {
                foreach (SqlColumn sqlColumn1 in columns)
                {
                    foreach (ColumnInfo columnInfo in columnInfos)
                    {
                        if (StringUtil.TL(sqlColumn1.GetColumnName(), columnInfo.GetColumnName()))
                            columnSet.g(columnInfo);
                    }
                }
            }
            else
            {
                foreach (SqlColumn sqlColumn2 in columns)
                    columnSet.g(new ColumnInfo(sqlColumn2.GetColumnName(), sqlColumn2.GetAlias()));
            }
            return columnSet.N();
        }

        /// <summary>
        /// Derives each column's type from its evaluated value expression and its precision from
        /// the connection's calculator; the column's table name fills both table arguments and its
        /// name fills both name arguments.
        /// </summary>
        private ColumnInfo[] BuildColumnsFromValues(SqlCollection<SqlColumn> columns)
        {
            ColumnSet columnSet = new ColumnSet();
            PrecisionCalculator precision = this.ParentConnection.QA();
            for (int index = 0; index < columns.Size(); ++index)
            {
                SqlColumn sqlColumn = columns.Get(index);
                SqlValue sqlValue = sqlColumn.GetValueExpr().Evaluate();
                string tableName = sqlColumn.GetTableName();
                string columnName = sqlColumn.GetColumnName();
                columnSet.g(new ColumnInfo(tableName, tableName, columnName, columnName, sqlValue.GetDataType(), precision.g(sqlValue.GetDataType())));
            }
            return columnSet.N();
        }

        private void AfterExecute()
        {
        }

        /// <summary>
        /// For INSERT ... SELECT *, the SELECT is replaced only when expansion removed the
        /// asterisk; the return value reports whether that happened.
        /// </summary>
        private bool ExpandAsteriskSelect()
        {
            bool flag = false;
            SqlStatement statement = this.Parser.GetStatement();
            if (statement is SqlInsertStatement && ((SqlInsertStatement)statement).GetSelect() != null && ((SqlInsertStatement)statement).GetSelect().IsAsteriskQuery())
            {
                SqlParser expanded = AsteriskExpander.i(new SqlParser((SqlStatement)((SqlInsertStatement)statement).GetSelect()), (StatementBase)this);
                flag = !expanded.GetSelect().IsAsteriskQuery();
                if (flag)
                    ((SqlInsertStatement)this.Parser.GetStatement()).SetSelect(expanded.GetSelect());
            }
            return flag;
        }

        private static void ValidateInsertColumns(SqlInsertStatement insert, ColumnInfo[] columnInfos, string[] options)
        {
            if (insert == null || columnInfos == null)
                return;
            // Each check is turned on when its keyword appears anywhere in the option list.
            bool flag1 = StringUtil.TE((object[])options, "ReadOnly") > -1;
            bool flag2 = StringUtil.TE((object[])options, "Nullable") > -1;
            bool flag3 = StringUtil.TE((object[])options, "NotExists") > -1;
            foreach (SqlColumn sqlColumn in insert.GetColumns())
            {
                bool flag4 = false;
                foreach (ColumnInfo columnInfo in columnInfos)
                {
                    if (StringUtil.TL(sqlColumn.GetColumnName(), columnInfo.GetColumnName()))
                    {
                        flag4 = true;
                        if (flag1 && columnInfo.GetIsReadonly())
                        {
                            throw ErrorFactory.N("ReadOnlyException", "Column [{0}] could not be inserted. This column is read-only.", new object[1]
                            {
                (object) sqlColumn.GetColumnName()
                            });
                        }
                        // The comparison is by reference, so only a value that evaluates to the
                        // shared null instance counts as NULL here.
                        if (flag2 && !columnInfo.GetIsNullable() && (object)sqlColumn.GetValueExpr().Evaluate() == (object)SqlValue.GetNullValueInstance())
                        {
                            throw ErrorFactory.N("NullableException", "Column [{0}] could not be inserted. This column can`t be null.", new object[1]
                            {
                (object) sqlColumn.GetColumnName()
                            });
                        }
                    }
                }
                // The missing-column error is raised only after all metadata entries have been
                // scanned without a name match.
                if (flag3 && !flag4)
                {
                    throw ErrorFactory.N("NotExistsException", "Column [{0}] could not be inserted. This column doesn't exist.", new object[1]
                    {
            (object) sqlColumn.GetColumnName()
                    });
                }
            }
        }

        /// <summary>
        /// For each column, only the first metadata entry with a matching name is checked. UNKNOWN
        /// and NULL values, and value kinds not listed, pass. The error reports the value, the
        /// column and the mapped type name.
        /// </summary>
        protected internal static void ValidateValueTypes(SqlStatement statement, ColumnInfo[] columnInfos)
        {
            if (statement == null || columnInfos == null)
                return;
            foreach (SqlColumn sqlColumn in statement.GetColumns())
            {
                foreach (ColumnInfo columnInfo in columnInfos)
                {
                    if (StringUtil.TL(sqlColumn.GetColumnName(), columnInfo.GetColumnName()))
                    {
                        SqlExpression valueExpr = sqlColumn.GetValueExpr();
                        SqlValue value = valueExpr.Evaluate();
                        SqlValueType valueType = value.GetValueType();
                        int dataType1 = columnInfo.GetDataType();
                        switch (valueType)
                        {
                            case SqlValueType.UNKNOWN:
                            case SqlValueType.NULL:
                                break;
                            case SqlValueType.STRING:
                                // Strings are accepted for type codes 16, 23, 9 and 13, and also
                                // for 17, 5 and 6 unless ExpressionChecker.C holds for the
                                // expression. For example, a string into code 5 passes only when C
                                // is false.
                                if (16 != dataType1 && 23 != dataType1 && (9 != dataType1 && 13 != dataType1) && (ExpressionChecker.C(valueExpr) || 17 != dataType1 && 5 != dataType1 && 6 != dataType1))
                                    throw ErrorFactory.N("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[3]
                                    {
                    (object) value.GetValueAsString((string) null),
                    (object) columnInfo.GetColumnName(),
                    (object) EdmTypeMapper.N(dataType1)
                                    });
                                break;
                            case SqlValueType.BOOLEAN:
                                // Booleans are accepted only for codes 3 and 13.
                                if (3 != dataType1 && 13 != dataType1)
                                    throw ErrorFactory.N("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[3]
                                    {
                    (object) value.GetValueAsString((string) null),
                    (object) columnInfo.GetColumnName(),
                    (object) EdmTypeMapper.N(dataType1)
                                    });
                                break;
                            case SqlValueType.NUMBER:
                                // Numbers need EdmTypeMapper.g or X to accept the column type, and
                                // code 13 is rejected here, although it is accepted for every
                                // other value kind.
                                if (!EdmTypeMapper.g(dataType1) && !EdmTypeMapper.X(dataType1) || 13 == dataType1)
                                    throw ErrorFactory.N("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[3]
                                    {
                    (object) value.GetValueAsString((string) null),
                    (object) columnInfo.GetColumnName(),
                    (object) EdmTypeMapper.N(dataType1)
                                    });
                                break;
                            case SqlValueType.DATETIME:
                                // Date-time values are accepted only for codes 17, 5, 6 and 13.
                                if (17 != dataType1 && 5 != dataType1 && (6 != dataType1 && 13 != dataType1))
                                    throw ErrorFactory.N("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[3]
                                    {
                    (object) value.GetValueAsString((string) null),
                    (object) columnInfo.GetColumnName(),
                    (object) EdmTypeMapper.N(dataType1)
                                    });
                                break;
                            case SqlValueType.BINARY:
                                // Binary values are accepted only for codes 1 and 13.
                                if (1 != dataType1 && 1 != dataType1 && (1 != dataType1 && 1 != dataType1) && 13 != dataType1)
                                    throw ErrorFactory.N("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", new object[3]
                                    {
                    (object) value.GetValueAsString((string) null),
                    (object) columnInfo.GetColumnName(),
                    (object) EdmTypeMapper.N(dataType1)
                                    });
                                break;
                        }
                        // Stops scanning metadata after the first matching entry.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps positional VALUES onto the table's writable columns in table order. A single row
        /// keeps its value expressions on the new columns; multiple rows get bare columns, and
        /// every row must have the same length. Example: table (id auto-increment, name, age) with
        /// VALUES ('x', 3) skips id and yields name and age.
        /// </summary>
        private bool FillImplicitColumns(SqlInsertStatement insert)
        {
            SqlTable sqlTable = insert.GetTable();
            SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
            bool useGeneralValueExpression = true;
            SqlCollection<SqlExpression[]> values = insert.GetValues();
            if (values.Size() > 1)
            {
                int length = values.Get(0).Length;
                for (int index = 0; index < values.Size(); ++index)
                {
                    if (values.Get(index).Length != length)
                        throw ErrorFactory.N("", ErrorFactory.m("The number of columns for each row in a table value constructor must be the same.", new object[0]), new object[0]);
                }
                useGeneralValueExpression = false;
            }
            // An empty first row leaves the statement unchanged and reports no rewrite.
            if (values.Get(0).Length != 0)
            {
                ColumnInfo[] columnInfoArray = this.GetColumnInfo(base.GetMetadata());
                SqlExpression[] sqlExpressionArray = values.Get(0);
                int num1 = 0;
                int index1;
                // For a single row the loop stops once the values run out. For multiple rows num1
                // is never incremented, so every table column is walked and every writable one is
                // added.
                for (index1 = 0; index1 < columnInfoArray.Length; ++index1)
                {
                    if (num1 < sqlExpressionArray.Length)
                    {
                        ColumnInfo columnInfo = columnInfoArray[index1];
                        if (InsertCommand.IsWritable(columnInfo))
                        {
                            string columnName = columnInfo.GetColumnName();
                            if (useGeneralValueExpression)
                            {
                                sqlCollection.Add((SqlColumn)new SqlGeneralColumn(sqlTable, columnName, sqlExpressionArray[num1++]));
                            }
                            else
                            {
                                sqlCollection.Add((SqlColumn)new SqlGeneralColumn(sqlTable, columnName));
                            }
                        }
                    }
                    else
                        break;
                }
                // Both conditions must hold: the number of columns taken equals the values per
                // row, and the loop walked the whole table. In the example above, 2 equals 2 and
                // index1 reaches 3; otherwise the mismatch error is thrown.
                if (sqlExpressionArray.Length == sqlCollection.Size() && index1 == columnInfoArray.Length)
                {
                    insert.SetColumns(sqlCollection);
                    return true;
                }
                throw ErrorFactory.N("", ErrorFactory.m("Column name or number of supplied values does not match table definition.", new object[0]), new object[0]);
            }
            return false;
        }

        /// <summary>
        /// A column can take an implicit value only when it is neither auto-increment nor
        /// read-only.
        /// </summary>
        private static bool IsWritable(ColumnInfo columnInfo)
        {
            if (!columnInfo.GetIsAutoIncrement())
                return !columnInfo.GetIsReadonly();
            return false;
        }
    }
}
