/*
 * Lets a type expose an underlying IDataStatement through GetOriginalStatement.
 */
namespace EvdeFen.Sql
{
    public interface ISubStatementSupport
    {
        IDataStatement GetOriginalStatement();
    }
}
