/*
 * Keeps one string property store per name in a static registry; GetOrCreate returns the shared
 * instance for a name, and GetProperty and SetProperty read and write its properties.
 */
using EvdeFen;
using MelmeTro;

namespace OAuthClient
{
	internal sealed partial class PropertyStore : IDataValueProvider
	{
		public static PropertyStore GetOrCreate(string name)
		{
			PropertyStore result;
			// The check and the creation run under one lock, so only one store is created per name.
			lock (PropertyStore.syncRoot)
			{
				if (PropertyStore.stores.ContainsKey(name))
				{
					result = PropertyStore.stores.N(name);
				}
				else
				{
					PropertyStore store = new PropertyStore();
					PropertyStore.stores.S(name, store);
					result = store;
				}
			}
			return result;
		}

		/// <summary>
		/// Reports every name as supported.
		/// </summary>
		public bool IsSupported(string name)
		{
			return true;
		}

		public string GetProperty(string name)
		{
			string result;
			// A property that was never set reads as null.
			if (this.properties.ContainsKey(name))
			{
				result = this.properties.N(name);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public void SetInt(string name, int value)
		{
		}

		public void SetProperty(string name, string value)
		{
			this.properties.S(name, value);
		}

		public void Reset(string name)
		{
		}

		private VariableDictionary<string, string> properties = new VariableDictionary<string, string>();

		private static object syncRoot = new object();

		/// <summary>
		/// Shared by all callers of GetOrCreate and only touched under syncRoot.
		/// </summary>
		private static VariableDictionary<string, PropertyStore> stores = new VariableDictionary<string, PropertyStore>();
	}
}
