// SqlDataAccess's four rewrites, which SqlDataAccess.RewriteQuery runs on a SELECT before it goes down the chain:
// 087's HavingAliasModifier, ColumnAliasModifier, ServerFunctionModifier and EmptyColumnModifier (with the column mapping of
// 087's Normalizer.NormalizeColumn), which no 088 file holds, as 089's copy of them (Pdn.Modifiers.cs) gives them over
// the shared engine's SqlModifier, names compared as 088 compares them (StringUtil.Iq).
using EvdeFen.Sql;

namespace DataAccess {
    /// <summary>The column mapping the modifiers share.</summary>
    internal static class ColumnAliasing {
        /// <summary>The column's expression without its alias (087's ColumnBuilder.WithExpression(column).Build()).</summary>
        public static SqlExpression Unaliased(SqlExpression expression) {
            if (expression is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)expression;
                return formula.HasAlias() ? new SqlFormulaColumn(formula.GetColumnName(), formula.GetParameters(), formula.GetOverClause()) : expression;
            }
            if (expression is SqlWildcardColumn) {
                return new SqlWildcardColumn(((SqlWildcardColumn)expression).GetTable());
            }
            if (expression is SqlGeneralColumn) {
                return new SqlGeneralColumn(((SqlGeneralColumn)expression).GetTable(), ((SqlGeneralColumn)expression).GetColumnName());
            }
            if (expression is SqlConstantColumn) {
                return new SqlConstantColumn((SqlValueExpression)((SqlConstantColumn)expression).GetExpr());
            }
            return expression;
        }

        /// <summary>A column mapped onto the entry of the list it names (its name is the entry's alias or the other way
        /// round, in matching tables), through formula parameters and operands; an aliased plain column loses its alias.
        /// The column itself comes back when nothing matches.</summary>
        public static SqlColumn NormalizeColumn(SqlColumn column, SqlCollection<SqlColumn> columns) {
            if (column is SqlFormulaColumn) {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
                bool changed = false;
                foreach (SqlExpression parameter in formula.GetParameters()) {
                    SqlExpression mapped = parameter is SqlColumn ? NormalizeColumn((SqlColumn)parameter, columns)
                        : parameter is SqlConditionNode ? NormalizeCondition((SqlConditionNode)parameter, columns) : parameter;
                    changed |= mapped != parameter;
                    parameters.Add(mapped);
                }
                return changed ? new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters, formula.GetOverClause()) : formula;
            }
            if (column is SqlOperationColumn) {
                SqlOperationExpression operation = (SqlOperationExpression)column.GetExpr();
                SqlExpression left = operation.GetLeft() is SqlColumn ? NormalizeColumn((SqlColumn)operation.GetLeft(), columns) : operation.GetLeft();
                SqlExpression right = operation.GetRight() is SqlColumn ? NormalizeColumn((SqlColumn)operation.GetRight(), columns) : operation.GetRight();
                return new SqlOperationColumn(column.GetAlias(), new SqlOperationExpression(operation.GetOperator(), left, right));
            }
            if (column is SqlWildcardColumn || !(column is SqlGeneralColumn)) {
                return column;
            }
            if (column.HasAlias()) {
                return new SqlGeneralColumn(column.GetTable(), column.GetColumnName());
            }
            SqlColumn found = null;
            foreach (SqlColumn candidate in columns) {
                if (ColumnsMatch(column, candidate)) {
                    found = candidate;
                    break;
                }
            }
            if (found is SqlGeneralColumn) {
                return new SqlGeneralColumn(column.GetTable() ?? found.GetTable(), found.GetColumnName());
            }
            if (found is SqlFormulaColumn && found.HasAlias()) {
                return new SqlFormulaColumn(found.GetColumnName(), found.GetAlias(), ((SqlFormulaColumn)found).GetParameters(), false, ((SqlFormulaColumn)found).GetOverClause());
            }
            return found ?? column;
        }

        // 087's Normalizer.NormalizeCondition.
        private static SqlConditionNode NormalizeCondition(SqlConditionNode node, SqlCollection<SqlColumn> columns) {
            if (node is SqlCondition) {
                SqlCondition condition = (SqlCondition)node;
                SqlExpression left = condition.GetLeft() is SqlConditionNode ? NormalizeCondition((SqlConditionNode)condition.GetLeft(), columns) : condition.GetLeft();
                SqlExpression right = condition.GetRight() is SqlConditionNode ? NormalizeCondition((SqlConditionNode)condition.GetRight(), columns) : condition.GetRight();
                return new SqlCondition(left, condition.GetLogicOp(), right);
            }
            if (node is SqlConditionNot && ((SqlConditionNot)node).GetCondition() is SqlConditionNode) {
                return new SqlConditionNot(NormalizeCondition((SqlConditionNode)((SqlConditionNot)node).GetCondition(), columns));
            }
            if (node is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria)node;
                SqlExpression left = criteria.GetLeft() is SqlColumn ? NormalizeColumn((SqlColumn)criteria.GetLeft(), columns) : criteria.GetLeft();
                SqlExpression right = criteria.GetRight() is SqlColumn ? NormalizeColumn((SqlColumn)criteria.GetRight(), columns) : criteria.GetRight();
                return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right);
            }
            return node;
        }

        /// <summary>Tables match when either is missing or one's name is the other's alias; columns when their tables
        /// match and one's name is the other's alias.</summary>
        private static bool ColumnsMatch(SqlColumn a, SqlColumn b) {
            SqlTable ta = a.GetTable(), tb = b.GetTable();
            bool tables = ta == null || tb == null || StringUtil.Iq(ta.GetName(), tb.GetAlias()) || StringUtil.Iq(tb.GetName(), ta.GetAlias());
            return tables && (StringUtil.Iq(a.GetColumnName(), b.GetAlias()) || StringUtil.Iq(b.GetColumnName(), a.GetAlias()));
        }

        /// <summary>True in the statement Modify was given (not a sub-query of one of its clauses).</summary>
        public static bool IsTopLevel(SqlModifierStatuses statuses) {
            return statuses.BreakIfNull() || statuses.Current().Clause == CLAUSE_TYPE.NONE;
        }
    }

    /// <summary>An unqualified name in HAVING that is a select column's alias reads that column's expression.</summary>
    internal sealed class HavingAliasModifier : SqlModifier {
        private SqlCollection<SqlColumn> aliasColumns;

        // 087's HavingAliasModifier.HavingAliasModifier.
        public HavingAliasModifier(SqlCollection<SqlColumn> columns) {
            foreach (SqlColumn column in columns) {
                if (column.HasAlias()) {
                    (aliasColumns ?? (aliasColumns = new SqlCollection<SqlColumn>())).Add(column);
                }
            }
        }

        // 087's HavingAliasModifier.Visit.
        protected override SqlColumn Visit(SqlColumn column) {
            if (aliasColumns == null || !ColumnAliasing.IsTopLevel(_statuses) || _clause != CLAUSE_TYPE.HAVING) {
                return column;
            }
            if (column is SqlGeneralColumn) {
                if (column.GetTable() != null) {
                    return column;
                }
                foreach (SqlColumn aliased in aliasColumns) {
                    if (StringUtil.Iq(aliased.GetAlias(), column.GetColumnName())) {
                        return (SqlColumn)ColumnAliasing.Unaliased(aliased);
                    }
                }
                return column;
            }
            return base.Visit(column);
        }
    }

    /// <summary>Select-list and HAVING columns mapped onto the select list's plain and constant columns (unless the source
    /// resolves aliases itself); a HAVING name that is a formula's alias reads the formula.</summary>
    internal class ColumnAliasModifier : SqlModifier {
        private readonly bool sourceResolvesAliases;
        private readonly SqlCollection<SqlColumn> plainColumns = new SqlCollection<SqlColumn>();
        private readonly SqlCollection<SqlFormulaColumn> formulaColumns = new SqlCollection<SqlFormulaColumn>();

        // 087's ColumnAliasModifier.ColumnAliasModifier.
        public ColumnAliasModifier(SqlParser parser, bool sourceResolvesAliases) {
            this.sourceResolvesAliases = sourceResolvesAliases;
            foreach (SqlColumn column in parser.GetStatement().GetColumns()) {
                if (column is SqlGeneralColumn || column is SqlConstantColumn) {
                    plainColumns.Add(column);
                } else if (column is SqlFormulaColumn) {
                    formulaColumns.Add((SqlFormulaColumn)column);
                }
            }
        }

        // 087's ColumnAliasModifier.Visit.
        protected override SqlColumn Visit(SqlColumn column) {
            if (!ColumnAliasing.IsTopLevel(_statuses) || !(column is SqlGeneralColumn)) {
                return column;
            }
            if (_clause == CLAUSE_TYPE.COLUMNS) {
                return sourceResolvesAliases ? column : ColumnAliasing.NormalizeColumn(column, plainColumns);
            }
            if (_clause == CLAUSE_TYPE.HAVING) {
                foreach (SqlFormulaColumn formula in formulaColumns) {
                    if (formula.HasAlias() && StringUtil.Iq(formula.GetAlias(), column.GetColumnName())) {
                        return new SqlFormulaColumn(formula.GetColumnName(), formula.GetParameters(), formula.GetOverClause());
                    }
                }
                if (!sourceResolvesAliases) {
                    column = ColumnAliasing.NormalizeColumn(column, plainColumns);
                    if (column.HasAlias()) {
                        column = (SqlColumn)ColumnAliasing.Unaliased(column);
                    }
                }
            }
            return column;
        }
    }

    /// <summary>Select-list functions the source cannot evaluate replaced by the columns they read (the function is applied
    /// once the rows are back); known aggregates and evaluable functions stay, each column once. A removed function's alias
    /// named in GROUP BY or ORDER BY reads the function.</summary>
    internal sealed class ServerFunctionModifier : SqlModifier {
        private readonly IFunctionResolver resolver;
        private readonly SqlTable table;
        private readonly SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();

        // 087's ServerFunctionModifier.ServerFunctionModifier.
        public ServerFunctionModifier(IFunctionResolver resolver, SqlParser parser) {
            this.resolver = resolver;
            this.table = parser.GetStatement().GetTable();
            foreach (SqlColumn column in parser.GetStatement().GetColumns()) {
                if (column is SqlGeneralColumn || column is SqlConstantColumn) {
                    columns.Add(column);
                }
            }
        }

        // 087's ServerFunctionModifier.Evaluable.
        private bool Evaluable(SqlExpression expression) {
            if (expression is SqlOperationColumn) {
                SqlOperationExpression operation = (SqlOperationExpression)((SqlOperationColumn)expression).GetExpr();
                return Evaluable(operation.GetLeft()) && Evaluable(operation.GetRight());
            }
            if (expression is SqlCondition) {
                return Evaluable(((SqlCondition)expression).GetLeft()) && Evaluable(((SqlCondition)expression).GetRight());
            }
            if (expression is SqlConditionNot) {
                return Evaluable(((SqlConditionNot)expression).GetCondition());
            }
            if (expression is SqlCriteria) {
                return Evaluable(((SqlCriteria)expression).GetLeft()) && Evaluable(((SqlCriteria)expression).GetRight());
            }
            if (expression is SqlFormulaColumn) {
                return resolver.IsServerSideFunction(table, (SqlFormulaColumn)expression);
            }
            return true;
        }

        // 087's ServerFunctionModifier.Visit(list).
        protected override SqlCollection<T> Visit<T>(SqlCollection<T> list) {
            if (_clause != CLAUSE_TYPE.COLUMNS || !ColumnAliasing.IsTopLevel(_statuses)) {
                return list;
            }
            SqlCollection<T> result = new SqlCollection<T>();
            bool changed = false;
            foreach (T element in list) {
                SqlColumn column = element as SqlColumn;
                bool keep = !(element is SqlFormulaColumn) || EvdeFen.Sql.SqlUtilities.IsKnownAggragation(column.GetColumnName()) || Evaluable(column);
                if (keep) {
                    AddOnce(result, column);
                    continue;
                }
                foreach (SqlColumn read in ReadColumns(column)) {
                    AddOnce(result, read);
                }
                if (column.HasAlias()) {
                    ResolveAlias((SqlQueryStatement)_statement, column);
                }
                changed = true;
            }
            return changed ? result : list;
        }

        /// <summary>A column is added unless a plain column of the same alias, name and table is there already.</summary>
        private static void AddOnce<T>(SqlCollection<T> list, SqlColumn column) {
            foreach (T held in list) {
                SqlColumn other = held as SqlColumn;
                if (other is SqlGeneralColumn && StringUtil.Iq(column.GetAlias(), other.GetAlias()) && StringUtil.Iq(column.GetColumnName(), other.GetColumnName())
                    && ((column.GetTable() == null && other.GetTable() == null) || (column.GetTable() != null && other.GetTable() != null
                        && StringUtil.Iq(column.GetTable().GetAlias(), other.GetTable().GetAlias()) && StringUtil.Iq(column.GetTable().GetName(), other.GetTable().GetName())))) {
                    return;
                }
            }
            list.Add((T)(object)column);
        }

        /// <summary>GROUP BY terms (top level) and ORDER BY terms naming the removed function's alias read the function.</summary>
        private static void ResolveAlias(SqlQueryStatement query, SqlColumn function) {
            SqlExpression replacement = ColumnAliasing.Unaliased(function);
            SqlCollection<SqlExpression> groupBy = query.GetGroupBy();
            for (int i = 0; groupBy != null && i < groupBy.Size(); i++) {
                if (groupBy.Get(i) is SqlGeneralColumn && StringUtil.Iq(((SqlGeneralColumn)groupBy.Get(i)).GetAlias(), function.GetAlias())) {
                    groupBy.Set(i, replacement);
                }
            }
            SqlCollection<SqlOrderSpec> orderBy = query.GetOrderBy();
            for (int i = 0; orderBy != null && i < orderBy.Size(); i++) {
                SqlOrderSpec spec = orderBy.Get(i);
                if (spec.GetExpr() is SqlGeneralColumn && StringUtil.Iq(((SqlGeneralColumn)spec.GetExpr()).GetAlias(), function.GetAlias())) {
                    orderBy.Set(i, new SqlOrderSpec(replacement, spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls()));
                }
            }
        }

        /// <summary>The columns an expression reads (an evaluable column itself), mapped onto the statement's columns.</summary>
        private SqlCollection<SqlColumn> ReadColumns(SqlExpression expression) {
            SqlCollection<SqlColumn> list = new SqlCollection<SqlColumn>();
            if (expression is SqlColumn && Evaluable(expression)) {
                list.Add((SqlColumn)expression);
                return list;
            }
            if (expression is SqlFormulaColumn) {
                foreach (SqlExpression parameter in ((SqlFormulaColumn)expression).GetParameters()) {
                    list.AddRange(ReadColumns(parameter));
                }
                return list;
            }
            if (expression is SqlOperationColumn) {
                expression = ((SqlOperationColumn)expression).GetExpr();
            }
            if (expression is SqlOperationExpression) {
                list.AddRange(ReadColumns(((SqlOperationExpression)expression).GetLeft()));
                // Only the right operand's columns are mapped onto the statement's (as 087 does).
                foreach (SqlColumn column in ReadColumns(((SqlOperationExpression)expression).GetRight())) {
                    list.Add(ColumnAliasing.NormalizeColumn(column, columns));
                }
                return list;
            }
            if (expression is SqlGeneralColumn) {
                list.Add(ColumnAliasing.NormalizeColumn((SqlGeneralColumn)expression, columns));
                return list;
            }
            SqlExpression[] sides = expression is SqlCriteria ? new SqlExpression[] { ((SqlCriteria)expression).GetLeft(), ((SqlCriteria)expression).GetRight() }
                : expression is SqlCondition ? new SqlExpression[] { ((SqlCondition)expression).GetLeft(), ((SqlCondition)expression).GetRight() }
                : expression is SqlConditionNot ? new SqlExpression[] { ((SqlConditionNot)expression).GetCondition() } : new SqlExpression[0];
            foreach (SqlExpression side in sides) {
                foreach (SqlColumn column in ReadColumns(side)) {
                    list.Add(ColumnAliasing.NormalizeColumn(column, columns));
                }
            }
            return list;
        }
    }

    /// <summary>Constant select columns dropped (unless the source resolves them or the statement reads no table); a
    /// select list left empty gets one column: the first key column of a source table (else its first column, else the
    /// constant 1 named COLUMN0), or the first column of a sub-query.</summary>
    internal sealed class EmptyColumnModifier : SqlModifier {
        private readonly IDataConnection connection;
        private readonly bool keepConstants;
        private readonly SqlParser parser;
        private readonly bool noTable;

        // 087's EmptyColumnModifier.EmptyColumnModifier.
        public EmptyColumnModifier(SqlParser parser, bool keepConstants, IDataConnection connection) {
            this.parser = parser;
            this.keepConstants = keepConstants;
            this.connection = connection;
            SqlStatement statement = parser.GetStatement();
            noTable = statement != null && (statement.GetTable() == null || EvdeFen.Sql.SqlUtilities.IsNoTable(statement.GetTable().GetName()));
        }

        // 087's EmptyColumnModifier.Visit(list).
        protected override SqlCollection<T> Visit<T>(SqlCollection<T> list) {
            if (_clause != CLAUSE_TYPE.COLUMNS || !ColumnAliasing.IsTopLevel(_statuses)) {
                return list;
            }
            SqlCollection<T> kept = new SqlCollection<T>();
            bool changed = false;
            foreach (T element in list) {
                if (element is SqlConstantColumn && !keepConstants && !noTable) {
                    changed = true;
                    continue;
                }
                kept.Add(element);
            }
            if ((!changed && list.Size() != 0) || kept.Size() > 0) {
                return changed ? kept : list;
            }
            SqlTable table = parser.GetStatement().GetTable();
            SqlColumn placeholder = new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));
            if (connection != null && table == null) {
                return kept;
            }
            if (connection != null && table.IsSourceTable()) {
                ColumnInfo[] infos = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                ColumnInfo chosen = System.Array.Find(infos, info => info.GetIsKey()) ?? (infos.Length > 0 ? infos[0] : null);
                if (chosen != null) {
                    placeholder = new SqlGeneralColumn(table, chosen.GetColumnName(), chosen.GetColumnName());
                }
            } else if (connection != null) {
                SqlCollection<SqlColumn> inner = table.GetQuery().GetColumns();
                if (inner == null || inner.Size() == 0) {
                    return kept;
                }
                placeholder = new SqlGeneralColumn(table, inner.Get(0).GetAlias());
            }
            kept.Add((T)(object)placeholder);
            return kept;
        }
    }
}
