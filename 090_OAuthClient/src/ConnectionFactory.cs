/*
 * Builds the layered storage object that serves a storage URI and parses the URI it is built from.
 * ConnectionContext merges item attributes into a writable input item, resolves the connection
 * type, and splits the URI into a path and a settings dictionary using UriParser.
 * ConnectionFactory reads that type and picks a provider, wraps it in listing layers chosen per
 * type, then adds error, retry and optional logging layers. ConnectionTypeResolver maps URI
 * prefixes and configured names to ConnectionType values through two tables filled once. A
 * ConnectionContext must exist before CreateStorage is called, and the handler is handed the
 * finished storage last.
 */
using System;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient {
    /// <summary>
    /// Process-wide factory that turns a ConnectionContext into a wrapped StorageBase; it holds no
    /// per-connection state, so one instance serves every context.
    /// </summary>
    internal class ConnectionFactory {
        /// <summary>
        /// Private so GetInstance is the only way to obtain the factory.
        /// </summary>
        private ConnectionFactory() { }

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating one; the field is
        /// volatile so the new reference is visible to other threads.
        /// </summary>
        public static ConnectionFactory GetInstance() {
            if (instance == null) {
                lock (syncRoot) {
                    if (instance == null) {
                        instance = new ConnectionFactory();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// Creates the storage for the URI of the connection context
        /// </summary>
        public StorageBase CreateStorage(ConnectionContext context) {
            // Builds a fresh HttpResponseHandler over the same context; that handler is passed to
            // the provider and to the common wrappers and finally receives the outermost storage.
            return CreateStorageWithFactory(context, new HttpResponseHandler(context));
        }

        /// <summary>
        /// Creates the storage for the URI of the connection context
        /// </summary>
        public StorageBase CreateStorageWithFactory(ConnectionContext context, HttpResponseHandler handler) {
            // The type was resolved when the context was constructed, including the S3 versus
            // S3-compatible choice that depends on connection properties.
            ConnectionType type = context.GetConnectionType();
            StorageBase storage = null;
            // Keeps the innermost provider apart from the wrapped result because LoggingSession is
            // given both.
            StorageBase provider = null;
            // Types missing from supportedTypes skip every branch, so storage stays null and the
            // exception below is thrown.
            if (Contains(supportedTypes, type)) {
                // Branches are tested in order and the first provider whose supported list
                // contains the type wins, so the position of a branch decides which provider gets
                // a type listed by more than one.
                if (Contains(BoxStorageProvider.GetSupportedNodeTypes(), type)) {
                    provider = new BoxStorageProvider(context, handler);
                    storage = new RecursiveListingStorage(new RecursiveListingProvider(provider, context), context);
                } else if (Contains(AzureBlobStorageProvider.GetSupportedTypes(), type)) {
                    provider = new AzureBlobStorageProvider(context, handler);
                    // Azure Blob gets the deepest chain: the provider is wrapped, from inside out,
                    // by RecursiveListingProvider, ParentFolderStorage, RecursiveListingStorage,
                    // RecursiveStorageProvider and ProviderDecorator.
                    storage = new ProviderDecorator(new RecursiveStorageProvider(new RecursiveListingStorage(new ParentFolderStorage(new RecursiveListingProvider(provider, context)), context), context));
                } else if(Contains(DropboxStorage.GetSupportedTypes(), type)) {
                    provider = new DropboxStorage(context, handler);
                    storage = new DepthFilteringStorage(provider, context);
                } else if (Contains(FtpStorage.GetSupportedTypes(), type)) {
                    provider = new FtpStorage(context, handler);
                    // FTP and SFTP share this wrapping, with TempFileCopyProvider also given the
                    // handler and context.
                    storage = new ProviderDecorator(new TempFileCopyProvider(new RecursiveListingProvider(provider, context), handler, context));
                } else if (Contains(SftpStorage.SupportedTypes(), type)) {
                    provider = new SftpStorage(context, handler);
                    storage = new ProviderDecorator(new TempFileCopyProvider(new RecursiveListingProvider(provider, context), handler, context));
                } else if (Contains(HttpProvider.SupportedKinds(), type)) {
                    provider = new HttpProvider(context, handler);
                    // The HTTP provider is used as it is, with no listing layer before the common
                    // wrappers added below.
                    storage = provider;
                } else if (Contains(LocalFileProvider.SupportedKinds(), type)) {
                    provider = new LocalFileProvider(context, handler);
                    storage = new ProviderDecorator(new RecursiveListingProvider(provider, context));
                } else if (Contains(AzureDataLakeStorageProvider.GetSupportedTypes(), type)) {
                   provider = new AzureDataLakeStorageProvider(context, handler);
                   storage = new DepthFilteringStorage(provider, context);
                } else if (Contains(SharePointSoapStorage.GetSupportedTypes(), type)) {
                   provider = new SharePointSoapStorage(context, handler);
                   storage = new RecursiveListingProvider(provider, context);
                } else if (Contains(OAuthOperations.GetSupportedTypes(), type)) {
                   provider = new OAuthOperations(context, handler);
                   storage = new RecursiveListingProvider(provider, context);
                } else if (Contains(GoogleDriveProvider.SupportedKinds(), type)) {
                    provider = new GoogleDriveProvider(context, handler);
                    storage = provider;
                } else if (Contains(OneDriveStorage.SupportedTypes(), type)) {
                    provider = new OneDriveStorage(context, handler);
                    storage = new RecursiveListingProvider(provider, context);
                } else if (Contains(GCloudStorageSource.GetNodeKinds(), type)) {
                    provider = new GCloudStorageSource(context, handler);
                    // ParentFolderStorage is built from the provider alone, without the context,
                    // in this branch and the two S3 branches below.
                    StorageBase parentStorage = new ParentFolderStorage(provider);
                    // This is the only call that passes false as the third RecursiveListingStorage
                    // argument; every other call uses the two-argument form.
                    storage = new ProviderDecorator(new RecursiveListingStorage(new DepthFilteringStorage(parentStorage, context), context, false));
                } else if (Contains(S3Storage.SupportedTypes(), type)) {
                    provider = new S3Storage(context, handler);
                    StorageBase parentStorage = new ParentFolderStorage(provider);
                    // S3Storage gets the same chain as Google Cloud except that no
                    // ProviderDecorator is added on the outside.
                    storage = new RecursiveListingStorage(new DepthFilteringStorage(parentStorage, context), context);
                } else if (Contains(AzureFileProvider.GetSupportedNodeTypes(), type)) {
                    provider = new AzureFileProvider(context, handler);
                    storage = new RecursiveListingProvider(provider, context);
                } else if (Contains(S3Provider.SupportedKinds(), type)) {
                    provider = new S3Provider(context, handler);
                    StorageBase parentStorage = new ParentFolderStorage(provider);
                    // S3Provider stops at depth filtering over the parent-folder layer, without a
                    // recursive listing layer.
                    storage = new DepthFilteringStorage(parentStorage, context);
                } else if (Contains(HttpStorageProvider.GetSupportedTypes(), type)) {
                    provider = new HttpStorageProvider(context, handler);
                    storage = new RecursiveListingProvider(provider, context);
                }
            }
            // Raised both for types outside supportedTypes and for listed types that no branch
            // list contains.
            if (storage == null) {
                throw new MIRORELException("500", "The selected storage source is not supported!");
            }
            // The common layers are stacked in a fixed order: DelegatingSession innermost, then
            // ErrorTranslatingStorage, then RetryingStorage, so a retry re-runs the call through
            // error translation.
            storage = new ErrorTranslatingStorage(new DelegatingSession(storage, context, handler), context, handler);
            storage = ReflectiveStorage.ToBase(new RetryingStorage(storage, context, handler));
            // EnableTrace is static, so its value at the moment of this call decides whether this
            // storage is logged, whatever context it belongs to.
            if (ConnectionContext.EnableTrace) {
                storage = new LoggingSession(storage, provider);
            }
            // The handler receives the outermost object, which includes the logging layer when
            // tracing is on.
            handler.SetStorage(storage);

            return storage;
        }

        /// <summary>
        /// Resolves the type straight from the URI and connection without building a context; an
        /// empty URI resolves to None, which is not listed, so the result is false.
        /// </summary>
        public bool IsSupportedConnection(string uri, IDataConnection connection) {
            return Contains(supportedTypes, ConnectionTypeResolver.ResolveType(uri, connection));
        }

        /// <summary>
        /// Linear scan; returns false for an empty array.
        /// </summary>
        private bool Contains(ConnectionType[] types, ConnectionType type) {
            foreach (ConnectionType candidate in types) {
                if (type == candidate)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gate list checked before any branch; a type is only served when it appears here and in
        /// some provider's supported list.
        /// </summary>
        private static ConnectionType[] supportedTypes = { 
            ConnectionType.AzureBlob,
            ConnectionType.AmazonS3,
            ConnectionType.SharePointSoap,
            ConnectionType.SharePointRest,
            ConnectionType.GoogleDrive,
            ConnectionType.Box,
            ConnectionType.Wasabi,
            ConnectionType.Dropbox,
            ConnectionType.Ftp,
            ConnectionType.Ftps,
            ConnectionType.Sftp,
            ConnectionType.Http,
            ConnectionType.Https,
            ConnectionType.Local,
            ConnectionType.AzureDataLakeGen2,
            ConnectionType.AzureDataLakeGen2Ssl,
            ConnectionType.CustomStream,
            ConnectionType.OneDrive,
            ConnectionType.GoogleCloudStorage,
            ConnectionType.OracleCloudStorage,
            ConnectionType.S3Compatible,
            ConnectionType.AzureFiles,
            ConnectionType.IbmObjectStorage,
            ConnectionType.Hdfs,
            ConnectionType.HdfsSecure,
            ConnectionType.OneLake,
        };

        /// <summary>
        /// Lazily created singleton, read without a lock after the first creation.
        /// </summary>
        private static volatile ConnectionFactory instance = null;
        /// <summary>
        /// Lock object used only during first creation of the instance.
        /// </summary>
        private static object syncRoot = new object();
    }
}
namespace OAuthClient {
    /// <summary>
    /// Per-request state for one storage URI: a child execution context whose input item merges
    /// outer and item attributes, the resolved type, the parsed path and URI settings, and slots
    /// for caches and streams that other code sets and reads.
    /// </summary>
    internal class ConnectionContext {
        /// <summary>
        /// Global switch read by ConnectionFactory and Trace; it is not tied to any single context.
        /// </summary>
        public static bool EnableTrace;

        /// <summary>
        /// Starts empty; ParseUri sets it in some branches and then appends remotepath and
        /// remotefile from the settings.
        /// </summary>
        private string path = "";
        /// <summary>
        /// Replaced by a new dictionary for FTP, HDFS, SFTP, HTTP and the generic cloud branch, and
        /// filled in place by the Azure Data Lake, OneLake and bucket branches.
        /// </summary>
        private VariableDictionary<string, string> settings = new VariableDictionary<string, string>();

        private MIRORELCancellation cancellation;
        private readonly MIRORELContext context;
        private readonly IConnection connection;
        private readonly EvdeFen.Sql.ILogger logger;
        private readonly ILogWriter threadSettings;
        private string uri;
        private ConnectionType connectionType;
        private string charset;
        private bool overrideCharset;
        /// <summary>
        /// Parsed once in the constructor from the MaxThreads connection property.
        /// </summary>
        private int maxThreads;

        /// <summary>
        /// The writable merged input item of the scoped context, not the item passed to the
        /// constructor.
        /// </summary>
        private MIRORELItem item;

        /// <summary>
        /// Only assigned for CustomStream; stays null for every other type or when no stream source
        /// was found.
        /// </summary>
        private IDataStream streamCache;

        private ITextWriter cache;

        private IStreamWriter buffer;

        private IDataStream outputStream;

        /// <summary>
        /// Takes the URI from the item's URI attribute.
        /// </summary>
        public ConnectionContext(MIRORELContext context, MIRORELItem item) : this(context, item, item.GetAttr("URI")) {
        }

        /// <summary>
        /// Order matters: uri is stored first because Initialize reads the field, the scoped
        /// context is built before cancellation and connection are read from it, and the logger is
        /// needed by the SSL failure path.
        /// </summary>
        public ConnectionContext(MIRORELContext context, MIRORELItem item, string uri) {
            this.uri = uri;
            this.context = CreateContext(context, item);

            // Both objects are looked up by key on the scoped context and cast; a missing
            // connection makes the next line fail.
            cancellation = (MIRORELCancellation)this.context.GetObject("cancellation");
            connection = (IConnection)this.context.GetObject("connection");
            logger = connection.GetLogger();

            // A failure building the SSL validator is logged first and then rethrown wrapped in
            // TimeParseException, so the context is never created.
            try {
                threadSettings = SslConfigurator.GetValidatorForItem(item);
            } catch (Exception ex) {
                SslConfigurator.LogInitFailure(logger, ex);
                throw new TimeParseException(ex);
            }

            // 5 is the default passed to ParseInt for a missing or unparsable MaxThreads value.
            maxThreads = StringUtil2.ParseInt(connection.GetConnectionProperty("MaxThreads"), 5);

            // Runs last because it needs the scoped context and the connection.
            Initialize();
        }

        /// <summary>
        /// Creates a child execution under the parent's root and gives it a new input item; the
        /// outer input item is copied first and the item second, so for a shared name the item's
        /// value is the one set last.
        /// </summary>
        private static MIRORELContext CreateContext(MIRORELContext context, MIRORELItem item) {
            // The incoming context must be a ScriptContext; any other type makes this cast throw.
            ExecutionContext2 parent = ((ScriptContext)context).GetExecution();
            ExecutionContext2 child = parent.CreateChild(parent.GetRoot(), null, null, null);
            Item input = new Item();
            CopyAttributes(input, context.GetInputItem());
            CopyAttributes(input, item);
            child.SetInputItem(input);

            ScriptContext scoped = new ScriptContext(child);
            ((ItemWrapper)scoped.GetInputItem()).SetWritable(true);

            return scoped;
        }

        /// <summary>
        /// Copies every attribute of source into target; a null source is skipped so a missing
        /// outer input item is allowed.
        /// </summary>
        private static void CopyAttributes(Item target, MIRORELItem source) {
            if (source == null) {
                return;
            }

            // Vector items are read through their key index, one value per name.
            if (source.IsVectorItem()) {
                AttributeEnumerator keys = StringUtil2.GetIndexKeys((HeaderCollection)source.GetKeyIndex());
                while (keys.HasNext()){
                    string name = (string)keys.Next();
                    target.SetAttribute(name, source.GetAttr(name));
                }
            }
            else {
                // For other items each value of a multi-valued attribute is kept: the first under
                // its own name, later ones with a suffix, so three values of Header become Header,
                // Header#2 and Header#3.
                foreach (string name in source.ListAttrs()){
                    int count = source.GetAttrCount(name);
                    for (int index = 0; index < count; index++){
                        string suffix = index != 0 ? "#" + (index + 1) : "";
                        target.SetAttribute(name + suffix, source.GetAttr(name, index));
                    }
                }
            }
        }

        /// <summary>
        /// Reads charset and override flag from the merged item, resolves the type, marks the
        /// signature as sensitive for Azure types, then parses the URI.
        /// </summary>
        private void Initialize() {
            item = context.GetInputItem();

            // IfEmpty means an empty charset attribute also falls back to utf-8.
            charset = StringUtil2.IfEmpty(item.GetAttr("charset"), "utf-8");
            overrideCharset = StringUtil2.ParseBool(item.GetAttr("OverrideCharset"), false);

            IConnection conn = (IConnection)context.GetObject("connection");
            // The connection is passed so ResolveType can tell S3 from S3-compatible by its base
            // URL properties.
            connectionType = ConnectionTypeResolver.ResolveType(uri, conn);

            // For the four Azure types, when a shared access signature is present, sig is added to
            // sensitiveurlparams.
            if (connectionType == ConnectionType.AzureFiles || connectionType == ConnectionType.AzureBlob || connectionType == ConnectionType.AzureDataLakeGen2 || connectionType == ConnectionType.AzureDataLakeGen2Ssl) {
                // The item attribute wins over the connection property; the property is only
                // consulted when the attribute is empty.
                if (!StringUtil2.IsNullOrEmpty(StringUtil2.IfEmpty(GetAttribute("AzureSharedAccessSignature"), GetConnectionProperty("AzureSharedAccessSignature")))) {
                    string sensitive = GetAttribute("sensitiveurlparams");
                    // Appends to any existing list: empty becomes sig, and a value such as token
                    // becomes token,sig.
                    SetAttribute("sensitiveurlparams", StringUtil2.IsNullOrEmpty(sensitive) ? "sig" : sensitive + ",sig");
                }
            }

            try {
                // Any parsing exception is converted through ErrorHelpers.Wrap before leaving the
                // constructor.
                ParseUri(conn, connectionType, uri);
            } catch (Exception ex) {
                throw ErrorHelpers.Wrap(ex);
            }
        }

        /// <summary>
        /// Each branch fills settings and sometimes path for one group of types; the shared tail
        /// then appends remotepath and remotefile to path and drops a leading separator for most
        /// types.
        /// </summary>
        private void ParseUri(IConnection conn, ConnectionType type, string value) {
            bool startsWithSeparator;

            if (type == ConnectionType.Ftp || type == ConnectionType.Ftps) {
                // Yields host, optional port, secure flag and remotepath or remotefile; path stays
                // empty until the tail appends them.
                settings = UriParser.ParseFtpUri(value);
            }
            else if (type == ConnectionType.Hdfs || type == ConnectionType.HdfsSecure) {
                // HDFS sets path directly from the raw URI path; no remotepath key is added, so
                // the tail only strips the leading slash, turning /data/x into data/x.
                string[] parts = UriParser.ParseWebHdfsUri(value);
                settings = new VariableDictionary<string, string>();
                settings.Put("baseUrl", parts[0]);
                path = parts[1];
            } else if (type == ConnectionType.Sftp) {
                settings = UriParser.ParseSftpUri(value);
            } else if (type == ConnectionType.Http || type == ConnectionType.Https) {
                // Checks the uri field, which holds the same string as value here; the whole URI
                // becomes the path and settings stay empty.
                StringUtil2.CheckUrl(uri);
                settings = new VariableDictionary<string, string>();
                path = uri;
            } else if (type == ConnectionType.Local) {
                // Rewrites the uri field itself, so GetUri returns the stripped,
                // separator-normalized local path for Local connections.
                uri = PathResolver.StripRootPrefix(uri);
                uri = UriParser.NormalizePath(uri);
                path = uri;
            } else if (type == ConnectionType.CustomStream) {
                // The stream is cached in the connection's state store under STREAM, so later
                // contexts on the same connection reuse the first one found.
                StateStore state = conn.GetStateStore();
                IDataStream stream = (IDataStream)state.GetObject("STREAM");
                if (stream == null) {
                    // Scan depth defaults to 1000, so the third argument below is 2,048,000 unless
                    // RowScanDepth is set.
                    int scanDepth = StringUtil2.ParseInt(GetAttribute("RowScanDepth"), 1000);
                    using (ItemEnumerator<string> names = conn.ListConnectionPropertyNames().Iterate()) {
                        // Every connection property value is tried in enumeration order and the
                        // first that yields a non-null source is stored; if none does, streamCache
                        // stays null.
                        while (names.MoveNext()){
                            string name = names.Current;
                            stream = StreamSourceFactory.CreateSource(conn.GetPropertyValue(name), false, scanDepth * 2048);
                            if (stream != null) {
                                state.SetObject("STREAM", stream);
                                break;
                            }
                        }
                    }
                }
                streamCache = stream;
            } else if (type == ConnectionType.AzureDataLakeGen2 || type == ConnectionType.AzureDataLakeGen2Ssl) {
                // The account can come from the URI or, for the short form, from the item's
                // account attribute.
                string fileSystem = "";
                string account = item.GetAttr("account");
                string environment = item.GetAttr("AzureEnvironment");

                PatternMatcher fullPattern = new PatternMatcher("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)@([a-z0-9]+)\\.dfs\\.core\\.windows\\.net(\\/.*){0,1}");
                PatternMatcher shortPattern = new PatternMatcher("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)(\\/.*){0,1}");
                if (fullPattern.IsMatch(value)) {
                    MatchEnumerator match = fullPattern.Matches(value);
                    fileSystem = match.GetGroupValue(1);
                    account = match.GetGroupValue(2);
                    path = StringUtil2.IfEmpty(match.GetGroupValue(3), "/");
                } else if (shortPattern.IsMatch(value)) {
                    MatchEnumerator match = shortPattern.Matches(value);
                    fileSystem = match.GetGroupValue(1);
                    path = StringUtil2.IfEmpty(match.GetGroupValue(2), "/");
                }

                // When neither pattern matches, fileSystem stays empty and this check rejects the
                // URI before the account is examined.
                if (StringUtil2.IsNullOrEmpty(fileSystem)) {
                    throw new TimeParseException("Please specify the filesystem for the URI (e.g. abfss://myfilesystem/myuri)");
                }
                if (StringUtil2.IsNullOrEmpty(account)) {
                    throw new TimeParseException("The AzureAccount connection property is required for connecting to Azure Data Lake Gen2 storage.");
                }

                settings.Put("ADLGen2FileSystem", fileSystem);
                settings.Put("ADLGen2Account", account);
                // The endpoint is derived from the URI, the account and the AzureEnvironment
                // attribute.
                settings.Put("ADLGen2Domain", AdlsUrlHelper.BuildEndpointUrl(value, account, environment));
            } else if (type == ConnectionType.OneLake) {
                string prefix = ConnectionTypeResolver.GetPrefix(type);
                string[] parts = StringUtil2.SplitTokens(StringHelper.Substring(value, prefix.Length), true, "/", true);
                // At least two tokens are required, so a URI naming only the workspace is
                // rejected.
                if(parts.Length < 2){
                    throw new TimeParseException("The Workspace, Item and ItemType must be specified in the URI to connect to OneLake (e.g. onelake://test/Test.LakeHouse).");
                }

                string account = "onelake";
                string fileSystem = parts[0];
                path = StringUtil2.Join("/", parts, 1, parts.Length, false);

                settings.Put("ADLGen2Account", account);
                settings.Put("ADLGen2FileSystem", fileSystem);
                settings.Put("ADLGen2Domain", "https://onelake.dfs.fabric.microsoft.com/");
            }
            else if (type == ConnectionType.GoogleCloudStorage || type == ConnectionType.IbmObjectStorage || ConnectionTypeResolver.IsInSpecialList(type)) {
                // Bucket-style types: the bucket is the root prefix minus the scheme prefix, and
                // the rest of the URI after the root is the remote path.
                string root = PathResolver.GetRootPrefix(value);
                string prefix = ConnectionTypeResolver.GetPrefix(type);
                string bucket = StringHelper.Substring(root, prefix.Length);
                if (StringUtil2.IsNullOrEmpty(bucket)) {
                    throw new TimeParseException("The bucket name is required for connecting to storage.");
                }
                // A root that ends in a slash would leave it on the bucket name, so one trailing
                // slash is removed.
                if (bucket.EndsWith("/")) {
                    bucket = StringHelper.Substring(bucket, 0, bucket.Length - 1); //-1 to remove the last '/'
                }
                settings.Put("BucketName", bucket);
                string remotePath = "";
                // Guards the Substring call from starting past the end of the value.
                if (root.Length <= value.Length) {
                    remotePath = StringHelper.Substring(value, root.Length);
                }
                settings.Put("remotepath", remotePath);
            }
            else {
                // Every remaining type is parsed as scheme, path and optional query string.
                settings = UriParser.ParseCloudUri(type, value);
            }

            // Path accumulates the directory first and then the file name, so remotepath dir/ and
            // remotefile a.csv give dir/a.csv.
            if (settings.ContainsKey("remotepath")) {
                path += settings.Get("remotepath");
            }
            if (settings.ContainsKey("remotefile")) {
                path += settings.Get("remotefile");
            }
            startsWithSeparator = PathResolver.StartsWithSeparator(path);
            // Local paths and types served by S3Storage keep their leading separator; all others
            // lose one leading character when it is a separator.
            if ((type != ConnectionType.Local && !ConnectionTypeResolver.IsInSpecialList(type)) && startsWithSeparator) {
                path = StringHelper.Substring(path, 1);
            }
        }

        /// <summary>
        /// Writes to the merged input item, which CreateContext made writable; the caller's
        /// original item is not touched.
        /// </summary>
        public void SetAttribute(string name, string value) {
            item.SetAttr(name, value);
        }

        public string GetAttribute(string name) {
            return item.GetAttr(name);
        }

        public string GetAttributeAt(string name, int index) {
            return item.GetAttr(name, index);
        }

        /// <summary>
        /// IfEmpty means an attribute set to an empty string also yields the default.
        /// </summary>
        public string GetAttributeOrDefault(string name, string defaultValue) {
            return StringUtil2.IfEmpty(GetAttribute(name), defaultValue);
        }

        public int GetAttributeCount(string name) {
            return item.GetAttrCount(name);
        }

        /// <summary>
        /// Falls back to defaultValue when ParseInt cannot use the attribute.
        /// </summary>
        public int GetIntAttribute(string name, int defaultValue) {
            return StringUtil2.ParseInt(item.GetAttr(name), defaultValue);
        }

        public bool GetBoolAttribute(string name, bool defaultValue) {
            return StringUtil2.ParseBool(item.GetAttr(name), defaultValue);
        }

        /// <summary>
        /// Reads the settings produced by ParseUri, such as host, port, BucketName or query
        /// parameters.
        /// </summary>
        public string GetUriSetting(string name) {
            return settings.Get(name);
        }

        public string GetSettingOrDefault(string name, string defaultValue) {
            return StringUtil2.IfEmpty(settings.Get(name), defaultValue);
        }

        /// <summary>
        /// Reads the connection's own properties, not the merged item attributes.
        /// </summary>
        public string GetConnectionProperty(string name) {
            return connection.GetConnectionProperty(name);
        }

        public IConnection GetConnection() {
            return connection;
        }

        /// <summary>
        /// Copies the keys into a new list, so changing the returned list leaves settings
        /// untouched.
        /// </summary>
        public ItemList<string> GetSettingNames() {
            AttributeEnumerator keys = settings.GetKeyEnumerator();
            ItemList<string> names = new ItemList<string>();
            while (keys.HasNext()){
                names.Add((string)keys.Next());
            }
            return names;
        }

        /// <summary>
        /// For Local connections this is the rewritten path, not the string passed in.
        /// </summary>
        public string GetUri() {
            return uri;
        }

        public string GetCharset() {
            return charset;
        }

        public bool IsOverrideCharset() {
            return overrideCharset;
        }

        public ConnectionType GetConnectionType() {
            return connectionType;
        }

        public string GetPath() {
            return path;
        }

        public IDataStream GetStreamCache() {
            return streamCache;
        }

        public ITextWriter GetCache() {
            return cache;
        }

        /// <summary>
        /// Cache and output stream are mutable slots shared by whoever holds this context; nothing
        /// here sets them during construction.
        /// </summary>
        public void SetCache(ITextWriter value) {
            cache = value;
        }

        public IStreamWriter GetBuffer() {
            return buffer;
        }

        public IDataStream GetOutputStream() {
            return outputStream;
        }

        public void SetOutputStream(IDataStream value) {
            outputStream = value;
        }

        public MIRORELContext GetContext() {
            return context;
        }

        public MIRORELCancellation GetCancellation() {
            return cancellation;
        }

        public MIRORELItem GetItem() {
            return item;
        }

        public EvdeFen.Sql.ILogger GetLogger() {
            return logger;
        }

        public ILogWriter GetThreadSettings() {
            return threadSettings;
        }

        public int GetMaxThreads() {
            return maxThreads;
        }

        /// <summary>
        /// Writes a time-stamped line to standard output only when EnableTrace is on.
        /// </summary>
        public static void Trace(string message) {
            if (!EnableTrace) {
                return;
            }

            string time = DateParser.Now().Format("HH:mm:ss.SSS");
            // Frame 0 is Trace itself and frame 1 its caller, so frame 2 names the method that
            // called the caller.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackTrace().GetFrame(2);
            string caller = frame.GetMethod().DeclaringType.FullName + "#" + frame.GetMethod().Name;

            string[] values = { time, caller, message };
            // Output has the shape time [Type#Method], then a new line, a tab and >> before the
            // message.
            Console.Out.WriteLine(StringUtil2.Format("{0} [{1}]\r\n\t>> {2}\n", values));
        }
    }
}
namespace OAuthClient {
    /// <summary>
    /// Static helpers for parsing scheme-specific URIs, splitting remote paths, validating URIs,
    /// building file filters and computing directory depth.
    /// </summary>
    internal class UriParser {
        private UriParser() { }

        /// <summary>
        /// Escapes unsafe characters, parses the URI, stores host and port, then splits the
        /// URL-decoded path into remotepath and remotefile.
        /// </summary>
        public static VariableDictionary<string, string> ParseSftpUri(string value) {
            VariableDictionary<string, string> result = new VariableDictionary<string, string>();

            try {
                UriInfo info = new UriInfo(EscapeUri(value));

                result.Put("host", info.Host());
                // A port of -1 means none was given, so no port key is stored and callers must
                // supply their own default.
                if (info.Port() != -1) {
                    result.Put("port", "" + info.Port());
                }

                ParseRemotePath(StringUtil2.UrlDecode(info.Path()), result);
            }
            catch (Exception) {
                throw new MIRORELException("", "The '" + value + "' connection string is invalid. The only supported format is: sftp://server:port/remotePath");
            }

            return result;
        }

        public static VariableDictionary<string, string> ParseFtpUri(string value) {
            VariableDictionary<string, string> result = new VariableDictionary<string, string>();
            try {
                UriInfo info = new UriInfo(EscapeUri(value));

                result.Put("secure", info.Scheme().ToLower().StartsWith("ftps") ? "true" : "false");
                result.Put("host", info.Host());
                if (info.Port() != -1) {
                    result.Put("port", "" + info.Port());
                }

                ParseRemotePath(StringUtil2.UrlDecode(info.Path()), result);
            }
            catch (Exception) {
                throw new MIRORELException("", "The '" + value + "' connection string is invalid. Possible formats are: ftp://server:port/path or ftps://server:port/path");
            }

            return result;
        }

        public static string[] ParseWebHdfsUri(string value) {
            try {

                UriInfo info = new UriInfo(EscapeUri(value));
                bool secure = info.Scheme().ToLower().StartsWith("webhdfss");
                string host = info.Host();
                string port = StringUtil2.IntToString(info.Port());

                // A missing port leaves the authority as the bare host.
                string authority = port.Equals("-1") ? host : host + ":" + port;
                string[] parts = new string[2];
                parts[0] = StringUtil2.Format("http{0}://{1}/webhdfs/v1", new string[] { secure ? "s" : "", authority });
                parts[1] = info.Path();
                return parts;
            }
            catch (Exception) {
                throw new MIRORELException("", "The '" + value + "' connection string is invalid. Possible formats are: webhdfs://server:port/path or webhdfss://server:port/path");
            }
        }

        /// <summary>
        /// Splits a path into directory and file parts and writes them into result; a leading http
        /// or https base is first moved into the url key.
        /// </summary>
        public static void ParseRemotePath(string value, VariableDictionary<string, string> result) {

            string baseUrl = null;

            if (value.ToLower().StartsWith("http://") ||
                    value.ToLower().StartsWith("https://")) {

                // Captures the scheme and a dotted host name that is followed by a slash; the
                // capture and the slash after it are then cut from value.
                PatternMatcher pattern = new PatternMatcher("(.+:\\/\\/(?:\\w+\\.)+\\w+)\\/.*");
                MatchEnumerator match = pattern.Matches(value);
                baseUrl = match.GetGroupValue(1);
            }

            if (baseUrl != null) {
                result.Put("url", baseUrl);
                value = StringHelper.Substring(value, baseUrl.Length + 1);
            }

            string remotePath = null;
            string remoteFile = null;
            // The positions of the last slash and last dot decide whether the final segment is a
            // directory or a file.
            int slash = value.LastIndexOf("/");
            int dot = value.LastIndexOf(".");

            // With no slash, a name without a dot is a directory, so docs becomes docs/, and an
            // empty value becomes /; a name with a dot such as a.csv becomes the file.
            if (slash == -1) {
                if (dot == -1) {
                    remotePath = value + "/";
                }
                else {
                    remoteFile = value;
                }
            }
            else if (dot < slash && (dot >= 0 || value.EndsWith("/"))) {
                remotePath = value.EndsWith("/") ? value : value + "/";
            }
            else {
                remotePath = StringHelper.Substring(value, 0, slash + 1);
                remoteFile = StringHelper.Substring(value, slash + 1);
            }

            if (remotePath != null){
                // Backslashes are turned into forward slashes in the directory part only; the file
                // name is stored as it is.
                result.Put("remotepath", StringUtil2.ReplaceAll(remotePath, "\\", "/"));
            }
            if (remoteFile != null){
                result.Put("remotefile", remoteFile);
            }
        }

        /// <summary>
        /// Drops everything up to ://, splits the rest on ?, parses the first part as a remote path
        /// and the second as key=value pairs.
        /// </summary>
        public static VariableDictionary<string, string> ParseCloudUri(ConnectionType type, string value) {
            VariableDictionary<string, string> result = new VariableDictionary<string, string>();

            try {
                // A value without :// is used whole as the location.
                string location = value.Contains("://") ? StringHelper.Substring(value, value.IndexOf("://") + 3) : value;

                string[] parts = StringUtil2.Split(location, true, "?");

                // The SharePoint default of Documents applies only when the split returns no
                // parts.
                if (parts.Length != 0) {
                    ParseRemotePath(parts[0], result);
                }
                else if (type == ConnectionType.SharePointSoap) {
                    result.Put("remotepath", "Documents");
                }

                if (parts.Length > 1) {
                    string[] pairs = StringUtil2.Split(parts[1], true, "&");
                    foreach (string pair in pairs) {
                        string[] keyValue = StringUtil2.SplitOnce(pair, "=");
                        result.Put(keyValue[0].ToLower(), keyValue[1]);
                    }
                }
            }
            catch (Exception) {
                throw new MIRORELException("", "Invalid connection string. Possible formats are: gdrive://path or box://path or s3://path or sp://path");
            }

            return result;
        }

        /// <summary>
        /// Converts forward slashes to backslashes only when the platform separator is a backslash;
        /// otherwise the value is returned unchanged.
        /// </summary>
        public static string NormalizePath(string value) {
            if ("\\".Equals(PathSeparatorHolder.GetSeparator())){
                return value.Replace("/", "\\");
            }
            return value;
        }

        /// <summary>
        /// Rejects a local path ending in a separator; any other path passes silently.
        /// </summary>
        public static void ValidateLocalPath(string value) {
            if (!PathResolver.EndsWithSeparator(value)) {
                return;
            }

            throw new MIRORELException("500", "Invalid file path.");
        }

        /// <summary>
        /// True for every type except Local, None and CustomStream.
        /// </summary>
        public static bool RequiresLocalFile(ConnectionType type) {
            return type != ConnectionType.Local && type != ConnectionType.None && type != ConnectionType.CustomStream;
        }

        /// <summary>
        /// Only 200, 202 and 204 count as success; 201 and every other code return false.
        /// </summary>
        public static bool IsSuccessStatus(int status) {

            if (status == 200
                    || status == 202
                    || status == 204) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Logs the error details at level 3 under the [Storage] tag; a null logger makes this a
        /// no-op.
        /// </summary>
        public static void LogError(ILogger logger, Exception error) {
            if (logger == null) {
                return;
            }

            logger.Log(3, "[Storage]", StringUtil2.GetErrorDetails(error));
        }

        /// <summary>
        /// Empty URIs fail, local-looking paths are only checked for reserved characters on
        /// Windows, and anything else needs a scheme that resolves to a known type.
        /// </summary>
        public static void ValidateUri(string value) {
            if (StringUtil2.IsNullOrEmpty(value)) {
                throw new TimeParseException("The URI connection property cannot be empty!");
            }

            // Local-looking means starting with . or .., a slash, a backslash, or a drive letter
            // followed by a separator.
            if (new PatternMatcher("(^\\.{1,2})|(^\\/.*)|(^\\\\.*)|(^[a-zA-Z]:(\\\\|\\/))").Matches(value).HasMatch()) {
                if (PlatformInfo.GetPlatformName().Equals("Windows") && new PatternMatcher("[\"*?<>\\|]+").Matches(value).HasMatch()) {
                    throw new TimeParseException("Invalid local URI, please make sure it does not contain any special characters.");
                }
            }
            else {
                if (!new PatternMatcher("^([a-zA-Z][a-zA-Z0-9]+):\\/\\/").Matches(value).HasMatch()) {
                    throw new TimeParseException("The scheme of the specified '" + value + "' URI is not valid!");
                }

                if (ConnectionTypeResolver.ResolveType(value, null) == ConnectionType.None) {
                    throw new TimeParseException("The specified '" + value + "' URI is not supported!");
                }
            }
        }

        /// <summary>
        /// IncludeFiles defaults to * when missing or empty; an empty ExcludeFiles yields an empty
        /// exclude list.
        /// </summary>
        public static FilteredNodeList BuildFileFilter(ConnectionContext context) {
            ItemList<FilterRule> includeConditions = ParseFilterList(context.GetAttributeOrDefault("IncludeFiles", "*"), context.GetConnection());
            ItemList<FilterRule> excludeConditions = ParseFilterList(context.GetAttribute("ExcludeFiles"), context.GetConnection());
            return new FilteredNodeList(includeConditions, excludeConditions, true);
        }

        /// <summary>
        /// Built with no rules and false as the third argument, unlike BuildFileFilter, which
        /// passes true.
        /// </summary>
        public static FilteredNodeList EmptyFileFilter() {
            return new FilteredNodeList(null, null, false);
        }

        /// <summary>
        /// Parses a comma delimited list of file name and date filters
        /// </summary>
        public static ItemList<FilterRule> ParseFilterList(string filters, IConnection connection) {
            ItemList<FilterRule> rules = new ItemList<FilterRule>();

            if (!StringUtil2.IsNullOrEmpty(filters)) {
                using (ItemEnumerator<string> entries = SplitFilters(filters).Iterate()) {
                    while (entries.MoveNext()) {
                        string filter = entries.Current;
                        FilterRule rule = new FilterRule();

                        // The prefix check is case-sensitive, so only entries starting exactly
                        // with CreatedDate or ModifiedDate are treated as date rules.
                        if (filter.StartsWith("CreatedDate") || filter.StartsWith("ModifiedDate")) {
                            rule.isDateRule = true;
                            if (filter.StartsWith("CreatedDate")) {
                                rule.field = "CreatedDate";
                            } else {
                                rule.field = "ModifiedDate";
                            }

                            try {
                                // The entry is wrapped in a full SELECT so the SQL parser can read
                                // its criteria, giving the operator and the right-hand expression.
                                SqlParser parser = SqlParser.Parse("SELECT * FROM [Table] WHERE " + filter);
                                SqlCriteria criteria = (SqlCriteria)parser.GetSelect().GetCriteria();

                                ComparisonType op = criteria.GetOperator();
                                // Only greater and smaller comparisons, strict or inclusive, are
                                // accepted; equality and other operators are rejected.
                                if (op != ComparisonType.BIGGER_EQUAL &&
                                        op != ComparisonType.BIGGER &&
                                        op != ComparisonType.SMALLER &&
                                        op != ComparisonType.SMALLER_EQUAL) {
                                    throw new MIRORELException("", "The operator '" + ProviderUtilities.ComparisonTypeName(op) + "' for the '" + filter + "' date time filter is not supported.");
                                }
                                rule.comparison = op;

                                SqlExpression right = criteria.GetRight();
                                // A function on the right is accepted only when its return data
                                // type is one of the two codes checked; its parameters are
                                // evaluated to constants and the function runs once, here, so the
                                // rule stores a fixed value.
                                if (right is SqlFormulaColumn){

                                    IFunction function = connection.GetFunctionResolver(parser.GetStatement()).ResolveFunction((SqlFormulaColumn)right);
                                    if (function.GetReturnDataType() == 6 || function.GetReturnDataType() == 5) {
                                        SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)right).GetParameters();
                                        object[] args = new object[parameters.Size()];
                                        for (int i = 0; i < parameters.Size(); i++) {
                                            args[i] = SqlUtilities.GetObjectFromSqlValue(parameters.Get(i).Evaluate());
                                        }
                                        rule.value = function.Evaluate(null, args);
                                        rules.Add(rule);
                                    }
                                    else {
                                        throw new MIRORELException("", "The function '" + function.GetName() + "' is not supported for filtering files.");
                                    }
                                }
                                else if (right is SqlValueExpression) {
                                    rule.value = DateParser.Parse(right.Evaluate().GetValueAsString(null), false, true);
                                    rules.Add(rule);
                                }
                                else {
                                    throw new MIRORELException("", "The datetime filter '" + filter + "' is not supported.");
                                }
                                
                                // Skips the name-pattern code below, which only plain entries
                                // reach.
                                continue;
                            }
                            catch (Exception ex) {
                                throw new TimeParseException(ex);
                            }
                        }

                        // Any entry that is not a date rule is kept as a name pattern, exactly as
                        // written.
                        rule.isDateRule = false;
                        rule.value = filter;
                        rules.Add(rule);
                    }
                }
            }

            return rules;
        }

        /// <summary>
        /// Splits on commas that are not inside parentheses, so a function call with several
        /// arguments stays in one entry.
        /// </summary>
        private static ItemList<string> SplitFilters(string value) {
            ItemList<string> parts = new ItemList<string>();
            if (value != null) {
                char separator = ',';
                // A trailing comma is appended so the last entry is flushed by the same code as
                // the others.
                value += separator.ToString();
                // Trimming happens after the comma is appended, so only leading whitespace of the
                // whole string is removed; entries are not trimmed one by one.
                value = StringUtil2.Trim(value);
                bool inParentheses = false;
                TextBuilder2 current = new TextBuilder2();
                for (int i = 0; i < value.Length; i++) {
                    char ch = value[i];

                    // Empty pieces between consecutive commas are dropped.
                    if (ch == separator && !inParentheses) {
                        if (current.Length() > 0) {
                            parts.Add(current.ToString());
                        }
                        current = new TextBuilder2();
                    }
                    else {
                        current.Append(ch);
                        // The parenthesis state is a single flag: any ( sets it and any ) clears
                        // it.
                        if (ch == '(') {
                            inParentheses = true;
                        }
                        else if (ch == ')') {
                            inParentheses = false;
                        }
                    }
                }
            }
            return parts;
        }

        /// <summary>
        /// Prepare the input string for constructing URL object
        /// </summary>
        /// <param name="value">input string</param>
        /// <returns></returns>
        private static string EscapeUri(string value) {
            if (StringUtil2.IsNullOrEmpty(value)) {
                return "";
            }

            // Both arrays are matched by index, so each character's code sits at the same position
            // in escapes.
            char[] unsafeChars = { ' ', '<', '>', '%', '{', '}', '|', '\\', '^', '~', '`' };
            string[] escapes = { "%20", "%3C", "%3E", "%25", "%7B", "%7D", "%7C", "%5C", "%5E", "%7E", "%60" };
            TextBuilder2 result = new TextBuilder2();

            for (int i = 0; i < value.Length; i++) {
                char ch = value[i];
                int found = -1;

                for (int j = 0; j < unsafeChars.Length; j++) {
                    if (ch == unsafeChars[j]) {
                        found = j;
                        break;
                    }
                }

                if (found >= 0) {
                    // The percent sign is escaped too, so a literal %20 in the input becomes
                    // %2520.
                    result.Append(escapes[found]);
                }
                else {
                    result.Append(ch);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns the depth of the item's path below the given base path.
        /// </summary>
        public static int GetDirectoryDepth(string basePath, StorageItem item) {
            bool special = ConnectionTypeResolver.IsSpecialType(item.GetConnectionType());

            if (special) {
                // For S3-handled types a separator is added to the base so the relative part
                // starts inside it.
                basePath = PathResolver.EnsureSeparator(basePath);
            }

            string fullPath = item.GetFullPath();
            // When the base is longer than the full path the relative part is empty and the item
            // name is used instead.
            string relative = basePath.Length <= fullPath.Length ? StringHelper.Substring(fullPath, basePath.Length) : "";

            if (relative.Length == 0) {
                relative = item.GetName();
            }
            // Local items are split on the platform separator; all other types on a forward slash.
            string separator = item.GetConnectionType() == ConnectionType.Local ? PathSeparatorHolder.GetSeparator() : "/";
            string[] segments = StringUtil2.Split(relative, !special, separator);
            // For an S3-handled type with base dir, the item dir/a/b.csv gives relative a/b.csv,
            // two segments and depth 1.
            int depth = segments.Length - 1;
            // For S3-handled types a trailing empty segment, as from a folder path ending in a
            // slash, is not counted as a level.
            if (special && EndsWithEmpty(segments)) {
                depth--;
            }

            return System.Math.Max(depth, 0);
        }

        /// <summary>
        /// False for an empty array, so the depth adjustment never indexes past the start.
        /// </summary>
        private static bool EndsWithEmpty(string[] segments) {

            return segments.Length != 0 && segments[segments.Length - 1].Length == 0;
        }
    }
}
namespace OAuthClient {
    /// <summary>
    /// Two lookup tables, prefix by type and type by configuration name, filled once by a single
    /// static instance.
    /// </summary>
    internal class ConnectionTypeResolver {
        private readonly VariableDictionary<string, ConnectionType> typesByName = new VariableDictionary<string, ConnectionType>();
        private readonly VariableDictionary<ConnectionType, string> prefixesByType = new VariableDictionary<ConnectionType, string>();

        private ConnectionTypeResolver() {
            InitPrefixes();
            InitNames();
        }

        /// <summary>
        /// Returns an empty string for None and for types without a prefix.
        /// </summary>
        public static string GetPrefix(ConnectionType type) {
            return Instance().PrefixOf(type);
        }

        public static ConnectionType GetTypeByName(string name) {
            return Instance().TypeOf(name);
        }

        /// <summary>
        /// Returns the connection type based on the given URI
        /// </summary>
        public static ConnectionType ResolveType(string uri, IDataConnection connection) {
            // Empty or null URIs resolve to None.
            ConnectionType type = ConnectionType.None;
            if (StringUtil2.IsNullOrEmpty(uri)) {
                return type;
            }
            // Prefixes are stored in lowercase, so the URI is lowercased to make the scheme
            // comparison case-insensitive.
            string lower = uri.ToLower();


            AttributeEnumerator keys = StringUtil2.GetKeys(Instance().prefixesByType);
            while (keys.HasNext()) {
                ConnectionType candidate = (ConnectionType)keys.Next();
                if (lower.StartsWith(Instance().prefixesByType.Get(candidate))) {
                    type = candidate;
                    if (type != ConnectionType.S3Compatible) {
                        break;
                    }

                    type = ConnectionType.AmazonS3;
                    break;
                }
            }

            if (type == ConnectionType.AmazonS3) {
                if (connection != null) {
                    string baseUrl = StringUtil2.IfEmpty(connection.GetConnectionProperty("StorageBaseURL"), connection.GetConnectionProperty("CustomURL"));
                    if (!StringUtil2.IsNullOrEmpty(baseUrl)) {
                        type = ConnectionType.S3Compatible;
                        foreach (string marker in new string[] { "s3.dualstack.", "s3-accesspoint.", "s3-website-", "s3-website.", "s3-fips-", "s3-fips.", "s3-" }) {
                            if (StringUtil2.Contains(baseUrl, marker, true)) {
                                type = ConnectionType.AmazonS3;
                                break;
                            }
                        }
                    }
                }
            }
            else if (type == ConnectionType.None) {
                if (lower.StartsWith("{") && lower.EndsWith("}")) {
                    type = ConnectionType.CustomStream;
                }
                else if (!lower.Contains("://") || lower.StartsWith("file://")) {
                    type = ConnectionType.Local;
                }
            }

            return type;
        }

        /// <summary>
        /// Checks that the passed in URI matches the configured connection type.
        /// A local connection type accepts a URI without a known prefix.
        /// </summary>
        public static void ValidatePrefix(IDataConnection connection, MIRORELItem item, string uri) {
            if (StringUtil2.IsNullOrEmpty(uri)) {
                return;
            }

            string name = null;
            if (item != null) {
                name = item.GetAttr("ConnectionType");
            }

            // The item attribute takes precedence over the connection property.
            name = StringUtil2.IfEmpty(name, connection.GetConnectionProperty("ConnectionType"));
            if (StringUtil2.IsNullOrEmpty(name)) {
                return;
            }

            // An unknown configured name throws from TypeOf here, before the URI is examined.
            ConnectionType configured = GetTypeByName(name);
            ConnectionType resolved = ResolveType(uri, null);
            // A Local configuration also accepts URIs whose scheme matches no known prefix.
            if (configured == ConnectionType.Local && resolved == ConnectionType.None) {
                return;
            }

            if (resolved != configured) {
                string typeName = StringUtil2.Capitalize(GetNameByType(configured));
                string prefix = GetPrefix(configured);
                string provided = PathResolver.GetRootPrefix(uri);
                throw new MIRORELException("500", StringUtil2.FormatArgs("URI for connection type {0} must start with the prefix: {1}. Provided prefix: {2}.", false, new object[]
                {
                    typeName,
                    prefix,
                    provided
                }));
            }
        }

        /// <summary>
        /// Returns the configuration name of the connection type
        /// </summary>
        public static string GetNameByType(ConnectionType type) {
            VariableDictionary<string, ConnectionType> names = Instance().typesByName;
            AttributeEnumerator keys = StringUtil2.GetKeys(names);
            while (keys.HasNext()) {
                string name = keys.Next().ToString();
                ConnectionType candidate = names.Get(name);

                if (type == candidate)
                {
                    return name;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns an empty string for None and for any type missing from the table.
        /// </summary>
        private string PrefixOf(ConnectionType type) {
            if (type == ConnectionType.None) {
                return "";
            } else if (prefixesByType.ContainsKey(type)) {
                return prefixesByType.Get(type);
            }
            return "";
        }

        /// <summary>
        /// Lowercases the name, so configured names are matched case-insensitively; empty gives
        /// None and unknown names throw.
        /// </summary>
        private ConnectionType TypeOf(string name) {
            if (StringUtil2.IsNullOrEmpty(name)) {
                return ConnectionType.None;
            } else if (typesByName.ContainsKey(name.ToLower())) {
                return typesByName.Get(name.ToLower());
            }

            throw new MIRORELException("", StringUtil2.FormatWith("Invalid ConnectionType specified {0}", name));
        }

        /// <summary>
        /// All prefixes are lowercase to match the lowercased URI in ResolveType.
        /// </summary>
        private void InitPrefixes() {
            prefixesByType.Put(ConnectionType.Https, "https://");
            prefixesByType.Put(ConnectionType.Http, "http://");
            prefixesByType.Put(ConnectionType.Ftps, "ftps://");
            prefixesByType.Put(ConnectionType.Ftp, "ftp://");
            prefixesByType.Put(ConnectionType.GoogleDrive, "gdrive://");
            prefixesByType.Put(ConnectionType.Box, "box://");
            prefixesByType.Put(ConnectionType.SharePointSoap, "sp://");
            prefixesByType.Put(ConnectionType.SharePointRest, "sprest://");
            prefixesByType.Put(ConnectionType.AmazonS3, "s3://");
            prefixesByType.Put(ConnectionType.S3Compatible, "s3://");
            prefixesByType.Put(ConnectionType.Dropbox, "dropbox://");
            prefixesByType.Put(ConnectionType.AzureBlob, "azureblob://");
            prefixesByType.Put(ConnectionType.Sftp, "sftp://");
            prefixesByType.Put(ConnectionType.AzureDataLakeGen2Ssl, "abfss://");
            prefixesByType.Put(ConnectionType.AzureDataLakeGen2, "abfs://");
            prefixesByType.Put(ConnectionType.Wasabi, "wasabi://");
            prefixesByType.Put(ConnectionType.OneDrive, "onedrive://");
            prefixesByType.Put(ConnectionType.GoogleCloudStorage, "gs://");
            prefixesByType.Put(ConnectionType.OracleCloudStorage, "os://");
            prefixesByType.Put(ConnectionType.IbmObjectStorage, "ibmobjectstorage://");
            prefixesByType.Put(ConnectionType.Hdfs, "webhdfs://");
            prefixesByType.Put(ConnectionType.HdfsSecure, "webhdfss://");
            prefixesByType.Put(ConnectionType.AzureFiles, "azurefile://");
            prefixesByType.Put(ConnectionType.OneLake, "onelake://");
            prefixesByType.Put(ConnectionType.Local, "file://");
        }

        /// <summary>
        /// Keys are lowercase because TypeOf lowercases the lookup name.
        /// </summary>
        private void InitNames() {
            typesByName.Put("local", ConnectionType.Local);
            typesByName.Put("amazon s3", ConnectionType.AmazonS3);
            typesByName.Put("azure blob storage", ConnectionType.AzureBlob);
            typesByName.Put("azure data lake storage gen2", ConnectionType.AzureDataLakeGen2);
            typesByName.Put("azure data lake storage gen2 ssl", ConnectionType.AzureDataLakeGen2Ssl);
            typesByName.Put("azure files", ConnectionType.AzureFiles);
            typesByName.Put("box", ConnectionType.Box);
            typesByName.Put("dropbox", ConnectionType.Dropbox);
            typesByName.Put("ftp", ConnectionType.Ftp);
            typesByName.Put("ftps", ConnectionType.Ftps);
            typesByName.Put("google cloud storage", ConnectionType.GoogleCloudStorage);
            typesByName.Put("google drive", ConnectionType.GoogleDrive);
            typesByName.Put("hdfs", ConnectionType.Hdfs);
            typesByName.Put("hdfs secure", ConnectionType.HdfsSecure);
            typesByName.Put("http", ConnectionType.Http);
            typesByName.Put("https", ConnectionType.Https);
            typesByName.Put("ibm object storage source", ConnectionType.IbmObjectStorage);
            typesByName.Put("onedrive", ConnectionType.OneDrive);
            typesByName.Put("oracle cloud storage", ConnectionType.OracleCloudStorage);
            typesByName.Put("sftp", ConnectionType.Sftp);
            typesByName.Put("sharepoint rest", ConnectionType.SharePointRest);
            typesByName.Put("sharepoint soap", ConnectionType.SharePointSoap);
            typesByName.Put("wasabi", ConnectionType.Wasabi);
            typesByName.Put("onelake", ConnectionType.OneLake);
            typesByName.Put("custom stream", ConnectionType.CustomStream);
        }

        /// <summary>
        /// Never null, because the static field is initialized when the class is first used.
        /// </summary>
        private static ConnectionTypeResolver Instance() {
            return instance;
        }

        /// <summary>
        /// Returns true if the type is one of the types handled by the S3 storage.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsInSpecialList(ConnectionType type) {
            foreach (ConnectionType candidate in S3Storage.SupportedTypes()) {
                if (type == candidate) {
                    return true;
                }
            }
            return false;
        }

        public static bool IsSpecialType(ConnectionType type) {
            return IsInSpecialList(type);
        }

        /// <summary>
        /// Created in the static initializer, so both tables are filled before any static method
        /// reads them.
        /// </summary>
        private static ConnectionTypeResolver instance = new ConnectionTypeResolver();
    }
}
