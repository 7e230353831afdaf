/*
 * Resolves a name to a property store created by TokenStoreFactory, but only for names present in
 * the name-to-value map given at construction. Each store is cached under its name and reused, and
 * all of them are built with the same connection. The property methods all go through CreateTable
 * and forward the call to the resolved store under the same name. For an unmapped name, writes do
 * nothing and reads return null.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class CachedResolver : IPropertyStore
	{
		private IDataConnection conn = null;

		private KeyValueMap<string, string> tableMap;
		private static object LOCK = new object();
		private TokenStoreFactory _factory = new TokenStoreFactory();

		// We want to cache tables by name
		// and we want those tables to
		// share a connection
		private KeyValueMap<string, IPropertyStore> _tableList = new KeyValueMap<string, IPropertyStore>();

		internal CachedResolver(IDataConnection conn, KeyValueMap<string, string> tableMap)
		{
			this.conn = conn;
			this.tableMap = tableMap;
		}

		/// <summary>
		/// The cache is checked once without the lock and again under the static LOCK. The second
		/// check keeps a store built by another thread between the two checks from being replaced.
		/// Names missing from tableMap return null and are not cached.
		/// </summary>
		private IPropertyStore CreateTable(string tableName)
		{
			// cache lookup
			if (this._tableList.ContainsKey(tableName))
				return _tableList.Get(tableName);

			lock (LOCK)
			{
				if (this._tableList.ContainsKey(tableName))
					return _tableList.Get(tableName);

				if (!tableMap.ContainsKey(tableName))
					return null;

				IPropertyStore table = _factory.GetTokenStore(conn, tableName, tableMap.Get(tableName));
				this._tableList.Put(tableName, table);
				return table;
			}
		}

		public bool HasProperty(string tableName)
		{
			return this.tableMap.ContainsKey(tableName);
		}

		public string GetProperty(string tableName)
		{
			var st = this.CreateTable(tableName);
			if (st != null)
				return st.GetProperty(tableName);

			return null;
		}

		public void SetProperty(string tableName, string dataString)
		{
			var st = this.CreateTable(tableName);
			if (st != null)
				st.SetProperty(tableName, dataString);
		}

		public void SetIntProperty(string tableName, int count)
		{
			var st = this.CreateTable(tableName);
			if (st != null)
				st.SetIntProperty(tableName, count);
		}

		public void RemoveProperty(string tableName)
		{
			var st = this.CreateTable(tableName);
			if (st != null)
				st.RemoveProperty(tableName);
		}
	}
}
