// Pdn, the outer data access of the engine's chain that
// CatalogQuerySource puts around DebugLog (new Pdn(wrapper, access)), from its readable twin 087's DataAccessWrapper:
// every call goes to the next access; a SELECT is rewritten first (HAVING aliases, select-list aliases, functions the
// source does not evaluate, empty columns: Pdn.Modifiers.cs) and its result is read back through the
// statement's columns (ResultFactory over WrapperResultSet); a SELECT of constants and no table is answered here, and a
// UNION's result is given the columns it came with.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class Pdn : IDataAccess {
        protected internal IDataAccess next;
        protected internal IDataConnection2 connection;
        private bool alwaysPassThrough;

        public Pdn(IDataConnection connection, IDataAccess next) {
            this.connection = (IDataConnection2)connection;
            this.next = next;
            // The property of no name, as PushedJoinResultSet reads it (CatalogQuerySource's wrapper answers "false").
            this.alwaysPassThrough = this.connection.GetBoolProperty("", false);
        }

        public bool GetAutoCommit() {
            return next == null || next.GetAutoCommit();
        }

        public void SetAutoCommit(bool autoCommit) {
            if (next != null) next.SetAutoCommit(autoCommit);
        }

        public void BeginTransaction() {
            if (next != null) next.BeginTransaction();
        }

        public void CommitTransaction() {
            if (next != null) next.CommitTransaction();
        }

        public void RollbackTransaction() {
            if (next != null) next.RollbackTransaction();
        }

        public int GetIsolationLevel() {
            return next == null ? 0 : next.GetIsolationLevel();
        }

        public void SetIsolationLevel(int level) {
            if (next != null) next.SetIsolationLevel(level);
        }

        public void Reset() {
        }

        public CatalogInfo[] GetCatalogs() {
            return next == null ? new CatalogInfo[0] : next.GetCatalogs();
        }

        public SchemaInfo[] GetSchemas(string catalog) {
            return next == null ? new SchemaInfo[0] : next.GetSchemas(catalog);
        }

        public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
            return next == null ? new TableInfo[0] : next.GetTables(catalog, schema, table, types);
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            return next == null ? new ColumnInfo[0] : next.GetColumns(catalog, schema, table);
        }

        public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            return next == null ? null : next.GetPrimaryKeys(catalog, schema, table);
        }

        public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType) {
            return next == null ? null : next.GetForeignKeys(catalog, schema, table, keyType);
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
            return next == null ? new IndexInfo[0] : next.GetIndexes(catalog, schema, table);
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            return next == null ? new SpInfo[0] : next.GetProcedures(catalog, schema, procedure);
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            return next == null ? new SpParameterInfo[0] : next.GetProcedureParameters(catalog, schema, procedure);
        }

        public IDataStatement CreateStatement(SQLQuery query) {
            return next == null ? null : next.CreateStatement(query);
        }

        public PreparedResult PrepareQuery(IDataStatement statement) {
            return next == null ? null : next.PrepareQuery(statement);
        }

        public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
            SQLQuery query = statement.GetQuery();
            if (query.GetCommandType() == 1 && (alwaysPassThrough || statement.GetQueryPassThrough() || query.GetQuery().GetStatement() is SqlPassThroughStatement) && next != null) {
                return next.ExecuteQuery(statement, parameters, behavior);
            }
            SqlParser parser = query.GetQuery();
            if (parser.GetSelect() is SqlSelectUnionStatement) {
                return ExecuteUnionQuery(statement, parameters, behavior);
            }
            if (!(alwaysPassThrough || connection.GetBoolOption(DbOptions.SupportNoTableQuery, false) || parser.GetSelect() == null || !parser.GetSelect().GetTableName().Equals(""))) {
                return ExecuteConstantQuery(parser);
            }
            SqlParser rewritten = parser;
            if (parser.GetSelect() != null) {
                rewritten = RewriteQuery(parser);
                // Behaviour flag 2 is schema only (as HashUtil.Logging reads it): no values to bind.
                if ((behavior & 2) == 0) {
                    BindParameters(rewritten, parameters, connection.GetDateTimeFormats());
                }
                statement.GetQuery().SetQuery(rewritten);
            }
            IResultSet result = next == null ? null : next.ExecuteQuery(statement, parameters, behavior);
            try {
                if (parser.GetSelect() == null) {
                    return result;
                }
                if ((rewritten.GetSelect() != null && rewritten.GetSelect().IsAsteriskQuery()) || parser.GetSelect().IsAsteriskQuery()) {
                    SqlTable table = parser.GetStatement().GetTable();
                    KeyValueMap<string, ColumnSet> columns = new KeyValueMap<string, ColumnSet>();
                    if (table != null && table.GetName() != null && result != null) {
                        columns[table.GetName().ToLower()] = new ColumnSet(result.GetMetadata());
                    }
                    parser = AsteriskExpander.W(parser, columns, null);
                }
                if (parser.GetStatement() is SqlQueryStatement) {
                    SqlCollection<SqlColumn> selected = parser.GetStatement().GetColumns();
                    for (int i = 0; i < selected.Size(); i++) {
                        if (selected.Get(i) is SqlSubQueryColumn) {
                            selected.Set(i, new SqlGeneralColumn(selected.Get(i).GetAlias()));
                        }
                    }
                }
                return ReadThrough(result, parser.GetStatement(), connection.GetBoolOption(DbOptions.SourceResolvesAliases, false));
            } catch (System.Exception) {
                if (result != null) {
                    try {
                        result.Close();
                    } catch (System.Exception) {
                    }
                }
                throw;
            }
        }

        /// <summary>The result read through the statement's columns, their metadata from the result's (087's ApplyOrder).</summary>
        private IResultSet ReadThrough(IResultSet result, SqlStatement statement, bool useAliases) {
            return new ResultFactory(connection, result).H(new FormulaFactory(), new ColumnInfoBuilder(result.GetMetadata()), statement, useAliases).W();
        }

        /// <summary>The query's parameters bound into the parsed statement (StatementBase.BindParameterValues without its
        /// user variables: an unbound parameter is an error, as 087's twin has it).</summary>
        private static void BindParameters(SqlParser parser, QueryParameterCollection parameters, SourceDataTimeFormats formats) {
            SqlCollection<SqlValueExpression> list = parser.GetStatement() == null ? null : parser.GetStatement().GetParameterList();
            if (list == null) {
                return;
            }
            foreach (SqlValueExpression expression in list) {
                if (!expression.IsParameter()) {
                    continue;
                }
                string name = expression.GetParameterName();
                QueryParameter found = null;
                for (int i = 0; parameters != null && i < parameters.Size() && found == null; i++) {
                    QueryParameter parameter = parameters.Get(i);
                    if (parameter != null && NameComparer.K(WithoutMarker(parameter.GetName()), WithoutMarker(name))) {
                        found = parameter;
                    }
                }
                if (found == null) {
                    throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", name));
                }
                expression.UpdateValue(new SqlValue(found.GetDataType(), found.GetOriginalValue(), formats));
            }
        }

        /// <summary>A parameter's name without its one leading "@".</summary>
        private static string WithoutMarker(string name) {
            return name.StartsWith("@") ? name.Substring(1) : name;
        }

        public void TestConnection() {
            if (next != null) next.TestConnection();
        }

        public void Connect() {
            if (next != null) next.Connect();
        }

        public void Disconnect() {
            if (next != null) next.Disconnect();
        }

        public IDataAccess GetNext() {
            return next;
        }

        public void CancelQuery(IDataStatement statement) {
            if (next != null) next.CancelQuery(statement);
        }

        /// <summary>A copy of the query rewritten by the four modifiers and normalized (unique aliases), or the query itself
        /// when none changed it.</summary>
        public SqlParser RewriteQuery(SqlParser parser) {
            SqlParser copy = (SqlParser)parser.Clone();
            IFunctionResolver resolver = connection.GetFunctionResolver(copy.GetStatement());
            HavingAliasModifier having = new HavingAliasModifier(copy.GetSelect().GetColumns());
            ColumnAliasModifier aliases = new ColumnAliasModifier(copy, connection.GetBoolOption(DbOptions.SourceResolvesAliases, false));
            ServerFunctionModifier functions = new ServerFunctionModifier(resolver, copy);
            EmptyColumnModifier empty = new EmptyColumnModifier(copy, connection.GetBoolOption(DbOptions.SourceResolvesConstantColumns, false), connection);
            try {
                bool changed = having.Modify(copy);
                changed |= aliases.Modify(copy);
                changed |= functions.Modify(copy);
                changed |= empty.Modify(copy);
                if (changed) {
                    SqlParser.Normalize(copy, connection, new NormalizationOptionBuilder().Config(NormalizationOptions.FixUniqueAlias, true).Build());
                    return copy;
                }
                return parser;
            } catch (System.Exception ex) {
                throw new ConnectorException("FuncAliasContext", ExceptionFormatter.N(ex), ex);
            }
        }

        /// <summary>A SELECT of constants and no table: one row of its values (a column that is no constant is an error).</summary>
        public IResultSet ExecuteConstantQuery(SqlParser parser) {
            if (parser == null || parser.GetStatement() == null || parser.GetStatement().GetColumns() == null) {
                return null;
            }
            foreach (SqlColumn column in parser.GetStatement().GetColumns()) {
                if (!EvdeFen.Sql.SqlUtilities.IsConstantColumn(column)) {
                    throw new ConnectorException("Core", ErrorFactory.m("The table name is not specified."));
                }
            }
            IResultSet empty = new ResultFactory(connection, null).f(new ColumnInfo[0], new ObjectList()).W();
            POP rowState = new POP(connection, null, new ColumnInfo[0]);
            rowState.SetOption(DbOptions.SourceResolvesFunctions, "Disable");
            WrapperResultSet result = new WrapperResultSet(connection, parser.GetStatement(), empty);
            result.SetColumnResolver(new ColumnInfoBuilder(empty.GetMetadata()));
            result.SetRowState(rowState);
            result.SetUseAliases(false);
            result.Prepare();
            return result;
        }

        /// <summary>A UNION read by the next access and given back under the columns it came with, in the statement's table.</summary>
        private IResultSet ExecuteUnionQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
            SqlParser parser = statement.GetQuery().GetQuery();
            IResultSet result = next == null ? null : next.ExecuteQuery(statement, parameters, behavior);
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            foreach (ColumnInfo info in result.GetMetadata()) {
                SqlColumn column = new SqlGeneralColumn(new SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableAlias()), info.GetColumnName(), info.GetColumnAlias());
                column.SetMetadata(new SqlColumnMeta(info));
                columns.Add(column);
            }
            SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
            select.SetColumns(columns);
            SqlTable table = parser.GetStatement().GetTable();
            select.SetTable(table == null ? new SqlTable("DUMMY") : new SqlTable(table.GetName(), table.GetAlias()));
            return ReadThrough(result, select, true);
        }
    }
}
