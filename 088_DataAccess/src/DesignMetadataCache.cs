/*
 * Keeps a design-time metadata file current. A file last accessed more than 30 minutes ago is
 * deleted, with the session disconnected before the delete and reconnected after it. The access
 * time is then set to now, so each OpenConnection restarts the 30-minute window.
 */
using System;
using System.IO;
using EvdeFen.Sql;

namespace DataAccess {
	internal class DesignMetadataCache {
		private ISessionAccess connection;
		private string filePath;
		public void RefreshMetadataFile(ISessionAccess session, string path) {
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
			if (fileInfo.Exists) {
				TimeSpan timeSpan = DateTime.Now.Subtract(fileInfo.LastAccessTime);
				if (timeSpan.TotalMinutes > 30.0) {
					if (session != null) {
						session.Disconnect();
					}
					try {
						fileInfo.Delete();
					}
					catch (Exception e) {
						throw ErrorFactory.Y("CacheException", "The metadata used for additional design-time integration could not be loaded.", e.Message);
					}
					if (session != null) {
						session.Connect();
					}
				}
			}
			fileInfo = new System.IO.FileInfo(path);
			if (fileInfo.Exists) {
				fileInfo.LastAccessTime = System.DateTime.Now;
			}
		}

		public ISessionAccess OpenConnection() {
			RefreshMetadataFile(connection, filePath);
			return connection;
		}
	}
}
