using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// A utility class to rewrite <code>SELECT DISTINCT</code> SQL statements without using the DISTINCT keyword.
    /// 
    /// For example, <code>SELECT DISTINCT colA, colB FROM TableA</code> is rewritten as:
    /// <code>SELECT colA, colB FROM (SELECT colA, colB FROM TableA) AS TableA GROUP BY colA, colB</code>
    /// </summary>
    internal sealed class DistinctRewriter : SqlRewriterBase
    {
        /// <summary>
        /// Creates a new distinct rewriter.
        /// </summary>
        /// <param name="next">the next visitor in the visitor chain.</param>
        /// <param name="exceptions">the collection of exceptions that may have occurred while rewriting.</param>
        public DistinctRewriter(SqlRewriterBase next, IList<Exception> exceptions) : base(next, exceptions)
        {
        }

        /// <summary>
        /// {@inheritDoc}
        ///
        /// This method rewrites the given SQL statement as described in the class description.
        /// </summary>
        public override void Rewrite(SqlStatement stmt, IDataMetadata metadata)
        {
            // A union is not rewritten as a whole; each side is rewritten on its own, so DISTINCT
            // inside either branch is handled independently.
            if (stmt is SqlSelectUnionStatement)
            {
                Rewrite(((SqlSelectUnionStatement)stmt).GetLeft(), metadata);
                Rewrite(((SqlSelectUnionStatement)stmt).GetRight(), metadata);
                return;
            }

            SubQueryTraverser modifier = new SubQueryTraverser(this, jiw, metadata);
            stmt.Accept(modifier);

            // Anything reaching here that is not a union is assumed to be a plain SELECT; another
            // statement type would make this cast throw.
            SqlSelectStatement select_stmt = (SqlSelectStatement)stmt;

            if (select_stmt.GetTable() == null)
            {
                // no rewriting is needed when no from clause.
                return;
            }

            if (select_stmt.IsDistinct() && CollectionUtils.j(select_stmt.GetColumns()))
            {
                //    SELECT DISTINCT colA, colB, colC FROM TableA
                // ==> SELECT colA, colB, colC FROM (SELECT colA, colB, colC FROM TableA) AS TableA GROUP BY colA, colB, colC
                // (1) if there is ORDERBY, change its expressions to the aliases of the SELECT list
                // (2) move the SELECT list into the nested query
                // (3) select and group by the aliases in the outer query

                SqlCollection<SqlOrderSpec> orderBys = select_stmt.GetOrderBy();

                // ORDER BY is rewritten before the SELECT list is moved inward, because afterwards
                // the outer query can only see the aliases.
                if (orderBys != null && orderBys.Size() > 0)
                {
                    // Work on a clone so that an early return below leaves the original ORDER BY
                    // untouched.
                    SqlCollection<SqlOrderSpec> orderBys2 = (SqlCollection<SqlOrderSpec>)orderBys.Clone();

                    ColumnExpressionMatcher replaceExprsWithAliases = new ColumnExpressionMatcher();
                    replaceExprsWithAliases.LoadColumns(select_stmt.GetColumns());

                    for (int i = 0; i < orderBys2.Size(); i++)
                    {
                        SqlOrderSpec orderSpec = orderBys2.Get(i);
                        SqlExpression orderByExpr = orderSpec.GetExpr();
                        // Only change expression that must be an alias (reference to the column in the SELECT list)
                        if (replaceExprsWithAliases.CanMapToColumn(orderByExpr, null))
                        {
                            SqlExpression orderByExpr2 = replaceExprsWithAliases.MapToColumn(orderByExpr, null);
                            // Only replace the spec when the matcher produced a new expression; an
                            // alias reference that already matches is kept as is.
                            if (!ReferenceEquals(orderByExpr2, orderByExpr))
                            {
                                orderBys2.Set(i, new SqlOrderSpec(orderByExpr2, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls()));
                            }
                        }
                        else
                        {
                            // if there is at least one orderBySpec expression that is not an alias,
                            // then do not process and leave query execution to the database because not sure if
                            // outer reference rewriting is absolutely required :(
                            return;
                        }
                    }
                    select_stmt.SetOrderBy(orderBys2);
                }

                SqlCollection<SqlColumn> subqueryColumns = new SqlCollection<SqlColumn>();
                SqlCollection<SqlColumn> outerSelectColumns = new SqlCollection<SqlColumn>();
                foreach (SqlColumn col in select_stmt.GetColumns())
                {
                    outerSelectColumns.Add(col);
                    // The outer query refers to each column by alias only, so every select column
                    // is expected to carry an alias here.
                    subqueryColumns.Add(new SqlGeneralColumn(col.GetAlias()));
                }

                SqlCollection<SqlExpression> outerSelectGroupByClauses = new SqlCollection<SqlExpression>();
                foreach (SqlColumn col in subqueryColumns)
                {
                    outerSelectGroupByClauses.Add(col);
                }

                // Create a nested query to (said inner_select)
                //   SELECT colA, colB, colC FROM TableA
                SqlTable subquery_table = SqlTable.CreateNestedQueryBuilder(
                        new SqlSelectStatement(outerSelectColumns, select_stmt.GetHavingClause(),
                                               select_stmt.GetCriteria(), new SqlCollection<SqlOrderSpec>(), select_stmt.GetGroupBy(),
                                               select_stmt.GetEachGroupBy(), select_stmt.GetTable(), select_stmt.GetParameterList(),
                                               select_stmt.GetFromLast(), null, null, false, select_stmt.GetDialectProcessor()))
                    .SetAlias(select_stmt.GetTable().GetAlias()).Build();

                // The outer query now selects and groups by the same alias list, which gives the
                // DISTINCT result.
                select_stmt.SetColumns(subqueryColumns);
                select_stmt.SetGroupByClause(outerSelectGroupByClauses, select_stmt.GetEachGroupBy());

                select_stmt.SetTable(subquery_table);
                select_stmt.SetDistinct(false);
                // WHERE and HAVING were copied into the nested query, so they are cleared here to
                // avoid applying them twice.
                select_stmt.SetCriteria(null);
                select_stmt.SetHavingClause(null);

                return;
            }

            // Second path: DISTINCT with no existing GROUP BY is turned into a GROUP BY over every
            // select column without nesting.
            if (select_stmt.IsDistinct() && select_stmt.GetGroupBy().Size() == 0 && !CollectionUtils.A(select_stmt.GetColumns()))
            {
                // This is the statement's own GROUP BY collection, which is empty here, so adding
                // to it fills it in place.
                SqlCollection<SqlExpression> groupbyClauses = select_stmt.GetGroupBy();
                foreach (SqlColumn col in select_stmt.GetColumns())
                {
                    // Group by the alias when there is one, otherwise by the column expression
                    // itself.
                    if (col.HasAlias())
                    {
                        groupbyClauses.Add(new SqlGeneralColumn(col.GetAlias()));
                    }
                    else
                    {
                        groupbyClauses.Add(col);
                    }
                }

                select_stmt.SetDistinct(false);
                select_stmt.SetGroupByClause(groupbyClauses, select_stmt.GetEachGroupBy());
            }
        }

        /// <summary>
        /// A modifier that replaces expressions in a SELECT list with an alias. This class is used to address the fact that some 
        /// DBMSs do not allow expressions that reference a SELECT list column in an ORDER BY clause. This class replaces the 
        /// direct references with references to an alias. That is,
        /// 
        /// SELECT DISTINCT col1 FROM ... ORDER BY col1 - becomes - SELECT col1 AS col1 FROM ... ORDER BY col1
        /// 
        /// The columns then become more generic:
        /// SELECT DISTINCT (col1 + col2) FROM ... ORDER BY (col1 + col2) 
        ///                                       - becomes -
        /// SELECT (col1 + col2) AS col3 FROM ... ORDER BY col3
        /// </summary>
        internal sealed class ColumnExpressionMatcher : ExpressionMatcherBase
        {
            private SqlCollection<SqlColumn> selectColumns;

            /// <summary>
            /// Holds the built SQL text of each select column at the same index, or null when it is
            /// not a formula or could not be built.
            /// </summary>
            private ItemList2<string> formulaExpressions;

            private SqlBuilder sqlBuilder;

            public ColumnExpressionMatcher()
            {
                // If the builder cannot be created it stays null, and the matcher then never maps
                // anything.
                try
                {
                    sqlBuilder = SqlBuilder.CreateBuilder();
                }
                catch (Exception)
                {
                }
            }

            public void LoadColumns(SqlCollection<SqlColumn> columns)
            {
                selectColumns = columns;
                formulaExpressions = new ItemList2<string>();
                foreach (SqlColumn column in columns)
                {
                    bool processed = false;

                    try
                    {
                        if (sqlBuilder != null && column is SqlFormulaColumn)
                        {
                            formulaExpressions.Add(sqlBuilder.BuildExpr(column));
                            processed = true;
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (!processed)
                    {
                        // A null entry keeps the list aligned index for index with selectColumns.
                        formulaExpressions.Add(null);
                    } // end of if (!processed)
                } // end of foreach (Column column in columns)
            }

            public bool CanMapToColumn(SqlExpression expression, SqlExpression parent)
            {
                if (sqlBuilder == null || !(expression is SqlColumn))
                {
                    return false;
                }

                // A plain column matches when its alias equals a select column alias; otherwise
                // fall through to text comparison.
                if (expression is SqlGeneralColumn)
                {
                    SqlGeneralColumn generalColumn = (SqlGeneralColumn)expression;
                    for (int index = 0; index < selectColumns.Size(); index++)
                    {
                        SqlColumn column1 = selectColumns.Get(index);
                        if (StringUtil.TL(generalColumn.GetAlias(), column1.GetAlias()))
                        {
                            return true;
                        }
                    }
                }

                string expr1 = null;

                try
                {
                    // An expression that cannot be built to text is treated as not mappable.
                    expr1 = sqlBuilder.BuildExpr(expression);
                }
                catch (Exception)
                {
                    return false;
                }

                for (int i = 0; i < selectColumns.Size(); i++)
                {
                    string expr2 = formulaExpressions.VI(i);
                    // already known to be SqlExpression because
                    // we got it from a List of SqlExpression
                    if (!StringUtil.Nm(expr2) && expr1.Equals(expr2))
                    {
                        return true;
                    } // end of if (expr1.Equals(expr2))
                } // end of for (int i=0; i<selectColumns.size(); i++)

                return false;
            }

            public SqlExpression MapToColumn(SqlExpression orderByExpr, SqlExpression parent)
            {
                if (sqlBuilder == null || !(orderByExpr is SqlColumn))
                {
                    return orderByExpr;
                }

                string expr1 = null;

                try
                {
                    expr1 = sqlBuilder.BuildExpr(orderByExpr);
                }
                catch (Exception)
                {
                    return orderByExpr;
                }

                for (int i = 0; i < selectColumns.Size(); i++)
                {
                    SqlColumn column2 = selectColumns.Get(i);
                    string expr2 = formulaExpressions.VI(i);

                    if (!StringUtil.Nm(expr2) && expr1.Equals(expr2))
                    {
                        // The first select column with the same text wins; its alias replaces the
                        // ORDER BY expression.
                        return new SqlGeneralColumn(column2.GetAlias());
                    } // end of if (expr1.Equals(expr2))
                }

                return orderByExpr;
            }
        }
    }
}
