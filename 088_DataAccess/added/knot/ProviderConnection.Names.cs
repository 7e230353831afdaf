namespace DataAccess
{
  /// <summary>
  /// ProviderConnection's options and settings under the short names that the statements, the replication and the
  /// schema-file code call, one line each (each name is used with the arguments and result of the member it maps).
  /// </summary>
  partial class ProviderConnection
  {
    public bool yN(EvdeFen.Sql.DbOptions option, bool defaultValue) => GetBoolOption(option, defaultValue);
    public bool Sx(EvdeFen.Sql.DbOptions option) => GetDbOptionFlag(option);
    public string AR(EvdeFen.Sql.DbOptions option) => GetDbOptionString(option);
    public string[] yX(EvdeFen.Sql.DbOptions option, string[] defaultValue) => GetListOption(option, defaultValue);
    public string[] Aq(EvdeFen.Sql.DbOptions option) => GetDbOptionStringArray(option);
    public bool Nd(string name, bool defaultValue) => GetBoolSetting(name, defaultValue);
    public uint ii() => GetConnectionId();
    public string ib() => GetLocationPath();
  }
}
