/*
 * Adapts DriverDataAccess to the CDS provider name. During Initialize it replaces the shared rules
 * with a fresh GetCapabilities result that has RelaxCast turned on. IsCdsName accepts the short or
 * full name case-insensitively and returns false for null or empty input.
 */
using EvdeFen.Sql;

namespace ODataProvider {
  /// <summary>
  /// Summary description for CDSDataAccess.
  /// </summary>
  internal class CdsDataAccess : DriverDataAccess {

    public CdsDataAccess(IDataConnection conn) : base(conn) { }

    public override string GetProviderName() {
      return "CDS";
    }

    protected internal override void Initialize(bool forExecuteUpdate) {
      base.Initialize(forExecuteUpdate);
      SetRules();
    }

    public static bool IsCdsName(string objStr) {
      return !StringUtil.IsNullOrEmpty(objStr) && (StringUtil.EqualsIgnoreCase(objStr, "CDS") || StringUtil.EqualsIgnoreCase(objStr, "System.Data.CData.CDS"));
    }

    private void SetRules() {
      rules = GetCapabilities();
      rules.RelaxCast = true;
    }

    public override string GetDataAccessName() {
      return "CDATACDSDataAccess";
    }

  }
}
