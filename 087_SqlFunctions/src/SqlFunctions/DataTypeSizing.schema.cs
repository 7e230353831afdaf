// The columns of the GetSchema collections that AdoConnectionBase queries from the system tables or builds from rows, under
// the short names it reads them by (each name belongs to the collection method that passes it: h GetColumns, R GetTables,
// dfm QueryViews, dfo GetProcedures, dfp GetProcedureParameters, N GetViewColumns, dfr GetMetadataCollections,
// dfs GetRestrictions, p GetIndexes, M GetIndexColumns, dfq GetForeignKeys, F GetDataTypes, t GetReservedWords; It the type
// codes of GetDataTypes when the connection has no data type extension). Their content follows the readable twins in
// 090's src/OdbcProviderServices.cs's SchemaBuilder (ColumnsInfoSchemaColumns, TablesSchemaColumns,
// ViewsSchemaColumns, RoutinesSchemaColumns, ProcedureParametersSchemaColumns, ViewColumnsSchemaColumns,
// DataSourceInfoSchemaColumns, RestrictionsSchemaColumns, IndexesSchemaColumns, IndexColumnsSchemaColumns,
// ForeignKeysSchemaColumns, DataTypesSchemaColumns, ReservedWordsSchemaColumns, GetSupportedTypeCodes), which read the same
// system tables: a spec is (output name, source column or expression, width, type code), and a formula column names the
// formula that FormulaProvider makes (AdoConnectionBase writes it "Comment() as Name"; src/SqlFunctions/MetadataFormulas.cs).
namespace SqlFunctions
{
	internal static partial class DataTypeSizing
	{
		private static readonly EvdeFen.Sql.IFormula modeFormula = new ModeFormula();
		private static readonly EvdeFen.Sql.IFormula tableTypeFormula = new TableTypeFormula();
		private static readonly EvdeFen.Sql.IFormula columnNumericPrecisionFormula = new ColumnNumericPrecisionFormula();
		private static readonly EvdeFen.Sql.IFormula columnNumericScaleFormula = new ColumnNumericScaleFormula();
		private static readonly EvdeFen.Sql.IFormula columnDateTimePrecisionFormula = new ColumnDateTimePrecisionFormula();
		private static readonly EvdeFen.Sql.IFormula parameterNumericPrecisionFormula = new ProcedureParameterNumericPrecisionFormula();
		private static readonly EvdeFen.Sql.IFormula parameterNumericScaleFormula = new ProcedureParameterNumericScaleFormula();
		private static readonly EvdeFen.Sql.IFormula parameterDateTimePrecisionFormula = new ProcedureParameterDateTimePrecisionFormula();
		private static readonly EvdeFen.Sql.IFormula characterMaximumLengthFormula = new CharacterMaximumLengthFormula();
		private static readonly EvdeFen.Sql.IFormula characterSetNameFormula = new CharacterSetNameFormula();

		/// <summary>The alias of a data reader whose statement names no table (ConnectCommand), as 090's RESTCommand takes
		/// SchemaBuilder.SchemaTableName at the same place.</summary>
		public static readonly string DefaultAlias = "SchemaTable";

		/// <summary>Tables (sys_tables): TABLE becomes BASE TABLE.</summary>
		public static readonly ColumnSpec[] R = new ColumnSpec[] {
			new ColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("TABLE_NAME", "TableName", 255, 16),
			new ColumnSpec("TABLE_TYPE", "TableType", 255, 16, tableTypeFormula, "TableTypeFormula")
		};

		/// <summary>Views (sys_tables).</summary>
		public static readonly ColumnSpec[] dfm = new ColumnSpec[] {
			new ColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("TABLE_NAME", "TableName", 255, 16),
			new ColumnSpec("CHECK_OPTION", "'NONE'", 255, 16),
			new ColumnSpec("IS_UPDATEABLE", "CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END", 10, 16)
		};

		/// <summary>Columns (sys_tablecolumns): ORDINAL_POSITION counts from 1.</summary>
		public static readonly ColumnSpec[] h = new ColumnSpec[] {
			new ColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("TABLE_NAME", "TableName", 255, 16),
			new ColumnSpec("COLUMN_NAME", "ColumnName", 255, 16),
			new ColumnSpec("ORDINAL_POSITION", "CAST(EXPR(Ordinal + 1) AS INT)", 255, 11),
			new ColumnSpec("COLUMN_DEFAULT", "''", 255, 16),
			new ColumnSpec("IS_NULLABLE", "CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END", 255, 16),
			new ColumnSpec("DATA_TYPE", "DataTypeName", 255, 16),
			new ColumnSpec("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11, characterMaximumLengthFormula, "MetaDataCharacterMaximumLength"),
			new ColumnSpec("NUMERIC_PRECISION", "NumericPrecision", 255, 11, columnNumericPrecisionFormula, "MetaDataColumnNumericPrecision"),
			new ColumnSpec("NUMERIC_SCALE", "NumericScale", 255, 11, columnNumericScaleFormula, "MetaDataColumnNumericScale"),
			new ColumnSpec("DATETIME_PRECISION", "0", 255, 11, columnDateTimePrecisionFormula, "MetaDataColumnDateTimePrecision"),
			new ColumnSpec("CHARACTER_SET_NAME", "''", 255, 16, characterSetNameFormula, "MetaDataCharacterSetName"),
			new ColumnSpec("COLUMN_COMMENT", "Description", 255, 16),
			new ColumnSpec("IS_KEY", "IsKey", 255, 3),
			new ColumnSpec("IS_READONLY", "IsReadOnly", 255, 3),
			new ColumnSpec("PROVIDER_TYPE", "DataType", 255, 1001),
			new ColumnSpec("TableName", "TableName", 255, 16),
			new ColumnSpec("ColumnName", "ColumnName", 255, 16),
			new ColumnSpec("ColumnOrdinal", "Ordinal", 255, 11),
			new ColumnSpec("BaseServerName", "''", 255, 16),
			new ColumnSpec("BaseSchemaName", "''", 255, 16),
			new ColumnSpec("BaseCatalogName", "''", 255, 16),
			new ColumnSpec("BaseTableName", "''", 255, 16),
			new ColumnSpec("BaseColumnName", "''", 255, 16),
			new ColumnSpec("IsAutoIncrement", "CAST(IsAutoIncrement AS BOOL)", 255, 3),
			new ColumnSpec("ColumnSize", "Length", 255, 11),
			new ColumnSpec("IsUnique", "IsKey", 255, 3),
			new ColumnSpec("IsLong", "FALSE", 255, 3),
			new ColumnSpec("IsKey", "IsKey", 255, 3),
			new ColumnSpec("IsRowVersion", "FALSE", 255, 3),
			new ColumnSpec("DataType", "DataType", 255, 1001),
			new ColumnSpec("NonVersionedProviderType", "DataType", 255, 1001),
			new ColumnSpec("AllowDBNull", "IsNullable", 255, 3),
			new ColumnSpec("ProviderType", "DataType", 255, 1001),
			new ColumnSpec("IsExpression", "FALSE", 255, 3),
			new ColumnSpec("IsHidden", "IsHidden", 255, 3),
			new ColumnSpec("IsReadOnly", "IsReadOnly", 255, 3),
			new ColumnSpec("Description", "Description", 255, 16),
			new ColumnSpec("CompactDataType", "DataType", 255, 11),
			new ColumnSpec("NumericScale", "NumericScale", 255, 11),
			new ColumnSpec("NumericPrecision", "NumericPrecision", 255, 11)
		};

		/// <summary>ViewColumns (sys_tablecolumns): the columns of Columns, then VIEW_NAME.</summary>
		public static readonly ColumnSpec[] N = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(h, new ColumnSpec("VIEW_NAME", "TableName", 255, 16)));

		/// <summary>Procedures (sys_procedures).</summary>
		public static readonly ColumnSpec[] dfo = new ColumnSpec[] {
			new ColumnSpec("SPECIFIC_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("SPECIFIC_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("SPECIFIC_NAME", "SpecificName", 255, 16),
			new ColumnSpec("ROUTINE_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("ROUTINE_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("ROUTINE_NAME", "ProcedureName", 255, 16),
			new ColumnSpec("ROUTINE_TYPE", "ProcedureType", 255, 16)
		};

		/// <summary>ProcedureParameters (sys_procedureparameters): PARAMETER_MODE from Direction.</summary>
		public static readonly ColumnSpec[] dfp = new ColumnSpec[] {
			new ColumnSpec("SPECIFIC_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("SPECIFIC_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("SPECIFIC_NAME", "SpecificName", 255, 16),
			new ColumnSpec("ORDINAL_POSITION", "Ordinal", 255, 11),
			new ColumnSpec("PARAMETER_MODE", "Direction", 255, 16, modeFormula, "ModeFormula"),
			new ColumnSpec("PARAMETER_NAME", "ColumnName", 255, 16),
			new ColumnSpec("DATA_TYPE", "DataTypeName", 255, 16),
			new ColumnSpec("CHARACTER_MAXIMUM_LENGTH", "Length", 255, 11),
			new ColumnSpec("CHARACTER_SET_NAME", "''", 255, 16, characterSetNameFormula, "MetaDataCharacterSetName"),
			new ColumnSpec("NUMERIC_PRECISION", "NumericPrecision", 255, 11, parameterNumericPrecisionFormula, "MetaDataProcedureParameterNumericPrecision"),
			new ColumnSpec("NUMERIC_SCALE", "NumericScale", 255, 11, parameterNumericScaleFormula, "MetaDataProcedureParameterNumericScale"),
			new ColumnSpec("DATETIME_PRECISION", "''", 255, 11, parameterDateTimePrecisionFormula, "MetaDataProcedureParameterDateTimePrecision"),
			new ColumnSpec("PROCEDURE_DESCRIPTION", "Description", 255, 16),
			new ColumnSpec("PROVIDER_TYPE", "DataType", 255, 1001)
		};

		/// <summary>Indexes (sys_indexes).</summary>
		public static readonly ColumnSpec[] p = new ColumnSpec[] {
			new ColumnSpec("INDEX_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("INDEX_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("INDEX_NAME", "IndexName", 255, 16),
			new ColumnSpec("TABLE_NAME", "TableName", 255, 16),
			new ColumnSpec("UNIQUE", "IsUnique", 255, 3),
			new ColumnSpec("PRIMARY", "IsPrimary", 255, 3),
			new ColumnSpec("TYPE", "Type", 255, 10),
			new ColumnSpec("COMMENT", "NULL", 255, 16)
		};

		/// <summary>IndexColumns (sys_indexes): ORDINAL_POSITION counts from 1.</summary>
		public static readonly ColumnSpec[] M = new ColumnSpec[] {
			new ColumnSpec("INDEX_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("INDEX_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("INDEX_NAME", "IndexName", 255, 16),
			new ColumnSpec("TABLE_NAME", "TableName", 255, 16),
			new ColumnSpec("COLUMN_NAME", "ColumnName", 255, 16),
			new ColumnSpec("ORDINAL_POSITION", "CAST(EXPR(Ordinal_Position + 1) AS INT)", 255, 11),
			new ColumnSpec("SORT_ORDER", "SortOrder", 255, 16)
		};

		/// <summary>ForeignKeys (sys_foreignkeys).</summary>
		public static readonly ColumnSpec[] dfq = new ColumnSpec[] {
			new ColumnSpec("CONSTRAINT_CATALOG", "''", 255, 16),
			new ColumnSpec("CONSTRAINT_SCHEMA", "''", 255, 16),
			new ColumnSpec("CONSTRAINT_NAME", "ForeignKeyName", 255, 16),
			new ColumnSpec("TABLE_CATALOG", "CatalogName", 255, 16),
			new ColumnSpec("TABLE_SCHEMA", "SchemaName", 255, 16),
			new ColumnSpec("TABLE_NAME", "TableName", 255, 16),
			new ColumnSpec("CONSTRAINT_TYPE", "'FOREIGN KEY'", 255, 16),
			new ColumnSpec("IS_DEFERRABLE", "'NO'", 255, 16),
			new ColumnSpec("INITIALLY_DEFERRED", "'NO'", 255, 16),
			new ColumnSpec("ColumnName", "ColumnName", 255, 16),
			new ColumnSpec("ReferencedTableCatalog", "ReferencedCatalogName", 255, 16),
			new ColumnSpec("ReferencedTableSchema", "ReferencedSchemaName", 255, 16),
			new ColumnSpec("ReferencedTableName", "ReferencedTableName", 255, 16),
			new ColumnSpec("ReferencedColumn", "ReferencedColumnName", 255, 16)
		};

		/// <summary>MetaDataCollections, the rows of BuildMetadataCollectionRows.</summary>
		public static readonly ColumnSpec[] dfr = new ColumnSpec[] {
			new ColumnSpec("CollectionName", 255, 16),
			new ColumnSpec("NumberOfRestrictions", 255, 11),
			new ColumnSpec("NumberOfIdentifierParts", 255, 11)
		};

		/// <summary>Restrictions, the rows of BuildRestrictionRows.</summary>
		public static readonly ColumnSpec[] dfs = new ColumnSpec[] {
			new ColumnSpec("CollectionName", 255, 16),
			new ColumnSpec("RestrictionName", 255, 16),
			new ColumnSpec("RestrictionDefault", 255, 16),
			new ColumnSpec("RestrictionNumber", 255, 11)
		};

		/// <summary>ReservedWords, one word a row.</summary>
		public static readonly ColumnSpec[] t = new ColumnSpec[] {
			new ColumnSpec("ReservedWord", 255, 16)
		};

		/// <summary>DataTypes, in the order of BuildDataTypeRow.</summary>
		public static readonly ColumnSpec[] F = new ColumnSpec[] {
			new ColumnSpec("TypeName", 255, 16),
			new ColumnSpec("ProviderDbType", 255, 11),
			new ColumnSpec("ColumnSize", 255, 11),
			new ColumnSpec("CreateFormat", 255, 16),
			new ColumnSpec("CreateParameters", 255, 16),
			new ColumnSpec("DataType", 255, 16),
			new ColumnSpec("IsAutoIncrementable", 255, 3),
			new ColumnSpec("IsBestMatch", 255, 3),
			new ColumnSpec("IsCaseSensitive", 255, 3),
			new ColumnSpec("IsConcurrencyType", 255, 3),
			new ColumnSpec("IsFixedLength", 255, 3),
			new ColumnSpec("IsFixedPrecisionScale", 255, 3),
			new ColumnSpec("IsLiteralSupported", 255, 3),
			new ColumnSpec("IsLong", 255, 3),
			new ColumnSpec("IsNullable", 255, 3),
			new ColumnSpec("IsSearchable", 255, 3),
			new ColumnSpec("IsSearchableWithLike", 255, 3),
			new ColumnSpec("IsUnsigned", 255, 3),
			new ColumnSpec("LiteralPrefix", 255, 16),
			new ColumnSpec("LiteralSuffix", 255, 16),
			new ColumnSpec("MaximumScale", 255, 11),
			new ColumnSpec("MinimumScale", 255, 11)
		};

		/// <summary>The type codes listed when the connection has no data type extension (090 leaves 21 out too).</summary>
		public static int[] It()
		{
			return new int[] { 12, 1, 3, 2, 5, 7, 8, 11, 15, 10, 17, 6, 16, 23, 9 };
		}
	}
}
