/*
 * Describes a table by catalog, schema, name, type, properties, remark and hidden flag, plus extra
 * named values read through InfoUtilities. Identity rests on catalog, schema and table name
 * compared without regard to case. Two instances that differ only in type, remark, properties,
 * hidden flag or extra values are equal and hash alike, which lets them act as keys in hash-based
 * collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SqlFunctions;

namespace EvdeFen.Sql {
	public sealed class TableInfo : IExtraInfo
	{
		private readonly string _catalogName;
		private readonly string _schemaName;
		private readonly string _tableName;
		private readonly string _tableType;
		private readonly string _properties;
		private readonly string _remark;
		private readonly bool _isHidden;
		private readonly IList<string> _extraInfo;
		
		
		public TableInfo(string catalogName, string schemaName, string tableName, string tableType, string properties, string remark, bool isHidden, IList<string> extraInfo)
		{
			_catalogName = catalogName;
			_schemaName = schemaName;
			_tableName = tableName;
			_tableType = tableType;
			_properties = properties;
			_remark = remark;
			_isHidden = isHidden;
			_extraInfo = extraInfo;
		}


		/// <summary>
		/// Only the extra list is taken from baseInfo, which must be non-null.
		/// </summary>
		public static TableInfo CreateFrom(TableInfo baseInfo, string catalogName, string schemaName, string tableName, string tableType, string properties, string remark, bool isHidden)
		{
			return new TableInfo(catalogName, schemaName, tableName, tableType, properties, remark, isHidden, baseInfo._extraInfo);
		}


		/// <summary>
		/// Keeps every field of baseInfo and replaces the extra list with what
		/// InfoUtilities.CreateExtraInfo builds from it and the hashtable.
		/// </summary>
		public static TableInfo CreateFrom(TableInfo baseInfo, Hashtable extraInfo)
		{
			return new TableInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName, baseInfo._tableType, baseInfo._properties, baseInfo._remark, baseInfo._isHidden, InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
		}


		public string GetCatalogName()
		{
			return _catalogName;
		}


		public string GetSchemaName()
		{
			return _schemaName;
		}


		public string GetTableName()
		{
			return _tableName;
		}


		public string GetTableType()
		{
			return _tableType;
		}


		public string GetProperties()
		{
			return _properties;
		}


		public string GetRemark()
		{
			return _remark;
		}


		public bool GetIsHidden()
		{
			return _isHidden;
		}


		public string GetExtraInfo(string infoName)
		{
			return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
		}


		public string[] ListExtraInfoNames()
		{
			return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}


		public TableInfo Clone()
		{
			return new TableInfo(_catalogName, _schemaName, _tableName, _tableType, _properties, _remark, _isHidden, _extraInfo);
		}


		public override bool Equals(object obj)
		{
			// Any non-TableInfo argument, including null, gives false.
			if (obj is TableInfo) {
				TableInfo info = (TableInfo) obj;
				return EqualIgnoreCase(GetCatalogName(), info.GetCatalogName()) && EqualIgnoreCase(GetSchemaName(), info.GetSchemaName()) && EqualIgnoreCase(GetTableName(), info.GetTableName());
			} else {
				return false;
			}
		}

		private bool EqualIgnoreCase(string str1, string str2)
		{
			// A null name equals only another null; a non-null one goes to
			// StringHelper.EqualsIgnoreCase.
			if (str1 == null) {
				return str2 == null;
			} else {
				return StringHelper.EqualsIgnoreCase(str1, str2);
			}
		}


		/// <summary>
		/// This hashes catalog, schema and table name ignoring case, matching Equals.
		/// </summary>
		public override int GetHashCode()
		{
			// unchecked lets the multiply-and-add wrap on overflow even when overflow checking is
			// enabled. A null name contributes 0, so an instance with all three names null hashes
			// to 17 * 31 * 31 * 31 = 506447.
			unchecked {
				int hash = 17;
				hash = hash * 31 + (_catalogName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_catalogName));
				hash = hash * 31 + (_schemaName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_schemaName));
				hash = hash * 31 + (_tableName == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(_tableName));
				return hash;
			}
		}

	}
}
