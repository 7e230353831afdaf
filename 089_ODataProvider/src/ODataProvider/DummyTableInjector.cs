using System;
using EvdeFen.Sql;
using System.Collections.Generic;

namespace ODataProvider
{
    /// <summary>
    /// A utility class to give SELECT statements without a FROM clause a dummy table. For example, <code>SELECT 2 + 3</code>.
    /// </summary>
    internal sealed class DummyTableInjector : SqlRewriterBase
    {
        /// <summary>
        /// Creates a new SELECT without FROM rewriter.
        /// </summary>
        /// <param name="next">the next visitory in the visitor chain.</param>
        /// <param name="exceptions">the collection of exceptions that may have occurred while rewriting.</param>
        public DummyTableInjector(SqlRewriterBase next, IList<Exception> exceptions) : base(next, exceptions)
        {
        }

        /// <summary>
        /// Table name given to a SELECT that has no FROM clause.
        /// </summary>
        private static readonly string DummyTableName = "#DUMMY";       

        /// <summary>
        /// {@inheritDoc}
        ///
        /// This method rewrites the given statement by adding a dummy table if it has no FROM clause.
        /// </summary>
        public override void Rewrite(SqlStatement stmt, IDataMetadata metadata)
        {
            // Only query statements are touched; any other statement is left as it is.
            if (!(stmt is SqlQueryStatement))
            {
                return;
            }

            if (stmt is SqlSelectUnionStatement)
            {
                Rewrite(((SqlSelectUnionStatement)stmt).GetLeft(), metadata);
                Rewrite(((SqlSelectUnionStatement)stmt).GetRight(), metadata);
                return;
            }

            SubQueryTraverser modifier = new SubQueryTraverser(this, jiw, metadata);
            stmt.Accept(modifier);
            SqlSelectStatement select_stmt = (SqlSelectStatement)stmt;

            // Statements that already have a FROM clause are left unchanged.
            if (select_stmt.GetTable() != null)
            {
                return;
            }

            // ORDER BY and GROUP BY are dropped when there is no FROM clause before the dummy
            // table is added, so those clauses do not survive the rewrite.
            if (select_stmt.GetOrderBy() != null && select_stmt.GetOrderBy().Size() > 0)
            {
                select_stmt.SetOrderBy(new SqlCollection<SqlOrderSpec>());
            }

            if (select_stmt.GetGroupBy() != null && select_stmt.GetGroupBy().Size() > 0)
            {
                select_stmt.SetGroupByClause(new SqlCollection<SqlExpression>(), false);
            }

            select_stmt.SetTable(SqlTable.CreateBuilder(DummyTableName).Build());
        }
    }
}
