/*
 * Rewrites the select columns of query statements with a caller-supplied list of IColumnRewriter
 * instances. Unions are split and each side is rewritten separately by a SelectRewriter, and
 * failures are recorded in Errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace DataAccess
{
  internal sealed class SelectRewriteRule : NormalizationRule
  {
    /// <summary>
    /// Supplied by the caller and handed unchanged to every SelectRewriter this rule creates.
    /// </summary>
    private readonly IList<IColumnRewriter> columnRewriters;

    public SelectRewriteRule(NormalizationOptions normalizationOptions, IDataMetadata dataMetadata, IList<Exception> exceptions, IList<IColumnRewriter> list) : base(normalizationOptions, dataMetadata, exceptions)
    {
      columnRewriters = list;
    }

    protected internal override void ApplyRule(SqlStatement statement)
    {
      try
      {
        Convert((SqlQueryStatement) statement, columnRewriters);
      }
      catch (Exception e)
      {
        Errors.Add(e);
      }
    }

    protected internal override bool ShouldApply(SqlStatement statement)
    {
      // Both branches end up accepting exactly the query statements, whether or not they have
      // columns and a table.
      if (!HasColumnsAndTable(statement))
      {
        return statement is SqlQueryStatement;
      }
      return true;
    }

    /// <summary>
    /// Recurses through both sides of a union, so nested unions are reached; each non-union side
    /// gets its own SelectRewriter. The statement is changed in place and returned.
    /// </summary>
    private static SqlQueryStatement Convert(SqlQueryStatement queryStatement, IList<IColumnRewriter> functionMappers)
    {
      if (queryStatement is SqlSelectUnionStatement)
      {
        SqlSelectUnionStatement unionStatement = (SqlSelectUnionStatement) queryStatement;
        SqlQueryStatement left = unionStatement.GetLeft();
        SqlQueryStatement right = unionStatement.GetRight();
        Convert(left, functionMappers);
        Convert(right, functionMappers);
        return queryStatement;
      }
      SelectRewriter visitor = new SelectRewriter(functionMappers);
      SqlParser parser = new SqlParser(queryStatement);
      visitor.Modify(parser);
      return (SqlSelectStatement) queryStatement;
    }

  }
}
