/*
 * Carries the clause being visited into a column rule's Matches and Apply calls.
 */
namespace ODataProvider
{
  internal sealed class RuleContext
  {
    public EvdeFen.Sql.CLAUSE_TYPE Clause;
    public RuleContext()
    {
    }
  }
}
