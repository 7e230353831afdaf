/*
 * Rewrites table-qualified column references in a SELECT so that they point at the table object
 * from the query whose alias matches. It covers the select list, scalar subqueries, join
 * conditions, nested joins, WHERE, HAVING, GROUP BY, ORDER BY and EXISTS subqueries. Flatten
 * splits unions, runs a SubQueryTraverser and builds one ClauseColumnResolver for the top-level
 * select. FlattenSelect then passes each clause through ExpressionRewriter.H with that resolver,
 * setting the clause type first. The resolver is mutable and shared: EXISTS and scalar subqueries
 * reuse it, so their columns resolve against the outer query's tables.
 */
using EvdeFen.Sql;
using System.Collections.Generic;
namespace ODataProvider {
    internal sealed class JoinFlattener : SqlRewriterBase {
        public JoinFlattener(SqlRewriterBase parent, IList<System.Exception> errors) : base(parent, errors) {
        }
        public override void Rewrite(EvdeFen.Sql.SqlStatement s, EvdeFen.Sql.IDataMetadata m) { Flatten(s, m); }
        public void Flatten (SqlStatement statement, IDataMetadata metadata) {
            if (!(statement is SqlQueryStatement)) { return; }
            if (statement is SqlSelectUnionStatement) {
                Flatten(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
                Flatten(((SqlSelectUnionStatement)statement).GetRight(), metadata);
                return;
            }
            SqlSelectStatement select = (SqlSelectStatement)statement;
            SubQueryTraverser binder = new SubQueryTraverser(this, this.jiw, metadata);
            select.Accept(binder);
            // A select without a FROM table has nothing to resolve against, so it is left as the
            // traverser returned it.
            if (select.GetTable() == null) { return; }
            // The table list is collected once with the static tableMatch, and every clause and
            // nested subquery is resolved against it.
            JoinFlattener.ClauseColumnResolver resolver = new JoinFlattener.ClauseColumnResolver(SqlUtilities.GetTables(select, JoinFlattener.tableMatch), select.GetColumns(), this, metadata);
            FlattenSelect(select, resolver, metadata);
        }
        private void FlattenSelect (SqlSelectStatement select, JoinFlattener.ClauseColumnResolver resolver, IDataMetadata metadata) {
            SqlCollection<SqlColumn> columns = select.GetColumns();
            SqlCollection<SqlColumn> rewritten = new SqlCollection<SqlColumn>();
            for (int i = 0; i < columns.Size(); i++) {
                SqlColumn column = columns.Get(i);
                // Scalar subquery columns are not given to the resolver. Their inner select is
                // flattened in place when it has a FROM table, and the column object itself is
                // kept.
                if (column is SqlSubQueryColumn) {
                    SqlQueryStatement subQuery = ((SqlSubQueryExpression)column.GetExpr()).GetQuery();
                    if (subQuery.GetTable() != null) { FlattenSelect((SqlSelectStatement)subQuery, resolver, metadata); }
                    rewritten.Add(column);
                } else {
                    SqlColumn resolved = (SqlColumn)ExpressionRewriter.H(column, null, resolver.ForClause(CLAUSE_TYPE.NONE));
                    rewritten.Add(resolved);
                }
            }
            select.SetColumns(rewritten);
            SqlTable table = select.GetTable();
            SqlJoin join = table.GetJoin();
            // Walks the join chain from the FROM table. A nested join is flattened as a throwaway
            // select that holds only that join. Its exceptions are added to this.jiw rather than
            // stopping the walk. The joined table is rebuilt only when that flattening left a
            // different table object.
            while (join != null) {
                SqlConditionNode condition = join.GetCondition();
                SqlTable joined = join.GetTable();
                if (joined.IsNestedJoinTable()) {
                    SqlSelectStatement nested = new SqlSelectStatement(null);
                    nested.SetColumns(new SqlCollection<SqlColumn>());
                    nested.SetTable(joined.GetNestedJoin());
                    try {
                        Flatten(nested, metadata);
                    } catch (System.Exception ex) { this.jiw.Add(ex); }
                    if (joined.GetNestedJoin() != nested.GetTable())
                        joined = SqlTable.CreateBuilder(null, null, joined.GetName()).SetAlias(joined.GetAlias()).SetJoin(joined.GetJoin())
                            .SetNestedJoin(nested.GetTable()).SetQuery(null).SetTableValueFunction(null)
                            .SetCrossApply(null).SetPivot(null).Build();
                }
                // A replaced joined table needs a new join, swapped into the chain with
                // ExpressionRewriter.S. join is updated so the condition step below starts from
                // the join now in the chain.
                if (joined != join.GetTable()) {
                    SqlJoin replaced = new SqlJoin(join.GetJoinType(), joined, join.GetCondition(), join.IsEach(), join.HasOuter());
                    table = ExpressionRewriter.S(table, join, replaced);
                    join = replaced;
                }
                // The condition read before any replacement is resolved here; a reference
                // comparison decides whether the join must be rebuilt again.
                SqlConditionNode resolvedCondition = (SqlConditionNode)ExpressionRewriter.H(condition, null, resolver.ForClause(CLAUSE_TYPE.NONE));
                if (condition != resolvedCondition) { table = ExpressionRewriter.S(table, join, new SqlJoin(join.GetJoinType(), join.GetTable(), resolvedCondition, join.IsEach(), join.HasOuter())); }
                // The next link is taken from joined, the current join's table, which may be the
                // rebuilt one.
                join = joined.GetJoin();
            }
            select.SetTable(table);
            // Each clause sets its clause type just before its rewrite, because IsRewritable
            // treats HAVING, GROUP BY and ORDER BY differently from WHERE and join conditions.
            if (select.GetCriteria() != null) { select.SetCriteria((SqlConditionNode)ExpressionRewriter.H(select.GetCriteria(), null, resolver.ForClause(CLAUSE_TYPE.NONE))); }
            if (select.GetHavingClause() != null) { select.SetHavingClause((SqlConditionNode)ExpressionRewriter.H(select.GetHavingClause(), null, resolver.ForClause(CLAUSE_TYPE.HAVING))); }
            SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
            for (int i = 0; i < groupBy.Size(); i++) {
                SqlExpression expression = groupBy.Get(i);
                SqlExpression resolved = (SqlExpression)ExpressionRewriter.H(expression, null, resolver.ForClause(CLAUSE_TYPE.GROUPBY));
                if (resolved != expression) { groupBy.Set(i, resolved); }
            }
            select.SetGroupByClause(groupBy, select.GetEachGroupBy());
            SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
            for (int i = 0; i < orderBy.Size(); i++) {
                SqlOrderSpec orderSpec = orderBy.Get(i);
                SqlExpression resolved = (SqlExpression)ExpressionRewriter.H(orderSpec.GetExpr(), null, resolver.ForClause(CLAUSE_TYPE.ORDERBY));
                // A changed sort expression gets a new SqlOrderSpec that keeps the direction and
                // both null-ordering flags.
                if (resolved != orderSpec.GetExpr()) { orderBy.Set(i, new SqlOrderSpec(resolved, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls())); }
            }
            select.SetOrderBy(orderBy);
        }
        private static ITableMatch tableMatch = new NestedTableMatcher(true);
        /// <summary>
        /// Matcher for ExpressionRewriter.H: Matches chooses the expressions to rewrite and Rewrite
        /// returns their replacement. tables and columns come from the outer select and stay fixed.
        /// clause is changed by ForClause and is saved and restored around EXISTS subqueries.
        /// </summary>
        internal sealed class ClauseColumnResolver : ExpressionMatcherBase {
            private readonly SqlCollection<SqlTable> tables;
            private readonly SqlCollection<SqlColumn> columns;
            private CLAUSE_TYPE clause;
            private JoinFlattener owner;
            private IDataMetadata metadata;
            public ClauseColumnResolver(SqlCollection<SqlTable> tables, SqlCollection<SqlColumn> columns, JoinFlattener owner, IDataMetadata metadata) {
                this.tables = tables;
                this.columns = columns;
                this.owner = owner;
                this.metadata = metadata;
            }
            public JoinFlattener.ClauseColumnResolver ForClause (CLAUSE_TYPE clause) {
                this.clause = clause;
                return this;
            }
            public override bool Matches(SqlExpression e, SqlExpression p) { return IsRewritable(e, p); }
            public override SqlExpression Rewrite(SqlExpression e, SqlExpression p) { return ResolveColumn(e, p); }
            /// <summary>
            /// EXISTS conditions always match, so their subquery can be flattened. Otherwise only a
            /// general column whose table has neither schema nor catalog qualifies. In ORDER BY,
            /// GROUP BY and HAVING, a column whose name matches a select-list alias under
            /// StringUtil.TL is not matched, so it keeps referring to that output column.
            /// </summary>
            public bool IsRewritable (SqlExpression expression, SqlExpression parent) {
                if (expression is SqlConditionExists) { return true; }
                if (!(expression is SqlGeneralColumn) || ((SqlGeneralColumn)expression).GetTable() == null) { return false; }
                SqlTable table = ((SqlGeneralColumn)expression).GetTable();
                if (table.GetSchema() != null || table.GetCatalog() != null) { return false; }
                if (this.clause == CLAUSE_TYPE.ORDERBY || this.clause == CLAUSE_TYPE.GROUPBY || this.clause == CLAUSE_TYPE.HAVING) {
                    bool aliased = false;
                    SqlGeneralColumn generalColumn = (SqlGeneralColumn)expression;
                    foreach (SqlColumn selected in this.columns) {
                        if (selected.HasAlias() && StringUtil.TL(selected.GetAlias(), generalColumn.GetColumnName())) {
                            aliased = true;
                            break;
                        }
                    }
                    if (aliased) { return false; }
                }
                return true;
            }
            public SqlExpression ResolveColumn (SqlExpression expression, SqlExpression parent) {
                // The EXISTS subquery is flattened in place with this same resolver, so its
                // columns resolve against the outer tables. FlattenSelect changes the clause type,
                // so the outer one is saved and restored. The EXISTS node itself is returned
                // unchanged.
                if (expression is SqlConditionExists) {
                    CLAUSE_TYPE outer = this.clause;
                    this.owner.FlattenSelect((SqlSelectStatement)((SqlConditionExists)expression).GetSubQuery(), this, this.metadata);
                    this.clause = outer;
                    return expression;
                }
                SqlGeneralColumn column = (SqlGeneralColumn)expression;
                SqlTable match = null;
                // The first table whose alias matches the column's table alias under StringUtil.TL
                // wins. If none matches, the original column is returned, so callers comparing
                // references see no change.
                foreach (SqlTable candidate in this.tables) {
                    if (StringUtil.TL(column.GetTable().GetAlias(), candidate.GetAlias())) {
                        match = candidate;
                        break;
                    }
                }
                if (match == null) { return column; }
                if (column.HasAlias()) { return new ColumnRefBuilder().l(column).P(match).t(column.GetAlias()).P(); }
                return new ColumnRefBuilder().l(column).P(match).P();
            }
        }
    }
}
