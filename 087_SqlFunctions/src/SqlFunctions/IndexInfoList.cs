namespace SqlFunctions
{
	/// <summary>
	/// Sorted list of index entries. The order is catalog, then schema, then table, then column.
	/// </summary>
	internal class IndexInfoList : ComparableList<EvdeFen.Sql.IndexInfo>
	{
		public IndexInfoList() : base(new EvdeFen.Sql.IndexInfo[0])
		{
		}

		public EvdeFen.Sql.IndexInfo[] b()
		{
			return this.items.ToArray();
		}

		/// <summary>
		/// Compares two index info objects.
		/// </summary>
		/// <param name="first">The first index info object</param>
		/// <param name="second">The second index info object</param>
		/// <returns>An integer value greater than or equal to zero if obj2 is greater than or equal
		/// to obj1, and a negative number otherwise.</returns>
		public override int CompareItems(EvdeFen.Sql.IndexInfo first, EvdeFen.Sql.IndexInfo second) { return My(first, second); }
		public int My(EvdeFen.Sql.IndexInfo first, EvdeFen.Sql.IndexInfo second)
		{
			// When either side is null the pair counts as equal. A null entry therefore has no
			// fixed place in the sort order.
			if (first != null && second != null)
			{
				int Compare = this.r(first.GetCatalogName(), second.GetCatalogName());
				if (Compare != 0) { return Compare; }
				Compare = this.r(first.GetSchemaName(), second.GetSchemaName());
				if (Compare != 0) { return Compare; }
				Compare = this.r(first.GetTableName(), second.GetTableName());
				if (Compare != 0) { return Compare; }
				return this.r(first.GetColumnName(), second.GetColumnName());
			}
			return 0;
		}

		/// <summary>
		/// Returns the value of the named field within the provided index info object
		/// </summary>
		/// <param name="index">The index info object</param>
		/// <param name="field">The field for which to find a value</param>
		/// <returns>The string value for the field within the provided index info object</returns>
		protected internal override string GetItemValue(EvdeFen.Sql.IndexInfo index, string field) { return Mh(index, field); }
		protected internal string Mh(EvdeFen.Sql.IndexInfo index, string field)
		{
			// Any field name other than the four listed falls back to the table name.
			if (StringUtil2.ch("CatalogName", field))
			{
				return index.GetCatalogName();
			}
			if (StringUtil2.ch("SchemaName", field))
			{
				return index.GetSchemaName();
			}
			if (StringUtil2.ch("TableName", field))
			{
				return index.GetTableName();
			}
			if (StringUtil2.ch("ColumnName", field))
			{
				return index.GetColumnName();
			}
			return index.GetTableName();
		}

		/// <summary>
		/// Returns null, because index info objects do not support catalog restrictions.
		/// </summary>
		/// <param name="index">The index info object whose catalog name is needed</param>
		/// <returns>Null, because index info objects do not support catalog restrictions.</returns>
		protected internal override string GetItemName(EvdeFen.Sql.IndexInfo index) { return gK(index); }
		protected internal string gK(EvdeFen.Sql.IndexInfo index)
		{
			// Always returns null for every index.
			return null;
		}
	}
}
