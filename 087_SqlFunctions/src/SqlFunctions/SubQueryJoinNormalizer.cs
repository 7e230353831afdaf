/*
 * Replaces the table reference on alias-qualified columns with the matching table object from the
 * statement's own table list, across the select list, join chain, WHERE, HAVING, GROUP BY and
 * ORDER BY. Apply splits unions, runs NestedQueryVisitor, then builds one QualifierContext from
 * SqlUtilities.GetTables and hands it to NormalizeSelect. Subqueries in the select list and inside
 * EXISTS are walked with that same context, so their aliases resolve against the outer statement's
 * tables. Nested join tables go back through Apply wrapped in a temporary select.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class SubQueryJoinNormalizer : ChainedNormalizer {
        private static ITableMatch tableMatcher = new TableMatcher(true);

        internal sealed class QualifierContext : ExpressionRewriter2 {
            bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return CanQualify(expression, parent); }
            EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return Qualify(expression, parent); }
            private readonly SqlCollection<SqlTable> tables;
            private readonly SqlCollection<SqlColumn> columns;
            /// <summary>
            /// Set through ForClause; the value stays on the shared context until the next
            /// ForClause call.
            /// </summary>
            private CLAUSE_TYPE clause;
            private SubQueryJoinNormalizer owner;
            private IDataMetadata metadata;


            public QualifierContext(SqlCollection<SqlTable> memberlist, SqlCollection<SqlColumn> clist, SubQueryJoinNormalizer owner, IDataMetadata metadata) {
                tables = memberlist;
                columns = clist;
                this.owner = owner;
                this.metadata = metadata;
            }

            public QualifierContext ForClause(CLAUSE_TYPE clause) {
                this.clause = clause;
                return this;
            }

            /// <summary>
            /// Accepts every EXISTS node, so Qualify can walk its subquery, and columns qualified
            /// by a table with neither schema nor catalog.
            /// </summary>
            public bool CanQualify(SqlExpression expression, SqlExpression parent) {
                if (expression is SqlConditionExists) {
                    return true;
                }

                if (!(expression is SqlGeneralColumn && ((SqlGeneralColumn) expression).GetTable() != null)) {
                    return false;
                }
                SqlTable targetTable = ((SqlGeneralColumn) expression).GetTable();
                if (targetTable.GetSchema() != null || targetTable.GetCatalog() != null) {
                    return false;
                }

                // Avoid aliases that mask column names for ORDER BY, GROUP BY, and HAVING clauses
                if (clause == CLAUSE_TYPE.ORDERBY || clause == CLAUSE_TYPE.GROUPBY || clause == CLAUSE_TYPE.HAVING) {
                    bool hasAlias = false;
                    SqlGeneralColumn generalcolumn = (SqlGeneralColumn) expression;
                    foreach (SqlColumn column in columns) {
                        if (column.HasAlias() && StringUtil2.ch(column.GetAlias(), generalcolumn.GetColumnName())) {
                            hasAlias = true;
                            break;
                        }
                    }
                    if (hasAlias) {
                        return false;
                    }
                }
                return true;
            }

            public SqlExpression Qualify(SqlExpression somedata, SqlExpression nextdata) {
                if (somedata is SqlConditionExists) {
                    // The subquery is normalized in place with this same context and the EXISTS
                    // node itself is returned, so the rewrite helper sees no replacement.
                    owner.NormalizeSelect((SqlSelectStatement) ((SqlConditionExists) somedata).GetSubQuery(), this, this.metadata);
                    return somedata;
                }
                SqlGeneralColumn column = (SqlGeneralColumn) somedata;
                SqlTable targetTable = null;
                // The first table whose alias passes StringUtil2.ch wins; an alias not in the list
                // leaves the column as it is.
                foreach (SqlTable table in tables) {
                    if (StringUtil2.ch(column.GetTable().GetAlias(), table.GetAlias())) {
                        targetTable = table;
                        break;
                    }
                }
                if (targetTable == null) {
                    return column;
                }
                if (column.HasAlias()) {
                    return new ColumnBuilder().WithExpression(column).WithTable(targetTable).WithAlias(column.GetAlias()).Build();
                }
                return new ColumnBuilder().WithExpression(column).WithTable(targetTable).Build();
            }
        }

        public SubQueryJoinNormalizer(ChainedNormalizer delegator, IList<Exception> warnings) : base(delegator, warnings) {
        }

        public override void Apply(SqlStatement statement, IDataMetadata metadata) {
            if (!(statement is SqlQueryStatement)) {
                return;
            }
            if (statement is SqlSelectUnionStatement) {
                Apply(((SqlSelectUnionStatement) statement).GetLeft(), metadata);
                Apply(((SqlSelectUnionStatement) statement).GetRight(), metadata);
                return;
            }
            SqlSelectStatement select = (SqlSelectStatement) statement;
            NestedQueryVisitor performModifierInstance = new NestedQueryVisitor(this, Errors, metadata);
            statement.Accept(performModifierInstance);
            if (select.GetTable() == null) {
                return;
            }
            // The context keeps the select list as well as the tables, for the alias check that
            // CanQualify makes in HAVING, GROUP BY and ORDER BY.
            QualifierContext fixColumnNameInTableVisitor = new QualifierContext(SqlUtilities.GetTables(select, tableMatcher), select.GetColumns(), this, metadata);
            NormalizeSelect(select, fixColumnNameInTableVisitor, metadata);
        }

        private void NormalizeSelect(SqlSelectStatement select, QualifierContext fixColumnNameInTableVisitor, IDataMetadata metadata) {
            SqlCollection<SqlColumn> columns = select.GetColumns();
            SqlCollection<SqlColumn> newColumns = new SqlCollection<SqlColumn>();
            for (int i = 0; i < columns.Size(); i++) {
                SqlColumn column = columns.Get(i);
                // A subquery column is normalized in place with the outer context and kept as the
                // same object; other columns may be replaced by rewritten copies.
                if (column is SqlSubQueryColumn) {
                    SqlQueryStatement query = ((SqlSubQueryExpression) column.GetExpr()).GetQuery();
                    NormalizeSelect((SqlSelectStatement) query, fixColumnNameInTableVisitor, metadata);
                    newColumns.Add(column);
                } else {
                    SqlColumn newColumn = (SqlColumn) SqlRewriteHelpers.RewriteExpression(column, null, fixColumnNameInTableVisitor);
                    newColumns.Add(newColumn);
                }
            }
            select.SetColumns(newColumns);

            SqlTable table = select.GetTable();
            SqlJoin join = table.GetJoin();
            while (join != null) {
                SqlConditionNode joinCondition = join.GetCondition();
                SqlTable t = join.GetTable();
                // The nested join is run through Apply inside a temporary select with an empty
                // column list; a failure there is added to Errors and the walk goes on.
                if (t.IsNestedJoinTable()) {
                    SqlSelectStatement memberSelect = new SqlSelectStatement((Dialect) null);
                    memberSelect.SetColumns(new SqlCollection<SqlColumn>());
                    memberSelect.SetTable(t.GetNestedJoin());
                    try {
                        Apply(memberSelect, metadata);
                    } catch (Exception e) {
                        Errors.Add(e);
                    }
                    if (t.GetNestedJoin() != memberSelect.GetTable()) {
                        // The rebuilt table keeps name, alias and join but has null catalog and
                        // schema and no query, values, cross apply or pivot.
                        t = new SqlTable(null, null, t.GetName(), t.GetAlias(), t.GetJoin(), memberSelect.GetTable(), (SqlQueryStatement) null, (SqlTableValues) null, (SqlCrossApply) null, (SqlPIVOT) null);
                    }
                }

                if (t != join.GetTable()) {
                    SqlJoin newJoin = new SqlJoin(join.GetJoinType(), t, join.GetCondition(), join.IsEach(), join.HasOuter());
                    table = SqlRewriteHelpers.ReplaceJoin(table, join, newJoin);
                    // join now points at the replacement so the condition rewrite below replaces
                    // the join that table actually holds.
                    join = newJoin;
                }

                // The condition read before any replacement is the one rewritten; the loop then
                // continues from t, whose join is the next link in the chain.
                SqlConditionNode newJoinCondition = (SqlConditionNode) SqlRewriteHelpers.RewriteExpression(joinCondition, null, fixColumnNameInTableVisitor);
                if (joinCondition != newJoinCondition) {
                    table = SqlRewriteHelpers.ReplaceJoin(table, join, new SqlJoin(join.GetJoinType(), join.GetTable(), newJoinCondition, join.IsEach(), join.HasOuter()));
                }
                join = t.GetJoin();
            }
            select.SetTable(table);

            if (select.GetCriteria() != null) {
                select.SetCriteria((SqlConditionNode) SqlRewriteHelpers.RewriteExpression(select.GetCriteria(), null, fixColumnNameInTableVisitor));
            }

            if (select.GetHavingClause() != null) {
                // HAVING, GROUP BY and ORDER BY set the clause first so CanQualify applies its
                // alias check there.
                select.SetHavingClause((SqlConditionNode) SqlRewriteHelpers.RewriteExpression(select.GetHavingClause(), null, fixColumnNameInTableVisitor.ForClause(CLAUSE_TYPE.HAVING)));
            }

            SqlCollection<SqlExpression> groupByColumns = select.GetGroupBy();
            for (int i = 0; i < groupByColumns.Size(); i++) {
                SqlExpression expr = groupByColumns.Get(i);
                SqlExpression newExpr = SqlRewriteHelpers.RewriteExpression(expr, null, fixColumnNameInTableVisitor.ForClause(CLAUSE_TYPE.GROUPBY));
                if (newExpr != expr) {
                    groupByColumns.Set(i, newExpr);
                }
            }
            // The EACH setting of the group-by clause is passed back unchanged.
            select.SetGroupByClause(groupByColumns, select.GetEachGroupBy());

            SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
            for (int i = 0; i < orderBy.Size(); i++) {
                SqlOrderSpec order = orderBy.Get(i);
                SqlExpression newExpr = SqlRewriteHelpers.RewriteExpression(order.GetExpr(), null, fixColumnNameInTableVisitor.ForClause(CLAUSE_TYPE.ORDERBY));
                if (newExpr != order.GetExpr()) {
                    // Sort direction and nulls settings are copied into the rebuilt spec.
                    orderBy.Set(i, new SqlOrderSpec(newExpr, order.GetOrder(), order.IsNullsFirst(), order.HasNulls()));
                }
            }
            select.SetOrderBy(orderBy);
        }
    }
}
