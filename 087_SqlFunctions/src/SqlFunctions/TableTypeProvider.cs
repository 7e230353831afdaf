/*
 * Reports TABLE as the only table type and VIEW as the only view type, and returns whatever
 * connection was last given to SetConnection.
 */
namespace SqlFunctions {
	using System;
	using EvdeFen.Sql;
	
	/// <summary>
	/// The provider of user defined table types.
	/// </summary>
	internal class TableTypeProvider : ITableTypeExtension, ISupportConnection {
		private IDataConnection connection;

		public void SetConnection(IDataConnection conn) {
			this.connection = conn;
		}

		public IDataConnection GetConnection() {
			return this.connection;
		}

		public virtual String[] GetTableTypes() {
			return new String[] {"TABLE"};
		}

		public virtual String[] GetViewTypes() {
			return new String[] {"VIEW"};
		}
	}
}
