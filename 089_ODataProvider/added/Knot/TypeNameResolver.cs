// The columns of the schema collections that AdoConnection answers in GetSchema, and the engine
// data types that its DataTypes collection lists, written from AdoConnection (GetSchema2, the
// Get* collection readers, QuerySystemTable, BuildResultSet, CreateDataTypeRow,
// GetSchemaCollections). The collections read the driver's system tables (sys_tables,
// sys_tablecolumns, sys_procedures, sys_procedureparameters, sys_indexes, sys_foreignkeys, whose
// columns the system table classes declare) and name their columns as INFORMATION_SCHEMA does
// (AdoConnection filters on TABLE_CATALOG, INDEX_CATALOG, CONSTRAINT_NAME and reads SPECIFIC_NAME,
// PARAMETER_NAME, PARAMETER_MODE); the collections built in memory have the ADO.NET column names,
// in the order of the rows that AdoConnection builds.
using System;
using System.Data;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>A column of a schema collection: its name, the system table column it is read from, and its data type.</summary>
    internal sealed class PVr {
        public readonly string Name;
        public readonly string Source;
        public readonly int DataType;
        /// <summary>A computed column: the function (Label) that makes it; none is computed here.</summary>
        public readonly string Label;
        public readonly object Formula;

        public PVr(string name, string source, int dataType) {
            this.Name = name;
            this.Source = source;
            this.DataType = dataType;
        }

        public PVr(string name, int dataType) : this(name, name, dataType) {
        }
    }

    /// <summary>A schema collection as MetaDataCollections lists it: its name, its restrictions and its number of restrictions.</summary>
    internal sealed class PVP {
        public readonly string Name;
        public readonly PVQ[] Columns;
        public readonly int ColumnCount;

        public PVP(string name, PVQ[] restrictions) : this(name, restrictions, restrictions.Length) {
        }

        public PVP(string name, PVQ[] restrictions, int count) {
            this.Name = name;
            this.Columns = restrictions;
            this.ColumnCount = count;
        }
    }

    /// <summary>A restriction of a schema collection: its name, its default (none) and its number (from 1).</summary>
    internal sealed class PVQ {
        public readonly string Name;
        public readonly string Alias;
        public readonly int Width;

        public PVQ(string name, int index) {
            this.Name = name;
            this.Width = index + 1;
        }
    }

    internal static partial class TypeNameResolver {
        private const int S = ColumnInfo.DATA_TYPE_VARCHAR;
        private const int I = ColumnInfo.DATA_TYPE_INTEGER;
        private const int B = ColumnInfo.DATA_TYPE_BOOLEAN;

        /// <summary>Tables (sys_tables).</summary>
        public static readonly PVr[] ikj = TableColumns();
        /// <summary>Views (sys_tables, view types).</summary>
        public static readonly PVr[] ikk = TableColumns();
        /// <summary>Columns (sys_tablecolumns).</summary>
        public static readonly PVr[] ikm = ColumnColumns();
        /// <summary>ViewColumns (sys_tablecolumns).</summary>
        public static readonly PVr[] ikt = ColumnColumns();

        /// <summary>Procedures (sys_procedures).</summary>
        public static readonly PVr[] ikn = {
            new PVr("SPECIFIC_CATALOG", "CatalogName", S), new PVr("SPECIFIC_SCHEMA", "SchemaName", S), new PVr("SPECIFIC_NAME", "ProcedureName", S),
            new PVr("ROUTINE_CATALOG", "CatalogName", S), new PVr("ROUTINE_SCHEMA", "SchemaName", S), new PVr("ROUTINE_NAME", "ProcedureName", S),
            new PVr("ROUTINE_TYPE", "ProcedureType", S), new PVr("DESCRIPTION", "Description", S)
        };

        /// <summary>ProcedureParameters (sys_procedureparameters).</summary>
        public static readonly PVr[] G = {
            new PVr("SPECIFIC_CATALOG", "CatalogName", S), new PVr("SPECIFIC_SCHEMA", "SchemaName", S), new PVr("SPECIFIC_NAME", "ProcedureName", S),
            new PVr("ORDINAL_POSITION", "Ordinal", I), new PVr("PARAMETER_MODE", "Direction", S), new PVr("PARAMETER_NAME", "ColumnName", S),
            new PVr("DATA_TYPE", "DataTypeName", S), new PVr("PROVIDER_DATA_TYPE", "DataType", I), new PVr("CHARACTER_MAXIMUM_LENGTH", "Length", I),
            new PVr("NUMERIC_PRECISION", "NumericPrecision", I), new PVr("NUMERIC_SCALE", "NumericScale", I), new PVr("IS_NULLABLE", "IsNullable", B),
            new PVr("DESCRIPTION", "Description", S)
        };

        /// <summary>Indexes (sys_indexes).</summary>
        public static readonly PVr[] b = {
            new PVr("INDEX_CATALOG", "CatalogName", S), new PVr("INDEX_SCHEMA", "SchemaName", S), new PVr("TABLE_NAME", "TableName", S),
            new PVr("INDEX_NAME", "IndexName", S), new PVr("IS_UNIQUE", "IsUnique", B), new PVr("IS_PRIMARY", "IsPrimary", B), new PVr("TYPE_DESC", "Type", S)
        };

        /// <summary>IndexColumns (sys_indexes).</summary>
        public static readonly PVr[] iko = {
            new PVr("INDEX_CATALOG", "CatalogName", S), new PVr("INDEX_SCHEMA", "SchemaName", S), new PVr("TABLE_NAME", "TableName", S),
            new PVr("INDEX_NAME", "IndexName", S), new PVr("COLUMN_NAME", "ColumnName", S), new PVr("ORDINAL_POSITION", "Ordinal_Position", I),
            new PVr("SORT_ORDER", "SortOrder", S)
        };

        /// <summary>ForeignKeys (sys_foreignkeys).</summary>
        public static readonly PVr[] ikp = {
            new PVr("TABLE_CATALOG", "CatalogName", S), new PVr("TABLE_SCHEMA", "SchemaName", S), new PVr("TABLE_NAME", "TableName", S),
            new PVr("CONSTRAINT_NAME", "ForeignKeyName", S), new PVr("COLUMN_NAME", "ColumnName", S), new PVr("PRIMARY_KEY_NAME", "PrimaryKeyName", S),
            new PVr("REFERENCED_TABLE_CATALOG", "ReferencedCatalogName", S), new PVr("REFERENCED_TABLE_SCHEMA", "ReferencedSchemaName", S),
            new PVr("REFERENCED_TABLE_NAME", "ReferencedTableName", S), new PVr("REFERENCED_COLUMN_NAME", "ReferencedColumnName", S),
            new PVr("ORDINAL_POSITION", "KeySeq", I), new PVr("UPDATE_RULE", "UpdateRule", S), new PVr("DELETE_RULE", "DeleteRule", S)
        };

        /// <summary>MetaDataCollections, the rows of GetMetadataCollectionRows.</summary>
        public static readonly PVr[] J = { new PVr("CollectionName", S), new PVr("NumberOfRestrictions", S), new PVr("NumberOfIdentifierParts", S) };

        /// <summary>Restrictions, the rows of GetRestrictionRows.</summary>
        public static readonly PVr[] ikq = { new PVr("CollectionName", S), new PVr("RestrictionName", S), new PVr("RestrictionDefault", S), new PVr("RestrictionNumber", S) };

        /// <summary>ReservedWords, one word a row.</summary>
        public static readonly PVr[] ikr = { new PVr("ReservedWord", S) };

        /// <summary>DataTypes, in the order of CreateDataTypeRow: the six type columns, then the flags in alphabetical order.</summary>
        public static readonly PVr[] iks = {
            new PVr("TypeName", S), new PVr("ProviderDbType", I), new PVr("ColumnSize", I), new PVr("CreateFormat", S), new PVr("CreateParameters", S),
            new PVr("DataType", S), new PVr("IsAutoIncrementable", S), new PVr("IsBestMatch", S), new PVr("IsCaseSensitive", S),
            new PVr("IsConcurrencyType", S), new PVr("IsFixedLength", S), new PVr("IsFixedPrecisionScale", S), new PVr("IsLiteralSupported", S),
            new PVr("IsLong", S), new PVr("IsNullable", S), new PVr("IsSearchable", S), new PVr("IsSearchableWithLike", S), new PVr("IsUnsigned", S),
            new PVr("LiteralPrefix", S), new PVr("LiteralSuffix", S), new PVr("MaximumScale", I), new PVr("MinimumScale", I)
        };

        private static PVr[] TableColumns() {
            return new PVr[] {
                new PVr("TABLE_CATALOG", "CatalogName", S), new PVr("TABLE_SCHEMA", "SchemaName", S), new PVr("TABLE_NAME", "TableName", S),
                new PVr("TABLE_TYPE", "TableType", S), new PVr("DESCRIPTION", "Description", S), new PVr("IS_UPDATEABLE", "IsUpdateable", B)
            };
        }

        private static PVr[] ColumnColumns() {
            return new PVr[] {
                new PVr("TABLE_CATALOG", "CatalogName", S), new PVr("TABLE_SCHEMA", "SchemaName", S), new PVr("TABLE_NAME", "TableName", S),
                new PVr("COLUMN_NAME", "ColumnName", S), new PVr("ORDINAL_POSITION", "Ordinal", I), new PVr("IS_NULLABLE", "IsNullable", B),
                new PVr("DATA_TYPE", "DataTypeName", S), new PVr("PROVIDER_DATA_TYPE", "DataType", I), new PVr("CHARACTER_MAXIMUM_LENGTH", "Length", I),
                new PVr("NUMERIC_PRECISION", "NumericPrecision", I), new PVr("NUMERIC_SCALE", "NumericScale", I), new PVr("IS_KEY", "IsKey", B),
                new PVr("IS_AUTOINCREMENT", "IsAutoIncrement", B), new PVr("IS_READONLY", "IsReadOnly", B), new PVr("DESCRIPTION", "Description", S)
            };
        }

        /// <summary>The engine's data types, listed in DataTypes when the source has no data type extension.</summary>
        public static int[] A() {
            return new int[] {
                ColumnInfo.DATA_TYPE_VARCHAR, ColumnInfo.DATA_TYPE_BOOLEAN, ColumnInfo.DATA_TYPE_TINYINT, ColumnInfo.DATA_TYPE_SMALLINT,
                ColumnInfo.DATA_TYPE_INTEGER, ColumnInfo.DATA_TYPE_BIGINT, ColumnInfo.DATA_TYPE_FLOAT, ColumnInfo.DATA_TYPE_DOUBLE,
                ColumnInfo.DATA_TYPE_DECIMAL, ColumnInfo.DATA_TYPE_NUMERIC, ColumnInfo.DATA_TYPE_DATE, ColumnInfo.DATA_TYPE_TIME,
                ColumnInfo.DATA_TYPE_TIMESTAMP, ColumnInfo.DATA_TYPE_UUID, ColumnInfo.DATA_TYPE_BINARY, ColumnInfo.DATA_TYPE_OBJECT
            };
        }

        /// <summary>The .NET type of an engine data type.</summary>
        public static Type R(int dataType) {
            return Type.GetType(ChangeCaptureAccess.GetTypeName(dataType)) ?? typeof(object);
        }

        /// <summary>The engine's name of a data type (the name of its DATA_TYPE constant).</summary>
        public static string H(int dataType) {
            switch (dataType) {
                case ColumnInfo.DATA_TYPE_BINARY: return "BINARY";
                case ColumnInfo.DATA_TYPE_BOOLEAN: return "BOOLEAN";
                case ColumnInfo.DATA_TYPE_TINYINT: return "TINYINT";
                case ColumnInfo.DATA_TYPE_SMALLINT: return "SMALLINT";
                case ColumnInfo.DATA_TYPE_INTEGER: return "INTEGER";
                case ColumnInfo.DATA_TYPE_BIGINT: return "BIGINT";
                case ColumnInfo.DATA_TYPE_FLOAT: return "FLOAT";
                case ColumnInfo.DATA_TYPE_DOUBLE: return "DOUBLE";
                case ColumnInfo.DATA_TYPE_DECIMAL: return "DECIMAL";
                case ColumnInfo.DATA_TYPE_NUMERIC: return "NUMERIC";
                case ColumnInfo.DATA_TYPE_DATE: return "DATE";
                case ColumnInfo.DATA_TYPE_TIME: return "TIME";
                case ColumnInfo.DATA_TYPE_TIMESTAMP: return "TIMESTAMP";
                case ColumnInfo.DATA_TYPE_UUID: return "UUID";
                case ColumnInfo.DATA_TYPE_OBJECT: return "OBJECT";
                default: return "VARCHAR";
            }
        }

        /// <summary>The rows of a collection's result as a DataTable named after the collection, a column per result column (by its alias, else its name).</summary>
        public static DataTable y(IResultSet resultSet, string collectionName) {
            DataTable table = new DataTable(collectionName);
            try {
                ColumnInfo[] columns = resultSet.GetMetadata() ?? new ColumnInfo[0];
                foreach (ColumnInfo column in columns) {
                    string name = StringUtil.Nm(column.GetColumnAlias()) ? column.GetColumnName() : column.GetColumnAlias();
                    table.Columns.Add(new DataColumn(name, R(column.GetDataType())));
                }
                while (resultSet.Next()) {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < columns.Length; i++)
                        row[i] = resultSet.GetValue(i) ?? DBNull.Value;
                    table.Rows.Add(row);
                }
            }
            finally {
                resultSet.Close();
            }
            return table;
        }
    }
}
