/*
 * Builds the rows of the sys_keycolumns metadata table, merging a table's primary key columns with
 * its foreign key columns. The IsKey and IsForeignKey filters decide which of the two provider
 * queries run; when neither filter is given, both run. Each result must pass MatchesColumnFilter
 * before it becomes a 12-column row, with primary key rows added before foreign key rows. A table
 * name that IsTempTable accepts returns an empty list without any query.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// 表格「SYS_KEYCOLUMNS」。
  /// </summary>
  internal sealed class KeyColumnTable : MetadataTable
  {
    public KeyColumnTable() : base(
      "sys_keycolumns")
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
    public static readonly int IsKeyIndex = 4;
    public static readonly int IsForeignKeyIndex = 5;
    public static readonly int PrimaryKeyNameIndex = 6;
    public static readonly int ForeignKeyNameIndex = 7;
    public static readonly int ReferencedCatalogNameIndex = 8;
    public static readonly int ReferencedSchemaNameIndex = 9;
    public static readonly int ReferencedTableNameIndex = 10;
    public static readonly int ReferencedColumnNameIndex = 11;

    public override void InitializeColumns()
    {
      ColumnOffset = 12;
      ExtraColumns = new ColumnDefinition[0];
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[CatalogNameIndex] = this.CreateStringColumn(0, "CatalogName", 255);
      Columns[SchemaNameIndex] = this.CreateStringColumn(1, "SchemaName", 255);
      Columns[TableNameIndex] = this.CreateStringColumn(2, "TableName", 512);
      Columns[ColumnNameIndex] = this.CreateStringColumn(3, "ColumnName", 512);
      Columns[IsKeyIndex] = CreateDefaultColumn(4, "IsKey");
      Columns[IsForeignKeyIndex] = CreateDefaultColumn(5, "IsForeignKey");
      Columns[PrimaryKeyNameIndex] = this.CreateStringColumn(6, "PrimaryKeyName", 255);
      Columns[ForeignKeyNameIndex] = this.CreateStringColumn(7, "ForeignKeyName", 255);
      Columns[ReferencedCatalogNameIndex] = this.CreateStringColumn(8, "ReferencedCatalogName", 512);
      Columns[ReferencedSchemaNameIndex] = this.CreateStringColumn(9, "ReferencedSchemaName", 512);
      Columns[ReferencedTableNameIndex] = this.CreateStringColumn(10, "ReferencedTableName", 512);
      Columns[ReferencedColumnNameIndex] = this.CreateStringColumn(11, "ReferencedColumnName", 512);
      base.InitializeColumns();
    }

    /// <summary>
    /// A FilterValue takes precedence and is tested with StringUtil.aj. Otherwise a non-null
    /// EscapedValue is compared with StringUtil.Iq, and when neither is set every column matches.
    /// </summary>
    private static bool MatchesColumnFilter(FilterResult columnFilter, string columnName)
    {
      if (columnFilter.FilterValue != null)
      {
        return StringUtil.aj(columnFilter.FilterValue, columnName);
      }
      return columnFilter.EscapedValue == null || StringUtil.Iq(columnFilter.EscapedValue, columnName);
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
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      // This check runs before any other filter is read, so a temp table never reaches the
      // provider.
      if (!StringUtil.IsNullOrEmpty(tableName) && EvdeFen.Sql.SqlUtilities.IsTempTable(tableName))
      {
        return rows;
      }
      FilterResult columnFilter = ResolveFilter(statement,
        "ColumnName", parameters);
      string foreignKeyFilter = GetFilterValue(statement,
        "IsForeignKey", parameters);
      string keyFilter = GetFilterValue(statement,
        "IsKey", parameters);
      bool includeForeignKeys;
      bool includeKeys;
      // When both filters are given, each comes from its own value. IsForeignKey alone excludes
      // primary keys, IsKey alone excludes foreign keys (Id is given true), and neither includes
      // both. For example, IsKey = "true" on its own returns only primary key rows.
      if (foreignKeyFilter != null && keyFilter != null)
      {
        includeForeignKeys = StringUtil.Id(foreignKeyFilter, false);
        includeKeys = StringUtil.Id(keyFilter, false);
      }
      else if (foreignKeyFilter != null && keyFilter == null)
      {
        includeForeignKeys = StringUtil.Id(foreignKeyFilter, false);
        includeKeys = false;
      }
      else if (foreignKeyFilter == null && keyFilter != null)
      {
        includeForeignKeys = false;
        includeKeys = StringUtil.Id(keyFilter, true);
      }
      else
      {
        includeForeignKeys = true;
        includeKeys = true;
      }
      if (includeKeys)
      {
        // Fixed flags passed unchanged to QueryPrimaryKeys.
        AttributeFlags flags = new AttributeFlags();
        flags.Editable = true;
        flags.Keyed = false;
        flags.Indexed = true;
        flags.Visible = true;
        try
        {
          PrimaryKeyInfo[] primaryKeys = connection.QueryPrimaryKeys(catalogName,
            schemaName, tableName, flags);
          if (primaryKeys != null)
          {
            for (int index = 0; index < primaryKeys.Length; index++)
            {
              PrimaryKeyInfo primaryKey = primaryKeys[index];
              if (!MatchesColumnFilter(columnFilter, primaryKey.GetColumnName()))
              {
                continue;
              }
              ObjectList row = new ObjectList(Columns.Length);
              row.D(Columns.Length);
              row.S(CatalogNameIndex, primaryKey.GetCatalogName());
              row.S(SchemaNameIndex, primaryKey.GetSchemaName());
              row.S(TableNameIndex, primaryKey.GetTableName());
              row.S(ColumnNameIndex, primaryKey.GetColumnName());
              row.S(IsKeyIndex, "true");
              row.S(IsForeignKeyIndex, "false");
              row.S(PrimaryKeyNameIndex, primaryKey.GetKeyName());
              // The foreign key and referenced cells are set to null on primary key rows.
              row.S(ForeignKeyNameIndex, null);
              row.S(ReferencedCatalogNameIndex, null);
              row.S(ReferencedSchemaNameIndex, null);
              row.S(ReferencedTableNameIndex, null);
              row.S(ReferencedColumnNameIndex, null);
              this.FillExtraInfo(row, primaryKey);

              MirorelItem item = new MirorelItem(false, ColumnIndex, row, null);
              DataItem dataItem = new DataItem("",
                item);
              ConnectionProperties2 rowItem = new MirorelItemView(dataItem, true);
              rows.Add(rowItem);
            }
          }
        }
        catch (System.Exception ex)
        {
          // The primary key pass has its own handler, so a swallowed failure here still lets the
          // foreign key pass run.
          if (ShouldRethrow(dataAccess,
            ex))
          {
            throw;
          }
        }
      }
      if (includeForeignKeys)
      {
        try
        {
          // Direction 1 is the same value ForeignKeyTable labels FOREIGNKEY_TYPE_IMPORT, so the
          // rows describe this table's own foreign key columns.
          ForeignKeyInfo[] foreignKeys = connection.GetForeignKeyInfos(catalogName,
            schemaName, tableName, 1);
          // A null result ends the loop at once through the condition, without a separate check.
          for (int index = 0; foreignKeys != null && index < foreignKeys.Length; index++)
          {
            ForeignKeyInfo foreignKey = foreignKeys[index];
            if (!MatchesColumnFilter(columnFilter, foreignKey.GetFkColumnName()))
            {
              continue;
            }
            ObjectList row = new ObjectList(Columns.Length);
            row.D(Columns.Length);
            row.S(CatalogNameIndex, foreignKey.GetFkCatalogName());
            row.S(SchemaNameIndex, foreignKey.GetFkSchemaName());
            row.S(TableNameIndex, foreignKey.GetFkTableName());
            row.S(ColumnNameIndex, foreignKey.GetFkColumnName());
            row.S(IsKeyIndex, "false");
            row.S(IsForeignKeyIndex, "true");
            row.S(PrimaryKeyNameIndex, foreignKey.GetPkName());
            row.S(ForeignKeyNameIndex, foreignKey.GetFkName());
            string referencedCatalog = foreignKey.GetPkCatalogName();
            // A missing referenced catalog or schema falls back to the connection's current
            // catalog or schema, as in ForeignKeyTable.
            row.S(ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : connection.GetCatalogName());
            string referencedSchema = foreignKey.GetPkSchemaName();
            row.S(ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : connection.GetSchemaName());
            row.S(ReferencedTableNameIndex, foreignKey.GetPkTableName());
            row.S(ReferencedColumnNameIndex, foreignKey.GetPkColumnName());
            this.FillExtraInfo(row, foreignKey);

            MirorelItem item = new MirorelItem(false, ColumnIndex, row, null);
            DataItem dataItem = new DataItem("",
              item);
            ConnectionProperties2 rowItem = new MirorelItemView(dataItem, true);
            rows.Add(rowItem);
          }
        }
        catch (System.Exception ex)
        {
          if (ShouldRethrow(dataAccess,
            ex))
          {
            throw;
          }
        }
      }
      return rows;
    }
  }
}
