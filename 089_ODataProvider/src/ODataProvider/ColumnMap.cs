/*
 * Maps row sources to replacement row sources, using a comparer that orders them by table name and
 * then by table alias. CriteriaNode uses this map to rewrite the columns in a criterion and the
 * sources in a join.
 */
#region Imports

using System.Collections.Generic;

#endregion

namespace ODataProvider
{
	internal class ColumnMap : FunctionMap<IRowSource2, IRowSource2>
	{
		static ColumnComparer comparer = new ColumnComparer();

		public ColumnMap() : base(comparer)
		{
		}

		public sealed class ColumnComparer : IComparer<IRowSource2>
		{
			public int Compare(IRowSource2 first, IRowSource2 second)
			{
				if (((IRowNode) first).IsLeaf() || ((IRowNode) second).IsLeaf())
				{
					return -1;
				}

				int result = NameComparer.l(first.GetTableName(), second.GetTableName());

				if (result != 0)
				{
					return result;
				}

				result = NameComparer.l(first.GetTable().GetAlias(), second.GetTable().GetAlias());

				return result;
			}
		}
	}
}
