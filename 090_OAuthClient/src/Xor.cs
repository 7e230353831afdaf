/*
 * Reads and writes named settings through storage backends and keeps user-defined view definitions
 * in a file. ProviderRegistry looks a name up in the view definitions and, on first use, gets a
 * provider for it from the factory and caches it. CloudStorageProvider keeps one text object in an
 * S3 or GCS bucket: on first use it configures its driver from connection properties, and it
 * caches each object's content and MD5 in a static table shared by all instances. A write uploads
 * only when the remote object is empty or its hash matches the cached one. UserDefinedViewReader
 * and UserDefinedViewWriter load and save name/query pairs under a per-path lock from
 * ViewFileBase.
 */
using System;
using System.IO;
using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient {
	/// <summary>
	/// Routes each value operation to the provider for the value's name; a name with no view
	/// definition has no provider, so reads return null and writes, numbers and commits are dropped
	/// without error.
	/// </summary>
	internal sealed class ProviderRegistry
		: OAuthClient.IDataValueProvider {
		private EvdeFen.Sql.IDataConnection connection; //initialized in constructor
		private OAuthClient.VariableDictionary<string, string> viewDefinitions;
		/// <summary>
		/// Providers obtained so far, keyed by name; filled lazily by GetProvider, and nothing in
		/// this class removes entries.
		/// </summary>
		private OAuthClient.VariableDictionary<string, OAuthClient.IDataValueProvider> providers = new OAuthClient.VariableDictionary<string, OAuthClient.IDataValueProvider>();
		private OAuthClient.ProviderFactory factory = new OAuthClient.ProviderFactory();

		internal ProviderRegistry(EvdeFen.Sql.IDataConnection DBConnection, OAuthClient.VariableDictionary<string, string> userDefinedViews)
			: base() {
			connection = DBConnection;
			viewDefinitions = userDefinedViews;
		}
		/// <summary>
		/// Returns the cached provider for a name, or asks the factory for one with the connection,
		/// the name and its definition and caches the result; returns null when viewDefinitions has
		/// no entry, in which case nothing is cached and the lookup repeats on every call.
		/// </summary>
		private OAuthClient.IDataValueProvider GetProvider(string name) {
			if(providers.ContainsKey(name)) {
				return providers.N(name);
			}
			// SyncRoot is static, so creation is serialized across all registries, not just this
			// one; the ContainsKey check is repeated inside the lock because another thread may
			// have stored a provider after the unlocked check.
			lock(SyncRoot) {
				if(providers.ContainsKey(name)) {
					return providers.N(name);
				}
				if(!viewDefinitions.ContainsKey(name)) {
					return null;
				}
				OAuthClient.IDataValueProvider ret = factory.S(connection, name, viewDefinitions.N(name));
				providers.S(name, ret);
				return ret;
			}
		}

		public bool KeyExists(string name)
		{
			// Answers from the view definitions alone, so it returns true for a name whose
			// provider has not been created yet.
			return viewDefinitions.ContainsKey(name);
		}

		public string ReadValue(string name)
		{
			OAuthClient.IDataValueProvider provider = GetProvider(name);
			if(provider != null) {
				return provider.ReadValue(name);
			}
			return null;
		}

		public void WriteValue(string name, string value)
		{
			OAuthClient.IDataValueProvider provider = GetProvider(name);
			if(provider != null) {
				provider.WriteValue(name, value);
			}
		}

		public void WriteNumber(string name, int value)
		{
			OAuthClient.IDataValueProvider provider = GetProvider(name);
			if(provider != null) {
				provider.WriteNumber(name, value);
			}
		}

		public void Commit(string name)
		{
			OAuthClient.IDataValueProvider provider = GetProvider(name);
			if(provider != null) {
				provider.Commit(name);
			}
		}

		static private object SyncRoot = new object();}
}
namespace OAuthClient {
	internal partial class CloudStorageProvider
		: OAuthClient.IDataValueProvider, OAuthClient.IHttpCallbacks, OAuthClient.IDriverLogSink {
		protected internal OAuthClient.ConnectionBase driver;
		protected internal EvdeFen.Sql.IDataConnection connection;
		private readonly OAuthClient.CloudStorageProvider.CloudUri location;
		private EvdeFen.Sql.ILogger logger;
		private string logFile;
		/// <summary>
		/// Set by ReadValue and WriteValue after the first Initialize call, so the driver is built
		/// and configured once per instance.
		/// </summary>
		protected internal bool isInitialized;
		/// <summary>
		/// Starts as NoOpSslValidator.Instance and is replaced in the constructor by the validator
		/// the connection supplies; WriteContent consults it for each certificate.
		/// </summary>
		protected internal OAuthClient.ILogWriter contentTransformer = OAuthClient.NoOpSslValidator.Instance;

		/// <summary>
		/// Only parses the resource path and picks the validator; building the driver and reading
		/// connection properties wait for Initialize on the first read or write.
		/// </summary>
		protected internal CloudStorageProvider(EvdeFen.Sql.IDataConnection connection, string resourcePath, string[] knownSchemes)
			: base() {
			this.connection = connection;
			this.location = OAuthClient.CloudStorageProvider.CloudUri.Parse(resourcePath, knownSchemes);
			contentTransformer = OAuthClient.SslConfigurator.GetValidatorFromConnection(connection);
		}

		/// <summary>
		/// Builds the driver and passes the connection's settings in a fixed order: bucket,
		/// firewall, proxy, timeout, then the endpoint from ConfigureEndpoint, and last the region.
		/// ConfigureEndpoint must run after the driver exists because the overrides call into it,
		/// and for GoogleStorageProvider it fetches the first token. Missing or empty properties
		/// are not passed at all.
		/// </summary>
		private void Initialize() {
			logger = connection.GetLogger();
			driver = new OAuthClient.ConnectionBase((OAuthClient.IHttpCallbacks)this);
			driver.o(this.location.BucketName);
			driver.rr(true);

			//firewall settings
			string cs = connection.GetConnectionProperty("FirewallServer");
			if(cs != null && cs.Length > 0) {
				driver.dv(cs);
			}

			string cs1 = connection.GetConnectionProperty("FirewallType");
			// A FirewallType of NONE is treated like a missing one and not passed on.
			if(cs1 != null && cs1.Length > 0 && !cs1.Equals("NONE")) {
				driver.i(cs1);
			}

			string cs2 = connection.GetConnectionProperty("FirewallUser");
			if(cs2 != null && cs2.Length > 0) {
				driver.df(cs2);
			}

			string cs3 = connection.GetConnectionProperty("FirewallPassword");
			if(cs3 != null && cs3.Length > 0) {
				driver.dA(cs3);
			}

			string cs4 = connection.GetConnectionProperty("FirewallPort");
			if(cs4 != null && cs4.Length > 0) {
				// If this call throws MIRORELException, the exception is logged when a logger
				// exists and the port is not set; initialization carries on with the remaining
				// properties.
				try {
					driver.ds(OAuthClient.StringUtil2.kW(cs4, 0));
				} catch(MelmeTro.MIRORELException ex) {
					if(logger != null) {
						logger.Log(0, OAuthClient.LogCategory.Auth, ex);
					}
				}
			}

			//proxy settings
			string cs9 = connection.GetConnectionProperty("ProxyAutoDetect");
			if(cs9 != null && cs9.Length > 0) {
				try {
					driver.dh(OAuthClient.StringUtil2.kd(cs9, false));
				} catch(MelmeTro.MIRORELException ex) {
					if(logger != null) {
						logger.Log(0, OAuthClient.LogCategory.Auth, ex);
					}
				}
			}

			string cs10 = connection.GetConnectionProperty("ProxyAuthScheme");
			if(cs10 != null && cs10.Length > 0) {
				driver.dG(cs10);
			}

			string cs11 = connection.GetConnectionProperty("ProxySSLType");
			if(cs11 != null && cs11.Length > 0) {
				// The connection value AUTO is passed to the driver as AUTOMATIC; any other value
				// is passed unchanged.
				if(cs11.Equals("AUTO")) {
					driver.rP("AUTOMATIC");
				} else {
					driver.rP(cs11);
				}
			}

			string cs12 = connection.GetConnectionProperty("ProxyServer");
			if(cs12 != null && cs12.Length > 0) {
				driver.ro(cs12);
			}

			string cs13 = connection.GetConnectionProperty("ProxyUser");
			if(cs13 != null && cs13.Length > 0) {
				driver.dp(cs13);
			}

			string cs14 = connection.GetConnectionProperty("ProxyPassword");
			if(cs14 != null && cs14.Length > 0) {
				driver.dX(cs14);
			}

			string cs15 = connection.GetConnectionProperty("ProxyPort");
			if(cs15 != null && cs15.Length > 0) {
				try {
					driver.rH(OAuthClient.StringUtil2.kW(cs15, 0));
				} catch(MelmeTro.MIRORELException ex) {
					if(logger != null) {
						logger.Log(0, OAuthClient.LogCategory.Auth, ex);
					}
				}
			}

			//other settings
			string cs16 = connection.GetConnectionProperty("Timeout");
			if(cs16 != null && cs16.Length > 0) {
				try {
					// The converted Timeout value is multiplied by 1000 before it reaches the
					// driver, so a converted value of 30 is passed as 30000; a conversion that
					// throws is logged and skipped.
					driver.rV(OAuthClient.StringUtil2.kW(cs16, 0) * 1000);
				} catch(MelmeTro.MIRORELException ex) {
					if(logger != null) {
						logger.Log(0, OAuthClient.LogCategory.Auth, ex);
					}
				}
			}

			logFile = connection.GetConnectionProperty("Logfile");
			// ConfigureEndpoint is virtual: the S3 base and the Google override each give the
			// driver their own endpoint and credential settings here, before the region is
			// resolved.
			ConfigureEndpoint();

			// An explicit AWSRegion is used as given; only without it is the region looked up
			// (the EC2 instance's). If the first lookup throws, it is retried once with
			// IMDSVersion=1; a second failure propagates.
			string region = connection.GetConnectionProperty("AWSRegion");
			if(region == null || region.Length == 0) {
				try {
					region = driver.hD();
				}
				catch(System.Exception) {
					driver.dd("IMDSVersion=1");
					region = driver.hD();
				}
			}
			driver.rs(region);

			driver.dd("SSLIncludeCertChain=true");
		}

		/// <summary>
		/// Runs before each download or upload once initialized; a provider whose credentials
		/// expire renews them here.
		/// </summary>
		protected internal virtual void RefreshCredentials()
		{
		}

		protected internal virtual void ConfigureEndpoint()
		{
			// Selects the S3 endpoint; UseEC2RoleCreds is set in both branches, and only when the
			// static useEc2Role flag is set does the driver also get
			// UseFirewallForEC2CredsRetrieval.
			driver.rm("AMAZON_S3");
			if(useEc2Role) {
				driver.dd("UseEC2RoleCreds=true");
				driver.dd("UseFirewallForEC2CredsRetrieval=true");
			} else {
				driver.dd("UseEC2RoleCreds=true");
			}
		}

		public bool KeyExists(string path)
		{
			// Reports every path as present; whether an object exists is only learned by
			// downloading it in ReadValue.
			return true;
		}

		/// <summary>
		/// Serves from the shared cache when it holds non-empty content for this resource;
		/// otherwise it initializes if needed, refreshes credentials and downloads. An
		/// AdapterException for which e.S() returns 600 gives empty content, and any other code
		/// propagates. An empty result is cached but fails the HasContent check, so an empty object
		/// is downloaded again on every read.
		/// </summary>
		public string ReadValue(string path)
		{
			// The cache key is the full resource path given to the constructor; GetBucket does not
			// look at the path argument.
			string key = this.location.GetBucket(path);
			ContentHashEntry entry = tokenCache.N(key);
			if(entry != null && entry.HasContent()) {
				return entry.Content;
			}
			if(!isInitialized) {
				Initialize();
				isInitialized = true;
			}
			RefreshCredentials();
			try {
				driver.rU(this.location.GetObjectPath(path));
				entry = ContentHashEntry.FromBytes(driver.u());
			}
			catch(OAuthClient.AdapterException e) {
				if(e.S() == 600) {
					entry = ContentHashEntry.Empty;
				} else {
					throw;
				}
			}
			finally {
				// The finally block also runs on a rethrow, when entry still holds the value read
				// from the cache before the download; with nothing cached, nothing is stored.
				if(entry != null) {
					tokenCache.S(key, entry);
				}
			}
			return entry.Content;
		}
		/// <summary>
		/// Returns false only when the remote object has content and the cache either holds nothing
		/// for the key or holds a different MD5. For example, cached hash A and remote hash A give
		/// true, remote hash B gives false, and an empty remote always gives true.
		/// </summary>
		private bool IsRemoteUnchanged(OAuthClient.VariableDictionary<string, ContentHashEntry> cache, string key, ContentHashEntry local, ContentHashEntry remote) {
			ContentHashEntry cached = ContentHashEntry.Empty;
			if(cache.ContainsKey(key)) {
				cached = cache.N(key);
			}
			bool changed = false;
			// HasContent is checked before Md5Hash is read, so the null hash of an empty entry is
			// never compared.
			if(remote.HasContent() && !cached.HasContent()) {
				changed = true;
			} else if(remote.HasContent() && cached.HasContent() && !(remote.Md5Hash.Equals(cached.Md5Hash))) {
				changed = true;
			}

			if(changed) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Always downloads the current remote object first, then uploads the new content only when
		/// IsRemoteUnchanged allows it and caches what was uploaded. If the remote changed, the
		/// upload is skipped without error and the cache takes the remote content, so the next
		/// ReadValue returns what the other writer stored.
		/// </summary>
		public void WriteValue(string path, string content)
		{
			if(!isInitialized) {
				Initialize();
				isInitialized = true;
			}
			string key = this.location.GetBucket(path);
			string objectPath = this.location.GetObjectPath(path);
			RefreshCredentials();

			ContentHashEntry remote = null;
			try {
				driver.rU(objectPath);
				remote = ContentHashEntry.FromBytes(driver.u());
			}
			catch (OAuthClient.AdapterException ex) {
				if(ex.S() == 600) {
					remote = ContentHashEntry.Empty;
				} else {
					throw;
				}
			}

			ContentHashEntry local = ContentHashEntry.FromBytes(OAuthClient.StringUtil2.uC(content, "utf-8"));
			
			if(IsRemoteUnchanged(tokenCache, key, local, remote)) {
				driver.c(OAuthClient.StringUtil2.uC(content, "utf-8"));
				driver.ri(objectPath);
				tokenCache.S(key, local);
			} else {
				tokenCache.S(key, remote);
			}
		}

		/// <summary>
		/// Numbers and commits are accepted and do nothing, because each WriteValue call already
		/// uploads.
		/// </summary>
		public void WriteNumber(string path, int value) {}

		public void Commit(string path) {}

		public static bool IsCloudPath(string path) {
			// True for any path that MatchesScheme accepts against either the S3 or the GCS prefix
			// list.
			return OAuthClient.CloudStorageProvider.CloudUri.IsS3Path(path) || OAuthClient.CloudStorageProvider.CloudUri.IsGcsPath(path);
		}

		public void OnBeginStatement(string a, string b, string c, string d) {}

		public void OnBatchStart(int count) {}

		public void OnInfo(int code, string message) {
			if(logger != null) {
				logger.Log(0, OAuthClient.LogCategory.Auth, message);
			}
		}

		public void OnProgress(int current, int total, bool[] cancel) {}

		public void OnDebugInfo(string name, string value) {}

		public void OnWarning(int code, string message, string details) {
			if(logger != null) {
				logger.Log(5, OAuthClient.LogCategory.Auth, message);
			}
		}

		public void OnSqlText(string name, string text) {}

		public void OnFileDetails(string type, string message, string details, long progress, string format, string totaltime, string remaintime, string direction, string progressmax, bool allowcancel, bool cancelled) {}

		public void OnFileEntry(int type, string message, string details, long progress, string format, string totaltime, string remaintime) {}

		public void OnAttribute(string name, string value) {}

		public void OnTransferStats(int bytesTransferred, long speed, long totalTransferSize, int estimatedTimeLeft) {}

		public void WriteContent(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
			// Without an open log on the validator, the certificate is only logged together with
			// the driver's own accept[0]; otherwise the validator receives the certificate, the
			// driver and the accept array.
			if(!contentTransformer.IsLogOpen()) {
				OAuthClient.CertificateValidator.LogCertificate(logger, "*", certificate, accept[0]);
				return;
			}
			contentTransformer.WriteLog(logger, certificate, driver, accept);
		}

		public void OnMessage(string message) {
			if(logger != null) {
				logger.Log(5, OAuthClient.LogCategory.Auth, message);
			}
		}

		public void OnCount(int count) {}

		public void OnChunk(int index, long offset, int length, byte[] data) {}

		public static OAuthClient.IDataValueProvider Create(EvdeFen.Sql.IDataConnection connection, string uri) {
			if(OAuthClient.CloudStorageProvider.CloudUri.IsGcsPath(uri)) {
				return new OAuthClient.GoogleStorageProvider(connection, uri);
			}

			return new OAuthClient.CloudStorageProvider(connection, uri, OAuthClient.CloudStorageProvider.CloudUri.S3Prefixes);
		}

		/// <summary>
		/// Static, so every provider in the process shares one cache keyed by full resource path;
		/// nothing in this class removes entries.
		/// </summary>
		static private OAuthClient.VariableDictionary<string, ContentHashEntry> tokenCache = new OAuthClient.VariableDictionary<string, ContentHashEntry>();
		/// <summary>
		/// Static flag read by ConfigureEndpoint; when set, the driver also gets
		/// UseFirewallForEC2CredsRetrieval.
		/// </summary>
		protected internal static bool useEc2Role = false;
		/// <summary>
		/// Holds the full path a provider was created with, plus the bucket and object key cut from
		/// it.
		/// </summary>
		internal sealed class CloudUri {
			public readonly string BucketName;
			private readonly string fullPath;
			private readonly string objectKey;

			private CloudUri(string path, string bucket, string key) {
				this.fullPath = path;
				BucketName = bucket;
				this.objectKey = key;
			}

			public static OAuthClient.CloudStorageProvider.CloudUri Parse(string path, string[] knownSchemes) {
				string lowered = OAuthClient.StringUtil2.nq(path);
				int position = -1;
				for(int b = 0; b < knownSchemes.Length; b++) {
					int found = lowered.IndexOf(OAuthClient.StringUtil2.nq(knownSchemes[b]));
					if(found != -1) {
						position = found + knownSchemes[b].Length;
						break;
					}
				}

				if(position == -1) {
					return null;
				}

				string rest = OAuthClient.StringHelper.S(path, position);
				position = rest.IndexOf('/');
				if(position == -1) {
					return new CloudStorageProvider.CloudUri(path, rest, "");
				} else {
					return new CloudStorageProvider.CloudUri(path, OAuthClient.StringHelper.S(rest, 0, position), OAuthClient.StringHelper.S(rest, position + 1));
				}
			}

			public static bool IsS3Path(string uri) {
				if(uri == null) {
					return false;
				}
				return MatchesScheme(uri, S3Prefixes);
			}

			public static bool IsGcsPath(string uri) {
				if(uri == null) {
					return false;
				}
				return MatchesScheme(uri, GcsPrefixes);
			}

			private static bool MatchesScheme(string uri, string[] schemes) {
				for(int b = 0; b < schemes.Length; b++) {
					string value = OAuthClient.StringUtil2.nq(uri);
					string scheme = OAuthClient.StringUtil2.nq(schemes[b]);
					if(value.StartsWith(scheme)) {
						if(value.Length > scheme.Length) {
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Does not look at its argument: a null or empty key gives the default name
			/// OAuthSettings.txt; otherwise the key is split at its last slash into folder and file
			/// name, which are joined again with a slash when the folder is not empty.
			/// </summary>
			public string GetObjectPath(string path) {
				string fileName;
				string folder = "";
				if(this.objectKey == null || this.objectKey.Length == 0) {
					fileName = "OAuthSettings.txt";
				} else {
					// first strip off the last part and use as the filename
					int position = this.objectKey.LastIndexOf('/');
					if(position == -1) {
						fileName = this.objectKey;
					} else {
						folder = OAuthClient.StringHelper.S(this.objectKey, 0, position);
						fileName = OAuthClient.StringHelper.S(this.objectKey, position + 1);
					}
				}

				// now set the combined filename
				if(folder.Length > 0) {
					return folder + "/" + fileName;
				} else {
					return fileName;
				}
			}

			/// <summary>
			/// Returns the full path given to Parse whatever argument is passed; ReadValue and
			/// WriteValue use it as the cache key.
			/// </summary>
			public string GetBucket(string path) {
				return fullPath;
			}

			public static readonly string[] S3Prefixes = new string[]{ "s3://"};
			public static readonly string[] GcsPrefixes = new string[]{ "gs://" };
		}
		
		/// <summary>
		/// Text of an object together with the MD5 hash of its bytes; zero bytes give empty content
		/// and a null hash, which HasContent reports as false.
		/// </summary>
		internal sealed class ContentHashEntry {
			public readonly string Md5Hash;	// hash value of the content
			public readonly string Content;

			private ContentHashEntry(byte[] c) {
				if(c.Length == 0) {
					Content = "";
					Md5Hash = null;
					return;
				}
				try {
					Content = OAuthClient.StringUtil2.uy(c, "utf-8");
					Md5Hash = OAuthClient.StringUtil2.EL(OAuthClient.ProviderUtilities.ComputeHash("MD5", c));
				} catch(OAuthClient.TimeParseException) {
					throw;
				}
			}

			public static OAuthClient.CloudStorageProvider.ContentHashEntry FromBytes(byte[] content) {
				// A null or empty array returns the shared Empty instance, so only non-empty input
				// is decoded and hashed.
				if(content == null || content.Length == 0) {
					return Empty;
				}
				return new OAuthClient.CloudStorageProvider.ContentHashEntry(content);
			}

			public bool HasContent() {
				if(Content != null && Content.Length > 0) {
					return true;
				}
				return false;
			}

			/// <summary>
			/// Built from a zero-length array, so its Content is empty and its Md5Hash null;
			/// ReadValue and WriteValue store it when the download fails with code 600.
			/// </summary>
			public static ContentHashEntry Empty = new OAuthClient.CloudStorageProvider.ContentHashEntry(new byte[]{});
		}
	}
}
namespace OAuthClient {
	internal sealed class GoogleStorageProvider
		: OAuthClient.CloudStorageProvider {
		public GoogleStorageProvider(EvdeFen.Sql.IDataConnection connection, string uri) : base(connection, uri, OAuthClient.CloudStorageProvider.CloudUri.GcsPrefixes) {}

		private OAuthClient.GoogleStorageProvider.GoogleMetadataAuth auth;
		private System.DateTime tokenExpiry;

		/// <summary>
		/// Runs inside Initialize after the driver exists; the first token and the project id are
		/// fetched here, so the first read or write needs the metadata server to answer.
		/// </summary>
		protected internal override void ConfigureEndpoint()
		{
			driver.rm("GOOGLE_STORAGE");
			
			auth = new OAuthClient.GoogleStorageProvider.GoogleMetadataAuth(connection);
			FetchToken();
			driver.dd("GoogleProjectId=" + auth.GetProjectId());
		}

		/// <summary>
		/// Once the token's expires_in lifetime has passed, a new token is read from the metadata
		/// server.
		/// </summary>
		protected internal override void RefreshCredentials()
		{
			if(System.DateTime.UtcNow < tokenExpiry) {
				return;
			}
			FetchToken();
		}

		/// <summary>
		/// Reads the metadata server, notes when its token expires and passes the token's
		/// Authorization header to the driver.
		/// </summary>
		private void FetchToken()
		{
			auth.FetchMetadata();
			// Expiry is counted from when the response has been handled, so an expires_in of 3600
			// makes the token count as valid for the next hour.
			tokenExpiry = System.DateTime.UtcNow.AddSeconds(auth.GetExpiresIn());
			driver.dd("OAuthAuthorization=" + auth.GetAuthorizationHeader());
		}

		/// <summary>
		/// Gets the project id, service account and token from the metadata server with three GET
		/// requests that share one settings object; the getters return whatever the last
		/// FetchMetadata stored.
		/// </summary>
		internal sealed class GoogleMetadataAuth {
			private readonly EvdeFen.Sql.IDataConnection connection;
			private string tokenType;
			private int expiresIn;
			private string accessToken;
			private string projectId;
			private string serviceAccount;
			public GoogleMetadataAuth(EvdeFen.Sql.IDataConnection connection)
				: base() {
				this.connection = connection;
			}
			public string GetAuthorizationHeader() {
				return tokenType + " " + accessToken;
			}
			public string GetProjectId() {
				return projectId;
			}
			public int GetExpiresIn() {
				return expiresIn;
			}
			public void FetchMetadata() {
				OAuthClient.HttpRequestSettings settings = OAuthClient.ProviderUtilities.CreateHttpSettings((OAuthClient.IConnection)connection);
				// The metadata server answers only requests that carry this header, and all three
				// requests below reuse these settings.
				settings.SetHeader("Metadata-Flavor", "Google");
				OAuthClient.HttpRequestProcessor processor = new OAuthClient.HttpRequestProcessor(settings);
				
				settings.SetUrl("http://metadata.google.internal/computeMetadata/v1/project/project-id");
				projectId = new OAuthClient.EventAdapter().c(processor, "GET");
				
				settings.SetUrl("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
				
				// The service-account listing is split on newlines and its last element is used;
				// when the split returns nothing, default/ is used. serviceAccount fills the {0}
				// placed directly before token in the URL below.
				string[] lines = OAuthClient.StringUtil2.LP(new OAuthClient.EventAdapter().c(processor, "GET"), '\n');
				if(lines.Length != 0) {
					serviceAccount = lines[lines.Length - 1];
				}
				else {
					serviceAccount = "default/";
				}
				settings.SetContentType("application/json");
				settings.SetAccept("application/json");

				settings.SetUrl(OAuthClient.StringUtil2.ut("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token", new string[]{serviceAccount}));

				// The JSON response is walked by path: token_type and access_token form the
				// Authorization header, and expires_in becomes the lifetime in seconds that
				// FetchToken adds to the current time.
				OAuthClient.JsonParser parser = new OAuthClient.JsonParser();
				parser.B("StringProcessingOptions=1");
				parser.E(new OAuthClient.EventAdapter().c(processor, "GET"));
				
				parser.x();
				parser.OU("/json/token_type");
				tokenType = parser.dp();

				parser.OU("/json/expires_in");
				expiresIn = OAuthClient.StringUtil2.kW(parser.dp(), 0);

				parser.OU("/json/access_token");
				accessToken = parser.dp();	// the actual token
			}
		}
	}
}
namespace OAuthClient {
	internal sealed partial class UserDefinedViewReader
		: OAuthClient.ViewFileBase, OAuthClient.IJsonHandler2, OAuthClient.ICharWriter {
		/// <summary>
		/// Nesting level of the element being parsed; a view ends at depth 2 and its query at depth
		/// 3, which is how OnValue and OnEndElement tell them apart.
		/// </summary>
		private int depth;
		private OAuthClient.FormattedFileParser parser;
		private OAuthClient.ItemList<string> names;
		private OAuthClient.ItemList<string> queries;
		private string currentQuery;
		private int count;
		private OAuthClient.TextBuilder2 text = new OAuthClient.TextBuilder2();
		/// <summary>
		/// Starts before the first view, so the first MoveNext moves to index 0.
		/// </summary>
		private int index = -1;

		public UserDefinedViewReader(string path, EvdeFen.Sql.ILogger logger) : base(path, logger) {
			Path = path;
		}

		/// <summary>
		/// Under the path's read lock, parses the whole file into parallel name and query lists
		/// through the handler callbacks and resets the cursor. Any parse error becomes one error
		/// naming the path, and the parser is disposed and dropped either way, so every Load
		/// creates a new one.
		/// </summary>
		public void Load() {
			OAuthClient.ProcessLock fileLock = this.Lock();
			try {
				fileLock.EnterReadLock();
				if(parser == null) {
					parser = new OAuthClient.FormattedFileParser((OAuthClient.IJsonHandler2)this);
					parser.B("StringProcessingOptions=3");
				}
				index = -1;
				this.count = 0;
				depth = 0;
				names = new OAuthClient.ItemList<string>();
				queries = new OAuthClient.ItemList<string>();
				try {
					parser.r(Path);
					parser.x();
				} catch(System.Exception) {
					throw OAuthClient.ErrorFactory.Y("UserDefinedViewReader", "Unable to load user defined views. Formatting errors on: {0}", new object[]{Path});
				} finally {
					if(parser != null) {
						parser.Dispose();
						parser = null;
					}
				}
				// Set only after a successful parse; after a failure count stays 0 from the reset
				// above and MoveNext returns false.
				this.count = names.yC();
			} finally {
				fileLock.ExitReadLock();
			}
		}

		/// <summary>
		/// With two views it returns true twice and then false; before any Load names is null and
		/// it returns false at once.
		/// </summary>
		public bool MoveNext() {
			if(names == null) {
				return false;
			}
			if(index >= this.count - 1) {
				return false;
			}
			index++;
			return true;
		}

		public string GetViewName() {
			if(names == null) {
				return null;
			}
			return names.bf(index);
		}

		public string GetViewQuery() {
			if(queries == null) {
				return null;
			}
			return queries.bf(index);
		}

		public void OnValue(string value) {
			// Only text inside a depth-3 element is collected, and it accumulates until that
			// element ends.
			if(depth == 3) {
				text.nwd(value);
			}
		}

		/// <summary>
		/// A depth-3 element matched against query keeps the collected text, and the enclosing
		/// depth-2 element then records its own name with that query. depth drops only after the
		/// check, so the level compared is the level of the element that is ending.
		/// </summary>
		public void OnEndElement(string name) {
			if(depth == 2) {
				AddView(name, currentQuery);
			} else if(depth == 3 && OAuthClient.StringUtil2.kC("query", name)) {
				currentQuery = text.ToString();
				text.t(0);
			}
			depth--;
		}

		public void OnError(int code, string message) {}

		public void OnStartDocument(string name) {}

		public void OnEndDocument(string name) {}

		public void OnFlush() {}

		public void OnClose() {}

		/// <summary>
		/// Clearing the text at every start keeps text from an earlier element out of the next
		/// query.
		/// </summary>
		public void OnStartElement(string name) {
			depth++;
			text.t(0);
		}

		/// <summary>
		/// Characters go to the parser only while one exists; Load disposes it at the end, so
		/// outside a Load they are dropped.
		/// </summary>
		public void WriteChars(char[] chars, int offset, int length) {
			if(parser != null) {
				parser.c(chars, offset, length);
			}
		}

		private void AddView(string name, string query) {
			names.Add(name);
			queries.Add(query);
		}
	}
}
namespace OAuthClient {
	/// <summary>
	/// Gives every view file path one ProcessLock, keyed by the EB form of the path and shared by
	/// every reader and writer in the process.
	/// </summary>
	internal class ViewFileBase {
		protected internal string Path;
		protected internal EvdeFen.Sql.ILogger logger;

		public ViewFileBase(string path, EvdeFen.Sql.ILogger logger) {
			Path = path;
			this.logger = logger;
		}

		/// <summary>
		/// Returns the lock stored under this path's key, creating and storing one on first
		/// request, so instances for the same path share it.
		/// </summary>
		protected internal OAuthClient.ProcessLock Lock() {
			string key = OAuthClient.StringUtil2.EB(Path, true);
			OAuthClient.ProcessLock fileLock;
			if(locks.ContainsKey(key)) {
				fileLock = locks.N(key);
			} else {
				fileLock = new OAuthClient.ProcessLock(0, key);
				locks.S(key, fileLock);
			}
			return fileLock;
		}

		private static OAuthClient.VariableDictionary<string, OAuthClient.ProcessLock> locks = new OAuthClient.VariableDictionary<string, OAuthClient.ProcessLock>();
	}
}
namespace OAuthClient {
	/// <summary>
	/// Collects views between Begin and End and writes them out as one brace-delimited object while
	/// holding the path's write lock.
	/// </summary>
	internal sealed class UserDefinedViewWriter
		: OAuthClient.ViewFileBase {
		internal OAuthClient.TextBuilder2 buffer;

		public UserDefinedViewWriter(string path, EvdeFen.Sql.ILogger logger) : base(path, logger) {}

		/// <summary>
		/// Takes the write lock before touching the buffer; the lock stays held until End, so
		/// WriteView calls must come between Begin and End, and the buffer exists only after Begin.
		/// </summary>
		public void Begin() {
			this.Lock().EnterWriteLock();
			if(buffer == null) {
				buffer = new OAuthClient.TextBuilder2();
				return;
			}
			buffer.t(0);
		}

		/// <summary>
		/// A failed write releases the lock before rethrowing, so the path is not left locked;
		/// otherwise the lock is released at the end, and a failure to release it is only logged.
		/// </summary>
		public void End() {
			if(buffer != null && buffer.t() > 0) {
				buffer.nwd(OAuthClient.StringUtil2.Q).nwd("}");
				if(OAuthClient.StringUtil2.cT(Path)) {
					OAuthClient.StringUtil2.ch(Path);
				}
				try {
					OAuthClient.FileLoader.x(OAuthClient.ViewFileFormat.A, buffer.ToString(), Path, 2, false);
				} catch(MelmeTro.MIRORELException ex) {
					if(this.logger != null) {
						this.logger.Log(1, OAuthClient.LogCategory.Unspecified.WithMessage("UserDefinedViewWriter"), "Closing the user defined view failed. Error: {0}", new object[]{OAuthClient.StringUtil2.wZ(ex)});
					}
					this.Lock().ExitWriteLock();
					throw;
				}
				buffer.t(0);
			} else if(OAuthClient.StringUtil2.cT(Path)) {
				OAuthClient.StringUtil2.ch(Path);
			}
			try {
				this.Lock().ExitWriteLock();
			} catch(MelmeTro.MIRORELException ex) {
				if(this.logger != null) {
					this.logger.Log(3, OAuthClient.LogCategory.Unspecified.WithMessage("UserDefinedViewWriter"), "Closing the user defined view failed. Error: {0}", new object[]{OAuthClient.StringUtil2.wZ(ex)});
				}
			}
		}

		/// <summary>
		/// The first view opens the object with a brace and every later one is preceded by a comma;
		/// each view becomes a tab-indented name entry holding a single query entry, with name and
		/// query passed through Ew.
		/// </summary>
		public void WriteView(string name, string query) {
			if(buffer.t() == 0) {
				buffer.nwd("{").nwd(OAuthClient.StringUtil2.Q);
			} else {
				buffer.nwd(",").nwd(OAuthClient.StringUtil2.Q);
			}
			buffer.nwd("\t").nwd(OAuthClient.StringUtil2.Ew(name)).nwd(":{").nwd(OAuthClient.StringUtil2.Q);
			buffer.nwd("\t\t\"query\":").nwd(OAuthClient.StringUtil2.Ew(query)).nwd(OAuthClient.StringUtil2.Q);
			buffer.nwd("\t}");
		}
	}
}
