/*
 * Holds string-keyed connection properties, opens and closes a provider session over a pluggable
 * IDataAccess chain, and answers catalog, schema, table, column, key, index and procedure metadata
 * requests. Properties enter through SetConnectionProperty or StoreProperty, which also mark the
 * lazily loaded ConnectionSettings snapshot stale. Open runs InitializeConnection in a fixed
 * sequence: it loads extensions, merges property sources, and builds the token store, dialect,
 * permissions and logger, setting isOpen last. Metadata calls go through the cached chain from
 * GetMetadataAccess, whose LoggingDataAccess layer logs, applies Tables/Views filters and rewrites
 * identifiers; LikePattern lists then narrow the results. When open, Close2 calls ResetConnection,
 * which discards properties and cached access objects.
 */
namespace SqlFunctions 
{
    using System;
    using System.IO;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;

    using EvdeFen.Sql;

    /// <summary>
    /// Implementation of Connection for Connect.
    /// </summary>
    internal partial class ProviderConnection2 : IDataContext, IDataConnection, IProviderHost {

        /// <summary>
        /// Process-wide set of enabled feature names, shared by every connection. IsFeatureEnabled
        /// builds it once under featureLock from ConnectionDefaults.f() and only ever asks
        /// ContainsKey, so the stored true values carry no meaning. Later changes to the source are
        /// not picked up by a process that has already built it.
        /// </summary>
        private static TypedHashtable<string, bool> featureFlags;
	/// <summary>
	/// Chains to the string constructor with null, so Options.SetName receives null as the edition
	/// name that Open later reads back through Options.GetName.
	/// </summary>
	public ProviderConnection2() : this(null) {
	}
		/// <summary>
		/// Starts at EmptyDefault. ApplyValueModes replaces it during Open only when an
		/// emptyvaluemode property is present, and ResetConnection does not put the default back.
		/// </summary>
		internal NullHandlingMode emptyValueMode = NullHandlingMode.EmptyDefault;
		public int ConnectionIndex = -1;
        /// <summary>
        /// Live property table. StoreProperty writes keys after StringUtil2.gI and removal of all
        /// whitespace, while lookups apply only StringUtil2.gI, so names must be looked up without
        /// spaces. ResetConnection swaps in a new empty table, so properties do not survive Close2.
        /// </summary>
        protected internal TypedHashtable<string, object> Properties = new TypedHashtable<string, object>();
        /// <summary>
        /// Provider options object. The constructor sets its name from the constructor argument,
        /// and InitializeConnection sets its two cultures, which GetCaseRules and GetNamingRules
        /// copy on first use.
        /// </summary>
        protected internal ConnectionSettings4 Options = new ConnectionSettings4();
        /// <summary>
        /// Counterpart of emptyValueMode for the nullvaluemode property: set by ApplyValueModes
        /// during Open and left as it is by ResetConnection.
        /// </summary>
        internal NullHandlingMode nullValueMode = NullHandlingMode.NullDefault;

		/// <summary>
		/// StoreProperty removes every whitespace run from a property name with this pattern, so
		/// "Max Rows" and "MaxRows" end up under the same key.
		/// </summary>
		private System.Text.RegularExpressions.Regex whitespacePattern = new System.Text.RegularExpressions.Regex("\\s+");
		private string sessionId = UniqueIdGenerator.NewUniqueId();

	/// <summary>
	/// Created in the constructor with this connection, initialized during Open, closed by
	/// ResetConnection and returned by GetBatchScheduler. It supplies the cache provider and
	/// connection string that CreateTransaction needs, and the path behind GetDefaultLocation.
	/// </summary>
	protected internal CacheManager Handler;
	/// <summary>
	/// Lazily loaded snapshot of typed property values. Code must call Settings.LoadSettings before
	/// reading it, as GetSettings2 does. StoreProperty and LoadDynamicProperties mark it stale, so
	/// the next load reads the current properties.
	/// </summary>
	protected internal ProviderConnection2.ConnectionSettings Settings;
	/// <summary>
	/// Created on the first GetMetadataAdapter call and cleared by ResetConnection.
	/// </summary>
	protected internal DataTypeDescriptor Adapter;

        /// <summary>
        /// Decimal counter value from NextSessionId, unique within the process. It fills the first
        /// placeholder of every log line, answers the _userconnection pseudo property and is passed
        /// to cache connections as userconnectionid.
        /// </summary>
        private string userConnectionId;
        /// <summary>
        /// Created on the first GetEvaluator call. ResetConnection calls its Reset but keeps the
        /// instance.
        /// </summary>
        private ResultContext evaluator;
        /// <summary>
        /// GetSettings returns this when it is set. Otherwise it hands out a new BulkRowsTable on
        /// every call without storing it.
        /// </summary>
        private BulkRowsTable bulkTable;
        /// <summary>
        /// Created on the first CreateTransaction call. ResetConnection disconnects everything it
        /// made and drops it, so the next session starts with a new factory.
        /// </summary>
        private DataAccessFactory dataAccessFactory;
        private ITransformListener sessionState;
        private EvdeFen.Sql.RebuildOptions rebuildOptions;
        /// <summary>
        /// Set true only as the final step of InitializeConnection, so a failure anywhere in Open
        /// leaves it false. It decides whether Close2 disconnects, whether GetDialect returns the
        /// cached dialect and whether SetConnectionProperty ignores ordinary names.
        /// </summary>
        private bool isOpen;
        private IValueWriter logSink;
        /// <summary>
        /// Innermost data access. GetReadAccess, EnsureBaseAccess and ConnectTransport create it on
        /// demand. GetReadAccess and EnsureBaseAccess log a creation failure and leave it null, so
        /// the next call tries again.
        /// </summary>
        private IDataAccess baseAccess;
        /// <summary>
        /// Cached wrapper chain built by GetMetadataAccess. ResetConnection closes it when its
        /// outermost layer supports closing, then nulls it.
        /// </summary>
        private IDataAccess metadataAccess;
        /// <summary>
        /// Built by LoadApiProfile only while null. ResetConnection dumps it but does not clear it,
        /// so a reopened connection keeps the first profile.
        /// </summary>
        private IDiagnostics apiProfile;
        /// <summary>
        /// When set, GetLogger falls back to a CallbackLogger over it whenever no logger exists.
        /// </summary>
        private ISqlNamer sqlNamer;
        /// <summary>
        /// Bit set of allowed operations. It starts with every bit set, LoadPermissions narrows it
        /// during Open and ResetConnection sets every bit again.
        /// </summary>
        private uint permissions;
        private ITokenSource authOptions;
        /// <summary>
        /// Built during Open; GetDialect returns it only while the connection is open.
        /// </summary>
        private Dialect dialect;
        /// <summary>
        /// Current logger. InitializeLogger replaces it, Close2 releases and clears it, and
        /// GetLogger may create a CallbackLogger while it is null.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Null until GetFormulaContext creates a ProviderFormulaContext with null for both extra
        /// arguments.
        /// </summary>
        private ProviderFormulaContext formulaContext;
        /// <summary>
        /// Connection-wide function registry, created in the constructor and initialized during
        /// Open. GetFunctionResolver hands it out directly or scopes derived from it per statement.
        /// </summary>
        private FunctionResolver functionResolver;
        /// <summary>
        /// Culture-bound converters built on first use with the culture Options holds at that
        /// moment. ResetConnection clears both, so the next session picks up new cultures.
        /// </summary>
        private ConnectionTypeConverter namingRules;
        private ConnectionTypeConverter caseRules;
        private bool suppressed;
        /// <summary>
        /// StatementCache created on the first GetServiceRegistry call. ResetConnection empties it
        /// but keeps the instance.
        /// </summary>
        private INamedLocks serviceRegistry;
        /// <summary>
        /// Replaced with a new set by each LoadExtensions call. While it is null, CreateInstance
        /// and the extension getters return null and GetDbOption reads only the global
        /// configuration.
        /// </summary>
        private ProviderConnection2.ExtensionSet extensions;
        /// <summary>
        /// API-call extension columns loaded by GetExtensionColumns. A load that finds nothing
        /// leaves it null, so later calls try again; ResetConnection does not clear it.
        /// </summary>
        private ColumnInfoCollection extensionColumns;
        /// <summary>
        /// Cached after the first GetTableTypeExtension call and not cleared by ResetConnection, so
        /// the first value fixes the table and view type lists for the lifetime of the object.
        /// </summary>
        private ITableTypeExtension tableTypeExtension;
        /// <summary>
        /// Cached source date and time formats, built from provider options on the first
        /// GetTimeFormats call and not cleared by ResetConnection.
        /// </summary>
        private SourceDataTimeFormats timeFormats;

        private string databaseLocation;
        private string temporaryPath;
        private string currentCatalog;
        private string currentSchema;
        /// <summary>
        /// Cache for GetUserDefinedViewsPath. Null means both "not computed yet" and "no path", so
        /// when no path resolves the lookup repeats on every call. ResetConnection clears it.
        /// </summary>
        private string userDefinedViewsPath;
        /// <summary>
        /// Parsed HideProperties list, built on the first IsHiddenProperty call and cleared by
        /// ResetConnection.
        /// </summary>
        private string[] hiddenProperties;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="p"></param>
        public ProviderConnection2(string p) {
            // Each instance draws the next process-wide id, so ids are unique within one process
            // and start again at 1 in a new process.
            this.userConnectionId = ProviderConnection2.NextSessionId();
            // Handler and functionResolver receive this before the constructor finishes. At that
            // point Settings is still null, because it is assigned a few lines below.
            this.Handler = new CacheManager(this);
            this.functionResolver = new FunctionResolver(this);
            this.formulaContext = null;
            this.Options.SetName(p);
			this.Settings = new ProviderConnection2.ConnectionSettings();
            // Every bit is allowed until LoadPermissions runs during Open, so HasPermission is
            // true for any nonzero code on a new connection.
            this.permissions = uint.MaxValue;
        }

        ///<summary>
        ///<para>Gets the current catalog for the connection.</para>
        ///</summary>
        ///
        ///<returns>
        ///<para>The current catalog, or the empty string ("") if there is no current catalog and
        ///NULL if catalogs are not supported by the data store.</para>
        ///</returns>
        ///
        public string GetCatalogName() {
            // InitializeContext fills currentCatalog near the end of Open. Until then the name is
            // resolved from properties on every call.
            if (currentCatalog != null) {
                return currentCatalog;
            }
            // When closed this passes false, so the DefaultCatalog option or the "EvdeFen"
            // fallback is allowed.
            return ResolveCatalogName(isOpen);
        }

        ///<summary>
        ///<para>Gets the current schema.</para>
        ///</summary>
        ///
        ///<returns>
        ///<para>The current schema, or the empty string ("") if there is no current schema and
        ///NULL if catalogs are not supported by the data store.</para>
        ///</returns>
        ///
        public string GetSchemaName() {
            if (currentSchema != null) {
                return currentSchema;
            }
            // A closed connection passes false, so a missing schema falls back to
            // QueryRewriter.Lv. Once open, InitializeContext has usually cached the resolved name
            // already.
            return ResolveSchemaName(isOpen);
        }

        ///<summary>
        ///<para>Gets the open state of the connection.</para>
        ///</summary>
        ///
        ///<returns>
        ///<para>True, if the connection is open. Otherwise, false.</para>
        ///</returns>
        ///
        public bool IsOpen() {
            return isOpen;
        }

        ///<summary>
        ///<para>Open a connection</para>
        ///</summary>
        ///
        ///<exception cref="ProviderException">
        ///<para>If a connection-related error occurs.</para>
        ///</exception>
        ///
        ///<remarks>
        ///<para>This method must be called before any methods that interact with a data store (e.g. execution queries, retrieving table schema, etc...).</para>
        ///</remarks>
        /// 
        public virtual void Open() {
            // Open logs a version banner either way. On failure it logs at level 0, adding the
            // connection string and the logging environment variables. On success it logs at level
            // 1 and only then optionally verifies the connection.
            TextBuilder t = new TextBuilder();
            // Edition name read back from Options, set from the constructor argument. It is added
            // to the banner only when StringUtil2.ge rejects it.
            string z = this.Options.GetName();
            try {
                // All setup happens here; isOpen becomes true only if every step completes.
                this.InitializeConnection();
            }
            catch (Exception ex) {
                t.oS("Failed to open " + "Connect" + " connection. Version: [" + "22.0.8389.0" + "].");
                if (!StringUtil2.ge(z)) {
                    t.oS(" Edition: [" + z + "].");
                }
                LogMessage(t.ToString(), 0, "INFO", "Connec");
                LogMessage("Connection String: " + this.GetConnectionString(), 0, "INFO", "Connec");
                LogEnvironmentVariable("EVDEFEN_LOG_FILE");
                LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
                // Close2 disconnects only when isOpen is true, which a failed InitializeConnection
                // never reaches. Here it mainly logs the close and releases the logger.
                this.Close2();
                if (ex is ProviderException) {
                    // The bare throw keeps the original stack trace for provider errors. Anything
                    // else is wrapped with the ConnectionException code, and the cause is kept as
                    // the inner exception.
                    throw;
                }
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
            t.oS(LocalizedMessages2.Format("Opened {0} connection. Version: {1}.", new object[]{"Connect", "22.0.8389.0"}));
            if (!StringUtil2.ge(z)) {
                t.oS(" ").oS(LocalizedMessages2.Format("Edition: [{0}].", new object[]{z}));
            }
            LogMessage(t.ToString(), 1, "INFO", "Connec");
            LogMessage(LocalizedMessages2.Format("Connection String: {0}", new object[]{this.GetConnectionString()}), 1, "INFO", "Connec");
            LogEnvironmentVariable("EVDEFEN_LOG_FILE");
            LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
            // Each string from StringUtil2.Y(3) is logged at level 1 after the banner and the
            // environment variables.
            foreach (string aa in StringUtil2.Y(3)) {
                LogMessage(aa, 1, "INFO", "Connec");
            }
            // ConnectOnOpen defaults to false. VerifyConnection runs after isOpen is set, so if it
            // throws, Open fails while the connection stays open and still needs Close2.
            if (this.GetBoolOption("ConnectOnOpen", false)) {
                this.VerifyConnection();
            }
        }

        ///<summary>
        ///<para>Close the connection.</para>
        ///</summary>
        ///
        ///<exception cref="ProviderException">
        ///<para>If a connection-related error occurs.</para>
        ///</exception>
        ///
        public virtual void Close2() {
            // Disconnect and reset happen only for an open connection. DisconnectTransport logs
            // and swallows its own errors, so a failure here comes from ResetConnection.
            try {
                if (isOpen) {
                    this.DisconnectTransport();
                    this.ResetConnection();
                }
            }
            catch (Exception ex) {
                LogMessage("Failed to close " + "Connect" + " connection. " + StringUtil2.QA(ex), 1, "INFO", "Connec");
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
            // Logged even when the connection was not open, and before the logger is released, so
            // the message still reaches the session's log.
            LogMessage(LocalizedMessages2.Format("Closed {0} connection", new object[]{"Connect"}), 1, "INFO", "Connec");
            // Only a ProviderLogger is released, but any logger is dropped. GetLogger may later
            // build a CallbackLogger if sqlNamer is set.
            if (this.logger != null) {
                if (this.logger is ProviderLogger) {
                    ((ProviderLogger)this.logger).Release();
                }
                this.logger = null;
            }
        }

        ///<summary>
        ///<para>Attempts to connect to the database then immediately disconnect.  If the attempt is successful, the connection parameters are valid.</para>
        ///</summary>
        /// 
        ///<exception cref="ProviderException">
        ///<para>If a connection-related error occurs.</para>
        ///</exception>
        ///
        public void VerifyConnection() {
            // Uses GetWriteAccess, so when user-defined views apply, the test goes through a
            // ViewAwareDataAccess wrapper around the base access.
            IDataAccess t = this.GetWriteAccess();
            try {
                t.TestConnection();
            }
            catch (Exception ex) {
                // Every failure is logged at level 1 before it is rethrown or wrapped.
                this.LogException(ex, 1);
                if (ex is ProviderException) {
                    throw;
                }
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        ///<exception cref="ProviderException">
        ///<para>If a connection-related error occurs.</para>
        ///</exception>
        /// 
        public void Disconnect2() {
            // The walk starts at the read access and follows GetNext while a successor exists. The
            // first RetryingDataAccess2 it meets has k called, which ends the walk.
            IDataAccess t = this.GetReadAccess();
            try {
                for (; t.GetNext() != null; t = t.GetNext()) {
                    if (t is RetryingDataAccess2) {
                        ((RetryingDataAccess2)t).k();
                        break;
                    }
                }
            }
            catch (Exception ex) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        private bool IsExternalToken(string p) {
            // String.StartsWith(string) compares with the current culture's rules and is
            // case-sensitive, so the prefix must appear in exactly this letter case.
            return !StringUtil2.ge(p) && p.StartsWith("externalToken://");
        }

        private string GetExternalTokenContext() {
            string z = null;
            string aa = null;
            // CustomTokenStores is read as a flat list of pairs: even index a store key, odd index
            // the name of the property to read. An odd-length array makes ab[ac + 1] throw
            // IndexOutOfRangeException.
            string[] ab = this.GetOptionStringArray(EvdeFen.Sql.DbOptions.CustomTokenStores);
            if (ab != null) {
                for (int ac = 0; ac < ab.Length; ac += 2) {
                    string ad = ab[(ac + 1)];
                    // Custom properties are read with GetStringProperty, without implicit
                    // defaults, while the two fixed names below use GetConnectionProperty.
                    string ae = this.GetStringProperty(ad);
                    if (this.IsExternalToken(ae)) {
                        if (StringUtil2.ge(aa)) {
                            z = ad;
                            aa = ae;
                        }
                        else if (!aa.Equals(ae)) {
                            throw ErrorFactory2.d("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[]{z, ad});
                        }
                    }
                }
            }
            // The fixed credentials location, then the OAuth settings location, follow the same
            // first-wins, must-match rule after the custom pairs.
            string af = this.GetConnectionProperty("credentialslocation");
            if (this.IsExternalToken(af)) {
                if (StringUtil2.ge(aa)) {
                    z = "credentialslocation";
                    aa = af;
                }
                else if (!aa.Equals(af)) {
                    throw ErrorFactory2.d("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[]{z, "credentialslocation"});
                }
            }
            string ag = this.GetConnectionProperty("OAuthSettingsLocation");
            if (this.IsExternalToken(ag)) {
                if (StringUtil2.ge(aa)) {
                    z = "OAuthSettingsLocation";
                    aa = ag;
                }
                else if (!aa.Equals(ag)) {
                    throw ErrorFactory2.d("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", new object[]{z, "OAuthSettingsLocation"});
                }
            }
            // The kept value, or null when nothing matched, goes through StringUtil2.cB with an
            // empty-string argument. InitializeConnection hands the result to the installed
            // token-store factory.
            return StringUtil2.cB(aa, "");
        }

        /// <summary>
        /// Used when no ReflectedTokenStoreFactory is installed. Builds a map from store keys to
        /// location values: each CustomTokenStores pair, then "credentials" and "oauth". The map
        /// and this connection go to a new RoutedTokenStore.
        /// </summary>
        private IConfigStore CreateDefaultTokenStore() {
            TypedHashtable<string, string> t = new TypedHashtable<string, string>();
            string[] z = this.GetOptionStringArray(EvdeFen.Sql.DbOptions.CustomTokenStores);
            if (z != null) {
                for (int aa = 0; aa < z.Length; aa += 2) {
                    string ab = z[(aa + 1)];
                    string ac = this.GetConnectionProperty(ab);
                    // A pair is added only when StringUtil2.ge rejects the property value, so
                    // stores whose property is unset stay out of the routing map.
                    if (!StringUtil2.ge(ac)) {
                        t.Put(z[aa], ac);
                    }
                }
            }
            string ad = this.GetConnectionProperty("credentialslocation");
            if (!StringUtil2.ge(ad)) {
                t.Put("credentials", ad);
            }
            string ae = this.GetConnectionProperty("OAuthSettingsLocation");
            if (!StringUtil2.ge(ae)) {
                t.Put("oauth", ae);
            }
            return new RoutedTokenStore(this, t);
        }

        /// <summary>
        /// Static, so a factory installed through SetTokenStoreProvider affects every connection
        /// opened afterwards in the process.
        /// </summary>
        private static ReflectedTokenStoreFactory tokenStoreFactory;

        /// <summary>
        /// Null until Open has run. InitializeConnection assigns it, and ResetConnection leaves it
        /// in place.
        /// </summary>
        public IConfigStore GetTokenStore() {
            return this.tokenStore;
        }

        /// <summary>
        /// Passing null makes later opens use CreateDefaultTokenStore again.
        /// </summary>
        public static void SetTokenStoreProvider(ReflectedTokenStoreFactory p) {
            tokenStoreFactory = p;
        }
        private IConfigStore tokenStore;

        /// <summary>
        /// <para>Returns the list of suppoted drivers.</para>
        /// </summary>
        ///
        /// <param name="category">Specifies the category of drivers, 'ado' by default.</param>
        ///
        /// <returns>A list of OrderedEntry objects containing the drivers and their respective driver versions.</returns>
        ///
        public static OrderedEntry[] GetDataSources(string category) {
            // Reads the driver table for the category through ConnectionDefaults.f. A category
            // that StringUtil2.ge accepts becomes "ado", and a missing table gives an empty array
            // rather than null.
            if (StringUtil2.ge(category)) {
                category = "ado";
            }
            RowSegmentReader t = ConnectionDefaults.f(category);
            if (t == null) {
                return new OrderedEntry[0];
            }
            ItemList<OrderedEntry> z = new ItemList<OrderedEntry>();
            while (t.Advance()) {
                string aa = t.GetValueAt(6);
                string ab = t.GetValueAt(11);
                string ac = t.GetValueAt(10);
                // Rows are kept only when StringUtil2.cc accepts column 8; other rows are skipped
                // entirely.
                if (StringUtil2.cc(t.GetValueAt(8), false)) {
                    bool ad = false;
                    if (!StringUtil2.ge(aa)) {
                        // Parse failures for the three optional columns are swallowed, so each
                        // keeps its starting value: false, 255 and 65535 respectively.
                        try {
                            ad = StringUtil2.cS(aa, false);
                        }
                        catch (Exception) {
                        }
                    }
                    int ae = 255;
                    if (!StringUtil2.ge(ab)) {
                        try {
                            ae = StringUtil2.z(ab, 255);
                        }
                        catch (Exception) {
                        }
                    }
                    int af = 65535;
                    if (!StringUtil2.ge(ac)) {
                        try {
                            af = StringUtil2.z(ac, 255);
                        }
                        catch (Exception) {
                        }
                    }
                    z.Add(new OrderedEntry(t.GetValueAt(0), t.GetValueAt(7), t.GetValueAt(1), t.GetValueAt(2), t.GetValueAt(3), t.GetValueAt(5), t.GetValueAt(4), t.GetValueAt(15), t.GetValueAt(16), t.GetValueAt(17), ad, ae, af));
                }
            }
            z.IT(new Comparison<OrderedEntry>(OrderedEntry.Compare));
            return z.f(typeof(OrderedEntry));
        }
        
        /// <summary>
        ///<para>Get a result set that contains all of the catalogs in the data source.</para>
        /// </summary>
        ///
        /// <exception cref="ProviderException">
        ///<para>If an error occurs while retrieving database/catalog information.</para>
        /// </exception>
        public CatalogInfo[] GetCatalogs() {
            // Providers with several catalogs, and real databases, answer from the metadata chain,
            // whose LoggingDataAccess layer already empties the result when ReturnCatalog is off.
            if (this.GetBoolOptionFor(DbOptions.SupportsMultipleCatalogs, false) || this.Options.IsRealDb()) {
                return this.GetMetadataAccess().GetCatalogs();
            }
            // Settings must be loaded before ReturnCatalog is read.
            Settings.LoadSettings(this);
            if (Settings.ReturnCatalog) {
                // Single-catalog providers report one synthetic catalog named by GetCatalogName.
                // Before Open, that name falls back to DefaultCatalog or "EvdeFen".
                CatalogInfo[] t = new CatalogInfo[]{new CatalogInfo(this.GetCatalogName(), null)};
                CatalogInfo[] z = null;
                // User-defined view catalogs are considered only for non-real databases with a
                // views path. Script views from UserDefinedViewsStore are registered before the
                // JSON views file, and a new ViewAwareDataAccess is built on each call.
                if (!this.Options.IsRealDb() && !StringUtil2.ge(GetUserDefinedViewsPath())) {
                    ViewAwareDataAccess aa = new ViewAwareDataAccess(this, null);
                    if (this.GetPropertyWithDefaults("UserDefinedViewsStore") != null) {
                        object ab = this.GetPropertyWithDefaults("UserDefinedViewsStore");
                        aa.AddView(new ScriptViewsContext(this, ab));
                    }
                    aa.AddView(JsonViewsContext.GetInstance(this, GetUserDefinedViewsPath()));
                    if (aa.HasViews()) {
                        z = aa.GetViewCatalogs();
                    }
                }
                // View catalogs are appended after the synthetic one, skipping names already
                // present, so the connection's own catalog stays first.
                if (z != null) {
                    CatalogList ae = new CatalogList(t);
                    foreach (CatalogInfo af in z) {
                        if (ae.IndexOfCatalog(af.GetCatalogName()) == -1) {
                            ae.Q(af);
                        }
                    }
                    return ae.ToArray();
                }
                return t;
            }
            // ReturnCatalog off yields an empty array, not null.
            return new CatalogInfo[0];
        }

        /// <summary>
        /// <para>Get a result set that contains the schemas in the specified catalog.</para>
        /// </summary>
        ///
        /// <param name="catalog">Retrieve those schemas that have this catalog value.  Null can be passed to not filter by catalog.</param>
        ///
        /// <exception cref="ProviderException">
        ///<para>If an error occurs while retrieving schema information.</para>
        /// </exception>
        public SchemaInfo[] GetSchemas(string catalog) {
            string z = catalog;
            // Without metadata-query filter support, a catalog argument that StringUtil2.ge
            // accepts is replaced by the current catalog, provided ge rejects that one.
            if (!this.IsOptionEnabled(DbOptions.SupportMetaQueryFilter) && StringUtil2.ge(z) && !StringUtil2.ge(this.GetCatalogName())) {
                z = this.GetCatalogName();
            }
            if (this.GetBoolOptionFor(DbOptions.SupportsMultipleSchemas, false) || this.Options.IsRealDb()) {
                EvdeFen.Sql.SchemaInfo[] aa = this.GetMetadataAccess().GetSchemas(z);
                // BrowsableSchemas narrows the metadata result to the listed schemas. The outer
                // loop runs over the metadata result, so the output keeps that order rather than
                // the order of the list.
                if (!StringUtil2.ge(Settings.BrowsableSchemas)) {
                    string[] ab = StringUtil2.SG(Settings.BrowsableSchemas, ",");
                    SchemaInfoCollection ac = new SchemaInfoCollection();
                    for (int ad = 0; ad < aa.Length; ad = ad + 1) {
                        EvdeFen.Sql.SchemaInfo ae = aa[ad];
                        for (int af = 0; af < ab.Length; af = af + 1) {
                            if (StringUtil2.ch(ab[af], ae.GetSchemaName())) {
                                ac.Q(ae);
                            }
                        }
                    }
                    return ac.GetAllSchemas();
                }
                return aa;
            }
            // Single-schema providers report one synthetic schema. It is built from the current
            // schema when AllowMultipleSchemas is on, and from QueryRewriter.Lv otherwise.
            Settings.LoadSettings(this);
            string t = this.GetBoolOptionFor(DbOptions.AllowMultipleSchemas, false) ? this.GetSchemaName() : QueryRewriter.Lv(this);
            t = Settings.UpperCaseIdentifiers ? StringUtil2.gs(t) : t;
            // ReturnCatalog and ReturnSchema null out the catalog and schema parts instead of
            // dropping the entry.
            EvdeFen.Sql.SchemaInfo[] ax = new EvdeFen.Sql.SchemaInfo[]{new EvdeFen.Sql.SchemaInfo(Settings.ReturnCatalog ? z : null, Settings.ReturnSchema ? t : null, null)};
            EvdeFen.Sql.SchemaInfo[] ag = null;
            if (!this.Options.IsRealDb() && !StringUtil2.ge(GetUserDefinedViewsPath())) {
                ViewAwareDataAccess ah = new ViewAwareDataAccess(this, null);
                if (this.GetPropertyWithDefaults("UserDefinedViewsStore") != null) {
                    object ai = this.GetPropertyWithDefaults("UserDefinedViewsStore");
                    ah.AddView(new ScriptViewsContext(this, ai));
                }
                ah.AddView(JsonViewsContext.GetInstance(this, GetUserDefinedViewsPath()));
                if (ah.HasViews()) {
                    ag = ah.GetViewSchemas();
                }
            }
            // View schemas are appended only for catalog and schema pairs that FindSchemaIndex
            // does not already find.
            if (ag != null) {
                SchemaInfoCollection al = new SchemaInfoCollection(ax);
                foreach (EvdeFen.Sql.SchemaInfo am in ag) {
                    if (al.FindSchemaIndex(am.GetCatalogName(), am.GetSchemaName()) == -1) {
                        al.Q(am);
                    }
                }
                return al.GetAllSchemas();
            }
            return ax;
        }

        /// <summary>
        /// <para>Get a result set that contains the tables and/or views in the specified catalog.</para>
        /// </summary>
        ///
        /// <param name="catalog">Catalog Name</param>
        ///
        /// <param name="schema">Schema Name</param>
        ///
        /// <param name="table">Table Name</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving table/view information.</exception>
        public virtual TableInfo[] GetTables(string catalog, string schema, string table) {
            // GetTables and its siblings only pick flag combinations and type lists;
            // QueryTableInfos does the work. IsEnabled false means no per-schema expansion,
            // IsVisible true adds no 1001 filter, IsNew false skips the final i() call, and
            // IsDeleted false goes to LikePattern.Parse.
            ExecutionFlags aa = new ExecutionFlags();
            aa.IsEnabled = false;
            aa.IsVisible = true;
            aa.IsNew = false;
            aa.IsDeleted = false;
            ITableTypeExtension ab = this.GetTableTypeExtension();
            // Only the table types are requested; GetViews passes the extension's view types
            // instead.
            return this.QueryTableInfos(catalog, schema, table, ab.GetTableTypes(), aa);
        }

        /// <summary>
        /// <para>Get a result set that contains the data views and/or views in the specified catalog.</para>
        /// </summary>
        ///
        /// <param name="catalog">Catalog Name</param>
        ///
        /// <param name="schema">Schema Name</param>
        ///
        /// <param name="view">View Name</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving view information.</exception>
        public virtual TableInfo[] GetViews(string catalog, string schema, string view) {
            // Same flags as GetTables, with the view type list in place of the table types.
            ExecutionFlags aa = new ExecutionFlags();
            aa.IsEnabled = false;
            aa.IsVisible = true;
            aa.IsNew = false;
            aa.IsDeleted = false;
            ITableTypeExtension ab = this.GetTableTypeExtension();
            return this.QueryTableInfos(catalog, schema, view, ab.GetViewTypes(), aa);
        }

        /// <summary>
        /// <para>Get a result set that contains the columns for the specified tables and/or views.</para>
        /// </summary>
        ///
        /// <param name="catalog">The catalog name.</param>
        ///
        /// <param name="schema">The schema name.</param>
        ///
        /// <param name="table">The table name.</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving column information.</exception>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            // For QueryColumns, IsValid false disables expansion across tables, IsReady and
            // IsActive true keep the 1001 and 1002 filters out, and IsPending false goes to
            // LikePattern.Parse. A named table with no columns makes QueryColumns throw.
            TransactionFlags aa = new TransactionFlags();
            aa.IsValid = false;
            aa.IsReady = true;
            aa.IsActive = true;
            aa.IsPending = false;
            return this.QueryColumns(catalog, schema, table, aa);
        }

        /// <summary>
        /// <para>Get a result set that contains the index information for the specified table and/or view.</para>
        /// </summary>
        ///
        /// <param name="catalog">The catalog name.</param>
        ///
        /// <param name="schema">The schema name.</param>
        ///
        /// <param name="table">The table name.</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving index information.</exception>
        public virtual IndexInfo[] GetIndexes2(string catalog, string schema, string table) {
            // All SchemaFlags are off: no expansion over tables when no exact table name is given,
            // no final i() call, and false passed to LikePattern.Parse. IsUnique matters only
            // during expansion.
            SchemaFlags aa = new SchemaFlags();
            aa.IsNullable = false;
            aa.IsUnique = false;
            aa.IsSealed = false;
            aa.IsRequired = false;
            return this.QueryIndexes(catalog, schema, table, aa);
        }

        /// <summary>
        /// <para>Get a result set that contains the primary key columns for the specified table and/or view.</para>
        /// </summary>
        ///
        /// <param name="catalog">The catalog name.</param>
        ///
        /// <param name="schema">The schema name.</param>
        ///
        /// <param name="table">The table name.</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving primary key column information.</exception>
        public virtual PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table) {
            // ValidationFlags is passed as constructed, with no field set here. QueryPrimaryKeys
            // reads IsPersisted, IsAllowed, HasErrors and HasWarnings from it.
            ValidationFlags aa = new ValidationFlags();
            return this.QueryPrimaryKeys(catalog, schema, table, aa);
        }

        /// <summary>
        /// <para>Get a result set that contains the procedures for the specified catlogs and/or schemas.</para>
        /// </summary>
        ///
        /// <param name="catalog">The catalog name.</param>
        ///
        /// <param name="schema">The schema name.</param>
        ///
        /// <param name="procedure">The stored procedure name.</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving stored procedure information.</exception>
        public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
            // UseCache false means ReadProcedureInfos does not loop over resolved schemas,
            // UseIndex true adds no 1001 filter, IsFrozen false skips the final i() call, and
            // IsShared false goes to LikePattern.Parse.
            CacheFlags aa = new CacheFlags();
            aa.UseCache = false;
            aa.UseIndex = true;
            aa.IsFrozen = false;
            aa.IsShared = false;
            return this.ReadProcedureInfos(catalog, schema, procedure, aa);
        }

        /// <summary>
        /// <para>Get a result set that contains the stored procedure parameter information for the specified procedures.</para>
        /// </summary>
        ///
        /// <param name="catalog">The catalog name.</param>
        ///
        /// <param name="schema">The schema name.</param>
        ///
        /// <param name="procedure">The stored procedure name.</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving stored procedure parameter information.</exception>
        public virtual SpParameterInfo[] GetAllProcedureParameters(string catalog, string schema, string procedure) {
            // Differs from GetProcedureParameters only in IsCompressed. Here it is true, so
            // QueryProcedureParameters skips its Direction "6" filter and those parameters stay in
            // the result.
            StorageFlags aa = new StorageFlags();
            aa.IsTracked = false;
            aa.IsValidated = true;
            aa.IsCompressed = true;
            aa.IsSigned = false;
            return this.QueryProcedureParameters(catalog, schema, procedure, aa);
        }

        /// <summary>
        /// <para>Get a result set that contains the stored procedure parameter information for the specified procedures.</para>
        /// </summary>
        ///
        /// <param name="catalog">The catalog name.</param>
        ///
        /// <param name="schema">The schema name.</param>
        ///
        /// <param name="procedure">The stored procedure name.</param>
        ///
        /// <exception cref="System.SystemException">If an error occurs while retrieving stored procedure parameter information.</exception>
        public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            // IsCompressed false lets QueryProcedureParameters add the Direction "6" pattern to
            // its filters. IsTracked false means no expansion through ReadProcedureInfos.
            StorageFlags aa = new StorageFlags();
            aa.IsTracked = false;
            aa.IsValidated = true;
            aa.IsCompressed = false;
            aa.IsSigned = false;
            return this.QueryProcedureParameters(catalog, schema, procedure, aa);
        }

        /// <summary>
        /// <para>Return all tables in the specified catalog and/or schema.</para>
        /// </summary>
        /// 
        /// <param name="catalog">The name of the catalog for which to return the table metadata.</param>
        /// 
        /// <param name="schema">The name of the schema for which to return the table metadata.</param>
        /// 
        /// <returns>The tables in the catalog or schema.</returns>
		public TableInfoCollection GetTableList(string catalog, string schema, string table) {
			// Passes false for IsVisible, so QueryTableInfos adds its kind 1001 TableName pattern.
			return GetTableListFiltered(catalog, schema, table, false);
		}
		
		/// <summary>
		/// The public listing path. ExpandCatalogSchemas (default true) turns on per-schema
		/// expansion, aa sets IsVisible, and SortTables decides IsNew. SortTables is read from the
		/// global configuration, not through the connection's options extension. Any failure,
		/// including a ProviderException, is wrapped in a new ProviderException.
		/// </summary>
		public TableInfoCollection GetTableListFiltered(string p, string t, string z, bool aa) {
			ExecutionFlags ab = new ExecutionFlags();
			ab.IsEnabled = this.GetBoolOptionFor(DbOptions.ExpandCatalogSchemas, true);
			ab.IsVisible = aa;
			ab.IsNew = ConfigHost.b.GetConfigAsBoolean(DbOptions.SortTables, true);
			try {
				ITableTypeExtension ac = this.GetTableTypeExtension();
				return new TableInfoCollection(this.QueryTableInfos(p, t, z, ac.GetTableTypes(), ab));
			}
			catch (Exception ad) {
				throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ad), ad);
			}
		}

        /// <summary>
        /// <para>Return all views in the specified catalog and/or schema.</para>
        /// </summary>
        /// 
        /// <param name="catalog">The name of the catalog for which to return the view metadata.</param>
        /// 
        /// <param name="schema">The name of the schema for which to return the view metadata.</param>
        /// 
        /// <returns>The views in the catalog or schema.</returns>
		public TableInfoCollection GetViewList(string catalog, string schema, string view) {
			// Passes false for IsVisible, like GetTableList.
			return GetViewListFiltered(catalog, schema, view, false);
		}
		
		/// <summary>
		/// Mirror of GetTableListFiltered, using the extension's view type list.
		/// </summary>
		public TableInfoCollection GetViewListFiltered(string p, string t, string z, bool aa) {
			ExecutionFlags ab = new ExecutionFlags();
			ab.IsEnabled = this.GetBoolOptionFor(DbOptions.ExpandCatalogSchemas, true);
			ab.IsVisible = aa;
			ab.IsNew = ConfigHost.b.GetConfigAsBoolean(DbOptions.SortTables, true);
			try {
				ITableTypeExtension ac = this.GetTableTypeExtension();
				return new TableInfoCollection(this.QueryTableInfos(p, t, z, ac.GetViewTypes(), ab));
			}
			catch (Exception ad) {
				throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ad), ad);
			}
		}

        /// <summary>
        /// <para>Return all stored procedures in the specified catalog and/or schema.</para>
        /// </summary>
        /// 
        /// <param name="catalog">The name of the catalog for which to return the procedure metadata.</param>
        /// 
        /// <param name="schema">The name of the schema for which to return the procedure metadata.</param>
        /// 
        /// <returns>The procedure parameters in the catalog or schema.</returns>
		public ProcedureParameterCollection GetProcedureParameterList(string catalog, string schema, string procedure) {
			// IsTracked true lets QueryProcedureParameters expand through ReadProcedureInfos when
			// no exact procedure name is given. IsCompressed true keeps Direction "6" parameters,
			// and every failure is rewrapped.
			StorageFlags aa = new StorageFlags();
			aa.IsTracked = true;
			aa.IsValidated = false;
			aa.IsCompressed = true;
			try {
				return new ProcedureParameterCollection(this.QueryProcedureParameters(catalog, schema, procedure, aa));
			}
			catch (Exception ab) {
				throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ab), ab);
			}
		}

        /// <summary>
        /// <para>Return all parameters in the specified stored procedures.</para>
        /// </summary>
        /// 
        /// <param name="catalog">The name of the catalog for which to return the procedure parameter metadata.</param>
        /// 
        /// <param name="schema">The name of the schema for which to return the procedure parameter metadata.</param>
        /// 
        /// <param name="procedure">The name of the stored procedure for which to return the procedure parameter metadata.</param>
        /// 
        /// <returns>The parameters in the specified stored procedures.</returns>
		public ProcedureParameterCollection GetProcedureParameterListNoDirection(string catalog, string schema, string procedure) {
			// Same as GetProcedureParameterList except IsCompressed false, which adds the
			// Direction "6" filter.
			StorageFlags aa = new StorageFlags();
			aa.IsTracked = true;
			aa.IsValidated = false;
			aa.IsCompressed = false;
			try {
				return new ProcedureParameterCollection(this.QueryProcedureParameters(catalog, schema, procedure, aa));
			}
			catch (Exception ab) {
				throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ab), ab);
			}
		}

        /// <summary>
        /// <para>Return columns in the specified tables and/or views.</para>
        /// </summary>
        /// 
        /// <param name="catalog">The name of the catalog for which to return the column metadata.</param>
        /// 
        /// <param name="schema">The name of the schema for which to return the column metadata.</param>
        ///
		/// <param name="table">The name of the table for which to return the column metadata.</param>
        /// 
        /// <returns>The columns of the tables and/or views.</returns>        
		public ColumnInfoCollection GetColumnInfoList(string catalog, string schema, string table) {
			// Passes true for IsActive, so QueryColumns adds no 1002 filter.
			return GetColumnListFiltered(catalog, schema, table, true);
		}
		
		public ColumnInfoCollection GetColumnListFiltered(string p, string t, string z, bool aa) {
			// A table name first goes through SqlMetadataHelpers.GetBaseTableName; null stays null
			// and requests all tables.
			z = z != null ? SqlMetadataHelpers.GetBaseTableName(z) : z;
			TransactionFlags ab = new TransactionFlags();
			// IsValid true allows expansion over every table when no exact table name is given.
			// IsReady false always adds the 1001 filter.
			ab.IsValid = true;
			ab.IsReady = false;
			ab.IsActive = aa;
			try {
				return new ColumnInfoCollection(this.QueryColumns(p, t, z, ab));
			}
			catch (Exception ad) {
				throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ad), ad);
			}
		}

        /// <summary>
        /// Does not cache the instance it builds, so two calls while bulkTable is null return
        /// different objects.
        /// </summary>
        public BulkRowsTable GetSettings() {
            if (bulkTable == null) {
                return new BulkRowsTable(this);
            }
            return bulkTable;
        }

        public CacheConnection CreateTransaction(bool p) {
            // The factory is created before validation, so it exists even when the checks below
            // throw.
            if (dataAccessFactory == null) {
                dataAccessFactory = new DataAccessFactory(this);
            }
            // Throws when StringUtil2.ge accepts the cache provider name, and below for the cache
            // connection string, before any option map is built.
            string t = this.GetBatchScheduler().GetCacheProvider();
            if (StringUtil2.ge(t)) {
                throw ErrorFactory2.d("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }
            string z = this.GetBatchScheduler().GetCacheConnectionString();
            if (StringUtil2.ge(z)) {
                throw ErrorFactory2.d("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }
            // Every value is passed as text. string.Concat on a bool gives "True" or "False", and
            // on a number its decimal form. SetOrRemove lowercases the keys and skips null values,
            // since the new map has nothing to remove.
            SynchronizedHashtable aa = new SynchronizedHashtable();
            ReplicationOptions ab = this.GetCacheSettings();
            SetOrRemove(aa, "storegmtdatetime", string.Concat(ab.StoreGmtDateTime));
            SetOrRemove(aa, "datetimestringformat", this.GetConnectionProperty("DateTimeStringFormat"));
            SetOrRemove(aa, "booleanasbit", this.GetConnectionProperty("BooleanAsBit"));
            SetOrRemove(aa, "ignoretypeerrors", this.GetConnectionProperty("ignoretypeerrors"));
            SetOrRemove(aa, "verbosity", this.GetConnectionProperty("Verbosity"));
            SetOrRemove(aa, "providername", t);
            SetOrRemove(aa, "connectionstring", z);
            SetOrRemove(aa, "commandtimeout", string.Concat(ab.CommandTimeout));
            SetOrRemove(aa, "tablenamemaxsize", string.Concat(ab.ColumnNameMaxSize));
            SetOrRemove(aa, "replaceinvaliddateswithnull", string.Concat(ab.ReplaceInvalidDatesWithNull));
            SetOrRemove(aa, "bytespercharacter", string.Concat(ab.BytesPerCharacter));
            SetOrRemove(aa, "userconnectionid", this.GetUserConnectionId());
            SetOrRemove(aa, "storevalueascaesensitive", string.Concat(this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.CaseSensitive, false)));
            // The identifier-case keys are sent only when the cache settings report that they were
            // specified.
            if (ab.HasLowerCaseIdentifiers) {
                SetOrRemove(aa, "storeslowercaseidentifiers", string.Concat(ab.StoresLowerCaseIdentifiers));
            }
            if (ab.HasUpperCaseIdentifiers) {
                SetOrRemove(aa, "storesuppercaseidentifiers", string.Concat(ab.StoresUpperCaseIdentifiers));
            }
            SetOrRemove(aa, "schema", this.GetCacheSchema());
            CacheConnection ac;
            // p true calls CreateDataAccess for a new cache access. Otherwise
            // GetOrCreateDataAccess receives the same provider name and map.
            if (p) {
                ac = this.dataAccessFactory.CreateDataAccess(t, aa);
            }
            else {
                ac = this.dataAccessFactory.GetOrCreateDataAccess(t, aa);
            }
            return ac;
        }

        /// <summary>
        /// Collects the columns visible to a statement, keyed by lowercased table or alias name. A
        /// null statement gives an empty map rather than null.
        /// </summary>
        public TypedHashtable<string, ColumnInfoCollection> Prepare(EvdeFen.Sql.SqlStatement p) {
            if (p != null) {
                TypedHashtable<string, ColumnInfoCollection> t = new TypedHashtable<string, ColumnInfoCollection>();
                this.CollectStatementColumns(p, t);
                return t;
            }
            return new TypedHashtable<string, ColumnInfoCollection>();
        }

        public ResultContext GetEvaluator() {
            if (evaluator == null) {
                evaluator = new ResultContext(this);
            }
            return evaluator;
        }

        public ItemList<string> ListConnectionPropertyNames() {
            return this.GetStrings(null);
        }

        public ItemList<string> GetStrings(string p) {
            ItemList<string> t = new ItemList<string>();
            // Every property key is considered, including private ones. With p null nothing is
            // filtered, and a null key is always included.
            ItemEnumerator z = this.Properties.GetKeyReader();
            while (z.lA()) {
                string aa = (string)z.lV();
                if (p == null || aa == null || StringUtil2.w(aa, p, true)) {
                    t.Add(aa);
                }
            }
            return t;
        }

        /// <summary>
        /// <para>Set a value for the specified connection property.</para>
        /// </summary>
        /// 
        /// <param name="propertyName">The name of the property to set.</param> 
        /// <param name="value">The value to which the property is set.</param>
        /// 
        /// <example>connection.SetConnectionProperty("propName", "propValue");</example>
        /// 
        /// <remarks>
        /// <para>A property value set with this method can be retrieved from the GetConnectionProperty method.  If the specified connection property has already been set, its value is overwritten.</para>
        /// </remarks>
        /// 
		public void SetConnectionProperty(string propertyName, string value) {
			// After Open, only names starting with "_" are accepted. Other changes are silently
			// ignored so they cannot alter a live session. A null name reaches propertyName.StartsWith and
			// throws.
			if (this.IsOpen() && propertyName != null && !propertyName.StartsWith("_")) {
				return;
			}
			// The "_modify_" prefix is stripped before storing. For example,
			// SetConnectionProperty("_modify_user", "bob") after Open passes the guard above and
			// updates the ordinary "user" property.
			if (propertyName.StartsWith("_modify_")) {
				propertyName = propertyName.Substring("_modify_".Length);
			}
			// StoreProperty normalizes the name and marks Settings stale unless the name starts
			// with an underscore.
			this.StoreProperty(propertyName, value);
		}

        /// <summary>
        /// <para>Get the value for the specified connection property.</para>
        /// </summary>
        /// 
        /// <param name="propertyName">The name of the property whose value should be returned.</param> 
        /// 
        /// <returns>
        /// <para>The value for the named property as a string. Null is returned if the property has not been set in an explicit or implicit way.</para>
        /// </returns>
        /// 
        /// <example>connection.GetConnectionProperty("propName");</example>
        /// 
        public string GetConnectionProperty(string propertyName) {
            // Non-string values, such as an object stored under UserDefinedViewsStore, read as
            // null here; GetPropertyWithDefaults returns them as objects.
            object r = this.GetPropertyWithDefaults(propertyName);
            if (r is string) {
                return (string)r;
            }
            return null;
        }

        /// <summary>
        /// <para>Returns the value assigned to a connection attribute without setting a default value as a side effect.</para>
        /// </summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <returns>The value of the attribute as a string, or null if no string value has been assigned.</returns>
        public string GetStringProperty(string attributeName) {
            // Unlike GetConnectionProperty, it never computes the _defaultlocation value.
            object t = this.FindPropertyValue(attributeName);
            if (t is string) {
                return (string)t;
            }
            return null;
        }
        public object FindPropertyValue(string p) {
            // The key goes through StringUtil2.gI as in StoreProperty, but whitespace is not
            // removed here. A name containing spaces therefore never matches a stored key.
            string t = StringUtil2.gI(p);
            if (this.Properties.ContainsKey(t)) {
                return this.Properties.Get(t);
            }
            // The _userconnection name is checked against the raw argument, and only when no
            // stored property uses that key.
            if (StringUtil2.cF("_userconnection", p)) {
                return this.userConnectionId;
            }
            return null;
        }

        /// <summary>
        /// <para>Returns the value assigned to a connection attribute, including implicit defaults.</para>
        /// </summary>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <returns>The value of the attribute encased in an appropriate Object or null if no value has been assigned.</returns>
        public object GetPropertyWithDefaults(string attributeName) {
            string t = StringUtil2.gI(attributeName);
            if (this.Properties.ContainsKey(t)) {
                return this.Properties.Get(t);
            }
            if (StringUtil2.cF("_userconnection", attributeName)) {
                return this.userConnectionId;
            }
            if (StringUtil2.cF("_defaultlocation", attributeName)) {
                string z = this.GetConnectionProperty("Location");
                if (z == null || z.Length <= 0) {
                    try {
                        z = new FileEntry(this.GetDefaultLocation()).GetDirectory();
                    }
                    catch (Exception) {
                    }
                }
                else if (z.StartsWith("file://")) {
                    z = StringUtil2.w(z);
                }
                return z;
            }
            return null;
        }

        /// <summary>
        /// <para>Returns the boolean connection property for string specified.</para>
        /// </summary>
        /// <param name="propertyName">String value for the connection property</param>
        /// <param name="defaultValue">default value for the connection property being looked up.</param>
        /// <returns>boolean value of the connection property.</returns>
        public bool GetBoolOption(string propertyName, bool defaultValue) {
            // Only a ProviderException from parsing falls back to defaultValue; exceptions of
            // other types reach the caller.
            try {
                return StringUtil2.cS(this.GetConnectionProperty(propertyName), defaultValue);
            }
            catch (ProviderException) {
                return defaultValue;
            }
        }

        /// <summary>
        /// <para>Returns the integer connection property for string specified.</para>
        /// </summary>
        /// 
        /// <param name="propertyName">String value for the connection property</param>
        /// <param name="defaultValue">default value for the connection property being looked up.</param>
        /// 
        /// <returns>integer value of the connection property.</returns>
        /// 
        public int GetIntOption(string propertyName, int defaultValue) {
            // Same fallback rule as GetBoolOption, with StringUtil2.z doing the parse.
            try {
                return StringUtil2.z(this.GetConnectionProperty(propertyName), defaultValue);
            }
            catch (ProviderException) {
                return defaultValue;
            }
        }

        public void SetSuppressed(bool p) {
            suppressed = p;
        }

        public bool IsSuppressed() {
            return suppressed;
        }

        public void SetLogSink(IValueWriter p) {
            logSink = p;
            if (this.logger is ProviderLogger) {
                ((ProviderLogger)this.logger).SubmitEntry(p);
            }
            else {
                InitializeLogger();
            }
        }

        /// <summary>
        /// Never throws: failures to create or write the logger are swallowed, so logging cannot
        /// break the caller. The format fills {0} with the connection id, {1} with the message, {2}
        /// with z and {3} with aa. z and aa are also passed as separate arguments.
        /// </summary>
        public void LogMessage(string p, int t, string z, string aa) {
            try {
                EvdeFen.Sql.ILogger ac = this.GetLogger();
                if (ac != null) {
                    ac.Log(t, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[]{this.userConnectionId, p, z, aa}, z, aa);
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Uses the fixed MDUL|SbMDUL tag instead of caller-supplied ones; failures are swallowed.
        /// </summary>
        public void WriteMetaLog(string p, int t) {
            try {
                EvdeFen.Sql.ILogger z = this.GetLogger();
                if (z != null) {
                    z.Log(t, "", "[{0}|Q-Id]\t[MDUL|SbMDUL] {1}", new string[]{this.userConnectionId, p});
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Swallows its own failures, so callers can log inside catch blocks and still rethrow the
        /// original error.
        /// </summary>
        public void LogException(Exception p, int t) {
            try {
                EvdeFen.Sql.ILogger z = this.GetLogger();
                if (z != null) {
                    z.LogException(t, "", p);
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// <para>Returns true if auto-commit is on.</para>
        /// </summary>
        /// 
        /// <exception cref="ProviderException">
        /// <para>If a connection-related error occurs.</para>
        /// </exception>
        /// 
        /// <returns>Returns <b>true if auto-commit is on</b>.</returns>
        public bool IsAutoCommit() {
            // This and the transaction calls below use the base access from GetReadAccess, not the
            // view wrapper. If that access could not be created, GetReadAccess returns null and
            // the call fails with a NullReferenceException, which is wrapped in a
            // ProviderException like any other error.
            IDataAccess t = this.GetReadAccess();
            try {
                return t.GetAutoCommit();
            }
            catch (Exception ex) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        /// <summary>
        /// <para>Sets auto-commit to given value</para>
        /// </summary>
        /// 
        /// <param name="autoCommit">True or false as to whether or not auto-commit should be set.</param>
        /// 
        /// <exception cref="ProviderException">
        /// <para>If a connection-related error occurs.</para>
        /// </exception>
        /// 
        public void ApplyAutoCommit(bool autoCommit) {
            // Same access and error wrapping as IsAutoCommit.
            IDataAccess t = this.GetReadAccess();
            try {
                t.SetAutoCommit(autoCommit);
            }
            catch (Exception ex) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        /// <summary>
        /// <para>Starts a database transaction</para>
        /// </summary>
        /// 
        /// <exception cref="ProviderException">
        ///<para>If a connection-related error occurs.</para>
        ///</exception>
        /// 
        public void StartTransaction() {
            // Same access and error wrapping as IsAutoCommit.
            IDataAccess t = this.GetReadAccess();
            try {
                t.BeginTransaction();
            }
            catch (Exception ex) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        /// <summary>
        /// <para>Commits a database transaction</para>
        /// </summary>
        /// 
        /// <exception cref="ProviderException">
        ///<para>If a connection-related error occurs.</para>
        ///</exception>
        /// 
        public void CommitChanges() {
            // Commits on the base access, with the same wrapping.
            IDataAccess t = this.GetReadAccess();
            try {
                t.CommitTransaction();
            }
            catch (Exception ex) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        /// <summary>
        /// <para>Rolls back a database transaction</para>
        /// </summary>
        /// 
        /// <exception cref="ProviderException">
        ///<para>If a connection-related error occurs.</para>
        ///</exception>
        /// 
        public void RollbackChanges() {
            // Rolls back on the base access, with the same wrapping.
            IDataAccess t = this.GetReadAccess();
            try {
                t.RollbackTransaction();
            }
            catch (Exception ex) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        /// <summary>
        /// <para>Sets the transaction isolation level</para>
        /// </summary>
        /// 
        /// <param name="isolationLevel">The isolation level; one of the TransactionIsolationLevel constants</param>
        ///
        /// <exception cref="ProviderException">
        /// <para>If a connection-related error occurs.</para>
        /// </exception>
        /// 
        public void SetIsolation(int isolationLevel) {
            // isolationLevel is forwarded unchanged; the base access decides whether it is valid.
            IDataAccess t = this.GetReadAccess();
            try {
                t.SetIsolationLevel(isolationLevel);
            }
            catch (Exception ex) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ex), ex);
            }
        }

        /// <summary>
        /// <para>Get the current connection options.</para>
        /// </summary>
        /// 
        ///<returns>
        /// <para>The current connection options.</para>
        /// </returns>
        public ConnectionSettings4 GetProviderOptions() {
            return Options;
        }

        /// <summary>
        /// <para>Get the dialect for the connection.</para>
        /// </summary>
        /// 
        /// <returns>A Dialect object for the connection.</returns>
        public Dialect GetDialect() {
            // When closed, a new dialect is built on every call and not cached.
            if (isOpen) {
                return this.dialect;
            }
            return CreateDialect();
        }

        /// <summary>
        /// <para>Get the base IDataAccess for this connection.</para>
        /// </summary>
        ///
        /// <returns>The base IDataAccess.</returns>
        public virtual IDataAccess GetReadAccess() {
            // A creation failure is logged at level 1 and null is returned. The field stays null,
            // so each later call tries again.
            if (baseAccess == null) {
                try {
                    baseAccess = CreateDataAccess();
                }
                catch (Exception ex) {
                    this.LogMessage(StringUtil2.QA(ex), 1, "INFO", "Connec");
                }
            }
            return baseAccess;
        }

        /// <summary>
        /// <para>Create the IDataAccess for this connection</para>
        /// </summary>
        ///
        /// <returns>The new IDataAccess.</returns>
        public virtual IDataAccess CreateDataAccess() {
            // The supportenhancedsql connection property wins. When it is absent or unparsable,
            // the provider's SupportEnhancedSql option decides, and that option itself defaults to
            // true.
            DataAccessOptions z = this.GetBoolOption("supportenhancedsql", this.GetBoolOptionFor(DbOptions.SupportEnhancedSql, true)) ? DataAccessOptions.EnhancedQuery : DataAccessOptions.Default;
            return CreateAccess(z);
        }

        /// <summary>
        /// <para>Return the top level session instance.</para>
        /// </summary>
        /// 
        /// <returns>
        /// <para>An object representing the top level session instance.  This instance may be used execution and metadata operations.</para>
        /// </returns>
        /// 
        public IDataAccess GetWriteAccess() {
            // When user-defined views apply, a new ViewAwareDataAccess wraps the base access on
            // each call. Script views from UserDefinedViewsStore are added before the JSON file.
            IDataAccess t = this.GetReadAccess();
            if (!this.Options.IsRealDb() && !StringUtil2.ge(GetUserDefinedViewsPath())) {
                t = new ViewAwareDataAccess(this, t);
                if (this.GetPropertyWithDefaults("UserDefinedViewsStore") != null) {
                    object z = this.GetPropertyWithDefaults("UserDefinedViewsStore");
                    ((ViewAwareDataAccess)t).AddView(new ScriptViewsContext(this, z));
                }
                ((ViewAwareDataAccess)t).AddView(JsonViewsContext.GetInstance(this, GetUserDefinedViewsPath()));
            }
            return t;
        }

        /// <summary>
        /// <para>Create the data access instance for the configured data access type.</para>
        /// </summary>
        /// 
        /// <returns>
        /// <para>An object representing the base session interface.</para>
        /// </returns>
        public IDataAccess CreateAccess(DataAccessOptions p) {
            // A configured element type takes precedence, and p is used only on the ConfigHost.O
            // path.
            System.Type t = this.GetProviderOptions().GetElementType();
            if (t != null) {
                // GetConstructors returns public instance constructors. The first one in that
                // array with a single parameter whose type is IDataConnection, or implements it,
                // receives this connection.
                ConstructorInfo[] ac = t.GetConstructors();
                foreach (ConstructorInfo ab in ac) {
                    ParameterInfo[] z = ab.GetParameters();
                    if (z.Length == 1 && typeof(IDataConnection).IsAssignableFrom(z[0].ParameterType)) {
                        return (IDataAccess) ab.Invoke(new object[] { this });
                    }
                }
                // Activator.CreateInstance throws MissingMethodException when the type has no
                // public parameterless constructor.
                return (IDataAccess) Activator.CreateInstance(t);
            }
            return ConfigHost.O(this, p);
        }

        /// <summary>
        /// <para>Return a unique identifier to represent this connection.</para>
        /// </summary>
        /// 
        /// <returns>
        /// <para>A unique identifier encapsulated in an object to represent this connection.</para>
        /// </returns>
        /// 
        public string GetUserConnectionId() {
            return this.userConnectionId;
        }

        /// <summary>
        /// <para>Returns a function resolver.</para>
        /// </summary>
        /// 
        /// <returns>
        /// <para>A function resolver which allows lookup of functions.</para>
        /// </returns>
        public FunctionResolver CloneFunctionRegistry() {
            // Builds a new FunctionResolver from this connection and the connection-wide registry;
            // the shared registry itself is not returned.
            return new FunctionResolver(this, this.functionResolver);
        }

        public IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement p) {
            // A null statement gets the shared registry itself; any other statement gets a scope
            // from CreateScope.
            if (p == null) {
                return this.functionResolver;
            }
            return this.functionResolver.CreateScope(p);
        }

        /// <summary>
        /// <para>Get the capabilities for the connection.</para>
        /// </summary>
        /// 
        /// <returns>A Capabilities object for the connection.</returns>
        public virtual DataTypeDescriptor GetMetadataAdapter() {
            if (Adapter == null) {
                Adapter = new DefaultMetadataAdapter(this);
            }
            return Adapter;
        }

        /// <summary>
        /// <para>Get the extension of table type for the connection.</para>
        /// </summary>
        ///
        /// <returns>An extension of table type object for the connection.</returns>
        public ITableTypeExtension GetTableTypeExtension() {
            // While extensions is null, as before the first Open, CreateInstance returns null. A
            // call at that point caches the built-in TableTypeProvider for the rest of the
            // object's life.
            if (tableTypeExtension == null) {
                tableTypeExtension = (ITableTypeExtension)this.CreateInstance(typeof(ITableTypeExtension));
                if (tableTypeExtension == null) {
                    tableTypeExtension = new TableTypeProvider();
                }
            }
            return tableTypeExtension;
        }

        /// <summary>
        /// <para>If the Logger doesn't exist yet, it will be created for this connection.</para>
        /// </summary>
        /// 
        /// <returns>
        /// <para>A Logger object for this connection (for logging purposes).</para>
        /// </returns>
        public EvdeFen.Sql.ILogger GetLogger() {
            // With no logger and no sqlNamer this returns null, and LogMessage and its siblings
            // then skip logging.
            if (this.logger == null && sqlNamer != null) {
                this.logger = new CallbackLogger(sqlNamer, this.GetVerbosity());
            }
            return this.logger;
        }

        public ConnectionTypeConverter GetCaseRules() {
            if (caseRules == null) {
                // The culture is copied once, at creation. InitializeConnection sets the Options
                // cultures, so a call before Open fixes the converter to the earlier culture until
                // ResetConnection clears it.
                caseRules = ConnectionTypeConverter.CreateLegacy((IDataContext) this);
                caseRules.SetCulture(Options.GetCulture());
            }
            return caseRules;
        }
        
        public ConnectionTypeConverter GetNamingRules() {
            if (namingRules == null) {
                // Uses the fallback culture, which InitializeConnection sets from the culture
                // property or the CultureName option.
                namingRules = ConnectionTypeConverter.CreateFromOptions((IDataContext) this);
                namingRules.SetCulture(Options.GetFallbackCulture());
            }
            return namingRules;
        }

        public IDiagnostics GetApiProfile() {
            return apiProfile;
        }

        /// <summary>
        /// <para>Register an external function.</para>
        /// </summary>
        /// 
        /// <param name="function">The function to be registered.</param>
        public void RegisterFunction(IFunction function) {
            // Registers on the connection-wide resolver that GetFunctionResolver hands out or
            // scopes.
            this.functionResolver.RegisterLocalFunction(function);
        }

        public EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation() {
            // A new evaluation object is made on each call. The QueryEvaluation option must hold a
            // Type, or the cast throws. Without one, the global NewGeneralEvaluation setting
            // chooses between the two built-in implementations.
            System.Type t = (System.Type) this.GetDbOption(EvdeFen.Sql.DbOptions.QueryEvaluation);
            EvdeFen.Sql.IQueryEvaluation z = t == null ? null : (EvdeFen.Sql.IQueryEvaluation) Activator.CreateInstance(t);
            if (z == null) {
                if (ConfigHost.b.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.NewGeneralEvaluation, false)) {
                    z = new ExtendedQueryEvaluation();
                }
                else {
                    z = new BaseQueryEvaluation();
                }
            }
            z.SetConnection(this);
            return z;
        }

        /// <summary>
        /// Null when no PseudoTableProvider type is configured. Otherwise it is a new instance
        /// bound to this connection, which GetMetadataAccess wraps around the chain.
        /// </summary>
        private ISchemaReader CreatePseudoTableProvider() {
            System.Type t = (System.Type) this.GetDbOption(EvdeFen.Sql.DbOptions.PseudoTableProvider);
            ISchemaReader z = t == null ? null : (ISchemaReader) Activator.CreateInstance(t);
            if (t != null) {
                z.SetConnection(this);
            }
            return z;
        }

        public ITransformListener GetSessionState() {
            return this.sessionState;
        }

        public void SetSessionState(ITransformListener p) {
            this.sessionState = p;
        }

        public void SetDatabaseLocation(string p) {
            this.databaseLocation = p;
        }

        public string GetTemporaryPath() {
            return this.temporaryPath;
        }

        public void SetTemporaryPath(string p) {
            this.temporaryPath = p;
        }

        public void SetAuthOptions(ITokenSource p) {
            this.authOptions = p;
        }

        public ITokenSource GetAuthOptions() {
            return this.authOptions;
        }

        /// <summary>
        /// <para>Get the configurable for the connection.</para>
        /// </summary>
        /// 
        /// <returns>A configurable object for the connection.</returns>
        public INamedLocks GetServiceRegistry() {
            if (this.serviceRegistry == null) {
                // Created with whatever GetLogger returns at that moment, possibly null.
                this.serviceRegistry = new StatementCache(this.GetLogger());
            }
            return this.serviceRegistry;
        }


        public SourceDataTimeFormats GetTimeFormats() {
            if (timeFormats == null) {
                // Built once from provider options. The datetime format defaults to SqlValue's
                // default, and the date and time formats default to null.
                string t = this.GetStringOption(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMATS.DateTimeFormat);
                string z = this.GetStringOption(DbOptions.SourceDateStringFormat, null);
                string aa = this.GetStringOption(DbOptions.SourceTimeStringFormat, null);
                timeFormats = new SourceDataTimeFormats(t, z, aa);
            }
            return timeFormats;
        }

        public FormulaEvaluationContext GetFormulaContext() {
			if (formulaContext == null) {
				// Created on first use with null for both extra arguments and reused afterwards.
				formulaContext = new ProviderFormulaContext(this , null , null);
			}
			return formulaContext;
		}

        public NormalizationOption GetNormalization() {
            // The NormalizationOptions option is cast to string[], so a value of another type
            // throws InvalidCastException.
            return NormalizationOption.BuildNormalizationOption((string[]) this.GetDbOption(DbOptions.NormalizationOptions));
        }

        public IFormulaBuilder GetFormulaBuilder() {
            return FormulaBuilder2.Instance;
        }

        internal ProviderConnection2.ConnectionSettings GetSettings2() {
            // Loads the settings first, so callers always receive a loaded snapshot.
            Settings.LoadSettings(this);
            return this.Settings;
        }

        public CacheManager GetBatchScheduler() {
            return this.Handler;
        }

        internal RebuildOptions GetRebuildOptions() {
            if (this.rebuildOptions == null) {
                // Starts from a clone, so later edits never touch the shared SQLite defaults. Both
                // quotes must be set: with "[" and "]" the pattern becomes "[{0}]". The result is
                // cached for the object's lifetime.
                this.rebuildOptions = RebuildOptions.SQLite.Clone();
                string t = this.GetStringOption(DbOptions.IdentifierOpenQuote, null);
                string z = this.GetStringOption(DbOptions.IdentifierCloseQuote, null);
                if (t != null && z != null) {
                    this.rebuildOptions.SetIdentifierQuotePattern(t + "{0}" + z);
                }
            }
            return this.rebuildOptions;
        }

        internal int GetTimeoutSeconds() {
            // 15 remains the answer whenever BoolParser.n throws on the Timeout property.
            int t = 15;
            try {
                t = BoolParser.n(this.GetStringProperty("Timeout"));
            }
            catch (Exception) {
            }
            return t;
        }

        /// <summary>
        /// Never returns null. A Location that StringUtil2.ge accepts, or a null from
        /// StringUtil2.QB, yields an empty string. A value whose StringUtil2.Qe result matches
        /// "file" first goes through StringUtil2.w.
        /// </summary>
        public string GetLocation() {
            string t = this.GetConnectionProperty("Location");
            if (StringUtil2.ge(t)) {
                return "";
            }
            string z = StringUtil2.Qe(t);
            if (StringUtil2.ch("file", z)) {
                t = StringUtil2.w(t);
            }
            t = StringUtil2.QB(t);
            if (t != null) {
                return t;
            }
            return "";
        }

        public string GetUserDefinedViewsPath() {
            // The UserDefinedViews property wins. When StringUtil2.ge accepts it,
            // UserDefinedViews.json is combined with the location through StringUtil2.k. When ge
            // also accepts the location, the path stays null and is looked up again on the next
            // call.
            if (userDefinedViewsPath == null) {
                userDefinedViewsPath = this.GetConnectionProperty("UserDefinedViews");
                if (StringUtil2.ge(userDefinedViewsPath)) {
                    string t = this.GetLocation();
                    if (StringUtil2.ge(t)) {
                        userDefinedViewsPath = null;
                    }
                    else {
                        userDefinedViewsPath = StringUtil2.k(t, "UserDefinedViews.json");
                    }
                }
            }
            return userDefinedViewsPath;
        }

        public bool IsPassthroughEnabled() {
            Settings.LoadSettings(this);
            // An unset or unparsable passthrough property counts as disabled.
            return Settings.QueryPassthroughEnabled.HasValue && Settings.QueryPassthroughEnabled.Value;
        }

        public int GetVerbosity() {
            Settings.LoadSettings(this);
            // Verbosity defaults to 1 when neither the environment variable nor the property gives
            // a number.
            if (Settings.Verbosity.HasValue) {
                return Settings.Verbosity.Value;
            }
            return 1;
        }

        public bool IsTelemetryDisabled() {
            Settings.LoadSettings(this);
            // Reads the snapshot's Offline value; unset counts as false.
            return Settings.Offline.HasValue && Settings.Offline.Value;
        }

        public global::SqlFunctions.ConnectionSettings GetSession() {
            // global:: selects the namespace-level ConnectionSettings, not the nested class, and a
            // new wrapper is built on each call.
            return new global::SqlFunctions.ConnectionSettings(this);
        }


        /// <summary>
        /// Maps a requested interface type to its extension slot. Unknown types, and calls while
        /// extensions is null, give null. IColumnNames is not mapped here; GetCapabilitiesExtension
        /// returns that one.
        /// </summary>
        public object CreateInstance(System.Type p) {
            if (extensions == null) {
                return null;
            }
            if (p == typeof(IDataTypeExtension)) {
                return extensions.DataTypeExtension;
            }
            if (p == typeof(IProviderOptionsExtension)) {
                return extensions.ProviderOptionsExtension;
            }
            if (p == typeof(IFunctionResolver)) {
                return extensions.FunctionResolverExtension;
            }
            if (p == typeof(IColumnProvider)) {
                return extensions.BulkInfoExtension;
            }
            if (p == typeof(ITableTypeExtension)) {
                return extensions.TableTypeExtension;
            }
            return null;
        }

        /// <summary>
        /// invalidate the caching database
        /// </summary>
        public void Reset() {
            // With cachemetadata on and the new cache (the default), or with cachemetadata off,
            // the first MetadataCacheContext in the chain is committed. With cachemetadata on and
            // UseNewMetadataCache false, each old-style cache layer in the chain is visited
            // instead.
            if (this.GetBoolOption("cachemetadata", false)) {
                if (this.GetBoolOption("UseNewMetadataCache", true)) {
                    ISchemaSink t = this.GetMetadataCacheManager();
                    if (t != null) {
                        t.Commit();
                    }
                }
                else {
                    // Calling GetMetadataAccess here builds the chain if it does not exist yet.
                    for (IDataAccess z = this.GetMetadataAccess(); z != null; z = z.GetNext()) {
                        if (z is MetadataTableCache) {
                            ((MetadataTableCache)z).WS();
                        }
                        else if (z is MetaCacheDataAccess) {
                            ((MetaCacheDataAccess)z).EnsureSystemTables();
                        }
                    }
                }
            }
            else {
                ISchemaSink aa = this.GetMetadataCacheManager();
                if (aa != null) {
                    aa.Commit();
                }
            }
        }

        /// <summary>
        /// invalidate a schema object
        /// </summary>
        public void RegisterAlias(string catalog, string schema, string table) {
            // Catalog or schema arguments that StringUtil2.ge accepts are replaced by the current
            // names before the invalidation target is built.
            string aa = StringUtil2.ge(catalog) ? this.GetCatalogName() : catalog;
            string ab = StringUtil2.ge(schema) ? this.GetSchemaName() : schema;
            if (this.GetBoolOption("cachemetadata", false)) {
                if (this.GetBoolOption("UseNewMetadataCache", true)) {
                    ISchemaSink ac = this.GetMetadataCacheManager();
                    if (ac != null) {
                        ac.AcceptTarget(new EvdeFen.Sql.SqlTable(aa, ab, table));
                    }
                }
                else {
                    // Old-style caches drop the Columns and Indexes entries for the table. A
                    // GetNext failure ends the walk quietly instead of aborting the invalidation.
                    IDataAccess ac = this.GetMetadataAccess();
                    while (ac != null) {
                        if (ac is MetadataTableCache) {
                            ((MetadataTableCache)ac).j(CacheMetadataKind.Columns, aa, ab, table);
                            ((MetadataTableCache)ac).j(CacheMetadataKind.Indexes, aa, ab, table);
                        }
                        else if (ac is MetaCacheDataAccess) {
                            ((MetaCacheDataAccess)ac).ClearCacheEntries("sys_tablecolumns", aa, ab, table);
                            ((MetaCacheDataAccess)ac).ClearCacheEntries("sys_indexes", aa, ab, table);
                        }
                        try {
                            ac = ac.GetNext();
                        }
                        catch (Exception) {
                            ac = null;
                        }
                    }
                }
            }
            else {
                ISchemaSink ad = this.GetMetadataCacheManager();
                if (ad != null) {
                    ad.AcceptTarget(new EvdeFen.Sql.SqlTable(aa, ab, table));
                }
            }
        }

        /// <summary>
        /// the cache metadata object.
        /// </summary>
        public ISchemaSink GetMetadataCacheManager() {
            // Returns the cache of the first MetadataCacheContext in the chain, or null when there
            // is none, as on real databases without ForceMetadataCache.
            for (IDataAccess t = this.GetMetadataAccess(); t != null; t = t.GetNext()) {
                if (t is MetadataCacheContext) {
                    return ((MetadataCacheContext)t).GetMetaCache();
                }
            }
            return null;
        }

        /// <summary>
        /// Null before LoadExtensions or when no data-type extension is configured.
        /// </summary>
        public IDataTypeExtension GetDataTypeExtension() {
            if (extensions == null) {
                return null;
            }
            return extensions.DataTypeExtension;
        }

        /// <summary>
        /// Null before LoadExtensions or when no bulk-info extension is configured.
        /// </summary>
        public IColumnProvider GetBulkInfoExtension() {
            if (extensions == null) {
                return null;
            }
            return extensions.BulkInfoExtension;
        }

        /// <summary>
        /// Null before LoadExtensions or when no capabilities extension is configured.
        /// </summary>
        public IColumnNames GetCapabilitiesExtension() {
            if (extensions == null) {
                return null;
            }
            return extensions.CapabilitiesExtension;
        }

        internal string GetSchemaLocation() {
            // Providers with multiple schemas share one location. Otherwise, a null schema, or one
            // that StringHelper.n matches to QueryRewriter.Lv, also uses the location itself. Any
            // other schema gets the location combined with the schema name through StringUtil2.a.
            if (this.IsOptionEnabled(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
                return this.GetLocation();
            }
            string t = this.GetSchemaName();
            if (t == null || StringHelper.n(t, QueryRewriter.Lv(this))) {
                return this.GetLocation();
            }
            return StringUtil2.a(this.GetLocation(), t, false);
        }

        internal string GetProfileSchema() {
            // Returns "" unless AllowMultipleSchemas is on. The schema property wins; otherwise
            // the profile property is used. When StringUtil2.k matches the profile against
            // ".apip", the schema is derived through StringUtil2.v and StringUtil2.oT, falling
            // back to the raw profile on failure.
            if (!this.IsOptionEnabled(EvdeFen.Sql.DbOptions.AllowMultipleSchemas)) {
                return "";
            }
            string t = this.GetConnectionProperty("schema");
            if (t == null || t.Length <= 0) {
                string z = this.GetConnectionProperty("profile");
                if (StringUtil2.k(z, ".apip", true)) {
                    try {
                        t = StringUtil2.oT(StringUtil2.v(z), ".apip", "");
                    }
                    catch (Exception) {
                        t = z;
                    }
                }
                else {
                    t = z;
                }
            }
            return t;
        }

        /// <summary>
        /// Returns "" rather than null when Settings holds no log file, whether from the
        /// EVDEFEN_LOG_FILE variable or the Logfile property.
        /// </summary>
        internal string GetLogFilePath() {
            Settings.LoadSettings(this);
            if (Settings.LogFile != null) {
                return Settings.LogFile;
            }
            return "";
        }

        public string GetLogModules() {
            Settings.LoadSettings(this);
            if (Settings.LogModules != null) {
                return Settings.LogModules;
            }
            return "";
        }

        internal bool IsUpperCaseIdentifiers() {
            // Reads the property directly rather than through Settings, so it reflects a change
            // before Settings reloads.
            return this.GetBoolOption("UpperCaseIdentifiers", false);
        }

        internal void ApplySettingsProperties() {
            // Property bags are applied in the order other, applicationsettings, profilesettings,
            // so a key in a later bag is stored after the same key from an earlier one. Each value
            // is cast to string, so a non-string bag throws InvalidCastException.
            if (this.Properties.ContainsKey("other")) {
                this.ApplyPropertyBag((string)this.Properties.Get("other"));
            }
            if (this.Properties.ContainsKey("applicationsettings")) {
                this.ApplyPropertyBag((string)this.Properties.Get("applicationsettings"));
            }
            if (this.Properties.ContainsKey("profilesettings")) {
                this.ApplyPropertyBag((string)this.Properties.Get("profilesettings"));
            }
        }

        internal void ApplyPropertyBag(string p) {
            // Each pair goes through StoreProperty, so names are normalized, catalog and schema
            // aliasing applies and Settings is marked stale.
            SynchronizedHashtable t = QueryRewriter.e(p);
            ItemEnumerator z = t.GetKeyReader();
            while (z.lA()) {
                string aa = (string)z.lV();
                this.StoreProperty(aa, (string)t.GetValue((object)aa));
            }
        }

        internal string GetSessionId() {
            return this.sessionId;
        }

        public void LogEnvironmentVariable(string p) {
            // Nothing is logged when StringUtil2.ge accepts the value from QueryRewriter.X.
            string t = QueryRewriter.X(p, null, null);
            if (!StringUtil2.ge(t)) {
                this.LogMessage(LocalizedMessages2.Format("Environment Variable: {0}={1}", new object[]{p, t}), 1, "INFO", "Connec");
            }
        }

        public string GetVersion() {
            ProviderConnection2.ConnectionStringBuilder t = new ProviderConnection2.ConnectionStringBuilder(this);
            // 8193 is 8192 + 1: keys sorted and non-string values skipped, with no masking, so
            // sensitive values appear in full. GetCacheSettings passes this string to
            // ReplicationOptions.Create.
            int z = 8193;
            t.SetOptions(z);
            return t.Build2();
        }

        public string GetConnectionString() {
            return this.BuildMaskedConnectionString(null);
        }

        /// <summary>
        /// <para>Builds the connection string.</para>
        /// </summary>
        ///
        /// <param name="connectionString">The connection string to mask, or null for the connection properties.</param>
        ///
        /// <returns>The connection string from the connection properties.</returns>
        ///
        public string BuildMaskedConnectionString(string connectionString) {
            // HideConnectionStringInLog replaces the whole string with fixed text before anything
            // is built.
            if (this.GetBoolOption("HideConnectionStringInLog", false)) {
                return "***connection string masked***";
            }
            bool t = this.GetBoolOption("MaskSensitiveConnectionProperties", true);
            // 8449 is 8192 + 256 + 1: keys sorted, non-string values skipped and names starting
            // with "_" left out. Masking, on by default, adds 32, 16, 1024 and 4096 for a total of
            // 13617. Sensitive and masked-value properties then read "*****", and license and
            // hidden properties are omitted.
            int z = 8449;
            if (t) {
                z |= 32;
                z |= 16;
                z |= 1024;
                z |= 4096;
            }
            ProviderConnection2.ConnectionStringBuilder aa;
            // A null argument renders the live property table; a string is parsed into a separate
            // table first.
            if (connectionString == null) {
                aa = new ProviderConnection2.ConnectionStringBuilder(this);
            }
            else {
                aa = new ProviderConnection2.ConnectionStringBuilder(this, connectionString);
            }
            aa.SetOptions(z);
            return aa.Build2();
        }

        public string GetOAuthConnectionString() {
            ProviderConnection2.ConnectionStringBuilder t = new ProviderConnection2.ConnectionStringBuilder(this);
            // 2817 is 2048 + 512 + 256 + 1: keys sorted, with private, cache-key and OAuth
            // properties left out. Bit 8192 is not set, so a non-string value appears as its hash
            // code.
            int z = 2817;
            t.SetOptions(z);
            // With initiateoauth OFF, each key from ConnectionDefaults.d is forced into the output
            // even when a filter bit would drop it.
            if (StringUtil2.ch("OFF", this.GetConnectionProperty("initiateoauth"))) {
                string[] aa = ConnectionDefaults.d();
                foreach (string ab in aa) {
                    t.ForceKey(ab);
                }
            }
            return t.Build2();
        }

        public string GetDefaultLocation() {
            // Delegates to the cache manager's file path; _defaultlocation takes the directory of
            // this value.
            return this.Handler.ResolveCacheFilePath();
        }

		/// <summary>
		/// Tables come first and views after, each from its own QueryTableInfos pass. IsNew false
		/// means neither pass makes the final i() call, and every failure is rewrapped.
		/// </summary>
		public TableInfoCollection GetTablesAndViews(string p, string t, string z, bool aa) {
			ExecutionFlags ab = new ExecutionFlags();
			ab.IsEnabled = this.GetBoolOptionFor(DbOptions.ExpandCatalogSchemas, true);
			ab.IsVisible = aa;
			ab.IsNew = false;
			try {
				TableInfoCollection ae = new TableInfoCollection();
				ae.P(this.GetTableTypeInfos(p, t, z, ab));
				ae.P(this.GetViewTypeInfos(p, t, z, ab));
				return ae;
			}
			catch (Exception ad) {
				throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ad), ad);
			}
		}

        /// <summary>
        /// <para>This method is called to retrieve the value stored in a specified attribute as an Object.</para>
        /// </summary>
        /// 
        /// <param name="attribute">The enumeration value that identifies the attribute to retrieve.</param> 
        /// 
        /// <returns>
        /// <para>The value of the specified attribute as an object or null if the attribute has never been set.</para>
        /// </returns>
        /// 
        public object GetDbOption(EvdeFen.Sql.DbOptions attribute) {
            // A loaded ProviderOptionsExtension fully replaces the global configuration: its
            // answer is returned even when null, and ConfigHost.b is not consulted.
            if (extensions != null) {
                IProviderOptionsExtension z = extensions.ProviderOptionsExtension;
                if (z != null) {
                    return z.GetConfig(attribute);
                }
            }
            return ConfigHost.b.GetConfigAsObject(attribute);
        }

        public string GetOptionString(EvdeFen.Sql.DbOptions p) {
            return this.GetStringOption(p, "");
        }

        /// <summary>
        /// A string[] option is joined through StringUtil2.oa with ","; any other type gives t.
        /// </summary>
        public string GetStringOption(EvdeFen.Sql.DbOptions p, string t) {
            object z = this.GetDbOption(p);
            if (z is string) {
                return (string)z;
            }
            if (z is string[]) {
                return StringUtil2.oa(",", (string[])z, true);
            }
            return t;
        }

        /// <summary>
        /// An option that is not a string[] gives an empty array, never null.
        /// </summary>
        public string[] GetOptionStringArray(EvdeFen.Sql.DbOptions p) {
            return this.GetStringArrayOption(p, new string[0]);
        }

        public string[] GetStringArrayOption(EvdeFen.Sql.DbOptions p, string[] t) {
            object z = this.GetDbOption(p);
            if (z is string[]) {
                return (string[])z;
            }
            return t;
        }

        public bool IsOptionEnabled(EvdeFen.Sql.DbOptions p) {
            return this.GetBoolOptionFor(p, false);
        }

        /// <summary>
        /// Only a boxed bool counts; a string value such as "true" returns t.
        /// </summary>
        public bool GetBoolOptionFor(EvdeFen.Sql.DbOptions p, bool t) {
            object z = this.GetDbOption(p);
            if (z is bool) {
                return (bool)z;
            }
            return t;
        }

        /// <summary>
        /// Only a boxed int counts; a long, or text such as "5", returns t.
        /// </summary>
        public int GetIntOptionFor(EvdeFen.Sql.DbOptions p, int t) {
            object z = this.GetDbOption(p);
            if (z is int) {
                return (int)z;
            }
            return t;
        }

        public object GetOption(EvdeFen.Sql.DbOptions p) {
            return this.GetDbOption(p);
        }

        /// <summary>
        /// A null option gives t; any other value is returned as it is.
        /// </summary>
        public object GetOptionValueOrDefault(EvdeFen.Sql.DbOptions p, object t) {
            object z = this.GetDbOption(p);
            if (z == null) {
                return t;
            }
            return z;
        }

        public bool IsFeatureEnabled(string p) {
            // Double-checked initialization: the outer check skips the lock once the set is built,
            // and the inner check stops a second thread from rebuilding it. The new table is
            // assigned to featureFlags only after it has been filled.
            if (featureFlags == null) {
                lock (featureLock) {
                    if (featureFlags == null) {
                        TypedHashtable<string, bool> t = new TypedHashtable<string, bool>();
                        string[] z = StringUtil2.a(ConnectionDefaults.f(), true, ",", true);
                        if (z != null) {
                            string[] aa = z;
                            foreach (string ab in aa) {
                                t.Put(ab, true);
                            }
                        }
                        featureFlags = t;
                    }
                }
            }
            return featureFlags.ContainsKey(p);
        }

        public ProviderConnection2 GetEngineMode() {
            return this;
        }

        /// <summary>
        ///<para>Returns a batch operation executor for this connection.</para>
        ///</summary>
        ///
        ///<param name="sql">the SQL statement</param>
        ///
        ///<returns>
        ///<para>A Batch operation executor.</para>
        ///</returns>
        public IBatchOperationMgr CreateBatchOperation(EvdeFen.Sql.SqlStatement sql) {
            // The readonly property rejects every batch operation before any manager is built.
            if (this.GetBoolOption("readonly", false)) {
                throw ErrorFactory2.d("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
            }
            IBatchOperationMgr t;
            // BatchOperationMode "General" always uses BatchOperationManager. Otherwise, the bulk
            // keyword for the statement kind picks MemoryBatchManager, and its absence picks
            // BatchExecutor. Example: an insert with BULK_INSERT among the keywords gets
            // MemoryBatchManager; an update without BULK_UPDATE gets BatchExecutor.
            if (StringUtil2.ch("General", this.GetOptionString(EvdeFen.Sql.DbOptions.BatchOperationMode))) {
                t = new BatchOperationManager(this);
            }
            else {
                string[] z = this.GetBulkOperationKeywords(sql);
                bool aa = false;
                if (z != null && z.Length > 0) {
                    if (sql is EvdeFen.Sql.SqlInsertStatement) {
                        if (StringUtil2.cY(z, "BULK_INSERT")) {
                            aa = true;
                        }
                    }
                    else if (sql is EvdeFen.Sql.SqlUpdateStatement) {
                        if (StringUtil2.cY(z, "BULK_UPDATE")) {
                            aa = true;
                        }
                    }
                    else if (sql is EvdeFen.Sql.SqlDeleteStatement) {
                        if (StringUtil2.cY(z, "BULK_DELETE")) {
                            aa = true;
                        }
                    }
                    else if (sql is EvdeFen.Sql.SqlUpsertStatement && StringUtil2.cY(z, "BULK_UPSERT")) {
                        aa = true;
                    }
                }
                if (aa) {
                    t = new MemoryBatchManager(this);
                }
                else {
                    t = new BatchExecutor(this);
                }
            }
            // Managers implementing IPageSizer get page sizes for keys 1 and 2 from
            // BatchValidator.GetBatchFlags.
            if (t is IPageSizer) {
                ((IPageSizer)t).SetPageSize(1, BatchValidator.GetBatchFlags(this, 1));
                ((IPageSizer)t).SetPageSize(2, BatchValidator.GetBatchFlags(this, 2));
            }
            return t;
        }

        /// <summary>
        /// With a capabilities extension, the keywords come from it per target table, and a
        /// statement without a table gives null, which CreateBatchOperation treats as no keywords.
        /// Without one, they come from the process-wide feature flags.
        /// </summary>
        public string[] GetBulkOperationKeywords(EvdeFen.Sql.SqlStatement p) {
            string[] t = null;
            IColumnNames z = this.GetCapabilitiesExtension();
            if (z != null) {
                if (p != null && p.GetTable() != null) {
                    EvdeFen.Sql.SqlTable aa = p.GetTable();
                    string ab = aa.GetCatalog();
                    // When StringUtil2.ge accepts the table's catalog or schema, the value of the
                    // connection property named by the CatalogProperty or SchemaProperty option is
                    // used, if that option is set.
                    if (StringUtil2.ge(ab)) {
                        string ac = this.GetStringOption(EvdeFen.Sql.DbOptions.CatalogProperty, null);
                        if (!StringUtil2.ge(ac)) {
                            ab = this.GetConnectionProperty(ac);
                        }
                    }
                    string ad = aa.GetSchema();
                    if (StringUtil2.ge(ad)) {
                        string ae = this.GetStringOption(EvdeFen.Sql.DbOptions.SchemaProperty, null);
                        if (!StringUtil2.ge(ae)) {
                            ad = this.GetConnectionProperty(ae);
                        }
                    }
                    t = z.GetNames(ab, ad, aa.GetName());
                }
            }
            else {
                ItemList<string> af = new ItemList<string>();
                if (this.IsFeatureEnabled("bulkinsert")) {
                    af.Add("BULK_INSERT");
                }
                if (this.IsFeatureEnabled("bulkupdate")) {
                    af.Add("BULK_UPDATE");
                }
                if (this.IsFeatureEnabled("bulkdelete")) {
                    af.Add("BULK_DELETE");
                }
                if (this.IsFeatureEnabled("bulkupsert")) {
                    af.Add("BULK_UPSERT");
                }
                t = af.n();
            }
            return t;
        }

        /// <summary>
        /// <para>Gets the permissions exists in the connection. </para>
        /// </summary>
        /// 
        /// <returns> Returns the provider permission as an integer value.</returns>
        public uint GetHandle() {
            return permissions;
        }

        /// <summary>
        /// <para>Checks if the provider has a specific permission.</para>
        /// </summary>
        ///
        /// <param name="permissionCodes">The codes for provider permissions to check against.</param>
        ///
        /// <returns> Returns true if the provider has a specific permission. Otherwise returns false.</returns>
        ///
        public bool HasPermission(uint permissionCodes) {
            // True when any bit overlaps, not all. Example: permissions 0b0110 and codes 0b0011
            // share bit 0b0010, so the result is true. A code of 0 always gives false.
            return (permissions & permissionCodes) != 0L;
        }

        /// <summary>
        /// <para>Checks if capabilities is allowed based on the list of Denied capabilities.</para>
        /// </summary>
        /// 
        /// <param name="p">
        /// <para>The comma-separated list in which contains the capabilities that are to be denied.</para>
        /// </param>
        /// 
        /// <param name="t">
        /// <para>The name of the provider's supported operation to deny.</para>
        /// </param>
        public void CheckPermissions(string p, string t) {
            // A null list allows everything. Each comma-separated name is mapped through
            // QueryRewriter.MM, with AllFlags as the second argument. The first name with no
            // overlapping permission bit throws an error that names t, not that name.
            if (p != null) {
                string[] z = StringUtil2.SG(p, ",");
                foreach (string aa in z) {
                    uint ab = QueryRewriter.MM(aa, CacheOperations.AllFlags);
                    if (!this.HasPermission(ab)) {
                        throw ErrorFactory2.d("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[]{t});
                    }
                }
            }
        }

        /// <summary>
        /// <para>Returns the Comma Seprated list of KeyWords.</para>
        /// </summary>
        /// 
        /// <returns>The Comma seprated list of Keywords.</returns>
        internal string GetSqlKeywords() {
            string t = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
            // With QueryPassthrough on, the global SQLKeywords setting replaces the built-in list,
            // which then serves only as its fallback.
            if (this.IsPassthroughEnabled()) {
                t = ConfigHost.b.GetConfigAsString(EvdeFen.Sql.DbOptions.SQLKeywords, t);
            }
            return t;
        }

        /// <summary>
        /// Used in case of API call to show Api call column. 
        /// </summary>
        ///
        internal ColumnInfoCollection GetExtensionColumns() {
            // Loaded at most once per object while ShowAPICallColumn is on. A missing or empty
            // sys_extensionColumns.rsd leaves the field null, so the next call searches again.
            if (this.GetBoolOption("ShowAPICallColumn", false) && this.extensionColumns == null) {
                MetadataCacheManager t = new MetadataCacheManager(this, null);
                SchemaLocation z = t.FindFile("sys_extensionColumns.rsd");
                if (z != null) {
                    ItemList<DataRow2> aa = t.LoadFileObjects(z);
                    if (aa.CM() > 0) {
                        this.extensionColumns = SqlMetadataHelpers.ParseColumnInfos(aa, this);
                    }
                }
            }
            return this.extensionColumns;
        }

        /// <summary>
        /// <para>Get a result set that contains the columns for the table/view specified.</para>
        /// </summary>
        /// <param name="catalog">The catalog name.</param>
        /// <param name="schema">The schema name.</param>
        /// <param name="table">The table name.</param>
        /// <param name="aa">If true addditional column attributes will be returned for Catalog, Schema and Table</param>
        /// <param name="ab">If true Catalog, Schema and Table plus addditional attributes will be return</param> 
        internal ColumnInfoCollection QueryColumnSet(string catalog, string schema, string table, bool aa, bool ab) {
            // aa and ab become IsReady and IsActive, so false adds the 1001 or 1002 filter.
            // IsValid false means no expansion over tables, and every failure is rewrapped.
            TransactionFlags ac = new TransactionFlags();
            ac.IsValid = false;
            ac.IsReady = aa;
            ac.IsActive = ab;
            try {
                return new ColumnInfoCollection(this.QueryColumns(catalog, schema, table, ac));
            }
            catch (Exception ad) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ad), ad);
            }
        }

        /// <summary>
        /// <para>Get a result set that contains the procedures for the specified catlogs and/or schemas.</para>
        /// </summary>
        /// <param name="catalog">The catalog name.</param>
        /// <param name="schema">The schema name.</param>
        /// <param name="procedure">The stored procedure name.</param>
        /// <param name="aa">If true addditional attributes will be returned for Catalog, Schema and Procedure</param>
        internal ProcedureInfoCollection QueryProcedures(string catalog, string schema, string procedure, bool aa) {
            // UseIndex follows aa, UseCache stays off, and the global SortProcedures setting
            // decides IsFrozen, the final i() call.
            CacheFlags ab = new CacheFlags();
            ab.UseCache = false;
            ab.UseIndex = aa;
            ab.IsFrozen = ConfigHost.b.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SortProcedures, true);
            try {
                return new ProcedureInfoCollection(this.ReadProcedureInfos(catalog, schema, procedure, ab));
            }
            catch (Exception ad) {
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ad), ad);
            }
        }

        protected internal string GetCacheCatalog() {
            // Returns null unless StringUtil2.ge rejects the cachecatalog value; GetCacheSchema
            // applies the same rule to cacheschema.
            string t = this.GetConnectionProperty("cachecatalog");
            if (!StringUtil2.ge(t)) {
                return t;
            }
            return null;
        }

        protected internal string GetCacheSchema() {
            string t = this.GetConnectionProperty("cacheschema");
            if (!StringUtil2.ge(t)) {
                return t;
            }
            return null;
        }

        /// <summary>
        /// Teardown runs in this order: telemetry, evaluator, cache manager, statement cache,
        /// metadata chain, cache data accesses, API profile dump, user slots, then fields.
        /// Replacing Properties means Close2 forgets every connection property, so Open afterwards
        /// needs them set again. extensions, apiProfile, tokenStore and dialect are not cleared.
        /// </summary>
        internal void ResetConnection() {
            if (!this.GetSession().TelemetryDisabled()) {
                TelemetryReporter t = ConnectionDefaults.e();
                if (t != null) {
                    t.Send(this, 3);
                }
            }
            this.GetEvaluator().Reset();
            this.Handler.CloseConnections();
            // Emptied, not dropped, so later GetServiceRegistry calls reuse the same
            // StatementCache.
            if (this.serviceRegistry != null) {
                this.serviceRegistry.ClearAll();
            }
            // The metadata chain is closed only when its outermost layer implements ISupportClose.
            if (this.metadataAccess is ISupportClose) {
                ((ISupportClose) this.metadataAccess).Close();
            }
            if (this.dataAccessFactory != null) {
                this.dataAccessFactory.DisconnectAll();
            }
            if (this.apiProfile != null) {
                this.apiProfile.Dump();
            }
            IteratorPageRequest.ClearUserSlots(this);
            // From here on the connection reads as closed and every lazily built helper is rebuilt
            // on demand.
            this.Properties = new TypedHashtable<string, object>();
            this.isOpen = false;
            this.baseAccess = null;
            this.metadataAccess = null;
            this.caseRules = null;
            this.namingRules = null;
            this.dataAccessFactory = null;
            // Every permission bit is set again, matching a newly constructed connection.
            this.permissions = uint.MaxValue;
            this.Adapter = null;
            this.currentCatalog = null;
            this.currentSchema = null;
            this.userDefinedViewsPath = null;
            this.hiddenProperties = null;
        }

        public virtual IParserFactory GetParserFactory() {
            return new CommandBuilder();
        }

        /// <summary>
        /// A location whose StringUtil2.Qe result matches "http" is left untouched and not even
        /// stored again.
        /// </summary>
        internal void ResolveLocation() {
            string t = this.GetLocation();
            string z = StringUtil2.Qe(t);
            if (StringUtil2.ch("http", z)) {
                return;
            }
            bool aa = false;
            // When the location equals the configured DefaultLocation and StringUtil2.e rejects
            // it, StringUtil2.m is tried on the default. A failure clears the location to an empty
            // string before it is stored.
            string ab = ConnectionDefaults.Q("DefaultLocation");
            ab = StringUtil2.QB(ab);
            if (!StringUtil2.ge(t) && t.Equals(ab)) {
                aa = true;
            }
            if (aa && !StringUtil2.e(t)) {
                try {
                    StringUtil2.m(ab);
                }
                catch (Exception) {
                    t = "";
                }
            }
            this.StoreProperty("Location", t);
            string ac = this.GetSchemaLocation();
            // With multiple schemas, and a schema location that StringUtil2.co does not match to
            // the location, the schema location is used instead in the last step.
            bool ad = this.IsOptionEnabled(EvdeFen.Sql.DbOptions.AllowMultipleSchemas) && !StringUtil2.co(ac, t);
            if (!StringUtil2.ge(t)) {
                string ae = StringUtil2.gQ(ad ? ac : t);
                if (!StringUtil2.e(ae)) {
                    if (aa) {
                        StringUtil2.m(ae);
                    }
                }
            }
        }

        /// <summary>
        /// A QueryPassthrough setting conflicts with an existing views file, and Open fails with
        /// the file path in the message.
        /// </summary>
        internal void ValidatePassthrough() {
            string t = this.GetUserDefinedViewsPath();
            if (t != null && StringUtil2.e(t) && this.IsPassthroughEnabled()) {
                throw ErrorFactory2.d("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", new object[]{t});
            }
        }

        /// <summary>
        /// Order matters. Extensions load first because GetDbOption consults
        /// ProviderOptionsExtension, so every later option read sees it. Property bags merge before
        /// the FIPS, culture and location reads. ResolveLocation precedes ValidatePassthrough
        /// because the views path derives from Location. LoadPermissions precedes InitializeLogger,
        /// so a denied log-file write stops Open before a file logger exists. isOpen is set last.
        /// </summary>
        private void InitializeConnection() {
            this.LoadExtensions();
            this.ApplySettingsProperties();
            if (this.GetBoolOption("EnableFIPSMode", false)) {
                ConnectionDefaults.H();
            }
            // Cultures are fixed here, before anything builds the converters that copy them.
            this.Options.SetCulture(this.GetClientCulture());
            this.Options.SetFallbackCulture(this.GetDataCulture());
            this.ResolveLocation();
            this.ValidatePassthrough();
            // Runtime settings overwrite merged bag values through StoreProperty. Dynamic
            // properties afterwards only fill names that are still missing.
            this.LoadRuntimeSettings();
            this.LoadDynamicProperties();
            if (tokenStoreFactory != null) {
                string t = this.GetStringProperty("TokenStoreContext");
                if (StringUtil2.ge(t)) {
                    t = GetExternalTokenContext();
                }
                this.tokenStore = tokenStoreFactory.CreateStore(t);
            }
            else {
                this.tokenStore = CreateDefaultTokenStore();
            }
            // The cache manager and function registry are initialized only after every property
            // source is merged.
            this.Handler.Initialize();
            this.functionResolver.Initialize();
            // The dialect cached here is what GetDialect returns while the connection is open.
            this.dialect = this.CreateDialect();
            this.LoadPermissions();
            this.ApplyValueModes();
            // The logger is rebuilt only now, so log lines written earlier in Open, such as
            // extension load failures, go to whatever logger existed before.
            this.InitializeLogger();
            this.RegisterFileProtection();
            // A base access creation failure is only logged here. ConnectTransport below tries
            // again and does throw.
            this.EnsureBaseAccess();
            // TransportConnectOnOpen defaults to true. When it is off, the base access may exist
            // but is not connected.
            if (this.GetBoolOption("TransportConnectOnOpen", true)) {
                this.ConnectTransport();
            }
            // Catalog and schema context is settled while isOpen is still false, so GetCatalogName
            // may use its closed-state fallbacks here.
            this.InitializeContext();
            this.ApplyCustomFunctions();
            this.LoadApiProfile();
            // Reached only when every earlier step succeeded.
            this.isOpen = true;
        }

        public void StoreProperty(string p, object t) {
            // The stored key is StringUtil2.gI of the name with all whitespace removed. A null
            // value stores nothing and removes nothing, but still marks Settings stale for
            // ordinary names.
            string z = StringUtil2.gI(p);
            z = this.whitespacePattern.Replace(z, string.Empty);
            if (t != null) {
                string aa = this.GetOptionString(EvdeFen.Sql.DbOptions.CatalogProperty);
                string ab = this.GetOptionString(EvdeFen.Sql.DbOptions.SchemaProperty);
                // When the name equals the provider's CatalogProperty or SchemaProperty option,
                // the value is also copied to "catalog" or "schema". It is still stored under its
                // own key below.
                if (!StringUtil2.ge(aa) && StringUtil2.ch(z, aa)) {
                    this.Properties.Put("catalog", t);
                }
                else if (!StringUtil2.ge(ab) && StringUtil2.ch(z, ab)) {
                    this.Properties.Put("schema", t);
                }
                // These comparisons use the raw name with ordinal, case-sensitive Equals, so "UID"
                // falls through to the general branch. Example: StoreProperty("uid", "bob") stores
                // "bob" under both "user" and "uid". An empty string leaves both untouched, and
                // the second entry uses the raw name, not the normalized key.
                if (p.Equals("uid") || p.Equals("user")) {
                    if (!"".Equals(t)) {
                        this.Properties.Put("user", t);
                        this.Properties.Put(p, t);
                    }
                }
                else if (p.Equals("pwd") || p.Equals("password")) {
                    if (!"".Equals(t)) {
                        this.Properties.Put("password", t);
                        this.Properties.Put(p, t);
                    }
                }
                else {
                    this.Properties.Put(z, t);
                }
            }
            // Names starting with "_" are private and do not mark Settings stale.
            if (!z.StartsWith("_")) {
                this.Settings.ResetSettings();
            }
        }

        public virtual bool IsSensitiveProperty(string p) {
            // The sensitive, masked-value, OAuth and connection-key tests each match the name with
            // StringUtil2.ch against a list from ConnectionDefaults. Subclasses may override each
            // test.
            string[] t = ConnectionDefaults.k();
            for (int z = 0; z < t.Length; z = z + 1) {
                if (StringUtil2.ch(p, t[z])) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsMaskedValueProperty(string p) {
            string[] t = ConnectionDefaults.w();
            for (int z = 0; z < t.Length; z = z + 1) {
                if (StringUtil2.ch(p, t[z])) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsOAuthProperty(string p) {
            string[] t = ConnectionDefaults.L();
            for (int z = 0; z < t.Length; z = z + 1) {
                if (StringUtil2.ch(p, t[z])) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsHiddenProperty(string p) {
            // HideProperties itself is always hidden. The list is parsed once and cached until
            // ResetConnection, so a later HideProperties change has no effect on the running
            // session.
            if (StringUtil2.ch("HideProperties", p)) {
                return true;
            }
            if (this.hiddenProperties == null) {
                string t = this.GetConnectionProperty("HideProperties");
                if (!StringUtil2.ge(t)) {
                    this.hiddenProperties = StringUtil2.SG(t, ",");
                }
                else {
                    this.hiddenProperties = new string[0];
                }
            }
            return StringUtil2.ck(this.hiddenProperties, p) > -1;
        }

        public virtual bool IsConnectionKeyProperty(string p) {
            string[] t = ConnectionDefaults.d();
            for (int z = 0; z < t.Length; z = z + 1) {
                if (StringUtil2.ch(p, t[z])) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsCacheKeyProperty(string p) {
            // A fixed set of logging and bookkeeping names counts as cache-key properties,
            // extended by the CacheKeyProperties option.
            if (StringUtil2.ch("Logfile", p) || StringUtil2.ch("LogPrefix", p) || StringUtil2.ch("Verbosity", p) || StringUtil2.ch("schemacacheduration", p) || StringUtil2.ch("HideProperties", p) || StringUtil2.ch("CustomizedLog", p) || StringUtil2.ch("Other", p)) {
                return true;
            }
            string[] t = this.GetOptionStringArray(EvdeFen.Sql.DbOptions.CacheKeyProperties);
            for (int z = 0; t != null && z < t.Length; z = z + 1) {
                if (StringUtil2.ch(p, t[z])) {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsLicenseProperty(string p) {
            // Only rtk and oemkey count, matched with StringUtil2.ch.
            if (StringUtil2.ch("rtk", p) || StringUtil2.ch("oemkey", p)) {
                return true;
            }
            return false;
        }

        public bool IsPrivateProperty(string p) {
            // Null or empty names are not private.
            if (p != null && p.Length >= 1 && p[0] == '_') {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns rank 0 for a table type and 1 for anything else, including unknown types.
        /// QueryTableInfos treats rank 1 like a view when choosing between full and narrowed
        /// fetching.
        /// </summary>
        public int GetTableTypeRank(string p) {
            string[] t = this.GetTableTypeExtension().GetTableTypes();
            for (int z = 0; z < t.Length; z = z + 1) {
                if (StringUtil2.ch(t[z], p)) {
                    return 0;
                }
            }
            return 1;
        }

        /// <summary>
        /// <para>Set the catalog and schema context if not already set.</para>
        /// </summary>
        private void InitializeContext() {
            // A single-catalog provider with no catalog property gets the first catalog that
            // GetCatalogs reports stored as "catalog". Example: not a real database, no
            // CatalogProperty or DefaultCatalog option, ReturnCatalog on. isOpen is still false,
            // so GetCatalogName falls back to "EvdeFen" and that name is stored.
            if (this.GetConnectionProperty("catalog") == null && !this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                CatalogInfo[] t = GetCatalogs();
                if (t != null && t.Length > 0) {
                    this.StoreProperty("catalog", t[0].GetCatalogName());
                }
            }
            // The same for schema, with GetSchemas asked for the current catalog. Each
            // StoreProperty call marks Settings stale.
            if (this.GetConnectionProperty("schema") == null && !this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                EvdeFen.Sql.SchemaInfo[] t = GetSchemas(GetCatalogName());
                if (t != null && t.Length > 0) {
                    this.StoreProperty("schema", t[0].GetSchemaName());
                }
            }
            // Resolved with true, so no defaults are invented. GetCatalogName and GetSchemaName
            // return these values while they are non-null, until ResetConnection.
            this.currentCatalog = this.ResolveCatalogName(true);
            this.currentSchema = this.ResolveSchemaName(true);
        }

        /// <summary>
        /// <para>Initialize the Logger for this connection.</para>
        /// </summary>
        /// 
        /// <remarks>
        /// <para>The Logger will be initialized based on the Connects configuration settings.</para>
        /// </remarks>
        private void InitializeLogger() {
            // Rebuilds the logger from scratch. Every failure is swallowed and leaves logger null,
            // so GetLogger may fall back to a CallbackLogger.
            try {
                this.logger = null;
                string t = this.GetLogFilePath();
                string z = this.GetLogModules();
                int aa = this.GetVerbosity();
                if (StringUtil2.ge(t) && this.logSink != null) {
                    t = "SINKEVENT://" + this.GetSessionId();
                }
                object ab = this.GetPropertyWithDefaults("CustomizedLog");
                if (ab != null && !ab.GetType().Name.Equals("String")) {
                    t = "CUSTOM://";
                }
                if (t != null && t.Length > 0) {
                    // With a sink, the chosen path and the verbosity (default 3) are written back
                    // as properties. The verbosity for the channel was already read above.
                    if (this.logSink != null) {
                        this.StoreProperty("logfile", t);
                        int ac = StringUtil2.z(this.GetConnectionProperty("Verbosity"), 3);
                        this.StoreProperty("verbosity", StringUtil2.gN(ac));
                    }
                    LogChannel ad = LogChannel.T(t, aa, this.GetMaxLogFileSize(), this.GetMaxLogFileCount());
                    ad.SetSinkPath("Connect");
                    if (this.logSink != null) {
                        ad.SetEventSink(this.logSink);
                    }
                    if (ab != null && !ab.GetType().Name.Equals("String")) {
                        ad.SetCustomHandler(new CustomLogHandler(ab));
                    }
                    ad.SetFilter(z);
                    string ae = this.GetConnectionProperty("LogPrefix");
                    if (!StringUtil2.ge(ae)) {
                        ad.SetHeader(ae);
                    }
                    string af = ad.GetName();
                    this.logger = new ProviderLogger(af, aa);
                }
                // The final path is stored back as Logfile when it differs, which marks Settings
                // stale.
                if (t != null && !t.Equals(this.GetConnectionProperty("Logfile"))) {
                    this.StoreProperty("Logfile", t);
                }
            }
            catch (Exception) {
            }
        }

        private void RegisterFileProtection() {
            bool t = this.GetBoolOption("EncryptTempFiles", false);
            string z = this.GetConnectionProperty("OAuthEncryptKey");
            // Registered under "fileutil" with the OAuthEncryptKey value and the EncryptTempFiles
            // flag.
            this.GetServiceRegistry().Register("fileutil", new ProtectionContext(z, t));
        }

        private string GetWorkingDirectory() {
            string t = this.GetLocation();
            if (!StringUtil2.ge(t)) {
                return t;
            }
            // Log file paths that ReadLogFile combines resolve against the location, or against
            // the process working directory when StringUtil2.ge accepts the location.
            return Directory.GetCurrentDirectory();
        }

        private CultureInfo GetClientCulture() {
            string t = this.GetConnectionProperty("ClientCulture");
            if (StringUtil2.ge(t)) {
                // A ClientCulture value that StringUtil2.ge accepts is replaced by "Current".
                t = "Current";
            }
            return ConnectionTypeConverter.GetCultureOrCurrent(t);
        }

        private CultureInfo GetDataCulture() {
            string t = this.GetConnectionProperty("culture");
            if (StringUtil2.ge(t)) {
                // The culture property is used unless StringUtil2.ge accepts it; in that case the
                // provider's CultureName option is used.
                t = this.GetOptionString(EvdeFen.Sql.DbOptions.CultureName);
            }
            return ConnectionTypeConverter.GetCultureOrInvariant(t);
        }

        private string GetMaxLogFileSize() {
            return this.GetConnectionProperty("maxlogfilesize");
        }

        private int GetMaxLogFileCount() {
            // -1 when maxlogfilecount is unset or unparsable.
            return this.GetIntOption("maxlogfilecount", -1);
        }

        private void LoadRuntimeSettings() {
            // Reads the raw table with the exact key "runtimesettings", without gI normalization,
            // and casts the value to string.
            string t = (string)this.Properties.Get("runtimesettings");
            if (t == null || t.Length <= 0) {
                return;
            }
            FileEntry aa = new FileEntry(t);
            if (!aa.Exists()) {
                // A configured but missing file fails Open.
                throw ErrorFactory2.d("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[]{t});
            }
            string z = SecureFile.ReadFile(QueryRewriter.LY(this), t, 2);
            // Leading and trailing whitespace is skipped by hand, and the bounds go to
            // StringHelper.e. The Replace calls then turn each line break into a semicolon, so
            // lines "a=1" and "b=2" become "a=1;b=2" for QueryRewriter.e.
            int ab = 0;
            while (ab < z.Length) {
                if (!char.IsWhiteSpace(z[ab])) {
                    break;
                }
                ab = ab + 1;
            }
            int ac = z.Length - 1;
            while (ac > ab) {
                if (!char.IsWhiteSpace(z[ac])) {
                    break;
                }
                ac = ac - 1;
            }
            z = StringHelper.e(z, ab, ac + 1).Replace("\r\n", "\n").Replace("\n", ";");
            SynchronizedHashtable ad = QueryRewriter.e(z);
            ItemEnumerator ae = ad.GetKeyReader();
            while (ae.lA()) {
                string af = (string)ae.lV();
                // Each pair goes through StoreProperty, so file values overwrite properties of the
                // same name.
                this.StoreProperty(af, (string)ad.GetValue((object)af));
            }
        }

        private void LoadDynamicProperties() {
            // Only providers flagged HasDynamicProperty read sys_connect.rsd here.
            if (!this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.HasDynamicProperty, false)) {
                return;
            }
            using (ItemEnumerator2<DataRow2> t = this.LoadConnectMetadata().i()) {
                while (t.MoveNext()) {
                    DataRow2 aa = t.Current;
                    string z = aa.UM("info:name");
                    if (z != null) {
                        // Names are lowercased and passed through StringUtil2.oI with a \s+
                        // pattern. Existing keys keep their values, and a missing default stores
                        // an empty string.
                        z = StringUtil2.oI(z.ToLower(), "\\s+", "");
                        if (!this.Properties.ContainsKey(z)) {
                            string ab = aa.UM("info:default");
                            // Written straight into Properties, bypassing StoreProperty, so no
                            // catalog aliasing happens. Settings is marked stale once, after the
                            // loop.
                            this.Properties.Put(z, ab == null ? "" : ab);
                        }
                    }
                }
            }
            this.Settings.ResetSettings();
        }

        /// <summary>
        /// Any failure while reading sys_connect.rsd gives an empty list. Rows whose info:type
        /// StringUtil2.ch matches to SUMMARY are dropped.
        /// </summary>
        internal ItemList<DataRow2> LoadConnectMetadata() {
            ItemList<DataRow2> t;
            try {
                MetadataConnection aa = new MetadataConnection(this, null);
                t = aa.X("sys_connect.rsd", true);

            } catch (Exception) {
                t = null;
            }

            ItemList<DataRow2> z = new ItemList<DataRow2>();
            if (t != null) {
                using (ItemEnumerator2<DataRow2> ac = t.i()) {
                    while (ac.MoveNext()) {
                        DataRow2 ad = ac.Current;
                        string ab = ad.UM("info:type");
                        if (!StringUtil2.ch("SUMMARY", ab)) {
                            z.Add(ad);
                        }
                    }
                }
            }
            return z;
        }

        /// <summary>
        /// Creates the base access if needed and connects it, timing the call in milliseconds from
        /// SystemHelpers.NowUnixMillis.
        /// </summary>
        private void ConnectTransport() {
            TextBuilder t = new TextBuilder();
            t.oS("Executed connect: ");
            long z = SystemHelpers.NowUnixMillis();
            try {
                if (this.baseAccess == null) {
                    this.baseAccess = this.CreateDataAccess();
                }
                this.baseAccess.Connect();
            }
            catch (Exception ex) {
                // Failures are logged at level 0 together with the exception. A ProviderException
                // is rethrown as it is, and others are wrapped with an empty error code.
                t.oS(" Error: " + StringUtil2.QA(ex));
                this.LogMessage(t.ToString(), 0, "INFO", "Connec");
                this.LogException(ex, 0);
                if (ex is ProviderException) {
                    throw;
                }
                throw new ProviderException("", ProviderException2.GetExceptionMessage(ex), ex);
            }
            long aa = SystemHelpers.NowUnixMillis();
            t.oS("Success: (" + (aa - z) + " ms)");
            // Success is logged at level 4 with the elapsed milliseconds.
            this.LogMessage(t.ToString(), 4, "INFO", "Connec");
        }

        private void DisconnectTransport() {
            TextBuilder t = new TextBuilder();
            t.oS("Executed sys_disconnect: ");
            long z = SystemHelpers.NowUnixMillis();
            // Errors are logged at level 0 and swallowed, so Close2 still goes on to
            // ResetConnection.
            try {
                this.GetReadAccess().Disconnect();
            }
            catch (Exception ex) {
                t.oS(" Error: " + StringUtil2.QA(ex));
                this.LogMessage(t.ToString(), 0, "INFO", "Connec");
                this.LogException(ex, 0);
                return;
            }
            long aa = SystemHelpers.NowUnixMillis();
            t.oS("Success: (" + (aa - z) + " ms)");
            this.LogMessage(t.ToString(), 4, "INFO", "Connec");
        }

        private void ApplyCustomFunctions() {
            // allowcustomfunctions, default false, decides SetInheritRegistered on the resolver.
            this.functionResolver.SetInheritRegistered(this.GetBoolOption("allowcustomfunctions", false));
        }

        private void EnsureBaseAccess() {
            // Same lazy creation and failure logging as GetReadAccess, without returning the
            // value.
            if (this.baseAccess == null) {
                try {
                    this.baseAccess = this.CreateDataAccess();
                }
                catch (Exception ex) {
                    this.LogMessage(StringUtil2.QA(ex), 1, "INFO", "Connec");
                }
            }
        }

        /// <summary>
        /// Tries three sources in order: the type from Options.GetDataType, then the Dialect option
        /// as a Dialect instance or the string "MySQL", then SqlParser.GetDialectProcessor. A
        /// construction failure is logged and the next source is tried.
        /// </summary>
        private Dialect CreateDialect() {
            Dialect t = null;
            try {
                System.Type z = this.GetProviderOptions().GetDataType();
                if (z != null) {
                    t = (Dialect) Activator.CreateInstance(z);
                }
            }
            catch (Exception ex) {
                this.LogMessage(StringUtil2.QA(ex), 1, "INFO", "Connec");
            }
            if (t == null) {
                object aa = this.GetOption(EvdeFen.Sql.DbOptions.Dialect);
                if (aa is Dialect) {
                    t = (Dialect) aa;
                }
                else if (aa is string && StringUtil2.ch("MySQL", (string) aa)) {
                    t = new MySQLDialect();
                }
            }
            if (t == null) {
                t = SqlParser.GetDialectProcessor();
            }
            return t;
        }

        private void LoadExtensions() {
            // A new set on each Open. Each slot loads in its own try block, so a failing extension
            // is logged at level 1 and the others still load.
            this.extensions = new ProviderConnection2.ExtensionSet();
            try {
                // While this first slot loads, ProviderOptionsExtension is still null, so its
                // class comes from the global configuration. Later slots read their class options
                // through the extension loaded here.
                System.Type z = (System.Type) this.GetOption(EvdeFen.Sql.DbOptions.ProviderOptionsExtensionClass);
                IProviderOptionsExtension t = z == null ? null : (IProviderOptionsExtension) Activator.CreateInstance(z);
                if (t != null) {
                    this.AttachConnection(t);
                    // The connection is attached before Initialize, so the extension can read
                    // properties while it initializes.
                    t.Initialize();
                }
                this.extensions.ProviderOptionsExtension = t;
            }
            catch (Exception ex) {
                this.LogMessage(StringUtil2.QA(ex), 1, "INFO", "Connec");
            }
            try {
                System.Type aa = (System.Type) this.GetOption(EvdeFen.Sql.DbOptions.DataTypeExtensionClass);
                IDataTypeExtension t = aa == null ? null : (IDataTypeExtension) Activator.CreateInstance(aa);
                if (t != null) {
                    this.AttachConnection(t);
                }
                this.extensions.DataTypeExtension = t;
            }
            catch (Exception ab) {
                this.LogMessage(StringUtil2.QA(ab), 1, "INFO", "Connec");
            }
            try {
                System.Type ac = (System.Type) this.GetOption(EvdeFen.Sql.DbOptions.FunctionResolverExtension);
                IFunctionResolver t = ac == null ? null : (IFunctionResolver) Activator.CreateInstance(ac);
                // AttachConnection accepts null, since the is test simply fails.
                this.AttachConnection(t);
                this.extensions.FunctionResolverExtension = t;
            }
            catch (Exception ad) {
                this.LogMessage(StringUtil2.QA(ad), 1, "INFO", "Connec");
            }
            try {
                object ae = this.GetOption(EvdeFen.Sql.DbOptions.ExternalBulkInfoColumns);
                // The bulk-info and capabilities slots are set only when the option holds a Type;
                // otherwise they stay null.
                if (ae is System.Type) {
                    System.Type af = (System.Type) ae;
                    IColumnProvider t = af == null ? null : (IColumnProvider) Activator.CreateInstance(af);
                    this.AttachConnection(t);
                    this.extensions.BulkInfoExtension = t;
                }
            }
            catch (Exception ag) {
                this.LogMessage(StringUtil2.QA(ag), 1, "INFO", "Connec");
            }
            try {
                object ah = this.GetOption(EvdeFen.Sql.DbOptions.CustomizedCapabilities);
                if (ah is System.Type) {
                    System.Type ai = (System.Type) ah;
                    IColumnNames t = ai == null ? null : (IColumnNames) Activator.CreateInstance(ai);
                    this.AttachConnection(t);
                    this.extensions.CapabilitiesExtension = t;
                }
            }
            catch (Exception aj) {
                this.LogMessage(StringUtil2.QA(aj), 1, "INFO", "Connec");
            }
            try {
                System.Type ak = (System.Type) this.GetOption(EvdeFen.Sql.DbOptions.CustomizedTableTypeExtension);
                ITableTypeExtension t = ak == null ? null : (ITableTypeExtension) Activator.CreateInstance(ak);
                if (t != null) {
                    this.AttachConnection(t);
                }
                this.extensions.TableTypeExtension = t;
            }
            catch (Exception al) {
                this.LogMessage(StringUtil2.QA(al), 1, "INFO", "Connec");
            }
        }

        private void ApplyValueModes() {
            // Values are cast to string and parsed by NullHandlingMode; absent keys leave the
            // current modes as they are.
            if (this.Properties.ContainsKey("emptyvaluemode")) {
                this.emptyValueMode = NullHandlingMode.ParseEmptyMode((string)this.Properties.Get("emptyvaluemode"));
            }
            if (this.Properties.ContainsKey("nullvaluemode")) {
                this.nullValueMode = NullHandlingMode.ParseNullMode((string)this.Properties.Get("nullvaluemode"));
            }
        }

        private void LoadApiProfile() {
            // The profile property wins over the location. A profile is built only while none
            // exists, so after ResetConnection a reopen keeps the first one.
            if (apiProfile == null) {
                string t = this.GetConnectionProperty("profile");
                if (StringUtil2.k(t, ".APIP", true)) {
                    apiProfile = new JarProfile(t);
                }
                else {
                    string z = this.GetLocation();
                    if (StringUtil2.k(z, ".APIP", true)) {
                        apiProfile = new JarProfile(z);
                    }
                }
            }
        }

        /// <summary>
        /// ProviderPermissions is a comma list whose keys may have no value. Each name adds the
        /// bits that QueryRewriter.MM gives it, with 0 as the fallback argument, and a leading "-"
        /// removes them instead. Example: "-X" with X mapped to bit B yields AllFlags &amp; ~B.
        /// Entries apply left to right, so a later entry can undo an earlier one.
        /// </summary>
        private void LoadPermissions() {
            string t = this.GetConnectionProperty("ProviderPermissions");
            uint z = CacheOperations.AllFlags;
            if (!StringUtil2.ge(t)) {
                ConnectionStringParser aa = new ConnectionStringParser(t);
                aa.SetSeparator(',');
                aa.SetAllowNoValueKeys(true);
                IdentifierParts ab;
                while ((ab = aa.ParseNextPair()) != null) {
                    // The name comes from the CatalogName part of each parsed pair and goes
                    // through StringUtil2.gI before the "-" check.
                    string ac = StringUtil2.gI(ab.CatalogName);
                    bool ad = true;
                    if (ac.IndexOf('-') == 0) {
                        ad = false;
                        ac = StringHelper.Y(ac, 1);
                    }
                    uint ae = QueryRewriter.MM(ac, 0u);
                    if (ad) {
                        z |= ae;
                    }
                    else {
                        z &= ~ae;
                    }
                }
            }
            this.permissions = z;
            string ag = this.GetLogFilePath();
            // When the file-logging bit is cleared, a configured log path whose
            // LogChannel.GetSinkType is 1 fails Open.
            if ((this.permissions & CacheOperations.LoggingToFileFlag) == 0 && !StringUtil2.ge(ag) && LogChannel.GetSinkType(ag) == 1) {
                throw ErrorFactory2.d("EvdeFenConnection", "The provider does not allow the \"{0}\" operation.", new object[]{"Write to logfile"});
            }
        }

        private string ResolveCatalogName(bool p) {
            string t;
            // When set, the CatalogProperty option names the property that holds the catalog;
            // otherwise "catalog" is read.
            string z = this.GetOptionString(EvdeFen.Sql.DbOptions.CatalogProperty);
            if (StringUtil2.ge(z)) {
                t = this.GetConnectionProperty("catalog");
            }
            else {
                t = this.GetConnectionProperty(z);
            }
            // Before Open, a missing catalog falls back to DefaultCatalog, or to "EvdeFen" for
            // providers with a single catalog.
            if (!p && t == null) {
                string aa = this.GetOptionString(EvdeFen.Sql.DbOptions.DefaultCatalog);
                if (!StringUtil2.ge(aa)) {
                    t = aa;
                }
                else if (!this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    t = "EvdeFen";
                }
            }
            // A value that StringUtil2.ge accepts becomes an empty string. Uppercasing then uses
            // String.ToUpper with the current culture.
            if (StringUtil2.ge(t)) {
                t = "";
            }
            if (this.IsUpperCaseIdentifiers() && t != null) {
                t = t.ToUpper();
            }
            return t;
        }

        private string ResolveSchemaName(bool p) {
            // The profile schema, which can be non-empty only with AllowMultipleSchemas, takes
            // precedence over the schema property.
            string t = this.GetProfileSchema();
            if (t == null || t.Length <= 0) {
                string z = this.GetOptionString(EvdeFen.Sql.DbOptions.SchemaProperty);
                if (StringUtil2.ge(z)) {
                    t = this.GetConnectionProperty("schema");
                }
                else {
                    t = this.GetConnectionProperty(z);
                }
            }
            // Unlike the catalog, an open connection's missing schema stays null rather than
            // becoming empty.
            if (!p && t == null) {
                t = QueryRewriter.Lv(this);
            }
            if (this.IsUpperCaseIdentifiers() && t != null) {
                t = t.ToUpper();
            }
            return t;
        }

        /// <summary>
        /// Flattens the columns of every table for an unqualified * when the main table is not
        /// keyed. The same name and alias appearing twice throws.
        /// </summary>
        private ColumnInfoCollection MergeColumns(TypedHashtable<string, ColumnInfoCollection> p) {
            ColumnInfoCollection t = new ColumnInfoCollection();
            ItemEnumerator z = p.GetKeyReader();
            while (z.lA()) {
                string aa = z.lV().ToString();
                ColumnInfoCollection ab = p.Get(aa);
                for (int ac = 0; ac < ab.a(); ac = ac + 1) {
                    ColumnInfo ad = ab.GetColumn(ac);
                    if (!t.HasColumn(ad.GetColumnName(), ad.GetColumnAlias())) {
                        t.Q(ad);
                    }
                    else {
                        throw new ProviderException2(ErrorFactory2.b("The column name [{0}] already exists.", new object[]{ad.GetColumnName()}));
                    }
                }
            }
            return t;
        }

        private ColumnInfoCollection BuildQueryColumns(EvdeFen.Sql.SqlStatement p, TypedHashtable<string, ColumnInfoCollection> t) {
            ColumnInfoCollection z = new ColumnInfoCollection();
            foreach (SqlColumn ab in p.GetColumns()) {
                // An unqualified * takes the main table's columns or, when that name is not keyed,
                // the merge of all tables; a qualified * takes that table's columns. Either way z
                // is replaced, so columns gathered before the wildcard are not kept.
                if (ab is SqlWildcardColumn) {
                    EvdeFen.Sql.SqlTable ac = ab.GetTable();
                    if (ac == null) {
                        string ad = p.GetTable().GetValidName().ToLower();
                        if (!t.ContainsKey(ad)) {
                            z = this.MergeColumns(t);
                        }
                        else {
                            z = t.Get(ad);
                        }
                    }
                    else if (t.ContainsKey(ac.GetValidName().ToLower())) {
                        z = t.Get(ac.GetValidName().ToLower());
                    }
                }
                else if (ab is SqlConstantColumn) {
                    IFormula ag = this.GetFormulaBuilder().Build(ab);
                    ProviderFormulaContext ae = new ProviderFormulaContext(this, null, null);
                    ResultDataType af = ag.GetResultDataType(ae);
                    ColumnInfo ah = new ColumnInfo(0, null, null, null, ab.GetAlias(), af.DataType, 0, af.ColumnSize, af.Precision, af.Scale, false, false, false, false, false, false, false, null, null, null);
                    z.Q(ah);
                }
                else {
                    // An unqualified column is looked up in the statement's main table, a
                    // qualified one through GetResolvedTableName and GetResolvedColumn. Columns
                    // not found are skipped without error.
                    EvdeFen.Sql.SqlTable ad = ab.GetTable();
                    if (ad == null) {
                        string ai = p.GetTable() == null ? null : p.GetTable().GetValidName().ToLower();
                        if (ai != null && t.ContainsKey(ai)) {
                            ColumnInfoCollection aj = t.Get(ai);
                            if (aj.HasColumn(ab.GetColumnName(), ab.GetAlias())) {
                                z.Q(aj.FindColumn(ab.GetColumnName(), ab.GetAlias()));
                            }
                        }
                    }
                    else {
                        string ak = p.GetResolvedTableName(ad.GetValidName()).ToLower();
                        if (t.ContainsKey(ak)) {
                            ColumnInfoCollection al = t.Get(ak);
                            if (al.HasColumn(p.GetResolvedColumn(ad.GetName(), ab.GetColumnName()).GetColumnName(), ab.GetAlias())) {
                                z.Q(al.FindColumn(p.GetResolvedColumn(ad.GetName(), ab.GetColumnName()).GetColumnName(), ab.GetAlias()));
                            }
                        }
                    }
                }
            }
            return z;
        }

        /// <summary>
        /// Fills t with columns per lowercased table or alias name. Both union sides are walked
        /// first and then the statement itself, so the map holds names from every part of a union.
        /// </summary>
        private void CollectStatementColumns(EvdeFen.Sql.SqlStatement p, TypedHashtable<string, ColumnInfoCollection> t) {
            if (p is SqlSelectUnionStatement) {
                SqlSelectUnionStatement aa = (SqlSelectUnionStatement)p;
                this.CollectStatementColumns(aa.GetLeft(), t);
                this.CollectStatementColumns(aa.GetRight(), t);
            }
            // CTEs are registered under their names before the FROM tables are walked, so later
            // references find the computed columns instead of querying metadata.
            if (p.GetWithClause() != null) {
                foreach (EvdeFen.Sql.SqlTable ac in p.GetWithClause()) {
                    if (ac.GetQuery() != null) {
                        this.CollectStatementColumns(ac.GetQuery(), t);
                        t.Put(ac.GetValidName().ToLower(), this.BuildQueryColumns(ac.GetQuery(), t));
                    }
                }
            }
            bool z = false;
            SqlCollection<SqlJoin> ab = null;
            SqlCollection<EvdeFen.Sql.SqlTable> ad = null;
            if (p is SqlQueryStatement) {
                ab = ((SqlQueryStatement)p).GetJoins();
                if (p is EvdeFen.Sql.SqlSelectStatement) {
					ad = ((EvdeFen.Sql.SqlSelectStatement)p).GetTables();
				}
            }
            // More than one FROM table, or any join, makes every table collected by this statement
            // get nullable column copies. A MERGE source is always collected with false.
            if (ad != null && ad.Size() > 1 || ab != null && ab.Size() > 0) {
                z = true;
            }
            if (ab != null) {
                foreach (SqlJoin af in ab) {
                    if (af.GetTable() != null) {
                        this.CollectTableColumns(af.GetTable(), t, z);
                    }
                }
            }
            if (ad != null) {
                foreach (EvdeFen.Sql.SqlTable ag in ad) {
                    this.CollectTableColumns(ag, t, z);
                }
            }
            if (p.GetTable() != null) {
                this.CollectTableColumns(p.GetTable(), t, z);
            }
            if (p is SqlMergeStatement && ((SqlMergeStatement)p).GetSourceTable() != null) {
                this.CollectTableColumns(((SqlMergeStatement)p).GetSourceTable(), t, false);
            }
        }

        private void CollectTableColumns(EvdeFen.Sql.SqlTable p, TypedHashtable<string, ColumnInfoCollection> t, bool z) {
            // A subquery's columns are computed and registered under its alias. A nested join is
            // walked and then ends the method, so the wrapper's own name is not queried.
            if (p.GetQuery() != null) {
                this.CollectStatementColumns(p.GetQuery(), t);
                t.Put(p.GetValidName().ToLower(), this.BuildQueryColumns(p.GetQuery(), t));
            }
            if (p.GetNestedJoin() != null) {
                EvdeFen.Sql.SqlTable aa = p.GetNestedJoin();
                if (aa != null) {
                    this.CollectTableColumns(aa, t, z);
                }
                return;
            }
            if (p.GetJoin() != null) {
                EvdeFen.Sql.SqlTable ab = p.GetJoin().GetTable();
                if (ab != null) {
                    this.CollectTableColumns(ab, t, z);
                }
            }
            // Real tables are queried once per lowercased name. Table-valued functions, and names
            // that StringUtil2.ge accepts, are skipped. PseudoColumns feeds FilterColumns, and
            // ShowAPICallColumn sets IsLocked so QueryColumns appends extension columns.
            if (p.GetTableValueFunction() == null && !StringUtil2.ge(p.GetName())) {
                string ad = p.GetValidName().ToLower();
                if (!t.ContainsKey(ad)) {
                    string ae = this.GetConnectionProperty("PseudoColumns");
                    TransactionFlags af = new TransactionFlags();
                    af.IsValid = true;
                    af.IsReady = false;
                    af.IsActive = true;
                    if (this.GetBoolOption("ShowAPICallColumn", false)) {
                        af.IsLocked = true;
                    }
                    ColumnInfoCollection ag = new ColumnInfoCollection(this.QueryColumns(p.GetCatalog(), p.GetSchema(), p.GetName(), af)).FilterColumns(p.GetName(), false, ae);
                    if (z) {
                        ag = ProviderConnection2.ToNullableColumns(ag);
                    }
                    t.Put(ad, ag);
                }
            }
        }

        /// <summary>
        /// Rebuilds each column with its position as ordinal, IsNullable true, every other flag
        /// false, binary type 0 and no reference. A null input gives an empty collection.
        /// </summary>
        private static ColumnInfoCollection ToNullableColumns(ColumnInfoCollection p) {
            ItemList<ColumnInfo> t = new ItemList<ColumnInfo>();
            if (p != null) {
                for (int z = 0; z < p.a(); z = z + 1) {
                    ColumnInfo aa = p.Y(z);
                    ColumnInfo ab = ColumnInfo.CreateFrom(aa, z, aa.GetCatalogName(), aa.GetSchemaName(), aa.GetTableName(), aa.GetTableAlias(), aa.GetColumnName(), aa.GetColumnAlias(), aa.GetDataType(), 0, aa.GetColumnSize(), aa.GetPrecision(), aa.GetScale(), false, false, false, true, false, false, false, aa.GetDescription(), null);
                    t.Add(ab);
                }
            }
            return new ColumnInfoCollection(t.n());
        }

        /// <summary>
        /// Only ISupportConnection implementations receive the connection; other objects and null
        /// are left alone.
        /// </summary>
        private void AttachConnection(object p) {
            if (p is ISupportConnection) {
                ((ISupportConnection) p).SetConnection(this);
            }
        }

        internal TableInfo[] GetTableTypeInfos(string p, string t, string z, ExecutionFlags aa) {
            ITableTypeExtension ab = this.GetTableTypeExtension();
            return this.QueryTableInfos(p, t, z, ab.GetTableTypes(), aa);
        }

        /// <summary>
        /// Central table lookup. catalog, schema and table become LikePatterns parsed with
        /// ab.IsDeleted. In the default branch, Kind 1 patterns go to the metadata call as
        /// arguments, and the others are collected for the collection's k call. ab decides
        /// expansion, extra filters and the final i() call.
        /// </summary>
        internal TableInfo[] QueryTableInfos(string catalog, string schema, string table, string[] aa, ExecutionFlags ab) {
            IDataAccess ac = this.GetMetadataAccess();
            TableInfoCollection ad = new TableInfoCollection();
            ItemList<LikePattern> ae = new ItemList<LikePattern>();
            LikePattern af = LikePattern.Parse(catalog, "CatalogName", ab.IsDeleted);
            LikePattern ag = LikePattern.Parse(schema, "SchemaName", ab.IsDeleted);
            LikePattern ah = LikePattern.Parse(table, "TableName", ab.IsDeleted);
            // With metadata-query filter support, raw arguments go straight through. With IsDirty
            // and BrowsableSchemas set, one query per listed schema replaces the schema argument.
            if (this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                if (ab.IsDirty && !StringUtil2.ge(this.Settings.BrowsableSchemas)) {
                    string[] ai = StringUtil2.SG(this.Settings.BrowsableSchemas, ",");
                    for (int aj = 0; aj < ai.Length; aj = aj + 1) {
                        ad.P(ac.GetTables(catalog, ai[aj], table, aa));
                    }
                }
                else {
                    ad.P(ac.GetTables(catalog, schema, table, aa));
                }
            }
            else {
                // A QueryFullMetadata entry for Tables or Views routes those types to al, fetched
                // with Kind 1 arguments only; every other type goes to am, which may expand per
                // schema. The option is cast to string[].
                string[] ai = (string[]) this.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata);
                bool aj = ProviderConnection2.IndexOfIgnoreCase(ai, "Tables") > -1;
                bool ak = ProviderConnection2.IndexOfIgnoreCase(ai, "Views") > -1;
                ItemList<string> al = new ItemList<string>();
                ItemList<string> am = new ItemList<string>();
                // A null type list means every table and view type from the extension.
                if (aa == null) {
                    ITableTypeExtension ax = this.GetTableTypeExtension();
                    if (aj) {
                        StringUtil2.SX(al, ax.GetTableTypes());
                    }
                    else {
                        StringUtil2.SX(am, ax.GetTableTypes());
                    }
                    if (ak) {
                        StringUtil2.SX(al, ax.GetViewTypes());
                    }
                    else {
                        StringUtil2.SX(am, ax.GetViewTypes());
                    }
                }
                else {
                    // Given types are split by GetTableTypeRank: rank 0 follows the Tables rule
                    // and rank 1 the Views rule.
                    for (int ay = 0; ay < aa.Length; ay = ay + 1) {
                        string az = aa[ay];
                        int ba = this.GetTableTypeRank(az);
                        if (ba == 0) {
                            if (aj) {
                                al.Add(az);
                            }
                            else {
                                am.Add(az);
                            }
                        }
                        else if (ba == 1) {
                            if (ak) {
                                al.Add(az);
                            }
                            else {
                                am.Add(az);
                            }
                        }
                    }
                }
                // Only Kind 1 patterns become call arguments; any other kind leaves that argument
                // null.
                string an = af.Kind == 1 ? af.Pattern : null;
                string ao = ag.Kind == 1 ? ag.Pattern : null;
                string ap = ah.Kind == 1 ? ah.Pattern : null;
                // Types in al are fetched once with those arguments, and every pattern whose Kind
                // is not 0 is handed to k.
                if (al.CM() > 0) {
                    ad.P(ac.GetTables(an, ao, ap, al.n()));
                    if (af.Kind != 0) {
                        ae.Add(af);
                    }
                    if (ag.Kind != 0) {
                        ae.Add(ag);
                    }
                    if (ah.Kind != 0) {
                        ae.Add(ah);
                    }
                    if (ae.CM() > 0) {
                        ad.k(ae);
                    }
                }
                if (am.CM() > 0) {
                    ae.Clear();
                    MetadataFlags aq = MetadataCacheContext.BuildSettings(this);
                    // The table argument is dropped for a real database without
                    // ForceMetadataCache, or when the cache settings report neither tables nor
                    // columns. It is restored when exact table filters are supported, or a pseudo
                    // table provider is configured globally.
                    if (this.Options.IsRealDb() && !this.GetBoolOption("ForceMetadataCache", false) || !aq.ReportsTable && !aq.ReportsColumn) {
                        ap = null;
                    }
                    bool ar = ConfigHost.b.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMetadataTableExactFilter, false);
                    bool @as = ConfigHost.b.GetConfigAsObject(EvdeFen.Sql.DbOptions.PseudoTableProvider) != null;
                    if (ar | @as) {
                        ap = ah.Kind == 1 ? ah.Pattern : null;
                    }
                    string[] at = am.n();
                    // BrowsableSchemas with IsDirty, or IsEnabled alone, expands to one call per
                    // schema from ResolveSchemas. Otherwise a single call uses the Kind 1
                    // arguments.
                    if (ab.IsDirty && !StringUtil2.ge(this.Settings.BrowsableSchemas)) {
                        EvdeFen.Sql.SchemaInfo[] au = this.ResolveSchemas(catalog, schema);
                        for (int av = 0; av < au.Length; av = av + 1) {
                            EvdeFen.Sql.SchemaInfo aw = au[av];
                            ad.P(ac.GetTables(aw.GetCatalogName(), aw.GetSchemaName(), ap, at));
                        }
                    }
                    else if (ab.IsEnabled) {
                        EvdeFen.Sql.SchemaInfo[] au = this.ResolveSchemas(catalog, schema);
                        for (int av = 0; av < au.Length; av = av + 1) {
                            EvdeFen.Sql.SchemaInfo aw = au[av];
                            ad.P(ac.GetTables(aw.GetCatalogName(), aw.GetSchemaName(), ap, at));
                        }
                    }
                    else {
                        ad.P(ac.GetTables(an, ao, ap, at));
                    }
                    // Catalog and schema patterns join the filters only when IsPatternFilter
                    // accepts them. The table pattern joins whenever the table argument was not
                    // sent or exact filtering is unsupported.
                    if (this.IsPatternFilter(af)) {
                        ae.Add(af);
                    }
                    if (this.IsPatternFilter(ag)) {
                        ae.Add(ag);
                    }
                    if (!ar || ap == null) {
                        ae.Add(ah);
                    }
                    if (ae.CM() > 0) {
                        ad.k(ae);
                    }
                }
            }
            // IsVisible false adds a kind 1001 TableName pattern over the whole result.
            if (!ab.IsVisible) {
                ae.Clear();
                ae.Add(new LikePattern(1001, null, null, "TableName"));
                ad.k(ae);
            }
            // IsNew true makes the final i() call on the collection.
            if (ab.IsNew) {
                ad.i();
            }
            return ad.GetAll();
        }

        internal TableInfo[] GetViewTypeInfos(string p, string t, string z, ExecutionFlags aa) {
            ITableTypeExtension ab = this.GetTableTypeExtension();
            return this.QueryTableInfos(p, t, z, ab.GetViewTypes(), aa);
        }

        internal ColumnInfo[] QueryColumns(string p, string t, string z, TransactionFlags aa) {
            IDataAccess ab;
            // Connection system tables bypass the cached chain and use a new MetadataDataAccess.
            if (SqlMetadataHelpers.IsConnectionSystemTable(p, t, z)) {
                ab = new MetadataDataAccess(this);
            }
            else {
                ab = this.GetMetadataAccess();
            }
            ColumnInfoCollection ac = new ColumnInfoCollection();
            LikePattern ad = LikePattern.Parse(p, "CatalogName", aa.IsPending);
            LikePattern ae = LikePattern.Parse(t, "SchemaName", aa.IsPending);
            LikePattern af = LikePattern.Parse(z, "TableName", aa.IsPending);
            ItemList<LikePattern> ag = new ItemList<LikePattern>();
            // Filter-capable providers get the raw arguments. MetadataDataAccess, and a
            // QueryFullMetadata entry for Columns, get the pattern texts. Otherwise only Kind 1
            // arguments are sent, with expansion when no exact table is given.
            if (this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                ac.P(ab.GetColumns(p, t, z));
            }
            else if (ab is MetadataDataAccess) {
                // For MetadataDataAccess, no name filters are added afterwards.
                ac.P(ab.GetColumns(ad.Pattern, ae.Pattern, af.Pattern));
            }
            else if (ProviderConnection2.IndexOfIgnoreCase((string[])this.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1) {
                ac.P(ab.GetColumns(ad.Pattern, ae.Pattern, af.Pattern));
                if (ad.Kind != 0) {
                    ag.Add(ad);
                }
                if (ae.Kind != 0) {
                    ag.Add(ae);
                }
                if (af.Kind != 0) {
                    ag.Add(af);
                }
            }
            else {
                // Same Kind 1 argument rule as QueryTableInfos.
                string ah = ad.Kind == 1 ? ad.Pattern : null;
                string ai = ae.Kind == 1 ? ae.Pattern : null;
                string aj = af.Kind == 1 ? af.Pattern : null;
                // With no exact table, IsValid on and ExpandCatalogSchemas on, columns are fetched
                // table by table for every table and view QueryTableInfos finds, with IsDeleted
                // true and IsVisible taken from IsReady. One failing table aborts the call with a
                // CacheException coded Columns.
                if (aj == null && aa.IsValid && this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true)) {
                    ExecutionFlags ak = new ExecutionFlags();
                    ak.IsEnabled = this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    ak.IsVisible = aa.IsReady;
                    ak.IsNew = false;
                    ak.IsDeleted = true;
                    EvdeFen.Sql.TableInfo[] al = this.GetTableTypeInfos(p, t, z, ak);
                    EvdeFen.Sql.TableInfo[] am = this.GetViewTypeInfos(p, t, z, ak);
                    int an = al == null ? 0 : al.Length;
                    int ao = am == null ? 0 : am.Length;
                    // One index runs over both arrays: below an it reads tables, and from an
                    // onward it reads views at ap - an.
                    for (int ap = 0, aq = an + ao; ap < aq; ap = ap + 1) {
                        EvdeFen.Sql.TableInfo @as = ap < an ? al[ap] : am[ap - an];
                        try {
                            ac.P(ab.GetColumns(@as.GetCatalogName(), @as.GetSchemaName(), @as.GetTableName()));
                        }
                        catch (Exception ar) {
                            throw new CacheException("Columns", StringUtil2.QA(ar), ar);
                        }
                    }
                }
                else {
                    // A single call; the pattern filters are then added only when IsPatternFilter
                    // accepts them.
                    ac.P(ab.GetColumns(ah, ai, aj));
                    if (this.IsPatternFilter(ad)) {
                        ag.Add(ad);
                    }
                    if (this.IsPatternFilter(ae)) {
                        ag.Add(ae);
                    }
                    if (this.IsPatternFilter(af)) {
                        ag.Add(af);
                    }
                }
            }
            // IsReady false adds the 1001 pattern and IsActive false adds the 1002 pattern, both
            // on TableName.
            if (!aa.IsReady) {
                ag.Add(new LikePattern(1001, null, null, "TableName"));
            }
            if (!aa.IsActive) {
                ag.Add(new LikePattern(1002, null, null, "TableName"));
            }
            ac.k(ag);
            // API-call extension columns are appended after the table's last column. Their
            // ordinals continue from that column. Only global entries, which have no table name,
            // or ones whose table name matches the requested table are added.
            if (!(ab is MetadataDataAccess) && aa.IsLocked && ac.a() > 0) {
                ColumnInfoCollection ar = this.GetExtensionColumns();
                if (ar != null) {
                    ColumnInfo @as = ac.GetColumn(ac.a() - 1);
                    int at = @as.GetOrdinal();
                    for (int au = 0; au < ar.a(); au = au + 1) {
                        ColumnInfo av = ar.GetColumn(au);
                        if (StringUtil2.ge(av.GetTableName()) || !StringUtil2.ge(z) && StringUtil2.ch(z, av.GetTableName())) {
                            ac.Q(ColumnInfo.CreateFrom(av, at++, @as.GetCatalogName(), @as.GetSchemaName(), @as.GetTableName(), @as.GetTableAlias(), av.GetColumnName(), av.GetColumnAlias(), av.GetDataType(), av.GetBinaryDataType(), av.GetColumnSize(), av.GetPrecision(), av.GetScale(), av.GetIsDbGenerated(), av.GetIsOwnedByDB(), av.GetIsHidden(), av.GetIsNullable(), av.GetIsReadonly(), av.GetIsKey(), av.GetIsAutoIncrement(), av.GetDescription(), av.GetReference()));
                        }
                    }
                }
            }
            // A named table that yields no columns throws. With z null, an empty result is
            // returned instead.
            if (z != null && ac.a() <= 0) {
                throw ErrorFactory2.d("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[]{z == null ? "<NULL>" : z});
            }
            return ac.ToArray();
        }

        internal PrimaryKeyInfo[] QueryPrimaryKeys(string p, string t, string z, ValidationFlags aa) {
            // Connection system tables never report primary keys.
            if (SqlMetadataHelpers.IsConnectionSystemTable(p, t, z)) {
                return new PrimaryKeyInfo[0];
            }
            IDataAccess ab = this.GetMetadataAccess();
            PrimaryKeyInfoList ac = new PrimaryKeyInfoList();
            ColumnInfoCollection ad = new ColumnInfoCollection();
            LikePattern ae = LikePattern.Parse(p, "CatalogName", aa.IsPersisted);
            LikePattern af = LikePattern.Parse(t, "SchemaName", aa.IsPersisted);
            LikePattern ag = LikePattern.Parse(z, "TableName", aa.IsPersisted);
            ItemList<LikePattern> ah = new ItemList<LikePattern>();
            if (this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                ac.P(ab.GetPrimaryKeys(p, t, z));
            }
            else {
                // Same Kind 1 argument rule as the other lookups.
                string ai = ae.Kind == 1 ? ae.Pattern : null;
                string aj = af.Kind == 1 ? af.Pattern : null;
                string ak = ag.Kind == 1 ? ag.Pattern : null;
                // With IsAllowed and ExpandCatalogSchemas, keys are fetched per table. A null
                // answer for a table falls back to its columns from QueryColumns, using flags
                // copied from aa.
                if (aa.IsAllowed && this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true)) {
                    ExecutionFlags al = new ExecutionFlags();
                    al.IsEnabled = this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    al.IsVisible = aa.HasErrors;
                    al.IsNew = false;
                    al.IsDeleted = true;
                    EvdeFen.Sql.TableInfo[] am = this.GetTableTypeInfos(p, t, z, al);
                    EvdeFen.Sql.TableInfo[] an = this.GetViewTypeInfos(p, t, z, al);
                    int ao = am == null ? 0 : am.Length;
                    int ap = an == null ? 0 : an.Length;
                    for (int aq = 0, ar = ao + ap; aq < ar; aq = aq + 1) {
                        EvdeFen.Sql.TableInfo @as = aq < ao ? am[aq] : an[aq - ao];
                        try {
                            PrimaryKeyInfo[] at = ab.GetPrimaryKeys(@as.GetCatalogName(), @as.GetSchemaName(), @as.GetTableName());
                            if (at != null) {
                                ac.P(at);
                            }
                            else {
                                TransactionFlags au = new TransactionFlags();
                                au.IsValid = aa.IsAllowed;
                                au.IsPending = aa.IsPersisted;
                                au.IsReady = aa.HasErrors;
                                au.IsActive = aa.HasWarnings;
                                ad.P(this.QueryColumns(@as.GetCatalogName(), @as.GetSchemaName(), @as.GetTableName(), au));
                            }
                        }
                        catch (Exception au) {
                            // A failure for any one table aborts the whole call with a
                            // CacheException coded PrimaryKeys.
                            throw new CacheException("PrimaryKeys", StringUtil2.QA(au), au);
                        }
                    }
                }
                else {
                    PrimaryKeyInfo[] @as = ab.GetPrimaryKeys(ai, aj, ak);
                    if (@as != null) {
                        ac.P(@as);
                    }
                    else {
                        TransactionFlags at = new TransactionFlags();
                        at.IsValid = aa.IsAllowed;
                        at.IsPending = aa.IsPersisted;
                        at.IsReady = aa.HasErrors;
                        at.IsActive = aa.HasWarnings;
                        ad.P(this.QueryColumns(ai, aj, ak, at));
                    }
                    if (this.IsPatternFilter(ae)) {
                        ah.Add(ae);
                    }
                    if (this.IsPatternFilter(af)) {
                        ah.Add(af);
                    }
                    if (this.IsPatternFilter(ag)) {
                        ah.Add(ag);
                    }
                }
            }
            // Keys reported by the metadata source win; only when there are none are key entries
            // built from key columns.
            if (ac != null && ac.a() > 0) {
                ac.k(ah);
                return ac.GetPrimaryKeys();
            }
            // A key column's missing catalog or schema is filled from the current names.
            string ay = this.GetCatalogName();
            string az = this.GetSchemaName();
            TextBuilder ba = new TextBuilder(30);
            short bb = 1;
            for (int bc = 0; bc < ad.a(); bc = bc + 1) {
                ColumnInfo bd = ad.Y(bc);
                if (bd.GetIsKey()) {
                    string be = bd.GetCatalogName();
                    if (be == null) {
                        be = ay;
                    }
                    string bf = bd.GetSchemaName();
                    if (bf == null) {
                        bf = az;
                    }
                    // A PrimaryKeyName extra value is used as it is. Otherwise the name is
                    // catalog_schema_table_PRIMARYKEY, skipping null parts: C, S and T give
                    // "C_S_T_PRIMARYKEY". The TextBuilder is reused, and ba.n(0) is called before
                    // each name.
                    string bg = bd.GetExtraInfo("PrimaryKeyName");
                    ba.n(0);
                    if (StringUtil2.ge(bg)) {
                        if (be != null) {
                            ba.oS(be).oS("_");
                        }
                        if (bf != null) {
                            ba.oS(bf).oS("_");
                        }
                        ba.oS(bd.GetTableName()).oS("_PRIMARYKEY");
                    }
                    else {
                        ba.oS(bg);
                    }
                    ac.Q(new PrimaryKeyInfo(bb, ba.ToString(), be, bf, bd.GetTableName(), bd.GetColumnName(), null));
                    // Sequence numbers start at 1 and count only key columns, across every table
                    // in the result.
                    bb = ((short) (bb + 1));
                }
            }
            ac.k(ah);
            return ac.GetPrimaryKeys();
        }

        /// <summary>
        /// The metadata source wins when it answers. Otherwise, when aa is 2, every table of the
        /// same catalog and schema is scanned for keys that point at this table's key columns,
        /// matched on column and table name. Any other aa reads this table's own reference columns.
        /// </summary>
        internal ForeignKeyInfo[] GetForeignKeyInfos(string p, string t, string z, int aa) {
            EvdeFen.Sql.ForeignKeyInfo[] ab = this.GetMetadataAccess().GetForeignKeys(p, t, z, aa);
            if (ab != null) {
                return ab;
            }
            if (2 == aa) {
                ColumnInfo[] ac = this.GetKeyColumns(p, t, z);
                EvdeFen.Sql.TableInfo[] ad = this.GetTables(p, t, null);
                ForeignKeyComparer ae = new ForeignKeyComparer();
                for (int af = 0, ag = ad.Length; af < ag; af = af + 1) {
                    EvdeFen.Sql.TableInfo ah = ad[af];
                    ae.P(this.GetReferenceForeignKeys(ah.GetCatalogName(), ah.GetSchemaName(), ah.GetTableName()));
                }
                EvdeFen.Sql.ForeignKeyInfo[] ai = ae.GetAll();
                ForeignKeyComparer aj = new ForeignKeyComparer();
                foreach (ColumnInfo ak in ac) {
                    foreach (EvdeFen.Sql.ForeignKeyInfo al in ai) {
                        if (StringUtil2.ch(ak.GetColumnName(), al.GetPkColumnName()) && StringUtil2.ch(ak.GetTableName(), al.GetPkTableName())) {
                            aj.Q(al);
                        }
                    }
                }
                return aj.GetAll();
            }
            return this.GetReferenceForeignKeys(p, t, z);
        }

        /// <summary>
        /// Like QueryTableInfos, for procedures: Kind 1 catalog and schema patterns become
        /// arguments, and UseCache expands over the schemas from ResolveSchemas.
        /// </summary>
        internal SpInfo[] ReadProcedureInfos(string p, string t, string z, CacheFlags aa) {
            IDataAccess ab = this.GetMetadataAccess();
            LikePattern ac = LikePattern.Parse(p, "CatalogName", aa.IsShared);
            LikePattern ad = LikePattern.Parse(t, "SchemaName", aa.IsShared);
            LikePattern ae = LikePattern.Parse(z, "ProcedureName", aa.IsShared);
            ProcedureInfoCollection af = new ProcedureInfoCollection();
            ItemList<LikePattern> ag = new ItemList<LikePattern>();
            if (this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                af.P(ab.GetProcedures(p, t, z));
            }
            else if (ProviderConnection2.IndexOfIgnoreCase((string[])this.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Procedures") > -1) {
                af.P(ab.GetProcedures(null, null, null));
                if (ac.Kind != 0) {
                    ag.Add(ac);
                }
                if (ad.Kind != 0) {
                    ag.Add(ad);
                }
                if (ae.Kind != 0) {
                    ag.Add(ae);
                }
            }
            else {
                string ah = ac.Kind == 1 ? ac.Pattern : null;
                string ai = ad.Kind == 1 ? ad.Pattern : null;
                // The procedure name is never sent in this branch, so each call lists whole
                // schemas and the name pattern is always added as a filter.
                string aj = null;
                if (aa.UseCache) {
                    EvdeFen.Sql.SchemaInfo[] ak = this.ResolveSchemas(p, t);
                    for (int am = 0; am < ak.Length; am = am + 1) {
                        EvdeFen.Sql.SchemaInfo al = ak[am];
                        af.P(ab.GetProcedures(al.GetCatalogName(), al.GetSchemaName(), aj));
                    }
                }
                else {
                    af.P(ab.GetProcedures(ah, ai, aj));
                }
                if (this.IsPatternFilter(ac)) {
                    ag.Add(ac);
                }
                if (this.IsPatternFilter(ad)) {
                    ag.Add(ad);
                }
                ag.Add(ae);
            }
            // UseIndex false adds the 1001 ProcedureName pattern, and IsFrozen triggers the final
            // i() call.
            if (!aa.UseIndex) {
                ag.Add(new LikePattern(1001, null, null, "ProcedureName"));
            }
            af.k(ag);
            if (aa.IsFrozen) {
                af.i();
            }
            return af.GetAllProcedures();
        }

        internal SpParameterInfo[] QueryProcedureParameters(string p, string t, string z, StorageFlags aa) {
            IDataAccess ab = this.GetMetadataAccess();
            LikePattern ac = LikePattern.Parse(p, "CatalogName", aa.IsSigned);
            LikePattern ad = LikePattern.Parse(t, "SchemaName", aa.IsSigned);
            LikePattern ae = LikePattern.Parse(z, "ProcedureName", aa.IsSigned);
            ProcedureParameterCollection af = new ProcedureParameterCollection();
            ItemList<LikePattern> ag = new ItemList<LikePattern>();
            if (this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                af.P(ab.GetProcedureParameters(p, t, z));
            }
            else if (ProviderConnection2.IndexOfIgnoreCase((string[])this.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "SPParameters") > -1) {
                af.P(ab.GetProcedureParameters(null, null, null));
                if (ac.Kind != 0) {
                    ag.Add(ac);
                }
                if (ad.Kind != 0) {
                    ag.Add(ad);
                }
                if (ae.Kind != 0) {
                    ag.Add(ae);
                }
            }
            else {
                // Same Kind 1 argument rule as the other lookups.
                string ah = ac.Kind == 1 ? ac.Pattern : null;
                string ai = ad.Kind == 1 ? ad.Pattern : null;
                string aj = ae.Kind == 1 ? ae.Pattern : null;
                // With no exact procedure name and IsTracked on, parameters are fetched per
                // procedure that ReadProcedureInfos lists. That call expands across schemas when
                // ExpandCatalogSchemas is on.
                if (aj == null && aa.IsTracked && this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true)) {
                    CacheFlags ak = new CacheFlags();
                    ak.UseCache = this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    ak.UseIndex = aa.IsValidated;
                    ak.IsFrozen = false;
                    EvdeFen.Sql.SpInfo[] al = this.ReadProcedureInfos(ah, ai, aj, ak);
                    if (al != null) {
                        foreach (SpInfo am in al) {
                            af.P(ab.GetProcedureParameters(am.GetCatalogName(), am.GetSchemaName(), am.GetProcedureName()));
                        }
                    }
                }
                else {
                    af.P(ab.GetProcedureParameters(ah, ai, aj));
                }
                if (this.IsPatternFilter(ac)) {
                    ag.Add(ac);
                }
                if (this.IsPatternFilter(ad)) {
                    ag.Add(ad);
                }
                if (this.IsPatternFilter(ae)) {
                    ag.Add(ae);
                }
            }
            // Direction patterns: "6" only when IsCompressed is false, "5" when IsEncrypted is
            // false, and "3" always.
            if (!aa.IsCompressed) {
                LikePattern ak = new LikePattern(6, "6", null, "Direction");
                if (this.IsPatternFilter(ak)) {
                    ag.Add(ak);
                }
            }
            if (!aa.IsEncrypted) {
                LikePattern ak = new LikePattern(6, "5", null, "Direction");
                ag.Add(ak);
            }
            LikePattern ao = new LikePattern(6, "3", null, "Direction");
            ag.Add(ao);
            af.k(ag);
            return af.GetAllParameters();
        }

        /// <summary>
        /// Index lookup follows the same pattern scheme. Whenever the metadata source returns null
        /// for a table, QueryRewriter.b supplies the indexes instead.
        /// </summary>
        internal IndexInfo[] QueryIndexes(string p, string t, string z, SchemaFlags aa) {
            LikePattern ab = LikePattern.Parse(p, "CatalogName", aa.IsRequired);
            LikePattern ac = LikePattern.Parse(t, "SchemaName", aa.IsRequired);
            LikePattern ad = LikePattern.Parse(z, "TableName", aa.IsRequired);
            string ae = ab.Kind == 1 ? ab.Pattern : null;
            string af = ac.Kind == 1 ? ac.Pattern : null;
            string ag = ad.Kind == 1 ? ad.Pattern : null;
            IndexInfoList ah = new IndexInfoList();
            ItemList<LikePattern> ai = new ItemList<LikePattern>();
            IDataAccess aj = this.GetMetadataAccess();
            if (this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportMetaQueryFilter, false)) {
                EvdeFen.Sql.IndexInfo[] ak = aj.GetIndexes(p, t, z);
                if (ak == null) {
                    ak = QueryRewriter.b(this, p, t, z);
                }
                ah.P(ak);
            }
            else {
                // IsNullable with no exact table expands over every table and view found, with
                // IsUnique used as IsVisible.
                if (ag == null && aa.IsNullable) {
                    ExecutionFlags al = new ExecutionFlags();
                    al.IsEnabled = this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.ExpandCatalogSchemas, true);
                    al.IsVisible = aa.IsUnique;
                    al.IsNew = false;
                    al.IsDeleted = true;
                    EvdeFen.Sql.TableInfo[] am = this.GetTableTypeInfos(p, t, z, al);
                    EvdeFen.Sql.TableInfo[] an = this.GetViewTypeInfos(p, t, z, al);
                    int ao = am == null ? 0 : am.Length;
                    int ap = an == null ? 0 : an.Length;
                    for (int aq = 0, ar = ao + ap; aq < ar; aq = aq + 1) {
                        EvdeFen.Sql.TableInfo @as = aq < ao ? am[aq] : an[aq - ao];
                        EvdeFen.Sql.IndexInfo[] at = aj.GetIndexes(@as.GetCatalogName(), @as.GetSchemaName(), @as.GetTableName());
                        if (at == null) {
                            at = QueryRewriter.b(this, @as.GetCatalogName(), @as.GetSchemaName(), @as.GetTableName());
                        }
                        ah.P(at);
                    }
                }
                else {
                    EvdeFen.Sql.IndexInfo[] @as = aj.GetIndexes(ae, af, ag);
                    if (@as == null) {
                        @as = QueryRewriter.b(this, ae, af, ag);
                    }
                    ah.P(@as);
                }
                if (this.IsPatternFilter(ab)) {
                    ai.Add(ab);
                }
                if (this.IsPatternFilter(ac)) {
                    ai.Add(ac);
                }
                if (this.IsPatternFilter(ad)) {
                    ai.Add(ad);
                }
            }
            ah.k(ai);
            // IsSealed makes the final i() call.
            if (aa.IsSealed) {
                ah.i();
            }
            return ah.b();
        }

        /// <summary>
        /// Turns catalog and schema arguments into concrete pairs for per-schema loops. Patterns
        /// are parsed with true, and only Kind 1 values are taken as names. Gaps are filled from
        /// properties for multi-catalog or multi-schema providers, and from the current names
        /// otherwise.
        /// </summary>
        private EvdeFen.Sql.SchemaInfo[] ResolveSchemas(string p, string t) {
            LikePattern z = LikePattern.Parse(p, "CatalogName", true);
            LikePattern aa = LikePattern.Parse(t, "SchemaName", true);
            string ab = z.Kind == 1 ? z.Pattern : null;
            string ac = aa.Kind == 1 ? aa.Pattern : null;
            EvdeFen.Sql.CatalogInfo[] ad = null;
            SchemaInfoCollection ae = new SchemaInfoCollection();
            bool af = this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
            bool ag = this.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
            if (ab == null) {
                if (af) {
                    // With multiple catalogs, the property named by CatalogProperty wins over
                    // "catalog"; the schema below follows the same rule.
                    if (!StringUtil2.ge(this.GetConnectionProperty(this.GetOptionString(EvdeFen.Sql.DbOptions.CatalogProperty)))) {
                        ab = this.GetConnectionProperty(this.GetOptionString(EvdeFen.Sql.DbOptions.CatalogProperty));
                    }
                    else if (!StringUtil2.ge(this.GetConnectionProperty("catalog"))) {
                        ab = this.GetConnectionProperty("catalog");
                    }
                }
                else {
                    ab = this.GetCatalogName();
                }
            }
            if (ac == null) {
                if (ag) {
                    if (!StringUtil2.ge(this.GetConnectionProperty(this.GetOptionString(EvdeFen.Sql.DbOptions.SchemaProperty)))) {
                        ac = this.GetConnectionProperty(this.GetOptionString(EvdeFen.Sql.DbOptions.SchemaProperty));
                    }
                    else if (!StringUtil2.ge(this.GetConnectionProperty("schema"))) {
                        ac = this.GetConnectionProperty("schema");
                    }
                }
                else {
                    ac = this.GetSchemaName();
                }
            }
            try {
                // Four cases. With both multiple, every catalog's schemas, or the given schema in
                // each catalog. Catalogs only: one entry per catalog with the schema. Schemas
                // only: all schemas from GetSchemas(null), or the given pair. Neither: the single
                // pair.
                if (af & ag) {
                    ad = ab == null ? this.GetCatalogs() : new EvdeFen.Sql.CatalogInfo[] { new EvdeFen.Sql.CatalogInfo(ab, null) };
                    if (ad != null && ad.Length > 0) {
                        if (ac == null) {
                            foreach (EvdeFen.Sql.CatalogInfo ah in ad) {
                                EvdeFen.Sql.SchemaInfo[] ai = GetSchemas(ah.GetCatalogName());
                                if (ai != null) {
                                    foreach (EvdeFen.Sql.SchemaInfo aj in ai) {
                                        ae.Q(aj);
                                    }
                                }
                            }
                        }
                        else {
                            foreach (EvdeFen.Sql.CatalogInfo ah in ad) {
                                ae.Q(new EvdeFen.Sql.SchemaInfo(ah.GetCatalogName(), ac, null));
                            }
                        }
                    }
                }
                else if (af && !ag) {
                    if (ab == null) {
                        ad = this.GetCatalogs();
                        for (int ah = 0; ad != null && ah < ad.Length; ah = ah + 1) {
                            ae.Q(new EvdeFen.Sql.SchemaInfo(ad[ah].GetCatalogName(), ac, null));
                        }
                    }
                    else {
                        ae.Q(new EvdeFen.Sql.SchemaInfo(ab, ac, null));
                    }
                }
                else if (!af & ag) {
                    if (ac == null) {
                        EvdeFen.Sql.SchemaInfo[] ah = GetSchemas(null);
                        if (ah != null) {
                            foreach (EvdeFen.Sql.SchemaInfo ai in ah) {
                                ae.Q(ai);
                            }
                        }
                    }
                    else {
                        ae.Q(new EvdeFen.Sql.SchemaInfo(ab, ac, null));
                    }
                }
                else {
                    ae.Q(new EvdeFen.Sql.SchemaInfo(ab, ac, null));
                }
                // When no schema name was fixed, every pattern whose Kind is not 0 is handed to k.
                if (ac == null) {
                    ItemList<LikePattern> ah = new ItemList<LikePattern>();
                    if (z.Kind != 0) {
                        ah.Add(z);
                    }
                    if (aa.Kind != 0) {
                        ah.Add(aa);
                    }
                    if (ah.CM() > 0) {
                        ae.k(ah);
                    }
                }
                // Schemas from user-defined views are added when new and inside the chosen catalog
                // and schema, matched with StringUtil2.ch.
                if (!this.Options.IsRealDb() && !StringUtil2.ge(this.GetUserDefinedViewsPath())) {
                    ViewAwareDataAccess ah = new ViewAwareDataAccess(this, null);
                    if (this.GetPropertyWithDefaults("UserDefinedViewsStore") != null) {
                        object ai = this.GetPropertyWithDefaults("UserDefinedViewsStore");
                        ah.AddView(new ScriptViewsContext(this, ai));
                    }
                    ah.AddView(JsonViewsContext.GetInstance(this, this.GetUserDefinedViewsPath()));
                    if (ah.HasViews()) {
                        EvdeFen.Sql.SchemaInfo[] al = ah.GetViewSchemas();
                        foreach (EvdeFen.Sql.SchemaInfo am in al) {
                            if (ae.FindSchemaIndex(am.GetCatalogName(), am.GetSchemaName()) == -1) {
                                if (ab == null || StringUtil2.ch(ab, am.GetCatalogName())) {
                                    if (ac == null || StringUtil2.ch(ac, am.GetSchemaName())) {
                                        ae.Q(am);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ah) {
                // Every failure, including a ProviderException, is rewrapped.
                throw new ProviderException("ConnectionException", ProviderException2.GetExceptionMessage(ah), ah);
            }
            return ae.GetAllSchemas();
        }

        /// <summary>
        /// Built once and cached until ResetConnection, which closes it and clears the field, so a
        /// reopened connection builds a new chain. Wrapping order:
        /// logging around the base access, then the metadata cache, then pseudo tables, then
        /// user-defined views on the outside.
        /// </summary>
        private IDataAccess GetMetadataAccess() {
            if (metadataAccess == null) {
                IDataAccess t = this.GetReadAccess();
                // Logging sits directly on the base access, beneath every cache and view layer
                // added below.
                t = new ProviderConnection2.LoggingDataAccess(t, this);
                // Real databases keep only the logging layer unless ForceMetadataCache is on.
                if (!this.Options.IsRealDb() || this.GetBoolOption("ForceMetadataCache", false)) {
                    MetadataFlags z = MetadataCacheContext.BuildSettings(this);
                    ISchemaReader aa;
                    // cachemetadata on with UseNewMetadataCache (default true) adds
                    // MetadataCacheContext and connects it at once. With UseNewMetadataCache off,
                    // MetaCacheDataAccess is always added, and MetadataTableCache on top when any
                    // flag is set. With cachemetadata off, MetadataCacheContext is still added
                    // when any flag is set.
                    if (this.GetBoolOption("cachemetadata", false)) {
                        if (this.GetBoolOption("UseNewMetadataCache", true)) {
                            if (this.HasMetadataFlags(z)) {
                                t = new MetadataCacheContext(this, t);
                                try {
                                    t.Connect();
                                }
                                catch (Exception ac) {
                                    string ad = StringUtil2.QA(ac);
                                    this.LogMessage(ad, 1, "META", "Schema");
                                    // A connect failure is logged and rethrown as a plain
                                    // Exception before the field is assigned, so the next call
                                    // builds the chain again.
                                    throw new Exception(ad, ac);
                                }
                            }
                        }
                        else {
                            if (this.GetBoolOption("cachemetadata", false)) {
                                t = new MetaCacheDataAccess(this, t);
                            }
                            if (this.HasMetadataFlags(z)) {
                                t = new MetadataTableCache(this, t);
                            }
                        }
                    }
                    else if (this.HasMetadataFlags(z)) {
                        t = new MetadataCacheContext(this, t);
                        try {
                            t.Connect();
                        }
                        catch (Exception ac) {
                            string ad = "Unable to connect to the caching database.";
                            this.LogMessage(ad, 1, "META", "Schema");
                            throw new Exception(ad, ac);
                        }
                    }
                    aa = this.CreatePseudoTableProvider();
                    if (aa != null) {
                        t = new MetadataFilterDataAccess(this, t, aa);
                    }
                    if (!StringUtil2.ge(this.GetUserDefinedViewsPath())) {
                        t = new ViewAwareDataAccess(this, t);
                        if (this.GetPropertyWithDefaults("UserDefinedViewsStore") != null) {
                            object ab = this.GetPropertyWithDefaults("UserDefinedViewsStore");
                            ((ViewAwareDataAccess) t).AddView(new ScriptViewsContext(this, ab));
                        }
                        ((ViewAwareDataAccess) t).AddView(JsonViewsContext.GetInstance(this, this.GetUserDefinedViewsPath()));
                    }
                }
                // Stored only after the whole chain has been built.
                this.metadataAccess = t;
            }
            return this.metadataAccess;
        }

        /// <summary>
        /// Key columns come from GetColumnListFiltered with IsActive true, so no 1002 filter
        /// applies.
        /// </summary>
        private ColumnInfo[] GetKeyColumns(string p, string t, string z) {
            ColumnInfoCollection aa = this.GetColumnListFiltered(p, t, z, true);
            ColumnInfoCollection ab = new ColumnInfoCollection();
            for (int ac = 0; ac < aa.a(); ac = ac + 1) {
                ColumnInfo ad = aa.Y(ac);
                if (ad.GetIsKey()) {
                    ab.Q(ad);
                }
            }
            return ab.ToArray();
        }

        /// <summary>
        /// Only columns whose reference StringUtil2.ge rejects produce keys, and QueryRewriter.MT
        /// shares one SynchronizedHashtable across them. A table without such columns gets
        /// SqlMetadataHelpers.EmptyForeignKeys.
        /// </summary>
        private ForeignKeyInfo[] GetReferenceForeignKeys(string p, string t, string z) {
            ColumnInfoCollection aa = this.GetColumnListFiltered(p, t, z, true);
            ForeignKeyComparer ab = null;
            SynchronizedHashtable ac = new SynchronizedHashtable();
            for (int ad = 0; ad < aa.a(); ad = ad + 1) {
                ColumnInfo ae = aa.GetColumn(ad);
                if (!StringUtil2.ge(ae.GetReference())) {
                    if (ab == null) {
                        ab = new ForeignKeyComparer();
                    }
                    ab.P(QueryRewriter.MT(ae, ac));
                }
            }
            if (ab == null) {
                return SqlMetadataHelpers.EmptyForeignKeys;
            }
            return ab.GetAll();
        }

        private bool HasMetadataFlags(MetadataFlags p) {
            // True when the cache settings report any metadata kind.
            if (p.ReportsCatalog || p.ReportsKey || p.ReportsIndex || p.ReportsProcedure || p.ReportsSchema || p.ReportsParameter || p.ReportsTable || p.ReportsColumn) {
                return true;
            }
            return false;
        }

        public ReplicationOptions GetCacheSettings() {
            try {
                // Built from GetVersion's unmasked string; any failure falls back to default
                // ReplicationOptions.
                return ReplicationOptions.Create(this.GetVersion(), null, null);
            }
            catch (Exception) {
                return new ReplicationOptions();
            }
        }

        private static void SetOrRemove(SynchronizedHashtable p, string t, string z) {
            // Keys are lowercased with String.ToLower in the current culture. A null value removes
            // an existing key and otherwise does nothing.
            string aa = t.ToLower();
            if (z == null) {
                if (p.ContainsKey(aa)) {
                    p.Remove(aa);
                    return;
                }
            }
            else {
                p.Put(aa, z);
            }
        }

        internal static string NextSessionId() {
            // Interlocked.Increment keeps ids unique across threads; the first id in a process is
            // "1".
            return string.Concat(Interlocked.Increment(ref ProviderConnection2.sessionCounter));
        }

        /// <summary>
        /// A null array gives -1; matching uses StringUtil2.ch.
        /// </summary>
        private static int IndexOfIgnoreCase(string[] p, string t) {
            if (p != null) {
                for (int z = 0; z < p.Length; z = z + 1) {
                    if (StringUtil2.ch(p[z], t)) {
                        return z;
                    }
                }
            }
            return -1;
        }

        private bool IsPatternFilter(LikePattern p) {
            // Kinds 2, 3, 4 and 6 pass; kinds 0 and 1 never do.
            return p.Kind == 4 || p.Kind == 2 || p.Kind == 3 || p.Kind == 6;
        }

        public static object SharedLock = new object();
        /// <summary>
        /// Shared by every instance through NextSessionId.
        /// </summary>
        private static long sessionCounter = 0L;
        /// <summary>
        /// Guards only the one-time build of featureFlags.
        /// </summary>
        private static readonly object featureLock = new object();

        /// <summary>
        /// Innermost wrapper around the base access. Each call logs an Executing message at level 2
        /// and the outcome at level 1 with the result count and milliseconds. Results are rewritten
        /// per ReturnCatalog, ReturnSchema and UpperCaseIdentifiers, and exceptions are logged and
        /// rethrown unchanged.
        /// </summary>
        internal sealed class LoggingDataAccess : ProxyIDataAccess, IRelationalDataAccess {
            private ProviderConnection2 connection;

            /// <summary>
            /// The base class receives the connection first and the wrapped access second.
            /// </summary>
            public LoggingDataAccess(IDataAccess p, ProviderConnection2 t) : base(t, p) {
                this.connection = t;
            }

            public override CatalogInfo[] GetCatalogs() {
                this.connection.LogMessage(LocalizedMessages2.Format("Executing catalog query", new object[0]), 2, "META", "Schema");
                long p = SystemHelpers.NowUnixMillis();
                try {
                    CatalogInfo[] t = this.GetNext().GetCatalogs();
                    if (t != null) {
                        this.connection.Settings.LoadSettings(this.connection);
                        // ReturnCatalog off empties a non-null result; a null result stays null.
                        if (!this.connection.Settings.ReturnCatalog) {
                            t = new CatalogInfo[0];
                        }
                    }
                    long z = SystemHelpers.NowUnixMillis();
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  catalog query", new object[0])," ",LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[]{t == null ? 0 : t.Length, z - p})}), 1, "META", "Schema");
                    return t;
                }
                catch (Exception ex) {
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  catalog query", new object[0])," ",LocalizedMessages2.Format("Error: {0}", new object[]{StringUtil2.QA(ex)})}), 1, "META", "Schema");
                    throw;
                }
            }

            public override SchemaInfo[] GetSchemas(string p) {
                this.connection.LogMessage(LocalizedMessages2.Format("Executing schema query: [{0}]", new object[]{p == null ? "<NULL>" : p}), 2, "META", "Schema");
                long t = SystemHelpers.NowUnixMillis();
                try {
                    EvdeFen.Sql.SchemaInfo[] z = this.GetNext().GetSchemas(p);
                    if (z != null) {
                        ProviderConnection2.ConnectionSettings aa = this.connection.GetSettings2();
                        // A new array is built only when some setting can change values; entries
                        // that need no change are reused as they are.
                        if (aa.UpperCaseIdentifiers || !aa.ReturnCatalog || !aa.ReturnSchema) {
                            EvdeFen.Sql.SchemaInfo[] ab = new SchemaInfo[z.Length];
                            for (int ac = 0; ac < z.Length; ac = ac + 1) {
                                EvdeFen.Sql.SchemaInfo ad = z[ac];
                                string ae = ad.GetCatalogName();
                                string af = ad.GetSchemaName();
                                bool ag = false;
                                if (!aa.ReturnCatalog && ae != null) {
                                    ae = null;
                                    ag = true;
                                }
                                if (!aa.ReturnSchema && af != null) {
                                    af = null;
                                    ag = true;
                                }
                                if (aa.UpperCaseIdentifiers) {
                                    ae = StringUtil2.gs(ae);
                                    af = StringUtil2.gs(af);
                                    ag = true;
                                }
                                if (ag) {
                                    ab[ac] = SchemaInfo.CreateFrom(ad, ae, af);
                                }
                                else {
                                    ab[ac] = ad;
                                }
                            }
                            z = ab;
                        }
                    }
                    long ah = SystemHelpers.NowUnixMillis();
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  schema query: [{0}]", new object[]{p == null ? "<NULL>" : p})," ",LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[]{z == null ? 0 : z.Length, ah - t})}), 1, "META", "Schema");
                    return z;
                }
                catch (Exception ex) {
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  schema query: [{0}]", new object[]{p == null ? "<NULL>" : p})," ",LocalizedMessages2.Format("Error: {0}", new object[]{StringUtil2.QA(ex)})}), 1, "META", "Schema");
                    throw;
                }
            }

            public override TableInfo[] GetTables(string p, string t, string z, string[] aa) {
                this.connection.LogMessage(LocalizedMessages2.Format("Executing table schema query: [{0}]", new object[]{z == null ? "<NULL>" : z}), 2, "META", "Schema");
                long ab = SystemHelpers.NowUnixMillis();
				try {
                    // Table results also pass through the Tables and Views filters in
                    // ApplyTableFilters.
                    TableInfo[] ac = this.ApplyTableFilters(p, t, z, aa);
                    long ad = SystemHelpers.NowUnixMillis();
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  table schema query: Table: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[]{ac == null ? 0 : ac.Length, ad - ab})}), 1, "META", "Schema");
					return ac;
				}
				catch (Exception ad) {
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  table schema query: Table: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Error: {0}", new object[]{StringUtil2.QA(ad)})}), 1, "META", "Schema");
                    throw;
                }
            }

            public override ColumnInfo[] GetColumns(string p, string t, string z) {
                this.connection.LogMessage(LocalizedMessages2.Format("Executing column schema query: [{0}]", new object[]{z == null ? "<NULL>" : z}), 2, "META", "Schema");
                long aa = SystemHelpers.NowUnixMillis();
                try {
                    ColumnInfo[] ab = this.GetNext().GetColumns(p, t, z);
                    ProviderConnection2.ConnectionSettings ac = this.connection.GetSettings2();
                    // A QueryFullMetadata entry for Columns also renumbers ordinals from 0 per
                    // table, restarting whenever table, schema or catalog differ from the previous
                    // row. Example: rows T1 5, T1 6, T2 1 become 0, 1, 0.
                    bool ad = ProviderConnection2.IndexOfIgnoreCase((string[])this.connection.GetDbOption(EvdeFen.Sql.DbOptions.QueryFullMetadata), "Columns") > -1;
                    if ((ac.UpperCaseIdentifiers || !ac.ReturnCatalog || !ac.ReturnSchema) | ad) {
                        int af = 0;
                        for (int ag = 0; ag < ab.Length; ag = ag + 1) {
                            ColumnInfo ah = ab[ag];
                            string ai = ah.GetCatalogName();
                            string aj = ah.GetSchemaName();
                            string ak = ah.GetTableName();
                            string al = ah.GetColumnName();
                            int am = ah.GetOrdinal();
                            bool an = false;
                            if (!ac.ReturnCatalog && ai != null) {
                                ai = null;
                                an = true;
                            }
                            if (!ac.ReturnSchema && aj != null) {
                                aj = null;
                                an = true;
                            }
                            if (ac.UpperCaseIdentifiers) {
                                ai = StringUtil2.gs(ai);
                                aj = StringUtil2.gs(aj);
                                ak = StringUtil2.gs(ak);
                                al = StringUtil2.gs(al);
                                an = true;
                            }
                            if (ad) {
                                // The previous row may already have been rewritten in place, so
                                // the comparison sees rewritten names on both sides.
                                if (ag > 0) {
                                    ColumnInfo ao = ab[ag - 1];
                                    if (!StringUtil2.ch(ak, ao.GetTableName()) || !StringUtil2.ch(aj, ao.GetSchemaName()) || !StringUtil2.ch(ai, ao.GetCatalogName())) {
                                        af = 0;
                                    }
                                }
                                if (am != af) {
                                    am = af;
                                    an = true;
                                }
                                af = af + 1;
                            }
                            if (an) {
                                // Rewritten rows get the table name as table alias and the column
                                // name as column alias.
                                ab[ag] = ColumnInfo.CreateFrom(ah, am, ai, aj, ak, ak, al, al, ah.GetDataType(), ah.GetBinaryDataType(), ah.GetColumnSize(), ah.GetPrecision(), ah.GetScale(), ah.GetIsDbGenerated(), ah.GetIsOwnedByDB(), ah.GetIsHidden(), ah.GetIsNullable(), ah.GetIsReadonly(), ah.GetIsKey(), ah.GetIsAutoIncrement(), ah.GetDescription(), ah.GetReference());
                            }
                        }
                    }
                    long ae = SystemHelpers.NowUnixMillis();
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  column schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[]{ab == null ? 0 : ab.Length, ae - aa})}), 1, "META", "Schema");
                    return ab;
                }
                catch (Exception ex) {
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  column schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Error: {0}", new object[]{StringUtil2.QA(ex)})}), 1, "META", "Schema");
                    throw;
                }
            }

            public override SpInfo[] GetProcedures(string p, string t, string z) {
                this.connection.LogMessage(LocalizedMessages2.Format("Executing procedure schema query: [{0}]", new object[]{z == null ? "<NULL>" : z}), 2, "META", "Schema");
                long aa = SystemHelpers.NowUnixMillis();
                try {
                    SpInfo[] ab = this.GetNext().GetProcedures(p, t, z);
                    if (ab != null) {
                        ProviderConnection2.ConnectionSettings ad = this.connection.GetSettings2();
                        // Procedures follow the same catalog and schema rules, and uppercasing
                        // also covers the procedure name.
                        if (ad.UpperCaseIdentifiers || !ad.ReturnCatalog || !ad.ReturnSchema) {
                            for (int ae = 0, af = ab.Length; ae < af; ae = ae + 1) {
                                SpInfo ag = ab[ae];
                                string ah = ag.GetCatalogName();
                                string ai = ag.GetSchemaName();
                                string aj = ag.GetProcedureName();
                                bool ak = false;
                                if (!ad.ReturnCatalog && ah != null) {
                                    ah = null;
                                    ak = true;
                                }
                                if (!ad.ReturnSchema && ai != null) {
                                    ai = null;
                                    ak = true;
                                }
                                if (ad.UpperCaseIdentifiers) {
                                    ah = StringUtil2.gs(ah);
                                    ai = StringUtil2.gs(ai);
                                    aj = StringUtil2.gs(aj);
                                    ak = true;
                                }
                                if (ak) {
                                    ab[ae] = SpInfo.CreateFrom(ag, ah, ai, aj, ag.GetProcedureType(), ag.GetIsHidden(), ag.GetDescription());
                                }
                            }
                        }
                    }
                    long ac = SystemHelpers.NowUnixMillis();
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  procedure schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[]{ab == null ? 0 : ab.Length, ac - aa})}), 1, "META", "Schema");
                    return ab;
                }
                catch (Exception ex) {
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  procedure schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Error: {0}", new object[]{StringUtil2.QA(ex)})}), 1, "META", "Schema");
                    throw;
                }
            }

            public override SpParameterInfo[] GetProcedureParameters(string p, string t, string z) {
                this.connection.LogMessage(LocalizedMessages2.Format("Executing procedure parameters schema query: [{0}]", new object[]{z == null ? "<NULL>" : z}), 2, "META", "Schema");
                long aa = SystemHelpers.NowUnixMillis();
                try {
                    SpParameterInfo[] ab = this.GetNext().GetProcedureParameters(p, t, z);
                    if (ab != null) {
                        ProviderConnection2.ConnectionSettings ad = this.connection.GetSettings2();
                        // Parameter rows also uppercase procedure and parameter names; ordinal and
                        // id are kept.
                        if (ad.UpperCaseIdentifiers || !ad.ReturnCatalog || !ad.ReturnSchema) {
                            for (int ae = 0; ae < ab.Length; ae = ae + 1) {
                                SpParameterInfo af = ab[ae];
                                string ag = af.GetCatalogName();
                                string ah = af.GetSchemaName();
                                string ai = af.GetProcedureName();
                                string aj = af.GetParameterName();
                                bool ak = false;
                                if (!ad.ReturnCatalog && ag != null) {
                                    ag = null;
                                    ak = true;
                                }
                                if (!ad.ReturnSchema && ah != null) {
                                    ah = null;
                                    ak = true;
                                }
                                if (ad.UpperCaseIdentifiers) {
                                    ag = StringUtil2.gs(ag);
                                    ah = StringUtil2.gs(ah);
                                    ai = StringUtil2.gs(ai);
                                    aj = StringUtil2.gs(aj);
                                    ak = true;
                                }
                                if (ak) {
                                    ab[ae] = SpParameterInfo.CreateFrom(af, af.GetOrdinal(), af.GetId(), ag, ah, ai, aj, af.GetParamType(), af.GetDataType(), af.GetColumnSize(), af.GetPrecision(), af.GetScale(), af.GetIsNullable(), af.GetIsRequired(), af.GetDataTypeName(), af.GetDescription());
                                }
                            }
                        }
                    }
                    long ac = SystemHelpers.NowUnixMillis();
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  procedure parameters schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[]{ab == null ? 0 : ab.Length, ac - aa})}), 1, "META", "Schema");
                    return ab;
                }
                catch (Exception ex) {
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  procedure parameters schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Error: {0}", new object[]{StringUtil2.QA(ex)})}), 1, "META", "Schema");
                    throw;
                }
            }

            public override IndexInfo[] GetIndexes(string p, string t, string z) {
                this.connection.LogMessage(LocalizedMessages2.Format("Executing indexes schema query: [{0}]", new object[]{z == null ? "<NULL>" : z}), 2, "META", "Schema");
                long aa = SystemHelpers.NowUnixMillis();
                try {
                    IndexInfo[] ab = this.GetNext().GetIndexes(p, t, z);
                    if (ab != null) {
                        ProviderConnection2.ConnectionSettings ad = this.connection.GetSettings2();
                        // Index rows also uppercase table, column and index names.
                        if (ad.UpperCaseIdentifiers || !ad.ReturnCatalog || !ad.ReturnSchema) {
                            for (int ae = 0; ae < ab.Length; ae = ae + 1) {
                                IndexInfo af = ab[ae];
                                string ag = af.GetCatalogName();
                                string ah = af.GetSchemaName();
                                string ai = af.GetTableName();
                                string aj = af.GetColumnName();
                                string ak = af.GetIndexName();
                                bool al = false;
                                if (!ad.ReturnCatalog && ag != null) {
                                    ag = null;
                                    al = true;
                                }
                                if (!ad.ReturnSchema && ah != null) {
                                    ah = null;
                                    al = true;
                                }
                                if (ad.UpperCaseIdentifiers) {
                                    ag = StringUtil2.gs(ag);
                                    ah = StringUtil2.gs(ah);
                                    ai = StringUtil2.gs(ai);
                                    aj = StringUtil2.gs(aj);
                                    ak = StringUtil2.gs(ak);
                                    al = true;
                                }
                                if (al) {
                                    ab[ae] = IndexInfo.CreateFrom(af, ag, ah, ai, ak, aj, af.GetIsUnique(), af.GetIsprimary(), af.GetType(), af.GetSortOrder(), af.GetOrdinal());
                                }
                            }
                        }
                    }
                    long ac = SystemHelpers.NowUnixMillis();
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  indexes schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Success: {0} results ({1} ms)", new object[]{ab == null ? 0 : ab.Length, ac - aa})}), 1, "META", "Schema");
                    return ab;
                }
                catch (KeyFormatException ex) {
                    this.connection.WriteMetaLog(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  indexes schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Warning: {0}", new object[]{StringUtil2.QA(ex)})}), 2);
                    throw;
                }
                catch (Exception ex) {
                    this.connection.LogMessage(StringUtil2.QG("{0}{1}{2}", new string[]{LocalizedMessages2.Format("Executed  indexes schema query: [{0}]", new object[]{z == null ? "<NULL>" : z})," ",LocalizedMessages2.Format("Error: {0}", new object[]{StringUtil2.QA(ex)})}), 1, "META", "Schema");
                    throw;
                }
            }

            /// <summary>
            /// Relational calls reach the next layer only when it implements IRelationalDataAccess;
            /// otherwise they return null or do nothing.
            /// </summary>
            public IResultSet GetRelationalCatalogs(string p) {
                if (_next is IRelationalDataAccess) {
                    return ((IRelationalDataAccess)_next).GetRelationalCatalogs(p);
                }
                return null;
            }

            public IResultSet GetRelationalUsers(string p) {
                if (_next is IRelationalDataAccess) {
                    return ((IRelationalDataAccess)_next).GetRelationalUsers(p);
                }
                return null;
            }

            public void ChangeCatalog(string p) {
                if (_next is IRelationalDataAccess) {
                    ((IRelationalDataAccess)_next).ChangeCatalog(p);
                }
            }

            /// <summary>
            /// Foreign keys pass through without logging or rewriting.
            /// </summary>
            public override ForeignKeyInfo[] GetForeignKeys(string p, string t, string z, int aa) {
                return this.GetNext().GetForeignKeys(p, t, z, aa);
            }
            
            /// <summary>
            /// Applies the Tables and Views properties. A null type list uses both. Otherwise each
            /// one is used only when "TABLE" or "VIEW" is among the types. When StringUtil2.ge
            /// accepts both values, the next layer answers unchanged.
            /// </summary>
            private TableInfo[] ApplyTableFilters(string catalog, string schema, string table, string[] aa) {
                this.connection.Settings.LoadSettings(this.connection);
                ProviderConnection2.ConnectionSettings ab = this.connection.Settings;
                string ac = null;
                string ad = null;
                if (aa == null) {
                    ac = ab.TablesFilter;
                    ad = ab.ViewsFilter;
                }
                else {
                    if (StringUtil2.cY(aa, "TABLE")) {
                        ac = ab.TablesFilter;
                    }
                    if (StringUtil2.cY(aa, "VIEW")) {
                        ad = ab.ViewsFilter;
                    }
                }
                TableInfoCollection ae = new TableInfoCollection();
                IDataAccess af = this.GetNext();
                if (StringUtil2.ge(ac) && StringUtil2.ge(ad)) {
                    ae.P(af.GetTables(catalog, schema, table, aa));
                }
                else {
                    // With a Tables filter, all table types are fetched, and AddConfiguredTables
                    // builds the listed entries into ah. With "*", the fetched collection goes to
                    // ae.b and listed names already fetched are not added again. Without it, a
                    // name found by FindTableIndex is added from the fetch. Names not fetched are
                    // added as built. Example: Tables "A,B", fetch A and C: A comes from the
                    // fetch, B as built, C not at all.
                    if (!StringUtil2.ge(ac)) {
                        TableInfoCollection ag = new TableInfoCollection(af.GetTables(catalog, schema, table, this.connection.GetTableTypeExtension().GetTableTypes()));
                        TableInfoCollection ah = new TableInfoCollection();
                        bool ai = this.AddConfiguredTables(ac, ah, true, catalog, schema);
                        if (ai) {
                            ae.b(ag);
                        }
                        ItemEnumerator2<TableInfo> aj = ah.f().i();
                        try {
                            while (aj.MoveNext()) {
                                TableInfo ak = aj.Current;
                                int al = ag.FindTableIndex(ak.GetCatalogName(), ak.GetSchemaName(), ak.GetTableName());
                                if (al > -1) {
                                    if (!ai) {
                                        ae.Q(ag.Y(al));
                                    }
                                }
                                else {
                                    ae.Q(ak);
                                }
                            }
                        }
                        finally {
                            if (aj != null) {
                                ((System.IDisposable)aj).Dispose();
                            }
                        }
                    }
                    // Views follow the same rules, with the view types and "VIEW" entries.
                    if (!StringUtil2.ge(ad)) {
                        TableInfoCollection ag = new TableInfoCollection(af.GetTables(catalog, schema, table, this.connection.GetTableTypeExtension().GetViewTypes()));
                        TableInfoCollection ah = new TableInfoCollection();
                        bool ai = this.AddConfiguredTables(ad, ah, false, catalog, schema);
                        if (ai) {
                            ae.b(ag);
                        }
                        ItemEnumerator2<TableInfo> aj = ah.f().i();
                        try {
                            while (aj.MoveNext()) {
                                TableInfo ak = aj.Current;
                                int al = ag.FindTableIndex(ak.GetCatalogName(), ak.GetSchemaName(), ak.GetTableName());
                                if (al > -1) {
                                    if (!ai) {
                                        ae.Q(ag.Y(al));
                                    }
                                }
                                else {
                                    ae.Q(ak);
                                }
                            }
                        }
                        finally {
                            if (aj != null) {
                                ((System.IDisposable)aj).Dispose();
                            }
                        }
                    }
                }
                // ReturnViewsAsTables reports view types as "TABLE". Rewritten entries go back
                // through ae.n at the same index.
                if (ab.UpperCaseIdentifiers || !ab.ReturnCatalog || !ab.ReturnSchema || ab.ReturnViewsAsTables) {
                    for (int ag = 0, ah = ae.a(); ag < ah; ag = ag + 1) {
                        TableInfo ai = ae.Y(ag);
                        string aj = ai.GetCatalogName();
                        string ak = ai.GetSchemaName();
                        string al = ai.GetTableName();
                        string am = ai.GetTableType();
                        bool an = false;
                        if (!ab.ReturnCatalog && aj != null) {
                            aj = null;
                            an = true;
                        }
                        if (!ab.ReturnSchema && ak != null) {
                            ak = null;
                            an = true;
                        }
                        if (ab.UpperCaseIdentifiers) {
                            aj = StringUtil2.gs(aj);
                            ak = StringUtil2.gs(ak);
                            al = StringUtil2.gs(al);
                            an = true;
                        }
                        if (ab.ReturnViewsAsTables && StringUtil2.cY(this.connection.GetTableTypeExtension().GetViewTypes(), am)) {
                            am = "TABLE";
                            an = true;
                        }
                        if (an) {
                            TableInfo ao = TableInfo.CreateFrom(ai, aj, ak, al, am, ai.GetProperties(), ai.GetRemark(), ai.GetIsHidden());
                            ae.n(ag, ao);
                        }
                    }
                }
                // When exactly "TABLE" was requested and views count as tables, views are fetched
                // through a recursive call and appended.
                if (ab.ReturnViewsAsTables && aa != null && aa.Length == 1 && StringUtil2.ch("TABLE", aa[0])) {
                    ae.P(this.ApplyTableFilters(catalog, schema, table, this.connection.GetTableTypeExtension().GetViewTypes()));
                }
                return ae.GetAll();
            }
            
            /// <summary>
            /// Parses the comma list into TableInfo entries of type TABLE or VIEW and returns true
            /// when "*" is among them. A list that StringUtil2.ge accepts returns false.
            /// </summary>
            private bool AddConfiguredTables(string p, TableInfoCollection t, bool z, string aa, string ab) {
                if (StringUtil2.ge(p)) {
                    return false;
                }
                bool ac = this.connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsOnlyCatalogOrSchema, false);
                bool ad = this.connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
                bool ae = this.connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
                string af = this.connection.GetCatalogName();
                string ag = this.connection.GetSchemaName();
                string ah = ad && !StringUtil2.ge(aa) ? aa : af;
                string ai = ae && !StringUtil2.ge(ab) ? ab : ag;
                bool aj = false;
                string[] ak = StringUtil2.Q(p, true, ',', true, true);
                foreach (string al in ak) {
                    if (al.Equals("*")) {
                        aj = true;
                    }
                    else {
                        EvdeFen.Sql.SqlTable am = AliasHelper.Y(new SqlTokenizer(al));
                        string an = am.GetCatalog();
                        string ao = am.GetSchema();
                        // With SupportsOnlyCatalogOrSchema, a multi-catalog provider reads the
                        // schema part of a two-part name as the catalog, and a multi-schema
                        // provider drops the catalog part.
                        if (ac & ad) {
                            an = ao;
                            ao = null;
                        }
                        else if (ac & ae) {
                            an = null;
                        }
                        // Throws when a multi-catalog provider finds that StringUtil2.ge accepts
                        // both the entry's catalog and the current catalog; the schema check below
                        // works the same way.
                        if (ad && StringUtil2.ge(an) && StringUtil2.ge(this.connection.GetCatalogName())) {
                            throw new CacheException("Core", "The catalog needs to be specified in the TABLE or VIEW property.", null);
                        }
                        if (ae && StringUtil2.ge(ao) && StringUtil2.ge(this.connection.GetSchemaName())) {
                            throw new CacheException("Core", "The schema needs to be specified in the TABLE or VIEW property.", null);
                        }
                        // Entries outside the requested or current catalog and schema are skipped.
                        // Missing parts are filled in, and names are uppercased when
                        // UpperCaseIdentifiers is on.
                        if (an == null || StringUtil2.ge(ah) || StringUtil2.ch(an, ah)) {
                            if (ao == null || StringUtil2.ge(ai) || StringUtil2.ch(ao, ai)) {
                                an = an == null ? ah : an;
                                ao = ao == null ? ai : ao;
                                string ap = this.connection.Settings.UpperCaseIdentifiers ? StringUtil2.gs(am.GetName()) : am.GetName();
                                t.Q(new TableInfo(an, ao, ap, z ? "TABLE" : "VIEW", null, null, false, null));
                            }
                        }
                    }
                }
                return aj;
            }
        }

        protected internal sealed partial class ConnectionSettings {
            public int? DefaultColumnSize = null;
            public int? DefaultDecimalPrecision = null;
            public int? DefaultDecimalScale = null;
            public int? DefaultTimestampScale = null;
            public int? BooleanColumnSize = null;
            public int? DateTimeColumnSize = null;
            public int? TimeColumnSize = null;
            public int? DateColumnSize = null;
            public string LogFile;
            public string LogModules;
            public int? Verbosity = null;
            public int? MaxPrecision = null;
            public int? MaxKeyColumnSize = null;
            public bool? Offline = null;
            public bool? QueryPassthroughEnabled = null;
            public bool? DisableTelemetry = null;
            public bool ReturnCatalog;
            public bool ReturnSchema;
            public bool ReturnViewsAsTables;
            public string BrowsableSchemas;
            public string TablesFilter;
            public string ViewsFilter;
            public bool UpperCaseIdentifiers;
            public bool ConvertDateTimeToGmt;
            /// <summary>
            /// Set only inside LoadSettings under the lock; ResetSettings clears it without taking
            /// the lock.
            /// </summary>
            private bool loaded;
            
            public ConnectionSettings() {
                this.loaded = false;
            }
            
            /// <summary>
            /// Double-checked load under lock(this): the second check inside the lock stops two
            /// threads from both loading. Values stay after ResetSettings until the next load
            /// replaces them.
            /// </summary>
            public void LoadSettings(ProviderConnection2 t) {
                if (!this.loaded) {
                    lock (this) {
                        if (this.loaded) {
                            return;
                        }
                        this.DefaultColumnSize = this.ReadInt(t, "defaultcolumnsize");
                        this.DefaultDecimalPrecision = this.ReadInt(t, "defaultdecimalprecision");
                        this.DefaultDecimalScale = this.ReadInt(t, "defaultdecimalscale");
                        this.DefaultTimestampScale = this.ReadInt(t, "defaulttimestampscale");
                        this.BooleanColumnSize = this.ReadInt(t, "booleancolumnsize");
                        this.DateTimeColumnSize = this.ReadInt(t, "datetimecolumnsize");
                        this.DateColumnSize = this.ReadInt(t, "datecolumnsize");
                        this.TimeColumnSize = this.ReadInt(t, "timecolumnsize");
                        this.LogFile = this.ReadLogFile(t);
                        this.LogModules = this.ReadLogModules(t);
                        this.Verbosity = this.ReadVerbosity(t);
                        this.MaxPrecision = this.ReadInt(t, "maxprecision");
                        this.MaxKeyColumnSize = this.ReadInt(t, "MaxKeyColumnSize");
                        this.Offline = this.ReadBool(t, "offline");
                        // The name of the QueryPassthrough property can be changed through a
                        // global option.
                        this.QueryPassthroughEnabled = this.ReadBool(t, ConfigHost.b.GetConfigAsString(EvdeFen.Sql.DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
                        this.DisableTelemetry = this.ReadBool(t, "DisableTelemetry");
                        // An unset DisableTelemetry property falls back to the environment
                        // variable of the same name.
                        if (!this.DisableTelemetry.HasValue) {
                            this.DisableTelemetry = this.ReadEnvironmentBool("DisableTelemetry");
                        }
                        // ReturnCatalog and ReturnSchema default to true; the other flags default
                        // to false.
                        this.ReturnCatalog = t.GetBoolOption("ReturnCatalog", true);
                        this.ReturnSchema = t.GetBoolOption("ReturnSchema", true);
                        this.ReturnViewsAsTables = t.GetBoolOption("ReturnViewsAsTables", false);
                        this.BrowsableSchemas = t.GetConnectionProperty("BrowsAbleSchemas");
                        this.TablesFilter = t.GetConnectionProperty("Tables");
                        this.ViewsFilter = t.GetConnectionProperty("Views");
                        this.UpperCaseIdentifiers = t.GetBoolOption("UpperCaseIdentifiers", false);
                        this.ConvertDateTimeToGmt = t.GetBoolOption("convertdatetimetogmt", false);
                        this.loaded = true;
                    }
                }
            }
            
            /// <summary>
            /// Only marks the snapshot stale; the fields keep their old values until the next
            /// LoadSettings.
            /// </summary>
            public void ResetSettings() {
                this.loaded = false;
            }
            
            private string ReadLogModules(ProviderConnection2 t) {
                return t.GetConnectionProperty("Logmodules");
            }
            
            private string ReadLogFile(ProviderConnection2 t) {
                // The EVDEFEN_LOG_FILE environment variable takes precedence over the Logfile
                // property.
                string z = QueryRewriter.X("EVDEFEN_LOG_FILE", null, null);
                if (StringUtil2.ge(z)) {
                    z = t.GetConnectionProperty("Logfile");
                }
                // A path that StringUtil2.gA rejects and that lacks "://" is combined with the
                // working directory. A failure keeps the path unchanged.
                if (z != null && z.Length > 0 && !StringUtil2.gA(z) && z.IndexOf("://") < 0) {
                    try {
                        z = StringUtil2.k(t.GetWorkingDirectory(), z);
                    }
                    catch (Exception) {
                    }
                }
                return z;
            }
            
            private int? ReadVerbosity(ProviderConnection2 t) {
                // The EVDEFEN_LOG_VERBOSITY environment variable takes precedence over the
                // Verbosity property.
                string z = QueryRewriter.X("EVDEFEN_LOG_VERBOSITY", null, null);
                // An unparsable environment value falls back to the Verbosity property.
                if (!StringUtil2.ge(z)) {
                    try {
                        return StringUtil2.z(z, 0);
                    }
                    catch (Exception) {
                    }
                }
                return this.ReadInt(t, "Verbosity");
            }
            
            /// <summary>
            /// A value that StringUtil2.ge accepts, or one whose parse throws, gives null rather
            /// than 0.
            /// </summary>
            private int? ReadInt(ProviderConnection2 t, string z) {
                string aa = t.GetConnectionProperty(z);
                if (!StringUtil2.ge(aa)) {
                    try {
                        return StringUtil2.z(aa, 0);
                    }
                    catch (Exception) {
                    }
                }
                return null;
            }
            
            private bool? ReadBool(ProviderConnection2 t, string z) {
                string aa = t.GetConnectionProperty(z);
                if (!StringUtil2.ge(aa)) {
                    try {
                        return StringUtil2.cS(aa, false);
                    }
                    catch (Exception) {
                    }
                }
                return null;
            }
            
            private bool? ReadEnvironmentBool(string t) {
                // Read directly through Environment.GetEnvironmentVariable, unlike the logging
                // variables, which go through QueryRewriter.X.
                string z = Environment.GetEnvironmentVariable(t);
                if (!StringUtil2.ge(z)) {
                    try {
                        return StringUtil2.cS(z, false);
                    }
                    catch (Exception) {
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Holder for the extension instances; any slot may be null.
        /// </summary>
        internal sealed class ExtensionSet {
            public IProviderOptionsExtension ProviderOptionsExtension;
            public IDataTypeExtension DataTypeExtension;
            public IFunctionResolver FunctionResolverExtension;
            public IColumnProvider BulkInfoExtension;
            public IColumnNames CapabilitiesExtension;
            public ITableTypeExtension TableTypeExtension;
            
            public ExtensionSet() {
            }
        }

        /// <summary>
        /// Renders a property table as a connection string. options is a bit set. 1 sorts keys.
        /// 256, 512, 1024, 2048 and 4096 skip private, cache-key, license, OAuth and hidden
        /// properties. 8192 skips non-string values. 16 and 32 mask sensitive and masked-value
        /// properties as "*****".
        /// </summary>
        internal sealed class ConnectionStringBuilder {
            private ProviderConnection2 connection;
            private TypedHashtable<string, object> properties;
            private ItemList<string> forcedKeys;
            private int options;
            
            public ConnectionStringBuilder(ProviderConnection2 p) {
                this.connection = p;
                // Uses the live property table itself, so the output reflects the properties at
                // the time Build2 runs.
                this.properties = p.Properties;
            }

            public ConnectionStringBuilder(ProviderConnection2 p, string t) {
                this.connection = p;
                // A table parsed from the string, so the properties rendered need not belong to
                // this connection.
                this.properties = this.ParseProperties(t);
            }
            
            /// <summary>
            /// Used for nested values, so they inherit the parent's options.
            /// </summary>
            private ConnectionStringBuilder(ProviderConnection2 p, TypedHashtable<string, object> t, int z) {
                this.connection = p;
                this.properties = t;
                this.options = z;
            }
            
            public void SetOptions(int p) {
                this.options = p;
            }
            
            /// <summary>
            /// Forced keys are appended before the filters run, whatever the filters decide.
            /// </summary>
            public void ForceKey(string p) {
                if (this.forcedKeys == null) {
                    this.forcedKeys = new ItemList<string>();
                }
                this.forcedKeys.Add(p);
            }
            
            public string Build2() {
                // global:: selects the namespace-level ConnectionStringBuilder, not this nested
                // class.
                global::SqlFunctions.ConnectionStringBuilder t = new global::SqlFunctions.ConnectionStringBuilder();
                ObjectList z = new ObjectList();
                ItemEnumerator aa = this.properties.GetKeyReader();
                while (aa.lA()) {
                    string ab = (string)aa.lV();
                    z.Add(ab);
                }
                // Only bit 1 sorts; otherwise keys keep the order in which the key reader returns
                // them.
                if ((this.options & 1) > 0) {
                    z.Sort();
                }
                for (int ac = 0; ac < z.GetCount(); ac = ac + 1) {
                    string ad = (string)z.GetAt(ac);
                    if (this.forcedKeys != null) {
                        using (ItemEnumerator2<string> ae = this.forcedKeys.i()) {
                            while (ae.MoveNext()) {
                                if (StringUtil2.ch(ae.Current, ad)) {
                                    this.AppendProperty(t, ad);
                                }
                            }
                        }
                    }
                    // Filter bits are checked in turn, and a key is appended only when none of the
                    // set bits matches it.
                    if ((this.options & 256) <= 0 || !this.connection.IsPrivateProperty(ad)) {
                        if ((this.options & 512) <= 0 || !this.connection.IsCacheKeyProperty(ad)) {
                            if ((this.options & 1024) <= 0 || !this.connection.IsLicenseProperty(ad)) {
                                if ((this.options & 2048) <= 0 || !this.connection.IsOAuthProperty(ad)) {
                                    if ((this.options & 4096) <= 0 || !this.connection.IsHiddenProperty(ad)) {
                                        this.AppendProperty(t, ad);
                                    }
                                }
                            }
                        }
                    }
                }
                return t.ToConnectionString();
            }
            
            private void AppendProperty(global::SqlFunctions.ConnectionStringBuilder p, string t) {
                // connectionobject is never written.
                if (t.Equals("connectionobject")) {
                    return;
                }
                object aa = this.properties.Get(t);
                string z;
                if (!(aa is string)) {
                    if ((this.options & 8192) > 0) {
                        return;
                    }
                    // Without bit 8192, a non-string value appears as its hash code.
                    z = string.Concat(aa.GetHashCode());
                }
                else {
                    z = (string)aa;
                }
                // Masking is applied before the nested rebuild below; when both masking bits
                // match, the value is still "*****".
                if ((this.options & 16) > 0 && this.connection.IsSensitiveProperty(t)) {
                    z = "*****";
                }
                if ((this.options & 32) > 0 && this.connection.IsMaskedValueProperty(t)) {
                    z = "*****";
                }
                // cacheconnection and other hold nested connection strings. They are rebuilt with
                // the same options, so their inner values are filtered and masked too.
                if (StringUtil2.ch("cacheconnection", t) || StringUtil2.ch("other", t)) {
                    z = new ProviderConnection2.ConnectionStringBuilder(this.connection, this.ParseProperties(z), this.options).Build2();
                }
                p.Add(t, z);
            }
            
            /// <summary>
            /// Parse errors are swallowed, keeping the pairs read before the error. Each pair's
            /// SchemaName becomes the key and its TableName the value.
            /// </summary>
            private TypedHashtable<string, object> ParseProperties(string p) {
                TypedHashtable<string, object> t = new TypedHashtable<string, object>();
                try {
                    ConnectionStringParser z = new ConnectionStringParser(p);
                    IdentifierParts aa;
                    while ((aa = z.ParseNextPair()) != null) {
                        t.Put(aa.SchemaName, aa.TableName);
                    }
                }
                catch (Exception) {
                }
                return t;
            }
        }
    }
}
