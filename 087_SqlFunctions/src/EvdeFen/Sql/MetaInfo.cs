/*
 * Column metadata that adds a table alias and a column alias to the fields ColumnInfo already
 * holds. New instances come either from a plain ColumnInfo or from another MetaInfo. From a
 * ColumnInfo, the position, names and aliases are supplied as arguments and the type, size and
 * flag values are copied. From a MetaInfo, the item is either cloned as it is or rebuilt with its
 * names and aliases upper-cased. Nothing is changed after construction; each variant is a new
 * object.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Meta information about a column using additional alias information.This class defines the same as
	/// <see cref="ColumnInfo"/> plus column alias table name and table alias.
	/// </summary>
	public class MetaInfo : ColumnInfo
	{
		/// <summary>
		/// Either alias may be null; the getters below return exactly what the constructor
		/// received.
		/// </summary>
		private readonly string _tableAlias;
		private readonly string _columnAlias;

		public MetaInfo(
			int ordinal,
			string catalogName,
			string schemaName,
			string tableName,
			string tableAlias,
			string columnName,
			string columnAlias,
			int dataType,
			int binaryDataType,
			int columnSize,
			int precision,
			int scale,
			bool isDbGenerated,
			bool isOwnedByDB,
			bool isHidden,
			bool isNullable,
			bool isReadonly,
            bool isKey,
            bool isAutoIncrement,
            string description,
            string reference,
            IList<string> extraInfo)
            : base(ordinal, catalogName, schemaName, tableName, columnName, dataType, binaryDataType, columnSize, precision, 
                scale, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, 
				description, reference, extraInfo)
		{
			
			
			_tableAlias = tableAlias;
			_columnAlias = columnAlias;
		}

		/// <summary>
		/// Ordinal, table name, table alias, column name and column alias come from the arguments.
		/// Catalog, schema, data types, size, precision, scale, the seven flags, description and
		/// reference come from baseInfo.
		/// </summary>
		public static MetaInfo CreateFrom(
            int ordinal,
            string tableName,
            string tableAlias,
            string columnName,
            string columnAlias,
			ColumnInfo baseInfo)
		{
			// Extra info is passed through InfoUtilities.CloneExtraInfo, not handed over directly
			// from baseInfo.
			return new MetaInfo(ordinal, baseInfo.GetCatalogName(), baseInfo.GetSchemaName(),
				tableName, tableAlias, columnName, columnAlias,
				baseInfo.GetDataType(), baseInfo.GetBinaryDataType(), baseInfo.GetColumnSize(),
				baseInfo.GetPrecision(), baseInfo.GetScale(), baseInfo.GetIsDbGenerated(), baseInfo.GetIsOwnedByDB(), baseInfo.GetIsHidden(),
				baseInfo.GetIsNullable(), baseInfo.GetIsReadonly(), baseInfo.GetIsKey(), baseInfo.GetIsAutoIncrement(),
				baseInfo.GetDescription(), baseInfo.GetReference(),
				InfoUtilities.CloneExtraInfo(baseInfo));
		}

		/// <summary>
		/// A null item gives null back rather than an exception.
		/// </summary>
		public static MetaInfo CreateFrom(MetaInfo baseItem, int options)
		{
			if (baseItem == null)
				return null;
			// Options of zero mean no change; the result is a Clone, cast back because Clone is
			// typed to return ColumnInfo.
			if (options == 0)
				return (MetaInfo)baseItem.Clone();
			
			string newCatalogName = null;
            string newSchemaName = null;
			string newTableName = null;
			string newTableAlias = null;
			string newColumnName = null;
			string newColumnAlias = null;

			// Bit 1 upper-cases catalog, schema, table, table alias, column and column alias,
			// skipping any that are null. For example, table alias "t1" becomes "T1" and a null
			// catalog stays null. If options is nonzero but bit 1 is clear, say 2, these six
			// locals are never filled, so the result has all six names null while type, size,
			// flags and extra info are still carried over.
			if ((options & 1) > 0)
			{
                newCatalogName = baseItem.GetCatalogName();
				newSchemaName = baseItem.GetSchemaName();
				newTableName = baseItem.GetTableName();
				newTableAlias = baseItem.GetTableAlias();
				newColumnName = baseItem.GetColumnName();
				newColumnAlias = baseItem.GetColumnAlias();
				if (newCatalogName != null)
					newCatalogName = newCatalogName.ToUpper();
                if (newSchemaName != null)
                    newSchemaName = newSchemaName.ToUpper();
                if (newTableName != null)
					newTableName = newTableName.ToUpper();
				if (newTableAlias != null)
					newTableAlias = newTableAlias.ToUpper();
				if (newColumnName != null)
					newColumnName = newColumnName.ToUpper();
				if (newColumnAlias != null)
					newColumnAlias = newColumnAlias.ToUpper();
			}
			return new MetaInfo(baseItem._ordinal,
				newCatalogName, newSchemaName, newTableName, newTableAlias, newColumnName, newColumnAlias,
				baseItem._dataType, baseItem._binaryDataType, baseItem._columnSize, baseItem._precision, baseItem._scale,
				baseItem.GetIsDbGenerated(), baseItem.GetIsOwnedByDB(), baseItem.GetIsHidden(), baseItem.GetIsNullable(), baseItem.GetIsReadonly(),
				baseItem.GetIsKey(), baseItem.GetIsAutoIncrement(),
                baseItem._description, baseItem._reference, baseItem._extraInfo);

		}

		public override string GetTableAlias()
		{
			return _tableAlias;
		}

		public override string GetColumnAlias()
		{
			return _columnAlias;
		}

		/// <summary>
		/// Builds a new MetaInfo from this object's current field values, including both aliases
		/// and the same extra info list it was given.
		/// </summary>
		public ColumnInfo Clone()
		{
			return new MetaInfo(_ordinal, _catalogName, _schemaName, _tableName, _tableAlias,
                _columnName, _columnAlias, _dataType, _binaryDataType, 
                _columnSize, _precision, _scale, GetIsDbGenerated(), GetIsOwnedByDB(), GetIsHidden(), GetIsNullable(), GetIsReadonly(), GetIsKey(), GetIsAutoIncrement(),
                _description, _reference, _extraInfo);
		}
	}
}
