/*
 * Binds a CdcConnection to a single provider. CreateDataSource ignores its assembly, type and
 * property arguments and, like ProviderName, returns one fixed provider name. IsAlloyDbName
 * accepts that name or its short alias, ignoring case, and returns false for null or empty input.
 */
using EvdeFen.Sql;

namespace ODataProvider {
  /// <summary>
  /// Summary description for AlloyDBDataAccess.
  /// </summary>
  internal class AlloyDBDataAccess : CdcConnection {

    public AlloyDBDataAccess(IDataConnection conn) : base(conn) { }

    protected internal override ProviderResult CreateDataSource(string assemblyName, string typeName, KeyValueMap<string, string> properties) {
      return ProviderResult.Create("System.Data.CData.AlloyDB");
    }

    public override string ProviderName() {
      return "System.Data.CData.AlloyDB";
    }

    public static bool IsAlloyDbName(string objStr) {
      return !StringUtil.IsNullOrEmpty(objStr) && (StringUtil.EqualsIgnoreCase(objStr, "alloydb") || StringUtil.EqualsIgnoreCase(objStr, "System.Data.CData.AlloyDB"));
    }

    public override string DataAccessName() {
      return "CDATAAlloyDBDataAccess";
    }
  }
}
