using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class ColumnInfoCollection
	{
		// 087's ColumnInfoCollection.FilterColumns (ProviderConnection's statement columns): the columns less the pseudo columns
		// that the PseudoColumns option does not list, and less the hidden ones unless asked
		public ColumnInfoCollection i(string defaultTable, bool includeHidden, PseudoColumnFilter filter)
		{
			ItemList2<ColumnInfo> kept = new ItemList2<ColumnInfo>();
			foreach (ColumnInfo column in items)
			{
				if (StringUtil.ToBool(column.GetExtraInfo("IsPseudoColumn"), false) && (filter == null || !filter.IsPseudoColumn(column.GetTableName() ?? defaultTable ?? "", column.GetColumnName())))
				{
					continue;
				}
				if (includeHidden || !column.GetIsHidden())
				{
					kept.Add(column);
				}
			}
			ColumnInfo[] array = new ColumnInfo[kept.Count];
			kept.CopyTo(array, 0);
			return new ColumnInfoCollection(array);
		}
	}

	internal abstract partial class SearchableCollection<TItem>
	{
		// Sort under the name ProviderConnection.QueryIndexes sorts its indexes by (087's ad.i() under IsNew)
		public void E() { Sort(); }
	}
}
