namespace DataAccess
{
  /// <summary>
  /// RealDbDataAccess's log line under the short name that the back-ends call (message, level), one line; and
  /// the level of their "Invoking getCatalogs()", "Success buildColumnInfo" lines, api and infoLogLevel: 087's
  /// twins log the same lines at the same places at RealDbDataAccessBase.DebugLogLevel, 5, this class's
  /// verboseLogLevel.
  /// </summary>
  internal abstract partial class RealDbDataAccess
  {
    protected internal void n(string message, int level) => Log(message, level);
    public static int api => verboseLogLevel;
    public static int infoLogLevel => verboseLogLevel;
  }
}
