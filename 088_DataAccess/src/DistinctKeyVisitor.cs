/*
 * Removes DISTINCT, and then GROUP BY, from a SELECT over a source table. This happens when the
 * columns that KeyColumnComparer picks out line up with the key columns that metadata reports for
 * the table. Statements with aggregate columns are left alone. Visit(SqlStatement) does the work.
 * Nested queries, CTEs and EXISTS or IN subqueries are handed to fresh visitors that share the
 * same metadata. Their exceptions are swallowed, so one failing subquery does not stop the outer
 * rewrite.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class DistinctKeyVisitor : ISqlQueryVisitor
  {
    private IDataMetadata metadata;

    public DistinctKeyVisitor(IDataMetadata dataMetadata)
    {
      metadata = dataMetadata;
    }

    /// <summary>
    /// Nested joins and joined tables use this same visitor, and since each joined table is itself
    /// checked for a join, the recursion covers the whole join chain.
    /// </summary>
    public void Visit(SqlTable table)
    {
      if (table.IsNestedQueryTable())
      {
        SqlQueryStatement query = table.GetQuery();
        try
        {
          query.Accept(new DistinctKeyVisitor(metadata));
        }
        catch (Exception)
        {
        }
      }
      if (table.IsNestedJoinTable())
      {
        SqlTable nestedJoin = table.GetNestedJoin();
        Visit(nestedJoin);
      }
      if (table.HasJoin())
      {
        SqlJoin join = table.GetJoin();
        Visit(join.GetTable());
      }
    }

    public void Visit(SqlStatement statement)
    {
      if (!(statement is SqlSelectStatement))
      {
        return;
      }
      SqlSelectStatement sqlSelectStatement = (SqlSelectStatement) statement;
      // There is nothing to remove unless the SELECT has DISTINCT or a GROUP BY.
      if (!sqlSelectStatement.IsDistinct() && sqlSelectStatement.GetGroupBy().Size() == 0)
      {
        return;
      }
      // With aggregate columns present, both DISTINCT and the grouping are kept.
      if (QueryAnalyzer.HasAggregateColumn(sqlSelectStatement.GetColumns()))
      {
        return;
      }
      SqlTable table = statement.GetTable();
      if (!table.IsSourceTable())
      {
        return;
      }
      // Stays empty when there is no metadata or the lookup throws, so no key columns are
      // collected.
      ColumnInfo[] array = new ColumnInfo[0];
      if (metadata != null)
      {
        try
        {
          array = metadata.GetColumnMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
        }
        catch (Exception)
        {
        }
      }
      ItemList2<ColumnInfo> list = new ItemList2<ColumnInfo>();
      ColumnInfo[] array2 = array;
      foreach (ColumnInfo item in array2)
      {
        if (item.GetIsKey())
        {
          list.Add(item);
        }
      }
      // list2 receives the select columns chosen with the key-column comparer; DISTINCT is dropped
      // when list2's size equals list.tG() and list.tG() is positive.
      ISqlElementComparable<SqlColumn> comp = new DistinctKeyVisitor.KeyColumnComparer<SqlColumn>(list);
      SqlCollection<SqlColumn> list2 = new SqlCollection<SqlColumn>();
      SqlUtilities.FetchElement<SqlColumn>(statement.GetColumns(), list2, comp);
      if (list2.Size() == list.tG() && list.tG() > 0)
      {
        sqlSelectStatement.SetDistinct(false);
      }
      // DISTINCT is also redundant when every GROUP BY entry matches a selected column by alias.
      // Non-column group expressions keep DISTINCT.
      if (sqlSelectStatement.IsDistinct() && sqlSelectStatement.GetGroupBy().Size() > 0)
      {
        int num = 0;
        foreach (SqlExpression sqlExpression in sqlSelectStatement.GetGroupBy())
        {
          if (!(sqlExpression is SqlColumn))
          {
            break;
          }
          bool flag = false;
          SqlColumn sqlColumn = (SqlColumn) sqlExpression;
          foreach (SqlColumn selectedColumn in sqlSelectStatement.GetColumns())
          {
            if (StringUtil.Iq(sqlColumn.GetAlias(), selectedColumn.GetAlias()))
            {
              flag = true;
              break;
            }
          }
          // The first GROUP BY column without a matching select alias stops the count short.
          if (!flag)
          {
            break;
          }
          num++;
        }
        if (num == sqlSelectStatement.GetGroupBy().Size())
        {
          sqlSelectStatement.SetDistinct(false);
        }
      }
      // Maps each GROUP BY general column to the non-wildcard select column with the same alias,
      // if there is one, so the key check below tests the selected column; other GROUP BY
      // expressions are left out.
      SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
      for (int i = 0; i < sqlSelectStatement.GetGroupBy().Size(); i++)
      {
        SqlExpression expression = sqlSelectStatement.GetGroupBy().Get(i);
        if (expression is SqlGeneralColumn)
        {
          SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expression;
          foreach (SqlColumn selectedColumn in statement.GetColumns())
          {
            if (!(selectedColumn is SqlWildcardColumn) && selectedColumn is SqlGeneralColumn && StringUtil.Iq(selectedColumn.GetAlias(), sqlGeneralColumn.GetAlias()))
            {
              sqlGeneralColumn = (SqlGeneralColumn)selectedColumn;
              break;
            }
          }
          sqlCollection.Add(sqlGeneralColumn);
        }
      }
      // list2 is reused, so it is emptied before the second fetch.
      list2.Clear();
      SqlUtilities.FetchElement<SqlColumn>(sqlCollection, list2, comp);
      // GROUP BY is cleared only when there is no HAVING clause, since HAVING needs the grouping.
      if (list2.Size() == list.tG() && list.tG() > 0 && sqlSelectStatement.GetHavingClause() == null)
      {
        sqlSelectStatement.GetGroupBy().Clear();
      }
    }

    public void Visit(SqlColumn column)
    {
    }

    /// <summary>
    /// Subqueries of EXISTS and IN conditions get their own visitor, and their exceptions are
    /// ignored.
    /// </summary>
    public void Visit(SqlConditionNode condition)
    {
      SqlQueryStatement queryStatement = null;
      if (condition is SqlConditionExists)
      {
        queryStatement = ((SqlConditionExists) condition).GetSubQuery();
      }
      if (condition is SqlConditionInSelect)
      {
        queryStatement = ((SqlConditionInSelect) condition).GetRightQuery();
      }
      if (queryStatement == null)
      {
        return;
      }
      try
      {
        queryStatement.Accept(new DistinctKeyVisitor(metadata));
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// A CTE is wrapped as a nested query table so its query goes through the nested-query branch
    /// of Visit(SqlTable).
    /// </summary>
    public void Visit(SqlCommonTableExpression cte)
    {
      Visit(new SqlTable(cte.GetQuery(), cte.GetName()));
    }

    /// <summary>
    /// CompareTo returns 0 for a general column whose name StringUtil.Iq matches to a column in the
    /// key list, and -1 for anything else, including non-general columns.
    /// </summary>
    internal sealed class KeyColumnComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn
    {
      private readonly ItemList2<ColumnInfo> keyColumns;

      public KeyColumnComparer(ItemList2<ColumnInfo> dataMetadataKeys)
      {
        keyColumns = dataMetadataKeys;
      }

      public int CompareTo(TColumn element)
      {
        if (!(element is SqlGeneralColumn))
        {
          return -1;
        }
        ColumnInfo a = FindColumn(element.GetColumnName());
        if (a == null)
        {
          return -1;
        }
        if (a.GetIsKey())
        {
          return 0;
        }
        return -1;
      }

      /// <summary>
      /// A linear scan that returns the first listed column that matches, or null.
      /// </summary>
      private ColumnInfo FindColumn(string str)
      {
        using (ItemEnumerator<ColumnInfo> enumerator = keyColumns.i())
        {
          while (enumerator.MoveNext())
          {
            ColumnInfo current = enumerator.Current;
            if (StringUtil.Iq(str, current.GetColumnName()))
            {
              return current;
            }
          }
        }
        return null;
      }
    }
  }
}
