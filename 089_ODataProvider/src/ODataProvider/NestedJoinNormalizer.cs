using System;
using EvdeFen.Sql;
using System.Collections.Generic;

namespace ODataProvider
{
    /// <summary>
    /// A utility class to flatten nested join structures in the SQL statements.
    /// </summary>
    internal sealed class NestedJoinNormalizer : SqlRewriterBase
    {
        /// <summary>
        /// Creates a new nested join normalizer.
        /// </summary>
        /// <param name="next">the next visitor in the visitor chain.</param>
        /// <param name="exceptions">the collection of exceptions that may have occurred while rewriting.</param>
        public NestedJoinNormalizer(SqlRewriterBase next, IList<Exception> exceptions) : base(next, exceptions)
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
            // Only query statements are normalized.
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

            SqlSelectStatement select = (SqlSelectStatement)stmt;

            SubQueryTraverser modifier = new SubQueryTraverser(this, jiw, metadata);

            select.Accept(modifier);
            SqlCollection<SqlTable> tables = select.GetTables();

            // check each table,
            //   - if a table contains join tree structure, rewrite the table
            //   - else if the table is not a single table, cannot rewrite.
            bool isRewriten = false;
            for (int index = 0; index < tables.Size(); index++)
            {
                SqlTable table = tables.Get(index);
                // case 1 : contains nested join. (LEFT JOIN(INNER JOIN) )
                if (table.IsNestedJoinTable())
                {
                    SqlTable newTable = Flatten(table);
                    tables.Set(index, newTable);
                    // The flattened table is also checked below, in case it still has joins.
                    isRewriten = true;
                    table = newTable;
                }

                if (CollectionUtils.E(table))
                {
                    if (CollectionUtils.u(table))
                    {
                        // Rewrite it ,
                        // Transform it into nested join with sub queries.
                        SqlTable newTable = Flatten(table);
                        tables.Set(index, newTable);
                        isRewriten = true;
                    }
                    else
                    {
                        // Table structures that cannot be flattened stop the rewrite with an
                        // error, not a silent skip.
                        throw ErrorFactory3.A("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { select.ToString() });
                    }
                }
            }

            if (isRewriten)
            {
                // Tables are written back only when something changed.
                select.SetTables(tables);
            }
        }

        private static SqlTable Flatten(SqlTable table)
        {
            // recursively build the flat structure of the join tree
            SqlTable flatTable = table;

            //  case 1 : contains nested join. (LEFT JOIN(INNER JOIN) )
            if (table.IsNestedJoinTable())
            {
                // An alias set on the nested group is kept on the flattened result.
                flatTable = Flatten(table.GetNestedJoin());
                // copy the alias from the old nested table to the flat table
                if (table.HasAlias())
                {
                    flatTable = SqlTable.CreateBuilder(flatTable.GetCatalog(), flatTable.GetSchema(), flatTable.GetName()).SetAlias(table.GetAlias()).SetJoin(flatTable.GetJoin()).SetNestedJoin(flatTable.GetNestedJoin()).SetQuery(flatTable.GetQuery()).SetTableValueFunction(flatTable.GetTableValueFunction()).SetCrossApply(flatTable.GetCrossApply()).SetPivot(flatTable.GetPivot()).Build();
                }
            }
            else
            {
                // strip off join info from the table
                flatTable = SqlTable.CreateBuilder(table.GetCatalog(), table.GetSchema(), table.GetName()).SetAlias(table.GetAlias()).SetJoin(null).SetNestedJoin(null).SetQuery(table.GetQuery()).SetTableValueFunction(table.GetTableValueFunction()).SetCrossApply(table.GetCrossApply()).SetPivot(table.GetPivot()).Build();
            }

            if (CollectionUtils.u(table))
            {
                SqlCollection<SqlJoin> joins = new SqlCollection<SqlJoin>();

                if (table.HasJoin())
                {
                    joins.Add(table.GetJoin());
                    // Reach all the joined tables
                    ExpressionChecker.LW(joins, table.GetJoin().GetTable());
                }

                for (int i = 0; i < joins.Size(); i++)
                {
                    SqlJoin join = joins.Get(i);

                    SqlTable joinedTable = join.GetTable();
                    // Nested wrappers are removed until a plain table is reached.
                    for (; joinedTable.IsNestedJoinTable(); joinedTable = joinedTable.GetNestedJoin()) { }
                    SqlTable jTable = SqlTable.CreateBuilder(joinedTable.GetCatalog(), joinedTable.GetSchema(), joinedTable.GetName()).SetAlias(joinedTable.GetAlias()).SetJoin(null).SetNestedJoin(null).SetQuery(joinedTable.GetQuery()).SetTableValueFunction(joinedTable.GetTableValueFunction()).SetCrossApply(joinedTable.GetCrossApply()).SetPivot(joinedTable.GetPivot()).Build();

                    // make a linear join clause
                    flatTable = ExpressionRewriter.H(flatTable, jTable, join.GetJoinType(), join.HasOuter(), join.IsEach(), join.GetCondition());
                }
            }
            else
            {
                SqlJoin join = table.GetJoin();

                SqlTable joinedTable = join.GetTable();
                // A nested table on the joined side is flattened first, so the chain stays linear.
                if (joinedTable != null && joinedTable.IsNestedJoinTable())
                {
                    joinedTable = Flatten(joinedTable);
                }

                // make a linear join clause
                flatTable = ExpressionRewriter.H(flatTable, joinedTable, join.GetJoinType(), join.HasOuter(), join.IsEach(), join.GetCondition());
            }

            return flatTable;
        }
    }
}
