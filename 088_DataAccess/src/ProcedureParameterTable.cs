/*
 * Builds the rows of the sys_procedureparameters metadata table. InitializeColumns lays out 21
 * fixed slots plus any custom columns from the CustomizedProcedureParameters option. QueryRows
 * passes the catalog, schema and procedure filters to QueryProcedureParameters, and the
 * IncludeResultColumns filter changes one of the flags it sends. Each returned parameter is
 * filtered by name in memory and written as one row. An error is dropped unless ShouldRethrow
 * returns true, and in that case an empty list is returned.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// 表格「SYS_PROCEDUREPARAMETERS」。
  /// </summary>
  internal sealed class ProcedureParameterTable : MetadataTable
  {
    public ProcedureParameterTable() : base(
      "sys_procedureparameters")
    {
    }

    /// <summary>
    /// Slot positions in Columns and in every row; each must equal the position passed to the
    /// matching Create*Column call.
    /// </summary>
    public static readonly int CatalogNameIndex = 0;
    public static readonly int SchemaNameIndex = 1;
    public static readonly int ProcedureNameIndex = 2;
    public static readonly int ColumnNameIndex = 3;
    public static readonly int DirectionIndex = 4;
    public static readonly int DataTypeIndex = 5;
    public static readonly int DataTypeNameIndex = 6;
    public static readonly int PrecisionIndex = 7;
    public static readonly int LengthIndex = 8;
    public static readonly int ScaleIndex = 9;
    public static readonly int IsNullableIndex = 10;
    public static readonly int IsRequiredIndex = 11;
    public static readonly int IsArrayIndex = 12;
    public static readonly int DescriptionIndex = 13;
    public static readonly int OrdinalIndex = 14;
    public static readonly int ValuesIndex = 15;
    public static readonly int SupportsStreamsIndex = 16;
    public static readonly int IsPathIndex = 17;
    public static readonly int DefaultIndex = 18;
    public static readonly int IsOdbcTypeCodeIndex = 19;
    public static readonly int IncludeResultColumnsIndex = 20;

    public override void InitializeColumns()
    {
      // Columns holds the fixed slots plus the custom ones; only slots 0 to 20 are assigned here.
      ColumnOffset = 21;
      ExtraColumns = LoadCustomColumns(EvdeFen.Sql.DbOptions.CustomizedProcedureParameters);
      Columns = new ColumnInfo[ColumnOffset + ExtraColumns.Length];
      Columns[CatalogNameIndex] = this.CreateStringColumn(0, "CatalogName", 255);
      Columns[SchemaNameIndex] = this.CreateStringColumn(1, "SchemaName", 255);
      Columns[ProcedureNameIndex] = this.CreateStringColumn(2, "ProcedureName", 512);
      Columns[ColumnNameIndex] = this.CreateStringColumn(3, "ColumnName", 512);
      Columns[DirectionIndex] = CreateIntegerColumn(4, "Direction");
      Columns[DataTypeIndex] = CreateIntegerColumn(5, "DataType");
      Columns[DataTypeNameIndex] = this.CreateStringColumn(6, "DataTypeName", 32);
      Columns[PrecisionIndex] = CreateIntegerColumn(7, "NumericPrecision");
      Columns[LengthIndex] = CreateIntegerColumn(8, "Length");
      Columns[ScaleIndex] = CreateIntegerColumn(9, "NumericScale");
      Columns[IsNullableIndex] = CreateDefaultColumn(10, "IsNullable");
      Columns[IsRequiredIndex] = CreateDefaultColumn(11, "IsRequired");
      Columns[IsArrayIndex] = CreateDefaultColumn(12, "IsArray");
      Columns[DescriptionIndex] = this.CreateStringColumn(13, "Description", 512);
      Columns[OrdinalIndex] = CreateIntegerColumn(14, "Ordinal");
      Columns[ValuesIndex] = this.CreateStringColumn(15, "Values", 2000);
      Columns[SupportsStreamsIndex] = CreateDefaultColumn(16, "SupportsStreams");
      Columns[IsPathIndex] = CreateDefaultColumn(17, "IsPath");
      Columns[DefaultIndex] = this.CreateStringColumn(18, "Default", 2000);
      Columns[IsOdbcTypeCodeIndex] = CreateColumn(19, "IsOdbcTypeCode", true);
      Columns[IncludeResultColumnsIndex] = CreateColumn(20, "IncludeResultColumns", true);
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
      FilterResult columnFilter = ResolveFilter(statement,
        "ColumnName", parameters);
      // Both booleans go through StringUtil.Id with false as the second argument.
      bool odbcTypeCode = StringUtil.Id(GetFilterValue(statement,
        "IsOdbcTypeCode", parameters),
          false);
      bool includeResultColumns = StringUtil.Id(GetFilterValue(statement,
        "IncludeResultColumns", parameters),
          false);

      // Fixed flags for the provider query; Local becomes true only when IncludeResultColumns is
      // requested.
      ZoneFlags flags = new ZoneFlags();
      flags.Open = true;
      flags.Valid = false;
      flags.Local = false;
      flags.Shared = true;
      flags.Remote = true;
      if (includeResultColumns)
      {
        flags.Local = true;
      }
      EvdeFen.Sql.SpParameterInfo[] procedureParameters = null;
      try
      {
        procedureParameters = connection.QueryProcedureParameters(catalogName,
          schemaName, procedureName, flags);
      }
      catch (Exception ex)
      {
        if (ShouldRethrow(dataAccess,
          ex))
        {
          throw;
        }
      }
      if (procedureParameters == null)
      {
        return new ItemList2<ConnectionProperties2>();
      }
      {
        ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
        for (int index = 0; index < procedureParameters.Length; index++)
        {
          SpParameterInfo parameter = procedureParameters[index];
          ObjectList row = new ObjectList(Columns.Length);
          row.D(Columns.Length);
          // The row is allocated before the name filter, so a skipped parameter simply leaves its
          // row unused. The filter follows the same FilterValue-then-EscapedValue rule as the key
          // tables.
          if (columnFilter.FilterValue != null)
          {
            if (!StringUtil.aj(columnFilter.FilterValue,
              parameter.GetParameterName()))
            {
              continue;
            }
          }
          else if (columnFilter.EscapedValue != null && !StringUtil.Iq(columnFilter.EscapedValue,
            parameter.GetParameterName()))
          {
            continue;
          }
          {
            row.S(CatalogNameIndex, parameter.GetCatalogName());
            row.S(SchemaNameIndex, parameter.GetSchemaName());
            row.S(ProcedureNameIndex, parameter.GetProcedureName());
            row.S(ColumnNameIndex, parameter.GetParameterName());
            row.S(DirectionIndex, "" + parameter.GetParamType());
            // When the IsOdbcTypeCode filter is true, the type is passed through ToSqlType before
            // it is written.
            row.S(DataTypeIndex, "" + (odbcTypeCode ? ToSqlType(parameter.GetDataType()) : parameter.GetDataType()));
            row.S(DataTypeNameIndex, parameter.GetDataTypeName());
            row.S(PrecisionIndex, "" + parameter.GetPrecision());
            row.S(LengthIndex, "" + parameter.GetColumnSize());
            row.S(ScaleIndex, "" + parameter.GetScale());
            // Concatenation gives "True" or "False" here, while IsArray, SupportsStreams and
            // IsPath below are written in lowercase.
            row.S(IsNullableIndex, parameter.GetIsNullable() + "");
            row.S(IsRequiredIndex, parameter.GetIsRequired() + "");
            bool isArray = StringUtil.Id(parameter.GetExtraInfo("IsArray"),
              false);
            row.S(IsArrayIndex, isArray ? "true" : "false");
            row.S(DescriptionIndex, parameter.GetDescription());
            row.S(OrdinalIndex, "" + parameter.GetOrdinal());
            // The Values and Default cells come from extra info under the lowercase keys "values"
            // and "default".
            row.S(ValuesIndex, parameter.GetExtraInfo("values"));
            // SupportsStreams is true if either StreamInput or StreamOutput is true.
            bool supportsStreams = (StringUtil.Id(parameter.GetExtraInfo("StreamInput"),
                false) || StringUtil.Id(parameter.GetExtraInfo("StreamOutput"),
                  false));
            row.S(SupportsStreamsIndex, supportsStreams ? "true" : "false");
            bool isPath = StringUtil.Id(parameter.GetExtraInfo("IsPath"),
              false);
            row.S(IsPathIndex, isPath ? "true" : "false");
            row.S(DefaultIndex, parameter.GetExtraInfo("default"));
            this.FillExtraInfo(row,
              parameter);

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
}
