/*
 * Holds two static rule lists. The static constructor fills each list once with the same five
 * rules in the same order, and the private constructor prevents instances.
 */
namespace ODataProvider
{
  internal sealed class RuleRegistry
  {
    public static ItemList2<IColumnRule> PrimaryRules = new ItemList2<IColumnRule>();
    public static ItemList2<IColumnRule> SecondaryRules = new ItemList2<IColumnRule>();

    /// <summary>
    /// Each list gets its own new instances, so the two lists share no rule objects.
    /// </summary>
    static RuleRegistry()
    {
      PrimaryRules.Add(new AliasRule());
      PrimaryRules.Add(new FormulaRule());
      PrimaryRules.Add(new ConstantColumnChecker());
      PrimaryRules.Add(new GroupRule());
      PrimaryRules.Add(new NestedRule());

      SecondaryRules.Add(new AliasRule());
      SecondaryRules.Add(new FormulaRule());
      SecondaryRules.Add(new ConstantColumnChecker());
      SecondaryRules.Add(new GroupRule());
      SecondaryRules.Add(new NestedRule());
    }

    private RuleRegistry()
    {
    }
  }
}
