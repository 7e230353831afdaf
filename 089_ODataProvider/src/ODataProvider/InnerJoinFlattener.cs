using System;
using EvdeFen.Sql;
using System.Collections.Generic;

namespace ODataProvider
{
    /// <summary>
    /// A utility class to simplify cross joining patterns.
    /// </summary>
    internal sealed class InnerJoinFlattener : SqlRewriterBase
    {
        /// <summary>
        /// Creates a new cross join rewriter.
        /// </summary>
        /// <param name="next">the next visitor in the visitor chain.</param>
        /// <param name="exceptions">the collection of exceptions that may have occurred while rewriting.</param>
        public InnerJoinFlattener(SqlRewriterBase next, IList<Exception> exceptions) : base(next, exceptions)
        {
        }

        /// <summary>
        /// {@inheritDoc}
        ///
        /// This method rewrites the given SQL statement into a simpler one. See the class description for more
        /// information.
        /// </summary>
        public override void Rewrite(SqlStatement stmt, IDataMetadata metadata)
        {
            if (stmt is SqlSelectUnionStatement)
            {
                Rewrite(((SqlSelectUnionStatement)stmt).GetLeft(), metadata);
                Rewrite(((SqlSelectUnionStatement)stmt).GetRight(), metadata);
                return;
            }

            SqlSelectStatement select = (SqlSelectStatement)stmt;

            // Without a FROM clause there is nothing to flatten.
            if (select.GetTable() == null)
            {
                // no rewriting is needed when no from clause.
                return;
            }

            SubQueryTraverser modifier = new SubQueryTraverser(this, jiw, metadata);
            select.Accept(modifier);

            // now, check if this table expression has joining structure.
            // a query is eligible for Cross Join Rewriting only if
            // every join in the query is INNER or NATURAL, AND
            // every table expression is not NestedJoinTable.
            bool flag1 = true;
            SqlCollection<SqlJoin> joins = select.GetJoins();
            SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();

            // copy the first table in the FROM clause without any join structure
            // because the first table will be base table of the new nested structure.
            SqlTable firstTable = select.GetTable();
            // The first table is copied without its join chain so it can become the base of the
            // rebuilt join tree.
            tables.Add(
              SqlTable.CreateBuilder(firstTable.GetCatalog(), firstTable.GetSchema(), firstTable.GetName()).SetAlias(firstTable.GetAlias()).SetJoin(null).SetNestedJoin(null).SetQuery(firstTable.GetQuery()).SetTableValueFunction(firstTable.GetTableValueFunction()).SetCrossApply(firstTable.GetCrossApply()).SetPivot(firstTable.GetPivot()).Build()
            );

            SqlCollection<SqlConditionNode> locCriteriaList = new SqlCollection<SqlConditionNode>();

            foreach (SqlJoin join in joins)
            {
                // A single non-inner, non-natural join or a nested join table stops the whole
                // rewrite; the statement is left unchanged.
                if ((join.GetJoinType() != JoinType.INNER && join.GetJoinType() != JoinType.NATURAL)
                      || join.GetTable().IsNestedJoinTable())
                {
                    flag1 = false;
                    break;
                }
                else
                {
                    SqlTable joinedTable = join.GetTable();
                    tables.Add(SqlTable.CreateBuilder(joinedTable.GetCatalog(), joinedTable.GetSchema(), joinedTable.GetName())
                                        .SetAlias(joinedTable.GetAlias()).SetJoin(null).SetNestedJoin(null).SetQuery(joinedTable.GetQuery()).SetTableValueFunction(joinedTable.GetTableValueFunction()).SetCrossApply(joinedTable.GetCrossApply()).SetPivot(joinedTable.GetPivot()).Build());
                    // locCriteriaList.Get(i) holds the ON condition of the join that added
                    // tables[i + 1].
                    locCriteriaList.Add(join.GetCondition());
                }
            }

            if (!flag1)
            {
                return;
            }

            // make a cross-join criteria list from the where clause and
            // the join tree
            // move join critria in the join tree into crossJoinCriteriaList
            // leave critria on normal columns in the where Clause.
            SqlCollection<SqlCriteria> crossJoinCriterias = new SqlCollection<SqlCriteria>();
            SqlCollection<SqlConditionNode> remainingWhereClauses = new SqlCollection<SqlConditionNode>();
            // Splits WHERE into join criteria relating two tables and the remaining conditions.
            ExpressionRewriter.Q(stmt.GetCriteria(), crossJoinCriterias, remainingWhereClauses);

            // Nothing to do without at least two tables or without a join criterion found in
            // WHERE.
            if (tables.Size() < 2 || crossJoinCriterias.Size() == 0)
            {
                return;
            }

            // start constructing join tree
            SqlTable joinTreeTable = tables.Get(0);

            for (int i = 0; i < tables.Size() - 1; i++)
            {
                SqlConditionNode criteriaInJoinTree = locCriteriaList.Get(i);
                // Looks for a criterion linking table i+1 to any earlier table 0..i; a criterion
                // it finds is removed from the list.
                SqlConditionNode crossJoinCriteria = FindRelevantCriteria(crossJoinCriterias, 0, i, i + 1, tables);
                // Combines the existing ON condition with the one found in WHERE.
                crossJoinCriteria = (SqlConditionNode)ExpressionRewriter.B(criteriaInJoinTree, crossJoinCriteria);

                SqlTable joinedTable = tables.Get(i + 1);
                joinTreeTable = ExpressionRewriter.H(joinTreeTable, joinedTable, JoinType.INNER, false, false, crossJoinCriteria);
            }

            // set the join treeTable as the table of the stmt
            SqlConditionNode newCondition = null;

            // Criteria that matched no table pair are put back into WHERE so no condition is lost.
            foreach (SqlCriteria criteria in crossJoinCriterias)
            {
                remainingWhereClauses.Add(criteria);
            }

            foreach (SqlConditionNode condition in remainingWhereClauses)
            {
                if (newCondition == null)
                {
                    newCondition = condition;
                }
                else
                {
                    // The remaining conditions are chained with AND from left to right; an empty
                    // list leaves WHERE null.
                    newCondition = new SqlCondition(newCondition, SqlLogicalOperator.And, condition);
                }
            }

            stmt.SetTable(joinTreeTable);
            stmt.SetCriteria(newCondition);
        }

        private SqlCriteria FindRelevantCriteria(SqlCollection<SqlCriteria> crossJoinCriteria, int start, int leftend, int rightend, SqlCollection<SqlTable> tables)
        {
            // Tables to the left are tried from index start up to leftend; the first one with a
            // linking criterion wins.
            SqlTable targetTable = tables.Get(rightend);

            for (int i = start; i <= leftend; i++)
            {
                SqlTable tableLeft = tables.Get(i);
                SqlCriteria relevantCriteria = TakeRelevantCriteria(crossJoinCriteria, tableLeft, targetTable);

                if (relevantCriteria != null)
                {
                    return relevantCriteria;
                }
            }

            return null;
        }

        // return a relevant criteria relating tableA and tableB if it exists
        // and remove it.
        // else return null
        private SqlCriteria TakeRelevantCriteria(SqlCollection<SqlCriteria> crossJoinCriteria, SqlTable tableA, SqlTable tableB)
        {
            int relevantCriteriaIndex = -1;
            for (int index = 0; index < crossJoinCriteria.Size(); index++)
            {
                // Each join criterion is expected to have plain columns on both sides; other
                // expressions make these casts throw.
                SqlTable columnTableLeft = ((SqlGeneralColumn)crossJoinCriteria.Get(index).GetLeft()).GetTable();
                SqlTable columnTableRight = ((SqlGeneralColumn)crossJoinCriteria.Get(index).GetRight()).GetTable();

                // The table pair matches in either order: A = B or B = A.
                if (StringUtil.TL(columnTableLeft.GetAlias(), tableA.GetAlias()) &&
                        StringUtil.TL(columnTableRight.GetAlias(), tableB.GetAlias()))
                {
                    relevantCriteriaIndex = index;
                    break;
                }
                else if (StringUtil.TL(columnTableLeft.GetAlias(), tableB.GetAlias()) &&
                        StringUtil.TL(columnTableRight.GetAlias(), tableA.GetAlias()))
                {
                    relevantCriteriaIndex = index;
                    break;
                }
            }

            SqlCriteria relevantCriteria = null;
            if (relevantCriteriaIndex != -1)
            {
                relevantCriteria = crossJoinCriteria.Get(relevantCriteriaIndex);
                crossJoinCriteria.RemoveAt(relevantCriteriaIndex);
            }

            return relevantCriteria;
        }
    };
}
