/*
 * Exposes a connection's properties by name, with a few names handled specially. Only names that
 * start with "_", other than "_hashcode", can be written back.
 */
using System.Collections;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class ConnectionPropertyProvider: PropertyProvider
	{
		internal IConnection connection;

		public ConnectionPropertyProvider(IConnection connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// A found value comes back as a one-item list; null means the property has no value.
		/// </summary>
		public ArrayList GetPropertyValues(string name)
		{
			string text = null;
			if (name.Equals("_hashcode"))
			{
				text = connection.gu();
			}
			else if (StringHelper.i(name, "connectionobject"))
			{
				text = connection.GetDateFormat();
			}
			else if (name.Equals("_defaultlocation"))
			{
				text = connection.GetConnectionProperty("Location");
				// When no Location is set, the value comes from PathSeparatorHolder. If that
				// throws, the null or empty value is kept, and an empty string is still returned
				// in a list.
				if (text == null || text.Length <= 0)
				{
					try
					{
						text = new PathSeparatorHolder(connection.gX()).V();
					}
					catch
					{
					}
				}
				else if (text.StartsWith("file://"))
				{
					text = StringUtil2.j(text);
				}
			}
			else
			{
				text = connection.GetConnectionProperty(name);
			}
			if (text == null)
			{
				return null;
			}
			return new ItemList2 { text };
		}

		/// <summary>
		/// Returns null when the write is refused and the stored value otherwise.
		/// </summary>
		public string SetPropertyValue(string name, string value)
		{
			if (!name.StartsWith("_"))
			{
				return null;
			}
			if (name.Equals("_hashcode"))
			{
				return null;
			}
			connection.q(name, value);
			return value;
		}

		public string[] GetPropertyNames()
		{
			ItemList<string> names = connection.ListConnectionPropertyNames();
			// Adds the special connectionobject name to the connection's own property names.
			names.Add("connectionobject");
			return names.l(typeof(string));
		}

		public string GetPropertyCategory()
		{
			return "_connection";
		}
	}
}
