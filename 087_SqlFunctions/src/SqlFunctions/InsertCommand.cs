/*
 * Runs an INSERT statement by one of four routes picked in PrepareQuery and stored in insertMode:
 * a single prepared statement, a bulk path that stages rows and copies them with INSERT ...
 * SELECT, a batch manager fed with one parameter set per row, or one prepared execution per row.
 * BeforePrepare and PrepareQuery reject read-only sources, views, read-only columns and
 * unsupported INSERT ... SELECT before ExecuteCore runs. The bulk and multi-row routes all rebuild
 * a parameterized INSERT or INSERT ... SELECT, add up the affected rows and return them as a new
 * result set. When "UpdateLastResultInfo" is on, a shared results table on the connection gets one
 * row per outcome, and buffered INSERT ... SELECT source tables are dropped after execution and on
 * close.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class InsertCommand : SqlStatementExecutor {

        /// <summary>
        /// The four mode values are compared only against insertMode; SUPPORT_INSERT_VALUES has no
        /// branch of its own in ExecuteCore and so falls through to ExecuteEachRow.
        /// </summary>
        private const int SUPPORT_INSERT_BIND = 0;

        private const int SUPPORT_BULK_INSERT = 1;

        private const int SUPPORT_INSERT_VALUES = 2;

        private const int SUPPORT_BATCH_MANAGER = 3;
        
        /// <summary>
        /// Holds one of the SUPPORT_* values; it starts at 0 (SUPPORT_INSERT_BIND) and PrepareQuery
        /// may replace it.
        /// </summary>
        protected internal int insertMode;

        /// <summary>
        /// Caches the column metadata loaded by LoadColumnMetadata; once set, later calls return
        /// this array without asking the metadata again.
        /// </summary>
        protected internal ColumnInfo[] resolvedColumns;

        /// <summary>
        /// Set to true in RefreshTable when the optimization option matches
        /// "PreBuildBatchParameters"; nothing here sets it back to false.
        /// </summary>
        protected internal bool clearBatchParameters;

        /// <summary>
        /// Zero means the flags have not been fetched yet, so GetNullValueCode fetches them on
        /// first use.
        /// </summary>
        protected internal int nullValueCode;

        /// <summary>
        /// When true, the execute paths build column info from the statement itself if loading
        /// table metadata fails.
        /// </summary>
        protected internal bool supportsInsertWithoutCreateTable;

        public InsertCommand() {
            insertMode = 0;
        }

        public override void RefreshTable() {
            base.RefreshTable();
            // Read again on every refresh, so an option change on the connection is picked up by
            // the next refresh.
            supportsInsertWithoutCreateTable = Connection.yl(DbOptions.SupportInsertWithoutCreateTable, false);
            if (StringUtil2.cY(Connection.yo(DbOptions.OptimizationEtc, null), "PreBuildBatchParameters")) {
                clearBatchParameters = true;
            }
        }

        public override void CloseStatement() {
            // A buffered INSERT ... SELECT leaves its select table on the bulk rows manager, so it
            // is dropped here before the base close runs; GetQuery3 does the same in its finally
            // block.
            if (HasInsertSelect() == true && IsBuffered == true) {
                BulkRowsTable manager = Connection.xh();
                SqlTable table = GetSelectTable();
                if (table != null && manager.TableExists(table) == true) {
                    manager.DropTable(table);
                }
            }
            base.CloseStatement();
        }

        protected internal override IResultSet ExecuteCore() {
            // Dispatch follows insertMode as PrepareQuery left it; any value other than 0, 1 or 3
            // runs each row separately.
            if (insertMode == SUPPORT_INSERT_BIND) {
                return GetQuery3();
            } else if (insertMode == SUPPORT_BULK_INSERT) {
                return ExecuteBulkInsert();
            } else if (insertMode == SUPPORT_BATCH_MANAGER) {
                return ExecuteBatchManager();
            } else {
                return ExecuteEachRow();
            }
        }

        protected internal IResultSet GetQuery3() {
            IDataAccess access1 = GetDataAccess();
            IResultSet resultSet;
            try {
                // Both the statement and its prepared handle must exist to reuse the earlier
                // statement; otherwise the table is resolved again and a new statement is created
                // from the current parser.
                if (Statement != null && PreparedHandle != null) {
                    // if batch prepared statement exists, reuse it
                    resultSet = access1.ExecuteQuery(Statement, Parameters, ExecutionMode);
                } else {
                    // if normal, build batch prepared statement
                    Table = ResolveStatementTable();
                    SQLQuery query1 = new SQLQuery(Parser, ParseMode, null, GetCommentText());
                    Statement = CreateStatementWithTimeout(access1, query1); // always create new prepared statement
                    resultSet = access1.ExecuteQuery(Statement, Parameters, ExecutionMode);
                }
            } catch (Exception e) {
                // On failure, when result info is kept and this is not an INSERT ... SELECT, the
                // results table is cleared and one failure row is written: "false", the error text
                // from QA, and "0" affected rows, with nulls in the other slots. The row is padded
                // with nulls up to the table's column count; for example, 7 result columns give
                // the 5 fixed values plus 2 nulls.
                if (Connection.yI("UpdateLastResultInfo", false) && HasInsertSelect() != true) {
                    BulkRowsTable manager1 = Connection.xh();
                    ResetResultInfo();
                    int valueSize = manager1.GetResultInfoColumns().CM();
                    ObjectList list1 = new ObjectList();
                    list1.Add("false");
                    list1.Add(null);
                    list1.Add(StringUtil2.QA(e));
                    list1.Add(null);
                    list1.Add("0");
                    while (list1.GetCount() < valueSize) {
                        list1.Add(null);
                    }
                    manager1.ApplyChanges(BulkRowsTable.ResultsTable, list1);
                }
                // The original exception is rethrown after the failure row is recorded, so callers
                // still see the error.
                throw;
            }
            finally {
                // Runs on success and on failure, so a buffered select table never outlives this
                // execution.
                if (IsBuffered == true && HasInsertSelect() == true) {
                    BulkRowsTable manager2 = Connection.xh();
                    SqlTable table = GetSelectTable();
                    if (table != null && manager2.TableExists(table) == true) {
                        manager2.DropTable(table);
                    }
                }
            }
            // If AfterExecute throws, the result set already obtained is closed before the
            // exception propagates; errors from that close are swallowed so they do not replace
            // the original one.
            try {
                AfterExecute();
                return resultSet;
            } catch (Exception) {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }
                throw;
            }
        }

        protected internal override void ValidateStatement() {
            // An INSERT ... SELECT starts with an empty results table, cleared or created here
            // before base validation.
            if (HasInsertSelect() == true) {
                ResetResultInfo();
            }
            base.ValidateStatement();
        }

        protected internal override void PrepareQuery() {
            // All checks and the mode choice are skipped when vT returns true.
            if (Connection.vT() != true) {
                BindUserVariables();
                // Rewrites can change the statement's target, so Table is resolved again only when
                // ApplyRewrites reports a change.
                if (ApplyRewrites() == true) {
                    Table = ResolveStatementTable();
                }
                // Despite its name, GetQueryTimeout throws when the target is a view; it runs only
                // when IsLocked is true.
                if (IsLocked == true) {
                    GetQueryTimeout();
                }
                if (Connection.yl(DbOptions.ValidateInsertColumns, false)) {
                    // The metadata load here also fills resolvedColumns, which the execute paths
                    // then reuse.
                    CheckReadOnlyColumns(Parser.GetInsert(), LoadColumnMetadata(GetMetadata()));
                }
                if (HasInsertSelect() != true) {
                    // A non-empty option forces the mode: "NONE", "BULK", "MULTIPLE" or
                    // "BATCH_MANAGER". A value that matches none of them leaves insertMode
                    // unchanged. An empty option lets DetermineInsertMode choose from the
                    // statement. An INSERT ... SELECT never changes the mode.
                    string s = Connection.CY(DbOptions.InsertOptimizationBehavior);
                    if (StringUtil2.ge(s) == false) {
                        if (StringUtil2.ch(s, "NONE")) {
                            insertMode = SUPPORT_INSERT_BIND;
                            return;
                        } else if (StringUtil2.ch(s, "BULK")) {
                            insertMode = SUPPORT_BULK_INSERT;
                            return;
                        } else if (StringUtil2.ch(s, "MULTIPLE")) {
                            insertMode = SUPPORT_INSERT_VALUES;
                            return;
                        } else if (StringUtil2.ch(s, "BATCH_MANAGER")) {
                            insertMode = SUPPORT_BATCH_MANAGER;
                            return;
                        }
                    } else {
                        insertMode = DetermineInsertMode(GetMetadata(), Parser.GetStatement());
                    }
                }
            }
        }

        protected internal override void BeforePrepare() {
            // Base preparation runs first. The checks after it go in order: the read-only source,
            // whether the provider allows INSERT at all, and whether INSERT ... SELECT is allowed.
            base.BeforePrepare();
            // read-only data source cannot create, insert, and delete
            if (Connection.yI("readonly", false) && Connection.vT() == false) {
                throw ErrorFactory2.d("ExecuteException", "The read-only data source supports only SELECT queries.", new object[] {  });
            }
            // This only applies when IsInitialized is true and CL reports the insert flag as
            // false; it then rejects any statement that has an INSERT part.
            if (IsInitialized == true && Connection.CL(CacheOperations.InsertFlag) == false) {
                if (Parser.GetInsert() != null) {
                    throw ErrorFactory2.d("InsertStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"INSERT"});
                }
            }
            if (Connection.vT() != true) {
                if (HasInsertSelect() == true) {
                    // INSERT ... SELECT is accepted only when IsBulkInsertMode is true, which is
                    // the general batch mode or a statement that matches "BULK_INSERT".
                    if (IsBulkInsertMode() != true) {
                        throw ErrorFactory2.d("", ErrorFactory2.b("Batch operations are not supported.", new object[] {  }), new object[] {  });
                    }
                }
            }
        }

        protected internal override IResultSet WrapResultSet(IResultSet resultSet) {
            resultSet = base.WrapResultSet(resultSet);
            ResultContext metaAccess = Connection.Mo();
            // The result context is given the table, parser and result set first, because the loop
            // below reads its results and result index.
            metaAccess.SetStatement(Table, Parser, resultSet);
            if (Connection.yI("UpdateLastResultInfo", false) == true && HasInsertSelect() != true) {
                ResetResultInfo();
                BulkRowsTable manager = Connection.xh();
                ItemList<DataRow2> jRowList = metaAccess.GetResults();
                // Each row in the context adds one success row. The first five values are fixed:
                // "true", three nulls, and the context's result index as text. Every later results
                // column, from index 5 on, is filled from the row by column name. The
                // affected-rows value is the same for every row written here.
                for (int i = 0; i < jRowList.CM(); i++) {
                    DataRow2 jRow = jRowList.hx(i);
                    ObjectList list = new ObjectList();
                    list.Add("true"); // Success
                    list.Add(null); // UniqueRowId
                    list.Add(null); // Operation
                    list.Add(null); // ServerRowId
                    list.Add(metaAccess.GetResultIndex() + ""); // AffectedRows
                    ItemList<ColumnInfo> cInfoList = manager.GetResultInfoColumns();
                    for (int j = 5; j < cInfoList.CM(); j++) {
                        list.Add(jRow.UM(cInfoList.hx(j).GetColumnName()));
                    }
                    manager.ApplyChanges(BulkRowsTable.ResultsTable, list);
                }
            }
            int affectedRows;
            try {
                // The affected-row count is read before the result set is closed; the closed set
                // is then replaced by a new one built from that count.
                affectedRows = resultSet.GetRowsAffected();
            } finally {
                resultSet.Close();
            }
            return new ResultSetBuilder(Connection, null).ApplyLimit(affectedRows).GetResultSet();
        }

        public override bool ApplyRewrites() {
            if (Connection.vT() != true) {
                BitNormalizer visitor = new BitNormalizer(Connection);
                if (Connection.yI("AllowNormalizeBitAsBool", false)) {
                    visitor.f(LoadColumnMetadata(GetMetadata()));
                }
                // The parser is replaced only when the bit normalizer changed it. The normalizer
                // is primed with column metadata only when "AllowNormalizeBitAsBool" is set.
                if (visitor.Modify(Parser) == true) {
                    ReplaceParser(Parser);
                }
            }
            // When IsBatchSupported is true, the host's configured normalizations are used;
            // otherwise the defaults are.
            NormalizationOption normalizationOption = NormalizationOption.BuildNormalizationOption(IsBatchSupported() ? (string[]) Host.pN(DbOptions.NormalizationOptions) : NormalizationOption.DEFAULT_NORMALIZATIONS);
            NormalizeWith(Parser, normalizationOption);
            // The non-short-circuit | makes base.ApplyRewrites run even when name resolution
            // already returns true. The combined result tells PrepareQuery whether to resolve
            // Table again.
            return normalizationOption.NormalizeResolveObjectNames() | base.ApplyRewrites();
        }

        protected internal virtual bool HasInsertSelect() {
            // False when there is no parser, no INSERT part, or an INSERT without a SELECT.
            return Parser != null && Parser.GetInsert() != null && Parser.GetInsert().GetSelect() != null;
        }

        protected internal virtual SqlTable GetSelectTable() {
            if (Parser != null && Parser.GetInsert() != null && Parser.GetInsert().GetSelect() != null) {
                return Parser.GetInsert().GetSelect().GetTable();
            }
            return null;
        }

        protected internal virtual bool IsBulkInsertMode() {
            // True for the "General" batch operation mode, or when cY matches the statement's Cj
            // value against "BULK_INSERT".
            return StringUtil2.ch("General", Connection.CY(DbOptions.BatchOperationMode)) || StringUtil2.cY(Connection.Cj(Parser.GetStatement()), "BULK_INSERT");
        }

        protected internal virtual string BuildInsertSelectSql(SqlCollection<SqlColumn> columns, ColumnInfo[] cInfoList) {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            string columnsStr = builder.BuildColumns(columns);
            TextBuilder sb = new TextBuilder();
            // : INSERT INTO destinationtable (destination_id, destination_name)
            // : SELECT source_id, source_name FROM sourcetable;
            sb.oS("INSERT INTO ").oS(builder.BuildTable(Table)).oS(" (").oS(columnsStr).oS(") ")
                        .oS("SELECT ").oS(columnsStr).oS(" FROM " + builder.BuildTable(SqlUtilities.BuildTempTable(Table)));
            return sb.ToString();
        }

        protected internal virtual int DetermineInsertMode(IDataMetadata meta, SqlStatement statement) {
            if (statement is SqlInsertStatement) {
                // Checks whether the INSERT statement has multiple values.
                // : INSERT INTO table (field1, field2) VALUES (val1, val2), (val3, val4)
                // : INSERT ... SELECT ...
                if (((SqlInsertStatement) statement).GetValues().Size() <= 1) {
                    return SUPPORT_INSERT_BIND;
                }
                // The general batch mode is checked before IsBulkInsertMode. Because that method
                // is also true in general mode, the bulk route is reached only through the
                // "BULK_INSERT" match. For example, 3 VALUES rows in general mode use the batch
                // manager.
                if (StringUtil2.ch("General", Connection.CY(DbOptions.BatchOperationMode))) {
                    return SUPPORT_BATCH_MANAGER;
                }
                if (IsBulkInsertMode() == true) {
                    return SUPPORT_BULK_INSERT;
                }
                return SUPPORT_INSERT_VALUES;
            }
            // Statements that are not SqlInsertStatement always use the bound single-statement
            // route.
            return SUPPORT_INSERT_BIND;
        }

        protected internal void GetQueryTimeout() {
            // When Cu reports AllowUpdateView as set, inserting into a view is allowed and no
            // check is made.
            if (Connection.Cu(DbOptions.AllowUpdateView)) {
                return;
            }
            if (Table != null) {
                TableInfo[] tableList = GetViewInfos(GetMetadata());
                // Any view metadata found for the target's name means the target is a view, and
                // the insert is rejected.
                if (tableList != null && tableList.Length > 0) {
                    throw ErrorFactory2.d("Statement", "Views cannot be inserted, updated or deleted.", new object[] {  });
                }
            }
        }

        protected internal virtual int GetNullValueCode() {
            // If the fetched flags are themselves 0, they are fetched again on every call.
            if (nullValueCode == 0) {
                nullValueCode = BatchValidator.GetBatchFlags(Connection, 1);
            }
            return nullValueCode;
        }

        protected internal ColumnInfo[] LoadColumnMetadata(IDataMetadata meta) {
            if (resolvedColumns == null) {
                // Uses the table's catalog, schema and name exactly as written, with no fallback
                // to the host's defaults.
                resolvedColumns = meta.GetColumnMetadata(Table.GetCatalog(), Table.GetSchema(), Table.GetName());
            }
            return resolvedColumns;
        }

        protected internal IResultSet ExecuteParsedQuery(SqlParser parser, QueryParameterCollection parameters) {
            SqlStatement statement = parser.GetStatement();
            // The statement is turned back into SQL and parsed again, so normalization and binding
            // work on a fresh parser and not on the caller's.
            string query = SqlBuilder.CreateBuilder().Build(statement);
            parser = SqlParser.Parse(query);
            NormalizeStatement(parser);
            // Values are bound only when parameters are given and not empty; the same collection
            // is still passed to ExecuteQuery.
            if (parameters != null && parameters.Size() > 0) {
                BindParameterValues(parser, parameters, Host.xM());
            }
            IDataAccess access1 = GetDataAccess();
            SQLQuery query1 = new SQLQuery(parser, GetCommandTimeout(), null, null);
            // The new statement is stored in the shared Statement field, replacing any earlier
            // one, so GetQuery3's reuse check sees the most recent statement.
            Statement = CreateStatementWithTimeout(access1, query1); // always create new prepared statement
            return access1.ExecuteQuery(Statement, parameters, GetExecutionMode());
        }

        protected internal void ResetResultInfo() {
            BulkRowsTable manager = Connection.xh();
            // Leaves an empty results table either way: existing rows are cleared, or the table is
            // created.
            if (manager.TableExists(BulkRowsTable.ResultsTable) == true) {
                manager.ClearRows(BulkRowsTable.ResultsTable);
            } else {
                manager.CreateResultsTable();
            }
        }

        protected internal IResultSet ExecuteAndSumRows(SqlParser parser, QueryParameterCollection parameters) {
            // The results table is emptied first, so the sum below counts only rows written by
            // this execution.
            ResetResultInfo();
            IResultSet executed = ExecuteParsedQuery(parser, parameters);
            if (executed != null) {
                executed.Close();
            }
            RowReaderBase rInfo = Connection.xh().OpenCursor(BulkRowsTable.ResultsTable);
            int affectedRows = 0;
            int c1 = rInfo.GetOrdinal("Success");
            int c2 = rInfo.GetOrdinal("AffectedRows");
            // Each row whose Success value passes cS adds its AffectedRows count, or 1 when that
            // count is zero or negative. For example, successful rows with counts 3, 0 and -1 add
            // up to 5.
            while (rInfo.MoveNext()) {
                string row = rInfo.GetStringValue(c1);
                int affectedRow = StringUtil2.z(rInfo.GetStringValue(c2), 1);
                if (StringUtil2.cS(row, false)) {
                    affectedRows += (affectedRow > 0) ? affectedRow : 1;
                }
            }
            return new ResultSetBuilder(Connection, null).ApplyLimit(affectedRows).GetResultSet();
        }

        protected internal TableInfo[] GetViewInfos(IDataMetadata meta) {
            if (Table == null) {
                return null;
            }
            string catalog = null;
            // An explicit catalog or schema on the table wins. Otherwise the host's value is used,
            // with an empty string turned into null so the metadata lookup is not limited by it.
            if (StringUtil2.ge(Table.GetCatalog()) == false) {
                catalog = Table.GetCatalog();
            } else {
                catalog = Host.GetCatalogName();
                if (catalog != null && catalog.Length == 0) {
                    catalog = null;
                }
            }
            string schema = null;
            if (StringUtil2.ge(Table.GetSchema()) == false) {
                schema = Table.GetSchema();
            } else {
                schema = Host.GetSchemaName();
                if (schema != null && schema.Length == 0) {
                    schema = null;
                }
            }
            return meta.GetViewMetadata(catalog, schema, Table.GetName());
        }

        private IResultSet ExecuteBatchManager() {
            // create batch execution provider
            IBatchOperationMgr batchOpMgr = Connection.Ca(Parser.GetStatement());
            SqlInsertStatement insert = Parser.GetInsert();
            SqlCollection<SqlColumn> columns = insert.GetColumns();
            ColumnInfo[] cInfoList = null;
            try {
                // If metadata cannot be loaded and inferring column info is allowed, the info is
                // inferred from the statement; if inference also fails, the original metadata
                // error is thrown.
                cInfoList = LoadColumnMetadata(GetMetadata());
            } catch (Exception ex) {
                if (supportsInsertWithoutCreateTable == true) {
                    try {
                        cInfoList = InferColumnInfos(insert.GetColumns());
                    } catch (Exception) {
                        throw ex;
                    }
                } else {
                    throw ex;
                }
            }
            // The matched info is in statement column order and lines up with columns by index
            // only when each column matches exactly one metadata entry.
            ColumnInfo[] infos = MatchColumns(columns, cInfoList);
            SqlCollection<SqlExpression[]> values = insert.GetValues();
            // for insert, DataParameter-driven method is better because the insert statement is all the same during batch execution
            // prepare prepared statement
            TextBuilder buff = new TextBuilder();
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            // One template with an @column placeholder per column serves every row; only the
            // parameter values change from batch to batch.
            buff.oS("INSERT INTO ").oS(Table.GetFullName()).oS(" (").oS(builder.BuildColumns(columns)).oS(") VALUES (");
            for (int i = 0; i < columns.Size(); i++) {
                if (i != 0) {
                    buff.oS(", ");
                }
                buff.oS("@" + columns.Get(i).GetColumnName()); // PreparedStatement column names always start with @ char in EvdeFen
            }
            buff.oS(")");
            SqlParser parser = SqlParser.Parse(buff.ToString());
            // insert value batches
            int affectedRows = 0;
            int size = values.Size();
            // Each VALUES row becomes one parameter set, typed from the matched column info, and
            // is added as one batch. Its slot in values is then set to null.
            for (int i = 0; i < size; i++) {
                QueryParameterCollection parameters = new QueryParameterCollection(size);
                SqlExpression[] vals = values.Get(i);
                for (int n = 0; n < vals.Length; n++) {
                    object originalvalue = vals[n].Evaluate().GetOriginalValue();
                    parameters.Add(new QueryParameter(columns.Get(n).GetColumnName(), infos[n].GetDataType(), originalvalue));
                }
                batchOpMgr.AddBatch(parser, parameters);
                values.Set(i, null);
                // Parameters are cleared only after AddBatch has received them.
                if (clearBatchParameters) {
                    // if "PreBuildBatchParameters" is true, clear all parameters
                    parameters.Clear();
                }
            }
            values.Clear(); // free all values if exists
            // execute batch operation
            try {
                // Per-entry results are summed in order. The first entry with an error stops the
                // loop and throws that error. Entries added up before it are not reported, and
                // ClearBatch still runs.
                int[] results = batchOpMgr.ExecuteBatch();
                if (results != null) {
                    for (int i = 0; i < results.Length; i++) {
                        Exception batchEx = batchOpMgr.GetBatchError(i);
                        if (batchEx == null) {
                            affectedRows += results[i];
                        } else {
                            throw batchEx;
                        }
                    }
                }
            } finally {
                batchOpMgr.ClearBatch();
            }
            return new ResultSetBuilder(Connection, null).ApplyLimit(affectedRows).GetResultSet();
        }

        private IResultSet ExecuteBulkInsert() {
            SqlInsertStatement insert = Parser.GetInsert();
            SqlTable table = Table;
            SqlCollection<SqlColumn> columns = insert.GetColumns();
            BulkRowsTable manager = Connection.xh();
            ConnectionTypeConverter converter = Connection.xC();
            ColumnInfo[] cInfoList = null;
            try {
                cInfoList = LoadColumnMetadata(GetMetadata());
            } catch (Exception ex) {
                if (supportsInsertWithoutCreateTable == true) {
                    try {
                        cInfoList = InferColumnInfos(insert.GetColumns());
                    } catch (Exception) {
                        throw ex;
                    }
                } else {
                    throw ex;
                }
            }
            try {
                // The staging table is created with the matched column info. The index map below
                // maps each lower-cased column name to its position for the staged rows.
                manager.CreateBulkTable(table, MatchColumns(insert.GetColumns(), cInfoList));
                SynchronizedHashtable cInfoIndex = new SynchronizedHashtable();
                int ind1 = 0;
                foreach(SqlColumn column in columns){
                    cInfoIndex.Put(column.GetColumnName().ToLower(), ind1++);
                }
                SqlCollection<SqlExpression[]> values = insert.GetValues();
                for (int r = 0; r < values.Size(); r++) {
                    SqlExpression[] vals = values.Get(r);
                    ObjectList valParam = new ObjectList();
                    for (int c = 0; c < vals.Length; c++) {
                        // Every value expression is staged in column order. A NULL value goes
                        // through the connection's null policy, and other values are formatted by
                        // the connection's type converter.
                        SqlValue val = vals[c].Evaluate();
                        // A NULL is passed through ApplyNullPolicy with the lazily fetched null
                        // flags instead of the type converter.
                        if (SqlValueType.NULL == val.GetValueType()) {
                            valParam.Add(BatchValidator.ApplyNullPolicy(null, GetNullValueCode()));
                        } else {
                            valParam.Add(converter.FormatObject(val.GetOriginalValue()));
                        }
                    }
                    DataRow2 row = SessionFactory.CreateSession();
                    // Each staged row gets its own values but shares one name-to-position map.
                    row.SetDirty(true);    //Valid Row
                    row.SetAttributes(cInfoIndex);
                    row.SetValues(valParam);
                    manager.InsertRows(table, row);
                }
                // After every row is staged, a single INSERT ... SELECT from the temp table copies
                // them, and ExecuteAndSumRows turns the results table into the affected count.
                return ExecuteAndSumRows(SqlParser.Parse(BuildInsertSelectSql(columns, null)), null);
            }
            finally {
                // Runs on success and on failure, so the staging table is dropped and the manager
                // reset even when a row fails.
                manager.DropTable(table);
                manager.Reset();
            }
        }

        private IResultSet ExecuteEachRow() {
            SqlInsertStatement insert = Parser.GetInsert();
            SqlCollection<SqlColumn> columns = insert.GetColumns();
            ColumnInfo[] cInfoList = null;
            try {
                // Unlike the other routes, matching happens inside the try, so an error while
                // matching also leads to inference.
                cInfoList = MatchColumns(columns, LoadColumnMetadata(GetMetadata()));
            } catch (Exception ex) {
                if (supportsInsertWithoutCreateTable == true) {
                    try {
                        cInfoList = InferColumnInfos(insert.GetColumns());
                    } catch (Exception) {
                        throw ex;
                    }
                } else {
                    throw ex;
                }
            }
            SqlCollection<SqlExpression[]> values = insert.GetValues();
            // prepare original query
            TextBuilder buff = new TextBuilder();
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            buff.oS("INSERT INTO ").oS(Table.GetFullName()).oS(" (").oS(builder.BuildColumns(columns)).oS(") VALUES (");
            for (int i = 0; i < columns.Size(); i++) {
                if (i != 0) {
                    buff.oS(", ");
                }
                buff.oS("@" + columns.Get(i).GetColumnName()); // PreparedStatement column names always start with @ char in EvdeFen
            }
            buff.oS(")");
            // insert for each SqlValueExpression
            int affectedRows = 0;
            // Each row is parsed and executed on its own through ExecuteParsedQuery, and its
            // affected count is added. A failure stops the loop, while rows already executed stay
            // inserted.
            for (int i = 0; i < values.Size(); i++) {
                SqlExpression[] vals = values.Get(i);
                QueryParameterCollection parameters = new QueryParameterCollection();
                for (int n = 0; n < vals.Length; n++) {
                    object originalValue = vals[n].Evaluate().GetOriginalValue();
                    parameters.Add(new QueryParameter(columns.Get(n).GetColumnName(), cInfoList[n].GetDataType(), originalValue));
                }
                IResultSet result = null;
                try {
                    result = ExecuteParsedQuery(SqlParser.Parse(buff.ToString()), parameters);
                    affectedRows += result.GetRowsAffected();
                } finally {
                    if (result != null) {
                        result.Close();
                    }
                }
            }
            return new ResultSetBuilder(Connection, null).ApplyLimit(affectedRows).GetResultSet();
        }

        private ColumnInfo[] MatchColumns(SqlCollection<SqlColumn> columns, ColumnInfo[] origInfos) {
            ColumnInfoCollection list = new ColumnInfoCollection();
            // The outer loop follows statement order. A column with no matching metadata adds
            // nothing, and several matching entries add each of them, which shifts the index
            // alignment that callers rely on.
            foreach(SqlColumn column in columns){
                foreach(ColumnInfo info in origInfos){
                    if (StringUtil2.ch(column.GetColumnName(), info.GetColumnName())) {
                        list.Q(info);
                    }
                }
            }
            return list.ToArray();
        }

        private ColumnInfo[] InferColumnInfos(SqlCollection<SqlColumn> columns) {
            ColumnInfoCollection infoList = new ColumnInfoCollection();
            DataTypeDescriptor metaMap = Connection.vk();
            for (int i = 0; i < columns.Size(); i++) {
                SqlColumn column = columns.Get(i);
                // The type comes from evaluating the column's value expression, and the size is
                // the connection's default size for that type. The table name fills both table
                // arguments and the column name both column arguments.
                SqlValue val = column.GetValueExpr().Evaluate();
                string tableName = column.GetTableName();
                string colName = column.GetColumnName();
                infoList.Q(new ColumnInfo(tableName, tableName, colName, colName, 
                                          val.GetDataType(), metaMap.GetDefaultColumnSize(val.GetDataType())));
            }
            return infoList.ToArray();
        }

        private void AfterExecute() {
        }

        private static void CheckReadOnlyColumns(SqlInsertStatement insert, ColumnInfo[] cInfoList) {
            // With no INSERT part or no metadata there is nothing to compare, so no error is
            // raised.
            if (insert == null || cInfoList == null) {
                return;
            }
            foreach(SqlColumn column in insert.GetColumns()){
                foreach(ColumnInfo cInfo in cInfoList){
                    // The first statement column whose matching metadata is read-only stops the
                    // insert with that column's name in the message.
                    if (StringUtil2.ch(column.GetColumnName(), cInfo.GetColumnName()) && cInfo.GetIsReadonly()) {
                        throw ErrorFactory2.d("ReadOnlyException", "Column [{0}] could not be inserted. This column is read-only.", new object[] {column.GetColumnName()});
                    }
                }
            }
        }

    }
}
