/*
 * Serves catalog metadata as queryable system tables: sys_procedures, sys_functions,
 * sys_tablecolumns, sys_keycolumns, sys_primarykeys, sys_foreignkeys and sys_procedureparameters.
 * Every class follows one pattern: Initialize fills Columns with fixed columns at the indices
 * named by its static fields, appends any custom columns, then calls base.Initialize. QueryRows
 * reads filter values from the SQL statement and parameters, asks the ODataConnection2 behind the
 * MetadataConnection for metadata objects, filters them and turns each one into a row of text
 * values. QueryRows reads Columns, so Initialize must run first. An exception is rethrown only
 * when ShouldSuppressError returns true; otherwise it is swallowed, leaving empty or partial
 * results.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace ODataProvider
{

/// <summary>
/// Lists procedures with their catalog, schema, name, description, type and specific name; the
/// optional ProcedureType filter is applied here after the connection returns its list.
/// </summary>
internal sealed class ProceduresTable : SystemTable {
  /// <summary>
  /// Fixed column positions, used both as indices into Columns and as slots in each row's
  /// ObjectList; they must stay contiguous from 0 to ColumnOffset - 1.
  /// </summary>
  public static readonly int CatalogNameColumn = 0;
  public static readonly int SchemaNameColumn = 1;
  public static readonly int ProcedureNameColumn = 2;
  public static readonly int DescriptionColumn = 3;
  public static readonly int ProcedureTypeColumn = 4;
  public static readonly int SpecificNameColumn = 5;

  public ProceduresTable():base("sys_procedures") {
  }

  public override void Initialize(){
    // ColumnOffset equals the number of fixed columns, so custom columns loaded from
    // DbOptions.CustomizedProcedures take indices 6 and up; with two custom columns, Columns has
    // length 8.
    this.ColumnOffset = 6;
    this.ColumnDefinitions = this.LoadCustomColumns(DbOptions.CustomizedProcedures);
    this.Columns = new ColumnInfo[this.ColumnOffset + this.ColumnDefinitions.Length];
    this.Columns[CatalogNameColumn] = this.CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
    this.Columns[SchemaNameColumn] = this.CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
    this.Columns[ProcedureNameColumn] = this.CreateStringColumn(ProcedureNameColumn, "ProcedureName", 255);
    this.Columns[DescriptionColumn] = this.CreateStringColumn(DescriptionColumn, "Description", 512);
    this.Columns[ProcedureTypeColumn] = this.CreateStringColumn(ProcedureTypeColumn, "ProcedureType", 512);
    this.Columns[SpecificNameColumn] = this.CreateStringColumn(SpecificNameColumn, "SpecificName", 255);
    // Called only after every fixed slot is filled, so the base class sees the complete Columns
    // array.
    base.Initialize();
  }

  public override ItemList2<DataRow2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
    // The cast chain requires access to be a MetadataConnection whose connection is an
    // ODataConnection2; any other type throws InvalidCastException before any filtering happens.
    ODataConnection2 connection = (ODataConnection2)((MetadataConnection)access).GetConnection();
    string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
    string schema = this.GetFilterValue(statement, "SchemaName", parameters);
    string procedure = this.GetFilterValue(statement, "ProcedureName", parameters);
    // The type filter is not sent to the connection; it is checked per row below, and a null value
    // means no type restriction.
    string type = this.GetFilterValue(statement, "ProcedureType", parameters);
    // The flag values are fixed except two: IsActive comes from the connection's
    // ExpandCatalogSchemas option and IsHighlighted from the application's SortProcedures setting,
    // both defaulting to true.
    TableFlags flags = new TableFlags();
    flags.IsActive = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
    flags.IsPersistent = false;
    flags.IsCollapsed = true;
    flags.IsHighlighted = AppConfig.Instance.GetConfigAsBoolean(DbOptions.SortProcedures, true);
    SpInfo[] procedures = null;
    try {
      procedures = connection.GetProcedureInfos(catalog, schema, procedure, flags);
    } catch (System.Exception ex) {
      // A true result rethrows the exception; a false result swallows it, procedures stays null
      // and the method returns an empty list.
      if (this.ShouldSuppressError(access, ex)) {
        throw;
      }
    }
    if (procedures == null) {
      return new ItemList2<DataRow2>();
    }
    ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
    for (int i = 0; i < procedures.Length; i++) {
      SpInfo info = procedures[i];
      // The list is sized to the whole column count, custom columns included, so slots from
      // ColumnOffset upward exist when the extra info is applied.
      ObjectList values = new ObjectList(this.Columns.Length);
      values.EnsureCapacity(this.Columns.Length);
      // Compares case-insensitively, so a filter of "function" keeps a procedure whose type is
      // "FUNCTION"; rows that fail the test are skipped, but their ObjectList has already been
      // allocated.
      if (type == null || StringUtil.EqualsIgnoreCase(type, info.GetProcedureType())) {
        values.Set(CatalogNameColumn, info.GetCatalogName());
        values.Set(SchemaNameColumn, info.GetSchemaName());
        values.Set(ProcedureNameColumn, info.GetProcedureName());
        values.Set(DescriptionColumn, info.GetDescription());
        values.Set(ProcedureTypeColumn, info.GetProcedureType());
        // When the metadata has no specific name, the procedure name is used instead, so the
        // SpecificName column is null only when both are null.
        string specificName = info.GetSpecificName();
        if (specificName == null) {
          specificName = info.GetProcedureName();
        }
        values.Set(SpecificNameColumn, specificName);
        this.ApplyExtraInfo(values, (IExtraInfo)info);
        // Each row is a RowDescriptor over this table's ColumnIndex and the filled values, wrapped
        // in an ODataEntryDocument with an empty name and read through an ODataEntryReader.
        DataRow2 row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
        true);
        rows.Add(row);
      }
    }
    return rows;
  }

}

/// <summary>
/// Lists functions in the same shape as the procedures table, but reads them through
/// GetFunctionInfos, has no type filter and sets an integer FunctionType column.
/// </summary>
internal sealed class FunctionsTable : SystemTable {
  public static readonly int CatalogNameColumn = 0;
  public static readonly int SchemaNameColumn = 1;
  public static readonly int FunctionNameColumn = 2;
  public static readonly int DescriptionColumn = 3;
  public static readonly int FunctionTypeColumn = 4;
  public static readonly int SpecificNameColumn = 5;

  public FunctionsTable():base("sys_functions") {
  }

  public override void Initialize(){
    this.ColumnOffset = 6;
    // Custom columns come from the same DbOptions.CustomizedProcedures setting that the procedures
    // table uses, so both tables get the same extra columns after index 5.
    this.ColumnDefinitions = this.LoadCustomColumns(DbOptions.CustomizedProcedures);
    this.Columns = new ColumnInfo[this.ColumnOffset + this.ColumnDefinitions.Length];
    this.Columns[CatalogNameColumn] = this.CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
    this.Columns[SchemaNameColumn] = this.CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
    this.Columns[FunctionNameColumn] = this.CreateStringColumn(FunctionNameColumn, "FunctionName", 255);
    this.Columns[DescriptionColumn] = this.CreateStringColumn(DescriptionColumn, "Description", 512);
    // Unlike ProcedureType in the procedures table, FunctionType is declared as an integer column.
    this.Columns[FunctionTypeColumn] = this.CreateIntColumn(FunctionTypeColumn, "FunctionType");
    this.Columns[SpecificNameColumn] = this.CreateStringColumn(SpecificNameColumn, "SpecificName", 255);
    base.Initialize();
  }

  public override ItemList2<DataRow2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
    ODataConnection2 connection = (ODataConnection2)((MetadataConnection)access).GetConnection();
    string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
    string schema = this.GetFilterValue(statement, "SchemaName", parameters);
    string function = this.GetFilterValue(statement, "FunctionName", parameters);
    // These flags use IndexFlags; IsAttached follows ExpandCatalogSchemas and IsLoaded follows
    // SortProcedures, both defaulting to true, and the other two are fixed.
    IndexFlags flags = new IndexFlags();
    flags.IsAttached = connection.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
    flags.IsCached = false;
    flags.IsDetached = true;
    flags.IsLoaded = AppConfig.Instance.GetConfigAsBoolean(DbOptions.SortProcedures, true);
    SpInfo[] functions = null;
    try {
      functions = connection.GetFunctionInfos(catalog, schema, function, flags);
    } catch (System.Exception ex) {
      // A true result rethrows; otherwise the error is dropped, functions stays null and an empty
      // list is returned.
      if (this.ShouldSuppressError(access, ex)) {
        throw;
      }
    }
    if (functions == null) {
      return new ItemList2<DataRow2>();
    }
    ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
    // Every returned function becomes a row; the only filtering is whatever the connection applied
    // for catalog, schema and name.
    for (int i = 0; i < functions.Length; i++) {
      SpInfo info = functions[i];
      ObjectList values = new ObjectList(this.Columns.Length);
      values.EnsureCapacity(this.Columns.Length);
      values.Set(CatalogNameColumn, info.GetCatalogName());
      values.Set(SchemaNameColumn, info.GetSchemaName());
      // The function name is read through GetProcedureName, the same accessor the procedures table
      // uses.
      values.Set(FunctionNameColumn, info.GetProcedureName());
      values.Set(DescriptionColumn, info.GetDescription());
      // Every row gets the text "1" as its FunctionType, whatever the metadata holds.
      values.Set(FunctionTypeColumn, "1");
      // No fallback here: a missing specific name stays null, unlike in the procedures and
      // parameters tables.
      values.Set(SpecificNameColumn, info.GetSpecificName());
      this.ApplyExtraInfo(values, (IExtraInfo)info);
      DataRow2 row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
      true);
      rows.Add(row);
    }
    return rows;
  }

}

/// <summary>
/// Lists columns of tables, built from one or more catalog, schema and table combinations, then
/// filtered for pseudo columns and keys, and numbered either by the metadata ordinal or by a
/// per-table counter.
/// </summary>
internal sealed class TableColumnsTable : SystemTable {
  public static readonly int CatalogNameColumn = 0;
  public static readonly int SchemaNameColumn = 1;
  public static readonly int TableNameColumn = 2;
  public static readonly int ColumnNameColumn = 3;
  public static readonly int DataTypeColumn = 4;
  public static readonly int DataTypeNameColumn = 5;
  public static readonly int LengthColumn = 6;
  public static readonly int DisplaySizeColumn = 7;
  public static readonly int NumericScaleColumn = 8;
  public static readonly int IsNullableColumn = 9;
  public static readonly int DescriptionColumn = 10;
  public static readonly int OrdinalColumn = 11;
  public static readonly int IsAutoIncrementColumn = 12;
  public static readonly int IsGeneratedColumn = 13;
  public static readonly int IsReadOnlyColumn = 14;
  public static readonly int IsKeyColumn = 15;
  public static readonly int NumericPrecisionColumn = 16;
  public static readonly int IsHiddenColumn = 17;
  public static readonly int IsArrayColumn = 18;
  /// <summary>
  /// This index holds the column exposed as IsPseudoColumn; it is both an output flag and a filter
  /// read by QueryRows.
  /// </summary>
  public static readonly int PseudoFlagColumn = 19;
  public static readonly int IsOdbcTypeCodeColumn = 20;

  public TableColumnsTable():base("sys_tablecolumns") {
  }

  public override void Initialize(){
    // Twenty-one fixed columns (indices 0 to 20); custom columns from CustomizedSysTableColumns
    // follow from index 21.
    this.ColumnOffset = 21;
    this.ColumnDefinitions = this.LoadCustomColumns(DbOptions.CustomizedSysTableColumns);
    this.Columns = new ColumnInfo[this.ColumnOffset + this.ColumnDefinitions.Length];
    this.Columns[CatalogNameColumn] = this.CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
    this.Columns[SchemaNameColumn] = this.CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
    this.Columns[TableNameColumn] = this.CreateStringColumn(TableNameColumn, "TableName", 512);
    this.Columns[ColumnNameColumn] = this.CreateStringColumn(ColumnNameColumn, "ColumnName", 512);
    this.Columns[DataTypeColumn] = this.CreateIntColumn(DataTypeColumn, "DataType");
    this.Columns[DataTypeNameColumn] = this.CreateStringColumn(DataTypeNameColumn, "DataTypeName", 32);
    this.Columns[LengthColumn] = this.CreateIntColumn(LengthColumn, "Length");
    this.Columns[DisplaySizeColumn] = this.CreateIntColumn(DisplaySizeColumn, "DisplaySize");
    this.Columns[NumericScaleColumn] = this.CreateIntColumn(NumericScaleColumn, "NumericScale");
    this.Columns[IsNullableColumn] = this.CreateBitColumn(IsNullableColumn, "IsNullable");
    this.Columns[DescriptionColumn] = this.CreateStringColumn(DescriptionColumn, "Description", 1024);
    this.Columns[OrdinalColumn] = this.CreateIntColumn(OrdinalColumn, "Ordinal");
    this.Columns[IsAutoIncrementColumn] = this.CreateBitColumn(IsAutoIncrementColumn, "IsAutoIncrement");
    this.Columns[IsGeneratedColumn] = this.CreateBitColumn(IsGeneratedColumn, "IsGeneratedColumn");
    this.Columns[IsReadOnlyColumn] = this.CreateBitColumn(IsReadOnlyColumn, "IsReadOnly");
    this.Columns[IsKeyColumn] = this.CreateBitColumn(IsKeyColumn, "IsKey");
    this.Columns[NumericPrecisionColumn] = this.CreateIntColumn(NumericPrecisionColumn, "NumericPrecision");
    this.Columns[IsHiddenColumn] = this.CreateBitColumn(IsHiddenColumn, "IsHidden");
    this.Columns[IsArrayColumn] = this.CreateBitColumn(IsArrayColumn, "IsArray");
    // IsPseudoColumn and IsOdbcTypeCode are built with CreateColumn and a true argument instead of
    // the typed helpers used for the other columns; both names are also read as filter inputs
    // below.
    this.Columns[PseudoFlagColumn] = this.CreateColumn(PseudoFlagColumn, "IsPseudoColumn", true);
    this.Columns[IsOdbcTypeCodeColumn] = this.CreateColumn(IsOdbcTypeCodeColumn, "IsOdbcTypeCode", true);
    base.Initialize();
  }

  public override ItemList2<DataRow2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
    ODataConnection2 connection = (ODataConnection2)((MetadataConnection)access).GetConnection();
    // When true, scale and precision are written even when they are negative, such as -1.
    bool allowNegative = connection.GetBoolOption(DbOptions.SupportsNegativePrecisionScale, false);
    // With exact filters, each of catalog, schema and table becomes a one-element array holding
    // the single filter value, possibly null; otherwise GetCriteriaValues may return several
    // values per name.
    bool singleValues = HashUtil.UsesExactFilter(connection, "Columns");
    string[] catalogs = singleValues ? new string[]{this.GetFilterValue(statement, "CatalogName", parameters)} :
    this.GetCriteriaValues(statement, "CatalogName", parameters);
    string[] schemas = singleValues ? new string[]{this.GetFilterValue(statement, "SchemaName", parameters)} :
    this.GetCriteriaValues(statement, "SchemaName", parameters);
    string[] tables = singleValues ? new string[]{this.GetFilterValue(statement, "TableName", parameters)} :
    this.GetCriteriaValues(statement, "TableName", parameters);
    // The column name stays a single value and is passed to the connection for every combination.
    string column = this.GetFilterValue(statement, "ColumnName", parameters);
    // The three boolean filters default to false when absent or unparsable, so by default pseudo
    // columns go through the Matches check below, non-key columns are kept and native type codes
    // are returned.
    bool isPseudoColumn = StringUtil.ParseBool(this.GetFilterValue(statement, "IsPseudoColumn", parameters), false);
    bool keysOnly = StringUtil.ParseBool(this.GetFilterValue(statement, "IsKey", parameters), false);
    bool isOdbcTypeCode = StringUtil.ParseBool(this.GetFilterValue(statement, "IsOdbcTypeCode", parameters), false);
    // Fixed flag values passed to GetColumnInfosCore; IsNullable is set only when the connection
    // property ShowAPICallColumn is true.
    FieldFlags flags = new FieldFlags();
    flags.IsSearchable = true;
    flags.IsEditable = false;
    flags.IsVisibleInList = true;
    flags.IsUnique = true;
    if (connection.GetBoolProperty("ShowAPICallColumn", false)) {
      flags.IsNullable = true;
    }
    // Defaults to true, in which case the Ordinal column is taken from the metadata; false
    // switches to the per-table counter below.
    bool naturalOrdinal = connection.GetBoolProperty("NaturalColumnOrdinal", true);
    ColumnSet columns = new ColumnSet();
    // Each combination is a string array read as catalog, schema and table at indices 0, 1 and 2,
    // and each one is fetched with its own call.
    ItemList2<string[]> combinations = this.CombineValues(catalogs, schemas, tables);
    for (int i = 0; i < combinations.Size(); i++) {
      string[] names = combinations.Get(i);
      // The try sits inside the loop, so a swallowed error for one combination skips only that
      // combination and columns gathered from the others are kept.
      try {
        columns.AddAll(connection.GetColumnInfosCore(names[0], names[1], names[2], column, flags));
      } catch (System.Exception ex) {
        if (this.ShouldSuppressError(access, ex)) {
          throw;
        }
      }
    }
    // No columns from any combination gives an empty list before the pseudo column set and state
    // manager are fetched.
    if (columns.Size() == 0) {
      return new ItemList2<DataRow2>();
    }
    PseudoColumnSet pseudoColumns = connection.GetPseudoColumnSet();
    // The map exists only when naturalOrdinal is false; it is read and written only in that
    // branch, so the null value is never dereferenced.
    KeyValueMap<string, int> ordinals = null;
    if (!naturalOrdinal) {
      ordinals = new KeyValueMap<string, int>();
    }
    ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
    // Supplies display sizes through GetDisplaySize for rows that have a size.
    PrecisionCalculator precision = connection.GetStateManager();
    for (int i0 = 0; i0 < columns.Size(); i0++) {
      // Assumes the ColumnSet can be cast to ColumnInfoList<ColumnInfo>; a different runtime type
      // throws InvalidCastException here.
      ColumnInfo info = ((ColumnInfoList<ColumnInfo>)columns).Get(i0);
      string tableName = info.GetTableName();
      string columnName = info.GetColumnName();
      // A column counts as pseudo only when its IsPseudoColumn extra info parses as true; missing
      // or unparsable values mean false.
      bool pseudo = StringUtil.ParseBool(info.GetExtraInfo("IsPseudoColumn"), false);
      // With the IsPseudoColumn filter true, only pseudo columns remain; otherwise ordinary
      // columns always remain and a pseudo column remains only when the connection's pseudo column
      // set matches its table and column name.
      if (isPseudoColumn) {
        if (!pseudo) continue;
      } else {
        if (pseudo && !pseudoColumns.Matches(tableName, columnName)) continue;
      }
      // The local key test also counts a column with a non-blank reference, so it is broader than
      // the IsKey column written below, which uses GetIsKey alone.
      bool isKey = info.GetIsKey() || !StringUtil.IsNullOrWhiteSpace(info.GetReference());
      // With the IsKey filter set, a column that is neither a key nor has a reference is dropped,
      // so rows with IsKey "false" can still appear through their reference.
      if (keysOnly) {
        if (!isKey) continue;
      }
      int dataType = info.GetDataType();
      string typeName = TypeNameResolver.GetTypeName(info, connection.GetDataTypeExtension());
      int size = info.GetColumnSize();
      int scale = info.GetScale();
      bool isArray = StringUtil.ParseBool(info.GetExtraInfo("IsArray"), false);
      ObjectList values = new ObjectList(this.Columns.Length);
      values.EnsureCapacity(this.Columns.Length);
      values.Set(CatalogNameColumn, info.GetCatalogName());
      values.Set(SchemaNameColumn, info.GetSchemaName());
      values.Set(TableNameColumn, tableName);
      values.Set(ColumnNameColumn, columnName);
      // When the IsOdbcTypeCode filter is true, the native data type is passed through
      // MapToJdbcType before it is written as text.
      values.Set(DataTypeColumn, ToText(isOdbcTypeCode ? this.MapToJdbcType(dataType) : dataType));
      values.Set(DataTypeNameColumn, typeName);
      // Length and DisplaySize are left unset for a size of -1 or lower; for a size of 50, Length
      // is "50" and DisplaySize is whatever GetDisplaySize returns for that type, size and key
      // test.
      if (size > -1) {
        values.Set(LengthColumn, ToText(size));
        values.Set(DisplaySizeColumn, ToText(precision.GetDisplaySize(dataType, size, isKey)));
      }
      // The non-short-circuit OR evaluates both sides; scale is written when it is 0 or more, or
      // when negative values are allowed, so -1 with allowNegative false leaves NumericScale
      // unset.
      if (scale > -1 | allowNegative) {
        values.Set(NumericScaleColumn, ToText(scale));
      }
      values.Set(IsNullableColumn, info.GetIsNullable() ? "true" : "false");
      values.Set(DescriptionColumn, info.GetDescription());
      // The counter branch increments per catalog, schema and table key and starts at 0, so three
      // kept columns of one table get 0, 1 and 2. Rows skipped by the filters above never reach
      // it, so the numbering has no gaps.
      int value = 0;
      if (naturalOrdinal) {
        value = info.GetOrdinal();
      } else {
        // Columns share a counter only when their catalog, schema and table give the same cache
        // key.
        string key = MetadataCache2.BuildCacheKey(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
        if (ordinals.ContainsKey(key)) {
          value = ordinals.Get(key) + 1;
        } else {
          value = 0;
        }

        ordinals.Put(key, value);
      }
      values.Set(OrdinalColumn, ToText(value));
      values.Set(IsAutoIncrementColumn, info.GetIsAutoIncrement() ? "true" : "false");
      values.Set(IsGeneratedColumn, info.GetIsDbGenerated() ? "true" : "false");
      values.Set(IsReadOnlyColumn, info.GetIsReadonly() ? "true" : "false");
      // Written from GetIsKey alone, not from the broader local key test that also counts
      // references.
      values.Set(IsKeyColumn, info.GetIsKey() ? "true" : "false");
      // Precision follows the same rule as scale: written when it is 0 or more, or when negative
      // values are allowed.
      if (info.GetPrecision() > -1 | allowNegative) {
        values.Set(NumericPrecisionColumn, ToText(info.GetPrecision()));
      }
      values.Set(IsHiddenColumn, info.GetIsHidden() ? "true" : "false");
      values.Set(IsArrayColumn, isArray ? "true" : "false");
      values.Set(PseudoFlagColumn, pseudo ? "true" : "false");
      this.ApplyExtraInfo(values, (IExtraInfo)info);
      DataRow2 row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
      true);
      rows.Add(row);
    }
    return rows;
  }

  /// <summary>
  /// Formats the integer as decimal text, for example 42 becomes "42" and -1 becomes "-1".
  /// </summary>
  static string ToText(int value) {
    return string.Concat(value);
  }

}

/// <summary>
/// Returns primary key columns and foreign key columns in one list, primary key rows first, with
/// IsKey and IsForeignKey telling them apart and the referenced columns filled only for foreign
/// keys.
/// </summary>
internal sealed class KeyColumnsTable : SystemTable {
  public static readonly int CatalogNameColumn = 0;
  public static readonly int SchemaNameColumn = 1;
  public static readonly int TableNameColumn = 2;
  public static readonly int ColumnNameColumn = 3;
  public static readonly int IsKeyColumn = 4;
  public static readonly int IsForeignKeyColumn = 5;
  public static readonly int PrimaryKeyNameColumn = 6;
  public static readonly int ForeignKeyNameColumn = 7;
  public static readonly int ReferencedCatalogNameColumn = 8;
  public static readonly int ReferencedSchemaNameColumn = 9;
  public static readonly int ReferencedTableNameColumn = 10;
  public static readonly int ReferencedColumnNameColumn = 11;

  public KeyColumnsTable():base("sys_keycolumns") {
  }

  public override void Initialize(){
    this.ColumnOffset = 12;
    // No custom columns, so the table has exactly the twelve fixed columns.
    this.ColumnDefinitions = new ColumnDefinition[0];
    this.Columns = new ColumnInfo[this.ColumnOffset + this.ColumnDefinitions.Length];
    this.Columns[CatalogNameColumn] = this.CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
    this.Columns[SchemaNameColumn] = this.CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
    this.Columns[TableNameColumn] = this.CreateStringColumn(TableNameColumn, "TableName", 512);
    this.Columns[ColumnNameColumn] = this.CreateStringColumn(ColumnNameColumn, "ColumnName", 512);
    this.Columns[IsKeyColumn] = this.CreateBitColumn(IsKeyColumn, "IsKey");
    this.Columns[IsForeignKeyColumn] = this.CreateBitColumn(IsForeignKeyColumn, "IsForeignKey");
    this.Columns[PrimaryKeyNameColumn] = this.CreateStringColumn(PrimaryKeyNameColumn, "PrimaryKeyName", 255);
    this.Columns[ForeignKeyNameColumn] = this.CreateStringColumn(ForeignKeyNameColumn, "ForeignKeyName", 255);
    this.Columns[ReferencedCatalogNameColumn] = this.CreateStringColumn(ReferencedCatalogNameColumn, "ReferencedCatalogName", 512);
    this.Columns[ReferencedSchemaNameColumn] = this.CreateStringColumn(ReferencedSchemaNameColumn, "ReferencedSchemaName", 512);
    this.Columns[ReferencedTableNameColumn] = this.CreateStringColumn(ReferencedTableNameColumn, "ReferencedTableName", 512);
    this.Columns[ReferencedColumnNameColumn] = this.CreateStringColumn(ReferencedColumnNameColumn, "ReferencedColumnName", 512);
    base.Initialize();
  }

  public override ItemList2<DataRow2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
    ODataConnection2 connection = (ODataConnection2)((MetadataConnection)access).GetConnection();
    string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
    string schema = this.GetFilterValue(statement, "SchemaName", parameters);
    string table = this.GetFilterValue(statement, "TableName", parameters);
    ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
    // A temporary table name short-circuits to an empty list without calling the connection.
    if (!StringUtil.IsNullOrWhiteSpace(table)) {
      if (EvdeFen.Sql.SqlUtilities.IsTempTable(table)) {
        return rows;
      }
    }
    // The ColumnName filter applies only to primary key rows; foreign key rows below are not
    // filtered by column.
    FilterValues columnFilter = this.GetFilterValues(statement, "ColumnName", parameters);
    string isForeignKey = this.GetFilterValue(statement, "IsForeignKey", parameters);
    string isKey = this.GetFilterValue(statement, "IsKey", parameters);
    // Both filters given: each is parsed with a default of false. Only IsForeignKey given: keys
    // are excluded. Only IsKey given: foreign keys are excluded and IsKey defaults to true if
    // unparsable. Neither given: both are included. For example IsKey = 'true' alone returns
    // primary key rows only.
    bool includeForeignKeys, includeKeys;
    if (isForeignKey != null && isKey != null) {
      includeForeignKeys = StringUtil.ParseBool(isForeignKey, false);
      includeKeys = StringUtil.ParseBool(isKey, false);
    } else {
      if (isForeignKey != null && isKey == null) {
        includeForeignKeys = StringUtil.ParseBool(isForeignKey, false);
        includeKeys = false;
      } else {
        if (isForeignKey == null && isKey != null) {
          includeForeignKeys = false;
          includeKeys = StringUtil.ParseBool(isKey, true);
        } else {
          includeForeignKeys = true;
          includeKeys = true;
        }
      }
    }

    // One row variable is reused by both loops; each iteration assigns a new row before adding it.
    DataRow2 row;
    if (includeKeys) {
      // Fixed flags for GetPrimaryKeyInfos; PrimaryKeysTable sets only IsSelected, so the two
      // tables can ask the connection for different key sets.
      RowFlags flags = new RowFlags();
      flags.IsExpanded = true;
      flags.IsLocked = false;
      flags.IsDirty = true;
      flags.IsSelected = true;
      // The try wraps the whole loop, so a swallowed error partway through keeps the primary key
      // rows already added and the foreign key part still runs.
      try {
        PrimaryKeyInfo[] primaryKeys = connection.GetPrimaryKeyInfos(catalog, schema, table, flags);
        if (primaryKeys != null) {
          for (int i = 0; i < primaryKeys.Length; i++) {
            PrimaryKeyInfo key = primaryKeys[i];
            // A pattern takes precedence over a plain value; with no pattern, a value keeps only
            // the case-insensitive exact name match, and with neither every key column is kept.
            if (columnFilter.Pattern != null) {
              if (StringUtil.MatchesPattern(columnFilter.Pattern, key.GetColumnName())) {
              } else {
                continue;
              }
            } else {
              if (columnFilter.Value != null && !StringUtil.EqualsIgnoreCase(columnFilter.Value, key.GetColumnName())) {
                continue;
              }
            }

            ObjectList values = new ObjectList(this.Columns.Length);
            values.EnsureCapacity(this.Columns.Length);
            values.Set(CatalogNameColumn, key.GetCatalogName());
            values.Set(SchemaNameColumn, key.GetSchemaName());
            values.Set(TableNameColumn, key.GetTableName());
            values.Set(ColumnNameColumn, key.GetColumnName());
            // Primary key rows carry IsKey true, IsForeignKey false, the key name, and nulls in
            // all foreign key and referenced columns.
            values.Set(IsKeyColumn, "true");
            values.Set(IsForeignKeyColumn, "false");
            values.Set(PrimaryKeyNameColumn, key.GetKeyName());
            values.Set(ForeignKeyNameColumn, null);
            values.Set(ReferencedCatalogNameColumn, null);
            values.Set(ReferencedSchemaNameColumn, null);
            values.Set(ReferencedTableNameColumn, null);
            values.Set(ReferencedColumnNameColumn, null);
            this.ApplyExtraInfo(values, (IExtraInfo)key);
            row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
            true);
            rows.Add(row);
          }
        }
      } catch (System.Exception ex) {
        if (this.ShouldSuppressError(access, ex)) {
          throw;
        }
      }
    }
    if (includeForeignKeys) {
      try {
        // Foreign keys are always requested with type 1, the same type ForeignKeysTable uses for
        // its import case, and the null check is folded into the loop condition.
        ForeignKeyInfo[] foreignKeys = connection.GetForeignKeyInfos(catalog, schema, table, 1);
        for (int i = 0; foreignKeys != null && i < foreignKeys.Length; i++) {
          ForeignKeyInfo key = foreignKeys[i];
          ObjectList values = new ObjectList(this.Columns.Length);
          values.EnsureCapacity(this.Columns.Length);
          values.Set(CatalogNameColumn, key.GetFkCatalogName());
          values.Set(SchemaNameColumn, key.GetFkSchemaName());
          values.Set(TableNameColumn, key.GetFkTableName());
          values.Set(ColumnNameColumn, key.GetFkColumnName());
          values.Set(IsKeyColumn, "false");
          values.Set(IsForeignKeyColumn, "true");
          values.Set(PrimaryKeyNameColumn, key.GetPkName());
          values.Set(ForeignKeyNameColumn, key.GetFkName());
          string pkCatalog = key.GetPkCatalogName();
          // A referenced catalog or schema missing from the metadata is filled with the
          // connection's own catalog or schema name.
          values.Set(ReferencedCatalogNameColumn, pkCatalog != null ? pkCatalog : connection.GetCatalogName());
          string pkSchema = key.GetPkSchemaName();
          values.Set(ReferencedSchemaNameColumn, pkSchema != null ? pkSchema : connection.GetSchemaName());
          values.Set(ReferencedTableNameColumn, key.GetPkTableName());
          values.Set(ReferencedColumnNameColumn, key.GetPkColumnName());
          this.ApplyExtraInfo(values, (IExtraInfo)key);
          row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
          true);
          rows.Add(row);
        }
      } catch (System.Exception ex) {
        // A swallowed error here keeps any foreign key rows already added along with all primary
        // key rows.
        if (this.ShouldSuppressError(access, ex)) {
          throw;
        }
      }
    }
    return rows;
  }

}

/// <summary>
/// Lists primary key columns with their position in the key and the key name, optionally filtered
/// by column name or pattern.
/// </summary>
internal sealed class PrimaryKeysTable : SystemTable {
  public static readonly int CatalogNameColumn = 0;
  public static readonly int SchemaNameColumn = 1;
  public static readonly int TableNameColumn = 2;
  public static readonly int ColumnNameColumn = 3;
  public static readonly int KeySeqColumn = 4;
  public static readonly int KeyNameColumn = 5;

  public PrimaryKeysTable():base("sys_primarykeys") {
  }

  public override void Initialize(){
    this.ColumnOffset = 6;
    // No custom columns; the table has exactly six fixed columns.
    this.ColumnDefinitions = new ColumnDefinition[0];
    this.Columns = new ColumnInfo[this.ColumnOffset + this.ColumnDefinitions.Length];
    this.Columns[CatalogNameColumn] = this.CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
    this.Columns[SchemaNameColumn] = this.CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
    this.Columns[TableNameColumn] = this.CreateStringColumn(TableNameColumn, "TableName", 512);
    this.Columns[ColumnNameColumn] = this.CreateStringColumn(ColumnNameColumn, "ColumnName", 512);
    this.Columns[KeySeqColumn] = this.CreateSmallIntColumn(KeySeqColumn, "KeySeq");
    this.Columns[KeyNameColumn] = this.CreateStringColumn(KeyNameColumn, "KeyName", 255);
    base.Initialize();
  }

  public override ItemList2<DataRow2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
    ODataConnection2 connection = (ODataConnection2)((MetadataConnection)access).GetConnection();
    string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
    string schema = this.GetFilterValue(statement, "SchemaName", parameters);
    string table = this.GetFilterValue(statement, "TableName", parameters);
    FilterValues columnFilter = this.GetFilterValues(statement, "ColumnName", parameters);
    PrimaryKeyInfo[] keys = null;
    try {
      RowFlags flags = new RowFlags();
      // Only IsSelected is set; other RowFlags members keep their defaults.
      flags.IsSelected = true;
      keys = connection.GetPrimaryKeyInfos(catalog, schema, table, flags);
    } catch (System.Exception ex) {
      if (this.ShouldSuppressError(access, ex)) {
        throw;
      }
    }
    if (keys == null) {
      return new ItemList2<DataRow2>();
    }
    ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
    for (int i = 0; i < keys.Length; i++) {
      PrimaryKeyInfo key = keys[i];
      // Pattern first, then case-insensitive exact value; with neither, every key column becomes a
      // row.
      if (columnFilter.Pattern != null) {
        if (StringUtil.MatchesPattern(columnFilter.Pattern, key.GetColumnName())) {
        } else {
          continue;
        }
      } else {
        if (columnFilter.Value != null && !StringUtil.EqualsIgnoreCase(columnFilter.Value, key.GetColumnName())) {
          continue;
        }
      }

      ObjectList values = new ObjectList(this.Columns.Length);
      values.EnsureCapacity(this.Columns.Length);
      values.Set(CatalogNameColumn, key.GetCatalogName());
      values.Set(SchemaNameColumn, key.GetSchemaName());
      values.Set(TableNameColumn, key.GetTableName());
      values.Set(ColumnNameColumn, key.GetColumnName());
      // The key sequence is written as decimal text.
      values.Set(KeySeqColumn, string.Concat(key.GetKeySeq()));
      values.Set(KeyNameColumn, key.GetKeyName());
      this.ApplyExtraInfo(values, (IExtraInfo)key);
      DataRow2 row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
      true);
      rows.Add(row);
    }
    return rows;
  }

}

/// <summary>
/// Lists foreign key columns, either as imported keys filtered by the foreign key side's catalog,
/// schema and table, or as exported keys filtered by the referenced side's names.
/// </summary>
internal sealed class ForeignKeysTable : SystemTable {
  public static readonly int CatalogNameColumn = 0;
  public static readonly int SchemaNameColumn = 1;
  public static readonly int TableNameColumn = 2;
  public static readonly int ColumnNameColumn = 3;
  public static readonly int PrimaryKeyNameColumn = 4;
  public static readonly int ForeignKeyNameColumn = 5;
  public static readonly int ReferencedCatalogNameColumn = 6;
  public static readonly int ReferencedSchemaNameColumn = 7;
  public static readonly int ReferencedTableNameColumn = 8;
  public static readonly int ReferencedColumnNameColumn = 9;
  public static readonly int ForeignKeyTypeColumn = 10;
  public static readonly int KeySeqColumn = 11;
  public static readonly int UpdateRuleColumn = 12;
  public static readonly int DeleteRuleColumn = 13;

  public ForeignKeysTable():base("sys_foreignkeys") {
  }

  public override void Initialize(){
    this.ColumnOffset = 14;
    // No custom columns; fourteen fixed columns.
    this.ColumnDefinitions = new ColumnDefinition[0];
    this.Columns = new ColumnInfo[this.ColumnOffset + this.ColumnDefinitions.Length];
    this.Columns[CatalogNameColumn] = this.CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
    this.Columns[SchemaNameColumn] = this.CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
    this.Columns[TableNameColumn] = this.CreateStringColumn(TableNameColumn, "TableName", 512);
    this.Columns[ColumnNameColumn] = this.CreateStringColumn(ColumnNameColumn, "ColumnName", 512);
    this.Columns[PrimaryKeyNameColumn] = this.CreateStringColumn(PrimaryKeyNameColumn, "PrimaryKeyName", 255);
    this.Columns[ForeignKeyNameColumn] = this.CreateStringColumn(ForeignKeyNameColumn, "ForeignKeyName", 255);
    this.Columns[ReferencedCatalogNameColumn] = this.CreateStringColumn(ReferencedCatalogNameColumn, "ReferencedCatalogName", 512);
    this.Columns[ReferencedSchemaNameColumn] = this.CreateStringColumn(ReferencedSchemaNameColumn, "ReferencedSchemaName", 512);
    this.Columns[ReferencedTableNameColumn] = this.CreateStringColumn(ReferencedTableNameColumn, "ReferencedTableName", 512);
    this.Columns[ReferencedColumnNameColumn] = this.CreateStringColumn(ReferencedColumnNameColumn, "ReferencedColumnName", 512);
    this.Columns[ForeignKeyTypeColumn] = this.CreateStringColumn(ForeignKeyTypeColumn, "ForeignKeyType", 20);
    this.Columns[KeySeqColumn] = this.CreateSmallIntColumn(KeySeqColumn, "KeySeq");
    this.Columns[UpdateRuleColumn] = this.CreateSmallIntColumn(UpdateRuleColumn, "UpdateRule");
    this.Columns[DeleteRuleColumn] = this.CreateSmallIntColumn(DeleteRuleColumn, "DeleteRule");
    base.Initialize();
  }

  public override ItemList2<DataRow2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
    ODataConnection2 connection = (ODataConnection2)((MetadataConnection)access).GetConnection();
    // The ForeignKeyType filter is normalized into a builder before comparison; any value other
    // than FOREIGNKEY_TYPE_EXPORT, including a missing filter, selects the import case.
    string ftype = this.GetFilterValue(statement, "ForeignKeyType", parameters);
    SqlStringBuilder builder = new SqlStringBuilder();
    StringUtil.Normalize(ftype, builder);
    ftype = builder.ToString();
    FilterValues catalog;
    FilterValues schema;
    FilterValues table;
    int type;
    // Export uses type 2 and reads its filters from the Referenced* columns; import uses type 1
    // and reads CatalogName, SchemaName and TableName.
    if (StringUtil.EqualsIgnoreCase("FOREIGNKEY_TYPE_EXPORT", ftype)) {
      type = 2;
      catalog = this.GetFilterValues(statement, "ReferencedCatalogName", parameters);
      schema = this.GetFilterValues(statement, "ReferencedSchemaName", parameters);
      table = this.GetFilterValues(statement, "ReferencedTableName", parameters);
    } else {
      type = 1;
      catalog = this.GetFilterValues(statement, "CatalogName", parameters);
      schema = this.GetFilterValues(statement, "SchemaName", parameters);
      table = this.GetFilterValues(statement, "TableName", parameters);
    }

    ForeignKeyInfo[] fks = null;
    try {
      // Only the plain filter values go to the connection; catalog and schema patterns are checked
      // on each key after it returns.
      fks = connection.GetForeignKeyInfos(catalog.Value, schema.Value, table.Value, type);
    } catch (System.Exception ex) {
      if (this.ShouldSuppressError(access, ex)) {
        throw;
      }
    }
    if (fks == null) {
      return new ItemList2<DataRow2>();
    }
    ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
    for (int i = 0; i < fks.Length; i++) {
      ForeignKeyInfo key = fks[i];
      // The name tested depends on the type: the referenced side for export and the foreign key
      // side for import. A null name on the key passes the check rather than being dropped.
      if (catalog.Pattern != null) {
        string iCatalog = type == 2 ? key.GetPkCatalogName() : key.GetFkCatalogName();
        if (iCatalog != null && !StringUtil.MatchesPattern(catalog.Pattern, iCatalog)) {
          continue;
        }
      }

      if (schema.Pattern != null) {
        string iSchema = type == 2 ? key.GetPkSchemaName() : key.GetFkSchemaName();
        if (iSchema != null && !StringUtil.MatchesPattern(schema.Pattern, iSchema)) {
          continue;
        }
      }

      ObjectList values = new ObjectList(this.Columns.Length);
      values.EnsureCapacity(this.Columns.Length);
      // Row columns always describe the foreign key side first and the referenced side after,
      // whatever the type.
      values.Set(CatalogNameColumn, key.GetFkCatalogName());
      values.Set(SchemaNameColumn, key.GetFkSchemaName());
      values.Set(TableNameColumn, key.GetFkTableName());
      values.Set(ColumnNameColumn, key.GetFkColumnName());
      values.Set(PrimaryKeyNameColumn, key.GetPkName());
      values.Set(ForeignKeyNameColumn, key.GetFkName());
      string pkCatalog = key.GetPkCatalogName();
      values.Set(ReferencedCatalogNameColumn, pkCatalog != null ? pkCatalog : connection.GetCatalogName());
      string pkSchema = key.GetPkSchemaName();
      values.Set(ReferencedSchemaNameColumn, pkSchema != null ? pkSchema : connection.GetSchemaName());
      values.Set(ReferencedTableNameColumn, key.GetPkTableName());
      values.Set(ReferencedColumnNameColumn, key.GetPkColumnName());
      // The type is written back as text, so an export query reports FOREIGNKEY_TYPE_EXPORT and
      // every other query reports FOREIGNKEY_TYPE_IMPORT.
      values.Set(ForeignKeyTypeColumn, type == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
      values.Set(KeySeqColumn, string.Concat(key.GetKeySeq()));
      string updateRule = key.GetExtraInfo("UpdateRule");
      // Without UpdateRule extra info, the short 3 is concatenated to the text "3"; DeleteRule
      // uses the same fallback.
      values.Set(UpdateRuleColumn, updateRule != null ? updateRule : ("" + (short)3));
      string deleteRule = key.GetExtraInfo("DeleteRule");
      values.Set(DeleteRuleColumn, deleteRule != null ? deleteRule : ("" + (short)3));
      this.ApplyExtraInfo(values, (IExtraInfo)key);
      DataRow2 row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
      true);
      rows.Add(row);
    }
    return rows;
  }

}

/// <summary>
/// Lists procedure parameters with direction, type, size and flag columns, optionally adding result
/// columns and filtering parameters by name or pattern.
/// </summary>
internal sealed class ProcedureParametersTable : SystemTable {
  public static readonly int CatalogNameColumn = 0;
  public static readonly int SchemaNameColumn = 1;
  public static readonly int ProcedureNameColumn = 2;
  public static readonly int ColumnNameColumn = 3;
  public static readonly int DirectionColumn = 4;
  public static readonly int DataTypeColumn = 5;
  public static readonly int DataTypeNameColumn = 6;
  public static readonly int NumericPrecisionColumn = 7;
  public static readonly int LengthColumn = 8;
  public static readonly int NumericScaleColumn = 9;
  public static readonly int IsNullableColumn = 10;
  public static readonly int IsRequiredColumn = 11;
  public static readonly int IsArrayColumn = 12;
  public static readonly int DescriptionColumn = 13;
  public static readonly int OrdinalColumn = 14;
  public static readonly int ValuesColumn = 15;
  public static readonly int SupportsStreamsColumn = 16;
  public static readonly int IsPathColumn = 17;
  public static readonly int DefaultColumn = 18;
  public static readonly int IsOdbcTypeCodeColumn = 19;
  public static readonly int IncludeResultColumnsColumn = 20;
  public static readonly int SpecificNameColumn = 21;

  public ProcedureParametersTable():base("sys_procedureparameters") {
  }

  public override void Initialize(){
    this.ColumnOffset = 22;
    // Twenty-two fixed columns; custom columns from CustomizedProcedureParameters follow from
    // index 22.
    this.ColumnDefinitions = this.LoadCustomColumns(DbOptions.CustomizedProcedureParameters);
    this.Columns = new ColumnInfo[this.ColumnOffset + this.ColumnDefinitions.Length];
    this.Columns[CatalogNameColumn] = this.CreateStringColumn(CatalogNameColumn, "CatalogName", 255);
    this.Columns[SchemaNameColumn] = this.CreateStringColumn(SchemaNameColumn, "SchemaName", 255);
    this.Columns[ProcedureNameColumn] = this.CreateStringColumn(ProcedureNameColumn, "ProcedureName", 512);
    this.Columns[ColumnNameColumn] = this.CreateStringColumn(ColumnNameColumn, "ColumnName", 512);
    this.Columns[DirectionColumn] = this.CreateIntColumn(DirectionColumn, "Direction");
    this.Columns[DataTypeColumn] = this.CreateIntColumn(DataTypeColumn, "DataType");
    this.Columns[DataTypeNameColumn] = this.CreateStringColumn(DataTypeNameColumn, "DataTypeName", 32);
    this.Columns[NumericPrecisionColumn] = this.CreateIntColumn(NumericPrecisionColumn, "NumericPrecision");
    this.Columns[LengthColumn] = this.CreateIntColumn(LengthColumn, "Length");
    this.Columns[NumericScaleColumn] = this.CreateIntColumn(NumericScaleColumn, "NumericScale");
    this.Columns[IsNullableColumn] = this.CreateBitColumn(IsNullableColumn, "IsNullable");
    this.Columns[IsRequiredColumn] = this.CreateBitColumn(IsRequiredColumn, "IsRequired");
    this.Columns[IsArrayColumn] = this.CreateBitColumn(IsArrayColumn, "IsArray");
    this.Columns[DescriptionColumn] = this.CreateStringColumn(DescriptionColumn, "Description", 512);
    this.Columns[OrdinalColumn] = this.CreateIntColumn(OrdinalColumn, "Ordinal");
    this.Columns[ValuesColumn] = this.CreateStringColumn(ValuesColumn, "Values", 2000);
    this.Columns[SupportsStreamsColumn] = this.CreateBitColumn(SupportsStreamsColumn, "SupportsStreams");
    this.Columns[IsPathColumn] = this.CreateBitColumn(IsPathColumn, "IsPath");
    this.Columns[DefaultColumn] = this.CreateStringColumn(DefaultColumn, "Default", 2000);
    this.Columns[IsOdbcTypeCodeColumn] = this.CreateColumn(IsOdbcTypeCodeColumn, "IsOdbcTypeCode", true);
    // Like IsOdbcTypeCode, IncludeResultColumns uses CreateColumn with true, and both names are
    // read as filter inputs below.
    this.Columns[IncludeResultColumnsColumn] = this.CreateColumn(IncludeResultColumnsColumn, "IncludeResultColumns", true
    );
    this.Columns[SpecificNameColumn] = this.CreateStringColumn(SpecificNameColumn, "SpecificName", 255);
    base.Initialize();
  }

  public override ItemList2<DataRow2> QueryRows(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters) {
    ODataConnection2 connection = (ODataConnection2)((MetadataConnection)access).GetConnection();
    string catalog = this.GetFilterValue(statement, "CatalogName", parameters);
    string schema = this.GetFilterValue(statement, "SchemaName", parameters);
    string procedure = this.GetFilterValue(statement, "ProcedureName", parameters);
    FilterValues columnFilter = this.GetFilterValues(statement, "ColumnName", parameters);
    bool isOdbcTypeCode = StringUtil.ParseBool(this.GetFilterValue(statement, "IsOdbcTypeCode", parameters), false);
    // IncludeResultColumns takes the statement's filter when it parses; otherwise it falls back to
    // the MapResultColumnsAsOutParameters connection property, which defaults to false.
    bool mapResult = connection.GetBoolProperty("MapResultColumnsAsOutParameters", false);
    bool includeResult = StringUtil.ParseBool(this.GetFilterValue(statement, "IncludeResultColumns", parameters), mapResult);

    // The flag values are fixed except IsDeleted, which turns true only when result columns are to
    // be included.
    ViewFlags flags = new ViewFlags();
    flags.IsSynced = true;
    flags.IsValid = false;
    flags.IsDeleted = false;
    flags.IsModified = true;
    flags.IsNew = true;
    if (includeResult) {
      flags.IsDeleted = true;
    }

    SpParameterInfo[] procParams = null;
    try {
      procParams = connection.GetProcedureParameterInfos(catalog, schema, procedure, flags);
    } catch (System.Exception ex) {
      // A true result rethrows; otherwise procParams stays null and the method returns an empty
      // list.
      if (this.ShouldSuppressError(access, ex)) {
        throw;
      }
    }
    if (procParams == null) {
      return new ItemList2<DataRow2>();
    }
    ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
    for (int i = 0; i < procParams.Length; i++) {
      SpParameterInfo info = procParams[i];
      // The list is allocated before the name filter, so skipped parameters still allocate one.
      ObjectList values = new ObjectList(this.Columns.Length);
      values.EnsureCapacity(this.Columns.Length);
      // Pattern first, then case-insensitive exact value on the parameter name; with neither, all
      // parameters are kept.
      if (columnFilter.Pattern != null) {
        if (StringUtil.MatchesPattern(columnFilter.Pattern, info.GetParameterName())) {
        } else {
          continue;
        }
      } else {
        if (columnFilter.Value != null && !StringUtil.EqualsIgnoreCase(columnFilter.Value, info.GetParameterName())) {
          continue;
        }
      }

      values.Set(CatalogNameColumn, info.GetCatalogName());
      values.Set(SchemaNameColumn, info.GetSchemaName());
      values.Set(ProcedureNameColumn, info.GetProcedureName());
      values.Set(ColumnNameColumn, info.GetParameterName());
      // Direction is the parameter type written as decimal text.
      values.Set(DirectionColumn, string.Concat(info.GetParamType()));
      // With the IsOdbcTypeCode filter true, the data type is passed through MapToJdbcType first.
      values.Set(DataTypeColumn, string.Concat(isOdbcTypeCode ? this.MapToJdbcType(info.GetDataType()) : info.GetDataType(
      )));
      values.Set(DataTypeNameColumn, info.GetDataTypeName());
      // Precision, length and scale are always written here, negative values included, unlike the
      // table columns table which can leave them unset.
      values.Set(NumericPrecisionColumn, string.Concat(info.GetPrecision()));
      values.Set(LengthColumn, string.Concat(info.GetColumnSize()));
      values.Set(NumericScaleColumn, string.Concat(info.GetScale()));
      // These two columns take the ToString text of the nullable and required values, not the
      // lower-case true or false literals used for the other flag columns.
      values.Set(IsNullableColumn, info.GetIsNullable().ToString() ?? "");
      values.Set(IsRequiredColumn, info.GetIsRequired().ToString() ?? "");
      bool isArray = StringUtil.ParseBool(info.GetExtraInfo("IsArray"), false);
      values.Set(IsArrayColumn, isArray ? "true" : "false");
      values.Set(DescriptionColumn, info.GetDescription());
      values.Set(OrdinalColumn, string.Concat(info.GetOrdinal()));
      values.Set(ValuesColumn, info.GetExtraInfo("values"));
      // A parameter supports streams when either StreamInput or StreamOutput extra info parses as
      // true.
      bool supportsStreams = StringUtil.ParseBool(info.GetExtraInfo("StreamInput"), false) || StringUtil.ParseBool(info.GetExtraInfo("StreamOutput"), false);
      values.Set(SupportsStreamsColumn, supportsStreams ? "true" : "false");
      bool isPath = StringUtil.ParseBool(info.GetExtraInfo("IsPath"), false);
      values.Set(IsPathColumn, isPath ? "true" : "false");
      values.Set(DefaultColumn, info.GetExtraInfo("default"));
      // Falls back to the procedure name when no specific name is given, as the procedures table
      // does.
      string specificName = info.GetSpecificName();
      if (specificName == null) {
        specificName = info.GetProcedureName();
      }
      values.Set(SpecificNameColumn, specificName);
      this.ApplyExtraInfo(values, (IExtraInfo)info);
      DataRow2 row = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, values, (ObjectList)null)),
      true);
      rows.Add(row);
    }
    return rows;
  }

}

}
