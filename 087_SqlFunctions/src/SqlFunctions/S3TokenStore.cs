/*
 * Reads and writes one token text as a single object in cloud storage, with a process-wide cache
 * keyed by the store URL. The constructor only parses the URL; the HTTP client is built on the
 * first GetValue or SetValue through G, which applies connection properties, then the overridable
 * ApplyServiceSettings, then the region. RefreshCredentials runs before each request the store
 * makes, so GoogleStorageTokenStore can renew its token there. SetValue reads the stored object
 * first and writes only when CanWrite finds it unchanged since it was cached. The IHttpCallbacks
 * methods pass status and error lines to the connection logger.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    /// <summary>
    /// ITokenStore backed by cloud object storage.
    /// </summary>
    internal class S3TokenStore : IConfigStore, IHttpCallbacks
    {
        /// <summary>
        /// The internal Amazon client object.
        /// </summary>
        protected internal HttpClientSession client;

        /// <summary>
        /// The internal connection object.
        /// </summary>
        protected internal IDataConnection connection;

        /// <summary>
        /// The parsed storage URL of this token store.
        /// </summary>
        private readonly StoreUri urlInfo;

        /// <summary>
        /// The logger object.
        /// </summary>
        private ILogger log;

        /// <summary>
        /// The log file to save all requests and responses to (if not empty).
        /// </summary>
        private string logFile;

        /// <summary>
        /// True if settings have been applied.
        /// </summary>
        protected internal bool isInitialized;

        /// <summary>
        /// bool true if to EC2 is used.
        /// </summary>
        protected internal static bool useEc2Role = false;

        /// <summary>
        /// Constructs a new AmazonTokenStore.
        /// </summary>
        /// <param name="con">The connection object to be used.</param>
        /// <param name="url">The protocol prefixed URL for the store.</param>
        /// <param name="prefixes">The valid URL prefixes.  e.g. { "s3://" }</param>
        protected internal S3TokenStore(IDataConnection con, string url, string[] prefixes)
        {
            connection = con;
            // Only parsing happens here; no client is created and nothing is sent until the first
            // GetValue or SetValue.
            urlInfo = StoreUri.Parse(url, prefixes);
        }

        /// <summary>
        /// Initializes the AmazonClient internal token store.
        /// </summary>
        private void G()
        {
            // Called once, from GetValue or SetValue, before isInitialized is set. Each connection
            // property below is applied only when it is present and nonempty, so an unset property
            // makes no call on the client.
            log = connection.GetLogger();

            client = new HttpClientSession(this);

            client.r(urlInfo.bucket);

            client.j(true);

            string firewallServer = connection.GetConnectionProperty("FirewallServer");
            if (firewallServer != null && firewallServer.Length > 0)
            {
                client.X(firewallServer);
            }

            string firewallType = connection.GetConnectionProperty("FirewallType");
            // A FirewallType of exactly "NONE" (case-sensitive) is handled like an empty one and
            // nothing is set.
            if (firewallType != null && firewallType.Length > 0
                && !firewallType.Equals("NONE"))
            {
                client.s(firewallType);
            }

            string firewallUser = connection.GetConnectionProperty("FirewallUser");
            if (firewallUser != null && firewallUser.Length > 0)
            {
                client.f(firewallUser);
            }

            string firewallPassword = connection.GetConnectionProperty("FirewallPassword");
            if (firewallPassword != null && firewallPassword.Length > 0)
            {
                client.G(firewallPassword);
            }

            string firewallPort = connection.GetConnectionProperty("FirewallPort");
            if (firewallPort != null && firewallPort.Length > 0)
            {
                // If StringUtil2.z throws ProviderException for the text, it is logged under AUTH
                // and ignored, so set-up carries on with no firewall port; ProxyAutoDetect,
                // ProxyPort and Timeout are guarded the same way.
                try
                {
                    client.H(StringUtil2.z(firewallPort, 0));
                }
                catch (ProviderException e)
                {
                    if (log != null)
                    {
                        log.LogException(0, "AUTH", e);
                    }
                }
            }

            string proxyAutoDetect = connection.GetConnectionProperty("ProxyAutoDetect");
            if (proxyAutoDetect != null && proxyAutoDetect.Length > 0)
            {
                try
                {
                    client.L(StringUtil2.cS(proxyAutoDetect, false));
                }
                catch (ProviderException e)
                {
                    if (log != null)
                    {
                        log.LogException(0, "AUTH", e);
                    }
                }
            }

            string proxyAuthScheme = connection.GetConnectionProperty("ProxyAuthScheme");
            if (proxyAuthScheme != null && proxyAuthScheme.Length > 0)
            {
                client.O(proxyAuthScheme);
            }

            string proxySSLType = connection.GetConnectionProperty("ProxySSLType");
            if (proxySSLType != null && proxySSLType.Length > 0)
            {
                // The value "AUTO" is passed on as "AUTOMATIC"; any other value goes through
                // unchanged.
                if (proxySSLType.Equals("AUTO"))
                {
                    client.rt("AUTOMATIC");
                }
                else
                {
                    client.rt(proxySSLType);
                }
            }

            string proxyServer = connection.GetConnectionProperty("ProxyServer");
            if (proxyServer != null && proxyServer.Length > 0)
            {
                client.rr(proxyServer);
            }

            string proxyUser = connection.GetConnectionProperty("ProxyUser");
            if (proxyUser != null && proxyUser.Length > 0)
            {
                client.rv(proxyUser);
            }

            string proxyPassword = connection.GetConnectionProperty("ProxyPassword");
            if (proxyPassword != null && proxyPassword.Length > 0)
            {
                client.m(proxyPassword);
            }

            string proxyPort = connection.GetConnectionProperty("ProxyPort");
            if (proxyPort != null && proxyPort.Length > 0)
            {
                try
                {
                    client.rW(StringUtil2.z(proxyPort, 0));
                }
                catch (ProviderException e)
                {
                    if (log != null)
                    {
                        log.LogException(0, "AUTH", e);
                    }
                }
            }

            string timeout = connection.GetConnectionProperty("Timeout");
            if (timeout != null && timeout.Length > 0)
            {
                try
                {
                    // The property is multiplied by 1000 before it is passed on, so Timeout=30
                    // becomes 30000.
                    client.rX(StringUtil2.z(timeout, 0) * 1000);
                }
                catch (ProviderException e)
                {
                    if (log != null)
                    {
                        log.LogException(0, "AUTH", e);
                    }
                }
            }

            // Kept for SaveContent, which hands it to CertificateValidator.LogCertificate.
            logFile = connection.GetConnectionProperty("Logfile");

            // Runs after the shared firewall and proxy settings and before the region, so an
            // override such as the one in GoogleStorageTokenStore finds the client already created
            // and adds its own settings.
            ApplyServiceSettings();

            string awsRegion = connection.GetConnectionProperty("AWSRegion");
            // Without an AWSRegion property the region falls back to what client.j() returns, and
            // either value is then applied through client.rs.
            if (awsRegion == null || awsRegion.Length == 0)
            {
                awsRegion = client.j();
            }
            client.rs(awsRegion);
        }

        /// <summary>
        /// Runs before each download or upload once set up; a store whose credentials expire
        /// renews them here.
        /// </summary>
        protected internal virtual void RefreshCredentials()
        {
        }

        /// <summary>
        /// Apply the Amazon s3-specific settings to the AmazonClient internal token
        /// store.
        /// </summary>
        protected internal virtual void ApplyServiceSettings()
        {
            // Base settings; the GoogleStorageTokenStore override replaces this method entirely
            // and does not call it.
            client.rp("AMAZON_S3");

            // Both branches set UseEC2RoleCreds=true; the static useEc2Role flag only adds
            // UseFirewallForEC2CredsRetrieval=true.
            if (useEc2Role)
            {
                client.rq("UseEC2RoleCreds=true");
                client.rq("UseFirewallForEC2CredsRetrieval=true");
            }
            else
            {
                client.rq("UseEC2RoleCreds=true");
            }
        }

        /// <summary>
        /// Returns true if the token store has a line for the given cache-path.
        /// The internal token store should always have every cache-path.
        /// </summary>
        /// <param name="cachePath"></param>
        /// <returns></returns>
        public bool Contains(string cachePath)
        {
            // Every cache path is reported as present, whether or not the object exists; a missing
            // object shows up as an empty string from GetValue instead.
            return true;
        }

        /// <summary>
        /// Returns the token for the given cache-path.
        /// </summary>
        /// <param name="cachePath"></param>
        /// <returns></returns>
        public string GetValue(string cachePath)
        {
            // GetFullUri returns the store URL whatever cachePath is, so all cache paths of one
            // store share one entry in the static cachedValues, and stores built from the same URL
            // share it too.
            string key = urlInfo.GetFullUri(cachePath);
            StoredObject value = cachedValues.Get(key);

            // Only a cached value with content short-circuits; a cached Empty falls through, so a
            // missing object is requested again on each call.
            if (value != null && value.HasContent())
            {
                return value.content;
            }

            // isInitialized is set only after G returns, so if G throws, the next call runs G
            // again from the start.
            if (!isInitialized)
            {
                G();
                isInitialized = true;
            }
            // Runs on every uncached read after set-up, so a subclass can renew expired
            // credentials before the request.
            RefreshCredentials();

            try
            {
                // The object path comes from the store URL alone; cachePath does not change it.
                client.rH(urlInfo.GetOAuthSettingsPath(cachePath));
                value = StoredObject.FromBytes(client.e());
            }
            catch (HttpStatusException e)
            {
                if (e.i() == 600)
                { // file does not exist.
                    value = StoredObject.Empty; // empty
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // The finally also runs when the error is rethrown; a null value is not cached.
                if (value != null)
                {
                    cachedValues.Put(key, value);
                }
            }

            // For a missing object this is the empty string held by StoredObject.Empty, not null.
            return value.content;
        }

        /// <summary>
        /// Returns true if the stored token has not changed since it was cached,
        /// so that it may be overwritten.
        /// </summary>
        private bool CanWrite(TypedHashtable<string, StoredObject> cache, string key, StoredObject newValue, StoredObject stored)
        {
            // the cached token if there is one.
            StoredObject so = StoredObject.Empty;

            // The cached value stands for what this process last saw in storage; with nothing
            // cached it counts as Empty.
            if (cache.ContainsKey(key))
            {
                so = cache.Get(key);
            }

            bool changed = false;

            // Writing is refused when storage holds content the cache does not know of: cache
            // empty but storage filled, or both filled with different md5Hash values. If storage
            // is empty the write goes ahead whatever the cache holds. Example: cache Empty and
            // storage "abc" give false; SetValue then caches "abc", so a second SetValue with no
            // change in between finds equal hashes and writes.
            if (stored.HasContent() && !so.HasContent())
            {
                changed = true;
            }
            else if (stored.HasContent() && so.HasContent())
            {
                if (!stored.md5Hash.Equals(so.md5Hash))
                {
                    changed = true;
                }
            }

            if (changed)
            {
                return false; // don't do it.
            }

            // proceed.
            return true;
        }

        /// <summary>
        /// Sets the token for the given cache path.
        /// </summary>
        /// <param name="cachePath"></param>
        /// <param name="value"></param>
        public void SetValue(string cachePath, string value)
        {
            // Unlike GetValue there is no cache shortcut: set-up is checked and the stored object
            // is read before every write.
            if (!isInitialized)
            {
                G();
                isInitialized = true;
            }
            RefreshCredentials();

            string key = urlInfo.GetFullUri(cachePath);
            string path = urlInfo.GetOAuthSettingsPath(cachePath);
            StoredObject old = null;

            // get the old token
            try
            {
                client.rH(path);
                old = StoredObject.FromBytes(client.e());
            }
            catch (HttpStatusException e)
            {
                // A missing object counts as Empty, which CanWrite always accepts, so the first
                // write to a new location proceeds.
                if (e.i() == 600)
                { // file does not exist.
                    old = StoredObject.Empty; // empty
                }
                else
                {
                    throw;
                }
            }

            // The new text is wrapped the same way as a value read back, giving it the content and
            // md5Hash the cache and later CanWrite checks rely on.
            StoredObject newValue = StoredObject.FromBytes(StringUtil2.QS(value, "utf-8"));

            if (CanWrite(cachedValues, key, newValue, old))
            {
                // The object is sent only after the check passes; if sending throws, the cache
                // update below is skipped and the cache keeps its previous value.
                client.b(StringUtil2.QS(value, "utf-8"));
                client.rG(path);

                cachedValues.Put(key, newValue); // update the mirror
            }
            else
            {
                // On refusal nothing is written and the cache takes the stored object, so a
                // following GetValue returns what storage holds and a retried SetValue can pass
                // CanWrite.
                cachedValues.Put(key, old);
            }
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <param name="cachePath"></param>
        public void SetNumber(string cachePath, int generation)
        {
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        /// <param name="cachePath">The cache path to remove the token for.</param>
        public void Remove(string cachePath)
        {
            // not supported.
        }

        /// <summary>
        /// Returns true if the url is supported by AmazonTokenStore.
        /// </summary>
        /// <param name="url">The url to test.</param>
        /// <returns></returns>
        public static bool IsS3Uri(string url)
        {
            return StoreUri.IsS3Uri(url) || StoreUri.IsGoogleUri(url);
        }

        public void OnRequestInfo(
          string protocol,
          string resource,
          string requestMethod,
          string requestHeaders)
        {
        }

        public void OnRetryCount(int recordCount)
        {
        }


        public void OnInfo(
          int statusCode,
          string statusLine)
        {
            // log stays null until G has run; status lines are logged at NORMAL here, while
            // OnError and OnErrorMessage use WARN.
            if (log != null)
            {
                log.Log(LogLevel.NORMAL, "AUTH", statusLine);
            }
        }

        public void OnResultFlags(
          int numEntries,
          int entriesMapped,
          bool[] cancel)
        {
        }

        public void OnDebugPair(
          string key,
          string value)
        {
        }

        public void OnError(
          int statusCode,
          string statusLine,
          string body)
        {
            if (log != null)
            {
                log.Log(LogLevel.WARN, "AUTH", statusLine);
            }
        }

        public void OnStatus(
          string key,
          string value)
        {
        }

        public void OnRequestDetails(
          string msgFlags,
          string fromField,
          string subject,
          long sentDate,
          string toField,
          string ccField,
          string bccField,
          string replyToField,
          string dFieldSet,
          bool containsAttach,
          bool containsText)
        {
        }

        public void OnResponseDetails(
          int numMailResources,
          string msgFlags,
          string from,
          long sentDate,
          string subject,
          string to,
          string cc)
        {
        }

        public void OnHeader(string name, string value)
        {
        }

        public void OnTiming(
          int groupID,
          long beginPt,
          long endPt,
          int transferred)
        {
        }

        public void SaveContent(
          byte[] bytes,
          string cachePath,
          string entryType,
          string protocol,
          bool[] cancel)
        {
            // The first element of cancel is set to true, and that same true value is what
            // LogCertificate receives along with logFile and "*".
            cancel[0] = true;

            CertificateValidator.LogCertificate(logFile, "*", bytes, cancel[0]);
        }

        public void OnErrorMessage(
          string serverLine)
        {
            if (log != null)
            {
                log.Log(LogLevel.WARN, "AUTH", serverLine);
            }
        }

        public void OnStatusCode(int entryCount)
        {
        }

        public void OnChunk(
          int groupID,
          long beginPt,
          int complete,
          byte[] bytes)
        {
        }

        // ---- static factory- methods

        /// <summary>
        /// Creates a new token store appropriate for the given URL.
        /// </summary>
        /// <param name="con">The connection object being used.</param>
        /// <param name="url">The URL of the store.</param>
        /// <returns></returns>
        public static IConfigStore CreateStore(IDataConnection con, string url)
        {
            if (StoreUri.IsGoogleUri(url))
            {
                return new GoogleStorageTokenStore(con, url);
            }

            // default, S3
            return new S3TokenStore(con, url, StoreUri.S3Prefixes);
        }

        /// <summary>
        /// The value store used by the token store.
        /// </summary>
        private static TypedHashtable<string, StoredObject> cachedValues = new TypedHashtable<string, StoredObject>();

        /// <summary>
        /// Describes a storage URL.
        /// </summary>
        internal sealed class StoreUri
        {
            // input
            public readonly string bucket;

            // Resource
            private readonly string resourcePath;

            // Full URL
            private readonly string fullUri;

            private StoreUri(string cachePath, string containerName, string tableName)
            {
                this.fullUri = cachePath;
                bucket = containerName;
                resourcePath = tableName;
            }

            /// <summary>
            /// The prefix is searched with IndexOf after both strings pass through StringUtil2.gs,
            /// so it may occur anywhere in the URL, not only at the start; the first prefix in
            /// array order that occurs wins, and pfxIdx then points just past it.
            /// </summary>
            public static StoreUri Parse(string url, string[] prefixes)
            {
                string lowerUrl = StringUtil2.gs(url);
                int pfxIdx = -1;

                for (int i = 0; i < prefixes.Length; i++)
                {
                    int idx = lowerUrl.IndexOf(StringUtil2.gs(prefixes[i]));
                    if (idx != -1)
                    {
                        pfxIdx = idx + prefixes[i].Length;
                        break;
                    }
                }

                // Returns null when none of the prefixes occurs in the URL.
                if (pfxIdx == -1)
                { // should never happen
                    return null;
                }

                string pk = StringHelper.Y(url, pfxIdx);
                // pk, taken from the URL at pfxIdx, is cut at its first '/': with none, all of pk
                // becomes the bucket and the resource path is empty; otherwise StringHelper.e(pk,
                // 0, idx) is the bucket and StringHelper.Y(pk, idx + 1) the resource path.
                pfxIdx = pk.IndexOf('/');

                if (pfxIdx == -1)
                {
                    // The URL is stored exactly as given, so the cache key keeps its original case
                    // and prefix.
                    return new StoreUri(url, pk, "");
                }
                else
                {
                    return new StoreUri(url, StringHelper.e(pk, 0, pfxIdx), StringHelper.Y(pk, pfxIdx + 1));
                }
            }

            public static bool IsS3Uri(string url)
            {
                if (url == null)
                {
                    return false;
                }

                return HasPrefix(url, S3Prefixes);
            }

            public static bool IsGoogleUri(string url)
            {
                if (url == null)
                {
                    return false;
                }

                return HasPrefix(url, GoogleStoragePrefixes);
            }

            private static bool HasPrefix(string url, string[] arr)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    string lcUrl = StringUtil2.gs(url);
                    string lcPrefix = StringUtil2.gs(arr[i]);
                    if (lcUrl.StartsWith(lcPrefix) && lcUrl.Length > lcPrefix.Length)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Gets the path of the stored object.
            /// </summary>
            /// <param name="cachePath">The cache path being used initially.</param>
            /// <returns></returns>
            public string GetOAuthSettingsPath(string cachePath)
            {
                // With no resource path the fixed name OAuthSettings.txt is used; otherwise the
                // resource path is split at its last '/' into folder and name, which are joined
                // again with one '/' when the folder is not empty.
                string name;
                string folder = "";

                if (resourcePath == null || resourcePath.Length == 0)
                {
                    name = "OAuthSettings.txt";
                }
                else
                {
                    int idx = resourcePath.LastIndexOf('/');
                    if (idx == -1)
                    {
                        name = resourcePath;
                    }
                    else
                    {
                        folder = StringHelper.e(resourcePath, 0, idx);
                        name = StringHelper.Y(resourcePath, idx + 1);
                    }
                }

                if (folder.Length > 0)
                {
                    return folder + "/" + name;
                }

                return name;
            }

            public string GetFullUri(string cachePath)
            {
                return this.fullUri;
            }

            /// <summary>
            /// Both prefix arrays are compared after StringUtil2.gs on each side, in Parse and
            /// HasPrefix alike.
            /// </summary>
            public static readonly string[] S3Prefixes = new string[] { "s3://" };

            public static readonly string[] GoogleStoragePrefixes = new string[] { "gs://" };
        }

        internal sealed class StoredObject
        {
            public readonly string md5Hash;
            public readonly string content;

            private StoredObject(byte[] b)
            {
                // A zero-length array yields content "" and a null md5Hash; only nonempty input is
                // decoded and hashed.
                if (b.Length == 0)
                {
                    // empty
                    content = "";
                    md5Hash = null;
                }
                else
                {
                    try
                    {
                        content = StringUtil2.QQ(b, "utf-8");
                        // md5Hash is the StringUtil2.oY text of the QueryRewriter.Mj result;
                        // CanWrite compares only this field, never content.
                        md5Hash = StringUtil2.oY(QueryRewriter.Mj("MD5", b));
                    }
                    catch (LocalizedException)
                    {
                        throw;
                    }
                }
            }

            // trivial factory
            public static StoredObject FromBytes(byte[] b)
            {
                // Null and empty arrays both map to the shared Empty instance, so a missing object
                // and an empty one look the same to callers.
                if (b == null || b.Length == 0)
                {
                    return Empty;
                }
                return new StoredObject(b);
            }

            /// <summary>
            /// Returns true if this value is populated.
            /// </summary>
            public bool HasContent()
            {
                return content != null && content.Length > 0;
            }

            /// <summary>
            /// One shared instance; GetValue caches it for a missing object and CanWrite assumes it
            /// when nothing is cached.
            /// </summary>
            public static StoredObject Empty = new StoredObject(new byte[0]);
        }
    }
}
