/*
 * Paging for union statements: the limit and offset come from the union statement itself, not from
 * either side query.
 */
using EvdeFen.Sql;
namespace DataAccess {
internal class UnionPagingBuilder : JoinTreeBuilder
{
	public UnionPagingBuilder(IQueryContext context, QueryContext queryContext, JoinExecutionContext executionContext):base(context, queryContext, executionContext)
	{
	}

	protected override int GetLimitValue(StatementNode<IQueryContext> node)
	{
		return ((SqlSelectUnionStatement)node.GetStatement()).GetLimit();
	}

	protected override int GetOffsetValue(StatementNode<IQueryContext> node)
	{
		return ((SqlSelectUnionStatement)node.GetStatement()).GetOffset();
	}
}
}
