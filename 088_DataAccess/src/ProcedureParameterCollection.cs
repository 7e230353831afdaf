/*
 * Searchable collection of stored procedure parameter descriptions, keyed by parameter name. It
 * offers indexed accessors for each field, lookup by procedure and parameter name, and error
 * messages that name the procedure of the first item.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
	internal class ProcedureParameterCollection : SearchableCollection<SpParameterInfo>
	{
		public ProcedureParameterCollection()
			: base(new SpParameterInfo[0])
		{
		}

		public ProcedureParameterCollection(SpParameterInfo[] parameters)
			: base(parameters)
		{
		}

		public SpParameterInfo GetParameter(int index)
		{
			return GetItem(index);
		}

		public string GetCatalogNameAt(int index)
		{
			return GetItem(index).GetCatalogName();
		}

		public string GetSchemaNameAt(int index)
		{
			return GetItem(index).GetSchemaName();
		}

		public string GetProcedureNameAt(int index)
		{
			return GetItem(index).GetProcedureName();
		}

		public string GetParameterNameAt(int index)
		{
			return GetItem(index).GetParameterName();
		}

		public int GetDataTypeAt(int index)
		{
			return GetItem(index).GetDataType();
		}

		public int GetColumnSizeAt(int index)
		{
			return GetItem(index).GetColumnSize();
		}

		public int GetParamTypeAt(int index)
		{
			return GetItem(index).GetParamType();
		}

		public int GetOrdinalAt(int index)
		{
			return GetItem(index).GetOrdinal();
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
		/// Orders by parameter name only; nulls sort first.
		/// </summary>
		public override int Compare(SpParameterInfo first, SpParameterInfo second)
		{
			if (first != null)
			{
				if (second != null)
				{
					return this.CompareStrings(first.GetParameterName(), second.GetParameterName());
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
		/// Direction is the numeric parameter type rendered as text; unknown fields fall back to
		/// the procedure name.
		/// </summary>
		protected internal override string GetFieldValue(SpParameterInfo info, string field)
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
			if (StringUtil.EqualsIgnoreCase("ColumnName", field))
			{
				return info.GetParameterName();
			}
			if (StringUtil.EqualsIgnoreCase("Direction", field))
			{
				return string.Concat((object)info.GetParamType());
			}
			return info.GetProcedureName();
		}

		/// <summary>
		/// Passing no procedure name searches across every procedure in the collection.
		/// </summary>
		public int IndexOfParameterName(string parameterName)
		{
			return FindParameterIndex(null, parameterName);
		}

		/// <summary>
		/// Returns the first index whose procedure and parameter names match by
		/// StringSlicer.Matches. An empty or null procedure name matches any procedure, a null
		/// parameter name matches none, and any exception ends the search with -1.
		/// </summary>
		public int FindParameterIndex(string procedureName, string parameterName)
		{
			try
			{
				for (int i = 0; i < GetCount(); i++)
				{
					SpParameterInfo val = GetItem(i);
					if (StringUtil.IsNullOrEmpty(procedureName) || StringSlicer.Matches(procedureName, val.GetProcedureName()))
					{
						if (parameterName != null && StringSlicer.Matches(parameterName, val.GetParameterName()))
						{
							return i;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return -1;
		}

		public SpParameterInfo[] GetParameters()
		{
			return items.ToArray();
		}

		protected internal override string GetKey(SpParameterInfo info)
		{
			return info.GetParameterName();
		}

		/// <summary>
		/// When items exist, the message names the procedure of the first item; otherwise it gives
		/// the index alone.
		/// </summary>
		protected internal override void ThrowIndexOutOfRange(int index)
		{
			if (GetCount() > 0)
			{
				throw new ProviderException("SqlException", ErrorFactory.Format("Invalid parameter index [{0}] for procedure '{1}'.", index, GetProcedureNameAt(0)));
			}
			throw new ProviderException("SqlException", ErrorFactory.Format("Invalid parameter index [{0}].", index));
		}

		protected internal override void ThrowKeyNotFound(string name)
		{
			if (GetCount() > 0)
			{
				throw new ProviderException("SqlException", ErrorFactory.Format("Invalid parameter name '{0}' for procedure '{1}'", name, GetProcedureNameAt(0)));
			}
			throw new ProviderException("SqlException", ErrorFactory.Format("Invalid parameter name '{0}'.", name));
		}
	}
}
