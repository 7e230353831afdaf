// AsteriskExpander: * and table.* of a SELECT replaced by the columns of their tables, like 088's WildcardExpander
// (ExpandStatement/ExpandSelect, its readable twin at the same call sites). i(parser, statement) takes the tables'
// columns from the statement (GetResolvedSources, 088's executor.GetTableCache()); W(parser, columnSets, statement)
// from the column sets given (keys: table names in lower case), else from the statement. Pseudo columns are left
// out; a column is named through its table's alias; the FROM table with its chain of joins (the engine's SELECT holds
// one), nested FROM queries, joins, CROSS APPLY columns, a top-level
// EXISTS or IN sub-query of WHERE or HAVING and both sides of a UNION are expanded; a table the sets do not hold
// adds nothing, and without sets the statement stays as it is.
using EvdeFen.Sql;

namespace ODataProvider {
    internal static class AsteriskExpander {
        public static SqlParser i(SqlParser parser, StatementBase statement) {
            return W(parser, null, statement);
        }

        public static SqlParser W(SqlParser parser, KeyValueMap<string, ColumnSet> columnSets, StatementBase statement) {
            if (parser.GetSelect() != null && HasWildcards(parser.GetSelect())) {
                SqlQueryStatement expanded = ExpandQuery(parser.GetSelect(), columnSets, statement);
                return new SqlParser(parser.GetOriginal(), expanded, parser.GetStatementType());
            }
            return parser;
        }

        private static string Key(string name) { return name == null ? null : name.ToLower(); }

        // A table without an alias goes by its name (the engine's SqlTable keeps no alias then).
        private static string Key(SqlTable table) { return Key(table.HasAlias() ? table.GetAlias() : table.GetName()); }

        private static bool HasWildcards(SqlQueryStatement statement) {
            return (statement is SqlSelectStatement && SelectHasWildcards((SqlSelectStatement)statement))
                || (statement is SqlSelectUnionStatement && (HasWildcards(((SqlSelectUnionStatement)statement).GetLeft()) || HasWildcards(((SqlSelectUnionStatement)statement).GetRight())));
        }

        private static bool SelectHasWildcards(SqlSelectStatement statement) {
            return statement.IsAsteriskQuery() || TableHasWildcards(statement.GetTable()) || ConditionHasWildcards(statement.GetCriteria()) || ConditionHasWildcards(statement.GetHavingClause());
        }

        private static bool TableHasWildcards(SqlTable table) {
            bool result = false;
            if (table != null) {
                if (table.IsNestedQueryTable()) {
                    result = HasWildcards(table.GetQuery());
                }
                while (!result && table.HasJoin()) {
                    table = table.GetJoin().GetTable();
                    result = TableHasWildcards(table);
                }
            }
            return result;
        }

        private static bool ConditionHasWildcards(SqlConditionNode condition) {
            if (condition is SqlConditionExists) return HasWildcards(((SqlConditionExists)condition).GetSubQuery());
            if (condition is SqlConditionInSelect) return HasWildcards(((SqlConditionInSelect)condition).GetRightQuery());
            return false;
        }

        private static SqlTable ExpandTable(SqlTable source, KeyValueMap<string, ColumnSet> columnSets, StatementBase statement, KeyValueMap<string, SqlCollection<SqlColumn>> tableColumns, ItemList2<string> tableOrder) {
            SqlTable result = source;
            if (source.IsNestedQueryTable()) {
                SqlQueryStatement query = ExpandQuery(source.GetQuery(), columnSets, statement);
                string key = Key(source.GetAlias());
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                foreach (SqlColumn column in query.GetColumns()) {
                    // The inner tables are not seen outside: the sub-query's alias and the inner column's alias name it.
                    columns.Add(new SqlGeneralColumn(new SqlTable(result.GetAlias()), column.GetAlias()));
                }
                tableOrder.Add(key);
                tableColumns[key] = columns;
                result = new SqlTable((string)null, (string)null, source.GetName(), source.GetAlias(), source.GetJoin(), source.GetNestedJoin(), query, source.GetTableValueFunction(), source.GetCrossApply(), source.GetPivot());
            } else if (source.IsNestedJoinTable()) {
                ExpandTable(source.GetNestedJoin(), columnSets, statement, tableColumns, tableOrder);
            } else {
                string name = Key(source.GetName());
                if (columnSets != null && name != null && columnSets.ContainsKey(name)) {
                    ColumnSet set = columnSets.N(name);
                    SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                    for (int i = 0; i < set.Size(); i++) {
                        ColumnInfo info = set.S(i);
                        if (StringUtil.TL(info.GetExtraInfo("IsPseudoColumn"), "true")) {
                            continue;
                        }
                        string qualifier = info.GetExtraInfo("InternalTableName");
                        if (StringUtil.Nm(qualifier)) {
                            qualifier = info.GetTableName();
                        }
                        // A column of another internal table is still qualified by this table; an alias always wins.
                        if (!StringUtil.TL(qualifier, name)) {
                            qualifier = source.GetName();
                        }
                        if (source.HasAlias()) {
                            qualifier = source.GetAlias();
                        }
                        columns.Add(new SqlGeneralColumn(new SqlTable(qualifier), info.GetColumnName()));
                    }
                    string key = Key(source);
                    tableOrder.Add(key);
                    tableColumns[key] = columns;
                    for (SqlCrossApply apply = source.GetCrossApply(); apply != null; apply = apply.GetCrossApply()) {
                        SqlCollection<SqlColumn> applied = new SqlCollection<SqlColumn>();
                        foreach (SqlColumnDefinition definition in apply.GetColumnDefinitions()) {
                            applied.Add(new SqlGeneralColumn(apply.GetPseudoTable(), definition.ColumnName));
                        }
                        string applyKey = Key(apply.GetAlias());
                        tableOrder.Add(applyKey);
                        tableColumns[applyKey] = applied;
                    }
                }
            }
            if (source.HasJoin()) {
                SqlJoin join = source.GetJoin();
                // The joined tables' columns are merged afterwards: a key already held keeps the first table's columns.
                KeyValueMap<string, SqlCollection<SqlColumn>> joinColumns = new KeyValueMap<string, SqlCollection<SqlColumn>>();
                ItemList2<string> joinOrder = new ItemList2<string>();
                SqlTable joined = ExpandTable(join.GetTable(), columnSets, statement, joinColumns, joinOrder);
                join = new SqlJoin(join.GetJoinType(), joined, join.GetCondition(), join.IsEach(), join.HasOuter());
                result = new SqlTable(result.GetCatalog(), result.GetSchema(), result.GetName(), result.GetAlias(), join, result.GetNestedJoin(), result.GetQuery(), result.GetTableValueFunction(), result.GetCrossApply(), result.GetPivot());
                foreach (string key in joinOrder) {
                    if (!tableColumns.ContainsKey(key)) {
                        tableColumns[key] = joinColumns.N(key);
                        tableOrder.Add(key);
                    }
                }
            }
            return result;
        }

        private static SqlQueryStatement ExpandQuery(SqlQueryStatement query, KeyValueMap<string, ColumnSet> columnSets, StatementBase statement) {
            if (query is SqlSelectStatement && HasWildcards(query)) {
                SqlSelectStatement select = (SqlSelectStatement)query;
                if (columnSets == null && statement != null) {
                    columnSets = statement.GetResolvedSources();
                }
                if (columnSets == null || columnSets.Count <= 0) {
                    return query;
                }
                KeyValueMap<string, SqlCollection<SqlColumn>> tableColumns = new KeyValueMap<string, SqlCollection<SqlColumn>>();
                ItemList2<string> tableOrder = new ItemList2<string>();
                // The engine's SELECT reads one table with its chain of joins.
                SqlTable table = select.GetTable() == null ? null : ExpandTable(select.GetTable(), columnSets, statement, tableColumns, tableOrder);
                SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                foreach (SqlColumn column in select.GetColumns()) {
                    if (!(column is SqlWildcardColumn)) {
                        columns.Add(column);
                    } else if (column.GetTable() != null) {
                        string key = Key(column.GetTable());
                        // A name that is no alias is retried through the table the statement resolves it to.
                        if (!tableColumns.ContainsKey(key)) {
                            key = Key(query.GetResolvedTable(key).GetAlias());
                        }
                        if (tableColumns.ContainsKey(key)) {
                            foreach (SqlColumn expanded in tableColumns.N(key)) columns.Add(expanded);
                        }
                    } else {
                        foreach (string key in tableOrder) {
                            foreach (SqlColumn expanded in tableColumns.N(key)) columns.Add(expanded);
                        }
                    }
                }
                SqlConditionNode criteria = ExpandCondition(select.GetCriteria(), columnSets, statement);
                SqlConditionNode having = ExpandCondition(select.GetHavingClause(), columnSets, statement);
                SqlSelectStatement result = new SqlSelectStatement(columns, having, criteria, select.GetOrderBy(), select.GetGroupBy(), select.GetEachGroupBy(), table, select.GetParameterList(), select.GetFromLast(), select.GetLimitExpr(), select.GetOffsetExpr(), select.IsDistinct(), select.GetDialectProcessor());
                return result;
            }
            if (query is SqlSelectUnionStatement && HasWildcards(query)) {
                SqlSelectUnionStatement union = (SqlSelectUnionStatement)query;
                SqlSelectUnionStatement result = new SqlSelectUnionStatement(ExpandQuery(union.GetLeft(), columnSets, statement), union.GetDialectProcessor());
                result.SetUnionType(union.GetUnionType());
                result.SetRight(ExpandQuery(union.GetRight(), columnSets, statement));
                return result;
            }
            return query;
        }

        /// <summary>Only a top-level EXISTS or IN sub-query is expanded, not one under AND or OR (as 088's).</summary>
        private static SqlConditionNode ExpandCondition(SqlConditionNode condition, KeyValueMap<string, ColumnSet> columnSets, StatementBase statement) {
            if (condition is SqlConditionExists) {
                return new SqlConditionExists(ExpandQuery(((SqlConditionExists)condition).GetSubQuery(), columnSets, statement));
            }
            if (condition is SqlConditionInSelect) {
                SqlConditionInSelect inSelect = (SqlConditionInSelect)condition;
                return new SqlConditionInSelect(inSelect.GetLeft(), ExpandQuery(inSelect.GetRightQuery(), columnSets, statement), inSelect.IsAll(), inSelect.GetOperator());
            }
            return condition;
        }
    }
}
