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
    public string ii() => GetUserConnectionId();
    public string ib() => GetLocationPath();
    // Matched at the same call in a sibling file or 087's twin: CacheTableStatement.cs's Sd(SysConnectionPropsFlag) is
    // CacheQueryStatement's HasPermission of it; the replicator's D/S list tables then views as 087's
    // ReplicateCommand.BuildSources calls ListTables/ListViews; rt() is what the other callers of
    // CacheSettings.Parse pass, GetDateFormat(); the log channel is the user connection id that 087's
    // CacheStatementExecutor writes in the same log lines; the others by their unique result type.
    public bool Sd(uint permission) => HasPermission(permission);
    public string GetLogChannel() => GetUserConnectionId();
    public void Z(int level, LogEntry2 module, string format, params object[] args) => LogEvent(level, module, format, args);
    public BulkRowsTable rX() => GetDiagnostics();
    public TableInfoCollection D(string catalog, string schema, string table) => ListTables(catalog, schema, table);
    public TableInfoCollection S(string catalog, string schema, string table) => ListViews(catalog, schema, table);
    public bool SupportsOption(EvdeFen.Sql.DbOptions option) => GetDbOptionFlag(option);
    public ISessionAccess QK(bool forceNew) => CreateSession(forceNew);
    public EvdeFen.Sql.SourceDataTimeFormats rB() => GetTimeFormats();
    public ResultSetState HG() => GetEventHub();
    public string[] Sc(EvdeFen.Sql.SqlStatement statement) => GetBatchModes(statement);
    public EvdeFen.Sql.PrimaryKeyInfo[] h(string catalog, string schema, string table) => GetPrimaryKeys(catalog, schema, table);
    public EvdeFen.Sql.ITransformEvents iH() => GetTransformEvents();
    public DataTypeDescriptor iq() => GetMetadataHelper();
    public DataTypeDescriptor GetDataTypeDescriptor() => GetMetadataHelper();
    public EvdeFen.Sql.Dialect b() => GetDialect();
    public string rt() => GetDateFormat();
    public EvdeFen.Sql.IBatchOperationMgr SS(EvdeFen.Sql.SqlStatement statement) => CreateBatchOperation(statement);
    public bool UseUpperCaseIdentifiers() => IsUpperCaseIdentifiers();
    public bool UY() => IsUpperCaseIdentifiers();
  }
}
