/*
 * Turns engine metadata and result sets into ADO.NET DataTables and supplies the type rules behind
 * them. Static FormulaColumnSpec arrays list the output columns of each schema collection, each
 * with a source text and two integers; some columns also attach a shared formula object that
 * computes a value per row. ReadToDataTable copies any IResultSet into a table, and
 * BuildColumnsTable turns a ColumnInfo array into a column-schema table; both type their columns
 * through MapToClrType. The sizing helpers derive length, size and scale from integer type codes.
 * The two formula classes read single values through GetColumnValue and cache their result type.
 */
using Qfj = OAuthClient.StringUtil2;
using System;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace OAuthClient {
    internal partial class SchemaBuilder {
        /// <summary>
        /// There is one shared instance per formula class, and every spec that names the same field
        /// reuses that object, including any state it caches. These fields must stay above the spec
        /// arrays: static initializers run in textual order, so a spec built before its formula
        /// field is set would receive null.
        /// </summary>
        private static IFormula parameterModeFormula = new ParameterModeFormula();

        private static IFormula tableTypeFormula = new TableTypeFormula();

        private static IFormula numericPrecisionFormula = new NumericPrecisionFormula();

        private static IFormula numericScaleFormula = new NumericScaleFormula();

        private static IFormula decimalScaleFormula = new DecimalScaleFormula();

        private static IFormula precisionFormula = new PrecisionFormula();

        private static IFormula scaleFormula = new ScaleFormula();

        private static IFormula decimalScaleDefaultFormula = new DecimalScaleDefaultFormula();

        private static IFormula lengthFormula = new LengthFormula();

        private static IFormula unicodeCharsetFormula = new UnicodeCharsetFormula();

        internal static ColumnOrdinalComparer ProviderTypeMap = new ColumnOrdinalComparer();

        internal static string SchemaTableName = "SchemaTable";

        /// <summary>
        /// DataTypesSchemaColumns and RestrictionsSchemaColumns use these name constants. The
        /// constants are declared above those arrays, so their values are already set when the
        /// arrays are built.
        /// </summary>
        internal static readonly string TypeNameColumn = "TypeName";

        internal static readonly string ProviderDbTypeColumn = "ProviderDbType";

        internal static readonly string ColumnSizeColumn = "ColumnSize";

        internal static readonly string CreateFormatColumn = "CreateFormat";

        internal static readonly string CreateParametersColumn = "CreateParameters";

        internal static readonly string DataTypeColumn = "DataType";

        internal static readonly string IsAutoIncrementableColumn = "IsAutoIncrementable";

        internal static readonly string IsBestMatchColumn = "IsBestMatch";

        internal static readonly string IsCaseSensitiveColumn = "IsCaseSensitive";

        internal static readonly string IsConcurrencyTypeColumn = "IsConcurrencyType";

        internal static readonly string IsFixedLengthColumn = "IsFixedLength";

        internal static readonly string IsFixedPrecisionScaleColumn = "IsFixedPrecisionScale";

        internal static readonly string IsLiteralSupportedColumn = "IsLiteralSupported";

        internal static readonly string IsLongColumn = "IsLong";

        internal static readonly string IsNullableColumn = "IsNullable";

        internal static readonly string IsSearchableColumn = "IsSearchable";

        internal static readonly string IsSearchableWithLikeColumn = "IsSearchableWithLike";

        internal static readonly string IsUnsignedColumn = "IsUnsigned";

        internal static readonly string LiteralPrefixColumn = "LiteralPrefix";

        internal static readonly string LiteralSuffixColumn = "LiteralSuffix";

        internal static readonly string MaximumScaleColumn = "MaximumScale";

        internal static readonly string MinimumScaleColumn = "MinimumScale";

        internal static readonly string CollectionNameColumn = "CollectionName";

        internal static readonly string RestrictionNameColumn = "RestrictionName";

        internal static readonly string RestrictionDefaultColumn = "RestrictionDefault";

        internal static readonly string RestrictionNumberColumn = "RestrictionNumber";

        /// <summary>
        /// TABLE_TYPE is the only computed column. tableTypeFormula reports BASE TABLE when
        /// Qfj.kC(tableType, "TABLE") is true and passes any other value through.
        /// </summary>
        internal static FormulaColumnSpec[] TablesSchemaColumns = new FormulaColumnSpec[4] {
                new FormulaColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("TABLE_NAME", "TableName", 255, 16),
                new FormulaColumnSpec("TABLE_TYPE", "TableType", 255, 16, tableTypeFormula, "TableTypeFormula")
            };

        /// <summary>
        /// CHECK_OPTION takes the constant text 'NONE'. IS_UPDATEABLE is derived from IsUpdateable
        /// through a CASE expression whose only results are YES and NO.
        /// </summary>
        internal static FormulaColumnSpec[] ViewsSchemaColumns = new FormulaColumnSpec[5] {
                new FormulaColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("TABLE_NAME", "TableName", 255, 16),
                new FormulaColumnSpec("CHECK_OPTION", "'NONE'", 255, 16),
                new FormulaColumnSpec("IS_UPDATEABLE", "CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END", 10, 16)
            };

        /// <summary>
        /// This is the layout of the table built by BuildColumnsTable. Each Name here must match a
        /// key that method writes into the row, because DataRow's string indexer throws for a
        /// column the table does not have. SystemDataType and DataType carry 1001, the code
        /// MapToClrType maps to Type.
        /// </summary>
        internal static FormulaColumnSpec[] ColumnsSchemaColumns = new FormulaColumnSpec[33] {
                new FormulaColumnSpec("Id", 255, 16),
                new FormulaColumnSpec("ColumnName", 255, 16),
                new FormulaColumnSpec("ColumnOrdinal", 255, 11),
                new FormulaColumnSpec("Ordinal", 255, 11),
                new FormulaColumnSpec("TableName", 255, 16),
                new FormulaColumnSpec("BaseServerName", 255, 16),
                new FormulaColumnSpec("BaseSchemaName", 255, 16),
                new FormulaColumnSpec("BaseCatalogName", 255, 16),
                new FormulaColumnSpec("BaseTableName", 255, 16),
                new FormulaColumnSpec("BaseColumnName", 255, 16),
                new FormulaColumnSpec("IsDBGenerated", 255, 3),
                new FormulaColumnSpec("ColumnSize", 255, 11),
                new FormulaColumnSpec("IsLong", 255, 3),
                new FormulaColumnSpec("IsKey", 255, 3),
                new FormulaColumnSpec("IsRowVersion", 255, 3),
                new FormulaColumnSpec("SystemDataType", 255, 1001),
                new FormulaColumnSpec("DataType", 255, 1001),
                new FormulaColumnSpec("IsNullable", 255, 3),
                new FormulaColumnSpec("IsExpression", 255, 3),
                new FormulaColumnSpec("IsHidden", 255, 3),
                new FormulaColumnSpec("IsReadOnly", 255, 3),
                new FormulaColumnSpec("Description", 255, 16),
                new FormulaColumnSpec("IsAutoIncrement", 255, 3),
                new FormulaColumnSpec("IsUnique", 255, 3),
                new FormulaColumnSpec("NonVersionedProviderType", 255, 11),
                new FormulaColumnSpec("AllowDBNull", 255, 3),
                new FormulaColumnSpec("ProviderType", 255, 11),
                new FormulaColumnSpec("NumericScale", 255, 11),
                new FormulaColumnSpec("NumericPrecision", 255, 11),
                new FormulaColumnSpec("CompactDataType", 255, 16),
                new FormulaColumnSpec("ORDINAL_POSITION", 255, 11),
                new FormulaColumnSpec("TABLE_NAME", 255, 16),
                new FormulaColumnSpec("COLUMN_NAME", 255, 16)
            };

        /// <summary>
        /// Upper-case columns come first, followed by mixed-case columns that reuse many names from
        /// ColumnsSchemaColumns. ORDINAL_POSITION adds one to Ordinal, so Ordinal 0 reports 1,
        /// while ColumnOrdinal keeps the raw Ordinal. The length, precision, scale, datetime
        /// precision and character set columns attach formulas; the rest are source names, quoted
        /// literals or CASE/CAST expressions.
        /// </summary>
        internal static FormulaColumnSpec[] ColumnsInfoSchemaColumns = new FormulaColumnSpec[42] {
                new FormulaColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("TABLE_NAME", "TableName", 255, 16),
                new FormulaColumnSpec("COLUMN_NAME", "ColumnName", 255, 16),
                new FormulaColumnSpec("ORDINAL_POSITION", "CAST(EXPR(Ordinal + 1) AS INT)", 255, 11),
                new FormulaColumnSpec("COLUMN_DEFAULT", "''", 255, 16),
                new FormulaColumnSpec("IS_NULLABLE", "CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END", 255, 16),
                new FormulaColumnSpec("DATA_TYPE", "DataTypeName", 255, 16),
                new FormulaColumnSpec("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11, lengthFormula, "MetaDataCharacterMaximumLength"),
                new FormulaColumnSpec("NUMERIC_PRECISION", "NumericPrecision", 255, 11, numericPrecisionFormula, "MetaDataColumnNumericPrecision"),
                new FormulaColumnSpec("NUMERIC_SCALE", "NumericScale", 255, 11, numericScaleFormula, "MetaDataColumnNumericScale"),
                new FormulaColumnSpec("DATETIME_PRECISION", "0", 255, 11, decimalScaleFormula, "MetaDataProcedureParameterDateTimePrecision"),
                new FormulaColumnSpec("CHARACTER_SET_NAME", "''", 255, 16, unicodeCharsetFormula, "MetaDataCharacterSetName"),
                new FormulaColumnSpec("COLUMN_COMMENT", "Description", 255, 16),
                new FormulaColumnSpec("IS_KEY", "IsKey", 255, 3),
                new FormulaColumnSpec("IS_READONLY", "IsReadOnly", 255, 3),
                new FormulaColumnSpec("PROVIDER_TYPE", "DataType", 255, 1001),
                new FormulaColumnSpec("TableName", "TableName", 255, 16),
                new FormulaColumnSpec("ColumnName", "ColumnName", 255, 16),
                new FormulaColumnSpec("ColumnOrdinal", "Ordinal", 255, 11),
                new FormulaColumnSpec("BaseServerName", "''", 255, 16),
                new FormulaColumnSpec("BaseSchemaName", "''", 255, 16),
                new FormulaColumnSpec("BaseCatalogName", "''", 255, 16),
                new FormulaColumnSpec("BaseTableName", "''", 255, 16),
                new FormulaColumnSpec("BaseColumnName", "''", 255, 16),
                new FormulaColumnSpec("IsAutoIncrement", "CAST(IsAutoIncrement AS BOOL)", 255, 3),
                new FormulaColumnSpec("ColumnSize", "Length", 255, 11),
                new FormulaColumnSpec("IsUnique", "IsKey", 255, 3),
                new FormulaColumnSpec("IsLong", "FALSE", 255, 3),
                new FormulaColumnSpec("IsKey", "IsKey", 255, 3),
                new FormulaColumnSpec("IsRowVersion", "FALSE", 255, 3),
                new FormulaColumnSpec("DataType", "DataType", 255, 1001),
                new FormulaColumnSpec("NonVersionedProviderType", "DataType", 255, 1001),
                new FormulaColumnSpec("AllowDBNull", "IsNullable", 255, 3),
                new FormulaColumnSpec("ProviderType", "DataType", 255, 1001),
                new FormulaColumnSpec("IsExpression", "FALSE", 255, 3),
                new FormulaColumnSpec("IsHidden", "IsHidden", 255, 3),
                new FormulaColumnSpec("IsReadOnly", "IsReadOnly", 255, 3),
                new FormulaColumnSpec("Description", "Description", 255, 16),
                new FormulaColumnSpec("CompactDataType", "DataType", 255, 11),
                new FormulaColumnSpec("NumericScale", "NumericScale", 255, 11),
                new FormulaColumnSpec("NumericPrecision", "NumericPrecision", 255, 11)
            };

        /// <summary>
        /// Catalog and schema for both the SPECIFIC_ and the ROUTINE_ columns come from CatalogName
        /// and SchemaName. Only the name columns draw on different sources: SpecificName versus
        /// ProcedureName.
        /// </summary>
        internal static FormulaColumnSpec[] RoutinesSchemaColumns = new FormulaColumnSpec[7] {
                new FormulaColumnSpec("SPECIFIC_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("SPECIFIC_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("SPECIFIC_NAME", "SpecificName", 255, 16),
                new FormulaColumnSpec("ROUTINE_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("ROUTINE_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("ROUTINE_NAME", "ProcedureName", 255, 16),
                new FormulaColumnSpec("ROUTINE_TYPE", "ProcedureType", 255, 16)
            };

        /// <summary>
        /// PARAMETER_MODE runs parameterModeFormula. That formula reads the Direction column of the
        /// current result set and turns its number into IN, OUT, INOUT or RETURN.
        /// </summary>
        internal static FormulaColumnSpec[] ProcedureParametersSchemaColumns = new FormulaColumnSpec[14] {
                new FormulaColumnSpec("SPECIFIC_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("SPECIFIC_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("SPECIFIC_NAME", "SpecificName", 255, 16),
                new FormulaColumnSpec("ORDINAL_POSITION", "Ordinal", 255, 11),
                new FormulaColumnSpec("PARAMETER_MODE", "Direction", 255, 16, parameterModeFormula, "ModeFormula"),
                new FormulaColumnSpec("PARAMETER_NAME", "ColumnName", 255, 16),
                new FormulaColumnSpec("DATA_TYPE", "DataTypeName", 255, 16),
                new FormulaColumnSpec("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11),
                new FormulaColumnSpec("CHARACTER_SET_NAME", "''", 255, 16, unicodeCharsetFormula, "MetaDataCharacterSetName"),
                new FormulaColumnSpec("NUMERIC_PRECISION", "NumericPrecision", 255, 11, precisionFormula, "MetaDataProcedureParameterNumericPrecision"),
                new FormulaColumnSpec("NUMERIC_SCALE", "NumericScale", 255, 11, scaleFormula, "MetaDataProcedureParameterNumericScale"),
                new FormulaColumnSpec("DATETIME_PRECISION", "''", 255, 11, decimalScaleDefaultFormula, "MetaDataProcedureParameterDateTimePrecision"),
                new FormulaColumnSpec("PROCEDURE_DESCRIPTION", "Description", 255, 16),
                new FormulaColumnSpec("PROVIDER_TYPE", "DataType", 255, 1001)
            };

        /// <summary>
        /// The source text for COMMENT is NULL for every index row. TYPE is the only column here
        /// whose last integer is 10.
        /// </summary>
        internal static FormulaColumnSpec[] IndexesSchemaColumns = new FormulaColumnSpec[8] {
                new FormulaColumnSpec("INDEX_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("INDEX_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("INDEX_NAME", "IndexName", 255, 16),
                new FormulaColumnSpec("TABLE_NAME", "TableName", 255, 16),
                new FormulaColumnSpec("UNIQUE", "IsUnique", 255, 3),
                new FormulaColumnSpec("PRIMARY", "IsPrimary", 255, 3),
                new FormulaColumnSpec("TYPE", "Type", 255, 10),
                new FormulaColumnSpec("COMMENT", "NULL", 255, 16)
            };

        /// <summary>
        /// ORDINAL_POSITION adds one to Ordinal_Position, so a value of 0 reports 1. This is the
        /// same offset ColumnsInfoSchemaColumns applies to Ordinal.
        /// </summary>
        internal static FormulaColumnSpec[] IndexColumnsSchemaColumns = new FormulaColumnSpec[7] {
                new FormulaColumnSpec("INDEX_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("INDEX_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("INDEX_NAME", "IndexName", 255, 16),
                new FormulaColumnSpec("TABLE_NAME", "TableName", 255, 16),
                new FormulaColumnSpec("COLUMN_NAME", "ColumnName", 255, 16),
                new FormulaColumnSpec("ORDINAL_POSITION", "CAST(EXPR(Ordinal_Position + 1) AS INT)", 255, 11),
                new FormulaColumnSpec("SORT_ORDER", "SortOrder", 255, 16)
            };

        /// <summary>
        /// CONSTRAINT_CATALOG and CONSTRAINT_SCHEMA are empty-string literals, and CONSTRAINT_TYPE
        /// is the literal 'FOREIGN KEY'. Both deferral columns are the literal 'NO'.
        /// </summary>
        internal static FormulaColumnSpec[] ForeignKeysSchemaColumns = new FormulaColumnSpec[14] {
                new FormulaColumnSpec("CONSTRAINT_CATALOG", "''", 255, 16),
                new FormulaColumnSpec("CONSTRAINT_SCHEMA", "''", 255, 16),
                new FormulaColumnSpec("CONSTRAINT_NAME", "ForeignKeyName", 255, 16),
                new FormulaColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
                new FormulaColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
                new FormulaColumnSpec("TABLE_NAME", "TableName", 255, 16),
                new FormulaColumnSpec("CONSTRAINT_TYPE", "'FOREIGN KEY'", 255, 16),
                new FormulaColumnSpec("IS_DEFERRABLE", "'NO'", 255, 16),
                new FormulaColumnSpec("INITIALLY_DEFERRED", "'NO'", 255, 16),
                new FormulaColumnSpec("ColumnName", "ColumnName", 255, 16),
                new FormulaColumnSpec("ReferencedTableCatalog", "ReferencedCatalogName", 255, 16),
                new FormulaColumnSpec("ReferencedTableSchema", "ReferencedSchemaName", 255, 16),
                new FormulaColumnSpec("ReferencedTableName", "ReferencedTableName", 255, 16),
                new FormulaColumnSpec("ReferencedColumn", "ReferencedColumnName", 255, 16)
            };

        internal static FormulaColumnSpec[] DataSourceInfoSchemaColumns = new FormulaColumnSpec[3] {
                new FormulaColumnSpec("CollectionName", 255, 16),
                new FormulaColumnSpec("NumberOfRestrictions", 255, 11),
                new FormulaColumnSpec("NumberOfIdentifierParts", 255, 11)
            };

        internal static FormulaColumnSpec[] RestrictionsSchemaColumns = new FormulaColumnSpec[4] {
                new FormulaColumnSpec(CollectionNameColumn, 255, 16),
                new FormulaColumnSpec(RestrictionNameColumn, 255, 16),
                new FormulaColumnSpec(RestrictionDefaultColumn, 255, 16),
                new FormulaColumnSpec(RestrictionNumberColumn, 255, 11)
            };

        internal static FormulaColumnSpec[] ReservedWordsSchemaColumns = new FormulaColumnSpec[1] {
                new FormulaColumnSpec("ReservedWord", 255, 16)
            };

        /// <summary>
        /// Holds 22 columns, in the same order as the name constants declared above.
        /// </summary>
        internal static FormulaColumnSpec[] DataTypesSchemaColumns = new FormulaColumnSpec[22] {
                new FormulaColumnSpec(TypeNameColumn, 255, 16),
                new FormulaColumnSpec(ProviderDbTypeColumn, 255, 11),
                new FormulaColumnSpec(ColumnSizeColumn, 255, 11),
                new FormulaColumnSpec(CreateFormatColumn, 255, 16),
                new FormulaColumnSpec(CreateParametersColumn, 255, 16),
                new FormulaColumnSpec(DataTypeColumn, 255, 16),
                new FormulaColumnSpec(IsAutoIncrementableColumn, 255, 3),
                new FormulaColumnSpec(IsBestMatchColumn, 255, 3),
                new FormulaColumnSpec(IsCaseSensitiveColumn, 255, 3),
                new FormulaColumnSpec(IsConcurrencyTypeColumn, 255, 3),
                new FormulaColumnSpec(IsFixedLengthColumn, 255, 3),
                new FormulaColumnSpec(IsFixedPrecisionScaleColumn, 255, 3),
                new FormulaColumnSpec(IsLiteralSupportedColumn, 255, 3),
                new FormulaColumnSpec(IsLongColumn, 255, 3),
                new FormulaColumnSpec(IsNullableColumn, 255, 3),
                new FormulaColumnSpec(IsSearchableColumn, 255, 3),
                new FormulaColumnSpec(IsSearchableWithLikeColumn, 255, 3),
                new FormulaColumnSpec(IsUnsignedColumn, 255, 3),
                new FormulaColumnSpec(LiteralPrefixColumn, 255, 16),
                new FormulaColumnSpec(LiteralSuffixColumn, 255, 16),
                new FormulaColumnSpec(MaximumScaleColumn, 255, 11),
                new FormulaColumnSpec(MinimumScaleColumn, 255, 11)
            };

        /// <summary>
        /// Copies ColumnsInfoSchemaColumns and appends VIEW_NAME, giving 43 entries. The list
        /// constructor copies the 42 references once, so replacing a slot in the source array later
        /// does not change this array. This field must stay below ColumnsInfoSchemaColumns;
        /// declared earlier, that field would still be null and the List constructor would throw.
        /// </summary>
        internal static FormulaColumnSpec[] ViewColumnsSchemaColumns = new List<FormulaColumnSpec>(ColumnsInfoSchemaColumns)
        {
            new FormulaColumnSpec("VIEW_NAME", "TableName", 255, 16)
        }.ToArray();

        /// <summary>
        /// Copies a whole result set into a new DataTable named tableName, with columns named by
        /// alias and typed by MapToDefaultClrType. Any code that method rejects makes this call
        /// throw before a row is read. A code-2 column becomes sbyte, because unsignedness is not
        /// consulted here. Two columns with the same alias make Columns.Add throw
        /// DuplicateNameException.
        /// </summary>
        internal static DataTable ReadToDataTable(IResultSet resultSet, string tableName) {
            DataTable dataTable = new DataTable();
            dataTable.TableName = tableName;
            ColumnInfo[] metadata = resultSet.GetMetadata();
            string columnAlias;
            int dataType;
            // The type codes are kept per column, so the row loop can pick a conversion without
            // asking the metadata again.
            int[] dataTypes = new int[metadata.Length];
            for (int i = 0; i < metadata.Length; i++) {
                columnAlias = metadata[i].GetColumnAlias();
                dataType = metadata[i].GetDataType();
                dataTypes[i] = dataType;
                dataTable.Columns.Add(columnAlias, MapToDefaultClrType(dataType));
            }
            int count = dataTable.Columns.Count;
            object[] row = null;
            object value = null;
            // Each call to Next() that returns true yields one new row array sized to the column
            // count. If the first call returns false, the table keeps its columns and has no rows.
            while (resultSet.Next()) {
                row = new object[count];
                for (int j = 0; j < count; j++) {
                    value = resultSet.GetValue(j);
                    // Without this check, a null in a date or time column would come back from
                    // ToDateTime as a zero-tick DateTime, or from ToTimeSpan as TimeSpan.Zero,
                    // instead of staying null.
                    if (value == null) {
                        row[j] = null;
                        continue;
                    }
                    // MapToClrType types codes 5 and 6 as DateTime and code 17 as TimeSpan, so
                    // DateParser and TimeValue objects are converted to match those columns. Every
                    // other value is stored as returned and must already fit the column's CLR
                    // type.
                    switch (dataTypes[j]) {
                    case 5:
                    case 6:
                        row[j] = ToDateTime(value);
                        continue;
                    case 17:
                        row[j] = ToTimeSpan(value);
                        continue;
                    }
                    row[j] = value;
                }
                dataTable.Rows.Add(row);
            }
            return dataTable;
        }

        /// <summary>
        /// Produces one row per ColumnInfo in the ColumnsSchemaColumns layout. A null array gives a
        /// table with only its name set and no columns. An empty array gives all 33 columns and no
        /// rows.
        /// </summary>
        internal static DataTable BuildColumnsTable(ColumnInfo[] columns, string tableName, bool includeKeyInfo) {
            DataTable dataTable = new DataTable();
            dataTable.TableName = tableName;
            if (columns == null)
                return dataTable;
            // Each spec's Size is passed to MapToDefaultClrType as a type code; the only
            // exceptions are the two Type-valued columns, which are matched case-insensitively. A
            // spec whose Size is not an accepted code makes this loop throw.
            for (int i = 0; i < ColumnsSchemaColumns.Length; i++)
            {
                FormulaColumnSpec spec = ColumnsSchemaColumns[i];
                string columnName = spec.Name;
                if (columnName.Equals("SystemDataType", StringComparison.InvariantCultureIgnoreCase) || columnName.Equals("DataType", StringComparison.InvariantCultureIgnoreCase))
                    dataTable.Columns.Add(columnName, typeof(Type));
                else
                    dataTable.Columns.Add(spec.Name, MapToDefaultClrType(spec.Size));
            }
            for (int i = 0; i < columns.Length; i++)
            {
                DataRow dataRow = dataTable.NewRow();
                ColumnInfo columnInfo = columns[i];
                // Computed once per column and reused for both SystemDataType and DataType. For
                // example, a code-11 column whose flag is true is reported as uint, and a code-2
                // column as byte.
                bool isUnsigned = Qfj.kd(columnInfo.GetExtraInfo("IsUnsigned"), false);
                dataRow["Id"] = TimeConstants.nbJ(columnInfo);
                dataRow["ColumnName"] = columnInfo.GetColumnAlias();
                dataRow["ColumnOrdinal"] = columnInfo.GetOrdinal();
                dataRow["Ordinal"] = columnInfo.GetOrdinal();
                dataRow["TableName"] = columnInfo.GetTableAlias();
                dataRow["BaseServerName"] = "";
                dataRow["BaseSchemaName"] = columnInfo.GetSchemaName();
                dataRow["BaseCatalogName"] = columnInfo.GetCatalogName();
                dataRow["BaseTableName"] = columnInfo.GetTableName();
                dataRow["BaseColumnName"] = columnInfo.GetColumnName();
                dataRow["IsDBGenerated"] = columnInfo.GetIsDbGenerated();
                dataRow["ColumnSize"] = columnInfo.GetColumnSize();
                dataRow["IsLong"] = "FALSE";
                // Without key info, IsKey is DBNull while IsUnique is false, so the two columns do
                // not agree in that mode.
                if (includeKeyInfo)
                    dataRow["IsKey"] = columnInfo.GetIsKey();
                else
                    dataRow["IsKey"] = DBNull.Value;
                dataRow["IsRowVersion"] = "FALSE";
                dataRow["SystemDataType"] = MapToClrType(columnInfo.GetDataType(), isUnsigned);
                dataRow["DataType"] = MapToClrType(columnInfo.GetDataType(), isUnsigned);
                dataRow["IsNullable"] = columnInfo.GetIsNullable();
                dataRow["IsExpression"] = "FALSE";
                dataRow["IsHidden"] = columnInfo.GetIsHidden();
                dataRow["IsReadOnly"] = columnInfo.GetIsReadonly();
                dataRow["Description"] = columnInfo.GetDescription();
                dataRow["IsAutoIncrement"] = columnInfo.GetIsAutoIncrement();
                if (includeKeyInfo)
                    dataRow["IsUnique"] = columnInfo.GetIsKey();
                else
                    dataRow["IsUnique"] = false;
                dataRow["NonVersionedProviderType"] = columnInfo.GetDataType();
                dataRow["AllowDBNull"] = columnInfo.GetIsNullable();
                // Qfj.kW receives the ProviderType extra info and the column's data type code.
                // NonVersionedProviderType, in contrast, always holds the plain data type code.
                int providerType = Qfj.kW(columnInfo.GetExtraInfo("ProviderType"), columnInfo.GetDataType());
                dataRow["ProviderType"] = providerType;
                dataRow["NumericScale"] = columnInfo.GetScale();
                dataRow["NumericPrecision"] = columnInfo.GetPrecision();
                dataRow["CompactDataType"] = columnInfo.GetDataType();
                dataRow["CompactDataType"] = columnInfo.GetDataType();
                // Stores the ordinal plus one, so ordinal 0 becomes ORDINAL_POSITION 1.
                // ColumnOrdinal and Ordinal keep the raw value.
                dataRow["ORDINAL_POSITION"] = columnInfo.GetOrdinal() + 1;
                dataRow["TABLE_NAME"] = columnInfo.GetTableAlias();
                dataRow["COLUMN_NAME"] = columnInfo.GetColumnAlias();
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

        /// <summary>
        /// Maps an integer type code to the CLR type used for DataTable columns. Only codes 10, 11,
        /// 12 and 2 look at isUnsigned: 10 gives short or ushort, 11 gives int or uint, 12 gives
        /// long or ulong, and 2 gives sbyte unless unsigned, then byte. Codes 7 and 21 share
        /// decimal, 5 and 6 share DateTime, and 16 and 23 share string. Any code not listed throws
        /// SystemException.
        /// </summary>
        public static Type MapToClrType(int dataType, bool isUnsigned) {
            switch (dataType) {
            case -99:
                return typeof(object);
            case 3:
                return typeof(bool);
            case 10:
                if (isUnsigned)
                    return typeof(ushort);
                return typeof(short);
            case 11:
                if (isUnsigned)
                    return typeof(uint);
                return typeof(int);
            case 12:
                if (isUnsigned)
                    return typeof(ulong);
                return typeof(long);
            case 15:
                return typeof(float);
            case 8:
                return typeof(double);
            case 2:
                if (!isUnsigned)
                    return typeof(sbyte);
                return typeof(byte);
            case 7:
                return typeof(decimal);
            case 21:
                return typeof(decimal);
            case 6:
                return typeof(DateTime);
            case 23:
            case 16:
                return typeof(string);
            case 1:
                return typeof(byte[]);
            case 5:
                return typeof(DateTime);
            case 17:
                return typeof(TimeSpan);
            case 1001:
                return typeof(Type);
            case 9:
                return typeof(Guid);
            default:
                throw new SystemException(ErrorFactory.c("Invalid data type", Array.Empty<object>()));
            }
        }

        /// <summary>
        /// The signed form is used wherever no unsignedness is known, so code 2 yields sbyte here.
        /// </summary>
        public static Type MapToDefaultClrType(int dataType) {
            return MapToClrType(dataType, false);
        }

        /// <summary>
        /// Returns {length, size, scale}. With no length text, length is GetMaxLength's default and
        /// size is its normalized form. With length text, length is parsed, and size is that length
        /// minus one for codes 10, 11 and 12. Scale defaults through GetNormalizedScale and is then
        /// capped at size. Examples with neither text: code 11 gives 11, 10, 0; code 7 gives 30,
        /// 30, 6; code 6 gives 25, 25, 3.
        /// </summary>
        public static int[] GetTypeSizing(int dataType, string lengthText, string scaleText) {
            int size;
            int length;
            if (lengthText == null || lengthText.Length <= 0) {
                length = GetDefaultSize(dataType);
                size = GetClampedSize(dataType, length);
            }
            else {
                length = ProviderUtilities.ParseInt(lengthText);
                size = GetAdjustedScale(dataType, length);
            }
            int scale;
            if (scaleText == null || scaleText.Length <= 0) {
                scale = GetDefaultScale(dataType);
            }
            else {
                scale = ProviderUtilities.ParseInt(scaleText);
            }
            // This cap keeps scale from exceeding size. For example, code 7 with length text "5"
            // and scale text "8" gives size 5 and scale 5.
            scale = Math.Min(size, scale);
            return new int[3] {
                length,
                size,
                scale
            };
        }

        /// <summary>
        /// Keeps a length that lies in a per-code range starting at 1 and otherwise returns that
        /// code's fixed default. Zero and negative lengths therefore fall to the default, except in
        /// the default branch, where 0 is kept. Code 3 accepts up to 5 but defaults to 1. Codes 17
        /// and 6 grow their defaults by scale plus one when scale is positive: code 6 with scale 3
        /// gives 25 + 3 + 1 = 29, and code 17 gives 8 + 3 + 1 = 12.
        /// </summary>
        public static int GetMaxLength(int type, int length, int scale) {
            switch (type) {
            case 3:
                if (length > 0 && length <= 5)
                    return length;
                return 1;
            case 2:
                if (length > 0 && length <= 4)
                    return length;
                return 4;
            case 10:
                if (length > 0 && length <= 6)
                    return length;
                return 6;
            case 17:
                if (length > 0 && length <= 16)
                    return length;
                int timeLength = 8;
                if (scale > 0)
                    timeLength = timeLength + scale + 1;
                return timeLength;
            case 5:
                if (length > 0 && length <= 10)
                    return length;
                return 10;
            case 6:
                if (length > 0 && length <= 33)
                    return length;
                int dateTimeLength = 25;
                if (scale > 0)
                    dateTimeLength = dateTimeLength + scale + 1;
                return dateTimeLength;
            case 11:
                if (length > 0 && length <= 11)
                    return length;
                return 11;
            case 12:
                if (length > 0 && length <= 20)
                    return length;
                return 20;
            case 7:
                if (length > 0 && length <= 30)
                    return length;
                return 30;
            case 15:
                if (length > 0 && length <= 13)
                    return length;
                return 13;
            case 8:
                if (length > 0 && length <= 22)
                    return length;
                return 22;
            case 16:
                if (length > 0)
                    return length;
                return 2000;
            default:
                if (length >= 0)
                    return length;
                return 2000;
            }
        }

        /// <summary>
        /// Works like GetMaxLength with smaller caps. For codes 10, 11 and 12 the length is first
        /// reduced by one: code 11 with length 11 gives 10, and with length 1 gives 0, which is out
        /// of range and falls back to 10. For code 7 the input comes back unchanged whether or not
        /// it lies in 1..30. Code 16 and unlisted codes fall back to 255 rather than 2000.
        /// </summary>
        public static int GetNormalizedSize(int type, int length) {
            int size = length;
            switch (type) {
            case 3:
                if (size > 0 && size <= 5)
                    return size;
                return 1;
            case 2:
                if (size > 0 && size <= 3)
                    return size;
                return 3;
            case 10:
                size--;
                if (size > 0 && size <= 5)
                    return size;
                return 5;
            case 17:
                if (size > 0 && size <= 16)
                    return size;
                return 16;
            case 5:
                if (size > 0 && size <= 10)
                    return size;
                return 10;
            case 6:
                if (size > 0 && size <= 33)
                    return size;
                return 33;
            case 11:
                size--;
                if (size > 0 && size <= 10)
                    return size;
                return 10;
            case 12:
                size--;
                if (size > 0 && size <= 19)
                    return size;
                return 19;
            case 7:
                if (size > 0 && size <= 30)
                    return size;
                return length;
            case 15:
                if (size > 0 && size <= 7)
                    return size;
                return 7;
            case 8:
                if (size > 0 && size <= 15)
                    return size;
                return 15;
            case 16:
                if (size > 0)
                    return size;
                return 255;
            default:
                if (size >= 0)
                    return size;
                return 255;
            }
        }

        /// <summary>
        /// Codes 3, 5, 10, 11, 12 and 2 always get scale 0. Code 7 keeps 0..30 and defaults to 6.
        /// Codes 6 and 17 keep 1..7 and default to 3, so a scale of 0 there becomes 3. Other codes
        /// keep any non-negative scale and turn negatives into 0.
        /// </summary>
        public static int GetNormalizedScale(int type, int scale) {
            switch (type) {
            case 3:
            case 5:
            case 10:
            case 11:
            case 12:
            case 2:
                return 0;
            case 7:
                if (scale >= 0 && scale <= 30)
                    return scale;
                return 6;
            case 6:
            case 17:
                if (scale > 0 && scale <= 7)
                    return scale;
                return 3;
            default:
                if (scale >= 0)
                    return scale;
                return 0;
            }
        }

        /// <summary>
        /// -1 is outside every range in GetMaxLength, so this always yields the per-code default.
        /// With scale -1, codes 6 and 17 get no scale added.
        /// </summary>
        public static int GetDefaultSize(int type) {
            return GetMaxLength(type, -1, -1);
        }

        public static int GetClampedSize(int type, int length) {
            return GetNormalizedSize(type, length);
        }

        /// <summary>
        /// GetTypeSizing uses this on a parsed length. Codes 10, 11 and 12 get one less (11 becomes
        /// 10); everything else is returned as is, with no range check.
        /// </summary>
        public static int GetAdjustedScale(int type, int length) {
            switch (type) {
            case 10:
            case 11:
            case 12:
                return length - 1;
            default:
                return length;
            }
        }

        /// <summary>
        /// -1 lands in every fallback of GetNormalizedScale: 0 for most codes, 6 for code 7, and 3
        /// for codes 6 and 17.
        /// </summary>
        public static int GetDefaultScale(int dataType) {
            return GetNormalizedScale(dataType, -1);
        }

        /// <summary>
        /// Lists 15 codes. -99, 21 and 1001, which MapToClrType also accepts, are not among them.
        /// </summary>
        public static int[] GetSupportedTypeCodes() {
            return new int[15] {
                12,
                1,
                3,
                2,
                5,
                7,
                8,
                11,
                15,
                10,
                17,
                6,
                16,
                23,
                9
            };
        }

        /// <summary>
        /// Resolves a type name in order of preference. The extension's name wins when Qfj.Tk is
        /// false for it; a null extension skips this step. Next comes the column's own name,
        /// replaced by GetSqlTypeName(TimeConstants.nbU(text)) when TimeConstants.nbv(text) is
        /// true. Finally, when Qfj.Tk is true for the column's name, the result is GetSqlTypeName
        /// of the column's data type code.
        /// </summary>
        public static string GetDataTypeName(ColumnInfo columnInfo, IDataTypeExtension dataTypeExtension) {
            string text = null;
            if (dataTypeExtension != null) {
                text = dataTypeExtension.GetDataTypeName(columnInfo);
                if (!Qfj.Tk(text))
                    return text;
            }
            text = columnInfo.GetDataTypeName();
            if (!Qfj.Tk(text)) {
                if (TimeConstants.nbv(text))
                    text = GetSqlTypeName(TimeConstants.nbU(text));
            }
            else
                text = GetSqlTypeName(columnInfo.GetDataType());
            return text;
        }

        /// <summary>
        /// Unlike MapToClrType, this never throws: unlisted codes, including -99 and 1001, yield
        /// "unknown". Codes 7 and 21 get different names here, although both map to decimal in
        /// MapToClrType.
        /// </summary>
        public static string GetSqlTypeName(int type) {
            switch (type) {
            case 12:
                return "bigint";
            case 1:
                return "binary";
            case 3:
                return "bool";
            case 5:
                return "date";
            case 7:
                return "decimal";
            case 21:
                return "numeric";
            case 8:
                return "float";
            case 11:
                return "int";
            case 15:
                return "real";
            case 10:
                return "smallint";
            case 2:
                return "tinyint";
            case 17:
                return "time";
            case 6:
                return "datetime";
            case 16:
                return "varchar";
            case 23:
                return "char";
            case 9:
                return "uuid";
            default:
                return "unknown";
            }
        }

        /// <summary>
        /// DateParser values are converted via EA(), and an Unspecified kind is relabelled Local
        /// without shifting the clock value. A DateTime passes through unchanged. Anything else,
        /// null included, gives new DateTime(0L), which is DateTime.MinValue.
        /// </summary>
        public static DateTime ToDateTime(object value)
        {
            if (value is DateParser)
            {
                DateTime dateTime = ((DateParser)value).EA();
                if (dateTime.Kind == DateTimeKind.Unspecified)
                    dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
                return dateTime;
            }
            if (value is DateTime)
                return (DateTime)value;
            return new DateTime(0L);
        }

        /// <summary>
        /// Checks the value as DateParser, then TimeValue, then TimeSpan, then DateTime. A
        /// DateParser's ticks are reduced by a fixed offset before becoming a TimeSpan. A DateTime
        /// keeps only its time of day, so 14:30 on any day gives 14:30:00. Unmatched values, null
        /// included, give TimeSpan.Zero.
        /// </summary>
        public static TimeSpan ToTimeSpan(object value)
        {
            if (value is DateParser)
                return new TimeSpan(((DateParser)value).EA().Ticks - 621355968000000000L);
            if (value is TimeValue)
                return ((TimeValue)value).ToTimeSpan();
            if (value is TimeSpan)
                return (TimeSpan)value;
            if (value is DateTime)
                return ((DateTime)value).TimeOfDay;
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Accepts a Guid, a 16-byte array or a string. Any other input, including arrays of
        /// another length and null, returns default(Guid). A malformed string makes the Guid
        /// constructor throw FormatException.
        /// </summary>
        public static Guid ToGuid(object value) {
            if (value is Guid)
                return (Guid)value;
            if (value is byte[] && ((byte[])value).Length == 16) {
                // Bytes 0-3, 4-5 and 6-7 are read most significant first, so bytes 01 02 03 04 05
                // 06 give data1 0x01020304 and data2 0x0506. The remaining 8 bytes are copied as
                // they are.
                int data1 = (int)(4278190080L & (((byte[])value)[0] << 24)) | (16711680 & (((byte[])value)[1] << 16)) | (65280 & (((byte[])value)[2] << 8)) | (255 & ((byte[])value)[3]);
                int data2 = (65280 & (((byte[])value)[4] << 8)) | (255 & ((byte[])value)[5]);
                int data3 = (65280 & (((byte[])value)[6] << 8)) | (255 & ((byte[])value)[7]);
                byte[] array = new byte[8];
                Array.Copy((byte[])value, 8, array, 0, 8);
                return new Guid(data1, (short)data2, (short)data3, array);
            }
            if (value is string)
                return new Guid((string)value);
            return default(Guid);
        }

        /// <summary>
        /// Finds a column by name in the result set's metadata and returns its value. Returns null
        /// when the result set or its metadata is null, or when no column has that name. A new
        /// ColumnInfoCollection is built on every call. columnIndex is passed to GetValue as the
        /// second argument, after the found index.
        /// </summary>
        public static object GetColumnValue(IResultSet resultSet, string columnName, int columnIndex) {
            if (resultSet == null)
                return null;
            if (resultSet.GetMetadata() == null)
                return null;
            ColumnInfoCollection columns = new ColumnInfoCollection(resultSet.GetMetadata());
            int index = columns.IndexOfColumn(columnName, null);
            if (index > -1)
                return resultSet.GetValue(index, columnIndex);
            return null;
        }

        /// <summary>
        /// TimeConstants.l returns three sizing numbers for the type code on the context's
        /// connection. They are passed in order to ResultDataType together with the code.
        /// </summary>
        public static ResultDataType CreateResultDataType(FormulaEvaluationContext context, int dataType) {
            int[] sizing = TimeConstants.l(context.GetConnection(), dataType, (string)null, (string)null, (string)null, false);
            return new ResultDataType(dataType, sizing[0], sizing[1], sizing[2]);
        }
    }
    /// <summary>
    /// Turns the numeric Direction value of a parameter row into a mode string. 0 and 2 give INOUT,
    /// 1 gives IN, 3 and 4 give OUT, and 5 gives RETURN. Anything else, including the -1 fallback
    /// passed to Qfj.kW, gives IN.
    /// </summary>
    internal sealed class ParameterModeFormula : FormulaBase
    {
        /// <summary>
        /// Built on first use and then kept. SchemaBuilder holds a single static instance, so the
        /// type built for the first context's connection is reused for every later context.
        /// </summary>
        ResultDataType resultDataType = null;

        public override object Evaluate(FormulaEvaluationContext context, IResultSet result)
        {
            // The value is cast to string, so a non-null value of any other type throws
            // InvalidCastException.
            switch (Qfj.kW((string)SchemaBuilder.GetColumnValue(result, "Direction", 16), -1))
            {
                case 0: return "INOUT";
                case 1: return "IN";
                case 2: return "INOUT";
                case 3: return "OUT";
                case 4: return "OUT";
                case 5: return "RETURN";
                default: return "IN";
            }
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
        {
            if (resultDataType == null)
                resultDataType = SchemaBuilder.CreateResultDataType(context, 16);
            return resultDataType;
        }
    }
    /// <summary>
    /// Reads TableType from the current row. Returns BASE TABLE when Qfj.kC(tableType, "TABLE") is
    /// true, and otherwise returns the value unchanged, null included.
    /// </summary>
    internal sealed class TableTypeFormula : FormulaBase
    {
        /// <summary>
        /// Uses the same one-time caching as ParameterModeFormula, shared through SchemaBuilder's
        /// static tableTypeFormula.
        /// </summary>
        ResultDataType resultDataType = null;

        public override object Evaluate(FormulaEvaluationContext context, IResultSet result)
        {
            string tableType = (string)SchemaBuilder.GetColumnValue(result, "TableType", 16);
            if (Qfj.kC(tableType, "TABLE")) return "BASE TABLE";
            return tableType;
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext context)
        {
            if (resultDataType == null)
                resultDataType = SchemaBuilder.CreateResultDataType(context, 16);
            return resultDataType;
        }
    }
}
