using EvdeFen.Sql;
using System;
using System.IO;

namespace DataAccess
{
	/// <summary>Used for transparently accessing data residing in S3, or in Google Storage through a subclass.
	/// </summary>
	internal class ObjectStoreConnector : IPropertyStore, ILegacyHost, ILegacyOptions
	{

		/// <summary>
		/// Connection object </summary>
        protected internal IDataConnection connection;
		/// <summary>
		/// Created in Connect, so it is null until the first GetProperty or SetProperty.
		/// ConfigureTransfer overrides rely on it already existing.
		/// </summary>
		protected internal LegacyAdapter transferClient;

		internal sealed class BucketLocation
		{
			public static readonly string[] amazonPrefixes = new String[] { "s3://" };
            public static readonly string[] googlePrefixes = new String[] { "gs://" };

			public readonly string bucket;
			private readonly string key;
            private readonly string fullPath;

			private BucketLocation(string fullPath, string bucket, string key)
			{
                this.fullPath = fullPath;
				this.bucket = bucket;
				this.key = key;
			}

            /// <summary>
            /// The schemes are tried in order and the first one found anywhere in the path wins.
            /// The search uses IndexOf on both strings passed through StringUtil.ax, and the
            /// remainder is then taken from the untransformed path just past the scheme. Returns
            /// null when none of the schemes occurs.
            /// </summary>
            public static BucketLocation ParseLocation(string path, string[] schemes)
			{
				string t = StringUtil.ax(path);
				int start = -1;
				for (int i = 0; i < schemes.Length; i++)
				{
					int index = t.IndexOf(StringUtil.ax(schemes[i]));
					if (index != -1)
					{
						start = index + schemes[i].Length;
						break;
					}
				}
				if (start == -1)
				{
					return null;
				}
				string s = StringSlicer.TailOf(path, start);
				start = s.IndexOf('/');
				if (start == -1)
				{
					return new BucketLocation(path, s, "");
				}
				else
				{
					return new BucketLocation(path, StringSlicer.Range(s, 0, start),
							StringSlicer.TailOf(s, start + 1));
				}
			}

			public static bool IsAmazonUrl(string s)
			{
				if (s == null)
				{
					return false;
				}
				return BucketLocation.HasPrefix(s, amazonPrefixes);
			}

            public static bool IsGoogleUrl(string s)
			{
				if (s == null)
				{
					return false;
				}
                return BucketLocation.HasPrefix(s, googlePrefixes);
			}

			private static bool HasPrefix(string s, string[] schemes)
			{
				for (int i = 0; i < schemes.Length; i++)
				{
					string t = StringUtil.ax(s);
					string v = StringUtil.ax(schemes[i]);
					if (t.StartsWith(v) && t.Length > v.Length)
					{
						return true;
					}
				}

				return false;
			}
          
			/// <summary>
			/// Rebuilds the path from the key's last slash: the prefix before it, then '/', then
			/// the file name after it. For example, key a/b/c.txt gives a/b + '/' + c.txt =
			/// a/b/c.txt, and key c.txt gives c.txt. A null or empty key yields OAuthSettings.txt.
			/// </summary>
			public string GetSettingsPath(string settingsFile)
			{
				string f;
				string p1 = "";
				if (key == null || key.Length == 0)
				{
					f = "OAuthSettings.txt";
				}
				else
				{
					int i = key.LastIndexOf('/');
					if (i == -1)
					{
						f = key;
					}
					else
					{
						p1 = StringSlicer.Range(key, 0, i);
						f = StringSlicer.TailOf(key, i + 1);
					}
				}
				if (p1.Length > 0)
				{
					return p1 + '/' + f;
				}
				else
				{
					return f;
				}
			}

            /// <summary>
            /// Returns the full path given to ParseLocation for any argument. GetProperty and
            /// SetProperty use it as the contentCache key.
            /// </summary>
            public string GetUrl(string tablename)
            {
                return fullPath;
            }

		}

        private readonly ObjectStoreConnector.BucketLocation location;
		private EvdeFen.Sql.ILogger logger;

        /// <summary>
        /// Static, so it is shared by every connector in the process; the default ConfigureTransfer
        /// reads it.
        /// </summary>
        protected internal static bool useEc2Role = false;

        private string logFile;

        /// <summary>
        /// Set after the first Connect; GetProperty and SetProperty test it so Connect runs only
        /// once per instance.
        /// </summary>
        protected internal bool initialized;

        /// <summary>
        /// Starts as NullTrustStore.Instance and is replaced in the constructor by the validator
        /// for the connection. OnBytes consults it.
        /// </summary>
        protected internal IByteLogger encryptor = NullTrustStore.Instance;

        /// <summary>Constructs a new connector. </summary>
        /// <param name="conn"> The connection object used to open this table, for accessing custom connection properties </param>
        /// <param name="key"> The path to the given file, a data URI </param>
        /// <param name="schemes"> Schemes to accept for the given data URI </param>
        protected internal ObjectStoreConnector(IDataConnection conn, string key, string[] schemes) : base()
		{
			this.connection = conn;
            // ParseLocation returns null when the key contains none of the given schemes.
            location = ObjectStoreConnector.BucketLocation.ParseLocation(key, schemes);
            encryptor = SslComponentAccessor.ValidatorForConnection(conn);
		}

		/// <summary>Configures the transfer client from the connection properties. </summary>
		private void Connect()
		{
			logger = connection.GetLogger();

			transferClient = new LegacyAdapter(this);
            transferClient.D(location.bucket);
            transferClient.E(true);

			string firewallServer = connection.GetConnectionProperty("FirewallServer");
			if (firewallServer != null && firewallServer.Length > 0)
			{
				transferClient.h(firewallServer);
			}

			string firewallType = connection.GetConnectionProperty("FirewallType");
			// A FirewallType of NONE is treated the same as an absent one.
			if (firewallType != null && firewallType.Length > 0 && !(firewallType.Equals("NONE")))
			{
				transferClient.b(firewallType);
			}

			string firewallUser = connection.GetConnectionProperty("FirewallUser");
			if (firewallUser != null && firewallUser.Length > 0)
			{
				transferClient.i(firewallUser);
			}

			string firewallPass = connection.GetConnectionProperty("FirewallPassword");
			if (firewallPass != null && firewallPass.Length > 0)
			{
				transferClient.f(firewallPass);
			}

			string firewallPort = connection.GetConnectionProperty("FirewallPort");
			if (firewallPort != null && firewallPort.Length > 0)
			{
				try
				{
					transferClient.T(StringUtil.Kh(firewallPort, 0));
				}
				catch (ProviderException e)
				{
					if (logger != null)
						logger.Log(EvdeFen.Sql.LoggingLevel.ERROR, LogEntry2.Auth, e);
				}
			}

			string proxyAutoDetect = connection.GetConnectionProperty("ProxyAutoDetect");
			if (proxyAutoDetect != null && proxyAutoDetect.Length > 0)
			{
				try
				{
					transferClient.DD(StringUtil.Id(proxyAutoDetect, false));
				}
				catch (ProviderException e)
				{
					if (logger != null)
						logger.Log(EvdeFen.Sql.LoggingLevel.ERROR, LogEntry2.Auth, e);
				}
			}

			string proxyAuthScheme = connection.GetConnectionProperty("ProxyAuthScheme");
			if (proxyAuthScheme != null && proxyAuthScheme.Length > 0)
			{
				transferClient.Du(proxyAuthScheme);
			}

			string proxyTunnel = connection.GetConnectionProperty("ProxySSLType");
			if (proxyTunnel != null && proxyTunnel.Length > 0)
			{
                // The value AUTO is passed to DG as AUTOMATIC; any other value is passed through
                // unchanged.
                if (proxyTunnel.Equals("AUTO"))
                {
                    transferClient.DG("AUTOMATIC");
                }
                else
                {
                    transferClient.DG(proxyTunnel);
                }
			}

			string proxyServer = connection.GetConnectionProperty("ProxyServer");
			if (proxyServer != null && proxyServer.Length > 0)
			{
				transferClient.Dx(proxyServer);
			}

			string proxyUser = connection.GetConnectionProperty("ProxyUser");
			if (proxyUser != null && proxyUser.Length > 0)
			{
				transferClient.Db(proxyUser);
			}

			string proxyPass = connection.GetConnectionProperty("ProxyPassword");
			if (proxyPass != null && proxyPass.Length > 0)
			{
				transferClient.Dy(proxyPass);
			}

			string proxyPort = connection.GetConnectionProperty("ProxyPort");
			if (proxyPort != null && proxyPort.Length > 0)
			{
				try
				{
					transferClient.DK(StringUtil.Kh(proxyPort, 0));
				}
				catch (ProviderException e)
				{
					if (logger != null)
						logger.Log(EvdeFen.Sql.LoggingLevel.ERROR, LogEntry2.Auth, e);
				}
			}

			string timeout = connection.GetConnectionProperty("Timeout");
			if (timeout != null && timeout.Length > 0)
			{
				try
				{
					// The Timeout value is multiplied by 1000 before being passed to Dh, so 30
					// becomes 30000.
					transferClient.Dh(StringUtil.Kh(timeout, 0) * 1000);
				}
				catch (ProviderException e)
				{
					if (logger != null)
						logger.Log(EvdeFen.Sql.LoggingLevel.ERROR, LogEntry2.Auth, e);
				}
			}

			this.logFile = connection.GetConnectionProperty("Logfile");

			// ConfigureTransfer runs after the firewall, proxy and timeout settings and before the
			// region is set, so an override can use transferClient and add its own settings first.
			ConfigureTransfer();

			// An explicit AWSRegion property is used as given; only without it is the region looked
			// up. On any exception the call is repeated once after setting IMDSVersion=1; a second
			// failure propagates out of Connect.
			string region = connection.GetConnectionProperty("AWSRegion");
			if (region == null || region.Length == 0)
			{
				try
				{
					region = transferClient.q();
				}
				catch (Exception)
				{
					transferClient.Df("IMDSVersion=1");
					region = transferClient.q();
				}
			}
			transferClient.Dc(region);
			transferClient.Df("SSLIncludeCertChain=true");
		}

        /// <summary>
        /// Runs before each download or upload once connected; a connector whose credentials
        /// expire renews them here.
        /// </summary>
        protected internal virtual void RefreshCredentials()
        {
        }

        /// <summary>
        /// Default S3 setup: passes AMAZON_S3 to DP and UseEC2RoleCreds=true to Df. When useEc2Role
        /// is set, it also passes the firewall option for credential retrieval.
        /// </summary>
        protected internal virtual void ConfigureTransfer()
        {
            transferClient.DP("AMAZON_S3");
            if (useEc2Role)
            {
                transferClient.Df("UseEC2RoleCreds=true");
                transferClient.Df("UseFirewallForEC2CredsRetrieval=true");
            }
            else
            {
                transferClient.Df("UseEC2RoleCreds=true");
            }
        }

		/// <summary>
		/// Returns true for any name.
		/// </summary>
		public bool HasProperty(string tableName)
		{
			return true;
		}

		/// <summary>
		/// Returns the cached text when the entry for the full path has content. Otherwise it
		/// connects on first use, refreshes credentials, downloads from the settings path and
		/// caches the result. A ConnectionRefusedException with error code 600 is stored and
		/// returned as empty text; any other error propagates. Even then, the finally block writes
		/// back the earlier cache entry if one existed.
		/// </summary>
		public string GetProperty(string tableName)
		{
            string table = location.GetUrl(tableName);
            ContentHash cached = contentCache.Get(table);
            if (cached != null && cached.HasContent())
			{
				return cached.text;
			}

            if (!this.initialized)
			{
				this.Connect();
                this.initialized = true;
			}
			RefreshCredentials();

			try
			{
				transferClient.Di(location.GetSettingsPath(tableName));
                cached = ContentHash.Create(transferClient.o());
			}
			catch (ConnectionRefusedException e)
			{
				if (e.GetErrorCode() == 600)
				{
					cached = ContentHash.empty;
				}
				else
				{
					throw;
				}
			}
            finally
            {
                if (cached != null)
                {
                    contentCache.Put(table, cached);
                }
            }

			return cached.text;
		}

        /// <summary>
        /// Looks up the entry cached for table, using ContentHash.empty when there is none, and
        /// compares it with the last argument. The result is false only when the last argument has
        /// content and either the cached entry has none or the MD5 strings differ. For example,
        /// cached MD5 X against MD5 Y gives false; an empty last argument always gives true.
        /// </summary>
        private bool IsRemoteUnchanged(KeyValueMap<string, ContentHash> cache, string table, ContentHash cached, ContentHash current)
        {
            ContentHash static_cached = ContentHash.empty;
            if (cache.ContainsKey(table))
            {
                static_cached = cache.Get(table);
            }

            bool update = false;
            if (current.HasContent() && !static_cached.HasContent())
            {
                update = true;
            }
            else if (current.HasContent() && static_cached.HasContent() && !current.md5.Equals(static_cached.md5))
            {
                update = true;
            }

            if (update)
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Downloads the current object, with error code 600 giving empty content, and hashes the
		/// new data. It uploads only when the downloaded object is empty or matches the MD5 last
		/// cached for this path; the new hash is then cached. Otherwise the data is not written and
		/// the downloaded version is cached instead.
		/// </summary>
		public void SetProperty(string tableName, string dataString)
		{
			if (!this.initialized)
			{
				this.Connect();
				this.initialized = true;
			}
			RefreshCredentials();

            string table = location.GetUrl(tableName);
            string path = location.GetSettingsPath(tableName);
			ContentHash cached = null;
			try
			{
				transferClient.Di(path);
				cached = ContentHash.Create(transferClient.o());
			}
			catch (ConnectionRefusedException e)
			{
				if (e.GetErrorCode() == 600)
				{
                    cached = ContentHash.empty;
				}
				else
				{
					throw;
				}
			}

			ContentHash current = ContentHash.Create(StringUtil.Yu(dataString, "utf-8"));

            if (this.IsRemoteUnchanged(contentCache, table, current, cached))
            {
                transferClient.l(StringUtil.Yu(dataString, "utf-8"));
                transferClient.DT(path);
                contentCache.Put(table, current);
            }
            else
            {
                contentCache.Put(table, cached);
            }
		}

		/// <summary>
		/// SetIntProperty and RemoveProperty have no effect on the stored object.
		/// </summary>
		public void SetIntProperty(string tableName, int count)
		{
		}

		public void RemoveProperty(string tableName)
		{
		}

		/// <summary>
		/// True for any non-null path that starts with an Amazon or Google scheme and has at least
		/// one character after it.
		/// </summary>
		public static bool IsSupportedUrl(string filename)
		{
            return BucketLocation.IsAmazonUrl(filename) || BucketLocation.IsGoogleUrl(filename);
		}

		public void OnSession(string site, string dataset, string table, string auth)
		{
		}

		public void OnStep(int desiredBlockSize)
		{
		}

		public void LogError(int level, string entry)
		{
			if (logger != null)
				logger.Log(EvdeFen.Sql.LoggingLevel.ERROR, LogEntry2.Auth, entry);
		}

		public void OnChunk(int level, int count, bool[] compressed)
		{
		}

		public void OnHeader(string name, string value)
		{
		}

		public void LogInfo(int level, string box, string res)
		{
			if (logger != null)
				logger.Log(EvdeFen.Sql.LoggingLevel.TRACE, LogEntry2.Auth, box);
		}

		public void OnResponse(string tag, string type)
		{
		}

		public void OnRecord(string file, string name, string type, long maximumResponseTime, string lastModified, string eTag, string cmisObjectId, string cmisChangeToken, string rangeSize, bool versionable, bool directory)
		{
		}

		public void OnBatch(int op, string name, string type, long maximumResponseTime, string lastModified, string eTag, string path)
		{
		}

		public void OnValue(string blobId, string service)
		{
		}

		public void OnRange(int op, long bytesTransferred, long blockSize, int totalParts)
		{
		}

		/// <summary>
		/// When the validator is disabled, exclude[0] is set true and the result is logged through
		/// CertificateValidator with "*". Otherwise the decision is delegated to the validator's
		/// LogBytes together with the transfer client.
		/// </summary>
		public void OnBytes(byte[] raw, string from, string to, string partOf, bool[] exclude)
		{
			if (!encryptor.IsEnabled())
			{
				exclude[0] = true;
				CertificateValidator.LogCertResult(logger, "*", raw, exclude[0]);
				return;
			}
			encryptor.LogBytes(logger, raw, transferClient, exclude);
		}

		public void LogMessage(string entry)
		{
			if (logger != null)
				logger.Log(EvdeFen.Sql.LoggingLevel.TRACE, LogEntry2.Auth, entry);
		}

		public void OnPart(int pageSize)
		{
		}

		public void OnBlob(int op, long part, int size, byte[] contents)
		{
		}

        /// <summary>
        /// Static, so every connector instance in the process shares it; entries are keyed by full
        /// path and only ever added or replaced.
        /// </summary>
        private static KeyValueMap<string, ContentHash> contentCache = new KeyValueMap<string, ContentHash>();

        /// <summary>
        /// Holds an object's UTF-8 text together with the MD5 of its bytes, passed through
        /// StringUtil.Mn. Empty content gives text "" and md5 null, and Create maps null or empty
        /// bytes to the shared empty instance. HasContent is therefore false only for empty text.
        /// </summary>
        internal sealed class ContentHash
        {
            public readonly string md5;
            public readonly string text;

            private ContentHash(byte[] content)
            {
                if (content.Length == 0)
                {
                    text = "";
                    md5 = null;
                    return;
                }
                try
                {
                    text = StringUtil.YC(content, "utf-8");
                    md5 = StringUtil.Mn(ProviderHelpers.ComputeHash("MD5", content));
                }
                catch (TimeParseException)
                {
                    throw;
                }
            }

            public static ContentHash Create(byte[] content)
            {
                if (content == null || content.Length == 0)
                {
                    return empty;
                }
                return new ContentHash(content);
            }

            public bool HasContent()
            {
                if (text != null && text.Length > 0)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Built through the private constructor with zero bytes, which gives empty text and a
            /// null md5.
            /// </summary>
            public static ContentHash empty = new ContentHash(new byte[0]);
        }

        public static IPropertyStore CreateConnector(IDataConnection conn, string filename)
        {
            if (BucketLocation.IsGoogleUrl(filename))
            {
                return new GoogleStorageConnector(conn, filename);
            }
            return new ObjectStoreConnector(conn, filename, BucketLocation.amazonPrefixes);
        }
	}

}
