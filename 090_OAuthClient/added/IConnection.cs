using System;
using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>A connection property of the provider, as its property table declares it.</summary>
	internal sealed class StoredProperty
	{
		internal StoredProperty(string name)
		{
			this.Name = name;
		}

		internal string Name { get; private set; }
	}

	/// <summary>The data connection of the provider (base of PooledConnection).</summary>
	internal abstract partial class IConnection
	{
		private readonly string name;
		private bool open;

		protected IConnection(string name)
		{
			this.name = name;
		}

		/// <summary>The factory of the statements that run on this connection.</summary>
		public abstract StatementFactory GetSessionOptions();

		/// <summary>Opens the connection.</summary>
		public virtual void nQQ()
		{
			this.open = true;
		}

		/// <summary>Closes the connection.</summary>
		public virtual void nQm()
		{
			this.open = false;
		}

		/// <summary>True while the connection is open.</summary>
		public bool H()
		{
			return this.open;
		}

		/// <summary>
		/// The connection properties in the order of the provider's property table (ConnectionPropertyList,
		/// 19 texts a property, the first its name). A null filter gives all of them; otherwise only those
		/// whose name the filter lists.
		/// </summary>
		internal static StoredProperty[] GetConnectionProperties(ICollection<string> filter)
		{
			string[] table = SettingsBase.PropertyTable;
			List<StoredProperty> properties = new List<StoredProperty>();
			for (int i = 0; i + 18 < table.Length; i += 19)
			{
				if (filter == null || filter.Contains(table[i]))
				{
					properties.Add(new StoredProperty(table[i]));
				}
			}
			return properties.ToArray();
		}
	}
}
