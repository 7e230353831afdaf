/*
 * Turns subquery filters in a SELECT's WHERE clause into joins on the FROM table. A comparison
 * against a subquery (IN) or an EXISTS subquery becomes a join to the subquery's table, and NOT
 * over such a condition becomes an anti join. The NormalizationOptions given to the constructor
 * decide which forms are handled and fix the starting join type: LEFT_SEMI for the two semi/anti
 * options, INNER otherwise. Normalize splits unions, runs a SubQueryTraverser, then calls
 * RewriteCondition with one-element arrays for the table, the criteria and the limit pair, which
 * the recursion updates in place.
 */
using System;
using System.Collections.Generic;
namespace ODataProvider {
    internal sealed class SemiJoinNormalizer : SqlRewriterBase {
        private readonly EvdeFen.Sql.JoinType defaultJoinType;
        /// <summary>
        /// One qualifier is reused for every qualification; each SetTable call replaces the table
        /// used by the next ExpressionRewriter.H pass.
        /// </summary>
        private readonly TableQualifier qualifier = new TableQualifier();
        private readonly EvdeFen.Sql.NormalizationOptions options;
        public SemiJoinNormalizer(EvdeFen.Sql.NormalizationOptions options, SqlRewriterBase parent, IList<Exception> errors) : base(parent, errors) {
            if (options == EvdeFen.Sql.NormalizationOptions.SemiAntiJoinIN || options == EvdeFen.Sql.NormalizationOptions.SemiAntiJoinEXISTS) {
                defaultJoinType = EvdeFen.Sql.JoinType.LEFT_SEMI;
            } else { defaultJoinType = EvdeFen.Sql.JoinType.INNER; }
            this.options = options;
        }
        public override void Rewrite(EvdeFen.Sql.SqlStatement s, EvdeFen.Sql.IDataMetadata m) { Normalize(s, m); }
        public void Normalize (EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metadata) {
            if (!(statement is EvdeFen.Sql.SqlQueryStatement)) { return; }
            if (statement is EvdeFen.Sql.SqlSelectUnionStatement) {
                Normalize(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metadata);
                Normalize(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metadata);
                return;
            }
            SubQueryTraverser binder = new SubQueryTraverser(this, jiw, metadata);
            statement.Accept(binder);
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)statement;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select.GetColumns();
            EvdeFen.Sql.SqlConditionNode criteria = select.GetCriteria();
            EvdeFen.Sql.SqlTable table = select.GetTable();
            // Without a FROM table there is nothing to join onto, so the statement is only
            // traversed.
            if (table == null) { return; }
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = select.GetTables();
            // One-element arrays let RewriteCondition replace the FROM table and the criteria from
            // deep in its recursion. limits receives the absorbed subquery's LIMIT in slot 0 and
            // OFFSET in slot 1, and both stay null if no IN subquery is absorbed.
            EvdeFen.Sql.SqlTable[] tableRef = new EvdeFen.Sql.SqlTable[] { table };
            EvdeFen.Sql.SqlConditionNode[] criteriaRef = new EvdeFen.Sql.SqlConditionNode[] { criteria };
            EvdeFen.Sql.SqlExpression[] limits = new EvdeFen.Sql.SqlExpression[2];
            RewriteCondition(columns, tableRef, criteriaRef, defaultJoinType, limits, metadata);
            table = tableRef[0];
            criteria = criteriaRef[0];
            // When the criteria changed, its remaining unqualified columns are qualified with a
            // table built from the new FROM table's alias, which may have gained a 1 suffix.
            if (criteria != select.GetCriteria()) {
                string alias = table.GetAlias();
                criteria = (EvdeFen.Sql.SqlConditionNode)ExpressionRewriter.H(criteria, null, qualifier.SetTable(EvdeFen.Sql.SqlTable.CreateBuilder(alias).Build()));
            }
            // The rewritten FROM table, now carrying the join, replaces the first entry of the
            // select's table list.
            tables.Set(0, table);
            select.SetTables(tables);
            select.SetCriteria(criteria);
            // Subquery LIMIT and OFFSET move to the outer select only where the outer select has
            // none of its own.
            if (select.GetLimitExpr() == null) { select.SetLimitExpr(limits[0]); }
            if (select.GetOffsetExpr() == null) { select.SetOffsetExpr(limits[1]); }
        }
        /// <summary>
        /// Only a LEFT_SEMI join with metadata can change. If metadata gives each table exactly one
        /// key column and the two join columns are those keys under StringUtil.TL, INNER is
        /// returned. Every other case returns joinType unchanged: missing metadata, a failed key
        /// lookup, a table with a different number of keys, or a LEFT_ANTI or INNER join.
        /// </summary>
        private EvdeFen.Sql.JoinType ResolveKeyJoinType(EvdeFen.Sql.SqlTable outerTable, EvdeFen.Sql.SqlGeneralColumn outerColumn, EvdeFen.Sql.SqlTable innerTable, EvdeFen.Sql.SqlGeneralColumn innerColumn, EvdeFen.Sql.IDataMetadata metadata, EvdeFen.Sql.JoinType joinType) {
            if (metadata == null) { return joinType; }
            if (joinType != EvdeFen.Sql.JoinType.LEFT_SEMI) { return joinType; }
            ItemList2<EvdeFen.Sql.ColumnInfo> outerKeys = GetKeyColumns(metadata, null, outerTable.GetSchema(), outerTable.GetName());
            if (outerKeys == null || outerKeys.Ux() != 1) { return joinType; }
            ItemList2<EvdeFen.Sql.ColumnInfo> innerKeys = GetKeyColumns(metadata, null, innerTable.GetSchema(), innerTable.GetName());
            if (innerKeys == null || innerKeys.Ux() != 1) { return joinType; }
            if (StringUtil.TL(outerColumn.GetColumnName(), outerKeys.VI(0).GetColumnName()) && StringUtil.TL(innerColumn.GetColumnName(), innerKeys.VI(0).GetColumnName())) {
                return EvdeFen.Sql.JoinType.INNER;
            }
            return joinType;
        }
        /// <summary>
        /// Looks through an EXISTS subquery's WHERE for a condition that allows INNER. For a
        /// comparison between two general columns, the side whose table alias matches the inner
        /// table is passed as the inner column. For an AND/OR node, INNER is returned if either
        /// branch gives INNER. Any other shape keeps joinType.
        /// </summary>
        private EvdeFen.Sql.JoinType ResolveConditionJoinType(EvdeFen.Sql.SqlExpression condition, EvdeFen.Sql.IDataMetadata metadata, EvdeFen.Sql.SqlTable outerTable, EvdeFen.Sql.SqlTable innerTable, EvdeFen.Sql.JoinType joinType) {
            if (condition is EvdeFen.Sql.SqlCriteria) {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)condition;
                if (!(criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) || !(criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn)) { return joinType; }
                EvdeFen.Sql.SqlGeneralColumn left = (EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft();
                EvdeFen.Sql.SqlGeneralColumn right = (EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight();
                if (left.GetTable() != null && StringUtil.TL(left.GetTable().GetAlias(), innerTable.GetAlias())) { return ResolveKeyJoinType(outerTable, right, innerTable, left, metadata, joinType); }
                return ResolveKeyJoinType(outerTable, left, innerTable, right, metadata, joinType);
            }
            if (condition is EvdeFen.Sql.SqlCondition) {
                EvdeFen.Sql.SqlExpression left = ((EvdeFen.Sql.SqlCondition)condition).GetLeft();
                EvdeFen.Sql.SqlExpression right = ((EvdeFen.Sql.SqlCondition)condition).GetRight();
                if (ResolveConditionJoinType(left, metadata, outerTable, innerTable, joinType) == EvdeFen.Sql.JoinType.INNER) { return EvdeFen.Sql.JoinType.INNER; }
                if (ResolveConditionJoinType(right, metadata, outerTable, innerTable, joinType) == EvdeFen.Sql.JoinType.INNER) { return EvdeFen.Sql.JoinType.INNER; }
                return joinType;
            }
            return joinType;
        }
        /// <summary>
        /// Collects the columns that metadata flags as keys. An exception from GetColumnMetadata is
        /// swallowed and leaves keys null, which the caller treats as no usable key.
        /// </summary>
        private ItemList2<EvdeFen.Sql.ColumnInfo> GetKeyColumns(EvdeFen.Sql.IDataMetadata metadata, string catalog, string schema, string table) {
            ItemList2<EvdeFen.Sql.ColumnInfo> keys = null;
            try {
                EvdeFen.Sql.ColumnInfo[] infos = metadata.GetColumnMetadata(catalog, schema, table);
                keys = new ItemList2<EvdeFen.Sql.ColumnInfo>();
                foreach (EvdeFen.Sql.ColumnInfo info in infos) {
                    if (info.GetIsKey()) { keys.Add(info); }
                }
            } catch (Exception) {
            }
            return keys;
        }
        /// <summary>
        /// Rewrites conditions[0] and writes the replacement back into it. tables[0] and limits are
        /// shared across the whole recursion, so each absorbed subquery changes the same FROM
        /// table. An IN subquery leaves its own WHERE in the slot, and EXISTS leaves null. AND/OR
        /// nodes recurse into both sides, and NOT recurses as LEFT_ANTI. Any other condition is
        /// left untouched.
        /// </summary>
        private void RewriteCondition(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlTable[] tables, EvdeFen.Sql.SqlConditionNode[] conditions, EvdeFen.Sql.JoinType joinType, EvdeFen.Sql.SqlExpression[] limits, EvdeFen.Sql.IDataMetadata metadata) {
            EvdeFen.Sql.SqlConditionNode condition = conditions[0];
            if (condition is EvdeFen.Sql.SqlConditionInSelect || condition is EvdeFen.Sql.SqlCriteria) {
                EvdeFen.Sql.SqlTable outerTable = tables[0];
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)condition;
                // Only a subquery on the right side is handled, and only with SemiAntiJoinIN or
                // CriteriaWithSubQuery; otherwise the condition is left unchanged.
                if (criteria.GetRight() is EvdeFen.Sql.SqlSubQueryExpression && (options == EvdeFen.Sql.NormalizationOptions.SemiAntiJoinIN || options == EvdeFen.Sql.NormalizationOptions.CriteriaWithSubQuery)) {
                    EvdeFen.Sql.SqlQueryStatement subQuery = ((EvdeFen.Sql.SqlSubQueryExpression)criteria.GetRight()).GetQuery();
                    // Requirements for the IN subquery: CollectionUtils.j must be false for its
                    // columns, it must have no GROUP BY, and both tables must be source tables.
                    // The outer left side and the subquery's first column must be general columns.
                    // If any requirement fails, an exception naming the subquery is thrown.
                    if (CollectionUtils.j(subQuery.GetColumns()) || subQuery.GetGroupBy().Size() != 0 || !subQuery.GetTable().IsSourceTable() || !outerTable.IsSourceTable() || !(criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) || !(subQuery.GetColumns().Get(0) is EvdeFen.Sql.SqlGeneralColumn)) { throw ErrorFactory3.A("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subQuery.ToString() }); }
                    string outerAlias = outerTable.GetAlias();
                    string innerAlias = subQuery.GetTable().GetAlias();
                    // Equal aliases on both sides would make the join ambiguous, so both are
                    // suffixed with a case-sensitive check: alias T becomes T1 for the outer table
                    // and T2 for the inner one.
                    if (outerAlias.Equals(innerAlias)) {
                        outerAlias += ("1");
                        innerAlias += ("2");
                    }
                    EvdeFen.Sql.SqlTable innerTable = EvdeFen.Sql.SqlTable.CreateBuilder(subQuery.GetTable().GetCatalog(), subQuery.GetTable().GetSchema(), subQuery.GetTable().GetName()).SetAlias(innerAlias).Build();
                    EvdeFen.Sql.SqlTable outerRef = EvdeFen.Sql.SqlTable.CreateBuilder(outerTable.GetCatalog(), outerTable.GetSchema(), outerAlias).Build();
                    EvdeFen.Sql.SqlTable innerRef = EvdeFen.Sql.SqlTable.CreateBuilder(innerTable.GetCatalog(), outerTable.GetSchema(), innerAlias).Build();
                    // The join condition always uses EQUAL and keeps the original custom operator.
                    // It compares the outer column, qualified by the outer alias, with the
                    // subquery's first column, qualified by the inner alias.
                    EvdeFen.Sql.SqlCriteria joinCondition = new EvdeFen.Sql.SqlCriteria(ExpressionRewriter.H(criteria.GetLeft(), criteria, qualifier.SetTable(outerRef)), EvdeFen.Sql.ComparisonType.EQUAL, criteria.GetCustomOp(), ExpressionRewriter.H(subQuery.GetColumns().Get(0), null, qualifier.SetTable(innerRef)));
                    // The join type is worked out from the original columns and the subquery's own
                    // table, not the renamed copies.
                    joinType = ResolveKeyJoinType(outerTable, (EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft(), subQuery.GetTable(), (EvdeFen.Sql.SqlGeneralColumn)subQuery.GetColumns().Get(0), metadata, joinType);
                    EvdeFen.Sql.SqlJoin join = new EvdeFen.Sql.SqlJoin(joinType, innerTable, joinCondition);
                    // The outer table is rebuilt with its new alias and the join; nested join,
                    // query, table-valued function, cross apply and pivot are copied across.
                    outerTable = EvdeFen.Sql.SqlTable.CreateBuilder(outerTable.GetCatalog(), outerTable.GetSchema(), outerTable.GetName()).SetAlias(outerAlias).SetJoin(join).SetNestedJoin(outerTable.GetNestedJoin()).SetQuery(outerTable.GetQuery()).SetTableValueFunction(outerTable.GetTableValueFunction()).SetCrossApply(outerTable.GetCrossApply()).SetPivot(outerTable.GetPivot()).Build();
                    tables[0] = outerTable;
                    // The IN condition is replaced by the subquery's own WHERE, qualified with the
                    // inner alias, so those filters still apply after the join.
                    conditions[0] = (EvdeFen.Sql.SqlConditionNode)ExpressionRewriter.H(subQuery.GetCriteria(), null, qualifier.SetTable(innerRef));
                    limits[0] = subQuery.GetLimitExpr();
                    limits[1] = subQuery.GetOffsetExpr();
                    // Bare select-list columns are qualified with the outer alias, since after the
                    // join a bare name could belong to either table.
                    for (int i = 0; i < columns.Size(); i++) {
                        EvdeFen.Sql.SqlColumn column = columns.Get(i);
                        EvdeFen.Sql.SqlColumn qualified = (EvdeFen.Sql.SqlColumn)ExpressionRewriter.H(column, null, qualifier.SetTable(outerRef));
                        if (qualified != column) { columns.Set(i, qualified); }
                    }
                    return;
                }
            } else {
                // EXISTS is rewritten only with SemiAntiJoinEXISTS or CriteriaWithSubQuery.
                if (condition is EvdeFen.Sql.SqlConditionExists) {
                    if (options == EvdeFen.Sql.NormalizationOptions.SemiAntiJoinEXISTS || options == EvdeFen.Sql.NormalizationOptions.CriteriaWithSubQuery) {
                        EvdeFen.Sql.SqlQueryStatement subQuery = ((EvdeFen.Sql.SqlConditionExists)condition).GetSubQuery();
                        // scope holds name-and-alias copies of the outer and subquery tables.
                        // ExpressionRewriter.A must return true for the subquery's WHERE against
                        // this scope. The subquery also needs no GROUP BY, a source table and
                        // columns for which CollectionUtils.j is false, otherwise an exception is
                        // thrown.
                        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> scope = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
                        EvdeFen.Sql.SqlTable outerTable = tables[0];
                        scope.Add(EvdeFen.Sql.SqlTable.CreateBuilder(outerTable.GetName()).SetAlias(outerTable.GetAlias()).Build());
                        scope.Add(EvdeFen.Sql.SqlTable.CreateBuilder(subQuery.GetTable().GetName()).SetAlias(subQuery.GetTable().GetAlias()).Build());
                        bool correlated = ExpressionRewriter.A(subQuery.GetCriteria(), scope);
                        if (!(!CollectionUtils.j(subQuery.GetColumns()) && subQuery.GetGroupBy().Size() == 0 && subQuery.GetTable().IsSourceTable() && correlated)) { throw ErrorFactory3.A("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subQuery.ToString() }); }
                        joinType = ResolveConditionJoinType(subQuery.GetCriteria(), metadata, outerTable, subQuery.GetTable(), joinType);
                        // The outer table is rebuilt by ExpressionRewriter.H from the subquery
                        // table, the join type and the subquery's WHERE. The EXISTS slot is set to
                        // null so the parent AND/OR drops it.
                        outerTable = ExpressionRewriter.H(outerTable, subQuery.GetTable(), joinType, false, false, subQuery.GetCriteria());
                        tables[0] = outerTable;
                        conditions[0] = null;
                        return;
                    }
                }
                // Left is rewritten before right, against the same tables and limits, so a join
                // added by the left branch is already on tables[0] when the right branch runs.
                if (condition is EvdeFen.Sql.SqlCondition) {
                    EvdeFen.Sql.SqlCondition logical = (EvdeFen.Sql.SqlCondition)condition;
                    EvdeFen.Sql.SqlExpression left = logical.GetLeft();
                    EvdeFen.Sql.SqlConditionNode[] leftRef = new EvdeFen.Sql.SqlConditionNode[] { (EvdeFen.Sql.SqlConditionNode)left };
                    EvdeFen.Sql.SqlExpression right = logical.GetRight();
                    EvdeFen.Sql.SqlConditionNode[] rightRef = new EvdeFen.Sql.SqlConditionNode[] { (EvdeFen.Sql.SqlConditionNode)right };
                    RewriteCondition(columns, tables, leftRef, joinType, limits, metadata);
                    RewriteCondition(columns, tables, rightRef, joinType, limits, metadata);
                    // When either side was rewritten, the AND or OR node is rebuilt. When one side
                    // vanished into a join, only the other side is kept; when both vanished, nothing
                    // is. When neither side changed the node is left as it was.
                    if (leftRef[0] != null && rightRef[0] != null && (leftRef[0] != left || rightRef[0] != right)) {
                        conditions[0] = new EvdeFen.Sql.SqlCondition(leftRef[0], logical.GetLogicOp(), rightRef[0]);
                        return;
                    } else if (leftRef[0] == null || rightRef[0] == null) {
                        conditions[0] = leftRef[0] ?? rightRef[0];
                        return;
                    }
                } else if (condition is EvdeFen.Sql.SqlConditionNot && joinType == EvdeFen.Sql.JoinType.LEFT_SEMI) {
                    EvdeFen.Sql.SqlExpression inner = ((EvdeFen.Sql.SqlConditionNot)condition).GetCondition();
                    if (inner is EvdeFen.Sql.SqlConditionNode) {
                        EvdeFen.Sql.SqlConditionNode[] innerRef = new EvdeFen.Sql.SqlConditionNode[] { (EvdeFen.Sql.SqlConditionNode)inner };
                        RewriteCondition(columns, tables, innerRef, EvdeFen.Sql.JoinType.LEFT_ANTI, limits, metadata);
                        // The NOT node is replaced only when the inner result changed. That result
                        // is null when the inner condition became a join, which removes the
                        // negation entirely.
                        if (innerRef[0] != inner) { conditions[0] = innerRef[0]; }
                    }
                }
            }
        }
    }
}
