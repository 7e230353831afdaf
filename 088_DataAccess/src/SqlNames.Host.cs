using DataAccess;

namespace DataAccess
{

// SameTable, which takes the connection as IConnectionHost (DataAccess.StructsAndInterfaces.cs).
internal partial class SqlNames
{
  /// <summary>
  /// The same instance always matches. Catalog and schema are compared only when the host supports
  /// them and at least one side sets them. After that the result depends on the aliases.
  /// </summary>
  public static bool SameTable(IConnectionHost host, EvdeFen.Sql.SqlTable left, EvdeFen.Sql.SqlTable right)
  {
    if (left == right)
      return true;
    if (host != null)
    {
      if (host.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && (left.GetCatalog() != null || right.GetCatalog() != null) && !SqlNames.NamesEqual(left.GetCatalog(), right.GetCatalog()))
        return false;
      if (host.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && (left.GetSchema() != null || right.GetSchema() != null) && !SqlNames.NamesEqual(left.GetSchema(), right.GetSchema()))
        return false;
    }
    return SqlNames.NamesEqual(left.GetAlias(), right.GetAlias());
  }
}
}
