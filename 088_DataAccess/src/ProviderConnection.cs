/*
 * Manages one data-source connection: a property bag filled before opening, the open and close
 * sequence, and metadata, transaction and batch requests routed to chains of data-access objects.
 * OpenInternal reads the properties in a fixed order (extensions, setting groups, location,
 * runtime and dynamic properties, token store, dialect, permissions, logger) and may connect the
 * transport before marking the connection open. CloseConnection disconnects, and ReleaseResources
 * resets the cached state. Metadata queries build FilterCriterion values, send some names to a
 * chain from DataAccessFactory, whose LoggingDataAccess rewrites names, and filter the rest
 * locally. MetadataSettings caches parsed properties until a property write invalidates it.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace DataAccess {
  partial class ProviderConnection : IConnectionHost, EvdeFen.Sql.IDataConnection, IErrorSink {
    /// <summary>
    /// Shared by every instance and filled once, under featureLock, by IsFeatureEnabled from the
    /// provider keyword list. Each keyword maps to true, and lookups only test whether a key is
    /// present. The map is never rebuilt, so later changes to the keyword list are not picked up.
    /// </summary>
    private static KeyValueMap<string, bool> featureMap;
    /// <summary>
    /// Created in the constructor around this connection and never replaced. GetSessionState
    /// returns it, GetDefaultLocation asks it for the cache file, OpenInternal initializes it and
    /// ReleaseResources calls ReleaseAll on it.
    /// </summary>
    protected internal CacheSettings2 locator;
    /// <summary>
    /// Parsed view of many connection properties. Call Load before reading its fields, because
    /// SetConnectionPropertyValue and LoadDynamicProperties mark it stale.
    /// </summary>
    protected internal MetadataSettings metadataSettings;
    /// <summary>
    /// Built lazily by GetMetadataHelper as a SchemaMetadataProvider2. ReleaseResources drops it,
    /// so the next open builds a fresh one.
    /// </summary>
    protected internal DataTypeDescriptor metadataHelper;
    /// <summary>
    /// Primary data access, created by CreateDataAccess from GetPrimaryAccess, EnsureDataAccess or
    /// Connect. Every chain that DataAccessFactory builds wraps this object, and ReleaseResources
    /// clears it.
    /// </summary>
    EvdeFen.Sql.IDataAccess dataAccess;
    /// <summary>
    /// Set once per open by OpenInternal. GetDialect returns it only while the connection is open.
    /// </summary>
    EvdeFen.Sql.Dialect dialect;
    /// <summary>
    /// Built by InitializeLogger when a log target exists, or by GetLogger as a StreamLogger
    /// fallback. CloseConnection detaches and clears it, so messages logged after close reach no
    /// logger until InitializeLogger runs again.
    /// </summary>
    EvdeFen.Sql.ILogger logger;
    /// <summary>
    /// Process-unique text id from NextConnectionId. It serves as the log channel for this
    /// connection and as the value of the _userconnection pseudo property.
    /// </summary>
    string userConnectionId;
    ResultSetState resultSetState;
    BulkRowsTable bulkRowsTable;
    /// <summary>
    /// Created on demand by CreateSession. ReleaseResources disconnects all of its sessions and
    /// then clears it.
    /// </summary>
    ConnectionFactory connectionFactory;
    EvdeFen.Sql.ITransformEvents transformEvents;
    EvdeFen.Sql.RebuildOptions rebuildOptions;
    ColumnIndex overrides;
    /// <summary>
    /// Set true only as the last step of OpenInternal, so an exception anywhere during opening
    /// leaves it false. SetConnectionProperty and GetDialect branch on it.
    /// </summary>
    bool isOpen;
    /// <summary>
    /// Set after the primary access connects. CloseConnection checks it alongside isOpen, so a
    /// connection whose transport came up before a later open step failed is still disconnected and
    /// released.
    /// </summary>
    bool transportConnected;
    /// <summary>
    /// Progress listener given by SetLogSink. When no log file is configured, InitializeLogger
    /// routes logging to it through a SINKEVENT target.
    /// </summary>
    IProgressListener logSink;
    INameProvider nameProvider;
    IKeyNameProvider keyNameProvider;
    IQueryTextBuilder queryTextBuilder;
    /// <summary>
    /// Operation bit mask. It starts with every bit set and is reset that way on release;
    /// LoadPermissions narrows it from the ProviderPermissions property during open. HasPermission
    /// and CheckPermissions test it.
    /// </summary>
    uint permissions;
    FormulaContext2 formulaContext;
    
    /// <summary>
    /// Connection-wide function resolver created in the constructor. GetFunctionResolver and
    /// CreateFunctionResolver derive their resolvers from it, and RegisterFunction adds functions
    /// to it.
    /// </summary>
    SqlFunctionResolver functionResolver;
    /// <summary>
    /// Converter for the database side, built lazily with the invariant culture. ReleaseResources
    /// clears it.
    /// </summary>
    CoreTypeConverter traceConverter;
    /// <summary>
    /// Converter for the client side, built lazily with the current culture. ReleaseResources
    /// clears it.
    /// </summary>
    CoreTypeConverter logConverter;
    bool suppressed;
    IHandlerRegistry handlerRegistry;
    /// <summary>
    /// Filled by LoadExtensions during open. While it is null, CreateInstance and the extension
    /// accessors return null, and GetDbOption reads only the global configuration.
    /// </summary>
    ProviderExtensions extensions;
    ColumnInfoCollection apiCallColumns;
    private EvdeFen.Sql.ITableTypeExtension tableTypeExtension;
    private EvdeFen.Sql.SourceDataTimeFormats timeFormats;
    /// <summary>
    /// catalogName and schemaName are cached only after the transport connects.
    /// userDefinedViewsPath caches GetUserDefinedViewsPath. connectionKey caches
    /// BuildConnectionString and is not cleared by ReleaseResources.
    /// </summary>
    private string sourceDirectory, sourceFile, connectionKey, catalogName, schemaName, userDefinedViewsPath;
    /// <summary>
    /// The HideProperties list, split once by IsHiddenProperty and cached until ReleaseResources.
    /// </summary>
    private string[] hiddenProperties;
    /// <summary>
    /// Set through SetDefaultTokenStore and shared by every connection. When present, OpenInternal
    /// asks it for a store by context instead of building a CachedResolver.
    /// </summary>
    private static TokenStoreFactory2 tokenStoreFactory;
    IPropertyStore tokenStore;
    EngineContext engineContext;
    /// <summary>
    /// Created in OpenInternal or on the first metadata request. It computes its wrapper masks
    /// once, so property changes after it exists do not alter the access chains until
    /// ReleaseResources drops it.
    /// </summary>
    DataAccessFactory dataAccessFactory;
    /// <summary>
    /// The PseudoColumns property, parsed and cached by GetPseudoColumns and cleared on release.
    /// </summary>
    PseudoColumnFilter pseudoColumnFilter;
    public ProviderConnection() : this(null) {
    }
    public static object Marker = new object();
    public int connectionIndex = -1;
    /// <summary>
    /// Property bag keyed by normalized names. ReleaseResources replaces it with a new map instead
    /// of clearing it, so a ConnectionStringBuilder created earlier keeps reading the old entries.
    /// </summary>
    protected internal KeyValueMap<string, object> connectionProperties = new KeyValueMap<string, object>();
    protected internal ColumnOptions2 connectionSettings = new ColumnOptions2();
    /// <summary>
    /// Per-instance id. InitializeLogger builds the SINKEVENT log target from it.
    /// </summary>
    string instanceId = UniqueIdGenerator.NewId();
    /// <summary>
    /// Defaults for handling empty and null values. LoadValueModes replaces them when
    /// emptyvaluemode or nullvaluemode is set; ReleaseResources does not reset them.
    /// </summary>
    internal ColumnOptions emptyValueMode = ColumnOptions.EmptyModes;
    internal ColumnOptions nullValueMode = ColumnOptions.NullModes;
    /// <summary>
    /// SetConnectionPropertyValue uses this to strip all whitespace from keys, so embedded spaces
    /// never take part in matching a key.
    /// </summary>
    private System.Text.RegularExpressions.Regex whitespacePattern = new System.Text.RegularExpressions.Regex("\\s+");
    /// <summary>
    /// Incremented only through Interlocked in NextConnectionId, so ids stay unique even when
    /// connections are created on several threads at once.
    /// </summary>
    private static long connectionCounter = 0;
    private static bool initialized = false;
    /// <summary>static object used to synchronize the creation of <see cref="featureMap"/>.</summary>
    static readonly object featureLock = new object();
    static readonly object typeLock = new object();
    /// <summary>
    /// Each instance draws the next id from the shared counter: the first connection in a process
    /// gets "1", the second "2". Permissions start with every bit set, so HasPermission succeeds
    /// before LoadPermissions runs. The rest of the state is built at open.
    /// </summary>
    public ProviderConnection(string name) : base() {
      this.userConnectionId = NextConnectionId();
      locator = new CacheSettings2(this);
      functionResolver = new SqlFunctionResolver((IConnectionHost)this);
      formulaContext = null;
      connectionSettings.SetName(name);
      metadataSettings = new MetadataSettings();
      permissions = uint.MaxValue;
      pseudoColumnFilter = null;
    }
    /// <summary>
    /// Returns the catalog name of the current connection.
    /// </summary>
    /// <returns>The catalog name.</returns>
    public string GetCatalogName() {
      // catalogName is cached only by ResolveDefaultCatalogAndSchema after a transport connect.
      // Until then the name is resolved on every call, with explicitOnly equal to isOpen. A closed
      // connection therefore falls back to defaults, while an open one without a cached name
      // reports only an explicitly set catalog, or the empty string.
      if (this.catalogName != null) {
        return this.catalogName;
      }
      return ResolveCatalogName(this.isOpen);
    }

    /// <summary>
    /// Returns the schema name of the current connection.
    /// </summary>
    /// <returns>The schema name.</returns>
    public string GetSchemaName() {
      // Follows the same caching rule as GetCatalogName. With explicitOnly true, ResolveSchemaName
      // can return null, because unlike the catalog path it has no empty-string fallback.
      if (this.schemaName != null) {
        return this.schemaName;
      }
      return ResolveSchemaName(this.isOpen);
    }

    /// <summary>
    /// Checks whether the connection is open.
    /// </summary>
    /// <returns>True if the connection is open; otherwise false.</returns>
    public bool IsOpen() {
      return this.isOpen;
    }

    /// <summary>
    /// Public entry for opening. OpenInternal does the work; this method adds the start-up logging
    /// and the failure handling. Set properties before the call, because once the connection is
    /// open SetConnectionProperty ignores every name that does not start with "_".
    /// </summary>
    public virtual void OpenConnection() {
      string edition = "";
      // When the settings carry a name, it is appended to the open and failure log lines as an
      // edition suffix; otherwise the suffix stays empty.
      if (!StringUtil.IsNullOrEmpty(connectionSettings.GetName())) {
        edition = " " + MessageCatalog.Format("Edition: [{0}].", new object[] { connectionSettings.GetName() });
      }
      try {
        this.OpenInternal();
      } catch (Exception e) {
        // On failure, the provider name, version, masked connection string and the two logging
        // environment variables are written first. CloseConnection then releases whatever
        // OpenInternal had set up; it acts here only if the transport had already connected,
        // because isOpen is still false.
        LogEvent(0, LogEntry2.InfoConnect, "Failed to open {0} connection. Version: [{1}].{2}", "GoogleAnalytics", "23.0.8839.0", edition);
        LogEvent(0, LogEntry2.InfoConnect, "Connection String: {0}", this.GetMaskedConnectionString());
        LogEnvironmentVariable("EVDEFEN_LOG_FILE");
        LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
        CloseConnection();
        // A ProviderException is rethrown unchanged with its stack. Any other exception is wrapped
        // with the "ConnectionException" code, so callers see a single exception type.
        if (e is ProviderException) {
          throw;
        } else {
          throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
        }
      }
      LogEvent(1, LogEntry2.InfoConnect, MessageCatalog.Format("Opened {0} connection. Version: {1}.", new object[] { "GoogleAnalytics", "23.0.8839.0" }) + edition, new object[0]);
      LogEvent(1, LogEntry2.InfoConnect, MessageCatalog.Format("Connection String: {0}", new object[] { this.GetMaskedConnectionString() }), new object[0]);
      LogEnvironmentVariable("EVDEFEN_LOG_FILE");
      LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
      // Each line returned by StringUtil.p(3) is written as its own level-1 entry after the
      // environment variables.
      foreach (string line in StringUtil.p(3)) {
        LogEvent(1, LogEntry2.InfoConnect, line, new object[0]);
      }
      // ConnectOnOpen (default false) runs TestConnection after the try block. A failure there
      // escapes OpenConnection with the connection already marked open and without the cleanup
      // done above.
      if (this.GetBoolSetting("ConnectOnOpen", false)) {
        this.TestConnection();
      }
    }

    /// <summary>
    /// Disconnect and cleanup run only while open or once the transport connected. The logger is
    /// always detached and dropped afterwards, so the close message is the last one it records.
    /// </summary>
    public virtual void CloseConnection() {
      try {
        if (this.isOpen || this.transportConnected) {
          // Disconnect logs and swallows its own errors, so ReleaseResources still runs after a
          // failed disconnect. Only a failure inside ReleaseResources reaches the catch below.
          this.Disconnect();
          this.ReleaseResources();
        }
      } catch (Exception e) {
        LogEvent(1, LogEntry2.InfoConnect, "Failed to close {0} connection. {1}", new object[] { "GoogleAnalytics", StringUtil.sw(e) });
        // When release fails, the exception is wrapped and thrown before the logger is detached,
        // so the logger stays attached in that case.
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
      LogEvent(1, LogEntry2.InfoConnect, MessageCatalog.Format("Closed {0} connection", new object[] { "GoogleAnalytics" }), new object[0]);
      if (logger != null) {
        // Only a ModuleLogger holds a log handle to detach; a StreamLogger fallback is simply
        // dropped.
        if (logger is ModuleLogger) {
          ((ModuleLogger)logger).Detach();
        }
        logger = null;
      }
    }
    /// <summary>
    /// Uses GetSecondaryAccess, so when user-defined views apply the test runs through a
    /// UserViewDataAccess wrapper around the primary access. The failure is logged at level 2
    /// before it is rethrown or wrapped.
    /// </summary>
    public void TestConnection() {
      EvdeFen.Sql.IDataAccess access = this.GetSecondaryAccess();
      try {
        // If the primary access could not be created, access is null here, and the resulting
        // NullReferenceException is wrapped as a ConnectionException.
        access.TestConnection();
      } catch (Exception e) {
        LogException(e, 2/*WARNING*/);
        if (e is ProviderException) {
          throw;
        } else {
          throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
        }
      }
    }
    /// <summary>
    /// Walks the access chain from the primary access through GetNext, looking for a
    /// RetryingDataAccess; it calls that link's J method once and stops. Only links that have a
    /// successor are tested, because the loop condition checks GetNext before the type check runs.
    /// Any failure is wrapped as a ConnectionException.
    /// </summary>
    public void Disconnect2() {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      try {
        while (access.GetNext() != null) {
          if (access is RetryingDataAccess) {
            ((RetryingDataAccess)access).J();
            break;
          }
          access = access.GetNext();
        }
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }
    private bool IsExternalToken(string value) {
      return !StringUtil.IsNullOrEmpty(value) && value.StartsWith("externalToken://");
    }
    string ResolveTokenStoreContext() {
      string propertyName = null, token = null;
      // CustomTokenStores is read as a flat array of pairs: even positions hold a store key and
      // odd positions hold the property that stores its location. For {"a","PropA","b","PropB"}
      // the loop visits i = 0 and 2 and reads PropA and PropB.
      string[] stores = this.GetDbOptionStringArray(EvdeFen.Sql.DbOptions.CustomTokenStores);
      if (stores != null) {
        for (int i = 0; i < stores.Length; i += 2) {
          // These store properties are read with GetStringProperty, which skips the
          // _defaultlocation handling that GetConnectionProperty applies below.
          string storeProperty = stores[i + 1], value = GetStringProperty(storeProperty);
          if (IsExternalToken(value)) {
            if (StringUtil.IsNullOrEmpty(token)) {
              propertyName = storeProperty;
              token = value;
            } else if (!token.Equals(value)) {
              throw ErrorFactory.Y("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[] { propertyName, storeProperty });
            }
          }
        }
      }
      string credentials = GetConnectionProperty("credentialslocation");
      if (IsExternalToken(credentials)) {
        if (StringUtil.IsNullOrEmpty(token)) {
          propertyName = "credentialslocation";
          token = credentials;
        } else if (!token.Equals(credentials)) {
          throw ErrorFactory.Y("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[] { propertyName, "credentialslocation" });
        }
      }
      string oauthSettings = GetConnectionProperty("OAuthSettingsLocation");
      if (IsExternalToken(oauthSettings)) {
        if (StringUtil.IsNullOrEmpty(token)) {
          propertyName = "OAuthSettingsLocation";
          token = oauthSettings;
        } else if (!token.Equals(oauthSettings)) {
          throw ErrorFactory.Y("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[] { propertyName, "OAuthSettingsLocation" });
        }
      }
      // The token, or whatever StringUtil.II returns when none was found, becomes the context
      // passed to the shared token store factory.
      return StringUtil.II(token, "");
    }
    /// <summary>
    /// Used when no shared token store factory is set. Builds a map from store key to configured
    /// location: each CustomTokenStores pair whose property has a non-empty value, plus
    /// "credentials" and "oauth" from the two fixed properties. Empty properties are left out
    /// instead of being stored as blanks. The map is wrapped in a CachedResolver bound to this
    /// connection.
    /// </summary>
    IPropertyStore CreateTokenStore() {
      KeyValueMap<string, string> locations = new KeyValueMap<string, string>();
      string[] stores = this.GetDbOptionStringArray(EvdeFen.Sql.DbOptions.CustomTokenStores);
      if (stores != null) {
        for (int i = 0; i < stores.Length; i += 2) {
          string storeProperty = stores[i + 1], value = this.GetConnectionProperty(storeProperty);
          if (!StringUtil.IsNullOrEmpty(value)) {
            locations.x(stores[i], value);
          }
        }
      }
      string credentials = GetConnectionProperty("credentialslocation");
      if (!StringUtil.IsNullOrEmpty(credentials)) {
        locations.x("credentials", credentials);
      }
      string oauthSettings = this.GetConnectionProperty("OAuthSettingsLocation");
      if (!StringUtil.IsNullOrEmpty(oauthSettings)) {
        locations.x("oauth", oauthSettings);
      }
      return new CachedResolver(this, locations);
    }
    /// <summary>
    /// Null until OpenInternal runs. Afterwards it holds whichever store was chosen there;
    /// ReleaseResources does not clear it.
    /// </summary>
    public IPropertyStore GetTokenStore() {
      return this.tokenStore;
    }
    /// <summary>
    /// Static, so it affects every connection opened afterwards, not ones that are already open.
    /// </summary>
    public static void SetDefaultTokenStore(TokenStoreFactory2 factory) {
      tokenStoreFactory = factory;
    }
    /// <summary>
    /// Reads the provider info table for a kind; an empty or null kind means "ado". A missing table
    /// yields an empty array. Rows are kept only when StringUtil.KT is true for column 8. The
    /// entries are sorted with IndexEntry2.Compare before being returned as an array.
    /// </summary>
    public static IndexEntry2[] GetProviderInfos(string kind) {
      if (StringUtil.IsNullOrEmpty(kind)) {
        kind = "ado";
      }
      RowReader reader = ProviderSettings.GetStoreHandle(kind);
      if (reader == null) {
        return new IndexEntry2[0];
      }
      ItemList2<IndexEntry2> entries = new ItemList2<IndexEntry2>();
      while (reader.Advance()) {
        // Columns 6, 11 and 10 hold the unique flag, the size and the maximum size as text. Empty
        // text keeps the initial values set below (false, 255 and 65535), and a parse exception is
        // swallowed, so the previous value of that field stands.
        string uniqueText = reader.GetValue(6), sizeText = reader.GetValue(11), maxSizeText = reader.GetValue(10);
        if (StringUtil.KT(reader.GetValue(8), false)) {
          bool unique = false;
          if (!StringUtil.IsNullOrEmpty(uniqueText)) {
            try {
              unique = StringUtil.Id(uniqueText, false);
            } catch (Exception) { }
          }
          int size = 255;
          if (!StringUtil.IsNullOrEmpty(sizeText)) {
            try {
              size = StringUtil.Kh(sizeText, 255);
            } catch (Exception) { }
          }
          int maxSize = 65535;
          if (!StringUtil.IsNullOrEmpty(maxSizeText)) {
            try {
              maxSize = StringUtil.Kh(maxSizeText, 255);
            } catch (Exception) { }
          }
          // The other constructor arguments come straight from columns 0, 7, 1, 2, 3, 5, 4, 15, 16
          // and 17 in that order, so any change to the table layout must update these indices.
          entries.Add(new IndexEntry2(reader.GetValue(0), reader.GetValue(7), reader.GetValue(1), reader.GetValue(2), reader.GetValue(3), reader.GetValue(5), reader.GetValue(4), reader.GetValue(15), reader.GetValue(16), reader.GetValue(17), unique, size, maxSize));
        }
      }
      entries.n(IndexEntry2.Compare);
      return entries.T(typeof(IndexEntry2));
    }

    /// <summary>
    /// Real databases and multi-catalog sources ask the metadata access chain. Other sources
    /// synthesize a single catalog from GetCatalogName when ReturnCatalog is true, and return an
    /// empty array otherwise. When a views path exists, catalogs from user-defined views are added
    /// to the synthesized entry.
    /// </summary>
    public CatalogInfo[] GetCatalogs() {
      if (this.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false) || this.connectionSettings.IsRealDb()) {
        return this.GetMetadataAccess().GetCatalogs();
      }
      // Load is needed because returnCatalog is read from the cached settings, which a property
      // change may have invalidated.
      this.metadataSettings.Load(this);
      if (this.metadataSettings.returnCatalog) {
        CatalogInfo[] defaults = new CatalogInfo[] { new CatalogInfo(this.GetCatalogName(), null) };
        CatalogInfo[] viewCatalogs = null;
        if (!this.connectionSettings.IsRealDb() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsPath())) {
          // A temporary views access with no inner access is built only to read view metadata. A
          // UserDefinedViewsStore object, when set, is registered before the JSON file at the
          // views path.
          UserViewDataAccess views = new UserViewDataAccess(this, null);
          if (this.ResolveProperty("UserDefinedViewsStore") != null) {
            object store = this.ResolveProperty("UserDefinedViewsStore");
            views.RegisterView(new ReflectedViewMetadata(this, store));
          }
          views.RegisterView(JsonViewMetadata.GetOrCreate(this, this.GetUserDefinedViewsPath()));
          if (views.HasLocalViews()) {
            viewCatalogs = views.GetViewCatalogs();
          }
        }
        if (viewCatalogs != null) {
          CatalogList catalogs = new CatalogList(defaults);
          foreach (CatalogInfo catalog in viewCatalogs) {
            // ContainsKey returns an index here, and -1 means absent. A view catalog with the same
            // name as the default is therefore not added twice, and the default catalog stays
            // first.
            if (catalogs.ContainsKey(catalog.GetCatalogName()) == -1) {
              catalogs.f(catalog);
            }
          }
          return catalogs.GetCatalogs();
        } else {
          return defaults;
        }
      } else {
        return new CatalogInfo[0];
      }
    }

    /// <summary>
    /// Lists schemas for a catalog. Without SupportMetaQueryFilter, an empty catalog argument is
    /// replaced by the connection's catalog, so a caller asking for all catalogs gets only the
    /// current one.
    /// </summary>
    public SchemaInfo[] GetSchemas(string catalog) {
      string catalogFilter = catalog;
      if (!this.GetDbOptionFlag(DbOptions.SupportMetaQueryFilter) && StringUtil.IsNullOrEmpty(catalogFilter) && !StringUtil.IsNullOrEmpty(this.GetCatalogName())) {
        catalogFilter = this.GetCatalogName();
      }
      // Real databases and multi-schema sources ask the metadata access chain. A non-empty
      // BrowsAbleSchemas property then limits the result to schemas named in its comma list, kept
      // in the source's order.
      if (this.GetBoolOption(DbOptions.SupportsMultipleSchemas, false) || this.connectionSettings.IsRealDb()) {
        SchemaInfo[] schemas = this.GetMetadataAccess().GetSchemas(catalogFilter);
        if (!StringUtil.IsNullOrEmpty(this.metadataSettings.browsableSchemas)) {
          string[] browsable = StringUtil.Yd(this.metadataSettings.browsableSchemas, ",");
          SchemaInfoCollection filtered = new SchemaInfoCollection();
          for (int i = 0; i < schemas.Length; i++) {
            SchemaInfo schema = schemas[i];
            // Each schema is compared with every listed name, so a schema that matches two entries
            // of the list is added twice.
            for (int k = 0; k < browsable.Length; k++) {
              if (StringUtil.Iq(browsable[k], schema.GetSchemaName())) {
                filtered.f(schema);
              }
            }
          }
          // The array returned is the filtered collection's GetCount result.
          return filtered.GetCount();
        } else {
          return schemas;
        }
      } else {
        // Single-schema sources build one entry from the connection's own schema name. The catalog
        // and schema parts are nulled when ReturnCatalog or ReturnSchema is false. When
        // UpperCaseIdentifiers is set, the schema name goes through StringUtil.ax first.
        this.metadataSettings.Load(this);
        string schemaName = this.GetSchemaName();
        schemaName = this.metadataSettings.upperCaseIdentifiers ? StringUtil.ax(schemaName) : schemaName;
        SchemaInfo[] defaults = new SchemaInfo[] { new SchemaInfo(this.metadataSettings.returnCatalog ? catalogFilter : null, this.metadataSettings.returnSchema ? schemaName : null, null) };
        SchemaInfo[] viewSchemas = null;
        if (!this.connectionSettings.IsRealDb() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsPath())) {
          UserViewDataAccess views = new UserViewDataAccess(this, null);
          if (this.ResolveProperty("UserDefinedViewsStore") != null) {
            object store = this.ResolveProperty("UserDefinedViewsStore");
            views.RegisterView(new ReflectedViewMetadata(this, store));
          }
          views.RegisterView(JsonViewMetadata.GetOrCreate(this, this.GetUserDefinedViewsPath()));
          if (views.HasLocalViews()) {
            viewSchemas = views.GetViewSchemas();
          }
        }
        // User-defined view schemas are appended after the default entry, but only when
        // FindSchemaIndex finds no entry with the same catalog and schema.
        if (viewSchemas != null) {
          SchemaInfoCollection merged = new SchemaInfoCollection(defaults);
          foreach (SchemaInfo schema in viewSchemas) {
            if (merged.FindSchemaIndex(schema.GetCatalogName(), schema.GetSchemaName()) == -1) {
              merged.f(schema);
            }
          }
          return merged.GetCount();
        } else {
          return defaults;
        }
      }
    }

    /// <summary>
    /// ReadFlags drive QueryTables: AllowNull expands the query across GetSchemaInfos, Cacheable
    /// skips criterion 1001, Suppressed sorts the result, Required is passed to FilterCriterion.a,
    /// and Enabled adds the browsable-schema expansion. With these settings there is no expansion
    /// and no sorting, and criterion 1001 is not applied.
    /// </summary>
    public virtual TableInfo[] GetTables(string catalog, string schema, string table) {
      ReadFlags flags = new ReadFlags();
      flags.AllowNull = false;
      flags.Cacheable = true;
      flags.Suppressed = false;
      flags.Required = false;
      EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
      return this.QueryTables(catalog, schema, table, types.GetTableTypes(), flags);
    }

    /// <summary>
    /// Uses the same flags as GetTables, but requests the extension's view types.
    /// </summary>
    public virtual TableInfo[] GetViews(string catalog, string schema, string table) {
      ReadFlags flags = new ReadFlags();
      flags.AllowNull = false;
      flags.Cacheable = true;
      flags.Suppressed = false;
      flags.Required = false;
      EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
      return this.QueryTables(catalog, schema, table, types.GetViewTypes(), flags);
    }

    /// <summary>
    /// ExecFlags drive QueryColumnInfos: Retry expands over every table when no table is named,
    /// Batch skips criterion 1001, Trace skips criterion 1002, Forced is passed to
    /// FilterCriterion.a, and Enabled appends API call columns. This call does not expand across
    /// tables, and it applies neither criterion.
    /// </summary>
    public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      ExecFlags flags = new ExecFlags();
      flags.Retry = false; flags.Batch = true; flags.Trace = true; flags.Forced = false;
      return this.GetColumnInfos(catalog, schema, table, flags);
    }

    /// <summary>
    /// ShapeFlags drive QueryIndexes: Visible expands over all tables when no table is named,
    /// Enabled becomes Cacheable for that table listing, Rounded calls E on the result, and Filled
    /// is passed to FilterCriterion.a. With all four false, one lookup runs with the given names.
    /// </summary>
    public virtual IndexInfo[] GetIndexes2(string catalog, string schema, string table) {
      ShapeFlags flags = new ShapeFlags();
      flags.Visible = false; flags.Enabled = false; flags.Rounded = false; flags.Filled = false;
      return this.QueryIndexes(catalog, schema, table, flags);
    }

    /// <summary>
    /// AttributeFlags drive QueryPrimaryKeys: Editable expands over all tables and views, Keyed
    /// becomes the listing's Cacheable and the column lookup's Batch, Visible is passed to
    /// FilterCriterion.a, and Indexed becomes Trace. The default flags mean one direct lookup.
    /// </summary>
    public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
      AttributeFlags flags = new AttributeFlags();
      return this.QueryPrimaryKeys(catalog, schema, table, flags);
    }

    /// <summary>
    /// UpdateFlags drive QueryProcedures: Active queries every schema from GetSchemaInfos, Writable
    /// skips criterion 1001, Pending sorts, and Updated is passed to FilterCriterion.a.
    /// </summary>
    public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      UpdateFlags flags = new UpdateFlags();
      flags.Active = false; flags.Writable = true; flags.Pending = false; flags.Updated = false;
      return this.QueryProcedures(catalog, schema, procedure, flags);
    }

    /// <summary>
    /// ZoneFlags drive QueryProcedureParameters: Open expands over procedures when none is named,
    /// Valid is used as Writable for that procedure listing, Local and Shared each skip one
    /// Direction criterion, and Remote is passed to FilterCriterion.a. This method and
    /// GetProcedureParameters differ only in Local.
    /// </summary>
    public virtual SpParameterInfo[] GetProcedureParametersAll(string catalog, string schema, string procedure) {
      ZoneFlags flags = new ZoneFlags();
      flags.Open = false; flags.Valid = true; flags.Local = true; flags.Remote = false;
      return this.QueryProcedureParameters(catalog, schema, procedure, flags);
    }

    public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      ZoneFlags flags = new ZoneFlags();
      flags.Open = false; flags.Valid = true; flags.Local = false; flags.Remote = false;
      return this.QueryProcedureParameters(catalog, schema, procedure, flags);
    }

    public TableInfoCollection ListTables(string catalog, string schema, string table) {
      return this.ListTablesWithOptions(catalog, schema, table, false);
    }

    /// <summary>
    /// includeHidden becomes Cacheable and decides whether criterion 1001 applies. Expansion across
    /// schemas follows ExpandCatalogSchemas (default true), and sorting follows the global
    /// SortTables setting (default true). Any failure, a ProviderException included, is wrapped in
    /// a new ConnectionException.
    /// </summary>
    public TableInfoCollection ListTablesWithOptions(string catalog, string schema, string table, bool includeHidden) {
      ReadFlags flags = new ReadFlags();
      flags.AllowNull = this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
      flags.Cacheable = includeHidden;
      flags.Suppressed = AppConfig.l.GetConfigAsBoolean(DbOptions.SortTables, true);
      try {
        EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
        return new TableInfoCollection(this.QueryTables(catalog, schema, table, types.GetTableTypes(), flags));
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public TableInfoCollection ListViews(string catalog, string schema, string table) {
      return this.ListViewsWithOptions(catalog, schema, table, false);
    }

    public TableInfoCollection ListViewsWithOptions(string catalog, string schema, string table, bool includeHidden) {
      ReadFlags flags = new ReadFlags();
      flags.AllowNull = this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
      flags.Cacheable = includeHidden;
      flags.Suppressed = AppConfig.l.GetConfigAsBoolean(DbOptions.SortTables, true);
      try {
        EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
        return new TableInfoCollection(this.QueryTables(catalog, schema, table, types.GetViewTypes(), flags));
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    /// <summary>
    /// Open is set, so when no procedure is named the parameters of every listed procedure are
    /// gathered. Local is true here, which skips the Direction criterion with value "6" in
    /// QueryProcedureParameters.
    /// </summary>
    public ProcedureParameterCollection ListProcedureParameters(string catalog, string schema, string procedure) {
      ZoneFlags flags = new ZoneFlags();
      flags.Open = true; flags.Valid = false; flags.Local = true;
      try {
        return new ProcedureParameterCollection(this.QueryProcedureParameters(catalog, schema, procedure, flags));
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    /// <summary>
    /// Same as ListProcedureParameters, except that Local is false, so the Direction criterion with
    /// value "6" is added when IsPostFilter accepts it.
    /// </summary>
    public ProcedureParameterCollection ListProcedureFields(string catalog, string schema, string procedure) {
      ZoneFlags flags = new ZoneFlags();
      flags.Open = true; flags.Valid = false; flags.Local = false;
      try {
        return new ProcedureParameterCollection(this.QueryProcedureParameters(catalog, schema, procedure, flags));
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public ColumnInfoCollection ListColumns(string catalog, string schema, string table) {
      return this.ListColumnsWithOptions(catalog, schema, table, true);
    }

    /// <summary>
    /// A non-null table name passes through TypeNames.M before the lookup. Retry is set, so without
    /// a usable table name the columns of every table and view are collected. includeHidden becomes
    /// Trace and decides whether criterion 1002 applies.
    /// </summary>
    public ColumnInfoCollection ListColumnsWithOptions(string catalog, string schema, string table, bool includeHidden) {
      table = table != null ? TypeNames.M(table) : table;
      ExecFlags flags = new ExecFlags();
      flags.Retry = true; flags.Batch = false; flags.Trace = includeHidden;
      try {
        return new ColumnInfoCollection(this.GetColumnInfos(catalog, schema, table, flags));
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    /// <summary>
    /// Returns the stored table when one exists. Otherwise each call builds a new BulkRowsTable
    /// bound to this connection, and nothing here stores it.
    /// </summary>
    public BulkRowsTable GetDiagnostics() {
      if (this.bulkRowsTable == null) {
        return new BulkRowsTable(this);
      } else {
        return this.bulkRowsTable;
      }
    }

    /// <summary>
    /// Opens or reuses a session on the cache database configured in the locator. A missing
    /// provider name or connection string raises a CacheException that names the property to set.
    /// forceNew chooses between always creating a new connection and reusing one through the
    /// ConnectionFactory, which is created on first use.
    /// </summary>
    public ISessionAccess CreateSession(bool forceNew) {
      if (this.connectionFactory == null) {
        this.connectionFactory = new ConnectionFactory(this);
      }
      string providerName = this.GetSessionState().GetProviderName();
      if (StringUtil.IsNullOrEmpty(providerName)) {
        throw ErrorFactory.Y("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new Object[0]);
      }
      string cacheConnection = this.GetSessionState().GetConnectionString();
      if (StringUtil.IsNullOrEmpty(cacheConnection)) {
        throw ErrorFactory.Y("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new Object[0]);
      }
      // The settings are built by SetOrRemove, which lowercases each name and leaves out names
      // whose value is null, so unset connection properties do not appear as empty entries.
      ColumnIndex settings = new ColumnIndex();
      CacheSettings cache = this.GetCacheSettings();
      SetOrRemove(settings, "storegmtdatetime", cache.y.ToString() ?? "");
      SetOrRemove(settings, "datetimestringformat", this.GetConnectionProperty("DateTimeStringFormat"));
      SetOrRemove(settings, "booleanasbit", this.GetConnectionProperty("BooleanAsBit"));
      SetOrRemove(settings, "ignoretypeerrors", this.GetConnectionProperty("ignoretypeerrors"));
      SetOrRemove(settings, "verbosity", this.GetConnectionProperty("Verbosity"));
      SetOrRemove(settings, "providername", providerName);
      SetOrRemove(settings, "connectionstring", cacheConnection);
      SetOrRemove(settings, "commandtimeout", cache.jno + "");
      SetOrRemove(settings, "tablenamemaxsize", cache.e + "");
      SetOrRemove(settings, "replaceinvaliddateswithnull", cache.u.ToString() ?? "");
      SetOrRemove(settings, "bytespercharacter", cache.L + "");
      SetOrRemove(settings, "userconnectionid", this.GetUserConnectionId());
      SetOrRemove(settings, "storevalueascaesensitive", this.GetBoolOption(DbOptions.CaseSensitive, false).ToString() ?? "");
      // The two identifier-case settings are passed only when their guarding flags on the cache
      // settings are set.
      if (cache.bj) {
        SetOrRemove(settings, "storeslowercaseidentifiers", cache.jnu.ToString() ?? "");
      }
      if (cache.bb) {
        SetOrRemove(settings, "storesuppercaseidentifiers", cache.H.ToString() ?? "");
      }
      SetOrRemove(settings, "schema", this.GetCacheSchema());
      ISessionAccess session;
      if (forceNew) {
        session = this.connectionFactory.CreateConnection(providerName, settings);
      } else {
        session = this.connectionFactory.GetOrCreateConnection(providerName, settings);
      }
      return session;
    }
    /// <summary>
    /// Uses the connection's PseudoColumns filter; see GetStatementColumnsWithPseudo.
    /// </summary>
    public KeyValueMap<string, ColumnInfoCollection> PrepareStatement(EvdeFen.Sql.SqlStatement statement) {
      return this.GetStatementColumnsWithPseudo(statement, this.GetPseudoColumns());
    }

    /// <summary>
    /// Maps each table, derived table and CTE the statement references, keyed by lowercased valid
    /// name, to its columns. A null statement gives an empty map instead of an error.
    /// </summary>
    public KeyValueMap<string, ColumnInfoCollection> GetStatementColumnsWithPseudo(EvdeFen.Sql.SqlStatement statement, PseudoColumnFilter filter) {
      if (statement != null) {
        KeyValueMap<string, ColumnInfoCollection> tables = new KeyValueMap<string, ColumnInfoCollection>();
        this.CollectStatementColumns(statement, tables, null, filter);
        return tables;
      } else {
        return new KeyValueMap<string, ColumnInfoCollection>();
      }
    }
    /// <summary>
    /// Created on first use and kept. ReleaseResources resets it instead of dropping it.
    /// </summary>
    public ResultSetState GetEventHub() {
      if (this.resultSetState == null) {
        this.resultSetState = new ResultSetState(this);
      }
      return this.resultSetState;
    }
    public ItemList2<string> ListConnectionPropertyNames() {
      return this.GetWarnings(null);
    }

    /// <summary>
    /// Despite its name, lists connection property names from the bag. A null prefix keeps every
    /// name. Otherwise a name is kept when it is null or when StringUtil.CS accepts it against the
    /// prefix.
    /// </summary>
    public ItemList2<string> GetWarnings(string prefix) {
      ItemList2<string> names = new ItemList2<string>();
      DictionaryEnumerator keys = this.connectionProperties.R();
      while (keys.XtN()) {
        string name = (string)keys.XtX();
        if (prefix == null || name == null || StringUtil.CS(name, prefix, true)) {
          names.Add(name);
        }
      }
      return names;
    }

    /// <summary>
    /// While the connection is open, only names beginning with "_" are stored; all others are
    /// dropped silently. The "_modify_" prefix is stripped before storing, so "_modify_Timeout"
    /// passes the open check and then updates "Timeout".
    /// </summary>
    public void SetConnectionProperty(string name, string value) {
      if (this.IsOpen() && name != null && !name.StartsWith("_")) {
        return;
      }
      if (name.StartsWith("_modify_")) {
        name = name.Substring("_modify_".Length);
      }
      this.SetConnectionPropertyValue(name, value);
    }

    /// <summary>
    /// Resolves through ResolveProperty, so _userconnection and _defaultlocation are answered too.
    /// A non-string value, such as an object placed in the bag, reads as null here.
    /// </summary>
    public string GetConnectionProperty(string name) {
      object value = this.ResolveProperty(name);
      if (value is string) {
        return (string)value;
      }
      return null;
    }

    /// <summary>
    /// Reads through GetRawProperty, which answers _userconnection but not _defaultlocation.
    /// Non-string values read as null.
    /// </summary>
    public string GetStringProperty(string name) {
      object value = this.GetRawProperty(name);
      if (value is string) {
        return (string)value;
      }
      return null;
    }

    /// <summary>
    /// The bag is looked up by the key from StringUtil.aw, the same transform
    /// SetConnectionPropertyValue applies before stripping whitespace. The special name, however,
    /// is checked against the name as passed.
    /// </summary>
    public object GetRawProperty(string name) {
      string key = StringUtil.aw(name);
      if (this.connectionProperties.ContainsKey(key)) {
        return this.connectionProperties.J(key);
      } else if (StringUtil.IL("_userconnection", name)) {
        return this.userConnectionId;
      } else {
        return null;
      }
    }
    /// <summary>
    /// A stored entry takes precedence, so setting _defaultlocation explicitly overrides the
    /// computed value.
    /// </summary>
    public object ResolveProperty(string name) {
      string key = StringUtil.aw(name);
      if (this.connectionProperties.ContainsKey(key)) {
        return this.connectionProperties.J(key);
      } else if (StringUtil.IL("_userconnection", name)) {
        return this.userConnectionId;
      } else if (StringUtil.IL("_defaultlocation", name)) {
        string location = this.GetConnectionProperty("Location");
        if (location == null || location.Length <= 0) {
          try {
            location = new ContentInspector(this.GetDefaultLocation()).XtX();
          } catch (Exception) { }
        } else if (location.StartsWith("file://")) {
          location = StringUtil.i(location);
        }
        return location;
      } else {
        return null;
      }
    }
    /// <summary>
    /// Only ProviderException is caught and turned into the default. Any other exception type
    /// propagates to the caller.
    /// </summary>
    public bool GetBoolSetting(string name, bool defaultValue) {
      try {
        return StringUtil.Id(this.GetConnectionProperty(name), defaultValue);
      } catch (ProviderException) {
        return defaultValue;
      }
    }

    /// <summary>
    /// Follows the same rule as GetBoolSetting, using StringUtil.Kh to read the integer.
    /// </summary>
    public int GetIntSetting(string name, int defaultValue) {
      try {
        return StringUtil.Kh(GetConnectionProperty(name), defaultValue);
      } catch (ProviderException) {
        return defaultValue;
      }
    }

    public void SetIsSuppressed(bool value) {
      this.suppressed = value;
    }

    public bool IsSuppressed() {
      return this.suppressed;
    }

    /// <summary>
    /// An existing ModuleLogger receives the sink directly. Otherwise the logger is rebuilt; with
    /// no log file configured, InitializeLogger then creates a SINKEVENT target for this sink.
    /// </summary>
    public void SetLogSink(IProgressListener sink) {
      this.logSink = sink;
      if (this.logger is ModuleLogger) {
        ((ModuleLogger)this.logger).WriteEvent(sink);
      } else {
        this.InitializeLogger();
      }
    }
    [System.Obsolete]
    public void LogLegacy(string message, int level, string category, string detail) {
      try {
        EvdeFen.Sql.ILogger log = this.GetLogger();
        if (log != null) {
          log.Log(level, "", "[{0}|Q-Id]\t[{2}|{3}] {1}",
            new string[] {
              this.userConnectionId, message, category, detail
            },
            category, detail);
        }
      } catch (Exception) { }
    }
    /// <summary>
    /// The enabled check runs before channel tagging and formatting, so disabled levels skip that
    /// work. Every exception, including one from a bad format string, is swallowed, so logging
    /// never disturbs the caller; when there is no logger, nothing happens.
    /// </summary>
    public void LogEvent(int level, LogEntry2 module, string format, params object[] args) {
      try {
        EvdeFen.Sql.ILogger log = this.GetLogger();
        if (log != null && log.IsEnabled(level, module)) {
          if (module != null) {
            module = module.WithChannel(this.userConnectionId);
          }
          log.Log(level, module, format, args);
        }
      } catch (Exception) { }
    }
    /// <summary>
    /// Unlike LogEvent, there is no enabled check. The message goes to the ModuleSb module, tagged
    /// with this connection's channel.
    /// </summary>
    public void ReportMessage(string message, int level) {
      try {
        EvdeFen.Sql.ILogger log = this.GetLogger();
        if (log != null) {
          log.Log(level, LogEntry2.ModuleSb.WithChannel(this.userConnectionId), message);
        }
      } catch (Exception) { }
    }
    /// <summary>
    /// Logs the exception object under the Blank module without channel tagging. Errors are
    /// swallowed.
    /// </summary>
    public void LogException(Exception exception, int level) {
      try {
        EvdeFen.Sql.ILogger log = this.GetLogger();
        if (log != null) {
          log.Log(level, LogEntry2.Blank, exception);
        }
      } catch (Exception) { }
    }

    /// <summary>
    /// The transaction methods all work the same way: each forwards to the primary access and wraps
    /// every exception, ProviderException included, as a new ConnectionException. If the primary
    /// access could not be created, it is null, and the NullReferenceException is wrapped the same
    /// way.
    /// </summary>
    public bool GetAutoCommit() {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      try {
        return access.GetAutoCommit();
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public void SetAutoCommit(bool autoCommit) {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      try {
        access.SetAutoCommit(autoCommit);
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public void BeginTransaction() {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      try {
        access.BeginTransaction();
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public void CommitTransaction() {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      try {
        access.CommitTransaction();
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public void RollbackTransaction() {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      try {
        access.RollbackTransaction();
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public void SetIsolationLevel(int level) {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      try {
        access.SetIsolationLevel(level);
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    public ColumnOptions2 GetConnectionSettings() {
      return this.connectionSettings;
    }

    /// <summary>
    /// Before open, every call builds a new dialect, so callers can read the dialect without
    /// opening. Once open, the instance built in OpenInternal is shared.
    /// </summary>
    public EvdeFen.Sql.Dialect GetDialect() {
      if (!this.isOpen) {
        return this.CreateDialect();
      } else {
        return this.dialect;
      }
    }
    /// <summary>
    /// Creation errors are logged and swallowed, leaving null, and the next call tries again.
    /// Callers such as the transaction methods must therefore cope with a null result.
    /// </summary>
    public virtual EvdeFen.Sql.IDataAccess GetPrimaryAccess() {
      if(this.dataAccess == null) {
        try {
          this.dataAccess = this.CreateDataAccess();
        } catch(System.Exception e) {
          LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
        }
      }
      return this.dataAccess;
    }
    /// <summary>
    /// The supportenhancedsql property, when set, overrides the SupportEnhancedSql option (default
    /// true). The result picks EnhancedQuery or Default options for the new access.
    /// </summary>
    public virtual IDataAccess CreateDataAccess() {
      DataAccessOptions options;
      if(this.GetBoolSetting("supportenhancedsql", this.GetBoolOption(DbOptions.SupportEnhancedSql, true))) {
        options = DataAccessOptions.EnhancedQuery;
      }
      else {
        options = DataAccessOptions.Default;
      }
      EvdeFen.Sql.IDataAccess access = this.CreateDataAccessFor(options);
      return access;
    }

    /// <summary>
    /// When the source is not a real database and a user-defined views path exists, every call
    /// wraps the primary access in a new UserViewDataAccess. A views store object, if set, is
    /// registered before the JSON file, the same order DataAccessFactory.CreateAccess uses.
    /// </summary>
    public EvdeFen.Sql.IDataAccess GetSecondaryAccess() {
      EvdeFen.Sql.IDataAccess access = this.GetPrimaryAccess();
      if (!this.connectionSettings.IsRealDb() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsPath())) {
        access = new UserViewDataAccess(this, access);
        if (ResolveProperty("UserDefinedViewsStore")!=null) {
          object store = this.ResolveProperty("UserDefinedViewsStore");
          ((UserViewDataAccess)access).RegisterView(new ReflectedViewMetadata(this, store));
        }
        ((UserViewDataAccess)access).RegisterView(JsonViewMetadata.GetOrCreate(this, this.GetUserDefinedViewsPath()));
      }
      return access;
    }

    /// <summary>
    /// A configured CLR type wins. The first public constructor whose single parameter type is
    /// IDataConnection, or a type implementing it, is called with this connection. Otherwise
    /// Activator requires a public parameterless constructor and throws when there is none. The
    /// options are used only when no type is configured, through AppConfig.V.
    /// </summary>
    public EvdeFen.Sql.IDataAccess CreateDataAccessFor(EvdeFen.Sql.DataAccessOptions options) {
      Type accessType = this.GetConnectionSettings().GetClrType();
      if (accessType != null) {
        ConstructorInfo[] constructors = accessType.GetConstructors();
        foreach (ConstructorInfo constructor in constructors) {
          ParameterInfo[] parameters = constructor.GetParameters();
          if (parameters.Length == 1 && typeof(EvdeFen.Sql.IDataConnection).IsAssignableFrom(parameters[0].ParameterType)) {
            return (EvdeFen.Sql.IDataAccess)constructor.Invoke(new object[] { this });
          }
        }
        return (EvdeFen.Sql.IDataAccess) Activator.CreateInstance(accessType);
      } else {
        return AppConfig.V(this, options);
      }
    }
    public string GetUserConnectionId() {
      return this.userConnectionId;
    }
    /// <summary>
    /// The new resolver is built from this connection and the shared resolver, and functions added
    /// later through RegisterFunction go to the shared one.
    /// </summary>
    public SqlFunctionResolver CreateFunctionResolver() {
      return new SqlFunctionResolver(this, this.functionResolver);
    }
    /// <summary>
    /// A null statement gets the shared resolver itself; a statement gets one from
    /// CreateForStatement.
    /// </summary>
    public EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement) {
      if (statement == null) {
        return this.functionResolver;
      } else {
        return this.functionResolver.CreateForStatement(statement);
      }
    }
    public virtual DataTypeDescriptor GetMetadataHelper() {
      if (this.metadataHelper == null) {
        this.metadataHelper = new SchemaMetadataProvider2(this);
      }
      return this.metadataHelper;
    }
    /// <summary>
    /// A table type extension from LoadExtensions is used when present; otherwise a
    /// TableTypeProvider is used. The result is cached and not reset on release. A call made before
    /// open, when CreateInstance returns null, therefore keeps the TableTypeProvider for this
    /// instance's lifetime.
    /// </summary>
    public EvdeFen.Sql.ITableTypeExtension GetTableTypeExtension() {
      if (this.tableTypeExtension == null) {
        this.tableTypeExtension = (EvdeFen.Sql.ITableTypeExtension)this.CreateInstance(typeof(EvdeFen.Sql.ITableTypeExtension));
        if (this.tableTypeExtension == null) {
          this.tableTypeExtension = new TableTypeProvider();
        }
      }
      return this.tableTypeExtension;
    }
    /// <summary>
    /// Falls back to a StreamLogger only when no logger exists and a name provider has been
    /// supplied. "NO_ID" is used when the connection id is missing.
    /// </summary>
    public EvdeFen.Sql.ILogger GetLogger() {
      if (this.logger == null && this.nameProvider != null) {
        this.logger = new StreamLogger(this.nameProvider, this.GetLogVerbosity(), (this.GetUserConnectionId() == null ? "NO_ID" : this.GetUserConnectionId()));
      }
      return this.logger;
    }
    /// <summary>
    /// A cached converter, set to the connection's current culture and to the logger in place when
    /// it is created; replacing the logger later does not update an existing converter.
    /// ReleaseResources clears it.
    /// </summary>
    public CoreTypeConverter GetLogSink() {
      if (this.logConverter == null) {
        this.logConverter = CoreTypeConverter.CreateForConnection((IConnectionHost)this);
        this.logConverter.SetCulture(this.connectionSettings.GetCurrentCulture());
        this.logConverter.SetLogger(this.GetLogger());
      }
      return this.logConverter;
    }
    /// <summary>
    /// Same as GetLogSink, but for the database side. It uses the invariant culture that
    /// OpenInternal chose from the culture property or the CultureName option.
    /// </summary>
    public CoreTypeConverter GetTraceSink() {
      if (this.traceConverter == null) {
        this.traceConverter = CoreTypeConverter.CreateForDatabase((IConnectionHost)this);
        this.traceConverter.SetCulture(this.connectionSettings.GetInvariantCulture());
        this.traceConverter.SetLogger(this.GetLogger());
      }
      return this.traceConverter;
    }
    public IQueryTextBuilder GetProfileProvider() {
      return queryTextBuilder;
    }
    public void RegisterFunction(EvdeFen.Sql.IFunction function) {
      this.functionResolver.AddLocalFunction(function);
    }
    /// <summary>
    /// When the QueryEvaluation option names a type, a new instance is created on every call.
    /// Without one, the global NewGeneralEvaluation setting picks one of the two built-in
    /// evaluators. A type without a parameterless constructor makes Activator throw.
    /// </summary>
    public EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation() {
      Type evaluationType = (Type) this.GetDbOption(DbOptions.QueryEvaluation);
      EvdeFen.Sql.IQueryEvaluation evaluation = (evaluationType == null) ? null : (EvdeFen.Sql.IQueryEvaluation) Activator.CreateInstance(evaluationType);
      if (evaluation == null) {
        if (AppConfig.l.GetConfigAsBoolean(DbOptions.NewGeneralEvaluation, false)) {
          evaluation = new SqlQueryEvaluator2();
        } else {
          evaluation = new SqlQueryEvaluator();
        }
      }
      evaluation.SetConnection(this);
      return evaluation;
    }
    public EvdeFen.Sql.ITransformEvents GetTransformEvents() {
      return this.transformEvents;
    }
    public void SetTransformEvents(EvdeFen.Sql.ITransformEvents events) {
      this.transformEvents = events;
    }
    public void SetSourceDirectory(string directory) {
      this.sourceDirectory = directory;
    }
    public void SetSourceFile(string file) {
      this.sourceFile = file;
    }

    /// <summary>
    /// Builds a cache key from the string properties. Each non-empty value is written as
    /// "name=value;" in bag order, both parts are fed to the hasher, and the hasher's digest is
    /// appended at the end. For user="a" and timeout="30" the key is "user=a;timeout=30;" followed
    /// by the digest. The result is kept for the life of the instance.
    /// </summary>
    public string BuildConnectionString() {
      if (StringUtil.IsNullOrEmpty(this.connectionKey)) {
        Hasher128 hasher = new Hasher128();
        TextBuffer buffer = new TextBuffer();
        DictionaryEnumerator keys = this.connectionProperties.R();
        try {
          while (keys.XtN()) {
            string name = (string)keys.XtX();
            // These exclusions keep logging and presentation settings, underscore names, URL and
            // URI out of the key, so changing them does not make two otherwise equal connections
            // look different.
            if (StringUtil.IsNullOrEmpty(name) ||
                this.IsUnderscoreProperty(name) ||
                this.IsCacheKeyExcluded(name) ||
                StringUtil.Iq(name, "URL") ||
                StringUtil.Iq(name, "URI")) {
              continue;
            }
            object value = this.connectionProperties.J(name);
            // Non-string values and empty strings are skipped. This also keeps object-valued
            // entries, such as a views store, out of the key.
            if (!(value is string && !StringUtil.IsNullOrEmpty((string)value))) {
              continue;
            }
            buffer.Append(name).Append("=").Append((string)value).Append(";");
            hasher.WriteString(name);
            hasher.WriteString((string)value);
          }
          this.connectionKey = buffer.Append(hasher.GetDigestString()).ToString();
        } catch (Exception e) {
          // Any failure becomes a ProviderException with the "CoreException" code, and the key
          // stays uncomputed, so a later call tries again.
          throw new ProviderException("CoreException", StringUtil.sw(e), e);
        }
      }
      return this.connectionKey;
    }
    public void SetContextState(IKeyNameProvider provider) {
      this.keyNameProvider = provider;
    }

    public IKeyNameProvider GetContextState() {
      return this.keyNameProvider;
    }

    /// <summary>
    /// The registry is created with whatever GetLogger returns at that moment. That is why
    /// OpenInternal sets up the logger before RegisterFileUtilities.
    /// </summary>
    public IHandlerRegistry GetFileUtilities() {
      if (this.handlerRegistry == null) {
        this.handlerRegistry = new DisposableRegistry(this.GetLogger());
      }
      return this.handlerRegistry;
    }
    /// <summary>
    /// Built once from the source format options. The date-time and parameter formats fall back to
    /// library defaults; the date and time formats fall back to null.
    /// </summary>
    public EvdeFen.Sql.SourceDataTimeFormats GetTimeFormats() {
      if (this.timeFormats == null) {
        string dateTimeFormat = this.GetStringOption(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMATS.DateTimeFormat);
        string parameterFormat = this.GetStringOption(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, EvdeFen.Sql.QueryParameter.DEFAULTDATETIMEFORMATS.DateTimeFormatForQueryParameter);
        string dateFormat = this.GetStringOption(EvdeFen.Sql.DbOptions.SourceDateStringFormat, null);
        string timeFormat = this.GetStringOption(EvdeFen.Sql.DbOptions.SourceTimeStringFormat, null);
        this.timeFormats = new EvdeFen.Sql.SourceDataTimeFormats(dateTimeFormat, parameterFormat, dateFormat, timeFormat);
      }
      return this.timeFormats;
    }
    public EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext() {
      if (this.formulaContext == null) {
        this.formulaContext = new FormulaContext2(this, null, null);
      }
      return this.formulaContext;
    }

    /// <summary>
    /// The option is cast to string[], so an option of any other type makes the cast throw.
    /// </summary>
    public EvdeFen.Sql.NormalizationOption GetNormalization() {
      return EvdeFen.Sql.NormalizationOption.BuildNormalizationOption((string[]) this.GetDbOption(DbOptions.NormalizationOptions));
    }

    public EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder() {
      return FilterSpec.d;
    }

    internal MetadataSettings GetMetadataSettings() {
      this.metadataSettings.Load(this);
      return this.metadataSettings;
    }

    public CacheSettings2 GetSessionState() {
      return this.locator;
    }

    /// <summary>
    /// Starts from a clone of the built-in preset, so the shared preset is never changed. Both
    /// quote options must be set: "[" and "]" give the pattern "[{0}]". If only one is set, the
    /// preset's quoting stays as it is.
    /// </summary>
    internal EvdeFen.Sql.RebuildOptions GetRebuildOptions() {
      if (this.rebuildOptions == null) {
        this.rebuildOptions = EvdeFen.Sql.RebuildOptions.SQLite.Clone();
        string openQuote = GetStringOption(DbOptions.IdentifierOpenQuote, null);
        string closeQuote = GetStringOption(DbOptions.IdentifierCloseQuote, null);
        if (openQuote != null && closeQuote != null) {
          this.rebuildOptions.SetIdentifierQuotePattern(openQuote + "{0}" + closeQuote);
        }
      }
      return this.rebuildOptions;
    }
    /// <summary>
    /// Returns 15 seconds unless the Timeout property parses. A parse exception keeps 15.
    /// </summary>
    internal int GetTimeoutSeconds() {
      int timeout = 15;
      try {
        timeout = ValueParser.ParseInt(this.GetStringProperty("Timeout"));
      } catch (Exception) {
      }
      return timeout;
    }
    /// <summary>
    /// Returns "" when Location is unset. A file-scheme location passes through StringUtil.i, every
    /// location then passes through StringUtil.ie, and a null result becomes "".
    /// </summary>
    public string GetLocationPath() {
      string location = this.GetConnectionProperty("Location");
      if (StringUtil.IsNullOrEmpty(location)) {
        return "";
      }
      string scheme = StringUtil.@in(location);
      if (StringUtil.Iq("file", scheme)) {
        location = StringUtil.i(location);
      }
      location = StringUtil.ie(location);
      if (location != null) {
        return location;
      }
      return "";
    }

    /// <summary>
    /// An explicit UserDefinedViews property wins. Otherwise "UserDefinedViews.json" is combined
    /// with the location path. With no location the result stays null and is recomputed on each
    /// call; a path that is found is cached until ReleaseResources.
    /// </summary>
    public string GetUserDefinedViewsPath() {
      if (this.userDefinedViewsPath == null) {
        this.userDefinedViewsPath = this.GetConnectionProperty("UserDefinedViews");
        if (StringUtil.IsNullOrEmpty(this.userDefinedViewsPath)) {
          string location = this.GetLocationPath();
          if (StringUtil.IsNullOrEmpty(location)) {
            this.userDefinedViewsPath = null;
          } else {
            this.userDefinedViewsPath = StringUtil.o(location, "UserDefinedViews.json");
          }
        }
      }
      return this.userDefinedViewsPath;
    }
    /// <summary>
    /// QueryPassthrough, IsOffline and the log getters below read the cached MetadataSettings,
    /// loading them first. An unset or unparsable flag counts as false.
    /// </summary>
    public bool IsQueryPassthrough() {
      this.metadataSettings.Load(this);
      return this.metadataSettings.isQueryPassthrough.HasValue && this.metadataSettings.isQueryPassthrough.Value;
    }
    /// <summary>
    /// Defaults to verbosity 1 when neither the environment variable nor the Verbosity property
    /// supplies a value.
    /// </summary>
    public int GetLogVerbosity() {
      this.metadataSettings.Load(this);
      if (this.metadataSettings.logVerbosity.HasValue) {
        return this.metadataSettings.logVerbosity.Value;
      } else {
        return 1;
      }
    }
    public bool IsOffline() {
      this.metadataSettings.Load(this);
      return this.metadataSettings.isOffline.HasValue && this.metadataSettings.isOffline.Value;
    }
    /// <summary>
    /// Builds a new ConnectionSettings4 on every call. ReleaseResources uses one to check whether
    /// telemetry is disabled.
    /// </summary>
    public ConnectionSettings4 GetTransactionState() {
      return new ConnectionSettings4(this);
    }
    /// <summary>
    /// Maps an extension interface to the slot that LoadExtensions filled. Before open, or for any
    /// other type, the result is null, which callers such as GetTableTypeExtension take as a signal
    /// to use the built-in default.
    /// </summary>
    public object CreateInstance(Type type) {
      if (this.extensions == null) {
        return null;
      }
      if (type == typeof(EvdeFen.Sql.IDataTypeExtension)) {
        return this.extensions.dataTypes;
      }
      if (type == typeof(IProviderOptionsExtension)) {
        return this.extensions.providerOptions;
      }
      if (type == typeof(IFunctionResolver)) {
        return this.extensions.functionResolver;
      }
      if (type == typeof(IColumnSource)) {
        return this.extensions.bulkInfoColumns;
      }
      if (type == typeof(EvdeFen.Sql.ITableTypeExtension)) {
        return this.extensions.tableTypes;
      }
      if (type == typeof(IColumnLoader)) {
        return this.extensions.updateKeyProvider;
      }
      if (type == typeof(IColumnCollector)) {
        return this.extensions.deleteKeyProvider;
      }
      return null;
    }
    /// <summary>
    /// Only works when the metadata chain includes a MetadataCacheProxy; otherwise nothing happens.
    /// </summary>
    public void Reconnect() {
      IMetadataLoader loader = this.GetTableNotifier();
      if (loader != null) {
        loader.LoadIndexes();
      }
    }

    /// <summary>
    /// Empty catalog or schema arguments fall back to the connection's own names before the
    /// metadata cache loads relations for the table. Without a metadata cache in the chain, the
    /// call does nothing.
    /// </summary>
    public void SetCredentials(string catalog, string schema, string table) {
      string catalogName = StringUtil.IsNullOrEmpty(catalog) ? this.GetCatalogName() : catalog;
      string schemaName = StringUtil.IsNullOrEmpty(schema) ? this.GetSchemaName() : schema;
      IMetadataLoader loader = this.GetTableNotifier();
      if (loader != null) {
        loader.LoadRelations(new EvdeFen.Sql.SqlTable(catalogName, schemaName, table));
      }
    }

    /// <summary>
    /// Walks the metadata access chain from the outermost wrapper inward and returns the cache of
    /// the first MetadataCacheProxy it finds, or null if there is none.
    /// </summary>
    public IMetadataLoader GetTableNotifier() {
      for (EvdeFen.Sql.IDataAccess access = this.GetMetadataAccess(); access != null; access = access.GetNext()) {
        if (access is MetadataCacheProxy) {
          return ((MetadataCacheProxy)access).GetMetaCache();
        }
      }
      return null;
    }

    public EvdeFen.Sql.IDataTypeExtension GetDataTypeExtension() {
      return this.extensions == null ? null : this.extensions.dataTypes;
    }
    public IColumnSource GetBulkInfoColumns() {
      return this.extensions == null ? null : this.extensions.bulkInfoColumns;
    }
    public IKeyResolver GetCustomCapabilities() {
      return this.extensions == null ? null : this.extensions.customCapabilities;
    }
    
    /// <summary>
    /// Multi-schema sources use the location directly. Otherwise the schema becomes a sub-path
    /// through StringUtil.M. The exceptions are a null schema, the provider's built-in default
    /// schema name and the CustomizedDefaultSchemaName value, which all map to the location itself.
    /// </summary>
    internal string GetCatalogPath() {
      if (this.GetDbOptionFlag(DbOptions.SupportsMultipleSchemas)) {
        return this.GetLocationPath();
      }
      string schema = this.GetSchemaName();
      if (schema == null || StringUtil.Iq(schema, "GoogleAnalytics") || StringUtil.Iq(schema, this.GetConnectionProperty("CustomizedDefaultSchemaName"))) {
        return this.GetLocationPath();
      }
      return StringUtil.M(this.GetLocationPath(), schema, false);
    }
    /// <summary>
    /// Only sources that allow multiple schemas have a profile schema. The schema property wins;
    /// otherwise the profile property is used. When StringUtil.CC matches ".apip", the name is
    /// derived from the profile through StringUtil.a and StringUtil.CH, and the raw profile is used
    /// if that throws.
    /// </summary>
    internal string GetProfileSchema() {
      if (!this.GetDbOptionFlag(DbOptions.AllowMultipleSchemas)) {
        return "";
      }
      string schema = this.GetConnectionProperty("schema");
      if (schema == null || schema.Length <= 0) {
        string profile = this.GetConnectionProperty("profile");
        if (StringUtil.CC(profile, ".apip", true)) {
          try {
            schema = StringUtil.CH(StringUtil.a(profile), ".apip", "");
          } catch (Exception) {
            schema = profile;
          }
        } else {
          schema = profile;
        }
      }
      return schema;
    }
    /// <summary>
    /// The log file and log module getters turn an unset value into "", so callers only need an
    /// IsNullOrEmpty check.
    /// </summary>
    internal string GetLogFile() {
      this.metadataSettings.Load(this);
      if (this.metadataSettings.logFilePath != null) {
        return this.metadataSettings.logFilePath;
      }
      return "";
    }
    public string GetLogModules() {
      this.metadataSettings.Load(this);
      if (this.metadataSettings.logModules != null) {
        return this.metadataSettings.logModules;
      }
      return "";
    }
    internal bool IsUpperCaseIdentifiers() {
      return this.GetBoolSetting("UpperCaseIdentifiers", false);
    }
    /// <summary>
    /// Each group is a connection string stored in one property. The groups are applied in the
    /// fixed order other, applicationsettings, profilesettings, so a key set by a later group
    /// overwrites the same key from an earlier one. A non-string value in one of these properties
    /// makes the cast throw.
    /// </summary>
    internal void ApplySettingGroups() {
      if (this.connectionProperties.ContainsKey("other")) {
        this.ApplySettingsString((string)this.connectionProperties.J("other"));
      }
      if (this.connectionProperties.ContainsKey("applicationsettings")) {
        this.ApplySettingsString((string)this.connectionProperties.J("applicationsettings"));
      }
      if (this.connectionProperties.ContainsKey("profilesettings")) {
        this.ApplySettingsString((string)this.connectionProperties.J("profilesettings"));
      }
    }

    /// <summary>
    /// Parsed keys are applied through SetConnectionPropertyValue, so the catalog and schema
    /// aliasing, the user and password handling, and the metadata invalidation apply to them as
    /// well.
    /// </summary>
    internal void ApplySettingsString(string settings) {
      ColumnIndex parsed = ProviderHelpers.ParseConnectionString(settings);
      DictionaryEnumerator keys = parsed.C();
      while (keys.XtN()) {
        string name = (string)keys.XtX();
        this.SetConnectionPropertyValue(name, (string)parsed.T(name));
      }
    }
    internal string GetInstanceId() {
      return this.instanceId;
    }
    /// <summary>
    /// Values are read through ProviderHelpers with null as the default. Unset or empty variables
    /// are not logged.
    /// </summary>
    public void LogEnvironmentVariable(string name) {
      string value = ProviderHelpers.GetEnvironmentVariableOrDefault(name, null, null);
      if (!StringUtil.IsNullOrEmpty(value)) {
        this.LogEvent(1, LogEntry2.InfoConnect, MessageCatalog.Format("Environment Variable: {0}={1}", new object[] { name, value }), new object[0]);
      }
    }

    /// <summary>
    /// Despite its name, builds a connection string from the bag. Flags 8193 are bits 1 and 8192 of
    /// ConnectionStringBuilder: names are sorted and non-string values are left out.
    /// GetCacheSettings parses this string.
    /// </summary>
    public string GetDateFormat() {
      ProviderConnection.ConnectionStringBuilder builder = new ProviderConnection.ConnectionStringBuilder(this);
      int flags = 8193;
      builder.SetFlags(flags);
      return builder.Build2();
    }

    public string GetMaskedConnectionString() {
      return this.MaskConnectionString(null);
    }

    /// <summary>
    /// HideConnectionStringInLog replaces the whole string. Otherwise flags 8449 sort the names,
    /// drop underscore names and leave out non-string values. With
    /// MaskSensitiveConnectionProperties (default true), bits 16 and 32 mask secret and password
    /// values, 1024 drops rtk and oemkey, and 4096 drops hidden properties. A null argument formats
    /// this connection's bag; a string argument is parsed first.
    /// </summary>
    public string MaskConnectionString(string connectionString) {
      if (this.GetBoolSetting("HideConnectionStringInLog", false)) {
        return "***connection string masked***";
      }
      bool maskSensitive = this.GetBoolSetting("MaskSensitiveConnectionProperties", true);
      int flags = 8449;
      if (maskSensitive) {
        flags |= 16 | 32 | 1024 | 4096;
      }
      ProviderConnection.ConnectionStringBuilder builder;
      if (connectionString == null) {
        builder = new ProviderConnection.ConnectionStringBuilder(this);
      } else {
        builder = new ProviderConnection.ConnectionStringBuilder(this, connectionString);
      }
      builder.SetFlags(flags);
      return builder.Build2();
    }
    /// <summary>
    /// Flags 2817 sort the names and drop underscore names, cache-key-excluded names and
    /// IsSkippedProperty names. With initiateoauth set to OFF, the names from GetNoKeys go on the
    /// builder's excluded list. Build2 writes out every bag name on that list before applying the
    /// flag checks.
    /// </summary>
    public string GetOAuthConnectionString() {
      ProviderConnection.ConnectionStringBuilder builder = new ProviderConnection.ConnectionStringBuilder(this);
      int flags = 2817;
      builder.SetFlags(flags);
      if (StringUtil.Iq("OFF", this.GetConnectionProperty("initiateoauth"))) {
        string [] names = ProviderSettings.GetNoKeys();
        foreach (string name in names) {
          builder.AddExcludedName(name);
        }
      }
      return builder.Build2();
    }
    public string GetDefaultLocation() {
      return this.locator.ResolveCacheFile();
    }
    /// <summary>
    /// Returns tables first, then views, each queried through QueryTables with the same flags.
    /// Suppressed is false, so the two parts keep their order and are not sorted together.
    /// </summary>
    public TableInfoCollection ListAllTables(string catalog, string schema, string table, bool includeHidden) {
      ReadFlags flags = new ReadFlags();
      flags.AllowNull = this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
      flags.Cacheable = includeHidden;
      flags.Suppressed = false;
      try {
        TableInfoCollection tables = new TableInfoCollection();
        tables.AddRange(this.GetTableInfos(catalog, schema, table, flags));
        tables.AddRange(this.GetViewInfos(catalog, schema, table, flags));
        return tables;
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }

    /// <summary>
    /// A loaded provider options extension answers every option, even with null, and the global
    /// configuration is then not consulted. Without that extension, AppConfig.l answers.
    /// </summary>
    public object GetDbOption(DbOptions option) {
      if (this.extensions != null) {
        IProviderOptionsExtension providerOptions = this.extensions.providerOptions;
        if (providerOptions != null) {
          return providerOptions.GetConfig(option);
        }
      }
      return AppConfig.l.GetConfigAsObject(option);
    }

    public string GetDbOptionString(DbOptions option) {
      return this.GetStringOption(option, "");
    }
    /// <summary>
    /// A string is returned as is, and a string array is joined by StringUtil.CI with ",". Any
    /// other value, null included, gives the default.
    /// </summary>
    public string GetStringOption(DbOptions option, string defaultValue) {
      object value = this.GetDbOption(option);
      if (value is string) {
        return (string)value;
      }
      if (value is string[]) {
        return StringUtil.CI(",", (string[])value, true);
      }
      return defaultValue;
    }

    /// <summary>
    /// Only a real string[] is returned; any other stored type yields the empty-array default.
    /// </summary>
    public string[] GetDbOptionStringArray(DbOptions option) {
      return this.GetListOption(option, new string[0]);
    }

    public string[] GetListOption(DbOptions option, string[] defaultValue) {
      object value = this.GetDbOption(option);
      if (value is string[]) {
        return (string[])value;
      }
      return defaultValue;
    }

    public bool GetDbOptionFlag(DbOptions option) {
      return this.GetBoolOption(option, false);
    }

    /// <summary>
    /// The typed getters only unbox a value of the exact type. An option stored as the string
    /// "true", for example, makes GetBoolOption return the default, not true.
    /// </summary>
    public bool GetBoolOption(DbOptions option, bool defaultValue) {
      object value = this.GetDbOption(option);
      if (value is bool) {
        return (bool)value;
      }
      return defaultValue;
    }

    public int GetIntOption(DbOptions option, int defaultValue) {
      object value = this.GetDbOption(option);
      if (value is int) {
        return (int)value;
      }
      return defaultValue;
    }

    public object GetOption(DbOptions option) {
      return this.GetDbOption(option);
    }

    /// <summary>
    /// Only null is replaced; a false or zero value is returned as is.
    /// </summary>
    public object GetDbOptionValueOr(DbOptions option, object defaultValue) {
      object value = this.GetDbOption(option);
      if (value == null) {
        return defaultValue;
      }
      return value;
    }

    /// <summary>
    /// Double-checked locking builds the shared map once. The unlocked read avoids taking the lock
    /// after setup, and the second read inside the lock stops two threads from both building the
    /// map. The field is assigned only after the map is complete.
    /// </summary>
    public bool IsFeatureEnabled(string feature) {
      if (ProviderConnection.featureMap == null) {
        lock (ProviderConnection.featureLock) {
          if (ProviderConnection.featureMap == null) {
            KeyValueMap<string, bool> features = new KeyValueMap<string, bool>();
            string [] keywords = StringUtil.x(ProviderSettings.GetKeywordList(), true, ",", true);
            if (keywords != null) {
              foreach (string keyword in keywords) {
                features.x(keyword, true);
              }
            }
            ProviderConnection.featureMap = features;
          }
        }
      }
      // Whether a feature counts as present is decided by featureMap.ContainsKey for the given
      // text; the keyword list was split by StringUtil.x.
      return featureMap.ContainsKey(feature);
    }
    public bool IsReservedWord(string word) {
      return StringUtil.Im(ProviderSettings.GetComparisonOperators(), word);
    }
    public ProviderConnection GetPool() {
      return this;
    }
    /// <summary>
    /// Read-only connections refuse any batch. If the BatchOperationMode option is "General", the
    /// result is a LoggedBatchManager. Otherwise, a BatchControl is used when GetBatchModes lists
    /// the bulk mode for the statement's kind, and a BatchOperationManager in every other case. An
    /// insert with modes {"BULK_INSERT"} gets a BatchControl, while an update with the same modes
    /// gets a BatchOperationManager.
    /// </summary>
    public EvdeFen.Sql.IBatchOperationMgr CreateBatchOperation(EvdeFen.Sql.SqlStatement statement) {
      if (this.GetBoolSetting("readonly", false)) {
        throw ErrorFactory.Y("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
      }
      EvdeFen.Sql.IBatchOperationMgr manager;
      if (StringUtil.Iq("General", this.GetDbOptionString(DbOptions.BatchOperationMode))) {
        manager = new LoggedBatchManager(this);
      } else {
        string[] modes = this.GetBatchModes(statement);
        bool bulk = false;
        if (modes != null && modes.Length != 0) {
          if (statement is EvdeFen.Sql.SqlInsertStatement) {
            if (StringUtil.Im(modes, "BULK_INSERT")) {
              bulk = true;
            }
          } else if (statement is EvdeFen.Sql.SqlUpdateStatement) {
            if (StringUtil.Im(modes, "BULK_UPDATE")) {
              bulk = true;
            }
          } else if (statement is EvdeFen.Sql.SqlDeleteStatement) {
            if (StringUtil.Im(modes, "BULK_DELETE")) {
              bulk = true;
            }
          } else if (statement is EvdeFen.Sql.SqlUpsertStatement && StringUtil.Im(modes, "BULK_UPSERT")) {
            bulk = true;
          }
        }
        if (bulk) {
          manager = new BatchControl(this);
        } else {
          manager = new BatchOperationManager(this);
        }
      }
      // Managers that support paging get page sizes for slots 1 and 2, computed by QueryTracker.Y
      // for this connection.
      if (manager is IPageSizer) {
        ((IPageSizer)manager).SetPageSize(1, QueryTracker.Y(this, 1));
        ((IPageSizer)manager).SetPageSize(2, QueryTracker.Y(this, 2));
      }
      return manager;
    }

    /// <summary>
    /// With a custom capabilities extension, the modes come from that extension for the statement's
    /// table. A missing catalog or schema is filled from the properties named by the
    /// CatalogProperty and SchemaProperty options, and a statement without a table yields null.
    /// Without the extension, the modes come from the keyword features bulkinsert, bulkupdate,
    /// bulkdelete and bulkupsert.
    /// </summary>
    public string[] GetBatchModes(EvdeFen.Sql.SqlStatement statement) {
      string[] modes = null;
      IKeyResolver resolver = this.GetCustomCapabilities();
      if (resolver != null) {
        if (statement != null && statement.GetTable() != null) {
          EvdeFen.Sql.SqlTable table = statement.GetTable();
          string catalog = table.GetCatalog();
          if (StringUtil.IsNullOrEmpty(catalog)) {
            string catalogProperty = GetStringOption(DbOptions.CatalogProperty, null);
            if (!StringUtil.IsNullOrEmpty(catalogProperty)) {
              catalog = GetConnectionProperty(catalogProperty);
            }
          }
          string schema = table.GetSchema();
          if (StringUtil.IsNullOrEmpty(schema)) {
            string schemaProperty = GetStringOption(DbOptions.SchemaProperty, null);
            if (!StringUtil.IsNullOrEmpty(schemaProperty)) {
              schema = GetConnectionProperty(schemaProperty);
            }
          }
          modes = resolver.ResolveKeys(catalog, schema, table.GetName());
        }
      } else {
        ItemList2<string> bulkModes = new ItemList2<string>();
        if (this.IsFeatureEnabled("bulkinsert")) {
          bulkModes.Add("BULK_INSERT");
        }
        if (this.IsFeatureEnabled("bulkupdate")) {
          bulkModes.Add("BULK_UPDATE");
        }
        if (this.IsFeatureEnabled("bulkdelete")) {
          bulkModes.Add("BULK_DELETE");
        }
        if (this.IsFeatureEnabled("bulkupsert")) {
          bulkModes.Add("BULK_UPSERT");
        }
        modes = bulkModes.T();
      }
      return modes;
    }

    /// <summary>
    /// Despite its name, returns the permission mask, not an id.
    /// </summary>
    public uint GetConnectionId() {
      return this.permissions;
    }

    /// <summary>
    /// True when any requested bit is granted. A request for two bits passes when either one is
    /// set, and a request for 0 always fails.
    /// </summary>
    public bool HasPermission(uint permission) {
      return (this.permissions & permission) != 0;
    }

    /// <summary>
    /// ProviderHelpers.ParseTypeCode turns each comma-separated operation name into a mask, with
    /// AllMask as its fallback. The first name with no granted bit throws. The error names
    /// operationName, not the item that failed.
    /// </summary>
    public void CheckPermissions(string operations, string operationName) {
      if (operations != null) {
        foreach (string operation in StringUtil.Yd(operations, ",")) {
          UInt32 permission = ProviderHelpers.ParseTypeCode(operation, OperationNames.AllMask);
          if (!this.HasPermission(permission)) {
            throw ErrorFactory.Y("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[] { operationName });
          }
        }
      }
    }
    /// <summary>
    /// Parsed once from PseudoColumns and reset by ReleaseResources, so a changed property takes
    /// effect after the next open.
    /// </summary>
    public PseudoColumnFilter GetPseudoColumns() {
      if (this.pseudoColumnFilter == null) {
        string pseudoColumns = this.GetConnectionProperty("PseudoColumns");
        this.pseudoColumnFilter = PseudoColumnFilter.Parse(pseudoColumns);
      }
      return this.pseudoColumnFilter;
    }
    /// <summary>
    /// The fixed list is used as is unless QueryPassthrough is on. In that case the global
    /// SQLKeywords setting replaces it, with the fixed list as the fallback.
    /// </summary>
    internal string GetSqlKeywords() {
      string keywords = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
      if (this.IsQueryPassthrough()) {
        keywords = AppConfig.l.GetConfigAsString(DbOptions.SQLKeywords, keywords);
      }
      return keywords;
    }
    /// <summary>
    /// Built only when ShowAPICallColumn is on, from the rows of the sys_extensionColumns.rsd
    /// object found by the engine context. If the object is missing, or the rows' tG is not
    /// positive, the field stays null and the lookup repeats on later calls. A result that is built
    /// stays cached for the instance.
    /// </summary>
    internal ColumnInfoCollection GetApiCallColumns() {
      if (this.GetBoolSetting("ShowAPICallColumn", false) && this.apiCallColumns == null) {
        EngineContext context = this.GetEngineContext();
        ObjectLocation location = context.ResolveObject("sys_extensionColumns.rsd");
        if (location != null) {
          ItemList2<ConnectionProperties2> rows = context.GetObjectInfo(location);
          if (rows.tG() > 0) {
            this.apiCallColumns = TypeNames.LZ(rows, this);
          }
        }
      }
      return this.apiCallColumns;
    }
    /// <summary>
    /// includeHidden becomes Batch and includeExtra becomes Trace. There is no expansion across
    /// tables, and no API call columns are added.
    /// </summary>
    internal ColumnInfoCollection GetColumnCollection(string catalog, string schema, string table, bool includeHidden, bool includeExtra) {
      ExecFlags flags = new ExecFlags();
      flags.Retry = false;
      flags.Batch = includeHidden;
      flags.Trace = includeExtra;
      try {
        return new ColumnInfoCollection(this.GetColumnInfos(catalog, schema, table, flags));
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }
    /// <summary>
    /// Writable follows includeHidden, and sorting follows the global SortProcedures setting
    /// (default true). Errors are wrapped as ConnectionException.
    /// </summary>
    internal ProcedureInfoCollection ListProcedures(string catalog, string schema, string procedure, bool includeHidden) {
      UpdateFlags flags = new UpdateFlags();
      flags.Active = false;
      flags.Writable = includeHidden;
      flags.Pending = AppConfig.l.GetConfigAsBoolean(DbOptions.SortProcedures, true);
      try {
        return new ProcedureInfoCollection(this.QueryProcedures(catalog, schema, procedure, flags));
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
    }
    /// <summary>
    /// Empty values become null, so callers and SetOrRemove treat a property set to empty the same
    /// as an unset one.
    /// </summary>
    protected internal string GetCacheCatalog() {
      string catalog = this.GetConnectionProperty("cachecatalog");
      if (!StringUtil.IsNullOrEmpty(catalog)) {
        return catalog;
      }
      return null;
    }
    protected internal string GetCacheSchema() {
      string schema = this.GetConnectionProperty("cacheschema");
      if (!StringUtil.IsNullOrEmpty(schema)) {
        return schema;
      }
      return null;
    }
    /// <summary>
    /// Ends a connection. It sends the telemetry report unless telemetry is disabled, resets or
    /// closes every per-connection helper, then replaces the property bag and resets the cached
    /// fields. The report goes first because it still reads the old properties. A new open
    /// therefore needs all properties set again.
    /// </summary>
    internal void ReleaseResources() {
      if (!this.GetTransactionState().TelemetryDisabled()) {
        VersionChecker checker = ProviderSettings.GetLicenseStatus();
        if (checker != null) {
          checker.SendReport(this, 3);
        }
      }
      this.GetEventHub().Reset();
      this.locator.ReleaseAll();
      if (this.handlerRegistry != null) {
        this.handlerRegistry.ClearHandlers();
      }
      if (this.connectionFactory != null) {
        this.connectionFactory.DisconnectAll();
      }
      if (this.queryTextBuilder != null) {
        this.queryTextBuilder.ResetBuilder();
      }
      if (this.dataAccessFactory != null) {
        this.dataAccessFactory.CloseAll();
      }
      // Clears the slots that IteratorPageResult holds for this connection before the bag and the
      // access are dropped.
      IteratorPageResult.ClearConnectionSlots(this);
      // A new empty bag replaces the old one instead of clearing it, so anything still holding the
      // old bag keeps its entries.
      this.connectionProperties = new KeyValueMap<string, object>();
      this.pseudoColumnFilter = null;
      this.isOpen = false;
      this.transportConnected = false;
      this.dataAccess = null;
      this.dataAccessFactory = null;
      this.logConverter = null;
      this.traceConverter = null;
      this.connectionFactory = null;
      // Permissions go back to all bits, so a reopened connection starts unrestricted until
      // LoadPermissions runs again.
      this.permissions = uint.MaxValue;
      this.metadataHelper = null;
      this.catalogName = null;
      this.schemaName = null;
      this.userDefinedViewsPath = null;
      this.hiddenProperties = null;
      this.overrides = null;
    }
    public virtual IRowLocator GetStatementCache() {
      return new StatementFactory();
    }
    /// <summary>
    /// Normalizes the Location property during open. HTTP locations are left untouched. When the
    /// location equals the provider's DefaultLocation (after StringUtil.ie) and StringUtil.C is
    /// false for it, StringUtil.U is tried on the default, and the location is emptied if that
    /// throws. The result is written back to Location.
    /// </summary>
    internal void ApplyLocation() {
      string location = this.GetLocationPath();
      string scheme = StringUtil.@in(location);
      if (StringUtil.Iq("http", scheme)) {
        return;
      }
      bool isDefaultLocation = false;
      string defaultLocation = ProviderSettings.GetPropertyValue("DefaultLocation");
      defaultLocation = StringUtil.ie(defaultLocation);
      if (!StringUtil.IsNullOrEmpty(location) && location.Equals(defaultLocation)) {
        isDefaultLocation = true;
      }
      if (isDefaultLocation && !StringUtil.C(location)) {
        try {
          StringUtil.U(defaultLocation);
        } catch (Exception) {
          location = "";
        }
      }
      this.SetConnectionPropertyValue("Location", location);
      string catalogPath = this.GetCatalogPath();
      // The catalog path replaces the location only when multiple schemas are allowed and
      // StringUtil.Ip does not accept it against the location.
      bool useCatalogPath = this.GetDbOptionFlag(DbOptions.AllowMultipleSchemas) && !StringUtil.Ip(catalogPath, location);
      if (!StringUtil.IsNullOrEmpty(location)) {
        // Only for the default location, StringUtil.U is applied to the directory from
        // StringUtil.Hp when StringUtil.C is false for it. Other locations are left as given.
        string directory = StringUtil.Hp(useCatalogPath ? catalogPath : location);
        if (!StringUtil.C(directory)) {
          if (isDefaultLocation) {
            StringUtil.U(directory);
          }
        }
      }
    }
    /// <summary>
    /// Throws when StringUtil.C accepts the user-defined views path while QueryPassthrough is on.
    /// </summary>
    internal void ValidateUserDefinedViews() {
      string viewsPath = this.GetUserDefinedViewsPath();
      if (viewsPath != null && StringUtil.C(viewsPath) && this.IsQueryPassthrough()) {
        throw ErrorFactory.Y("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", new object[] { viewsPath });
      }
    }
    /// <summary>
    /// Runs the open steps in dependency order, each later step reading state that earlier ones
    /// built. isOpen is set only after every step succeeds.
    /// </summary>
    private void OpenInternal() {
      // Extensions load first because GetDbOption consults the provider options extension, and
      // every later option read depends on that.
      this.LoadExtensions();
      // Setting groups are expanded before anything else reads properties, so their values are
      // visible to every following step.
      this.ApplySettingGroups();
      if (this.GetBoolSetting("EnableFIPSMode", false)) {
        ProviderSettings.EnableFipsCompliance();
      }
      // The current culture comes from ClientCulture (default "Current"), and the invariant
      // culture from culture or the CultureName option. Converters created later pick these up.
      this.connectionSettings.SetCurrentCulture(this.GetClientCulture());
      this.connectionSettings.SetInvariantCulture(this.GetCulture());
      // Location is fixed before the views check and the runtime settings, because both can depend
      // on the location path.
      this.ApplyLocation();
      this.ValidateUserDefinedViews();
      // Runtime settings are applied after the groups, so their values overwrite group values.
      // Dynamic properties then fill only the keys that are still missing.
      this.LoadRuntimeSettings();
      this.LoadDynamicProperties();
      // A shared token store factory takes precedence. The store is selected by an explicit
      // TokenStoreContext property, or else by the external token that ResolveTokenStoreContext
      // finds. Without the factory, a CachedResolver over the configured locations is built.
      if (ProviderConnection.tokenStoreFactory != null) {
        string context = this.GetStringProperty("TokenStoreContext");
        if (StringUtil.IsNullOrEmpty(context)) {
          context = this.ResolveTokenStoreContext();
        }
        this.tokenStore = ProviderConnection.tokenStoreFactory.GetStore2(context);
      } else {
        this.tokenStore = this.CreateTokenStore();
      }
      // Created after all property sources are applied, because the factory fixes its wrapper
      // masks, such as the user-defined views bit, in its constructor.
      this.dataAccessFactory = new DataAccessFactory(this);
      this.locator.Initialize();
      this.functionResolver.InitializeOptions();
      this.dialect = this.CreateDialect();
      // Permissions load before the logger because LoadPermissions can refuse a log file target,
      // which aborts the open before any log file is created.
      this.LoadPermissions();
      this.LoadValueModes();
      this.InitializeLogger();
      // Runs after InitializeLogger because the handler registry captures the logger when
      // GetFileUtilities first creates it.
      this.RegisterFileUtilities();
      this.EnsureDataAccess();
      // Logs only the override values given through SetOverrides, and only when a logger exists.
      this.LogConnectionProperties();
      // TransportConnectOnOpen (default true) connects the primary access and then caches the
      // default catalog and schema, which needs a working connection. When it is false, those
      // names stay uncached and are resolved on each call.
      if (this.GetBoolSetting("TransportConnectOnOpen", true)) {
        this.Connect();
        this.ResolveDefaultCatalogAndSchema();
      }
      this.ApplyCustomFunctions();
      this.LoadProfile();
      // The connection is marked open last. From then on, SetConnectionProperty ignores changes to
      // normal properties.
      this.isOpen = true;
    }

    public void SetOverrides(ColumnIndex values) {
      this.overrides = values;
    }

    /// <summary>
    /// Most property writes go through here. The key is StringUtil.aw of the name with all
    /// whitespace removed. A null value stores nothing but still invalidates the cached settings.
    /// When the key matches the provider's catalog or schema property name, the value is also
    /// stored under "catalog" or "schema", so later code can read one fixed name.
    /// </summary>
    public void SetConnectionPropertyValue(string name, object value) {
      string key = StringUtil.aw(name);
      key = this.whitespacePattern.Replace(key, string.Empty);
      if (value != null) {
        string catalogProperty = this.GetDbOptionString(DbOptions.CatalogProperty);
        string schemaProperty = this.GetDbOptionString(DbOptions.SchemaProperty);
        if (!StringUtil.IsNullOrEmpty(catalogProperty) && StringUtil.Iq(key, catalogProperty)) {
          this.connectionProperties.x("catalog", value);
        } else if (!StringUtil.IsNullOrEmpty(schemaProperty) && StringUtil.Iq(key, schemaProperty)) {
          this.connectionProperties.x("schema", value);
        }
        // These checks use the name as passed, not the normalized key. "uid" or "user" store the
        // value under "user" and under the given name; "pwd" or "password" store it under
        // "password" and the given name. Empty values are ignored.
        // SetConnectionPropertyValue("uid", "bob") stores user=bob and uid=bob, while "UID" falls
        // through to the general branch.
        if (name.Equals("uid") || name.Equals("user")) {
          if (!"".Equals(value)) {
            this.connectionProperties.x("user", value);
            this.connectionProperties.x(name, value);
          }
        } else if (name.Equals("pwd") || name.Equals("password")) {
          if (!"".Equals(value)) {
            this.connectionProperties.x("password", value);
            this.connectionProperties.x(name, value);
          }
        } else {
          this.connectionProperties.x(key, value);
        }
      }
      // Underscore keys are internal and do not affect MetadataSettings, so only other keys force
      // a reload.
      if (!key.StartsWith("_")) {
        this.metadataSettings.Invalidate();
      }
    }

    /// <summary>
    /// These predicates compare the name with a key list from ProviderSettings through
    /// StringUtil.Iq. ConnectionStringBuilder uses masked names for bit 16, password names for bit
    /// 32, skipped names for bit 2048 and hidden names for bit 4096.
    /// </summary>
    public virtual bool IsMaskedConnectionProperty(string name) {
      string [] keys = ProviderSettings.GetSecretKeys();
      for (int i = 0; i < keys.Length; i++) {
        if (StringUtil.Iq(name, keys[i])) {
          return true;
        }
      }
      return false;
    }

    public virtual bool IsEncryptedProperty(string name) {
      string [] keys = ProviderSettings.GetPasswordKeys();
      for (int i = 0; i < keys.Length; i++) {
        if (StringUtil.Iq(name, keys[i])) {
          return true;
        }
      }
      return false;
    }

    public virtual bool IsSkippedProperty(string name) {
      string [] keys = ProviderSettings.GetOAuthTokenKeys();
      for (int i = 0; i < keys.Length; i++) {
        if (StringUtil.Iq(name, keys[i])) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// HideProperties always hides itself. The list it names is split on commas once and cached
    /// until ReleaseResources, so a change to HideProperties after the first call takes effect only
    /// after that.
    /// </summary>
    public virtual bool IsHiddenProperty(string name) {
      if (StringUtil.Iq("HideProperties", name)) {
        return true;
      } else {
        if (this.hiddenProperties == null) {
          string hidden = this.GetConnectionProperty("HideProperties");
          if (!StringUtil.IsNullOrEmpty(hidden)) {
            this.hiddenProperties = StringUtil.Yd(hidden, ",");
          } else {
            this.hiddenProperties = new string[0];
          }
        }
        return StringUtil.IG(this.hiddenProperties, name) > -1;
      }
    }

    public virtual bool IsOAuthProperty(string name) {
      string [] keys = ProviderSettings.GetNoKeys();
      for (int i = 0; i < keys.Length; i++) {
        if (StringUtil.Iq(name, keys[i])) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Fixed logging and presentation names, plus the provider's CacheKeyProperties option, are
    /// excluded from the cache key and, with flag 512, from built connection strings.
    /// </summary>
    public virtual bool IsCacheKeyExcluded(string name) {
      if (StringUtil.Iq("Logfile", name) ||
          StringUtil.Iq("LogPrefix", name) ||
          StringUtil.Iq("Verbosity", name) ||
          StringUtil.Iq("schemacacheduration", name) ||
          StringUtil.Iq("HideProperties", name) ||
          StringUtil.Iq("CustomizedLog", name) ||
          StringUtil.Iq("Other", name)) {
        return true;
      }
      string [] keys = this.GetDbOptionStringArray(DbOptions.CacheKeyProperties);
      for (int i = 0; keys != null && i < keys.Length; i++) {
        if (StringUtil.Iq(name, keys[i])) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// rtk and oemkey count as internal, so flag 1024 drops them.
    /// </summary>
    public virtual bool IsInternalProperty(string name) {
      if (StringUtil.Iq("rtk", name) || StringUtil.Iq("oemkey", name)) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Names whose first character is '_' are internal; null and empty names are not.
    /// </summary>
    public bool IsUnderscoreProperty(string name) {
      if (name != null && name.Length >= 1 && name[0] == '_') {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Returns 0 when the type is one of the extension's table types and 1 for anything else, so
    /// QueryTables treats every non-table type as a view type.
    /// </summary>
    public int GetTableTypeIndex(string tableType) {
      EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
      string [] tableTypes = types.GetTableTypes();
      foreach (string type in tableTypes) {
        if (StringUtil.Iq(type, tableType)) {
          return 0;
        }
      }
      return 1;
    }
    /// <summary>
    /// Logs each override at level 2 unless it is hidden. Values whose names StringSlicer.o matches
    /// with "other" hold a nested connection string and are masked as a whole. Other values pass
    /// through StringUtil.CO with the sensitive key list.
    /// </summary>
    private void LogConnectionProperties() {
      if (this.overrides != null && this.logger != null) {
        DictionaryEnumerator keys = this.overrides.C();
        while (keys.XtN()) {
          string name = (string)keys.XtX();
          if (!this.IsHiddenProperty(name)) {
            object value = this.overrides.T(name);
            string text = value == null ? "" : StringUtil.@as(value);
            if (name != null && StringSlicer.o(name, "other")) {
              text = this.MaskConnectionString(text);
            }
            this.LogEvent(2, LogEntry2.InfoConnect, "Connection Property: {0} = {1}", name, StringUtil.CO(name, text, ProviderSettings.GetSensitiveKeys()));
          }
        }
      }
    }
    /// <summary>
    /// Runs during open, before isOpen is set. On a non-real, single-catalog source with no catalog
    /// property and ReturnCatalog on, GetCatalogs synthesizes an entry from GetCatalogName, which
    /// still resolves defaults at this point, so that default is stored as "catalog". The schema
    /// follows the same path through GetSchemas. Both names are then resolved with explicitOnly
    /// true and cached.
    /// </summary>
    private void ResolveDefaultCatalogAndSchema() {
      if (this.GetConnectionProperty("catalog") == null && !this.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false)) {
        CatalogInfo[] catalogs = this.GetCatalogs();
        if (catalogs != null && catalogs.Length != 0) {
          // A null catalog name stores nothing, because SetConnectionPropertyValue ignores null
          // values.
          this.SetConnectionPropertyValue("catalog", catalogs[0].GetCatalogName());
        }
      }
      if (this.GetConnectionProperty("schema") == null && !this.GetBoolOption(DbOptions.SupportsMultipleSchemas, false)) {
        SchemaInfo[] schemas = this.GetSchemas(this.GetCatalogName());
        if (schemas != null && schemas.Length != 0) {
          this.SetConnectionPropertyValue("schema", schemas[0].GetSchemaName());
        }
      }
      this.catalogName = this.ResolveCatalogName(true);
      this.schemaName = this.ResolveSchemaName(true);
    }
    private void InitializeLogger() {
      try {
        this.logger = null;
        string logFile = this.GetLogFile();
        string modules = this.GetLogModules();
        int verbosity = this.GetLogVerbosity();
        string prefix = this.GetConnectionProperty("LogPrefix");
        object customLog = this.ResolveProperty("CustomizedLog");
        if (StringUtil.IsNullOrEmpty(logFile) && this.logSink != null) {
          logFile = "SINKEVENT://" + this.GetInstanceId();
        }
        if (customLog != null && !(customLog is string)) {
          logFile = "CUSTOM://";
          customLog = new WriteLogProxy(customLog);
        } else {
          customLog = null;
        }
        if (!StringUtil.IsNullOrEmpty(logFile)) {
          ModuleLogger moduleLogger;
          // With a sink, the logfile and verbosity properties are rewritten, the latter from the
          // Verbosity property with 3 passed as the StringUtil.Kh default. These writes invalidate
          // MetadataSettings, but the logger below still uses the verbosity that was read before
          // them.
          if (this.logSink != null) {
            this.SetConnectionPropertyValue("logfile", logFile);
            int sinkVerbosity = StringUtil.Kh(this.GetConnectionProperty("Verbosity"), 3);
            this.SetConnectionPropertyValue("verbosity", StringUtil.ay(sinkVerbosity));
          }
          // The handle is acquired with the target, the verbosity read above, and the size and
          // count limits. The connection id tags every line, with "NO_ID" used when the id is
          // missing.
          moduleLogger = new ModuleLogger(LogHandle.Acquire(logFile, verbosity, this.GetMaxLogFileSize(), this.GetMaxLogFileCount()), (this.GetUserConnectionId() == null ? "NO_ID" : this.GetUserConnectionId()));
          moduleLogger.WriteText("GoogleAnalytics");
          moduleLogger.WriteEvent(this.logSink);
          moduleLogger.SetWriter((WriteLogProxy)customLog);
          moduleLogger.SetFilters(modules);
          moduleLogger.Report(StringUtil.IsNullOrEmpty(prefix) ? null : prefix);
          this.logger = moduleLogger;
        }
        // The chosen target is written back to Logfile, so GetLogFile and the masked connection
        // string both show it.
        if (logFile != null && !logFile.Equals(this.GetConnectionProperty("Logfile"))) {
          this.SetConnectionPropertyValue("Logfile", logFile);
        }
      } catch (Exception) {
      }
    }
    /// <summary>
    /// Registers file options under the name "fileutil", built from the OAuthEncryptKey value and
    /// the EncryptTempFiles setting (default false).
    /// </summary>
    private void RegisterFileUtilities() {
      bool encrypt = this.GetBoolSetting("EncryptTempFiles", false);
      string encryptKey = this.GetConnectionProperty("OAuthEncryptKey");
      this.GetFileUtilities().RegisterHandler("fileutil", new FileUtilitiesOptions(encryptKey, encrypt));
    }
    /// <summary>
    /// Relative log file paths are resolved against this: the location when it is set, else the
    /// process's current directory.
    /// </summary>
    private string GetWorkingDirectory() {
      string location = this.GetLocationPath();
      if (!StringUtil.IsNullOrEmpty(location)) {
        return location;
      }
      return System.IO.Directory.GetCurrentDirectory();
    }
    private CultureInfo GetClientCulture() {
      string culture = this.GetConnectionProperty("ClientCulture");
      if (StringUtil.IsNullOrEmpty(culture)) {
        culture = "Current";
      }
      return CoreTypeConverter.GetCultureOrCurrent(culture);
    }

    private CultureInfo GetCulture() {
      string culture = this.GetConnectionProperty("culture");
      if (StringUtil.IsNullOrEmpty(culture)) {
        culture = this.GetDbOptionString(DbOptions.CultureName);
      }
      return CoreTypeConverter.GetCultureOrInvariant(culture);
    }

    private string GetMaxLogFileSize() {
      return this.GetConnectionProperty("maxlogfilesize");
    }

    /// <summary>
    /// -1 is passed as the default to GetIntSetting when maxlogfilecount is unset.
    /// </summary>
    private int GetMaxLogFileCount() {
      return this.GetIntSetting("maxlogfilecount", -1);
    }
    /// <summary>
    /// Loads extra properties from the file named by runtimesettings, read straight from the bag. A
    /// missing or empty property means there is nothing to do. If Xtt returns false for the file, a
    /// ConnectionException naming the path is raised.
    /// </summary>
    private void LoadRuntimeSettings() {
      string path = (string)this.connectionProperties.J("runtimesettings");
      if (path == null || path.Length <= 0) {
        return;
      }
      ContentInspector file = new ContentInspector(path);
      if (!file.Xtt()) {
        throw ErrorFactory.Y("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] {
          path
        });
      }
      string content = FileWriter.w(ProviderHelpers.GetFileUtilFromConnection(this), path, 2);
      // The two loops find the first and last non-whitespace characters. For "  a=1\n", start is 2
      // and end is 4, so StringSlicer.T gets 2 and 5. In an all-whitespace file, start ends at the
      // length and end one below it.
      int start = 0;
      for (; start < content.Length; start++) {
        if (!char.IsWhiteSpace(content[start])) {
          break;
        }
      }
      int end = content.Length - 1;
      for (; end > start; end--) {
        if (!char.IsWhiteSpace(content[end])) {
          break;
        }
      }
      // Line breaks become semicolons, so a file with one setting per line parses like a
      // connection string: "a=1\r\nb=2" turns into "a=1;b=2".
      content = StringSlicer.T(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
      ColumnIndex settings = ProviderHelpers.ParseConnectionString(content);
      DictionaryEnumerator keys = settings.C();
      while (keys.XtN()) {
        string name = (string)keys.XtX();
        this.SetConnectionPropertyValue(name, (string)settings.T(name));
      }
    }

    /// <summary>
    /// Runs only for providers with the HasDynamicProperty option. Each row from sys_connect.rsd
    /// that has a name supplies a default value, which is stored only when the bag lacks that key;
    /// a missing default is stored as "". The bag is written directly, so the settings are
    /// invalidated explicitly at the end.
    /// </summary>
    private void LoadDynamicProperties() {
      if (!this.GetBoolOption(DbOptions.HasDynamicProperty, false)) {
        return;
      }
      using (ItemEnumerator<ConnectionProperties2> rows = this.GetConnectInfoRows().i()) {
        while (rows.MoveNext()) {
          ConnectionProperties2 row = rows.Current;
          string name = row.dL("info:name");
          if (name != null) {
            // Names are lowercased and passed through StringUtil.CL with a whitespace pattern
            // before the lookup.
            name = StringUtil.CL(name.ToLower(), "\\s+", "");
            if (!this.connectionProperties.ContainsKey(name)) {
              string defaultValue = row.dL("info:default");
              this.connectionProperties.x(name, defaultValue == null ? "" : defaultValue);
            }
          }
        }
      }
      this.metadataSettings.Invalidate();
    }
    /// <summary>
    /// A ProviderException while reading sys_connect.rsd gives an empty list. Rows whose info:type
    /// is SUMMARY are left out.
    /// </summary>
    internal ItemList2<ConnectionProperties2> GetConnectInfoRows() {
      ItemList2<ConnectionProperties2> records;
      try {
        RelationalDataAccess access = new RelationalDataAccess(this, null);
        records = access.FetchRecords("sys_connect.rsd", true);
      } catch (ProviderException) {
        records = null;
      }
      ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
      if (records != null) {
        using (ItemEnumerator<ConnectionProperties2> items = records.i()) {
          while (items.MoveNext()) {
            ConnectionProperties2 row = items.Current;
            string type = row.dL("info:type");
            if (!StringUtil.Iq("SUMMARY", type)) {
              rows.Add(row);
            }
          }
        }
      }
      return rows;
    }


    /// <summary>
    /// Connects the primary access, creating it first if needed, and marks the transport connected
    /// only after success. Failures are logged at level 1, with details at level 2; a
    /// ProviderException is rethrown, and anything else is wrapped with an empty code. On success,
    /// the elapsed milliseconds from Clock.Y are logged at level 4.
    /// </summary>
    private void Connect() {
      long start = Clock.Y();
      long end;
      try {
        if (this.dataAccess == null) {
          this.dataAccess = this.CreateDataAccess();
        }
        this.dataAccess.Connect();
        this.transportConnected = true;
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, "Executed connect: Error: {0}", StringUtil.sw(e));
        this.LogException(e, 2);
        if (e is ProviderException) {
          throw;
        } else {
          throw new ProviderException("", ExceptionMessages.J(e), e);
        }
      }
      end = Clock.Y();
      this.LogEvent(4, LogEntry2.InfoConnect, "Success: ({0} ms)", end - start);
    }

    /// <summary>
    /// Errors are logged and swallowed, so CloseConnection always goes on to ReleaseResources. The
    /// elapsed time is logged only on success.
    /// </summary>
    private void Disconnect() {
      long start = Clock.Y();
      long end;
      try {
        this.GetPrimaryAccess().Disconnect();
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, "Executed sys_disconnect: Error: {0}", StringUtil.sw(e));
        this.LogException(e, 2);
        return;
      }
      end = Clock.Y();
      this.LogEvent(4, LogEntry2.InfoConnect, "Executed sys_disconnect: Success: ({0} ms)", end - start);
    }

    private void ApplyCustomFunctions() {
      this.functionResolver.SetUseRegisteredFunctions(this.GetBoolSetting("allowcustomfunctions", false));
    }

    /// <summary>
    /// Same as GetPrimaryAccess, but without returning the access. A failed creation is logged, the
    /// open continues, and Connect tries to create it again later.
    /// </summary>
    private void EnsureDataAccess() {
      if (this.dataAccess == null) {
        try {
          this.dataAccess = this.CreateDataAccess();
        } catch (Exception e) {
          this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
        }
      }
    }

    /// <summary>
    /// Tries these in order: the dialect type from the connection settings, created by Activator
    /// with errors logged; the Dialect option when it holds a Dialect object; a dialect name string
    /// matched through StringUtil.Iq, which gives the matching built-in dialect; and finally the
    /// parser's default dialect processor.
    /// </summary>
    private EvdeFen.Sql.Dialect CreateDialect() {
      EvdeFen.Sql.Dialect result = null;
      try {
        Type dialectType = this.GetConnectionSettings().GetOtherType();
        if (dialectType != null) {
          result = (EvdeFen.Sql.Dialect) Activator.CreateInstance(dialectType);
        }
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e), new object[0]);
      }
      if (result == null) {
        object option = this.GetOption(EvdeFen.Sql.DbOptions.Dialect);
        if (option is EvdeFen.Sql.Dialect) {
          result = (EvdeFen.Sql.Dialect) option;
        } else if (option is string && StringUtil.Iq("MySQL", (string)option)) {
          result = new EvdeFen.Sql.MySQLDialect();
        }
      }
      if (result == null) {
        result = EvdeFen.Sql.SqlParser.GetDialectProcessor();
      }
      return result;
    }

    /// <summary>
    /// Creates the extension holder and fills each slot from a type named by an option. Each slot
    /// has its own try, so a bad type is logged and leaves only that slot null. Provider options
    /// load first: once assigned, that extension answers every later GetOption call in this method
    /// instead of the global configuration.
    /// </summary>
    private void LoadExtensions() {
      this.extensions = new ProviderExtensions();
      try {
        Type optionsType = (Type) this.GetOption(EvdeFen.Sql.DbOptions.ProviderOptionsExtensionClass);
        // An option value that is not a Type makes the cast throw, and that is logged like any
        // other failure.
        IProviderOptionsExtension options = optionsType == null ? null : (IProviderOptionsExtension) Activator.CreateInstance(optionsType);
        if (options != null) {
          this.AttachConnection(options);
          // Initialize runs after AttachConnection, so the extension can use the connection while
          // it sets up.
          options.Initialize();
        }
        this.extensions.providerOptions = options;
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
      try {
        System.Type dataTypesType = (System.Type) this.GetOption(EvdeFen.Sql.DbOptions.DataTypeExtensionClass);
        EvdeFen.Sql.IDataTypeExtension dataTypes = dataTypesType == null ? null : (EvdeFen.Sql.IDataTypeExtension) Activator.CreateInstance(dataTypesType);
        if (dataTypes != null) {
          this.AttachConnection(dataTypes);
        }
        this.extensions.dataTypes = dataTypes;
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
      try {
        Type resolverType = (Type) this.GetOption(EvdeFen.Sql.DbOptions.FunctionResolverExtension);
        IFunctionResolver resolver = resolverType == null ? null : (IFunctionResolver) Activator.CreateInstance(resolverType);
        // AttachConnection ignores null, so an unset resolver type simply stores null.
        this.AttachConnection(resolver);
        this.extensions.functionResolver = resolver;
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
      try {
        object bulkOption = this.GetOption(EvdeFen.Sql.DbOptions.ExternalBulkInfoColumns);
        // Only a Type value is used here. Any other option value leaves the slot null without an
        // error.
        if (bulkOption is Type) {
          Type bulkType = (Type) bulkOption;
          IColumnSource bulkColumns = bulkType == null ? null : (IColumnSource) Activator.CreateInstance(bulkType);
          this.AttachConnection(bulkColumns);
          this.extensions.bulkInfoColumns = bulkColumns;
        }
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
      try {
        object capabilitiesOption = this.GetOption(EvdeFen.Sql.DbOptions.CustomizedCapabilities);
        if (capabilitiesOption is Type) {
          Type capabilitiesType = (Type) capabilitiesOption;
          IKeyResolver capabilities = capabilitiesType == null ? null : (IKeyResolver) Activator.CreateInstance(capabilitiesType);
          this.AttachConnection(capabilities);
          this.extensions.customCapabilities = capabilities;
        }
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
      try {
        Type tableTypesType = (Type) this.GetOption(EvdeFen.Sql.DbOptions.CustomizedTableTypeExtension);
        EvdeFen.Sql.ITableTypeExtension tableTypes = tableTypesType == null ? null : (EvdeFen.Sql.ITableTypeExtension) Activator.CreateInstance(tableTypesType);
        if (tableTypes != null) {
          this.AttachConnection(tableTypes);
        }
        this.extensions.tableTypes = tableTypes;
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
      try {
        Type updateKeyType = (Type) this.GetOption(EvdeFen.Sql.DbOptions.UpdateQueryKeyColumnProvider);
        // When this step succeeds, the update and delete key providers are set: a configured type
        // is created, and otherwise KeyColumnProvider and PrimaryKeyColumns are used.
        IColumnLoader updateKeys = ((updateKeyType != null) ? (IColumnLoader) Activator.CreateInstance(updateKeyType) : new KeyColumnProvider());
        if (updateKeys != null) {
          this.AttachConnection(updateKeys);
        }
        this.extensions.updateKeyProvider = updateKeys;
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
      try {
        Type deleteKeyType = (Type) this.GetOption(EvdeFen.Sql.DbOptions.DeleteQueryKeyColumnProvider);
        IColumnCollector deleteKeys = ((deleteKeyType != null) ? (IColumnCollector) Activator.CreateInstance(deleteKeyType) : new PrimaryKeyColumns());
        if (deleteKeys != null) {
          this.AttachConnection(deleteKeys);
        }
        this.extensions.deleteKeyProvider = deleteKeys;
      } catch (Exception e) {
        this.LogEvent(1, LogEntry2.InfoConnect, StringUtil.sw(e));
      }
    }

    /// <summary>
    /// Each mode is replaced only when its property is set. A non-string value makes the cast throw
    /// during open.
    /// </summary>
    private void LoadValueModes() {
      if (this.connectionProperties.ContainsKey("emptyvaluemode")) {
        this.emptyValueMode = ColumnOptions.ForEmpty((string)this.connectionProperties.J("emptyvaluemode"));
      }
      if (this.connectionProperties.ContainsKey("nullvaluemode")) {
        this.nullValueMode = ColumnOptions.ForNull((string)this.connectionProperties.J("nullvaluemode"));
      }
    }

    /// <summary>
    /// Picks an API profile once per instance: the profile property if StringUtil.CC matches it
    /// with ".APIP", else the location if it matches. ReleaseResources only resets the builder, so
    /// the profile chosen first stays across reopens.
    /// </summary>
    private void LoadProfile() {
      if (this.queryTextBuilder == null) {
        string profile = this.GetConnectionProperty("profile");
        if (StringUtil.CC(profile, ".APIP", true)) {
          this.queryTextBuilder = new JarProfileReader(profile);
        } else {
          string location = this.GetLocationPath();
          if (StringUtil.CC(location, ".APIP", true)) {
            this.queryTextBuilder = new JarProfileReader(location);
          }
        }
      }
    }

    /// <summary>
    /// Starts from AllMask and applies the ProviderPermissions list left to right; entries are
    /// comma separated and quoted keys are allowed. A plain name ORs its bits in, and a name
    /// starting with '-' clears them. For "a,-b" the result is AllMask with a's bits added and b's
    /// bits removed, and a later entry wins over an earlier one for shared bits.
    /// </summary>
    private void LoadPermissions() {
      string configured = this.GetConnectionProperty("ProviderPermissions");
      uint granted = OperationNames.AllMask;
      if (!StringUtil.IsNullOrEmpty(configured)) {
        ConnectionStringParser parser = new ConnectionStringParser(configured);
        parser.SetSeparator(',');
        parser.SetAllowQuotedKeys(true);
        ProviderInfo2 pair;
        while ((pair = parser.ReadPair()) != null) {
          string name = StringUtil.aw(pair.Name);
          bool allow = true;
          if (name.IndexOf('-') == 0) {
            allow = false;
            name = StringSlicer.T(name, 1);
          }
          uint permission = ProviderHelpers.ParseTypeCode(name, 0);
          if (allow) {
            granted |= permission;
          } else {
            granted &= ~permission;
          }
        }
      }
      this.permissions = granted;
      string logFile = this.GetLogFile();
      // Without the CreateSchemaFlag bit, a log file whose sink kind from LogHandle.ParseSinkKind
      // is 1 is refused, and the open fails with an error naming "Write to logfile".
      if ((this.permissions & OperationNames.CreateSchemaFlag) == 0 && !StringUtil.IsNullOrEmpty(logFile) && LogHandle.ParseSinkKind(logFile) == 1) {
        throw ErrorFactory.Y("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", new object[] {
          "Write to logfile"
        });
      }
    }

    /// <summary>
    /// Uses the configured catalog property, or "catalog". If explicitOnly is false and nothing is
    /// set, the DefaultCatalog option, CustomizedDefaultCatalogName, then "EvdeFen" are tried, the
    /// last two only on single-catalog sources. Null becomes "".
    /// </summary>
    private string ResolveCatalogName(bool explicitOnly) {
      // Example: a closed single-catalog connection with no catalog property, no DefaultCatalog
      // and no customized name resolves to the fixed default name. A multi-catalog source in the
      // same state resolves to "".
      string catalog;
      string catalogProperty = this.GetDbOptionString(DbOptions.CatalogProperty);
      if (StringUtil.IsNullOrEmpty(catalogProperty)) {
        catalog = this.GetConnectionProperty("catalog");
      } else {
        catalog = this.GetConnectionProperty(catalogProperty);
      }
      if (!explicitOnly && catalog == null) {
        string defaultCatalog = this.GetDbOptionString(DbOptions.DefaultCatalog);
        if (!StringUtil.IsNullOrEmpty(defaultCatalog)) {
          catalog = defaultCatalog;
        } else if (!this.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false)) {
          string customized = this.GetConnectionProperty("CustomizedDefaultCatalogName");
          if (!StringUtil.IsNullOrEmpty(customized)) {
            catalog = customized;
          } else {
            catalog = "EvdeFen";
          }
        }
      }
      if (StringUtil.IsNullOrEmpty(catalog)) {
        catalog = "";
      }
      if (this.IsUpperCaseIdentifiers() && catalog != null) {
        catalog = catalog.ToUpper();
      }
      return catalog;
    }

    /// <summary>
    /// Tries the profile schema first, then the provider's schema property or "schema". With
    /// explicitOnly false, a null becomes CustomizedDefaultSchemaName or the provider's built-in
    /// default name. There is no empty-string fallback, so null can be returned when explicitOnly
    /// is true. Upper-casing applies only to non-null names.
    /// </summary>
    private string ResolveSchemaName(bool explicitOnly) {
      string schema = this.GetProfileSchema();
      if (schema == null || schema.Length <= 0) {
        string schemaProperty = this.GetDbOptionString(DbOptions.SchemaProperty);
        if (StringUtil.IsNullOrEmpty(schemaProperty)) {
          schema = this.GetConnectionProperty("schema");
        } else {
          schema = this.GetConnectionProperty(schemaProperty);
        }
      }
      if (!explicitOnly && schema == null) {
        string customized = this.GetConnectionProperty("CustomizedDefaultSchemaName");
        if (!StringUtil.IsNullOrEmpty(customized)) {
          schema = customized;
        } else {
          schema = "GoogleAnalytics";
        }
      }
      if (this.IsUpperCaseIdentifiers() && schema != null) {
        schema = schema.ToUpper();
      }
      return schema;
    }
    /// <summary>
    /// Concatenates every table's columns in map order; this is used for a wildcard whose table is
    /// not in the map. A column whose name and alias pair ContainsColumn reports as already present
    /// throws instead of being skipped.
    /// </summary>
    private ColumnInfoCollection MergeColumns(KeyValueMap<string, ColumnInfoCollection> tables) {
      ColumnInfoCollection merged = new ColumnInfoCollection();
      DictionaryEnumerator keys = tables.R();
      while (keys.XtN()) {
        string name = keys.XtX().ToString();
        ColumnInfoCollection columns = (ColumnInfoCollection)tables.J(name);
        for (int i = 0; i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)columns).GetCount(); i++) {
          EvdeFen.Sql.ColumnInfo column = columns.GetColumn(i);
          if (!merged.ContainsColumn(column.GetColumnName(), column.GetColumnAlias())) {
            merged.Append(column);
          }
          else {
            throw new ExceptionMessages(ErrorFactory.a("The column name [{0}] already exists.", new object[] { column.GetColumnName() }));
          }
        }
      }
      return merged;
    }
    /// <summary>
    /// Builds the result columns of a select list from the collected table map. A wildcard takes
    /// its table's whole column set, or the merge of all tables when the statement's own table is
    /// not in the map. A plain column copies the source column's metadata under the select alias
    /// and is skipped if it is not found. Any other expression gets a computed column typed from
    /// its formula.
    /// </summary>
    private ColumnInfoCollection GetStatementColumns(EvdeFen.Sql.SqlStatement statement, KeyValueMap<string, ColumnInfoCollection> tables) {
      ColumnInfoCollection result = new ColumnInfoCollection();
      foreach (EvdeFen.Sql.SqlColumn column in statement.GetColumns()) {
        if (column is EvdeFen.Sql.SqlWildcardColumn) {
          EvdeFen.Sql.SqlTable table = column.GetTable();
          if (table == null) {
            string tableName = statement.GetTable().GetValidName().ToLower();
            if (!tables.ContainsKey(tableName)) {
              result = this.MergeColumns(tables);
            } else {
              result = tables.J(tableName);
            }
          } else if (tables.ContainsKey(table.GetValidName().ToLower())) {
            result = (ColumnInfoCollection)tables.J(table.GetValidName().ToLower());
          }
        } else if (column is EvdeFen.Sql.SqlGeneralColumn) {
          EvdeFen.Sql.SqlTable table = column.GetTable();
          EvdeFen.Sql.ColumnInfo source = null;
          string columnName = column.GetColumnName();
          if (table == null) {
            // An unqualified column is looked up only in the statement's main table, not in joined
            // ones.
            string tableName = (statement.GetTable() == null) ? null : statement.GetTable().GetValidName().ToLower();
            if (tableName != null && tables.ContainsKey(tableName)) {
              ColumnInfoCollection tableColumns = tables.J(tableName);
              if (tableColumns.ContainsKey(columnName)) {
                source = tableColumns.GetColumnByName(columnName);
              }
            }
          } else {
            // A qualified column resolves its qualifier through the statement first, so an alias
            // used in the query maps to the real table's entry.
            string tableName = statement.GetResolvedTableName(table.GetValidName()).ToLower();
            if (tables.ContainsKey(tableName)) {
              ColumnInfoCollection tableColumns = tables.J(tableName);
              if (tableColumns.ContainsKey(statement.GetResolvedColumn(table.GetName(), columnName).GetColumnName())) {
                source = tableColumns.GetColumnByName(statement.GetResolvedColumn(table.GetName(), columnName).GetColumnName());
              }
            }
          }
          if (source != null) {
            // The ordinal, names, types and flags come from the source; the select-list alias is
            // passed in the position the source's column name would take.
            result.Append(new EvdeFen.Sql.ColumnInfo(source.GetOrdinal(),
                                          source.GetCatalogName(),
                                          source.GetSchemaName(),
                                          source.GetTableName(),
                                          column.GetAlias(),
                                          source.GetDataType(),
                                          source.GetBinaryDataType(),
                                          source.GetColumnSize(),
                                          source.GetPrecision(),
                                          source.GetScale(),
                                          source.GetIsDbGenerated(),
                                          source.GetIsOwnedByDB(),
                                          source.GetIsHidden(),
                                          source.GetIsNullable(),
                                          source.GetIsReadonly(),
                                          source.GetIsKey(),
                                          source.GetIsAutoIncrement(),
                                          source.GetDescription(),
                                          source.GetReference(),
                                          InfoUtilities.CloneExtraInfo(source)));
          }
        } else {
          // The column type comes from the formula's result type, evaluated in a context built
          // with the columns the expression references, as found by ColumnResolver.
          EvdeFen.Sql.IFormula formula = this.GetFormulaBuilder().Build(column);
          ColumnInfoCollection referenced = new ColumnResolver(tables).Resolve(column);
          FormulaContext2 context = new FormulaContext2(this, statement, referenced.GetCount());
          EvdeFen.Sql.ResultDataType resultType = formula.GetResultDataType(context);
          EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.ColumnInfo(0,
                                                              null,
                                                              null,
                                                              null,
                                                              column.GetAlias(),
                                                              resultType.DataType,
                                                              0,
                                                              resultType.ColumnSize,
                                                              resultType.Precision,
                                                              resultType.Scale,
                                                              false,
                                                              false,
                                                              false,
                                                              false,
                                                              false,
                                                              false,
                                                              false,
                                                              null,
                                                              null,
                                                              null);
          result.Append(info);
        }
      }
      return result;
    }
    /// <summary>
    /// Fills the table map for a statement. It recurses into both sides of a UNION, each CTE,
    /// joins, FROM tables, the target table and a MERGE source. cteName is the CTE being defined,
    /// so a self-reference to it is not looked up as a real table.
    /// </summary>
    private void CollectStatementColumns(EvdeFen.Sql.SqlStatement statement, KeyValueMap<string, ColumnInfoCollection> tables, string cteName, PseudoColumnFilter filter) {
      if (statement is EvdeFen.Sql.SqlSelectUnionStatement) {
        EvdeFen.Sql.SqlSelectUnionStatement union = (EvdeFen.Sql.SqlSelectUnionStatement) statement;
        this.CollectStatementColumns(union.GetLeft(), tables, cteName, filter);
        this.CollectStatementColumns(union.GetRight(), tables, cteName, filter);
      }
      // Each CTE is collected, and its output is stored under the lowercased CTE name before the
      // main query is processed, so later references resolve to it. With an explicit column list,
      // columns are renamed by position: WITH c(x, y) AS (SELECT a, b, d ...) yields x, y and d.
      if (statement.GetWithClause() != null) {
        foreach (EvdeFen.Sql.SqlCommonTableExpression cte in (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCommonTableExpression>)statement.GetWithClause()) {
          if (cte.GetQuery() != null) {
            this.CollectStatementColumns(cte.GetQuery(), tables, cte.GetName(), filter);
            ColumnInfoCollection cteColumns = this.GetStatementColumns(cte.GetQuery(), tables);
            ItemList2<string> columnNames = cte.GetColumns();
            if (columnNames != null) {
              for (int i = 0; i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)cteColumns).GetCount(); i++) {
                EvdeFen.Sql.ColumnInfo column = cteColumns.GetColumn(i);
                // Columns beyond the explicit list keep their own names.
                if (i >= columnNames.tG()) {
                  break;
                }
                string name = columnNames.yG(i);
                EvdeFen.Sql.ColumnInfo renamed = EvdeFen.Sql.ColumnInfo.CreateFrom(column, column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), name, name, column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
                cteColumns.SetItem(i, renamed);
              }
            }
            tables.x(cte.GetName().ToLower(), cteColumns);
          }
        }
      }
      bool hasJoins = false;
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = null;
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> selectTables = null;
      if (statement is EvdeFen.Sql.SqlQueryStatement) {
        joins = ((EvdeFen.Sql.SqlQueryStatement) statement).GetJoins();
        if (statement is EvdeFen.Sql.SqlSelectStatement) {
          selectTables = ((EvdeFen.Sql.SqlSelectStatement) statement).GetTables();
        }
      }
      // More than one FROM table, or any join, marks the statement as joined. Every real table's
      // columns are then converted by ToJoinColumns.
      if ((selectTables != null && selectTables.Size() > 1) || (joins != null && joins.Size() > 0)) {
        hasJoins = true;
      }
      if (joins != null) {
        foreach (EvdeFen.Sql.SqlJoin join in joins) {
          if (join.GetTable() != null) {
            this.CollectTableColumns(join.GetTable(), tables, hasJoins, cteName, filter);
          }
        }
      }
      if (selectTables != null) {
        foreach (EvdeFen.Sql.SqlTable table in selectTables) {
          this.CollectTableColumns(table, tables, hasJoins, cteName, filter);
        }
      }
      if (statement.GetTable() != null) {
        this.CollectTableColumns(statement.GetTable(), tables, hasJoins, cteName, filter);
      }
      if (statement is EvdeFen.Sql.SqlMergeStatement && ((EvdeFen.Sql.SqlMergeStatement) statement).GetSourceTable() != null) {
        // The MERGE source table is collected with hasJoins false, so its columns keep their
        // flags.
        this.CollectTableColumns(((EvdeFen.Sql.SqlMergeStatement) statement).GetSourceTable(), tables, false, cteName, filter);
      }
    }
    /// <summary>
    /// Adds one table reference to the map. A derived table stores its query's result columns under
    /// its name. A nested join recurses and stops there, and a join target recurses. A real table
    /// is fetched once, unless it is the CTE being defined (with no catalog or schema) or is
    /// already in the map.
    /// </summary>
    private void CollectTableColumns(EvdeFen.Sql.SqlTable table, KeyValueMap<string, ColumnInfoCollection> tables, bool hasJoins, string cteName, PseudoColumnFilter filter) {
      if (table.GetQuery() != null) {
        this.CollectStatementColumns(table.GetQuery(), tables, cteName, filter);
        tables.x(table.GetValidName().ToLower(), this.GetStatementColumns(table.GetQuery(), tables));
      }
      if (table.GetNestedJoin() != null) {
        EvdeFen.Sql.SqlTable nested = table.GetNestedJoin();
        if (nested != null) {
          this.CollectTableColumns(nested, tables, hasJoins, cteName, filter);
        }
        return;
      }
      if (table.GetJoin() != null) {
        EvdeFen.Sql.SqlTable joined = table.GetJoin().GetTable();
        if (joined != null) {
          this.CollectTableColumns(joined, tables, hasJoins, cteName, filter);
        }
      }
      if (table.GetTableValueFunction() == null && !StringUtil.IsNullOrEmpty(table.GetName())) {
        bool isCte = StringUtil.IsNullOrEmpty(table.GetCatalog()) && StringUtil.IsNullOrEmpty(table.GetSchema()) && StringUtil.Iq(cteName, table.GetName());
        string key = table.GetValidName().ToLower();
        if (!isCte && !tables.ContainsKey(key)) {
          // Real tables are read with Retry, Trace and, when ShowAPICallColumn is on, Enabled.
          // Batch is false, so criterion 1001 applies. The collection's i method then applies the
          // pseudo-column filter for this table.
          ExecFlags flags = new ExecFlags();
          flags.Retry = true; flags.Batch = false; flags.Trace = true;
          if (this.GetBoolSetting("ShowAPICallColumn", false)) {
            flags.Enabled = true;
          }
          ColumnInfoCollection columns = new ColumnInfoCollection(this.GetColumnInfos(table.GetCatalog(), table.GetSchema(), table.GetName(), flags)).i(table.GetName(), false, filter);
          if (hasJoins) {
            columns = ProviderConnection.ToJoinColumns(columns);
          }
          // The first fetch of a key wins, so a table referenced twice is read only once.
          tables.x(key, columns);
        }
      }
    }
    /// <summary>
    /// Extensions that implement ISupportConnection get this connection; anything else, null
    /// included, is ignored.
    /// </summary>
    private void AttachConnection(object extension) {
      if (extension is EvdeFen.Sql.ISupportConnection) {
        ((EvdeFen.Sql.ISupportConnection) extension).SetConnection(this);
      }
    }

    internal TableInfo[] GetTableInfos(string catalog, string schema, string table, ReadFlags flags) {
      EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
      return this.QueryTables(catalog, schema, table, types.GetTableTypes(), flags);
    }

    /// <summary>
    /// Central table lookup. With SupportMetaQueryFilter, the names go to the access unchanged.
    /// Otherwise the requested types are split. Types listed under QueryFullMetadata are fetched
    /// with only the names whose criterion J is 1, then filtered by every criterion with a non-zero
    /// J. The other types follow the cache-aware path below. Criterion 1001 applies unless
    /// Cacheable is set, and Suppressed sorts the result.
    /// </summary>
    internal TableInfo[] QueryTables(string catalog, string schema, string table, string[] tableTypes, ReadFlags flags) {
      EvdeFen.Sql.IDataAccess access = this.GetMetadataAccess();
      TableInfoCollection result = new TableInfoCollection();
      ItemList2<FilterCriterion> filters = new ItemList2<FilterCriterion>();
      FilterCriterion catalogFilter = FilterCriterion.a(catalog, "CatalogName", flags.Required);
      FilterCriterion schemaFilter = FilterCriterion.a(schema, "SchemaName", flags.Required);
      FilterCriterion tableFilter = FilterCriterion.a(table, "TableName", flags.Required);
      if (this.GetBoolOption(DbOptions.SupportMetaQueryFilter, false)) {
        // With Enabled set and a BrowsAbleSchemas list present, each schema from GetSchemaInfos is
        // queried in turn.
        if (flags.Enabled && !StringUtil.IsNullOrEmpty(this.metadataSettings.browsableSchemas)) {
          EvdeFen.Sql.SchemaInfo[] schemas = this.GetSchemaInfos(catalog, schema);
          foreach (EvdeFen.Sql.SchemaInfo info in schemas) {
            result.AddRange(access.GetTables(info.GetCatalogName(), info.GetSchemaName(), table, tableTypes));
          }
        } else {
          result.AddRange(access.GetTables(catalog, schema, table, tableTypes));
        }
      } else {
        string[] fullMetadata = (string[]) this.GetDbOption(DbOptions.QueryFullMetadata);
        bool fullTables = ProviderConnection.IndexOfIgnoreCase(fullMetadata, "Tables") > -1;
        bool fullViews = ProviderConnection.IndexOfIgnoreCase(fullMetadata, "Views") > -1;
        ItemList2<string> fullTypes = new ItemList2<string>();
        ItemList2<string> filteredTypes = new ItemList2<string>();
        // With no types given, all of the extension's table and view types are used.
        // QueryFullMetadata {"Tables"}, for example, sends the table types down the full path and
        // the view types down the filtered one.
        if (tableTypes == null) {
          EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
          if (fullTables) {
            StringUtil.Yo<string>(fullTypes, types.GetTableTypes());
          } else {
            StringUtil.Yo<string>(filteredTypes, types.GetTableTypes());
          }
          if (fullViews) {
            StringUtil.Yo<string>(fullTypes, types.GetViewTypes());
          } else {
            StringUtil.Yo<string>(filteredTypes, types.GetViewTypes());
          }
        } else {
          for (int i = 0; i < tableTypes.Length; i++) {
            string type = tableTypes[i];
            int kind = this.GetTableTypeIndex(type);
            if (kind == 0) {
              if (fullTables) {
                fullTypes.Add(type);
              } else {
                filteredTypes.Add(type);
              }
            } else if (kind == 1) {
              if (fullViews) {
                fullTypes.Add(type);
              } else {
                filteredTypes.Add(type);
              }
            }
          }
        }
        // Only a criterion whose J is 1 passes its value i to the data access. The other criteria
        // send null and rely on local filtering.
        string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
        string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
        string tableValue = tableFilter.J == 1 ? tableFilter.i : null;
        if (fullTypes.tG() > 0) {
          result.AddRange(access.GetTables(catalogValue, schemaValue, tableValue, fullTypes.T()));
          if (catalogFilter.J != 0) {
            filters.Add(catalogFilter);
          }
          if (schemaFilter.J != 0) {
            filters.Add(schemaFilter);
          }
          if (tableFilter.J != 0) {
            filters.Add(tableFilter);
          }
          if (filters.tG() > 0) {
            result.FilterBy(filters);
          }
        }
        if (filteredTypes.tG() > 0) {
          // Cleared so that only the criteria chosen below are applied, to the combined result.
          filters.Clear();
          TableOptionFlags cacheFlags = MetadataCacheProxy.LoadCacheFlags(this);
          // The table name is not sent to the access for real databases without
          // ForceMetadataCache, or when the cache flags are neither filtered nor enabled. The
          // access then returns every table and the table criterion filters locally. The
          // exact-filter option or a pseudo-table provider restores the name.
          if ((this.connectionSettings.IsRealDb() && !this.GetBoolSetting("ForceMetadataCache", false)) || (!cacheFlags.IsFiltered && !cacheFlags.IsEnabled)) {
            tableValue = null;
          }
          bool exactFilter = AppConfig.l.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false);
          bool pseudoTables = AppConfig.l.GetConfigAsObject(DbOptions.PseudoTableProvider) != null;
          if (exactFilter || pseudoTables) {
            tableValue = tableFilter.J == 1 ? tableFilter.i : null;
          }
          string[] typesArray = filteredTypes.T();
          if (flags.Enabled && !StringUtil.IsNullOrEmpty(this.metadataSettings.browsableSchemas)) {
            EvdeFen.Sql.SchemaInfo[] schemas = this.GetSchemaInfos(catalog, schema);
            foreach (EvdeFen.Sql.SchemaInfo info in schemas) {
              result.AddRange(access.GetTables(info.GetCatalogName(), info.GetSchemaName(), tableValue, typesArray));
            }
          } else if (flags.AllowNull) {
            EvdeFen.Sql.SchemaInfo[] schemas = this.GetSchemaInfos(catalog, schema);
            foreach (EvdeFen.Sql.SchemaInfo info in schemas) {
              result.AddRange(access.GetTables(info.GetCatalogName(), info.GetSchemaName(), tableValue, typesArray));
            }
          } else {
            result.AddRange(access.GetTables(catalogValue, schemaValue, tableValue, typesArray));
          }
          if (ProviderConnection.IsPostFilter(catalogFilter)) {
            filters.Add(catalogFilter);
          }
          if (ProviderConnection.IsPostFilter(schemaFilter)) {
            filters.Add(schemaFilter);
          }
          // The table criterion is applied locally unless the exact-filter option is on and a name
          // was sent.
          if (!exactFilter || tableValue == null) {
            filters.Add(tableFilter);
          }
          if (filters.tG() > 0) {
            result.FilterBy(filters);
          }
        }
      }
      // Criterion 1001 on TableName is applied unless Cacheable is set.
      if (!flags.Cacheable) {
        filters.Clear();
        filters.Add(new FilterCriterion(1001, null, null, "TableName"));
        result.FilterBy(filters);
      }
      if (flags.Suppressed) {
        result.Sort();
      }
      return result.ToArray();
    }

    internal TableInfo[] GetViewInfos(string catalog, string schema, string table, ReadFlags flags) {
      EvdeFen.Sql.ITableTypeExtension types = this.GetTableTypeExtension();
      return this.QueryTables(catalog, schema, table, types.GetViewTypes(), flags);
    }

    internal ColumnInfo[] GetColumnInfos(string catalog, string schema, string table, ExecFlags flags) {
      return this.QueryColumnInfos(catalog, schema, table, null, flags);
    }
    /// <summary>
    /// Column lookup. The access is chosen by TypeNames.k, a temp-table check or the metadata
    /// chain, and each path sends only some names to the access and filters the rest locally.
    /// Criteria 1001 and 1002 then apply unless Batch or Trace is set. API call columns may be
    /// appended, and a named table with no columns raises an error.
    /// </summary>
    internal ColumnInfo[] QueryColumnInfos(string catalog, string schema, string table, string column, ExecFlags flags) {
      EvdeFen.Sql.IDataAccess access;
      if (TypeNames.k(catalog, schema, table)) {
        access = new MetadataDataAccess(this);
      } else if (!StringUtil.IsNullOrEmpty(table)&&EvdeFen.Sql.SqlUtilities.IsTempTable(table)) {
        // Temp tables are served by the access that GetDiagnostics holds under the table's name.
        access = (EvdeFen.Sql.IDataAccess)this.GetDiagnostics().GetAccessByName(table);
      } else {
        access = this.GetMetadataAccess();
      }
      ColumnInfoCollection result = new ColumnInfoCollection();
      FilterCriterion catalogFilter = FilterCriterion.a(catalog, "CatalogName", flags.Forced);
      FilterCriterion schemaFilter = FilterCriterion.a(schema, "SchemaName", flags.Forced);
      FilterCriterion tableFilter = FilterCriterion.a(table, "TableName", flags.Forced);
      FilterCriterion columnFilter = FilterCriterion.a(column, "ColumnName", flags.Forced);
      ItemList2<FilterCriterion> filters = new ItemList2<FilterCriterion>();
      if (this.GetBoolOption(DbOptions.SupportMetaQueryFilter, false)) {
        result.AddRange(access.GetColumns(catalog, schema, table, column));
      } else if (access is MetadataDataAccess) {
        result.AddRange(access.GetColumns(catalogFilter.i, schemaFilter.i, tableFilter.i, columnFilter.i));
      } else if (access is PseudoTableMetadataAccess) {
        result.AddRange(access.GetColumns(catalogFilter.i, schemaFilter.i, TypeNames.M(tableFilter.i), columnFilter.i));
      } else if (ProviderConnection.IndexOfIgnoreCase((string[]) this.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
        ObjectLocation location = null;
        if (!StringUtil.IsNullOrEmpty(table)) {
          location = (ObjectLocation)this.GetEngineContext().ResolveObject(table + ".rsd");
          if (location != null) {
            result.AddRange(this.GetFullMetadataAccess().GetColumns(catalog, schema, table, column));
          }
        }
        if (location == null) {
          string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
          string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
          string tableValue = tableFilter.J == 1 ? tableFilter.i : null;
          string columnValue = columnFilter.J == 1 ? columnFilter.i : null;
          result.AddRange(access.GetColumns(catalogValue, schemaValue, tableValue, columnValue));
          if (catalogFilter.J != 0) {
            filters.Add(catalogFilter);
          }
          if (schemaFilter.J != 0) {
            filters.Add(schemaFilter);
          }
          if (tableFilter.J != 0) {
            filters.Add(tableFilter);
          }
          if (columnFilter.J != 0) {
            filters.Add(columnFilter);
          }
        }
      } else {
        string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
        string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
        string tableValue = tableFilter.J == 1 ? tableFilter.i : null;
        string columnValue = columnFilter.J == 1 ? columnFilter.i : null;
        // When no table is named, Retry and ExpandCatalogSchemas list all tables and views, with
        // Required set and Cacheable taken from Batch, then query the columns table by table. Only
        // the column criterion filters afterwards.
        if (tableValue == null && flags.Retry && this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true)) {
          ReadFlags tableFlags = new ReadFlags();
          tableFlags.AllowNull = this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
          tableFlags.Cacheable = flags.Batch;
          tableFlags.Suppressed = false;
          tableFlags.Required = true;
          TableInfo[] tables = this.GetTableInfos(catalog, schema, table, tableFlags);
          TableInfo[] views = this.GetViewInfos(catalog, schema, table, tableFlags);
          int tableCount = (tables == null) ? 0 : tables.Length;
          int viewCount = (views == null) ? 0 : views.Length;
          for (int i = 0, total = tableCount + viewCount; i < total; i++) {
            TableInfo info = ((i < tableCount) ? tables[i] : views[i - tableCount]);
            result.AddRange(access.GetColumns(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), columnValue));
          }
          if (columnFilter.J != 0) {
            filters.Add(columnFilter);
          }
        } else {
          result.AddRange(access.GetColumns(catalogValue, schemaValue, tableValue, columnValue));
          if (ProviderConnection.IsPostFilter(catalogFilter)) {
            filters.Add(catalogFilter);
          }
          if (ProviderConnection.IsPostFilter(schemaFilter)) {
            filters.Add(schemaFilter);
          }
          if (ProviderConnection.IsPostFilter(tableFilter)) {
            filters.Add(tableFilter);
          }
          if (columnFilter.J != 0) {
            filters.Add(columnFilter);
          }
        }
      }
      if (!flags.Batch) {
        filters.Add(new FilterCriterion(1001, null, null, "TableName"));
      }
      if (!flags.Trace) {
        filters.Add(new FilterCriterion(1002, null, null, "TableName"));
      }
      result.FilterBy(filters);
      // API call columns are added only when columns were found, Enabled is set and the access is
      // not a MetadataDataAccess. They take the catalog, schema, table and table alias of the last
      // column, and their ordinals count on from its ordinal.
      if (!(access is MetadataDataAccess) && flags.Enabled && ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)result).GetCount() > 0) {
        ColumnInfoCollection extraColumns = this.GetApiCallColumns();
        if (extraColumns != null) {
          EvdeFen.Sql.ColumnInfo last = (EvdeFen.Sql.ColumnInfo)result.GetColumn(((SearchableCollection<EvdeFen.Sql.ColumnInfo>)result).GetCount() - 1);
          int ordinal = last.GetOrdinal();
          for (int i = 0; i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)extraColumns).GetCount(); i++) {
            EvdeFen.Sql.ColumnInfo extra = extraColumns.GetColumn(i);
            // An extra column with no table name is added to every table. One that has a table
            // name is added only when the requested table matches that extra column's table name.
            if (StringUtil.IsNullOrEmpty(extra.GetTableName()) || (!StringUtil.IsNullOrEmpty(table) && StringUtil.Iq(table, extra.GetTableName()))) {
              result.Append(EvdeFen.Sql.ColumnInfo.CreateFrom(extra, ordinal++, last.GetCatalogName(), last.GetSchemaName(), last.GetTableName(), last.GetTableAlias(), extra.GetColumnName(), extra.GetColumnAlias(),
                  extra.GetDataType(), extra.GetBinaryDataType(), extra.GetColumnSize(), extra.GetPrecision(), extra.GetScale(), extra.GetIsDbGenerated(), extra.GetIsOwnedByDB(), extra.GetIsHidden(),
                  extra.GetIsNullable(), extra.GetIsReadonly(), extra.GetIsKey(), extra.GetIsAutoIncrement(), extra.GetDescription(), extra.GetReference()));
            }
          }
        }
      }
      // A named table that yields no columns after filtering raises a ConnectionException instead
      // of returning an empty array.
      if (table != null && ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)result).GetCount() <= 0) {
        throw ErrorFactory.Y("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table == null ? "<NULL>" : table });
      }
      // result.GetCount() yields the array that is returned.
      return result.GetCount();
    }

    /// <summary>
    /// Primary keys come from the access when it reports them. When it returns null, they are
    /// derived from the columns marked as keys. Names matched by TypeNames.k get an empty array.
    /// </summary>
    internal PrimaryKeyInfo[] QueryPrimaryKeys(string catalog, string schema, string table, AttributeFlags flags) {
      if (TypeNames.k(catalog, schema, table)) {
        return new PrimaryKeyInfo[0];
      }
      EvdeFen.Sql.IDataAccess access = this.GetMetadataAccess();
      PrimaryKeyInfoList keys = new PrimaryKeyInfoList();
      ColumnInfoCollection columns = new ColumnInfoCollection();
      FilterCriterion catalogFilter = FilterCriterion.a(catalog, "CatalogName", flags.Visible);
      FilterCriterion schemaFilter = FilterCriterion.a(schema, "SchemaName", flags.Visible);
      FilterCriterion tableFilter = FilterCriterion.a(table, "TableName", flags.Visible);
      ItemList2<FilterCriterion> filters = new ItemList2<FilterCriterion>();
      if (this.GetBoolOption(DbOptions.SupportMetaQueryFilter, false)) {
        keys.S(access.GetPrimaryKeys(catalog, schema, table));
      } else {
        string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
        string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
        string tableValue = tableFilter.J == 1 ? tableFilter.i : null;
        // With Editable and ExpandCatalogSchemas, each table and view is queried separately, and
        // tables without reported keys contribute their columns to the derivation below.
        if (flags.Editable && this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true)) {
          ReadFlags tableFlags = new ReadFlags();
          tableFlags.AllowNull = this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
          tableFlags.Cacheable = flags.Keyed;
          tableFlags.Suppressed = false;
          tableFlags.Required = true;
          TableInfo[] tables = this.GetTableInfos(catalog, schema, table, tableFlags);
          TableInfo[] views = this.GetViewInfos(catalog, schema, table, tableFlags);
          int tableCount = (tables == null) ? 0 : tables.Length;
          int viewCount = (views == null) ? 0 : views.Length;
          for (int i = 0, total = tableCount + viewCount; i < total; i++) {
            TableInfo info = ((i < tableCount) ? tables[i] : views[i - tableCount]);
            PrimaryKeyInfo[] tableKeys = access.GetPrimaryKeys(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
            if (tableKeys != null) {
              keys.S(tableKeys);
            } else {
              ExecFlags columnFlags = new ExecFlags();
              columnFlags.Retry = flags.Editable; columnFlags.Forced = flags.Visible; columnFlags.Batch = flags.Keyed; columnFlags.Trace = flags.Indexed;
              columns.AddRange(this.GetColumnInfos(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), columnFlags));
            }
          }
        } else {
          PrimaryKeyInfo[] tableKeys = access.GetPrimaryKeys(catalogValue, schemaValue, tableValue);
          if (tableKeys != null) {
            keys.S(tableKeys);
          } else {
            ExecFlags columnFlags = new ExecFlags();
            columnFlags.Retry = flags.Editable; columnFlags.Forced = flags.Visible; columnFlags.Batch = flags.Keyed; columnFlags.Trace = flags.Indexed;
            columns.AddRange(this.GetColumnInfos(catalogValue, schemaValue, tableValue, columnFlags));
          }
          if (ProviderConnection.IsPostFilter(catalogFilter)) {
            filters.Add(catalogFilter);
          }
          if (ProviderConnection.IsPostFilter(schemaFilter)) {
            filters.Add(schemaFilter);
          }
          if (ProviderConnection.IsPostFilter(tableFilter)) {
            filters.Add(tableFilter);
          }
        }
      }
      // Keys reported by the access take precedence; derivation runs only when keys.Y() is not
      // positive.
      if (keys != null && keys.Y() > 0) {
        keys.M(filters);
        return keys.GetKeys();
      }
      string defaultCatalog = this.GetCatalogName();
      string defaultSchema = this.GetSchemaName();
      TextBuffer keyName = new TextBuffer(30);
      KeyValueMap<string, short> keySequences = new KeyValueMap<string, short>();
      for (int i = 0; i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)columns).GetCount(); i++) {
        EvdeFen.Sql.ColumnInfo column = ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)columns).GetItem(i);
        if (column.GetIsKey()) {
          string columnCatalog = column.GetCatalogName();
          if (columnCatalog == null) {
            columnCatalog = defaultCatalog;
          }
          string columnSchema = column.GetSchemaName();
          if (columnSchema == null) {
            columnSchema = defaultSchema;
          }
          // A derived key's name comes from the column's PrimaryKeyName extra info, or else from
          // catalog, schema and table joined by underscores plus "_PRIMARYKEY". A null catalog or
          // schema uses the connection's. An empty catalog still adds its underscore: catalog "",
          // schema S and table Orders give "_S_Orders_PRIMARYKEY".
          string primaryKeyName = column.GetExtraInfo("PrimaryKeyName");
          keyName.Truncate(0);
          if (StringUtil.IsNullOrEmpty(primaryKeyName)) {
            if (columnCatalog != null) {
              keyName.Append(columnCatalog).Append("_");
            }
            if (columnSchema != null) {
              keyName.Append(columnSchema).Append("_");
            }
            keyName.Append(column.GetTableName()).Append("_PRIMARYKEY");
          } else {
            keyName.Append(primaryKeyName);
          }
          string name = keyName.ToString();
          short sequence;
          // Sequences count from 1 per key name, so key columns A and B of one table get 1 and 2
          // under the same name.
          if (!keySequences.ContainsKey(name)) {
            sequence = 1;
          } else {
            sequence = (short)(1 + (short)keySequences.J(name));
          }
          keySequences.x(name, sequence);
          keys.f(new PrimaryKeyInfo(sequence, name, columnCatalog, columnSchema, column.GetTableName(), column.GetColumnName(), null));
        }
      }
      keys.M(filters);
      return keys.GetKeys();
    }
    /// <summary>
    /// Foreign keys come from the metadata chain when it returns an array. Otherwise, kind 2 scans
    /// every table in the catalog and schema for references whose primary-key table and column
    /// match this table's key columns. Any other kind parses the references on this table's own
    /// columns.
    /// </summary>
    internal ForeignKeyInfo[] GetForeignKeyInfos(string catalog, string schema, string table, int kind) {
      ForeignKeyInfo[] foreignKeys = this.GetMetadataAccess().GetForeignKeys(catalog, schema, table, kind);
      if (foreignKeys != null) {
        return foreignKeys;
      } else if (2 == kind) {
        ColumnInfo[] keyColumns = this.GetKeyColumns(catalog, schema, table);
        TableInfo[] targetTables = this.GetTables(catalog, schema, null);
        ForeignKeyCollector allForeignKeys = new ForeignKeyCollector();
        foreach (TableInfo targetTable in targetTables) {
          allForeignKeys.S(GetReferencedForeignKeys(targetTable.GetCatalogName(), targetTable.GetSchemaName(), targetTable.GetTableName()));
        }
        ForeignKeyInfo[] candidates = allForeignKeys.J();
        ForeignKeyCollector matches = new ForeignKeyCollector();
        foreach (ColumnInfo keyColumn in keyColumns) {
          foreach (ForeignKeyInfo candidate in candidates) {
            if (StringUtil.Iq(keyColumn.GetColumnName(), candidate.GetPkColumnName()) && StringUtil.Iq(keyColumn.GetTableName(), candidate.GetPkTableName())) {
              matches.f(candidate);
            }
          }
        }
        return matches.J();
      } else {
        return this.GetReferencedForeignKeys(catalog, schema, table);
      }
    }

    /// <summary>
    /// Procedure lookup. Without SupportMetaQueryFilter but with Procedures listed in
    /// QueryFullMetadata, all procedures are read and every non-zero criterion filters them. On the
    /// remaining path, catalog and schema may go to the access but the procedure name does not, and
    /// the procedure criterion filters locally.
    /// </summary>
    internal SpInfo[] QueryProcedures(string catalog, string schema, string procedure, UpdateFlags flags) {
      EvdeFen.Sql.IDataAccess access = this.GetMetadataAccess();
      FilterCriterion catalogFilter = FilterCriterion.a(catalog, "CatalogName", flags.Updated);
      FilterCriterion schemaFilter = FilterCriterion.a(schema, "SchemaName", flags.Updated);
      FilterCriterion procedureFilter = FilterCriterion.a(procedure, "ProcedureName", flags.Updated);
      ProcedureInfoCollection result = new ProcedureInfoCollection();
      ItemList2<FilterCriterion> filters = new ItemList2<FilterCriterion>();
      if (this.GetBoolOption(DbOptions.SupportMetaQueryFilter, false)) {
        result.AddRange(access.GetProcedures(catalog, schema, procedure));
      } else if (ProviderConnection.IndexOfIgnoreCase((string[]) this.GetDbOption(DbOptions.QueryFullMetadata), "Procedures") > -1) {
        result.AddRange(access.GetProcedures(null, null, null));
        if (catalogFilter.J != 0) {
          filters.Add(catalogFilter);
        }
        if (schemaFilter.J != 0) {
          filters.Add(schemaFilter);
        }
        if (procedureFilter.J != 0) {
          filters.Add(procedureFilter);
        }
      } else {
        string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
        string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
        string procedureValue = null;
        // Active queries each schema from GetSchemaInfos separately; a null schema array skips the
        // query.
        if (flags.Active) {
          EvdeFen.Sql.SchemaInfo[] schemas = this.GetSchemaInfos(catalog, schema);
          if (schemas != null) {
            foreach (EvdeFen.Sql.SchemaInfo info in schemas) {
              result.AddRange(access.GetProcedures(info.GetCatalogName(), info.GetSchemaName(), procedureValue));
            }
          }
        } else {
          result.AddRange(access.GetProcedures(catalogValue, schemaValue, procedureValue));
        }
        if (ProviderConnection.IsPostFilter(catalogFilter)) {
          filters.Add(catalogFilter);
        }
        if (ProviderConnection.IsPostFilter(schemaFilter)) {
          filters.Add(schemaFilter);
        }
        filters.Add(procedureFilter);
      }
      // Criterion 1001 on ProcedureName applies unless Writable is set, and Pending sorts what
      // remains.
      if (!flags.Writable) {
        filters.Add(new FilterCriterion(1001, null, null, "ProcedureName"));
      }
      result.FilterBy(filters);
      if (flags.Pending) {
        result.Sort();
      }
      return result.GetCount();
    }

    /// <summary>
    /// Parameter lookup, shaped like QueryProcedures. Afterwards Direction criteria are added:
    /// value "6" unless Local, and only when IsPostFilter accepts it; value "5" unless Shared; and
    /// value "3" in every case.
    /// </summary>
    internal SpParameterInfo[] QueryProcedureParameters(string catalog, string schema, string procedure, ZoneFlags flags) {
      EvdeFen.Sql.IDataAccess access = this.GetMetadataAccess();
      FilterCriterion catalogFilter = FilterCriterion.a(catalog, "CatalogName", flags.Remote);
      FilterCriterion schemaFilter = FilterCriterion.a(schema, "SchemaName", flags.Remote);
      FilterCriterion procedureFilter = FilterCriterion.a(procedure, "ProcedureName", flags.Remote);
      ProcedureParameterCollection result = new ProcedureParameterCollection();
      ItemList2<FilterCriterion> filters = new ItemList2<FilterCriterion>();
      if (this.GetBoolOption(DbOptions.SupportMetaQueryFilter, false)) {
        result.AddRange(access.GetProcedureParameters(catalog, schema, procedure));
      } else if (ProviderConnection.IndexOfIgnoreCase((string[]) this.GetDbOption(DbOptions.QueryFullMetadata), "SPParameters") > -1) {
        // For a single named procedure, its parameters are read from the full-metadata access, and
        // only if a matching .mirorel object exists. Otherwise every parameter is read and filtered
        // locally.
        if (TypeNames.k(procedure)) {
          if ((ObjectLocation)this.GetEngineContext().ResolveObject(procedure + ".mirorel") != null) {
            result.AddRange(this.GetFullMetadataAccess().GetProcedureParameters(catalog, schema, procedure));
          }
        } else {
          result.AddRange(access.GetProcedureParameters(null, null, null));
          if (catalogFilter.J != 0) {
            filters.Add(catalogFilter);
          }
          if (schemaFilter.J != 0) {
            filters.Add(schemaFilter);
          }
          if (procedureFilter.J != 0) {
            filters.Add(procedureFilter);
          }
        }
      } else {
        string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
        string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
        string procedureValue = procedureFilter.J == 1 ? procedureFilter.i : null;
        // With no procedure named, Open and ExpandCatalogSchemas list procedures through
        // QueryProcedures, with Valid as Writable, and then query each procedure's parameters.
        if (procedureValue == null && flags.Open && this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true)) {
          UpdateFlags procedureFlags = new UpdateFlags();
          procedureFlags.Active = this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
          procedureFlags.Writable = flags.Valid;
          procedureFlags.Pending = false;
          EvdeFen.Sql.SpInfo[] procedures = this.QueryProcedures(catalogValue, schemaValue, procedureValue, procedureFlags);
          if (procedures != null) {
            foreach (EvdeFen.Sql.SpInfo info in procedures) {
              result.AddRange(access.GetProcedureParameters(info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName()));
            }
          }
        } else {
          result.AddRange(access.GetProcedureParameters(catalogValue, schemaValue, procedureValue));
        }
        if (ProviderConnection.IsPostFilter(catalogFilter)) {
          filters.Add(catalogFilter);
        }
        if (ProviderConnection.IsPostFilter(schemaFilter)) {
          filters.Add(schemaFilter);
        }
        if (ProviderConnection.IsPostFilter(procedureFilter)) {
          filters.Add(procedureFilter);
        }
      }
      if (!flags.Local) {
        FilterCriterion resultFilter = new FilterCriterion(6, "6", null, "Direction");
        if (ProviderConnection.IsPostFilter(resultFilter)) {
          filters.Add(resultFilter);
        }
      }
      if (!flags.Shared) {
        FilterCriterion returnFilter = new FilterCriterion(6, "5", null, "Direction");
        filters.Add(returnFilter);
      }
      FilterCriterion directionFilter = new FilterCriterion(6, "3", null, "Direction");
      filters.Add(directionFilter);
      result.FilterBy(filters);
      return result.GetParameters();
    }

    /// <summary>
    /// Index lookup. Wherever the access returns null for a table,
    /// ProviderHelpers.GetPrimaryKeyIndexes builds the indexes from its primary keys. With no table
    /// named, Visible expands over every table and view.
    /// </summary>
    internal IndexInfo[] QueryIndexes(string catalog, string schema, string table, ShapeFlags flags) {
      FilterCriterion catalogFilter = FilterCriterion.a(catalog, "CatalogName", flags.Filled);
      FilterCriterion schemaFilter = FilterCriterion.a(schema, "SchemaName", flags.Filled);
      FilterCriterion tableFilter = FilterCriterion.a(table, "TableName", flags.Filled);
      string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
      string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
      string tableValue = tableFilter.J == 1 ? tableFilter.i : null;
      IndexInfoCollection result = new IndexInfoCollection();
      ItemList2<FilterCriterion> filters = new ItemList2<FilterCriterion>();
      EvdeFen.Sql.IDataAccess access = this.GetMetadataAccess();
      if (this.GetBoolOption(DbOptions.SupportMetaQueryFilter, false)) {
        IndexInfo[] indexes = access.GetIndexes(catalog, schema, table);
        if (indexes == null) {
          indexes = ProviderHelpers.GetPrimaryKeyIndexes(this, catalog, schema, table);
        }
        result.S(indexes);
      } else {
        if (tableValue == null && flags.Visible) {
          ReadFlags tableFlags = new ReadFlags();
          tableFlags.AllowNull = this.GetBoolOption(DbOptions.ExpandCatalogSchemas, true);
          tableFlags.Cacheable = flags.Enabled;
          tableFlags.Suppressed = false;
          tableFlags.Required = true;
          TableInfo[] tables = this.GetTableInfos(catalog, schema, table, tableFlags);
          TableInfo[] views = this.GetViewInfos(catalog, schema, table, tableFlags);
          int tableCount = (tables == null) ? 0 : tables.Length;
          int viewCount = (views == null) ? 0 : views.Length;
          for (int i = 0, total = tableCount + viewCount; i < total; i++) {
            TableInfo info = ((i < tableCount) ? tables[i] : views[i - tableCount]);
            IndexInfo[] indexes = access.GetIndexes(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
            if (indexes == null) {
              indexes = ProviderHelpers.GetPrimaryKeyIndexes(this, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
            }
            result.S(indexes);
          }
        } else {
          IndexInfo[] indexes = access.GetIndexes(catalogValue, schemaValue, tableValue);
          if (indexes == null) {
            indexes = ProviderHelpers.GetPrimaryKeyIndexes(this, catalogValue, schemaValue, tableValue);
          }
          result.S(indexes);
        }
        if (ProviderConnection.IsPostFilter(catalogFilter)) {
          filters.Add(catalogFilter);
        }
        if (ProviderConnection.IsPostFilter(schemaFilter)) {
          filters.Add(schemaFilter);
        }
        if (ProviderConnection.IsPostFilter(tableFilter)) {
          filters.Add(tableFilter);
        }
      }
      result.M(filters);
      // Rounded calls E on the result after filtering.
      if (flags.Rounded) {
        result.E();
      }
      return result.GetAll();
    }
    /// <summary>
    /// Works out which catalog and schema pairs a request covers. On multi-catalog or multi-schema
    /// sources, a missing catalog or schema is filled from the provider's catalog or schema
    /// property, then from "catalog" or "schema"; on other sources the connection's own names are
    /// used. The four combinations of those two options build the list, user-view schemas are
    /// merged in, and when no schema was resolved the criteria filter the list.
    /// </summary>
    private SchemaInfo[] GetSchemaInfos(string catalog, string schema) {
      FilterCriterion catalogFilter = FilterCriterion.a(catalog, "CatalogName", true);
      FilterCriterion schemaFilter = FilterCriterion.a(schema, "SchemaName", true);
      string catalogValue = catalogFilter.J == 1 ? catalogFilter.i : null;
      string schemaValue = schemaFilter.J == 1 ? schemaFilter.i : null;
      CatalogInfo[] catalogs = null;
      SchemaInfoCollection result = new SchemaInfoCollection();
      bool multipleCatalogs = this.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
      bool multipleSchemas = this.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
      if (catalogValue == null) {
        if (multipleCatalogs) {
          if (!StringUtil.IsNullOrEmpty(this.GetConnectionProperty(this.GetDbOptionString(DbOptions.CatalogProperty)))) {
            catalogValue = this.GetConnectionProperty(this.GetDbOptionString(DbOptions.CatalogProperty));
          } else if (!StringUtil.IsNullOrEmpty(this.GetConnectionProperty("catalog"))) {
            catalogValue = this.GetConnectionProperty("catalog");
          }
        } else {
          catalogValue = this.GetCatalogName();
        }
      }
      if (schemaValue == null) {
        if (multipleSchemas) {
          if (!StringUtil.IsNullOrEmpty(this.GetConnectionProperty(this.GetDbOptionString(DbOptions.SchemaProperty)))) {
            schemaValue = this.GetConnectionProperty(this.GetDbOptionString(DbOptions.SchemaProperty));
          } else if (!StringUtil.IsNullOrEmpty(this.GetConnectionProperty("schema"))) {
            schemaValue = this.GetConnectionProperty("schema");
          }
        } else {
          schemaValue = this.GetSchemaName();
        }
      }
      try {
        if (multipleCatalogs && multipleSchemas) {
          catalogs = (catalogValue == null) ? this.GetCatalogs() : new CatalogInfo[] { new CatalogInfo(catalogValue, null) };
          // When ReturnCatalog is off, the catalog list can be empty; one null catalog is used
          // instead so schemas are still listed.
          if (!this.metadataSettings.returnCatalog && catalogs.Length == 0) {
            catalogs = new CatalogInfo[] { new CatalogInfo(null, null) };
          }
          if (catalogs != null && catalogs.Length != 0) {
            if (schemaValue == null) {
              foreach (CatalogInfo info in catalogs) {
                EvdeFen.Sql.SchemaInfo[] schemas = this.GetSchemas(info.GetCatalogName());
                if (schemas != null) {
                  foreach (EvdeFen.Sql.SchemaInfo schemaInfo in schemas) {
                    result.f(schemaInfo);
                  }
                }
              }
            } else {
              foreach (CatalogInfo info in catalogs) {
                result.f(new EvdeFen.Sql.SchemaInfo(info.GetCatalogName(), schemaValue, null));
              }
            }
          }
        } else if (multipleCatalogs && !multipleSchemas) {
          if (catalogValue == null) {
            catalogs = this.GetCatalogs();
            for (int i = 0; catalogs != null && i < catalogs.Length; i++) {
              result.f(new EvdeFen.Sql.SchemaInfo(catalogs[i].GetCatalogName(), schemaValue, null));
            }
          } else {
            result.f(new EvdeFen.Sql.SchemaInfo(catalogValue, schemaValue, null));
          }
        } else if (!multipleCatalogs && multipleSchemas) {
          if (schemaValue == null) {
            EvdeFen.Sql.SchemaInfo[] schemas = this.GetSchemas(null);
            if (schemas != null) {
              foreach (EvdeFen.Sql.SchemaInfo schemaInfo in schemas) {
                result.f(schemaInfo);
              }
            }
          } else {
            result.f(new EvdeFen.Sql.SchemaInfo(catalogValue, schemaValue, null));
          }
        } else {
          // Single-catalog, single-schema sources start with exactly one pair: the resolved
          // catalog and schema.
          result.f(new EvdeFen.Sql.SchemaInfo(catalogValue, schemaValue, null));
        }
        if (!this.connectionSettings.IsRealDb() && !StringUtil.IsNullOrEmpty(this.GetUserDefinedViewsPath())) {
          UserViewDataAccess views = new UserViewDataAccess(this, null);
          if (ResolveProperty("UserDefinedViewsStore")!=null) {
            object store = this.ResolveProperty("UserDefinedViewsStore");
            views.RegisterView(new ReflectedViewMetadata(this, store));
          }
          views.RegisterView(JsonViewMetadata.GetOrCreate(this, this.GetUserDefinedViewsPath()));
          if (views.HasLocalViews()) {
            EvdeFen.Sql.SchemaInfo[] viewSchemas = views.GetViewSchemas();
            foreach (EvdeFen.Sql.SchemaInfo viewSchema in viewSchemas) {
              if (result.FindSchemaIndex(viewSchema.GetCatalogName(), viewSchema.GetSchemaName()) == -1) {
                result.f(viewSchema);
              }
            }
          }
        }
        if (schemaValue == null) {
          ItemList2<FilterCriterion> filters = new ItemList2<FilterCriterion>();
          if (catalogFilter.J != 0) {
            filters.Add(catalogFilter);
          }
          if (schemaFilter.J != 0) {
            filters.Add(schemaFilter);
          }
          if (filters.tG() > 0) {
            result.M(filters);
          }
        }
      } catch (Exception e) {
        throw new ProviderException("ConnectionException", ExceptionMessages.J(e), e);
      }
      return result.GetCount();
    }
    /// <summary>
    /// Metadata requests use the chain for metadataAccessFlags, which may include the metadata
    /// cache. The factory is created here too, so lookups work before the open finishes.
    /// </summary>
    private EvdeFen.Sql.IDataAccess GetMetadataAccess() {
      if (this.dataAccessFactory == null) {
        this.dataAccessFactory = new DataAccessFactory(this);
      }
      return this.dataAccessFactory.GetAccess(this.dataAccessFactory.metadataAccessFlags);
    }
    /// <summary>
    /// This chain comes from defaultAccessFlags, which never includes the metadata cache wrapper.
    /// It serves tables and procedures that have their own .rsd or .mirorel objects.
    /// </summary>
    private EvdeFen.Sql.IDataAccess GetFullMetadataAccess() {
      if (this.dataAccessFactory == null) {
        this.dataAccessFactory = new DataAccessFactory(this);
      }
      return this.dataAccessFactory.GetAccess(this.dataAccessFactory.defaultAccessFlags);
    }
    /// <summary>
    /// Lists columns with hidden ones included and keeps those marked as keys. The foreach runs
    /// over the array returned by GetCount.
    /// </summary>
    private ColumnInfo[] GetKeyColumns(string catalog, string schema, string table) {
      ColumnInfoCollection columns = this.ListColumnsWithOptions(catalog, schema, table, true);
      ColumnInfoCollection keyColumns = new ColumnInfoCollection();
      foreach (ColumnInfo column in columns.GetCount()) {
        if (column.GetIsKey()) {
          keyColumns.Append(column);
        }
      }
      return keyColumns.GetCount();
    }

    /// <summary>
    /// Parses the references on a table's columns into foreign keys, sharing one parse cache across
    /// all the columns. With no referencing column, TypeNames.O is returned.
    /// </summary>
    private ForeignKeyInfo[] GetReferencedForeignKeys(string catalog, string schema, string table) {
      ColumnInfoCollection columns = this.ListColumnsWithOptions(catalog, schema, table, true);
      ForeignKeyCollector foreignKeys = null;
      ColumnIndex cache = new ColumnIndex();
      for (int i = 0; i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)columns).GetCount(); i++) {
        ColumnInfo column = columns.GetColumn(i);
        if (!StringUtil.IsNullOrEmpty(column.GetReference())) {
          if (foreignKeys == null) {
            foreignKeys = new ForeignKeyCollector();
          }
          foreignKeys.S(ProviderHelpers.ParseForeignKeys(column, cache));
        }
      }
      if (foreignKeys == null) {
        return TypeNames.O;
      }
      return foreignKeys.J();
    }

    /// <summary>
    /// Any single cache flag is enough for ComputeMetadataFlags to add the metadata cache wrapper.
    /// </summary>
    private static bool HasCacheFlags(TableOptionFlags flags) {
      return flags.UseCache || flags.IsStrict || flags.IsVerbose || flags.IsReadOnly || flags.IsSorted || flags.IsRecursive || flags.IsFiltered || flags.IsEnabled;
    }

    private EngineContext GetEngineContext() {
      if (this.engineContext == null) {
        this.engineContext = new EngineContext(this, null);
      }
      return this.engineContext;
    }
    /// <summary>
    /// Parses cache settings from the GetDateFormat connection string. Any failure gives default
    /// settings instead of an error.
    /// </summary>
    public CacheSettings GetCacheSettings() {
      try {
        return CacheSettings.x(this.GetDateFormat(), (KeyValueMap<string, string>)null, (CacheSettings)null);
      } catch (Exception) {
        return new CacheSettings();
      }
    }
    /// <summary>
    /// Copies columns for a joined statement. Ordinals become positions 0, 1, 2 and so on, the
    /// binary type becomes 0, every flag is set false except nullable, which is set true, and the
    /// reference is dropped.
    /// </summary>
    private static ColumnInfoCollection ToJoinColumns(ColumnInfoCollection columns) {
      ItemList2<ColumnInfo> result = new ItemList2<ColumnInfo>();
      if (columns != null) {
        for (int i = 0; i < ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)columns).GetCount(); i++) {
          ColumnInfo column = ((SearchableCollection<EvdeFen.Sql.ColumnInfo>)columns).GetItem(i);
          ColumnInfo copy = ColumnInfo.CreateFrom(column, i, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(),
              column.GetDataType(), 0, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), false, false, false, true, false, false, false, column.GetDescription(), (string)null);
          result.Add(copy);
        }
      }
      return new ColumnInfoCollection(result.T());
    }
    /// <summary>
    /// Keys are lowercased. A null value removes an existing key instead of storing null; any other
    /// value, the empty string included, is stored.
    /// </summary>
    private static void SetOrRemove(ColumnIndex settings, string name, string value) {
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
    /// Interlocked.Increment keeps ids unique across threads; the first id in a process is "1".
    /// </summary>
    internal static string NextConnectionId() {
      return Interlocked.Increment(ref ProviderConnection.connectionCounter) + "";
    }
    /// <summary>
    /// Returns the first index where StringUtil.Iq matches, or -1 for a null array or when nothing
    /// matches.
    /// </summary>
    private static int IndexOfIgnoreCase(string[] values, string value) {
      if (values != null) {
        for (int i = 0; i < values.Length; i++) {
          if (StringUtil.Iq(values[i], value)) {
            return i;
          }
        }
      }
      return -1;
    }
    /// <summary>
    /// Criteria whose J is from 2 to 6 are applied locally after the query. J 0 is not applied, and
    /// J 1 sends its value to the access instead.
    /// </summary>
    private static bool IsPostFilter(FilterCriterion criterion) {
      return criterion.J == 4 || criterion.J == 2 || criterion.J == 3 || criterion.J == 5 || criterion.J == 6;
    }
    /// <summary>
    /// Logging wrapper placed directly around the primary access in every factory chain. Each
    /// metadata call logs its start, result count and elapsed time, and rewrites results for
    /// ReturnCatalog, ReturnSchema and UpperCaseIdentifiers before they reach the outer wrappers.
    /// Errors are logged and rethrown unchanged.
    /// </summary>
    internal sealed class LoggingDataAccess : EvdeFen.Sql.ProxyIDataAccess, EvdeFen.Sql.IRelationalDataAccess {
      private ProviderConnection connection;

      public LoggingDataAccess(EvdeFen.Sql.IDataAccess next, ProviderConnection owner) : base(owner, next) {
        connection = owner;
      }

      /// <summary>
      /// The catalog list becomes empty when ReturnCatalog is off, so clients see no catalogs.
      /// </summary>
      public override CatalogInfo[] GetCatalogs() {
        connection.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Executing catalog query", new object[0]));
        long start = Clock.Y();
        try {
          CatalogInfo[] catalogs = this.GetNext().GetCatalogs();
          if (catalogs != null) {
            connection.metadataSettings.Load(connection);
            if (!connection.metadataSettings.returnCatalog) {
              catalogs = new CatalogInfo[0];
            }
          }
          long end = Clock.Y();
          connection.LogEvent(2, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  catalog query", new object[0]), " ", MessageCatalog.Format("Success: {0} results ({1} ms)", new object[] { (catalogs == null) ? 0 : catalogs.Length, end - start }) }));
          return catalogs;
        } catch (Exception e) {
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  catalog query", new object[0]), " ", MessageCatalog.Format("Error: {0}", new object[] { StringUtil.sw(e) }) }));
          throw;
        }
      }

      /// <summary>
      /// Schemas are rewritten into a new array only when a setting requires it. With ReturnCatalog
      /// off, an entry for C.S becomes null.S; with UpperCaseIdentifiers, both parts pass through
      /// StringUtil.ax. Unchanged entries are reused.
      /// </summary>
      public override SchemaInfo[] GetSchemas(string catalog) {
        connection.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Executing schema query: [{0}]", new object[] { catalog == null ? "<NULL>" : catalog }));
        long start = Clock.Y();
        try {
          SchemaInfo[] schemas = this.GetNext().GetSchemas(catalog);
          if (schemas != null) {
            ProviderConnection.MetadataSettings settings = connection.GetMetadataSettings();
            if ((settings.upperCaseIdentifiers) || (!settings.returnCatalog || !settings.returnSchema)) {
              SchemaInfo[] adjusted = new SchemaInfo[schemas.Length];
              for (int i = 0; i < schemas.Length; i++) {
                SchemaInfo schema = schemas[i];
                string catalogName = schema.GetCatalogName();
                string schemaName = schema.GetSchemaName();
                bool changed = false;
                if (!settings.returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (settings.upperCaseIdentifiers) {
                  catalogName = StringUtil.ax(catalogName);
                  schemaName = StringUtil.ax(schemaName);
                  changed = true;
                }
                if (changed) {
                  adjusted[i] = SchemaInfo.CreateFrom(schema, catalogName, schemaName);
                } else {
                  adjusted[i] = schema;
                }
              }
              schemas = adjusted;
            }
          }
          long end = Clock.Y();
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  schema query: [{0}]", new object[] { catalog == null ? "<NULL>" : catalog }), " ", MessageCatalog.Format("Success: {0} results ({1} ms)", new object[] { (schemas == null) ? 0 : schemas.Length, end - start }) }));
          return schemas;
        } catch (Exception e) {
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  schema query: [{0}]", new object[] { catalog == null ? "<NULL>" : catalog }), " ", MessageCatalog.Format("Error: {0}", new object[] { StringUtil.sw(e) }) }));
          throw;
        }
      }

      public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes) {
        connection.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Executing table schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }));
        long start = Clock.Y();
        try {
          TableInfo[] tables = this.GetTablesCore(catalog, schema, table, tableTypes);
          long end = Clock.Y();
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  table schema query: Table: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", MessageCatalog.Format("Success: {0} results ({1} ms)", new object[] { (tables == null) ? 0 : tables.Length, end - start }) }));
          return tables;
        } catch (Exception e) {
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  table schema query: Table: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", MessageCatalog.Format("Error: {0}", new object[] { StringUtil.sw(e) }) }));
          throw;
        }
      }

      /// <summary>
      /// Applies the same name rewriting to columns, plus renumbering when Columns is listed in
      /// QueryFullMetadata: ordinals restart at 0 at each change of table, schema or catalog, so
      /// t1(a, b) followed by t2(c) becomes 0, 1, 0. Entries are replaced in place, and the
      /// previous entry is read after its own rewrite, so both sides compare adjusted names.
      /// </summary>
      public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column) {
        connection.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Executing column schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }));
        long start = Clock.Y();
        try {
          ColumnInfo[] columns = this.GetNext().GetColumns(catalog, schema, table, column);
          ProviderConnection.MetadataSettings settings = connection.GetMetadataSettings();
          bool renumber = ProviderConnection.IndexOfIgnoreCase((string[]) connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1;
          if (settings.upperCaseIdentifiers || !settings.returnCatalog || !settings.returnSchema || renumber) {
            int ordinalCounter = 0;
            for (int i = 0; i < columns.Length; i++) {
              ColumnInfo info = columns[i];
              string catalogName = info.GetCatalogName();
              string schemaName = info.GetSchemaName();
              string tableName = info.GetTableName();
              string columnName = info.GetColumnName();
              int ordinal = info.GetOrdinal();
              bool changed = false;
              if (!settings.returnCatalog && catalogName != null) {
                catalogName = null;
                changed = true;
              }
              if (!settings.returnSchema && schemaName != null) {
                schemaName = null;
                changed = true;
              }
              if (settings.upperCaseIdentifiers) {
                catalogName = StringUtil.ax(catalogName);
                schemaName = StringUtil.ax(schemaName);
                tableName = StringUtil.ax(tableName);
                columnName = StringUtil.ax(columnName);
                changed = true;
              }
              if (renumber) {
                if (i > 0) {
                  ColumnInfo previous = columns[i - 1];
                  if (!StringUtil.Iq(tableName, previous.GetTableName()) || !StringUtil.Iq(schemaName, previous.GetSchemaName()) || !StringUtil.Iq(catalogName, previous.GetCatalogName())) {
                    ordinalCounter = 0;
                  }
                }
                if (ordinal != ordinalCounter) {
                  ordinal = ordinalCounter;
                  changed = true;
                }
                ordinalCounter++;
              }
              if (changed) {
                // The rebuilt entry uses the table name as table alias and the column name as
                // column alias.
                columns[i] = ColumnInfo.CreateFrom(info, ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName,
                    info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference());
              }
            }
          }
          long end = Clock.Y();
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  column schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", MessageCatalog.Format("Success: {0} results ({1} ms)", new object[] { (columns == null) ? 0 : columns.Length, end - start }) }));
          return columns;
        } catch (Exception e) {
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  column schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", MessageCatalog.Format("Error: {0}", new object[] { StringUtil.sw(e) }) }));
          throw;
        }
      }

      /// <summary>
      /// Procedures and procedure parameters are rewritten in place the same way, including
      /// upper-casing of procedure and parameter names.
      /// </summary>
      public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
        connection.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Executing procedure schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }));
        long start = Clock.Y();
        try {
          SpInfo[] procedures = this.GetNext().GetProcedures(catalog, schema, procedure);
          if (procedures != null) {
            ProviderConnection.MetadataSettings settings = connection.GetMetadataSettings();
            if (settings.upperCaseIdentifiers || !settings.returnCatalog || !settings.returnSchema) {
              for (int i = 0, count = procedures.Length; i < count; i++) {
                SpInfo info = procedures[i];
                string catalogName = info.GetCatalogName();
                string schemaName = info.GetSchemaName();
                string procedureName = info.GetProcedureName();
                bool changed = false;
                if (!settings.returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (settings.upperCaseIdentifiers) {
                  catalogName = StringUtil.ax(catalogName);
                  schemaName = StringUtil.ax(schemaName);
                  procedureName = StringUtil.ax(procedureName);
                  changed = true;
                }
                if (changed) {
                  procedures[i] = SpInfo.CreateFrom(info, catalogName, schemaName, procedureName, info.GetProcedureType(), info.GetIsHidden(), info.GetDescription());
                }
              }
            }
          }
          long end = Clock.Y();
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  procedure schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", MessageCatalog.Format("Success: {0} results ({1} ms)", new object[] { (procedures == null) ? 0 : procedures.Length, end - start }) }));
          return procedures;
        } catch (Exception e) {
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  procedure schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", MessageCatalog.Format("Error: {0}", new object[] { StringUtil.sw(e) }) }));
          throw;
        }
      }

      public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
        connection.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Executing procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }));
        long start = Clock.Y();
        try {
          SpParameterInfo[] parameters = this.GetNext().GetProcedureParameters(catalog, schema, procedure);
          if (parameters != null) {
            ProviderConnection.MetadataSettings settings = connection.GetMetadataSettings();
            if (settings.upperCaseIdentifiers || !settings.returnCatalog || !settings.returnSchema) {
              for (int i = 0; i < parameters.Length; i++) {
                SpParameterInfo info = parameters[i];
                string catalogName = info.GetCatalogName();
                string schemaName = info.GetSchemaName();
                string procedureName = info.GetProcedureName();
                string parameterName = info.GetParameterName();
                bool changed = false;
                if (!settings.returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (settings.upperCaseIdentifiers) {
                  catalogName = StringUtil.ax(catalogName);
                  schemaName = StringUtil.ax(schemaName);
                  procedureName = StringUtil.ax(procedureName);
                  parameterName = StringUtil.ax(parameterName);
                  changed = true;
                }
                if (changed) {
                  parameters[i] = SpParameterInfo.CreateFrom(info, info.GetOrdinal(), info.GetId(), catalogName, schemaName, procedureName, parameterName, info.GetParamType(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetIsNullable(), info.GetIsRequired(), info.GetDataTypeName(), info.GetDescription());
                }
              }
            }
          }
          long end = Clock.Y();
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", MessageCatalog.Format("Success: {0} results ({1} ms)", new object[] { (parameters == null) ? 0 : parameters.Length, end - start }) }));
          return parameters;
        } catch (Exception e) {
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  procedure parameters schema query: [{0}]", new object[] { procedure == null ? "<NULL>" : procedure }), " ", MessageCatalog.Format("Error: {0}", new object[] { StringUtil.sw(e) }) }));
          throw;
        }
      }
      /// <summary>
      /// Indexes follow the same pattern. A ProviderError is reported as a warning through
      /// ReportMessage instead of being logged as an error, and it is still rethrown.
      /// </summary>
      public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
        connection.LogEvent(2, LogEntry2.MetaSchema, MessageCatalog.Format("Executing indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }));
        long start = Clock.Y();
        try {
          IndexInfo[] indexes = this.GetNext().GetIndexes(catalog, schema, table);
          if (indexes != null) {
            ProviderConnection.MetadataSettings settings = connection.GetMetadataSettings();
            if (settings.upperCaseIdentifiers || !settings.returnCatalog || !settings.returnSchema) {
              for (int i = 0; i < indexes.Length; i++) {
                IndexInfo info = indexes[i];
                string catalogName = info.GetCatalogName();
                string schemaName = info.GetSchemaName();
                string tableName = info.GetTableName();
                string columnName = info.GetColumnName();
                string indexName = info.GetIndexName();
                bool changed = false;
                if (!settings.returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (settings.upperCaseIdentifiers) {
                  catalogName = StringUtil.ax(catalogName);
                  schemaName = StringUtil.ax(schemaName);
                  tableName = StringUtil.ax(tableName);
                  columnName = StringUtil.ax(columnName);
                  indexName = StringUtil.ax(indexName);
                  changed = true;
                }
                if (changed) {
                  indexes[i] = IndexInfo.CreateFrom(info, catalogName, schemaName, tableName, indexName, columnName, info.GetIsUnique(), info.GetIsprimary(), info.GetType(), info.GetSortOrder(), info.GetOrdinal());
                }
              }
            }
          }
          long end = Clock.Y();
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", MessageCatalog.Format("Success: {0} results ({1} ms)", new object[] { (indexes == null) ? 0 : indexes.Length, end - start }) }));
          return indexes;
        } catch (ProviderError e) {
          connection.ReportMessage(StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", MessageCatalog.Format("Warning: {0}", new object[] { StringUtil.sw(e) }) }), 2 /*WARNING*/);
          throw;
        } catch (Exception e) {
          connection.LogEvent(1, LogEntry2.MetaSchema, StringUtil.YR("{0}{1}{2}", new string[] { MessageCatalog.Format("Executed  indexes schema query: [{0}]", new object[] { table == null ? "<NULL>" : table }), " ", MessageCatalog.Format("Error: {0}", new object[] { StringUtil.sw(e) }) }));
          throw;
        }
      }

      /// <summary>
      /// These relational calls pass through only when the next access supports them; otherwise
      /// they return null or do nothing.
      /// </summary>
      public EvdeFen.Sql.IResultSet GetRelationalCatalogs(string catalog) {
        if (this._next is EvdeFen.Sql.IRelationalDataAccess) {
          return ((EvdeFen.Sql.IRelationalDataAccess) this._next).GetRelationalCatalogs(catalog);
        } else {
          return null;
        }
      }

      public EvdeFen.Sql.IResultSet GetRelationalUsers(string catalog) {
        if (this._next is EvdeFen.Sql.IRelationalDataAccess) {
          return ((EvdeFen.Sql.IRelationalDataAccess) this._next).GetRelationalUsers(catalog);
        } else {
          return null;
        }
      }

      public void ChangeCatalog(string catalog) {
        if (this._next is EvdeFen.Sql.IRelationalDataAccess) {
          ((EvdeFen.Sql.IRelationalDataAccess) this._next).ChangeCatalog(catalog);
        }
      }

      public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind) {
        return this.GetNext().GetForeignKeys(catalog, schema, table, kind);
      }

      /// <summary>
      /// Builds the table list from the Tables and Views properties when they are set, otherwise
      /// from the next access. In each list, "*" includes everything the source has. A listed name
      /// found in the source uses the source's entry; a name not found is still returned as a
      /// configured entry. Names are then rewritten. With ReturnViewsAsTables, views are retyped
      /// "TABLE" and, when tables are requested, fetched and appended.
      /// </summary>
      private EvdeFen.Sql.TableInfo[] GetTablesCore(string catalog, string schema, string table, string[] tableTypes) {
        connection.metadataSettings.Load(connection);
        ProviderConnection.MetadataSettings settings = connection.metadataSettings;
        System.Collections.Generic.IDictionary<string, string> requestedTypes = StringUtil.ai(tableTypes);
        string tablesFilter = null;
        string viewsFilter = null;
        // When StringUtil.ai yields null, both filters apply. Otherwise a filter applies only if
        // its type, "TABLE" or "VIEW", was requested.
        if (requestedTypes == null) {
          tablesFilter = settings.tablesFilter;
          viewsFilter = settings.viewsFilter;
        } else {
          if (requestedTypes.ContainsKey("TABLE")) {
            tablesFilter = settings.tablesFilter;
          }
          if (requestedTypes.ContainsKey("VIEW")) {
            viewsFilter = settings.viewsFilter;
          }
        }
        TableInfoCollection result = new TableInfoCollection();
        EvdeFen.Sql.IDataAccess next = this.GetNext();
        bool addViewsAsTables;
        if (!StringUtil.IsNullOrEmpty(tablesFilter) || !StringUtil.IsNullOrEmpty(viewsFilter)) {
          TableInfoCollection sourceTables;
          TableInfoCollection configured;
          bool includeAll;
          ItemEnumerator<EvdeFen.Sql.TableInfo> items;
          if (!StringUtil.IsNullOrEmpty(tablesFilter)) {
            sourceTables = new TableInfoCollection(next.GetTables(catalog, schema, table, connection.GetTableTypeExtension().GetTableTypes()));
            configured = new TableInfoCollection();
            includeAll = this.AddConfiguredTables(tablesFilter, configured, true, catalog, schema);
            // With "*", the whole source list is added first, and listed entries found in the
            // source are not added again. Entries missing from the source are still appended.
            if (includeAll) {
              result.AddCollection(sourceTables);
            }
            items = configured.GetInnerList().i();
            try {
              while (items.MoveNext()) {
                EvdeFen.Sql.TableInfo info = items.Current;
                int index = sourceTables.IndexOf(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
                if (index > -1) {
                  if (!includeAll) {
                    result.Append(sourceTables.GetItem(index));
                  }
                } else {
                  result.Append(info);
                }
              }
            } finally {
              if (items != null) {
                items.Dispose();
              }
            }
          }
          if (!StringUtil.IsNullOrEmpty(viewsFilter)) {
            TableInfoCollection sourceViews = new TableInfoCollection(next.GetTables(catalog, schema, table, connection.GetTableTypeExtension().GetViewTypes()));
            TableInfoCollection configuredViews = new TableInfoCollection();
            bool includeAllViews = this.AddConfiguredTables(viewsFilter, configuredViews, false, catalog, schema);
            if (includeAllViews) {
              result.AddCollection(sourceViews);
            }
            items = configuredViews.GetInnerList().i();
            try {
              while (items.MoveNext()) {
                EvdeFen.Sql.TableInfo info = items.Current;
                int index = sourceViews.IndexOf(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
                if (index > -1) {
                  if (!includeAllViews) {
                    result.Append(sourceViews.GetItem(index));
                  }
                } else {
                  result.Append(info);
                }
              }
            } finally {
              if (items != null) {
                items.Dispose();
              }
            }
          }
        } else {
          result.AddRange(next.GetTables(catalog, schema, table, tableTypes));
        }
        if (settings.upperCaseIdentifiers || (!settings.returnCatalog) || (!settings.returnSchema) || settings.returnViewsAsTables) {
          for (int i = 0, count = result.GetCount(); i < count; i++) {
            EvdeFen.Sql.TableInfo info = result.GetItem(i);
            string catalogName = info.GetCatalogName();
            string schemaName = info.GetSchemaName();
            string tableName = info.GetTableName();
            string tableType = info.GetTableType();
            bool changed = false;
            if (!settings.returnCatalog && catalogName != null) {
              catalogName = null;
              changed = true;
            }
            if (!settings.returnSchema && schemaName != null) {
              schemaName = null;
              changed = true;
            }
            if (settings.upperCaseIdentifiers) {
              catalogName = StringUtil.ax(catalogName);
              schemaName = StringUtil.ax(schemaName);
              tableName = StringUtil.ax(tableName);
              changed = true;
            }
            // View types become "TABLE" in the rewrite, so clients see views as tables.
            if (settings.returnViewsAsTables && StringUtil.Im(connection.GetTableTypeExtension().GetViewTypes(), tableType)) {
              tableType = "TABLE";
              changed = true;
            }
            if (changed) {
              EvdeFen.Sql.TableInfo adjusted = EvdeFen.Sql.TableInfo.CreateFrom(info, catalogName, schemaName, tableName, tableType, info.GetProperties(), info.GetRemark(), info.GetIsHidden());
              result.SetItem(i, adjusted);
            }
          }
        }
        addViewsAsTables = false;
        if (settings.returnViewsAsTables) {
          if (requestedTypes != null) {
            addViewsAsTables = requestedTypes.ContainsKey("TABLE");
          } else {
            addViewsAsTables = true;
          }
        }
        // The recursive call requests only view types, so the views come back retyped and are
        // appended after the tables.
        if (addViewsAsTables) {
          result.AddRange(this.GetTablesCore(catalog, schema, table, connection.GetTableTypeExtension().GetViewTypes()));
        }
        return result.ToArray();
      }

      /// <summary>
      /// Parses a comma list of table names into configured entries and reports whether "*"
      /// appeared. When SupportsOnlyCatalogOrSchema is on, entry parts are shifted: with multiple
      /// catalogs the schema part becomes the catalog, and with multiple schemas the catalog part
      /// is dropped. Missing parts take the effective catalog and schema, and the name is
      /// upper-cased when UpperCaseIdentifiers is set.
      /// </summary>
      private bool AddConfiguredTables(string filter, TableInfoCollection tables, bool isTable, string catalog, string schema) {
        if (StringUtil.IsNullOrEmpty(filter)) {
          return false;
        }
        bool catalogOrSchemaOnly = connection.GetBoolOption(DbOptions.SupportsOnlyCatalogOrSchema, false);
        bool multipleCatalogs = connection.GetBoolOption(DbOptions.SupportsMultipleCatalogs, false);
        bool multipleSchemas = connection.GetBoolOption(DbOptions.SupportsMultipleSchemas, false);
        string defaultCatalog = connection.GetCatalogName();
        string defaultSchema = connection.GetSchemaName();
        // The request's catalog and schema count only on multi-catalog or multi-schema sources;
        // otherwise the connection's own names are the effective ones.
        string effectiveCatalog = (multipleCatalogs && !StringUtil.IsNullOrEmpty(catalog)) ? catalog : defaultCatalog;
        string effectiveSchema = (multipleSchemas && !StringUtil.IsNullOrEmpty(schema)) ? schema : defaultSchema;
        bool includeAll = false;
        foreach (string entry in StringUtil.U(filter, true, ',', true, true)) {
          if (entry.Equals("*")) {
            includeAll = true;
          } else {
            EvdeFen.Sql.SqlTable parsed = TableNameParser.V(new EvdeFen.Sql.SqlTokenizer(entry));
            string entryCatalog = parsed.GetCatalog();
            string entrySchema = parsed.GetSchema();
            if (catalogOrSchemaOnly & multipleCatalogs) {
              entryCatalog = entrySchema;
              entrySchema = null;
            } else if (catalogOrSchemaOnly & multipleSchemas) {
              entryCatalog = null;
            }
            // On a multi-catalog source, an entry with no catalog cannot be placed when the
            // connection has none either, so an error is raised. The same holds for schemas just
            // below.
            if (multipleCatalogs && StringUtil.IsNullOrEmpty(entryCatalog) && StringUtil.IsNullOrEmpty(connection.GetCatalogName())) {
              throw new EngineException("Core", "The catalog needs to be specified in the TABLE or VIEW property.", null);
            }
            if (multipleSchemas && StringUtil.IsNullOrEmpty(entrySchema) && StringUtil.IsNullOrEmpty(connection.GetSchemaName())) {
              throw new EngineException("Core", "The schema needs to be specified in the TABLE or VIEW property.", null);
            }
            // An entry is kept only when each part is null, the effective value is empty, or
            // StringUtil.Iq matches the effective value.
            if (entryCatalog == null || StringUtil.IsNullOrEmpty(effectiveCatalog) || StringUtil.Iq(entryCatalog, effectiveCatalog)) {
              if (entrySchema == null || StringUtil.IsNullOrEmpty(effectiveSchema) || StringUtil.Iq(entrySchema, effectiveSchema)) {
                entryCatalog = entryCatalog == null ? effectiveCatalog : entryCatalog;
                entrySchema = entrySchema == null ? effectiveSchema : entrySchema;
                string name = (connection.metadataSettings.upperCaseIdentifiers ? StringUtil.ax(parsed.GetName()) : parsed.GetName());
                tables.Append(new EvdeFen.Sql.TableInfo(entryCatalog, entrySchema, name, isTable ? "TABLE" : "VIEW", null, null, false, null));
              }
            }
          }
        }
        return includeAll;
      }
    }
    /// <summary>
    /// Builds and caches access chains keyed by a bit mask. Bit 2 adds the logging wrapper, 4 the
    /// metadata cache, 8 the pseudo-table filter and 16 the user-defined views wrapper, applied in
    /// that order around the primary access. Mask 22 therefore gives
    /// UserViews(MetadataCache(Logging(primary))).
    /// </summary>
    internal sealed class DataAccessFactory {
      /// <summary>
      /// Both masks are computed once, in the constructor, from the connection's options and
      /// properties.
      /// </summary>
      public readonly long defaultAccessFlags;
      public readonly long metadataAccessFlags;
      ProviderConnection connection;
      static readonly long LoggingFlag = 2L, MetadataCacheFlag = 4L, PseudoTableFlag = 8L, UserViewsFlag = 16L;
      KeyValueMap<long, EvdeFen.Sql.IDataAccess> accessCache = new KeyValueMap<long, EvdeFen.Sql.IDataAccess>();

      public DataAccessFactory(ProviderConnection owner) {
        this.connection = owner;
        this.defaultAccessFlags = this.ComputeDefaultFlags();
        this.metadataAccessFlags = this.ComputeMetadataFlags();
      }

      /// <summary>
      /// The first lookup runs without the lock. The second, inside it, stops two threads from
      /// building the same chain twice. A chain whose creation throws is not cached, so the next
      /// call tries again.
      /// </summary>
      public EvdeFen.Sql.IDataAccess GetAccess(long flags) {
        EvdeFen.Sql.IDataAccess access = (EvdeFen.Sql.IDataAccess) this.accessCache.J(flags);
        if (access == null) {
          lock (this.accessCache) {
            access = (EvdeFen.Sql.IDataAccess) this.accessCache.J(flags);
            if (access == null) {
              access = this.CreateAccess(flags);
              this.accessCache.x(flags, access);
            }
          }
        }
        return access;
      }

      /// <summary>
      /// Under the same lock used for creation, closes every cached chain that supports
      /// ISupportClose and removes each entry from the cache.
      /// </summary>
      public void CloseAll() {
        lock (this.accessCache) {
          DictionaryEnumerator keys = this.accessCache.R();
          while (keys.XtN()) {
            long key = (long)keys.XtX();
            EvdeFen.Sql.IDataAccess access = (EvdeFen.Sql.IDataAccess) this.accessCache.J(key);
            if (access is EvdeFen.Sql.ISupportClose) {
              ((EvdeFen.Sql.ISupportClose) access).Close();
            }
            this.accessCache.k(key);
          }
        }
      }
      private EvdeFen.Sql.IDataAccess CreateAccess(long flags) {
        EvdeFen.Sql.IDataAccess access = this.connection.GetPrimaryAccess();
        if ((flags & LoggingFlag) > 0L) {
          access = new LoggingDataAccess(access, this.connection);
        }
        if ((flags & MetadataCacheFlag) > 0L) {
          // The metadata cache is connected as soon as it is wrapped. A failure is logged and
          // rethrown as a plain Exception carrying the message.
          access = new MetadataCacheProxy(this.connection, access);
          try {
            access.Connect();
          } catch (Exception e) {
            string message = StringUtil.sw(e);
            this.connection.LogEvent(1, LogEntry2.MetaSchema, message, new object[0]);
            throw new Exception(message, e);
          }
        }
        if ((flags & PseudoTableFlag) > 0L) {
          access = new MetadataFilterAccess(this.connection, access, this.CreatePseudoTableProvider());
        }
        // A views store object, if set, is registered before the JSON file, the same order used
        // elsewhere.
        if ((flags & UserViewsFlag) > 0L) {
          access = new UserViewDataAccess(this.connection, access);
          if (this.connection.ResolveProperty("UserDefinedViewsStore")!=null) {
            object store = this.connection.ResolveProperty("UserDefinedViewsStore");
            ((UserViewDataAccess)access).RegisterView(new ReflectedViewMetadata(this.connection, store));
          }
          ((UserViewDataAccess)access).RegisterView(JsonViewMetadata.GetOrCreate(this.connection, this.connection.GetUserDefinedViewsPath()));
        }
        return access;
      }
      /// <summary>
      /// The default mask always includes logging and never the metadata cache; pseudo tables and
      /// user-defined views are added when configured.
      /// </summary>
      private long ComputeDefaultFlags() {
        long flags = LoggingFlag;
        if ((Type) this.connection.GetDbOption(EvdeFen.Sql.DbOptions.PseudoTableProvider) != null) {
          flags |= PseudoTableFlag;
        }
        if (!StringUtil.IsNullOrEmpty(this.connection.GetUserDefinedViewsPath())) {
          flags |= UserViewsFlag;
        }
        return flags;
      }
      /// <summary>
      /// The metadata mask adds the cache only for sources that are not real databases, or for real
      /// ones with ForceMetadataCache, and only when at least one cache flag is set.
      /// </summary>
      private long ComputeMetadataFlags() {
        long flags = LoggingFlag;
        if (!this.connection.connectionSettings.IsRealDb() || this.connection.GetBoolSetting("ForceMetadataCache", false)) {
          if (ProviderConnection.HasCacheFlags(MetadataCacheProxy.LoadCacheFlags(this.connection))) {
            flags |= MetadataCacheFlag;
          }
        }
        if ((Type) this.connection.GetDbOption(EvdeFen.Sql.DbOptions.PseudoTableProvider) != null) {
          flags |= PseudoTableFlag;
        }
        if (!StringUtil.IsNullOrEmpty(this.connection.GetUserDefinedViewsPath())) {
          flags |= UserViewsFlag;
        }
        return flags;
      }
      /// <summary>
      /// Creates the configured pseudo-table provider and gives it this connection. Without a
      /// configured type, the provider is null.
      /// </summary>
      private IConnectionSupport CreatePseudoTableProvider() {
        Type providerType = (Type) this.connection.GetDbOption(EvdeFen.Sql.DbOptions.PseudoTableProvider);
        IConnectionSupport provider = providerType == null ? null : (IConnectionSupport) Activator.CreateInstance(providerType);
        if (providerType != null) {
          provider.SetConnection(this.connection);
        }
        return provider;
      }
    }
    protected internal sealed partial class MetadataSettings {
      /// <summary>
      /// MetadataSettings holds a parsed snapshot of connection properties. Nullable fields stay
      /// null when a property is unset or fails to parse, so callers can tell a missing value from
      /// a given one. Load fills them once, and after Invalidate the next Load reads everything
      /// again.
      /// </summary>
      public int? defaultColumnSize;
      public int? defaultDecimalPrecision;
      public int? defaultDecimalScale;
      public int? defaultTimestampScale;
      public int? booleanColumnSize;
      public int? dateTimeColumnSize;
      public int? timeColumnSize;
      public int? dateColumnSize;
      public int? logVerbosity;
      public int? maxPrecision;
      public int? maxKeyColumnSize;
      public bool? isOffline;
      public bool? isQueryPassthrough;
      public bool? disableTelemetry;
      public string logFilePath, logModules;
      public bool returnCatalog, returnSchema, returnViewsAsTables, upperCaseIdentifiers, convertDateTimeToGmt;
      public string browsableSchemas, tablesFilter, viewsFilter;
      bool loaded;
      public MetadataSettings() {
        this.loaded = false;
      }
      /// <summary>
      /// Double-checked on loaded: the lock lets one thread parse, and loaded is set only after
      /// every field is filled.
      /// </summary>
      public void Load(ProviderConnection connection) {
        if (!this.loaded) {
          lock (this) {
            if (!this.loaded) {
              this.defaultColumnSize = this.ReadInt(connection, "defaultcolumnsize");
              this.defaultDecimalPrecision = this.ReadInt(connection, "defaultdecimalprecision");
              this.defaultDecimalScale = this.ReadInt(connection, "defaultdecimalscale");
              this.defaultTimestampScale = this.ReadInt(connection, "defaulttimestampscale");
              this.booleanColumnSize = this.ReadInt(connection, "booleancolumnsize");
              this.dateTimeColumnSize = this.ReadInt(connection, "datetimecolumnsize");
              this.dateColumnSize = this.ReadInt(connection, "datecolumnsize");
              this.timeColumnSize = this.ReadInt(connection, "timecolumnsize");
              this.logFilePath = this.ReadLogFile(connection);
              this.logModules = this.ReadLogModules(connection);
              this.logVerbosity = this.ReadLogVerbosity(connection);
              this.maxPrecision = this.ReadInt(connection, "maxprecision");
              this.maxKeyColumnSize = this.ReadInt(connection, "MaxKeyColumnSize");
              this.isOffline = this.ReadBool(connection, "offline");
              // The QueryPassthrough property name can be replaced through the global
              // QueryPassthroughAlternativeName setting.
              this.isQueryPassthrough = this.ReadBool(connection, AppConfig.l.GetConfigAsString(DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
              this.disableTelemetry = this.ReadBool(connection, "DisableTelemetry");
              // DisableTelemetry falls back to the environment variable of the same name when the
              // property is unset or unparsable.
              if (!this.disableTelemetry.HasValue) {
                this.disableTelemetry = this.ReadEnvironmentBool("DisableTelemetry");
              }
              this.returnCatalog = connection.GetBoolSetting("ReturnCatalog", true);
              this.returnSchema = connection.GetBoolSetting("ReturnSchema", true);
              this.returnViewsAsTables = connection.GetBoolSetting("ReturnViewsAsTables", false);
              // BrowsAbleSchemas, Tables and Views are kept as raw text; GetSchemas and
              // LoggingDataAccess parse them.
              this.browsableSchemas = connection.GetConnectionProperty("BrowsAbleSchemas");
              this.tablesFilter = connection.GetConnectionProperty("Tables");
              this.viewsFilter = connection.GetConnectionProperty("Views");
              this.upperCaseIdentifiers = connection.GetBoolSetting("UpperCaseIdentifiers", false);
              this.convertDateTimeToGmt = connection.GetBoolSetting("convertdatetimetogmt", false);
              this.loaded = true;
            }
          }
        }
      }

      /// <summary>
      /// Only clears the flag. The old values stay in the fields until the next Load overwrites
      /// them.
      /// </summary>
      public void Invalidate() {
        this.loaded = false;
      }
      private string ReadLogModules(ProviderConnection connection) {
        return connection.GetConnectionProperty("Logmodules");
      }
      /// <summary>
      /// EVDEFEN_LOG_FILE takes priority over the Logfile property. A relative path with no scheme
      /// is resolved against the location, or against the current directory when there is no
      /// location.
      /// </summary>
      private string ReadLogFile(ProviderConnection connection) {
        string logFile = ProviderHelpers.GetEnvironmentVariableOrDefault("EVDEFEN_LOG_FILE", null, null);
        if (StringUtil.IsNullOrEmpty(logFile)) {
          logFile = connection.GetConnectionProperty("Logfile");
        }
        // The working directory is applied only to non-empty values for which StringUtil.HC is
        // false and that contain no "://". An exception there keeps the value as it was read.
        if (logFile != null && logFile.Length > 0 && !StringUtil.HC(logFile) && logFile.IndexOf("://") < 0) {
          try {
            logFile = StringUtil.o(connection.GetWorkingDirectory(), logFile);
          } catch (Exception) { }
        }
        return logFile;
      }

      /// <summary>
      /// EVDEFEN_LOG_VERBOSITY takes priority over the Verbosity property.
      /// </summary>
      private int? ReadLogVerbosity(ProviderConnection connection) {
        string verbosity = ProviderHelpers.GetEnvironmentVariableOrDefault("EVDEFEN_LOG_VERBOSITY", null, null);
        if (!StringUtil.IsNullOrEmpty(verbosity)) {
          try {
            return StringUtil.Kh(verbosity, 0);
          } catch (Exception) { }
        }
        return this.ReadInt(connection, "Verbosity");
      }

      /// <summary>
      /// Unset or empty properties give null, and a value that makes StringUtil.Kh throw also gives
      /// null.
      /// </summary>
      private int? ReadInt(ProviderConnection connection, string name) {
        string value = connection.GetConnectionProperty(name);
        if (!StringUtil.IsNullOrEmpty(value)) {
          try {
            return StringUtil.Kh(value, 0);
          } catch (Exception) { }
        }
        return new int?();
      }

      private bool? ReadBool(ProviderConnection connection, string name) {
        string value = connection.GetConnectionProperty(name);
        if (!StringUtil.IsNullOrEmpty(value)) {
          try {
            return StringUtil.Id(value, false);
          } catch (Exception) { }
        }
        return new bool?();
      }
      /// <summary>
      /// Reads the environment directly through Environment.GetEnvironmentVariable, unlike the log
      /// variables, which go through ProviderHelpers.
      /// </summary>
      private bool? ReadEnvironmentBool(string name) {
        string value = Environment.GetEnvironmentVariable(name);
        if (!StringUtil.IsNullOrEmpty(value)) {
          try {
            return StringUtil.Id(value, false);
          } catch (Exception) { }
        }
        return new bool?();
      }
    }

    /// <summary>
    /// Holds the slots that LoadExtensions fills and that CreateInstance, GetDbOption and the
    /// extension accessors read. A slot stays null when its type is unset or failed to load.
    /// </summary>
    internal sealed class ProviderExtensions {
      public IProviderOptionsExtension providerOptions;
      public EvdeFen.Sql.IDataTypeExtension dataTypes;
      public IFunctionResolver functionResolver;
      public IColumnSource bulkInfoColumns;
      public IKeyResolver customCapabilities;
      public EvdeFen.Sql.ITableTypeExtension tableTypes;
      public IColumnLoader updateKeyProvider;
      public IColumnCollector deleteKeyProvider;

      public ProviderExtensions() { }
    }

    /// <summary>
    /// Writes a connection string from a property map, controlled by flag bits. Bit 1 sorts names.
    /// Bits 256, 512, 1024, 2048 and 4096 drop underscore, cache-key-excluded, internal, skipped
    /// and hidden names. Bits 16 and 32 mask secret and password values. Bit 8192 leaves out
    /// non-string values.
    /// </summary>
    internal sealed class ConnectionStringBuilder {
      ProviderConnection connection;
      KeyValueMap<string, object> properties;
      ItemList2<string> excludedNames;
      int flags;

      /// <summary>
      /// Holds a reference to the connection's bag, so Build2 writes the entries present when it
      /// runs, until ReleaseResources replaces the bag.
      /// </summary>
      public ConnectionStringBuilder(ProviderConnection owner) {
        this.connection = owner;
        this.properties = owner.connectionProperties;
      }

      /// <summary>
      /// Parses the given connection string instead. If parsing fails, the pairs read before the
      /// failure are kept.
      /// </summary>
      public ConnectionStringBuilder(ProviderConnection owner, string connectionString) {
        this.connection = owner;
        this.properties = this.ParseProperties(connectionString);
      }

      /// <summary>
      /// Used for nested values such as "other", so the nested string is written with the same
      /// flags.
      /// </summary>
      private ConnectionStringBuilder(ProviderConnection owner, KeyValueMap<string, object> values, int builderFlags) {
        this.connection = owner;
        this.properties = values;
        this.flags = builderFlags;
      }

      public void SetFlags(int builderFlags) {
        this.flags = builderFlags;
      }

      public void AddExcludedName(string name) {
        if (this.excludedNames == null) {
          this.excludedNames = new ItemList2<string>();
        }
        this.excludedNames.Add(name);
      }

      /// <summary>
      /// Names are collected first so they can be sorted. Names on the excluded list are written
      /// before the flag checks; after that, each flag check can still drop the name.
      /// </summary>
      public string Build2() {
        ConnectionStringWriter writer = new ConnectionStringWriter();
        ObjectList names = new ObjectList();
        DictionaryEnumerator keys = this.properties.R();
        while (keys.XtN()) {
          string name = (string)keys.XtX();
          names.Add(name);
        }
        if ((this.flags & 1) > 0) {
          names.Sort();
        }
        for (int i = 0; i < names.f(); i++) {
          string name = (string)names.h(i);
          if (this.excludedNames != null) {
            using (ItemEnumerator<string> excluded = this.excludedNames.i()) {
              while (excluded.MoveNext()) {
                if (StringUtil.Iq(excluded.Current, name)) {
                  this.AppendProperty(writer, name);
                }
              }
            }
          }
          if ((this.flags & 256) <= 0 || !this.connection.IsUnderscoreProperty(name)) {
            if ((this.flags & 512) <= 0 || !this.connection.IsCacheKeyExcluded(name)) {
              if ((this.flags & 1024) <= 0 || !this.connection.IsInternalProperty(name)) {
                if ((this.flags & 2048) <= 0 || !this.connection.IsSkippedProperty(name)) {
                  if ((this.flags & 4096) <= 0 || !this.connection.IsHiddenProperty(name)) {
                    this.AppendProperty(writer, name);
                  }
                }
              }
            }
          }
        }
        return writer.Build();
      }

      /// <summary>
      /// connectionobject is never written. A non-string value is written as its hash code unless
      /// bit 8192 is set. Masking applies only to non-empty strings. cacheconnection and other hold
      /// nested connection strings, which are parsed and rebuilt with the same flags, so their
      /// secrets are masked too.
      /// </summary>
      private void AppendProperty(ConnectionStringWriter writer, string name) {
        if (name.Equals("connectionobject")) {
          return;
        }
        string text;
        object value = this.properties.J(name);
        if (!(value is string)) {
          if ((this.flags & 8192) > 0) {
            return;
          }
          text = value.GetHashCode() + "";
        } else {
          text = (string) value;
        }
        if (value is string && !StringUtil.IsNullOrEmpty((string) value)) {
          if ((this.flags & 16) > 0 && this.connection.IsMaskedConnectionProperty(name)) {
            text = "*****";
          }
          if ((this.flags & 32) > 0 && this.connection.IsEncryptedProperty(name)) {
            text = "*****";
          }
        }
        if (StringUtil.Iq("cacheconnection", name) || StringUtil.Iq("other", name)) {
          text = new ConnectionStringBuilder(this.connection, this.ParseProperties(text), this.flags).Build2();
        }
        writer.Append(name, text);
      }


      /// <summary>
      /// Each pair's Version becomes the key and its Location the value. An exception stops parsing
      /// and keeps the pairs read so far.
      /// </summary>
      private KeyValueMap<string, object> ParseProperties(string connectionString) {
        KeyValueMap<string, object> values = new KeyValueMap<string, object>();
        try {
          ConnectionStringParser parser = new ConnectionStringParser(connectionString);
          ProviderInfo2 pair;
          while ((pair = parser.ReadPair()) != null) {
            values.x(pair.Version, pair.Location);
          }
        } catch (Exception) { }
        return values;
      }
    }
    /// <summary>
    /// Visitor that collects the column infos an expression references, used to type computed
    /// select columns. A qualified column found in its own table adds only that match. Otherwise
    /// every table in the map is searched and every match is added, so an ambiguous name
    /// contributes several columns. Subquery columns are walked through their expression.
    /// </summary>
    private sealed class ColumnResolver : EvdeFen.Sql.SqlModifier {
      readonly KeyValueMap<string, ColumnInfoCollection> tableColumns;
      private ColumnInfoCollection columns = new ColumnInfoCollection();
      public ColumnResolver(KeyValueMap<string, ColumnInfoCollection> tables) {
        this.tableColumns = tables;
      }

      protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
        if (column is EvdeFen.Sql.SqlGeneralColumn) {
          EvdeFen.Sql.SqlGeneralColumn general = (EvdeFen.Sql.SqlGeneralColumn) column;
          EvdeFen.Sql.SqlTable table = general.GetTable();
          if (table != null && table.GetValidName() != null) {
            string tableName = table.GetValidName().ToLower();
            if (this.tableColumns.ContainsKey(tableName)) {
              ColumnInfoCollection candidates = (ColumnInfoCollection)this.tableColumns.J(tableName);
              int index = candidates.b(general.GetColumnName(), general.GetAlias());
              if (index > -1) {
                this.columns.Append(((SearchableCollection<EvdeFen.Sql.ColumnInfo>)candidates).GetItem(index));
                return column;
              }
            }
          }
          DictionaryEnumerator keys = this.tableColumns.R();
          while (keys.XtN()) {
            string key = keys.XtX().ToString();
            ColumnInfoCollection candidates = (ColumnInfoCollection)this.tableColumns.J(key);
            int index = candidates.b(general.GetColumnName(), general.GetAlias());
            if (index > -1) {
              this.columns.Append(((SearchableCollection<EvdeFen.Sql.ColumnInfo>)candidates).GetItem(index));
            }
          }
          return column;
        }
        if (column is EvdeFen.Sql.SqlSubQueryColumn) {
          this.Visit(column.GetExpr());
          return column;
        } else {
          return base.Visit(column);
        }
      }

      /// <summary>
      /// Starts a fresh list on each call and swallows any exception from the walk, returning what
      /// was found before it.
      /// </summary>
      public ColumnInfoCollection Resolve(EvdeFen.Sql.SqlColumn column) {
        try {
          this.columns = new ColumnInfoCollection();
          this.Visit(column);
        } catch (Exception) { }
        return this.columns;
      }
    }
  }
}
