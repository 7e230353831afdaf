using System;
namespace EvdeFen.Sql
{
    /*
     * Pass-through statement allows to pass a command directly to a driver, without any driver processing.
     * The sql statement must follow the syntax expected by the driver.
     *
     * This object contains the straight text of the given sql passed to a driver.
     */
    public class SqlPassThroughStatement : SqlStatement
    {
        private string _sqlText;
        public SqlPassThroughStatement(Dialect dialectProcessor)
            : base(dialectProcessor)
        {
        }

        public SqlPassThroughStatement(SqlTokenizer tokenizer, Dialect dialectProcessor)
            : base(dialectProcessor)
        {
            // Extract original pass-through text
            string inputStr = tokenizer.GetInputText();
            int newStmtStartPos = tokenizer.CurrentPosition();

            // Everything from the current position to the end of input is kept verbatim apart from
            // outer whitespace; at end of input the text is empty.
            string text = inputStr.Substring(newStmtStartPos);
            _sqlText = text.Trim();

            //move on the last token
            while (!tokenizer.EOF())
            {
                // The remaining tokens were already taken as raw text above, so the tokenizer is
                // drained to keep them from being parsed as further statements.
                tokenizer.NextToken();
            }
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        public override object Clone()
        {	
            SqlPassThroughStatement sqlPassThroughStatement = new SqlPassThroughStatement(null);
            sqlPassThroughStatement.Copy(this);
            return sqlPassThroughStatement;
        }

        override protected void Copy(SqlStatement obj)
        {
            base.Copy(obj);
            // Throws InvalidCastException if given a different statement type.
            SqlPassThroughStatement from = (SqlPassThroughStatement) obj;
            this._sqlText = from._sqlText;
        }

        public string GetSqlText()
        {
            return _sqlText;
        }

        public void SetSqlText(string sqlText)
        {
            _sqlText = sqlText;
        }
    }
}
