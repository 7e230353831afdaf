/*
 * Rewrites a SELECT whose first join is FULL into a UNION of two copies of the query, one with
 * that join made LEFT and one with it made RIGHT. The union is nested as a table that the outer
 * SELECT reads by wildcard. ColumnRuleModifier, also in this file, replaces column expressions
 * through the first matching column rule or through chained substitutions.
 */
using System;
using EvdeFen.Sql;
using System.Collections.Generic;

namespace ODataProvider
{

    /// <summary>
    /// A utility class to rewrite <code>FULL</code> joins. It doesn't handle the <code>NATURAL</code> joins.
    /// </summary>
    internal sealed class FullJoinExpander : SqlRewriterBase
    {
      /// <summary>
      /// Numbers the nested union tables q0, q1 and so on; it lives on the instance, so it keeps
      /// counting across statements rewritten by the same expander.
      /// </summary>
      private int aliasCounter;

      /// <summary>
      /// Creates a new full join rewriter.
      /// </summary>
      /// <param name="next">the next visitor in the visitor chain</param>
      /// <param name="exceptions">the collection of exceptions that may have occurred while rewriting</param>
      public FullJoinExpander(SqlRewriterBase next, IList<Exception> exceptions) : base(next, exceptions)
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
        // A union is not rewritten itself; each side is rewritten on its own.
        if (stmt is SqlSelectUnionStatement)
        {
          Rewrite(((SqlSelectUnionStatement)stmt).GetLeft(), metadata);
          Rewrite(((SqlSelectUnionStatement)stmt).GetRight(), metadata);
          return;
        }

        SqlSelectStatement select = (SqlSelectStatement)stmt;

        if (select.GetTable() == null)
        {
          // no rewriting is needed when no from clause.
          return;
        }

        // Subqueries are traversed only after the FROM check and before the join test, so they are
        // rewritten even when this level has no FULL join.
        SubQueryTraverser modifier = new SubQueryTraverser(this, jiw, metadata);
        select.Accept(modifier);

        // Only the join attached to the FROM table is tested; a FULL join later in the chain
        // leaves the query unchanged.
        if (!select.GetTable().HasJoin() || select.GetTable().GetJoin().GetJoinType() != JoinType.FULL)
        {
          return;
        }

        SqlCollection<SqlJoin> joins = select.GetJoins();

        // The first join becomes LEFT for one half and RIGHT for the other; later joins keep
        // their own types.
        SqlTable leftTable = BuildJoinTree(select.GetTable(), joins, JoinType.LEFT);
        SqlTable rightTable = BuildJoinTree(select.GetTable(), joins, JoinType.RIGHT);

        // Example: FROM A FULL JOIN B ON c becomes (SELECT ... FROM A LEFT JOIN B ON c) UNION
        // (SELECT ... FROM A RIGHT JOIN B ON c).
        SqlSelectUnionStatement unionStmt = new SqlSelectUnionStatement(CreateSubquery(leftTable, select), stmt.GetDialectProcessor());
        unionStmt.SetUnionType(UnionType.UNION);
        unionStmt.SetRight(CreateSubquery(rightTable, select));

        // The first rewrite by this instance yields alias q0, the next q1, and the outer select
        // list becomes q0.*.
        SqlTable unionTable =
          SqlTable.CreateNestedQueryBuilder(unionStmt).SetAlias("q" + (aliasCounter++)).Build();

        SqlWildcardColumn wildcard = new SqlWildcardColumn(SqlTable.CreateBuilder(unionTable.GetAlias()).Build());

        SqlCollection<SqlColumn> projections = new SqlCollection<SqlColumn>();
        projections.Add(wildcard);
        select.SetColumns(projections);

        // Each half already applies the original filter, grouping, ordering and paging, so the
        // outer query clears them.
        select.SetTable(unionTable);
        select.SetHavingClause(null);
        select.SetGroupByClause(new SqlCollection<SqlExpression>(), false);
        select.SetCriteria(null);
        select.SetOrderBy(new SqlCollection<SqlOrderSpec>());
        select.SetLimitExpr(null);
        select.SetOffsetExpr(null);
      }

      /// <summary>
      /// Rebuilds the FROM chain from a join-free copy of the base table and adds the joins back in
      /// order; only the first join takes the given type. Example: A FULL JOIN B INNER JOIN C with
      /// LEFT gives A LEFT JOIN B INNER JOIN C.
      /// </summary>
      private SqlTable BuildJoinTree(SqlTable leftTable, SqlCollection<SqlJoin> joins, JoinType joinType)
      {
        // The join is cleared so the original chain is not carried along when the joins are added
        // again.
        SqlTable subquery = SqlTable.CreateBuilder(leftTable.GetName())
          .SetParts(leftTable.GetParts()).SetAlias(leftTable.GetAlias()).SetJoin(null).SetNestedJoin(leftTable.GetNestedJoin()).SetQuery(leftTable.GetQuery()).SetTableValueFunction(leftTable.GetTableValueFunction()).SetCrossApply(leftTable.GetCrossApply()).SetPivot(leftTable.GetPivot()).Build();

        // build sub-joins
        bool first = true;
        foreach (SqlJoin join in joins)
        {
          subquery =
            ExpressionRewriter.H(subquery, join.GetTable(), first ? joinType : join.GetJoinType(), join.HasOuter(), join.IsEach(), join.GetCondition());
          first = false;
        }

        return subquery;
      }

      private SqlSelectStatement CreateSubquery(SqlTable tableExpr, SqlSelectStatement stmt)
      {
        SqlSelectStatement subquery = new SqlSelectStatement(null);

        subquery.SetColumns(stmt.GetColumns());
        subquery.SetTable(tableExpr);
        subquery.SetHavingClause(stmt.GetHavingClause());
        subquery.SetGroupByClause(stmt.GetGroupBy(), stmt.GetEachGroupBy());
        subquery.SetCriteria(stmt.GetCriteria());
        subquery.SetLimitExpr(stmt.GetLimitExpr());
        subquery.SetOffsetExpr(stmt.GetOffsetExpr());
        subquery.SetOrderBy(stmt.GetOrderBy());

        return subquery;
      }
    }

    internal sealed class ColumnRuleModifier : SqlModifier
    {
      private readonly IList<IColumnRule> rules;

      public ColumnRuleModifier(IList<IColumnRule> rules)
      {
        this.rules = rules;
      }

      /// <summary>{@inheritDoc} </summary>
      protected override SqlExpression Visit(SqlExpression expression)
      {
        // For a formula column, the first ColumnRule whose Matches returns true supplies the
        // replacement, and the base visit is skipped; other rule kinds are ignored here.
        if (expression is SqlFormulaColumn)
        {
          foreach (IColumnRule visitor in rules)
          {
            if (visitor is ColumnRule)
            {
              ColumnRule cVisitor = (ColumnRule)visitor;
              RuleContext context = new RuleContext();
              context.Clause = _clause;

              if (cVisitor.Matches((SqlColumn)expression, context))
              {
                return cVisitor.Apply((SqlColumn)expression, context);
              }
            }
          }
        }

        return base.Visit(expression);
      }


      /// <summary>
      /// A matching ColumnRule ends the walk with its Apply result, which must be a column for the
      /// cast. Any other rule that can substitute replaces the column, and later rules see the
      /// replacement.
      /// </summary>
      protected override SqlColumn Visit(SqlColumn expression)
      {
        foreach (IColumnRule visitor in rules)
        {
          if (visitor is ColumnRule)
          {
            ColumnRule cVisitor = (ColumnRule)visitor;
            RuleContext context = new RuleContext();
            context.Clause = _clause;

            if (cVisitor.Matches(expression, context))
            {
              return (SqlColumn)cVisitor.Apply(expression, context);
            }
          }
          else if (visitor.CanSubstitute(expression))
          {
            expression = (SqlColumn)visitor.Substitute(expression);
          }
        }

        return base.Visit(expression);
      }
    }
}
