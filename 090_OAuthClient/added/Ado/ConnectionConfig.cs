// A "name=value" setting that RESTConnection.Config reads or sets, like 087's ConfigEntry:
// a setting without "=" only reads; a value in quotes loses its quotes; a [qualifier] after the
// name is taken off the name.
namespace OAuthClient
{
	internal sealed class ConnectionConfig
	{
		internal string Name = "";
		/// <summary>The value, or null when the setting only reads.</summary>
		internal string Value;

		internal ConnectionConfig(string setting)
		{
			if (string.IsNullOrEmpty(setting))
			{
				return;
			}
			int separator = setting.IndexOf('=');
			if (separator == -1)
			{
				this.Name = setting.Trim();
			}
			else
			{
				this.Name = setting.Substring(0, separator).Trim();
				string value = setting.Substring(separator + 1).Trim();
				if (value.StartsWith("\""))
				{
					int end = value.Length;
					if (end > 1 && value[end - 1] == '"')
					{
						end--;
					}
					value = value.Substring(1, end - 1);
				}
				this.Value = value;
			}
			int open = this.Name.IndexOf('[');
			if (open != -1)
			{
				int close = this.Name.IndexOf(']', open);
				if (close < 0)
				{
					close = this.Name.Length;
				}
				this.Name = this.Name.Substring(0, open) + (close == this.Name.Length ? "" : this.Name.Substring(close + 1));
			}
		}
	}

	/// <summary>A line of the connection's log: its level (1 the least detailed) and its text.</summary>
	public sealed class LogEventArgs : System.EventArgs
	{
		public LogEventArgs(int level, string message)
		{
			this.Level = level;
			this.Message = message;
		}

		public int Level { get; }

		public string Message { get; }
	}

	partial class ConnectionPool
	{
		/// <summary>The shared pool interface's acquire, with its properties taken as the driver's.</summary>
		EvdeFen.Sql.IDataConnection EvdeFen.Sql.IConnectionPool.Acquire(string name, string connectionString, SqlFunctions.SynchronizedHashtable properties)
		{
			return this.Acquire(name, connectionString, properties == null ? null : new HeaderCollection(properties));
		}
	}
}
