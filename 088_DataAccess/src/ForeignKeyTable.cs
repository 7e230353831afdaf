/*
 * Builds the rows of the sys_foreignkeys metadata table from the connection's foreign key
 * information. QueryRows reads the ForeignKeyType filter to choose a direction. Export uses
 * direction 2 and filters on the referenced, primary key side; anything else uses direction 1 and
 * filters on the foreign key side. The escaped filter values are sent to GetForeignKeyInfos, and
 * each returned entry is checked again against the raw filter values before a 14-column row is
 * built.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// 表格「SYS_FOREIGNKEYS」。
  /// </summary>
  internal sealed class ForeignKeyTable : MetadataTable
  {
    public ForeignKeyTable() : base(
      "sys_foreignkeys")
    {
    }

    /// <summary>
    /// Slot positions in Columns and in every row; each must equal the position passed to the
    /// matching Create*Column call.
    /// </summary>
    public static readonly int CatalogNameIndex = 0;
    public static readonly int SchemaNameIndex = 1;
    public static readonly int TableNameIndex = 2;
    public static readonly int ColumnNameIndex = 3;
    public static readonly int PrimaryKeyNameIndex = 4;
    public static readonly int ForeignKeyNameIndex = 5;
    public static readonly int ReferencedCatalogNameIndex = 6;
    public static readonly int ReferencedSchemaNameIndex = 7;
    public static readonly int ReferencedTableNameIndex = 8;
    public static readonly int ReferencedColumnNameIndex = 9;
    public static readonly int ForeignKeyTypeIndex = 10;
    public static readonly int KeySeqIndex = 11;
    public static readonly int UpdateRuleIndex = 12;
    public static readonly int DeleteRuleIndex = 13;

    public override void InitializeColumns()
    {
      ColumnOffset = 14;
      // This table has no custom columns, so Columns holds exactly the 14 fixed slots.
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[CatalogNameIndex] = this.CreateStringColumn(0, "CatalogName", 255);
      Columns[SchemaNameIndex] = this.CreateStringColumn(1, "SchemaName", 255);
      Columns[TableNameIndex] = this.CreateStringColumn(2, "TableName", 512);
      Columns[ColumnNameIndex] = this.CreateStringColumn(3, "ColumnName", 512);
      Columns[PrimaryKeyNameIndex] = this.CreateStringColumn(4, "PrimaryKeyName", 255);
      Columns[ForeignKeyNameIndex] = this.CreateStringColumn(5, "ForeignKeyName", 255);
      Columns[ReferencedCatalogNameIndex] = this.CreateStringColumn(6, "ReferencedCatalogName", 512);
      Columns[ReferencedSchemaNameIndex] = this.CreateStringColumn(7, "ReferencedSchemaName", 512);
      Columns[ReferencedTableNameIndex] = this.CreateStringColumn(8, "ReferencedTableName", 512);
      Columns[ReferencedColumnNameIndex] = this.CreateStringColumn(9, "ReferencedColumnName", 512);
      Columns[ForeignKeyTypeIndex] = this.CreateStringColumn(10, "ForeignKeyType", 20);
      Columns[KeySeqIndex] = CreateBooleanColumn(11, "KeySeq");
      Columns[UpdateRuleIndex] = CreateBooleanColumn(12, "UpdateRule");
      Columns[DeleteRuleIndex] = CreateBooleanColumn(13, "DeleteRule");
      base.InitializeColumns();
    }

    public override ItemList2<ConnectionProperties2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.QueryParameterCollection parameters)
    {
      ProviderConnection connection = (ProviderConnection)(((MetadataDataAccess)dataAccess).GetConnection());
      string foreignKeyType = GetFilterValue(statement,
        "ForeignKeyType", parameters);
      TextBuffer buffer = new TextBuffer();
      // The filter value is run through StringUtil.am into a buffer, and the buffer text replaces
      // it before the comparison with "FOREIGNKEY_TYPE_EXPORT".
      StringUtil.am(foreignKeyType, buffer);
      foreignKeyType = buffer.ToString();
      FilterResult catalogFilter;
      FilterResult schemaFilter;
      FilterResult tableFilter;
      int direction;
      // Only an export match gives direction 2. A null or empty value, "FOREIGNKEY_TYPE_IMPORT" or
      // any other text gives direction 1.
      if (StringUtil.Iq("FOREIGNKEY_TYPE_EXPORT", foreignKeyType))
      {
        direction = 2;
        catalogFilter = ResolveFilter(statement,
          "ReferencedCatalogName", parameters);
        schemaFilter = ResolveFilter(statement,
          "ReferencedSchemaName", parameters);
        tableFilter = ResolveFilter(statement,
          "ReferencedTableName", parameters);
      }
      else
      {
        direction = 1;
        catalogFilter = ResolveFilter(statement,
          "CatalogName", parameters);
        schemaFilter = ResolveFilter(statement,
          "SchemaName", parameters);
        tableFilter = ResolveFilter(statement,
          "TableName", parameters);
      }
      EvdeFen.Sql.ForeignKeyInfo[] foreignKeys = null;
      try
      {
        // Only the EscapedValue of each filter goes to the provider; the FilterValue of each is
        // checked in the loop below.
        foreignKeys = connection.GetForeignKeyInfos(catalogFilter.EscapedValue,
          schemaFilter.EscapedValue, tableFilter.EscapedValue, direction);
      }
      catch (System.Exception ex)
      {
        // A swallowed error leaves foreignKeys null, which yields the empty list returned below.
        if (ShouldRethrow(dataAccess,
          ex))
        {
          throw;
        }
      }
      if (foreignKeys == null)
      {
        return new ItemList2<ConnectionProperties2>();
      }
      {
        ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
        for (int index = 0; index < foreignKeys.Length; index++)
        {
          ForeignKeyInfo foreignKey = foreignKeys[index];
          // An entry whose catalog, schema or table name is null is not rejected by the pattern filter.
          if (catalogFilter.FilterValue != null)
          {
            // For exports the primary key side's catalog is compared; for imports the foreign key
            // side's catalog is compared. The schema and table checks below follow the same rule.
            string catalogName = (direction == 2 ? foreignKey.GetPkCatalogName() : foreignKey.GetFkCatalogName());
            if (catalogName != null)
            {
              if (!StringUtil.aj(catalogFilter.FilterValue,
                catalogName))
              {
                continue;
              }
            }
          }
          if (schemaFilter.FilterValue != null)
          {
            string schemaName = (direction == 2 ? foreignKey.GetPkSchemaName() : foreignKey.GetFkSchemaName());
            if (schemaName != null)
            {
              if (!StringUtil.aj(schemaFilter.FilterValue,
                schemaName))
              {
                continue;
              }
            }
          }
          if (tableFilter.FilterValue != null)
          {
            string tableName = (direction == 2 ? foreignKey.GetPkTableName() : foreignKey.GetFkTableName());
            if (tableName != null)
            {
              if (!StringUtil.aj(tableFilter.FilterValue,
                tableName))
              {
                continue;
              }
            }
          }
          ObjectList row = new ObjectList(Columns.Length);
          row.D(Columns.Length);
          row.S(CatalogNameIndex, foreignKey.GetFkCatalogName());
          row.S(SchemaNameIndex, foreignKey.GetFkSchemaName());
          row.S(TableNameIndex, foreignKey.GetFkTableName());
          row.S(ColumnNameIndex, foreignKey.GetFkColumnName());
          row.S(PrimaryKeyNameIndex, foreignKey.GetPkName());
          row.S(ForeignKeyNameIndex, foreignKey.GetFkName());
          string referencedCatalog = foreignKey.GetPkCatalogName();
          // A missing referenced catalog or schema falls back to the connection's current catalog
          // or schema.
          row.S(ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : connection.GetCatalogName());
          string referencedSchema = foreignKey.GetPkSchemaName();
          row.S(ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : connection.GetSchemaName());
          row.S(ReferencedTableNameIndex, foreignKey.GetPkTableName());
          row.S(ReferencedColumnNameIndex, foreignKey.GetPkColumnName());
          // The type cell is written from the chosen direction, not copied from the filter text.
          row.S(ForeignKeyTypeIndex, direction == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
          row.S(KeySeqIndex, "" + foreignKey.GetKeySeq());
          string updateRule = foreignKey.GetExtraInfo("UpdateRule");
          // When the entry carries no UpdateRule or DeleteRule extra info, the cell is set to "3".
          row.S(UpdateRuleIndex, updateRule != null ? updateRule : "3");
          string deleteRule = foreignKey.GetExtraInfo("DeleteRule");
          row.S(DeleteRuleIndex, deleteRule != null ? deleteRule : "3");
          this.FillExtraInfo(row,
            foreignKey);

          MirorelItem item = new MirorelItem(false, ColumnIndex, row, null);
          DataItem dataItem = new DataItem("",
            item);
          ConnectionProperties2 rowItem = new MirorelItemView(dataItem, true);
          rows.Add(rowItem);
        }
        return rows;
      }
    }
  }
}
