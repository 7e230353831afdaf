/*
 * Declares an empty internal class that has no members, state or behavior.
 */
namespace DataAccess
{
    internal class ProcedureStatementPlaceholder
    {
    }
}
