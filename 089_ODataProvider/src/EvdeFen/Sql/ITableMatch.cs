/*
 * Given a SqlTable and its TablePartType, answers Accept and Unwind and builds a table through
 * Create.
 */
using ODataProvider;

namespace EvdeFen.Sql
{
    public interface ITableMatch
    {
        SqlTable Create(SqlTable t, TablePartType type);
        bool Accept(SqlTable t, TablePartType type);
        bool Unwind(SqlTable t, TablePartType type);
    }
}
