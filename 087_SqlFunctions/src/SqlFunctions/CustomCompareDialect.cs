/*
 * Recognises configured custom comparison operators by comparing the next token with each
 * configured entry, returning the first equal entry, or null when none is configured or none
 * matches.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class CustomCompareDialect : Dialect
    {
        public override string GetCustomCompareOp(SqlTokenizer tokenizer)
        {
            string[] operators = ConfigHost.b.GetConfigAsStringArray(DbOptions.SQLDialectCustomCompareOp);
            if (operators != null)
            {
                SqlToken token = tokenizer.LookaheadToken2();
                for (int index = 0; index < operators.Length; index++)
                {
                    if (token.Equals(operators[index]))
                    {
                        return operators[index];
                    }
                }
            }
            return null;
        }
    }
}
