/*
 * Searchable collection of stored procedure descriptions, keyed by procedure name, ordered by
 * catalog, schema and name, and exposing fields by name for filtering.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal class ProcedureInfoCollection : SearchableCollection<SpInfo>
	{
		public ProcedureInfoCollection(SpInfo[] procedures)
			: base(procedures)
		{
		}

		public ProcedureInfoCollection()
			: base(new SpInfo[0])
		{
		}

		/// <summary>
		/// Unlike base.GetCount, this returns the items as an array.
		/// </summary>
		public SpInfo[] GetCount()
		{
			return items.ToArray();
		}

		public override string GetExtraInfo3(int index, string name)
		{
			return GetItem(index).GetExtraInfo(name);
		}

		public override string GetExtraInfo2(string key, string name)
		{
			return GetByKey(key).GetExtraInfo(name);
		}

		public override string[] GetExtraInfoValues(int index, string name)
		{
			return GetItem(index).ListExtraInfoNames();
		}

		public override string[] GetExtraInfoValues(string key)
		{
			return GetByKey(key).ListExtraInfoNames();
		}

		/// <summary>
		/// Field names match case-insensitively; an unknown field falls back to the procedure name.
		/// </summary>
		protected internal override string GetFieldValue(SpInfo info, string field)
		{
			if (StringUtil.EqualsIgnoreCase("CatalogName", field))
			{
				return info.GetCatalogName();
			}
			if (StringUtil.EqualsIgnoreCase("SchemaName", field))
			{
				return info.GetSchemaName();
			}
			if (StringUtil.EqualsIgnoreCase("ProcedureName", field))
			{
				return info.GetProcedureName();
			}
			if (StringUtil.EqualsIgnoreCase("ProcedureType", field))
			{
				return info.GetProcedureType();
			}
			return info.GetProcedureName();
		}

		/// <summary>
		/// Null sorts before any instance and two nulls are equal; otherwise the first difference
		/// in catalog, schema or name decides.
		/// </summary>
		public override int Compare(SpInfo first, SpInfo second)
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
					num = this.CompareStrings(first.GetSchemaName(), second.GetSchemaName());
					if (num != 0)
					{
						return num;
					}
					return this.CompareStrings(first.GetProcedureName(), second.GetProcedureName());
				}
				return 1;
			}
			if (second != null)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// The key is the procedure name alone, so same-named procedures in different schemas share
		/// a key.
		/// </summary>
		protected internal override string GetKey(SpInfo info)
		{
			return info.GetProcedureName();
		}

		protected internal override void ThrowIndexOutOfRange(int index)
		{
			throw new ProviderException("SqlException", ErrorFactory.Format("Invalid procedure index [{0}].", index));
		}

		protected internal override void ThrowKeyNotFound(string name)
		{
			throw new ProviderException("SqlException", ErrorFactory.Format("Invalid procedure name '{0}'", name));
		}

		/// <summary>
		/// Filter 1001 keeps only procedures not marked hidden; other filters go to the base rules.
		/// </summary>
		protected internal override bool Matches(SpInfo info, int filter, string field, string value)
		{
			if (filter == 1001)
			{
				return !info.GetIsHidden();
			}
			return base.Matches(info, filter, field, value);
		}
	}
}
