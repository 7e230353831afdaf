/*
 * Extends ColumnInfo with a table alias and a column alias, both set only by the constructor and
 * returned by the two overrides. The two CreateFrom methods and Clone build new instances from an
 * existing column. One takes new names and aliases and copies the rest from any ColumnInfo, one
 * copies a MetaInfo with its names upper-cased or dropped, and Clone copies every field. Only the
 * ColumnInfo version builds a new extra info list; the others pass the same list object on.
 */
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Holds model and parameter metadata for a column or parameter.
    /// </summary>
    public class MetaInfo : ColumnInfo
    {
        /// <summary>
        /// Alias kept beside the table name that is passed to the base constructor.
        /// </summary>
        private string _tableAlias ;
        private string _columnAlias ;

        /// <summary>
        /// Only the two aliases are kept here; every other argument goes unchanged to the
        /// ColumnInfo constructor.
        /// </summary>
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
            : base(
                ordinal,
                catalogName,
                schemaName,
                tableName,
                columnName,
                dataType,
                binaryDataType,
                columnSize,
                precision,
                scale,
                isDbGenerated,
                isOwnedByDB,
                isHidden,
                isNullable,
                isReadonly,
                isKey,
                isAutoIncrement,
                description,
                reference,
                extraInfo)
        {
            _tableAlias = tableAlias ;
            _columnAlias = columnAlias ;
        }

        /// <summary>
        /// Creates MetaInfo using passed baseInfo and additional tableAlias, columnAlias.
        /// </summary>
        /// <param name="baseInfo">baseInfo is used as a basic component. Derived result has all its
        /// properties but has declared tableAlias and columnAlias.</param>
        public static MetaInfo CreateFrom(
                int ordinal,
                string tableName,
                string tableAlias,
                string columnName,
                string columnAlias,
                ColumnInfo baseInfo)
        {
            // Ordinal, names and aliases come from the arguments and everything else from
            // baseInfo. Extra info is copied into a new list by CloneExtraInfo, so changes to the
            // result's list do not reach baseInfo.
            return new MetaInfo(
                    ordinal,
                    baseInfo.GetCatalogName(),
                    baseInfo.GetSchemaName(),
                    tableName,
                    tableAlias,
                    columnName,
                    columnAlias,
                    baseInfo.GetDataType(),
                    baseInfo.GetBinaryDataType(),
                    baseInfo.GetColumnSize(),
                    baseInfo.GetPrecision(),
                    baseInfo.GetScale(),
                    baseInfo.GetIsDbGenerated(),
                    baseInfo.GetIsOwnedByDB(),
                    baseInfo.GetIsHidden(),
                    baseInfo.GetIsNullable(),
                    baseInfo.GetIsReadonly(),
                    baseInfo.GetIsKey(),
                    baseInfo.GetIsAutoIncrement(),
                    baseInfo.GetDescription(),
                    baseInfo.GetReference(),
                    InfoUtilities.CloneExtraInfo(baseInfo)) ;
        }

        /// <summary>
        /// Creates a new MetaInfo using the given baseItem as a base, considering
        /// options: 0 clones the item, 1 keeps the names in upper case.
        /// </summary>
        /// <param name="baseItem">may be null, in such case null will be returned.</param>
        /// <param name="options">one of available options.</param>
        public static MetaInfo CreateFrom(MetaInfo baseItem, int options)
        {
            if (baseItem == null) {
                return null;
            }
            // Zero is tested before the bit check, so it means a full copy through Clone, names
            // included.
            if (options == 0) {
                return (MetaInfo)baseItem.Clone();
            }
            // Names start as null and are filled only when bit 1 is set. A nonzero option without
            // that bit, such as 2, gives a copy whose catalog, schema, table, column and both
            // aliases are all null.
            string catalog = null;
            string schema = null;
            string table = null;
            string tableAlias = null;
            string column = null;
            string columnAlias = null;
            if ((options & 1) > 0) {
                catalog = baseItem.GetCatalogName();
                schema = baseItem.GetSchemaName();
                table = baseItem.GetTableName();
                tableAlias = baseItem.GetTableAlias();
                column = baseItem.GetColumnName();
                columnAlias = baseItem.GetColumnAlias();
                // ToUpper uses the current culture, and null names stay null; with option 1, a
                // table named orders becomes ORDERS.
                catalog = catalog != null ? catalog.ToUpper() : null;
                schema = schema != null ? schema.ToUpper() : null;
                table = table != null ? table.ToUpper() : null;
                tableAlias = tableAlias != null ? tableAlias.ToUpper() : null;
                column = column != null ? column.ToUpper() : null;
                columnAlias = columnAlias != null ? columnAlias.ToUpper() : null;
            }

            // Ordinal, type details, flags, description and reference are copied, and the result
            // refers to the same extra info list as baseItem.
            return new MetaInfo(
                    baseItem._ordinal,
                    catalog,
                    schema,
                    table,
                    tableAlias,
                    column,
                    columnAlias,
                    baseItem._dataType,
                    baseItem._binaryDataType,
                    baseItem._columnSize,
                    baseItem._precision,
                    baseItem._scale,
                    baseItem.GetIsDbGenerated(),
                    baseItem.GetIsOwnedByDB(),
                    baseItem.GetIsHidden(),
                    baseItem.GetIsNullable(),
                    baseItem.GetIsReadonly(),
                    baseItem.GetIsKey(),
                    baseItem.GetIsAutoIncrement(),
                    baseItem._description,
                    baseItem._reference,
                    baseItem._extraInfo) ;
        }

        /// <summary>
        /// Returns the alias given at construction, which may be null.
        /// </summary>
        public override string GetTableAlias()
        {
            return _tableAlias;
        }

        public override string GetColumnAlias()
        {
            return _columnAlias;
        }

        /// <summary>
        /// Copies every field, aliases included, but shares the extra info list object with this
        /// instance. The return type is ColumnInfo, so callers cast back, as CreateFrom does.
        /// </summary>
        public ColumnInfo Clone()
        {
            return new MetaInfo(
                    _ordinal,
                    _catalogName,
                    _schemaName,
                    _tableName,
                    _tableAlias,
                    _columnName,
                    _columnAlias,
                    _dataType,
                    _binaryDataType,
                    _columnSize,
                    _precision,
                    _scale,
                    GetIsDbGenerated(),
                    GetIsOwnedByDB(),
                    GetIsHidden(),
                    GetIsNullable(),
                    GetIsReadonly(),
                    GetIsKey(),
                    GetIsAutoIncrement(),
                    _description,
                    _reference,
                    _extraInfo) ;
        }
    }
}
