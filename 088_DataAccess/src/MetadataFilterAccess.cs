/*
 * Answers column and table metadata for a named table from the connection support object first,
 * passing anything it cannot answer to the next data access, or returning an empty array when
 * there is none.
 */
using EvdeFen.Sql;

namespace DataAccess {
 internal class MetadataFilterAccess : ProxyIDataAccess {
  private IConnectionHost host;
  private IConnectionSupport support;
  private bool exactTableFilter;
  public MetadataFilterAccess(IConnectionHost connectionHost, IDataAccess next, IConnectionSupport connectionSupport) : base(connectionHost, next) {
   host = connectionHost;
   support = connectionSupport;
   exactTableFilter = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false);
  }

  public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
  {
   if (!StringUtil.IsNullOrEmpty(table))
   {
    catalog = StringUtil.II(catalog, host.GetCatalogName());
    schema = StringUtil.II(schema, host.GetSchemaName());
    // Catalog and schema go through StringUtil.II with the host's names before the lookup, and
    // those changed values are also what the fallback call receives.
    ColumnInfo[] columns = support.GetColumnInfos(catalog, schema, table);
    // A named column keeps only that column of the table.
    if (columns != null && !StringUtil.IsNullOrEmpty(column)) columns = System.Array.FindAll(columns, c => StringUtil.Iq(column, c.GetColumnName()));
    // A non-null array ends the search even when the column filter leaves it empty, so a table
    // lacking the named column returns no columns rather than asking _next.
    if (columns != null) return columns;
   }
   if (_next != null)
   {
    return _next.GetColumns(catalog, schema, table, column);
   }
   return new ColumnInfo[0];
  }

  public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
  {
   if (!StringUtil.IsNullOrEmpty(table))
   {
    catalog = StringUtil.II(catalog, host.GetCatalogName());
    schema = StringUtil.II(schema, host.GetSchemaName());
    TableInfo info = support.GetTableInfo(catalog, schema, table);
    if (info != null) {
     if (tableTypes == null || StringUtil.Im(tableTypes, info.GetTableType()))
     {
      return new TableInfo[]{info};
     }
    }
   }
   if (_next != null)
   {
    // Unless exact table filtering is configured, the table name is dropped and _next is asked
    // with null in its place.
    return _next.GetTables(catalog, schema, exactTableFilter?table:null, tableTypes);
   }
   return new TableInfo[0];
  }
 }

}
