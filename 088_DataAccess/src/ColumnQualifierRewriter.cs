/*
 * Qualifies bare column references in a query with the alias of the table that supplies them.
 * ExecuteStatement splits unions into their sides, runs a TableAliasVisitor and gathers the table
 * sources. It then expands unqualified wildcards into one per table and passes the select list,
 * join conditions, WHERE, GROUP BY, HAVING and ORDER BY through CriteriaChecks.a. One
 * ResolutionContext serves all of these, with its clause type switched before each clause.
 * ResolutionContext looks for the owning table in nested queries, nested joins and
 * metadata-described source tables, and keeps only the first ambiguity or unknown-column error.
 * That error is thrown only for join queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed partial class ColumnQualifierRewriter : NormalizationStage
  {
    /// <summary>
    /// Shared by every instance and by both GetTables calls in this file; it is built once in the
    /// static constructor.
    /// </summary>
    private static readonly TableSourceFilter TableFilter;

    public ColumnQualifierRewriter(NormalizationStage conversionFeature, IList<Exception> exceptions) : base(conversionFeature, exceptions)
    {
    }

    /// <summary>
    /// Rewrites the inside of a nested join by making it the table of an empty-column SELECT and
    /// running ExecuteStatement on that SELECT, so its join conditions get qualified too. When a
    /// different table object comes back, a new SqlTable is returned that keeps the original name,
    /// alias and join and carries the rewritten nested join.
    /// </summary>
    private SqlTable ResolveNestedJoin(SqlTable table, IDataMetadata dataMetadata)
    {
      if (!table.IsNestedJoinTable())
      {
        return table;
      }
      SqlSelectStatement selectStatement = new SqlSelectStatement(null);
      selectStatement.SetColumns(new SqlCollection<SqlColumn>());
      selectStatement.SetTable(table.GetNestedJoin());
      ExecuteStatement(selectStatement, dataMetadata);
      SqlTable nestedTable = selectStatement.GetTable();
      if (nestedTable != table.GetNestedJoin())
      {
        return new SqlTable((string) null, (string) null, table.GetName(), table.GetAlias(), table.GetJoin(), nestedTable, (SqlQueryStatement) null, (SqlTableValues) null, (SqlCrossApply) null, (SqlPIVOT) null);
      }
      return table;
    }

    public override void ExecuteStatement(SqlStatement sqlStatement, IDataMetadata dataMetadata)
    {
      if (!(sqlStatement is SqlQueryStatement))
      {
        return;
      }
      // A union is not qualified as a whole; each side is rewritten on its own, and chained unions
      // are handled by recursion.
      if (sqlStatement is SqlSelectUnionStatement)
      {
        ExecuteStatement(((SqlSelectUnionStatement) sqlStatement).GetLeft(), dataMetadata);
        ExecuteStatement(((SqlSelectUnionStatement) sqlStatement).GetRight(), dataMetadata);
        return;
      }
      // The alias visitor runs over the whole statement before the table list is gathered below.
      TableAliasVisitor visitor = new TableAliasVisitor(this, Errors, dataMetadata);
      sqlStatement.Accept(visitor);
      SqlCollection<SqlTable> tables = SqlUtilities.GetTables(sqlStatement, TableFilter);
      // With no table sources there is nothing to qualify against, so the statement is left as it
      // is.
      if (tables.Size() == 0)
      {
        return;
      }
      SqlSelectStatement selectStatement = (SqlSelectStatement) sqlStatement;
      SqlCollection<SqlColumn> columns = selectStatement.GetColumns();
      // Collects select columns that carry an alias; ResolutionContext later uses them to leave
      // alias references in GROUP BY, HAVING and ORDER BY unqualified.
      SqlCollection<SqlColumn> list = new SqlCollection<SqlColumn>();
      // One context serves every clause below, so its recorded error carries across clauses.
      ResolutionContext visitor2 = new ResolutionContext();
      visitor2.SetClause(CLAUSE_TYPE.COLUMNS);
      visitor2.SetMetadata(dataMetadata);
      visitor2.SetTables(tables);
      int num = selectStatement.GetColumns().Size();
      int i = 0;
      while (i < num)
      {
        SqlColumn sqlColumn = columns.Get(i);
        // Aliased columns are collected before the qualification check, so aliased columns that
        // already name a table are included too.
        if (sqlColumn.HasAlias())
        {
          list.Add(sqlColumn);
        }
        if (sqlColumn.GetTable() != null)
        {
          i++;
          continue;
        }
        // A bare wildcard becomes one table-qualified wildcard per table source. Example with
        // tables a and b, columns [*, x] and i = 0: inserting at 0 and 1 gives [a.*, b.*, *, x],
        // and removing at i + 2 gives [a.*, b.*, x]. num goes from 2 to 3 and i jumps to 2, which
        // lands on x.
        if (sqlColumn is SqlWildcardColumn)
        {
          for (int tableIndex = 0; tableIndex < tables.Size(); tableIndex++)
          {
            SqlTable table = new SqlTable(tables.Get(tableIndex).GetAlias());
            columns.Add(i + tableIndex, new SqlWildcardColumn(table));
          }
          int tableCount = tables.Size();
          columns.RemoveAt(i + tableCount);
          num--;
          i += tableCount;
          num += tableCount;
          continue;
        }
        // Other unqualified columns go through CriteriaChecks.a with the context in COLUMNS mode;
        // the slot is replaced only when a different object comes back.
        SqlColumn convertedColumn = (SqlColumn) CriteriaChecks.a(sqlColumn, null, visitor2);
        if (sqlColumn != convertedColumn)
        {
          columns.Set(i, convertedColumn);
        }
        i++;
      }
      visitor2.SetColumns(list);
      selectStatement.SetColumns(columns);
      SqlTable mainTable = selectStatement.GetTable();
      if (mainTable.IsNestedJoinTable())
      {
        mainTable = ResolveNestedJoin(mainTable, dataMetadata);
      }
      // The context is still in COLUMNS mode here, so every unqualified column in a join condition
      // is a candidate. A join whose condition or table changed is rebuilt with the same type and
      // flags and is swapped into the main table through CriteriaChecks.C. The walk then continues
      // from the joined table's own join.
      SqlJoin join = mainTable.GetJoin();
      while (join != null)
      {
        SqlTable joinTable = join.GetTable();
        if (joinTable.IsNestedJoinTable())
        {
          joinTable = ResolveNestedJoin(joinTable, dataMetadata);
        }
        SqlConditionNode condition = (SqlConditionNode) CriteriaChecks.a(join.GetCondition(), null, visitor2);
        if (condition != join.GetCondition() || joinTable != join.GetTable())
        {
          SqlJoin sqlJoin = new SqlJoin(join.GetJoinType(), joinTable, condition, join.IsEach(), join.HasOuter());
          mainTable = CriteriaChecks.C(mainTable, join, sqlJoin);
        }
        join = joinTable.GetJoin();
      }
      if (mainTable != selectStatement.GetTable())
      {
        selectStatement.SetTable(mainTable);
      }
      if (selectStatement.GetCriteria() != null)
      {
        visitor2.SetClause(CLAUSE_TYPE.CRITERIA);
        selectStatement.SetCriteria((SqlConditionNode) CriteriaChecks.a(selectStatement.GetCriteria(), null, visitor2));
      }
      SqlCollection<SqlExpression> groupBy = selectStatement.GetGroupBy();
      if (groupBy != null && groupBy.Size() > 0)
      {
        visitor2.SetClause(CLAUSE_TYPE.GROUPBY);
        for (int groupIndex = 0; groupIndex < groupBy.Size(); groupIndex++)
        {
          SqlExpression expression = groupBy.Get(groupIndex);
          SqlExpression convertedExpression = CriteriaChecks.a(expression, null, visitor2);
          if (expression != convertedExpression)
          {
            groupBy.Set(groupIndex, convertedExpression);
          }
        }
        selectStatement.SetGroupByClause(groupBy, selectStatement.GetEachGroupBy());
      }
      if (selectStatement.GetHavingClause() != null)
      {
        // In HAVING mode, a column whose name StringUtil.Iq matches to a select alias stays
        // unqualified.
        visitor2.SetClause(CLAUSE_TYPE.HAVING);
        selectStatement.SetHavingClause((SqlConditionNode) CriteriaChecks.a(selectStatement.GetHavingClause(), null, visitor2));
      }
      SqlCollection<SqlOrderSpec> orderBy = selectStatement.GetOrderBy();
      if (orderBy != null && orderBy.Size() > 0)
      {
        visitor2.SetClause(CLAUSE_TYPE.ORDERBY);
        for (int orderIndex = 0; orderIndex < orderBy.Size(); orderIndex++)
        {
          SqlOrderSpec sqlOrderSpec = orderBy.Get(orderIndex);
          SqlExpression expr = sqlOrderSpec.GetExpr();
          SqlExpression convertedExpr = CriteriaChecks.a(expr, null, visitor2);
          if (expr != convertedExpr)
          {
            // A rewritten ORDER BY entry is rebuilt so its direction and nulls settings are kept.
            orderBy.Set(orderIndex, new SqlOrderSpec(convertedExpr, sqlOrderSpec.GetOrder(), sqlOrderSpec.IsNullsFirst(), sqlOrderSpec.HasNulls()));
          }
        }
        selectStatement.SetOrderBy(orderBy);
      }
      // For single-table queries a recorded error is dropped and the unresolved columns stay
      // unqualified; only join queries throw it.
      if (!selectStatement.IsJoinQuery() || visitor2.GetError() == null)
      {
        return;
      }
      else
      {
        throw visitor2.GetError();
      }
    }

    static ColumnQualifierRewriter()
    {
      TableFilter = new TableSourceFilter(true);
    }

    internal sealed partial class ResolutionContext : ExpressionVisitorBase
    {
      /// <summary>
      /// The table sources searched for a column's owner; when this is null, every lookup finds
      /// nothing and records an unknown-column error.
      /// </summary>
      private SqlCollection<SqlTable> tables;

      private SqlCollection<SqlColumn> aliasedColumns;

      private IDataMetadata metadata;

      /// <summary>
      /// Holds the first error only; later ambiguity or unknown-column findings do not replace it.
      /// </summary>
      private System.Exception error;

      private CLAUSE_TYPE clauseType = CLAUSE_TYPE.COLUMNS;

      public void SetClause(CLAUSE_TYPE clause)
      {
        clauseType = clause;
      }

      public void SetMetadata(IDataMetadata m)
      {
        metadata = m;
      }

      public void SetTables(SqlCollection<SqlTable> l)
      {
        tables = l;
      }

      public void SetColumns(SqlCollection<SqlColumn> l)
      {
        aliasedColumns = l;
      }

      /// <summary>
      /// Only general columns without a table qualify, and a wildcard seen with a non-null context
      /// never does. In COLUMNS and CRITERIA mode every such column qualifies, and the same holds
      /// when no aliases were collected. In GROUP BY, HAVING and ORDER BY, a column whose name
      /// StringUtil.Iq matches to a select alias is skipped, so a reference to an output alias is
      /// not tied to a table.
      /// </summary>
      public bool CanQualify(SqlExpression expression, SqlExpression context)
      {
        if (expression is SqlWildcardColumn && context != null)
        {
          return false;
        }
        if (!(expression is SqlGeneralColumn))
        {
          return false;
        }
        SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn) expression;
        if (sqlGeneralColumn.GetTable() != null)
        {
          return false;
        }
        if (clauseType == CLAUSE_TYPE.COLUMNS || clauseType == CLAUSE_TYPE.CRITERIA)
        {
          return true;
        }
        if (aliasedColumns == null || aliasedColumns.Size() == 0)
        {
          return true;
        }
        foreach (SqlColumn sqlColumn in aliasedColumns)
        {
          if (StringUtil.Iq(sqlColumn.GetAlias(), sqlGeneralColumn.GetColumnName()))
          {
            return false;
          }
        }
        return true;
      }

      public SqlExpression QualifyColumn(SqlExpression expression, SqlExpression context)
      {
        // The cast relies on expression being a SqlGeneralColumn, the only kind CanQualify
        // accepts.
        SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn) expression;
        SqlCollection<SqlTable> collection = new SqlCollection<SqlTable>();
        for (int num = 0; tables != null && num < tables.Size(); num++)
        {
          SqlTable sqlTable = tables.Get(num);
          SqlTable matchingTable = this.FindTableForColumn(sqlTable, sqlGeneralColumn, metadata);
          if (matchingTable != null)
          {
            collection.Add(matchingTable);
          }
        }
        // More than one owner records an ambiguity error and no owner records an unknown-column
        // error, each only if no error is stored yet.
        if (collection.Size() > 1)
        {
          if (error == null)
          {
            error = SqlErrors.a("Column Ambiguous Exception", "Column '{0}' is ambiguous.", new object[]{sqlGeneralColumn.GetColumnName()});
          }
        }
        else if (collection.Size() == 0 && error == null)
        {
          error = SqlErrors.a("Column Ambiguous Exception", "Unknown column '{0}'.", new object[]{sqlGeneralColumn.GetColumnName()});
        }
        // Once any error is stored, this column and every later one come back unchanged, even a
        // column with exactly one owner.
        if (error != null)
        {
          return expression;
        }
        return this.CreateQualifiedColumn(sqlGeneralColumn, collection.Get(0));
      }

      /// <summary>
      /// Returns table when it can supply the column, and null otherwise. A nested query matches if
      /// its select list holds a wildcard or a column whose alias matches, so a wildcard subquery
      /// claims every name and can make a join column ambiguous. A nested join is unpacked through
      /// an empty-column SELECT and searched recursively, but the outer nested-join table is what
      /// is returned. A source table is checked against metadata column names; any other case
      /// matches nothing.
      /// </summary>
      private SqlTable FindTableForColumn(SqlTable table, SqlGeneralColumn generalColumn, IDataMetadata dataMetadata)
      {
        SqlTable sqlTable = null;
        if (table.IsNestedQueryTable())
        {
          foreach (SqlColumn sqlColumn in table.GetQuery().GetColumns())
          {
            if (sqlColumn is SqlWildcardColumn)
            {
              sqlTable = table;
              break;
            }
            if (StringUtil.Iq(sqlColumn.GetAlias(), generalColumn.GetColumnName()))
            {
              sqlTable = table;
              break;
            }
          }
        }
        else if (table.IsNestedJoinTable())
        {
          SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
          sqlSelectStatement.SetColumns(new SqlCollection<SqlColumn>());
          sqlSelectStatement.SetTable(table.GetNestedJoin());
          SqlCollection<SqlTable> collection = null;
          try
          {
            collection = SqlUtilities.GetTables(sqlSelectStatement, TableFilter);
          }
          catch (Exception)
          {
            throw;
          }
          foreach (SqlTable table2 in collection)
          {
            if (this.FindTableForColumn(table2, generalColumn, dataMetadata) != null)
            {
              sqlTable = table;
              break;
            }
          }
        }
        else if (table.IsSourceTable() && dataMetadata != null)
        {
          ColumnInfo[] array = null;
          // The catch rethrows unchanged, so a failing metadata lookup propagates out through
          // QualifyColumn.
          try
          {
            array = dataMetadata.GetColumnMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
          }
          catch (Exception)
          {
            throw;
          }
          ColumnInfo[] array2 = array;
          foreach (ColumnInfo s in array2)
          {
            if (StringUtil.Iq(s.GetColumnName(), generalColumn.GetColumnName()))
            {
              sqlTable = table;
              break;
            }
          }
        }
        return sqlTable;
      }

      /// <summary>
      /// The new column names its table only by st's alias and keeps sc's column name and any
      /// alias.
      /// </summary>
      private SqlGeneralColumn CreateQualifiedColumn(SqlGeneralColumn sc, SqlTable st)
      {
        if (sc.HasAlias())
        {
          return new SqlGeneralColumn(new SqlTable(st.GetAlias()), sc.GetColumnName(), sc.GetAlias());
        }
        return new SqlGeneralColumn(new SqlTable(st.GetAlias()), sc.GetColumnName());
      }

      public System.Exception GetError()
      {
        return error;
      }
    }
  }
}
