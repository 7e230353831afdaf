/*
 * Tests, creates and unwinds SQL tables, each for a given table-part kind.
 */
namespace EvdeFen.Sql
{
    public interface ITableMatch
    {
        SqlTable Create(SqlTable t, TablePartType type);
        bool Accept(SqlTable t, TablePartType type);
        bool Unwind(SqlTable t, TablePartType type);
    }
}
