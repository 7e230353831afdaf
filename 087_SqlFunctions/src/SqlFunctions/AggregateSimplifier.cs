/*
 * Rewrites aggregate select lists whose values do not depend on table rows. Each side of a union
 * is handled separately. The statement is first handed to a NestedQueryVisitor built from this
 * normalizer, and then the top-level select is changed in place. A query that QueryAnalyzer
 * reports as a constant aggregate loses its FROM tables, LIMIT, OFFSET, HAVING, GROUP BY and ORDER
 * BY. In other queries, single aggregate columns applied to literals are replaced by constant
 * columns under the same alias.
 */
using System;
using EvdeFen.Sql;
using System.Collections;

namespace SqlFunctions
{
    internal sealed class AggregateSimplifier: ChainedNormalizer
    {
        public AggregateSimplifier (ChainedNormalizer next, System.Collections.Generic.IList<System.Exception> errors):base (next, errors) {

        }
        public override void Apply (SqlStatement statement, IDataMetadata metadata)
        {
            if (!(statement is SqlQueryStatement))
                return;
            // Each side of a union is simplified on its own, and nothing else is done to the union
            // node.
            if (statement is SqlSelectUnionStatement) {
                this.Apply ((statement as SqlSelectUnionStatement).GetLeft (), metadata);
                this.Apply ((statement as SqlSelectUnionStatement).GetRight (), metadata);
                return;
            }
            SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)statement;
            NestedQueryVisitor SSRAndUpdate = new NestedQueryVisitor(this, Errors, metadata);
            sqlSelectStatement.Accept(SSRAndUpdate);
            // For a constant aggregate query only the row-dependent clauses are reset; the column
            // list and the WHERE clause are not touched here.
            if (QueryAnalyzer.IsConstantAggregateQuery(sqlSelectStatement)) {
                sqlSelectStatement.SetTable ((SqlTable)null);
                sqlSelectStatement.SetTables (new SqlCollection<SqlTable> ());
                sqlSelectStatement.SetLimitExpr ((SqlExpression)null);
                sqlSelectStatement.SetOffsetExpr ((SqlExpression)null);
                sqlSelectStatement.SetHavingClause ((SqlConditionNode)null);
                sqlSelectStatement.SetGroupByClause (new SqlCollection<SqlExpression> (), false);
                sqlSelectStatement.SetOrderBy (new SqlCollection<SqlOrderSpec> ());
            } else {
                SqlCollection<SqlColumn> columns = sqlSelectStatement.GetColumns ();
                // Columns are replaced by index in the collection GetColumns returned. Nothing is
                // added or removed, so the indices stay valid for the whole loop.
                for (int index = 0; index < columns.Size(); ++index) {
                    SqlColumn sqlColumn = columns.Get(index);
                    if (sqlColumn is SqlFormulaColumn) {
                        SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)sqlColumn;
                        string columnName = sqlFormulaColumn.GetColumnName();
                        // flag marks the SUM and COUNT-style columns, which must not fall through
                        // to the generic literal replacement at the bottom.
                        bool flag = false;
                        if (StringUtil2.ch ("SUM", StringUtil2.gs (columnName)))
                            flag = true;
                        if (StringUtil2.ch ("COUNT", StringUtil2.gs (columnName)) || StringUtil2.ch ("COUNT_BIG", StringUtil2.gs (columnName))) {
                            // The first parameter is read without a count check, so a COUNT
                            // formula is expected to carry at least one parameter.
                            SqlExpression sqlExpression = sqlFormulaColumn.GetParameters().Get(0);
                            if (sqlExpression is SqlFormulaColumn) {
                                SqlFormulaColumn sqlFormulaColumn1 = (SqlFormulaColumn)sqlExpression;
                                // A COUNT whose argument is a DISTINCT formula over a value
                                // expression, such as COUNT(DISTINCT 7) AS c, becomes the numeric
                                // constant 1 AS c. The continue then skips the generic check
                                // below.
                                if (StringUtil2.ch ("DISTINCT", sqlFormulaColumn1.GetColumnName()) && (sqlFormulaColumn1.GetParameters().Get (0) is SqlValueExpression)) {
                                    SqlValue sqlValue = new SqlValue (SqlValueType.NUMBER, "1");
                                    columns.Set (index, new SqlConstantColumn (sqlFormulaColumn.GetAlias (), new SqlValueExpression (sqlValue)));
                                    continue;
                                }
                            }
                            flag = true;
                        }
                        // Any other aggregate that SqlUtilities.IsKnownAggragation accepts and
                        // whose first parameter is a value expression becomes that value under the
                        // same alias. For example, an aggregate over 5 aliased m turns into the
                        // constant column 5 aliased m.
                        if (!flag && SqlUtilities.IsKnownAggragation (columnName) && sqlFormulaColumn.GetParameters().Get (0) is SqlValueExpression)
                            columns.Set (index, new SqlConstantColumn (sqlFormulaColumn.GetAlias (), (SqlValueExpression)sqlFormulaColumn.GetParameters().Get (0)));
                    }
                }

            }
        }
    }
}
