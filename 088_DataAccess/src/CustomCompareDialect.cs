/*
 * Recognizes a configured custom comparison operator: the token from LookaheadToken2 is tested
 * against each string in the SQLDialectCustomCompareOp setting, and the first match is returned,
 * or null when the setting is absent or nothing matches.
 */
using EvdeFen.Sql;

namespace DataAccess
{
internal class CustomCompareDialect : Dialect
{
    public override string GetCustomCompareOp(SqlTokenizer tokenizer)
    {
        string[] customCompareOp = AppConfig.l.GetConfigAsStringArray(DbOptions.SQLDialectCustomCompareOp);

        if (customCompareOp != null)
        {
            SqlToken next = tokenizer.LookaheadToken2();
            foreach (string op in customCompareOp)
            {
                if (next.Equals(op))
                {
                    return op;
                }
            }
        }

        return null;
    }
}
}
