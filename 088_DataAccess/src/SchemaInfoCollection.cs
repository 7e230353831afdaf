/*
 * Searchable collection of schema descriptions, keyed by schema name, ordered by catalog then
 * schema, with a case-insensitive lookup on both names.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class SchemaInfoCollection : SearchableCollection<SchemaInfo>
	{
		public SchemaInfoCollection(SchemaInfo[] schemas)
			: base(schemas)
		{
		}

		public SchemaInfoCollection()
			: base(new SchemaInfo[0])
		{
		}

		/// <summary>
		/// Returns the item at the index; nothing is added.
		/// </summary>
		public SchemaInfo Append(int index)
		{
			return GetItem(index);
		}

		public SchemaInfo[] GetCount()
		{
			return items.ToArray();
		}

		public int FindSchemaIndex(string catalogName, string schemaName)
		{
			// base.GetCount gives the count, because this class's own GetCount returns an array.
			int num = base.GetCount();
			for (int i = 0; i < num; i++)
			{
				// An item that throws while being read is skipped rather than ending the search.
				try
				{
					SchemaInfo schemaInfo = Append(i);
					if (StringUtil.EqualsIgnoreCase(catalogName, schemaInfo.GetCatalogName()) && StringUtil.EqualsIgnoreCase(schemaName, schemaInfo.GetSchemaName()))
					{
						return i;
					}
				}
				catch (Exception)
				{
				}
			}
			return -1;
		}

		/// <summary>
		/// Null sorts first; otherwise the catalog decides, and the schema breaks ties.
		/// </summary>
		public override int Compare(SchemaInfo first, SchemaInfo second)
		{
			if (first != null)
			{
				if (second != null)
				{
					int num = this.CompareStrings(first.GetCatalogName(), second.GetCatalogName());
					if (num != 0)
					{
						return num;
					}
					return this.CompareStrings(first.GetSchemaName(), second.GetSchemaName());
				}
				return 1;
			}
			if (second != null)
			{
				return -1;
			}
			return 0;
		}

		protected internal override string GetKey(SchemaInfo info)
		{
			return info.GetSchemaName();
		}

		protected internal override string GetFieldValue(SchemaInfo info, string field)
		{
			if (StringUtil.EqualsIgnoreCase("CatalogName", field))
			{
				return info.GetCatalogName();
			}
			if (StringUtil.EqualsIgnoreCase("SchemaName", field))
			{
				return info.GetSchemaName();
			}
			// Unknown fields yield the empty string.
			return "";
		}
	}
}
