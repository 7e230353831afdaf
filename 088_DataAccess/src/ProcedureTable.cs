/*
 * Builds the rows of the sys_procedures metadata table. QueryRows passes the catalog, schema and
 * procedure name filters to QueryProcedures, with flags taken from connection and application
 * options. It then keeps the procedures whose type matches the ProcedureType filter and writes a
 * 5-column row for each, followed by any custom columns from the CustomizedProcedures option. An
 * error is dropped unless ShouldRethrow returns true, and in that case an empty list is returned.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// 表格「SYS_PROCEDURES」。
  /// </summary>
  internal sealed class ProcedureTable : MetadataTable
  {
    public ProcedureTable() : base(
      "sys_procedures")
    {
    }

    /// <summary>
    /// Slot positions in Columns and in every row; each must equal the position passed to the
    /// matching Create*Column call.
    /// </summary>
    public static readonly int CatalogNameIndex = 0;
    public static readonly int SchemaNameIndex = 1;
    public static readonly int ProcedureNameIndex = 2;
    public static readonly int DescriptionIndex = 3;
    public static readonly int ProcedureTypeIndex = 4;

    public override void InitializeColumns()
    {
      ColumnOffset = 5;
      ExtraColumns = LoadCustomColumns(EvdeFen.Sql.DbOptions.CustomizedProcedures);
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[CatalogNameIndex] = this.CreateStringColumn(0, "CatalogName", 255);
      Columns[SchemaNameIndex] = this.CreateStringColumn(1, "SchemaName", 255);
      Columns[ProcedureNameIndex] = this.CreateStringColumn(2, "ProcedureName", 255);
      Columns[DescriptionIndex] = this.CreateStringColumn(3, "Description", 512);
      Columns[ProcedureTypeIndex] = this.CreateStringColumn(4, "ProcedureType", 512);
      base.InitializeColumns();
    }

    public override ItemList2<ConnectionProperties2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.QueryParameterCollection parameters)
    {
      ProviderConnection connection = (ProviderConnection)(((MetadataDataAccess)dataAccess).GetConnection());
      string catalogName = GetFilterValue(statement,
        "CatalogName", parameters);
      string schemaName = GetFilterValue(statement,
        "SchemaName", parameters);
      string procedureName = GetFilterValue(statement,
        "ProcedureName", parameters);
      // The procedure type is not sent to the provider; it is checked against each result in the
      // loop.
      string procedureType = GetFilterValue(statement,
        "ProcedureType", parameters);
      UpdateFlags flags = new UpdateFlags();
      // Active follows the connection's ExpandCatalogSchemas option, and Pending follows the
      // application-wide SortProcedures setting; both default to true.
      flags.Active = connection.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
      flags.Writable = false;
      flags.Updated = true;
      flags.Pending = AppConfig.l.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortProcedures, true);
      EvdeFen.Sql.SpInfo[] procedures = null;
      try
      {
        procedures = connection.QueryProcedures(catalogName, schemaName, procedureName, flags);
      }
      catch (Exception ex)
      {
        if (ShouldRethrow(dataAccess,
          ex))
        {
          throw;
        }
      }
      if (procedures == null)
      {
        return new ItemList2<ConnectionProperties2>();
      }
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      for (int index = 0; index < procedures.Length; index++)
      {
        SpInfo procedure = procedures[index];
        ObjectList row = new ObjectList(Columns.Length);
        row.D(Columns.Length);
        // A null type filter keeps every procedure; otherwise the type is compared with
        // StringUtil.Iq. The row is allocated before this check, so it is unused when the type
        // does not match.
        if (procedureType == null || StringUtil.Iq(procedureType,
          procedure.GetProcedureType()))
        {
          row.S(CatalogNameIndex, procedure.GetCatalogName());
          row.S(SchemaNameIndex, procedure.GetSchemaName());
          row.S(ProcedureNameIndex, procedure.GetProcedureName());
          row.S(DescriptionIndex, procedure.GetDescription());
          row.S(ProcedureTypeIndex, procedure.GetProcedureType());
          this.FillExtraInfo(row, procedure);

          MirorelItem item = new MirorelItem(false, ColumnIndex, row, null);
          DataItem dataItem = new DataItem("",
            item);
          ConnectionProperties2 rowItem = new MirorelItemView(dataItem, true);
          rows.Add(rowItem);
        }
      }
      return rows;
    }
  }
}
