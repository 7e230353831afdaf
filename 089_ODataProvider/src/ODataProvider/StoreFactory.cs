// The stores StoreRouter (CloudStorageStore.cs) makes for a location of settings (OAuthSettingsLocation, CredentialsLocation,
// the custom token stores), like their readable twins 087's and 088's TokenStoreFactory: A(connection, name,
// location) gives none for an empty location, the store shared in the process for a memory:// location (088's
// SharedPropertyStore: the names' values kept in memory), CloudStorageStore's for an s3:// or gs:// one, an error for
// externalToken:// (the application's store, given otherwise), else the file at the location as a full path (088's
// FileTokenStore: the whole text of the file, read and written as plain text; SetIntProperty(name, timeout) takes
// the lock file beside it, "<file>.lock", waiting while another holds it and taking over one left for longer than
// the time-out; RemoveProperty lets it go).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ODataProvider {
    internal sealed class StoreFactory {
        public IPropertyStore A(EvdeFen.Sql.IDataConnection connection, string name, string location) {
            if (StringUtil.Nm(location)) {
                return null;
            }
            if (location.StartsWith("memory://")) {
                return SharedSettingsStore.Get(location);
            }
            if (CloudStorageStore.IsCloudUrl(location)) {
                return CloudStorageStore.Create(connection, location);
            }
            if (location.StartsWith("externalToken://")) {
                throw ErrorFactory.N("TokenStoreFactory", "externalToken:// indicates external token store, but none was configured");
            }
            return new FileSettingsStore(StringUtil.CH(location));
        }
    }

    internal sealed class SharedSettingsStore : IPropertyStore {
        private static readonly Dictionary<string, SharedSettingsStore> stores = new Dictionary<string, SharedSettingsStore>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static SharedSettingsStore Get(string key) {
            lock (stores) {
                SharedSettingsStore store;
                if (!stores.TryGetValue(key, out store)) {
                    store = new SharedSettingsStore();
                    stores[key] = store;
                }
                return store;
            }
        }

        public bool HasProperty(string name) { return true; }

        public string GetProperty(string name) {
            lock (values) {
                string value;
                return values.TryGetValue(name, out value) ? value : null;
            }
        }

        public void SetProperty(string name, string value) {
            lock (values) {
                values[name] = value;
            }
        }

        public void SetIntProperty(string name, int value) { }

        public void RemoveProperty(string name) { }
    }

    internal sealed class FileSettingsStore : IPropertyStore {
        private readonly string path;

        public FileSettingsStore(string path) { this.path = path; }

        private string LockPath() { return path + ".lock"; }

        public bool HasProperty(string name) { return true; }

        public string GetProperty(string name) {
            if (!File.Exists(path)) {
                return null;
            }
            return ViewWriter.C(ViewFormat.D, path, 2);
        }

        public void SetProperty(string name, string value) {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory)) {
                Directory.CreateDirectory(directory);
            }
            ViewWriter.K(ViewFormat.D, value, path, 2, false);
        }

        public void SetIntProperty(string name, int timeout) {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory)) {
                Directory.CreateDirectory(directory);
            }
            string lockPath = LockPath();
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            while (true) {
                try {
                    using (new FileStream(lockPath, FileMode.CreateNew, FileAccess.Write)) { }
                    return;
                }
                catch (IOException) {
                    if (File.Exists(lockPath) && File.GetLastWriteTimeUtc(lockPath) < DateTime.UtcNow.AddMilliseconds(-timeout) || DateTime.UtcNow > deadline) {
                        File.Delete(lockPath);
                        deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                        continue;
                    }
                }
                Thread.Sleep(50);
            }
        }

        public void RemoveProperty(string name) {
            File.Delete(LockPath());
        }
    }
}
