/*
 * Runs one kind of parsed SQL statement per handler class by overriding the hooks of the
 * QueryExecutor family. BeforePrepare is the permission gate, RefreshTable resolves or rewrites
 * the target table and parser, and ExecuteResult produces the result set. State that a later hook
 * needs is held in fields: RefreshTable sets useServerFunction and hasMissingColumns,
 * BeforePrepare sets generateSchemaFiles, and InsertStatementHandler's RefreshTable builds
 * columnMap and converters. The hook that sets a field must therefore run before ExecuteResult.
 * The DDL handlers send the statement to the data access layer and can then reset the schema
 * cache, logging a failed reset instead of throwing it.
 */
using System;
using System.Globalization;
using System.Data;
namespace DataAccess
{
    /// <summary>
    /// Handles DELETE statements on top of UpdateCommand2. It adds a permission gate, a delete-all
    /// shortcut, delete-by-subquery detection, a copy statement that deletes through a "#Temp"
    /// companion table, and key columns that are looked up once and cached.
    /// </summary>
    sealed class DeleteStatementHandler : UpdateCommand2
    {
        public DeleteStatementHandler()
        {
            // Selects the delete-specific optimization option when the handler is constructed, so
            // it is in place before any hook runs.
            OptimizationOption = EvdeFen.Sql.DbOptions.DeleteOptimizationBehavior;
        }
        /// <summary>
        /// Null until GetKeyColumns first runs; after that every call on this instance returns the
        /// same collection.
        /// </summary>
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns;
        protected internal override void BeforePrepare()
        {
            // Base checks run first, so this gate only adds a restriction on top of them.
            base.BeforePrepare();
            // Throws only when ivg is true, Connection.Sd(OperationNames.ExecuteFlag) is false and
            // the parser holds a DELETE. When any of the three fails, preparation continues.
            if (ivg && !((QueryExecutor)(this)).Connection.Sd(OperationNames.ExecuteFlag) && ((QueryExecutor)(this)).Parser.GetDelete() != null)
                throw ErrorFactory.Y("DeleteStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "DELETE" });
        }
        protected internal override int GetInsertMode(EvdeFen.Sql.IDataMetadata metadata, EvdeFen.Sql.SqlStatement statement)
        {
            // A DELETE with no criteria returns mode 0 when the SupportDeleteAll option is on; a
            // missing option counts as off. Example: "DELETE FROM t" returns 0 on such a
            // connection, while "DELETE FROM t WHERE id = 1" always defers to the base mode.
            if (((QueryExecutor)(this)).Parser.GetStatement().GetCriteria() == null && ((QueryExecutor)(this)).Connection.yN(EvdeFen.Sql.DbOptions.SupportDeleteAll, false))
                return 0;
            return base.GetInsertMode(metadata, statement);
        }
        protected internal override bool HasInsertSelect()
        {
            // The && chain stops at the first null, so this returns true only when a parser
            // exists, it holds a DELETE, and that DELETE carries a nested SELECT.
            return ((QueryExecutor)(this)).Parser != null && ((QueryExecutor)(this)).Parser.GetDelete() != null && ((QueryExecutor)(this)).Parser.GetDelete().GetSelect() != null;
        }
        protected internal override EvdeFen.Sql.SqlTable GetInsertSourceTable()
        {
            // Uses the same null chain as HasInsertSelect and returns the nested SELECT's table,
            // or null whenever HasInsertSelect would be false.
            if (((QueryExecutor)(this)).Parser != null && ((QueryExecutor)(this)).Parser.GetDelete() != null && ((QueryExecutor)(this)).Parser.GetDelete().GetSelect() != null)
                return ((QueryExecutor)(this)).Parser.GetDelete().GetSelect().GetTable();
            return null;
        }
        protected internal override string BuildCopyStatement(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.ColumnInfo[] columnInfos)
        {
            // Builds the select list from the column infos and prefers a non-empty alias over the
            // column name. Example: alias "Cust" on column "CustomerId" gives Cust, and an empty
            // alias gives CustomerId.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            foreach (EvdeFen.Sql.ColumnInfo info in columnInfos)
                selectColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(!StringUtil.IsNullOrEmpty(info.GetColumnAlias()) ? info.GetColumnAlias() : info.GetColumnName()));

            var select = new EvdeFen.Sql.SqlSelectStatement(null);
            // The source is the target table's name with "#Temp" appended, in the same catalog and
            // schema. Example: Sales.Orders reads from Sales.Orders#Temp.
            select.SetTable(new EvdeFen.Sql.SqlTable(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName() + "#Temp"));
            select.SetColumns(selectColumns);
            // Wraps that SELECT in a DELETE on this.Table and renders the pair as text through
            // SqlBuilder.
            var delete = new EvdeFen.Sql.SqlDeleteStatement(null);
            delete.SetTable(this.Table);
            delete.SetSelect(select);
            var builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(delete);
            return builder.Build();
        }
        protected internal override string BuildUpdateColumnsSql(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
        {
            // Returns plain "DELETE FROM <table>" with no WHERE clause. The table text comes from
            // SqlBuilder.BuildTable, not from the raw name.
            string tableSql = EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildTable(this.Table);
            TextBuffer buffer = new TextBuffer();
            buffer.Append("DELETE FROM ").Append(tableSql);
            return buffer.ToString();
        }
        protected internal override bool IsBatchMode()
        {
            // Either condition enables batching: the BatchOperationMode option passes
            // StringUtil.Iq against "General", or the text from Connection.Sc for the statement
            // passes StringUtil.Im against "BULK_DELETE".
            return StringUtil.Iq("General", ((QueryExecutor)(this)).Connection.AR(EvdeFen.Sql.DbOptions.BatchOperationMode)) || StringUtil.Im(((QueryExecutor)(this)).Connection.Sc(((QueryExecutor)(this)).Parser.GetStatement()), "BULK_DELETE");
        }
        protected internal override int GetBatchLimit()
        {
            // Returns the inherited batchLimit field unchanged.
            return batchLimit;
        }
        protected internal override EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetKeyColumns()
        {
            // On the first call, resolves an IColumnCollector through Host.QQ and asks it for the
            // key columns from GetMetadata(). Later calls reuse that result, so metadata changes
            // after the first call are not seen.
            if (keyColumns == null)
            {
                var collector = (IColumnCollector)Host.QQ(typeof(IColumnCollector));
                keyColumns = collector.CollectColumns(GetMetadata(), this);
            }
            return keyColumns;
        }
    }
}
namespace DataAccess
{
    /// <summary>
    /// Handles UPSERT statements. Besides the permission gate and subquery detection, it uses a
    /// fixed insert mode of 0 and returns null from all three SQL-building hooks.
    /// </summary>
    sealed class UpsertStatementHandler : UpdateCommand2
    {
        protected internal override void RefreshTable()
        {
            // Parameters are bound before ModifyQuery runs. The table is replaced only when
            // ModifyQuery returns true; otherwise the current Table stays.
            BindParameters();
            if (ModifyQuery())
                this.Table = ResolveTableForParser();
        }
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            // Follows the delete gate's pattern but tests OperationNames.DeleteFlag and applies
            // only when the parser holds an UPSERT.
            if (ivg && !((QueryExecutor)(this)).Connection.Sd(OperationNames.DeleteFlag) && ((QueryExecutor)(this)).Parser.GetUpsert() != null)
                throw ErrorFactory.Y("UpsertStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "UPSERT" });
        }
        protected internal override bool IsBatchMode()
        {
            // Both conditions must hold: the text from Sc passes Im against "BULK_UPSERT", and the
            // mode does not pass Iq against "General". The delete handler is the reverse, where
            // "General" by itself turns batching on.
            return StringUtil.Im(((QueryExecutor)(this)).Connection.Sc(((QueryExecutor)(this)).Parser.GetStatement()), "BULK_UPSERT") && !StringUtil.Iq("General", ((QueryExecutor)(this)).Connection.AR(EvdeFen.Sql.DbOptions.BatchOperationMode));
        }
        protected internal override int GetInsertMode(EvdeFen.Sql.IDataMetadata metadata, EvdeFen.Sql.SqlStatement statement)
        {
            // Returns 0 for every statement, whether or not it has criteria.
            return 0;
        }
        protected internal override bool HasInsertSelect()
        {
            return ((QueryExecutor)(this)).Parser != null && ((QueryExecutor)(this)).Parser.GetUpsert() != null && ((QueryExecutor)(this)).Parser.GetUpsert().GetSelect() != null;
        }
        protected internal override EvdeFen.Sql.SqlTable GetInsertSourceTable()
        {
            if (((QueryExecutor)(this)).Parser != null && ((QueryExecutor)(this)).Parser.GetUpsert() != null && ((QueryExecutor)(this)).Parser.GetUpsert().GetSelect() != null)
                return ((QueryExecutor)(this)).Parser.GetUpsert().GetSelect().GetTable();
            return null;
        }
        /// <summary>
        /// This hook and the two after it return null, so this handler supplies no key-select, copy
        /// or column-update SQL to the base class.
        /// </summary>
        protected internal override string BuildKeySelectSql(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
        {
            return null;
        }
        protected internal override string BuildCopyStatement(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.ColumnInfo[] columnInfos)
        {
            return null;
        }
        protected internal override string BuildUpdateColumnsSql(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
        {
            return null;
        }
    }
    /// <summary>
    /// Handles its statements with a RefreshTable that depends on the connection, and never reports
    /// an insert-select.
    /// </summary>
    sealed class SchemaLoadHandler : UpdateCommand2
    {
        internal static Char[] SplitChars;
        protected internal override void RefreshTable()
        {
            // Table resolution runs only when Connection.@is() returns false. Otherwise both
            // binding and the table refresh are skipped and Table keeps its earlier value.
            if (!((QueryExecutor)(this)).Connection.@is())
            {
                BindParameters();
                if (ModifyQuery())
                    this.Table = ResolveTableForParser();
            }
        }
        protected internal override bool HasInsertSelect()
        {
            return false;
        }
    }
    /// <summary>
    /// Runs SELECT statements. Normally they go straight to the data access layer; when the
    /// connection lacks schema-only support it builds a row-less result describing the table's key
    /// columns.
    /// </summary>
    internal sealed class SelectQueryHandler : QueryExecutionBase
    {
        protected internal override void RefreshTable()
        {
            // Parameters must be bound before PreEvaluate runs.
            BindParameters();
            PreEvaluate();
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            // The emulated branch runs only when FlagTests.HasFlag2(Timeout) is true and the
            // SupportSchemaOnlyQuery option is off, with a missing option counting as off. In
            // every other case the query runs directly.
            if (FlagTests.HasFlag2(Timeout) && !((QueryExecutor)(this)).Connection.yN(EvdeFen.Sql.DbOptions.SupportSchemaOnlyQuery, false))
            {
                EvdeFen.Sql.SqlParser parser = Parser;
                EvdeFen.Sql.SqlTable table = ResolveTableForParser();
                // This map stays empty unless key columns are found, and the result set is
                // initialised with it either way.
                KeyValueMap<string, ColumnInfoCollection> columnMap = new KeyValueMap<string, ColumnInfoCollection>();
                if (table != null && table.GetName() != null)
                {
                    // All four execution flags are cleared for the column lookup that follows.
                    ExecFlags flags = new ExecFlags();
                    flags.Batch = false;
                    flags.Retry = false;
                    flags.Trace = false;
                    flags.Enabled = false;
                    EvdeFen.Sql.ColumnInfo[] columnInfos = ((QueryExecutor)(this)).Connection.D(table.GetCatalog(), table.GetSchema(), table.GetName(), flags);
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                    // Keeps only the columns whose info reports GetIsKey() as true, in metadata
                    // order.
                    for (int i = 0; i < columnInfos.Length; i++)
                    {
                        if (columnInfos[i].GetIsKey())
                            keyColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(columnInfos[i].GetColumnName()));
                    }
                    // With at least one key, the parser is replaced by "SELECT <keys> FROM
                    // <table>" and the infos are registered under the lower-cased table name.
                    // Example: Orders with keys Id and Line becomes SELECT Id, Line FROM Orders
                    // under map key "orders". With no keys, the original parser is kept.
                    if (keyColumns.Size() > 0)
                    {
                        EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
                        select.SetColumns(keyColumns);
                        select.SetTable(table);
                        parser = new EvdeFen.Sql.SqlParser(select);
                        columnMap.x(table.GetName().ToLower(), new ColumnInfoCollection(columnInfos));
                    }
                }
                // The row list is new and empty, so the caller gets the statement's shape and the
                // column map but no rows.
                var resultSet = new ListResultSet(((QueryExecutor)(this)).Connection, parser.GetStatement(), new ItemList2<ConnectionProperties2>());
                resultSet.Initialize(columnMap);
                return resultSet;
            }
            return ExecuteDirect();
        }
        /// <summary>
        /// Left empty on purpose, so the parser passes through unchanged.
        /// </summary>
        public override void Normalize(EvdeFen.Sql.SqlParser parser)
        {
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteDirect()
        {
            // Stores the created statement in this.Statement before executing it, passing iva and
            // the value from GetTimeout. Row count is capped by GetMaxRows().
            EvdeFen.Sql.IDataAccess access = GetDataAccess();
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, GetMaxRows(), null, null);
            int timeout = GetTimeout();
            this.Statement = access.CreateStatement(query);
            return access.ExecuteQuery(this.Statement, iva, timeout);
        }
    }
    /// <summary>
    /// Answers SCOPE_IDENTITY queries. It sends the query to the server when the connection maps
    /// the function to a server-side one; otherwise it evaluates the query locally over an empty
    /// result.
    /// </summary>
    sealed class ScopeIdentityHandler : QueryExecutor
    {
        /// <summary>
        /// Defaults to false and is set only in RefreshTable, so RefreshTable must run before
        /// ExecuteResult for the server path to be chosen.
        /// </summary>
        bool useServerFunction;
        protected internal override void RefreshTable()
        {
            // Looks up the no-argument SCOPE_IDENTITY formula through Connection.HI().GetFunction
            // and stores its IsServerSideFunction flag.
            var function = Connection.HI().GetFunction(new EvdeFen.Sql.SqlFormulaColumn("SCOPE_IDENTITY", new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>()));
            this.useServerFunction = function.IsServerSideFunction();
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            if (this.useServerFunction)
            {
                // Server path: a fresh QueryExecutor3 on the same connection and parser, capped at
                // one row. ResolveTable must run before its ExecuteResult.
                var executor = new QueryExecutor3();
                executor.Attach(Connection);
                executor.SetParser(Parser);
                executor.SetMaxRows(1);
                executor.ResolveTable();
                return executor.ExecuteResult();
            }
            // Local path: starts from an empty result set with no columns and no rows, built
            // through ResultSetBuilder.ApplySingleColumnFilter.
            EvdeFen.Sql.IResultSet emptyResult = new ResultSetBuilder(Connection, null).ApplySingleColumnFilter(new EvdeFen.Sql.ColumnInfo[0], new ObjectList()).GetResultSet();
            FormulaContext2 context = new FormulaContext2(Connection, null, new EvdeFen.Sql.ColumnInfo[0]);
            // The formula context has SourceResolvesFunctions set to "Disable" and starts with no
            // columns.
            context.SetOption(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "Disable");
            // The wrapper is bound to the parsed statement over the empty result. It resolves
            // columns by alias against that result's metadata, uses the context as row state, has
            // SetUseAlias(false), and must be prepared before it is returned.
            var wrapper = new WrapperResultSet(Connection, Parser.GetStatement(), emptyResult);
            wrapper.SetColumnResolver(new AliasColumnResolver(emptyResult.GetMetadata()));
            wrapper.SetRowState(context);
            wrapper.SetUseAlias(false);
            wrapper.Prepare();
            return wrapper;
        }
    }
    /// <summary>
    /// Answers SELECTs over the rows kept from an earlier result. It passes them to the server when
    /// the connection supports that, serves them from the cached rows, or rewrites them into a
    /// keyed query against the real table when requested columns are absent from those rows.
    /// </summary>
    internal sealed class LastResultQueryHandler : QueryExecutor3
    {
        /// <summary>
        /// Starts false and is set only in RefreshTable. When true, ExecuteResult runs the
        /// rewritten query through the base class instead of serving cached rows.
        /// </summary>
        bool hasMissingColumns;
        protected internal override void RefreshTable()
        {
            // When the SupportLastResultQuery option is on, nothing here runs, because
            // ExecuteResult sends the query through unchanged.
            if (!((QueryExecutor)(this)).Connection.yN(EvdeFen.Sql.DbOptions.SupportLastResultQuery, false))
            {
                base.RefreshTable();
                // Loads the table cache before it is read. columns stays null when there is no
                // cache, no table name, or no entry for the lower-cased name.
                GetTableCache();
                ColumnInfoCollection columns = null;
                string tableName = this.Table == null ? null : this.Table.GetName();
                if (this.TableCache != null && tableName != null)
                {
                    var key = tableName.ToLower();
                    if (this.TableCache.ContainsKey(key))
                        columns = this.TableCache.J(key);
                }
                var select = Parser.GetSelect();
                // Only a select whose GetFromLast() is true is checked; other statements keep
                // their parser.
                if (select != null && select.GetFromLast())
                {
                    ItemList2<ConnectionProperties2> rows = GetLastResultRows();
                    // Requires a non-null row list for which rows.tG() is above zero. The row that
                    // yG(0) returns is held as firstRow and serves as the sample row.
                    if (rows != null && rows.tG() > 0)
                    {
                        ConnectionProperties2 firstRow = rows.yG(0);
                        // With cached columns and an explicit select list, each selected name is
                        // looked up in firstRow through dL, and the first null result marks a
                        // missing column and ends the scan. If columns is null or the select list
                        // is empty, the else branch throws table-not-found. Example: SELECT Name,
                        // Total where firstRow lacks Total triggers the rewrite.
                        if (columns != null && Parser.GetSelect().GetColumns().Size() > 0)
                        {
                            foreach (var column in Parser.GetSelect().GetColumns())
                            {
                                if (firstRow.dL(column.GetColumnName()) == null)
                                {
                                    hasMissingColumns = true;
                                    break;
                                }
                            }
                            if (hasMissingColumns)
                            {
                                // The rewrite builds criteria from firstRow's values, clears the
                                // FromLast flag, combines the original select with that criteria,
                                // and re-parses the text. The query then targets the real table
                                // rather than the cached rows.
                                EvdeFen.Sql.SqlParser keyQuery = BuildKeyQuery(tableName, columns, firstRow);
                                var builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                                select.SetFromLast(false);
                                builder.SetStatement(select);
                                builder.SetCriteria(keyQuery.GetSelect().GetCriteria());
                                ReplaceParser(EvdeFen.Sql.SqlParser.Parse(builder.Build()));
                            }
                        }
                        else
                            throw new ProviderException("", ErrorFactory.a("The table '{0}' was not found in the metadata database.", new object[] { tableName }));
                    }
                }
            }
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            // With last-result support, a PassThroughQueryHandler is given the same parser,
            // connection and row cap, and has ResolveTable called before it executes.
            if (((QueryExecutor)(this)).Connection.yN(EvdeFen.Sql.DbOptions.SupportLastResultQuery, false))
            {
                var passThrough = new PassThroughQueryHandler();
                passThrough.SetParser(Parser);
                passThrough.Attach(((QueryExecutor)(this)).Connection);
                passThrough.SetMaxRows(GetMaxRows());
                passThrough.ResolveTable();
                return passThrough.ExecuteResult();
            }
            // The parser was already replaced in RefreshTable, so the base class runs the
            // rewritten keyed query.
            if (hasMissingColumns)
                return base.ExecuteResult();
            ItemList2<ConnectionProperties2> rows;
            // When Connection.HG() returns null, an empty list is used, so the result has no rows
            // instead of failing.
            if (((QueryExecutor)(this)).Connection.HG() != null)
                rows = GetLastResultRows();
            else
                rows = new ItemList2<ConnectionProperties2>();
            EvdeFen.Sql.SqlParser parser = Parser;
            // Asterisk queries are passed through WildcardExpander.ApplyMetaFilter before the
            // result set is built; explicit column lists are used as parsed.
            if (Parser.GetSelect() != null && Parser.GetSelect().IsAsteriskQuery())
                parser = WildcardExpander.ApplyMetaFilter(Parser, (QueryExecutor)(this));
            ListResultSet resultSet = new ListResultSet(((QueryExecutor)(this)).Connection, parser.GetStatement(), rows);
            // Initialised with the table cache that RefreshTable loaded on this same non-support
            // path.
            resultSet.Initialize(this.TableCache);
            return resultSet;
        }
        /// <summary>
        /// With a non-empty table name, returns the results cached for that name; without one,
        /// returns the last results. Returns null when Connection.HG() returns null.
        /// </summary>
        ItemList2<ConnectionProperties2> GetLastResultRows()
        {
            string tableName = this.Table == null ? null : this.Table.GetName();
            ResultSetState state = ((QueryExecutor)(this)).Connection.HG();
            if (state != null)
            {
                if (this.Table != null && !StringUtil.IsNullOrEmpty(tableName))
                    return state.GetCachedResults(tableName);
                else
                    return state.GetLastResults();
            }
            return null;
        }
        /// <summary>
        /// Builds "SELECT * FROM [t] WHERE ..." with one equality for each column where
        /// columns.z(i) is true, joined by AND. Values whose columns.C(i) code is 2, 3, 7, 8, 10,
        /// 11, 12 or 15 are written bare; all others are single-quoted. Example: Id (code 2) = 5
        /// and Name = O'Neil give "[Id] = 5 AND [Name] = 'O''Neil'".
        /// </summary>
        static EvdeFen.Sql.SqlParser BuildKeyQuery(string tableName, ColumnInfoCollection columns, ConnectionProperties2 row)
        {
            TextBuffer buffer = new TextBuffer();
            buffer.Append("SELECT * FROM [").Append(tableName).Append("] WHERE ");
            // Stays true until the first included column is written, so " AND " goes only between
            // conditions.
            bool first = true;
            for (int i = 0;i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)(columns)).GetCount(); i++)
            {
                if (columns.z(i))
                {
                    if (!first)
                        buffer.Append(" AND ");
                    string columnName = columns.E(i);
                    buffer.Append("[").Append(columnName).Append("] = ");
                    bool quoted;
                    switch (columns.C(i))
                    {
                        case 2:
                        case 3:
                        case 7:
                        case 8:
                        case 10:
                        case 11:
                        case 12:
                        case 15: quoted = false;break;
                        default: quoted = true;break;
                    }
                    if (!quoted)
                        buffer.Append(row.dL(columnName));
                    else
                        buffer.Append("'").Append(EscapeLiteral(row.dL(columnName))).Append("'");
                    first = false;
                }
            }
            return EvdeFen.Sql.SqlParser.Parse(buffer.ToString());
        }
        /// <summary>
        /// Non-string values, including null, come back unchanged; strings have each single quote
        /// doubled, so a'b becomes a''b.
        /// </summary>
        static object EscapeLiteral(object value)
        {
            string text = value as string;
            return text == null ? value : text.Replace("'", "''");
        }
    }
    /// <summary>
    /// Runs CREATE SCHEMA through the data access layer, then resets the schema cache when
    /// ResetSchemaCacheOnDDL is on.
    /// </summary>
    internal sealed class CreateSchemaHandler : QueryExecutor
    {
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            EvdeFen.Sql.IDataAccess access = GetDataAccess();
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null);
            // Goes through the overridable CreateStatementWithContext and keeps the statement in
            // this.Statement.
            this.Statement = this.CreateStatementWithContext(access, query);
            EvdeFen.Sql.IResultSet result = GetDataAccess().ExecuteQuery(this.Statement, iva, Timeout);
            if (Connection.yN(EvdeFen.Sql.DbOptions.ResetSchemaCacheOnDDL, false))
            {
                // A failed reset is logged through Connection.Z at level 3 and swallowed, so the
                // statement's result is still returned.
                try
                {
                    ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    Connection.Z(3, LogEntry2.MetaCache, "Resetting cache in CREATE SCHEMA statement is failed. Error: " + StringUtil.sw(ex));
                }
            }
            return result;
        }
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            // Requires Connection.Sd(OperationNames.DdlFlag) whenever ivg is true.
            if (ivg && !Connection.Sd(OperationNames.DdlFlag))
                throw ErrorFactory.Y("CreateSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CREATE SCHEMA" });
        }
    }
    /// <summary>
    /// Runs DROP SCHEMA with the same execute-then-optional-cache-reset sequence and the same DDL
    /// gate as CreateSchemaHandler.
    /// </summary>
    internal sealed class DropSchemaHandler : QueryExecutor
    {
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            EvdeFen.Sql.IDataAccess access = GetDataAccess();
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null);
            this.Statement = this.CreateStatementWithContext(access, query);
            EvdeFen.Sql.IResultSet result = GetDataAccess().ExecuteQuery(this.Statement, iva, Timeout);
            if (Connection.yN(EvdeFen.Sql.DbOptions.ResetSchemaCacheOnDDL, false))
            {
                try
                {
                    ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    Connection.Z(3, LogEntry2.MetaCache, "Resetting cache in DROP SCHEMA statement is failed. Error: " + StringUtil.sw(ex));
                }
            }
            return result;
        }
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            if (ivg && !Connection.Sd(OperationNames.DdlFlag))
                throw ErrorFactory.Y("DropSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "DROP SCHEMA" });
        }
    }
    /// <summary>
    /// Runs CREATE TABLE in one of two ways: through the data access layer, or by feeding column
    /// definitions to the "CreateUserTable.mirorel" engine entry when schema-file generation
    /// applies. Either way it can reset the schema cache afterwards.
    /// </summary>
    internal sealed class CreateTableHandler : QueryExecutor
    {
        /// <summary>
        /// Created on the first GetEngineContext call and reused by later calls on this instance.
        /// </summary>
        EngineContext engineContext;
        /// <summary>
        /// Computed in BeforePrepare and read by ExecuteResult, so BeforePrepare must run first;
        /// the default false selects the direct path.
        /// </summary>
        bool generateSchemaFiles;
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            // Built in both cases but used only by the direct path.
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null);
            EvdeFen.Sql.IResultSet result;
            if (generateSchemaFiles)
                result = CreateUserTable();
            else
            {
                EvdeFen.Sql.IDataAccess access = GetDataAccess();
                this.Statement = this.CreateStatementWithContext(access, query);
                result = GetDataAccess().ExecuteQuery(this.Statement, iva, Timeout);
            }
            // The optional cache reset follows both paths, and a failure is logged at level 3
            // instead of thrown.
            if (((QueryExecutor)this).Connection.yN(EvdeFen.Sql.DbOptions.ResetSchemaCacheOnDDL, false))
            {
                try
                {
                    ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    ((QueryExecutor)this).Connection.Z(3, LogEntry2.MetaCache, "Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil.sw(ex));
                }
            }
            return result;
        }
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            if (ivg && !((QueryExecutor)(this)).Connection.Sd(OperationNames.DdlFlag))
                throw ErrorFactory.Y("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CREATE" });
            // Schema files apply when StringUtil.IL matches "OnCreate" against the
            // GenerateSchemaFiles connection property and the _ignore_generateschemafiles setting
            // is not on; a missing setting counts as off.
            string schemaFilesSetting = ((QueryExecutor)this).Connection.GetConnectionProperty("GenerateSchemaFiles");
            bool ignoreSchemaFiles = ((QueryExecutor)this).Connection.Nd("_ignore_generateschemafiles", false);
            generateSchemaFiles = StringUtil.IL("OnCreate", schemaFilesSetting) && !ignoreSchemaFiles;
            // Schema-file generation adds a second gate on OperationNames.LocalViewDdlFlag, and
            // its error names the operation "CREATE SCHEMA".
            if (generateSchemaFiles && ivg && !((QueryExecutor)(this)).Connection.Sd(OperationNames.LocalViewDdlFlag))
                throw ErrorFactory.Y("CreateTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CREATE SCHEMA" });
        }
        EvdeFen.Sql.IResultSet CreateUserTable()
        {
            EvdeFen.Sql.SqlCreateTableStatement createTable = Parser.GetCreateTable();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions = createTable.GetColumnDefinitions();
            EngineContext context = GetEngineContext();
            // When the entry cannot be resolved, nothing is written and an empty result is still
            // returned.
            ObjectLocation location = context.ResolveObject("CreateUserTable.mirorel");
            if (location != null)
            {
                var collector = new ItemCollector();
                // The command's input row, taken from its MirorelItemView, receives every value
                // below; results arrive through collector.
                var command = context.BuildCommand(null, collector);
                var input = ((MirorelItemView)command.PH()).GetRow();
                EvdeFen.Sql.SqlTable table = createTable.GetTable();
                // Catalog and schema fall back to the connection's values when the statement
                // leaves them empty. Example: "CREATE TABLE t" uses the connection's catalog and
                // schema.
                input.jQ("CreateNotExist", createTable.GetCreateIfNotExists().ToString() ?? "");
                if (StringUtil.IsNullOrEmpty(table.GetCatalog()))
                    input.jQ("CatalogName", ((QueryExecutor)this).Connection.GetCatalogName());
                else
                    input.jQ("CatalogName", table.GetCatalog());
                if (StringUtil.IsNullOrEmpty(table.GetSchema()))
                    input.jQ("SchemaName", ((QueryExecutor)this).Connection.GetSchemaName());
                else
                    input.jQ("SchemaName", table.GetSchema());
                input.jQ("TableName", table.GetName());
                // Each column definition fills the "#"-suffixed inputs at its index i. A null
                // Scale is sent as an empty string.
                for (int i = 0; i < definitions.Size(); i++)
                {
                    var definition = definitions.Get(i);
                    input.rm("ColumnNames#", definition.ColumnName, i);
                    input.rm("ColumnDataTypes#", definition.DataType, i);
                    input.rm("ColumnSizes#", definition.ColumnSize, i);
                    input.rm("ColumnScales#", definition.Scale == null ? "" : definition.Scale, i);
                    input.rm("ColumnIsKeys#", definition.IsKey.ToString() ?? "", i);
                    input.rm("ColumnIsNulls#", definition.IsNullable.ToString() ?? "", i);
                    input.rm("ColumnDefaults#", definition.DefaultValue, i);
                    input.rm("ColumnAutoIncrements#", definition.AutoIncrement, i);
                }
                input.jQ("location", ((QueryExecutor)this).Connection.iJ());
                // After StoreEntry, the collected items are taken, and the first item's
                // AffectedTables value is read through StringUtil.Kh with 0 as the default.
                context.StoreEntry(command, location);
                ItemList2<ConnectionProperties2> items = collector.TakeItems();
                int affectedTables = 0;
                if (items.tG() > 0)
                    affectedTables = StringUtil.Kh(items.yG(0).dL("AffectedTables"), 0);
                // Connection.XI is called only when a positive count came back. It gets the
                // statement's own catalog and schema, which may be empty, not the fallback values.
                if (affectedTables > 0)
                    ((QueryExecutor)this).Connection.XI(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            // Returns an empty result with page size 0.
            return new ResultSetBuilder(((QueryExecutor)this).Connection, null).SetPageSize(0).GetResultSet();
        }
        EngineContext GetEngineContext()
        {
            if (engineContext == null)
                engineContext = new EngineContext(Host, GetDataAccess());
            return engineContext;
        }
    }
    /// <summary>
    /// Runs DROP TABLE, resets the schema cache afterwards when ResetSchemaCacheOnDDL is on, and
    /// logs a failed reset instead of throwing it.
    /// </summary>
    internal sealed class DropTableHandler : QueryExecutor
    {
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null);
            EvdeFen.Sql.IDataAccess access = GetDataAccess();
            this.Statement = this.CreateStatementWithContext(access, query);
            EvdeFen.Sql.IResultSet result = access.ExecuteQuery(this.Statement, iva, Timeout);
            if (Connection.yN(EvdeFen.Sql.DbOptions.ResetSchemaCacheOnDDL, false))
            {
                try
                {
                    ResetSchemaCache();
                }
                catch (Exception ex)
                {
                    Connection.Z(3, LogEntry2.MetaCache, "Resetting cache in DROP TABLE statement is failed. Error: " + StringUtil.sw(ex));
                }
            }
            return result;
        }
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            // Requires Connection.Sd(OperationNames.DdlFlag) whenever ivg is true; the error names
            // "DROP".
            if (ivg && !Connection.Sd(OperationNames.DdlFlag))
                throw ErrorFactory.Y("DropTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "DROP" });
        }
    }
    /// <summary>
    /// Runs ALTER TABLE behind the DDL gate. Unlike the other DDL handlers, it does not reset the
    /// schema cache afterwards.
    /// </summary>
    internal sealed class AlterTableHandler : QueryExecutor
    {
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            if (ivg && !Connection.Sd(OperationNames.DdlFlag))
                throw ErrorFactory.Y("AlterTableStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "ALTER" });
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null);
            EvdeFen.Sql.IDataAccess access = GetDataAccess();
            this.Statement = this.CreateStatementWithContext(access, query);
            return access.ExecuteQuery(this.Statement, iva, Timeout);
        }
    }
    /// <summary>
    /// Runs local-view DDL, gated on OperationNames.DiskIoFlag rather than the DDL flag.
    /// </summary>
    internal sealed class UpdateViewHandler : QueryExecutor
    {
        protected internal override void BeforePrepare()
        {
            base.BeforePrepare();
            if (ivg && !Connection.Sd(OperationNames.DiskIoFlag))
            {
                // The error names the view operation that was detected: create, alter, or a drop
                // whose target type matches "LOCAL VIEW". Anything else is reported as "Unknown".
                string operation = "Unknown";
                if (Parser.GetCreateView() != null)
                    operation = "CREATE LOCAL VIEW";
                else if (Parser.GetAlterView() != null)
                    operation = "ALTER LOCAL VIEW";
                else if (Parser.GetDrop() != null && StringUtil.Iq(Parser.GetDrop().DropTargetType(), "LOCAL VIEW"))
                    operation = "DROP LOCAL VIEW";
                throw ErrorFactory.Y("UpdateViewStatement", "The provider does not allow the \"{0}\" operation.", new object[] { operation });
            }
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null);
            EvdeFen.Sql.IDataAccess access = GetDataAccess();
            // Uses access.CreateStatement directly rather than the overridable
            // CreateStatementWithContext.
            this.Statement = access.CreateStatement(query);
            return access.ExecuteQuery(this.Statement, iva, Timeout);
        }
    }
    /// <summary>
    /// Sends the parsed query to the data access layer as a pass-through. It resolves no table,
    /// marks the statement as pass-through, and returns the result without wrapping it.
    /// </summary>
    internal sealed class PassThroughQueryHandler : QueryExecutor3
    {
        protected internal override void RefreshTable()
        {
        }
        protected internal override EvdeFen.Sql.IDataStatement CreateStatementWithContext(EvdeFen.Sql.IDataAccess access, EvdeFen.Sql.SQLQuery query)
        {
            EvdeFen.Sql.IDataStatement statement = base.CreateStatementWithContext(access, query);
            // The pass-through flag is set only when the base call produced a statement; null is
            // returned as is.
            if (statement != null)
                statement.SetQueryPassThrough(true);
            return statement;
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            return ExecuteDirect();
        }
        protected internal override EvdeFen.Sql.IResultSet WrapResultSet(EvdeFen.Sql.IResultSet resultSet)
        {
            // Returns the inner result set itself, skipping any wrapping the base class would
            // apply.
            return resultSet;
        }
    }
    /// <summary>
    /// Runs statements against a local store reached through Connection.HL().i(). Inserts become
    /// rows added to a ColumnMap, filled from literals, parameters, or the rows of a nested SELECT;
    /// CREATE, DELETE and DROP go to that store's own methods.
    /// </summary>
    internal sealed class InsertStatementHandler : QueryExecutor
    {
        /// <summary>
        /// Built in RefreshTable for INSERT statements and used by every insert path, so it stays
        /// null when RefreshTable has not run or the statement is not an INSERT.
        /// </summary>
        ColumnMap columnMap;
        /// <summary>
        /// Indexed by position in the INSERT column list. An entry stays null unless a literal
        /// string value needs type conversion.
        /// </summary>
        ColumnValueConverter[] converters;
        /// <summary>
        /// The fixed order is gate, bind, then table refresh, after which a DataStatement capped at
        /// one row is stored in this.Statement. The method itself returns null.
        /// </summary>
        public override EvdeFen.Sql.IDataStatement PrepareStatement()
        {
            BeforePrepare();
            BeforeBind();
            RefreshTable();
            this.Statement = new DataStatement(Connection, new EvdeFen.Sql.SQLQuery(Parser, 1));
            return null;
        }
        protected internal override void RefreshTable()
        {
            if (Parser.GetStatement() != null)
            {
                string tableName = Parser.GetStatement().GetTableName();
                if (tableName != null)
                {
                    // The name is normalised through TypeNames.M, and the new table keeps the
                    // previous Table's catalog and schema.
                    tableName = TypeNames.M(tableName);
                    this.Table = new EvdeFen.Sql.SqlTable(this.Table.GetCatalog(), this.Table.GetSchema(), tableName);
                    // When the name matches "LastResultInfo", the results table is created first
                    // if rowsTable reports it missing.
                    if (StringUtil.Iq("LastResultInfo", tableName))
                    {
                        BulkRowsTable rowsTable = Connection.rX();
                        if (!rowsTable.TableExistsByName("LastResultInfo"))
                            rowsTable.CreateResultsTable();
                    }
                    // The parser is cloned before its table is changed, so the original parser
                    // object is not modified.
                    var parser = (EvdeFen.Sql.SqlParser)Parser.Clone();
                    parser.GetStatement().SetTable(this.Table);
                    Parser = parser;
                    if (Parser.GetInsert() != null)
                    {
                        // LoadColumns returns null when the lookup fails, and then no converters
                        // are created.
                        ColumnInfoCollection columnInfos = LoadColumns();
                        var columns = Parser.GetInsert().GetColumns();
                        int count = columns.Size();
                        converters = new ColumnValueConverter[count];
                        // Each INSERT column is added to the map in statement order.
                        columnMap = Connection.HL().i().D(this.Table, true);
                        for (int i = 0; i < count; i++)
                        {
                            EvdeFen.Sql.SqlColumn column = columns.Get(i);
                            columnMap.AddSqlColumn(column);
                            // A converter is created only for a literal, non-parameter string
                            // whose column passes columnInfos.g and whose data type code is 7, 8,
                            // 15, 6 or 5. Example: Price with code 7 and literal '12.50' gets a
                            // converter that uses the column's scale.
                            if (!column.IsValueParameter() && column.EvaluateValue().GetOriginalValue() is string && columnInfos != null && columnInfos.g(column.GetColumnName()))
                            {
                                EvdeFen.Sql.ColumnInfo info = columnInfos.GetColumnByName(column.GetColumnName());
                                int dataType = info.GetDataType();
                                if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType || 5 == dataType)
                                {
                                    int scale = info.GetScale();
                                    converters[i] = new ColumnValueConverter(Connection.ry(), Connection.rN(), dataType, scale);
                                }
                            }
                        }
                    }
                }
            }
        }
        protected internal override EvdeFen.Sql.IResultSet ExecuteResult()
        {
            var localAccess = Connection.HL().i();
            EvdeFen.Sql.SqlStatement statement = Parser.GetStatement();
            // Dispatches on the statement type. INSERT is written into the column map; CREATE,
            // DELETE and DROP call the local store's methods and return an empty page-size-0
            // result; anything else runs as a query on the local store.
            if (statement is EvdeFen.Sql.SqlInsertStatement)
            {
                if (((EvdeFen.Sql.SqlInsertStatement)statement).GetSelect() != null)
                    return InsertSelect((EvdeFen.Sql.SqlInsertStatement)statement, columnMap);
                return InsertValues((EvdeFen.Sql.SqlInsertStatement)statement, columnMap);
            }
            else if (statement is EvdeFen.Sql.SqlCreateTableStatement)
            {
                localAccess.w((EvdeFen.Sql.SqlCreateTableStatement)statement);
                return new ResultSetBuilder(Connection, null).SetPageSize(0).GetResultSet();
            }
            else if (statement is EvdeFen.Sql.SqlDeleteStatement)
            {
                localAccess.g((EvdeFen.Sql.SqlDeleteStatement)statement);
                return new ResultSetBuilder(Connection, null).SetPageSize(0).GetResultSet();
            }
            else if (statement is EvdeFen.Sql.SqlDropStatement)
            {
                localAccess.Y((EvdeFen.Sql.SqlDropStatement)statement);
                return new ResultSetBuilder(Connection, null).SetPageSize(0).GetResultSet();
            }
            this.Statement = localAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(Parser, MaxRows, null, null));
            return localAccess.ExecuteQuery(this.Statement, iva, Timeout);
        }
        EvdeFen.Sql.IResultSet InsertValues(EvdeFen.Sql.SqlInsertStatement insert, ColumnMap map)
        {
            // Each value goes to the slot that map.IndexOf gives for its column, not to its
            // position in the statement. Parameter columns consume iva entries in order. Example:
            // INSERT (A, B, C) VALUES (@p, 'x', @q) gives A iva[0], C iva[1], and B its converted
            // literal.
            if (columnMap != null)
            {
                var columns = insert.GetColumns();
                int index;
                int parameterIndex = 0;
                ObjectList row = new ObjectList(map.GetCount());
                row.D(map.GetCount());
                for (int i = 0; i < columns.Size(); i++)
                {
                    EvdeFen.Sql.SqlColumn column = columns.Get(i);
                    index = map.IndexOf(column.GetColumnName());
                    string value = null;
                    if (column.IsValueParameter())
                    {
                        // A parameter column with no iva entry left, or with a null entry, throws
                        // and names the parameter.
                        if (parameterIndex >= iva.Size())
                            throw new ProviderException("CDataStatement", ErrorFactory.a("Unable to bind the parameter: {0}.", new object[] { ((EvdeFen.Sql.SqlValueExpression)column.GetValueExpr()).GetParameterName() }));
                        EvdeFen.Sql.QueryParameter parameter = (EvdeFen.Sql.QueryParameter)iva.Get(parameterIndex++);
                        if (parameter == null)
                            throw new ProviderException("CDataStatement", ErrorFactory.a("Unable to bind the parameter: {0}.", new object[] { ((EvdeFen.Sql.SqlValueExpression)column.GetValueExpr()).GetParameterName() }));
                        // Parameter values are turned into strings with the current culture.
                        value = EvdeFen.Sql.SqlValue.GetValueAsString(parameter.GetOriginalValue(), null, ((QueryExecutor)this).Connection.rB(), System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                        value = ConvertValue(column, i);
                    // A null value is stored as ExplicitNullMarker.O rather than as null.
                    row.S(index, value == null ? ExplicitNullMarker.O : value);
                }
                // Adds exactly one row per statement and reports a result with page size 1.
                map.AddView(row);
            }
            return new ResultSetBuilder(Connection, null).SetPageSize(1).GetResultSet();
        }
        EvdeFen.Sql.IResultSet InsertSelect(EvdeFen.Sql.SqlInsertStatement insert, ColumnMap map)
        {
            if (columnMap != null)
            {
                var select = insert.GetSelect();
                // The nested SELECT runs through a handler found by StatementFactory and receives
                // this statement's parameters.
                var resultSet = new StatementFactory().LocateByParser(Connection, new EvdeFen.Sql.SqlParser(select)).Execute(iva);
                while (resultSet.Next())
                {
                    // Columns are re-expanded for every row, and a count that differs from the
                    // map's count throws.
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = ExpandColumns(select);
                    if (columns.Size() != map.GetCount())
                        throw ErrorFactory.Y("MemoryDbStatement", "The query column count doesn't match the column count in the #TEMP table");
                    ObjectList row = new ObjectList(map.GetCount());
                    row.D(map.GetCount());
                    for (int i = 0; i < columns.Size(); i++)
                    {
                        // Values are read with type code 16, cast to string, and stored by
                        // position, so select order must match the map's column order.
                        string value = (string)resultSet.GetValue(i, 16);
                        row.S(i, value);
                    }
                    map.AddView(row);
                }
            }
            return new ResultSetBuilder(Connection, null).SetPageSize(1).GetResultSet();
        }
        ColumnInfoCollection LoadColumns()
        {
            string tableName = this.Table.GetName();
            tableName = tableName != null ? TypeNames.M(tableName) : tableName;
            // Retry is on for this lookup, unlike the select handler's schema lookup.
            ExecFlags flags = new ExecFlags();
            flags.Retry = true;
            flags.Batch = false;
            flags.Trace = false;
            try
            {
                return new ColumnInfoCollection(Connection.D(this.Table.GetCatalog(), this.Table.GetSchema(), tableName, flags));
            }
            catch (Exception ex)
            {
                Connection.Z(1, LogEntry2.MetaCache, StringUtil.sw(ex));
            }
            return null;
        }
        string ConvertValue(EvdeFen.Sql.SqlColumn column, int index)
        {
            // A NULL literal gives null, a string with a converter at this index is converted, and
            // every other value is rendered through GetValueAsString(null).
            EvdeFen.Sql.SqlValue value = column.EvaluateValue();
            object original = value.GetOriginalValue();
            if (value.GetValueType() == EvdeFen.Sql.SqlValueType.NULL)
                return null;
            else if (original is string && converters[index] != null)
                return converters[index].ConvertValue((string)original);
            else
                return value.GetValueAsString(null);
        }
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ExpandColumns(EvdeFen.Sql.SqlQueryStatement select)
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> expanded = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select.GetColumns();
            for (int i = 0; i < columns.Size(); i++)
            {
                EvdeFen.Sql.SqlColumn column = columns.Get(i);
                // Each wildcard is replaced with the source's column names and other columns are
                // kept in place. A temp source takes its names from columnMap; any other takes
                // them from Connection.GetColumns. Example: SELECT *, X FROM #t with columns A and
                // B expands to A, B, X.
                if (column is EvdeFen.Sql.SqlWildcardColumn)
                {
                    EvdeFen.Sql.ColumnInfo[] columnInfos;
                    if (EvdeFen.Sql.SqlUtilities.IsTempTable(select.GetTableName()))
                        columnInfos = columnMap.GetColumns();
                    else
                    {
                        EvdeFen.Sql.SqlTable table = select.GetTable();
                        columnInfos = Connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                    }
                    foreach (EvdeFen.Sql.ColumnInfo info in columnInfos)
                        expanded.Add(new EvdeFen.Sql.SqlGeneralColumn(info.GetColumnName()));
                }
                else
                    expanded.Add(column);
            }
            return expanded;
        }
    }
    /// <summary>
    /// Parses a literal with the input converter using the column's data type and scale, then
    /// formats the parsed value with the output converter.
    /// </summary>
    sealed class ColumnValueConverter
    {
        CoreTypeConverter outputConverter;
        CoreTypeConverter inputConverter;
        int dataType, scale;
        public ColumnValueConverter(CoreTypeConverter output, CoreTypeConverter input, int dataType, int scale)
        {
            this.outputConverter = output;
            // Both converters passed in get SetSkipScalePadding(true) when the converter is
            // constructed.
            this.outputConverter.SetSkipScalePadding(true);
            this.inputConverter = input;
            this.inputConverter.SetSkipScalePadding(true);
            this.dataType = dataType;
            this.scale = scale;
        }
        public string ConvertValue(string value)
        {
            object converted = this.inputConverter.ConvertTo(value, this.dataType, this.scale);
            return this.outputConverter.FormatForOutput(converted);
        }
    }
}
