using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using EvdeFen.Sql;

namespace DataAccess {
  internal abstract partial class RealDbDataAccess : IDataAccess, IRowMapper, ISessionAccess, IBatchOperationMgr {
    /// <summary>
    /// Created lazily by GetCache with a default list of operation names in S; SupportsDdl and
    /// SupportsDml check that list, while the Merge* methods read capabilities.asm directly and so
    /// expect GetCache to have run first.
    /// </summary>
    protected internal ProviderCapabilities capabilities;
    /// <summary>
    /// Source of every connection property and of the logger; OpenConnection swaps a
    /// ProviderConnection for the adapter built by CreateCacheConnection, so later property reads
    /// go through that adapter.
    /// </summary>
    protected internal IDataConnection dataConnection;
    /// <summary>
    /// Set from the storegmtdatetime property on each OpenConnection, false by default;
    /// ConvertValue hands it to ConvertTimeSpan for date-time values whose data type code is
    /// neither 17 nor 5.
    /// </summary>
    protected internal bool storeGmtDateTime;
    /// <summary>
    /// Set to true when OpenConnection opens a connection or reuses one that is not closed;
    /// Disconnect commits a pending transaction when it is true and rolls back otherwise, and
    /// GetAutoCommit reports it only while no transaction is open.
    /// </summary>
    protected internal bool autoCommit;
    /// <summary>
    /// Rebuilt by CreateSqlModifier on every OpenConnection; BuildSqlText lets it modify each
    /// parser before building and skips it when it is null.
    /// </summary>
    protected internal NameAndTypeNormalizer sqlModifier;
    /// <summary>
    /// Read on every OpenConnection from a connection property, with true passed as the default
    /// argument to StringUtil.Id.
    /// </summary>
    protected internal bool storeValueAsCaseSensitive;
    protected internal int connectionNumber;
    /// <summary>
    /// Type list from CreateTypeMap, rebuilt on each OpenConnection; FindDataType searches it and a
    /// SELECT * FROM sys_datatypes query returns it as rows.
    /// </summary>
    protected internal ObjectList typeMap;
    /// <summary>
    /// Made lazily by MapRow through CreateTransferLogger and then cast to CacheTableSynchronizer
    /// there, so an override of CreateTransferLogger has to return that type or MapRow fails with
    /// an invalid cast.
    /// </summary>
    private IRowMapper rowMapper;
    /// <summary>
    /// Created on first use by GetBatchManager on the root instance of a parent chain; Disconnect
    /// clears the batch but keeps this object for reuse.
    /// </summary>
    private IBatchOperationMgr batchManager;
    /// <summary>
    /// When set, OpenConnection lets it fill a ConnectionHolder2 and takes the connection,
    /// ownsConnection and shouldOpen from that holder instead of using defaults.
    /// </summary>
    private IRecordWriter connectionInitializer;
    /// <summary>
    /// Filled only while still null, so the first OpenConnection decides it and later reconnects
    /// keep it; GetMetadata hands out a fresh empty ColumnIndex when it was never filled.
    /// </summary>
    private ColumnIndex metadata;
    /// <summary>
    /// Created on the first row error that OnRowUpdated sees; the batch manager reads it after
    /// ExecuteBatch and empties it in ClearBatch, and GetErrorMessages exposes its text.
    /// </summary>
    private TextBuffer errorMessages;
    /// <summary>
    /// Computed once by GetServerVersion from the connection's ServerVersion text; Disconnect
    /// leaves it in place, so a later connection reuses the cached value.
    /// </summary>
    protected internal PageWindow serverVersion;
    /// <summary>
    /// Decides whether Disconnect and the Connect failure path may close the DbConnection; it is
    /// true without an initializer and otherwise comes from the holder the initializer fills.
    /// </summary>
    protected internal bool ownsConnection;
    /// <summary>
    /// OpenConnection calls Open and sets autoCommit on a new connection only when both its open
    /// argument and this flag are true.
    /// </summary>
    protected internal bool shouldOpen;
    /// <summary>
    /// Table of the last statement ExecuteQuery ran through ExecuteNonQuery in autocommit mode with
    /// no transaction; a select whose GetFromLast() is true reads the identity value of this table
    /// through GetLastIdentityResult.
    /// </summary>
    private SqlTable lastTable;
    /// <summary>
    /// When set, the public members that check GetParent forward to this instance and leave this
    /// object's own state unused.
    /// </summary>
    private RealDbDataAccess parent;
    /// <summary>
    /// Attached to a newly created connection under the name CustomizedLog when GetCache().R is
    /// true, so it must be set before the connection is created to take effect.
    /// </summary>
    private object context;
    /// <summary>
    /// Attached under the name TokenStoreFactory, under the same conditions and timing as context.
    /// </summary>
    private object tokenStoreFactory;
    /// <summary>
    /// Two entries, catalog then schema, filled on the first GetSchemaProperty call and kept even
    /// when both entries are null.
    /// </summary>
    private string[] identifierInfo;
    /// <summary>
    /// Sum of RecordsAffected across RowUpdated events, reset to 0 each time CreateDataAdapter
    /// builds an adapter and quoted in each row error message.
    /// </summary>
    private int affectedRowCount;
    /// <summary>
    /// Hook for the handler attached by the latest CreateDataAdapter; DisposeDataAdapter removes
    /// this one, so only the newest adapter's handler can be detached.
    /// </summary>
    private EventHook rowUpdatedHook;
    /// <summary>
    /// Open transaction from BeginTransaction, or null; ExecuteQuery, ExecuteSimpleQuery and the
    /// batch insert command attach it to the commands they create, and commit, rollback and
    /// Disconnect set it back to null.
    /// </summary>
    private DbTransaction transaction;
    /// <summary>
    /// Made by CreateRebuildOptions during OpenConnection; GetQuotedTableName, QuoteIdentifier,
    /// NormalizeIdentifier and BuildSqlText read it, and it is null before the first
    /// OpenConnection.
    /// </summary>
    protected internal RebuildOptions rebuildOptions;
    /// <summary>
    /// Provider dialect from CreateDialect; it creates the DbConnection, supplies the statement
    /// processor for DDL text and renders the final SQL in BuildSqlText.
    /// </summary>
    protected internal AssemblyLoader dialect;
    /// <summary>
    /// Null until OpenConnection creates or receives it, and null again after Disconnect;
    /// GetDbConnection returns the parent's connection instead when a parent is set.
    /// </summary>
    public DbConnection dbConnection;

    /// <summary>
    /// Used in every log prefix and in the source names of the exceptions this class creates.
    /// </summary>
    public abstract string ProviderName();

    /// <summary>
    /// CreateCacheConnection calls this with all properties of a ProviderConnection, names passed
    /// through StringUtil.aw, and stores the result as the connectionstring setting.
    /// </summary>
    protected internal abstract string BuildConnectionString(KeyValueMap<string, string> properties);

    /// <summary>
    /// OpenConnection calls this once per connection with the resolved provider name and connection
    /// string and null properties; the returned dialect is what creates the DbConnection.
    /// </summary>
    protected internal abstract AssemblyLoader CreateDialect(string providerName, string connectionString, KeyValueMap<string, string> properties);

    /// <summary>
    /// A null result is allowed: BuildSqlText then builds the statement without modification.
    /// </summary>
    protected internal abstract NameAndTypeNormalizer CreateSqlModifier();

    /// <summary>
    /// Turns library time values into CLR values before binding; GetParameterValue calls it first
    /// and then coerces by data type code. The checks run in order: a TimeValue always becomes a
    /// TimeSpan, a DateTimeValue becomes a TimeSpan for code 17 (time) and goes through
    /// ConvertTimeSpan otherwise, and any other value, such as the bool BuildDeleteStatement
    /// passes, is returned unchanged.
    /// </summary>
    public virtual object ConvertValue(object value, int dataType, int options) {
      if (value is TimeValue) {
        TimeValue time = (TimeValue)value;
        return new TimeSpan(time.GetDays(), time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
      }
      else if (dataType == 17 && value is DateTimeValue) {
        DateTimeValue dateTime = ((DateTimeValue)value).dZ();
        return new TimeSpan(dateTime.iH(), dateTime.iP(), dateTime.im());
      }
      else if (value is DateTimeValue) {
        // Date values (code 5) get toGmt false; every other code follows storeGmtDateTime.
        if (dataType == 17 || dataType == 5) {
          return ConvertTimeSpan((DateTimeValue)value, false);
        }
        else {
          return ConvertTimeSpan((DateTimeValue)value, storeGmtDateTime);
        }
      }

      return value;
    }

    /// <summary>
    /// True until OpenConnection reads the useunicodestring property.
    /// </summary>
    protected internal bool useUnicodeString = true;

    /// <summary>
    /// Values of 0 or less turn ShortenTableName off; a subclass sets a positive limit to have long
    /// temp table names cut by TruncateName.
    /// </summary>
    protected internal int maxTableNameLength = -1;

    /// <summary>
    /// Default seconds for commands without their own timeout; OpenConnection rereads it from
    /// commandtimeout with 30 as fallback argument.
    /// </summary>
    private int commandTimeout = 30;

    /// <summary>
    /// Value BeginTransaction casts to IsolationLevel; it stays -1 until SetIsolationLevel, and
    /// GetIsolationLevel returns it whenever no transaction is open.
    /// </summary>
    private int isolationLevel = -1;

    /// <summary>
    /// Only stores the data connection; nothing is opened until Connect, ValidateConnection or
    /// EnsureConnected runs OpenConnection.
    /// </summary>
    protected internal RealDbDataAccess(IDataConnection connection) {
      this.dataConnection = connection;
    }

    /// <summary>
    /// Null until OnRowUpdated records a row error; after ClearBatch truncates the buffer it
    /// returns an empty string instead.
    /// </summary>
    public string GetErrorMessages() {
      if (this.errorMessages == null) {
        return null;
      }

      return this.errorMessages.ToString();
    }

    /// <summary>
    /// Identity hook applied before binding; callers cast the parameter's internal data type code
    /// directly to DbType before calling, so an override receives that cast value.
    /// </summary>
    protected internal virtual DbType MapDbType(DbType type) {
      return type;
    }

    protected internal virtual string GetCatalogName2(TableReader reader) {
      return reader.GetString("TABLE_CATALOG");
    }

    protected internal virtual string GetSchemaName2(TableReader reader) {
      return reader.GetString("TABLE_SCHEMA");
    }

    /// <summary>
    /// ReadProcedures and ReadProcedureParameters replace their catalog argument with this value on
    /// every row.
    /// </summary>
    protected internal virtual string GetProcedureCatalog(TableReader reader) {
      return reader.GetString("specific_catalog");
    }

    /// <summary>
    /// Maps a provider type name to an internal code (12 bigint, 10 smallint, 2 tinyint, 7 decimal
    /// by GetParameterValue's labels) through StringUtil.IL checks, then falls back to TypeNames.a
    /// for any other name.
    /// </summary>
    protected internal virtual int MapTypeNameToCode(string typeName) {
      if (StringUtil.IL(typeName, "bigint")) {
        return 12;
      }
      if (StringUtil.IL(typeName, "smallint")) {
        return 10;
      }
      if (StringUtil.IL(typeName, "tinyint")) {
        return 2;
      }
      if (StringUtil.IL(typeName, "number") || StringUtil.IL(typeName, "numeric")) {
        return 7;
      }

      return TypeNames.a(typeName);
    }

    /// <summary>
    /// Maps a CLR field type to an internal code: signed and unsigned integers of one width share a
    /// code, DateTime and DateTimeOffset share code 6, and any type not listed becomes 13, the same
    /// code as DBNull. ReadMetaInfos uses this when the schema table gives a Type.
    /// </summary>
    protected internal virtual int MapTypeToCode(Type type) {
      if (type == typeof(string)) {
        return 16;
      }
      if (type == typeof(TimeSpan)) {
        return 17;
      }
      if (type == typeof(sbyte)) {
        return 2;
      }
      if (type == typeof(ushort)) {
        return 10;
      }
      if (type == typeof(uint)) {
        return 11;
      }
      if (type == typeof(ulong)) {
        return 12;
      }
      if (type == typeof(bool)) {
        return 3;
      }
      if (type == typeof(byte)) {
        return 2;
      }
      if (type == typeof(short)) {
        return 10;
      }
      if (type == typeof(int)) {
        return 11;
      }
      if (type == typeof(long)) {
        return 12;
      }
      if (type == typeof(float)) {
        return 15;
      }
      if (type == typeof(double)) {
        return 8;
      }
      if (type == typeof(decimal)) {
        return 7;
      }
      if (type == typeof(DateTime)) {
        return 6;
      }
      if (type == typeof(DateTimeOffset)) {
        return 6;
      }
      if (type == typeof(Guid)) {
        return 9;
      }
      if (type == typeof(DBNull)) {
        return 13;
      }
      if (type == typeof(byte[])) {
        return 1;
      }

      return 13;
    }

    public DbTransaction GetTransaction() {
      return this.transaction;
    }

    /// <summary>
    /// Returned as text because it is stored as a name/value string pair in a column's extra list.
    /// </summary>
    protected internal virtual string GetIsSearchable(int dataType, string typeName) {
      return "true";
    }

    /// <summary>
    /// Format hooks for subclasses; this one and the next three each return a fixed pattern string.
    /// </summary>
    protected internal virtual string GetStoreDateTimeFormat() {
      return "yyyy-MM-dd HH:mm:ss.SSS";
    }

    protected internal virtual string GetDateTimeFormat() {
      return "MM/dd/yyyy HH:mm:ss";
    }

    protected internal virtual string GetDateFormat() {
      return "yyyy-MM-dd";
    }

    protected internal virtual string GetTimeFormat() {
      return "HH:mm:ss";
    }

    /// <summary>
    /// Every command this class creates gets its timeout through here, so an override changes it
    /// for ExecuteQuery, ExecuteSimpleQuery and the batch insert command together.
    /// </summary>
    public virtual void SetCommandTimeout(DbCommand command, int timeout) { command.CommandTimeout = timeout; }

    /// <summary>
    /// Maps a parameter mode string to a parameter type code: IN gives 1, OUT 4, INOUT or IN/OUT 2,
    /// anything else 0. MapParameterDirection later turns 1 into direction 0, 4 into 1 and 2 into
    /// 2, which AddParameter binds as input, output and input/output.
    /// </summary>
    protected internal virtual int ParseParameterMode(string mode) {
      if (StringUtil.IL("IN", mode)) {
        return 1;
      }
      else if (StringUtil.IL("OUT", mode)) {
        return 4;
      }
      else if (StringUtil.IL("INOUT", mode) || StringUtil.IL("IN/OUT", mode)) {
        return 2;
      }

      return 0;
    }

    /// <summary>
    /// Last step on a stored-procedure command's text in ExecuteQuery, after parameter resolution,
    /// so an override sees the resolved parameter list.
    /// </summary>
    protected internal virtual string ProcessProcedureText(string text, QueryParameterCollection parameters) {
      return text;
    }

    /// <summary>
    /// Returns null to drop a row whose catalog does not match catalogFilter under StringUtil.Iq; a
    /// null filter keeps every row.
    /// </summary>
    protected internal virtual SchemaInfo CreateSchemaInfo(TableReader reader, string catalogFilter) {
      string catalog = GetCatalogName2(reader);
      string schema = this.GetSchemaName2(reader);
      if (catalogFilter == null || StringUtil.Iq(catalogFilter, catalog)) {
        return new SchemaInfo(catalog, schema, null);
      }

      return null;
    }

    /// <summary>
    /// Catalog and schema are reread from the row through the name hooks; the kind is TABLE or VIEW
    /// purely from isTable, matching the type restriction GetTableInfos used.
    /// </summary>
    protected internal virtual TableInfo CreateTableInfo(TableReader reader, string catalogName, string schemaName, bool isTable) {
      string catalog = GetCatalogName2(reader);
      string schema = this.GetSchemaName2(reader);
      return new TableInfo(catalog, schema, reader.GetString("table_name"), isTable ? "TABLE" : "VIEW", null, null, false, null);
    }

    protected internal virtual string GetPrimaryKeyColumnName(TableReader reader, string catalog, string schema, string table) {
      return reader.GetString("column_name");
    }

    /// <summary>
    /// Builds a ColumnInfo from an information_schema-style row, with the passed names used as
    /// fallbacks for missing catalog, schema and table columns.
    /// </summary>
    protected internal virtual ColumnInfo CreateColumnInfo(TableReader reader, ItemList2<string> keyColumns, string catalogName, string schemaName, string tableName) {
      string catalog = reader.GetString("table_catalog", catalogName);
      string schema = reader.GetString("table_schema", schemaName);
      string table = reader.GetString("table_name", tableName);
      string column = reader.GetString("column_name");
      int dataType = MapTypeNameToCode(reader.GetString("data_type"));
      bool isIdentity = reader.GetInt("is_identity", 0) > 0;
      // The size reads are nested so each later column is the fallback argument of the earlier
      // one: datetime_precision first, then numeric_precision, then character_maximum_length, then
      // 2000.
      int size = reader.GetInt("datetime_precision", reader.GetInt("numeric_precision", reader.GetInt("character_maximum_length", 2000)));
      // The code -99 is passed instead of the mapped code, so an override of GetIsSearchable
      // decides from the type name here.
      string searchable = GetIsSearchable(-99, reader.GetString("data_type"));
      // The extra list is flat name/value pairs: SystemDataType with the type name for the code,
      // then isSearchable with the text above.
      ItemList2<string> extra = new ItemList2<string>();
      extra.Add("SystemDataType");
      extra.Add(GetTypeNameForCode(dataType));
      extra.Add("isSearchable");
      extra.Add(searchable);
      // Code 3 is boolean, so the column is reported with size 1 whatever the reader gave.
      if (dataType == 3) {
        size = 1;
      }

      // The key flag needs keyColumns to be non-null; GetColumns passes GetPrimaryKeyNames, which
      // is an empty list unless overridden, so base columns report no keys.
      return new ColumnInfo(reader.GetInt("ordinal_position"), catalog, schema, table, column, dataType, 0, size, ColumnSizing.q(dataType, size), reader.GetInt("numeric_scale"), false, true, false, StringUtil.Id(reader.GetString("is_nullable"), false), reader.GetBool("ISREADONLY"), keyColumns.Contains(column), isIdentity, (string)null, (string)null, extra);
    }

    /// <summary>
    /// The name comes from specific_name and falls back to PROCEDURE_NAME when that is empty, so
    /// rows in either layout work.
    /// </summary>
    protected internal virtual SpInfo CreateProcedureInfo(TableReader reader, string catalog, string schema) {
      string name = reader.GetString("specific_name");
      if (StringUtil.IsNullOrEmpty(name)) {
        name = reader.GetString("PROCEDURE_NAME");
      }

      return new SpInfo(catalog, reader.GetString("specific_schema", schema), name, reader.GetString("routine_type"), (string)null, (IList<string>)null);
    }

    protected internal virtual SpParameterInfo CreateProcedureParameterInfo(TableReader reader, string catalog, string schemaName, string procedureName) {
      string procedure = reader.GetString("specific_name");
      if (StringUtil.IsNullOrEmpty(procedure)) {
        procedure = reader.GetString("PROCEDURE_NAME");
      }

      string schema = reader.GetString("specific_schema", schemaName);
      string name = reader.GetString("parameter_name");
      int dataType = MapTypeNameToCode(reader.GetString("data_type"));
      int size = reader.GetInt("datetime_precision", reader.GetInt("numeric_precision", reader.GetInt("character_maximum_length", 2000)));
      if (dataType == 3) {
        size = 1;
      }

      int mode = ParseParameterMode(reader.GetString("parameter_mode"));
      // The full name is the [{0}].[{1}].[{2}].[@{3}] pattern given catalog, schema, procedure and
      // parameter name in that order; the mode comes from ParseParameterMode.
      return new SpParameterInfo(reader.GetInt("ordinal_position"), StringUtil.YR("[{0}].[{1}].[{2}].[@{3}]", catalog, schema, procedure, name), catalog, schema, procedure, name, mode, dataType, size, ColumnSizing.q(dataType, size), reader.GetInt("numeric_scale"), false, false, GetTypeNameForCode(dataType), null, null);
    }

    /// <summary>
    /// Returning null, as here, makes GetLastIdentityResult return null instead of running a query.
    /// </summary>
    protected internal virtual string BuildMaxValueQuery(string column, string catalog, string schema, string table) {
      return null;
    }

    /// <summary>
    /// Binds one plain-SQL parameter; its value is converted with the parameter's own data type
    /// code, and an unnamed parameter gets p plus its 1-based index, so the first unnamed one
    /// becomes p1.
    /// </summary>
    protected internal void AddQueryParameter(DbCommand command, QueryParameter parameter, int index) {
      Log(StringUtil.YR("Invoking addQueryParam. Name:{0}, Value:{1}", parameter.GetName(), parameter.GetValueAsString()), verboseLogLevel);
      DbType dbType = this.MapDbType((DbType)parameter.GetDataType());
      object value = GetParameterValue(parameter, parameter.GetDataType());
      string name = parameter.GetName();
      if (StringUtil.IsNullOrEmpty(name)) {
        name = "p" + index;
      }

      AddParameter(command, index, name, (int)dbType, value, parameter.GetDirection());
    }

    /// <summary>
    /// Binds one stored-procedure parameter. The name is taken from the parameter, else from the
    /// server's parameter info, else p plus the index, and is written back to a parameter that had
    /// none so later lookups by name find it.
    /// </summary>
    protected internal virtual void AddProcedureParameter(DbCommand command, QueryParameter parameter, SpParameterInfo info, int index) {
      Log(StringUtil.YR("Invoking addSPParam. Name:{0}, Value:{1}", parameter.GetName(), parameter.GetValueAsString()), verboseLogLevel);
      string name = parameter.GetName();
      if (StringUtil.IsNullOrEmpty(name) && info != null) {
        name = info.GetParameterName();
      }

      if (StringUtil.IsNullOrEmpty(name)) {
        name = "p" + index;
      }

      if (StringUtil.IsNullOrEmpty(parameter.GetName())) {
        parameter.SetName(name);
      }

      DbType dbType = this.MapDbType((DbType)parameter.GetDataType());
      object value = GetParameterValue(parameter, (int)dbType);
      AddParameter(command, index, name, (int)dbType, value, parameter.GetDirection());
      // AddParameter has just appended the parameter, so the last entry is the one being sized:
      // the server's column size when info exists, int.MaxValue otherwise.
      if (info != null) {
        command.Parameters[command.Parameters.Count - 1].Size = info.GetColumnSize();
        return;
      }

      command.Parameters[command.Parameters.Count - 1].Size = int.MaxValue;
    }

    /// <summary>
    /// After this call, the public members that check GetParent forward to access instead of using
    /// this object's connection or state.
    /// </summary>
    protected internal virtual void SetParent(RealDbDataAccess access) {
      this.parent = access;
    }

    protected internal virtual RealDbDataAccess GetParent() {
      return this.parent;
    }

    /// <summary>
    /// Opens the connection and binds it to this instance. On failure, a connection that this
    /// instance owns and did not already hold is closed and cleared, so the next attempt can start
    /// again from scratch.
    /// </summary>
    public virtual void Connect() {
      // With a parent set, the parent connects and this instance keeps no connection of its own.
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.Connect();
        return;
      }

      bool wasHeld = dbConnection != null;
      try {
        OpenConnection(true);
      }
      catch (Exception ex) {
        LogFormat(errorLogLevel, "Opening connection is failed. Error:", StringUtil.sw(ex));

        if (this.ownsConnection && dbConnection != null && !wasHeld) {
          try {
            dbConnection.Close();
          }
          catch (Exception) { }
          finally {
            dbConnection = null;
          }
        }

        // The original exception is rethrown after cleanup, so callers see the opening failure
        // rather than a close error.
        throw ex;
      }
    }

    /// <summary>
    /// Sets up the connection and the state derived from it; it throws when a connection is already
    /// held, so Disconnect must run before calling it again. The open argument only controls
    /// whether Open is called; dialect, metadata, rebuild options and type map are prepared either
    /// way.
    /// </summary>
    protected internal virtual void OpenConnection(bool open)
    {
      if (dbConnection != null)
      {
        throw new Exception("The connection is opened.");
      }

      // An initializer may supply an existing connection through holder.Connection and decide
      // ownership and opening; without one this instance owns the connection it will create and
      // opens it.
      if (connectionInitializer != null)
      {
        ConnectionHolder2 holder = new ConnectionHolder2(dbConnection);
        this.connectionInitializer.WriteRecord(holder);
        this.dbConnection = holder.Connection;
        this.ownsConnection = holder.ReuseConnection;
        this.shouldOpen = holder.IsEnabled;
      }
      else
      {
        this.ownsConnection = true;
        this.shouldOpen = true;
      }

      // Checked after the initializer runs, so a missing data connection fails even if the
      // initializer produced a connection.
      if (this.dataConnection == null)
      {
        throw CreateException("IDataConnection must be set.");
      }
      else if (this.dataConnection is ProviderConnection)
      {
        // A ProviderConnection is wrapped so that connection string, timeout and date settings are
        // read from the derived properties CreateCacheConnection sets.
        this.dataConnection = CreateCacheConnection((ProviderConnection)this.dataConnection);
      }

      // The command timeout is reread on every open, with 30 as the fallback argument to
      // StringUtil.Kh.
      commandTimeout = StringUtil.Kh(this.dataConnection.GetConnectionProperty("commandtimeout"), 30);
      string providerName = this.dataConnection.GetConnectionProperty("providername");

      // providername and connectionstring are preferred; the cacheprovider and cacheconnection
      // properties are used only when those are empty.
      if (StringUtil.IsNullOrEmpty(providerName))
      {
        providerName = this.dataConnection.GetConnectionProperty("cacheprovider");
      }

      string connectionString = this.dataConnection.GetConnectionProperty("connectionstring");

      if (StringUtil.IsNullOrEmpty(connectionString))
      {
        connectionString = this.dataConnection.GetConnectionProperty("cacheconnection");
      }

      // The dialect is created before the connection because the connection itself comes from it.
      this.dialect = this.CreateDialect(providerName, connectionString, null);

      // When the AltQueryProcessor setting is not empty, it is broken by StringUtil.CX with ';' as
      // separator argument and the resulting names go to the dialect.
      string altProcessor = AppConfig.l.GetConfigAsString(DbOptions.AltQueryProcessor);
      if (altProcessor.Length > 0)
      {
        string[] processors = StringUtil.CX(altProcessor, true, ';');
        this.dialect.a(processors);
      }

      if (this.dbConnection == null)
      {
        // The dialect returns the DbConnection for the connection string; OnConnected runs next,
        // before any Open, so a subclass can adjust the unopened connection.
        this.dbConnection = this.dialect.x(connectionString);
        LogFormat(errorLogLevel, "The connection is open.");

        OnConnected(this.dbConnection);

        // With open false, as ValidateConnection passes, the connection is created but not opened
        // and autoCommit is left as it was.
        if (open && this.shouldOpen)
        {
          // Context and token store factory are attached only when GetCache().R is true and only
          // to a connection created here.
          if (GetCache().R)
          {
            if (context != null)
            {
              AssemblyLoader.i(this.dbConnection, "CustomizedLog", this.context);
            }

            if (tokenStoreFactory != null)
            {
              AssemblyLoader.i(this.dbConnection, "TokenStoreFactory", this.tokenStoreFactory);
            }
          }

          // Open is skipped when the dialect returned an already open connection; an open failure
          // becomes a ProviderException tagged EnsureConnection that keeps the original as inner
          // exception.
          if (this.dbConnection.State == ConnectionState.Closed)
          {
            try
            {
              this.dbConnection.Open();
            }
            catch (Exception ex)
            {
              throw new ProviderException("EnsureConnection", StringUtil.YR("Connection open failed: {0}", ex.Message), ex);
            }
          }

          // Driver name and version are logged after opening; a failure there is only logged.
          this.LogConnectionInfo();

          this.autoCommit = true;
        }
      }
      else
      {
        // A connection handed over by the initializer is used as is; autoCommit is set only when
        // it is not closed, and it is not opened here.
        if (this.dbConnection.State != ConnectionState.Closed)
        {
          this.autoCommit = true;
        }

        LogFormat(errorLogLevel, "The connection is reused.");
      }

      // Metadata is built once from the connection string, or left empty when there is none.
      if (this.metadata == null)
      {
        if (StringUtil.IsNullOrEmpty(connectionString))
        {
          this.metadata = new ColumnIndex();
        }
        else
        {
          this.metadata = this.CreateConnectionSettings(connectionString);
        }
      }

      // These run on every OpenConnection, and in this order: CreateRebuildOptions reads the
      // dialect created above.
      this.sqlModifier = CreateSqlModifier();

      this.rebuildOptions = CreateRebuildOptions();

      this.typeMap = CreateTypeMap();

      // storegmtdatetime gets false as default argument and the other two true; with a
      // ProviderConnection the first comes from convertdatetimetogmt through
      // CreateCacheConnection.
      this.storeGmtDateTime = StringUtil.Id(GetConnectionProperty("storegmtdatetime"), false);
      this.storeValueAsCaseSensitive = StringUtil.Id(GetConnectionProperty("storevalueascaesensitive"), true);
      this.useUnicodeString = StringUtil.Id(GetConnectionProperty("useunicodestring"), true);
    }

    /// <summary>
    /// Ends the session. A pending transaction is committed when autoCommit is true and rolled back
    /// otherwise, any batch is cleared, and the connection is closed and disposed only when this
    /// instance owns it and it is not already closed.
    /// </summary>
    public virtual void Disconnect()
    {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null)
      {
        parentAccess.Disconnect();
        return;
      }

      if (this.transaction != null)
      {
        if (this.autoCommit)
        {
          this.transaction.Commit();
        }
        else
        {
          this.transaction.Rollback();
        }

        this.transaction = null;
      }

      if (this.batchManager != null)
      {
        this.batchManager.ClearBatch();
      }

      try
      {
        if (this.ownsConnection && this.dbConnection != null && this.dbConnection.State != ConnectionState.Closed)
        {
          this.dbConnection.Close();
          this.dbConnection.Dispose();
        }
      }
      finally
      {
        // The reference is dropped in every case, so a connection owned elsewhere stays open for
        // its owner and a later OpenConnection starts fresh.
        this.dbConnection = null;
      }

      LogFormat(errorLogLevel, "The connection is disconnected.");
    }

    /// <summary>
    /// Checks the connection, forwarding to a parent when set. After EnsureConnected, a public
    /// method named TestConnection on the connection's runtime type is invoked by reflection with
    /// no arguments when present; otherwise success means only that EnsureConnected passed.
    /// </summary>
    public void TestConnection() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.TestConnection();
        return;
      }

      Exception error = null;
      try {
        EnsureConnected();
        Log("Invoking testConnection", verboseLogLevel);

        MethodInfo method = this.dbConnection.GetType().GetMethod("TestConnection");
        if (method != null) {
          method.Invoke(this.dbConnection, new object[0]);
        }

        Log("Success testConnection. ", verboseLogLevel);
        return;
      }
      catch (Exception ex) {
        // Invoke wraps the method's own exception in TargetInvocationException, so the inner
        // exception is kept as the reported cause.
        if (ex is TargetInvocationException) {
          error = ex.InnerException;
        }
        else {
          error = ex;
        }
      }
      finally {
        // The throw happens in finally and only when an error was recorded; the success path
        // returns with error still null, so finally does nothing.
        if (error != null) {
          Log("Error testConnection. ERROR:" + StringUtil.sw(error), verboseLogLevel);
          throw new TimeParseException("Test Connection: " + StringUtil.sw(error));
        }
      }
    }

    /// <summary>
    /// Returns index 1, the schema entry of the pair ResolveIdentifierInfo builds, computing the
    /// pair only on the first call.
    /// </summary>
    public string GetSchemaProperty() {
      if (this.identifierInfo == null) {
        this.identifierInfo = ResolveIdentifierInfo();
      }

      return this.identifierInfo[1];
    }

    /// <summary>
    /// Asks the server only when GetCache().R is true; otherwise both entries are null.
    /// </summary>
    protected internal virtual string[] ResolveIdentifierInfo() {
      if (this.GetCache().R) {
        return ReadIdentifierInfoFromServer();
      }

      return new string[2];
    }

    /// <summary>
    /// Two queries: sys_options names the connection properties that hold the catalog and the
    /// schema (catalog and schema by default), and sys_connection_properties then supplies the
    /// values of those properties. A SchemaProperty row pointing at Database, for example, makes
    /// the second loop take the schema from the row named Database.
    /// </summary>
    protected internal virtual string[] ReadIdentifierInfoFromServer() {
      // Uses whatever connection GetDbConnection returns without calling EnsureConnected, so the
      // connection must already be open.
      DbConnection connection = GetDbConnection();
      string catalogProperty = "catalog";
      string schemaProperty = "schema";
      string query = "select * from sys_options";
      DbCommand command = null;
      DbDataReader reader = null;

      try {
        command = connection.CreateCommand();
        command.CommandText = query;

        reader = command.ExecuteReader();
        while (reader.Read()) {
          if (StringUtil.Iq(reader["Name"].ToString(), "CatalogProperty")) {
            catalogProperty = StringUtil.II(reader["Value"].ToString(), catalogProperty);
          }
          if (StringUtil.Iq(reader["Name"].ToString(), "SchemaProperty")) {
            schemaProperty = StringUtil.II(reader["Value"].ToString(), schemaProperty);
          }
        }
      }
      catch (Exception ex) {
        // Query errors are logged at level 3 and rethrown; close errors in finally are only
        // logged.
        Log("Failed to get the sys_options info, error message: " + StringUtil.sw(ex), 3);
        throw;
      }
      finally {
        try {
          if (reader != null) {
            reader.Close();
          }

          if (command != null) {
            command.Dispose();
          }
        }
        catch (Exception ex) {
          Log("Failed to close the result set after getting the sys_options info, error message: " + StringUtil.sw(ex), 3);
        }
      }

      // The variables are reused for the second query; the first reader and command were already
      // closed in the finally above.
      query = "select * from sys_connection_properties";
      try {
        command = connection.CreateCommand();
        command.CommandText = query;

        reader = command.ExecuteReader();
        string catalog = null;
        string schema = null;
        while (reader.Read()) {
          if (StringUtil.Iq(reader["Name"].ToString(), catalogProperty)) {
            catalog = StringUtil.II(reader["Value"].ToString(), null);
          }
          else if (StringUtil.Iq(reader["Name"].ToString(), schemaProperty)) {
            schema = StringUtil.II(reader["Value"].ToString(), null);
          }
        }

        // Order is catalog then schema, matching the index GetSchemaProperty reads.
        return new string[] { catalog, schema };
      }
      catch (Exception ex) {
        Log("Failed to get the sys_connection_properties info, error message: " + StringUtil.sw(ex), 3);
        throw;
      }
      finally {
        try {
          if (reader != null) {
            reader.Close();
          }

          if (command != null) {
            command.Dispose();
          }
        }
        catch (Exception ex) {
          Log("Failed to close the result set after getting the sys_connection_properties info, error message: " + StringUtil.sw(ex), 3);
        }
      }
    }

    /// <summary>
    /// Without a parent this base version returns null; subclasses override to read catalogs.
    /// </summary>
    public virtual CatalogInfo[] GetCatalogs() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetCatalogs();
      }

      return null;
    }

    public virtual SchemaInfo[] GetSchemas(string catalog) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetSchemas(catalog);
      }

      return null;
    }

    /// <summary>
    /// Lists tables and views through GetTableInfos. A null types array means both; each entry is
    /// compared with TABLE and VIEW under StringUtil.Iq and unknown entries are ignored. Tables
    /// come before views in the result.
    /// </summary>
    public virtual TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetTables(catalog, schema, table, types);
      }

      EnsureConnected();
      Log(StringUtil.YR("Invoking getTables({0}, {1})", catalog, schema), verboseLogLevel);

      TableInfo[] tables = new TableInfo[0];
      TableInfo[] views = new TableInfo[0];
      if (types == null) {
        types = new string[] { "TABLE", "VIEW" };
      }

      for (int index = 0; index < types.Length; index++) {
        if (StringUtil.Iq("TABLE", types[index])) {
          tables = this.GetTableInfos(catalog, schema, true);
        }

        if (StringUtil.Iq("VIEW", types[index])) {
          views = this.GetTableInfos(catalog, schema, false);
        }
      }

      TableInfo[] all = this.ConcatTables(tables, views);
      // With a table name, only the first entry matching under StringUtil.Iq is returned as a
      // one-element array, or an empty array when none matches; with types TABLE and VIEW and
      // table Orders, a table named Orders is found ahead of a view of that name.
      if (!StringUtil.IsNullOrEmpty(table)) {
        foreach (TableInfo info in all) {
          if (StringUtil.Iq(info.GetTableName(), table)) {
            return new TableInfo[] { info };
          }
        }

        return new TableInfo[0];
      }

      return all;
    }

    /// <summary>
    /// Key names are read before the Columns schema collection so CreateColumnInfo can mark key
    /// columns; the collection is restricted by catalog, schema and table.
    /// </summary>
    public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetColumns(catalog, schema, table, column);
      }

      EnsureConnected();
      Log(StringUtil.YR("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), columnLogLevel);

      ItemList2<string> keys = GetPrimaryKeyNames(catalog, schema, table);
      TableReader reader = new TableReader(this.dbConnection.GetSchema("Columns", new string[] { catalog, schema, table }));
      return ReadColumns(reader, keys, catalog, schema, table);
    }

    public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetPrimaryKeys(catalog, schema, table);
      }

      return new PrimaryKeyInfo[0];
    }

    public virtual ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetForeignKeys(catalog, schema, table, direction);
      }

      return new ForeignKeyInfo[0];
    }

    /// <summary>
    /// Reads the MetaDataCollections table to learn how many identifier parts the Indexes
    /// collection takes, then sizes the restriction array to match: three or more parts gives
    /// catalog, schema, table; two gives schema, table; one gives table alone.
    /// </summary>
    public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetIndexes(catalog, schema, table);
      }

      EnsureConnected();
      Log(StringUtil.YR("Invoking getIndexes({0}, {1}, {2})", catalog, schema, table), verboseLogLevel);

      TableReader reader = null;
      DataTable collections = this.dbConnection.GetSchema(DbMetaDataCollectionNames.MetaDataCollections);
      int identifierParts = -1;

      for (int index = 0; index < collections.Rows.Count; index++)
      {
        // When several rows name Indexes the last one wins; the value is unboxed as int, so the
        // provider must store it as an int.
        if ("Indexes".Equals((string)collections.Rows[index]["CollectionName"], StringComparison.InvariantCultureIgnoreCase))
        {
          identifierParts = (int)collections.Rows[index]["NumberOfIdentifierParts"];
        }
      }

      if (identifierParts > 0)
      {
        string[] restrictions = null;

        if (identifierParts >= 3)
        {
          restrictions = new string[] { catalog, schema, table };
        }
        else if (identifierParts == 2)
        {
          restrictions = new string[] { schema, table };
        }
        else if (identifierParts == 1)
        {
          restrictions = new string[] { table };
        }

        reader = new TableReader(this.dbConnection.GetSchema("INDEXES", restrictions));
      }

      // A provider without an Indexes collection yields null here, not an empty array.
      if (reader == null) {
        Log("Success getIndexes. Count: <Empty>.", verboseLogLevel);
        return null;
      }

      return ReadIndexes(reader, catalog, schema);
    }

    /// <summary>
    /// Only catalog and schema restrict the collection; the procedure name is matched afterwards in
    /// ReadProcedures.
    /// </summary>
    public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetProcedures(catalog, schema, procedure);
      }

      EnsureConnected();
      Log(StringUtil.YR("Invoking getProcedures({0}, {1}, {2})", catalog, schema, procedure), verboseLogLevel);
      TableReader reader = new TableReader(this.dbConnection.GetSchema("Procedures", new string[] { catalog, schema }));
      return ReadProcedures(reader, catalog, schema, procedure);
    }

    public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetProcedureParameters(catalog, schema, procedure);
      }

      EnsureConnected();
      Log(StringUtil.YR("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), verboseLogLevel);
      TableReader reader = new TableReader(this.dbConnection.GetSchema("ProcedureParameters", new string[] { catalog, schema, procedure }));
      return ReadProcedureParameters(reader, catalog, schema, procedure);
    }

    /// <summary>
    /// Runs one query through this connection. It resolves the SQL text, answers two special
    /// SELECTs without the database, builds a command with transaction, timeout and parameters, and
    /// then picks the result: a MultipleResultSet3 for procedure calls, an affected-row count for
    /// data-changing and DDL statements, and a reader-backed result set for everything else.
    /// </summary>
    public virtual IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behavior) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.ExecuteQuery(statement, parameters, behavior);
      }

      SQLQuery query = statement.GetQuery();
      SqlTable table = null;

      if (query.GetQuery() != null && query.GetQuery().GetStatement() != null) {
        table = query.GetQuery().GetStatement().GetTable();
      }

      // The statement's table is passed so ValidateConnection can let queries on the built-in sys_
      // tables through even when the connection state is closed.
      ValidateConnection(table);

      string sql = null;

      // Pass-through sends the original text unchanged, chosen either by the statement or by the
      // QueryPassthrough property; an empty original text is rejected.
      if (statement.GetQueryPassThrough() || StringUtil.Id(dataConnection.GetConnectionProperty("QueryPassthrough"), false)) {
        if (StringUtil.IsNullOrEmpty(query.GetQuery().GetOriginal())) {
          throw LocalizedMessages.CreateException(ProviderName(), "The query string is empty.");
        }

        sql = query.GetQuery().GetOriginal();
        Log("Invoking PassThrough query. SQL: " + sql, verboseLogLevel);
      }
      else {
        // Otherwise the text is rebuilt through ResolveSqlText; command type 4 runs as a stored
        // procedure, and unless validatestoredprocedureparameters is turned off its parameters are
        // replaced by the list built from server metadata.
        sql = ResolveSqlText(query);

        if (query.GetCommandType() == 4) {
          if (StringUtil.Id(GetConnectionProperty("validatestoredprocedureparameters"), true)) {
            parameters = ResolveProcedureParameters(sql, parameters);
          }

          sql = ProcessProcedureText(sql, parameters);
        }
      }

      DbCommand command;

      // These two SELECT forms return before any command is made: sys_datatypes is answered from
      // typeMap, and a select from last returns the identity query for lastTable.
      if (query.GetQuery() != null && query.GetQuery().GetSelect() != null) {
        SqlQueryStatement select = query.GetQuery().GetSelect();
        string tableName = select.GetTableName();

        if (IsDataTypesTable(tableName)) {
          return ExecuteMetadataSelect(query.GetQuery(), parameters, behavior);
        } else if (select.GetFromLast()) {
          return GetLastIdentityResult(lastTable);
        }
      }

      command = this.dbConnection.CreateCommand();
      command.CommandText = sql;

      if (query.GetCommandType() == 4) {
        command.CommandType = CommandType.StoredProcedure;
      }

      if (this.transaction != null) {
        command.Transaction = this.transaction;
      }

      if (statement.GetTimeout() > 0) {
        SetCommandTimeout(command, statement.GetTimeout());
      }
      else {
        SetCommandTimeout(command, this.commandTimeout);
      }

      if (parameters != null && parameters.Size() > 0) {
        // Command types exposing a public BindByName property get it set to true by reflection;
        // other command types are left as they are.
        PropertyInfo bindByName = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
        if (bindByName != null) {
          bindByName.SetValue(command, true, new object[0]);
        }

        // Procedure path: command type 4, or a parsed stored procedure call when GetCache().n is
        // false. Each parameter is paired with the server info at the same position; return-value
        // parameters (direction 3) get no info, so they are sized int.MaxValue.
        if (query.GetCommandType() == 4 || (query.GetQuery().IsStoredProcedure() && !GetCache().n)) {
          SpParameterInfo[] infos = GetProcedureParameterInfos(query, parameters);

          for (int index = 0; index < parameters.Size(); index++) {
            QueryParameter parameter = parameters.Get(index);

            if (parameter.GetDirection() == 3) {
              AddProcedureParameter(command, parameter, null, index + 1);
            }
            else {
              AddProcedureParameter(command, parameter, index < infos.Length ? infos[index] : null, index + 1);
            }
          }
        }
        else {
          // Plain SQL parameters are numbered from 1 for the p-name fallback.
          for (int index = 0; index < parameters.Size(); index++) {
            QueryParameter parameter = parameters.Get(index);

            AddQueryParameter(command, parameter, index + 1);
          }
        }
      }

      // The command is handed unexecuted to MultipleResultSet3, along with the parameters and this
      // instance.
      if (query.GetCommandType() == 4 || (query.GetQuery().IsStoredProcedure() && !GetCache().n)) {
        return new MultipleResultSet3(command, parameters, this);
      }
      else if (query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.INSERT ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.UPDATE ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.UPSERT ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.DELETE ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CREATE ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.ALTERTABLE ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.DROP ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.REPLICATE ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CACHE ||
          query.GetQuery().GetStatementType() == EvdeFen.Sql.StatementType.CHECKCACHE)
      {
        // Data-changing and DDL statements run through ExecuteNonQuery; the command is disposed in
        // finally, and a failure is logged and rethrown.
        int affected = 0;

        try {
          affected = command.ExecuteNonQuery();
        }
        catch (Exception ex) {
          Log(StringUtil.YR("Failed to execute {0}, {1}.", sql, StringUtil.sw(ex)), errorLogLevel);
          throw;
        }
        finally {
          if (command != null) {
            try {
              command.Dispose();
            }
            catch (Exception ex) {
              string message = "Failed to close statement {0}, {1}.";
              Log(StringUtil.YR(message, sql, StringUtil.sw(ex)), errorLogLevel);
            }
            command = null;
          }
        }

        // lastTable is recorded only in autocommit mode with no open transaction, which is what a
        // later select from last reads.
        if (query.GetQuery().GetStatement() != null && this.autoCommit && this.transaction == null) {
          this.lastTable = statement.GetQuery().GetQuery().GetStatement().GetTable();
        }

        Log(StringUtil.YR("Succeed to execute {0}, RowsAffected: {1}.", sql, affected + ""), verboseLogLevel);

        // The result carries only the affected-row count.
        return new ResultSetWrapper(affected, null);
      }

      try {
        // The behavior integer is cast straight to CommandBehavior; a null reader becomes a result
        // with count -1.
        DbDataReader reader = command.ExecuteReader((CommandBehavior)behavior);
        if (reader == null) {
          return new ResultSetWrapper(-1, null);
        }

        Log(StringUtil.YR("Succeed to execute {0}.", sql), verboseLogLevel);
        // Command and reader are both handed to the result set on success; the command is disposed
        // here only on failure.
        return new DataReaderResultSet(command, reader, query.GetQuery().GetStatement(), -1, this);
      }
      catch (Exception ex) {
        Log(StringUtil.YR("Failed to execute {0}, {1}.", sql, StringUtil.sw(ex)), errorLogLevel);

        if (command != null) {
          try {
            command.Dispose();
          }
          catch (Exception) {
            string message = "Failed to execute {0}, {1}.";
            Log(StringUtil.YR(message, sql, StringUtil.sw(ex)), errorLogLevel);
          }

          command = null;
        }

        throw;
      }
    }

    /// <summary>
    /// The statement is tied to dataConnection; CancelQuery can only cancel statements of this
    /// type.
    /// </summary>
    public IDataStatement CreateStatement(SQLQuery query) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.CreateStatement(query);
      }

      return new CancelableQuery(this.dataConnection, query);
    }

    public virtual PreparedResult PrepareQuery(IDataStatement statement) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.PrepareQuery(statement);
      }

      return null;
    }

    public virtual string GetServerName() {
      return "RealDbDataAccess";
    }

    public virtual void PrepareTableAccess(SqlTable table) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.PrepareTableAccess(table);
        return;
      }
    }

    public virtual void ReleaseTableAccess(SqlTable table) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.ReleaseTableAccess(table);
        return;
      }
    }

    public virtual ITransformEvents GetTransformEvents() {
      return null;
    }

    /// <summary>
    /// Prepares transfer settings and delegates row mapping to the CacheTableSynchronizer from
    /// CreateTransferLogger. The object from settings.Y() is the one edited, and settings is only
    /// read. Temp-table insert (mode 4 in ValidateTransferMode's messages) is tried first when
    /// copy.arx is false; if it fails validation, arx is set and a note logged, and the mode from
    /// settings.asd is validated, any error being thrown.
    /// </summary>
    public virtual ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.MapRow(resultSet, table, settings);
      }

      if (this.rowMapper == null) {
        this.rowMapper = CreateTransferLogger();
      }

      ConnectionSettings copy = settings.Y();
      ProviderCapabilities cache = GetCache();
      // copy.arw is true when there is no capability list, or when StringUtil.IG finds bulkdelete
      // in it for a delete run (flag 4) or bulkinsert otherwise.
      if (copy.b(4)) {
        copy.arw = cache.S == null || StringUtil.IG(cache.S, "bulkdelete") > -1;
      }
      else {
        copy.arw = cache.S == null || StringUtil.IG(cache.S, "bulkinsert") > -1;
      }

      bool validated = false;
      ((CacheTableSynchronizer)this.rowMapper).SetAction(settings.asd);
      int action = ((CacheTableSynchronizer)this.rowMapper).GetAction();
      if (!copy.arx) {
        Exception error = ValidateTransferMode(4, copy);
        if (error == null) {
          ((CacheTableSynchronizer)this.rowMapper).SetAction(4);
          validated = true;
        }
        else {
          // Setting arx here records the switch in the object passed to MapRow below.
          copy.arx = true;
          WriteLog(columnLogLevel, LogEntry2.SqlCache.WithChannel(GetUserName()), "Forced to apply the 'INCREMENTAL MODE' option. {0}", StringUtil.sw(error));
        }
      }
      else {
        ((CacheTableSynchronizer)this.rowMapper).SetAction(0);
      }

      // Only reached when the temp-table mode was not accepted; a failing check for the original
      // action aborts the transfer.
      if (!validated) {
        Exception error = ValidateTransferMode(action, copy);
        if (error != null) {
          throw error;
        }
      }

      return this.rowMapper.MapRow(resultSet, table, copy);
    }

    /// <summary>
    /// Reports false while a transaction is open, whatever the flag says.
    /// </summary>
    public virtual bool GetAutoCommit() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetAutoCommit();
      }

      return (this.autoCommit && this.transaction == null);
    }

    /// <summary>
    /// EnsureConnected may build the connection first; only the flag changes, and no transaction is
    /// started or ended.
    /// </summary>
    public virtual void SetAutoCommit(bool value) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.SetAutoCommit(value);
        return;
      }

      EnsureConnected();
      this.autoCommit = value;
    }

    /// <summary>
    /// Starts a transaction at the stored isolation level; every command made afterwards attaches
    /// it until commit, rollback or Disconnect.
    /// </summary>
    public void BeginTransaction() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.BeginTransaction();
        return;
      }

      EnsureConnected();
      Log("Invoking beginTransaction. SQL: ", verboseLogLevel);

      this.transaction = this.dbConnection.BeginTransaction((IsolationLevel)this.isolationLevel);
    }

    /// <summary>
    /// Does nothing without an open transaction; clearing the field afterwards makes GetAutoCommit
    /// report the flag again.
    /// </summary>
    public void CommitTransaction() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.CommitTransaction();
        return;
      }

      EnsureConnected();
      Log("Invoking commitTransaction. ", verboseLogLevel);
      if (this.transaction != null) {
        this.transaction.Commit();
        this.transaction = null;
      }
    }

    /// <summary>
    /// Same pattern as CommitTransaction, rolling back instead.
    /// </summary>
    public void RollbackTransaction() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.RollbackTransaction();
        return;
      }

      EnsureConnected();
      Log("Invoking rollbackTransaction. ", verboseLogLevel);
      if (this.transaction != null) {
        this.transaction.Rollback();
        this.transaction = null;
      }
    }

    /// <summary>
    /// Returns the stored level when no transaction is open, and the live transaction's level as an
    /// int otherwise.
    /// </summary>
    public int GetIsolationLevel() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetIsolationLevel();
      }

      EnsureConnected();
      if (this.transaction == null) {
        return this.isolationLevel;
      }

      return (int)this.transaction.IsolationLevel;
    }

    /// <summary>
    /// Affects only transactions started later; an open transaction keeps its level.
    /// </summary>
    public void SetIsolationLevel(int level) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.SetIsolationLevel(level);
        return;
      }

      EnsureConnected();
      this.isolationLevel = level;
    }

    /// <summary>
    /// Without a parent this does nothing.
    /// </summary>
    public void Reset() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.Reset();
        return;
      }
    }

    public virtual void CancelQuery(IDataStatement statement) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.CancelQuery(statement);
        return;
      }

      if (statement is CancelableQuery)
      {
        ((CancelableQuery)statement).Cancel();
      }
    }

    /// <summary>
    /// Builds the default capability list of twelve operation names on first use and keeps it, so
    /// changes made to the returned object persist for this instance.
    /// </summary>
    public virtual ProviderCapabilities GetCache() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetCache();
      }

      if (this.capabilities == null) {
        this.capabilities = new ProviderCapabilities();
        this.capabilities.S = new string[] { "CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT" };
      }

      return this.capabilities;
    }

    /// <summary>
    /// Always null: this layer does not chain to another IDataAccess.
    /// </summary>
    public IDataAccess GetNext() {
      return null;
    }

    /// <summary>
    /// A new empty ColumnIndex is returned on each call while metadata is unset, so changes to it
    /// are not kept.
    /// </summary>
    public ColumnIndex GetMetadata() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetMetadata();
      }

      if (this.metadata == null) {
        return new ColumnIndex();
      }

      return this.metadata;
    }

    /// <summary>
    /// Needs a connection object but not an open one. The ServerVersion text is split by
    /// StringUtil.Cr on dots and only the first two parts are used: no parts gives (0, 0), one part
    /// gives its value and 0. The result is cached.
    /// </summary>
    public virtual PageWindow GetServerVersion() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetServerVersion();
      }

      if (this.dbConnection == null) {
        throw new ProviderException("RealDBException", "The connection is not open.");
      }

      if (serverVersion == null) {
        string[] parts = StringUtil.Cr(this.dbConnection.ServerVersion, true, ".");

        if (parts == null || parts.Length == 0) {
          this.serverVersion = new PageWindow(0, 0);
        }
        else if (parts.Length == 1) {
          this.serverVersion = new PageWindow(StringUtil.aM(parts[0]), 0);
        }
        else {
          this.serverVersion = new PageWindow(StringUtil.aM(parts[0]), StringUtil.aM(parts[1]));
        }
      }

      return this.serverVersion;
    }

    /// <summary>
    /// The userconnectionid property, or an empty string; it is the log channel in every log call.
    /// </summary>
    public string GetUserName() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetUserName();
      }

      string connectionId = GetConnectionProperty("userconnectionid");
      if (connectionId != null) {
        return connectionId;
      }

      return "";
    }

    public int GetConnectionNumber() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetConnectionNumber();
      }

      return this.connectionNumber;
    }

    public void SetTimeout(int value) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.SetTimeout(value);
        return;
      }

      // This stores the value as the connection number, which ReadEvdeFenColumns tests against
      // lockFlag.
      this.connectionNumber = value;
    }

    /// <summary>
    /// Unlike SetTokenStoreFactory this does not forward to a parent, and it takes effect only if
    /// set before the connection is created.
    /// </summary>
    public void SetContext(object value) {
      this.context = value;
    }

    /// <summary>
    /// Read only when OpenConnection creates a connection, so it must be set before connecting.
    /// </summary>
    public virtual void SetTokenStoreFactory(object factory) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.SetTokenStoreFactory(factory);
        return;
      }

      this.tokenStoreFactory = factory;
    }

    /// <summary>
    /// Read at the start of every OpenConnection, so it affects the next connection only.
    /// </summary>
    public virtual void SetConnectionInitializer(IRecordWriter initializer) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.SetConnectionInitializer(initializer);
        return;
      }

      this.connectionInitializer = initializer;
    }

    public virtual ITableBuilder CreateTableBuilder(ConnectionSettings settings) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.CreateTableBuilder(settings);
      }

      return null;
    }

    public virtual IDbCommandRunner GetWriteBackInfo(bool first, bool second, bool third) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetWriteBackInfo(first, second, third);
      }

      return null;
    }

    public void EnsureConnected() {
      ValidateConnection(null);
    }

    /// <summary>
    /// Checks that a connection can be used. Without a DbConnection it builds one through
    /// OpenConnection(false) and returns without checking its state; for the listed built-in sys_
    /// tables the closed-state check is skipped; otherwise a closed connection raises an exception
    /// marked (internal).
    /// </summary>
    public void ValidateConnection(SqlTable table) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.ValidateConnection(table);
        return;
      }

      if (this.dataConnection == null) {
        throw LocalizedMessages.CreateException(ProviderName(), "The '{0}' connection is not opened", ProviderName());
      }

      if (this.dbConnection == null) {
        OpenConnection(false);
        return;
      }

      if (table != null) {
        if (StringUtil.Iq(table.GetName(), "sys_connection_props") || StringUtil.Iq(table.GetName(), "sys_connection_hierarchy") ||
            StringUtil.Iq(table.GetName(), "sys_connection_properties") || StringUtil.Iq(table.GetName(), "sys_sqlinfo") ||
            StringUtil.Iq(table.GetName(), "sys_information") || StringUtil.Iq(table.GetName(), "sys_options")) {
          return;
        }
      }

      if (this.dbConnection.State == ConnectionState.Closed) {
        throw LocalizedMessages.CreateException(ProviderName(), "The '{0}' connection is not opened", ProviderName() + "(internal)");
      }
    }

    /// <summary>
    /// The batch methods all go through GetBatchManager, which uses the parent's manager when a
    /// parent is set.
    /// </summary>
    public void AddBatch(IDataStatement statement, SqlParser parser) {
      GetBatchManager().AddBatch(statement, parser);
    }

    public void AddBatch(IDataStatement statement, SqlParser parser, QueryParameterCollection parameters) {
      GetBatchManager().AddBatch(statement, parser, parameters);
    }

    public void ClearBatch() {
      GetBatchManager().ClearBatch();
    }

    public int[] ExecuteBatch() {
      return GetBatchManager().ExecuteBatch();
    }

    public int GetBatchAffectedRows(int index) {
      return GetBatchManager().GetBatchAffectedRows(index);
    }

    public Exception GetBatchError(int index) {
      return GetBatchManager().GetBatchError(index);
    }

    public int GetBatchCount() {
      return GetBatchManager().GetBatchCount();
    }

    public void SetContextVariable(string name, string value)
    {

    }

    public DbConnection GetDbConnection() {
      RealDbDataAccess parentAccess = GetParent();
      if (parentAccess != null) {
        return parentAccess.GetDbConnection();
      }

      return this.dbConnection;
    }

    public AssemblyLoader GetDialect() {
      RealDbDataAccess parentAccess = GetParent();
      if (parentAccess != null) {
        return parentAccess.GetDialect();
      }

      return this.dialect;
    }

    /// <summary>
    /// Checks DDL capability bits against the capability list: 1 needs CREATE, 2 ALTER, 4 DROP.
    /// Bits are cleared lowest first and the loop stops at the first missing name; any other bit
    /// gives false. For example, 5 checks CREATE then DROP, and 8 gives false at once. A null list
    /// or 0 gives true.
    /// </summary>
    public bool SupportsDdl(int operations) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.SupportsDdl(operations);
      }

      ProviderCapabilities cache = GetCache();
      if (cache.S == null) {
        return true;
      }

      bool supported = true;
      while (supported && operations > 0) {
        if ((operations & 1) > 0) {
          supported = StringUtil.IG(cache.S, "CREATE") > -1;
          operations &= ~1;
        }
        else if ((operations & 2) > 0) {
          supported = StringUtil.IG(cache.S, "ALTER") > -1;
          operations &= ~2;
        }
        else if ((operations & 4) > 0) {
          supported = StringUtil.IG(cache.S, "DROP") > -1;
          operations &= ~4;
        }
        else {
          supported = false;
        }
      }

      return supported;
    }

    /// <summary>
    /// Same scheme for DML: 1 needs INSERT, 2 UPDATE, 4 DELETE, 8 BULKUPSERT, 16 MERGE. For
    /// example, 17 checks INSERT and then MERGE, and 32 gives false.
    /// </summary>
    public bool SupportsDml(int operations) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.SupportsDml(operations);
      }

      ProviderCapabilities cache = this.GetCache();
      if (cache.S == null) {
        return true;
      }

      bool supported = true;
      while (supported && operations > 0) {
        if ((operations & 1) > 0) {
          supported = StringUtil.IG(cache.S, "INSERT") > -1;
          operations &= ~1;
        }
        else if ((operations & 2) > 0) {
          supported = StringUtil.IG(cache.S, "UPDATE") > -1;
          operations &= ~2;
        }
        else if ((operations & 4) > 0) {
          supported = StringUtil.IG(cache.S, "DELETE") > -1;
          operations &= ~4;
        }
        else if ((operations & 8) > 0) {
          supported = StringUtil.IG(cache.S, "BULKUPSERT") > -1;
          operations &= ~8;
        }
        else if ((operations & 16) > 0) {
          supported = StringUtil.IG(cache.S, "MERGE") > -1;
          operations &= ~16;
        }
        else {
          supported = false;
        }
      }

      return supported;
    }

    /// <summary>
    /// Returns the table unchanged unless maxTableNameLength is positive and the name longer;
    /// otherwise a copy with the name cut by TruncateName and every other part kept, the alias
    /// included whenever the table has one.
    /// </summary>
    public virtual SqlTable ShortenTableName(SqlTable table, bool keepAlias) {
      string name = table.GetName();
      if (this.maxTableNameLength > 0 && name.Length > this.maxTableNameLength) {
        name = TruncateName(name, this.maxTableNameLength);

        if (table.HasAlias()) {
          return new SqlTable(table.GetCatalog(), table.GetSchema(), name, table.GetAlias(), table.GetJoin(), table.GetNestedJoin(),
              table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
        }

        return new SqlTable(table.GetCatalog(), table.GetSchema(), name, null, table.GetJoin(), table.GetNestedJoin(),
            table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
      }

      return table;
    }

    /// <summary>
    /// This base layer has no merge support; only a parent can perform it.
    /// </summary>
    public virtual void MergeTables(SqlTable source, SqlTable target, ConnectionSettings settings) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.MergeTables(source, target, settings);
        return;
      }

      throw new ProviderError(LocalizedMessages.Format("The merge operation is not supported in {0} data base.", ProviderName()));
    }

    /// <summary>
    /// Column-level merge likewise needs a parent.
    /// </summary>
    public virtual void MergeTablesByColumns(SqlTable source, SqlTable target, ColumnInfo[] sourceColumns, ColumnInfo[] targetColumns) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.MergeTablesByColumns(source, target, sourceColumns, targetColumns);
        return;
      }

      throw new ProviderError(LocalizedMessages.Format("The merge operation is not supported in {0} data base.", ProviderName()));
    }

    /// <summary>
    /// Row merge likewise needs a parent.
    /// </summary>
    public virtual void MergeTableRows(SqlTable source, SqlTable target, ConnectionSettings settings) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.MergeTableRows(source, target, settings);
        return;
      }

      throw new ProviderError(LocalizedMessages.Format("The merge operation is not supported in {0} data base.", ProviderName()));
    }

    /// <summary>
    /// Drops a table by parsing DROP TABLE, optionally IF EXISTS, plus the quoted name with the
    /// dialect's statement processor and running it through RunStatement; failures are wrapped with
    /// the [CDC Destination] tag and the table name.
    /// </summary>
    public virtual void DropTempTable(SqlTable table, bool ifExists) {
      SQLQuery query = new SQLQuery(new SqlParser(new SqlDropStatement(new SqlTokenizer("DROP TABLE " + (ifExists ? "IF EXISTS " : "") + GetQuotedTableName(table)), this.dialect.rQ())), 1);
      try {
        RunStatement(query, null, 0);
      }
      catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to drop table '" + GetQuotedTableName(table) + "', error: " + StringUtil.sw(ex), ex);
      }
    }

    /// <summary>
    /// Keyword placed between CREATE and TABLE for temporary tables; subclasses override it for
    /// their syntax.
    /// </summary>
    public virtual string GetTemporaryKeyword(bool temporary) {
      return "TEMPORARY";
    }

    /// <summary>
    /// Runs CREATE &lt;keyword&gt; TABLE &lt;name&gt; AS (&lt;select&gt;) as unparsed text of
    /// statement type UNKNOWN. For a temporary table t with select S the text is CREATE TEMPORARY
    /// TABLE t AS (S); with temporary false the keyword is empty and two spaces remain.
    /// </summary>
    public virtual void CreateTempTable(SqlTable table, string selectQuery, string keyColumns, bool temporary) {
      string tableName = GetQuotedTableName(table);
      string keyword = temporary ? GetTemporaryKeyword(true) : "";
      string sql = "CREATE " + keyword + " TABLE " + tableName + " AS (" + selectQuery + ")";
      try {
        RunStatement(new SQLQuery(new SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
      }
      catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to create the temp table, table: '" + tableName + "', error: " + StringUtil.sw(ex), ex);
      }
    }

    /// <summary>
    /// Builds a soft delete that sets deletedColumn to the true value from ConvertValue on every
    /// target row matched by key against the source query, aliased DR. With keys id and rev on
    /// table T the condition reads T.id = DR.id AND T.rev = DR.rev.
    /// </summary>
    public virtual string BuildDeleteStatement(SqlTable table, string deletedColumn, string sourceQuery, ItemList2<string> keyColumns) {
      string tableName = GetQuotedTableName(table);
      TextBuffer sql = new TextBuffer().Append("UPDATE ").Append(tableName).Append(" SET ").Append(deletedColumn).Append(" = ").Append(ConvertValue(true, 3, 0)).Append(" FROM (").Append(sourceQuery).Append(") DR WHERE ");
      for (int index = 0; index < keyColumns.tG(); index++)
      {
        string key = keyColumns.yG(index);
        if (index > 0)
        {
          sql.Append(" AND ");
        }
        sql.Append(tableName).Append(".").Append(key).Append(" = DR.").Append(key);
      }
      return sql.ToString();
    }

    /// <summary>
    /// Returning null makes the delete-merge methods embed the select text in the statement; an
    /// override can return a table to read from instead, which those methods drop afterwards.
    /// </summary>
    public virtual SqlTable GetMergeSourceTable(SqlTable table, string query, ItemList2<string> keyColumns) {
      return null;
    }

    /// <summary>
    /// Derives a name suffix from the hash of catalog_schema_table with the sign removed; a hash of
    /// -123 gives 123. Equal inputs give equal suffixes within one process, so one target maps to
    /// one temp table name there.
    /// </summary>
    public string GenerateTempName(string catalog, string schema, string table) {
      int hash = (catalog + "_" + schema + "_" + table).GetHashCode();
      return "" + (hash > 0 ? hash : -1 * hash);
    }

    /// <summary>
    /// Copies the newest source row per key into a temp table and merges it into the target. Key
    /// columns come from settings.asi when capabilities.asm is set, otherwise from the target's key
    /// metadata.
    /// </summary>
    public virtual void MergeUpdatedRows(SqlTable source, ColumnInfo[] columns, string timeCheckColumn, SqlTable target, ConnectionSettings settings) {
      TextBuffer keyColumns = new TextBuffer();
      if (this.capabilities.asm && settings.asi != null) {
        foreach (string key in settings.asi) {
          if (keyColumns.GetLength() > 0) {
            keyColumns.Append(", ");
          }
          keyColumns.Append(QuoteIdentifier(key));
        }
      }
      else {
        ColumnInfo[] targetColumns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
        foreach (ColumnInfo column in targetColumns) {
          if (column.GetIsKey()) {
            if (keyColumns.GetLength() > 0) {
              keyColumns.Append(", ");
            }
            keyColumns.Append(QuoteIdentifier(column.GetColumnName()));
          }
        }
      }

      string sourceName = GetQuotedTableName(source);
      string timeColumn = QuoteIdentifier(timeCheckColumn);
      // The aggregate picks the latest time value per key, in the form SELECT k, MAX(t) t FROM src
      // GROUP BY k.
      TextBuffer maxQuery = new TextBuffer().Append("SELECT ").Append(keyColumns.ToString()).Append(", MAX(").Append(timeColumn).Append(") ").Append(timeColumn).Append(" FROM ").Append(sourceName).Append(" GROUP BY ").Append(keyColumns.ToString());
      TextBuffer selectQuery = new TextBuffer();
      selectQuery.Append("SELECT ");
      // selectStart marks where column names begin, so the comma is written only before the second
      // and later columns.
      int selectStart = selectQuery.GetLength();
      for (int index = 0; index < columns.Length; index++) {
        // The time column is skipped in the select list.
        if (!columns[index].GetColumnName().Equals(timeCheckColumn)) {
          if (selectQuery.GetLength() > selectStart) {
            selectQuery.Append(", ");
          }
          selectQuery.Append("B.").Append(QuoteIdentifier(columns[index].GetColumnName()));
        }
      }
      // The join is on the key columns and the time value, so each key gets only its newest rows.
      selectQuery.Append(" FROM (").Append(maxQuery).Append(") A INNER JOIN ").Append(sourceName).Append(" B ON A.").Append(timeColumn).Append(" = B.").Append(timeColumn);
      // The key list is recovered by splitting its joined text on ", ", which assumes no quoted
      // key name contains that sequence.
      foreach (string key in keyColumns.ToString().Split(new string[] { ", " }, StringSplitOptions.None)) {
        selectQuery.Append(" AND A.").Append(key).Append(" = B.").Append(key);
      }

      // The temp name is fixed per target, so an earlier leftover is dropped first, and the table
      // is dropped again in finally with drop errors ignored; a merge failure is wrapped with its
      // cause.
      string tempName = "t_temp_all_rows_" + GenerateTempName(target.GetCatalog(), target.GetSchema(), target.GetName());
      SqlTable tempTable = new SqlTable(target.GetCatalog(), target.GetSchema(), tempName);

      DropTempTable(tempTable, true);
      CreateTempTable(tempTable, selectQuery.ToString(), keyColumns.ToString(), settings.j);
      try {
        this.MergeTables(tempTable, target, settings);
      }
      catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to merge table rows, error: " + StringUtil.sw(ex), ex);
      }
      finally{
        try {
          DropTempTable(tempTable, true);
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Same as MergeUpdatedRows, except the newest time per key is taken only from rows whose
    /// _cdatasync_deleted equals the false value from ConvertValue, and the temp name is shortened.
    /// </summary>
    public virtual void MergeInsertUpdateRows(SqlTable source, ColumnInfo[] columns, string timeCheckColumn, SqlTable target, ConnectionSettings settings) {
      TextBuffer keyColumns = new TextBuffer();
      if (this.capabilities.asm && settings.asi != null) {
        foreach (string key in settings.asi) {
          if (keyColumns.GetLength() > 0) {
            keyColumns.Append(", ");
          }
          keyColumns.Append(QuoteIdentifier(key));
        }
      }
      else {
        ColumnInfo[] targetColumns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
        foreach (ColumnInfo column in targetColumns) {
          if (column.GetIsKey()) {
            if (keyColumns.GetLength() > 0) {
              keyColumns.Append(", ");
            }
            keyColumns.Append(QuoteIdentifier(column.GetColumnName()));
          }
        }
      }

      string sourceName = GetQuotedTableName(source);
      string timeColumn = QuoteIdentifier(timeCheckColumn);
      TextBuffer maxQuery = new TextBuffer().Append("SELECT ").Append(keyColumns.ToString()).Append(", MAX(").Append(timeColumn).Append(") ").Append(timeColumn).Append(" FROM ").Append(sourceName).Append(" S WHERE S.").Append(QuoteIdentifier("_cdatasync_deleted")).Append(" = ").Append(ConvertValue(false, 3, 0).ToString()).Append(" GROUP BY ").Append(keyColumns.ToString());
      TextBuffer selectQuery = new TextBuffer();
      selectQuery.Append("SELECT ");
      int selectStart = selectQuery.GetLength();
      for (int index = 0; index < columns.Length; index++) {
        if (!columns[index].GetColumnName().Equals(timeCheckColumn)) {
          if (selectQuery.GetLength() > selectStart) {
            selectQuery.Append(", ");
          }
          selectQuery.Append("B.").Append(QuoteIdentifier(columns[index].GetColumnName()));
        }
      }
      selectQuery.Append(" FROM (").Append(maxQuery).Append(") A INNER JOIN ").Append(sourceName).Append(" B ON A.").Append(timeColumn).Append(" = B.").Append(timeColumn);
      foreach (string key in keyColumns.ToString().Split(new string[] { ", " }, StringSplitOptions.None)) {
        selectQuery.Append(" AND A.").Append(key).Append(" = B.").Append(key);
      }

      // MergeInsertUpdateBySelect builds the same temp name for the same target, so the two must
      // not run at once on one target.
      string tempName = "t_temp_insert_update_" + GenerateTempName(target.GetCatalog(), target.GetSchema(), target.GetName());
      SqlTable tempTable = new SqlTable(target.GetCatalog(), target.GetSchema(), tempName);
      tempTable = ShortenTableName(tempTable, true);

      DropTempTable(tempTable, true);
      CreateTempTable(tempTable, selectQuery.ToString(), keyColumns.ToString(), settings.j);
      try {
        this.MergeTables(tempTable, target, settings);
      }
      catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil.sw(ex), ex);
      }
      finally{
        try {
          DropTempTable(tempTable, true);
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Marks target rows as deleted using the newest source rows that carry the deleted flag.
    /// keyNames is filled from the configured keys or from target key metadata.
    /// </summary>
    public virtual void MergeDeletedRows(SqlTable source, ColumnInfo[] columns, string timeCheckColumn, SqlTable target, ConnectionSettings settings) {
      // keyColumns is the comma-joined text for the GROUP BY, while keyNames keeps each quoted
      // name for the join and the delete condition, so no splitting is needed here.
      TextBuffer keyColumns = new TextBuffer();
      ItemList2<string> keyNames = new ItemList2<string>();
      if (this.capabilities.asm && settings.asi != null) {
        foreach (string key in settings.asi) {
          if (keyColumns.GetLength() > 0) {
            keyColumns.Append(", ");
          }
          keyColumns.Append(QuoteIdentifier(key));
          keyNames.Add(QuoteIdentifier(key));
        }
      }
      else {
        ColumnInfo[] targetColumns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
        foreach (ColumnInfo column in targetColumns) {
          if (column.GetIsKey()) {
            if (keyColumns.GetLength() > 0) {
              keyColumns.Append(", ");
            }
            keyColumns.Append(QuoteIdentifier(column.GetColumnName()));
            keyNames.Add(QuoteIdentifier(column.GetColumnName()));
          }
        }
      }

      string sourceName = GetQuotedTableName(source);
      string timeColumn = QuoteIdentifier(timeCheckColumn);
      TextBuffer maxQuery = new TextBuffer().Append("SELECT ").Append(keyColumns.ToString()).Append(", MAX(").Append(timeColumn).Append(") ").Append(timeColumn).Append(" FROM ").Append(sourceName).Append(" GROUP BY ").Append(keyColumns.ToString());
      TextBuffer selectQuery = new TextBuffer();
      selectQuery.Append("SELECT ");
      // Unlike the insert-update variant, every column is selected here, the time column included.
      for (int index = 0; index < columns.Length; index++) {
        if (index > 0) {
          selectQuery.Append(", ");
        }
        selectQuery.Append("B.").Append(QuoteIdentifier(columns[index].GetColumnName()));
      }
      string deletedColumn = QuoteIdentifier("_cdatasync_deleted");
      // The join also requires the newest row to carry the true deleted value, so a key whose
      // latest change is not a delete is left alone.
      selectQuery.Append(" FROM (").Append(maxQuery).Append(") A INNER JOIN ").Append(sourceName).Append(" B ON A.").Append(timeColumn).Append(" = B.").Append(timeColumn).Append(" AND B.").Append(deletedColumn).Append(" = ").Append(ConvertValue(true, 3, 0).ToString());
      foreach (string key in keyNames) {
        selectQuery.Append(" AND A.").Append(key).Append(" = B.").Append(key);
      }
      // When the override gives a table, the delete statement reads from its quoted name and the
      // table is dropped in finally; otherwise the select text itself becomes the source.
      SqlTable mergeTable = GetMergeSourceTable(target, selectQuery.ToString(), keyNames);
      if (mergeTable != null) {
        mergeTable = ShortenTableName(mergeTable, true);
      }

      string sourceQuery = (mergeTable != null) ? GetQuotedTableName(mergeTable) : selectQuery.ToString();

      string sql = BuildDeleteStatement(target, deletedColumn, sourceQuery, keyNames);
      try {
        RunStatement(new SQLQuery(new SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
      }
      catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil.sw(ex), ex);
      }
      finally {
        try {
          if (mergeTable != null) {
            DropTempTable(mergeTable, true);
          }
        }
        catch (Exception) { }
      }

    }

    /// <summary>
    /// Copies every non-deleted source row, without reducing to the newest per key, into a temp
    /// table and merges it. The select is SELECT * FROM source WHERE _cdatasync_deleted equals the
    /// false value, built through SqlBuilder with the dialect's processor.
    /// </summary>
    public virtual void MergeInsertUpdateBySelect(SqlTable source, SqlTable target, ConnectionSettings settings) {
      SqlSelectStatement select = new SqlSelectStatement(this.dialect.rQ());
      SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
      selectColumns.Add(new SqlWildcardColumn());
      select.SetColumns(selectColumns);
      select.SetTable(source);
      select.SetCriteria(new SqlCriteria(new SqlGeneralColumn("_cdatasync_deleted"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.BOOLEAN, StringUtil.@as(ConvertValue(false, 3, 0)))));

      SqlBuilder builder = SqlBuilder.CreateBuilder(this.dialect.rQ());
      builder.SetStatement(select);

      string selectQuery = builder.Build();
      TextBuffer keyColumns = new TextBuffer();
      if (this.capabilities.asm && settings.asi != null) {
        foreach (string key in settings.asi) {
          if (keyColumns.GetLength() > 0)
          {
            keyColumns.Append(", ");
          }
          keyColumns.Append(QuoteIdentifier(key));
        }
      }
      else {
        ColumnInfo[] targetColumns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
        foreach (ColumnInfo column in targetColumns) {
          if (column.GetIsKey()) {
            if (keyColumns.GetLength() > 0){
              keyColumns.Append(", ");
            }
            keyColumns.Append(QuoteIdentifier(column.GetColumnName()));
          }
        }
      }

      string tempName = "t_temp_insert_update_" + GenerateTempName(target.GetCatalog(), target.GetSchema(), target.GetName());
      SqlTable tempTable = new SqlTable(target.GetCatalog(), target.GetSchema(), tempName);
      tempTable = ShortenTableName(tempTable, true);

      DropTempTable(tempTable, true);
      CreateTempTable(tempTable, selectQuery, keyColumns.ToString(), settings.j);
      try {
        this.MergeTables(tempTable, target, settings);
      }
      catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to merge the insert and update rows, error: " + StringUtil.sw(ex), ex);
      }
      finally {
        try {
          DropTempTable(tempTable, true);
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Marks target rows deleted for every source row carrying the true deleted value, selecting
    /// only key columns. The target's columns are read even when the keys come from settings.asi.
    /// </summary>
    public virtual void MergeDeletedRowsBySelect(SqlTable source, SqlTable target, ConnectionSettings settings) {
      ColumnInfo[] targetColumns = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName(), null);
      SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
      ItemList2<string> keyNames = new ItemList2<string>();
      if (this.capabilities.asm && settings.asi != null) {
        foreach (string key in settings.asi) {
          selectColumns.Add(new SqlGeneralColumn(key));
          keyNames.Add(QuoteIdentifier(key));
        }
      }
      else {
        foreach (ColumnInfo column in targetColumns) {
          if (column.GetIsKey()) {
            selectColumns.Add(new SqlGeneralColumn(column.GetColumnName()));
            keyNames.Add(QuoteIdentifier(column.GetColumnName()));
          }
        }
      }

      SqlSelectStatement select = new SqlSelectStatement(this.dialect.rQ());
      select.SetColumns(selectColumns);
      select.SetTable(source);
      select.SetCriteria(new SqlCriteria(new SqlGeneralColumn("_cdatasync_deleted"), ComparisonType.EQUAL, new SqlValueExpression(SqlValueType.BOOLEAN, StringUtil.@as(ConvertValue(true, 3, 0)))));

      SqlBuilder builder = SqlBuilder.CreateBuilder(this.dialect.rQ());
      builder.SetStatement(select);

      string selectQuery = builder.Build();
      SqlTable mergeTable = GetMergeSourceTable(target, selectQuery, keyNames);
      if (mergeTable != null) {
        mergeTable = ShortenTableName(mergeTable, true);
      }

      string sourceQuery = (mergeTable != null) ? GetQuotedTableName(mergeTable) : selectQuery;

      string sql = BuildDeleteStatement(target, "_cdatasync_deleted", sourceQuery, keyNames);

      try {
        RunStatement(new SQLQuery(new SqlParser(sql, (SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
      }
      catch (Exception ex) {
        throw new ProviderException("[CDC Destination]", "Failed to merge the delete rows, error: " + StringUtil.sw(ex), ex);
      }
      finally {
        try {
          if (mergeTable != null) {
            DropTempTable(mergeTable, true);
          }
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Temp-table creation from a source needs a parent; this layer throws.
    /// </summary>
    public virtual SqlTable CreateTempTableFrom(SqlTable source, SqlTable target, bool temporary, ConnectionSettings settings) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.CreateTempTableFrom(source, target, temporary, settings);
      }

      throw new ProviderError(LocalizedMessages.Format("The create temp table operation is not supported in {0} data base.", ProviderName()));
    }

    /// <summary>
    /// Upsert command preparation needs a parent; this layer throws and never assigns
    /// parameterTable.
    /// </summary>
    public virtual DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, int[] mapping, out DataTable parameterTable) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.PrepareUpsertCommand(table, columns, mapping, out parameterTable);
      }

      throw new ProviderError(LocalizedMessages.Format("'{0}' operation is not supported in '{1}' database.", "Prepare Upsert Statement", ProviderName()));
    }

    /// <summary>
    /// Upsert parameter binding likewise needs a parent.
    /// </summary>
    public virtual void SetUpsertParameters(DataTable parameterTable, object[] values) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.SetUpsertParameters(parameterTable, values);
        return;
      }

      throw new ProviderError(LocalizedMessages.Format("'{0}' operation is not supported in '{1}' database.", "Set Upsert Statement Parameters", ProviderName()));
    }

    /// <summary>
    /// Turns a parsed statement into provider SQL: parse, let the SQL modifier adjust it, build
    /// with a clone of rebuildOptions that has limit and offset enabled, then parse the result
    /// again with the builder's dialect processor and let the dialect render the final text through
    /// XyG.
    /// </summary>
    public virtual string BuildSqlText(SqlStatement statement) {
      RealDbDataAccess parentAccess = GetParent();
      if (parentAccess != null) {
        return parentAccess.BuildSqlText(statement);
      }

      SqlParser parser = new SqlParser(statement);
      if (this.sqlModifier != null) {
        this.sqlModifier.Modify(parser);
      }

      SqlBuilder builder = SqlBuilder.CreateBuilder();
      // Cloning keeps the limit and offset switches out of the shared options used for quoting.
      RebuildOptions options = this.rebuildOptions.Clone();

      options.SetUseLimit(true);
      options.SetUseOffset(true);
      builder.SetBuildOptions(options);
      builder.SetStatement(parser.GetStatement());

      string sql = builder.Build();

      return this.dialect.XyG(SqlParser.Parse(sql, builder.GetDialectProcessor()));
    }

    public virtual void ResetTableCache(SqlTable table) {
    }

    /// <summary>
    /// Adds the [RealDB:&lt;provider&gt;] prefix and the user name as channel; with a parent, the
    /// parent's logger and prefix are used.
    /// </summary>
    public void Log(string message, int level) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null)  {
        parentAccess.Log(message, level);
        return;
      }

      WriteLog(level, LogEntry2.Blank.WithChannel(GetUserName()), "[RealDB:" + ProviderName() + "]" + message);
    }

    /// <summary>
    /// The prefix is joined to the front of the format, so placeholders in format still match args.
    /// </summary>
    public void LogFormat(int level, string format, params object[] args) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.LogFormat(level, format, args);
        return;
      }

      WriteLog(level, LogEntry2.Blank.WithChannel(GetUserName()), "[RealDB:" + ProviderName() + "]" + format, args);
    }

    /// <summary>
    /// Drops the entry silently when there is no data connection or logger.
    /// </summary>
    public void WriteLog(int level, ILogModule module, string format, params object[] args) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.WriteLog(level, module, format, args);
        return;
      }

      if (this.dataConnection != null && this.dataConnection.GetLogger() != null) {
        this.dataConnection.GetLogger().Log(level, module, format, args);
      }
    }

    /// <summary>
    /// Table locking is unsupported in this layer unless a parent supports it.
    /// </summary>
    public virtual void LockTables(ItemList2<SqlTable> tables, int mode) {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.LockTables(tables, mode);
        return;
      }

      throw new ProviderError("Locking tables is not supported.");
    }

    public virtual void UnlockTables() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        parentAccess.UnlockTables();
        return;
      }

      throw new ProviderError("Unlocking tables is not supported.");
    }

    /// <summary>
    /// Base version reports no keys; CreateColumnInfo and ReadEvdeFenColumns use the result for key
    /// flags.
    /// </summary>
    internal virtual ItemList2<string> GetPrimaryKeyNames(string catalog, string schema, string table) {
      return new ItemList2<string>();
    }

    /// <summary>
    /// Runs raw SQL and returns a TableReader over the open data reader; the caller must Close it,
    /// as the Read* helpers do in finally. The text is parsed only to find the table for
    /// ValidateConnection, and parameters are bound like plain query parameters.
    /// </summary>
    public TableReader ExecuteSimpleQuery(string sql, QueryParameterCollection parameters) {
      RealDbDataAccess parentAccess = GetParent();
      if (parentAccess != null) {
        return parentAccess.ExecuteSimpleQuery(sql, parameters);
      }

      SqlParser parser = SqlParser.Parse(sql);
      SqlTable table = null;

      if (parser.GetStatement() != null) {
        table = parser.GetStatement().GetTable();
      }

      ValidateConnection(table);

      DbCommand command = this.dbConnection.CreateCommand();
      command.CommandText = sql;

      if (this.transaction != null) {
        command.Transaction = this.transaction;
      }

      PropertyInfo bindByName = command.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
      if (bindByName != null) {
        bindByName.SetValue(command, true, new object[0]);
      }

      SetCommandTimeout(command, this.commandTimeout);

      if (parameters != null && parameters.Size() > 0) {
        for (int index = 0; index < parameters.Size(); index++) {
          QueryParameter parameter = parameters.Get(index);
          AddQueryParameter(command, parameter, index + 1);
        }
      }

      Log("Invoking executeSimpleQuery. SQL: " + sql, verboseLogLevel);

      return new TableReader(command.ExecuteReader());
    }

    /// <summary>
    /// Restriction order is catalog, schema, table name (null for all) and table type, BASE TABLE
    /// or VIEW.
    /// </summary>
    protected internal virtual TableInfo[] GetTableInfos(string catalog, string schema, bool isTable) {
      TableReader reader = new TableReader(this.dbConnection.GetSchema("Tables", new string[] { catalog, schema, null, isTable ? "BASE TABLE" : "VIEW" }));
      return ReadTables(reader, catalog, schema, isTable);
    }

    /// <summary>
    /// Copies first then second into one array; both arrays must be non-null.
    /// </summary>
    protected internal TableInfo[] ConcatTables(TableInfo[] first, TableInfo[] second) {
      TableInfo[] result = new TableInfo[first.Length + second.Length];
      for (int index = 0; index < first.Length; index++) {
        result[index] = first[index];
      }

      for (int index = 0; index < second.Length; index++) {
        result[first.Length + index] = second[index];
      }

      return result;
    }

    /// <summary>
    /// Code 17 values are read as text and parsed into a TimeValue; every other code takes the
    /// provider's object.
    /// </summary>
    protected internal virtual object ReadColumnValue(IDataReader reader, int ordinal, int dataType) {
      object value;

      if (dataType == 17) {
        value = TimeValue.Parse(reader.GetString(ordinal));
      }
      else {
        value = reader.GetValue(ordinal);
      }

      return value;
    }

    /// <summary>
    /// Starts from the dialect's options, so the dialect must exist, and sets the lower- and
    /// upper-case identifier flags from properties, both false by default.
    /// </summary>
    public virtual RebuildOptions CreateRebuildOptions() {
      RebuildOptions options = this.dialect.rH();

      options.SetStoresLowercaseIdentifiers(StringUtil.Id(GetConnectionProperty("storeslowercaseidentifiers"), false));
      options.SetStoresUpperCaseIdentifiers(StringUtil.Id(GetConnectionProperty("storesuppercaseidentifiers"), false));

      return options;
    }

    /// <summary>
    /// Cuts value to maxLength through StringSlicer.T and sets truncated[0] only when a cut
    /// happens, so the caller must reset it; the array needs at least one element.
    /// </summary>
    public virtual string TruncateString(string value, int maxLength, bool[] truncated) {
      if (value.Length > maxLength) {
        truncated[0] = true;
        return StringSlicer.T(value, 0, maxLength);
      }

      return value;
    }

    /// <summary>
    /// Builds column metadata for a result from the reader's schema table; a null schema table
    /// gives an empty list. Optional schema columns are read only when present, with the defaults
    /// shown.
    /// </summary>
    protected internal virtual ItemList2<MetaInfo> ReadMetaInfos(IDataReader reader, SqlStatement statement) {
      ItemList2<MetaInfo> result = new ItemList2<MetaInfo>();
      DataTable schemaTable = reader.GetSchemaTable();
      if (schemaTable == null) {
        return result;
      }

      int fieldCount = reader.FieldCount;
      bool hasTypeName = schemaTable.Columns.Contains("DataTypeName");

      for (int index = 0; index < fieldCount; index++) {
        int ordinal = index;
        DataRow row = schemaTable.Rows[ordinal];

        string catalog = null;
        // Read inside a try, so a schema table without BaseCatalogName leaves the catalog null
        // instead of failing.
        try {
          catalog = row["BaseCatalogName"] as string;
        }
        catch (Exception) { }

        string schema = row["BaseSchemaName"] as string;
        string tableName = null;
        string tableAlias = null;
        // Table names come from the parsed statement when its column count equals the field count,
        // matching columns by position; otherwise BaseTableName, then TableName, with the alias
        // set to the name.
        if (statement != null && statement.GetColumns() != null && statement.GetColumns().Size() == fieldCount) {
          SqlTable table = GetResolvedColumnTable(statement, index);
          if (table != null) {
            tableName = table.GetName();
            tableAlias = table.GetAlias();
          }
        }

        if (tableName == null) {
          try {
            tableName = row["BaseTableName"] as string;
          }
          catch {
            try {
              tableName = row["TableName"] as string;
            }
            catch {
            }
          }

          tableAlias = tableName;
        }

        string columnName = row["ColumnName"] as string;

        bool isKey = (schemaTable.Columns.IndexOf("IsKey") > -1) ? ToBooleanOrDefault(row["IsKey"], false) : false;

        // Code 16 (string) is used when neither a Type nor a type name is given.
        int dataType = 16;
        if (row["DataType"] == DBNull.Value) {
          if (!hasTypeName || row["DataTypeName"] == DBNull.Value) {
            dataType = 16;
          }
          else {
            dataType = MapTypeNameToCode((string)row["DataTypeName"]);
          }
        } else {
          Type type = (Type)row["DataType"];
          dataType = MapTypeToCode(type);

          // Code 6 covers both DateTime and DateTimeOffset in MapTypeToCode, so the provider type
          // name, when present, decides the final code.
          if (dataType == 6 && hasTypeName && row["DataTypeName"] != DBNull.Value) {
            dataType = MapTypeNameToCode((string)row["DataTypeName"]);
          }
        }

        // Code 9 is labelled UUID directly rather than by TypeNames.f.
        string systemType = TypeNames.f(dataType);
        if (dataType == 9)
        {
          systemType = "UUID";
        }

        ItemList2<string> extra = new ItemList2<string>();
        extra.Add("SystemDataType");
        extra.Add(systemType);

        // IsNullable falls back to the opposite of the key flag when the column is absent or
        // ToBooleanOrDefault uses its default.
        result.Add(new MetaInfo(
            (schemaTable.Columns.IndexOf("Ordinal") > -1) ? ToInt32OrDefault(row["Ordinal"], ordinal) : ordinal,
            catalog,
            schema,
            tableName,
            tableAlias,
            columnName,
            columnName,
            dataType,
            0,
            (schemaTable.Columns.IndexOf("ColumnSize") > -1) ? ToInt32OrDefault(row["ColumnSize"], 0) : 0,
            (schemaTable.Columns.IndexOf("NumericPrecision") > -1) ? ToInt32OrDefault(row["NumericPrecision"], 0) : 0,
            (schemaTable.Columns.IndexOf("NumericScale") > -1) ? ToInt32OrDefault(row["NumericScale"], 0) : 0,
            false,
            false,
            false,
            (schemaTable.Columns.IndexOf("IsNullable") > -1) ? ToBooleanOrDefault(row["IsNullable"], !isKey) : !isKey,
            (schemaTable.Columns.IndexOf("IsReadOnly") > -1) ? ToBooleanOrDefault(row["IsReadOnly"], false) : false,
            isKey,
            (schemaTable.Columns.IndexOf("IsAutoIncrement") > -1) ? ToBooleanOrDefault(row["IsAutoIncrement"], false) : false,
            null,
            null,
            extra
        ));
      }

      return result;
    }

    /// <summary>
    /// Hook applied to every parameter name in AddParameter; the name is returned unchanged here.
    /// </summary>
    protected internal virtual string FormatParameterName(string name) {
      return name;
    }

    /// <summary>
    /// Reads a binary column in 4096-byte chunks until GetBytes returns 0; a 10000-byte value takes
    /// reads of 4096, 4096 and 1808 bytes plus a final read of 0. DBNull gives null.
    /// </summary>
    protected internal byte[] ReadBlob(IDataReader reader, int ordinal) {
      if (reader.IsDBNull(ordinal)) {
        return null;
      }

      MemoryStream stream = new MemoryStream();

      byte[] buffer = new byte[4096];
      long offset = 0;
      long read = 0;

      read = reader.GetBytes(ordinal, offset, buffer, 0, 4096);

      while (read > 0) {
        stream.Write(buffer, 0, (int)read);

        offset += read;
        read = reader.GetBytes(ordinal, offset, buffer, 0, 4096);
      }

      return stream.ToArray();
    }

    /// <summary>
    /// Found by its RowUpdatedAttribute in CreateDataAdapter and attached to the adapter's
    /// RowUpdated event. It sums RecordsAffected and appends one message per failed row, without a
    /// separator, quoting the running total.
    /// </summary>
    [RowUpdatedAttribute]
    protected internal void OnRowUpdated(object sender, RowUpdatedEventArgs args) {
      this.affectedRowCount += args.RecordsAffected;
      if (args.Errors != null) {
        if (this.errorMessages == null) {
          this.errorMessages = new TextBuffer();
        }

        this.errorMessages.Append(StringUtil.YR("Updating Row is failed. ERROR: {0}, AffectedCount: {1}", args.Errors.Message, this.affectedRowCount.ToString()));
      }
    }

    /// <summary>
    /// Builds the final SQL for a query. A query already parsed into one statement is used alone;
    /// otherwise ParseAll splits the original text and the pieces are joined with ';'. Each piece
    /// is rebuilt with BuildSqlText when it parsed to a statement, kept as original text when
    /// parsing failed or gave no statement, or, for command type 4, reduced to the quoted procedure
    /// name.
    /// </summary>
    protected internal string ResolveSqlText(SQLQuery query) {
      TextBuffer result = new TextBuffer();

      SqlParser parser = query.GetQuery();
      SqlParser[] parsers;
      if (parser.GetStatement() != null) {
        parsers = new SqlParser[] { parser };
      }
      else {
        parsers = SqlParser.ParseAll(parser.GetOriginal());
      }

      Log("Invoking resolveSQLText. SQL: " + parser.GetOriginal(), verboseLogLevel);
      for (int index = 0; index < parsers.Length; index++) {
        string text = null;

        if (query.GetCommandType() == 4) {
          text = parsers[index].GetOriginal();
          // The table TableNameParser.V returns for the text is quoted by GetQuotedTableName, with
          // its name also used as alias.
          SqlTable table = TableNameParser.V(new SqlTokenizer(text));
          text = GetQuotedTableName(new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetName()));
        }
        else if (parsers[index].GetFailedParseException() == null) {
          if (parsers[index].GetStatement() != null) {
            text = BuildSqlText(parsers[index].GetStatement());
          }
          else {
            text = parsers[index].GetOriginal();
          }
        }
        else {
          text = parsers[index].GetOriginal();
        }

        if (index != 0) {
          result.Append(";");
        }

        result.Append(text);
      }

      Log("Success build query string. SQL:" + result.ToString(), verboseLogLevel);
      return result.ToString();
    }

    /// <summary>
    /// Upper-case storage wins when both flags are set; the identifier is trimmed only when its
    /// case is changed, and null or empty input is returned as is.
    /// </summary>
    public string NormalizeIdentifier(string identifier) {
      if (!StringUtil.IsNullOrEmpty(identifier)) {
        if (this.rebuildOptions.GetStoresUpperCaseIdentifiers()) {
          identifier = identifier.Trim().ToUpper();
        }
        else if (this.rebuildOptions.GetStoresLowercaseIdentifiers()) {
          identifier = identifier.Trim().ToLower();
        }
      }
      return identifier;
    }

    /// <summary>
    /// Null when no data connection is set.
    /// </summary>
    protected internal string GetConnectionProperty(string name) {
      if (this.dataConnection != null) {
        return this.dataConnection.GetConnectionProperty(name);
      }

      return null;
    }

    /// <summary>
    /// Collects distinct non-empty catalog names in reader order and closes the reader in finally,
    /// ignoring close errors.
    /// </summary>
    protected internal CatalogInfo[] ReadCatalogs(TableReader reader) {
      ItemList2<string> catalogs = new ItemList2<string>();

      if (reader != null) {
        try {
          while (reader.Advance()) {
            string catalog = GetCatalogName2(reader);

            if (!StringUtil.IsNullOrEmpty(catalog) && !catalogs.Contains(catalog)) {
              Log(StringUtil.YR("CatalogInfo Catalog:{0}", catalog), verboseLogLevel);
              catalogs.Add(catalog);
            }
          }
        }
        finally {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getCatalogs. CatalogCount:" + catalogs.tG(), verboseLogLevel);

      return CatalogInfo.Build(catalogs.T(typeof(string)));
    }

    /// <summary>
    /// Keeps the first schema for each catalog and schema pair compared with StringUtil.Iq; rows
    /// rejected by CreateSchemaInfo are skipped, and the log line is written when a duplicate is
    /// met.
    /// </summary>
    protected internal SchemaInfo[] ReadSchemas(TableReader reader, string catalog) {
      ItemList2<SchemaInfo> schemas = new ItemList2<SchemaInfo>();

      if (reader != null) {
        try {
          while (reader.Advance()) {
            SchemaInfo schema = CreateSchemaInfo(reader, catalog);

            if (schema != null) {
              bool exists = false;
              for (int index = 0; index < schemas.tG(); index++) {
                SchemaInfo existing = schemas.yG(index);
                if (StringUtil.Iq(schema.GetCatalogName(), existing.GetCatalogName()) &&
                    StringUtil.Iq(schema.GetSchemaName(), existing.GetSchemaName())) {
                  Log(StringUtil.YR("SchemaInfo Catalog:{0}, Schema:{1}", schema.GetCatalogName(), schema.GetSchemaName()), verboseLogLevel);
                  exists = true;
                }
              }

              if (!exists) {
                schemas.Add(schema);
              }
            }
          }
        }
        finally {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getSchemas. SchemaCount:" + schemas.tG(), verboseLogLevel);

      return schemas.T(typeof(SchemaInfo));
    }

    /// <summary>
    /// Each row goes through CreateTableInfo; null results are dropped and the reader is closed in
    /// finally.
    /// </summary>
    protected internal TableInfo[] ReadTables(TableReader reader, string catalog, string schema, bool isTable) {
      Log(StringUtil.YR("Invoking getTables({0}, {1}, {2})", catalog, schema, isTable + ""), verboseLogLevel);

      ItemList2<TableInfo> tables = new ItemList2<TableInfo>();
      if (reader != null) {
        try {
          while (reader.Advance()) {
            string catalogName = GetCatalogName2(reader);
            string schemaName = this.GetSchemaName2(reader);
            TableInfo table = this.CreateTableInfo(reader, catalogName, schemaName, isTable);

            if (table != null) {
              Log(StringUtil.YR("TableInfo Catalog:{0}, Schema:{1}, Name:{2}", table.GetCatalogName(), table.GetSchemaName(), table.GetTableName()), verboseLogLevel);
              tables.Add(table);
            }
          }
        }
        finally {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getTables. tableCount:" + tables.tG(), verboseLogLevel);

      return tables.T(typeof(TableInfo));
    }

    /// <summary>
    /// The table argument is passed as the fallback table name, while catalog and schema come from
    /// the row.
    /// </summary>
    protected internal ColumnInfo[] ReadColumns(TableReader reader, ItemList2<string> keyColumns, string catalog, string schema, string table) {
      ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();

      if (reader != null) {
        try {
          while (reader.Advance()) {
            string catalogName = GetCatalogName2(reader);
            string schemaName = this.GetSchemaName2(reader);
            ColumnInfo column = CreateColumnInfo(reader, keyColumns, catalogName, schemaName, table);
            if (column != null) {
              Log(StringUtil.YR("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", column.GetCatalogName(), column.GetSchemaName(), column.GetColumnName(), column.GetDataTypeName(), column.GetDataType() + "", column.GetColumnSize() + "", column.GetPrecision() + "", column.GetScale() + "", column.GetIsKey() + ""), columnLogLevel);
              columns.Add(column);
            }
          }
        }
        finally {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getColumns. columnCount:" + columns.tG(), verboseLogLevel);
      return columns.T(typeof(ColumnInfo));
    }

    /// <summary>
    /// Each row's catalog replaces the argument before CreateProcedureInfo; a non-empty procedure
    /// name keeps only rows whose name matches under StringUtil.Iq.
    /// </summary>
    protected internal virtual SpInfo[] ReadProcedures(TableReader reader, string catalog, string schema, string procedure) {
      ItemList2<SpInfo> procedures = new ItemList2<SpInfo>();

      if (reader != null) {
        try {
          while (reader.Advance()) {
            catalog = this.GetProcedureCatalog(reader);
            SpInfo info = this.CreateProcedureInfo(reader, catalog, schema);
            if (info != null) {
              if (StringUtil.IsNullOrEmpty(procedure) || StringUtil.Iq(info.GetProcedureName(), procedure)) {
                Log(StringUtil.YR("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName()), verboseLogLevel);

                procedures.Add(info);
              }
            }
          }
        }
        finally {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getProcedures. Count:" + procedures.tG(), verboseLogLevel);
      return procedures.T(typeof(SpInfo));
    }

    /// <summary>
    /// Same loop for parameters, with no name filter; the collection restriction already limited
    /// the rows.
    /// </summary>
    protected internal SpParameterInfo[] ReadProcedureParameters(TableReader reader, string catalog, string schema, string procedure) {
      ItemList2<SpParameterInfo> parameters = new ItemList2<SpParameterInfo>();

      if (reader != null) {
        try {
          while (reader.Advance()) {
            catalog = this.GetProcedureCatalog(reader);
            SpParameterInfo info = CreateProcedureParameterInfo(reader, catalog, schema, procedure);
            if (info != null) {
              Log(StringUtil.YR("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", info.GetProcedureName(), info.GetParameterName(), info.GetDataTypeName(), info.GetDataType() + ""),
                  verboseLogLevel);

              parameters.Add(info);
            }
          }
        }
        finally {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }
      Log("Success getProcedureParameters. Count:" + parameters.tG(), verboseLogLevel);
      return parameters.T(typeof(SpParameterInfo));
    }

    /// <summary>
    /// Uses CreatePrimaryKeyInfo, so the reader must carry the KEY_SEQ, PK_NAME and TABLE_* columns
    /// it reads.
    /// </summary>
    protected internal PrimaryKeyInfo[] ReadPrimaryKeys(TableReader reader, string catalog, string schema) {
      ItemList2<PrimaryKeyInfo> keys = new ItemList2<PrimaryKeyInfo>();

      if (reader != null) {
        try {
          while (reader.Advance()) {
            PrimaryKeyInfo key = CreatePrimaryKeyInfo(reader, catalog, schema);

            if (key != null) {
              Log(StringUtil.YR("PrimaryKeyInfo Catalog:{0}, Schema:{1}, TableName:{2}, ColumnName: {3}, PKName: {4}, KeySeq: {5}. ",
                  key.GetCatalogName(), key.GetSchemaName(), key.GetTableName(), key.GetColumnName(), key.GetKeyName(), key.GetKeySeq() + ""), verboseLogLevel);
              keys.Add(key);
            }
          }
        }
        finally  {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getPrimaryKeysFromResultSet. Count:" + keys.tG(), verboseLogLevel);
      return keys.T(typeof(PrimaryKeyInfo));
    }

    /// <summary>
    /// Uses CreateForeignKeyInfo, so the reader must carry the PKTABLE_*, FKTABLE_* and key-name
    /// columns it reads.
    /// </summary>
    protected internal ForeignKeyInfo[] ReadForeignKeys(TableReader reader, string catalog, string schema) {
      ItemList2<ForeignKeyInfo> keys = new ItemList2<ForeignKeyInfo>();

      if (reader != null) {
        try  {
          while (reader.Advance()) {
            ForeignKeyInfo key = CreateForeignKeyInfo(reader, catalog, schema);
            if (key != null) {
              Log(StringUtil.YR("ForeignKeyInfo KeySeq: {0}, PKCatalog: {1}, PKSchema: {2}, PKTable: {3}, PKColumn: {4}, FKCatalog: {5}, FKSchema: {6}, FKTable: {7}, FKColumn: {8}, PKName: {9}, FKName: {10}",
                  key.GetKeySeq() + "", key.GetPkCatalogName(), key.GetPkSchemaName(), key.GetPkTableName(), key.GetPkColumnName(), key.GetFkCatalogName(),
                  key.GetFkSchemaName(), key.GetFkTableName(), key.GetFkColumnName(), key.GetPkName(), key.GetFkName()), verboseLogLevel);

              keys.Add(key);
            }
          }
        }
        finally {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getPrimaryKeysFromResultSet. Count:" + keys.tG(), verboseLogLevel);
      return keys.T(typeof(ForeignKeyInfo));
    }

    /// <summary>
    /// Maps every row to an IndexInfo from its catalog, schema, table, index and column names; the
    /// remaining fields are fixed values (true, true, 3, "A", 0) rather than read from the row.
    /// </summary>
    protected internal IndexInfo[] ReadIndexes(TableReader reader, string catalog, string schema) {
      ItemList2<IndexInfo> indexes = new ItemList2<IndexInfo>();
      while (reader.Advance()) {
        IndexInfo index = new IndexInfo(reader.GetString("table_catalog"), reader.GetString("table_schema"), reader.GetString("table_name"), reader.GetString("index_name"), reader.GetString("column_name"), true, true, 3, "A", 0, null);
        indexes.Add(index);
      }

      Log("Success getIndexes. Count:" + indexes.tG(), verboseLogLevel);
      return indexes.T(typeof(IndexInfo));
    }

    protected internal virtual PrimaryKeyInfo CreatePrimaryKeyInfo(TableReader reader, string catalog, string schema) {
      return new PrimaryKeyInfo(reader.GetShort("KEY_SEQ"), reader.GetString("PK_NAME"), reader.GetString("TABLE_CAT"), reader.GetString("TABLE_SCHEM"), reader.GetString("TABLE_NAME"), reader.GetString("COLUMN_NAME"), null);
    }

    protected internal virtual ForeignKeyInfo CreateForeignKeyInfo(TableReader reader, string catalog, string schema)
    {
      return new ForeignKeyInfo(
            reader.GetShort("KEY_SEQ"),
            reader.GetString("PKTABLE_CAT"),
            reader.GetString("PKTABLE_SCHEM"),
            reader.GetString("PKTABLE_NAME"),
            reader.GetString("PKCOLUMN_NAME"),
            reader.GetString("FKTABLE_CAT"),
            reader.GetString("FKTABLE_SCHEM"),
            reader.GetString("FKTABLE_NAME"),
            reader.GetString("FKCOLUMN_NAME"),
            reader.GetString("PK_NAME"),
            reader.GetString("FK_NAME"),
            reader.GetInt("DEFERRABILITY"),
            null);
    }

    /// <summary>
    /// Returns a list rather than an array because callers test membership with Contains; empty
    /// names are skipped.
    /// </summary>
    protected internal ItemList2<string> ReadPrimaryKeyNames(TableReader reader, string catalog, string schema, string table) {
      ItemList2<string> keys = new ItemList2<string>();

      if (reader != null) {
        try {
          while (reader.Advance()) {
            string key = GetPrimaryKeyColumnName(reader, catalog, schema, table);

            if (!StringUtil.IsNullOrEmpty(key)) {
              Log("PrimaryKey: " + key, verboseLogLevel);
              keys.Add(key);
            }
          }
        }
        finally  {
          try {
            reader.Close();
          }
          catch (Exception) {
          }
        }
      }

      Log("Success getPrimaryKeys. Count:" + keys.tG(), verboseLogLevel);

      return keys;
    }

    /// <summary>
    /// Same mapping as ParseParameterMode, but not overridable.
    /// </summary>
    protected internal int ParseParameterDirection(string mode) {
      if (StringUtil.IL("IN", mode)) {
        return 1;
      }
      else if (StringUtil.IL("OUT", mode)) {
        return 4;
      }
      else if (StringUtil.IL("INOUT", mode) || StringUtil.IL("IN/OUT", mode)) {
        return 2;
      }

      return 0;
    }

    /// <summary>
    /// True when the dialect gives non-empty text for KL with dummy arguments and the server's
    /// major.minor version reaches the dialect's minimum from Xyu. Majors are compared first and
    /// minors only on a tie; if aM gives 12 and 1 for the server and 12 and 0 for the minimum, the
    /// result is true. Any exception, such as a version with no minor part, gives false.
    /// </summary>
    protected internal bool IsServerCompatible() {
      if (StringUtil.IsNullOrEmpty(this.dialect.KL("dummy", "dummy", new ItemList2<string>(), new int[] { }))) {
        return false;
      }

      try {
        string minimumVersion = this.dialect.Xyu();

        if (minimumVersion == null) {
          return false;
        }

        string[] serverParts = StringUtil.Cr(this.dbConnection.ServerVersion, true, ".");
        string[] minimumParts = StringUtil.Cr(minimumVersion, true, ".");
        int serverMajor = StringUtil.aM(serverParts[0]);
        int minimumMajor = StringUtil.aM(minimumParts[0]);

        if (serverMajor > minimumMajor) {
          return true;
        }
        else if (serverMajor == minimumMajor) {
          if (StringUtil.aM(serverParts[1]) >= StringUtil.aM(minimumParts[1])) {
            return true;
          }

          return false;
        }
        return false;
      }
      catch (Exception) {
        return false;
      }

    }

    /// <summary>
    /// Builds the quoted, qualified table name with the shared rebuildOptions.
    /// </summary>
    public virtual string GetQuotedTableName(SqlTable table)
    {
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.SetBuildOptions(this.rebuildOptions);
      return builder.BuildTable(table);
    }

    /// <summary>
    /// Quotes a single identifier with the shared rebuildOptions.
    /// </summary>
    public string QuoteIdentifier(string identifier)
    {
      return this.rebuildOptions.QuoteIdentifierWithDot(IdentifierQuoter.J(identifier, this.rebuildOptions));
    }

    /// <summary>
    /// The log level comes from the Verbosity property with errorLogLevel as fallback; a
    /// ProviderException while parsing it is ignored. MapRow casts the result to
    /// CacheTableSynchronizer.
    /// </summary>
    protected internal virtual IRowMapper CreateTransferLogger() {
      string verbosity = this.dataConnection.GetConnectionProperty("Verbosity");
      int level = errorLogLevel;
      if (!StringUtil.IsNullOrEmpty(verbosity)) {
        try {
          level = StringUtil.Kh(verbosity, level);
        }
        catch (ProviderException) { }
      }
      return new CacheTableSynchronizer(this, this.dataConnection.GetLogger(), level);
    }

    /// <summary>
    /// ExecuteQuery sends selects from this table to ExecuteMetadataSelect instead of the database.
    /// </summary>
    protected internal virtual bool IsDataTypesTable(string tableName) {
      return StringUtil.Iq(tableName, "sys_datatypes");
    }

    /// <summary>
    /// Accepts only SELECT * FROM sys_datatypes: a plain table with no join or nested query and a
    /// single wildcard column. Any other shape, or another table name accepted by an override of
    /// IsDataTypesTable, throws.
    /// </summary>
    protected internal virtual IResultSet ExecuteMetadataSelect(SqlParser parser, QueryParameterCollection parameters, int behavior) {
      SqlQueryStatement select = parser.GetSelect();
      if (select == null) {
        throw LocalizedMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
      }

      SqlTable table = select.GetTable();
      if (table.IsNestedQueryTable() || table.GetJoin() != null) {
        throw LocalizedMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
      }

      SqlCollection<SqlColumn> columns = select.GetColumns();
      if (columns.Size() != 1) {
        throw LocalizedMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
      }

      if (!(columns.Get(0) is SqlWildcardColumn)) {
        throw LocalizedMessages.CreateException(ProviderName(), "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", parser.GetOriginal());
      }

      if (StringUtil.Iq(table.GetName(), "sys_datatypes")) {
        return BuildDataTypesResultSet(this.typeMap);
      }

      throw LocalizedMessages.CreateException(ProviderName(), "The '{0}' system table does not support.", table.GetName());
    }

    /// <summary>
    /// Builds the fourteen data types this layer offers. FindDataType matches X against type codes
    /// and N against requested sizes, GetTypeArguments reads G, i, p, m and Y to form a name and
    /// arguments, and BuildDataTypesResultSet writes ten fields per entry as a row. List order
    /// matters: FindDataType starts from the first candidate, so BINARY comes ahead of VARBINARY,
    /// which shares code 1 and size.
    /// </summary>
    protected internal virtual ObjectList CreateTypeMap() {

      ObjectList types = new ObjectList();

      DataTypeInfo2 varcharType = new DataTypeInfo2();

      varcharType.G = "VARCHAR";
      varcharType.X = 16;
      varcharType.N = 4000;
      varcharType.y = "VARCHAR";
      varcharType.i = null;
      varcharType.C = "VARCHAR";
      varcharType.Y = true;
      varcharType.p = true;
      varcharType.m = null;
      varcharType.T = null;
      types.Add(varcharType);

      DataTypeInfo2 charType = new DataTypeInfo2();

      charType.G = "CHAR";
      charType.X = 23;
      charType.N = 4000;
      charType.y = "CHAR";
      charType.i = null;
      charType.C = "CHAR";
      charType.Y = true;
      charType.p = true;
      charType.m = null;
      charType.T = null;
      types.Add(charType);

      DataTypeInfo2 bitType = new DataTypeInfo2();

      bitType.G = "BIT";
      bitType.X = 3;
      bitType.N = 1;
      bitType.y = "BIT";
      bitType.i = null;
      bitType.C = "BIT";
      bitType.Y = true;
      bitType.p = true;
      bitType.m = null;
      bitType.T = null;
      types.Add(bitType);

      DataTypeInfo2 binaryType = new DataTypeInfo2();

      binaryType.G = "BINARY";
      binaryType.X = 1;
      binaryType.N = Int32.MaxValue;
      binaryType.y = "BINARY({0})";
      binaryType.i = "length";
      binaryType.C = "BINARY";
      binaryType.Y = false;
      binaryType.p = true;
      binaryType.m = null;
      binaryType.T = null;
      types.Add(binaryType);

      DataTypeInfo2 bigintType = new DataTypeInfo2();

      bigintType.G = "BIGINT";
      bigintType.X = 12;
      bigintType.N = 19;
      bigintType.y = "BIGINT";
      bigintType.i = null;
      bigintType.C = "BIGINT";
      bigintType.Y = true;
      bigintType.p = true;
      bigintType.m = null;
      bigintType.T = null;
      types.Add(bigintType);

      DataTypeInfo2 varbinaryType = new DataTypeInfo2();

      varbinaryType.G = "VARBINARY";
      varbinaryType.X = 1;
      varbinaryType.N = Int32.MaxValue;
      varbinaryType.y = "VARBINARY({0})";
      varbinaryType.i = "length";
      varbinaryType.C = "VARBINARY";
      varbinaryType.Y = false;
      varbinaryType.p = true;
      varbinaryType.m = null;
      varbinaryType.T = null;
      types.Add(varbinaryType);

      DataTypeInfo2 integerType = new DataTypeInfo2();

      integerType.G = "INTEGER";
      integerType.X = 11;
      integerType.N = 10;
      integerType.y = "INTEGER";
      integerType.i = null;
      integerType.C = "INTEGER";
      integerType.Y = true;
      integerType.p = true;
      integerType.m = null;
      integerType.T = null;
      types.Add(integerType);

      DataTypeInfo2 smallintType = new DataTypeInfo2();
      smallintType.G = "SMALLINT";
      smallintType.X = 10;
      smallintType.N = 5;
      smallintType.y = "SMALLINT";
      smallintType.i = null;
      smallintType.C = "SMALLINT";
      smallintType.Y = true;
      smallintType.p = true;
      smallintType.m = null;
      smallintType.T = null;
      types.Add(smallintType);

      DataTypeInfo2 floatType = new DataTypeInfo2();

      floatType.G = "FLOAT";
      floatType.X = 15;
      floatType.N = 24;
      floatType.y = "FLOAT";
      floatType.i = null;
      floatType.C = "FLOAT";
      floatType.Y = true;
      floatType.p = true;
      floatType.m = null;
      floatType.T = null;
      types.Add(floatType);

      DataTypeInfo2 doubleType = new DataTypeInfo2();

      doubleType.G = "DOUBLE";
      doubleType.X = 8;
      doubleType.N = 53;
      doubleType.y = "DOUBLE";
      doubleType.i = null;
      doubleType.C = "DOUBLE";
      doubleType.Y = true;
      doubleType.p = true;
      doubleType.m = null;
      doubleType.T = null;
      types.Add(doubleType);

      // DECIMAL is the only entry with p false and a value in m, so GetTypeArguments clamps its
      // precision and scale instead of using fixed maximums.
      DataTypeInfo2 decimalType = new DataTypeInfo2();
      decimalType.G = "DECIMAL";
      decimalType.X = 7;
      decimalType.N = 38;
      decimalType.y = "DECIMAL({0},{1})";
      decimalType.i = "precision, scale";
      decimalType.C = "DECIMAL";
      decimalType.Y = true;
      decimalType.p = false;
      decimalType.m = "38";
      decimalType.T = "0";
      types.Add(decimalType);

      DataTypeInfo2 dateType = new DataTypeInfo2();
      dateType.G = "DATE";
      dateType.X = 5;
      dateType.N = 3;
      dateType.y = "DATE";
      dateType.i = null;
      dateType.C = "DATE";
      dateType.Y = true;
      dateType.p = true;
      dateType.m = null;
      dateType.T = null;
      types.Add(dateType);

      DataTypeInfo2 timeType = new DataTypeInfo2();

      timeType.G = "TIME";
      timeType.X = 17;
      timeType.N = 5;
      timeType.y = "TIME";
      timeType.i = null;
      timeType.C = "TIME";
      timeType.Y = true;
      timeType.p = true;
      timeType.m = null;
      timeType.T = null;
      types.Add(timeType);

      DataTypeInfo2 timestampType = new DataTypeInfo2();
      timestampType.G = "TIMESTAMP";
      timestampType.X = 6;
      timestampType.N = 8;
      timestampType.y = "TIMESTAMP";
      timestampType.i = null;
      timestampType.C = "TIMESTAMP";
      timestampType.Y = true;
      timestampType.p = true;
      timestampType.m = null;
      timestampType.T = null;
      types.Add(timestampType);

      return types;
    }

    /// <summary>
    /// Creates and appends a parameter, then sets value and direction by the direction code: 0 and
    /// 2 carry a value, null becoming DBNull.Value; 1 is output, 2 input/output, 3 return value.
    /// Code 0 leaves the ADO.NET default direction, Input.
    /// </summary>
    protected internal virtual void AddParameter(DbCommand command, int index, string name, int dbType, object value, int direction) {
      DbParameter parameter = command.CreateParameter();
      parameter.ParameterName = FormatParameterName(name);
      parameter.DbType = (DbType)dbType;
      command.Parameters.Add(parameter);

      if (direction == 0 || direction == 2) {
        if (value == null){
          parameter.Value = DBNull.Value;
        }
        else {
          parameter.Value = value;
        }
      }

      if (direction == 1 || direction == 2 || direction == 3) {
        if (direction == 3) {
          parameter.Direction = ParameterDirection.ReturnValue;
        } else {
          parameter.Direction = (direction == 2) ? ParameterDirection.InputOutput : ParameterDirection.Output;
        }
      }
    }

    /// <summary>
    /// Called right after the dialect creates the connection and before Open; empty here.
    /// </summary>
    protected internal virtual void OnConnected(DbConnection connection) {

    }

    protected internal virtual bool IsLocalDateTimeType(string typeName) {
      return false;
    }

    protected internal virtual bool IsSpecialColumn(string columnName) {
      return false;
    }

    /// <summary>
    /// Creates a DbDataAdapter through the provider factory that KqP.f returns for the dialect's
    /// driver and attaches OnRowUpdated to its RowUpdated event. A null dialect gives null; a
    /// missing factory is logged and thrown. Hook failures are only logged, and affectedRowCount is
    /// reset for the new adapter.
    /// </summary>
    protected internal virtual DbDataAdapter CreateDataAdapter(){
      if (this.dialect == null)  {
        return null;
      }

      string driver = this.dialect.k();

      DbProviderFactory factory = KqP.f(driver);
      if (factory == null)  {
        Log(StringUtil.YR("Getting the DbProviderFactory is failed. Driver:{0}", driver), errorLogLevel);
        throw CreateException(StringUtil.YR("Getting the DbProviderFactory is failed. Driver:{0}", driver));
      }

      DbDataAdapter adapter = factory.CreateDataAdapter();
      try {
        MethodInfo handler = null;
        // The handler is found by scanning non-public instance methods of RealDbDataAccess for
        // RowUpdatedAttribute; the last one found is used.
        foreach (MethodInfo method in typeof(RealDbDataAccess).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)) {
          object[] attributes = method.GetCustomAttributes(typeof(RowUpdatedAttribute), true);
          if (attributes != null && attributes.Length > 0) {
            handler = method;
          }
        }

        if (handler != null) {
          this.rowUpdatedHook = AddEventHook(adapter, "RowUpdated", this, handler);
        }
      }
      catch (Exception ex) {
        LogFormat(verboseLogLevel, "Adding Event has failed. ERROR: {0}", ex.Message);
      }

      this.affectedRowCount = 0;

      return adapter;
    }

    /// <summary>
    /// Detaches the hook stored by the latest CreateDataAdapter, logs a detach failure, and
    /// disposes the adapter either way.
    /// </summary>
    protected internal virtual void DisposeDataAdapter(DbDataAdapter adapter) {
      try {
        RemoveEventHook(adapter, this.rowUpdatedHook);
      }
      catch (Exception ex) {
        LogFormat(verboseLogLevel, "Removing Event has failed. ERROR: {0}", ex.Message);
      }
      adapter.Dispose();
    }

    /// <summary>
    /// Chooses a DDL type entry for a type name and size. Candidates are entries whose alias list K
    /// contains the name, else entries whose code X equals the mapped code after
    /// AdjustUnsignedType, else, for numeric codes, entries with the code from
    /// TableHelper.MapDataTypeCode; no candidate throws.
    /// </summary>
    public virtual DataTypeInfo2 FindDataType(string typeName, int length, int precision, int scale, bool isUnsigned) {
      ObjectList candidates = new ObjectList();
      int typeCode = MapTypeNameToCodeStatic(typeName);
      typeCode = AdjustUnsignedType(typeCode, isUnsigned);

      for (int index = 0; index < this.typeMap.f(); index++) {
        DataTypeInfo2 type = (DataTypeInfo2)this.typeMap.f(index);
        if (type.K != null) {
          foreach (string alias in type.K) {
            if (StringUtil.Iq(alias, typeName)) {
              candidates.Add(type);
              break;
            }
          }
        }
      }

      if (candidates.f() == 0) {
        for (int index = 0; index < this.typeMap.f(); index++) {
          DataTypeInfo2 type = (DataTypeInfo2)this.typeMap.f(index);
          if (type.X == typeCode) {
            candidates.Add(type);
          }
        }
      }

      if (candidates.f() == 0 && IsNumericTypeCode(typeCode)) {
        typeCode = TableHelper.MapDataTypeCode(typeCode);
        for (int index = 0; index < this.typeMap.f(); index++)
        {
          DataTypeInfo2 type = (DataTypeInfo2)this.typeMap.f(index);
          if (type.X == typeCode) {
            candidates.Add(type);
          }
        }
      }

      if (candidates == null || candidates.f() == 0) {
        throw LocalizedMessages.CreateException("RealDbDataAccess", "The data type {0} is not supported in DDL statement.", typeName);
      }

      // The size compared is precision for numeric codes, scale for date codes and length
      // otherwise; -1 means unlimited and becomes int.MaxValue.
      int size;
      if (IsNumericTypeCode(typeCode)) {
        size = precision;
      }
      else if (IsDateTypeCode(typeCode)) {
        size = scale;
      }
      else {
        size = length;
      }

      if (size == -1){
        size = Int32.MaxValue;
      }

      // The first candidate starts as best; a later one replaces it when the size fits its N and
      // either the size exceeds best's N or its N is smaller. With entries of N 10 then 19 and
      // size 15, the second wins because 15 fits 19 and exceeds 10; with BINARY and VARBINARY both
      // at int.MaxValue, BINARY stays.
      DataTypeInfo2 best = null;
      for (int index = 0; index < candidates.f(); index++) {
        if (best == null) {
          best = (DataTypeInfo2)candidates.f(index);
        }
        else {
          DataTypeInfo2 candidate = (DataTypeInfo2)candidates.f(index);
          if (size <= candidate.N) {
            if (size > best.N || candidate.N < best.N) {
              best = candidate;
            }
          }
        }
      }

      return best;
    }

    /// <summary>
    /// Produces the object bound for a parameter: null for a missing value, otherwise
    /// ConvertValue's result coerced to the CLR type the code expects. replaceInvalidDates is
    /// passed as option when the replaceinvaliddateswithnull property is on. Empty text for a
    /// numeric code gives null, and a code not listed throws.
    /// </summary>
    protected internal object GetParameterValue(QueryParameter parameter, int dataType) {
      if (parameter == null || parameter.GetOriginalValue() == null) {
        return null;
      }

      object value = parameter.GetOriginalValue();
      int options = 0;

      if (StringUtil.Id(GetConnectionProperty("replaceinvaliddateswithnull"), false)) {
        options = replaceInvalidDates;
      }

      value = ConvertValue(value, dataType, options);

      switch (dataType) {
      case 1: // binary
        if (value is byte[]) {
          break;
        }

        // A value that is not a byte array fails here rather than being converted.
        throw CreateException("The value of parameter '" + parameter.GetName() + "' is not a valid binary data.");

      case 13: // object
        if (value is byte[]) {
          break;
        }

        throw CreateException("The value of parameter '" + parameter.GetName() + "' is not a valid blob data.");

      case 3: // boolean
        if (!(value is bool)) {
          // A non-bool is read from its string form with false as the default argument to
          // StringUtil.Id.
          value = StringUtil.Id(parameter.GetValueAsString(), false);
        }
        break;

      case 5: // date
        if (value is DateValue) {
          value = ((DateValue)value).ToDateTime();
        }
        break;

      case 6: // datetime
        if (value is long) {
          // A long is taken as ticks and returned at once.
          return new DateTime((long)value);
        }
        break;

      case 7: // decimal
        if (value is decimal) {
          break;
        }

        // Values of another type are parsed from their string form, with decimal.Zero as fallback
        // argument; the double and float cases below follow the same pattern.
        string decimalText = parameter.GetValueAsString();
        if (StringUtil.IsNullOrEmpty(decimalText)) {
          value = null;
        } else {
          value = StringUtil.Kb(decimalText, decimal.Zero);
        }
        break;

      case 8: // double
        if (value is double) {
          break;
        }

        string doubleText = parameter.GetValueAsString();
        if (StringUtil.IsNullOrEmpty(doubleText)) {
          value = null;
        }
        else {
          value = StringUtil.Kq(doubleText, 0d);
        }
        break;

      case 15: // float
        if (value is float) {
          break;
        }

        string floatText = parameter.GetValueAsString();
        if (StringUtil.IsNullOrEmpty(floatText)) {
          value = null;
        }
        else {
          value = StringUtil.Ko(floatText, 0f);
        }
        break;

      case 2: // tinyint
      case 10: // smallint
        // Tiny and small integers keep a short as is and otherwise parse the text with
        // StringUtil.KR.
        if (value is short) {
          break;
        }

        string shortText = parameter.GetValueAsString();
        if (StringUtil.IsNullOrEmpty(shortText)) {
          value = null;
        }
        else {
          value = StringUtil.KR(shortText, 0);
        }
        break;

      case 11: // integer
        // A bool becomes 1 or 0 for integer parameters.
        if (value is bool) {
          value = ((bool)value) ? 1 : 0;
          break;
        }

        if (value is int) {
          break;
        }

        string intText = parameter.GetValueAsString();
        if (StringUtil.IsNullOrEmpty(intText)) {
          value = null;
        }
        else {
          value = StringUtil.Kh(intText, 0);
        }
        break;

      case 12: // bigint
        // Both int and long pass unchanged; other text goes through long.Parse, which throws on
        // text that is not a whole number.
        if (value is int || value is long) {
          break;
        }

        string longText = parameter.GetValueAsString();
        if (StringUtil.IsNullOrEmpty(longText)) {
          value = null;
        }
        else {
          value = long.Parse(longText);
        }
        break;

      case 16: // string
      case 23: // char
        // String and char parameters always take the parameter's string form, whatever
        // ConvertValue returned.
        value = parameter.GetValueAsString();
        break;

      // UUID and time values pass through as ConvertValue left them.
      case 9: // UUID
      case 17: // time
        break;

      default:
        throw CreateException("Does not support data type: " + parameter.GetDataType() + ".");
      }

      return value;
    }

    /// <summary>
    /// Answers a select from last: with no recorded table, an empty result with no columns;
    /// otherwise the query BuildMaxValueQuery gives for the first auto-increment column, run
    /// through ExecuteQuery. Null comes back when there is no such column or query, and after any
    /// error, which is logged at level 4.
    /// </summary>
    protected internal IResultSet GetLastIdentityResult(SqlTable table) {
      if (table == null) {
        return new InMemoryResultSet2(new ColumnInfo[0]);
      }

      try {
        ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
        string identityColumn = null;
        for (int index = 0; columns != null && index < columns.Length; index++) {
          if (columns[index].GetIsAutoIncrement()) {
            identityColumn = columns[index].GetColumnName();
            break;
          }
        }

        if (!StringUtil.IsNullOrEmpty(identityColumn)) {
          string sql = BuildMaxValueQuery(identityColumn, table.GetCatalog(), table.GetSchema(), table.GetName());

          Log("getIdentityValueSql: " + sql, verboseLogLevel);
          if (!StringUtil.IsNullOrEmpty(sql)) {
            IDataStatement statement = CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));

            return ExecuteQuery(statement, null, 0);
          }
        }
      }
      catch (Exception ex) {
        WriteLog(4, LogEntry2.SqlCache.WithChannel(GetUserName()).WithPayload("[Execute GetLastResultSet]"), "Getting \"{0}\" LastResultSet failed. Error:{1}", table.GetFullName(),
            StringUtil.sw(ex));
      }

      return null;
    }

    /// <summary>
    /// Runs a statement with the connection's default timeout, discarding any result.
    /// </summary>
    public void RunStatement(SQLQuery query, QueryParameterCollection parameters, int behavior) {
      ExecuteStatement(query, parameters, behavior, commandTimeout);
    }

    /// <summary>
    /// The result set and statement are closed in finally on success and failure alike, so only
    /// side effects remain.
    /// </summary>
    public void ExecuteStatement(SQLQuery query, QueryParameterCollection parameters, int behavior, int timeout) {
      IDataStatement statement = null;
      IResultSet resultSet = null;
      try{
        statement = CreateStatement(query);
        statement.SetTimeout(timeout);
        resultSet = ExecuteQuery(statement, parameters, behavior);
      }
      finally {
        if (resultSet != null) {
          resultSet.Close();
        }

        if (statement != null) {
          statement.Close();
        }
      }
    }

    /// <summary>
    /// Parses the connection string into the metadata index.
    /// </summary>
    protected internal virtual ColumnIndex CreateConnectionSettings(string connectionString) {
      return ProviderHelpers.ParseConnectionString(connectionString);
    }

    /// <summary>
    /// Rebuilds the caller's parameter list from the procedure's server-side parameters, in server
    /// order. Caller parameters count as positional when none has a name and are matched by name
    /// otherwise. Only IN (type 1) and INOUT (type 2) entries take a caller value; each entry gets
    /// its direction from MapParameterDirection and the server's data type.
    /// </summary>
    private QueryParameterCollection ResolveProcedureParameters(string sql, QueryParameterCollection parameters) {
      SqlTable procedure = TableNameParser.V(new SqlTokenizer(sql));
      SpParameterInfo[] infos = this.GetProcedureParameters(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
      bool positional = true;

      if (parameters != null) {
        foreach (QueryParameter parameter in parameters) {
          if (!StringUtil.IsNullOrEmpty(parameter.GetName())) {
            positional = false;
            break;
          }
        }
      }

      bool hasReturnValue = false;
      if (infos.Length > 0) {
        // A leading entry of type 5 is the return value, so positional lookups shift by one. With
        // server entries [return, @a IN, @b OUT] and caller values [10], @a gets 10 from position
        // 0, and the return and @b entries get null.
        hasReturnValue = (infos[0].GetParamType() == 5);
      }

      QueryParameterCollection result = new QueryParameterCollection();
      for (int index = 0; index < infos.Length; index++) {
        SpParameterInfo info = infos[index];
        object value = null;

        if (info.GetParamType() == 2 || info.GetParamType() == 1) {
          QueryParameter source;
          if (positional) {
            int position = index;
            if (hasReturnValue) {
              position = index - 1;
            }

            int count = (parameters == null) ? 0 : parameters.Size();

            source = (position >= 0 && position < count) ? parameters.Get(position) : null;
          }
          else {
            source = FindParameter(parameters, info.GetParameterName());
          }

          value = (source == null) ? null : source.GetOriginalValue();
        }

        QueryParameter resolved = new QueryParameter(info.GetParameterName(), value);
        resolved.SetDirection(MapParameterDirection(info.GetParamType()));
        resolved.SetDataType(info.GetDataType());
        result.Add(resolved);
      }

      // A caller parameter named RETURN_VALUE with direction 3 or 1 is appended only when the
      // server list has no return entry of its own.
      if (!hasReturnValue) {
        QueryParameter returnValue = (parameters == null) ? null : FindParameter(parameters, "RETURN_VALUE");
        if (returnValue != null) {
          if (returnValue.GetDirection() == 3 || returnValue.GetDirection() == 1) {
            result.Add(returnValue);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the first parameter whose name matches under StringUtil.Iq, also comparing names
    /// that start with '@' after they pass through StringUtil.Ye with '@'; null when none matches.
    /// </summary>
    private QueryParameter FindParameter(QueryParameterCollection parameters, string name) {
      for (int index = 0; index < parameters.Size(); index++) {
        QueryParameter parameter = parameters.Get(index);
        string parameterName = parameter.GetName();

        if (StringUtil.Iq(parameterName, name)) {
          return parameter;
        }
        else if (!StringUtil.IsNullOrEmpty(parameterName) && parameterName.StartsWith("@")) {
          parameterName = StringUtil.Ye(parameterName, '@');
          if (StringUtil.Iq(parameterName, name)) {
            return parameter;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Lazily creates one manager on the root instance; every child reaches that same manager.
    /// </summary>
    private IBatchOperationMgr GetBatchManager() {
      RealDbDataAccess parentAccess = GetParent();

      if (parentAccess != null) {
        return parentAccess.GetBatchManager();
      }

      if (this.batchManager == null) {
        this.batchManager = new BatchOperationManager(this, this.dataConnection.GetLogger());
      }

      return this.batchManager;
    }

    /// <summary>
    /// The exception's source is the provider name with DataAccess appended.
    /// </summary>
    protected internal ProviderException CreateException(string message) {
      return new ProviderException(ProviderName() + "DataAccess", message);
    }

    /// <summary>
    /// Logs product name and version from the first row of the DataSourceInformation collection;
    /// any error is only logged.
    /// </summary>
    protected internal void LogConnectionInfo() {
      if (this.dataConnection != null && this.dataConnection.GetLogger() != null) {
        try {
          DataTable info = this.dbConnection.GetSchema("DataSourceInformation");

          LogFormat(verboseLogLevel, "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", info.Rows[0]["DataSourceProductName"],
              info.Rows[0]["DataSourceProductVersion"]);
        }
        catch (Exception ex) {
          WriteLog(verboseLogLevel, LogEntry2.SqlCache.WithChannel(GetUserName()), "Failed to retrieve the driver's DataSourceInformation: " + StringUtil.sw(ex));
        }
      }

    }

    /// <summary>
    /// Each type entry becomes a ten-value row in the fixed order TypeInfoColumns expects.
    /// </summary>
    private IResultSet BuildDataTypesResultSet(ObjectList types) {
      ObjectList rows = new ObjectList();
      for (int index = 0; index < types.f(); index++) {
        DataTypeInfo2 type = (DataTypeInfo2)types.f(index);
        ObjectList row = new ObjectList();
        row.Add(type.G);
        row.Add(type.X);
        row.Add(type.N);
        row.Add(type.y);
        row.Add(type.i);
        row.Add(type.C);
        row.Add(type.Y);
        row.Add(type.p);
        row.Add(type.m);
        row.Add(type.T);
        rows.Add(row);
      }

      return TypeInfoResultBuilder.BuildTypeInfoResultSet(TypeInfoResultBuilder.TypeInfoColumns, rows);
    }

    /// <summary>
    /// Builds a ColumnInfo from a sys_tablecolumns row. The extra list holds SystemDataType,
    /// isSearchable, IsPseudoColumn and IsLocalDateTime pairs, then one name/value pair for each
    /// entry of extraColumns. A column is a key when the row says so or keyColumns contains its
    /// name.
    /// </summary>
    protected internal virtual ColumnInfo CreateColumnInfoFromSys(TableReader reader, string catalogName, string schemaName, string tableName, ItemList2<string> keyColumns, ItemList2<string> extraColumns) {
      string catalog = reader.GetString("CatalogName", catalogName);
      string schema = reader.GetString("SchemaName", schemaName);
      string table = reader.GetString("TableName", tableName);
      string column = reader.GetString("ColumnName");
      int dataType = reader.GetInt("DataType", -99);
      int length = reader.GetInt("Length", 2000);
      string searchable = GetIsSearchable(reader.GetInt("DataType", -99), "");
      ItemList2<string> extra = new ItemList2<string>();
      extra.Add("SystemDataType");
      extra.Add(reader.GetString("DataTypeName"));
      extra.Add("isSearchable");
      extra.Add(searchable);
      extra.Add("IsPseudoColumn");
      extra.Add(reader.GetString("IsPseudoColumn"));
      extra.Add("IsLocalDateTime");
      extra.Add(this.IsLocalDateTimeType(reader.GetString("DataTypeName")) + "");
      if (extraColumns != null && extraColumns.tG() > 0) {
        for (int index = 0; index < extraColumns.tG(); index++) {
          extra.Add(extraColumns.yG(index));
          extra.Add(reader.GetString(extraColumns.yG(index)));
        }
      }

      return new ColumnInfo(reader.GetInt("Ordinal"), catalog, schema, table, column, dataType, 0, length, reader.GetInt("NumericPrecision"), reader.GetInt("NumericScale"), reader.GetBool("IsGeneratedColumn"), true, reader.GetBool("IsHidden"), StringUtil.Id(reader.GetString("IsNullable"), true), reader.GetBool("IsReadOnly"), reader.GetBool("IsKey") || (keyColumns != null && keyColumns.Contains(column)), reader.GetBool("IsAutoIncrement"), reader.GetString("Description"), (string)null, extra);
    }

    protected internal ColumnInfo[] ReadEvdeFenColumns(string catalog, string schema, string table) {
      ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
      try {
        TextBuffer query = new TextBuffer();
        QueryParameterCollection parameters = new QueryParameterCollection();
        if (catalog != null) {
          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          }
          query.Append(" CatalogName = @catalog");
          parameters.Add(new QueryParameter("catalog", catalog));
        }

        if (schema != null) {
          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          } else {
            query.Append(" AND ");
          }
          query.Append(" SchemaName = @schema");
          parameters.Add(new QueryParameter("schema", schema));
        }

        if (table != null) {
          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          } else {
            query.Append(" AND ");
          }
          query.Append(" TableName = @table");
          parameters.Add(new QueryParameter("table", table));
        }

        query.Insert(0, "SELECT *, IsPseudoColumn FROM sys_tablecolumns");
        TableReader reader = null;
        try {
          reader = this.ExecuteSimpleQuery(query.ToString(), parameters);
          ItemList2<string> keyColumns = null;
          // Primary key names are fetched only when the connection number has the lockFlag bit and
          // a table is given; otherwise keys come solely from the IsKey column.
          if ((GetConnectionNumber() & lockFlag) > 0 && !StringUtil.IsNullOrEmpty(table)) {
            keyColumns = GetPrimaryKeyNames(catalog, schema, table);
          }

          // Every result column whose name, after StringUtil.av, is not in reservedColumnNames is
          // passed on as an extra property.
          ItemList2<string> extraColumns = new ItemList2<string>();
          ItemList2<string> columnNames = reader.GetColumnNames();
          bool reserved = false;
          for (int index = 0; index < columnNames.tG(); index++) {
            reserved = false;
            string name = StringUtil.av(columnNames.yG(index));
            for (int reservedIndex = 0; reservedIndex < reservedColumnNames.Length; reservedIndex++) {
              if (StringUtil.Iq(reservedColumnNames[reservedIndex], name)) {
                reserved = true;
                break;
              }
            }

            if (!reserved) {
              extraColumns.Add(name);
            }
          }

          while (reader.Advance()) {
            ColumnInfo column = CreateColumnInfoFromSys(reader, catalog, schema, table, keyColumns, extraColumns);
            if (column != null) {
              Log(StringUtil.YR("ColumnInfo Catalog:{0}, Schema:{1}, Name:{2}, TypeName:{3}, TypeCode:{4}, Size:{5}, Precision:{6}, Scale:{7}, IsKey:{8}", column.GetCatalogName(), column.GetSchemaName(), column.GetColumnName(), column.GetDataTypeName(), column.GetDataType() + "", column.GetColumnSize() + "", column.GetPrecision() + "", column.GetScale() + "", column.GetIsKey() + ""), columnLogLevel);
              columns.Add(column);
            }
          }
        }
        finally {
          if (reader != null) {
            reader.Close();
          }
        }
      }
      catch (Exception ex) {
        throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(ex));
      }

      Log("Success getEvdeFenColumnInfos. Count:" + columns.tG(), verboseLogLevel);
      return columns.T(typeof(ColumnInfo));
    }

    /// <summary>
    /// The schema and catalog columns are aliased to TABLE_SCHEMA and TABLE_CATALOG so
    /// CreateSchemaInfo's name hooks can read them.
    /// </summary>
    protected internal SchemaInfo[] ReadEvdeFenSchemas(string catalog) {
      try {
        TextBuffer query = new TextBuffer();
        QueryParameterCollection parameters = new QueryParameterCollection();
        if (catalog != null) {
          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          }
          query.Append(" CatalogName = @catalog");
          parameters.Add(new QueryParameter("catalog", catalog));
        }

        query.Insert(0, "SELECT SchemaName as TABLE_SCHEMA, CatalogName as TABLE_CATALOG FROM sys_schemas ");
        return ReadSchemas(this.ExecuteSimpleQuery(query.ToString(), parameters), catalog);
      }
      catch (Exception ex) {
        throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(ex));
      }
    }

    /// <summary>
    /// Same filter building as ReadEvdeFenColumns, over sys_primarykeys.
    /// </summary>
    protected internal PrimaryKeyInfo[] ReadEvdeFenPrimaryKeys(string catalog, string schema, string table) {
      ItemList2<PrimaryKeyInfo> keys = new ItemList2<PrimaryKeyInfo>();
      try {
        TextBuffer query = new TextBuffer();
        QueryParameterCollection parameters = new QueryParameterCollection();
        if (catalog != null) {
          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          }
          query.Append(" CatalogName = @catalog");
          parameters.Add(new QueryParameter("catalog", catalog));
        }

        if (schema != null) {
          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          } else {
            query.Append(" AND ");
          }
          query.Append(" SchemaName = @schema");
          parameters.Add(new QueryParameter("schema", schema));
        }

        if (table != null) {
          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          } else {
            query.Append(" AND ");
          }
          query.Append(" TableName = @table");
          parameters.Add(new QueryParameter("table", table));
        }

        query.Insert(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, KeySeq, KeyName FROM sys_primarykeys");
        TableReader reader = null;
        try {
          reader = this.ExecuteSimpleQuery(query.ToString(), parameters);
          while (reader.Advance()) {
            PrimaryKeyInfo key = new PrimaryKeyInfo(reader.GetShort("KeySeq"), reader.GetString("KeyName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), null);
            keys.Add(key);
          }
        }
        finally {
          if (reader != null) {
            reader.Close();
          }
        }
      }
      catch (Exception ex) {
        throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(ex));
      }

      Log("Success getEvdeFenPrimaryKeyInfos. Count:" + keys.tG(), verboseLogLevel);
      return keys.T(typeof(PrimaryKeyInfo));
    }

    /// <summary>
    /// Direction 1 lists the keys a table declares, filtering on its own names with type
    /// FOREIGNKEY_TYPE_IMPORT; any other direction lists keys that reference the table, filtering
    /// on the Referenced* columns with FOREIGNKEY_TYPE_EXPORT. Referenced columns fill the
    /// primary-key slots and the table's own the foreign-key slots; deferrability is fixed at 7.
    /// </summary>
    protected internal ForeignKeyInfo[] ReadEvdeFenForeignKeys(string catalog, string schema, string table, int direction) {
      ItemList2<ForeignKeyInfo> keys = new ItemList2<ForeignKeyInfo>();
      try {
        TextBuffer query = new TextBuffer();
        QueryParameterCollection parameters = new QueryParameterCollection();
        if (direction == 1) {
          if (catalog != null) {
            if (query.GetLength() == 0) {
              query.Append(" WHERE ");
            }
            query.Append(" CatalogName = @catalog");
            parameters.Add(new QueryParameter("catalog", catalog));
          }

          if (schema != null) {
            if (query.GetLength() == 0) {
              query.Append(" WHERE ");
            } else {
              query.Append(" AND ");
            }
            query.Append(" SchemaName = @schema");
            parameters.Add(new QueryParameter("schema", schema));
          }

          if (table != null) {
            if (query.GetLength() == 0) {
              query.Append(" WHERE ");
            } else {
              query.Append(" AND ");
            }
            query.Append(" TableName = @table");
            parameters.Add(new QueryParameter("table", table));
          }

          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          } else {
            query.Append(" AND ");
          }
          query.Append(" ForeignKeyType = '").Append("FOREIGNKEY_TYPE_IMPORT").Append("'");
        } else {
          if (catalog != null) {
            if (query.GetLength() == 0) {
              query.Append(" WHERE ");
            }
            query.Append(" ReferencedCatalogName = @catalog");
            parameters.Add(new QueryParameter("catalog", catalog));
          }

          if (schema != null) {
            if (query.GetLength() == 0) {
              query.Append(" WHERE ");
            } else {
              query.Append(" AND ");
            }
            query.Append(" ReferencedSchemaName = @schema");
            parameters.Add(new QueryParameter("schema", schema));
          }

          if (table != null) {
            if (query.GetLength() == 0) {
              query.Append(" WHERE ");
            } else {
              query.Append(" AND ");
            }
            query.Append(" ReferencedTableName = @table");
            parameters.Add(new QueryParameter("table", table));
          }

          if (query.GetLength() == 0) {
            query.Append(" WHERE ");
          } else {
            query.Append(" AND ");
          }
          query.Append(" ForeignKeyType = '").Append("FOREIGNKEY_TYPE_EXPORT").Append("'");
        }

        query.Insert(0, "SELECT CatalogName, SchemaName, TableName, ColumnName, PrimaryKeyName, ForeignKeyName, ReferencedCatalogName, ReferencedSchemaName, ReferencedTableName, ReferencedColumnName, KeySeq, ForeignKeyType FROM sys_foreignkeys");
        TableReader reader = null;
        try {
          reader = this.ExecuteSimpleQuery(query.ToString(), parameters);
          while (reader.Advance()) {
            ForeignKeyInfo key = new ForeignKeyInfo(reader.GetShort("KeySeq"), reader.GetString("ReferencedCatalogName"), reader.GetString("ReferencedSchemaName"), reader.GetString("ReferencedTableName"), reader.GetString("ReferencedColumnName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), reader.GetString("PrimaryKeyName"), reader.GetString("ForeignKeyName"), 7, null);
            keys.Add(key);
          }
        }
        finally {
          if (reader != null) {
            reader.Close();
          }
        }
      }
      catch (Exception ex) {
        throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(ex));
      }

      Log("Success getEvdeFenForeignKeyInfos. Count:" + keys.tG(), verboseLogLevel);
      return keys.T(typeof(ForeignKeyInfo));
    }

    protected internal PrimaryKeyInfo[] ReadSqlitePrimaryKeys(string table) {
      ItemList2<PrimaryKeyInfo> keys = new ItemList2<PrimaryKeyInfo>();
      try {
        TextBuffer query = new TextBuffer();
        query.Append("pragma table_info('");
        query.Append(EscapeSqlString(table));
        query.Append("')");
        TableReader reader = null;
        try {
          reader = this.ExecuteSimpleQuery(query.ToString(), new QueryParameterCollection());
          while (reader.Advance()) {
            short keySeq = reader.GetShort("pk");
            if (keySeq > 0) {
              PrimaryKeyInfo key = new PrimaryKeyInfo(keySeq, null, GetCatalogName2(reader), this.GetSchemaName2(reader), table, reader.GetString("name"), null);
              keys.Add(key);
            }
          }
        }
        finally {
          if (reader != null) {
            reader.Close();
          }
        }
      }
      catch (Exception ex) {
        throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(ex));
      }

      Log("Success getSqlitePrimaryKeyInfos. Count:" + keys.tG(), verboseLogLevel);
      return keys.T(typeof(PrimaryKeyInfo));
    }

    protected internal ForeignKeyInfo[] ReadSqliteForeignKeys(string table, int direction) {
      ItemList2<ForeignKeyInfo> keys = null;
      if (direction == 1) {
        keys = ReadSqliteCrossReference(null, table);
      } else {
        keys = new ItemList2<ForeignKeyInfo>();
        TableInfo[] tables = GetTables(null, null, null, new string[] { "TABLE", "VIEW" });
        if (tables != null) {
          for (int index = 0; index < tables.Length; index++) {
            TableInfo info = tables[index];
            keys.Y(ReadSqliteCrossReference(table, info.GetTableName()));
          }
        }
      }

      Log("Success getSqliteForeignKeyInfos. Count:" + keys.tG(), verboseLogLevel);
      return keys.T(typeof(ForeignKeyInfo));
    }

    private ItemList2<ForeignKeyInfo> ReadSqliteCrossReference(string referencedTable, string table) {
      ItemList2<ForeignKeyInfo> keys = new ItemList2<ForeignKeyInfo>();
      try {
        TextBuffer query = new TextBuffer();
        query.Append("pragma foreign_key_list('");
        query.Append(EscapeSqlString(table));
        query.Append("')");
        TableReader reader = null;
        try {
          reader = this.ExecuteSimpleQuery(query.ToString(), new QueryParameterCollection());
          while (reader.Advance()) {
            string target = reader.GetString("table");
            if (referencedTable == null || StringUtil.Iq(target, referencedTable)) {
              ForeignKeyInfo key = new ForeignKeyInfo((short)(reader.GetShort("seq") + 1), GetCatalogName2(reader), this.GetSchemaName2(reader), reader.GetString("table"), reader.GetString("to"), GetCatalogName2(reader), this.GetSchemaName2(reader), table, reader.GetString("from"), null, null, 5, null);
              keys.Add(key);
            }
          }
        }
        finally {
          if (reader != null) {
            reader.Close();
          }
        }
      }
      catch (Exception ex) {
        if (!StringUtil.CQ(StringUtil.sw(ex), "query does not return results", true)) {
          throw new ProviderException("RealDbDataAccess", ExceptionMessages.J(ex));
        }
      }

      Log("Success getCrossReference. Count:" + keys.tG(), verboseLogLevel);
      return keys;
    }

    /// <summary>
    /// Returns {type name, first argument, second argument}, with empty strings for missing
    /// arguments. Numeric types take precision and, when i also names scale, scale; date types take
    /// two values when i names precision or scale; other types take a length or max.
    /// </summary>
    public static string[] GetTypeArguments(DataTypeInfo2 type, int length, int precision, int scale) {
      string[] arguments = null;
      bool isNumeric = IsNumericTypeCode(type.X);
      bool isDate = IsDateTypeCode(type.X);
      if (isNumeric) {
        bool hasPrecision = false;
        bool hasScale = false;
        if (!StringUtil.IsNullOrEmpty(type.i) && type.i.Contains("precision")) {
          hasPrecision = true;
          if (type.i.Contains("scale")) {
            hasScale = true;
          }
        }

        int maxPrecision = type.N;
        int maxScale = StringUtil.Kh(type.m, -1);
        // p set means fixed maximums. Otherwise precision below 1 becomes the maximum, precision
        // above it becomes the maximum with scale a third of it, and scale is kept within 0, the
        // maximum scale and the precision. For DECIMAL, if Kh reads m as 38, precision 50 with
        // scale 4 becomes 38 and 12, giving {DECIMAL, 38, 12}.
        if (type.p) {
          precision = maxPrecision;
          scale = maxScale;
        } else {
          if (precision < 1) {
            precision = maxPrecision;
          } else if (precision > maxPrecision) {
            precision = maxPrecision;
            scale = precision / 3;
          }

          if (scale < 0) {
            scale = 0;
          }

          if (scale > maxScale) {
            scale = maxScale;
          }

          if (scale > precision) {
            scale = precision;
          }
        }

        if (hasPrecision && hasScale) {
          arguments = new string[] { "" + precision, "" + scale };
        } else if (hasPrecision) {
          arguments = new string[] { "" + precision };
        }
      } else if (isDate) {
        bool hasPrecision = false;
        bool hasScale = false;
        if (!StringUtil.IsNullOrEmpty(type.i)) {
          if (type.i.Contains("precision")) {
            hasPrecision = true;
          } else if (type.i.Contains("scale")) {
            hasScale = true;
          }
        }

        int maxSize = type.N;
        if (type.p) {
          precision = maxSize;
          scale = maxSize;
        } else {
          if (precision < 0 || precision > maxSize) {
            precision = maxSize;
          }

          if (scale < 0 || scale > maxSize) {
            scale = maxSize;
          }
        }

        if (hasScale || hasPrecision) {
          arguments = new string[] { "" + precision, "" + scale };
        }
      } else {
        bool hasLength = false;
        bool hasMaxLength = false;
        if (!StringUtil.IsNullOrEmpty(type.i)) {
          // max length is tested before length because the first text contains the second.
          if (type.i.Contains("max length")) {
            hasMaxLength = true;
          } else if (type.i.Contains("length")) {
            hasLength = true;
          }
        }

        // Y set means the maximum (or max) is always used; otherwise a length outside 1..N falls
        // back to N. For BINARY with length 16 the result is {BINARY, 16, ""}; with length 0 the
        // argument is int.MaxValue as text.
        if (type.Y) {
          if (hasMaxLength) {
            arguments = new string[] { "max" };
          } else if (hasLength) {
            arguments = new string[] { "" + type.N };
          }
        } else if (hasLength) {
          if (length < 1 || length > type.N) {
            arguments = new string[] { "" + type.N };
          } else {
            arguments = new string[] { "" + length };
          }
        }
      }

      if (arguments == null || arguments.Length == 0) {
        return new string[] { type.G, "", "" };
      }

      if (arguments.Length == 1) {
        return new string[] { type.G, arguments[0], "" };
      }

      return new string[] { type.G, arguments[0], arguments[1] };
    }

    /// <summary>
    /// Maps a DDL type name to an internal code under StringUtil.Iq; unsigned names get 1000 plus
    /// the signed code, so UNSIGNED INTEGER gives 1011 from 11, and any other name gives 16.
    /// </summary>
    protected internal static int MapTypeNameToCodeStatic(string typeName) {
      if (StringUtil.Iq(typeName, "BINARY")) {
        return 1;
      }
      if (StringUtil.Iq(typeName, "VARBINARY")) {
        return 1;
      }
      if (StringUtil.Iq(typeName, "BIT")) {
        return 3;
      }
      if (StringUtil.Iq(typeName, "DATE")) {
        return 5;
      }
      if (StringUtil.Iq(typeName, "TIMESTAMP")) {
        return 6;
      }
      if (StringUtil.Iq(typeName, "TIME")) {
        return 17;
      }
      if (StringUtil.Iq(typeName, "DECIMAL")) {
        return 7;
      }
      if (StringUtil.Iq(typeName, "DOUBLE")) {
        return 8;
      }
      if (StringUtil.Iq(typeName, "TINYINT")) {
        return 2;
      }
      if (StringUtil.Iq(typeName, "SMALLINT")) {
        return 10;
      }
      if (StringUtil.Iq(typeName, "INTEGER")) {
        return 11;
      }
      if (StringUtil.Iq(typeName, "BIGINT")) {
        return 12;
      }
      if (StringUtil.Iq(typeName, "FLOAT")) {
        return 15;
      }
      if (StringUtil.Iq(typeName, "UUID")) {
        return 9;
      }
      if (StringUtil.Iq(typeName, "VARCHAR")) {
        return 16;
      }
      if (StringUtil.Iq(typeName, "UNSIGNED TINYINT")) {
        return 1002;
      }
      if (StringUtil.Iq(typeName, "UNSIGNED SMALLINT")) {
        return 1010;
      }
      if (StringUtil.Iq(typeName, "UNSIGNED INTEGER")) {
        return 1011;
      }
      if (StringUtil.Iq(typeName, "UNSIGNED BIGINT")) {
        return 1012;
      }
      if (StringUtil.Iq(typeName, "CHAR")) {
        return 23;
      }

      return 16;
    }


    /// <summary>
    /// True only for the four unsigned codes from MapTypeNameToCodeStatic.
    /// </summary>
    public static bool IsUnsignedType(int typeCode) {
      return typeCode == 1002 || typeCode == 1010 || typeCode == 1011 || typeCode == 1012;
    }

    /// <summary>
    /// Marks which target columns are written: each target found by name in the source (with
    /// settings.x passed to the lookup) maps to its own index, others to -1. On a delete run (flag
    /// 4) the column named settings.I is excluded. Target [id, name, flag] against source [id,
    /// name] gives [0, 1, -1]; an all -1 result throws.
    /// </summary>
    public virtual int[] CreateUpdateMapping(ColumnInfo[] sourceColumns, ColumnInfo[] targetColumns, ConnectionSettings settings) {
      int[] mapping = new int[targetColumns.Length];
      bool isDelete = settings.b(4);
      for (int index = 0; index < targetColumns.Length; index++) {
        ColumnInfo column = targetColumns[index];
        if (TableHelper.FindColumnIndex(sourceColumns, column.GetColumnName(), settings.x) != -1) {
          bool include = true;
          if (isDelete && settings.I != null && StringUtil.Iq(settings.I, column.GetColumnName())) {
            include = false;
          }

          if (include) {
            mapping[index] = index;
          } else {
            mapping[index] = -1;
          }
        } else {
          mapping[index] = -1;
        }
      }

      for (int index = 0; index < mapping.Length; index++) {
        if (mapping[index] != -1) {
          return mapping;
        }
      }

      throw new ProviderException("createUpdateMapping", "All columns can not be found in source.");
    }






    /// <summary>
    /// Returns a TimeSpan from x() when ix() is 2; otherwise the value of iN(), read after dZ()
    /// when toGmt is set.
    /// </summary>
    protected internal object ConvertTimeSpan(DateTimeValue value, bool toGmt) {
      if (value.ix() == 2) {
        return new TimeSpan(value.x());
      }

      if (toGmt) {
        return value.dZ().iN();
      }

      return value.iN();
    }

    /// <summary>
    /// Uses the five-argument TimeSpan constructor with 0 days and the remaining parts from iH, iP,
    /// im and iE.
    /// </summary>
    protected internal static TimeSpan ToTimeSpan(DateTimeValue value) {
      return new TimeSpan(0, value.iH(), value.iP(), value.im(), value.iE());
    }

    /// <summary>
    /// asUtc relabels a DateTime as Utc with the same ticks, without converting the clock time.
    /// </summary>
    protected internal object ReadValue(IDataReader reader, int ordinal, bool asUtc) {
      if (asUtc) {
        object value = reader.GetValue(ordinal);
        if (value is DateTime) {
          return new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc);
        }

        return value;
      }

      return reader.GetValue(ordinal);
    }

    /// <summary>
    /// Finds the table of the column at index: the column's own table name, or null, is resolved
    /// through the statement.
    /// </summary>
    protected internal static SqlTable GetResolvedColumnTable(SqlStatement statement, int index) {
      if (statement != null && index < statement.GetColumns().Size()) {
        SqlColumn column = statement.GetColumns().Get(index);
        return statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetName());
      }

      return null;
    }

    /// <summary>
    /// Returns the first unmet capability as an exception, or null, without throwing. Under
    /// settings flag 2 the mode chooses the check: 2 needs DML bit 8, 3 needs insert, 4 needs DDL 7
    /// and insert, anything else DDL 5 (create and drop) and merge. Delete runs need delete, and a
    /// non-zero H adds the backup checks.
    /// </summary>
    protected internal Exception ValidateTransferMode(int mode, ConnectionSettings settings) {
      if (settings.b(2)) {
        switch (mode) {
        case 2:
          if (!SupportsDml(8)) {
            return new Exception("The 'UPSERT' transfer mode cannot proceed as it requires upsert capabilities.");
          }
          break;
        case 3:
          if (!SupportsDml(1)) {
            return new Exception("The 'INSERT' transfer mode cannot proceed as it requires insert capabilities.");
          }
          break;
        case 4:
          if (!this.SupportsDdl(7) || !SupportsDml(1)) {
            return new Exception("The 'TEMP TABLE INSERT' transfer mode cannot proceed as it requires create, drop, rename and insert capabilities.");
          }
          break;
        default:
          if (!this.SupportsDdl(5) || !SupportsDml(16)) {
            return new Exception("The 'TEMP TABLE MERGE' transfer mode cannot proceed as it requires create, drop and merge capabilities.");
          }
          break;
        }
      }

      if (settings.b(4) && !SupportsDml(4)) {
        return new Exception("The 'GET DELETE' transfer mode cannot proceed as it requires delete capabilities.");
      }

      if (settings.H != 0) {
        // DDL 6 covers ALTER and DROP in SupportsDdl.
        if (settings.b(1) && settings.C(1) && !this.SupportsDdl(6)) {
          return new Exception("The 'RENAME BACKUP MANAGER' cannot proceed as it requires drop table and rename table capabilities.");
        }

        if (settings.b(2) && settings.a(1)) {
          if (!this.SupportsDdl(5) || !SupportsDml(1)) {
            return new Exception("The 'ROWS BACKUP MANAGER' cannot proceed as it requires create table, drop table and insert-select capabilities.");
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Doubles each single quote for use inside a quoted SQL literal: O'Brien becomes O''Brien.
    /// </summary>
    protected internal string EscapeSqlString(string value) {
      int length = value.Length;
      TextBuffer result = new TextBuffer(length);
      for (int index = 0; index < length; index++) {
        char character = value[index];
        if (character == '\'') {
          result.Append('\'');
        }
        result.Append(character);
      }

      return result.ToString();
    }

    /// <summary>
    /// Maps a parameter type code to AddParameter's direction code: 1 (IN) gives 0, 2 (INOUT) 2, 4
    /// (OUT) 1, 5 (return value) 3, anything else 0.
    /// </summary>
    private static int MapParameterDirection(int paramType) {
      if (paramType == 1) {
        return 0;
      }
      if (paramType == 2) {
        return 2;
      }
      if (paramType == 4) {
        return 1;
      }
      if (paramType == 5) {
        return 3;
      }

      return 0;
    }

    /// <summary>
    /// Numeric codes include the four unsigned ones and exclude boolean (3).
    /// </summary>
    protected internal static bool IsNumericTypeCode(int typeCode) {
      return typeCode == 11 || typeCode == 12 || typeCode == 10 || typeCode == 15 || typeCode == 8 || typeCode == 7 || typeCode == 2 || typeCode == 1002 || typeCode == 1010 || typeCode == 1011 || typeCode == 1012;
    }

    /// <summary>
    /// Finds server parameter info for a procedure call. With no parameters it returns null; with
    /// validation off, or when no procedure name can be found, an array of nulls of the parameter
    /// count. The name comes from the raw text for command type 4, else from an EXEC statement,
    /// else from a callable statement.
    /// </summary>
    private SpParameterInfo[] GetProcedureParameterInfos(SQLQuery query, QueryParameterCollection parameters) {
      if (parameters == null || parameters.Size() == 0) {
        return null;
      }

      if (!StringUtil.Id(GetConnectionProperty("validatestoredprocedureparameters"), true)) {
        return new SpParameterInfo[parameters.Size()];
      }

      string catalog = null;
      string schema = null;
      string procedure = null;
      SqlParser parser = query.GetQuery();
      if (query.GetCommandType() == 4) {
        SqlTable table = TableNameParser.V(new SqlTokenizer(parser.GetOriginal()));
        catalog = table.GetCatalog();
        schema = table.GetSchema();
        procedure = table.GetName();
      } else if (query.GetQuery().GetExec() != null) {
        SqlTable table = parser.GetExec().GetTable();
        catalog = table.GetCatalog();
        schema = table.GetSchema();
        procedure = table.GetName();
      } else if (parser.GetCallable() != null) {
        SqlTable table = parser.GetCallable().GetTable();
        catalog = table.GetCatalog();
        schema = table.GetSchema();
        procedure = table.GetName();
      }

      if (procedure != null) {
        return GetProcedureParameters(catalog, schema, procedure);
      }

      return new SpParameterInfo[parameters.Size()];
    }

    /// <summary>
    /// Turns a ProviderConnection into the settings this layer reads. All its properties feed
    /// BuildConnectionString; then a few are copied under the names OpenConnection reads, such as
    /// convertdatetimetogmt as storegmtdatetime and cachecommandtimeout as commandtimeout. The
    /// adapter also receives the current dataConnection.
    /// </summary>
    private IDataConnection CreateCacheConnection(ProviderConnection connection) {
      KeyValueMap<string, string> properties = new KeyValueMap<string, string>();
      using (ItemEnumerator<string> names = connection.ListConnectionPropertyNames().i()) {
        while (names.MoveNext()) {
          string name = names.Current;
          string value = connection.GetConnectionProperty(name);
          properties.x(StringUtil.aw(name), value);
        }
      }

      string connectionString = BuildConnectionString(properties);
      ColumnIndex settings = new ColumnIndex();
      SetProperty(settings, "storegmtdatetime", connection.GetConnectionProperty("convertdatetimetogmt"));
      SetProperty(settings, "datetimestringformat", connection.GetConnectionProperty("DateTimeStringFormat"));
      SetProperty(settings, "booleanasbit", connection.GetConnectionProperty("BooleanAsBit"));
      SetProperty(settings, "querypassthrough", connection.GetConnectionProperty("QueryPassthrough"));
      SetProperty(settings, "ignoretypeerrors", connection.GetConnectionProperty("ignoretypeerrors"));
      SetProperty(settings, "connectionstring", connectionString);
      SetProperty(settings, "commandtimeout", connection.GetConnectionProperty("cachecommandtimeout"));
      return new DataConnectionAdapter(settings, dataConnection);
    }

    /// <summary>
    /// Keys are lower-cased; a null value removes the key so no stale setting survives.
    /// </summary>
    private static void SetProperty(ColumnIndex settings, string name, string value) {
      string key = name.ToLower();
      if (value == null) {
        if (settings.ContainsKey(key)) {
          settings.Remove(key);
        }
      } else {
        settings.Y(key, value);
      }
    }

    /// <summary>
    /// Shortens a long name to exactly maxLength: the start of the name plus _ and four hex digits
    /// of the unsigned hash modulo 65535. A 40-character name with limit 30 keeps 25 characters and
    /// adds a 5-character suffix.
    /// </summary>
    protected internal static string TruncateName(string name, int maxLength) {
      string result = name;
      if (maxLength > 0 && result.Length > maxLength) {
        string suffix = "_" + ((uint)result.GetHashCode() % 65535u).ToString("X4");
        result = StringSlicer.T(result, 0, maxLength - suffix.Length);
        result += suffix;
      }

      return result;
    }

    /// <summary>
    /// Static form of ShortenTableName with the limit passed in; the alias is kept whenever the
    /// table has one.
    /// </summary>
    public static SqlTable ShortenTableNameStatic(SqlTable table, int maxLength) {
      string name = table.GetName();
      if (name.Length > maxLength) {
        name = TruncateName(name, maxLength);
        if (table.HasAlias()) {
          return new SqlTable(table.GetCatalog(), table.GetSchema(), name, table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
        }

        return new SqlTable(table.GetCatalog(), table.GetSchema(), name, null, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
      }

      return table;
    }

    /// <summary>
    /// Attaches handler to the named event by reflection, creating the delegate through non-public
    /// members of Delegate and MulticastDelegate found by name. When the event or either member
    /// cannot be found, null comes back and nothing is attached.
    /// </summary>
    private EventHook AddEventHook(object target, string eventName, object handlerTarget, MethodInfo handler) {
      EventHook hook = new EventHook();
      hook.Event = target.GetType().GetEvent(eventName);
      if (hook.Event == null) {
        return null;
      }

      Type handlerType = hook.Event.EventHandlerType;
      if (handler == null) {
        return null;
      }

      MethodInfo createDelegate = typeof(Delegate).GetMethod("CreateDelegateNoSecurityCheck", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, CallingConventions.Any, new Type[] { typeof(Type), typeof(object), typeof(RuntimeMethodHandle) }, null);
      if (createDelegate == null) {
        return null;
      }

      hook.HandlerDelegate = (MulticastDelegate)createDelegate.Invoke(null, new object[] { handlerType, handlerTarget, handler.MethodHandle });
      MethodInfo storeMethod = typeof(MulticastDelegate).GetMethod("StoreDynamicMethod", BindingFlags.Instance | BindingFlags.NonPublic);
      if (storeMethod == null) {
        return null;
      }

      storeMethod.Invoke(hook.HandlerDelegate, new object[] { handler });
      hook.Event.AddEventHandler(target, hook.HandlerDelegate);
      return hook;
    }

    /// <summary>
    /// A null hook, from a failed attach, is ignored.
    /// </summary>
    private void RemoveEventHook(object target, EventHook hook) {
      if (hook == null) {
        return;
      }

      hook.Event.RemoveEventHandler(target, hook.HandlerDelegate);
    }

    /// <summary>
    /// Lower-case column names that CreateColumnInfoFromSys reads itself; other sys_tablecolumns
    /// columns become extra properties.
    /// </summary>
    public static string[] reservedColumnNames = new string[] { "catalogname", "schemaname", "tablename", "columnname", "datatype", "length", "datatype" , "IsPseudoColumn".ToLower(), "ordinal", "numericprecision", "numericscale"
      , "isgeneratedcolumn", "ishidden", "isnullable", "isreadonly", "iskey", "isautoincrement", "description"};

    protected internal static readonly string upperCaseMethodName = "ToUpper";
    protected internal static readonly string lowerCaseMethodName = "ToLower";

    /// <summary>
    /// Values used across this layer: replaceInvalidDates is the option passed to ConvertValue,
    /// errorLogLevel and columnLogLevel are log levels, and lockFlag is tested against the
    /// connection number in ReadEvdeFenColumns.
    /// </summary>
    public static readonly int replaceInvalidDates = 1;
    public static readonly int flagTwo = 2;
    public static readonly int flagFour = 4;
    public static readonly int errorLogLevel = 1;
    public static readonly int columnLogLevel = 2;
    public static readonly int flagZero = 0;
    public static readonly int lockFlag = 1;
    public static readonly int mergeFlag = 2;
    public static readonly int tempTableFlag = 4;
    public static readonly int flagOne = 1;
    public static readonly int deleteFlag = 2;
    public static int paramInput = 1;
    public static int paramOutput = 2;
    public static int paramInOut = 3;

    internal sealed partial class BatchOperationManager : IBatchOperationMgr
    {
      private RealDbDataAccess owner;
      private ILogger logger;
      /// <summary>
      /// results holds per-row outcomes of the last ExecuteBatch and count the AddBatch calls since
      /// the last clear; table, queryText and adapter are set by the first AddBatch and cleared by
      /// ClearBatch.
      /// </summary>
      private int[] results = null;
      private int count = 0;
      private DataTable table = null;
      private string queryText = null;
      private DbDataAdapter adapter = null;

      public BatchOperationManager(RealDbDataAccess access, ILogger batchLogger)
      {
        owner = access;
        logger = batchLogger;
      }

      /// <summary>
      /// Passes no parameters, which PrepareBatch rejects when this is the first entry of a batch.
      /// </summary>
      public void AddBatch(IDataStatement statement, SqlParser parser)
      {
        AddBatch(statement, parser, null);
      }

      /// <summary>
      /// Adds one row of parameter values. The first call builds the SQL with owner.BuildSqlText
      /// and prepares the adapter; later calls must have the same original text under
      /// StringUtil.Iq, and each parameter name must be a column created on the first call. Values
      /// go through owner.GetParameterValue with each parameter's own code.
      /// </summary>
      public void AddBatch(IDataStatement statement, SqlParser parser, QueryParameterCollection parameters)
      {
        if (logger != null)
        {
          logger.Log(RealDbDataAccess.verboseLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "Add batch. SQL: {0}", parser.GetOriginal());
        }

        if (table == null)
        {
          queryText = parser.GetOriginal();
          string sql = owner.BuildSqlText(parser.GetStatement());

          PrepareBatch(sql, parameters);
        }
        else if (!StringUtil.Iq(queryText, parser.GetOriginal()))
        {
          if (logger != null)
          {
            logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "The query string is different in the batch. Current:{0}, Previous:{1}", parser.GetOriginal(), queryText);
          }
          throw new Exception(StringUtil.YR("The query string is different in the batch. Current:{0}, Previous:{1}", parser.GetOriginal(), queryText));
        }

        // Columns not given in this call keep the DataRow default, DBNull.
        DataRow row = table.NewRow();
        foreach (QueryParameter parameter in parameters)
        {
          if (!table.Columns.Contains(parameter.GetName()))
          {
            if (logger != null)
            {
              logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "The parameter name \"{0}\" is different with previous parameters", parameter.GetName());
            }
            throw new Exception(StringUtil.YR("The parameter name \"{0}\" is different with previous parameters", parameter.GetName()));
          }

          row[parameter.GetName()] = owner.GetParameterValue(parameter, parameter.GetDataType());
        }
        table.Rows.Add(row);

        this.count++;
      }

      /// <summary>
      /// Disposes adapter and table, ignoring errors, and resets all batch state; owner's error
      /// messages are emptied only when an adapter exists.
      /// </summary>
      public void ClearBatch()
      {
        if (logger != null)
        {
          logger.Log(RealDbDataAccess.verboseLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "Clearing the batch.");
        }

        try
        {
          if (adapter != null)
          {
            if (owner.errorMessages != null && owner.errorMessages.GetLength() > 0)
            {
              owner.errorMessages.Truncate(0);
            }

            adapter.Dispose();
          }
        }
        catch (Exception)
        {
        }

        try
        {
          if (table != null)
          {
            table.Dispose();
          }
        }
        catch (Exception)
        {
        }

        table = null;
        adapter = null;
        queryText = null;
        this.results = null;
        this.count = 0;
      }

      /// <summary>
      /// Runs the batch with adapter.Update, which sends each added row through InsertCommand. Row
      /// outcomes are 1 or 0 by HasErrors only when Update reports affected rows, else all 0.
      /// Recorded row errors are thrown first, then any exception from Update; results are stored
      /// before either throw.
      /// </summary>
      public int[] ExecuteBatch()
      {
        if (logger != null)
        {
          logger.Log(RealDbDataAccess.verboseLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "Starting to executing batch.");
        }

        int affected = 0;
        int[] rowResults = null;
        Exception error = null;

        if (table == null)
        {
          rowResults = new int[] { };
        }
        else
        {
          rowResults = new int[table.Rows.Count];

          try
          {
            // ContinueUpdateOnError was set in PrepareBatch, so failing rows are marked with
            // errors instead of stopping the update.
            affected = adapter.Update(table);
          }
          catch (Exception ex)
          {
            error = ex;
          }

          if (affected > 0)
          {
            for (int index = 0; index < table.Rows.Count; index++)
            {
              if (table.Rows[index].HasErrors)
              {
                rowResults[index] = 0;
              }
              else
              {
                rowResults[index] = 1;
              }
            }
          }
        }

        this.results = rowResults;

        if (owner.errorMessages != null && owner.errorMessages.GetLength() > 0)
        {
          if (logger != null)
          {
            logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "Executing batch is failed. Error: {0}", owner.errorMessages.ToString());
          }

          throw new Exception(owner.errorMessages.ToString());
        }

        if (error != null)
        {
          if (logger != null)
          {
            logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "Executing batch is failed. Error: {0}", StringUtil.sw(error));
          }

          throw error;
        }

        if (logger != null)
        {
          logger.Log(RealDbDataAccess.verboseLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "Executing batch is finished. Effected Rows: {0}", affected);
        }
        return this.results;
      }

      /// <summary>
      /// 0 when nothing ran or index is out of range.
      /// </summary>
      public int GetBatchAffectedRows(int index)
      {
        if (this.results == null)
        {
          return 0;
        }

        if (index >= 0 && index < this.results.Length)
        {
          return this.results[index];
        }

        return 0;
      }

      /// <summary>
      /// The row's own error comes first, then the collected messages; with a table present, index
      /// must be a valid row number.
      /// </summary>
      public Exception GetBatchError(int index)
      {
        if (table != null && table.Rows[index].HasErrors)
        {
          return new Exception(table.Rows[index].RowError);
        }

        if (owner.errorMessages != null && owner.errorMessages.GetLength() > 0)
        {
          return new Exception(owner.errorMessages.ToString());
        }

        return null;
      }

      public int GetBatchCount()
      {
        return this.count;
      }

      public void SetContextVariable(string name, string value)
      {

      }

      private void PrepareBatch(string sql, QueryParameterCollection parameters)
      {
        table = new DataTable();
        adapter = owner.CreateDataAdapter();
        adapter.ContinueUpdateOnError = true;

        if (parameters == null || parameters.Size() == 0)
        {
          if (logger != null)
          {
            logger.Log(RealDbDataAccess.errorLogLevel, LogEntry2.SqlBulk.WithChannel(owner.GetUserName()).WithPayload("[RealDB Batch Manager]"), "The parameters is null or empty");
          }

          throw new Exception("The parameters is null or empty");
        }

        RebuildOptions options = owner.CreateRebuildOptions();
        adapter.InsertCommand = owner.GetDbConnection().CreateCommand();
        adapter.InsertCommand.CommandText = sql;
        owner.SetCommandTimeout(adapter.InsertCommand, owner.commandTimeout);
        // UpdateRowSource.None keeps command output from being written back into the rows.
        adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;

        if (owner.transaction != null)
        {
          adapter.InsertCommand.Transaction = owner.transaction;
        }

        bool useRawNames = owner.GetCache().R;
        foreach (QueryParameter parameter in parameters)
        {
          string name = parameter.GetName();
          DbParameter dbParameter = adapter.InsertCommand.CreateParameter();
          dbParameter.ParameterName = useRawNames ? name : new SqlValueExpression("@" + name).GetValueAsNamedParameter(options);
          dbParameter.SourceColumn = name;
          adapter.InsertCommand.Parameters.Add(dbParameter);

          table.Columns.Add(new DataColumn(name, typeof(object)));
        }
      }
    }

    /// <summary>
    /// Pairs the event with its delegate so RemoveEventHook can detach exactly that handler.
    /// </summary>
    public sealed class EventHook {
      public EventInfo Event;
      public MulticastDelegate HandlerDelegate;
    }

    /// <summary>
    /// Marker that CreateDataAdapter looks for to find the RowUpdated handler.
    /// </summary>
    public sealed class RowUpdatedAttribute : Attribute {
    }

    /// <summary>
    /// Five string fields filled from the constructor in order; the size argument is stored as
    /// Size2.
    /// </summary>
    public sealed class ConnectionTarget
    {
      public string Name;
      public string Type;
      public string Size2;
      public string Scale;
      public string Flag;
      public ConnectionTarget(string name, string type, string size, string scale, string flag){
        Name = name;
        Type = type;
        Size2 = size;
        Scale = scale;
        Flag = flag;
      }
    }
  }
}
