// TableChecker, the third builder that PushdownAnalyzer.CreateResultSet tries, whose readable twin is 088's
// first-commit CrossApplyRewriter (the third in 088's list, over the same base): each CROSS APPLY of a table-valued function
// becomes an INNER JOIN of a one-column sub-select on a synthetic table (u tells its name, 088's
// HasSyntheticCrossApplyName, as JoinExecutorBase asks it); with a WITH clause the column is the cross-apply function
// (CrossApplyTableFunction's tag: OUTPARNUM, the output names, INPARNUM, the arguments, CA the CROSS APPLY text), without one
// the function itself as a row value (RowValueTerm's tag), refused for XMLTABLE/JSONTABLE/CSVTABLE, which need one (088's
// TableFunctionAccess.IsTableValuedFunction, held by no part of 089); an unqualified argument column takes the one table in
// scope, else it is ambiguous (ColumnResolver.Ox, 088's SelectBinder.ThrowAmbiguousColumn at the same place).
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class TableChecker : TableAggregateResolver {
        private const string TABLE_ALIAS_PREFIX = "_ca1234567890";
        private const int INTEGER_TYPE = 11;

        public TableChecker(ExecutionRequest request, IFunctionResolver resolver) : base(request, resolver) {
        }

        public static bool u(SqlTable table) {
            return table != null && table.GetName() != null && table.GetName().StartsWith(TABLE_ALIAS_PREFIX);
        }

        private static bool IsTableValuedFunction(string name) {
            return NameComparer.K(name, "XMLTABLE") || NameComparer.K(name, "JSONTABLE") || NameComparer.K(name, "CSVTABLE");
        }

        /// <summary>Qualifies the applies' arguments front to back, then rebuilds the chain back to front from the first apply
        /// that has no alias or no WITH clause (STRING_SPLIT without one gets a varchar(2000) column "value").</summary>
        private static SqlTable NormalizeCrossApplies(SqlTable table, List<string> tableNames, List<string[]> columnNames) {
            Stack<SqlCrossApply> applies = new Stack<SqlCrossApply>();
            for (SqlCrossApply apply = table.GetCrossApply(); apply != null; apply = apply.GetCrossApply()) {
                applies.Push(apply);
                QualifyParameters(apply.GetTableValuedFunction(), tableNames, columnNames);
                tableNames.Add(string.IsNullOrEmpty(apply.GetAlias()) ? apply.GetTableValuedFunction().GetColumnName() : apply.GetAlias());
                string[] columns = new string[apply.GetColumnDefinitions().Size()];
                for (int i = 0; i < columns.Length; i++) {
                    columns[i] = apply.GetColumnDefinitions().Get(i).ColumnName;
                }
                columnNames.Add(columns);
            }
            bool replaced = false;
            SqlCrossApply rebuilt = null;
            while (applies.Count > 0) {
                SqlCrossApply apply = applies.Pop();
                SqlCollection<SqlColumnDefinition> definitions = apply.GetColumnDefinitions();
                if (replaced || string.IsNullOrEmpty(apply.GetAlias()) || definitions.Size() == 0) {
                    if (definitions.Size() == 0 && NameComparer.K(apply.GetTableValuedFunction().GetColumnName(), "STRING_SPLIT")) {
                        SqlColumnDefinition value = new SqlColumnDefinition();
                        value.ColumnName = "value";
                        value.DataType = "varchar";
                        value.ColumnSize = "2000";
                        definitions.Add(value);
                    }
                    rebuilt = new SqlCrossApply(apply.GetTableValuedFunction(), apply.GetAlias(), definitions, rebuilt);
                    replaced = true;
                } else {
                    rebuilt = apply;
                }
                tableNames.RemoveAt(tableNames.Count - 1);
                columnNames.RemoveAt(columnNames.Count - 1);
            }
            if (!replaced) {
                return table;
            }
            return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), rebuilt, null);
        }

        private static void QualifyParameters(SqlFormulaColumn function, List<string> tableNames, List<string[]> columnNames) {
            SqlCollection<SqlExpression> parameters = function.GetParameters();
            for (int i = 0; i < parameters.Size(); i++) {
                SqlExpression original = parameters.Get(i);
                SqlExpression qualified = QualifyExpression(original, tableNames, columnNames);
                if (original != qualified) {
                    parameters[i] = qualified;
                }
            }
        }

        private static SqlExpression QualifyExpression(SqlExpression expression, List<string> tableNames, List<string[]> columnNames) {
            if (expression is SqlFormulaColumn) {
                QualifyParameters((SqlFormulaColumn)expression, tableNames, columnNames);
            } else if (expression is SqlGeneralColumn && !(expression is SqlWildcardColumn)) {
                SqlGeneralColumn column = (SqlGeneralColumn)expression;
                if (column.GetTable() == null) {
                    if (tableNames.Count > 1) {
                        ColumnResolver.Ox(column.GetColumnName(), null);
                    }
                    expression = new SqlGeneralColumn(new SqlTable(tableNames[0]), column.GetColumnName(), column.GetAlias(), column.GetValueExpr(), column.HasAlias());
                }
            }
            return expression;
        }

        /// <summary>The table with its applies turned into joins, or null when its join chain holds no CROSS APPLY.</summary>
        private static SqlTable RewriteTable(SqlTable table, Dialect dialect, SqlCollection<SqlValueExpression> parameterList, HashSet<string> aliases, List<string> tableNames, List<string[]> columnNames) {
            tableNames.Add(table.HasAlias() ? table.GetAlias() : table.GetName());
            columnNames.Add(new string[] { "*" });
            try {
                SqlJoin join = table.GetJoin();
                if (join != null) {
                    SqlTable joined = RewriteTable(join.GetTable(), dialect, parameterList, aliases, tableNames, columnNames);
                    if (joined != null) {
                        join = new SqlJoin(join.GetJoinType(), joined, join.GetCondition(), join.IsEach(), join.HasOuter());
                        if (!table.HasCrossApply()) {
                            return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), null, null);
                        }
                    }
                }
                if (!table.HasCrossApply()) {
                    return null;
                }
                table = NormalizeCrossApplies((SqlTable)table.Clone(), tableNames, columnNames);
                int count = 1;
                Stack<SqlCrossApply> applies = new Stack<SqlCrossApply>();
                for (SqlCrossApply apply = table.GetCrossApply(); apply != null; apply = apply.GetCrossApply()) {
                    applies.Push(apply);
                }
                int total = applies.Count;
                while (applies.Count > 0) {
                    SqlCrossApply apply = applies.Pop();
                    SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                    SqlFormulaColumn function = (SqlFormulaColumn)apply.GetTableValuedFunction().Clone();
                    string functionName;
                    string alias = apply.GetAlias();
                    if (string.IsNullOrEmpty(alias)) {
                        if (total > 1) {
                            throw new Exception("Table-valued function '" + function.GetColumnName() + "' in CROSS APPLY clause requires an alias");
                        }
                    } else {
                        aliases.Add(alias.ToLower());
                    }
                    SqlCollection<SqlColumnDefinition> definitions = apply.GetColumnDefinitions();
                    if (definitions.Size() > 0) {
                        parameters.Add(new SqlConstantColumn("OUTPARNUM", new SqlValueExpression(new SqlValue(INTEGER_TYPE, definitions.Size(), null))));
                        for (int i = 0; i < definitions.Size(); i++) {
                            string columnName = string.IsNullOrEmpty(alias) ? definitions.Get(i).ColumnName : alias + "." + definitions.Get(i).ColumnName;
                            parameters.Add(new SqlConstantColumn("P" + (i + 1), new SqlValueExpression(new SqlValue(SqlValueType.STRING, columnName))));
                        }
                        parameters.Add(new SqlConstantColumn("INPARNUM", new SqlValueExpression(new SqlValue(INTEGER_TYPE, function.GetParameters().Size(), null))));
                        foreach (SqlExpression parameter in function.GetParameters()) {
                            parameters.Add((SqlExpression)parameter.Clone());
                        }
                        string sql = SqlBuilder.CreateBuilder().BuildCrossApply(new SqlCrossApply(apply.GetTableValuedFunction(), apply.GetAlias(), apply.GetColumnDefinitions(), null));
                        if (sql == null) {
                            throw new Exception(CrossApplyTableFunction.CrossApplyErrorMessage);
                        }
                        parameters.Add(new SqlConstantColumn("CA", new SqlValueExpression(new SqlValue(SqlValueType.STRING, sql))));
                        functionName = CrossApplyTableFunction.ProviderTag;
                    } else {
                        if (IsTableValuedFunction(function.GetColumnName())) {
                            throw new Exception("Cross apply table valued function '" + function.GetColumnName() + "' should be used with WITH clause.");
                        }
                        parameters.Add(function);
                        functionName = RowValueTerm.RowValueTag;
                    }
                    SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                    columns.Add(new SqlFormulaColumn(functionName, function.GetAlias(), parameters));
                    SqlSelectStatement select = new SqlSelectStatement(dialect);
                    select.SetParameterList(parameterList);
                    select.SetColumns(columns);
                    select.SetTable(new SqlTable("#dummy", alias));
                    // Each apply is an INNER JOIN in front of the previous join; the first apply ends outermost.
                    SqlTable nested = new SqlTable(null, null, TABLE_ALIAS_PREFIX + count++, alias, join, null, select, null, null, null);
                    join = new SqlJoin(JoinType.INNER, nested, null);
                }
                return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), null, null);
            } finally {
                tableNames.RemoveAt(tableNames.Count - 1);
                columnNames.RemoveAt(columnNames.Count - 1);
            }
        }

        protected override SqlQueryStatement BuildStatement(ExecutionRequest request) {
            SqlQueryStatement query = request.GetQuery().GetQuery().GetSelect();
            if (!(query is SqlSelectStatement)) {
                return null;
            }
            SqlTable table = query.GetTable();
            query = (SqlQueryStatement)query.Clone();
            table = RewriteTable(table, query.GetDialectProcessor(), query.GetParameterList(), new HashSet<string>(), new List<string>(), new List<string[]>());
            if (table == null) {
                return null;
            }
            query.SetTable(table);
            return query;
        }

        /// <summary>Always run without a nested query (088's CreateCall passes false).</summary>
        protected override QueryResult CreateResult(ExecutionScope scope, ExecutionRequest request, bool cached) {
            return base.CreateResult(scope, request, false);
        }
    }
}
