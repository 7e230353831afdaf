/*
 * Builds the rows of the sys_indexes metadata table. QueryRows reads the catalog, schema and table
 * filters, calls QueryIndexes once with fixed flags, and writes one 10-column row for each
 * IndexInfo returned, with no further filtering. An error is dropped unless ShouldRethrow returns
 * true, and in that case an empty list is returned.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// 表格「SYS_INDEXES」。
  /// </summary>
  internal sealed class IndexTable : MetadataTable
  {
    public IndexTable() : base(
      "sys_indexes")
    {
    }

    /// <summary>
    /// Slot positions in Columns and in every row; each must equal the position passed to the
    /// matching Create*Column call.
    /// </summary>
    public static readonly int CatalogNameIndex = 0;
    public static readonly int SchemaNameIndex = 1;
    public static readonly int TableNameIndex = 2;
    public static readonly int IndexNameIndex = 3;
    public static readonly int ColumnNameIndex = 4;
    public static readonly int IsUniqueIndex = 5;
    public static readonly int IsPrimaryIndex = 6;
    public static readonly int TypeIndex = 7;
    public static readonly int SortOrderIndex = 8;
    public static readonly int OrdinalPositionIndex = 9;

    public override void InitializeColumns()
    {
      ColumnOffset = 10;
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[CatalogNameIndex] = this.CreateStringColumn(0, "CatalogName", 255);
      Columns[SchemaNameIndex] = this.CreateStringColumn(1, "SchemaName", 255);
      Columns[TableNameIndex] = this.CreateStringColumn(2, "TableName", 512);
      Columns[IndexNameIndex] = this.CreateStringColumn(3, "IndexName", 255);
      Columns[ColumnNameIndex] = this.CreateStringColumn(4, "ColumnName", 255);
      Columns[IsUniqueIndex] = CreateDefaultColumn(5, "IsUnique");
      Columns[IsPrimaryIndex] = CreateDefaultColumn(6, "IsPrimary");
      Columns[TypeIndex] = CreateBooleanColumn(7, "Type");
      Columns[SortOrderIndex] = this.CreateStringColumn(8, "SortOrder", 255);
      Columns[OrdinalPositionIndex] = CreateBooleanColumn(9, "Ordinal_Position");
      base.InitializeColumns();
    }

    public override ItemList2<ConnectionProperties2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.QueryParameterCollection parameters)
    {
      ProviderConnection connection = (ProviderConnection)(((MetadataDataAccess)dataAccess).GetConnection());
      string catalogName = GetFilterValue(statement,
        "CatalogName", parameters);
      string schemaName = GetFilterValue(statement,
        "SchemaName", parameters);
      string tableName = GetFilterValue(statement,
        "TableName", parameters);
      // Fixed flags passed unchanged to QueryIndexes.
      ShapeFlags flags = new ShapeFlags();
      flags.Visible = false;
      flags.Enabled = false;
      flags.Rounded = true;
      flags.Filled = true;
      EvdeFen.Sql.IndexInfo[] indexes = null;
      try
      {
        indexes = connection.QueryIndexes(catalogName,
          schemaName, tableName, flags);
      }
      catch (System.Exception ex)
      {
        if (ShouldRethrow(dataAccess,
          ex))
        {
          throw;
        }
      }
      // Reached with null when the provider returned null or an error was swallowed.
      if (indexes == null)
      {
        return new ItemList2<ConnectionProperties2>();
      }
      {
        ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
        for (int index = 0; index < indexes.Length; index++)
        {
          IndexInfo indexInfo = indexes[index];
          ObjectList row = new ObjectList(Columns.Length);
          row.D(Columns.Length);
          row.S(CatalogNameIndex, indexInfo.GetCatalogName());
          row.S(SchemaNameIndex, indexInfo.GetSchemaName());
          row.S(TableNameIndex, indexInfo.GetTableName());
          row.S(IndexNameIndex, indexInfo.GetIndexName());
          row.S(ColumnNameIndex, indexInfo.GetColumnName());
          // These cells are formed by string concatenation, so a bool becomes "True" or "False" in
          // .NET casing, unlike the lowercase "true" and "false" written by the other tables.
          row.S(IsUniqueIndex, indexInfo.GetIsUnique() + "");
          row.S(IsPrimaryIndex, indexInfo.GetIsprimary() + "");
          row.S(TypeIndex, "" + indexInfo.GetType());
          row.S(SortOrderIndex, indexInfo.GetSortOrder());
          row.S(OrdinalPositionIndex, "" + indexInfo.GetOrdinal());
          MirorelItem item = new MirorelItem(false,
            ColumnIndex, row, null);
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
