/*
 * Probes a connection by listing its tables, falling back to views when none come back, then
 * reading the columns of the first one found. If neither exists and StringUtil2.Tk holds for the
 * uri attribute, an error is raised. Any exception, that one included, is rethrown wrapped in
 * TimeParseException, so success is output and pushed only when the probe completes.
 */
using System;

using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient {
  /*
   * TestConnection
   */
internal class ConnectionTestOperation : ProviderOperation, MIRORELOperation {
  public string Info() { return ""; }

  public void Exec(MIRORELContext qc) {
    this.Initialize(qc);

    ResolveUris(context, item);

    string uri = item.GetAttr("uri", 0);
    try {
      TableInfo[] tables = this.connection.GetTables(this.connection.GetCatalogName(), this.connection.GetSchemaName(), null);
      if (tables == null || tables.Length == 0) {
        tables = this.connection.GetViews(this.connection.GetCatalogName(), this.connection.GetSchemaName(), null);
      }
      if (tables != null && tables.Length > 0) {
        this.connection.GetColumns(tables[0].GetCatalogName(), tables[0].GetSchemaName(), tables[0].GetTableName());
      }
      else {
        if (StringUtil2.Tk(uri))
          throw new MIRORELException("TestConnection", "URI or DataSource must be set if schemas are not available in " + this.connection.gf());
      }
    }
    catch (Exception e) {
      throw new TimeParseException(e);
    }
    context.SetOutput("success", "true");
    context.PushItem();
 }
}
}
