/*
 * Holds cache-store resources for one connection. It creates the local pseudo-table access on
 * demand, and it works out where the cache file lives. It reads the cache provider and connection
 * string from the cacheprovider, cacheconnection and cachelocation properties. ReleaseAll
 * disconnects whatever resources have been set.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Text;

using EvdeFen.Sql;

namespace DataAccess {
	internal partial class CacheSettings2 {
		private ProviderConnection connection;
		private ConnectionFactory connectionFactory;
		private PseudoTableMetadataAccess localAccess;
		private ConnectionHolder connectionHolder;
		private DesignMetadataCache metadataCache;
		public String CacheFileName = "cache.db";
		private int state = -1;

		public CacheSettings2(ProviderConnection providerConnection) {
			connection = providerConnection;
		}

		public void Initialize() {
		}

		/// <summary>
		/// Each release step swallows its own failure, so a failing holder or metadata cache does
		/// not stop the later steps.
		/// </summary>
		public void ReleaseAll() {
			if (connectionHolder != null) {
				try {
					connectionHolder.GetConnection().Disconnect();
				}
				catch (Exception) {
				}
			}
			if (metadataCache != null) {
				try {
					metadataCache.OpenConnection().Disconnect();
				}
				catch (Exception) {
				}
			}
			if (localAccess != null) {
				try {
					localAccess.D();
				}
				catch (Exception) {
				}
			}
			if (connectionFactory != null) {
				connectionFactory.DisconnectAll();
			}
		}

		/// <summary>
		/// Created once on first use and shared after that.
		/// </summary>
		public PseudoTableMetadataAccess GetLocalAccess() {
			if (localAccess == null) {
				localAccess = new PseudoTableMetadataAccess(connection, null);
			}
			return localAccess;
		}

		/// <summary>
		/// Shared with ProviderConnection.Marker, so the probe below is serialized across instances
		/// and with any other code that locks that object.
		/// </summary>
		private static Object SyncRoot = ProviderConnection.Marker;

		/// <summary>
		/// A non-empty directory from Hp returns at once, joined with CacheFileName. Otherwise a
		/// file named after the executing assembly (DataAccess gives DataAccess.db) is opened to
		/// test writability, and a file created only for that test is deleted again.
		/// </summary>
		public String ResolveCacheFile() {
			String path = "";
			String cacheDir = StringUtil.Hp(connection.GetLocationPath());
			String defaultDir = StringUtil.@as(connection.GetLocationPath(), false);
			if (!StringUtil.IsNullOrEmpty(cacheDir)) {
				return StringUtil.o(cacheDir, CacheFileName);
			}
			if (!StringUtil.IsNullOrEmpty(defaultDir)) {
				StringUtil.o(defaultDir, CacheFileName);
			}
			String fileName = "cache.db";
			bool writable = false;
			bool created = false;
			FileStream fileStream = null;
			lock (SyncRoot) {
				try {
					Assembly executingAssembly = Assembly.GetExecutingAssembly();
					fileName = executingAssembly.GetName().Name + ".db";
					if (!executingAssembly.GlobalAssemblyCache) {
						path = StringUtil.@as(fileName, true);
						created = !File.Exists(path);
						fileStream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
						writable = true;
					}
				}
				catch (Exception) {
				}
				finally {
					if (fileStream != null) {
						fileStream.Close();
						try {
							if (created) {
								File.Delete(path);
							}
						} catch {
						}
					}
				}
			}
			// When the probe fails, or the assembly is in the GAC, falls back to a EvdeFen folder
			// under the user's application data directory; any failure there yields an empty path.
			if (!writable) {
				try {
					string appDataDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvdeFen");
					path = System.IO.Path.Combine(appDataDir, fileName);
					if (!Directory.Exists(appDataDir)) {
						Directory.CreateDirectory(appDataDir);
					}
				}
				catch (Exception) {
					path = "";
				}
			}
			return path;
		}

		public String GetProviderName() {
			string str = null;
			if ((str = this.connection.GetConnectionProperty("cacheprovider")) == null || str.Length <= 0) {
				return GetDefaultProvider();
			}
			return str;
		}

		public String GetConnectionString() {
			String providerName = GetProviderName();
			String str = this.connection.GetConnectionProperty("cacheconnection");
			if (StringUtil.IsNullOrEmpty(str)) {
				String location = GetCacheLocation();
				// The provider names are compared after ToLower, so case does not matter. A
				// default connection string, data source=file: followed by the location, is built
				// only for the default provider with a location set; otherwise the cacheconnection
				// value is returned, possibly empty or null.
				if (providerName.ToLower().Equals(GetDefaultProvider().ToLower()) && !StringUtil.IsNullOrEmpty(location)) {
					try {
						location = StringUtil.R(location, CacheFileName);
					}
					catch (Exception) {
					}
					str = new StringBuilder().Append("data source=file:").Append(location).ToString();
				}
			}
			return str;
		}

		private static String GetDefaultProvider() {
			String os = StringUtil.M();
			// Mac and Unix get Microsoft.Data.Sqlite; every other platform gets the
			// Community.CsharpSqlite client.
			if (StringUtil.Iq("Mac", os) || StringUtil.Iq("Unix", os)) {
				return "Microsoft.Data.Sqlite";
			}
			if (StringUtil.Iq("Windows", os)) {
				return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
			}
			return "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
		}

		private String GetCacheLocation() {
			String connectionProperty = this.connection.GetConnectionProperty("cachelocation");
			if (!StringUtil.IsNullOrEmpty(connectionProperty)) {
				connectionProperty = StringUtil.ie(connectionProperty);
			}
			return connectionProperty;
		}
	}
}
