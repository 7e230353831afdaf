/*
 * Parses a CREATE SCHEMA statement from the tokenizer, recording the schema name and whether IF
 * NOT EXISTS was given. Clone and Copy carry both values over to a new instance.
 */
using ODataProvider;
namespace EvdeFen.Sql
{
    public class SqlCreateSchemaStatement : SqlStatement
    {
        private bool createIfNotExists;

        private string schemaName = "";

        public SqlCreateSchemaStatement(Dialect dialectProcessor) : base(dialectProcessor)
        {
        }

        public SqlCreateSchemaStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
        {
            // The leading token is consumed without checking its value, and SCHEMA must follow it.
            tokenizer.NextToken();
            tokenizer.EnsureNextToken("SCHEMA");
            // This peeks rather than consumes, so the token can be either IF or the schema name
            // itself. After IF NOT EXISTS it peeks again to get the name.
            SqlToken sqlToken = tokenizer.LookaheadToken2();
            if (sqlToken.Equals("IF"))
            {
                tokenizer.NextToken();
                tokenizer.EnsureNextToken("NOT");
                tokenizer.EnsureNextToken("EXISTS");
                createIfNotExists = true;
                sqlToken = tokenizer.LookaheadToken2();
            }
            // An empty token means the input ended, as in CREATE SCHEMA IF NOT EXISTS with nothing
            // after it, and such input is rejected as malformed.
            if (sqlToken.IsEmpty())
            {
                throw tokenizer.MalformedSql(Localizer.Format("Expected schema name but statement ended prematurely."));
            }
            schemaName = sqlToken.Value;
            tokenizer.NextToken();
        }

        public string GetSchemaName()
        {
            return schemaName;
        }

        public bool GetCreateIfNotExists()
        {
            return createIfNotExists;
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        public override object Clone()
        {
            SqlCreateSchemaStatement sqlCreateSchemaStatement = new SqlCreateSchemaStatement(null);
            sqlCreateSchemaStatement.Copy(this);
            return sqlCreateSchemaStatement;
        }

        protected override void Copy(SqlStatement obj)
        {
            base.Copy(obj);
            SqlCreateSchemaStatement sqlCreateSchemaStatement = (SqlCreateSchemaStatement)obj;
            createIfNotExists = sqlCreateSchemaStatement.createIfNotExists;
            schemaName = sqlCreateSchemaStatement.schemaName;
        }
    }
}
