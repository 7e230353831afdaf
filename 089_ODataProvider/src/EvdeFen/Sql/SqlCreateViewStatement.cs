/*
 * Parses CREATE [LOCAL | DERIVED] VIEW name [(columns)] AS query into the target table, an
 * optional column list and the defining query, and exposes them along with the LOCAL and DERIVED
 * flags. The tokenizer constructor runs the whole parse. The dialect-only constructor leaves the
 * fields unset for callers to fill through SetViewQry and SetLocalView, or for Clone to fill
 * through Copy.
 */
using ODataProvider;
namespace EvdeFen.Sql
{
    public class SqlCreateViewStatement : SqlStatement
    {
        private bool isLocalView;

        private bool isDerivedView;

        private SqlCollection<SqlColumn> _viewColumns;

        private SqlQueryStatement _viewQry;

        public SqlCreateViewStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
        {
            Parse(tokenizer);
        }

        public SqlCreateViewStatement(Dialect dialect) : base(dialect)
        {
        }

        public void SetViewQry(SqlQueryStatement qry)
        {
            _viewQry = qry;
        }

        public void SetLocalView(bool isLocalView)
        {
            this.isLocalView = isLocalView;
        }

        private void Parse(SqlTokenizer tokenizer)
        {
            // The leading CREATE token is consumed without checking it, and at most one of LOCAL
            // or DERIVED is accepted before VIEW.
            tokenizer.NextToken();
            SqlToken sqlToken = tokenizer.LookaheadToken2();
            if (sqlToken.Equals("LOCAL"))
            {
                tokenizer.NextToken();
                isLocalView = true;
            }
            else if (sqlToken.Equals("DERIVED"))
            {
                tokenizer.NextToken();
                isDerivedView = true;
            }
            tokenizer.EnsureNextToken("VIEW");
            // The view's own name is stored in the inherited table and tableName fields.
            table = ExpressionChecker.ParseTable(tokenizer, dialectProcessor);
            tableName = table.GetName();
            sqlToken = tokenizer.LookaheadToken2();
            // The column list is optional. When it is absent, as in CREATE VIEW v AS SELECT ...,
            // _viewColumns stays null and GetColumns returns null.
            if (sqlToken.Equals(SqlToken.Open))
            {
                tokenizer.NextToken();
                _viewColumns = ExpressionChecker.ParseColumnList(tokenizer, this);
                tokenizer.EnsureNextToken(SqlToken.Close.Value);
            }
            tokenizer.EnsureNextToken("AS");
            _viewQry = ExpressionChecker.ParseQuery(tokenizer, dialectProcessor);
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        public override object Clone()
        {
            SqlCreateViewStatement sqlCreateViewStatement = new SqlCreateViewStatement(null);
            sqlCreateViewStatement.Copy(this);
            return sqlCreateViewStatement;
        }

        public override SqlCollection<SqlColumn> GetColumns()
        {
            return _viewColumns;
        }

        public SqlQueryStatement GetViewQuery()
        {
            return _viewQry;
        }

        public bool IsLocalView()
        {
            return isLocalView;
        }

        public bool IsDerivedView()
        {
            return isDerivedView;
        }

        protected override void Copy(SqlStatement so)
        {
            // The inherited statement state is copied first, and the view fields are then read
            // from the source through its getters.
            base.Copy(so);
            SqlCreateViewStatement sqlCreateViewStatement = (SqlCreateViewStatement)so;
            _viewColumns = sqlCreateViewStatement.GetColumns();
            _viewQry = sqlCreateViewStatement.GetViewQuery();
            isLocalView = sqlCreateViewStatement.IsLocalView();
            isDerivedView = sqlCreateViewStatement.IsDerivedView();
        }
    }
}
