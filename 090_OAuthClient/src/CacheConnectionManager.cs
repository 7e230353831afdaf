/*
 * Holds the cache state for one connection: a BulkRowsStore created on first use, optional holders
 * for cache connections, and a session. It works out the cache file path, provider name and
 * connection string from the connection properties "cacheprovider", "cacheconnection" and
 * "cachelocation". Shutdown releases each held resource and ignores errors from the disconnects
 * and the store, but not from the session. The small types at the end track a metadata cache file
 * that is deleted after 30 minutes without access, and a timer that checks elapsed time against a
 * start value.
 */
using System;
using System.Reflection;
using System.IO;
using EvdeFen.Sql;
using OAuthClient;
using MelmeTro;

namespace OAuthClient {
	internal partial class CacheConnectionManager {
        public String DefaultCacheFile = "cache.db";
		private IConnection connection = null;
		private SessionHandle session = null;
		private BulkRowsStore bulkStore = null;
        private ConnectionHolder connectionHolder = null;
        private MetadataCacheFile metadataCache = null;
        private int state = -1;

		public CacheConnectionManager(IConnection inep) {
			connection = inep;
		}

        /// <summary>
        /// Does nothing. The store and other resources are created only when they are first
        /// requested.
        /// </summary>
        public void Start() {

        }

		/// <summary>
		/// Releases in this order: held connection, metadata cache connection, bulk store, session.
		/// OpenConnection runs the stale-file cleanup before the cache connection is disconnected.
		/// An error from session.x() is not caught.
		/// </summary>
		public void Shutdown() {
			if (connectionHolder != null) {
				try {
					connectionHolder.GetConnection().Disconnect();
				} catch (System.Exception e) {}
			}
			if (metadataCache != null) {
				try {
					metadataCache.OpenConnection().Disconnect();
				} catch (System.Exception e) {}
			}
			if (bulkStore != null) {
				try {
					bulkStore.P();
				} catch (System.Exception e) {}
			}
			if (session != null) {
				session.x();
			}
		}

		/// <summary>
		/// Created once on first call and reused afterwards, so every caller shares the same store.
		/// </summary>
		public BulkRowsStore GetBulkStore() {
			if (bulkStore == null) {
				bulkStore = new BulkRowsStore(connection, null);
			}
			return bulkStore;
		}

		/// <summary>
		/// A configured location wins. Next comes a file named after the assembly (for example
		/// "Provider.db"), if it can be written. The last fallback is the EvdeFen folder under the
		/// user's application data. On failure it returns an empty string.
		/// </summary>
		public String GetCacheFilePath() {
			// Ends in one of three ways: the configured location joined with DefaultCacheFile, a
			// writable "<assembly name>.db", or the same file name in the EvdeFen folder.
			String path = "";
			String location = StringUtil2.cf(connection.gf());
			String fallbackLocation = StringUtil2.EB(connection.gf(), false);
			if (!StringUtil2.Tk(location)) {
				return StringUtil2.V(location, DefaultCacheFile);
			}
			if (!StringUtil2.Tk(fallbackLocation)) {
				StringUtil2.V(fallbackLocation, DefaultCacheFile);
			}
			String fileName = "cache.db";
			bool writable = false;
			bool created =false;
			FileStream fs = null;
			// The lock is static, so instances do not probe, create or delete the test file at the
			// same moment.
			lock (lockObject) {
			    try {
			        Assembly assembly = Assembly.GetExecutingAssembly();
			        fileName = assembly.GetName().Name + ".db";
			        // Assemblies loaded from the GAC skip the probe and always use the application
			        // data folder.
			        if (!assembly.GlobalAssemblyCache) {
			            path = StringUtil2.EB(fileName, true);
			            // Records whether the file existed before the probe opened it. A file that
			            // the probe itself created is deleted again in the finally block, so the
			            // check leaves nothing on disk.
			            created = !File.Exists(path);
			            fs = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
			            writable = true;
                   }
				}
			    catch (Exception) {
			    }
			    finally {
			   		if (fs != null) {
			   			fs.Close();
			   			try {
			   				if (created) {
			   					File.Delete(path);
			   				}
			   			} catch {}
			   		}
				}
			}
			// The folder is created if it is missing. Any failure makes the result an empty
			// string.
			if (!writable) {
				try {
					string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
					path = Path.Combine(folder, fileName);
					if (!Directory.Exists(folder)) {
						Directory.CreateDirectory(folder);
					}
				}
				catch (System.Exception e) {
					path = "";
				}
			}
			return path;
		}

		/// <summary>
		/// A missing or empty "cacheprovider" property falls back to GetDefaultProvider.
		/// </summary>
		public String GetProviderName() {
			String provider = null;
			provider = connection.GetConnectionProperty("cacheprovider");
			if (provider == null || provider.Length <= 0) {
				return GetDefaultProvider();
			}
			return provider;
		}

		/// <summary>
		/// The "cacheconnection" property is returned as it is unless StringUtil2.Tk accepts it. In
		/// that case a "data source=file:" string is built, but only for the default provider,
		/// compared without case, and only when a cache location is set.
		/// </summary>
		public String GetConnectionString() {
			String provider = GetProviderName();
			String connectionString = connection.GetConnectionProperty("cacheconnection");
			if (StringUtil2.Tk(connectionString)) {
				String location = GetCacheLocation();
				if (provider.ToLower().Equals(GetDefaultProvider().ToLower()) && !StringUtil2.Tk(location)) {
					try {
						location = StringUtil2.t(location, DefaultCacheFile);
					} catch (System.Exception e) {}
					connectionString = "data source=file:" + location;
				}
			}
			return connectionString;
		}

		/// <summary>
		/// Gives Microsoft.Data.Sqlite when StringUtil2.kC matches "Mac" or "Unix" against the OS
		/// name from StringUtil2.k(). In every other case, Windows included, it gives the
		/// CsharpSqlite connection class.
		/// </summary>
		private static String GetDefaultProvider() {
			String osName = StringUtil2.k();
			if (StringUtil2.kC("Mac", osName) || StringUtil2.kC("Unix", osName)) {
				return "Microsoft.Data.Sqlite";
			}
			if (StringUtil2.kC("Windows", osName)) {
				return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
			}
			return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
		}

		/// <summary>
		/// The "cachelocation" property goes through StringUtil2.jR only when StringUtil2.Tk does
		/// not accept it. Otherwise it is returned unchanged.
		/// </summary>
		private String GetCacheLocation() {
			String location = connection.GetConnectionProperty("cachelocation");
			if (!StringUtil2.Tk(location)) {
				location = StringUtil2.jR(location);
			}
			return location;
		}
		static Object lockObject = IConnection.n;
}
    internal class ConnectionHolder {

        private CacheConnection2 connection = null;
        public CacheConnection2 GetConnection() {
            return connection;
        }

        public ConnectionHolder() {
        }
    }

	internal class MetadataCacheFile {
        private CacheConnection2 connection = null;
        private String filePath = "";
        /// <summary>
        /// If the file was last accessed more than 30 minutes ago, the connection is disconnected,
        /// the file is deleted and the connection is reconnected. A failed delete throws a
        /// CacheException. An existing file then has its access time set to now, so a file accessed
        /// 10 minutes ago is only touched, while one accessed 45 minutes ago is removed.
        /// </summary>
        public void CleanupStaleFile(CacheConnection2 cacheConnection, String path) {
            FileInfo file = new FileInfo(path);
            if (file.Exists) { // 30 minutes in minutes
                if (DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30) {
                    if (cacheConnection != null)
                        cacheConnection.Disconnect();
                    try {
                        file.Delete();
                    } catch (Exception ex) {
                        throw ErrorFactory.Y("CacheException", "The metadata used for additional design-time integration could not be loaded.", ex.Message);
                    }
                    if (cacheConnection != null)
                        cacheConnection.Connect();
                }
            }
            file = new FileInfo(path);
            if (file.Exists) {
                file.LastAccessTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Every call runs the stale-file check on the stored path before returning the connection.
        /// </summary>
        public CacheConnection2 OpenConnection() {

            CleanupStaleFile(connection, filePath);

            return connection;
        }
    }

    internal sealed class ExpiryTimer {
        public long StartedAt;
        public Object owner;
        /// <summary>
        /// A negative number of seconds never expires. Otherwise the timer expires once
        /// BufferCopy.V() minus StartedAt reaches seconds times 1000, so 5 seconds expires at a
        /// difference of 5000.
        /// </summary>
        public bool IsExpired(int seconds) {
            if (seconds < 0)
                return false;
            return BufferCopy.V() - StartedAt >= seconds * 1000;
        }
    }
}
