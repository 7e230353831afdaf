using System.Collections;

namespace DataAccess
{
	/// <summary>
	/// The connection's properties as the run's "_connection" item (EngineContext hands it to the run beside SqlQueryItem),
	/// 089's ConnectionOperation at the same place: "_hashcode" the connection's hash code, any other name its property;
	/// only a name starting with '_' (not "_hashcode") is set.
	/// </summary>
	internal sealed class Sqg : IAttributeStore
	{
		private readonly ProviderConnection connection;

		public Sqg(ProviderConnection connection) { this.connection = connection; }

		public string GetItemKeyPrefix() { return "_connection"; }

		public ArrayList GetItemValue(string name)
		{
			string text = name.Equals("_hashcode") ? connection.GetHashCode().ToString(System.Globalization.CultureInfo.InvariantCulture) : connection.GetConnectionProperty(name);
			return text == null ? null : new ArrayList { text };
		}

		public string GetItemAttribute(string name, string value)
		{
			if (!name.StartsWith("_") || name.Equals("_hashcode"))
			{
				return null;
			}
			connection.SetConnectionProperty(name, value);
			return value;
		}

		public string[] GetItemNames() { return connection.ListConnectionPropertyNames().ToArray(); }
	}

	internal static partial class ExplicitNullMarker
	{
		// 087's NullMarker.a (089's ProviderBase2.RegisterEntries): each value set an item of the run under its name, with the
		// values of its names
		public static void R(ExecutionContext context, IAttributeStore[] stores)
		{
			foreach (IAttributeStore store in stores)
			{
				DataItem item = context.xG(store.GetItemKeyPrefix());
				foreach (string name in store.GetItemNames())
				{
					ArrayList values = store.GetItemValue(name);
					if (values == null)
					{
						continue;
					}
					foreach (object value in values)
					{
						item.AppendValue(name, (string)value);
					}
				}
			}
		}
	}
}
