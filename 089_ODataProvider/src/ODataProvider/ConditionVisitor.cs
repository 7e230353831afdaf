/*
 * Registers column wrappers in a WrapperCache keyed by alias and name, and binds them. Later it
 * substitutes matching wrappers for leaf nodes in table filter trees. Evaluate fills the cache
 * that Attach reads, so Attach depends on Evaluate having run. ApplyContext hands the same row
 * collection to every wrapper.
 */
#region Imports


#endregion

namespace ODataProvider
{
	internal class ConditionVisitor
	{
		private ItemList2<ColumnWrapper> wrappers;
		private WrapperCache cache;

		public ConditionVisitor(ItemList2<ColumnWrapper> columnWrappers)
		{
			wrappers = columnWrappers;
		}

		#region collectPrCache()

		private void ReplaceWithWrapper(IRowNode node)
		{
			// A node with a children list is only descended into; replacement happens only at
			// nodes whose GetChildren() returns null.
			if (node.GetChildren() != null)
			{
				using (ItemEnumerator<IJoinNode> enumerate = node.GetChildren().A())
				{
					while (enumerate.MoveNext())
					{
						IJoinNode pu = enumerate.get_Current();
						ReplaceWithWrapper(pu);
					}
				}

				return;
			}

			ColumnWrapper prCache = cache.Find(node);

			// Replacement re-links through the parent, so a node without a parent, or one that is
			// not an IJoinNode, is left in place.
			if (prCache != null && node.GetParent() != null && node is IJoinNode)
			{
				node.GetParent().SetJoin((IJoinNode) node, prCache);
			}
		}

		#endregion

		#region public

		public void Evaluate(IQueryContext query)
		{
			if (cache == null)
			{
				cache = new WrapperCache();
			}

			using (ItemEnumerator<ColumnWrapper> enumerate = wrappers.A())
			{
				while (enumerate.MoveNext())
				{
					ColumnWrapper prCache = enumerate.get_Current();
					cache.Add(prCache);

					prCache.Bind(query);
				}
			}
		}

		public void ApplyContext(IRowCollection rows)
		{
			if (cache == null)
			{
				cache = new WrapperCache();
			}

			using (ItemEnumerator<ColumnWrapper> enumerate = wrappers.A())
			{
				while (enumerate.MoveNext())
				{
					enumerate.get_Current().SetContext(rows);
				}
			}
		}

		public ItemList2<ColumnWrapper> GetWrappers()
		{
			return wrappers;
		}

		public void Attach(ItemList2<IRowNode> tableFilters)
		{
			for (int pos = 0; pos < tableFilters.Ux(); pos++)
			{
				IRowNode pm = tableFilters.VI(pos);

				ReplaceWithWrapper(pm);
			}
		}

		#endregion
	}
}
