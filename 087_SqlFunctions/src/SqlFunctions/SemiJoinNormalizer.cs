/*
 * Turns a WHERE condition that filters the main table through a subquery, either a comparison
 * against a subquery or an EXISTS, into a join from the main table to the subquery's table. Apply
 * splits unions, lets NestedQueryVisitor handle nested queries first, then calls NormalizeSelect,
 * which walks the criteria tree and passes the changed main table and criteria back through
 * one-element arrays. The subquery's own WHERE takes the place of the consumed condition, and its
 * LIMIT and OFFSET move up when the outer query has none. Key-column metadata can turn a semi join
 * into an inner join.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class SemiJoinNormalizer : ChainedNormalizer {

        /// <summary>
        /// LEFT_SEMI for the two semi/anti options, INNER otherwise; this is the join built for a
        /// subquery at the top of the criteria.
        /// </summary>
        private readonly JoinType defaultJoinType;

        private readonly ColumnTableQualifier qualifier = new ColumnTableQualifier();

        private readonly NormalizationOptions normalizationOption;

        public SemiJoinNormalizer(NormalizationOptions normalization, ChainedNormalizer delegator, IList<Exception> warnings) : base(delegator, warnings) {
            if (normalization == NormalizationOptions.SemiAntiJoinIN || normalization == NormalizationOptions.SemiAntiJoinEXISTS) {
                defaultJoinType = JoinType.LEFT_SEMI;
            } else {
                defaultJoinType = JoinType.INNER;
            }
            normalizationOption = normalization;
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

            NestedQueryVisitor performModifierInstance = new NestedQueryVisitor(this, Errors, metadata);
            statement.Accept(performModifierInstance);

            SqlSelectStatement select = (SqlSelectStatement) statement;
            SqlCollection<SqlColumn> columns = select.GetColumns();
            SqlConditionNode mainCriteria = select.GetCriteria();
            SqlTable mainTable = select.GetTable();
            SqlCollection<SqlTable> tables = select.GetTables();
            // One-element arrays act as in/out slots: NormalizeSelect replaces element 0 and the
            // values are read back right after the call.
            SqlTable[] rfMainTable = new SqlTable[] {
                mainTable
            };
            SqlConditionNode[] rfMainCriteria = new SqlConditionNode[] {
                mainCriteria
            };
            // Slot 0 receives the subquery's limit and slot 1 its offset; both stay null when no
            // subquery became a join.
            SqlExpression[] parameters = new SqlExpression[2];
            NormalizeSelect(columns, rfMainTable, rfMainCriteria, defaultJoinType, parameters, metadata);
            mainTable = rfMainTable[0];
            mainCriteria = rfMainCriteria[0];
            // Only when the criteria changed are its columns still lacking a table tied to the
            // main table, by alias alone, since a second table now sits in the FROM clause.
            if (mainCriteria != select.GetCriteria()) {
                mainCriteria = (SqlConditionNode) SqlRewriteHelpers.RewriteExpression(mainCriteria, null, qualifier.ForTable(new SqlTable(mainTable.GetAlias())));
            }
            // The first entry of the table list is replaced by the rewritten main table, which now
            // carries the new join.
            tables.Set(0, mainTable);
            select.SetTables(tables);
            select.SetCriteria(mainCriteria);
            // An outer LIMIT or OFFSET is kept; the subquery's value fills in only where the outer
            // one is missing.
            if (select.GetLimitExpr() == null) {
                select.SetLimitExpr(parameters[0]);
            }
            if (select.GetOffsetExpr() == null) {
                select.SetOffsetExpr(parameters[1]);
            }
        }

        /// <summary>
        /// Switches LEFT_SEMI to INNER only when each table has exactly one key column and both
        /// joined columns pass StringUtil2.ch against those key columns. No metadata, another
        /// incoming type, a failed lookup, or zero or several key columns leave the type unchanged,
        /// so LEFT_ANTI never becomes INNER.
        /// </summary>
        private JoinType HandleJoinType(SqlTable table, SqlGeneralColumn column, SqlTable subqueryTable, SqlGeneralColumn subqueryColumn, IDataMetadata metadata, JoinType progressiveJoinType) {
            if (metadata == null) {
                return progressiveJoinType;
            }
            if (progressiveJoinType != JoinType.LEFT_SEMI) {
                return progressiveJoinType;
            }

            IList<ColumnInfo> keyColumns = HandleJoinType(metadata, null, table.GetSchema(), table.GetName());
            if (keyColumns == null || keyColumns.Count != 1) {
                return progressiveJoinType;
            }

            IList<ColumnInfo> keySubqueryColumns = HandleJoinType(metadata, null, subqueryTable.GetSchema(), subqueryTable.GetName());
            if (keySubqueryColumns == null || keySubqueryColumns.Count != 1) {
                return progressiveJoinType;
            }
            if (StringUtil2.ch(column.GetColumnName(), keyColumns[0].GetColumnName()) && StringUtil2.ch(subqueryColumn.GetColumnName(), keySubqueryColumns[0].GetColumnName())) {
                return JoinType.INNER;
            }
            return progressiveJoinType;
        }

        private JoinType HandleJoinType(SqlExpression expr, IDataMetadata metadata, SqlTable table, SqlTable subqueryTable, JoinType progressiveJoinType) {
            if (expr is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria) expr;
                if (!(criteria.GetLeft() is SqlGeneralColumn) || !(criteria.GetRight() is SqlGeneralColumn)) {
                    return progressiveJoinType;
                }
                SqlGeneralColumn column = (SqlGeneralColumn) criteria.GetLeft();
                SqlGeneralColumn subqueryColumn = (SqlGeneralColumn) criteria.GetRight();
                // When the left column's table alias passes StringUtil2.ch against the subquery
                // alias, the columns are swapped so the outer column is checked against the outer
                // table's key. Example: sub.id = main.id is checked as main.id against main and
                // sub.id against sub.
                if (column.GetTable() != null && StringUtil2.ch(column.GetTable().GetAlias(), subqueryTable.GetAlias())) {
                    return HandleJoinType(table, subqueryColumn, subqueryTable, column, metadata, progressiveJoinType);
                }
                return HandleJoinType(table, column, subqueryTable, subqueryColumn, metadata, progressiveJoinType);
            } else if (expr is SqlCondition) {
                SqlExpression left = ((SqlCondition) expr).GetLeft();
                SqlExpression right = ((SqlCondition) expr).GetRight();
                if (HandleJoinType(left, metadata, table, subqueryTable, progressiveJoinType) == JoinType.INNER) {
                    return JoinType.INNER;
                }
                if (HandleJoinType(right, metadata, table, subqueryTable, progressiveJoinType) == JoinType.INNER) {
                    return JoinType.INNER;
                }
                return progressiveJoinType;
            } else {
                return progressiveJoinType;
            }
        }

        /// <summary>
        /// Gathers the columns flagged as keys. If GetColumnMetadata throws, null is returned and
        /// callers keep the incoming join type; an exception during the scan returns what was
        /// gathered so far.
        /// </summary>
        private IList<ColumnInfo> HandleJoinType(IDataMetadata metadata, string cat, string schema, string table) {
            IList<ColumnInfo> keyColumns = null;
            try {
                ColumnInfo[] columns = metadata.GetColumnMetadata(cat, schema, table);
                keyColumns = new List<ColumnInfo>();
                foreach (ColumnInfo column in columns) {
                    if (column.GetIsKey()) {
                        keyColumns.Add(column);
                    }
                }
            } catch (Exception) {
            }
            return keyColumns;
        }

        /// <summary>
        /// Recursive worker over one criteria node, reading and writing index 0 of the table and
        /// criteria slots. A comparison against a subquery or an EXISTS is replaced by a join of
        /// joinType; logic nodes recurse into both sides; NOT recurses with LEFT_ANTI. Any other
        /// node is left alone.
        /// </summary>
        private void NormalizeSelect(SqlCollection<SqlColumn> columns, SqlTable[] rfMainTable, SqlConditionNode[] rfMainCriteria, JoinType joinType, SqlExpression[] parameters, IDataMetadata metadata) {
            SqlConditionNode mainCriteria = rfMainCriteria[0];

            if (mainCriteria is SqlConditionInSelect || mainCriteria is SqlCriteria) {
                SqlTable mainTable = rfMainTable[0];
                SqlCriteria criteria = (SqlCriteria) mainCriteria;
                // Only a subquery on the right side, and only under SemiAntiJoinIN or
                // CriteriaWithSubQuery, is joined; otherwise this criteria stays as it is.
                if (criteria.GetRight() is SqlSubQueryExpression && (normalizationOption == NormalizationOptions.SemiAntiJoinIN || normalizationOption == NormalizationOptions.CriteriaWithSubQuery)) {
                    SqlQueryStatement subquery = ((SqlSubQueryExpression) criteria.GetRight()).GetQuery();
                    // The rewrite needs a plain subquery: no aggregate, no GROUP BY, source tables
                    // on both sides, and plain columns as the outer operand and as the subquery's
                    // first selected column. Anything else stops the normalization with a thrown
                    // error.
                    if (QueryAnalyzer.ContainsAggregate(subquery.GetColumns()) || subquery.GetGroupBy().Size() != 0 || !subquery.GetTable().IsSourceTable() || !mainTable.IsSourceTable() || !(criteria.GetLeft() is SqlGeneralColumn) || !(subquery.GetColumns().Get(0) is SqlGeneralColumn)) {
                        throw ErrorFactory.a("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString()
                        });
                    }
                    String alias1 = mainTable.GetAlias();
                    String alias2 = subquery.GetTable().GetAlias();
                    // Equal aliases would clash once both tables share one FROM clause, so both
                    // get a suffix: t and t become t1 and t2.
                    if (alias1.Equals(alias2)) {
                        alias1 += "1";
                        alias2 += "2";
                    }
                    SqlTable aliasedSubqueryTable = new SqlTable(subquery.GetTable().GetCatalog(), subquery.GetTable().GetSchema(), subquery.GetTable().GetName(), alias2);
                    SqlTable aliasedMain = new SqlTable(mainTable.GetCatalog(), mainTable.GetSchema(), alias1, alias1);
                    SqlTable aliasedSubqueryColumnTable = new SqlTable(aliasedSubqueryTable.GetCatalog(), mainTable.GetSchema(), alias2, alias2);

                    // The join condition is an equality between the outer column and the
                    // subquery's first selected column, each qualified by its new alias, keeping
                    // the original custom operator.
                    SqlCriteria newJoinCond = new SqlCriteria(SqlRewriteHelpers.RewriteExpression(criteria.GetLeft(), criteria, qualifier.ForTable(aliasedMain)), ComparisonType.EQUAL, criteria.GetCustomOp(), SqlRewriteHelpers.RewriteExpression(subquery.GetColumns().Get(0), null, qualifier.ForTable(aliasedSubqueryColumnTable)));

                    // Metadata is looked up with the original tables, since aliasedMain carries
                    // alias1 as its name.
                    joinType = HandleJoinType(mainTable, (SqlGeneralColumn) criteria.GetLeft(), subquery.GetTable(), (SqlGeneralColumn) subquery.GetColumns().Get(0), metadata, joinType);

                    SqlJoin newJoin = new SqlJoin(joinType, aliasedSubqueryTable, newJoinCond);
                    // The main table is rebuilt with alias1 and the new join, keeping its nested
                    // join, query, table-valued function, cross apply and pivot.
                    mainTable = new SqlTable(mainTable.GetCatalog(), mainTable.GetSchema(), mainTable.GetName(), alias1, newJoin, mainTable.GetNestedJoin(), mainTable.GetQuery(), mainTable.GetTableValueFunction(), mainTable.GetCrossApply(), mainTable.GetPivot());
                    rfMainTable[0] = mainTable;

                    // The condition that held the subquery is consumed; the subquery's WHERE,
                    // qualified by the subquery alias, becomes the new criteria.
                    rfMainCriteria[0] = (SqlConditionNode) SqlRewriteHelpers.RewriteExpression(subquery.GetCriteria(), null, qualifier.ForTable(aliasedSubqueryColumnTable));
                    parameters[0] = subquery.GetLimitExpr();
                    parameters[1] = subquery.GetOffsetExpr();

                    // Select-list columns with no table are tied to the main alias, since an
                    // unqualified name could now also match the joined table.
                    for (int i = 0; i < columns.Size(); i++) {
                        SqlColumn column = columns.Get(i);
                        SqlColumn newColumn = (SqlColumn) SqlRewriteHelpers.RewriteExpression(column, null, qualifier.ForTable(aliasedMain));
                        if (newColumn != column) {
                            columns.Set(i, newColumn);
                        }
                    }
                    return;
                }
            } else {
                // CanJoinAll gets a two-entry list of the main and subquery tables by name and
                // alias and decides whether the subquery's WHERE can serve as the join condition.
                if (mainCriteria is SqlConditionExists) {
                    if (normalizationOption == NormalizationOptions.SemiAntiJoinEXISTS || normalizationOption == NormalizationOptions.CriteriaWithSubQuery) {
                        SqlQueryStatement subquery = ((SqlConditionExists) mainCriteria).GetSubQuery();
                        SqlCollection<SqlTable> tableList = new SqlCollection<SqlTable>();
                        SqlTable mainTable = rfMainTable[0];
                        tableList.Add(new SqlTable(mainTable.GetName(), mainTable.GetAlias()));
                        tableList.Add(new SqlTable(subquery.GetTable().GetName(), subquery.GetTable().GetAlias()));
                        bool goodCondition = SqlRewriteHelpers.CanJoinAll(subquery.GetCriteria(), tableList);

                        if (QueryAnalyzer.ContainsAggregate(subquery.GetColumns()) || subquery.GetGroupBy().Size() != 0 || !subquery.GetTable().IsSourceTable() || !goodCondition) {
                            throw ErrorFactory.a("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { subquery.ToString()
                            });
                        }
                        joinType = HandleJoinType(subquery.GetCriteria(), metadata, mainTable, subquery.GetTable(), joinType);
                        // The subquery's WHERE becomes the join condition as it stands, and the
                        // criteria slot is set to null because the EXISTS is fully consumed.
                        mainTable = SqlRewriteHelpers.AddJoin(mainTable, subquery.GetTable(), joinType, false, false, subquery.GetCriteria());
                        rfMainTable[0] = mainTable;
                        rfMainCriteria[0] = null;
                        return;
                    }
                }
                if (mainCriteria is SqlCondition) {
                    SqlCondition mainSqlCondition = (SqlCondition) mainCriteria;
                    SqlExpression leftExpression = mainSqlCondition.GetLeft();
                    SqlConditionNode[] rfLeftCondition = new SqlConditionNode[] {
                        (SqlConditionNode) leftExpression
                    };
                    SqlExpression rightExpression = mainSqlCondition.GetRight();
                    SqlConditionNode[] rfRightCondition = new SqlConditionNode[] {
                        (SqlConditionNode) rightExpression
                    };
                    // Both sides share rfMainTable and parameters, so the right side builds on the
                    // table already joined by the left, and a right-side subquery join overwrites
                    // the limit and offset taken from the left.
                    NormalizeSelect(columns, rfMainTable, rfLeftCondition, joinType, parameters, metadata);
                    NormalizeSelect(columns, rfMainTable, rfRightCondition, joinType, parameters, metadata);
                    // If either side was rewritten the condition is rebuilt; if one side vanished
                    // the other stands alone, and if both vanished no criteria is left. When
                    // neither side changed the node stays as is.
                    if (rfLeftCondition[0] != null && rfRightCondition[0] != null && (rfLeftCondition[0] != leftExpression || rfRightCondition[0] != rightExpression)) {
                        rfMainCriteria[0] = new SqlCondition(rfLeftCondition[0], mainSqlCondition.GetLogicOp(), rfRightCondition[0]);
                        return;
                    } else if (rfLeftCondition[0] == null || rfRightCondition[0] == null) {
                        rfMainCriteria[0] = rfLeftCondition[0] ?? rfRightCondition[0];
                        return;
                    }
                } else if (mainCriteria is SqlConditionNot && joinType == JoinType.LEFT_SEMI) {
                    SqlExpression innerCriteria = ((SqlConditionNot) mainCriteria).GetCondition();
                    if (innerCriteria is SqlConditionNode) {
                        SqlConditionNode[] rfInnerCriteria = new SqlConditionNode[] {
                            (SqlConditionNode) innerCriteria
                        };
                        NormalizeSelect(columns, rfMainTable, rfInnerCriteria, JoinType.LEFT_ANTI, parameters, metadata);
                        // When the inner node was rewritten, the NOT is dropped: the anti join
                        // carries the negation, and the inner result, possibly null, replaces it.
                        if (rfInnerCriteria[0] != innerCriteria) {
                            rfMainCriteria[0] = rfInnerCriteria[0];
                        }
                    }
                }
            }
        }
    }
}
