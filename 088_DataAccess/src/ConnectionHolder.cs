/*
 * Holds a single session access and returns it through GetConnection.
 */
using EvdeFen.Sql;

namespace DataAccess {
	internal class ConnectionHolder {
		private ISessionAccess connection;

		public ISessionAccess GetConnection() {
			return connection;
		}
		public ConnectionHolder() {}
	}
}
