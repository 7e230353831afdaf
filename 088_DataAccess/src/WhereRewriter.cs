/*
 * Behaves exactly as JoinRewriter2, adding no members of its own.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal class WhereRewriter : JoinRewriter2
    {
        public WhereRewriter(StatementOperationAnalyzer analyzer)
            : base(analyzer)
        {
        }
        
    }
}
