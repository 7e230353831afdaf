/*
 * Provides a provider connection that owns a property map, an open and close lifecycle, and the
 * metadata, transaction, cache and logging services the SQL layer asks for. OpenConnection runs
 * OpenCore, which loads extensions, expands property strings, sets cultures, location, dialect,
 * permissions, logger and token store, connects the transport and caches catalog and schema names
 * before marking the connection open. Metadata calls go through GetLayeredAccess, where
 * DataAccessCache stacks proxies over the base data access according to flag bits. CloseConnection
 * disconnects and calls ReleaseResources, which empties the property map and drops most lazily
 * built state.
 */
namespace ODataProvider {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Threading;
    partial class ODataConnection2 : IDataConnection2, EvdeFen.Sql.IDataConnection, IStreamSink {
        public static Object lockObject = new Object();
        /// <summary>
        /// Process-wide counter behind GenerateConnectionId. Interlocked.Increment gives each
        /// construction a distinct value even when connections are created on several threads at
        /// once, e.g. the first instance gets "1" and the second "2".
        /// </summary>
        private static long connectionCounter = 0;
        /// <summary>
        /// featureLock guards the one-time build of featureCache in HasFeature. Both are static, so
        /// every connection in the process shares one feature set, built on the first HasFeature
        /// call.
        /// </summary>
        private static Object featureLock = new Object();
        private static KeyValueMap<string, bool> featureCache;
        /// <summary>
        /// Cache database settings created in the constructor with a back-reference to this
        /// connection. GetMetadata hands it out for the cache driver and connection string,
        /// OpenCore resets it, and ReleaseResources disconnects it.
        /// </summary>
        protected internal CacheSettings cacheConfig;
        /// <summary>
        /// Settings read from connection properties on demand. Every SetConnectionPropertyValue
        /// call whose normalized key does not start with "_" marks it stale, so the next
        /// LoadMetadataSettings reads the properties again.
        /// </summary>
        protected internal MetadataSettings metadataSettings;
        /// <summary>
        /// Built lazily as a DataTypeSizeTable by GetStateManager and set back to null by
        /// ReleaseResources.
        /// </summary>
        protected internal PrecisionCalculator stateManager;
        /// <summary>
        /// Base data access at the bottom of every proxy chain. GetDataAccess, EnsureDataAccess and
        /// ConnectTransport create it on first need; ReleaseResources sets it back to null.
        /// </summary>
        private EvdeFen.Sql.IDataAccess dataAccess;
        /// <summary>
        /// Built once during OpenCore. GetDialect returns this instance only while the connection
        /// is open and builds a throwaway one otherwise.
        /// </summary>
        private EvdeFen.Sql.Dialect dialect;
        private EvdeFen.Sql.ILogger logger;
        /// <summary>
        /// Value from GenerateConnectionId, fixed for the object's lifetime. It tags log modules
        /// and is returned for the "_userconnection" property.
        /// </summary>
        private string connectionId;
        /// <summary>
        /// Both user-view names are resolved and cached on first use by MatchesUserViewsSchema, and
        /// cleared by ReleaseResources so the next open reads the properties again.
        /// </summary>
        private string userViewsCatalogName;
        private string userViewsSchemaName;
        private QueryState queryState;
        private BulkRowsManager bulkRowsManager;
        /// <summary>
        /// Created on the first GetTransaction call; ReleaseResources disconnects all its
        /// connections and drops it.
        /// </summary>
        private ConnectionPool connectionPool;
        private EvdeFen.Sql.ITransformEvents transformEvents;
        private EvdeFen.Sql.RebuildOptions rebuildOptions;
        /// <summary>
        /// Set by SetPropertyOverrides. OpenCore only reads it to write the "Connection Property"
        /// log lines.
        /// </summary>
        private ArgumentList propertyOverrides;
        /// <summary>
        /// isOpen becomes true as the last step of OpenCore; transportConnected becomes true as
        /// soon as the base data access connects. CloseConnection releases resources when either is
        /// set.
        /// </summary>
        private bool isOpen;
        private bool transportConnected;
        private IStringWriter logSink;
        /// <summary>
        /// When set and no logger exists yet, GetLogger builds a FilteredLogger from it.
        /// </summary>
        private INameProvider nameProvider;
        private INameList connectionEvents;
        private IConnectionInfo profile;
        /// <summary>
        /// Permission bit mask tested by HasPermission. All bits are set until LoadPermissions
        /// narrows it from ProviderPermissions, and ReleaseResources sets all bits again.
        /// </summary>
        private uint permissions;
        /// <summary>
        /// Built lazily by GetFormulaContext with no statement attached; GetStatementColumns
        /// creates its own statement-bound contexts instead of using this one.
        /// </summary>
        private POP formulaContext;
        /// <summary>
        /// Created in the constructor and reused for the object's lifetime. OpenCore initializes it
        /// and ApplyCustomFunctions decides whether user functions may be registered.
        /// </summary>
        private FunctionResolver functionResolver;
        /// <summary>
        /// Both converters are built lazily with the client culture (primary) or fallback culture
        /// (secondary) that OpenCore stores in connectionOptions, and both are dropped on release.
        /// </summary>
        private ConverterEngine secondaryConverter;
        private ConverterEngine primaryConverter;
        private bool optionFlag;
        private ILifecycleRegistry lifecycleRegistry;
        /// <summary>
        /// Null until LoadExtensions runs in OpenCore, so every getter that reads it returns null
        /// before the first open.
        /// </summary>
        private ExtensionSet extensions;
        /// <summary>
        /// Cached columns from the sys_extensionColumns.rsd resource, filled by GetApiCallColumns
        /// only when ShowAPICallColumn is on.
        /// </summary>
        private ColumnSet apiCallColumns;
        private EvdeFen.Sql.ITableTypeExtension tableTypeExtension;
        /// <summary>
        /// Built once by GetDateTimeFormats from the source date and time format options.
        /// </summary>
        private EvdeFen.Sql.SourceDataTimeFormats dateTimeFormats;
        private string logDirectory;
        private string logFileName;
        /// <summary>
        /// Computed once by BuildConnectionString and reused on later calls.
        /// </summary>
        private string connectionString;
        private string catalogName;
        private string schemaName;
        /// <summary>
        /// Cached path of the user-defined views file, derived from UserDefinedViews or Location
        /// and cleared on release.
        /// </summary>
        private string userDefinedViewsPath;
        /// <summary>
        /// Names listed in the HideProperties property, split once by IsHiddenProperty and cleared
        /// on release.
        /// </summary>
        private String[] hiddenProperties;
        /// <summary>
        /// Static hooks set once for the process. InitializeTokenStore reads both at open time, so
        /// a change affects only connections opened afterwards.
        /// </summary>
        private static TokenStoreFactory tokenStoreFactory;
        private IPropertyStore tokenStore;
        private static RefreshTokenProxy oauthRefresher;
        /// <summary>
        /// Set by InitializeTokenStore: true only when a static refresher is bound and
        /// OAuthRefreshContext is set.
        /// </summary>
        private bool useExternalRefresher;
        private EntityProvider entityProvider;
        /// <summary>
        /// Keyed cache of proxy chains. OpenCore replaces it after all properties are final because
        /// its keys are computed in its constructor from options and the views path.
        /// </summary>
        private DataAccessCache dataAccessCache;
        /// <summary>
        /// Parsed from the PseudoColumns property on first use and cleared on release.
        /// </summary>
        private PseudoColumnSet pseudoColumns;
        /// <summary>
        /// Matches runs of whitespace; SetConnectionPropertyValue removes every match from a key,
        /// so a key written as "Auth Scheme" is stored without the space.
        /// </summary>
        private System.Text.RegularExpressions.Regex whitespacePattern = new Regex(@"\s+");
        /// <summary>
        /// Chains to the main constructor with a null edition name, which OpenConnection then
        /// leaves out of its log lines.
        /// </summary>
        public ODataConnection2() : this(null) {}
        public int defaultTimeout = -1;
        /// <summary>
        /// Main property store. SetConnectionPropertyValue normalizes keys before writing here,
        /// ConnectionStringBuilder reads this same map object, and ReleaseResources replaces it
        /// with an empty map.
        /// </summary>
        protected internal KeyValueMap<string, Object> connectionProperties = new KeyValueMap<string, Object>();
        protected internal DataSourceSettings connectionOptions = new DataSourceSettings();
        private string instanceKey = IdGenerator.NewId();
        /// <summary>
        /// Defaults for empty and null value handling, replaced by LoadValueModes when
        /// emptyvaluemode or nullvaluemode is set.
        /// </summary>
        internal AccessMode emptyValueMode = AccessMode.EmptyMode;
        internal AccessMode nullValueMode = AccessMode.NullMode;
        /// <summary>
        /// Sets up in-memory state only: connection id, cache settings, function resolver, edition
        /// name, fresh metadata settings and an all-ones permission mask. Nothing connects until
        /// OpenConnection.
        /// </summary>
        public ODataConnection2(string b) {
            connectionId = GenerateConnectionId();
            cacheConfig = new CacheSettings(this);
            functionResolver = new FunctionResolver((IDataConnection2)this);
            formulaContext = null;
            connectionOptions.SetName(b);
            metadataSettings = new MetadataSettings();
            permissions = 0xffffffff;
            pseudoColumns = null;
        }
        /// <summary>
        /// Returns the name cached by ResolveCatalogAndSchema after a connected open. Before that
        /// it is resolved on every call with b equal to isOpen, so a closed connection gets the
        /// default-catalog fallbacks and an open one without a transport gets none.
        /// </summary>
        public string GetCatalogName() {
            if (catalogName != null) return catalogName;
            return ResolveCatalogName(isOpen);
        }
        /// <summary>
        /// Same pattern as GetCatalogName: cached name after ResolveCatalogAndSchema, otherwise
        /// ResolveSchemaName with b equal to isOpen, so the "OData" default applies only while
        /// closed.
        /// </summary>
        public string GetSchemaName() {
            if (schemaName != null) return schemaName;
            return ResolveSchemaName(isOpen);
        }
        public bool IsOpen() {
            return isOpen;
        }
        /// <summary>
        /// Opens the connection, logging the outcome either way. Any failure in OpenCore is logged
        /// with the masked connection string, followed by CloseConnection and a rethrow as
        /// ConnectorException.
        /// </summary>
        public virtual void OpenConnection() {
            string addedInfo = "";
            // The edition suffix is appended to both the failure and success log lines only when
            // the constructor received an edition name that passes the Nm check negatively.
            if (!StringUtil.Nm(connectionOptions.GetName()))
                addedInfo = " " + LogMessages.Format("Edition: [{0}].", connectionOptions.GetName());
            try {
                OpenCore();
            } catch (System.Exception e) {
                ExecuteWithArgs(0, LogModules.Y, "Failed to open {0} connection. Version: [{1}].{2}", "OData", "24.0.8973.0", addedInfo);
                ExecuteWithArgs(0, LogModules.Y, "Connection String: {0}", GetMaskedConnectionString());
                LogEnvironmentVariable("EVDEFEN_LOG_FILE");
                LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
                // Releases whatever OpenCore built before failing. Because isOpen is set last,
                // release here runs only when the transport had already connected; otherwise
                // CloseConnection just logs and drops the logger.
                CloseConnection();
                // ConnectorException passes through unchanged so callers keep its category; any
                // other exception is wrapped with category "ConnectionException" and the original
                // as inner exception.
                if (e is ConnectorException) 
                    throw;
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
            ExecuteWithArgs(1, LogModules.Y, LogMessages.Format("Opened {0} connection. Version: {1}. Git: {2}.", "OData", "24.0.8973.0", "79dd6c12d9c7d8c2938f577fd7f7dbc47f76833f") + addedInfo);
            // The connection string is logged through GetMaskedConnectionString, so masking
            // follows the HideConnectionStringInLog and MaskSensitiveConnectionProperties
            // properties.
            ExecuteWithArgs(1, LogModules.Y, LogMessages.Format("Connection String: {0}", GetMaskedConnectionString()));
            LogEnvironmentVariable("EVDEFEN_LOG_FILE");
            LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
            foreach (var message in StringUtil.H(3)) {
                ExecuteWithArgs(1, LogModules.Y, message);
            }
            // With ConnectOnOpen set, a failing TestConnection throws out of OpenConnection after
            // isOpen is already true; the connection is not closed on that path.
            if (this.GetBoolProperty("ConnectOnOpen", false)) {
                TestConnection();
            }
        }
        /// <summary>
        /// Resources are released only when the open step completed or the transport connected. The
        /// logger is dropped even on that path, and a failure during release rethrows.
        /// </summary>
        public virtual void CloseConnection() {
            try {
                // Release runs only when something was opened, so closing a never-opened or
                // already-closed connection does not touch the transport or reset fields.
                if (isOpen || transportConnected) {
                    DisconnectTransport();
                    ReleaseResources();
                }
            } catch (System.Exception e) {
                ExecuteWithArgs(1, LogModules.Y, "Failed to close {0} connection. {1}", "OData", StringUtil.CJ(e));
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
            // The close message is written before the logger is detached so it still reaches the
            // log. Afterwards GetLogger can rebuild a logger only when nameProvider is set.
            ExecuteWithArgs(1, LogModules.Y, LogMessages.Format("Closed {0} connection", "OData"));
            if (logger != null) {
                if (logger is LegacyLogger) {
                    ((LegacyLogger)logger).zb();
                }
                logger = null;
            }
        }
        /// <summary>
        /// Tests through GetReadAccess, so when a user-defined views file is configured the test
        /// passes through a ViewProxyDataAccess wrapper. Errors are logged at level 2 and rethrown
        /// as ConnectorException.
        /// </summary>
        public void TestConnection() {
            EvdeFen.Sql.IDataAccess dataAccess = GetReadAccess();
            try {
                dataAccess.TestConnection();
            } catch (System.Exception e) {
                WriteErrorCode(e, 2);
                if (e is ConnectorException) 
                    throw;
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        /// <summary>
        /// Walks the base data access chain through GetNext and calls X on the first
        /// RetryingDataAccess it meets, then stops.
        /// </summary>
        public void CloseSession() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                // The loop condition requires a successor before the body runs, so the starting
                // link is checked only when it has a next link, and the final link of the chain is
                // never checked.
                for (; dataAccess.GetNext() != null; dataAccess = dataAccess.GetNext()) {
                    if (dataAccess is RetryingDataAccess) {
                        ((RetryingDataAccess)dataAccess).X();
                        break;
                    }
                }
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        private bool IsExternalTokenValue(string b) {
            return !StringUtil.Nm(b) && StringUtil.TN(b, "externalToken://", true);
        }
        private string GetExternalTokenContext() {
            string optionName = null;
            string optionValue = null;
            string[] customTokenStores = this.GetStringArrayOption(EvdeFen.Sql.DbOptions.CustomTokenStores);
            if (customTokenStores != null) {
                // The CustomTokenStores option is read as pairs: an even index holds a store name
                // and the next odd index the connection property that holds its value, so the
                // array length must be even.
                for (int i = 0; i < customTokenStores.Length; i += 2) {
                    string connectionProperty = customTokenStores[i + 1];
                    string optionValue1 = GetConnectionPropertyString(connectionProperty);
                    if (IsExternalTokenValue(optionValue1)) {
                        if (StringUtil.Nm(optionValue)) {
                            optionName = connectionProperty;
                            optionValue = optionValue1;
                        } else if (!optionValue.Equals(optionValue1)) {
                            throw ErrorFactory.N("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", optionName, connectionProperty);
                        }
                    }
                }
            }
            string credentialsLocation = GetConnectionProperty("credentialslocation");
            if (IsExternalTokenValue(credentialsLocation)) {
                if (StringUtil.Nm(optionValue)) {
                    optionName = "credentialslocation";
                    optionValue = credentialsLocation;
                } else if (!optionValue.Equals(credentialsLocation)) {
                    throw ErrorFactory.N("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", optionName, "credentialslocation");
                }
            }
            string oAuthSettingsLocation = GetConnectionProperty("OAuthSettingsLocation");
            if (IsExternalTokenValue(oAuthSettingsLocation)) {
                if (StringUtil.Nm(optionValue)) {
                    optionName = "OAuthSettingsLocation";
                    optionValue = oAuthSettingsLocation;
                } else if (!optionValue.Equals(oAuthSettingsLocation)) {
                    throw ErrorFactory.N("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", optionName, "OAuthSettingsLocation");
                }
            }
            // The chosen value, or null when none was found, goes through StringUtil.Tf with "" as
            // the second argument.
            return StringUtil.Tf(optionValue, "");
        }
        /// <summary>
        /// Builds the token store used when no static TokenStoreFactory is bound. Each configured
        /// location is recorded under its store kind and StoreRouter receives the map.
        /// </summary>
        private IPropertyStore CreateDefaultTokenStore() {
            KeyValueMap<string, string> tokenManagerTypes = new KeyValueMap<string, string>();
            string[] customTokenStores = this.GetStringArrayOption(EvdeFen.Sql.DbOptions.CustomTokenStores);
            if (customTokenStores != null) {
                // Same pair layout as in GetExternalTokenContext: the even entry is the store kind
                // used as the map key, the odd entry names the property whose value becomes the
                // map value.
                for (int i = 0; i < customTokenStores.Length; i += 2) {
                    string customName = customTokenStores[i + 1];
                    string type = GetConnectionProperty(customName);
                    if (!StringUtil.Nm(type)) {
                        tokenManagerTypes.N(customTokenStores[i], type);
                    }
                }
            }
            // credentialslocation and OAuthSettingsLocation are added after the custom stores
            // under the fixed kinds "credentials" and "oauth", so a custom store using either kind
            // is replaced by them.
            string credentialsLocation = GetConnectionProperty("credentialslocation");
            if (!StringUtil.Nm(credentialsLocation)) {
                tokenManagerTypes.N("credentials", credentialsLocation);
            }
            string oAuthSettingsLocation = GetConnectionProperty("OAuthSettingsLocation");
            if (!StringUtil.Nm(oAuthSettingsLocation)) {
                tokenManagerTypes.N("oauth", oAuthSettingsLocation);
            }
            StoreRouter storeRouter = new StoreRouter(this, tokenManagerTypes);
            return storeRouter;
        }
        public IPropertyStore GetTokenStore() {
            return tokenStore;
        }
        /// <summary>
        /// Returns the static refresher only when InitializeTokenStore chose it for this
        /// connection; otherwise null, even when a refresher is bound.
        /// </summary>
        public IProfileResolver GetOAuthRefresher() {
            if (!useExternalRefresher) {
                return null;
            }
            return oauthRefresher;
        }
        public static void SetTokenStoreFactory(TokenStoreFactory factory) {
            tokenStoreFactory = factory;
        }
        public static void SetOAuthRefresher(RefreshTokenProxy refresher) {
            oauthRefresher = refresher;
        }
        /// <summary>
        /// Builds the provider property list from the rows ProviderInfo.K yields for the given
        /// name, with "ado" used when the name passes the Nm check. Rows are kept when column 8
        /// passes StringUtil.Tq, then the list is sorted with OrderedItem.Compare.
        /// </summary>
        public static OrderedItem[] GetProviderInfos(string string_0) {
            if (StringUtil.Nm(string_0)) {
                string_0 = "ado";
            }
            var textResourceUtils = ProviderInfo.K(string_0);
            // No resource for the name yields an empty array rather than null.
            if (textResourceUtils == null) {
                return new OrderedItem[] { };
            }

            var n = new ItemList2<OrderedItem>();
            while (textResourceUtils.S()) {
                string hiddenText = textResourceUtils.S(6);
                string sizeText = textResourceUtils.S(11);
                string maxSizeText = textResourceUtils.S(10);
                // Parse failures in the optional columns are swallowed, so a malformed value
                // leaves the default: false for column 6, 255 for column 11 and 65535 for column
                // 10.
                if (StringUtil.Tq(textResourceUtils.S(8), false)) {
                    bool b = false;

                    if (!StringUtil.Nm(hiddenText)) {
                        try {
                            b = StringUtil.Tx(hiddenText, false);
                        } catch (System.Exception) {
                        }
                    }
                    int d = 255;

                    if (!StringUtil.Nm(sizeText)) {
                        try {
                            d = StringUtil.Tk(sizeText, 255);
                        } catch (System.Exception) {
                        }
                    }
                    int e = 65535;

                    if (!StringUtil.Nm(maxSizeText)) {
                        try {
                            e = StringUtil.Tk(maxSizeText, 255);
                        } catch (System.Exception) {
                        }
                    }

                    // Column order here is fixed by OrderedItem's constructor: columns 0, 7, 1, 2,
                    // 3, 5, 4, 15, 16 and 17 in that sequence, then the three parsed values.
                    n.Add(new OrderedItem(textResourceUtils.S(0), textResourceUtils.S(7), textResourceUtils.S(1), textResourceUtils.S(2), textResourceUtils.S(3), textResourceUtils.S(5), textResourceUtils.S(4), textResourceUtils.S(15), textResourceUtils.S(16), textResourceUtils.S(17), b, d, e));
                }
            }

            n.d(new Comparison<OrderedItem>(OrderedItem.Compare));

            return n.K(typeof(OrderedItem));
        }
        /// <summary>
        /// Sources with several catalogs, and real databases, list catalogs through the layered
        /// chain. Otherwise the list is built locally from metadata settings and the user-defined
        /// views.
        /// </summary>
        public EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) || connectionOptions.IsRealDb()) {
                return GetLayeredAccess().GetCatalogs();
            }
            metadataSettings.LoadMetadataSettings(this);
            // With ReturnCatalog on, the connection's own catalog comes first; with it off the
            // result is an empty array.
            if (metadataSettings.returnCatalog) {
                EvdeFen.Sql.CatalogInfo[] catalogInfoArray1 = {new EvdeFen.Sql.CatalogInfo(GetCatalogName(), null)};
                EvdeFen.Sql.CatalogInfo[] catalogInfoArray2 = null;
                // User-defined views are read from the UserDefinedViewsStore object, when present,
                // and from the JSON file, in that order, through a temporary ViewProxyDataAccess
                // with no inner link.
                if (!connectionOptions.IsRealDb() && !StringUtil.Nm(GetUserDefinedViewsPath())) {
                    ViewProxyDataAccess pwr = new ViewProxyDataAccess(this, null);
                    if (ResolveConnectionProperty("UserDefinedViewsStore") != null) {
                        Object xx = ResolveConnectionProperty("UserDefinedViewsStore");
                        pwr.AddLocalView(new ViewListProvider(this, xx));
                    }
                    pwr.AddLocalView(JsonViewDefinition.GetInstance(this, GetUserDefinedViewsPath()));
                    if (pwr.HasViews()) {
                        catalogInfoArray2 = pwr.GetViewCatalogs();
                    }
                }
                if (catalogInfoArray2 != null) {
                    CatalogList pkl1 = new CatalogList(catalogInfoArray1);
                    foreach (EvdeFen.Sql.CatalogInfo catalogInfo in catalogInfoArray2) {
                        // A view catalog is appended only when pkl1.u returns -1 for its name, so
                        // the connection catalog keeps first place.
                        if (pkl1.u(catalogInfo.GetCatalogName()) == -1)
                            pkl1.g(catalogInfo);
                    }
                    return pkl1.R();
                }
                return catalogInfoArray1;
            } else {
                return new EvdeFen.Sql.CatalogInfo[0];
            }
        }
        /// <summary>
        /// Returns schemas for catalog string_0. When meta-query filtering is unsupported and no
        /// catalog is passed, the connection's catalog is used instead.
        /// </summary>
        public EvdeFen.Sql.SchemaInfo[] GetSchemas(string string_0) {
            string a = string_0;
            if (!GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter) && StringUtil.Nm(a) && !StringUtil.Nm(GetCatalogName())) {
                a = GetCatalogName();
            }

            // Multi-schema sources and real databases ask the layered chain; the BrowsAbleSchemas
            // list, when set, keeps only schemas whose name TL-matches one of its comma-separated
            // entries, e.g. "Sales,HR" keeps those two.
            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) || connectionOptions.IsRealDb()) {
                EvdeFen.Sql.SchemaInfo[] schemaInfoArray = GetLayeredAccess().GetSchemas(a);

                if (!StringUtil.Nm(metadataSettings.browsableSchemas)) {
                    string[] strArray = StringUtil.NU(metadataSettings.browsableSchemas, ",");
                    var n = new SchemaInfoCollection();

                    for (int i = 0; i < schemaInfoArray.Length; i++) {
                        EvdeFen.Sql.SchemaInfo schemaInfo = schemaInfoArray[i];

                        // Each schema is compared with every browsable entry, and n.g runs once
                        // per matching entry.
                        for (int num1 = 0; num1 < strArray.Length; num1++) {
                            if (StringUtil.TL(strArray[num1], schemaInfo.GetSchemaName()))
                                n.g(schemaInfo);
                        }
                    }

                    return n.GetAllSchemas();
                }

                return schemaInfoArray;
            }

            // Single-schema sources build one entry locally; settings are loaded first because
            // ReturnCatalog, ReturnSchema and UpperCaseIdentifiers decide its fields.
            metadataSettings.LoadMetadataSettings(this);

            string schemaName = GetSchemaName();
            // Upper-casing runs through StringUtil.Nx only when UpperCaseIdentifiers is on.
            schemaName = metadataSettings.upperCaseIdentifiers ? StringUtil.Nx(schemaName) : schemaName;
            // ReturnCatalog off gives a null catalog and ReturnSchema off a null schema, so the
            // single entry can carry neither name.
            var n1 = new EvdeFen.Sql.SchemaInfo[1] {
                new EvdeFen.Sql.SchemaInfo(metadataSettings.returnCatalog ? a : null, metadataSettings.returnSchema ? schemaName : null, null)
            };
            EvdeFen.Sql.SchemaInfo[] n2 = null;

            if (!connectionOptions.IsRealDb() && !StringUtil.Nm(GetUserDefinedViewsPath())) {
                ViewProxyDataAccess pwr = new ViewProxyDataAccess(this, null);

                if (ResolveConnectionProperty("UserDefinedViewsStore") != null) {
                    var objectValue = ResolveConnectionProperty("UserDefinedViewsStore");
                    pwr.AddLocalView(new ViewListProvider(this, objectValue));
                }

                pwr.AddLocalView(JsonViewDefinition.GetInstance(this, GetUserDefinedViewsPath()));

                if (pwr.HasViews()) {
                    n2 = pwr.GetViewSchemas();
                }
            }

            // View schemas are appended only when FindSchemaIndex finds no entry with the same
            // catalog and schema, so the synthesized entry stays first.
            if (n2 != null) {
                var n3 = new SchemaInfoCollection(n1);
                foreach (EvdeFen.Sql.SchemaInfo schemaInfo1 in n2) {
                    if (n3.FindSchemaIndex(schemaInfo1.GetCatalogName(), schemaInfo1.GetSchemaName()) == -1)
                        n3.g(schemaInfo1);
                }

                return n3.GetAllSchemas();
            }

            return n1;
        }
        /// <summary>
        /// Table listing with fixed flags: IsSortable true adds no extra TableName pattern in
        /// GetTableInfosCore, and IsHidden false is passed as the last PGB.A argument for every
        /// pattern.
        /// </summary>
        public virtual EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table) {
            ColumnFlags pSU = new ColumnFlags();
            pSU.IsVisible = false;
            pSU.IsSortable = true;
            pSU.IsRequired = false;
            pSU.IsHidden = false;
            var tableTypeExtension = GetTableTypeExtension();
            return GetTableInfosCore(catalog, schema, table, tableTypeExtension.GetTableTypes(), pSU);
        }
        /// <summary>
        /// Same flags as GetTables; only the type list differs, taken from the view types of the
        /// table-type extension.
        /// </summary>
        public virtual EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string table) {
            ColumnFlags pSU = new ColumnFlags();
            pSU.IsVisible = false;
            pSU.IsSortable = true;
            pSU.IsRequired = false;
            pSU.IsHidden = false;
            var tableTypeExtension = GetTableTypeExtension();
            return GetTableInfosCore(catalog, schema, table, tableTypeExtension.GetViewTypes(), pSU);
        }
        /// <summary>
        /// Column listing with fixed flags: IsSearchable false turns off per-table expansion, and
        /// IsEditable and IsVisibleInList true keep GetColumnInfosCore from adding its 1001 and
        /// 1002 patterns.
        /// </summary>
        public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            FieldFlags pSm = new FieldFlags();
            pSm.IsSearchable = false;
            pSm.IsEditable = true;
            pSm.IsVisibleInList = true;
            pSm.IsUnique = false;
            return GetColumnInfos(catalog, schema, table, pSm);
        }
        /// <summary>
        /// All four flags are false: IsInitialized false skips the per-table loop in GetIndexInfos
        /// and IsFrozen false skips the final N call on the result.
        /// </summary>
        public virtual EvdeFen.Sql.IndexInfo[] GetIndexes2(string catalog, string schema, string table) {
            ConstraintFlags pSc = new ConstraintFlags();
            pSc.IsInitialized = false;
            pSc.IsPooled = false;
            pSc.IsFrozen = false;
            pSc.IsTrusted = false;
            return GetIndexInfos(catalog, schema, table, pSc);
        }
        /// <summary>
        /// Passes a RowFlags with all defaults, so GetPrimaryKeyInfos takes its non-expanding
        /// branch.
        /// </summary>
        public virtual EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            RowFlags pSP = new RowFlags();
            return this.GetPrimaryKeyInfos(catalog, schema, table, pSP);
        }
        /// <summary>
        /// IsActive false skips schema expansion, IsPersistent true avoids the extra 1001
        /// ProcedureName pattern, and IsHighlighted false skips the final N call.
        /// </summary>
        public virtual EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procName) {
            TableFlags pSQ = new TableFlags();
            pSQ.IsActive = false;
            pSQ.IsPersistent = true;
            pSQ.IsHighlighted = false;
            pSQ.IsCollapsed = false;
            return GetProcedureInfos(catalog, schema, procName, pSQ);
        }
        /// <summary>
        /// Differs from GetProcedureParameters only by IsDeleted true, which keeps the conditional
        /// Direction "6" pattern out of GetProcedureParameterInfos.
        /// </summary>
        public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureColumns(string catalog, string schema, string procName) {
            ViewFlags pSr = new ViewFlags();
            pSr.IsSynced = false;
            pSr.IsValid = true;
            pSr.IsDeleted = true;
            pSr.IsNew = false;
            return this.GetProcedureParameterInfos(catalog, schema, procName, pSr);
        }
        /// <summary>
        /// IsDeleted false lets GetProcedureParameterInfos add the Direction "6" pattern when
        /// IsPatternFilter accepts it.
        /// </summary>
        public virtual EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procName) {
            ViewFlags pSr = new ViewFlags();
            pSr.IsSynced = false;
            pSr.IsValid = true;
            pSr.IsDeleted = false;
            pSr.IsNew = false;
            return this.GetProcedureParameterInfos(catalog, schema, procName, pSr);
        }
        /// <summary>
        /// IsAttached false skips schema expansion and IsCached true avoids the extra 1001
        /// FunctionName pattern.
        /// </summary>
        public virtual EvdeFen.Sql.SpInfo[] GetFunctions2(string catalog, string schema, string funcName) {
            IndexFlags pST = new IndexFlags();
            pST.IsAttached = false;
            pST.IsCached = true;
            pST.IsDetached = false;
            return GetFunctionInfos(catalog, schema, funcName, pST);
        }
        /// <summary>
        /// IsQueued false keeps GetFunctionParameterInfos from expanding over all functions when no
        /// function name is given.
        /// </summary>
        public virtual EvdeFen.Sql.SpParameterInfo[] GetFunctionColumns(string catalog, string schema, string funcName) {
            KeyFlags pSi = new KeyFlags();
            pSi.IsQueued = false;
            pSi.IsRetryable = true;
            pSi.IsTransient = false;
            return this.GetFunctionParameterInfos(catalog, schema, funcName, pSi);
        }

        public TableInfoList GetTableInfoList(string catalog, string schema, string table) {
            return GetTableInfoListFiltered(catalog, schema, table, false);
        }

        /// <summary>
        /// IsVisible follows ExpandCatalogSchemas (default true), b controls the 1001 TableName
        /// pattern (false adds it), and IsRequired follows the SortTables setting (default true)
        /// for the final N call. Any failure is wrapped as ConnectorException.
        /// </summary>
        public TableInfoList GetTableInfoListFiltered(string catalog, string schema, string table, bool b) {
            ColumnFlags pSU = new ColumnFlags();
            pSU.IsVisible = GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
            pSU.IsSortable = b;
            pSU.IsRequired = AppConfig.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortTables, true);
            try {
                var tableTypeExtension = GetTableTypeExtension();
                return new TableInfoList(this.GetTableInfosCore(catalog, schema, table, tableTypeExtension.GetTableTypes(), pSU));
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }

        public TableInfoList GetViewInfoList(string catalog, string schema, string table) {
            return GetViewInfoListFiltered(catalog, schema, table, false);
        }

        /// <summary>
        /// Mirror of GetTableInfoListFiltered over the view types.
        /// </summary>
        public TableInfoList GetViewInfoListFiltered(string catalog, string schema, string table, bool b) {
            ColumnFlags pSU = new ColumnFlags();
            pSU.IsVisible = GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
            pSU.IsSortable = b;
            pSU.IsRequired = AppConfig.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortTables, true);
            try {
                var tableTypeExtension = GetTableTypeExtension();
                return new TableInfoList(this.GetTableInfosCore(catalog, schema, table, tableTypeExtension.GetViewTypes(), pSU));
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }

        /// <summary>
        /// IsSynced true expands over every matching procedure when no procedure name is given, and
        /// IsValid false makes that inner procedure lookup add its 1001 pattern. IsDeleted true
        /// skips the Direction "6" pattern.
        /// </summary>
        public StoredProcedureParameterCollection GetProcedureParameterList(string string_0, string string_1, string string_2) {
            ViewFlags pSr = new ViewFlags();
            pSr.IsSynced = true;
            pSr.IsValid = false;
            pSr.IsDeleted = true;
            try {
                return new StoredProcedureParameterCollection(this.GetProcedureParameterInfos(string_0, string_1, string_2, pSr));
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }

        /// <summary>
        /// Same as GetProcedureParameterList except IsDeleted false, which lets the Direction "6"
        /// pattern be added.
        /// </summary>
        public StoredProcedureParameterCollection GetProcedureParameterListRaw(string string_0, string string_1, string string_2) {
            ViewFlags pSr = new ViewFlags();
            pSr.IsSynced = true;
            pSr.IsValid = false;
            pSr.IsDeleted = false;
            try {
                return new StoredProcedureParameterCollection(this.GetProcedureParameterInfos(string_0, string_1, string_2, pSr));
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        public ColumnSet GetColumnSet(string catalog, string schema, string table) {
            return this.GetColumnSetFiltered(catalog, schema, table, true);
        }

        /// <summary>
        /// A non-null table name is passed through EdmTypeMapper.Z before lookup. IsSearchable true
        /// enables the per-table expansion when no exact table is given, IsEditable false adds the
        /// 1001 pattern, and b false adds the 1002 pattern.
        /// </summary>
        public ColumnSet GetColumnSetFiltered(string catalog, string schema, string table, bool b) {
            table = table != null ? EdmTypeMapper.Z(table) : table;
            FieldFlags pSm = new FieldFlags();
            pSm.IsSearchable = true;
            pSm.IsEditable = false;
            pSm.IsVisibleInList = b;

            try {
                return new ColumnSet(this.GetColumnInfos(catalog, schema, table, pSm));
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }

        /// <summary>
        /// While the field is null, each call returns a new BulkRowsManager that is not stored, so
        /// anything kept on one instance is not seen by the next call.
        /// </summary>
        public BulkRowsManager GetConnectionSettings() {
            if (bulkRowsManager == null) {
                return new BulkRowsManager(this);
            }
            return bulkRowsManager;
        }
        /// <summary>
        /// Returns a connection to the cache database. The driver and connection string must both
        /// come from cacheConfig, otherwise a CacheException names the property to set. b true
        /// forces CreateConnection, false lets the pool reuse a matching connection.
        /// </summary>
        public CacheConnection GetTransaction(bool b) {
            if (connectionPool == null) {
                connectionPool = new ConnectionPool(this);
            }
            string providerName = GetMetadata().GetProviderName();
            if (StringUtil.Nm(providerName)) {
                throw ErrorFactory.N("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.");
            }
            string providerConnectionString = GetMetadata().GetConnectionString();

            if (StringUtil.Nm(providerConnectionString)) {
                throw ErrorFactory.N("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.");
            }

            // All keys pass through SetParameter, which lower-cases them and removes a key when
            // its value is null, so unset connection properties never reach the pool.
            ArgumentList parameters = new ArgumentList();
            ReplicationOptions options = GetCacheSettings();
            // Boolean and numeric options are sent in their ToString form, e.g. StoreGMTDateTime
            // true becomes "True".
            SetParameter(parameters, "storegmtdatetime", options.StoreGMTDateTime.ToString());

            // Connection Properties
            SetParameter(parameters, "datetimestringformat", GetConnectionProperty("DateTimeStringFormat"));
            SetParameter(parameters, "booleanasbit", GetConnectionProperty("BooleanAsBit"));
            SetParameter(parameters, "ignoretypeerrors", GetConnectionProperty("ignoretypeerrors"));
            SetParameter(parameters, "verbosity", GetConnectionProperty("Verbosity"));
            SetParameter(parameters, "providername", providerName);
            SetParameter(parameters, "connectionstring", providerConnectionString);

            // Options
            SetParameter(parameters, "commandtimeout", options.CommandTimeout.ToString());
            SetParameter(parameters, "tablenamemaxsize", options.ColumnNameMaxSize.ToString());
            SetParameter(parameters, "replaceinvaliddateswithnull", options.ReplaceInvalidDatesWithNull.ToString());
            SetParameter(parameters, "bytespercharacter", options.BytesPerCharacter.ToString());
            SetParameter(parameters, "userconnectionid", GetUserConnectionId());
            SetParameter(parameters, "storevalueascaesensitive", GetBoolOption(EvdeFen.Sql.DbOptions.CaseSensitive, false).ToString());

            // Identifier-case parameters are sent only when the cache settings mark them as
            // defined, so the cache side keeps its own default otherwise.
            if (options.LowerCaseIdentifiersDefined) {
                SetParameter(parameters, "storeslowercaseidentifiers", options.StoresLowerCaseIdentifiers.ToString());
            }

            if (options.UpperCaseIdentifiersDefined) {
                SetParameter(parameters, "storesuppercaseidentifiers", options.StoresUpperCaseIdentifiers.ToString());
            }

            SetParameter(parameters, "schema", GetCacheSchema());

            CacheConnection va;
            if (b) {
                va = connectionPool.CreateConnection(providerName, parameters);
            } else {
                va = connectionPool.GetOrCreateConnection(providerName, parameters);
            }
            return va;
        }
        /// <summary>
        /// Maps each referenced table, derived table and CTE name (lower-cased) to its column set,
        /// with the pseudo columns from the PseudoColumns property.
        /// </summary>
        public KeyValueMap<string, ColumnSet> PrepareStatement(EvdeFen.Sql.SqlStatement sqlStatement_0) {
            return BuildStatementColumns(sqlStatement_0, GetPseudoColumnSet());
        }

        /// <summary>
        /// A null statement yields an empty map rather than null.
        /// </summary>
        public KeyValueMap<string, ColumnSet> BuildStatementColumns(EvdeFen.Sql.SqlStatement sqlStatement_0, PseudoColumnSet qAl_0) {
            if (sqlStatement_0 != null) {
                var n = new KeyValueMap<string, ColumnSet>();
                CollectStatementColumns(sqlStatement_0, n, null, qAl_0);
                return n;
            }
            return new KeyValueMap<string, ColumnSet>();
        }

        /// <summary>
        /// Created once and kept; ReleaseResources calls Reset on it instead of dropping it.
        /// </summary>
        public QueryState GetSchemaProvider() {
            if (queryState == null) {
                queryState = new QueryState(this);
            }
            return queryState;
        }
        public ItemList2<string> ListConnectionPropertyNames() {
            return GetNameList(null);
        }

        /// <summary>
        /// Returns property names whose key StringUtil.TN accepts against string_0 with the flag
        /// true. A null filter returns every name, and a null key is always included.
        /// </summary>
        public ItemList2<string> GetNameList(string string_0) {
            var emailMessageView = new ItemList2<string>();
            var n = connectionProperties.v();
            while (n.OUI()) {
                string objectValue = (string)n.OUL();
                if (string_0 == null || objectValue == null || StringUtil.TN(objectValue, string_0, true)) {
                    emailMessageView.Add(objectValue);
                }
            }
            return emailMessageView;
        }
        /// <summary>
        /// While open, only names starting with "_" are accepted and any other name is ignored
        /// without error. A "_modify_" prefix is stripped, so "_modify_Timeout" writes the Timeout
        /// property even on an open connection.
        /// </summary>
        public void SetConnectionProperty(string b, string v) {
            if (IsOpen() && b != null && !b.StartsWith("_"))
                return;
            // A null name reaches b.StartsWith here whenever the connection is closed, and
            // StartsWith throws NullReferenceException.
            if (b.StartsWith("_modify_"))
                b = b.Substring("_modify_".Length);
            SetConnectionPropertyValue(b, v);
        }
        /// <summary>
        /// Reads through ResolveConnectionProperty, so "_defaultlocation" is also answered.
        /// Non-string values, such as objects stored for CustomizedLog or UserDefinedViewsStore,
        /// come back as null.
        /// </summary>
        public string GetConnectionProperty(string b) {
            object n = ResolveConnectionProperty(b);
            if (n is string)
                return (string)n;
            return null;
        }

        /// <summary>
        /// Reads through GetConnectionPropertyValue, which does not answer "_defaultlocation";
        /// non-string values come back null.
        /// </summary>
        public string GetConnectionPropertyString(string b) {
            object n = GetConnectionPropertyValue(b);
            if (n is string)
                return (string)n;
            return null;
        }

        /// <summary>
        /// Stored values win; otherwise "_userconnection", compared with StringUtil.Tw, yields the
        /// connection id, and any other name yields null.
        /// </summary>
        public object GetConnectionPropertyValue(string b) {
            string name = StringUtil.NU(b);
            if (connectionProperties.ContainsKey(name))
                return connectionProperties.N(name);
            else if (StringUtil.Tw("_userconnection", b))
                return this.connectionId;
            else
                return null;
        }

        /// <summary>
        /// Like GetConnectionPropertyValue, plus the computed "_defaultlocation": the Location
        /// property, or when that is null or empty, the value ContentInspector.N gives for the
        /// cache file path. Errors there are swallowed and leave the location as it was.
        /// </summary>
        public object ResolveConnectionProperty(string b) {
            string name = StringUtil.NU(b);
            if (connectionProperties.ContainsKey(name))
                return connectionProperties.N(name);
            else if (StringUtil.Tw("_userconnection", b))
                return this.connectionId;
            else if (StringUtil.Tw("_defaultlocation", b)) {
                String location = GetConnectionProperty("Location");
                if (location == null || location.Length <= 0) {
                    try {
                        location = new ContentInspector(GetDefaultLocation()).N();
                    } catch (System.Exception) {
                    }
                } else if (location.StartsWith("file://")) {
                    location = StringUtil.d(location);
                }
                return location;
            } else
                return null;
        }

        /// <summary>
        /// Only ConnectorException falls back to v; any other exception from StringUtil.Tx reaches
        /// the caller.
        /// </summary>
        public bool GetBoolProperty(string b, bool v) {
            try {
                return StringUtil.Tx(GetConnectionProperty(b), v);
            } catch (ConnectorException) {
                return v;
            }
        }

        /// <summary>
        /// Same fallback rule as GetBoolProperty, using StringUtil.Tk.
        /// </summary>
        public int GetIntProperty(string b, int v) {
            try {
                return StringUtil.Tk(GetConnectionProperty(b), v);
            } catch (ConnectorException) {
                return v;
            }
        }
        public void SetOptionFlag(bool b) {
            optionFlag = b;
        }

        public bool GetOptionFlag() {
            return optionFlag;
        }
        public void SetLogSink(IStringWriter b) {
            logSink = b;
            if (logger is LegacyLogger) {
                ((LegacyLogger)logger).t(b);
            } else {
                InitializeLogger();
            }
        }
        [System.Obsolete]
        public void ObsoleteExecute(string b, int i, string s, string s1) {
            try {
                EvdeFen.Sql.ILogger logger = GetLogger();
                if (logger != null)
                    logger.Log(i, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[] {
                        connectionId,
                        b,
                        s,
                        s1
                    }, s, s1);
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Central logging helper used by the whole class. The IsEnabled check runs before
        /// formatting, the module is tagged with the connection id through H, and every exception
        /// is swallowed so logging in error paths never replaces the original error.
        /// </summary>
        public void ExecuteWithArgs(int i, LogModules piv, string s, params object[] value) {
            try {
                EvdeFen.Sql.ILogger logger = GetLogger();
                if (logger != null && logger.IsEnabled(i, piv)) {
                    if (piv != null)
                        piv = piv.H(connectionId);
                    logger.Log(i, piv, s, value);
                }
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Writes message b at level i under LogModules.iha tagged with the connection id;
        /// exceptions are swallowed.
        /// </summary>
        public void WriteNamedCount(string b, int i) {
            try {
                EvdeFen.Sql.ILogger logger = GetLogger();
                if (logger != null)
                    logger.Log(i, LogModules.iha.H(connectionId), b);
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// Writes the exception at level i under LogModules.U; exceptions from logging are
        /// swallowed.
        /// </summary>
        public void WriteErrorCode(System.Exception ex, int i) {
            try {
                EvdeFen.Sql.ILogger logger = GetLogger();
                if (logger != null)
                    logger.Log(i, LogModules.U, ex);
            } catch (System.Exception) {
            }
        }
        /// <summary>
        /// The auto-commit and transaction calls below all go to the base data access from
        /// GetDataAccess, not the layered chain, and wrap any failure as ConnectorException. If the
        /// base access could not be created, GetDataAccess returns null and the resulting
        /// NullReferenceException is wrapped too.
        /// </summary>
        public bool GetAutoCommit() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                return dataAccess.GetAutoCommit();
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        public void SetAutoCommit(bool b) {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.SetAutoCommit(b);
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        public void BeginTransaction2() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.BeginTransaction();
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        public void CommitTransaction() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.CommitTransaction();
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        public void RollbackTransaction() {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.RollbackTransaction();
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        public void SetIsolationLevel(int i) {
            EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
            try {
                dataAccess.SetIsolationLevel(i);
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        public DataSourceSettings GetConnectionOptions() {
            return connectionOptions;
        }
        /// <summary>
        /// While closed, each call builds a new dialect through CreateDialect instead of returning
        /// the one stored at open.
        /// </summary>
        public EvdeFen.Sql.Dialect GetDialect() {
            if (isOpen) {
                return dialect;
            }
            return CreateDialect();
        }
        /// <summary>
        /// Creation failures are logged and swallowed, so this can return null; the field stays
        /// null and the next call tries again.
        /// </summary>
        public virtual EvdeFen.Sql.IDataAccess GetDataAccess() {
            if (this.dataAccess == null) {
                try {
                    this.dataAccess = CreateDataAccess();
                } catch (System.Exception e) {
                    ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(e));
                }
            }
            return this.dataAccess;
        }
        /// <summary>
        /// The supportenhancedsql property, when set, overrides the SupportEnhancedSql option,
        /// whose own default is true; the choice only matters when no data type is configured in
        /// CreateDataAccessWith.
        /// </summary>
        public virtual EvdeFen.Sql.IDataAccess CreateDataAccess() {
            EvdeFen.Sql.DataAccessOptions options;
            if (this.GetBoolProperty("supportenhancedsql", this.GetBoolOption(EvdeFen.Sql.DbOptions.SupportEnhancedSql, true))) {
                options = EvdeFen.Sql.DataAccessOptions.EnhancedQuery;
            } else {
                options = EvdeFen.Sql.DataAccessOptions.Default;
            }
            return CreateDataAccessWith(options);
        }
        /// <summary>
        /// Each call wraps the base access in a new ViewProxyDataAccess when this is not a real
        /// database and a views path exists; views from UserDefinedViewsStore are added before the
        /// JSON file views.
        /// </summary>
        public EvdeFen.Sql.IDataAccess GetReadAccess() {
            EvdeFen.Sql.IDataAccess current = GetDataAccess();
            if (!connectionOptions.IsRealDb() && !StringUtil.Nm(GetUserDefinedViewsPath())) {
                current = new ViewProxyDataAccess(this, current);
                if (ResolveConnectionProperty("UserDefinedViewsStore") != null) {
                    Object xx = ResolveConnectionProperty("UserDefinedViewsStore");
                    ((ViewProxyDataAccess)current).AddLocalView(new ViewListProvider(this, xx));
                }
                ((ViewProxyDataAccess)current).AddLocalView(JsonViewDefinition.GetInstance(this, GetUserDefinedViewsPath()));
            }
            return current;
        }
        /// <summary>
        /// A configured data type is created by reflection: the first public constructor with a
        /// single parameter assignable from IDataConnection receives this connection, otherwise the
        /// parameterless constructor is used. The options argument only reaches AppConfig.H when no
        /// type is configured.
        /// </summary>
        public EvdeFen.Sql.IDataAccess CreateDataAccessWith(EvdeFen.Sql.DataAccessOptions dataAccessOptions) {
            Type typeValue = GetConnectionOptions().GetDataType();
            if (typeValue != null) {
                foreach (var constructor in typeValue.GetConstructors()) {
                    var parameters = constructor.GetParameters();
                    if (parameters.Length == 1 && typeof(EvdeFen.Sql.IDataConnection).IsAssignableFrom(parameters[0].ParameterType)) {
                        return (EvdeFen.Sql.IDataAccess)constructor.Invoke(new object[] { this });
                    }
                }
                return (EvdeFen.Sql.IDataAccess)Activator.CreateInstance(typeValue);
            }
            return AppConfig.H((EvdeFen.Sql.IDataConnection)this, dataAccessOptions);
        }
        public string GetUserConnectionId() {
            return connectionId;
        }
        public FunctionResolver CloneFunctionResolver() {
            return new FunctionResolver((IDataConnection2)this, this.functionResolver);
        }
        /// <summary>
        /// A null statement returns the shared resolver; otherwise a statement-specific resolver is
        /// derived from it.
        /// </summary>
        public EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement sqlStatement_0) {
            if (sqlStatement_0 == null) {
                return functionResolver;
            }
            return functionResolver.CreateForStatement(sqlStatement_0);
        }
        public virtual PrecisionCalculator GetStateManager() {
            if (stateManager == null) {
                stateManager = new DataTypeSizeTable(this);
            }
            return stateManager;
        }
        /// <summary>
        /// The extension's table-type provider is used when one is loaded, otherwise
        /// TableTypeProvider. The result is cached and not reset on release, so a call made before
        /// LoadExtensions caches the default for the object's lifetime.
        /// </summary>
        public EvdeFen.Sql.ITableTypeExtension GetTableTypeExtension() {
            if (tableTypeExtension == null) {
                tableTypeExtension = (EvdeFen.Sql.ITableTypeExtension)GetTypeValue(typeof(EvdeFen.Sql.ITableTypeExtension));
                if (tableTypeExtension == null) {
                    tableTypeExtension = new TableTypeProvider();
                }
            }
            return tableTypeExtension;
        }
        public EvdeFen.Sql.ILogger GetLogger() {
            // The fallback id "NO_ID" only applies if GetUserConnectionId returns null.
            if (logger == null && (nameProvider != null)) {
                logger = new FilteredLogger(nameProvider, GetLogVerbosity(), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
            }
            return logger;
        }
        /// <summary>
        /// Built on first use with the client culture stored in connectionOptions and the current
        /// logger; later culture or logger changes do not reach an existing converter.
        /// </summary>
        public ConverterEngine GetPrimaryAccess() {
            if (primaryConverter == null) {
                primaryConverter = ConverterEngine.N((IDataConnection2)this);
                primaryConverter.TZ(connectionOptions.GetCulture());
                primaryConverter.NJ(GetLogger());
            }
            return primaryConverter;
        }
        public ConverterEngine GetSecondaryAccess() {
            if (secondaryConverter == null) {
                secondaryConverter = ConverterEngine.C((IDataConnection2)this);
                secondaryConverter.TZ(connectionOptions.GetFallbackCulture());
                secondaryConverter.NJ(GetLogger());
            }
            return secondaryConverter;
        }
        public IConnectionInfo GetProfileSettings() {
            return profile;
        }
        public void RegisterFunction(EvdeFen.Sql.IFunction ifunction_0) {
            functionResolver.AddUserFunction(ifunction_0);
        }
        /// <summary>
        /// A new evaluator is built on every call: the QueryEvaluation option type when set,
        /// otherwise QueryExecutorBase or SqlQueryEvaluator depending on NewGeneralEvaluation; each
        /// gets this connection.
        /// </summary>
        public EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation() {
            Type typeValue = (Type)GetDbOption(EvdeFen.Sql.DbOptions.QueryEvaluation);
            EvdeFen.Sql.IQueryEvaluation queryEvaluation = (typeValue == null) ? null : (EvdeFen.Sql.IQueryEvaluation)Activator.CreateInstance(typeValue);

            if (queryEvaluation == null) {
                if (AppConfig.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.NewGeneralEvaluation, false))
                    queryEvaluation = new QueryExecutorBase();
                else
                    queryEvaluation = new SqlQueryEvaluator();
            }
            queryEvaluation.SetConnection(this);
            return queryEvaluation;
        }
        public EvdeFen.Sql.ITransformEvents GetTransformEvents() {
            return transformEvents;
        }
        public void SetTransformEvents(EvdeFen.Sql.ITransformEvents itransformEvents_0) {
            transformEvents = itransformEvents_0;
        }
        public void SetLogDirectory(string s) {
            logDirectory = s;
        }
        public void SetLogFileName(string s) {
            logFileName = s;
        }
        /// <summary>
        /// Computed once and kept. Includes only string properties with values, leaving out private
        /// ("_") keys, cache-key properties, URL and URI. Example: {timeout: "30", _x: "1"}
        /// contributes "timeout=30;" before the builder's Q output is appended.
        /// </summary>
        public string BuildConnectionString() {
            if (StringUtil.Nm(connectionString)) {
                StorageKeyBuilder builder = new StorageKeyBuilder();
                SqlStringBuilder sb = new SqlStringBuilder();
                KeyEnumerator keys = connectionProperties.v();

                try {
                    while (keys.OUI()) {
                        string k = (string)keys.OUL();
                        if (!StringUtil.Nm(k) && !IsPrivateProperty(k) && !this.IsCacheKeyProperty(k) && !StringUtil.TL(k, "URL") && !StringUtil.TL(k, "URI")) {
                            object connectionPropertyValue = connectionProperties.N(k);

                            if (connectionPropertyValue is string) {
                                string v = (string)connectionPropertyValue;
                                if (!StringUtil.Nm(v)) {
                                    sb.OGI(k).OGI("=").OGI(v).OGI(";");
                                    // Each included key and value is also fed to the
                                    // StorageKeyBuilder, whose Q result is appended to the end of
                                    // the string.
                                    builder.H(k);
                                    builder.H(v);
                                }
                            }
                        }
                    }

                    connectionString = sb.OGI(builder.Q()).ToString();
                } catch (Exception e) {
                    throw new ConnectorException("CoreException", StringUtil.CJ(e), e);
                }
            }
            return connectionString;
        }
        public void SetConnectionEvents(INameList value) {
            connectionEvents = value;
        }
        public INameList GetConnectionEvents() {
            return connectionEvents;
        }
        /// <summary>
        /// Created once with the current logger; ReleaseResources clears it but keeps the instance.
        /// </summary>
        public ILifecycleRegistry GetFileStore() {
            if (lifecycleRegistry == null) {
                lifecycleRegistry = new StateStore(GetLogger());
            }
            return lifecycleRegistry;
        }
        /// <summary>
        /// Both datetime strings read the same SourceDatetimeStringFormat option, so when it is set
        /// they are equal; the defaults differ when it is not set.
        /// </summary>
        public EvdeFen.Sql.SourceDataTimeFormats GetDateTimeFormats() {
            if (dateTimeFormats == null) {
                string dateTime = GetStringOption(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMATS.DateTimeFormat);
                string qp = GetStringOption(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, EvdeFen.Sql.QueryParameter.DEFAULTDATETIMEFORMATS.DateTimeFormatForQueryParameter);
                string date = GetStringOption(EvdeFen.Sql.DbOptions.SourceDateStringFormat, null);
                string time = GetStringOption(EvdeFen.Sql.DbOptions.SourceTimeStringFormat, null);
                dateTimeFormats = new EvdeFen.Sql.SourceDataTimeFormats(dateTime, qp, date, time);
            }
            return dateTimeFormats;
        }
        public EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext() {
            if (formulaContext == null) {
                formulaContext = new POP(this, null, null);
            }
            return formulaContext;
        }
        public EvdeFen.Sql.NormalizationOption GetNormalizationOption() {
            return EvdeFen.Sql.NormalizationOption.BuildNormalizationOption((string[])GetDbOption(EvdeFen.Sql.DbOptions.NormalizationOptions));
        }

        public EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder() {
            return FormulaFactory.B;
        }
        internal MetadataSettings GetMetadataSettings() {
            metadataSettings.LoadMetadataSettings(this);
            return metadataSettings;
        }
        public CacheSettings GetMetadata() {
            return cacheConfig;
        }
        /// <summary>
        /// Starts from a clone of the SQLite rebuild options. When both quote options are set they
        /// form a pattern, e.g. "[" and "]" give "[{0}]"; a single quote option is ignored.
        /// </summary>
        internal EvdeFen.Sql.RebuildOptions GetRebuildOptions() {
            if (rebuildOptions == null) {
                rebuildOptions = EvdeFen.Sql.RebuildOptions.SQLite.Clone();
                string openQuote = GetStringOption(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, null);
                string closeQuote = GetStringOption(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, null);
                if (openQuote != null && closeQuote != null)
                    rebuildOptions.SetIdentifierQuotePattern(openQuote + "{0}" + closeQuote);
            }
            return rebuildOptions;
        }
        /// <summary>
        /// Any exception from parsing the Timeout property leaves the default of 15.
        /// </summary>
        internal Int32 GetTimeout2() {
            Int32 timeout = 15;
            try {
                timeout = ValueParser.ParseInt(GetConnectionPropertyString("Timeout"));
            } catch (Exception) {
            }
            return timeout;
        }
        /// <summary>
        /// Location with a "file" protocol is passed through StringUtil.d, then StringUtil.CH; a
        /// null result becomes "".
        /// </summary>
        public string GetLocationPath() {
            String location = GetConnectionProperty("Location");
            if (StringUtil.Nm(location)) {
                return "";
            }
            String protocol = StringUtil.CL(location);
            if (StringUtil.TL("file", protocol)) {
                location = StringUtil.d(location);
            }
            location = StringUtil.CH(location);
            if (location != null) {
                return location;
            }
            return "";
        }
        /// <summary>
        /// Uses the UserDefinedViews property, or when that passes the Nm check, the location path
        /// combined with "UserDefinedViews.json" through StringUtil.A. With neither, the field
        /// stays null and the lookup repeats on every call.
        /// </summary>
        public string GetUserDefinedViewsPath() {
            if (userDefinedViewsPath == null) {
                userDefinedViewsPath = GetConnectionProperty("UserDefinedViews");
                if (StringUtil.Nm(userDefinedViewsPath)) {
                    String location = GetLocationPath();
                    if (StringUtil.Nm(location)) {
                        userDefinedViewsPath = null;
                    } else {
                        userDefinedViewsPath = StringUtil.A(location, "UserDefinedViews.json");
                    }
                }
            }
            return userDefinedViewsPath;
        }
        /// <summary>
        /// The three checks below load settings first and treat an unset nullable value as false,
        /// or as verbosity 1.
        /// </summary>
        public bool IsQueryPassthroughEnabled() {
            metadataSettings.LoadMetadataSettings(this);
            return (metadataSettings.isQueryPassthrough.HasValue && metadataSettings.isQueryPassthrough.Value);
        }
        public int GetLogVerbosity() {
            metadataSettings.LoadMetadataSettings(this);
            if (metadataSettings.logVerbosity.HasValue) return metadataSettings.logVerbosity.Value; else return 1;
        }
        public bool IsOffline() {
            metadataSettings.LoadMetadataSettings(this);
            return (metadataSettings.isOffline.HasValue && metadataSettings.isOffline.Value);
        }
        public FeatureSet GetCommandState() {
            return new FeatureSet(this);
        }
        /// <summary>
        /// Maps each extension interface to the loaded instance in ExtensionSet. Before
        /// LoadExtensions, and for any other type, the result is null.
        /// </summary>
        public object GetTypeValue(Type itype) {
            if (extensions == null) {
                return null;
            }

            if (itype == typeof(EvdeFen.Sql.IDataTypeExtension))
                return extensions.dataTypeExtension;
            else if (itype == typeof(EvdeFen.Sql.IProviderOptionsExtension))
                return extensions.providerOptionsExtension;
            else if (itype == typeof(EvdeFen.Sql.IFunctionResolver))
                return extensions.functionResolverExtension;
            else if (itype == typeof(IColumnProvider))
                return extensions.bulkInfoExtension;
            else if (itype == typeof(EvdeFen.Sql.ITableTypeExtension))
                return extensions.tableTypeExtension;
            else if (itype == typeof(IColumnCollector))
                return extensions.updateKeyColumnProvider;
            else if (itype == typeof(IMetadataProvider))
                return extensions.deleteKeyColumnProvider;

            return null;
        }
        /// <summary>
        /// Starts a visit on the metadata store when the layered chain contains a
        /// CachedMetadataProxy; without that layer this does nothing.
        /// </summary>
        public void BeginTransaction() {
            ITableVisitor eXT = GetChangeTracker();
            if (eXT != null) {
                eXT.VisitStart();
            }
        }
        /// <summary>
        /// Blank catalog or schema is replaced by the connection's names before the table is passed
        /// to the change tracker.
        /// </summary>
        public void SetContext(String catalog, String schema, String table) {
            String catalog2 = StringUtil.Nm(catalog) ? GetCatalogName() : catalog;
            String schema2 = StringUtil.Nm(schema) ? GetSchemaName() : schema;

            var eXT = GetChangeTracker();
            if (eXT != null) {
                EvdeFen.Sql.SqlTable del = EvdeFen.Sql.SqlTable.CreateBuilder(catalog2, schema2, table).Build();
                eXT.VisitTable(del);
            }
        }
        /// <summary>
        /// Walks the layered chain from the top through GetNext and returns the store of the first
        /// CachedMetadataProxy, or null when the metadata cache layer is not in the chain.
        /// </summary>
        public ITableVisitor GetChangeTracker() {
            EvdeFen.Sql.IDataAccess provider = GetLayeredAccess();
            while (provider != null) {
                if (provider is CachedMetadataProxy) {
                    return ((CachedMetadataProxy)provider).GetMetadataStore();
                }
                provider = provider.GetNext();
            }
            return null;
        }
        public EvdeFen.Sql.IDataTypeExtension GetDataTypeExtension() {
            if (extensions == null) {
                return null;
            }
            return extensions.dataTypeExtension;
        }
        public IColumnProvider GetBulkInfoExtension() {
            if (extensions == null) {
                return null;
            }
            return extensions.bulkInfoExtension;
        }
        public IKeyLookup GetCapabilities() {
            if (extensions == null) {
                return null;
            }
            return extensions.capabilitiesExtension;
        }
        /// <summary>
        /// Multi-schema sources use the location path as is. Otherwise a null schema, "OData" or
        /// the customized default schema also maps to the location path, and any other schema goes
        /// with it through StringUtil.d.
        /// </summary>
        internal String GetResolvedLocation() {
            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
                return GetLocationPath();
            }
            String schemastring = GetSchemaName();
            if (schemastring == null || StringUtil.TL(schemastring, "OData") || StringUtil.TL(schemastring, GetConnectionProperty("CustomizedDefaultSchemaName"))) {
                return GetLocationPath();
            }
            return StringUtil.d(GetLocationPath(), schemastring, false);
        }
        /// <summary>
        /// Returns "" unless AllowMultipleSchemas is on. Then the schema property wins; otherwise
        /// the profile property is used, transformed through StringUtil.N and Ty when Tr matches
        /// ".apip", or used raw when that transform throws.
        /// </summary>
        internal String GetAllowedSchemaName() {
            if (!GetBoolOption(EvdeFen.Sql.DbOptions.AllowMultipleSchemas)) {
                return "";
            }
            string text = GetConnectionProperty("schema");
            if ((text == null) || (text.Length <= 0)) {
                string profileStr = GetConnectionProperty("profile");
                if (StringUtil.Tr(profileStr, ".apip", true)) {
                    try {
                        text = StringUtil.Ty(StringUtil.N(profileStr), ".apip", "");
                    } catch (Exception) {
                        text = profileStr;
                    }
                } else {
                    text = profileStr;
                }
            }
            return text;
        }
        internal String GetLogFilePath() {
            metadataSettings.LoadMetadataSettings(this);
            if (metadataSettings.logFile != null) {
                return metadataSettings.logFile;
            }
            return "";
        }
        public String GetLogModules() {
            metadataSettings.LoadMetadataSettings(this);
            if (metadataSettings.logModules != null) {
                return metadataSettings.logModules;
            }
            return "";
        }
        internal Boolean IsUpperCaseIdentifiers() {
            return this.GetBoolProperty("UpperCaseIdentifiers", false);
        }
        /// <summary>
        /// Expands three property-string properties in a fixed order; a key set by a later one
        /// overwrites the same key from an earlier one.
        /// </summary>
        internal void LoadSettingsFromProperties() {

            if (connectionProperties.ContainsKey("other")) {
                ApplyPropertyString((string)connectionProperties.N("other"));
            }

            if (connectionProperties.ContainsKey("applicationsettings")) {
                ApplyPropertyString((string)connectionProperties.N("applicationsettings"));
            }

            if (connectionProperties.ContainsKey("profilesettings")) {
                ApplyPropertyString((string)connectionProperties.N("profilesettings"));
            }

        }
        /// <summary>
        /// Parses the string with HashUtil.S and stores each pair through
        /// SetConnectionPropertyValue, so keys get the same normalization and aliasing as direct
        /// settings.
        /// </summary>
        internal void ApplyPropertyString(String s) {
            ArgumentList connMap = HashUtil.S(s);
            KeyEnumerator keys = connMap.m();

            while (keys.OUI()) {
                String k = (String)keys.OUL();
                SetConnectionPropertyValue(k, (String)connMap.B(k));
            }
        }
        internal String GetInstanceKey() {
            return instanceKey;
        }
        /// <summary>
        /// Reads the variable through HashUtil.u and logs it only when a value comes back.
        /// </summary>
        public void LogEnvironmentVariable(string b) {
            String se = HashUtil.u(b, null, null);
            if (!StringUtil.Nm(se))
                ExecuteWithArgs(1, LogModules.Y, LogMessages.Format("Environment Variable: {0}={1}", b, se));
        }
        /// <summary>
        /// Flags 8193 = 8192 | 1: keys sorted and non-string values skipped, with no masking or
        /// filtering. GetCacheSettings parses this string.
        /// </summary>
        public string GetServerName() {
            ConnectionStringBuilder aLl = new ConnectionStringBuilder(this);
            int n = 8193;
            aLl.SetFlags(n);
            return aLl.BuildString();
        }
        public string GetMaskedConnectionString() {
            return MaskConnectionString(null);
        }
        /// <summary>
        /// Returns a fixed placeholder when HideConnectionStringInLog is on. Base flags 8449 = 8192
        /// | 256 | 1 sort keys, skip non-string values and drop private keys; masking adds 16, 32,
        /// 1024 and 4096 for 13617 in all.
        /// </summary>
        public string MaskConnectionString(string b) {
            if (GetBoolProperty("HideConnectionStringInLog", false)) {
                return "***connection string masked***";
            }

            bool maskCredentials = this.GetBoolProperty("MaskSensitiveConnectionProperties", true);
            int n = 8449;

            if (maskCredentials) {
                n |= 32;
                n |= 16;
                n |= 1024;
                n |= 4096;
            }
            ConnectionStringBuilder aLl;

            // A null b renders the live properties; otherwise b is parsed into a separate map and
            // rendered with the same flags.
            if (b == null) {
                aLl = new ConnectionStringBuilder(this);
            } else {
                aLl = new ConnectionStringBuilder(this, b);
            }
            aLl.SetFlags(n);
            return aLl.BuildString();
        }
        /// <summary>
        /// Flags 2817 = 2048 | 512 | 256 | 1: sorted, dropping private, cache-key and supported-log
        /// properties, with no masking and no skipping of non-string values. With initiateoauth
        /// OFF, the names IsCredentialProperty checks are added as extra properties, which
        /// BuildString emits whenever a key matches them.
        /// </summary>
        public string GetOAuthConnectionString() {
            ConnectionStringBuilder aLl = new ConnectionStringBuilder(this);
            int n = 2817;
            aLl.SetFlags(n);
            if (StringUtil.TL("OFF", GetConnectionProperty("initiateoauth"))) {
                foreach (string p in ProviderInfo.j()) {
                    aLl.AddMaskedProperty(p);
                }
            }
            return aLl.BuildString();
        }
        public string GetDefaultLocation() {
            return cacheConfig.GetCacheFilePath();
        }
        /// <summary>
        /// IsReadOnly true makes GetTableInfosCore keep the user-defined views layer only for the
        /// user views schema. Tables come first, then views; failures are wrapped as
        /// ConnectorException.
        /// </summary>
        public TableInfoList GetAllTableInfos(string catalog, string schema, string table, bool b) {
            ColumnFlags pSU = new ColumnFlags();
            pSU.IsVisible = GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
            pSU.IsSortable = b;
            pSU.IsRequired = false;
            pSU.IsReadOnly = true;
            try {
                TableInfoList y = new TableInfoList();
                y.K(GetTableInfoListByType(catalog, schema, table, pSU));
                y.K(this.GetViewInfos(catalog, schema, table, pSU));
                return y;
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        /// <summary>
        /// A loaded provider-options extension answers every option, null answers included, so
        /// AppConfig is consulted only when no such extension exists.
        /// </summary>
        public object GetDbOption(EvdeFen.Sql.DbOptions dbName) {
            if (extensions != null) {
                var ce = extensions.providerOptionsExtension;
                if (ce != null) {
                    return ce.GetConfig(dbName);
                }
            }
            return AppConfig.i.GetConfigAsObject(dbName);
        }
        public string GetDbOptionString(EvdeFen.Sql.DbOptions dbName) {
            return GetStringOption(dbName, "");
        }
        /// <summary>
        /// A string option is returned as is; a string array is joined with "," through
        /// StringUtil.TA; any other type yields the default.
        /// </summary>
        public string GetStringOption(EvdeFen.Sql.DbOptions dbName, string defvalue) {
            var ds = GetDbOption(dbName);
            if (ds is string) {
                return (string)ds;
            }
            if (ds is string[]) {
                return StringUtil.TA(",", (String[])ds, true);
            }
            return defvalue;
        }
        public string[] GetStringArrayOption(EvdeFen.Sql.DbOptions dbName) {
            return GetStringOptions(dbName, new string[0]);
        }
        /// <summary>
        /// Only a string array counts; a single string option yields the default.
        /// </summary>
        public string[] GetStringOptions(EvdeFen.Sql.DbOptions dbName, string[] defvalue) {
            var ds = GetDbOption(dbName);
            if (ds is string[]) {
                return (string[])ds;
            }
            return defvalue;
        }
        public bool GetBoolOption(EvdeFen.Sql.DbOptions dbName) {
            return GetBoolOption(dbName, false);
        }
        public bool GetBoolOption(EvdeFen.Sql.DbOptions dbName, bool defvalue) {
            object ds = GetDbOption(dbName);
            if (ds is bool) {
                return (bool)ds;
            }
            return defvalue;
        }
        public int GetIntOption(EvdeFen.Sql.DbOptions dbName, int defvalue) {
            object ds = GetDbOption(dbName);
            if (ds is int) {
                return (int)ds;
            }
            return defvalue;
        }
        public object GetOption(EvdeFen.Sql.DbOptions dbName) {
            return GetDbOption(dbName);
        }
        public object GetOptionOrDefault(EvdeFen.Sql.DbOptions dbName, object defvalue) {
            var ds = GetDbOption(dbName);
            if (ds == null) {
                return defvalue;
            }
            return ds;
        }
        public KeyValueMap<string, string> GetProfileSettingsMap() {
            if (profile != null) {
                return profile.GetPairs();
            }
            return null;
        }
        /// <summary>
        /// The feature list from ProviderInfo.t is split once per process under double-checked
        /// locking; names are then looked up with ContainsKey.
        /// </summary>
        public bool HasFeature(string ideName) {
            if (featureCache == null) {
                lock (featureLock) {
                    if (featureCache == null) {
                        var n = new KeyValueMap<string, bool>();
                        string[] strArray = StringUtil.m(ProviderInfo.t(), true, ",", true);

                        if (strArray != null) {
                            foreach (string text in strArray) {
                                n.N(text, true);
                            }
                        }
                        featureCache = n;
                    }
                }
            }
            return featureCache.ContainsKey(ideName);
        }
        public bool IsReservedKeyword(string b) {
            return StringUtil.TA(ProviderInfo.y(), b);
        }
        public ODataConnection2 GetSourceFactory() {
            return this;
        }
        /// <summary>
        /// Refused outright when the readonly property is on. Batch mode "General" always uses
        /// BatchManager; otherwise the statement kind is checked against the bulk modes, e.g. an
        /// INSERT with "BULK_INSERT" listed gets BatchOperationManager and one without gets
        /// BatchOperationManager2.
        /// </summary>
        public EvdeFen.Sql.IBatchOperationMgr CreateBatchOperationManager(EvdeFen.Sql.SqlStatement sqlStatement_0) {
            if (this.GetBoolProperty("readonly", false)) {
                throw ErrorFactory.N("ExecuteException", "The read-only data source supports only SELECT queries.");
            }

            EvdeFen.Sql.IBatchOperationMgr result;
            if (StringUtil.TL("General", GetDbOptionString(EvdeFen.Sql.DbOptions.BatchOperationMode))) {
                result = new BatchManager(this);
            } else {
                string[] array = GetBulkOperationModes(sqlStatement_0);
                bool bulk = false;
                if (array != null && array.Length != 0) {
                    if (sqlStatement_0 is EvdeFen.Sql.SqlInsertStatement) {
                        if (StringUtil.TA(array, "BULK_INSERT")) {
                            bulk = true;
                        }
                    } else if (sqlStatement_0 is EvdeFen.Sql.SqlUpdateStatement) {
                        if (StringUtil.TA(array, "BULK_UPDATE")) {
                            bulk = true;
                        }
                    } else if (sqlStatement_0 is EvdeFen.Sql.SqlDeleteStatement) {
                        if (StringUtil.TA(array, "BULK_DELETE")) {
                            bulk = true;
                        }
                    } else if (sqlStatement_0 is EvdeFen.Sql.SqlUpsertStatement) {
                        if (StringUtil.TA(array, "BULK_UPSERT")) {
                            bulk = true;
                        }
                    }
                }
                if (bulk) {
                    result = new BatchOperationManager(this);
                } else {
                    result = new BatchOperationManager2(this);
                }
            }

            // Managers that implement IIndexer receive flags from BatchWriteValidator for indexes
            // 1 and 2.
            if (result is IIndexer) {
                ((IIndexer)result).SetIndex(1, BatchWriteValidator.ResolveNullFlags(this, 1));
                ((IIndexer)result).SetIndex(2, BatchWriteValidator.ResolveNullFlags(this, 2));
            }

            return result;
        }
        /// <summary>
        /// With a capabilities extension, modes come from its LookupKeys for the statement's table,
        /// filling a blank catalog or schema from the properties named by the CatalogProperty and
        /// SchemaProperty options. Without one, modes follow the bulk features. A statement without
        /// a table yields null.
        /// </summary>
        public string[] GetBulkOperationModes(EvdeFen.Sql.SqlStatement sqlStatement_0) {
            string[] result = null;
            var jf = this.GetCapabilities();
            if (jf != null) {
                if (sqlStatement_0 != null && sqlStatement_0.GetTable() != null) {
                    EvdeFen.Sql.SqlTable t = sqlStatement_0.GetTable();
                    string catalog = t.GetCatalog();
                    if (StringUtil.Nm(catalog)) {
                        string catalogProperty = this.GetStringOption(EvdeFen.Sql.DbOptions.CatalogProperty, null);
                        if (!StringUtil.Nm(catalogProperty)) {
                            catalog = this.GetConnectionProperty(catalogProperty);
                        }
                    }
                    String schema = t.GetSchema();
                    if (StringUtil.Nm(schema)) {
                        string schemaProperty = this.GetStringOption(EvdeFen.Sql.DbOptions.SchemaProperty, null);
                        if (!StringUtil.Nm(schemaProperty)) {
                            schema = this.GetConnectionProperty(schemaProperty);
                        }
                    }
                    result = jf.LookupKeys(catalog, schema, t.GetName());
                }
            } else {
                var set = new ItemList2<String>();
                if (HasFeature("bulkinsert")) {
                    set.Add("BULK_INSERT");
                }
                if (HasFeature("bulkupdate")) {
                    set.Add("BULK_UPDATE");
                }
                if (HasFeature("bulkdelete")) {
                    set.Add("BULK_DELETE");
                }
                if (HasFeature("bulkupsert")) {
                    set.Add("BULK_UPSERT");
                }
                result = set.H();
            }
            return result;
        }
        public uint GetTimeout() {
            // Returns the permission mask.
            return permissions;
        }
        public bool HasPermission(uint num) {
            return (permissions & num) != 0;
        }
        /// <summary>
        /// Each comma-separated name in b is turned into bits through HashUtil.eX with
        /// ProviderFeature.I as fallback; the first name sharing no bit with the mask throws,
        /// naming operation b4. A null b passes.
        /// </summary>
        public void CheckPermission(string b, string b4) {
            if (b != null) {
                String[] array = StringUtil.NU(b, ",");
                foreach (String str in array) {
                    uint num = HashUtil.eX(str, ProviderFeature.I);
                    if (!HasPermission(num)) {
                        throw ErrorFactory.N("CheckConstraint", "The provider does not allow the \"{0}\" operation.", b4);
                    }
                }
            }
        }
        /// <summary>
        /// Parsed once from the PseudoColumns property and cached until release.
        /// </summary>
        public PseudoColumnSet GetPseudoColumnSet() {
            if (pseudoColumns == null) {
                string pseudoColumnString = this.GetConnectionProperty("PseudoColumns");
                pseudoColumns = PseudoColumnSet.Parse(pseudoColumnString);
            }
            return pseudoColumns;
        }
        /// <summary>
        /// Defaults are "EvdeFen" and "UserViews". A null catalog matches any catalog.
        /// </summary>
        internal Boolean MatchesUserViewsSchema(String catalog, String schema) {
            if (StringUtil.Nm(userViewsCatalogName)) {
                userViewsCatalogName = GetConnectionProperty("CustomizedDefaultCatalogName");
                if (StringUtil.Nm(userViewsCatalogName)) {
                    userViewsCatalogName = "EvdeFen";
                }
            }
            if (StringUtil.Nm(userViewsSchemaName)) {
                userViewsSchemaName = GetConnectionProperty("UserViewsSchemaName");
                if (StringUtil.Nm(userViewsSchemaName)) {
                    userViewsSchemaName = "UserViews";
                }
            }
            // Example: with no properties set, catalog null and schema "UserViews" match, while
            // any schema other than "UserViews" fails whatever the catalog.
            return (catalog == null || StringUtil.TL(catalog, userViewsCatalogName)) && StringUtil.TL(schema, userViewsSchemaName);
        }
        /// <summary>
        /// The built-in keyword list is replaced by the SQLKeywords setting only when
        /// QueryPassthrough is on; the setting's default is the built-in list.
        /// </summary>
        internal String GetSqlKeywords() {
            String reserved = "" +
                "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, "  +
                "COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, "  +
                "DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, "  +
                "GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, "  +
                "INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, " +
                "MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, "  +
                "OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, "  +
                "THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
            if (IsQueryPassthroughEnabled()) {
                reserved = AppConfig.i.GetConfigAsString(EvdeFen.Sql.DbOptions.SQLKeywords, reserved);
            }
            return reserved;
        }
        /// <summary>
        /// Loaded at most once while ShowAPICallColumn is on. When the resource is missing or has
        /// no rows, the field stays null and the lookup repeats on later calls.
        /// </summary>
        internal ColumnSet GetApiCallColumns() {
            if (this.GetBoolProperty("ShowAPICallColumn", false) && this.apiCallColumns == null) {
                EntityProvider p = GetEntityProvider();
                ResourceLocation e = p.ResolveLocation("sys_extensionColumns.rsd");

                if (e != null) {
                    var f = p.GetResourceMetadata(e);

                    if (f.Ux() > 0) {
                        this.apiCallColumns = EdmTypeMapper.i(f, this);
                    }
                }
            }
            return apiCallColumns;
        }
        /// <summary>
        /// IsSearchable false disables per-table expansion; returnColTypes false adds the 1001
        /// pattern and returnSupportsNulls false the 1002 pattern.
        /// </summary>
        internal ColumnSet GetColumnSetWithOptions(String catalog, String schema, String table, Boolean returnColTypes, Boolean returnSupportsNulls) {
            FieldFlags pSm = new FieldFlags();
            pSm.IsSearchable = false;
            pSm.IsEditable = returnColTypes;
            pSm.IsVisibleInList = returnSupportsNulls;

            try {
                return new ColumnSet(this.GetColumnInfos(catalog, schema, table, pSm));
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        /// <summary>
        /// IsPersistent b false adds the 1001 ProcedureName pattern; IsHighlighted follows
        /// SortProcedures, default true.
        /// </summary>
        internal StoredProcedureCollection GetProcedureList(String catalog, String schema, String procName, Boolean b) {
            TableFlags pSQ = new TableFlags();
            pSQ.IsActive = false;
            pSQ.IsPersistent = b;
            pSQ.IsHighlighted = AppConfig.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortProcedures, true);

            try {
                return new StoredProcedureCollection(this.GetProcedureInfos(catalog, schema, procName, pSQ));
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
        }
        protected internal string GetCacheCatalog() {
            string oAuthAccessTokenPropertyTable = GetConnectionProperty("cachecatalog");
            if (!StringUtil.Nm(oAuthAccessTokenPropertyTable)) {
                return oAuthAccessTokenPropertyTable;
            }
            return null;
        }
        protected internal string GetCacheSchema() {
            string oAuthAccessTokenPropertyTable = GetConnectionProperty("cacheschema");
            if (!StringUtil.Nm(oAuthAccessTokenPropertyTable)) {
                return oAuthAccessTokenPropertyTable;
            }
            return null;
        }
        /// <summary>
        /// Tears down per-connection state in a fixed order: telemetry, query state, cache
        /// settings, file store, pooled cache connections, profile connection, proxy chains, token
        /// store and page-iterator pools, then resets the fields. The property map is replaced with
        /// an empty one, so properties must be set again before a reopen.
        /// </summary>
        internal void ReleaseResources() {
            // The telemetry reporter from ProviderInfo.N gets l with code 3 only when the
            // FeatureSet d check returns false and a reporter exists.
            if (!GetCommandState().d()) {
                ITelemetryReporter obj = ProviderInfo.N();
                if (obj != null) {
                    obj.l((EvdeFen.Sql.IDataConnection)this, 3);
                }
            }
            GetSchemaProvider().Reset();
            cacheConfig.Disconnect2();
            if (lifecycleRegistry != null) {
                lifecycleRegistry.Clear();
            }
            if (connectionPool != null) {
                connectionPool.DisconnectAll();
            }
            // The profile object itself is kept; only ClearConnection is called on it, and
            // LoadProfile reuses it on the next open.
            if (profile != null) {
                profile.ClearConnection();
            }
            if (dataAccessCache != null) {
                dataAccessCache.ReleaseAccesses();
            }
            if (tokenStore is EvdeFen.Sql.ISupportClose) {
                ((EvdeFen.Sql.ISupportClose)tokenStore).Close();
            }
            QueryPageIterator.ClearConnectionPools(this);
            connectionProperties = new KeyValueMap<string, Object>();
            this.pseudoColumns = null;
            isOpen = false;
            transportConnected = false;
            this.dataAccess = null;
            dataAccessCache = null;
            primaryConverter = null;
            secondaryConverter = null;
            connectionPool = null;
            // Permissions return to all bits set, matching a freshly constructed connection.
            permissions = 0xffffffff;
            stateManager = null;
            catalogName = null;
            schemaName = null;
            userDefinedViewsPath = null;
            hiddenProperties = null;
            propertyOverrides = null;
            userViewsCatalogName = null;
            userViewsSchemaName = null;
            tokenStore = null;
        }
        public virtual IParserFactory GetSession() {
            return new QueryRunner();
        }
        /// <summary>
        /// Normalizes the Location property during open. HTTP locations are left untouched. A
        /// location equal to the provider's default location, after StringUtil.CH, triggers
        /// StringUtil.y calls on it and on its parent; a failure of the first call clears the
        /// location.
        /// </summary>
        internal void ApplyLocation() {
            string oAuthAccessTokenPropertyTable = GetLocationPath();
            string protocol = StringUtil.CL(oAuthAccessTokenPropertyTable);
            if (StringUtil.TL("http", protocol)) {
                return;
            }
            bool z = false;
            string str = ProviderInfo.j("DefaultLocation");
            str = StringUtil.CH(str);
            if (!StringUtil.Nm(oAuthAccessTokenPropertyTable) && oAuthAccessTokenPropertyTable.Equals(str)) {
                z = true;
            }
            if (z && !StringUtil.TN(oAuthAccessTokenPropertyTable)) {
                try {
                    StringUtil.y(str);
                } catch (System.Exception) {
                    oAuthAccessTokenPropertyTable = "";
                }
            }
            // Location is written back even when unchanged, which through
            // SetConnectionPropertyValue also marks metadata settings stale.
            SetConnectionPropertyValue("Location", oAuthAccessTokenPropertyTable);
            string schemaString = this.GetResolvedLocation();
            // With AllowMultipleSchemas on and a resolved schema location differing from Location
            // per Tm, the parent of the schema location is used instead of the parent of Location.
            bool z2 = GetBoolOption(EvdeFen.Sql.DbOptions.AllowMultipleSchemas) && !StringUtil.Tm(schemaString, oAuthAccessTokenPropertyTable);
            if (!StringUtil.Nm(oAuthAccessTokenPropertyTable)) {
                string parentLocation = StringUtil.Ty(z2 ? schemaString : oAuthAccessTokenPropertyTable);
                if (!StringUtil.TN(parentLocation)) {
                    if (z) {
                        StringUtil.y(parentLocation);
                    }
                }
            }
        }
        /// <summary>
        /// Runs after ApplyLocation because the views path can derive from Location. An existing
        /// views file combined with QueryPassthrough throws.
        /// </summary>
        internal void ValidateUserViews() {
            var uv = GetUserDefinedViewsPath();
            if (uv != null && StringUtil.TN(uv)) {
                if (IsQueryPassthroughEnabled()) {
                    throw ErrorFactory.N("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", uv);
                }
            }
        }
        /// <summary>
        /// The open sequence. Order matters: each step reads properties or options that earlier
        /// steps set, and isOpen is set only after all of them succeed.
        /// </summary>
        private void OpenCore() {
            // Extensions come first because GetDbOption consults the provider-options extension,
            // so every later option read sees it.
            LoadExtensions();
            // Property strings are expanded before any step reads individual properties.
            LoadSettingsFromProperties();

            if (GetBoolProperty("EnableFIPSMode", false)) {
                ProviderInfo.B();
            }

            // Cultures are stored before any converter is built, since GetPrimaryAccess and
            // GetSecondaryAccess read them on first use.
            connectionOptions.SetCulture(GetClientCulture());
            connectionOptions.SetFallbackCulture(GetCulture());

            ApplyLocation();
            ValidateUserViews();
            // Runtime settings file first, then dynamic defaults, which only fill keys still
            // missing, so file values win over defaults.
            LoadRuntimeSettings();
            LoadDynamicProperties();

            // Built after the properties are final because its keys are computed from options and
            // the views path in its constructor.
            dataAccessCache = new DataAccessCache(this);

            cacheConfig.Reset();

            functionResolver.Initialize();

            dialect = CreateDialect();

            // Permissions come before the logger; LoadPermissions throws when the log file is not
            // allowed, before any log is opened.
            LoadPermissions();
            LoadValueModes();
            InitializeLogger();
            RegisterFileUtil();

            // The token store is set up after the logger so its warnings are written.
            InitializeTokenStore();
            EnsureDataAccess();

            // Needs the logger built above, since nothing is logged when logger is null.
            LogConnectionProperties();

            // With TransportConnectOnOpen off, the transport is not connected and catalog and
            // schema names are not cached, so GetCatalogName and GetSchemaName resolve on every
            // call.
            if (GetBoolProperty("TransportConnectOnOpen", true)) {
                ConnectTransport();
                ResolveCatalogAndSchema();
            }

            ApplyCustomFunctions();
            LoadProfile();

            // Set last so SetConnectionProperty accepts every name throughout the open, and a
            // failure in any step leaves the connection closed.
            isOpen = true;
        }
        public void SetPropertyOverrides(ArgumentList connmap) {
            propertyOverrides = connmap;
        }

        /// <summary>
        /// Stores a property under a key normalized by StringUtil.NU with all whitespace removed. A
        /// null value stores nothing but still marks settings stale. Values for the properties
        /// named by the CatalogProperty and SchemaProperty options are also stored under "catalog"
        /// and "schema".
        /// </summary>
        public void SetConnectionPropertyValue(string pk, object os) {
            string k = StringUtil.NU(pk);
            k = whitespacePattern.Replace(k, string.Empty);

            if (os != null) {
                string p1 = GetDbOptionString(EvdeFen.Sql.DbOptions.CatalogProperty);
                string p2 = GetDbOptionString(EvdeFen.Sql.DbOptions.SchemaProperty);
                if (!StringUtil.Nm(p1) && StringUtil.TL(k, p1)) {
                    connectionProperties.N("catalog", os);
                } else if (!StringUtil.Nm(p2) && StringUtil.TL(k, p2)) {
                    connectionProperties.N("schema", os);
                }

                // User and password names are matched on the raw pk, not the normalized key.
                // Example: ("uid", "x") stores "x" under both "user" and "uid"; an empty string
                // stores nothing.
                if (pk.Equals("uid") || pk.Equals("user")) {
                    if (!"".Equals(os)) {
                        connectionProperties.N("user", os);
                        connectionProperties.N(pk, os);
                    }
                } else if (pk.Equals("pwd") || pk.Equals("password")) {
                    if (!"".Equals(os)) {
                        connectionProperties.N("password", os);
                        connectionProperties.N(pk, os);
                    }
                } else {
                    connectionProperties.N(k, os);
                }
            }
            // Underscore keys skip the reset, so internal properties do not force a reload of
            // metadata settings.
            if (!k.StartsWith("_"))
                metadataSettings.ResetMetadataSettings();
        }

        /// <summary>
        /// A property is sensitive when TL matches it to a name from ProviderInfo.K or when the
        /// loaded profile reports it as a connection key.
        /// </summary>
        public virtual bool IsSensitiveProperty(string string_0) {
            String[] keyProps = ProviderInfo.K();
            for (int i = 0; i < keyProps.Length; i++) {
                if (StringUtil.TL(string_0, keyProps[i])) {
                    return true;
                }
            }
            return profile != null && profile.HasConnectionKey(string_0);
        }

        public virtual bool IsExternalTokenProperty(string b, string v) {
            if (StringUtil.Nm(v)) {
                return false;
            }

            if (StringUtil.TL("OAuthSettingsLocation", b) || StringUtil.TL("CredentialsLocation", b)) {
                if (StringUtil.TN(v, "externalToken://", true))
                    return true;
            }

            return false;
        }

        public virtual bool IsMaskedProperty(string string_0) {
            String[] closeRequestedProps = ProviderInfo.i();
            for (int i = 0; i < closeRequestedProps.Length; i++) {
                if (StringUtil.TL(string_0, closeRequestedProps[i])) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsSupportedLogProperty(string string_0) {
            String[] testModeProps = ProviderInfo.P();
            for (int i = 0; i < testModeProps.Length; i++) {
                if (StringUtil.TL(string_0, testModeProps[i])) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// HideProperties itself always counts as hidden. The comma list is split once and kept
        /// until release, so later changes to HideProperties are not seen before then.
        /// </summary>
        public virtual bool IsHiddenProperty(string string_0) {
            if (StringUtil.TL("HideProperties", string_0)) {
                return true;
            }

            if (hiddenProperties == null) {
                String hps = GetConnectionProperty("HideProperties");
                if (!StringUtil.Nm(hps)) {
                    hiddenProperties = StringUtil.NU(hps, ",");
                } else {
                    hiddenProperties = new String[0];
                }
            }

            return (StringUtil.TE(hiddenProperties, string_0) > -1);
        }

        public virtual bool IsCredentialProperty(string string_0) {
            String[] internalConnectionProps = ProviderInfo.j();
            for (int i = 0; i < internalConnectionProps.Length; i++) {
                if (StringUtil.TL(string_0, internalConnectionProps[i])) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A fixed set of logging and housekeeping names, plus any name in the CacheKeyProperties
        /// option, compared with TL.
        /// </summary>
        public virtual bool IsCacheKeyProperty(string string_0) {
            if (StringUtil.TL("Logfile", string_0) ||
                StringUtil.TL("LogPrefix", string_0) ||
                StringUtil.TL("Verbosity", string_0) ||
                StringUtil.TL("schemacacheduration", string_0) ||
                StringUtil.TL("HideProperties", string_0) ||
                StringUtil.TL("CustomizedLog", string_0) ||
                StringUtil.TL("Other", string_0)
            ) {
                return true;
            }

            String[] cacheKeyProps = GetStringArrayOption(EvdeFen.Sql.DbOptions.CacheKeyProperties);
            for (int i = 0; cacheKeyProps != null && i < cacheKeyProps.Length; i++) {
                if (StringUtil.TL(string_0, cacheKeyProps[i])) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsRestrictedProperty(string string_0) {
            if (StringUtil.TL("rtk", string_0) || StringUtil.TL("oemkey", string_0)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Private means the name starts with "_"; null and empty names are not private.
        /// </summary>
        public bool IsPrivateProperty(string c) {
            if (c != null && c.Length >= 1 && c[0] == '_') {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for a type listed among the table types and 1 for anything else;
        /// GetTableInfosCore treats 1 as the view category.
        /// </summary>
        public int GetTableTypeIndex(string c) {
            foreach (string t in this.GetTableTypeExtension().GetTableTypes()) {
                if (StringUtil.TL(t, c)) {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// Logs each override at level 2, skipping hidden names. "other" values are rendered
        /// masked; "profilesettings" values are masked by the profile; other values go through
        /// StringUtil.NT with ProviderInfo.l.
        /// </summary>
        private void LogConnectionProperties() {
            if (propertyOverrides != null && logger != null) {
                var epEnumerator = propertyOverrides.m();

                while (epEnumerator.OUI()) {
                    string name = (string)epEnumerator.OUL();

                    if (!this.IsHiddenProperty(name)) {
                        Object value = propertyOverrides.B(name);
                        String valueString = value == null ? "" : StringUtil.NC(value);

                        if (name != null && StringUtil2.f(name, "other")) {
                            valueString = MaskConnectionString(valueString);
                        }
                        // LoadProfile runs inside the loop so the profile exists before the
                        // profilesettings check; once loaded, later calls do nothing.
                        LoadProfile();
                        if (StringUtil.TL(name, "profilesettings") && (profile != null)) {
                            valueString = profile.SetConnectionValue(valueString, "*****");
                        } else {
                            valueString = StringUtil.NT(name, valueString, ProviderInfo.l());
                        }
                        ExecuteWithArgs(2, LogModules.Y, "Connection Property: {0} = {1}", name, valueString);
                    }
                }
            }
        }

        /// <summary>
        /// With no catalog property and a single-catalog source, the first catalog from GetCatalogs
        /// becomes the "catalog" property; schema follows the same rule. Because isOpen is still
        /// false here, GetCatalogs can return the default-catalog fallback, which is then stored as
        /// if set by the user.
        /// </summary>
        private void ResolveCatalogAndSchema() {
            if (GetConnectionProperty("catalog") == null && !GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                EvdeFen.Sql.CatalogInfo[] catalogInfos = GetCatalogs();
                if (catalogInfos != null && catalogInfos.Length != 0) {
                    SetConnectionPropertyValue("catalog", catalogInfos[0].GetCatalogName());
                }
            }
            if (GetConnectionProperty("schema") == null && !GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                EvdeFen.Sql.SchemaInfo[] schemaInfos = GetSchemas(GetCatalogName());
                if (schemaInfos != null && schemaInfos.Length != 0) {
                    SetConnectionPropertyValue("schema", schemaInfos[0].GetSchemaName());
                }
            }
            // Names are cached with b true, so only stored properties count from here on and no
            // default fallback applies.
            catalogName = ResolveCatalogName(true);
            schemaName = ResolveSchemaName(true);
        }
        private void InitializeLogger() {
            try {
                logger = null;
                String c = GetLogFilePath();
                String str = GetLogModules();
                int aDocument = GetLogVerbosity();
                String str2 = GetConnectionProperty("LogPrefix");
                object obj = ResolveConnectionProperty("CustomizedLog");
                if (StringUtil.Nm(c) && logSink != null) {
                    c = "SINKEVENT://" + GetInstanceKey();
                }
                if (obj != null && !(obj is string)) {
                    c = "CUSTOM://";
                    obj = new WriteLogProxy(obj);
                } else {
                    obj = null;
                }
                if (!StringUtil.Nm(c)) {
                    if (logSink != null) {
                        // With a sink attached, the target is stored as logfile and Verbosity is
                        // stored again, defaulting to 3 through StringUtil.Tk.
                        SetConnectionPropertyValue("logfile", c);
                        int num = StringUtil.Tk(GetConnectionProperty("Verbosity"), 3);
                        SetConnectionPropertyValue("verbosity", StringUtil.NO(num));
                    }

                    var obj2 = new LegacyLogger(LogWriter.C(str2, c, aDocument, GetMaxLogFileSize(), GetMaxLogFileCount()), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
                    obj2.C("OData");
                    obj2.t(logSink);
                    obj2.i((WriteLogProxy)obj);
                    obj2.K(str);
                    obj2.E(StringUtil.Nm(str2) ? null : str2);
                    logger = obj2;
                }

                // The chosen target is written back to Logfile when it differs, so later logging
                // and connection-string calls see it.
                if (c != null && !c.Equals(GetConnectionProperty("Logfile"))) {
                    SetConnectionPropertyValue("Logfile", c);
                }

            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Registers a ViewFormat under "fileutil", built from OAuthEncryptKey and the
        /// EncryptTempFiles flag.
        /// </summary>
        private void RegisterFileUtil() {
            bool encryptTempFiles = GetBoolProperty("EncryptTempFiles", false);
            string eokey = GetConnectionProperty("OAuthEncryptKey");
            GetFileStore().Register("fileutil", new ViewFormat(eokey, encryptTempFiles));
        }

        /// <summary>
        /// The Location path when one is set, otherwise the process's current directory; GetLogFile
        /// resolves relative log paths against it.
        /// </summary>
        private string GetWorkingDirectory() {
            string location = GetLocationPath();
            if (!StringUtil.Nm(location)) {
                return location;
            }
            return System.IO.Directory.GetCurrentDirectory();
        }

        private CultureInfo GetClientCulture() {
            String cultureName = GetConnectionProperty("ClientCulture");
            if (StringUtil.Nm(cultureName)) {
                cultureName = "Current";
            }
            return ConverterEngine.NE(cultureName);
        }
        /// <summary>
        /// The culture property wins; otherwise the CultureName option name is passed to
        /// ConverterEngine.Ny.
        /// </summary>
        private CultureInfo GetCulture() {
            String cultureName = GetConnectionProperty("culture");
            if (StringUtil.Nm(cultureName)) {
                cultureName = GetDbOptionString(EvdeFen.Sql.DbOptions.CultureName);
            }
            return ConverterEngine.Ny(cultureName);
        }

        private string GetMaxLogFileSize() {
            return GetConnectionProperty("maxlogfilesize");
        }

        private int GetMaxLogFileCount() {
            return GetIntProperty("maxlogfilecount", -1);
        }
        /// <summary>
        /// Loads extra properties from the file named by runtimesettings; a missing file throws.
        /// Surrounding whitespace is trimmed and line breaks become ";", e.g. "A=1\r\nB=2\n"
        /// becomes "A=1;B=2", which is parsed and stored like any property string.
        /// </summary>
        private void LoadRuntimeSettings() {
            string rs = (string)connectionProperties.N("runtimesettings");
            if (rs != null && rs.Length > 0) {
                ContentInspector da = new ContentInspector(rs);
                if (!da.f()) {
                    throw ErrorFactory.N("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", rs);
                }
                String file = ViewWriter.C(HashUtil.Wl(this), rs, 2);
                int begin = 0;
                for (; begin < file.Length; ++begin) {
                    if (!Char.IsWhiteSpace(file[begin])) {
                        break;
                    }
                }
                int end = file.Length - 1;
                for (; end > begin; end--) {
                    if (!Char.IsWhiteSpace(file[end])) {
                        break;
                    }
                }
                file = StringUtil2.d(file, begin, end + 1).Replace("\r\n", "\n").Replace("\n", ";");

                ArgumentList objs = HashUtil.S(file);
                KeyEnumerator keys = objs.m();

                while (keys.OUI()) {
                    string k = (string)keys.OUL();
                    SetConnectionPropertyValue(k, (string)objs.B(k));
                }
            }
        }
        /// <summary>
        /// When the HasDynamicProperty option is on, each property described in sys_connect.rsd
        /// that is not already set gets its default, or "" when none is given. Names are
        /// lower-cased and stripped of whitespace to match stored keys.
        /// </summary>
        private void LoadDynamicProperties() {
            bool hasDynamic = GetBoolOption(EvdeFen.Sql.DbOptions.HasDynamicProperty, false);
            if (!hasDynamic) {
                return;
            }
            using (var enumerator = GetConnectProperties().A()) {
                while (enumerator.MoveNext()) {
                    var metaData = enumerator.Current;
                    String propName = metaData.Dq("info:name");
                    if (propName != null) {
                        propName = StringUtil.Tb(propName.ToLower(), @"\s+", "");

                        if (!connectionProperties.ContainsKey(propName)) {
                            String propDefault = metaData.Dq("info:default");
                            connectionProperties.N(propName, propDefault == null ? "" : propDefault);
                        }
                    }
                }
            }
            // Defaults were written straight into the map, bypassing SetConnectionPropertyValue,
            // so the settings are marked stale here.
            metadataSettings.ResetMetadataSettings();
        }

        /// <summary>
        /// Reads property descriptions from the sys_connect.rsd resource and drops rows of type
        /// SUMMARY. A ConnectorException while reading yields an empty list.
        /// </summary>
        internal ItemList2<DataRow2> GetConnectProperties() {
            ItemList2<DataRow2> listInfoMetaData;
            try {
                QPP t = new QPP(this, null);
                listInfoMetaData = t.i("sys_connect.rsd", true);
            } catch (ConnectorException) {
                listInfoMetaData = null;
            }

            var listConnectionProperty = new ItemList2<DataRow2>();
            if (listInfoMetaData != null) {
                using (var enumerator = listInfoMetaData.A()) {
                    while (enumerator.MoveNext()) {
                        var metaData = enumerator.Current;
                        String category = metaData.Dq("info:type");
                        if (!StringUtil.TL("SUMMARY", category)) {
                            listConnectionProperty.Add(metaData);
                        }
                    }
                }
            }
            return listConnectionProperty;
        }

        /// <summary>
        /// Connects the base data access, creating it if needed, and logs the elapsed time at level
        /// 4.
        /// </summary>
        private void ConnectTransport() {
            long time = Clock.t();
            try {
                if (this.dataAccess == null) {
                    this.dataAccess = CreateDataAccess();
                }
                this.dataAccess.Connect();
                // Set only after Connect succeeds, so a failed connect leaves CloseConnection with
                // nothing to disconnect.
                transportConnected = true;
            } catch (System.Exception e) {
                ExecuteWithArgs(1, LogModules.Y, "Executed connect: Error: {0}", StringUtil.CJ(e));
                WriteErrorCode(e, 2);
                if (e is ConnectorException) 
                    throw;
                // Non-connector failures are wrapped with an empty category, unlike the
                // "ConnectionException" category used elsewhere.
                throw new ConnectorException("", ExceptionFormatter.N(e), e);
            }
            long currTime = Clock.t();
            ExecuteWithArgs(4, LogModules.Y, "Success: ({0} ms)", currTime - time);
        }
        /// <summary>
        /// Failures are logged and swallowed, so ReleaseResources still runs after a failed
        /// disconnect.
        /// </summary>
        private void DisconnectTransport() {
            long time = Clock.t();
            try {
                this.GetDataAccess().Disconnect();
            } catch (System.Exception e) {
                ExecuteWithArgs(1, LogModules.Y, "Executed sys_disconnect: Error: {0}", StringUtil.CJ(e));
                WriteErrorCode(e, 2);
                return;
            }
            long currTime = Clock.t();
            ExecuteWithArgs(4, LogModules.Y, "Executed sys_disconnect: Success: ({0} ms)", currTime - time);
        }

        private void ApplyCustomFunctions() {
            bool allowCustomFunctions = GetBoolProperty("allowcustomfunctions", false);
            functionResolver.SetRegistrationAllowed(allowCustomFunctions);
        }
        /// <summary>
        /// Same lazy creation as GetDataAccess: failures are logged and the field stays null.
        /// </summary>
        private void EnsureDataAccess() {
            if (this.dataAccess == null) {
                try {
                    this.dataAccess = CreateDataAccess();
                } catch (System.Exception e) {
                    ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(e));
                }
            }
        }
        /// <summary>
        /// A bound TokenStoreFactory gets a context from TokenStoreContext, or from
        /// GetExternalTokenContext when that is not set; otherwise CreateDefaultTokenStore is used.
        /// The external refresher is enabled only when one is bound and OAuthRefreshContext is set,
        /// with a warning logged for each mismatch.
        /// </summary>
        private void InitializeTokenStore() {
            if (tokenStoreFactory != null) {
                String name = GetConnectionPropertyString("TokenStoreContext");
                if (StringUtil.Nm(name)) {
                    name = GetExternalTokenContext();
                }
                tokenStore = tokenStoreFactory.GetTokenStore(name);
            } else {
                tokenStore = CreateDefaultTokenStore();
            }
            if (oauthRefresher != null) {
                if (StringUtil.Nm(GetConnectionPropertyString("OAuthRefreshContext"))) {
                    useExternalRefresher = false;
                    ExecuteWithArgs(1, LogModules.Y, "Warning: OAuthRefreshContext was not set, ignoring external refresher.");
                }
                else {
                    useExternalRefresher = true;
                }
            } else {
                useExternalRefresher = false;
                if (!StringUtil.Nm(GetConnectionPropertyString("OAuthRefreshContext"))) {
                    ExecuteWithArgs(1, LogModules.Y, "Warning: OAuthRefreshContext was set but no external refresher is bound. Using internal refresher.");
                }
            }
        }

        /// <summary>
        /// Picks the dialect in order: the configured source type created by reflection, then a
        /// Dialect object in the Dialect option or a "MySQL" string there, then the parser's
        /// default.
        /// </summary>
        private EvdeFen.Sql.Dialect CreateDialect() {
            EvdeFen.Sql.Dialect dialectObj = null;
            try {
                var t = GetConnectionOptions().GetSourceType();
                if (t != null) {
                    dialectObj = (EvdeFen.Sql.Dialect)Activator.CreateInstance(t);
                }
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            if (dialectObj == null) {
                object dbOption = GetOption(EvdeFen.Sql.DbOptions.Dialect);
                if (dbOption is EvdeFen.Sql.Dialect) {
                    dialectObj = (EvdeFen.Sql.Dialect)dbOption;
                } else if (dbOption is string && StringUtil.TL("MySQL", (String)dbOption)) {
                    dialectObj = new EvdeFen.Sql.MySQLDialect();
                }
            }
            if (dialectObj == null) {
                dialectObj = EvdeFen.Sql.SqlParser.GetDialectProcessor();
            }
            return dialectObj;
        }
        /// <summary>
        /// Loads each extension independently; a failure in one is logged and leaves only that slot
        /// null. Bulk-info and capabilities extensions load only when their option holds a Type,
        /// and the update and delete key providers fall back to built-in classes.
        /// </summary>
        private void LoadExtensions() {
            extensions = new ExtensionSet();
            try {
                Type t = (Type)GetOption(EvdeFen.Sql.DbOptions.ProviderOptionsExtensionClass);
                var obj = (t == null) ? null : (EvdeFen.Sql.IProviderOptionsExtension)Activator.CreateInstance(t);
                // The provider-options extension is attached and initialized before the others
                // load, so their GetOption calls already go through it.
                if (obj != null) {
                    AttachConnection(obj);
                    obj.Initialize();
                }

                extensions.providerOptionsExtension = obj;
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            try {
                Type t = (Type)GetOption(EvdeFen.Sql.DbOptions.DataTypeExtensionClass);
                var obj = (t == null) ? null : (EvdeFen.Sql.IDataTypeExtension)Activator.CreateInstance(t);
                if (obj != null) {
                    AttachConnection(obj);
                }
                extensions.dataTypeExtension = obj;
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            try {
                Type t = (Type)GetOption(EvdeFen.Sql.DbOptions.FunctionResolverExtension);
                var obj = (t == null) ? null : (EvdeFen.Sql.IFunctionResolver)Activator.CreateInstance(t);
                // No null check is needed: AttachConnection ignores null because the type test
                // fails.
                AttachConnection(obj);
                extensions.functionResolverExtension = obj;
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            try {
                object bulkInfo = GetOption(EvdeFen.Sql.DbOptions.ExternalBulkInfoColumns);
                if (bulkInfo is Type) {
                    Type t = (Type)bulkInfo;
                    var obj = (t == null) ? null : (IColumnProvider)Activator.CreateInstance(t);
                    AttachConnection(obj);
                    extensions.bulkInfoExtension = obj;
                }
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            try {
                object capbility = GetOption(EvdeFen.Sql.DbOptions.CustomizedCapabilities);
                if (capbility is Type) {
                    Type t = (Type)capbility;
                    var obj = (t == null) ? null : (IKeyLookup)Activator.CreateInstance(t);
                    AttachConnection(obj);
                    extensions.capabilitiesExtension = obj;
                }

            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            try {
                Type t = (Type)GetOption(EvdeFen.Sql.DbOptions.CustomizedTableTypeExtension);
                var obj = (t == null) ? null : (EvdeFen.Sql.ITableTypeExtension)Activator.CreateInstance(t);
                if (obj != null) {
                    AttachConnection(obj);
                }
                extensions.tableTypeExtension = obj;
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            try {
                Type t = (Type)GetOption(EvdeFen.Sql.DbOptions.UpdateQueryKeyColumnProvider);
                var obj = (t == null) ? (IColumnCollector)new BaseColumnProvider() : (IColumnCollector)Activator.CreateInstance(t);
                if (obj != null) {
                    AttachConnection(obj);
                }
                extensions.updateKeyColumnProvider = obj;
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
            try {
                Type t = (Type)GetOption(EvdeFen.Sql.DbOptions.DeleteQueryKeyColumnProvider);
                var obj = (t == null) ? (IMetadataProvider)new KeyColumnProvider() : (IMetadataProvider)Activator.CreateInstance(t);
                if (obj != null) {
                    AttachConnection(obj);
                }
                extensions.deleteKeyColumnProvider = obj;
            } catch (Exception ex) {
                ExecuteWithArgs(1, LogModules.Y, StringUtil.CJ(ex));
            }
        }
        /// <summary>
        /// Parsed only when the property exists; otherwise the defaults from the field initializers
        /// stay.
        /// </summary>
        private void LoadValueModes() {
            if (connectionProperties.ContainsKey("emptyvaluemode")) {
                emptyValueMode = AccessMode.ParseEmptyMode((string)connectionProperties.N("emptyvaluemode"));
            }
            if (connectionProperties.ContainsKey("nullvaluemode")) {
                nullValueMode = AccessMode.ParseNullMode((string)connectionProperties.N("nullvaluemode"));
            }
        }
        /// <summary>
        /// Loads the profile once: the profile property when Tr matches ".APIP" with the flag true,
        /// otherwise the location path under the same test. An existing profile is never replaced.
        /// </summary>
        private void LoadProfile() {
            if (profile == null) {
                String fileName = GetConnectionProperty("profile");
                if (StringUtil.Tr(fileName, ".APIP", true)) {
                    profile = new JarProfile(fileName);
                    return;
                }
                String fileName2 = GetLocationPath();
                if (StringUtil.Tr(fileName2, ".APIP", true)) {
                    profile = new JarProfile(fileName2);
                }
            }
        }
        /// <summary>
        /// Starts from ProviderFeature.I and applies each comma-separated item: a plain name adds
        /// its bits and a "-" prefix removes them. Example: "-X" clears the bits HashUtil.eX gives
        /// for X, with 0 as fallback.
        /// </summary>
        private void LoadPermissions() {
            string propValue = GetConnectionProperty("ProviderPermissions");
            uint num = ProviderFeature.I;
            if (!StringUtil.Nm(propValue)) {
                ConnectionStringParser gINumParser = new ConnectionStringParser(propValue);
                gINumParser.S(',');
                gINumParser.R(true);
                ConnectionStringPair gINum;
                while ((gINum = gINumParser.H()) != null) {
                    string item = StringUtil.NU(gINum.r);
                    bool flag = true;
                    if (item.IndexOf('-') == 0) {
                        flag = false;
                        item = StringUtil2.d(item, 1);
                    }
                    uint num2 = HashUtil.eX(item, 0u);
                    if (flag) {
                        num |= num2;
                        continue;
                    }
                    num &= ~num2;
                }
            }
            permissions = num;
            string log = GetLogFilePath();
            // Throws when a log file is configured, the ProviderFeature.p bit is cleared and
            // LogWriter.P returns 1 for that path.
            if ((permissions & ProviderFeature.p) == 0 && !StringUtil.Nm(log) && LogWriter.P(log) == 1) {
                throw ErrorFactory.N("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", "Write to logfile");
            }
        }

        /// <summary>
        /// With b false, a missing catalog falls back to DefaultCatalog, then
        /// CustomizedDefaultCatalogName, then "EvdeFen", but only for single-catalog sources. A
        /// result that is still empty becomes "", never null.
        /// </summary>
        private String ResolveCatalogName(bool b) {
            String cat;
            // The CatalogProperty option names the property that carries the catalog; without it
            // the plain catalog property is read.
            String cn = GetDbOptionString(EvdeFen.Sql.DbOptions.CatalogProperty);
            if (StringUtil.Nm(cn)) {
                cat = GetConnectionProperty("catalog");
            } else {
                cat = GetConnectionProperty(cn);
            }
            if (!b && cat == null) {
                String cndv = GetDbOptionString(EvdeFen.Sql.DbOptions.DefaultCatalog);
                if (!StringUtil.Nm(cndv)) {
                    cat = cndv;
                } else if (!GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    String defCat = GetConnectionProperty("CustomizedDefaultCatalogName");
                    if (!StringUtil.Nm(defCat)) {
                        cat = defCat;
                    } else {
                        cat = "EvdeFen";
                    }
                }
            }
            if (StringUtil.Nm(cat)) {
                cat = "";
            }
            // Upper-casing applies after the fallbacks, so default names are upper-cased too when
            // UpperCaseIdentifiers is on.
            if (IsUpperCaseIdentifiers() && cat != null) {
                cat = cat.ToUpper();
            }
            return cat;
        }
        /// <summary>
        /// Source order: GetAllowedSchemaName, then the property named by the SchemaProperty option
        /// or "schema". With b false a null result falls back to CustomizedDefaultSchemaName or
        /// "OData"; unlike the catalog, a null stays null when b is true.
        /// </summary>
        private String ResolveSchemaName(Boolean b) {
            String text = this.GetAllowedSchemaName();
            if ((text == null) || (text.Length <= 0)) {
                String sn = GetDbOptionString(EvdeFen.Sql.DbOptions.SchemaProperty);
                if (StringUtil.Nm(sn)) {
                    text = GetConnectionProperty("schema");
                } else {
                    text = GetConnectionProperty(sn);
                }
            }
            if (!b && text == null) {
                String defSchema = GetConnectionProperty("CustomizedDefaultSchemaName");
                if (!StringUtil.Nm(defSchema)) {
                    text = defSchema;
                } else {
                    text = "OData";
                }
            }
            if (IsUpperCaseIdentifiers() && text != null) {
                text = text.ToUpper();
            }
            return text;
        }
        /// <summary>
        /// Concatenates all column sets of the map in enumeration order; a column already present
        /// by name and alias throws.
        /// </summary>
        private ColumnSet MergeColumns(KeyValueMap<String, ColumnSet> dataMetaMap) {
            ColumnSet dt = new ColumnSet();
            var objs = dataMetaMap.v();
            while (objs.OUI()) {
                String k = objs.OUL().ToString();
                ColumnSet tempDataMeta = dataMetaMap.N(k);
                for (int i = 0; i < tempDataMeta.t(); i++) {
                    EvdeFen.Sql.ColumnInfo column = tempDataMeta.S(i);
                    if (!dt.N(column.GetColumnName(), column.GetColumnAlias())) {
                        dt.g(column);
                    } else {
                        throw new ExceptionFormatter(ErrorFactory.m("The column name [{0}] already exists.", column.GetColumnName()));
                    }
                }
            }
            return dt;
        }
        /// <summary>
        /// Builds the result columns of one statement from the table map. Wildcards take a table's
        /// set, or the merge of all sets; plain columns are copied with their select alias; other
        /// expressions are typed through the formula builder.
        /// </summary>
        private ColumnSet GetStatementColumns(EvdeFen.Sql.SqlStatement sqlStatement_0, KeyValueMap<string, ColumnSet> qnQ_0) {
            var dt = new ColumnSet();
            foreach (var column in sqlStatement_0.GetColumns()) {
                if (column is EvdeFen.Sql.SqlWildcardColumn) {
                    var table = column.GetTable();
                    if (table == null) {
                        string v3 = sqlStatement_0.GetTable().GetValidName().ToLower();
                        if (!qnQ_0.ContainsKey(v3)) {
                            // A wildcard assigns dt rather than adding to it, so select items
                            // placed before the wildcard are replaced.
                            dt = this.MergeColumns(qnQ_0);
                        } else {
                            dt = qnQ_0.N(v3);
                        }
                    } else if (qnQ_0.ContainsKey(table.GetValidName().ToLower())) {
                        dt = qnQ_0.N(table.GetValidName().ToLower());
                    }
                } else if (column is EvdeFen.Sql.SqlGeneralColumn) {
                    EvdeFen.Sql.SqlTable cDel = column.GetTable();
                    EvdeFen.Sql.ColumnInfo columnInfo = null;
                    string columnName = column.GetColumnName();
                    if (cDel == null) {
                        string v = sqlStatement_0.GetTable() == null ? null : sqlStatement_0.GetTable().GetValidName().ToLower();
                        if (v != null && qnQ_0.ContainsKey(v)) {
                            var metaData = qnQ_0.N(v);
                            if (metaData.y(columnName)) {
                                columnInfo = metaData.u(columnName);
                            }
                        }
                    } else {
                        // Qualified columns resolve the table through the statement's alias
                        // mapping before lookup.
                        string v = sqlStatement_0.GetResolvedTableName(cDel.GetValidName()).ToLower();
                        if (qnQ_0.ContainsKey(v)) {
                            var metaData = qnQ_0.N(v);
                            if (metaData.y(sqlStatement_0.GetResolvedColumn(cDel.GetName(), columnName).GetColumnName())) {
                                columnInfo = metaData.u(sqlStatement_0.GetResolvedColumn(cDel.GetName(), columnName).GetColumnName());
                            }
                        }
                    }
                    if (columnInfo != null) {
                        dt.g(new EvdeFen.Sql.ColumnInfo(columnInfo.GetOrdinal(), columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), column.GetAlias(), columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(columnInfo)));
                    }
                } else {
                    // The expression's source columns are gathered by ResultColumnResolver and
                    // given to a statement-bound POP, so the formula's type, size, precision and
                    // scale can depend on them.
                    var iformula = this.GetFormulaBuilder().Build(column);
                    var pHr = new ResultColumnResolver(qnQ_0).ResolveColumn(column);
                    var formulaEvaluationContext = new POP(this, sqlStatement_0, pHr.N());
                    EvdeFen.Sql.ResultDataType resultDataType = iformula.GetResultDataType(formulaEvaluationContext);
                    var cel = new EvdeFen.Sql.ColumnInfo(0, (string)null, (string)null, (string)null, column.GetAlias(), resultDataType.DataType, 0, resultDataType.ColumnSize, resultDataType.Precision, resultDataType.Scale, false, false, false, false, false, false, false, (string)null, (string)null, (IList<string>)null);
                    dt.g(cel);
                }
            }
            return dt;
        }
        /// <summary>
        /// Fills the table map for a statement: union branches recursively, then CTEs, then joins,
        /// FROM tables, the statement table and a merge source. string_0 carries the CTE name being
        /// defined so a self-reference is skipped.
        /// </summary>
        private void CollectStatementColumns(EvdeFen.Sql.SqlStatement sqlStatement_0, KeyValueMap<string, ColumnSet> qnQ_0, string string_0, PseudoColumnSet qAl_0) {
            if (sqlStatement_0 is EvdeFen.Sql.SqlSelectUnionStatement) {
                var sqlSelectUnionStatement = (EvdeFen.Sql.SqlSelectUnionStatement)sqlStatement_0;
                this.CollectStatementColumns(sqlSelectUnionStatement.GetLeft(), qnQ_0, string_0, qAl_0);
                this.CollectStatementColumns(sqlSelectUnionStatement.GetRight(), qnQ_0, string_0, qAl_0);
            }
            if (sqlStatement_0.GetWithClause() != null) {
                foreach (var sqlCommonTableExpression in sqlStatement_0.GetWithClause()) {
                    if (sqlCommonTableExpression.GetQuery() != null) {
                        // The CTE body is collected first so its own tables are in the map; its
                        // result columns are then renamed by position to the CTE column list, and
                        // extra result columns keep their names.
                        this.CollectStatementColumns(sqlCommonTableExpression.GetQuery(), qnQ_0, sqlCommonTableExpression.GetName(), qAl_0);
                        ColumnSet dt = this.GetStatementColumns(sqlCommonTableExpression.GetQuery(), qnQ_0);
                        ItemList2<String> columnAlias = sqlCommonTableExpression.GetColumns();
                        if (columnAlias != null) {
                            for (int i = 0; i < dt.t(); i++) {
                                var ct = dt.S(i);
                                if (i >= columnAlias.Ux()) {
                                    break;
                                }
                                string text = columnAlias.VI(i);
                                var cel = EvdeFen.Sql.ColumnInfo.CreateFrom(ct, ct.GetOrdinal(), ct.GetCatalogName(), ct.GetSchemaName(), ct.GetTableName(), ct.GetTableAlias(), text, text, ct.GetDataType(), ct.GetBinaryDataType(), ct.GetColumnSize(), ct.GetPrecision(), ct.GetScale(), ct.GetIsDbGenerated(), ct.GetIsOwnedByDB(), ct.GetIsHidden(), ct.GetIsNullable(), ct.GetIsReadonly(), ct.GetIsKey(), ct.GetIsAutoIncrement(), ct.GetDescription(), ct.GetReference());
                                dt.d(i, cel);
                            }
                        }

                        // Registered under the lower-cased CTE name, so later references in the
                        // outer query find it before any catalog lookup.
                        qnQ_0.N(sqlCommonTableExpression.GetName().ToLower(), dt);
                    }
                }
            }
            bool multipleTables = false;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = null;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = null;
            if (sqlStatement_0 is EvdeFen.Sql.SqlQueryStatement) {
                joins = ((EvdeFen.Sql.SqlQueryStatement)sqlStatement_0).GetJoins();
                if (sqlStatement_0 is EvdeFen.Sql.SqlSelectStatement) {
                    tables = ((EvdeFen.Sql.SqlSelectStatement)sqlStatement_0).GetTables();
                }
            }
            // More than one FROM table or any join marks the statement as multi-table, so fetched
            // columns are made nullable.
            if ((tables != null && tables.Size() > 1) || (joins != null && joins.Size() > 0)) {
                multipleTables = true;
            }
            if (joins != null) {
                foreach (var current in joins) {
                    if (current.GetTable() != null) {
                        this.CollectTableColumns(current.GetTable(), qnQ_0, multipleTables, string_0, qAl_0);
                    }
                }
            }
            if (tables != null) {
                foreach (var current2 in tables) {
                    this.CollectTableColumns(current2, qnQ_0, multipleTables, string_0, qAl_0);
                }
            }
            if (sqlStatement_0.GetTable() != null) {
                this.CollectTableColumns(sqlStatement_0.GetTable(), qnQ_0, multipleTables, string_0, qAl_0);
            }

            if (sqlStatement_0 is EvdeFen.Sql.SqlMergeStatement && ((EvdeFen.Sql.SqlMergeStatement)sqlStatement_0).GetSourceTable() != null) {
                // The merge source is collected with the multi-table flag off, so its columns keep
                // their nullability.
                this.CollectTableColumns(((EvdeFen.Sql.SqlMergeStatement)sqlStatement_0).GetSourceTable(), qnQ_0, false, string_0, qAl_0);
            }
        }
        /// <summary>
        /// Adds one table reference to the map: derived tables by their query, nested joins
        /// recursively (returning early), the joined table, and finally named tables by metadata
        /// lookup.
        /// </summary>
        private void CollectTableColumns(EvdeFen.Sql.SqlTable sqlTable_0, KeyValueMap<string, ColumnSet> qnQ_0, bool bool_0, string string_0, PseudoColumnSet qAl_0) {
            if (sqlTable_0.GetQuery() != null) {
                this.CollectStatementColumns(sqlTable_0.GetQuery(), qnQ_0, string_0, qAl_0);
                qnQ_0.N(sqlTable_0.GetValidName().ToLower(), this.GetStatementColumns(sqlTable_0.GetQuery(), qnQ_0));
            }
            if (sqlTable_0.GetNestedJoin() != null) {
                var nestedJoin = sqlTable_0.GetNestedJoin();
                if (nestedJoin != null) {
                    this.CollectTableColumns(nestedJoin, qnQ_0, bool_0, string_0, qAl_0);
                }
                return;
            }
            if (sqlTable_0.GetJoin() != null) {
                var joinTable = sqlTable_0.GetJoin().GetTable();
                if (joinTable != null) {
                    this.CollectTableColumns(joinTable, qnQ_0, bool_0, string_0, qAl_0);
                }
            }
            if (sqlTable_0.GetTableValueFunction() == null && !StringUtil.Nm(sqlTable_0.GetName())) {
                // An unqualified table with the same name as the CTE being defined is skipped, so
                // a recursive CTE does not look itself up in the catalog.
                bool flag2 = StringUtil.Nm(sqlTable_0.GetCatalog()) && StringUtil.Nm(sqlTable_0.GetSchema()) && StringUtil.TL(string_0, sqlTable_0.GetName());
                string text = sqlTable_0.GetValidName().ToLower();
                // Names already in the map are not fetched again, so a CTE or derived table
                // shadows a catalog table of the same name.
                if (!flag2 && !qnQ_0.ContainsKey(text)) {
                    // IsIndexed true makes the user-defined views layer apply only for the user
                    // views schema; IsNullable follows ShowAPICallColumn so the extra API columns
                    // are appended.
                    FieldFlags pSm = new FieldFlags();
                    pSm.IsSearchable = true;
                    pSm.IsEditable = false;
                    pSm.IsVisibleInList = true;
                    pSm.IsIndexed = true;
                    if (this.GetBoolProperty("ShowAPICallColumn", false)) {
                        pSm.IsNullable = true;
                    }
                    ColumnSet dt = new ColumnSet(this.GetColumnInfos(sqlTable_0.GetCatalog(), sqlTable_0.GetSchema(), sqlTable_0.GetName(), pSm)).C(sqlTable_0.GetName(), false, qAl_0);
                    if (bool_0) {
                        dt = ToNullableColumns(dt);
                    }
                    qnQ_0.N(text, dt);
                }
            }
        }
        private void AttachConnection(object obj) {
            if (obj is EvdeFen.Sql.ISupportConnection) {
                ((EvdeFen.Sql.ISupportConnection)obj).SetConnection(this);
            }
        }
        internal EvdeFen.Sql.TableInfo[] GetTableInfoListByType(string b, string b2, string b3, ColumnFlags pSU) {
            var tableTypeExtension = GetTableTypeExtension();
            return GetTableInfosCore(b, b2, b3, tableTypeExtension.GetTableTypes(), pSU);
        }
        /// <summary>
        /// Central table lookup used by every table and view listing. Picks the chain, fetches by
        /// type group, and builds a list of patterns that is handed to S for the final result.
        /// </summary>
        internal EvdeFen.Sql.TableInfo[] GetTableInfosCore(string catalog, string schema, string table, string[] typs, ColumnFlags pSU) {
            EvdeFen.Sql.IDataAccess openLinkDataAccess;
            // Only GetAllTableInfos sets IsReadOnly; then the user-defined views layer is kept
            // only when the request targets the user views schema.
            bool flag = pSU.IsReadOnly ? this.MatchesUserViewsSchema(catalog, schema) : true;
            openLinkDataAccess = GetLayeredAccess(flag);
            TableInfoList currentList = new TableInfoList();
            ItemList2<PGB> patternList = new ItemList2<PGB>();
            PGB patternCatalog = PGB.A(catalog, "CatalogName", pSU.IsHidden);
            PGB patternSchema = PGB.A(schema, "SchemaName", pSU.IsHidden);
            PGB patternTable = PGB.A(table, "TableName", pSU.IsHidden);

            // Sources that filter metadata themselves get the raw arguments, expanded over
            // browsable schemas when IsEnabled is set and BrowsAbleSchemas has a value.
            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                if (pSU.IsEnabled && !StringUtil.Nm(metadataSettings.browsableSchemas)) {
                    foreach (var schemaInfo in ExpandSchemaInfos(catalog, schema)) {
                        currentList.K(openLinkDataAccess.GetTables(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), table, typs));
                    }
                } else {
                    currentList.K(openLinkDataAccess.GetTables(catalog, schema, table, typs));
                }
            } else {
                // Types listed in QueryFullMetadata ("Tables" or "Views") go to typTable; the
                // others go to typView, which has its own filtering rules below.
                string[] fullMetaDataType = (string[])GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata);
                bool bfull = IndexOf(fullMetaDataType, "Tables") > -1;
                bool bfull_view = IndexOf(fullMetaDataType, "Views") > -1;
                var typTable = new ItemList2<String>();
                var typView = new ItemList2<String>();

                // With no type list, all table types and all view types are split between the two
                // groups by the full-metadata flags.
                if (typs == null) {
                    EvdeFen.Sql.ITableTypeExtension tte = this.GetTableTypeExtension();
                    if (bfull) {
                        StringUtil.rN<String>(typTable, tte.GetTableTypes());
                    } else
                        StringUtil.rN<String>(typView, tte.GetTableTypes());

                    if (bfull_view)
                        StringUtil.rN<String>(typTable, tte.GetViewTypes());
                    else
                        StringUtil.rN<String>(typView, tte.GetViewTypes());
                } else {
                    for (int i = 0; i < typs.Length; i++) {
                        string type = typs[i];
                        // Example: types {"TABLE", "VIEW"} with QueryFullMetadata {"Tables"} put
                        // TABLE in typTable and VIEW, index 1, in typView.
                        int typeCategory = GetTableTypeIndex(type);
                        if (typeCategory == 0) {
                            if (bfull) {
                                typTable.Add(type);
                            } else {
                                typView.Add(type);
                            }
                        } else if (typeCategory == 1) {
                            if (bfull_view) {
                                typTable.Add(type);
                            } else {
                                typView.Add(type);
                            }
                        }
                    }
                }
                // A pattern whose iwf is 1 passes its U value down to the data access; any other
                // pattern passes null.
                string catalogName = patternCatalog.iwf == 1 ? patternCatalog.U : null;
                string schemaName = patternSchema.iwf == 1 ? patternSchema.U : null;

                string text6 = patternTable.iwf == 1 ? patternTable.U : null;
                if (typTable.Ux() > 0) {
                    currentList.K(openLinkDataAccess.GetTables(catalogName, schemaName, text6, typTable.H()));

                    // In the typTable group every pattern with a nonzero iwf is added to the list
                    // handed to S.
                    if (patternCatalog.iwf != 0) {
                        patternList.Add(patternCatalog);
                    }
                    if (patternSchema.iwf != 0) {
                        patternList.Add(patternSchema);
                    }
                    if (patternTable.iwf != 0) {
                        patternList.Add(patternTable);
                    }
                    if (patternList.Ux() > 0) {
                        currentList.S(patternList);
                    }
                }
                if (typView.Ux() > 0) {
                    patternList.Clear();

                    ConnectionFlags pEr = CachedMetadataProxy.LoadCacheFlags(this);

                    // The table filter is withheld from the view-group fetch for real databases
                    // without ForceMetadataCache, or when the cache flags AllowNulls and
                    // IncludeViews are both off.
                    if ((connectionOptions.IsRealDb() && !this.GetBoolProperty("ForceMetadataCache", false)) || (!pEr.AllowNulls && !pEr.IncludeViews)) {
                        text6 = null;
                    }

                    bool supportsMetadataTableExactFilter = AppConfig.i.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMetadataTableExactFilter, false);
                    bool hasPseudoTableProvider = AppConfig.i.GetConfigAsObject(EvdeFen.Sql.DbOptions.PseudoTableProvider) != null;
                    // Either the exact-filter setting or a pseudo-table provider restores the
                    // table filter.
                    if (supportsMetadataTableExactFilter | hasPseudoTableProvider) {
                        text6 = patternTable.iwf == 1 ? patternTable.U : null;
                    }

                    var array3 = typView.H();
                    // Browsable schemas, or schema expansion when IsVisible is set, fetch once per
                    // schema from ExpandSchemaInfos; otherwise one fetch uses the exact catalog
                    // and schema values.
                    if (pSU.IsEnabled && !StringUtil.Nm(metadataSettings.browsableSchemas)) {
                        foreach (var schemaInfo2 in ExpandSchemaInfos(catalog, schema)) {
                            currentList.K(openLinkDataAccess.GetTables(schemaInfo2.GetCatalogName(), schemaInfo2.GetSchemaName(), text6, array3));
                        }
                    } else if (pSU.IsVisible) {
                        foreach (var schemaInfo3 in ExpandSchemaInfos(catalog, schema)) {
                            currentList.K(openLinkDataAccess.GetTables(schemaInfo3.GetCatalogName(), schemaInfo3.GetSchemaName(), text6, array3));
                        }
                    } else {
                        currentList.K(openLinkDataAccess.GetTables(catalogName, schemaName, text6, array3));
                    }
                    if (IsPatternFilter(patternCatalog)) {
                        patternList.Add(patternCatalog);
                    }
                    if (IsPatternFilter(patternSchema)) {
                        patternList.Add(patternSchema);
                    }
                    // The table pattern is kept for S unless the source honors exact table filters
                    // and a filter was passed down.
                    if (!supportsMetadataTableExactFilter || text6 == null) {
                        patternList.Add(patternTable);
                    }
                    if (patternList.Ux() > 0) {
                        currentList.S(patternList);
                    }
                }
            }
            // IsSortable false adds a 1001 TableName pattern to the list handed to S.
            if (!pSU.IsSortable) {
                patternList.Clear();
                patternList.Add(new PGB(1001, null, null, "TableName"));
                currentList.S(patternList);
            }
            if (pSU.IsRequired) {
                ((ColumnInfoList<EvdeFen.Sql.TableInfo>)currentList).N();
            }
            return currentList.N();
        }
        internal EvdeFen.Sql.TableInfo[] GetViewInfos(string string_0, string string_1, string string_2, ColumnFlags pSU) {
            var tableTypeExtension = GetTableTypeExtension();
            return GetTableInfosCore(string_0, string_1, string_2, tableTypeExtension.GetViewTypes(), pSU);
        }
        internal EvdeFen.Sql.ColumnInfo[] GetColumnInfos(string b, string b2, string b3, FieldFlags pSm) {
            return GetColumnInfosCore(b, b2, b3, null, pSm);
        }
        /// <summary>
        /// Column lookup behind every column listing. The access is chosen first:
        /// MetadataConnection when EdmTypeMapper.m matches the names, the bulk manager for
        /// temporary tables, otherwise the layered chain.
        /// </summary>
        internal EvdeFen.Sql.ColumnInfo[] GetColumnInfosCore(string catalog, string schema, string table, string col, FieldFlags pSm) {
            EvdeFen.Sql.IDataAccess dataAccess;
            ColumnSet metaColumns;
            PGB patternCatalog;
            PGB patternSchema;
            PGB patternTable;
            PGB patternColumn;
            ItemList2<PGB> patternList;

            if (EdmTypeMapper.m(catalog, schema, table)) {
                dataAccess = new MetadataConnection(this);
            } else if (!StringUtil.Nm(table) && EvdeFen.Sql.SqlUtilities.IsTempTable(table)) {
                // data access for temporary tables
                dataAccess = this.GetConnectionSettings().S(table);
            } else {
                // IsIndexed true, set by CollectTableColumns, keeps the user-defined views layer
                // only for the user views schema.
                bool flag = pSm.IsIndexed ? this.MatchesUserViewsSchema(catalog, schema) : true;
                dataAccess = GetLayeredAccess(flag);
            }

            metaColumns = new ColumnSet();
            patternCatalog = PGB.A(catalog, "CatalogName", pSm.IsUnique);
            patternSchema = PGB.A(schema, "SchemaName", pSm.IsUnique);
            patternTable = PGB.A(table, "TableName", pSm.IsUnique);
            patternColumn = PGB.A(col, "ColumnName", pSm.IsUnique);
            patternList = new ItemList2<PGB>();

            // Meta-query-filter sources, MetadataConnection and InMemoryDataAccess get the
            // arguments passed straight down without building a pattern list.
            if (this.GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                metaColumns.K(dataAccess.GetColumns(catalog, schema, table, col));
            } else if (dataAccess is MetadataConnection) {
                metaColumns.K(dataAccess.GetColumns(patternCatalog.U, patternSchema.U, patternTable.U, patternColumn.U));
            } else if (dataAccess is InMemoryDataAccess) {
                metaColumns.K(dataAccess.GetColumns(patternCatalog.U, patternSchema.U, EdmTypeMapper.Z(patternTable.U), patternColumn.U));
            } else if (IndexOf((string[])GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1) {
                ResourceLocation cEd = null;
                if (!StringUtil.Nm(table)) {
                    cEd = GetEntityProvider().ResolveLocation(table + ".rsd");
                    if (cEd != null) {
                        var dataAccess2 = GetFullMetadataAccess();
                        metaColumns.K(dataAccess2.GetColumns(catalog, schema, table, col));
                    }
                }
                if (cEd == null) {
                    string text7 = patternCatalog.iwf == 1 ? patternCatalog.U : null;
                    string text8 = patternSchema.iwf == 1 ? patternSchema.U : null;
                    string text9 = patternTable.iwf == 1 ? patternTable.U : null;
                    string text10 = patternColumn.iwf == 1 ? patternColumn.U : null;
                    metaColumns.K(dataAccess.GetColumns(text7, text8, text9, text10));

                    if (patternCatalog.iwf != 0) {
                        patternList.Add(patternCatalog);
                    }
                    if (patternSchema.iwf != 0) {
                        patternList.Add(patternSchema);
                    }
                    if (patternTable.iwf != 0) {
                        patternList.Add(patternTable);
                    }
                    if (patternColumn.iwf != 0) {
                        patternList.Add(patternColumn);
                    }
                }
            } else {
                string text26 = patternCatalog.iwf == 1 ? patternCatalog.U : null;
                string text27 = patternSchema.iwf == 1 ? patternSchema.U : null;
                string text28 = patternTable.iwf == 1 ? patternTable.U : null;
                string text29 = patternColumn.iwf == 1 ? patternColumn.U : null;
                // With no exact table, IsSearchable set and schema expansion on, every table and
                // then every view is listed and its columns fetched one table at a time; only the
                // column pattern is handed to S afterwards.
                if (text28 == null && pSm.IsSearchable && this.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true)) {
                    var pSUTables = new ColumnFlags();
                    pSUTables.IsVisible = this.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    pSUTables.IsSortable = pSm.IsEditable;
                    pSUTables.IsRequired = false;
                    pSUTables.IsHidden = true;

                    EvdeFen.Sql.TableInfo[] tablesCtTi = GetTableInfoListByType(catalog, schema, table, pSUTables);
                    EvdeFen.Sql.TableInfo[] viewsCtTi = GetViewInfos(catalog, schema, table, pSUTables);

                    int tablesCtLength = tablesCtTi == null ? 0 : tablesCtTi.Length;
                    int viewsCtLength = viewsCtTi == null ? 0 : viewsCtTi.Length;
                    // Tables come first, then views, in one index range: index a beyond the table
                    // count maps to views[a - tablesCtLength].
                    for (int a = 0, al = tablesCtLength + viewsCtLength; a < al; a++) {
                        EvdeFen.Sql.TableInfo ctTi = a < tablesCtLength ? tablesCtTi[a] : viewsCtTi[a - tablesCtLength];
                        metaColumns.K(dataAccess.GetColumns(ctTi.GetCatalogName(), ctTi.GetSchemaName(), ctTi.GetTableName(), text29));
                    }

                    if (patternColumn.iwf != 0) {
                        patternList.Add(patternColumn);
                    }
                } else {
                    metaColumns.K(dataAccess.GetColumns(text26, text27, text28, text29));
                    if (IsPatternFilter(patternCatalog)) {
                        patternList.Add(patternCatalog);
                    }
                    if (IsPatternFilter(patternSchema)) {
                        patternList.Add(patternSchema);
                    }
                    if (IsPatternFilter(patternTable)) {
                        patternList.Add(patternTable);
                    }
                    if (patternColumn.iwf != 0) {
                        patternList.Add(patternColumn);
                    }
                }
            }
            // IsEditable false adds a 1001 TableName pattern and IsVisibleInList false a 1002
            // pattern, after the name patterns.
            if (!pSm.IsEditable) {
                patternList.Add(new PGB(1001, null, null, "TableName"));
            }
            if (!pSm.IsVisibleInList) {
                patternList.Add(new PGB(1002, null, null, "TableName"));
            }
            metaColumns.S(patternList);
            // API call columns are appended after the last column, continuing its ordinal.
            // Example: if the last ordinal is 7, the added columns get 8, 9 and so on. Only
            // columns without a table name, or whose table name matches the requested table, are
            // added.
            if (!(dataAccess is MetadataConnection) && pSm.IsNullable && metaColumns.t() > 0) {
                var pHr = this.GetApiCallColumns();

                if (pHr != null) {
                    EvdeFen.Sql.ColumnInfo column = metaColumns.S(metaColumns.t() - 1);
                    int num4 = column.GetOrdinal();

                    for (int i = 0; i < pHr.t(); i++) {
                        EvdeFen.Sql.ColumnInfo ctCi = pHr.S(i);

                        if (StringUtil.Nm(ctCi.GetTableName()) || (!StringUtil.Nm(table) && StringUtil.TL(table, ctCi.GetTableName()))) {
                            metaColumns.g(EvdeFen.Sql.ColumnInfo.CreateFrom(ctCi, num4++, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), ctCi.GetColumnName(), ctCi.GetColumnAlias(), ctCi.GetDataType(), ctCi.GetBinaryDataType(), ctCi.GetColumnSize(), ctCi.GetPrecision(), ctCi.GetScale(), ctCi.GetIsDbGenerated(), ctCi.GetIsOwnedByDB(), ctCi.GetIsHidden(), ctCi.GetIsNullable(), ctCi.GetIsReadonly(), ctCi.GetIsKey(), ctCi.GetIsAutoIncrement(), ctCi.GetDescription(), ctCi.GetReference()));
                        }
                    }
                }
            }

            // A named table with no columns throws; a null table, meaning all tables, can return
            // an empty array.
            if (table != null && metaColumns.t() <= 0)
                throw ErrorFactory.N("ConnectionException", "Unable to retrieve columns for table [{0}].", table == null ? "<NULL>" : table);

            return metaColumns.N();
        }
        /// <summary>
        /// Uses driver keys when the chain returns them; otherwise synthesizes keys from columns
        /// marked as keys. Example: catalog "C", schema "S", table "Orders" with key columns Id and
        /// Line yields constraint "C_S_Orders_PRIMARYKEY" with sequence 1 for Id and 2 for Line.
        /// </summary>
        internal EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeyInfos(string catalog, string schema, string table, RowFlags pSP) {
            if (EdmTypeMapper.m(catalog, schema, table))
                return new EvdeFen.Sql.PrimaryKeyInfo[0];

            var dataAccess = GetLayeredAccess();
            var result = new PrimaryKeyList();

            ColumnSet cols = new ColumnSet();
            PGB patternCatalog = PGB.A(catalog, "CatalogName", pSP.IsSelected);
            PGB patternSchema = PGB.A(schema, "SchemaName", pSP.IsSelected);
            PGB patternTable = PGB.A(table, "TableName", pSP.IsSelected);
            ItemList2<PGB> patternList = new ItemList2<PGB>();

            if (this.GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                result.K(dataAccess.GetPrimaryKeys(catalog, schema, table));
            } else {
                String aName = (patternCatalog.iwf == 1 ? patternCatalog.U : null);
                String aSchemaName = (patternSchema.iwf == 1 ? patternSchema.U : null);
                String aTable = (patternTable.iwf == 1 ? patternTable.U : null);

                // With IsExpanded set and schema expansion on, keys are fetched per table and per
                // view; a table whose driver keys are null contributes its columns for synthesis
                // instead.
                if (pSP.IsExpanded && this.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true)) {
                    ColumnFlags pSUTables = new ColumnFlags();
                    pSUTables.IsVisible = this.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    pSUTables.IsSortable = pSP.IsLocked;
                    pSUTables.IsRequired = false;
                    pSUTables.IsHidden = true;

                    EvdeFen.Sql.TableInfo[] aTables = GetTableInfoListByType(catalog, schema, table, pSUTables);
                    EvdeFen.Sql.TableInfo[] bTables = GetViewInfos(catalog, schema, table, pSUTables);

                    int aTablesLength = aTables == null ? 0 : aTables.Length;
                    int bTablesLength = bTables == null ? 0 : bTables.Length;
                    for (int i = 0, l = aTablesLength + bTablesLength; i < l; i++) {
                        EvdeFen.Sql.TableInfo tableInfo = i < aTablesLength ? aTables[i] : bTables[i - aTablesLength];
                        var aResult = dataAccess.GetPrimaryKeys(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());

                        if (aResult != null) {
                            result.K(aResult);
                        } else {
                            var pSmT = new FieldFlags();
                            pSmT.IsSearchable = pSP.IsExpanded;
                            pSmT.IsUnique = pSP.IsSelected;
                            pSmT.IsEditable = pSP.IsLocked;
                            pSmT.IsVisibleInList = pSP.IsDirty;

                            cols.K(this.GetColumnInfos(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName(), pSmT));
                        }
                    }
                } else {
                    var aResult = dataAccess.GetPrimaryKeys(aName, aSchemaName, aTable);

                    if (aResult != null) {
                        result.K(aResult);
                    } else {
                        FieldFlags pSmTable = new FieldFlags();
                        pSmTable.IsSearchable = pSP.IsExpanded;
                        pSmTable.IsUnique = pSP.IsSelected;
                        pSmTable.IsEditable = pSP.IsLocked;
                        pSmTable.IsVisibleInList = pSP.IsDirty;

                        cols.K(this.GetColumnInfos(aName, aSchemaName, aTable, pSmTable));
                    }
                    if (IsPatternFilter(patternCatalog)) {
                        patternList.Add(patternCatalog);
                    }
                    if (IsPatternFilter(patternSchema)) {
                        patternList.Add(patternSchema);
                    }
                    if (IsPatternFilter(patternTable)) {
                        patternList.Add(patternTable);
                    }
                }
            }
            // Driver keys take precedence: once any exist, columns gathered for synthesis are
            // ignored.
            if (result != null && result.t() > 0) {
                result.S(patternList);
                return result.m();
            } else {
                var esplCatalog = GetCatalogName();
                var esplSchema = GetSchemaName();
                var keyComp = new SqlStringBuilder(30);
                var rowCounterMap = new KeyValueMap<string, short>();

                for (int rowsMadeSoFar = 0; rowsMadeSoFar < cols.t(); rowsMadeSoFar++) {
                    var entry = ((ColumnInfoList<EvdeFen.Sql.ColumnInfo>)cols).f(rowsMadeSoFar);

                    if (!entry.GetIsKey()) {
                        // not a key, so just continue
                        continue;
                    }

                    // Columns without catalog or schema inherit the connection's names, so
                    // synthesized constraint names stay unique across tables.
                    string keyCatalog = (entry.GetCatalogName() == null) ? esplCatalog : entry.GetCatalogName();
                    string keySchema = (entry.GetSchemaName() == null) ? esplSchema : entry.GetSchemaName();
                    string pkConstraintName = entry.GetExtraInfo("PrimaryKeyName");

                    // Figure out a constraint name and build it.
                    keyComp.C(0);

                    // A PrimaryKeyName extra-info value names the constraint directly; otherwise
                    // the name is built from catalog, schema and table with a "_PRIMARYKEY"
                    // suffix, skipping null parts.
                    if (StringUtil.Nm(pkConstraintName)) {
                        if (keyCatalog != null) {
                            keyComp.OGI(keyCatalog).OGI("_");
                        }
                        if (keySchema != null) {
                            keyComp.OGI(keySchema).OGI("_");
                        }
                        keyComp.OGI(entry.GetTableName()).OGI("_PRIMARYKEY");
                    } else {
                        keyComp.OGI(pkConstraintName);
                    }

                    string constraintName = keyComp.ToString();

                    // Now, figure out the index in the key.
                    short rowcounter;

                    // The counter per constraint name gives each key column its 1-based sequence
                    // in column order.
                    if (!rowCounterMap.ContainsKey(constraintName)) {
                        rowcounter = 1;
                    } else {
                        rowcounter = (short)(1 + rowCounterMap.N(constraintName));
                    }

                    // Store it back
                    rowCounterMap.N(constraintName, rowcounter);

                    result.g(new EvdeFen.Sql.PrimaryKeyInfo(
                        rowcounter,
                        constraintName,
                        keyCatalog,
                        keySchema,
                        entry.GetTableName(),
                        entry.GetColumnName(),
                        null
                    ));
                }

                result.S(patternList);

                return result.m();
            }
        }
        /// <summary>
        /// Driver foreign keys are returned as is. Otherwise, for keyType 2, foreign keys are
        /// gathered from every table in the catalog and schema and kept when their referenced
        /// column and table match a key column of this table; any other keyType reads this table's
        /// own column references.
        /// </summary>
        internal EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeyInfos(string catalog, string schema, string table, int keyType) {
            var dataAccess = GetLayeredAccess();
            var result = dataAccess.GetForeignKeys(catalog, schema, table, keyType);
            if (result != null) {
                return result;
            }

            if (2 == keyType) {
                var pks = GetKeyColumns(catalog, schema, table);
                var tableInfos = GetTables(catalog, schema, null);

                var fkList = new ForeignKeyList();

                foreach (var table2 in tableInfos) {
                    fkList.K(GetForeignKeysFromColumns(table2.GetCatalogName(), table2.GetSchemaName(), table2.GetTableName()));
                }

                var fks = fkList.R();
                var exportedTableKeys = new ForeignKeyList();
                foreach (var column in pks) {
                    foreach (var fk in fks) {
                        if (StringUtil.TL(column.GetColumnName(), fk.GetPkColumnName()) && StringUtil.TL(column.GetTableName(), fk.GetPkTableName())) {
                            exportedTableKeys.g(fk);
                        }
                    }
                }
                return exportedTableKeys.R();

            }

            return GetForeignKeysFromColumns(catalog, schema, table);
        }
        /// <summary>
        /// Procedure lookup. Unless meta-query filtering is supported, no procedure name is passed
        /// down, so the procedure pattern always goes to S.
        /// </summary>
        internal EvdeFen.Sql.SpInfo[] GetProcedureInfos(string catalog, string schema, string procName, TableFlags pSQ) {
            EvdeFen.Sql.IDataAccess dataAccess = GetLayeredAccess();
            PGB patternCatalog = PGB.A(catalog, "CatalogName", pSQ.IsCollapsed);
            PGB patternSchema = PGB.A(schema, "SchemaName", pSQ.IsCollapsed);
            PGB patternProcedure = PGB.A(procName, "ProcedureName", pSQ.IsCollapsed);
            StoredProcedureCollection spInfoList = new StoredProcedureCollection();
            ItemList2<PGB> patternList = new ItemList2<PGB>();

            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                spInfoList.K(dataAccess.GetProcedures(catalog, schema, procName));
            } else if (IndexOf((string[])GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Procedures") > -1) {
                // Full-metadata sources list all procedures and hand every nonzero pattern to S.
                spInfoList.K(dataAccess.GetProcedures(null, null, null));
                if (patternCatalog.iwf != 0) {
                    patternList.Add(patternCatalog);
                }
                if (patternSchema.iwf != 0) {
                    patternList.Add(patternSchema);
                }
                if (patternProcedure.iwf != 0) {
                    patternList.Add(patternProcedure);
                }
            } else {
                string text51 = patternCatalog.iwf == 1 ? patternCatalog.U : null;
                string text52 = patternSchema.iwf == 1 ? patternSchema.U : null;
                string text54 = null;
                // IsActive expands the fetch over every schema from ExpandSchemaInfos.
                if (pSQ.IsActive) {
                    foreach (var schemaInfo in ExpandSchemaInfos(catalog, schema)) {
                        spInfoList.K(dataAccess.GetProcedures(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), text54));
                    }
                } else {
                    spInfoList.K(dataAccess.GetProcedures(text51, text52, text54));
                }

                if (IsPatternFilter(patternCatalog)) {
                    patternList.Add(patternCatalog);
                }
                if (IsPatternFilter(patternSchema)) {
                    patternList.Add(patternSchema);
                }
                patternList.Add(patternProcedure);
            }
            if (!pSQ.IsPersistent) {
                patternList.Add(new PGB(1001, null, null, "ProcedureName"));
            }
            spInfoList.S(patternList);
            // IsHighlighted runs N on the list before returning.
            if (pSQ.IsHighlighted) {
                spInfoList.N();
            }
            return spInfoList.GetProcedures();
        }
        /// <summary>
        /// Parameter lookup for procedures. With no exact procedure name, IsSynced set and schema
        /// expansion on, parameters are fetched for each procedure found by GetProcedureInfos.
        /// </summary>
        internal EvdeFen.Sql.SpParameterInfo[] GetProcedureParameterInfos(string catalog, string schema, string procName, ViewFlags pSr) {
            EvdeFen.Sql.IDataAccess dataAccess = GetLayeredAccess();
            PGB patternCatalog = PGB.A(catalog, "CatalogName", pSr.IsNew);
            PGB patternSchema = PGB.A(schema, "SchemaName", pSr.IsNew);
            PGB patternProcedure = PGB.A(procName, "ProcedureName", pSr.IsNew);
            StoredProcedureParameterCollection spInfoList = new StoredProcedureParameterCollection();
            ItemList2<PGB> patternList = new ItemList2<PGB>();

            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                spInfoList.K(dataAccess.GetProcedureParameters(catalog, schema, procName));
            } else if (IndexOf((string[])GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "SPParameters") > -1) {
                // In the full-metadata branch, names passing EdmTypeMapper.wg are served by the
                // default-key chain only when a .mirorel resource exists; other names fetch all
                // parameters and rely on the pattern list.
                if (EdmTypeMapper.wg(procName)) {
                    ResourceLocation cEd = GetEntityProvider().ResolveLocation(procName + ".mirorel");
                    if (cEd != null) {
                        var dataAccess2 = GetFullMetadataAccess();
                        spInfoList.K(dataAccess2.GetProcedureParameters(catalog, schema, procName));
                    }

                } else {
                    spInfoList.K(dataAccess.GetProcedureParameters(null, null, null));
                    if (patternCatalog.iwf != 0) {
                        patternList.Add(patternCatalog);
                    }
                    if (patternSchema.iwf != 0) {
                        patternList.Add(patternSchema);
                    }
                    if (patternProcedure.iwf != 0) {
                        patternList.Add(patternProcedure);
                    }
                }
            } else {
                string text67 = patternCatalog.iwf == 1 ? patternCatalog.U : null;
                string text68 = patternSchema.iwf == 1 ? patternSchema.U : null;
                string text69 = patternProcedure.iwf == 1 ? patternProcedure.U : null;
                if (text69 == null && pSr.IsSynced && GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true)) {
                    var procedureFlags = new TableFlags();
                    procedureFlags.IsActive = this.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    procedureFlags.IsPersistent = pSr.IsValid;
                    procedureFlags.IsHighlighted = false;
                    EvdeFen.Sql.SpInfo[] spInfos = this.GetProcedureInfos(text67, text68, text69, procedureFlags);
                    if (spInfos != null) {
                        foreach (var spInfo in spInfos) {
                            spInfoList.K(dataAccess.GetProcedureParameters(spInfo.GetCatalogName(), spInfo.GetSchemaName(), spInfo.GetProcedureName()));
                        }
                    }
                } else {
                    spInfoList.K(dataAccess.GetProcedureParameters(text67, text68, text69));
                }
                if (IsPatternFilter(patternCatalog)) {
                    patternList.Add(patternCatalog);
                }
                if (IsPatternFilter(patternSchema)) {
                    patternList.Add(patternSchema);
                }
                if (IsPatternFilter(patternProcedure)) {
                    patternList.Add(patternProcedure);
                }
            }
            // Direction patterns are added after the name patterns: "6" only when IsDeleted is
            // false and IsPatternFilter accepts it, "5" when IsModified is false, and "3" always.
            if (!pSr.IsDeleted) {
                PGB item = new PGB(6, "6", null, "Direction");
                if (IsPatternFilter(item)) {
                    patternList.Add(item);
                }
            }
            if (!pSr.IsModified) {
                PGB position12 = new PGB(6, "5", null, "Direction");
                patternList.Add(position12);
            }
            PGB position13 = new PGB(6, "3", null, "Direction");
            patternList.Add(position13);
            spInfoList.S(patternList);
            return spInfoList.GetAllParameters();
        }
        /// <summary>
        /// Mirror of GetProcedureInfos for functions: the function pattern always goes to S outside
        /// the meta-query and full-metadata branches, IsCached false adds a 1001 FunctionName
        /// pattern, and IsLoaded runs N.
        /// </summary>
        internal EvdeFen.Sql.SpInfo[] GetFunctionInfos(string catalog, string schema, string funcName, IndexFlags pST) {
            EvdeFen.Sql.IDataAccess dataAccess = GetLayeredAccess();
            PGB patternCatalog = PGB.A(catalog, "CatalogName", pST.IsDetached);
            PGB patternSchema = PGB.A(schema, "SchemaName", pST.IsDetached);
            PGB patternFunction = PGB.A(funcName, "FunctionName", pST.IsDetached);
            StoredProcedureCollection spInfoList = new StoredProcedureCollection();
            ItemList2<PGB> patternList = new ItemList2<PGB>();

            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                spInfoList.K(dataAccess.GetFunctions(catalog, schema, funcName));
            } else if (IndexOf((string[])GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Functions") > -1) {
                spInfoList.K(dataAccess.GetFunctions(null, null, null));
                if (patternCatalog.iwf != 0) {
                    patternList.Add(patternCatalog);
                }
                if (patternSchema.iwf != 0) {
                    patternList.Add(patternSchema);
                }
                if (patternFunction.iwf != 0) {
                    patternList.Add(patternFunction);
                }
            } else {
                string text69 = patternCatalog.iwf == 1 ? patternCatalog.U : null;
                string text70 = patternSchema.iwf == 1 ? patternSchema.U : null;
                string text72 = null;
                if (pST.IsAttached) {
                    foreach (var schemaInfo in ExpandSchemaInfos(catalog, schema)) {
                        spInfoList.K(dataAccess.GetFunctions(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), text72));
                    }
                } else {
                    spInfoList.K(dataAccess.GetFunctions(text69, text70, text72));
                }
                if (IsPatternFilter(patternCatalog)) {
                    patternList.Add(patternCatalog);
                }
                if (IsPatternFilter(patternSchema)) {
                    patternList.Add(patternSchema);
                }
                patternList.Add(patternFunction);
            }
            if (!pST.IsCached) {
                patternList.Add(new PGB(1001, null, null, "FunctionName"));
            }
            spInfoList.S(patternList);
            if (pST.IsLoaded) {
                spInfoList.N();
            }
            return spInfoList.GetProcedures();
        }
        /// <summary>
        /// Mirror of GetProcedureParameterInfos for functions; IsQueued drives the per-function
        /// expansion and a ColumnType "3" pattern is always appended.
        /// </summary>
        internal EvdeFen.Sql.SpParameterInfo[] GetFunctionParameterInfos(string catalog, string schema, string funcName, KeyFlags pSi) {
            EvdeFen.Sql.IDataAccess dataAccess = GetLayeredAccess();
            PGB patternCatalog = PGB.A(catalog, "CatalogName", pSi.IsTransient);
            PGB patternSchema = PGB.A(schema, "SchemaName", pSi.IsTransient);
            PGB patternFunction = PGB.A(funcName, "FunctionName", pSi.IsTransient);
            StoredProcedureParameterCollection spInfoList = new StoredProcedureParameterCollection();
            ItemList2<PGB> patternList = new ItemList2<PGB>();

            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                spInfoList.K(dataAccess.GetFunctionParameters(catalog, schema, funcName));
            } else if (IndexOf((string[])GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "FunctionParameters") > -1) {
                spInfoList.K(dataAccess.GetFunctionParameters(null, null, null));
                if (patternCatalog.iwf != 0) {
                    patternList.Add(patternCatalog);
                }
                if (patternSchema.iwf != 0) {
                    patternList.Add(patternSchema);
                }
                if (patternFunction.iwf != 0) {
                    patternList.Add(patternFunction);
                }
            } else {
                string text26 = patternCatalog.iwf == 1 ? patternCatalog.U : null;
                string text27 = patternSchema.iwf == 1 ? patternSchema.U : null;
                string text28 = patternFunction.iwf == 1 ? patternFunction.U : null;
                if (text28 == null && pSi.IsQueued && GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true)) {
                    var pSTF = new IndexFlags();
                    pSTF.IsAttached = this.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    pSTF.IsCached = pSi.IsRetryable;
                    pSTF.IsLoaded = false;

                    EvdeFen.Sql.SpInfo[] spInfos = this.GetFunctionInfos(text26, text27, text28, pSTF);
                    if (spInfos != null) {
                        foreach (var spInfo in spInfos) {
                            spInfoList.K(dataAccess.GetFunctionParameters(spInfo.GetCatalogName(), spInfo.GetSchemaName(), spInfo.GetProcedureName()));
                        }
                    }
                } else {
                    spInfoList.K(dataAccess.GetFunctionParameters(text26, text27, text28));
                }
                if (IsPatternFilter(patternCatalog)) {
                    patternList.Add(patternCatalog);
                }
                if (IsPatternFilter(patternSchema)) {
                    patternList.Add(patternSchema);
                }
                if (IsPatternFilter(patternFunction)) {
                    patternList.Add(patternFunction);
                }
            }
            PGB position12 = new PGB(6, "3", null, "ColumnType");
            patternList.Add(position12);
            spInfoList.S(patternList);
            return spInfoList.GetAllParameters();
        }
        /// <summary>
        /// Index lookup. Whenever the chain returns null for a table, HashUtil.R is used instead,
        /// both for single lookups and inside the per-table loop.
        /// </summary>
        internal EvdeFen.Sql.IndexInfo[] GetIndexInfos(string catalog, string schema, string table, ConstraintFlags pSc) {
            PGB patternCatalog = PGB.A(catalog, "CatalogName", pSc.IsTrusted);
            PGB patternSchema = PGB.A(schema, "SchemaName", pSc.IsTrusted);
            PGB patternTable = PGB.A(table, "TableName", pSc.IsTrusted);
            string text3 = (patternCatalog.iwf == 1 ? patternCatalog.U : null);
            string text4 = (patternSchema.iwf == 1 ? patternSchema.U : null);
            string text5 = (patternTable.iwf == 1 ? patternTable.U : null);
            var result = new IndexListBuilder();
            ItemList2<PGB> patternList = new ItemList2<PGB>();
            EvdeFen.Sql.IDataAccess dataAccess = GetLayeredAccess();

            if (GetBoolOption(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                EvdeFen.Sql.IndexInfo[] fromConn = dataAccess.GetIndexes(catalog, schema, table);
                if (fromConn == null) {
                    fromConn = HashUtil.R(this, catalog, schema, table);
                }
                result.K(fromConn);
            } else {
                // With no exact table and IsInitialized set, indexes are fetched per table and
                // then per view, in the same combined index range as GetColumnInfosCore.
                if (text5 == null && pSc.IsInitialized) {
                    ColumnFlags pSUTables = new ColumnFlags();
                    pSUTables.IsVisible = this.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    pSUTables.IsSortable = pSc.IsPooled;
                    pSUTables.IsRequired = false;
                    pSUTables.IsHidden = true;

                    EvdeFen.Sql.TableInfo[] aTables = GetTableInfoListByType(catalog, schema, table, pSUTables);
                    EvdeFen.Sql.TableInfo[] bTables = GetViewInfos(catalog, schema, table, pSUTables);

                    int aTablesLength = aTables == null ? 0 : aTables.Length;
                    int bTablesLength = bTables == null ? 0 : bTables.Length;

                    for (int i = 0, l = aTablesLength + bTablesLength; i < l; i++) {
                        EvdeFen.Sql.TableInfo ctTi = i < aTablesLength ? aTables[i] : bTables[i - aTablesLength];
                        var fromConn = dataAccess.GetIndexes(ctTi.GetCatalogName(), ctTi.GetSchemaName(), ctTi.GetTableName());

                        if (fromConn == null) {
                            fromConn = HashUtil.R(this, ctTi.GetCatalogName(), ctTi.GetSchemaName(), ctTi.GetTableName());
                        }
                        result.K(fromConn);
                    }
                } else {
                    var fromConn = dataAccess.GetIndexes(text3, text4, text5);

                    if (fromConn == null) {
                        fromConn = HashUtil.R(this, text3, text4, text5);
                    }
                    result.K(fromConn);
                }
                if (IsPatternFilter(patternCatalog)) {
                    patternList.Add(patternCatalog);
                }
                if (IsPatternFilter(patternSchema)) {
                    patternList.Add(patternSchema);
                }
                if (IsPatternFilter(patternTable)) {
                    patternList.Add(patternTable);
                }
            }
            result.S(patternList);
            if (pSc.IsFrozen) {
                ((ColumnInfoList<EvdeFen.Sql.IndexInfo>)result).N();
            }
            return result.N();
        }
        /// <summary>
        /// Expands a catalog and schema pair into concrete SchemaInfo entries according to
        /// multi-catalog and multi-schema support. Example: a source with neither yields one entry
        /// holding GetCatalogName and GetSchemaName.
        /// </summary>
        private EvdeFen.Sql.SchemaInfo[] ExpandSchemaInfos(string string_0, string string_1) {
            PGB patternCatalog = PGB.A(string_0, "CatalogName", true);
            PGB patternSchema = PGB.A(string_1, "SchemaName", true);
            string text = (patternCatalog.iwf == 1 ? patternCatalog.U : null);
            string text2 = (patternSchema.iwf == 1 ? patternSchema.U : null);
            EvdeFen.Sql.CatalogInfo[] array = null;
            SchemaInfoCollection list = new SchemaInfoCollection();
            bool flag = GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
            bool flag2 = GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
            // A missing catalog is filled from the CatalogProperty-named property or "catalog" on
            // multi-catalog sources, and from GetCatalogName otherwise; the schema follows the
            // same rule.
            if (text == null) {
                if (flag) {
                    if (!StringUtil.Nm(GetConnectionProperty(GetDbOptionString(EvdeFen.Sql.DbOptions.CatalogProperty)))) {
                        text = GetConnectionProperty(GetDbOptionString(EvdeFen.Sql.DbOptions.CatalogProperty));
                    } else if (!StringUtil.Nm(GetConnectionProperty("catalog"))) {
                        text = GetConnectionProperty("catalog");
                    }
                } else {
                    text = GetCatalogName();
                }
            }
            if (text2 == null) {
                if (flag2) {
                    if (!StringUtil.Nm(GetConnectionProperty(GetDbOptionString(EvdeFen.Sql.DbOptions.SchemaProperty)))) {
                        text2 = GetConnectionProperty(GetDbOptionString(EvdeFen.Sql.DbOptions.SchemaProperty));
                    } else if (!StringUtil.Nm(GetConnectionProperty("schema"))) {
                        text2 = GetConnectionProperty("schema");
                    }
                } else {
                    text2 = GetSchemaName();
                }
            }
            try {
                if (flag && flag2) {
                    array = (text == null) ? GetCatalogs() : new EvdeFen.Sql.CatalogInfo[] {
                        new EvdeFen.Sql.CatalogInfo(text, null)
                    };
                    // With ReturnCatalog off and no catalogs listed, a null-catalog placeholder
                    // still lets the schema loop run.
                    if (!metadataSettings.returnCatalog && array.Length == 0) {
                        array = new EvdeFen.Sql.CatalogInfo[] {
                            new EvdeFen.Sql.CatalogInfo(null, null)
                        };
                    }
                    if (array != null && array.Length != 0) {
                        // A known schema pairs with every catalog; an unknown schema lists the
                        // schemas of each catalog.
                        if (text2 == null) {
                            for (int i = 0; i < array.Length; i++) {
                                EvdeFen.Sql.CatalogInfo cl = array[i];
                                EvdeFen.Sql.SchemaInfo[] schemas = GetSchemas(cl.GetCatalogName());
                                if (schemas != null) {
                                    for (int j = 0; j < schemas.Length; j++) {
                                        list.g(schemas[j]);
                                    }
                                }
                            }
                        } else {
                            for (int k = 0; k < array.Length; k++) {
                                list.g(new EvdeFen.Sql.SchemaInfo(array[k].GetCatalogName(), text2, null));
                            }
                        }
                    }
                } else if (flag && !flag2) {
                    if (text == null) {
                        array = GetCatalogs();
                        for (int l = 0; array != null && l < array.Length; l++) {
                            list.g(new EvdeFen.Sql.SchemaInfo(array[l].GetCatalogName(), text2, null));
                        }
                    } else {
                        list.g(new EvdeFen.Sql.SchemaInfo(text, text2, null));
                    }
                } else if (!flag && flag2) {
                    if (text2 == null) {
                        EvdeFen.Sql.SchemaInfo[] schemas2 = GetSchemas(null);
                        if (schemas2 != null) {
                            for (int m = 0; m < schemas2.Length; m++) {
                                list.g(schemas2[m]);
                            }
                        }
                    } else {
                        list.g(new EvdeFen.Sql.SchemaInfo(text, text2, null));
                    }
                } else {
                    list.g(new EvdeFen.Sql.SchemaInfo(text, text2, null));
                }
                // User-defined view schemas are appended when not already listed by
                // FindSchemaIndex.
                if (!connectionOptions.IsRealDb() && !StringUtil.Nm(GetUserDefinedViewsPath())) {
                    ViewProxyDataAccess pwr = new ViewProxyDataAccess(this, null);
                    if (ResolveConnectionProperty("UserDefinedViewsStore") != null) {
                        Object xx = ResolveConnectionProperty("UserDefinedViewsStore");
                        pwr.AddLocalView(new ViewListProvider(this, xx));
                    }
                    pwr.AddLocalView(JsonViewDefinition.GetInstance(this, GetUserDefinedViewsPath()));
                    if (pwr.HasViews()) {
                        EvdeFen.Sql.SchemaInfo[] array2 = pwr.GetViewSchemas();
                        for (int n = 0; n < array2.Length; n++) {
                            EvdeFen.Sql.SchemaInfo cr = array2[n];
                            if (list.FindSchemaIndex(cr.GetCatalogName(), cr.GetSchemaName()) == -1) {
                                list.g(cr);
                            }
                        }
                    }
                }
                // Patterns are applied only when no concrete schema was resolved, i.e. when a full
                // schema listing was built.
                if (text2 == null) {
                    ItemList2<PGB> patternList = new ItemList2<PGB>();
                    if (patternCatalog.iwf != 0) {
                        patternList.Add(patternCatalog);
                    }
                    if (patternSchema.iwf != 0) {
                        patternList.Add(patternSchema);
                    }
                    if (patternList.Ux() > 0) {
                        list.S(patternList);
                    }
                }
            } catch (System.Exception e) {
                throw new ConnectorException("ConnectionException", ExceptionFormatter.N(e), e);
            }
            return list.GetAllSchemas();
        }
        /// <summary>
        /// Lazily recreated here because ReleaseResources drops the cache; OpenCore builds a fresh
        /// one itself.
        /// </summary>
        private DataAccessCache GetDataAccessCache() {
            if (dataAccessCache == null) {
                dataAccessCache = new DataAccessCache(this);
            }
            return dataAccessCache;
        }

        private EvdeFen.Sql.IDataAccess GetLayeredAccess() {
            return GetLayeredAccess(true);
        }
        /// <summary>
        /// Passing false clears bit 16 of the metadata key, which selects a different
        /// cached chain. Example: 30 becomes 14, a chain without the user-defined view layer.
        /// </summary>
        private EvdeFen.Sql.IDataAccess GetLayeredAccess(bool b) {
            DataAccessCache lDataAccess = GetDataAccessCache();
            long b9 = lDataAccess.metadataKey;
            if(!b) {
                b9 = b9 & ~DataAccessCache.transactionFlag;
            }
            return lDataAccess.GetAccess(b9);
        }
        /// <summary>
        /// Uses the default key, which never has the metadata cache bit, so callers read metadata
        /// past any cached layer.
        /// </summary>
        private EvdeFen.Sql.IDataAccess GetFullMetadataAccess() {
            if (dataAccessCache == null) {
                dataAccessCache = new DataAccessCache(this);
            }
            return dataAccessCache.GetAccess(dataAccessCache.defaultKey);
        }
        /// <summary>
        /// Returns only the columns marked as keys, in the order the column set lists them.
        /// </summary>
        private EvdeFen.Sql.ColumnInfo[] GetKeyColumns(string catalog, string schema, string table) {
            var cols = this.GetColumnSetFiltered(catalog, schema, table, true);

            var pks = new ColumnSet();
            foreach (var entry in cols.N()) {
                if (!entry.GetIsKey()) {
                    continue;
                }
                pks.g(entry);

            }
            return pks.N();
        }
        private EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeysFromColumns(string catalog, string schema, string table) {
            var cols = this.GetColumnSetFiltered(catalog, schema, table, true);

            ForeignKeyList fkeys = null; // don't just new it here, because we want to return an empty array if we don't get anything

            var namingTable = new ArgumentList();
            for (int i = 0; i < cols.t(); i++) {

                EvdeFen.Sql.ColumnInfo colEntry = cols.S(i);

                // Columns without a reference are skipped; each referencing column adds the
                // foreign keys HashUtil.ey builds, sharing one naming table across the whole
                // table.
                if (StringUtil.Nm(colEntry.GetReference())) {
                    continue;
                }
                if (fkeys == null) {
                    fkeys = new ForeignKeyList();
                }
                fkeys.K(HashUtil.ey(colEntry, namingTable));
            }

            if (fkeys == null) {
                return EdmTypeMapper.jbn;
            }
            return fkeys.R();
        }
        /// <summary>
        /// True when any cache flag is set; DataAccessCache then adds the metadata cache layer to
        /// the metadata key.
        /// </summary>
        private static bool UsesMetadataCache(ConnectionFlags o) {
            return o.UseCache || o.Cached || o.Locked || o.Verbose || o.Strict || o.IgnoreCase || o.Sorted || o.Enabled || o.Enabled || o.AllowNulls || o.IncludeViews;
        }
        private EntityProvider GetEntityProvider() {
            if (entityProvider == null) {
                entityProvider = new EntityProvider(this, null);
            }
            return entityProvider;
        }
        /// <summary>
        /// Parses the GetServerName string; any failure falls back to default replication options.
        /// </summary>
        public ReplicationOptions GetCacheSettings() {
            try {
                return ReplicationOptions.FromConnectionString(GetServerName(), null, null);
            } catch (System.Exception) {
                return new ReplicationOptions();
            }
        }
        /// <summary>
        /// Copies columns with ordinals renumbered from 0, nullability set to true, binary type 0,
        /// the remaining flags cleared and the reference dropped.
        /// </summary>
        private static ColumnSet ToNullableColumns(ColumnSet b) {
            var cols = new ItemList2<EvdeFen.Sql.ColumnInfo>();
            if (b != null) {
                for (int i = 0; i < b.t(); i++) {
                    var count = ((ColumnInfoList<EvdeFen.Sql.ColumnInfo>)b).f(i);
                    EvdeFen.Sql.ColumnInfo column = EvdeFen.Sql.ColumnInfo.CreateFrom(count, i, count.GetCatalogName(), count.GetSchemaName(), count.GetTableName(), count.GetTableAlias(), count.GetColumnName(), count.GetColumnAlias(), count.GetDataType(), 0, count.GetColumnSize(), count.GetPrecision(), count.GetScale(), false, false, false, true, false, false, false, count.GetDescription(), null);
                    cols.Add(column);
                }
            }

            return new ColumnSet(cols.H());
        }
        /// <summary>
        /// Keys are lower-cased. A null value removes an existing key and otherwise does nothing; a
        /// non-null value is stored through S.
        /// </summary>
        private static void SetParameter(ArgumentList qnP_0, string string_1, string text) {
            string key = string_1.ToLower();
            if (text == null) {
                if (qnP_0.ContainsKey(key)) {
                    qnP_0.Remove(key);
                    return;
                }
            } else {
                qnP_0.S(key, text);
            }
        }
        internal static string GenerateConnectionId() {
            return Interlocked.Increment(ref connectionCounter) + "";
        }
        /// <summary>
        /// Case handling follows StringUtil.TL; a null array yields -1, so an unset
        /// QueryFullMetadata option disables the full-metadata branches.
        /// </summary>
        private static int IndexOf(string[] array, string value) {
            if (array != null) {
                for (int i = 0; i < array.Length; i++) {
                    if (StringUtil.TL(array[i], value)) {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Pattern kinds 2 through 6 count as filters applied after the fetch; kinds 0 and 1 do
        /// not.
        /// </summary>
        private static bool IsPatternFilter(PGB patternRecord) {
            return patternRecord.iwf == 4 || patternRecord.iwf == 2 || patternRecord.iwf == 3 || patternRecord.iwf == 5 || patternRecord.iwf == 6;
        }
        /// <summary>
        /// Proxy placed at the base of each chain when bit 2 is set. Every metadata call is timed
        /// and logged under LogModules.vc, and results are normalized for ReturnCatalog,
        /// ReturnSchema and UpperCaseIdentifiers; exceptions are logged and rethrown unchanged.
        /// </summary>
        internal sealed class LoggingDataAccess : EvdeFen.Sql.ProxyIDataAccess, EvdeFen.Sql.IRelationalDataAccess {
            private ODataConnection2 connection;
            public LoggingDataAccess(EvdeFen.Sql.IDataAccess dataAccess, ODataConnection2 connection) : base(connection, dataAccess) {
                this.connection = connection;
            }
            public override EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing catalog query"));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.CatalogInfo[] array = this.GetNext().GetCatalogs();
                    if (array != null) {
                        connection.metadataSettings.LoadMetadataSettings(connection);
                        // ReturnCatalog off empties the catalog list entirely rather than nulling
                        // names.
                        if (!connection.metadataSettings.returnCatalog) {
                            array = new EvdeFen.Sql.CatalogInfo[0];
                        }
                    }
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(2, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  catalog query"), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, num2 - num)));
                    return array;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  catalog query"), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }
            public override EvdeFen.Sql.SchemaInfo[] GetSchemas(string string_3) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing schema query: [{0}]", (string_3 == null) ? "<NULL>" : string_3));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.SchemaInfo[] array = this.GetNext().GetSchemas(string_3);
                    if (array != null) {
                        var tc = connection.GetMetadataSettings();
                        // Schemas are copied into a new array; only entries that change are
                        // rebuilt through CreateFrom.
                        if (tc.upperCaseIdentifiers || (!tc.returnCatalog || !tc.returnSchema)) {
                            EvdeFen.Sql.SchemaInfo[] array2 = new EvdeFen.Sql.SchemaInfo[array.Length];
                            for (int i = 0; i < array.Length; i++) {
                                EvdeFen.Sql.SchemaInfo schemaInfo = array[i];
                                string text = schemaInfo.GetCatalogName();
                                string text2 = schemaInfo.GetSchemaName();
                                bool flag = false;
                                if (!tc.returnCatalog && text != null) {
                                    text = null;
                                    flag = true;
                                }
                                if (!tc.returnSchema && text2 != null) {
                                    text2 = null;
                                    flag = true;
                                }
                                if (tc.upperCaseIdentifiers) {
                                    text = StringUtil.Nx(text);
                                    text2 = StringUtil.Nx(text2);
                                    flag = true;
                                }
                                if (flag) {
                                    array2[i] = EvdeFen.Sql.SchemaInfo.CreateFrom(schemaInfo, text, text2);
                                } else {
                                    array2[i] = schemaInfo;
                                }
                            }
                            array = array2;
                        }
                    }
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  schema query: [{0}]", (string_3 == null) ? "<NULL>" : string_3), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, num2 - num)));
                    return array;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  schema query: [{0}]", (string_3 == null) ? "<NULL>" : string_3), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }

            /// <summary>
            /// Delegates to GetFilteredTables so the Tables and Views properties and
            /// ReturnViewsAsTables apply.
            /// </summary>
            public override EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string string_4, string[] string_5) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing table schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.TableInfo[] array = this.GetFilteredTables(catalog, schema, string_4, string_5);
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  table schema query: Table: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, num2 - num)));
                    return array;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  table schema query: Table: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }
            public override EvdeFen.Sql.ColumnInfo[] GetColumns(string string_3, string schema, string string_4, string column) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing column schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4));
                long num = Clock.t();
                try {
                    var columns = this.GetNext().GetColumns(string_3, schema, string_4, column);
                    var tc = connection.GetMetadataSettings();
                    // When QueryFullMetadata lists "Columns", ordinals are recomputed and restart
                    // at 0 whenever table, schema or catalog changes from the previous row.
                    // Example: rows A.x, A.y, B.z get ordinals 0, 1 and 0.
                    bool simulateOrdinal = ODataConnection2.IndexOf((string[])connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1;
                    if (tc.upperCaseIdentifiers || (!tc.returnCatalog || !tc.returnSchema) || simulateOrdinal) {
                        int currOrdinal = 0;
                        for (int i = 0; i < columns.Length; i++) {
                            EvdeFen.Sql.ColumnInfo columnItem = columns[i];
                            string text = columnItem.GetCatalogName();
                            string text2 = columnItem.GetSchemaName();
                            string tblName = columnItem.GetTableName();
                            string colName = columnItem.GetColumnName();
                            int ordinal = columnItem.GetOrdinal();

                            bool flag = false;
                            if (!tc.returnCatalog && text != null) {
                                text = null;
                                flag = true;
                            }
                            if (!tc.returnSchema && text2 != null) {
                                text2 = null;
                                flag = true;
                            }
                            if (tc.upperCaseIdentifiers) {
                                text = StringUtil.Nx(text);
                                text2 = StringUtil.Nx(text2);
                                tblName = StringUtil.Nx(tblName);
                                colName = StringUtil.Nx(colName);
                                flag = true;
                            }

                            if (simulateOrdinal) {
                                if (i > 0) {
                                    EvdeFen.Sql.ColumnInfo columnItem2 = columns[i - 1];
                                    if (!StringUtil.TL(tblName, columnItem2.GetTableName()) || !StringUtil.TL(text2, columnItem2.GetSchemaName()) || !StringUtil.TL(text, columnItem2.GetCatalogName())) {
                                        currOrdinal = 0;
                                    }
                                }
                                if (ordinal != currOrdinal) {
                                    ordinal = currOrdinal;
                                    flag = true;
                                }
                                currOrdinal++;
                            }

                            if (flag) {
                                // Changed columns are rebuilt in place in the array, with the
                                // table name used as table alias and the column name as column
                                // alias.
                                columns[i] = EvdeFen.Sql.ColumnInfo.CreateFrom(columnItem, ordinal, text, text2, tblName, tblName, colName, colName, columnItem.GetDataType(), columnItem.GetBinaryDataType(), columnItem.GetColumnSize(), columnItem.GetPrecision(), columnItem.GetScale(), columnItem.GetIsDbGenerated(), columnItem.GetIsOwnedByDB(), columnItem.GetIsHidden(), columnItem.GetIsNullable(), columnItem.GetIsReadonly(), columnItem.GetIsKey(), columnItem.GetIsAutoIncrement(), columnItem.GetDescription(), columnItem.GetReference());
                            }
                        }
                    }
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  column schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Success: {0} results ({1} ms)", (columns == null) ? 0 : columns.Length, num2 - num)));
                    return columns;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  column schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }

            public override EvdeFen.Sql.SpInfo[] GetProcedures(string string_3, string schema, string string_4) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing procedure schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.SpInfo[] array = this.GetNext().GetProcedures(string_3, schema, string_4);
                    if (array != null) {
                        MetadataSettings tc = connection.GetMetadataSettings();
                        if (tc.upperCaseIdentifiers || (!tc.returnCatalog || !tc.returnSchema)) {
                            for (int i = 0; i < array.Length; i++) {
                                EvdeFen.Sql.SpInfo spInfo = array[i];
                                string text = spInfo.GetCatalogName();
                                string text2 = spInfo.GetSchemaName();
                                string text3 = spInfo.GetProcedureName();
                                bool flag = false;
                                if (!tc.returnCatalog && text != null) {
                                    text = null;
                                    flag = true;
                                }
                                if (!tc.returnSchema && text2 != null) {
                                    text2 = null;
                                    flag = true;
                                }
                                if (tc.upperCaseIdentifiers) {
                                    text = StringUtil.Nx(text);
                                    text2 = StringUtil.Nx(text2);
                                    text3 = StringUtil.Nx(text3);
                                    flag = true;
                                }
                                // Rebuilt entries replace the originals in the array returned by
                                // the next link.
                                if (flag) {
                                    array[i] = EvdeFen.Sql.SpInfo.CreateFrom(spInfo, text, text2, text3, spInfo.GetProcedureType(), spInfo.GetIsHidden(), spInfo.GetDescription());
                                }
                            }
                        }
                    }
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, num2 - num)));
                    return array;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }
            public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string string_3, string schema, string functionName) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing procedure parameters schema query: [{0}]", (functionName == null) ? "<NULL>" : functionName));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.SpParameterInfo[] array = this.GetNext().GetProcedureParameters(string_3, schema, functionName);
                    if (array != null) {
                        MetadataSettings tc = connection.GetMetadataSettings();
                        if (tc.upperCaseIdentifiers || (!tc.returnCatalog || !tc.returnSchema || tc.mapResultColumnsAsOutParameters)) {
                            for (int i = 0; i < array.Length; i++) {
                                EvdeFen.Sql.SpParameterInfo sp = array[i];
                                string tcCatName = sp.GetCatalogName();
                                string tcSchemaName = sp.GetSchemaName();
                                string tcProcName = sp.GetProcedureName();
                                string tcParameterName = sp.GetParameterName();
                                int tcPType = sp.GetParamType();
                                
                                bool changed = false;
                                
                                if (!tc.returnCatalog && tcCatName != null) {
                                    tcCatName = null;
                                    changed = true;
                                }
                                
                                if (!tc.returnSchema && tcSchemaName != null) {
                                    tcSchemaName = null;
                                    changed = true;
                                }
                                
                                // With MapResultColumnsAsOutParameters on, parameter type 6
                                // becomes type 4.
                                if (tc.mapResultColumnsAsOutParameters && tcPType == 6) {
                                    tcPType = 4;
                                    changed = true;
                                }

                                if (tc.upperCaseIdentifiers) {
                                    tcCatName = StringUtil.Nx(tcCatName);
                                    tcSchemaName = StringUtil.Nx(tcSchemaName);
                                    tcProcName = StringUtil.Nx(tcProcName);
                                    tcParameterName = StringUtil.Nx(tcParameterName);
                                    changed = true;
                                }

                                if (changed) {
                                    array[i] = EvdeFen.Sql.SpParameterInfo.CreateFrom(sp, sp.GetOrdinal(), sp.GetId(), tcCatName, tcSchemaName, tcProcName, tcParameterName, tcPType, sp.GetDataType(), sp.GetColumnSize(), sp.GetPrecision(), sp.GetScale(), sp.GetIsNullable(), sp.GetIsRequired(), sp.GetDataTypeName(), sp.GetDescription());
                                }
                            }
                        }
                    }
                    long elapsed = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure parameters schema query: [{0}]", (functionName == null) ? "<NULL>" : functionName), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, elapsed - num)));
                    return array;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure parameters schema query: [{0}]", (functionName == null) ? "<NULL>" : functionName), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }
            public override EvdeFen.Sql.SpInfo[] GetFunctions(string string_3, string schema, string string_4) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing procedure schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.SpInfo[] array = this.GetNext().GetFunctions(string_3, schema, string_4);
                    if (array != null) {
                        MetadataSettings tc = connection.GetMetadataSettings();
                        if (tc.upperCaseIdentifiers || (!tc.returnCatalog || !tc.returnSchema)) {
                            for (int i = 0; i < array.Length; i++) {
                                EvdeFen.Sql.SpInfo spInfo = array[i];
                                string text = spInfo.GetCatalogName();
                                string text2 = spInfo.GetSchemaName();
                                string text3 = spInfo.GetProcedureName();
                                bool flag = false;
                                if (!tc.returnCatalog && text != null) {
                                    text = null;
                                    flag = true;
                                }
                                if (!tc.returnSchema && text2 != null) {
                                    text2 = null;
                                    flag = true;
                                }
                                if (tc.upperCaseIdentifiers) {
                                    text = StringUtil.Nx(text);
                                    text2 = StringUtil.Nx(text2);
                                    text3 = StringUtil.Nx(text3);
                                    flag = true;
                                }
                                if (flag) {
                                    array[i] = EvdeFen.Sql.SpInfo.CreateFrom(spInfo, text, text2, text3, spInfo.GetSpecificName(), spInfo.GetProcedureType(), spInfo.GetIsHidden(), spInfo.GetDescription());
                                }
                            }
                        }
                    }
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, num2 - num)));
                    return array;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure schema query: [{0}]", (string_4 == null) ? "<NULL>" : string_4), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }
            public override EvdeFen.Sql.SpParameterInfo[] GetFunctionParameters(string string_3, string schema, string functionName) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing procedure parameters schema query: [{0}]", (functionName == null) ? "<NULL>" : functionName));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.SpParameterInfo[] array = this.GetNext().GetFunctionParameters(string_3, schema, functionName);
                    if (array != null) {
                        MetadataSettings tc = connection.GetMetadataSettings();
                        if (tc.upperCaseIdentifiers || (!tc.returnCatalog || !tc.returnSchema)) {
                            for (int i = 0; i < array.Length; i++) {
                                EvdeFen.Sql.SpParameterInfo spParameterInfo = array[i];
                                string text = spParameterInfo.GetCatalogName();
                                string text2 = spParameterInfo.GetSchemaName();
                                string text3 = spParameterInfo.GetProcedureName();
                                string text4 = spParameterInfo.GetParameterName();
                                bool flag = false;
                                if (!tc.returnCatalog && text != null) {
                                    text = null;
                                    flag = true;
                                }
                                if (!tc.returnSchema && text2 != null) {
                                    text2 = null;
                                    flag = true;
                                }
                                if (tc.upperCaseIdentifiers) {
                                    text = StringUtil.Nx(text);
                                    text2 = StringUtil.Nx(text2);
                                    text3 = StringUtil.Nx(text3);
                                    text4 = StringUtil.Nx(text4);
                                    flag = true;
                                }
                                if (flag) {
                                    array[i] = EvdeFen.Sql.SpParameterInfo.CreateFrom(spParameterInfo, spParameterInfo.GetOrdinal(), spParameterInfo.GetId(), text, text2, text3, spParameterInfo.GetSpecificName(), text4, spParameterInfo.GetParamType(), spParameterInfo.GetDataType(), spParameterInfo.GetColumnSize(), spParameterInfo.GetPrecision(), spParameterInfo.GetScale(), spParameterInfo.GetIsNullable(), spParameterInfo.GetIsRequired(), spParameterInfo.GetDataTypeName(), spParameterInfo.GetDescription());
                                }
                            }
                        }
                    }
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure parameters schema query: [{0}]", (functionName == null) ? "<NULL>" : functionName), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, num2 - num)));
                    return array;
                } catch (System.Exception e) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed procedure parameters schema query: [{0}]", (functionName == null) ? "<NULL>" : functionName), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e))));
                    throw;
                }
            }
            public override EvdeFen.Sql.IndexInfo[] GetIndexes(string string_3, string schema, string tableName) {
                connection.ExecuteWithArgs(2, LogModules.vc, LogMessages.Format("Executing indexes schema query: [{0}]", (tableName == null) ? "<NULL>" : tableName));
                long num = Clock.t();
                try {
                    EvdeFen.Sql.IndexInfo[] array = this.GetNext().GetIndexes(string_3, schema, tableName);
                    if (array != null) {
                        MetadataSettings tc = connection.GetMetadataSettings();
                        if (tc.upperCaseIdentifiers || (!tc.returnCatalog || !tc.returnSchema)) {
                            for (int i = 0; i < array.Length; i++) {
                                EvdeFen.Sql.IndexInfo indInfo = array[i];
                                string tcCatName = indInfo.GetCatalogName();
                                string tcSchemaName = indInfo.GetSchemaName();
                                string tcTableName = indInfo.GetTableName();
                                string tcColumnName = indInfo.GetColumnName();
                                string tcIndexName = indInfo.GetIndexName();
                                bool changed = false;
                                if (!tc.returnCatalog && tcCatName != null) {
                                    tcCatName = null;
                                    changed = true;
                                }
                                if (!tc.returnSchema && tcSchemaName != null) {
                                    tcSchemaName = null;
                                    changed = true;
                                }
                                if (tc.upperCaseIdentifiers) {
                                    tcCatName = StringUtil.Nx(tcCatName);
                                    tcSchemaName = StringUtil.Nx(tcSchemaName);
                                    tcTableName = StringUtil.Nx(tcTableName);
                                    tcColumnName = StringUtil.Nx(tcColumnName);
                                    tcIndexName = StringUtil.Nx(tcIndexName);
                                    changed = true;
                                }
                                if (changed) {
                                    array[i] = EvdeFen.Sql.IndexInfo.CreateFrom(indInfo, tcCatName, tcSchemaName, tcTableName, tcIndexName, tcColumnName, indInfo.GetIsUnique(), indInfo.GetIsprimary(), indInfo.GetType(), indInfo.GetSortOrder(), indInfo.GetOrdinal());
                                }
                            }
                        }
                    }
                    long num2 = Clock.t();
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  indexes schema query: [{0}]", (tableName == null) ? "<NULL>" : tableName), " ", LogMessages.Format("Success: {0} results ({1} ms)", (array == null) ? 0 : array.Length, num2 - num)));
                    return array;
                } catch (NotSupportedFailure e) {
                    connection.WriteNamedCount(StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  indexes schema query: [{0}]", (tableName == null) ? "<NULL>" : tableName), " ", LogMessages.Format("Warning: {0}", StringUtil.CJ(e))), 2);
                    throw;
                } catch (System.Exception e2) {
                    connection.ExecuteWithArgs(1, LogModules.vc, StringUtil.rd("{0}{1}{2}", LogMessages.Format("Executed  indexes schema query: [{0}]", (tableName == null) ? "<NULL>" : tableName), " ", LogMessages.Format("Error: {0}", StringUtil.CJ(e2))));
                    throw;
                }
            }
            /// <summary>
            /// The relational calls below pass through only when the next link implements
            /// IRelationalDataAccess; otherwise they return null or do nothing.
            /// </summary>
            public EvdeFen.Sql.IResultSet GetRelationalCatalogs(string string_3) {
                if (this._next is EvdeFen.Sql.IRelationalDataAccess) {
                    return ((EvdeFen.Sql.IRelationalDataAccess)this._next).GetRelationalCatalogs(string_3);
                }
                return null;
            }
            public EvdeFen.Sql.IResultSet GetRelationalUsers(string string_3) {
                if (this._next is EvdeFen.Sql.IRelationalDataAccess) {
                    return ((EvdeFen.Sql.IRelationalDataAccess)this._next).GetRelationalUsers(string_3);
                }
                return null;
            }
            public void ChangeCatalog(string string_3) {
                if (this._next is EvdeFen.Sql.IRelationalDataAccess) {
                    ((EvdeFen.Sql.IRelationalDataAccess)this._next).ChangeCatalog(string_3);
                }
            }
            public override EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int keyType) {
                return GetNext().GetForeignKeys(catalog, schema, tableName, keyType);
            }
            /// <summary>
            /// Applies the Tables and Views properties as explicit table lists. A requested type
            /// list decides which apply: TABLE enables the tables filter, VIEW the views filter,
            /// and no list enables both.
            /// </summary>
            private EvdeFen.Sql.TableInfo[] GetFilteredTables(string string_3, string string_4, string string_5, string[] string_6) {
                connection.metadataSettings.LoadMetadataSettings(connection);
                MetadataSettings tC = connection.metadataSettings;

                IDictionary<string, string> dicTypes = StringUtil.Nk(string_6);

                string ty_t = null;
                string ty_v = null;
                
                if (dicTypes == null) {
                    ty_t = tC.tablesFilter;
                    ty_v = tC.viewsFilter;
                } else {
                    if (dicTypes.ContainsKey("TABLE")) {
                        ty_t = tC.tablesFilter;
                    }

                    if (dicTypes.ContainsKey("VIEW")) {
                        ty_v = tC.viewsFilter;
                    }
                }

                var list = new TableInfoList();
                var dataAccess = GetNext();

                // When either filter is set, the result comes only from the filter entries, not
                // from a plain fetch.
                if (!StringUtil.Nm(ty_t) || !StringUtil.Nm(ty_v)) {

                    if (!StringUtil.Nm(ty_t)) {
                        var tmpTable = new TableInfoList(dataAccess.GetTables(string_3, string_4, string_5, connection.GetTableTypeExtension().GetTableTypes()));
                        var tmpTableTi = new TableInfoList();

                        // A "*" entry includes every fetched table. Named entries found in the
                        // fetch contribute the fetched object when there was no "*", and entries
                        // not found are appended as synthesized rows. Example: Tables
                        // "Orders,Missing" yields fetched Orders plus a synthesized TABLE row for
                        // Missing.
                        bool cmb = AddPatternTables(ty_t, tmpTableTi, true, string_3, string_4);

                        if (cmb) {
                            list.u(tmpTable);
                        }

                        using (var enumTi = tmpTableTi.S().A()) {
                            while (enumTi.MoveNext()) {
                                EvdeFen.Sql.TableInfo ti = enumTi.Current;
                                int indexTable = tmpTable.N(ti.GetCatalogName(), ti.GetSchemaName(), ti.GetTableName());

                                if (indexTable > -1) {
                                    if (!cmb)
                                        list.g(tmpTable.f(indexTable));
                                } else {
                                    list.g(ti);
                                }
                            }
                        }
                    }

                    if (!StringUtil.Nm(ty_v)) {
                        var tmpView = new TableInfoList(dataAccess.GetTables(string_3, string_4, string_5, connection.GetTableTypeExtension().GetViewTypes()));
                        var tmpViewTi = new TableInfoList();

                        bool cmb = AddPatternTables(ty_v, tmpViewTi, false, string_3, string_4);

                        if (cmb) {
                            list.u(tmpView);
                        }

                        using (var enumTi = tmpViewTi.S().A()) {
                            while (enumTi.MoveNext()) {
                                EvdeFen.Sql.TableInfo ti = enumTi.Current;
                                int indexView = tmpView.N(ti.GetCatalogName(), ti.GetSchemaName(), ti.GetTableName());

                                if (indexView > -1) {
                                    if (!cmb)
                                        list.g(tmpView.f(indexView));
                                } else {
                                    list.g(ti);
                                }
                            }
                        }
                    }
                } else {
                    list.K(dataAccess.GetTables(string_3, string_4, string_5, string_6));
                }

                // ReturnViewsAsTables retypes entries whose type is a view type to "TABLE",
                // alongside the catalog, schema and case rules.
                if (tC.upperCaseIdentifiers || (!tC.returnCatalog || !tC.returnSchema || tC.returnViewsAsTables)) {
                    for (int i = 0, howMany = list.t(); i < howMany; i++) {
                        EvdeFen.Sql.TableInfo nextOne = list.f(i);
                        string text = nextOne.GetCatalogName();
                        string catName = nextOne.GetSchemaName();
                        string tName = nextOne.GetTableName();
                        string tType = nextOne.GetTableType();
                        bool changeII = false;

                        if (!tC.returnCatalog && text != null) {
                            text = null;
                            changeII = true;
                        }

                        if (!tC.returnSchema && catName != null) {
                            catName = null;
                            changeII = true;
                        }

                        if (tC.upperCaseIdentifiers) {
                            text = StringUtil.Nx(text);
                            catName = StringUtil.Nx(catName);
                            tName = StringUtil.Nx(tName);
                            changeII = true;
                        }

                        if (tC.returnViewsAsTables && StringUtil.TA(connection.GetTableTypeExtension().GetViewTypes(), tType)) {
                            tType = "TABLE";
                            changeII = true;
                        }

                        if (changeII) {
                            EvdeFen.Sql.TableInfo theOne = EvdeFen.Sql.TableInfo.CreateFrom(nextOne, text, catName, tName, tType, nextOne.GetProperties(), nextOne.GetRemark(), nextOne.GetIsHidden());
                            list.d(i, theOne);
                        }
                    }
                }

                bool includeVi = false;

                // With ReturnViewsAsTables on, a request for TABLE, or for all types, also fetches
                // the view types recursively. That inner call asks for view types only, so it does
                // not recurse again unless a view type is itself named TABLE.
                if (tC.returnViewsAsTables) {
                    if (dicTypes != null) {
                        includeVi = dicTypes.ContainsKey("TABLE");
                    } else {
                        includeVi = true;
                    }
                }
                if (includeVi) {
                    list.K(GetFilteredTables(string_3, string_4, string_5, connection.GetTableTypeExtension().GetViewTypes()));
                }

                return list.N();
            }

            /// <summary>
            /// Parses each comma-separated entry into catalog, schema and name and adds the entries
            /// that fit the connection defaults. Returns true when a "*" entry was present.
            /// </summary>
            private bool AddPatternTables(string sTablePattern, TableInfoList pTablesInfo, bool isTable, string string_0, string string_1) {
                if (StringUtil.Nm(sTablePattern)) {
                    return false;
                }

                bool cs = connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsOnlyCatalogOrSchema, false);
                bool mulc = connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
                bool muls = connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
                string connCat = connection.GetCatalogName();
                string connSch = connection.GetSchemaName();
                string cataDefault = (mulc && !StringUtil.Nm(string_0)) ? string_0 : connCat;
                string schDefault = (muls && !StringUtil.Nm(string_1)) ? string_1 : connSch;

                bool token = false;

                foreach (var tabPatt in StringUtil.C(sTablePattern, true, ',', true, true)) {
                    if (tabPatt.Equals("*")) {
                        token = true;
                        continue;
                    }

                    var parsedPattern = ExpressionChecker.P(new EvdeFen.Sql.SqlTokenizer(tabPatt));
                    string ctName = parsedPattern.GetCatalog();
                    string schName = parsedPattern.GetSchema();

                    // Sources that support only a catalog or only a schema shift the parsed parts:
                    // a schema becomes the catalog on multi-catalog sources, and the catalog is
                    // dropped on multi-schema sources.
                    if (cs & mulc) {
                        ctName = schName;
                        schName = null;
                    } else if (cs & muls) {
                        ctName = null;
                    }

                    // Multi-catalog and multi-schema sources need the catalog or schema either in
                    // the entry or on the connection, otherwise a ProviderException is thrown.
                    if (mulc && StringUtil.Nm(ctName) && StringUtil.Nm(connection.GetCatalogName())) {
                        throw new ProviderException("Core", "The catalog needs to be specified in the TABLE or VIEW property.", null);
                    }

                    if (muls && StringUtil.Nm(schName) && StringUtil.Nm(connection.GetSchemaName())) {
                        throw new ProviderException("Core", "The schema needs to be specified in the TABLE or VIEW property.", null);
                    }

                    // Entries whose catalog or schema differs from the defaults per TL are
                    // skipped; missing parts take the defaults. Example: an entry with schema "X"
                    // while the default schema is "OData" is not added.
                    if (ctName == null || StringUtil.Nm(cataDefault) || StringUtil.TL(ctName, cataDefault)) {
                        if (schName == null || StringUtil.Nm(schDefault) || StringUtil.TL(schName, schDefault)) {
                            ctName = ctName == null ? cataDefault : ctName;
                            schName = schName == null ? schDefault : schName;

                            string tabName = connection.metadataSettings.upperCaseIdentifiers ? StringUtil.Nx(parsedPattern.GetName()) : parsedPattern.GetName();

                            pTablesInfo.g(new EvdeFen.Sql.TableInfo(ctName, schName, tabName,
                                                                  isTable ? "TABLE" : "VIEW", null, null, false, null));
                        }
                    }
                }

                return token;
            }
        }
        /// <summary>
        /// Builds and caches proxy chains over the base data access, keyed by flag bits: 2 logging,
        /// 4 metadata cache, 8 pseudo-table filter, 16 user-defined views. Example: a views path
        /// with active cache flags gives a metadata key of 2 | 4 | 16 = 22.
        /// </summary>
        internal sealed class DataAccessCache {
            private const long baseFlag = 2;
            private const long cacheFlag = 4;
            private const long pseudoTableFlag = 8;
            public const long transactionFlag = 16;
            public readonly long defaultKey;
            public readonly long metadataKey;
            private ODataConnection2 connection;
            private KeyValueMap<long, EvdeFen.Sql.IDataAccess> accesses = new KeyValueMap<long, EvdeFen.Sql.IDataAccess>();
            public DataAccessCache(ODataConnection2 p) {
                this.connection = p;
                this.defaultKey = this.ComputeDefaultKey();
                this.metadataKey = this.ComputeMetadataKey();
            }
            /// <summary>
            /// The lookup repeats inside the lock so that two threads missing the same key store
            /// only one chain.
            /// </summary>
            public EvdeFen.Sql.IDataAccess GetAccess(long l) {
                var iCDA = accesses.N(l);

                if (iCDA == null) {
                    lock (accesses) {
                        iCDA = accesses.N(l);
                        if (iCDA == null) {
                            iCDA = CreateAccess(l);
                            accesses.N(l, iCDA);
                        }
                    }
                }

                return iCDA;
            }
            /// <summary>
            /// Closes every cached chain whose top object implements ISupportClose and removes its
            /// entry.
            /// </summary>
            public void ReleaseAccesses() {
                lock (accesses) {
                    var enums = accesses.v();
                    while (enums.OUI()) {
                        long num = (long)enums.OUL();
                        EvdeFen.Sql.IDataAccess dataAccess = this.accesses.N(num);
                        if (dataAccess is EvdeFen.Sql.ISupportClose) {
                            ((EvdeFen.Sql.ISupportClose)dataAccess).Close();
                        }
                        accesses.C(num);
                    }
                }
            }

            /// <summary>
            /// Stacks layers from the inside out: base access, logging, metadata cache,
            /// pseudo-table filter, then user-defined views outermost. Example: key 22 yields
            /// Views(Cache(Logging(base))).
            /// </summary>
            private EvdeFen.Sql.IDataAccess CreateAccess(long optionType) {
                EvdeFen.Sql.IDataAccess result = connection.GetDataAccess();

                if ((optionType & baseFlag) > 0L) {
                    result = new LoggingDataAccess(result, this.connection);
                }
                if ((optionType & cacheFlag) > 0L) {
                    // The metadata cache layer connects as soon as it is built; a failure is
                    // logged and rethrown as a plain Exception with the same text.
                    result = new CachedMetadataProxy(connection, result);
                    try {
                        result.Connect();
                    } catch (System.Exception e) {
                        string exInfo = StringUtil.CJ(e);
                        connection.ExecuteWithArgs(1, LogModules.vc, exInfo);
                        throw new System.Exception(exInfo, e);
                    }
                }

                if ((optionType & pseudoTableFlag) > 0L) {
                    result = new MetadataFilterDataAccess(connection, result, CreatePseudoTableProvider());
                }

                if ((optionType & transactionFlag) > 0L) {
                    result = new ViewProxyDataAccess(connection, result);

                    if (connection.ResolveConnectionProperty("UserDefinedViewsStore") != null) {
                        Object xx = connection.ResolveConnectionProperty("UserDefinedViewsStore");
                        ((ViewProxyDataAccess)result).AddLocalView(new ViewListProvider(connection, xx));
                    }

                    ((ViewProxyDataAccess)result).AddLocalView(JsonViewDefinition.GetInstance(connection, connection.GetUserDefinedViewsPath()));
                }

                return result;
            }

            /// <summary>
            /// Never sets the cache bit, so this key always selects a chain without the metadata
            /// cache layer.
            /// </summary>
            private long ComputeDefaultKey() {
                long result = baseFlag;

                if (connection.GetDbOption(EvdeFen.Sql.DbOptions.PseudoTableProvider) != null) {
                    result = result | pseudoTableFlag;
                }

                if (!StringUtil.Nm(connection.GetUserDefinedViewsPath())) {
                    result = result | transactionFlag;
                }

                return result;
            }

            /// <summary>
            /// The cache bit is set for non-real databases, or with ForceMetadataCache, and only
            /// when UsesMetadataCache finds an active cache flag.
            /// </summary>
            private long ComputeMetadataKey() {
                long result = baseFlag;
                if (!connection.connectionOptions.IsRealDb() || connection.GetBoolProperty("ForceMetadataCache", false)) {
                    if (UsesMetadataCache(CachedMetadataProxy.LoadCacheFlags(this.connection))) {
                        result = result | cacheFlag;
                    }
                }

                if (connection.GetDbOption(EvdeFen.Sql.DbOptions.PseudoTableProvider) != null) {
                    result = result | pseudoTableFlag;
                }

                if (!StringUtil.Nm(connection.GetUserDefinedViewsPath())) {
                    result = result | transactionFlag;
                }

                return result;
            }

            private ITableInfoProvider CreatePseudoTableProvider() {
                Type t = (Type)connection.GetDbOption(EvdeFen.Sql.DbOptions.PseudoTableProvider);

                // The provider is created from the PseudoTableProvider option type and receives
                // this connection; with no type, null is passed on to MetadataFilterDataAccess.
                ITableInfoProvider iCpp = (t == null) ? null : (ITableInfoProvider)Activator.CreateInstance(t);
                if (t != null) {
                    iCpp.SetConnection(connection);
                }

                return iCpp;
            }
        }
        /// <summary>
        /// Property-derived settings read in one pass by LoadMetadataSettings. Readers load first
        /// because these field defaults differ from the loaded ones; ReturnCatalog and
        /// ReturnSchema, for example, load as true.
        /// </summary>
        protected internal sealed class MetadataSettings {
            public int? defaultColumnSize;
            public int? defaultDecimalPrecision;
            public int? defaultDecimalScale;
            public int? defaultTimestampScale;
            public int? booleanColumnSize;
            public int? dateTimeColumnSize;
            public int? timeColumnSize;
            public int? dateColumnSize;
            public string logFile;
            public string logModules;
            public int? logVerbosity;
            public int? maxPrecision;
            public int? maxKeyColumnSize;
            public bool? isOffline;
            public bool? isQueryPassthrough;
            public bool? disableTelemetry;
            public bool returnCatalog = false;
            public bool returnSchema = false;
            public bool returnViewsAsTables = false;
            public bool mapResultColumnsAsOutParameters = false;
            public string browsableSchemas = null;
            public string tablesFilter = null;
            public string viewsFilter = null;
            public bool upperCaseIdentifiers = false;
            public bool convertDateTimeToGmt = false;

            private bool loaded = false;
            /// <summary>
            /// Loaded lazily under a lock, and read again after ResetMetadataSettings. The
            /// EVDEFEN_LOG_FILE and EVDEFEN_LOG_VERBOSITY environment variables take priority
            /// over properties.
            /// </summary>
            public void LoadMetadataSettings(ODataConnection2 pSy_0) {
                if (!loaded) {
                    lock (this) {
                        if (!loaded) {
                            this.defaultColumnSize = this.GetIntProperty(pSy_0, "defaultcolumnsize");
                            this.defaultDecimalPrecision = this.GetIntProperty(pSy_0, "defaultdecimalprecision");
                            this.defaultDecimalScale = this.GetIntProperty(pSy_0, "defaultdecimalscale");
                            this.defaultTimestampScale = this.GetIntProperty(pSy_0, "defaulttimestampscale");
                            this.booleanColumnSize = this.GetIntProperty(pSy_0, "booleancolumnsize");
                            this.dateTimeColumnSize = this.GetIntProperty(pSy_0, "datetimecolumnsize");
                            this.dateColumnSize = this.GetIntProperty(pSy_0, "datecolumnsize");
                            this.timeColumnSize = this.GetIntProperty(pSy_0, "timecolumnsize");
                            this.logFile = this.GetLogFile(pSy_0);
                            this.logModules = this.GetLogModules(pSy_0);
                            this.logVerbosity = this.GetLogVerbosity(pSy_0);
                            this.maxPrecision = this.GetIntProperty(pSy_0, "maxprecision");
                            this.maxKeyColumnSize = this.GetIntProperty(pSy_0, "MaxKeyColumnSize");
                            this.isOffline = this.GetBoolProperty(pSy_0, "offline");
                            // The property name for query passthrough comes from the
                            // QueryPassthroughAlternativeName setting, with "QueryPassthrough" as
                            // its default.
                            this.isQueryPassthrough = this.GetBoolProperty(pSy_0, AppConfig.i.GetConfigAsString(EvdeFen.Sql.DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
                            this.disableTelemetry = this.GetBoolProperty(pSy_0, "DisableTelemetry");
                            // The DisableTelemetry property wins; the environment variable of the
                            // same name is read only when the property yields no value.
                            if (!this.disableTelemetry.HasValue) {
                                // fallback to env var
                                this.disableTelemetry = GetEnvironmentBool("DisableTelemetry");
                            }
                            this.returnCatalog = pSy_0.GetBoolProperty("ReturnCatalog", true);
                            this.returnSchema = pSy_0.GetBoolProperty("ReturnSchema", true);
                            this.returnViewsAsTables = pSy_0.GetBoolProperty("ReturnViewsAsTables", false);
                            this.mapResultColumnsAsOutParameters = pSy_0.GetBoolProperty("MapResultColumnsAsOutParameters", false);
                            this.browsableSchemas = pSy_0.GetConnectionProperty("BrowsAbleSchemas");
                            this.tablesFilter = pSy_0.GetConnectionProperty("Tables");
                            this.viewsFilter = pSy_0.GetConnectionProperty("Views");
                            this.upperCaseIdentifiers = pSy_0.GetBoolProperty("UpperCaseIdentifiers", false);
                            this.convertDateTimeToGmt = pSy_0.GetBoolProperty("convertdatetimetogmt", false);

                            loaded = true;
                        }
                    }
                }
            }
            /// <summary>
            /// Only clears the loaded flag; the fields keep their old values until the next
            /// LoadMetadataSettings rereads them.
            /// </summary>
            public void ResetMetadataSettings() {
                this.loaded = false;
            }
            private string GetLogModules(ODataConnection2 connection) {
                return connection.GetConnectionProperty("Logmodules");
            }
            /// <summary>
            /// The EVDEFEN_LOG_FILE variable wins over the Logfile property. A path that
            /// StringUtil.NT rejects and that has no "://" is passed with the working directory to
            /// StringUtil.A; errors there keep the original text.
            /// </summary>
            private string GetLogFile(ODataConnection2 connection) {
                string text = HashUtil.u("EVDEFEN_LOG_FILE", null, null);
                if (StringUtil.Nm(text)) {
                    text = connection.GetConnectionProperty("Logfile");
                }

                if (text != null && text.Length > 0 && !StringUtil.NT(text) && text.IndexOf("://") < 0) {
                    try {
                        text = StringUtil.A(connection.GetWorkingDirectory(), text);
                    } catch (Exception) { }
                }

                return text;
            }
            /// <summary>
            /// A verbosity variable that fails to parse falls back to the Verbosity property.
            /// </summary>
            private int? GetLogVerbosity(ODataConnection2 connection) {
                string text = HashUtil.u("EVDEFEN_LOG_VERBOSITY", null, null);
                if (!StringUtil.Nm(text)) {
                    try {
                        return StringUtil.Tk(text, 0);
                    } catch (Exception) { }
                }

                return this.GetIntProperty(connection, "Verbosity");
            }
            /// <summary>
            /// A property that passes the Nm check, or fails to parse, yields null, so nullable
            /// settings stay unset rather than 0.
            /// </summary>
            private int? GetIntProperty(ODataConnection2 connection, string string_0) {
                string text = connection.GetConnectionProperty(string_0);
                if (!StringUtil.Nm(text)) {
                    try {
                        return StringUtil.Tk(text, 0);
                    } catch (Exception) { }
                }
                return null;
            }
            private bool? GetBoolProperty(ODataConnection2 connection, string string_0) {
                string text = connection.GetConnectionProperty(string_0);
                if (!StringUtil.Nm(text)) {
                    try {
                        return StringUtil.Tx(text, false);
                    } catch (Exception) { }
                }
                return null;
            }
            private bool? GetEnvironmentBool(string name) {
                string text = Environment.GetEnvironmentVariable(name);
                if (!StringUtil.Nm(text)) {
                    try {
                        return StringUtil.Tx(text, false);
                    } catch (Exception) { }
                }
                return null;
            }
        }
        /// <summary>
        /// Holds the extension instances created by LoadExtensions; any slot stays null when its
        /// option is unset or creation failed.
        /// </summary>
        internal sealed class ExtensionSet {
            public EvdeFen.Sql.IProviderOptionsExtension providerOptionsExtension;
            public EvdeFen.Sql.IDataTypeExtension dataTypeExtension;
            public EvdeFen.Sql.IFunctionResolver functionResolverExtension;
            public IColumnProvider bulkInfoExtension;
            public IKeyLookup capabilitiesExtension;
            public EvdeFen.Sql.ITableTypeExtension tableTypeExtension;
            public IColumnCollector updateKeyColumnProvider;
            public IMetadataProvider deleteKeyColumnProvider;
            public ExtensionSet() { }
        }

        /// <summary>
        /// Renders a connection string from a property map, with bits in flags choosing which keys
        /// are kept and how values are masked.
        /// </summary>
        internal sealed class ConnectionStringBuilder {
            private ODataConnection2 connection;
            private ItemList2<string> extraProperties = null;
            private KeyValueMap<string, Object> properties = null;

            private int flags = 0;

            /// <summary>
            /// Uses the connection's live property map, not a copy, so the rendering reflects the
            /// properties at BuildString time.
            /// </summary>
            public ConnectionStringBuilder(ODataConnection2 p) {
                connection = p;
                properties = p.connectionProperties;
            }

            public ConnectionStringBuilder(ODataConnection2 p, string str) {
                connection = p;
                properties = ParseProperties(str);
            }

            /// <summary>
            /// Used for nested property strings so they are rendered with the same flags as the
            /// outer string.
            /// </summary>
            private ConnectionStringBuilder(ODataConnection2 p, KeyValueMap<string, Object> connmap, int i) {
                connection = p;
                properties = connmap;
                flags = i;
            }

            public void SetFlags(int num) {
                flags = num;
            }
            public void AddMaskedProperty(string b) {
                if (extraProperties == null)
                    extraProperties = new ItemList2<String>();
                extraProperties.Add(b);
            }

            /// <summary>
            /// Bit 1 sorts keys. Extra properties are emitted whenever a key matches one by TL,
            /// regardless of the filters below. Then bits 256, 512, 1024, 2048 and 4096 drop
            /// private, cache-key, restricted, supported-log and hidden properties.
            /// </summary>
            public string BuildString() {
                ConnectionStringWriter stringBuilder = new ConnectionStringWriter();
                ObjectList qll = new ObjectList();
                var keys = properties.v();
                while (keys.OUI()) {
                    string key = (string)keys.OUL();
                    qll.Add(key);
                }
                if ((flags & 1) > 0) {
                    qll.Sort();
                }
                for (int i = 0; i < qll.W(); i++) {
                    string text = (string) qll.g(i);
                    if (extraProperties != null) {
                        foreach (var p in extraProperties) {
                            if (StringUtil.TL(p, text)) {
                                AppendProperty(stringBuilder, text);
                            }
                        }
                    }
                    if ((flags & 256) <= 0 || !connection.IsPrivateProperty(text)) {
                        if ((flags & 512) <= 0 || !connection.IsCacheKeyProperty(text)) {
                            if ((flags & 1024) <= 0 || !connection.IsRestrictedProperty(text)) {
                                if ((flags & 2048) <= 0 || !connection.IsSupportedLogProperty(text)) {
                                    if ((flags & 4096) <= 0 || !connection.IsHiddenProperty(text)) {
                                        AppendProperty(stringBuilder, text);
                                    }
                                }
                            }
                        }
                    }
                }
                return stringBuilder.H();
            }

            /// <summary>
            /// "connectionobject" is never written. Non-string values are skipped under bit 8192
            /// and otherwise written as their hash code. Bit 16 masks sensitive and external-token
            /// values and bit 32 masks the listed names.
            /// </summary>
            private void AppendProperty(ConnectionStringWriter stringbuilder, string value) {
                if (value.Equals("connectionobject")) {
                    return;
                }
                string text;
                object k = properties.N(value);
                if (!(k is string)) {
                    if ((flags & 8192) > 0) {
                        return;
                    }
                    text = k.GetHashCode() + "";
                } else {
                    text = (string)k;
                }
                if (k is string && !StringUtil.Nm((string)k)) {
                    if ((flags & 16) > 0) {
                        if (connection.IsSensitiveProperty(value)) {
                            text = "*****";
                        } else if (connection.IsExternalTokenProperty(value, text)) {
                            text = "externalToken://*****";
                        }
                    }
                    if ((flags & 32) > 0 && connection.IsMaskedProperty(value)) {
                        text = "*****";
                    }
                }
                // cacheconnection, other and profilesettings hold nested property strings, so they
                // are parsed and rendered again with the same flags. Example: with bit 16 and pwd
                // counted as sensitive, "pwd=x;a=1" renders with pwd as "*****".
                if (StringUtil.TL("cacheconnection", value) || StringUtil.TL("other", value) || StringUtil.TL("profilesettings", value)) {
                    text = new ConnectionStringBuilder(connection, ParseProperties(text), flags).BuildString();
                }
                stringbuilder.B(value, text);
            }

            /// <summary>
            /// A parse error is swallowed and leaves the pairs read so far, so a malformed string
            /// yields a partial map.
            /// </summary>
            private KeyValueMap<string, Object> ParseProperties(string string_0) {
                var dictionary = new KeyValueMap<string, object>();
                try {
                    var gINumParser = new ConnectionStringParser(string_0);
                    ConnectionStringPair gINum;
                    while ((gINum = gINumParser.H()) != null) {
                        dictionary.N(gINum.S, gINum.p);
                    }
                } catch (System.Exception) {
                }
                return dictionary;
            }
        }
        /// <summary>
        /// Collects the source columns an expression refers to, for typing its result.
        /// </summary>
        private sealed class ResultColumnResolver : EvdeFen.Sql.SqlModifier {
            private readonly KeyValueMap<string, ColumnSet> columnSets;
            private ColumnSet columns = new ColumnSet();
            public ResultColumnResolver(KeyValueMap<string, ColumnSet> qnQ_0) {
                this.columnSets = qnQ_0;
            }
            /// <summary>
            /// A column whose qualifying table is in the map is taken from that set only; otherwise
            /// every set is searched and each match is added, so an unqualified name found in two
            /// tables contributes two columns.
            /// </summary>
            protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
                if (column is EvdeFen.Sql.SqlGeneralColumn) {
                    var sqlGeneralColumn = (EvdeFen.Sql.SqlGeneralColumn)column;
                    var table = sqlGeneralColumn.GetTable();
                    if (table != null && table.GetValidName() != null) {
                        string key = table.GetValidName().ToLower();
                        if (this.columnSets.ContainsKey(key)) {
                            var dataMeta = this.columnSets.N(key);
                            int num = dataMeta.d(sqlGeneralColumn.GetColumnName(), sqlGeneralColumn.GetAlias());
                            if (num > -1) {
                                this.columns.g(((ColumnInfoList<EvdeFen.Sql.ColumnInfo>)dataMeta).f(num));
                                return column;
                            }
                        }
                    }
                    var enumerator = this.columnSets.v();
                    while (enumerator.OUI()) {
                        object obj = enumerator.OUL();
                        ColumnSet dataMeta2 = this.columnSets.N(obj.ToString());
                        int num2 = dataMeta2.d(sqlGeneralColumn.GetColumnName(), sqlGeneralColumn.GetAlias());
                        if (num2 > -1) {
                            this.columns.g(((ColumnInfoList<EvdeFen.Sql.ColumnInfo>)dataMeta2).f(num2));
                        }
                    }
                    return column;
                }
                // Subquery columns are resolved through their inner expression.
                if (column is EvdeFen.Sql.SqlSubQueryColumn) {
                    this.Visit(column.GetExpr());
                    return column;
                }
                return base.Visit(column);
            }
            /// <summary>
            /// Starts a fresh set on each call; any exception is swallowed and the columns found so
            /// far are returned.
            /// </summary>
            public ColumnSet ResolveColumn(EvdeFen.Sql.SqlColumn sqlColumn_0) {
                try {
                    this.columns = new ColumnSet();
                    this.Visit(sqlColumn_0);
                } catch (System.Exception) {

                }
                return this.columns;
            }
        }
    }
}
