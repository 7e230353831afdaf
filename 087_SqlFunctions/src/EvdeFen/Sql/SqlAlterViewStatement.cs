/*
 * Parses an ALTER [LOCAL] VIEW statement from a token stream into a view reference, an optional
 * column list and its defining query. The constructor runs Parse, so the object is complete once
 * built. Clone creates an empty instance and fills it through Copy. The clone shares the column
 * collection and query object with the source rather than duplicating them.
 */
using System;
using SqlFunctions;

namespace EvdeFen.Sql
{
  public class SqlAlterViewStatement : SqlStatement
  {
    SqlCollection<SqlColumn> _view_columns;
    bool _isLocalView;
    SqlQueryStatement _view_qry;
    
    /// <summary>
    /// Used only by Clone, which leaves the fields unset until Copy fills them.
    /// </summary>
    private SqlAlterViewStatement(Dialect dialectProcessor): base(dialectProcessor)
    {
    }

    public SqlAlterViewStatement(SqlTokenizer tokenizer, Dialect dialect): base(dialect)
    {
      this.Parse(tokenizer);
    }

    void Parse(SqlTokenizer tokenizer)
    {
      // LOCAL is optional and is consumed only when peeked, so VIEW is expected next in both
      // cases.
      if (tokenizer.LookaheadToken2().Equals("LOCAL"))
      {
        this._isLocalView = true;
        tokenizer.NextToken();
      }

      tokenizer.EnsureNextToken("VIEW");
      this.table = AliasHelper.ParseItemReference(tokenizer, this.dialectProcessor);
      this.tableName = this.table.GetName();

      // The column list is optional; without parentheses _view_columns stays null and GetColumns
      // returns null.
      if (tokenizer.LookaheadToken2().Equals(SqlToken.Open))
      {
        tokenizer.NextToken();
        this._view_columns = AliasHelper.ParseColumns(tokenizer, this);
        tokenizer.EnsureNextToken(SqlToken.Close.Value);
      }

      tokenizer.EnsureNextToken("AS");
      this._view_qry = AliasHelper.ParseQueryStatement(tokenizer, this.dialectProcessor);
    }

    public override void Accept(ISqlQueryVisitor visitor)
    {
    }

    public override object Clone()
    {
      SqlAlterViewStatement sqlAlterViewStatement = new SqlAlterViewStatement(this.dialectProcessor);
      sqlAlterViewStatement.Copy(this);
      return sqlAlterViewStatement;
    }

    protected override void Copy(SqlStatement so)
    {
      base.Copy(so);
      // The cast throws InvalidCastException if another statement type is passed.
      SqlAlterViewStatement sqlAlterViewStatement = (SqlAlterViewStatement) so;
      this._view_columns = sqlAlterViewStatement.GetColumns();
      this._isLocalView = sqlAlterViewStatement.IsLocalView();
      this._view_qry = sqlAlterViewStatement.GetViewQuery();
    }

    public override SqlCollection<SqlColumn> GetColumns()
    {
      return this._view_columns;
    }

    public bool IsLocalView()
    {
      return this._isLocalView;
    }

    public SqlQueryStatement GetViewQuery()
    {
      return this._view_qry;
    }
  }
}
