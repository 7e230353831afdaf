/*
 * Builds the rows of the sys_tablecolumns metadata table from column information supplied by the
 * provider connection. InitializeColumns lays out 21 fixed column slots, plus any custom columns
 * loaded from the CustomizedSysTableColumns option. QueryRows reads catalog, schema and table
 * filters from the statement and queries the connection once for each combination that CombineKeys
 * returns. It then turns every ColumnInfo that passes the pseudo-column and key filters into one
 * row of text cells. A failed query for one combination is dropped unless ShouldRethrow returns
 * true, so the other combinations still add their columns.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// 表格「SYS_TABLECOLUMNS」。
  /// </summary>
  internal sealed class ColumnTable : MetadataTable
  {
    public ColumnTable() : base(
      "sys_tablecolumns")
    {
    }

    /// <summary>
    /// Slot positions in Columns and in every row; each must equal the position passed to the
    /// matching Create*Column call in InitializeColumns.
    /// </summary>
    public static readonly int CatalogNameIndex = 0;
    public static readonly int SchemaNameIndex = 1;
    public static readonly int TableNameIndex = 2;
    public static readonly int ColumnNameIndex = 3;
    public static readonly int DataTypeIndex = 4;
    public static readonly int DataTypeNameIndex = 5;
    public static readonly int LengthIndex = 6;
    public static readonly int DisplaySizeIndex = 7;
    public static readonly int NumericScaleIndex = 8;
    public static readonly int IsNullableIndex = 9;
    public static readonly int DescriptionIndex = 10;
    public static readonly int OrdinalIndex = 11;
    public static readonly int IsAutoIncrementIndex = 12;
    public static readonly int IsGeneratedIndex = 13;
    public static readonly int IsReadOnlyIndex = 14;
    public static readonly int IsKeyIndex = 15;
    public static readonly int NumericPrecisionIndex = 16;
    public static readonly int IsHiddenIndex = 17;
    public static readonly int IsArrayIndex = 18;
    public static readonly int IsPseudoColumnIndex = 19;
    public static readonly int IsOdbcTypeCodeIndex = 20;

    public override void InitializeColumns()
    {
      // Columns holds the fixed slots plus the custom ones, for example 21 + 3 = 24 entries when
      // three custom columns are configured; only slots 0 to 20 are assigned in this method.
      ColumnOffset = 21;
      ExtraColumns = LoadCustomColumns(EvdeFen.Sql.DbOptions.CustomizedSysTableColumns);
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[CatalogNameIndex] = this.CreateStringColumn(0, "CatalogName", 255);
      Columns[SchemaNameIndex] = this.CreateStringColumn(1, "SchemaName", 255);
      Columns[TableNameIndex] = this.CreateStringColumn(2, "TableName", 512);
      Columns[ColumnNameIndex] = this.CreateStringColumn(3, "ColumnName", 512);
      Columns[DataTypeIndex] = CreateIntegerColumn(4, "DataType");
      Columns[DataTypeNameIndex] = this.CreateStringColumn(5, "DataTypeName", 32);
      Columns[LengthIndex] = CreateIntegerColumn(6, "Length");
      Columns[DisplaySizeIndex] = CreateIntegerColumn(7, "DisplaySize");
      Columns[NumericScaleIndex] = CreateIntegerColumn(8, "NumericScale");
      Columns[IsNullableIndex] = CreateDefaultColumn(9,
        "IsNullable");
      Columns[DescriptionIndex] = this.CreateStringColumn(10, "Description", 1024);
      Columns[OrdinalIndex] = CreateIntegerColumn(11, "Ordinal");
      Columns[IsAutoIncrementIndex] = CreateDefaultColumn(12, "IsAutoIncrement");
      Columns[IsGeneratedIndex] = CreateDefaultColumn(13, "IsGeneratedColumn");
      Columns[IsReadOnlyIndex] = CreateDefaultColumn(14, "IsReadOnly");
      Columns[IsKeyIndex] = CreateDefaultColumn(15, "IsKey");
      Columns[NumericPrecisionIndex] = CreateIntegerColumn(16, "NumericPrecision");
      Columns[IsHiddenIndex] = CreateDefaultColumn(15, "IsHidden");
      Columns[IsArrayIndex] = CreateDefaultColumn(15, "IsArray");
      Columns[IsPseudoColumnIndex] = CreateColumn(19, "IsPseudoColumn", true);
      Columns[IsOdbcTypeCodeIndex] = CreateColumn(20, "IsOdbcTypeCode", true);
      // Called last, once Columns is allocated and every fixed slot is assigned.
      base.InitializeColumns();
    }

    public override ItemList2<ConnectionProperties2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.QueryParameterCollection parameters)
    {
      ProviderConnection connection = (ProviderConnection)(((MetadataDataAccess)dataAccess).GetConnection());
      // When this option is on, NumericScale and NumericPrecision are written even when they are
      // negative.
      bool allowNegativePrecisionScale = connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsNegativePrecisionScale,
        false);
      // If QueryFullMetadataContains reports "Columns" for this connection, catalog, schema and
      // table each use a single filter value; otherwise GetFilterValueArray may return several
      // values for each part.
      bool singleRestriction = ProviderHelpers.QueryFullMetadataContains(connection,
        "Columns");
      string[] catalogNames = singleRestriction ? new string[] { GetFilterValue(statement,
        "CatalogName", parameters) } : GetFilterValueArray(statement,
        "CatalogName", parameters);
      string[] schemaNames = singleRestriction ? new string[] { GetFilterValue(statement,
        "SchemaName", parameters) } : GetFilterValueArray(statement,
        "SchemaName", parameters);
      string[] tableNames = singleRestriction ? new string[] { GetFilterValue(statement,
        "TableName", parameters) } : GetFilterValueArray(statement,
        "TableName", parameters);
      // The column name is passed straight to the provider query. The three boolean filters go
      // through StringUtil.Id with false as the second argument.
      string columnName = GetFilterValue(statement,
        "ColumnName", parameters);
      bool pseudoColumnsOnly = StringUtil.Id(GetFilterValue(statement,
        "IsPseudoColumn", parameters),
          false);
      bool keysOnly = StringUtil.Id(GetFilterValue(statement,
        "IsKey", parameters),
          false);
      bool odbcTypeCode = StringUtil.Id(GetFilterValue(statement,
        "IsOdbcTypeCode", parameters),
          false);
      // Fixed flags for QueryColumnInfos; Enabled is set only when the ShowAPICallColumn setting
      // is on.
      ExecFlags flags = new ExecFlags();
      flags.Retry = true;
      flags.Batch = false;
      flags.Trace = true;
      flags.Forced = true;
      if (connection.GetBoolSetting("ShowAPICallColumn", false))
      {
        flags.Enabled = true;
      }
      // NaturalColumnOrdinal defaults to true; when it is false, ordinals are generated here for
      // each table instead of being taken from the provider.
      bool naturalOrdinal = connection.GetBoolSetting("NaturalColumnOrdinal", true);
      ColumnInfoCollection columnInfos = new ColumnInfoCollection();
      // Every combination returned by CombineKeys is queried on its own, with its three elements
      // passed in order.
      ItemList2<string[]> keys = this.CombineKeys(catalogNames, schemaNames, tableNames);
      for (int keyIndex = 0; keyIndex < keys.tG(); keyIndex++)
      {
        string[] key = keys.yG(keyIndex);
        try
        {
          columnInfos.AddRange(connection.QueryColumnInfos(
            key[0],
            key[1], key[2], columnName, flags));
        }
        catch (System.Exception ex)
        {
          // A failure for one combination is dropped unless ShouldRethrow returns true, so rows
          // from the other combinations are kept.
          if (ShouldRethrow(dataAccess,
            ex))
          {
            throw;
          }
        }
      }
      // When no columns were found, or every query failed quietly, an empty list is returned
      // before the pseudo-column filter or the type helper is fetched.
      if (((SearchableCollection<ColumnInfo>)columnInfos).GetCount() == 0)
      {
        return new ItemList2<ConnectionProperties2>();
      }
      PseudoColumnFilter pseudoColumns = connection.GetPseudoColumns();
      KeyValueMap<string, int> ordinals = null;
      if (!naturalOrdinal)
      {
        ordinals = new KeyValueMap<string, int>();
      }
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      DataTypeDescriptor descriptor = connection.GetMetadataHelper();
      for (int index = 0; index < ((SearchableCollection<ColumnInfo>)columnInfos).GetCount(); index++)
      {
        ColumnInfo column = ((SearchableCollection<ColumnInfo>)columnInfos).GetItem(index);
        string tableName = column.GetTableName();
        string
        name = column.GetColumnName();
        bool isPseudoColumn = StringUtil.Id(column.GetExtraInfo("IsPseudoColumn"),
          false);
        // With the IsPseudoColumn filter on, only pseudo-columns are kept. Otherwise a
        // pseudo-column is kept only if the connection's PseudoColumnFilter accepts this table and
        // name, and ordinary columns always pass.
        if (pseudoColumnsOnly)
        {
          if (!isPseudoColumn)
          {
            continue;
          }
        }
        else
        {
          if (isPseudoColumn && (!pseudoColumns.IsPseudoColumn(tableName, name)))
          {
            continue;
          }
        }
        // A column counts as a key when GetIsKey is true or its reference is non-empty. This wider
        // test drives the IsKey filter and the display-size call, but the IsKey cell below uses
        // GetIsKey alone.
        bool isKey = column.GetIsKey() || !StringUtil.IsNullOrEmpty(column.GetReference());
        if (keysOnly && (!isKey))
        {
          continue;
        }
        int dataType = column.GetDataType();
        string dataTypeName = ColumnSizing.E(column,
          connection.GetDataTypeExtension());
        int columnSize = column.GetColumnSize();
        int scale = column.GetScale();
        bool isArray = StringUtil.Id(column.GetExtraInfo("IsArray"),
          false);
        // Each row is sized to Columns.Length, so it has room for the custom columns as well as
        // the fixed ones.
        ObjectList row = new ObjectList(Columns.Length);
        row.D(Columns.Length);
        row.S(CatalogNameIndex, column.GetCatalogName());
        row.S(SchemaNameIndex, column.GetSchemaName());
        row.S(TableNameIndex, tableName);
        row.S(ColumnNameIndex, name);
        // When the IsOdbcTypeCode filter is true, the provider type is passed through ToSqlType
        // before it is written.
        row.S(DataTypeIndex, ToText(odbcTypeCode ? ToSqlType(dataType) : dataType));
        row.S(DataTypeNameIndex, dataTypeName);
        // A negative size leaves both Length and DisplaySize unset. DisplaySize comes from the
        // descriptor's CreateType, called with the type, the size and the wider key flag.
        if (columnSize > -1)
        {
          row.S(LengthIndex, ToText(columnSize));
          row.S(DisplaySizeIndex, ToText(descriptor.CreateType(dataType,
            columnSize,
            isKey)));
        }
        // A scale of -2, for example, is written only when SupportsNegativePrecisionScale is on; a
        // scale of 0 or more is always written.
        if ((scale > -1) || allowNegativePrecisionScale)
        {
          row.S(NumericScaleIndex, ToText(scale));
        }
        row.S(IsNullableIndex, column.GetIsNullable() ? "true" : "false");
        row.S(DescriptionIndex, column.GetDescription());
        int ordinal = 0;
        if (naturalOrdinal)
        {
          ordinal = column.GetOrdinal();
        }
        else
        {
          // Generated ordinals are kept per catalog, schema and table key. A key seen for the
          // first time starts at 0; for a key already in the map, the ordinal is one more than the
          // value ordinals.J returns. The result is then passed to ordinals.x under the same key.
          string qualifiedName = SchemaCache2.BuildKey(column.GetCatalogName(),
            column.GetSchemaName(),
            column.GetTableName());
          if (ordinals.ContainsKey(qualifiedName))
          {
            ordinal = ordinals.J(qualifiedName) + 1;
          }
          else
          {
            ordinal = 0;
          }
          ordinals.x(qualifiedName, ordinal);
        }
        row.S(OrdinalIndex, ToText(ordinal));
        row.S(IsAutoIncrementIndex, column.GetIsAutoIncrement() ? "true" : "false");
        row.S(IsGeneratedIndex, column.GetIsDbGenerated() ? "true" : "false");
        row.S(IsReadOnlyIndex, column.GetIsReadonly() ? "true" : "false");
        // This cell uses GetIsKey only, not the reference test applied for the keysOnly filter.
        row.S(IsKeyIndex, column.GetIsKey() ? "true" : "false");
        if ((column.GetPrecision() > -1) || allowNegativePrecisionScale)
        {
          row.S(NumericPrecisionIndex, ToText(column.GetPrecision()));
        }
        row.S(IsHiddenIndex, column.GetIsHidden() ? "true" : "false");
        row.S(IsArrayIndex, isArray ? "true" : "false");
        row.S(IsPseudoColumnIndex, isPseudoColumn ? "true" : "false");
        this.FillExtraInfo(row,
          column);

        // Each row is wrapped in a MirorelItem, then a DataItem with an empty name, then a
        // MirorelItemView before it is added.
        MirorelItem item = new MirorelItem(false, ColumnIndex, row, null);
        DataItem dataItem = new DataItem("",
          item);
        ConnectionProperties2 rowItem = new MirorelItemView(dataItem, true);
        rows.Add(rowItem);
      }
      return rows;
    }

    /// <summary>
    /// Formats an int as decimal text by string concatenation, for example 255 becomes "255" and -1
    /// becomes "-1".
    /// </summary>
    static string ToText(int value)
    {
      return "" + value;
    }
  }
}
