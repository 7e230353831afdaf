/*
 * Keeps one property store per key in a static map, creating it on first request. Each store holds
 * string properties that SetProperty writes and GetProperty reads, with null returned for an
 * unknown name.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class SharedPropertyStore : IPropertyStore
	{
		private static object instanceLock = new object();

		private static KeyValueMap<string, SharedPropertyStore> instances = new KeyValueMap<string, SharedPropertyStore>();

		private KeyValueMap<string, string> properties = new KeyValueMap<string, string>();

		public static SharedPropertyStore GetInstance(string key)
		{
			if (instances.ContainsKey(key))
			{
				return instances.J(key);
			}
			lock (instanceLock)
			{
				// The second check runs under the lock, so a store that another thread added in
				// the meantime is returned rather than replaced.
				if (instances.ContainsKey(key))
				{
					return instances.J(key);
				}
				SharedPropertyStore store = new SharedPropertyStore();
				instances.x(key, store);
				return store;
			}
		}

		public bool HasProperty(string name)
		{
			return true;
		}

		public string GetProperty(string name)
		{
			if (properties.ContainsKey(name))
			{
				return properties.J(name);
			}
			return null;
		}

		public void SetIntProperty(string name, int value)
		{
		}

		public void SetProperty(string name, string value)
		{
			properties.x(name, value);
		}

		public void RemoveProperty(string name)
		{
		}
	}
}
