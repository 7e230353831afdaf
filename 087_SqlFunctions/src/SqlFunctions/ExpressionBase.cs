/*
 * Base for expression nodes whose value comes from the subclass's EvaluateNodes, which ResolveType
 * calls for each row; such nodes have no column alias, report int.MaxValue for arity and depth,
 * and list only themselves as children.
 */
namespace SqlFunctions
{
  internal abstract class ExpressionBase : ExpressionNode, ChildNode, ICondition, IAliasable, IComparableValue
  {
    protected abstract IComparableValue EvaluateNodes(IRow p0);

    protected ExpressionBase(string a, ICondition b)
      : base(a, b)
    {
    }

    protected override IComparableValue ResolveType(IRow a)
    {
      return this.EvaluateNodes(a);
    }

    public override string GetColumnAlias()
    {
      return (string) null;
    }

    public override int GetArity()
    {
      return int.MaxValue;
    }

    public override int GetDepth()
    {
      return int.MaxValue;
    }

    public override ICondition[] GetChildren()
    {
      return new ICondition[1]{ (ICondition) this };
    }
  }
}
