/*
 * Wraps a single source node and passes evaluation, binding, text and column info through to it.
 * Subclasses reshape each row through MapReadRow and MapRow. ReplaceArgument swaps the source and
 * drops the cached child list, which GetChildren rebuilds on demand.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 *  ステータス親クラス
	 */
	internal abstract class SourceWrapperBase : ExpressionColumnBase
	{
		private CompositeNode source;
		private ItemList2<CompositeNode> children;

		protected abstract IRowItem MapReadRow(IRowItem p0);
		protected abstract IRowItem MapRow(IRowItem p0);

		protected SourceWrapperBase(string astrTableName, BoundaryEvaluator arStatus) : base(astrTableName, arStatus)
		{
		}

		protected BoundaryEvaluator GetSource()
		{
			return source;
		}

		override public void ReplaceArgument(CompositeNode aOperate, CompositeNode aStatus)
		{
			source = aStatus;
			children = null;
		}

		override public ItemList2<CompositeNode> GetChildren()
		{
			if (children != null)
			{
				return children;
			}
			// Without a source the result is null rather than an empty list.
			if (source != null)
			{
				children = new ItemList2<CompositeNode>();

				children.Add(source);
			}
			return children;
		}

		override public bool HasArguments()
		{
			return source.XO();
		}

		override public string GetExpressionText()
		{
			return ((BoundaryEvaluator)source).Xy();
		}

		override public void Bind(IQueryContext qctx)
		{
			source.I(qctx);
		}


		override protected IRowItem CreateValue(IRowList aState)
		{
			return this.MapReadRow(((BoundaryEvaluator)source).XK(aState));
		}

		override public IRowItem Evaluate2(IRowList factorState)
		{
			return this.MapRow(source.F(factorState));
		}

		override protected ColumnInfo CreateColumnInfo(int columnindex, int i)
		{
			// With no source, column info comes from CreateMetaInfo.
			if (source != null)
			{
				return source.Q(columnindex, i);
			}
			else
			{
				return CreateMetaInfo(columnindex);
			}
		}
	}

}
