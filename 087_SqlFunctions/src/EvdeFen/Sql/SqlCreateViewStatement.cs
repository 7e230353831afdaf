/*
 * Parses a CREATE [LOCAL] VIEW name [(columns)] AS query statement into its table, optional column
 * list, local flag and defining query. A statement built from a dialect alone gets its query and
 * flag through the setters instead. Clone and Copy carry these parts over to a new instance.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
  public class SqlCreateViewStatement : SqlStatement
  {

    private SqlCollection<SqlColumn> _viewColumns;
    private SqlQueryStatement _viewQry;
    private bool isLocalView = false;

    public SqlCreateViewStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
    {
      this.Parse(tokenizer);
    }

    public SqlCreateViewStatement(Dialect dialect) : base(dialect) { }

    public void SetViewQry(SqlQueryStatement qry)
    {
      this._viewQry = qry;
    }

    public void SetLocalView(bool isLocalView)
    {
      this.isLocalView = isLocalView;
    }

    private void Parse(SqlTokenizer tokenizer)
    {
      // Steps past the leading token. If the lookahead then reads LOCAL, that word is consumed and
      // the view is marked local.
      tokenizer.NextToken();
      if (tokenizer.LookaheadToken2().Equals("LOCAL"))
      {
        tokenizer.NextToken();
        this.isLocalView = true;
      }
      tokenizer.EnsureNextToken("VIEW");
      this.table = SqlFunctions.AliasHelper.ParseTable(tokenizer, this.dialectProcessor);
      this.tableName = table.GetName();

      // The column list is optional and is parsed only when an opening parenthesis follows the
      // name. Once it is opened, a closing parenthesis is required before AS.
      if (tokenizer.LookaheadToken2().Equals(SqlToken.Open))
      {
        tokenizer.NextToken();
        this._viewColumns = SqlFunctions.AliasHelper.ParseColumns(tokenizer, this);
        tokenizer.EnsureNextToken(SqlToken.Close.Value);
      }
      tokenizer.EnsureNextToken("AS");
      this._viewQry = SqlFunctions.AliasHelper.ParseQuery(tokenizer, this.dialectProcessor);
    }

    public override void Accept(ISqlQueryVisitor visitor) { }

    public override object Clone()
    {
      SqlCreateViewStatement c = new SqlCreateViewStatement((Dialect)null);
      c.Copy(this);
      return c;
    }

    public override SqlCollection<SqlColumn> GetColumns()
    {
      return this._viewColumns;
    }

    public SqlQueryStatement GetViewQuery()
    {
      return this._viewQry;
    }

    public bool IsLocalView()
    {
      return this.isLocalView;
    }

    protected override void Copy(SqlStatement so)
    {
      base.Copy(so);
      // The cast makes copying from any other statement type throw. The column collection and
      // query are assigned directly rather than cloned.
      SqlCreateViewStatement source = (SqlCreateViewStatement)so;
      this._viewColumns = source.GetColumns();
      this.isLocalView = source.IsLocalView();
      this._viewQry = source.GetViewQuery();
    }

  }

}
