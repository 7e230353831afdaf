/*
 * Holds index metadata rows, sorts them by catalog, schema, table and column name, and lets
 * SearchableCollection filter them on those four fields by name.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal class IndexInfoCollection : SearchableCollection<EvdeFen.Sql.IndexInfo>
	{
		
		public IndexInfoCollection() : base(new EvdeFen.Sql.IndexInfo[0])
		{
			
		}
		
		public EvdeFen.Sql.IndexInfo[] GetAll()
		{
			return this.items.ToArray();
		}
		
		/// <summary>
		/// A null index sorts before any non-null one. Otherwise the first differing name decides,
		/// each compared with CompareStrings, so null names also sort first.
		/// </summary>
		public override int Compare(EvdeFen.Sql.IndexInfo pIdxInfo1, EvdeFen.Sql.IndexInfo pIdxInfo2)
		{
			if(pIdxInfo1 != null)
			{
				if(pIdxInfo2 != null)
				{
					int n = this.CompareStrings(pIdxInfo1.GetCatalogName(), pIdxInfo2.GetCatalogName());
					if(n != 0)
					{
						return n;
					}
					n = this.CompareStrings(pIdxInfo1.GetSchemaName(), pIdxInfo2.GetSchemaName());
					if(n != 0)
					{
						return n;
					}
					n = this.CompareStrings(pIdxInfo1.GetTableName(), pIdxInfo2.GetTableName());
					if(n != 0)
					{
						return n;
					}
					return this.CompareStrings(pIdxInfo1.GetColumnName(), pIdxInfo2.GetColumnName());
				}
				return 1;
			}
			else if(pIdxInfo2 != null)
			{
				return -1;
			}
			return 0;
		}
		
		/// <summary>
		/// Attribute names are matched case-insensitively; any other name falls back to the table
		/// name.
		/// </summary>
		protected internal override string GetFieldValue(EvdeFen.Sql.IndexInfo pIndex, string pAttributeName)
		{
			if(StringUtil.EqualsIgnoreCase("CatalogName", pAttributeName))
			{
				return pIndex.GetCatalogName();
			}
			else if(StringUtil.EqualsIgnoreCase("SchemaName", pAttributeName))
			{
				return pIndex.GetSchemaName();
			}
			else if(StringUtil.EqualsIgnoreCase("TableName", pAttributeName))
			{
				return pIndex.GetTableName();
			}
			else if(StringUtil.EqualsIgnoreCase("ColumnName", pAttributeName))
			{
				return pIndex.GetColumnName();
			}
			return pIndex.GetTableName();
		}
		
		protected internal override string GetKey(EvdeFen.Sql.IndexInfo pIndex)
		{
			// With no key, the key index stays empty: ContainsKey and GetByKey never find an item,
			// and filters without an attribute name compare against null.
			return null;
		}
	}
}
