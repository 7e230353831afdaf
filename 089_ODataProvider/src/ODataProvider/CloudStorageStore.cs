using EvdeFen.Sql;
using System.Collections.Generic;
using System;
using System.Xml;

namespace ODataProvider {
	/// <summary>
	/// Routes each property call to a store kept per table name; only names present in
	/// fileCategories get a store, and calls for any other name read null or do nothing.
	/// </summary>
	internal sealed class StoreRouter : IPropertyStore {
	internal StoreRouter(EvdeFen.Sql.IDataConnection connection, KeyValueMap<string, string> fileCategories) {
		this.connection = connection;
		this.fileCategories = fileCategories;
	}
	/// <summary>
	/// Double-checked creation: the first ContainsKey runs without the lock for the common case,
	/// and the second, under the lock, stops two threads from both creating a store for the same
	/// table. syncRoot is static, so creation is serialized across every router, not just this one.
	/// The factory gets the connection, the table name and that table's category from
	/// fileCategories.
	/// </summary>
	private IPropertyStore GetStore(string tableName) {
			if (this.stores.ContainsKey(tableName)) {
				return this.stores.N(tableName);
			}
			lock (syncRoot) {
				if (this.stores.ContainsKey(tableName)) {
					return this.stores.N(tableName);
				}
				if (!this.fileCategories.ContainsKey(tableName)) {
					return null;
				}
				IPropertyStore store = this.factory.A(this.connection, tableName, this.fileCategories.N(tableName));
				this.stores.N(tableName, store);
				return store;
			}
		}
		/// <summary>
		/// Answers from fileCategories only, so it never creates a store or contacts storage.
		/// </summary>
		public bool HasProperty(string tableName) {
			return this.fileCategories.ContainsKey(tableName);
		}
		/// <summary>
		/// Null for a table without a category; otherwise that table's store answers.
		/// </summary>
		public string GetProperty(string tableName) {
			IPropertyStore store = this.GetStore(tableName);
			if (store != null) {
				return store.GetProperty(tableName);
			}
			return null;
		}
		/// <summary>
		/// Dropped without an error for a table without a category; SetIntProperty and
		/// RemoveProperty below behave the same way.
		/// </summary>
		public void SetProperty(string tableName, string value) {
			IPropertyStore store = this.GetStore(tableName);
			if (store != null) {
				store.SetProperty(tableName, value);
			}
		}
		public void SetIntProperty(string tableName, int value) {
			IPropertyStore store = this.GetStore(tableName);
			if (store != null) {
				store.SetIntProperty(tableName, value);
			}
		}
		public void RemoveProperty(string tableName) {
			IPropertyStore store = this.GetStore(tableName);
			if (store != null) {
				store.RemoveProperty(tableName);
			}
		}
		private EvdeFen.Sql.IDataConnection connection;
		private KeyValueMap<string, string> fileCategories;
	private StoreFactory factory = new StoreFactory();
		private KeyValueMap<string, IPropertyStore> stores = new KeyValueMap<string, IPropertyStore>();
		private static object syncRoot = new object();
	}
	/// <summary>
	/// A store backed by one object in S3-style storage, addressed by the URL given at
	/// construction. Nothing is contacted until the first GetProperty or SetProperty runs
	/// Initialize, and every table name maps to the same object, since GetSettingsPath and
	/// GetFullPath ignore it.
	/// </summary>
	internal class CloudStorageStore : IPropertyStore, IStorageCallbacks, IStoreHandle {
		protected internal StorageClient Client;
		protected internal EvdeFen.Sql.IDataConnection Connection;
		private readonly CloudStorageStore.PathLocator location;
		private EvdeFen.Sql.ILogger logger;
		private string logFile;
		/// <summary>
		/// Set by the callers only after Initialize returns, so an Initialize that throws leaves it
		/// false and the next Get or Set runs Initialize again from the start with a new
		/// StorageClient.
		/// </summary>
		protected internal bool Initialized;
		protected internal IParameterBinder ContentHandler = NullTrustStore.Instance;
		/// <summary>
		/// Static, so changing it affects ConfigureAuthorization of every S3 store initialized
		/// afterwards in the process.
		/// </summary>
		protected internal static bool UseInstanceRole = false;
		/// <summary>
		/// Only parses the URL and picks the content handler; protocols limits which schemes Parse
		/// accepts, so a URL with none of them leaves location null.
		/// </summary>
		protected internal CloudStorageStore(EvdeFen.Sql.IDataConnection connection, string url, string[] protocols) {
			this.Connection = connection;
			this.location = CloudStorageStore.PathLocator.Parse(url, protocols);
			this.ContentHandler = HandlerFactory.y(connection);
		}
		/// <summary>
		/// Builds a new StorageClient with this store as its callback target and passes it the
		/// bucket from the URL. Each connection property is copied onto the client only when it is
		/// non-null and non-empty, so an unset property is never passed on. ConfigureAuthorization
		/// runs before the region step, so a subclass sets its credentials first
		/// (GoogleStorageStore fetches its token there).
		/// </summary>
		private void Initialize() {
			this.logger = this.Connection.GetLogger();
			this.Client = new StorageClient(this);
			this.Client.R(this.location.Bucket);
			this.Client.Z(true);
			string firewallServer = this.Connection.GetConnectionProperty("FirewallServer");
			if ((firewallServer != null) && (firewallServer.Length > 0)) {
				this.Client.g(firewallServer);
			}
			string firewallType = this.Connection.GetConnectionProperty("FirewallType");
			// A FirewallType of NONE counts as unset.
			if ((firewallType != null) && (firewallType.Length > 0) && !firewallType.Equals("NONE")) {
				this.Client.m(firewallType);
			}
			string firewallUser = this.Connection.GetConnectionProperty("FirewallUser");
			if ((firewallUser != null) && (firewallUser.Length > 0)) {
				this.Client.d(firewallUser);
			}
			string firewallPassword = this.Connection.GetConnectionProperty("FirewallPassword");
			if ((firewallPassword != null) && (firewallPassword.Length > 0)) {
				this.Client.X(firewallPassword);
			}
			string firewallPort = this.Connection.GetConnectionProperty("FirewallPort");
			if ((firewallPort != null) && (firewallPort.Length > 0)) {
				// A ConnectorException from the port value is logged at Basic level and swallowed,
				// so a bad FirewallPort skips only this setting and initialization goes on;
				// ProxyAutoDetect, ProxyPort and Timeout are handled the same way.
				try {
					this.Client.N(StringUtil.Tk(firewallPort, 0));
				}
				catch (ConnectorException ex) {
					if (this.logger != null) {
						this.logger.Log(LoggingLevel.Basic, LogModules.J, ex);
					}
				}
			}
			string proxyAutoDetect = this.Connection.GetConnectionProperty("ProxyAutoDetect");
			if ((proxyAutoDetect != null) && (proxyAutoDetect.Length > 0)) {
				try {
					this.Client.wm(StringUtil.Tx(proxyAutoDetect, false));
				}
				catch (ConnectorException ex) {
					if (this.logger != null) {
						this.logger.Log(LoggingLevel.Basic, LogModules.J, ex);
					}
				}
			}
			string proxyAuthScheme = this.Connection.GetConnectionProperty("ProxyAuthScheme");
			if ((proxyAuthScheme != null) && (proxyAuthScheme.Length > 0)) {
				this.Client.wS(proxyAuthScheme);
			}
			string proxySSLType = this.Connection.GetConnectionProperty("ProxySSLType");
			if ((proxySSLType != null) && (proxySSLType.Length > 0)) {
				// The value AUTO is passed on as AUTOMATIC; any other value is passed unchanged.
				if (proxySSLType.Equals("AUTO")) {
					this.Client.wj("AUTOMATIC");
				}
				else {
					this.Client.wj(proxySSLType);
				}
			}
			string proxyServer = this.Connection.GetConnectionProperty("ProxyServer");
			if ((proxyServer != null) && (proxyServer.Length > 0)) {
				this.Client.wN(proxyServer);
			}
			string proxyUser = this.Connection.GetConnectionProperty("ProxyUser");
			if ((proxyUser != null) && (proxyUser.Length > 0)) {
				this.Client.wZ(proxyUser);
			}
			string proxyPassword = this.Connection.GetConnectionProperty("ProxyPassword");
			if ((proxyPassword != null) && (proxyPassword.Length > 0)) {
				this.Client.wg(proxyPassword);
			}
			string proxyPort = this.Connection.GetConnectionProperty("ProxyPort");
			if ((proxyPort != null) && (proxyPort.Length > 0)) {
				try {
					this.Client.wX(StringUtil.Tk(proxyPort, 0));
				}
				catch (ConnectorException ex) {
					if (this.logger != null) {
						this.logger.Log(LoggingLevel.Basic, LogModules.J, ex);
					}
				}
			}
			string timeout = this.Connection.GetConnectionProperty("Timeout");
			if ((timeout != null) && (timeout.Length > 0)) {
				try {
					// The value from StringUtil.Tk is multiplied by 1000 before it reaches the
					// client; for a result of 30 that is 30000.
					this.Client.Rc(StringUtil.Tk(timeout, 0) * 1000);
				}
				catch (ConnectorException ex) {
					if (this.logger != null) {
						this.logger.Log(LoggingLevel.Basic, LogModules.J, ex);
					}
				}
			}
			this.logFile = this.Connection.GetConnectionProperty("Logfile");
			this.ConfigureAuthorization();
			string awsRegion = this.Connection.GetConnectionProperty("AWSRegion");
			// An explicit AWSRegion is used as given; only without it is the default region looked
			// up. If that lookup fails, it is retried once with IMDSVersion=1. A second failure
			// propagates.
			if ((awsRegion == null) || (awsRegion.Length == 0)) {
				try {
					awsRegion = this.Client.l();
				}
				catch (Exception) {
					this.Client.Rm("IMDSVersion=1");
					awsRegion = this.Client.l();
				}
			}
			// The region is always passed to the client, whether it came from AWSRegion or from
			// the lookup.
			this.Client.RI(awsRegion);
			this.Client.Rm("SSLIncludeCertChain=true");
		}
		/// <summary>
		/// Runs before each download or upload once initialized; a store whose credentials expire
		/// renews them here.
		/// </summary>
		protected internal virtual void RefreshCredentials() {
		}
		/// <summary>
		/// Both branches set UseEC2RoleCreds=true; UseInstanceRole only adds
		/// UseFirewallForEC2CredsRetrieval=true. GoogleStorageStore replaces this whole method with
		/// its token setup.
		/// </summary>
		protected internal virtual void ConfigureAuthorization() {
			this.Client.RR("AMAZON_S3");
			if (UseInstanceRole) {
				this.Client.Rm("UseEC2RoleCreds=true");
				this.Client.Rm("UseFirewallForEC2CredsRetrieval=true");
			}
			else {
				this.Client.Rm("UseEC2RoleCreds=true");
			}
		}
		/// <summary>
		/// Every table name is accepted, unlike StoreRouter.HasProperty.
		/// </summary>
		public bool HasProperty(string tableName) {
			return true;
		}
		/// <summary>
		/// A cached entry with text is returned without initializing or contacting storage.
		/// Otherwise the object is downloaded, and error code 600 is treated like an empty object:
		/// Empty is cached and "" is returned, never null. A cached Empty does not short-circuit,
		/// so an empty object is asked for again on each call. The cache key is the whole URL, so
		/// all table names share one entry.
		/// </summary>
		public string GetProperty(string tableName) {
			string cacheKey = this.location.GetFullPath(tableName);
			CloudStorageStore.StoredContent content = CloudStorageStore.contentCache.N(cacheKey);
			if ((content != null) && content.HasContent()) {
				return content.Text;
			}
			if (!this.Initialized) {
				this.Initialize();
				this.Initialized = true;
			}
			this.RefreshCredentials();
			try {
				this.Client.RF(this.location.GetSettingsPath(tableName));
				content = CloudStorageStore.StoredContent.FromBytes(this.Client.j());
			}
			catch (ErrorCodeException ex) {
				if (ex.K() == 600) {
					content = CloudStorageStore.StoredContent.Empty;
				}
				else {
					throw;
				}
			}
			finally {
				// On a rethrow content still holds what the cache gave; with nothing cached, nothing
				// is stored.
				if (content != null) {
					CloudStorageStore.contentCache.N(cacheKey, content);
				}
			}
			return content.Text;
		}
		/// <summary>
		/// Decides whether this process may overwrite the remote object by comparing it with what
		/// this process last cached for the key; a missing entry counts as Empty. The write is
		/// refused when the remote has text but the cache has none, or when both have text and
		/// their Md5 strings differ. Example: cached Md5 A with remote Md5 A gives true, remote Md5
		/// B gives false. Md5 is compared only after HasContent, so Empty's null Md5 is never used.
		/// </summary>
		private bool CanWrite(KeyValueMap<string, CloudStorageStore.StoredContent> cache, string cacheKey, CloudStorageStore.StoredContent newContent, CloudStorageStore.StoredContent remoteContent) {
			CloudStorageStore.StoredContent cachedContent = CloudStorageStore.StoredContent.Empty;
			if (cache.ContainsKey(cacheKey)) {
				cachedContent = cache.N(cacheKey);
			}
			bool conflict = false;
			if (remoteContent.HasContent() && !cachedContent.HasContent()) {
				conflict = true;
			}
			else if (remoteContent.HasContent() && cachedContent.HasContent() && !remoteContent.Md5.Equals(cachedContent.Md5)) {
				conflict = true;
			}
			if (conflict) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Unlike GetProperty, this never answers from the cache: it initializes if needed,
		/// refreshes credentials and always downloads the current object first, treating error code
		/// 600 as empty, then asks CanWrite. On a refused write the new value is dropped without an
		/// error and the cache takes the remote content. The next SetProperty then sees matching
		/// Md5 values and succeeds unless the object changes again.
		/// </summary>
		public void SetProperty(string tableName, string value) {
			if (!this.Initialized) {
				this.Initialize();
				this.Initialized = true;
			}
			this.RefreshCredentials();
			string cacheKey = this.location.GetFullPath(tableName);
			string settingsPath = this.location.GetSettingsPath(tableName);
			CloudStorageStore.StoredContent remoteContent = null;
			try {
				this.Client.RF(settingsPath);
				remoteContent = CloudStorageStore.StoredContent.FromBytes(this.Client.j());
			}
			catch (ErrorCodeException ex) {
				if (ex.K() == 600) {
					remoteContent = CloudStorageStore.StoredContent.Empty;
				}
				else {
					throw;
				}
			}
			CloudStorageStore.StoredContent newContent = CloudStorageStore.StoredContent.FromBytes(StringUtil.rP(value, "utf-8"));
			if (this.CanWrite(CloudStorageStore.contentCache, cacheKey, newContent, remoteContent)) {
				// The value's bytes go to the client before the settings path call, and the cache
				// is updated only after both return, so an exception from either leaves the cache
				// as it was.
				this.Client.j(StringUtil.rP(value, "utf-8"));
				this.Client.RV(settingsPath);
				CloudStorageStore.contentCache.N(cacheKey, newContent);
			}
			else {
				CloudStorageStore.contentCache.N(cacheKey, remoteContent);
			}
		}
		/// <summary>
		/// Does nothing for this store; RemoveProperty below likewise leaves the object in place.
		/// </summary>
		public void SetIntProperty(string tableName, int value) {
		}
		public void RemoveProperty(string tableName) {
		}
		public static bool IsCloudUrl(string url) {
			return CloudStorageStore.PathLocator.IsS3Path(url) || CloudStorageStore.PathLocator.IsGsPath(url);
		}
		public void OnSchemaStart(string region, string key, string secret, string role) {
		}
		public void OnSchemaEnd(int rows) {
		}
		/// <summary>
		/// The code is ignored; the message is logged at Basic level, and only when Initialize has
		/// already obtained a logger.
		/// </summary>
		public void LogError(int code, string message) {
			if (this.logger != null) {
				this.logger.Log(LoggingLevel.Basic, LogModules.J, message);
			}
		}
		public void OnSslCertificate(int first, int second, bool[] flags) {
		}
		public void OnProxyAuth(string scheme, string value) {
		}
		/// <summary>
		/// Level and details are ignored; only the message is logged, at Debug level.
		/// </summary>
		public void LogDebug(int level, string message, string details) {
			if (this.logger != null) {
				this.logger.Log(LoggingLevel.Debug, LogModules.J, message);
			}
		}
		public void OnHeaderSet(string name, string value) {
		}
		public void OnRecordBatch(string tableName, string entityName, string entityFullName, long entityRowCount, string tableFlags, string tableDescription, string tableKind, string tableBundleId,
			string tableDateLastModified, bool cascadeDelete, bool cascadeUpdate) {
		}
		public void OnRecordStart(int columnCount, string name, string fullName, long rowCount, string flags, string description, string type) {
		}
		public void OnRecordField(string name, string value) {
		}
		public void OnProgress(int step, long current, long total, int percentage) {
		}
		/// <summary>
		/// When the content handler has no parameters, the content goes to HttpOperationBase.v with
		/// "*" and the first accept flag, so accept needs at least one element there. Otherwise the
		/// handler binds it with the logger, the client and the whole accept array.
		/// </summary>
		public void WriteContent(byte[] content, string subject, string issuer, string status, bool[] accept) {
			if (!this.ContentHandler.HasParameters()) {
				HttpOperationBase.v(this.logger, "*", content, accept[0]);
			}
			else {
				this.ContentHandler.BindParameter(this.logger, content, this.Client, accept);
			}
		}
		public void LogTrace(string message) {
			if (this.logger != null) {
				this.logger.Log(LoggingLevel.Debug, LogModules.J, message);
			}
		}
		public void OnRetry(int count) {
		}
		public void OnChunk(int index, long offset, int length, byte[] data) {
		}
		public static IPropertyStore Create(EvdeFen.Sql.IDataConnection connection, string url) {
			if (CloudStorageStore.PathLocator.IsGsPath(url)) {
				return new GoogleStorageStore(connection, url);
			}
			return new CloudStorageStore(connection, url, CloudStorageStore.PathLocator.S3Schemes);
		}
		/// <summary>
		/// Splits a storage URL into the Bucket and a relative file, and keeps the URL as given for
		/// use as the cache key.
		/// </summary>
		internal sealed class PathLocator {
			private PathLocator(string originalURL, string baseURL, string relativeFile) {
				this.originalUrl = originalURL;
				this.Bucket = baseURL;
				this.relativeFile = relativeFile;
			}
			/// <summary>
			/// The first listed scheme found anywhere in the normalized URL wins, not only at its
			/// start, and i is set to the end of that match using the raw scheme length. Null is
			/// returned when no scheme occurs. The remainder from i is split around its first '/'
			/// into Bucket and relative file; with no '/', the relative file is empty.
			/// </summary>
			public static CloudStorageStore.PathLocator Parse(string url, string[] protocols) {
				string normalizedUrl = StringUtil.Nx(url);
				int i = -1;
				for (int n = 0; n < protocols.Length; n++) {
					int index = normalizedUrl.IndexOf(StringUtil.Nx(protocols[n]));
					if (index != -1) {
						i = index + protocols[n].Length;
						break;
					}
				}
				if (i == -1) {
					return null;
				}
				string remainder = StringUtil2.d(url, i);
				i = remainder.IndexOf('/');
				if (i == -1) {
					return new CloudStorageStore.PathLocator(url, remainder, "");
				}
				return new CloudStorageStore.PathLocator(url, StringUtil2.d(remainder, 0, i), StringUtil2.d(remainder, i + 1));
			}
			public static bool IsS3Path(string strURL) {
				if (strURL == null) {
					return false;
				}
				return StartsWithScheme(strURL, S3Schemes);
			}
			public static bool IsGsPath(string strURL) {
				if (strURL == null) {
					return false;
				}
				return StartsWithScheme(strURL, GsSchemes);
			}
			private static bool StartsWithScheme(string strURL, string[] protocolStrings) {
				for (int n = 0; n < protocolStrings.Length; n++) {
					string normalizedUrl = StringUtil.Nx(strURL);
					string normalizedScheme = StringUtil.Nx(protocolStrings[n]);
					if (normalizedUrl.StartsWith(normalizedScheme)) {
						if (normalizedUrl.Length > normalizedScheme.Length) {
							return true;
						}
					}
				}
				return false;
			}
			/// <summary>
			/// The table name is not used. An empty relative file gives OAuthSettings.txt at the
			/// bucket root. Otherwise the relative file is split at its last '/', and parent and
			/// file are joined again with '/', leaving out the parent when it is empty.
			/// </summary>
			public string GetSettingsPath(string tableName) {
				string file;
				string parentPath = "";
				if ((this.relativeFile == null) || (this.relativeFile.Length == 0)) {
					file = "OAuthSettings.txt";
				}
				else {
					int i = this.relativeFile.LastIndexOf('/');
					if (i == -1) {
						file = this.relativeFile;
					}
					else {
						parentPath = StringUtil2.d(this.relativeFile, 0, i);
						file = StringUtil2.d(this.relativeFile, i + 1);
					}
				}
				if (parentPath.Length > 0) {
					return parentPath + "/" + file;
				}
				return file;
			}
			/// <summary>
			/// Always the URL given at construction, so as the cache key it makes every table of
			/// one URL, and every store built for that URL, share one cache entry.
			/// </summary>
			public string GetFullPath(string tableName) {
				return this.originalUrl;
			}
			public static readonly string[] S3Schemes = new string[] { "s3://" };
			public static readonly string[] GsSchemes = new string[] { "gs://" };
			public readonly string Bucket;
			private readonly string relativeFile;
			private readonly string originalUrl;
		}
		/// <summary>
		/// Content of a downloaded or written object. Empty bytes give Text "" and a null Md5;
		/// other bytes give the decoded Text and an Md5 string derived from the raw bytes, which is
		/// what CanWrite compares.
		/// </summary>
		internal sealed class StoredContent {
			private StoredContent(byte[] content) {
				if (content.Length == 0) {
					this.Text = "";
					this.Md5 = null;
				}
				else {
					try {
						this.Text = StringUtil.rm(content, "utf-8");
						this.Md5 = StringUtil.Id(HashUtil.eB("MD5", content));
					}
					catch (HttpRequestException) {
						throw;
					}
				}
			}
			/// <summary>
			/// Null and empty input both return the shared Empty instance instead of a new object.
			/// </summary>
			public static CloudStorageStore.StoredContent FromBytes(byte[] content) {
				if ((content == null) || (content.Length == 0)) {
					return CloudStorageStore.StoredContent.Empty;
				}
				return new CloudStorageStore.StoredContent(content);
			}
			public bool HasContent() {
				if ((this.Text != null) && (this.Text.Length > 0)) {
					return true;
				}
				return false;
			}
			public readonly string Md5;
			public readonly string Text;
			/// <summary>
			/// Built from an empty array, so its Text is "" and its Md5 null; every store shares
			/// it.
			/// </summary>
			public static CloudStorageStore.StoredContent Empty = new CloudStorageStore.StoredContent(new byte[0]);
		}
		/// <summary>
		/// Static, so every CloudStorageStore in the process, S3 or Google, reads and writes the
		/// same map, keyed by the full URL.
		/// </summary>
		private static KeyValueMap<string, CloudStorageStore.StoredContent> contentCache = new KeyValueMap<string, CloudStorageStore.StoredContent>();
	}
	internal sealed class GoogleStorageStore : CloudStorageStore {
		public GoogleStorageStore(EvdeFen.Sql.IDataConnection connection, string url) : base(connection, url, CloudStorageStore.PathLocator.GsSchemes) {
		}
		private GoogleStorageStore.MetadataTokenFetcher fetcher;
		private DateTime tokenExpiry;
		/// <summary>
		/// Runs inside Initialize, once per successful initialization. FetchToken has to come
		/// before GetProjectId, because FetchMetadata is what fills in the project id.
		/// </summary>
		protected internal override void ConfigureAuthorization() {
			this.Client.RR("GOOGLE_STORAGE");
			this.fetcher = new GoogleStorageStore.MetadataTokenFetcher(this.Connection);
			this.FetchToken();
			this.Client.Rm("GoogleProjectId=" + this.fetcher.GetProjectId());
		}
		/// <summary>
		/// Once the token's expires_in lifetime has passed, a new token is read from the metadata
		/// server.
		/// </summary>
		protected internal override void RefreshCredentials() {
			if (DateTime.UtcNow < this.tokenExpiry) {
				return;
			}
			this.FetchToken();
		}
		/// <summary>
		/// Reads the project id and a token from the metadata server, records when the token expires
		/// and sets it as the client's OAuthAuthorization.
		/// </summary>
		private void FetchToken() {
			this.fetcher.FetchMetadata();
			// Expiry is counted from the moment FetchMetadata returns; an expires_in of 3599 sets
			// it 3599 seconds later, and RefreshCredentials fetches again at or after that time.
			this.tokenExpiry = DateTime.UtcNow.AddSeconds(this.fetcher.GetExpiresIn());
			this.Client.Rm("OAuthAuthorization=" + this.fetcher.GetAuthorizationHeader());
		}
		/// <summary>
		/// Reads the project id, a service account token and its lifetime from the metadata server;
		/// the getters return what the last FetchMetadata stored, or null and 0 before the first
		/// call.
		/// </summary>
		internal sealed class MetadataTokenFetcher {
			public MetadataTokenFetcher(EvdeFen.Sql.IDataConnection connection) {
				this.connection = connection;
			}
			/// <summary>
			/// Joins token type and access token with one space; type T and token X give "T X".
			/// </summary>
			public string GetAuthorizationHeader() {
				return this.tokenType + " " + this.accessToken;
			}
			public string GetProjectId() {
				return this.projectId;
			}
			public int GetExpiresIn() {
				return this.expiresIn;
			}
			/// <summary>
			/// Three GET requests share one config and one request object, and only the URL changes
			/// between them, plus the content and accept types for the last one. Each carries the
			/// Metadata-Flavor: Google header that the metadata server requires. The connection
			/// must be an ODataConnection2, or the cast throws InvalidCastException.
			/// </summary>
			public void FetchMetadata() {
				RequestConfig config = HashUtil.WA((ODataConnection2)this.connection);
				config.AddHeader("Metadata-Flavor", "Google");
				MetadataRequest request = new MetadataRequest(config);
				config.SetUrl("http://metadata.google.internal/computeMetadata/v1/project/project-id");
				this.projectId = new HttpClient().y(request, "GET");
				config.SetUrl("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
				string[] accounts = StringUtil.Nf(new HttpClient().y(request, "GET"), '\n');
				// The last line of the service account listing is used, or default/ when there are
				// none. The account fills {0} directly before token, so it has to end in '/', as
				// the fallback does.
				if (accounts.Length != 0) {
					this.serviceAccount = accounts[accounts.Length - 1];
				}
				else {
					this.serviceAccount = "default/";
				}
				config.SetContentType("application/json");
				config.SetAcceptHeader("application/json");
				config.SetUrl(StringUtil.rd("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token", this.serviceAccount));
				JsonReader reader = new JsonReader();
				reader.N("StringProcessingOptions=1");
				((JsonParser)reader).d(new HttpClient().y(request, "GET"));
				// Each value is read by its JSON path after parsing; expires_in passes through
				// StringUtil.Tk with 0 before it is stored.
				reader.H();
				reader.S("/json/token_type");
				this.tokenType = reader.A();
				reader.S("/json/expires_in");
				this.expiresIn = StringUtil.Tk(reader.A(), 0);
				reader.S("/json/access_token");
				this.accessToken = reader.A();
			}
			private readonly EvdeFen.Sql.IDataConnection connection;
			private string tokenType;
			private int expiresIn;
			private string accessToken;
			private string projectId;
			private string serviceAccount;
		}
	}
	/// <summary>
	/// Keeps the first item added under each key. Keys compare ordinally, ignoring case, so a later
	/// key that differs only in case is skipped. The dictionary only serves as a set, with marker
	/// as its shared value.
	/// </summary>
	internal class KeyedItemSet<T> {
		public void AddIfAbsent(string key, T value) {
			if (!this.keys.ContainsKey(key)) {
				this.keys.Add(key, KeyedItemSet<T>.marker);
				this.items.Add(value);
			}
		}
		public ItemList2<T> GetItems() {
			return this.items;
		}
		private Dictionary<string, object> keys = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private ItemList2<T> items = new ItemList2<T>();
		private static object marker = new object();
	}
	/// <summary>
	/// Turns a definition XML file into SyncBlocks through scanner callbacks. state is 0 outside
	/// any sync, 4 just inside sync, 1 inside before and 2 inside after. It becomes 3 once the
	/// table element of a before or after starts and stays 3 until the closing before or after.
	/// Errors are stored in error rather than thrown from callbacks, later element callbacks return
	/// early, and GetBlocks throws the stored error.
	/// </summary>
	internal class DefinitionXmlParser : XmlElementHandler {
		public DefinitionXmlParser(string fileName) {
			this.scanner = new XmlScanner(this, new object());
			this.scanner.Z();
			this.scanner.P("CacheContent=false");
			this.state = 0;
			this.fileName = fileName;
			this.text = new SqlStringBuilder();
		}
		/// <summary>
		/// Scans the whole file first, so an error recorded by any callback is thrown only once
		/// scanning ends, and no blocks are returned in that case.
		/// </summary>
		public SyncBlock[] GetBlocks() {
			this.scanner.d(this.fileName);
			if (this.error != null) {
				throw this.error;
			}
			return this.blocks.K(typeof (SyncBlock));
		}
		/// <summary>
		/// Text is collected only in state 3, inside a table element or its column elements, and is
		/// created again after each element end has set it to null.
		/// </summary>
		public void AppendText(string data) {
			if (this.state == 3) {
				if (this.text == null) {
					this.text = new SqlStringBuilder();
				}
				this.text.OGI(StringUtil.rN(data));
			}
		}
		public void OnDocumentStart(string data) {
		}
		/// <summary>
		/// In state 3, the end of the element named in currentElement adds a column parameter with
		/// the collected text (empty when there is none) and its type to the current before or
		/// after list. Closing before keeps CurrentStatement, so the after that follows fills the
		/// same statement. Closing after clears it, so the next before or after starts a new one.
		/// </summary>
		public void OnElementEnd(string uri, string name, string qualifiedName, bool isEmpty) {
			if (this.error != null) {
				return;
			}
			string localName = GetLocalName(name);
			if ((this.state == 3) && StringUtil2.f(localName, this.currentElement)) {
				if (this.currentParams != null) {
					this.currentParams.Add(new Parameter2(this.currentElement, (this.text == null) ? "" : this.text.ToString(), this.currentType));
				}
			}
			else if (StringUtil2.f(localName, "after")) {
				if (this.currentBlock != null) {
					this.currentBlock.CurrentStatement = null;
				}
				this.state = 2;
			}
			else if (StringUtil2.f(localName, "before")) {
				this.state = 1;
			}
			else if (StringUtil2.f(localName, "sync")) {
				this.currentBlock = null;
				this.currentParams = null;
				this.state = 0;
			}
			this.text = null;
		}
		public void OnComment(string data) {
		}
		public void OnError(int level, string text) {
		}
		public void OnProcessingInstruction(string target, string[] values) {
		}
		public void OnEvdefen(string data) {
		}
		public void OnWhitespace(string data) {
		}
		public void OnEntity(string name) {
		}
		public void OnAttribute(string name, string value) {
		}
		/// <summary>
		/// Names are compared without their prefix, and the order of checks matters. after, before
		/// and sync are recognized in any state; then an element in state 1 or 2 is a table element
		/// and one in state 3 is a column. Any other element is an error unless state is 0, where
		/// it is skipped.
		/// </summary>
		public void OnElementStart(string uri, string name, string qualifiedName, bool isEmpty) {
			if (this.error != null) {
				return;
			}
			string localName = GetLocalName(name);
			if (StringUtil2.f(localName, "after")) {
				// An after right after a before reuses the before's statement; an after on its own
				// gets a new statement.
				if (this.currentBlock.CurrentStatement == null) {
					this.currentBlock.CurrentStatement = this.currentBlock.AddStatement();
				}
				this.state = 2;
				// An attribute named isupsert with a true value marks the statement as an upsert;
				// an exception while reading an attribute is swallowed and the loop moves on. A
				// later after never clears a flag already set.
				if (!this.currentBlock.CurrentStatement.IsUpsert) {
					for (int i = 0; i < this.scanner.A(); i++) {
						try {
							if (StringUtil.TL(DecodeName(this.scanner.g(i)), "isupsert")) {
								if (StringUtil.Tx(StringUtil.rN(this.scanner.X(i)), false)) {
									this.currentBlock.CurrentStatement.IsUpsert = true;
									return;
								}
							}
						}
						catch (Exception) {
						}
					}
				}
				return;
			}
			else if (StringUtil2.f(localName, "before")) {
				// Each before always starts a new statement, even when the previous one got no
				// after.
				this.currentBlock.CurrentStatement = this.currentBlock.AddStatement();
				this.state = 1;
				return;
			}
			else if (StringUtil2.f(localName, "sync")) {
				this.currentBlock = new SyncBlock();
				this.blocks.Add(this.currentBlock);
				this.state = 4;
				return;
			}
			else if ((this.state == 2) || (this.state == 1)) {
				if (this.currentBlock.CurrentStatement == null) {
					this.error = new Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: ("
						+ this.scanner.U + "," + this.scanner.y() + ").");
					return;
				}
				bool synctableAttributeUsed = false;
				StatementBuilder statement = this.currentBlock.CurrentStatement;
				string expectedName = statement.table;
				// The qualified form needs exactly three attributes, named catalog, schema and
				// name in that order. They then set the name parts, and none of them becomes a
				// column parameter.
				if (("table".Equals(localName)) && (this.scanner.A() == 3) && ("catalog".Equals(DecodeName(this.scanner.g(0)))) && ("schema".Equals(DecodeName(this.scanner.g(1)))) && ("name".Equals(DecodeName(this.scanner.g(2))))) {
					synctableAttributeUsed = true;
				}
				if (synctableAttributeUsed) {
					statement.catalog = StringUtil.rN(this.scanner.X(0));
					statement.schema = StringUtil.rN(this.scanner.X(1));
					statement.table = StringUtil.rN(this.scanner.X(2));
					statement.UseQualifiedName = true;
				}
				else if (expectedName.Length == 0) {
					statement.table = localName;
				}
				else if (!StringUtil2.f(expectedName, localName)) {
					this.error = new Exception("The table name does not match. Expected: [" + expectedName + "]. Error Position: (" + this.scanner.U + "," + this.scanner.y() + ")."
						);
				}
				// State 2 sends this element's parameters to afterParams, state 1 to beforeParams.
				this.currentParams = ((this.state == 2) ? statement.afterParams : statement.beforeParams);
				if (!synctableAttributeUsed) {
					for (int j = 0; j < this.scanner.A(); j++) {
						this.currentParams.Add(new Parameter2(DecodeName(this.scanner.g(j)), StringUtil.rN(this.scanner.X(j)), ""));
					}
				}
				this.state = 3;
				return;
			}
			else if (this.state == 3) {
				// Remembers the column element's name and type until its end tag adds the
				// parameter.
				this.currentElement = localName;
				this.currentType = this.scanner.N("type");
				return;
			}
			if (this.state != 0) {
				this.error = new Exception("Unexpected element encountered: [" + name + "]");
				return;
			}
		}
		public void OnNamespace(string prefix, string uri) {
		}
		/// <summary>
		/// Names without ':' come back unchanged; otherwise only the part after the first ':' is
		/// used.
		/// </summary>
		private static string GetLocalName(string inName) {
			string outName = inName;
			int index;
			if ((index = outName.IndexOf(':')) > -1) {
				outName = StringUtil2.d(inName, index + 1);
			}
			return outName;
		}
		private static string DecodeName(string name) {
			return System.Xml.XmlConvert.DecodeName(name);
		}
		private int state;
		private XmlScanner scanner;
		private Exception error;
		private string fileName;
		private SqlStringBuilder text;
		private ItemList2<Parameter2> currentParams;
		private SyncBlock currentBlock;
		private string currentElement = "";
		private string currentType = "";
		private ItemList2<SyncBlock> blocks = new ItemList2<SyncBlock>();
	}
	/// <summary>
	/// The statements of one sync element; CurrentStatement is the one the parser is filling, and
	/// it is null between a closing after and the next before or after.
	/// </summary>
	internal class SyncBlock {
		public StatementBuilder CurrentStatement;
		public int Count() {
			return this.statements.Ux();
		}
		public StatementBuilder GetStatement(int i) {
			return this.statements.VI(i);
		}
		public StatementBuilder AddStatement() {
			StatementBuilder statement = new StatementBuilder();
			this.statements.Add(statement);
			return statement;
		}
		private ItemList2<StatementBuilder> statements = new ItemList2<StatementBuilder>();
	}
	internal class Parameter2 {
		public Parameter2(string name, string value, string dataType) {
			this.Name = name;
			this.Value = value;
			this.DataType = dataType;
		}
		public string Name;
		public string Value;
		public string DataType;
	}
	/// <summary>
	/// One before/after pair: beforeParams identify the row, afterParams give its new values, and
	/// valueParams collects the numbered parameters the built SQL refers to.
	/// </summary>
	internal class StatementBuilder {
		public bool IsUpsert;
		public bool UseQualifiedName;
		public string BuildCommand() {
			return this.BuildSql(null);
		}
		/// <summary>
		/// The kind of statement follows from which lists are filled. No after values gives DELETE,
		/// IsUpsert or no before values gives INSERT (an upsert when IsUpsert), and both lists
		/// filled gives UPDATE; neither throws. IsUpsert is not checked when after is empty, so an
		/// upsert with only before values still deletes. A null output means a new builder from
		/// SqlBuilder.CreateBuilder.
		/// </summary>
		public string BuildSql(SqlBuilder output) {
			if ((this.afterParams.Ux() == 0) && (this.beforeParams.Ux() == 0)) {
				throw new Exception("Unable to execute command: either 'after' or 'before' must be present.");
			}
			SqlStatement stmt;
			if (this.afterParams.Ux() == 0) {
				stmt = this.BuildDelete();
			}
			else if ((this.IsUpsert) || (this.beforeParams.Ux() == 0)) {
				stmt = this.BuildInsert();
			}
			else {
				stmt = this.BuildUpdate();
			}
			if (output == null) {
				output = SqlBuilder.CreateBuilder();
			}
			return output.Build(stmt);
		}
		private SqlStatement BuildUpdate() {
			SqlTable table;
			SqlCollection<SqlColumn> setColumns = new SqlCollection<SqlColumn>();
			// An after column is left out of SET only when a before column with exactly the same
			// name has the same value; a changed value, or a column missing from before, is set.
			// Each SET value becomes placeholder @_n, where n is taken from valueParams.Ux() just
			// before the parameter _n is added.
			using (ItemEnumerator<Parameter2> enumerator = this.afterParams.A()) {
				while (enumerator.MoveNext()) {
					Parameter2 newColumn = enumerator.Current;
					string newValue = newColumn.Value;
					bool matchFound = false;
					using (ItemEnumerator<Parameter2> enumerator2 = this.beforeParams.A()) {
						while (enumerator2.MoveNext()) {
							Parameter2 oldColumn = enumerator2.Current;
							if (oldColumn.Name.Equals(newColumn.Name)) {
								if (!oldColumn.Value.Equals(newValue)) {
									break;
								}
								matchFound = true;
								break;
							}
						}
					}
					if (!matchFound) {
						int index = this.valueParams.Ux();
						setColumns.Add(new SqlGeneralColumn(StatementBuilder.StripQuotes(newColumn.Name), new SqlValueExpression("@_" + index)));
						this.valueParams.Add(new Parameter2("_" + index, StatementBuilder.StripQuotes(newColumn.Value), newColumn.DataType));
					}
				}
			}
			if (this.UseQualifiedName) {
				string catalogName = ((!StringUtil.Nm(this.catalog)) ? this.catalog : null);
				string schemaName = ((!StringUtil.Nm(this.schema)) ? this.schema : null);
				string tableName = ((!StringUtil.Nm(this.table)) ? this.table : null);
				table = SqlTable.CreateBuilder(catalogName, schemaName, tableName).Build();
			}
			else {
				table = SqlTable.CreateBuilder(this.table).Build();
			}
			SqlUpdateStatement update = new SqlUpdateStatement(null);
			update.SetTable(table);
			// Criteria are built after the SET loop, so their placeholders are created after the
			// SET ones. Example: before Id=1, Name=a with after Id=1, Name=b sets only Name, while
			// the WHERE tests both Id and Name, because every before column, changed or not, goes
			// into the criteria.
			update.SetCriteria(this.BuildCriteria());
			update.SetColumns(setColumns);
			return update;
		}
		private SqlStatement BuildInsert() {
			SqlTable table;
			SqlCollection<SqlColumn> setColumns = new SqlCollection<SqlColumn>();
			// Every after column is inserted; the before values are not used here.
			using (ItemEnumerator<Parameter2> enumerator = this.afterParams.A()) {
				while (enumerator.MoveNext()) {
					Parameter2 currentColumn = enumerator.Current;
					int index = this.valueParams.Ux();
					setColumns.Add(new SqlGeneralColumn(StatementBuilder.StripQuotes(currentColumn.Name), new SqlValueExpression("@_" + index)));
					this.valueParams.Add(new Parameter2("_" + index, StatementBuilder.StripQuotes(currentColumn.Value), currentColumn.DataType));
				}
			}
			if (this.UseQualifiedName) {
				string catalogName = ((!StringUtil.Nm(this.catalog)) ? this.catalog : null);
				string schemaName = ((!StringUtil.Nm(this.schema)) ? this.schema : null);
				string tableName = ((!StringUtil.Nm(this.table)) ? this.table : null);
				table = SqlTable.CreateBuilder(catalogName, schemaName, tableName).Build();
			}
			else {
				table = SqlTable.CreateBuilder(this.table).Build();
			}
			SqlStatement insert;
			if (this.IsUpsert) {
				insert = new SqlUpsertStatement(null);
			}
			else {
				insert = new SqlInsertStatement(null);
			}
			insert.SetTable(table);
			insert.SetColumns(setColumns);
			return insert;
		}
		/// <summary>
		/// Only values longer than two characters that begin and end with a double quote are
		/// changed; a bare pair of quotes and shorter values come back as they are.
		/// </summary>
		protected internal static string StripQuotes(string v) {
			if ((v.Length > 2) && v.StartsWith("\"") && v.EndsWith("\"")) {
				return StringUtil2.d(v, 1, v.Length - 1);
			}
			return v;
		}
		/// <summary>
		/// Deletes by the before values alone; BuildSql picks this only when afterParams is empty.
		/// </summary>
		private SqlStatement BuildDelete() {
			SqlDeleteStatement delete = new SqlDeleteStatement(null);
			SqlTable table;
			if (this.UseQualifiedName) {
				string catalogName = ((!StringUtil.Nm(this.catalog)) ? this.catalog : null);
				string schemaName = ((!StringUtil.Nm(this.schema)) ? this.schema : null);
				string tableName = ((!StringUtil.Nm(this.table)) ? this.table : null);
				table = SqlTable.CreateBuilder(catalogName, schemaName, tableName).Build();
			}
			else {
				table = SqlTable.CreateBuilder(this.table).Build();
			}
			delete.SetTable(table);
			delete.SetCriteria(this.BuildCriteria());
			return delete;
		}
		/// <summary>
		/// Joins one equality test per before column with AND, each new test added to the right of
		/// the chain built so far, so three columns give ((a AND b) AND c). Null when beforeParams
		/// yields nothing.
		/// </summary>
		private SqlConditionNode BuildCriteria() {
			SqlConditionNode criteria = null;
			using (ItemEnumerator<Parameter2> enumerator = this.beforeParams.A()) {
				while (enumerator.MoveNext()) {
					Parameter2 whereColumn = enumerator.Current;
					int index = this.valueParams.Ux();
					if (criteria == null) {
						criteria = new SqlCriteria(new SqlGeneralColumn(StatementBuilder.StripQuotes(whereColumn.Name)), ComparisonType.EQUAL, new SqlValueExpression("@_" + index));
					}
					else {
						criteria = new SqlCondition(criteria, SqlLogicalOperator.And, new SqlCriteria(new SqlGeneralColumn(StatementBuilder.StripQuotes(whereColumn.Name)), ComparisonType.
							EQUAL, new SqlValueExpression("@_" + index)));
					}
					this.valueParams.Add(new Parameter2("_" + index, StatementBuilder.StripQuotes(whereColumn.Value), whereColumn.DataType));
				}
			}
			return criteria;
		}
		/// <summary>
		/// Empty until a table element sets them; an empty table lets the first table element name
		/// it.
		/// </summary>
		public string catalog = "";
		public string schema = "";
		public string table = "";
		public ItemList2<Parameter2> beforeParams = new ItemList2<Parameter2>();
		public ItemList2<Parameter2> afterParams = new ItemList2<Parameter2>();
		public ItemList2<Parameter2> valueParams = new ItemList2<Parameter2>();
	}
	internal sealed partial class ViewReader : ViewFile, IFeedFilter, ICharWriter {
		/// <summary>
		/// Reads named view queries from a JSON file into matching name and query lists, which
		/// MoveNext, CurrentName and CurrentQuery then walk.
		/// </summary>
		public ViewReader(string file, EvdeFen.Sql.ILogger logger) : base(file, logger) {
			base.path = file;
		}
		/// <summary>
		/// Calls W on the path's shared session before parsing and i in the outer finally, so i
		/// runs even when parsing fails. A parser is created for each load and disposed and cleared
		/// afterwards, so WriteChars forwards only while a load runs. Any parse exception is
		/// replaced by one error naming the file.
		/// </summary>
		public void Load() {
			ViewSession session = this.LockView();
			try {
				session.W();
				if (this.parser == null) {
					this.parser = new JsonParser(this);
					this.parser.N("StringProcessingOptions=3");
				}
				// Resets the walk: earlier names and queries are discarded, and index goes back to
				// before the first entry.
				this.index = -1;
				this.count = 0;
				this.depth = 0;
				this.names = new ItemList2<string>();
				this.queries = new ItemList2<string>();
				try {
					this.parser.K(base.path);
					this.parser.H();
				}
				catch (Exception) {
					throw ErrorFactory.N("UserDefinedViewReader", "Unable to load user defined views. Formatting errors on: {0}", base.path);
				}
				finally {
					if (this.parser != null) {
						this.parser.Dispose();
						this.parser = null;
					}
				}
				this.count = this.names.Ux();
			}
			finally {
				session.i();
			}
		}
		/// <summary>
		/// index starts at -1, so with count 2 this returns true twice, moving to 0 and then 1, and
		/// then false; before any Load it returns false.
		/// </summary>
		public bool MoveNext() {
			if (this.names == null) {
				return false;
			}
			if (this.index >= (this.count - 1)) {
				return false;
			}
			this.index++;
			return true;
		}
		public string CurrentName() {
			if (this.names == null) {
				return null;
			}
			return this.names.VI(this.index);
		}
		public string CurrentQuery() {
			if (this.queries == null) {
				return null;
			}
			return this.queries.VI(this.index);
		}
		/// <summary>
		/// Text is gathered only three levels deep, where the query value sits.
		/// </summary>
		public void AppendText(string token) {
			if (this.depth == 3) {
				this.text.OGI(token);
			}
		}
		/// <summary>
		/// A query element ending at depth 3 saves the gathered text as currentQuery. An element
		/// ending at depth 2 is a view and is added under its own name with the last saved query.
		/// Depth is lowered after these checks, so the level tested is the one the element opened.
		/// </summary>
		public void OnElementEnd(string qElem) {
			int level = this.depth;
			if (level != 2) {
				if ((level == 3) && StringUtil.TL("query", qElem)) {
					this.currentQuery = this.text.ToString();
					this.text.C(0);
				}
			}
			else {
				this.AddView(qElem, this.currentQuery);
			}
			this.depth--;
		}
		public void OnError(int len, string charData) {
		}
		public void OnComment(string text) {
		}
		public void OnEntity(string systemId) {
		}
		public void OnWhitespace() {
		}
		public void OnEvdefen() {
		}
		/// <summary>
		/// Each start clears the gathered text, so text from an earlier element does not carry over
		/// into the next.
		/// </summary>
		public void OnElementStart(string qElem) {
			this.depth++;
			this.text.C(0);
		}
		public void WriteChars(char[] ch, int offset, int length) {
			if (this.parser != null) {
				this.parser.X(ch, offset, length);
			}
		}
		private void AddView(string key, string value) {
			this.names.Add(key);
			this.queries.Add(value);
		}
		private int depth;
		private JsonParser parser;
		private ItemList2<string> names;
		private ItemList2<string> queries;
		private string currentQuery;
		private int count;
		private SqlStringBuilder text = new SqlStringBuilder();
		private int index = -1;
	}
	/// <summary>
	/// Base of the view reader and writer; LockView returns the process-wide session for this file,
	/// so every reader and writer of one path shares it.
	/// </summary>
	internal class ViewFile {
		public ViewFile(string file, EvdeFen.Sql.ILogger logger) {
			this.path = file;
			this.logger = logger;
		}
		/// <summary>
		/// The key is StringUtil.Id of the path with true. A session is created with 0 on first use
		/// and kept in the static map for the life of the process.
		/// </summary>
		protected internal ViewSession LockView() {
			string key = StringUtil.Id(this.path, true);
			ViewSession session;
			if (ViewFile.sessions.ContainsKey(key)) {
				session = ViewFile.sessions.N(key);
			}
			else {
				session = new ViewSession(0, key);
				ViewFile.sessions.N(key, session);
			}
			return session;
		}
		protected internal string path;
		protected internal EvdeFen.Sql.ILogger logger;
		private static KeyValueMap<string, ViewSession> sessions = new KeyValueMap<string, ViewSession>();
	}
	/// <summary>
	/// Collects named view queries in a buffer and saves them as one file on Close; Open must run
	/// first, because WriteView uses the buffer that Open creates.
	/// </summary>
	internal sealed class ViewWriter2 : ViewFile {
		public ViewWriter2(string file, EvdeFen.Sql.ILogger logger) : base(file, logger) {
		}
		/// <summary>
		/// Calls y on the shared session, then starts an empty buffer, reusing the old one when
		/// there is one.
		/// </summary>
		public void Open() {
			this.LockView().y();
			if (this.buffer == null) {
				this.buffer = new SqlStringBuilder();
			}
			else {
				this.buffer.C(0);
			}
		}
		/// <summary>
		/// The closing brace is added only when at least one view was written. An existing file is
		/// deleted first, and a close with nothing written just deletes it. The session is released
		/// afterwards, and also before a write error is rethrown.
		/// </summary>
		public void Close() {
			if ((this.buffer != null) && (this.buffer.W() > 0)) {
				this.buffer.OGI(StringUtil.ijf).OGI("}");
				if (StringUtil.TN(this.path)) {
					StringUtil.TH(this.path);
				}
				try {
					ViewWriter.K(ViewFormat.D, this.buffer.ToString(), this.path, 2, false);
				}
				catch (ConnectorException ex) {
					if (this.logger != null) {
						this.logger.Log(LoggingLevel.Normal, LogModules.U.C("UserDefinedViewWriter"), "Closing the user defined view failed. Error: {0}", StringUtil.CJ(ex));
					}
					this.LockView().g();
					throw;
				}
				// Emptied after a successful write, so a further Close without new WriteView calls
				// takes the nothing-written branch.
				this.buffer.C(0);
			}
			else if (StringUtil.TN(this.path)) {
				StringUtil.TH(this.path);
			}
			try {
				this.LockView().g();
			}
			catch (ConnectorException ex) {
				if (this.logger != null) {
					this.logger.Log(LoggingLevel.Verbose, LogModules.U.C("UserDefinedViewWriter"), "Closing the user defined view failed. Error: {0}", StringUtil.CJ(ex));
				}
			}
		}
		/// <summary>
		/// The first view opens the object with {, and each later one is preceded by a comma. Each
		/// view is written on tab-indented lines, separated by StringUtil.ijf: its name with :{, a
		/// line with "query": and the query, and a closing }. Name and query both pass through
		/// StringUtil.rC.
		/// </summary>
		public void WriteView(string name, string query) {
			if (this.buffer.W() == 0) {
				this.buffer.OGI("{").OGI(StringUtil.ijf);
			}
			else {
				this.buffer.OGI(",").OGI(StringUtil.ijf);
			}
			this.buffer.OGI("\t").OGI(StringUtil.rC(name)).OGI(":{").OGI(StringUtil.ijf);
			this.buffer.OGI("\t\t\"query\":").OGI(StringUtil.rC(query)).OGI(StringUtil.ijf);
			this.buffer.OGI("\t}");
		}
		internal SqlStringBuilder buffer;
	}
}
