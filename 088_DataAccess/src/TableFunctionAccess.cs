/*
 * Wraps data access so that a SELECT whose table carries a CROSS APPLY chain of table-valued
 * functions runs as a rewritten query on the inner access, with rows expanded by
 * CrossApplyDataReader. PrepareQuery and ExecuteQuery follow the same path. CrossApplyHelper
 * rewrites the query and reports an ordinal offset. Each original select column is mapped to a
 * rewritten-column ordinal, a declaring CROSS APPLY or neither, and one enumerator is built per
 * CROSS APPLY in the chain, starting at that offset. One value reader per original column then
 * feeds the reader. Queries without CROSS APPLY go straight to the inner access.
 */
using System;

using EvdeFen.Sql;

namespace DataAccess
{
  internal class TableFunctionAccess : EvdeFen.Sql.ProxyIDataAccess
  {
    private IDataConnection dataConnection;

    public static bool IsTableValuedFunction(string functionName)
    {
      // Matches XMLTABLE, JSONTABLE and CSVTABLE through StringUtil.Iq. STRING_SPLIT, though
      // handled by CreateFunctions, is not in this list.
      return StringUtil.Iq(functionName, "XMLTABLE") || StringUtil.Iq(functionName, "JSONTABLE") || StringUtil.Iq(functionName, "CSVTABLE");
    }

    public TableFunctionAccess(IDataConnection connection, IDataAccess access)
      : base(connection, new SqlDataAccess(connection, new DataAccessBase3(connection, access)))
    {
      dataConnection = connection;
    }

    public override PreparedResult PrepareQuery(IDataStatement query)
    {
      SqlParser parser = query.GetQuery().GetQuery();
      if (HasCrossApply(parser))
      {
        // One-element array through which RewriteQuery returns the ordinal handed to
        // CreateFunctions for the first function.
        int[] array = new int[1];
        SQLQuery rewrittenQuery = CrossApplyHelper.RewriteQuery(query.GetQuery(), array);
        ColumnSource[] sources = BuildColumnSources(parser, rewrittenQuery);
        IDataStatement statement = CreateStatement(rewrittenQuery);
        PreparedResult preparedResult = base.PrepareQuery(statement);
        // The prepared columns become an empty-row result set, so the functions and readers can be
        // built from metadata alone.
        ResultSetBuilder builder = new ResultSetBuilder((IConnectionHost)dataConnection, null);
        IResultSet resultSet = builder.ApplyColumnFilter(preparedResult.GetColumns(), null).GetResultSet();
        IColumnDefinitionBuilder[] functions = CreateFunctions(parser, array[0], resultSet);
        IValueReader[] transforms = CreateValueReaders(sources, functions, resultSet);
        // Prepare metadata comes from the reader, so it lists the original select columns rather
        // than the rewritten ones.
        return new PreparedResult(InfoUtilities.ConvertToMetaInfos(new CrossApplyDataReader(resultSet, (IConnectionHost)dataConnection, transforms, functions).GetMetadata()), null);
      }
      return base.PrepareQuery(query);
    }

    public override IResultSet ExecuteQuery(IDataStatement query, QueryParameterCollection parameters, int maxrows)
    {
      // The parser is taken before the rewrite, so column sources and functions are built from the
      // original parse tree.
      SqlParser parser = query.GetQuery().GetQuery();
      if (HasCrossApply(parser))
      {
        int[] array = new int[1];
        SQLQuery rewrittenQuery = CrossApplyHelper.RewriteQuery(query.GetQuery(), array);
        ColumnSource[] sources = BuildColumnSources(parser, rewrittenQuery);
        // Unlike PrepareQuery, the caller's statement is changed in place to hold the rewritten
        // query.
        query.GetQuery().SetQuery(rewrittenQuery.GetQuery());
        IResultSet resultSet = base.ExecuteQuery(query, parameters, maxrows);
        try
        {
          IColumnDefinitionBuilder[] functions = CreateFunctions(parser, array[0], resultSet);
          IValueReader[] transforms = CreateValueReaders(sources, functions, resultSet);
          return new CrossApplyDataReader(resultSet, (ProviderConnection)dataConnection, transforms, functions);
        }
        catch (Exception ex)
        {
          // If building the functions or readers fails, the inner result set is closed before
          // rethrowing, and errors from closing are ignored.
          if (resultSet != null)
          {
            try
            {
              resultSet.Close();
            }
            catch (Exception)
            {
            }
          }
          throw ex;
        }
      }
      return base.ExecuteQuery(query, parameters, maxrows);
    }

    private ColumnSource[] BuildColumnSources(SqlParser rootQuery, SQLQuery modifiedQuery)
    {
      SqlCrossApply sqlCrossApply = rootQuery.GetSelect().GetTable()
        .GetCrossApply();
      SqlCollection<SqlColumn> columns = rootQuery.GetSelect().GetColumns();
      SqlCollection<SqlColumn> columns2 = modifiedQuery.GetQuery().GetSelect().GetColumns();
      // One source per original select column, in select order.
      ColumnSource[] array = new ColumnSource[columns.Size()];
      for (int i = 0; i < columns.Size(); i++)
      {
        SqlColumn sqlColumn = columns.Get(i);
        if (sqlColumn is SqlGeneralColumn)
        {
          // A general column declared by a CROSS APPLY is bound to it with ordinal -1. Any other
          // column takes the first rewritten column whose alias matches through StringUtil.Iq, and
          // a column with no match stays unbound.
          SqlCrossApply sqlCrossApply2 = FindDeclaringCrossApply(sqlColumn, sqlCrossApply);
          if (sqlCrossApply2 != null)
          {
            array[i] = new ColumnSource(sqlColumn, -1, sqlCrossApply2);
            continue;
          }
        }
        for (int j = 0; j < columns2.Size(); j++)
        {
          SqlColumn sqlColumn2 = columns2.Get(j);
          if (StringUtil.Iq(sqlColumn.GetAlias(), sqlColumn2.GetAlias()))
          {
            array[i] = new ColumnSource(sqlColumn, j, null);
            break;
          }
        }

        if (array[i] == null)
        {
          array[i] = new ColumnSource(sqlColumn, -1, null);
        }
      }

      return array;
    }

    private SqlCrossApply FindDeclaringCrossApply(SqlColumn column, SqlCrossApply crossApply)
    {
      // A column qualified by a real table is never a CROSS APPLY column. Otherwise the chain is
      // walked, and the first CROSS APPLY that declares the column wins.
      SqlTable table = column.GetTable();
      if (table != null && !table.IsPseudoTable())
      {
        return null;
      }

      SqlCrossApply sqlCrossApply = crossApply;
      while (sqlCrossApply != null)
      {
        if (sqlCrossApply.DeclaresColumn(column, false))
        {
          return sqlCrossApply;
        }

        sqlCrossApply = sqlCrossApply.GetCrossApply();
      }

      return null;
    }

    private SqlCrossApply GetCrossApply(SqlParser parserRoot)
    {
      // A stored parse failure is rethrown here, so both entry points fail before any rewrite.
      if (parserRoot.failedParseException != null)
      {
        throw parserRoot.failedParseException;
      }

      if (parserRoot.GetStatementType() != StatementType.SELECT)
      {
        return null;
      }

      return parserRoot.GetSelect().GetTable().GetCrossApply();
    }

    private bool HasCrossApply(SqlParser parserRoot)
    {
      return GetCrossApply(parserRoot) != null;
    }

    private IColumnDefinitionBuilder[] CreateFunctions(SqlParser rootQuery, int offset, IResultSet resultSet)
    {
      SqlCrossApply sqlCrossApply = rootQuery.GetSelect().GetTable()
        .GetCrossApply();
      ItemList2<IColumnDefinitionBuilder> functions = new ItemList2<IColumnDefinitionBuilder>();
      int num = offset;
      // Functions follow chain order, and each takes the next ordinal. For example, an offset of 4
      // with two CROSS APPLYs gives ordinals 4 and 5.
      while (sqlCrossApply != null)
      {
        string logicalFunctionName = CrossApplyHelper.GetFunctionName(sqlCrossApply);
        // Every function needs at least one column in its WITH clause, STRING_SPLIT exactly one,
        // and any other function name throws.
        if (sqlCrossApply.GetColumnDefinitions().Size() == 0)
        {
          throw SqlErrors.a("SqlException", "Table-valued function requires '{0}' at least 1 column definition in the WITH clause.", logicalFunctionName);
        }

        if (StringUtil.Iq("JSONTABLE", logicalFunctionName))
        {
          functions.Add(new JsonPathEnumerator(resultSet, num, sqlCrossApply));
        }
        else if (StringUtil.Iq("XMLTABLE", logicalFunctionName))
        {
          functions.Add(new XmlPathEnumerator(resultSet, num, sqlCrossApply));
        }
        else if (StringUtil.Iq("CSVTABLE", logicalFunctionName))
        {
          functions.Add(new PropertyBagEnumerator(resultSet, num, sqlCrossApply));
        }
        else if (StringUtil.Iq("STRING_SPLIT", logicalFunctionName))
        {
          if (sqlCrossApply.GetColumnDefinitions().Size() > 1)
          {
            throw SqlErrors.a("SqlException", "STRING_SPLIT table-valued function only supports a single column definition.");
          }

          functions.Add(new DelimitedValueEnumerator(resultSet, num, sqlCrossApply));
        }
        else
        {
          throw SqlErrors.a("SqlException", "CROSS APPLY clause is followed by unsupported table-valued function '{0}'.", logicalFunctionName);
        }

        sqlCrossApply = sqlCrossApply.GetCrossApply();
        num++;
      }

      return functions.T();
    }

    private IValueReader[] CreateValueReaders(ColumnSource[] columnInfos, IColumnDefinitionBuilder[] logicalFuncs, IResultSet modifiedResultSet)
    {
      ColumnInfo[] metadata = modifiedResultSet.GetMetadata();
      IValueReader[] array = new IValueReader[columnInfos.Length];
      for (int i = 0; i < array.Length; i++)
      {
        SqlColumn sqlColumn = columnInfos[i].GetColumn();
        // Unbound columns are computed from the SQL column. CROSS APPLY columns read from their
        // function through the column definition of the same name. The rest read the rewritten
        // result by ordinal, with i as the output position.
        if (columnInfos[i].IsUnbound())
        {
          array[i] = new ComputedColumnAccessor(sqlColumn);
        }
        else if (columnInfos[i].HasCrossApply())
        {
          SqlCrossApply crossApply = columnInfos[i].GetCrossApply3();
          SqlColumnDefinition columnDef = crossApply.GetColumnDef(sqlColumn.GetColumnName());
          IColumnDefinitionBuilder func = FindFunction(logicalFuncs, crossApply);
          array[i] = new ExpandedColumnAccessor(i, func, columnDef, sqlColumn.GetAlias());
        }
        else
        {
          array[i] = new OrdinalColumnAccessor(metadata[columnInfos[i].GetOrdinal()], i);
        }
      }

      return array;
    }

    /// <summary>
    /// Returns the first function whose ApplyCrossJoin accepts the CROSS APPLY, or null if none
    /// does.
    /// </summary>
    private IColumnDefinitionBuilder FindFunction(IColumnDefinitionBuilder[] functions, SqlCrossApply apply)
    {
      foreach (IColumnDefinitionBuilder function in functions)
      {
        if (function.ApplyCrossJoin(apply))
        {
          return function;
        }
      }

      return null;
    }

    /// <summary>
    /// Ordinal is -1 when no rewritten column matched. A source with neither an ordinal nor a CROSS
    /// APPLY is unbound.
    /// </summary>
    private sealed class ColumnSource
    {
      private readonly int ordinal;
      private readonly SqlCrossApply crossApply;
      private readonly SqlColumn column;

      public ColumnSource(SqlColumn column, int ordinal, SqlCrossApply crossApply)
      {
        this.column = column;
        this.ordinal = ordinal;
        this.crossApply = crossApply;
      }

      public int GetOrdinal()
      {
        return ordinal;
      }

      public SqlColumn GetColumn()
      {
        return column;
      }

      public SqlCrossApply GetCrossApply3()
      {
        return crossApply;
      }

      public bool HasCrossApply()
      {
        return crossApply != null;
      }

      public bool IsUnbound()
      {
        return crossApply == null && ordinal < 0;
      }
    }
  }
}
