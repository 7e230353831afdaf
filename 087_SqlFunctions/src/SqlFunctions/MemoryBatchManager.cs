/*
 * Queues parameterized INSERT, UPDATE, DELETE and UPSERT statements as rows in in-memory tables,
 * one per target table and statement kind, then runs one set-based statement per table and reads
 * per-row outcomes back. AddBatch resolves a StatementBinding (the one prepared by Attach, or one
 * cached by SQL text), turns the parameters into a row, and records a BatchOperation2 both in its
 * TableBatch and in a global list kept in call order. ExecuteBatch runs each kind in a fixed
 * order, fills each operation from the results table, and returns affected rows by call index.
 * After a successful run, the next AddBatch clears the queue first.
 */
using System;
using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class MemoryBatchManager : IBatchOperationMgr, IParserState, IPageSizer
    {
        private ProviderConnection2 connection;
        /// <summary>
        /// Keyed by the upper-cased bracketed name of the temp table, so statements of the same
        /// kind on the same table share one TableBatch and one in-memory table.
        /// </summary>
        private TypedHashtable<string, MemoryBatchManager.TableBatch> tableBatches;
        /// <summary>
        /// Bindings cached by the original SQL text; they are not consulted while a binding
        /// prepared by Attach is present.
        /// </summary>
        private TypedHashtable<string, MemoryBatchManager.StatementBinding> bindings;
        /// <summary>
        /// Every queued operation in AddBatch call order; its indexes are the ones ExecuteBatch
        /// returns and that GetBatchAffectedRows and GetBatchError read.
        /// </summary>
        private ItemList<BatchOperation2> operations;
        /// <summary>
        /// Set after a successful ExecuteBatch: a repeated ExecuteBatch then returns an empty
        /// array, and the next AddBatch clears the queue before adding.
        /// </summary>
        private bool executed;
        private VirtualDataAccess dataAccess;
        /// <summary>
        /// Set by Attach and cleared by Clear2. While set, every AddBatch uses it, rows are written
        /// through WriteRows with the criteria columns, and ClearBatch keeps the in-memory tables
        /// instead of removing them.
        /// </summary>
        private MemoryBatchManager.StatementBinding preparedBinding;
        /// <summary>
        /// Null and empty handling bits for insert and update rows, set through SetPageSize and
        /// applied to each value by BuildRowValues.
        /// </summary>
        private int insertFlags;
        private int updateFlags;
        private CultureInfo culture;
        /// <summary>
        /// Rows of the results table from the last batch table run; replaced per table, so after
        /// ExecuteBatch it holds the rows of the last table that had a results table.
        /// </summary>
        private ItemList<DataRow2> results;
        private ILogger logger;
        /// <summary>
        /// Read once here; defaults to true through DbOptions.DisableAutoCommitInBatch.
        /// </summary>
        private readonly bool disableAutoCommit;
        /// <summary>
        /// Sent as the comment text of each statement that runs, and incremented after every
        /// ExecuteBatch call that gets past the executed check, including failed ones.
        /// </summary>
        private int batchNumber = 1;
        private bool keepResults = true;
        private bool useTransactions = true;

        public MemoryBatchManager(ProviderConnection2 connection)
        {
            this.connection = connection;
            this.tableBatches = new TypedHashtable<string, MemoryBatchManager.TableBatch>();
            this.bindings = new TypedHashtable<string, MemoryBatchManager.StatementBinding>();
            this.operations = new ItemList<BatchOperation2>();
            this.executed = false;
            this.dataAccess = this.connection.GetBatchScheduler().k();
            this.insertFlags = 0;
            this.updateFlags = 0;
            this.culture = this.connection.Options.Y();
            this.disableAutoCommit = this.connection.GetBoolOption("DisableAutoCommitInBatch", this.connection.GetBoolOptionFor(DbOptions.DisableAutoCommitInBatch, true));
            // The logger is kept only at verbosity 4 or more; its being non-null is what switches
            // on the detailed meta-log messages in Attach and AddBatch.
            if (this.connection.GetVerbosity() >= 4)
                this.logger = this.connection.GetLogger();
        }

        /// <summary>
        /// Prepares one statement for all later AddBatch calls; a second call is ignored until
        /// Clear2 drops the binding. The filter is validated first unless the connection options
        /// skip that check, so an UPDATE or DELETE that does not filter on keys with '=' fails
        /// here. Binding failures are wrapped in an exception naming the original SQL.
        /// </summary>
        public void Attach(SqlParser parser)
        {
            if (this.preparedBinding != null)
                return;
            BatchValidator.EnsureKeyedFilter(parser, this.connection);
            MemoryBatchManager.StatementBinding binding = new MemoryBatchManager.StatementBinding();
            try
            {
                binding.Bind(parser.GetStatement(), this.tableBatches);
            }
            catch (Exception ex)
            {
                throw new Exception(ErrorFactory2.b("The query cannot be executed: {0} is not supported.", new object[] { parser.GetOriginal() }), ex);
            }
            this.preparedBinding = binding;
            if (this.logger != null)
            {
                TextBuilder text = new TextBuilder();
                text.oS("Inserting data into memory table ");
                text.oS(binding.GetTableBatch().tempTable.GetFullName());
                text.oS(".");
                text.oS(" Query:");
                text.oS(parser.GetStatement().ToString());
                text.oS(".");
                this.connection.WriteMetaLog(text.ToString(), 4);
            }
        }

        public void SetStrict(bool strict)
        {
            this.keepResults = true;
        }

        /// <summary>
        /// Dropping the prepared binding first makes ClearBatch take the branch that removes the
        /// in-memory tables and forgets all bindings.
        /// </summary>
        public void Clear2()
        {
            this.preparedBinding = null;
            this.ClearBatch();
        }

        public ItemList<DataRow2> GetErrors()
        {
            return this.results;
        }

        public void AddBatch(SqlParser parser)
        {
            this.AddBatch(parser, (QueryParameterCollection)null);
        }

        /// <summary>
        /// Without a prepared binding, each new SQL text gets its own binding through GetBinding,
        /// and texts on the same table and kind share one in-memory table.
        /// </summary>
        public void AddBatch(SqlParser parser, QueryParameterCollection parameters)
        {
            if (this.executed)
                this.ClearBatch();
            MemoryBatchManager.StatementBinding binding = this.preparedBinding;
            if (binding == null)
            {
                binding = this.GetBinding(parser);
                if (this.logger != null)
                {
                    TextBuilder text = new TextBuilder();
                    text.oS("Inserting data into memory table ");
                    text.oS(binding.GetTableBatch().tempTable.GetFullName());
                    text.oS(".");
                    text.oS(" Query:");
                    text.oS(parser.GetStatement().ToString());
                    text.oS(".");
                    this.connection.WriteMetaLog(text.ToString(), 4);
                }
            }
            MemoryBatchManager.TableBatch batch = binding.GetTableBatch();
            // Created with no parser. The same operation object goes into the table batch and into
            // the global list, so results written per table in ExecuteBatches show up at the
            // global call index.
            BatchOperation2 operation = new BatchOperation2(null);
            batch.AddOperation(operation);
            this.operations.Add(operation);
            // The in-memory table is created on first use and then reused from the TableBatch.
            ColumnMap2 table = batch.GetTableHandle(this.dataAccess);
            ObjectList values;
            // A prepared binding keeps values in binding order and writes them through WriteRows
            // with the criteria column names; otherwise values are placed at the table's column
            // positions, with new columns appended, and added through AppendRows.
            if (this.preparedBinding != null)
            {
                values = this.BuildRowValues(table, binding, parameters, false);
                this.dataAccess.WriteRows(table, binding.GetColumns(), binding.GetCriteriaColumns(), values, 1);
            }
            else
            {
                values = this.BuildRowValues(table, binding, parameters, true);
                this.dataAccess.AppendRows(table, binding.GetColumns(), values, 0);
            }
            if (this.logger != null)
            {
                TextBuilder text = new TextBuilder();
                text.oS("Inserted data. Parameters:");
                for (int i = 0; i < values.GetCount(); i++)
                {
                    if (i != 0)
                        text.oS(",");
                    // NullMarker.j is logged as EXPLICIT_NULL, and a plain null, such as a value
                    // ApplyNullPolicy dropped, as [null].
                    if (values.Fetch(i) == NullMarker.j)
                        text.oS("EXPLICIT_NULL");
                    else if (values.Fetch(i) == null)
                        text.oS("[null]");
                    else
                        text.oS(values.Fetch(i));
                }
                text.oS(".");
                this.connection.WriteMetaLog(text.ToString(), 4);
            }
        }

        /// <summary>
        /// Works in two modes. Without a prepared binding, the in-memory tables are removed and
        /// every binding and table batch is forgotten; with one, tables and bindings are kept and
        /// only their queued operations and source rows are emptied. In both modes the global
        /// operation list, the results and the executed flag are reset.
        /// </summary>
        public void ClearBatch()
        {
            if (this.preparedBinding == null)
            {
                try
                {
                    if (this.tableBatches != null)
                    {
                        ItemEnumerator keys = this.tableBatches.GetKeyReader();
                        while (keys.lA())
                        {
                            string index = (string)keys.lV();
                            MemoryBatchManager.TableBatch batch = this.tableBatches.Get(index);
                            if (batch == null)
                                continue;
                            ColumnMap2 table = this.dataAccess.GetTable(batch.tempTable, false);
                            if (table != null)
                                this.dataAccess.RemoveTable(table);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Errors while removing tables are swallowed, and the maps are cleared even
                    // then, so old bindings are never reused after this branch.
                    this.bindings.Clear();
                    this.tableBatches.Clear();
                }
            }
            else
            {
                try
                {
                    if (this.tableBatches != null)
                    {
                        ItemEnumerator keys = this.tableBatches.GetKeyReader();
                        while (keys.lA())
                        {
                            string index = (string)keys.lV();
                            MemoryBatchManager.TableBatch batch = this.tableBatches.Get(index);
                            if (batch == null)
                                continue;
                            // Operations are cleared here because the table batches outlive this
                            // call in this mode, unlike the other branch, which discards them.
                            batch.GetOperations().Clear();
                            ColumnMap2 table = this.dataAccess.GetTable(batch.tempTable, false);
                            if (table != null)
                                table.ClearSourceTables();
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            this.operations.Clear();
            this.results = (ItemList<DataRow2>)null;
            this.executed = false;
        }

        /// <summary>
        /// Returns one affected-row count per operation in AddBatch order. Example: two inserts
        /// into table A and then one update of table B give an array of length 3, with the update's
        /// count at index 2, although updates run after inserts.
        /// </summary>
        public int[] ExecuteBatch()
        {
            if (this.executed)
                return new int[0];
            bool autocommit = false;
            try
            {
                // Autocommit is switched off only when the option asks for it and it is currently
                // on; a failure while switching is logged at level 2, and the batch then runs
                // without the later commit and restore.
                if (this.disableAutoCommit && this.IsAutoCommitEnabled())
                    autocommit = this.SetAutoCommit(false);
            }
            catch (Exception ex)
            {
                this.connection.WriteMetaLog(ex.Message, 2);
            }
            try
            {
                // Kinds run in this fixed order: insert (1), upsert (4), update (2), delete (3).
                this.ExecuteBatches(1);
                this.ExecuteBatches(4);
                this.ExecuteBatches(2);
                this.ExecuteBatches(3);
                // Committed only when this call turned autocommit off; otherwise nothing is
                // committed here.
                if (autocommit)
                    this.connection.CommitChanges();
                int num1 = 0;
                if (this.operations != null)
                    num1 = this.operations.CM();
                int[] numArray = new int[num1];
                for (int index = 0; index < num1; ++index)
                    numArray[index] = this.operations.hx(index).GetAffectedRows();
                this.executed = true;
                return numArray;
            }
            catch (Exception ex)
            {
                // Any failure, including one from a single table's statement, rolls back and is
                // rethrown as a ProviderException; executed stays false, so calling ExecuteBatch
                // again runs every queued batch again.
                this.connection.RollbackChanges();
                throw new ProviderException("Batch", ProviderException2.GetExceptionMessage(ex), ex);
            }
            finally
            {
                // Runs on success and on failure, but not after the early return for an already
                // executed batch.
                this.batchNumber++;
                if (autocommit)
                    this.SetAutoCommit(true);
            }
        }

        /// <summary>
        /// Indexes outside the operation list give 0; GetBatchError gives null in the same case.
        /// </summary>
        public int GetBatchAffectedRows(int batchIndex)
        {
            return batchIndex <= -1 || batchIndex >= this.operations.CM() ? 0 : this.operations.hx(batchIndex).GetAffectedRows();
        }

        public Exception GetBatchError(int batchIndex)
        {
            return batchIndex <= -1 || batchIndex >= this.operations.CM() ? (Exception)null : this.operations.hx(batchIndex).GetError();
        }

        public int GetBatchCount()
        {
            return this.operations.CM();
        }

        /// <summary>
        /// Stores flags for statement type 1 (insert) or 2 (update); other types are ignored.
        /// </summary>
        public void SetPageSize(int statementType, int flags)
        {
            if (1 == statementType)
            {
                this.insertFlags = flags;
                return;
            }
            if (2 == statementType)
                this.updateFlags = flags;
        }

        public void SetUseTransactions(bool useTransactions)
        {
            this.useTransactions = useTransactions;
        }

        /// <summary>
        /// Runs every TableBatch of one kind that has queued operations, each as its own command,
        /// then maps rows of the results table onto that batch's operations.
        /// </summary>
        private void ExecuteBatches(int statementType)
        {
            int verbosity = this.connection.GetVerbosity();
            ItemList<MemoryBatchManager.TableBatch> batches = this.GetBatches(statementType);
            for (int batchIndex = 0; batchIndex < batches.CM(); batchIndex++)
            {
                MemoryBatchManager.TableBatch batch = batches.hx(batchIndex);
                if (batch.GetOperations().CM() == 0)
                    continue;
                SqlStatementExecutor command = null;
                try
                {
                    try
                    {
                        string sql = batch.BuildSql();
                        command = new CommandBuilder().Cp(this.connection, 1, sql);
                        // Each command carries the current batch number as comment text, is
                        // unbuffered, and is locked according to SetUseTransactions.
                        command.SetCommentText("" + this.batchNumber);
                        command.SetBuffered(false);
                        command.SetLocked(this.useTransactions);
                        command.ExecuteQuery2(QueryParameterCollection.Empty);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged when verbosity is above 0 and rethrown, which stops
                        // the remaining tables and makes ExecuteBatch roll back.
                        if (verbosity > 0)
                            this.connection.WriteMetaLog(ProviderException2.GetExceptionMessage(ex), 0);
                        throw;
                    }
                    ItemList<BatchOperation2> list = batch.GetOperations();
                    int count = list.CM();
                    ColumnMap2 resultsTable = this.dataAccess.GetTable(BulkRowsTable.ResultsTable, false);
                    if (resultsTable == null)
                    {
                        for (int index = 0; index < count; ++index)
                            list.hx(index).SetAffectedRows(0);
                        // With no results table, every operation of this batch reports 0 rows. The
                        // remaining tables of this statement type still run.
                        continue;
                    }
                    ItemList<DataRow2> rows = resultsTable.GetSourceTables();
                    if (this.keepResults)
                        this.results = rows;
                    RowReaderBase reader = new CachedRowReader(resultsTable);
                    // Result columns are looked up by name, so their order in the results table
                    // does not matter.
                    int successColumn = reader.GetOrdinal("Success");
                    int messageColumn = reader.GetOrdinal("ErrorMessage");
                    int codeColumn = reader.GetOrdinal("ErrorStatusCode");
                    int affectedColumn = reader.GetOrdinal("AffectedRows");
                    int position = 0;
                    while (reader.MoveNext())
                    {
                        Exception error = null;
                        int affected = StringUtil2.z(reader.GetStringValue(affectedColumn), 1);
                        bool success = StringUtil2.cS(reader.GetStringValue(successColumn), false);
                        if (!success)
                        {
                            // A failed row builds an error from its status code and message, using
                            // a generic text when StringUtil2.ge holds for the message; a
                            // successful row leaves the error null.
                            string code = StringUtil2.cB(reader.GetStringValue(codeColumn), "BatchException");
                            string message = reader.GetStringValue(messageColumn);
                            if (StringUtil2.ge(message))
                                error = ErrorFactory2.d(code, "An unknown exception occurred.", Array.Empty<object>());
                            else
                                error = ErrorFactory2.d(code, message, Array.Empty<object>());
                        }
                        // Rows claim operations in order starting at position, each row covering
                        // its AffectedRows count, or 1 when that is 0 or less. Example: rows with
                        // counts 2 and 1 over three operations set operations 0 and 1 from the
                        // first row and operation 2 from the second; rows beyond the operation
                        // count are ignored.
                        for (int end = position + (affected > 0 ? affected : 1); position < end && position < count; position++)
                        {
                            BatchOperation2 operation = list.hx(position);
                            // Each covered operation records 1 on success and 0 on failure, not
                            // the row's count, so the summed total below counts successful
                            // operations.
                            operation.SetAffectedRows(success ? 1 : 0);
                            operation.SetError(error);
                        }
                    }
                    // At verbosity 2 or more, a summary per table is logged with the kind, target
                    // table, operation count, summed affected rows and the number of operations
                    // carrying an error.
                    if (verbosity >= 2)
                    {
                        string str1 = "UNKNOWN";
                        switch (statementType)
                        {
                            case 1:
                                str1 = "INSERT";
                                break;
                            case 2:
                                str1 = "UPDATE";
                                break;
                            case 4:
                                str1 = "UPSERT";
                                break;
                            case 3:
                                str1 = "DELETE";
                                break;
                        }
                        int num5 = 0;
                        int num6 = 0;
                        using (ItemEnumerator2<BatchOperation2> enumerator = list.i())
                        {
                            while (enumerator.MoveNext())
                            {
                                BatchOperation2 operation = enumerator.Current;
                                num5 += operation.GetAffectedRows();
                                if (operation.GetError() != null)
                                    ++num6;
                            }
                        }
                        string message = LocalizedMessages2.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] { str1, batch.sourceTable.GetFullName(), (object)count, (object)num5, (object)num6 });
                        this.connection.LogMessage(message, 2, "SQL ", "Bulk  ");
                    }
                }
                finally
                {
                    // This finally also runs for the continue taken when no results table exists,
                    // so the command is closed on every path where it was created.
                    if (command != null)
                        command.CloseStatement();
                }
            }
        }

        /// <summary>
        /// Collects the table batches of one kind; their order follows the key order of
        /// tableBatches.
        /// </summary>
        private ItemList<MemoryBatchManager.TableBatch> GetBatches(int statementType)
        {
            ItemList<MemoryBatchManager.TableBatch> batches = new ItemList<MemoryBatchManager.TableBatch>();
            if (this.tableBatches != null)
            {
                ItemEnumerator keys = this.tableBatches.GetKeyReader();
                while (keys.lA())
                {
                    string index = (string)keys.lV();
                    MemoryBatchManager.TableBatch batch = this.tableBatches.Get(index);
                    if (batch.operationType == statementType)
                        batches.Add(batch);
                }
            }
            return batches;
        }

        /// <summary>
        /// Builds one row of values for a binding. Parameter placeholders are replaced by the value
        /// of the first matching parameter, and literals are taken as collected. Each value then
        /// passes through ApplyNullPolicy with the insert or update flags; other kinds use 0, under
        /// which only a null changes, to NullMarker.j.
        /// </summary>
        private ObjectList BuildRowValues(ColumnMap2 table, MemoryBatchManager.StatementBinding binding, QueryParameterCollection parameters, bool mapColumns)
        {
            SqlCollection<SqlColumn> columns = binding.GetColumns();
            ItemList<object> values = binding.GetValues();
            int flags = 0;
            if (1 == binding.GetTableBatch().operationType)
                flags = this.insertFlags;
            else if (2 == binding.GetTableBatch().operationType)
                flags = this.updateFlags;
            int count = columns.Size();
            int[] positions = new int[count];
            int width;
            // With mapping, each binding column goes to its index in the in-memory table, and
            // unknown columns get positions after the last one. Example: table columns ID and NAME
            // with binding columns NAME and AGE give positions 1 and 2 and a row of width 3.
            // Without mapping, positions follow binding order.
            if (mapColumns)
            {
                width = table.GetColumnCount();
                for (int i = 0; i < count; i++)
                {
                    positions[i] = table.FindIndex(columns.Get(i).GetColumnName());
                    if (positions[i] < 0)
                        positions[i] = width++;
                }
            }
            else
            {
                width = count;
                for (int i = 0; i < count; i++)
                    positions[i] = i;
            }
            ObjectList row = new ObjectList(width);
            row.Resize(width);
            for (int i = 0; i < count; i++)
            {
                object value = values.hx(i);
                if (value is SqlValueExpression)
                {
                    string name = ((SqlValueExpression)value).GetParameterName();
                    QueryParameter match = null;
                    for (int j = 0; parameters != null && j < parameters.Size(); j++)
                    {
                        QueryParameter parameter = parameters.Get(j);
                        if (parameter != null && StringUtil2.e(name, 1, parameter.GetName(), 0))
                        {
                            match = parameter;
                            break;
                        }
                    }
                    // A placeholder without a matching parameter, including when no parameters
                    // were passed, throws.
                    if (match == null)
                        throw new Exception(ErrorFactory2.b("Unable to bind the parameter: {0}.", new object[] { ((SqlValueExpression)value).GetParameterName() }));
                    // Parameters of data type 1 keep their original value; all others are
                    // converted to a string using the connection's time formats and culture.
                    if (match.GetDataType() == 1)
                        value = match.GetOriginalValue();
                    else
                        value = SqlValue.GetValueAsString(match.GetOriginalValue(), (string)null, this.connection.GetTimeFormats(), this.culture);
                }
                row.ReplaceAt(positions[i], BatchValidator.ApplyNullPolicy(value, flags));
            }
            return row;
        }

        /// <summary>
        /// With NormalizeBatchStatement on, UPDATE and DELETE statements are first rewritten by
        /// BatchSqlModifier. Bindings are cached by the parser's original text, so repeated
        /// AddBatch calls with the same SQL reuse one binding.
        /// </summary>
        private MemoryBatchManager.StatementBinding GetBinding(SqlParser parser)
        {
            if (this.connection.GetBoolOption("NormalizeBatchStatement", false))
            {
                SqlStatement statement = parser.GetStatement();
                if (statement is SqlUpdateStatement || statement is SqlDeleteStatement)
                    parser = this.NormalizeStatement(parser);
            }
            string key = parser.GetOriginal();
            if (this.bindings.ContainsKey(key))
                return this.bindings.Get(key);
            MemoryBatchManager.StatementBinding binding = new MemoryBatchManager.StatementBinding();
            binding.Bind(parser.GetStatement(), this.tableBatches);
            this.bindings.Put(key, binding);
            return binding;
        }

        /// <summary>
        /// The modifier gets the column info returned by connection.Prepare and the statement's
        /// table, and changes the parser's statement in place; the same parser is returned.
        /// </summary>
        private SqlParser NormalizeStatement(SqlParser parser)
        {
            SqlStatement statement = parser.GetStatement();
            new BatchSqlModifier(this.connection.Prepare(statement), statement.GetTable()).Modify(parser);
            return parser;
        }

        /// <summary>
        /// False when the connection has no read access.
        /// </summary>
        private bool IsAutoCommitEnabled()
        {
            IDataAccess access = this.connection.GetReadAccess();
            return access != null && access.GetAutoCommit();
        }

        /// <summary>
        /// Returns true only when read access exists and the setting was applied; ExecuteBatch
        /// takes this as the sign that it must commit and restore autocommit.
        /// </summary>
        private bool SetAutoCommit(bool autoCommit)
        {
            IDataAccess access = this.connection.GetReadAccess();
            if (access != null)
            {
                access.SetAutoCommit(autoCommit);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Describes how one statement maps onto its in-memory table: the column list, the value or
        /// parameter for each column, which of those columns come from the filter, and the shared
        /// TableBatch the rows go to.
        /// </summary>
        internal sealed class StatementBinding
        {
            private MemoryBatchManager.TableBatch tableBatch;
            private SqlCollection<SqlColumn> columns;
            private ItemList<object> values;
            private ItemList<string> criteriaColumns;
            private SqlTable sourceTable;
            private SqlTable tempTable;
            private int operationType;
            private string key;

            public MemoryBatchManager.TableBatch GetTableBatch()
            {
                return this.tableBatch;
            }

            public SqlCollection<SqlColumn> GetColumns()
            {
                return this.columns;
            }

            public ItemList<object> GetValues()
            {
                return this.values;
            }

            public ItemList<string> GetCriteriaColumns()
            {
                return this.criteriaColumns;
            }

            /// <summary>
            /// The statement kind sets both the operation type and the suffix of the temp table
            /// name. Example: an UPDATE of table Orders binds to a temp table named Orders@UPDATE
            /// in the same catalog and schema. Parts for which StringUtil2.ge holds are left null.
            /// </summary>
            public void Bind(SqlStatement statement, TypedHashtable<string, MemoryBatchManager.TableBatch> batches)
            {
                string suffix;
                if (statement is SqlInsertStatement)
                {
                    this.operationType = 1;
                    suffix = "@INSERT";
                }
                else if (statement is SqlUpdateStatement)
                {
                    this.operationType = 2;
                    suffix = "@UPDATE";
                }
                else if (statement is SqlDeleteStatement)
                {
                    this.operationType = 3;
                    suffix = "@DELETE";
                }
                else if (statement is SqlUpsertStatement)
                {
                    this.operationType = 4;
                    suffix = "@UPSERT";
                }
                else
                {
                    throw new Exception(ErrorFactory2.b("Unsupported statement type.", Array.Empty<object>()));
                }
                string catalog = null;
                string schema = null;
                string name = null;
                SqlTable table = statement.GetTable();
                if (!StringUtil2.ge(table.GetCatalog()))
                    catalog = table.GetCatalog();
                if (!StringUtil2.ge(table.GetSchema()))
                    schema = table.GetSchema();
                if (!StringUtil2.ge(table.GetName()))
                    name = table.GetName() + suffix;
                this.sourceTable = table;
                this.tempTable = new SqlTable(catalog, schema, name);
                // Values are collected before the key is read; the key depends only on the temp
                // table name.
                this.CollectValues(statement);
                string batchKey = this.GetKey();
                // An existing TableBatch under the same key is reused, so different SQL texts
                // against the same table and kind add rows to one in-memory table and run as one
                // statement.
                if (batches.ContainsKey(batchKey))
                {
                    this.tableBatch = batches.Get(batchKey);
                    return;
                }
                this.tableBatch = new MemoryBatchManager.TableBatch(this.sourceTable, this.tempTable, this.operationType);
                batches.Put(batchKey, this.tableBatch);
            }

            private string GetKey()
            {
                if (this.key == null)
                    this.key = this.GetTableKey(this.tempTable);
                return this.key;
            }

            /// <summary>
            /// Assigned columns come first, then filter columns, with values in the same order;
            /// criteriaColumns lists just the filter column names.
            /// </summary>
            private void CollectValues(SqlStatement statement)
            {
                this.columns = new SqlCollection<SqlColumn>();
                this.values = new ItemList<object>();
                this.criteriaColumns = new ItemList<string>();
                this.AddColumnValues(statement.GetColumns(), this.columns, this.values);
                this.AddCriteriaValues(statement.GetCriteria(), this.columns, this.values, this.criteriaColumns);
            }

            private void AddColumnValues(SqlCollection<SqlColumn> source, SqlCollection<SqlColumn> target, ItemList<object> targetValues)
            {
                for (int count = source.Size(), i = 0; i < count; i++)
                {
                    SqlColumn column = source.Get(i);
                    target.Add(new SqlGeneralColumn(column.GetColumnName()));
                    // Parameter columns keep their expression, which BuildRowValues resolves per
                    // row; literals are evaluated once here, a NULL literal becoming null and
                    // anything else its string form.
                    if (column.IsValueParameter())
                    {
                        targetValues.Add(column.GetValueExpr());
                    }
                    else
                    {
                        SqlValue value = column.EvaluateValue();
                        if (value.GetValueType() == SqlValueType.NULL)
                            targetValues.Add(null);
                        else
                            targetValues.Add(value.GetValueAsString(""));
                    }
                }
            }

            /// <summary>
            /// Only a comparison with a plain column on one side and a parameter or an evaluable
            /// value on the other adds a column; other comparisons are skipped. Conditions are
            /// walked left, then right, whatever their logical operator.
            /// </summary>
            private void AddCriteriaValues(SqlConditionNode node, SqlCollection<SqlColumn> target, ItemList<object> targetValues, ItemList<string> targetCriteria)
            {
                if (node is SqlCriteria)
                {
                    SqlCriteria criteria = (SqlCriteria)node;
                    string columnName = null;
                    SqlValueExpression parameter = null;
                    SqlValue value = null;
                    if (criteria.IsLeftParameter())
                        parameter = (SqlValueExpression)criteria.GetLeft();
                    else if (criteria.GetLeft() is SqlGeneralColumn)
                        columnName = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
                    else if (criteria.GetLeft() is SqlValueExpression)
                        value = ((SqlValueExpression)criteria.GetLeft()).Evaluate();
                    else if (criteria.GetLeft() is SqlFormulaColumn)
                        value = ((SqlFormulaColumn)criteria.GetLeft()).Evaluate();
                    // The right side is checked after the left, so when both sides set the same
                    // variable the right one wins; a parameter is used in preference to a value
                    // when both are found.
                    if (criteria.IsRightParameter())
                        parameter = (SqlValueExpression)criteria.GetRight();
                    else if (criteria.GetRight() is SqlGeneralColumn)
                        columnName = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
                    else if (criteria.GetRight() is SqlValueExpression)
                        value = ((SqlValueExpression)criteria.GetRight()).Evaluate();
                    else if (criteria.GetRight() is SqlFormulaColumn)
                        value = ((SqlFormulaColumn)criteria.GetRight()).Evaluate();
                    if (!StringUtil2.ge(columnName) && (parameter != null || value != null))
                    {
                        target.Add(new SqlGeneralColumn(columnName));
                        targetCriteria.Add(columnName);
                        if (parameter != null)
                        {
                            targetValues.Add(parameter);
                            return;
                        }
                        if (value.GetValueType() == SqlValueType.NULL)
                        {
                            targetValues.Add(null);
                            return;
                        }
                        targetValues.Add(value.GetValueAsString((string)null));
                    }
                }
                else if (node is SqlCondition)
                {
                    SqlCondition condition = (SqlCondition)node;
                    if (condition.GetLeft() is SqlConditionNode)
                        this.AddCriteriaValues((SqlConditionNode)condition.GetLeft(), target, targetValues, targetCriteria);
                    if (condition.GetRight() is SqlConditionNode)
                        this.AddCriteriaValues((SqlConditionNode)condition.GetRight(), target, targetValues, targetCriteria);
                }
            }

            /// <summary>
            /// Upper-casing makes table names that differ only in case share one key.
            /// </summary>
            private string GetTableKey(SqlTable table)
            {
                return table.GetFullName('[', ']').ToUpper();
            }
        }

        /// <summary>
        /// Groups the operations queued for one temp table: the target table, the temp table, the
        /// kind, the cached in-memory table handle, and the operations in the order they were
        /// added.
        /// </summary>
        internal sealed class TableBatch
        {
            public readonly SqlTable sourceTable;
            public readonly SqlTable tempTable;
            public readonly int operationType;
            private ColumnMap2 columnMap;
            private ItemList<BatchOperation2> operations = new ItemList<BatchOperation2>();

            public TableBatch(SqlTable sourceTable, SqlTable tempTable, int operationType)
            {
                this.sourceTable = sourceTable;
                this.tempTable = tempTable;
                this.operationType = operationType;
            }

            /// <summary>
            /// Created on the first call by passing true to GetTable, and reused afterwards.
            /// </summary>
            public ColumnMap2 GetTableHandle(VirtualDataAccess dataAccess)
            {
                if (this.columnMap == null)
                    this.columnMap = dataAccess.GetTable(this.tempTable, true);
                return this.columnMap;
            }

            public void AddOperation(BatchOperation2 operation)
            {
                this.operations.Add(operation);
            }

            public string BuildSql()
            {
                TextBuilder columnList = new TextBuilder();
                // Requires GetTableHandle to have been called first, which AddBatch always does;
                // batches without operations are not run. The column list comes from the temp
                // table, so it also includes filter columns.
                ColumnInfo[] columns = this.columnMap.ToColumnInfos();
                for (int i = 0; i < columns.Length; i++)
                {
                    if (columnList.P() > 0)
                        columnList.oS(", ");
                    columnList.oS("[").oS(QuoteHelper.uV(columns[i].GetColumnName())).oS("]");
                }
                // The statement writes to the source table and reads from the temp table name with
                // #Temp appended. Example: for the INSERT batch of Orders, when only the table
                // name is set, the text has the shape INSERT INTO [Orders] (cols) SELECT cols FROM
                // [Orders@INSERT#Temp], with each name passed through QuoteHelper.uV.
                string target = this.QuoteName(this.sourceTable, '[', ']');
                SqlTable stagingTable = new SqlTable(this.tempTable.GetCatalog(), this.tempTable.GetSchema(), this.tempTable.GetName() + "#Temp");
                string source = this.QuoteName(stagingTable, '[', ']');
                if (this.operationType == 1)
                {
                    TextBuilder sql = new TextBuilder();
                    sql.oS("INSERT INTO ").oS(target).oS(" (").oS(columnList.ToString()).oS(") ");
                    sql.oS("SELECT ").oS(columnList.ToString()).oS(" FROM ").oS(source);
                    return sql.ToString();
                }
                if (this.operationType == 2)
                {
                    TextBuilder sql = new TextBuilder();
                    sql.oS("UPDATE ").oS(target).oS(" (").oS(columnList.ToString()).oS(") ");
                    sql.oS("SELECT ").oS(columnList.ToString()).oS(" FROM ").oS(source);
                    return sql.ToString();
                }
                // DELETE uses the column list only inside the EXISTS subquery; UPDATE and UPSERT
                // take the same column-list shape as INSERT.
                if (this.operationType == 3)
                {
                    TextBuilder sql = new TextBuilder();
                    sql.oS("DELETE FROM ").oS(target).oS(" ");
                    sql.oS("WHERE EXISTS SELECT ").oS(columnList.ToString()).oS(" FROM ").oS(source);
                    return sql.ToString();
                }
                if (this.operationType == 4)
                {
                    TextBuilder sql = new TextBuilder();
                    sql.oS("UPSERT INTO ").oS(target).oS(" (").oS(columnList.ToString()).oS(") ");
                    sql.oS("SELECT ").oS(columnList.ToString()).oS(" FROM ").oS(source);
                    return sql.ToString();
                }
                // Any other operation type throws, naming the target table.
                throw new Exception(ErrorFactory2.b("Invalid query [{0}].", new object[] { target }));
            }

            public ItemList<BatchOperation2> GetOperations()
            {
                return this.operations;
            }

            /// <summary>
            /// Joins catalog, schema and name with dots, skipping parts for which StringUtil2.ge
            /// holds, and wraps each kept part, after QuoteHelper.uV, in the open and close
            /// characters.
            /// </summary>
            private string QuoteName(SqlTable table, char open, char close)
            {
                TextBuilder text = new TextBuilder();
                string catalog = table.GetCatalog();
                if (!StringUtil2.ge(catalog))
                    text.oS(open).oS(QuoteHelper.uV(catalog)).oS(close);
                string schema = table.GetSchema();
                if (!StringUtil2.ge(schema))
                {
                    if (text.P() != 0)
                        text.oS('.');
                    text.oS(open).oS(QuoteHelper.uV(schema)).oS(close);
                }
                string name = table.GetName();
                if (!StringUtil2.ge(name))
                {
                    if (text.P() != 0)
                        text.oS('.');
                    text.oS(open).oS(QuoteHelper.uV(name)).oS(close);
                }
                return text.ToString();
            }
        }
    }
}
