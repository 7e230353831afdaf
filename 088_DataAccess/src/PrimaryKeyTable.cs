/*
 * Builds the rows of the sys_primarykeys metadata table. QueryRows passes the catalog, schema and
 * table filters to QueryPrimaryKeys, then filters the results by column name in memory. It writes
 * one 6-column row per remaining key column. An error is dropped unless ShouldRethrow returns
 * true, and in that case an empty list is returned.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// 表格「SYS_PRIMARYKEYS」。
  /// </summary>
  internal sealed class PrimaryKeyTable : MetadataTable
  {
    public PrimaryKeyTable() : base(
      "sys_primarykeys")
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
    public static readonly int KeySeqIndex = 4;
    public static readonly int KeyNameIndex = 5;

    public override void InitializeColumns()
    {
      ColumnOffset = 6;
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[CatalogNameIndex] = this.CreateStringColumn(0, "CatalogName", 255);
      Columns[SchemaNameIndex] = this.CreateStringColumn(1, "SchemaName", 255);
      Columns[TableNameIndex] = this.CreateStringColumn(2, "TableName", 512);
      Columns[ColumnNameIndex] = this.CreateStringColumn(3, "ColumnName", 512);
      Columns[KeySeqIndex] = CreateBooleanColumn(4, "KeySeq");
      Columns[KeyNameIndex] = this.CreateStringColumn(5, "KeyName", 255);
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
      // The column filter is not sent to the provider; it is applied to each result in the loop.
      FilterResult columnFilter = ResolveFilter(statement,
        "ColumnName", parameters);
      PrimaryKeyInfo[] primaryKeys = null;
      try
      {
        AttributeFlags flags = new AttributeFlags();
        flags.Visible = true;
        primaryKeys = connection.QueryPrimaryKeys(catalogName,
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
      if (primaryKeys == null)
      {
        return new ItemList2<ConnectionProperties2>();
      }
      {
        ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
        for (int index = 0; index < primaryKeys.Length; index++)
        {
          PrimaryKeyInfo primaryKey = primaryKeys[index];
          // Same rule as MatchesColumnFilter in KeyColumnTable: FilterValue is tested with aj,
          // otherwise a non-null EscapedValue is tested with Iq, otherwise the key is kept.
          if (columnFilter.FilterValue != null)
          {
            if (!StringUtil.aj(columnFilter.FilterValue,
              primaryKey.GetColumnName()))
            {
              continue;
            }
          }
          else if (columnFilter.EscapedValue != null && !StringUtil.Iq(columnFilter.EscapedValue,
            primaryKey.GetColumnName()))
          {
            continue;
          }
          ObjectList row = new ObjectList(Columns.Length);
          row.D(Columns.Length);
          row.S(CatalogNameIndex, primaryKey.GetCatalogName());
          row.S(SchemaNameIndex, primaryKey.GetSchemaName());
          row.S(TableNameIndex, primaryKey.GetTableName());
          row.S(ColumnNameIndex, primaryKey.GetColumnName());
          // KeySeq is written as text through string concatenation.
          row.S(KeySeqIndex, "" + primaryKey.GetKeySeq());
          row.S(KeyNameIndex, primaryKey.GetKeyName());
          this.FillExtraInfo(row, primaryKey);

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
