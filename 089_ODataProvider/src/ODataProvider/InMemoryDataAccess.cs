/*
 * Serves temporary tables from memory and passes everything else to an optional next data-access
 * layer. Transactions and most metadata calls are forwarded to nextAccess, with neutral defaults
 * when there is none; column metadata and query execution are answered here. ExecuteQuery
 * dispatches SELECT, INSERT, CREATE TABLE, DROP and DELETE to private helpers, which find, create
 * or change TempTableStore entries in the nested InMemoryTableStore. SELECT filters rows with
 * MatchesCriteria and returns them in a ListResultSet wrapped by ResultSetAdapter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using EvdeFen.Sql;
namespace ODataProvider
{
    internal partial class InMemoryDataAccess : EvdeFen.Sql.IDataAccess, ITableResolver
    {
        public InMemoryDataAccess(EvdeFen.Sql.IDataConnection dataConnection, EvdeFen.Sql.IDataAccess next)
        {
            connection = (ODataConnection2)dataConnection;
            nextAccess = next;
            tableStore = new InMemoryDataAccess.InMemoryTableStore();
        }
        public bool GetAutoCommit()
        {
            // With no next layer there are no transactions, so auto-commit is reported as on and
            // the transaction calls below do nothing.
            return nextAccess == null || nextAccess.GetAutoCommit();
        }
        public void SetAutoCommit(bool autoCommit)
        {
            if (nextAccess != null)
            {
                nextAccess.SetAutoCommit(autoCommit);
            }
        }
        public void BeginTransaction()
        {
            if (nextAccess != null)
            {
                nextAccess.BeginTransaction();
            }
        }
        public void CommitTransaction()
        {
            if (nextAccess != null)
            {
                nextAccess.CommitTransaction();
            }
        }
        public void RollbackTransaction()
        {
            if (nextAccess != null)
            {
                nextAccess.RollbackTransaction();
            }
        }
        public int GetIsolationLevel()
        {
            if (nextAccess != null)
            {
                return nextAccess.GetIsolationLevel();
            }
            return 0;
        }
        public void SetIsolationLevel(int level)
        {
            if (nextAccess != null)
            {
                nextAccess.SetIsolationLevel(level);
            }
        }
        public void Reset()
        {
        }
        public EvdeFen.Sql.CatalogInfo[] GetCatalogs()
        {
            if (nextAccess != null)
            {
                return nextAccess.GetCatalogs();
            }
            return new EvdeFen.Sql.CatalogInfo[0];
        }
        public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetSchemas(catalog);
            }
            return new EvdeFen.Sql.SchemaInfo[0];
        }
        public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] types)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetTables(catalog, schema, table, types);
            }
            return new EvdeFen.Sql.TableInfo[0];
        }
        public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
        {
            // Column metadata comes only from the in-memory store, never from nextAccess. An
            // unknown table gives an empty array, not null, and is not created.
            TempTableStore store = this.FindTable(EvdeFen.Sql.SqlTable.CreateBuilder(catalog, schema, table).Build(), false);
            if (store == null)
            {
                return new EvdeFen.Sql.ColumnInfo[0];
            }
            return store.N();
        }
        /// <summary>
        /// Unlike the other metadata calls, the key lookups return null, not an empty array, when
        /// there is no next layer.
        /// </summary>
        public EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetPrimaryKeys(catalog, schema, table);
            }
            return null;
        }
        public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetForeignKeys(catalog, schema, table, keyType);
            }
            return null;
        }
        public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetIndexes(catalog, schema, table);
            }
            return new EvdeFen.Sql.IndexInfo[0];
        }
        public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetProcedures(catalog, schema, procedure);
            }
            return new EvdeFen.Sql.SpInfo[0];
        }
        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetProcedureParameters(catalog, schema, procedure);
            }
            return new EvdeFen.Sql.SpParameterInfo[0];
        }
        public EvdeFen.Sql.SpInfo[] GetFunctions(string catalog, string schema, string function)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetFunctions(catalog, schema, function);
            }
            return new EvdeFen.Sql.SpInfo[0];
        }
        public EvdeFen.Sql.SpParameterInfo[] GetFunctionParameters(string catalog, string schema, string function)
        {
            if (nextAccess != null)
            {
                return nextAccess.GetFunctionParameters(catalog, schema, function);
            }
            return new EvdeFen.Sql.SpParameterInfo[0];
        }
        public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery query)
        {
            // The next layer gets the first chance. A TempTableLoader is used when there is no
            // next layer or it returns null.
            EvdeFen.Sql.IDataStatement result = null;
            if (nextAccess != null)
            {
                result = nextAccess.CreateStatement(query);
            }
            if (result == null)
            {
                result = new TempTableLoader(connection, query);
            }
            return result;
        }
        public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement statement)
        {
            if (nextAccess != null)
            {
                return nextAccess.PrepareQuery(statement);
            }
            return null;
        }
        /// <summary>
        /// Handles one statement kind per call, in the order tested. SELECT returns its rows and
        /// INSERT reports 1 affected row. CREATE, DROP and DELETE report 0, and any other kind does
        /// nothing and also reports 0.
        /// </summary>
        public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int limit)
        {
            EvdeFen.Sql.SqlParser sqlParser = statement.GetQuery().GetQuery();
            int affected = 0;
            if (sqlParser.GetSelect() != null)
            {
                return this.ExecuteSelect(sqlParser, parameters);
            }
            if (sqlParser.GetInsert() != null)
            {
                affected = this.ExecuteInsert(sqlParser.GetInsert(), parameters);
            }
            else if (sqlParser.GetCreateTable() != null)
            {
                this.CreateTable(sqlParser.GetCreateTable());
            }
            else if (sqlParser.GetDrop() != null)
            {
                this.DropTable(sqlParser.GetDrop());
            }
            else if (sqlParser.GetDelete() != null)
            {
                // DELETE reads only the target table, not its WHERE clause, and hands it to
                // ClearTableRows.
                this.ClearTableRows(sqlParser.GetDelete());
            }
            return this.CreateCountResult(affected);
        }
        public void TestConnection()
        {
        }
        public void Connect()
        {
        }
        public void Disconnect()
        {
        }
        public EvdeFen.Sql.IDataAccess GetNext()
        {
            return nextAccess;
        }
        public void CancelQuery(EvdeFen.Sql.IDataStatement statement)
        {
        }
        public void ClearStore()
        {
            tableStore.ClearTables();
        }
        /// <summary>
        /// An unknown table gives an empty array and is not created.
        /// </summary>
        public DataRow2[] GetTableRows(EvdeFen.Sql.SqlTable table)
        {
            TempTableStore store = this.FindTable(table, false);
            if (store != null)
            {
                return store.m().H();
            }
            return new DataRow2[0];
        }
        public int InsertRows(TempTableStore store, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, ObjectList values, int rowIndex)
        {
            return this.WriteRows(store, columns, null, values, rowIndex);
        }
        /// <summary>
        /// Builds one row and always reports 1. The store's argument list is created on first use
        /// from the columns and the optional names. On later calls with rowIndex 0, the columns are
        /// registered with the store again before writing. InsertRows passes null names.
        /// </summary>
        public int WriteRows(TempTableStore store, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, ItemList2<string> names, ObjectList values, int rowIndex)
        {
            ArgumentList arguments = store.W();
            if (arguments == null)
            {
                arguments = this.InitializeColumns(store, columns, names);
            }
            else if (rowIndex == 0)
            {
                for (int count = columns.Size(), j = 0; j < count; j++)
                {
                    EvdeFen.Sql.SqlColumn column = columns.Get(j);
                    store.v(column);
                }
            }
            DataRow2 value = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, arguments, values, null)), true);
            store.f(value);
            return 1;
        }
        public TempTableStore ResolveTable(EvdeFen.Sql.SqlTable table)
        {
            return this.FindTable(table, false);
        }
        public TempTableStore GetOrCreateTable(EvdeFen.Sql.SqlTable table, bool create)
        {
            return this.FindTable(table, create);
        }
        public bool RemoveTable(TempTableStore store)
        {
            return tableStore.RemoveTableInstance(store);
        }
        public void DropTable(EvdeFen.Sql.SqlDropStatement statement)
        {
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            // Dropping a table that does not exist is silently ignored.
            lock (syncRoot)
            {
                if (tableStore.ContainsTable(table))
                {
                    tableStore.RemoveTableByTable(table);
                }
            }
        }
        public void ClearTableRows(EvdeFen.Sql.SqlDeleteStatement statement)
        {
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            lock (syncRoot)
            {
                if (tableStore.ContainsTable(table))
                {
                    TempTableStore store = tableStore.GetTable(table);
                    if (store != null)
                    {
                        store.o();
                    }
                }
            }
        }
        public void CreateTable(EvdeFen.Sql.SqlCreateTableStatement statement)
        {
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions = statement.GetColumnDefinitions();
            // An existing table is an error unless the statement says IF NOT EXISTS.
            if (tableStore.ContainsTable(table) && !statement.GetCreateIfNotExists())
            {
                throw ErrorFactory.N("ExecuteException", "The table [{0}] already exists.", new object[]
                {
                    table.GetName()
                });
            }
            ItemList2<EvdeFen.Sql.ColumnInfo> list = new ItemList2<EvdeFen.Sql.ColumnInfo>();
            int ordinal = 0;
            // Ordinals start at 0 and follow the definition order. Nullability is passed as the
            // string "true" or "false".
            foreach (EvdeFen.Sql.SqlColumnDefinition current in columnDefinitions)
            {
                EvdeFen.Sql.ColumnInfo item = EdmTypeMapper.V(null, null, table.GetName(), current.ColumnName, current.ColumnSize, ordinal++, current.GetDataTypeAsMIRORELType(), current.IsKey, false, (!current.IsNullable) ? "false" : "true", "", "", current.Scale, false, "false", false);
                list.Add(item);
            }
            this.AddTable(new TempTableStore(table, list));
        }
        private void AddTable(TempTableStore store)
        {
            lock (syncRoot)
            {
                tableStore.AddTable(store);
            }
        }
        private EvdeFen.Sql.IResultSet ExecuteSelect(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            EvdeFen.Sql.SqlQueryStatement select = parser.GetSelect();
            string tableName = select.GetTableName();
            ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
            EvdeFen.Sql.ColumnInfo[] columns = null;
            // Rows and columns are read under the lock. Filtering afterwards builds a new list, so
            // the list taken here is only read.
            lock (syncRoot)
            {
                TempTableStore store = this.FindTable(select.GetTable(), false);
                if (store != null)
                {
                    rows = store.m();
                    columns = store.N();
                }
            }
            // A missing table yields no rows and no columns rather than an error.
            if (columns == null)
            {
                columns = new EvdeFen.Sql.ColumnInfo[0];
            }
            rows = this.FilterRows(rows, select.GetCriteria(), parameters);
            KeyValueMap<string, ColumnSet> columnSets = new KeyValueMap<string, ColumnSet>();
            // The column set is keyed by the lowercased table name, so the parser from
            // AsteriskExpander.W and the result set look columns up under the same key.
            columnSets.N(tableName.ToLower(), new ColumnSet(columns));
            EvdeFen.Sql.SqlParser expanded = AsteriskExpander.W(parser, columnSets, null);
            ListResultSet resultSet = new ListResultSet(connection, expanded.GetSelect(), rows);
            // ProviderBase2.SyncRoot is the value ExecuteInsert stores for a SQL NULL, and it is
            // handed to SetSuppressedValue here.
            resultSet.SetSuppressedValue(ProviderBase2.SyncRoot);
            resultSet.Initialize(columnSets);
            return new ResultSetAdapter(resultSet);
        }
        private int ExecuteInsert(EvdeFen.Sql.SqlInsertStatement statement, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            // Inserting into an unknown table creates it with no column definitions. The
            // statement's columns are then registered on the store.
            TempTableStore store = this.FindTable(statement.GetTable(), true);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
            int columnCount = columns.Size();
            for (int i = 0; i < columnCount; i++)
            {
                store.v(columns.Get(i));
            }
            int parameterIndex = 0;
            ObjectList values = new ObjectList(store.H());
            values.S(store.H());
            // Parameter markers consume parameters in order, regardless of column position.
            // Example: INSERT INTO t (a, b, c) VALUES (?, 5, ?) with parameters 'x' and 'y' stores
            // a = "x", b = "5", c = "y". With only 'x', it throws when binding c.
            for (int j = 0; j < columnCount; j++)
            {
                EvdeFen.Sql.SqlColumn column = columns.Get(j);
                int position = store.R(column.GetColumnName());
                int parameterCount = (parameters == null) ? 0 : parameters.Size();
                string text;
                if (((EvdeFen.Sql.SqlValueExpression)column.GetValueExpr()).IsParameter())
                {
                    if (parameterIndex >= parameterCount)
                    {
                        throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", new object[]
                        {
                            ((EvdeFen.Sql.SqlValueExpression)column.GetValueExpr()).GetParameterName()
                        }));
                    }
                    EvdeFen.Sql.QueryParameter queryParameter = parameters.Get(parameterIndex++);
                    if (queryParameter == null)
                    {
                        throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", new object[]
                        {
                            ((EvdeFen.Sql.SqlValueExpression)column.GetValueExpr()).GetParameterName()
                        }));
                    }
                    text = EvdeFen.Sql.SqlValue.GetValueAsString(queryParameter.GetOriginalValue(), null, this.connection.GetDateTimeFormats(), CultureInfo.CurrentCulture);
                }
                else
                {
                    EvdeFen.Sql.SqlValue sqlValue = column.EvaluateValue();
                    if (EvdeFen.Sql.SqlValueType.NULL == sqlValue.GetValueType())
                    {
                        text = null;
                    }
                    else
                    {
                        text = sqlValue.GetValueAsString(null);
                    }
                }
                // Any null text, from a NULL literal or a parameter formatted as null, is stored
                // as the ProviderBase2.SyncRoot placeholder.
                values.K(position, (text == null) ? ProviderBase2.SyncRoot : text);
            }
            this.InsertRows(store, statement.GetColumns(), values, 0);
            return 1;
        }
        /// <summary>
        /// Looks the table up by full name, then by bare name (see InMemoryTableStore). Only with
        /// create set does a miss add an empty store, which is then returned.
        /// </summary>
        private TempTableStore FindTable(EvdeFen.Sql.SqlTable table, bool create)
        {
            TempTableStore store;
            if (tableStore.ContainsTable(table))
            {
                store = tableStore.GetTable(table);
            }
            else
            {
                if (!create)
                {
                    return null;
                }
                store = new TempTableStore(table, null);
                tableStore.AddTable(store);
            }
            return store;
        }
        private EvdeFen.Sql.IResultSet CreateCountResult(int count)
        {
            return new ResultFactory(connection, null).H(count).W();
        }
        /// <summary>
        /// Returns a new list of matching rows in their original order. A null criteria tree
        /// matches every row, because MatchesCriteria returns true for it.
        /// </summary>
        private ItemList2<DataRow2> FilterRows(ItemList2<DataRow2> rows, EvdeFen.Sql.SqlConditionNode criteria, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            ItemList2<DataRow2> matched = new ItemList2<DataRow2>();
            using (ItemEnumerator<DataRow2> enumerator = rows.A())
            {
                while (enumerator.MoveNext())
                {
                    DataRow2 current = enumerator.Current;
                    if (this.MatchesCriteria(current, criteria, parameters))
                    {
                        matched.Add(current);
                    }
                }
            }
            return matched;
        }
        /// <summary>
        /// AND and OR short-circuit. Other logical operators, and expression types that are not
        /// conditions or criteria, count as a match.
        /// </summary>
        private bool MatchesCriteria(DataRow2 row, EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            if (expression is EvdeFen.Sql.SqlCondition)
            {
                if (((EvdeFen.Sql.SqlCondition)expression).GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And)
                {
                    return this.MatchesCriteria(row, ((EvdeFen.Sql.SqlCondition)expression).GetLeft(), parameters) && this.MatchesCriteria(row, ((EvdeFen.Sql.SqlCondition)expression).GetRight(), parameters);
                }
                if (((EvdeFen.Sql.SqlCondition)expression).GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or)
                {
                    return this.MatchesCriteria(row, ((EvdeFen.Sql.SqlCondition)expression).GetLeft(), parameters) || this.MatchesCriteria(row, ((EvdeFen.Sql.SqlCondition)expression).GetRight(), parameters);
                }
            }
            else if (expression is EvdeFen.Sql.SqlCriteria)
            {
                EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria)expression;
                if (sqlCriteria.GetLeft() is EvdeFen.Sql.SqlFormulaColumn || sqlCriteria.GetRight() is EvdeFen.Sql.SqlFormulaColumn)
                {
                    throw ErrorFactory.N("", "This query expression is not supported.", new object[0]);
                }
                // The expected value is a parameter found by the resolved right name; otherwise it
                // is the evaluated right side. Any exception while getting it leaves it null.
                string expected;
                try
                {
                    EvdeFen.Sql.QueryParameter queryParameter = HashUtil.N(parameters, sqlCriteria.GetResolvedRightName());
                    if (queryParameter != null)
                    {
                        expected = EvdeFen.Sql.SqlValue.GetValueAsString(queryParameter.GetOriginalValue(), null, this.connection.GetDateTimeFormats(), CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        expected = ((sqlCriteria.GetRight() == null) ? null : sqlCriteria.GetRight().Evaluate().GetValueAsString(null));
                    }
                }
                catch (System.Exception)
                {
                    expected = null;
                }
                string columnName = StringUtil.Nr(sqlCriteria.GetResolvedLeftName(), true);
                string actual = null;
                // A ConnectorException while reading the row's column leaves the actual value
                // null.
                try
                {
                    actual = row.Dq(columnName);
                }
                catch (ConnectorException)
                {
                }
                // The comparison operator is not read. A non-null expected value is decided by
                // StringUtil2.f against the row value, and a null one matches only rows whose
                // value is also null.
                if (expected != null)
                {
                    return StringUtil2.f(expected, actual);
                }
                return actual == null;
            }
            return true;
        }
        /// <summary>
        /// Registers the statement's columns and the optional names on the store, then returns the
        /// argument list that WriteRows builds rows from.
        /// </summary>
        private ArgumentList InitializeColumns(TempTableStore store, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, ItemList2<string> names)
        {
            foreach (EvdeFen.Sql.SqlColumn column in columns)
            {
                store.v(column);
            }
            store.P(names);
            return store.W();
        }
        /// <summary>
        /// Guards tableStore in DropTable, ClearTableRows, AddTable and ExecuteSelect.
        /// </summary>
        private static object syncRoot = new object();
        private ODataConnection2 connection;
        private EvdeFen.Sql.IDataAccess nextAccess;
        private InMemoryDataAccess.InMemoryTableStore tableStore;
        /// <summary>
        /// Holds temp tables in insertion order; AddTable does not check for duplicates. Each
        /// lookup first seeks a table whose catalog, schema and name all match under StringUtil.TL,
        /// then falls back to the first table whose name matches. Example: with stores a.b.T then
        /// c.d.T, a lookup of c.d.T returns the second, while a lookup of x.y.T returns the first.
        /// </summary>
        internal sealed class InMemoryTableStore
        {
            public bool ContainsTable(EvdeFen.Sql.SqlTable table)
            {
                if (table == null)
                {
                    return false;
                }
                using (ItemEnumerator<TempTableStore> enumerator = this.tables.A())
                {
                    while (enumerator.MoveNext())
                    {
                        TempTableStore current = enumerator.Current;
                        if (this.TablesMatch(current.l(), table))
                        {
                            return true;
                        }
                    }
                }
                using (ItemEnumerator<TempTableStore> enumerator = this.tables.A())
                {
                    while (enumerator.MoveNext())
                    {
                        if (StringUtil.TL(enumerator.Current.l().GetName(), table.GetName()))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            public TempTableStore GetTable(EvdeFen.Sql.SqlTable table)
            {
                if (table == null)
                {
                    return null;
                }
                using (ItemEnumerator<TempTableStore> enumerator = this.tables.A())
                {
                    while (enumerator.MoveNext())
                    {
                        TempTableStore current = enumerator.Current;
                        if (this.TablesMatch(current.l(), table))
                        {
                            return current;
                        }
                    }
                }
                using (ItemEnumerator<TempTableStore> enumerator = this.tables.A())
                {
                    while (enumerator.MoveNext())
                    {
                        TempTableStore current = enumerator.Current;
                        if (StringUtil.TL(current.l().GetName(), table.GetName()))
                        {
                            return current;
                        }
                    }
                }
                return null;
            }
            public void AddTable(TempTableStore store)
            {
                this.tables.Add(store);
            }
            public bool RemoveTableInstance(TempTableStore store)
            {
                return this.tables.Remove(store);
            }
            /// <summary>
            /// Removes at most one table, chosen by the same two passes as GetTable. A null table
            /// or no match changes nothing.
            /// </summary>
            public void RemoveTableByTable(EvdeFen.Sql.SqlTable table)
            {
                if (table == null)
                {
                    return;
                }
                int index = -1;
                for (int i = 0; i < this.tables.Ux(); i++)
                {
                    if (this.TablesMatch(this.tables.VI(i).l(), table))
                    {
                        index = i;
                        break;
                    }
                }
                if (index == -1)
                {
                    for (int j = 0; j < this.tables.Ux(); j++)
                    {
                        if (StringUtil.TL(this.tables.VI(j).l().GetName(), table.GetName()))
                        {
                            index = j;
                            break;
                        }
                    }
                }
                if (index == -1)
                {
                    return;
                }
                this.tables.RemoveAt(index);
            }
            public void ClearTables()
            {
                this.tables.Clear();
            }
            private bool TablesMatch(EvdeFen.Sql.SqlTable first, EvdeFen.Sql.SqlTable second)
            {
                return StringUtil.TL(first.GetCatalog(), second.GetCatalog()) && StringUtil.TL(first.GetSchema(), second.GetSchema()) && StringUtil.TL(first.GetName(), second.GetName());
            }
            /// <summary>
            /// Insertion order decides which table a name-only lookup returns.
            /// </summary>
            private ItemList2<TempTableStore> tables = new ItemList2<TempTableStore>();
        }
    }
}
