/*
 * Holds one column of a table's primary key: its position in the key, the key name, and the
 * column's catalog, schema, table and column names. Named extra values are looked up through
 * InfoUtilities. All values are set once in the constructor and only read afterwards; Clone builds
 * a new instance with the same values.
 */
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Primary key info object
	/// </summary>
	public sealed class PrimaryKeyInfo : IExtraInfo
	{
		private readonly short _keySeq;
		private readonly string _keyName;

		private readonly string _catalogName;

		private readonly string _schemaName;

		private readonly string _tableName;

		private readonly string _columnName;

		private readonly IList<string> _extraInfo;

		public PrimaryKeyInfo(
            short keySeq,
			string _keyName,
			string catalogName,
			string schemaName,
			string tableName,
			string columnName,
			IList<string> extraInfo)
		{
			_keySeq = keySeq;
			// The parameter has the same name as the field, so this. is required. Without it the
			// parameter would be assigned to itself and the field would stay null.
			this._keyName = _keyName;
			_catalogName = catalogName;
			_schemaName = schemaName;
			_tableName = tableName;
			_columnName = columnName;
			_extraInfo = extraInfo;
		}

		public short GetKeySeq()
		{
			return _keySeq;
		}

		public string GetKeyName()
		{
			return _keyName;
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

		public string GetColumnName()
		{
			return _columnName;
		}

		public string GetExtraInfo(string infoName)
		{
			return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
		}

		public string[] ListExtraInfoNames()
		{
			return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}

		public PrimaryKeyInfo Clone()
		{
			return new PrimaryKeyInfo(_keySeq, _keyName,  _catalogName, _schemaName, _tableName, _columnName, _extraInfo);
		}
	}
}
