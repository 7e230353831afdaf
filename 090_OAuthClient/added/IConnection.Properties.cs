using System;
using System.Collections.Generic;
using System.Globalization;

namespace OAuthClient
{
	internal abstract partial class IConnection
	{
		private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly List<string> propertyNames = new List<string>();
		private static Dictionary<string, string> defaults;
		private readonly StateStore state = new StateStore();

		/// <summary>What the connection keeps by name between operations.</summary>
		public StateStore gH() { return this.state; }

		public StateStore GetStateStore() { return this.state; }

		/// <summary>
		/// The value of a connection property (its name in any case): the value set on the connection, else the
		/// default of the provider's property table, else null.
		/// </summary>
		public string GetConnectionProperty(string name)
		{
			string value;
			if (name == null)
			{
				return null;
			}
			if (this.properties.TryGetValue(name, out value))
			{
				return value;
			}
			return Defaults().TryGetValue(name, out value) ? value : null;
		}

		/// <summary>Sets a connection property; the provider's own ones start with "_".</summary>
		public void SetConnectionProperty(string name, string value)
		{
			if (!this.properties.ContainsKey(name))
			{
				this.propertyNames.Add(name);
			}
			this.properties[name] = value;
		}

		/// <summary>The names of the properties set on the connection, in the order they were first set.</summary>
		public ItemList<string> ListConnectionPropertyNames()
		{
			return new ItemList<string>(this.propertyNames);
		}

		public bool GetBoolProperty(string name, bool fallback)
		{
			return StringUtil2.kd(this.GetConnectionProperty(name), fallback);
		}

		public int GetIntProperty(string name, int fallback)
		{
			return StringUtil2.kW(this.GetConnectionProperty(name), fallback);
		}

		/// <summary>The log verbosity (Verbosity, 1 when not set) and the log file (Logfile) of the connection.</summary>
		public int GetVerbosity()
		{
			return this.GetIntProperty("verbosity", 1);
		}

		public string GetLogFile()
		{
			return this.GetConnectionProperty("logfile");
		}

		/// <summary>The defaults of the provider's property table (19 texts a property: name, keyword, type, default, ...).</summary>
		private static Dictionary<string, string> Defaults()
		{
			if (defaults == null)
			{
				string[] table = SettingsBase.PropertyTable;
				Dictionary<string, string> found = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (int i = 0; i + 18 < table.Length; i += 19)
				{
					found[table[i]] = table[i + 3];
				}
				defaults = found;
			}
			return defaults;
		}
	}
}
