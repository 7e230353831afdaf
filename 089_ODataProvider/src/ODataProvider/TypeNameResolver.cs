// The columns of the schema collections that AdoConnection answers in GetSchema, and the engine
// data types that its DataTypes collection lists, as AdoConnection uses them (GetSchema2, the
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
    internal sealed class SchemaCollectionColumn {
        public readonly string Name;
        public readonly string Source;
        public readonly int DataType;
        /// <summary>A computed column: the function (Label) that makes it; none is computed here.</summary>
        public readonly string Label;
        public readonly object Formula;

        public SchemaCollectionColumn(string name, string source, int dataType) {
            this.Name = name;
            this.Source = source;
            this.DataType = dataType;
        }

        public SchemaCollectionColumn(string name, int dataType) : this(name, name, dataType) {
        }
    }

    /// <summary>A schema collection as MetaDataCollections lists it: its name, its restrictions and its number of restrictions.</summary>
    internal sealed class SchemaCollection {
        public readonly string Name;
        public readonly SchemaRestriction[] Columns;
        public readonly int ColumnCount;

        public SchemaCollection(string name, SchemaRestriction[] restrictions) : this(name, restrictions, restrictions.Length) {
        }

        public SchemaCollection(string name, SchemaRestriction[] restrictions, int count) {
            this.Name = name;
            this.Columns = restrictions;
            this.ColumnCount = count;
        }
    }

    /// <summary>A restriction of a schema collection: its name, its default (none) and its number (from 1).</summary>
    internal sealed class SchemaRestriction {
        public readonly string Name;
        public readonly string Alias;
        public readonly int Width;

        public SchemaRestriction(string name, int index) {
            this.Name = name;
            this.Width = index + 1;
        }
    }

    internal static partial class TypeNameResolver {
        private const int S = ColumnInfo.DATA_TYPE_VARCHAR;
        private const int I = ColumnInfo.DATA_TYPE_INTEGER;
        private const int B = ColumnInfo.DATA_TYPE_BOOLEAN;

        /// <summary>Tables (sys_tables).</summary>
        public static readonly SchemaCollectionColumn[] ikj = TableColumns();
        /// <summary>Views (sys_tables, view types).</summary>
        public static readonly SchemaCollectionColumn[] ikk = TableColumns();
        /// <summary>Columns (sys_tablecolumns).</summary>
        public static readonly SchemaCollectionColumn[] ikm = ColumnColumns();
        /// <summary>ViewColumns (sys_tablecolumns).</summary>
        public static readonly SchemaCollectionColumn[] ikt = ColumnColumns();

        /// <summary>Procedures (sys_procedures).</summary>
        public static readonly SchemaCollectionColumn[] ikn = {
            new SchemaCollectionColumn("SPECIFIC_CATALOG", "CatalogName", S), new SchemaCollectionColumn("SPECIFIC_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("SPECIFIC_NAME", "ProcedureName", S),
            new SchemaCollectionColumn("ROUTINE_CATALOG", "CatalogName", S), new SchemaCollectionColumn("ROUTINE_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("ROUTINE_NAME", "ProcedureName", S),
            new SchemaCollectionColumn("ROUTINE_TYPE", "ProcedureType", S), new SchemaCollectionColumn("DESCRIPTION", "Description", S)
        };

        /// <summary>ProcedureParameters (sys_procedureparameters).</summary>
        public static readonly SchemaCollectionColumn[] G = {
            new SchemaCollectionColumn("SPECIFIC_CATALOG", "CatalogName", S), new SchemaCollectionColumn("SPECIFIC_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("SPECIFIC_NAME", "ProcedureName", S),
            new SchemaCollectionColumn("ORDINAL_POSITION", "Ordinal", I), new SchemaCollectionColumn("PARAMETER_MODE", "Direction", S), new SchemaCollectionColumn("PARAMETER_NAME", "ColumnName", S),
            new SchemaCollectionColumn("DATA_TYPE", "DataTypeName", S), new SchemaCollectionColumn("PROVIDER_DATA_TYPE", "DataType", I), new SchemaCollectionColumn("CHARACTER_MAXIMUM_LENGTH", "Length", I),
            new SchemaCollectionColumn("NUMERIC_PRECISION", "NumericPrecision", I), new SchemaCollectionColumn("NUMERIC_SCALE", "NumericScale", I), new SchemaCollectionColumn("IS_NULLABLE", "IsNullable", B),
            new SchemaCollectionColumn("DESCRIPTION", "Description", S)
        };

        /// <summary>Indexes (sys_indexes).</summary>
        public static readonly SchemaCollectionColumn[] b = {
            new SchemaCollectionColumn("INDEX_CATALOG", "CatalogName", S), new SchemaCollectionColumn("INDEX_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("TABLE_NAME", "TableName", S),
            new SchemaCollectionColumn("INDEX_NAME", "IndexName", S), new SchemaCollectionColumn("IS_UNIQUE", "IsUnique", B), new SchemaCollectionColumn("IS_PRIMARY", "IsPrimary", B), new SchemaCollectionColumn("TYPE_DESC", "Type", S)
        };

        /// <summary>IndexColumns (sys_indexes).</summary>
        public static readonly SchemaCollectionColumn[] iko = {
            new SchemaCollectionColumn("INDEX_CATALOG", "CatalogName", S), new SchemaCollectionColumn("INDEX_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("TABLE_NAME", "TableName", S),
            new SchemaCollectionColumn("INDEX_NAME", "IndexName", S), new SchemaCollectionColumn("COLUMN_NAME", "ColumnName", S), new SchemaCollectionColumn("ORDINAL_POSITION", "Ordinal_Position", I),
            new SchemaCollectionColumn("SORT_ORDER", "SortOrder", S)
        };

        /// <summary>ForeignKeys (sys_foreignkeys).</summary>
        public static readonly SchemaCollectionColumn[] ikp = {
            new SchemaCollectionColumn("TABLE_CATALOG", "CatalogName", S), new SchemaCollectionColumn("TABLE_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("TABLE_NAME", "TableName", S),
            new SchemaCollectionColumn("CONSTRAINT_NAME", "ForeignKeyName", S), new SchemaCollectionColumn("COLUMN_NAME", "ColumnName", S), new SchemaCollectionColumn("PRIMARY_KEY_NAME", "PrimaryKeyName", S),
            new SchemaCollectionColumn("REFERENCED_TABLE_CATALOG", "ReferencedCatalogName", S), new SchemaCollectionColumn("REFERENCED_TABLE_SCHEMA", "ReferencedSchemaName", S),
            new SchemaCollectionColumn("REFERENCED_TABLE_NAME", "ReferencedTableName", S), new SchemaCollectionColumn("REFERENCED_COLUMN_NAME", "ReferencedColumnName", S),
            new SchemaCollectionColumn("ORDINAL_POSITION", "KeySeq", I), new SchemaCollectionColumn("UPDATE_RULE", "UpdateRule", S), new SchemaCollectionColumn("DELETE_RULE", "DeleteRule", S)
        };

        /// <summary>MetaDataCollections, the rows of GetMetadataCollectionRows.</summary>
        public static readonly SchemaCollectionColumn[] J = { new SchemaCollectionColumn("CollectionName", S), new SchemaCollectionColumn("NumberOfRestrictions", S), new SchemaCollectionColumn("NumberOfIdentifierParts", S) };

        /// <summary>Restrictions, the rows of GetRestrictionRows.</summary>
        public static readonly SchemaCollectionColumn[] ikq = { new SchemaCollectionColumn("CollectionName", S), new SchemaCollectionColumn("RestrictionName", S), new SchemaCollectionColumn("RestrictionDefault", S), new SchemaCollectionColumn("RestrictionNumber", S) };

        /// <summary>ReservedWords, one word a row.</summary>
        public static readonly SchemaCollectionColumn[] ikr = { new SchemaCollectionColumn("ReservedWord", S) };

        /// <summary>DataTypes, in the order of CreateDataTypeRow: the six type columns, then the flags in alphabetical order.</summary>
        public static readonly SchemaCollectionColumn[] iks = {
            new SchemaCollectionColumn("TypeName", S), new SchemaCollectionColumn("ProviderDbType", I), new SchemaCollectionColumn("ColumnSize", I), new SchemaCollectionColumn("CreateFormat", S), new SchemaCollectionColumn("CreateParameters", S),
            new SchemaCollectionColumn("DataType", S), new SchemaCollectionColumn("IsAutoIncrementable", S), new SchemaCollectionColumn("IsBestMatch", S), new SchemaCollectionColumn("IsCaseSensitive", S),
            new SchemaCollectionColumn("IsConcurrencyType", S), new SchemaCollectionColumn("IsFixedLength", S), new SchemaCollectionColumn("IsFixedPrecisionScale", S), new SchemaCollectionColumn("IsLiteralSupported", S),
            new SchemaCollectionColumn("IsLong", S), new SchemaCollectionColumn("IsNullable", S), new SchemaCollectionColumn("IsSearchable", S), new SchemaCollectionColumn("IsSearchableWithLike", S), new SchemaCollectionColumn("IsUnsigned", S),
            new SchemaCollectionColumn("LiteralPrefix", S), new SchemaCollectionColumn("LiteralSuffix", S), new SchemaCollectionColumn("MaximumScale", I), new SchemaCollectionColumn("MinimumScale", I)
        };

        private static SchemaCollectionColumn[] TableColumns() {
            return new SchemaCollectionColumn[] {
                new SchemaCollectionColumn("TABLE_CATALOG", "CatalogName", S), new SchemaCollectionColumn("TABLE_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("TABLE_NAME", "TableName", S),
                new SchemaCollectionColumn("TABLE_TYPE", "TableType", S), new SchemaCollectionColumn("DESCRIPTION", "Description", S), new SchemaCollectionColumn("IS_UPDATEABLE", "IsUpdateable", B)
            };
        }

        private static SchemaCollectionColumn[] ColumnColumns() {
            return new SchemaCollectionColumn[] {
                new SchemaCollectionColumn("TABLE_CATALOG", "CatalogName", S), new SchemaCollectionColumn("TABLE_SCHEMA", "SchemaName", S), new SchemaCollectionColumn("TABLE_NAME", "TableName", S),
                new SchemaCollectionColumn("COLUMN_NAME", "ColumnName", S), new SchemaCollectionColumn("ORDINAL_POSITION", "Ordinal", I), new SchemaCollectionColumn("IS_NULLABLE", "IsNullable", B),
                new SchemaCollectionColumn("DATA_TYPE", "DataTypeName", S), new SchemaCollectionColumn("PROVIDER_DATA_TYPE", "DataType", I), new SchemaCollectionColumn("CHARACTER_MAXIMUM_LENGTH", "Length", I),
                new SchemaCollectionColumn("NUMERIC_PRECISION", "NumericPrecision", I), new SchemaCollectionColumn("NUMERIC_SCALE", "NumericScale", I), new SchemaCollectionColumn("IS_KEY", "IsKey", B),
                new SchemaCollectionColumn("IS_AUTOINCREMENT", "IsAutoIncrement", B), new SchemaCollectionColumn("IS_READONLY", "IsReadOnly", B), new SchemaCollectionColumn("DESCRIPTION", "Description", S)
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
