using System;
using System.Collections.Generic;
using System.Data.Common;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The pool and session side of the data connection, called by ConnectionPool2, PooledConnection,
	/// BulkRowsManager, CacheConnectionManager and QueryResultState: the pool key (SO), the connection string with the engine options
	/// named in it (SS, LL), the context values shared by the connections of a pool (ContextValues, q), the driver-config-only
	/// mode (yH), the check of a connection taken from the pool (g), the schema folder (gf), the date formats (TL), and
	/// the stores of the session: the bulk-row tables (Tb/GetBulkRowsManager), the cache manager with its in-memory
	/// bulk store (Uh), which is also the access that the connection runs on (Uf), and the cache database's access (Lb).
	/// </summary>
	internal abstract partial class IConnection
	{
		/// <summary>The context values of the connection, by name (the pool copies them from its first connection to the others).</summary>
		internal VariableDictionary<string, object> ContextValues = new VariableDictionary<string, object>();

		private readonly ConnectionMode mode = new ConnectionMode();
		private readonly Dictionary<DbOptions, object> options = new Dictionary<DbOptions, object>();
		private BulkRowsManager bulkRows;
		private CacheConnectionManager cache;

		public ConnectionMode yH() { return this.mode; }

		/// <summary>The key of the pool the connection belongs to (ConnectionPool's: the connection string, with a hash of the extra properties); yP reads it back (ProviderUtilities passes it to the HTTP requests).</summary>
		public void SO(string poolKey)
		{
			this.poolKey = poolKey;
		}

		private string poolKey;

		public string yP() { return this.poolKey; }

		/// <summary>Sets the connection's properties from its connection string, and the engine options named there (names of DbOptions, without case).</summary>
		public void SS(string connectionString)
		{
			this.connectionString = connectionString;
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString ?? "";
			foreach (string key in builder.Keys)
			{
				this.SetConnectionProperty(key, Convert.ToString(builder[key]));
				DbOptions option;
				if (Enum.TryParse(key, true, out option))
				{
					this.options[option] = builder[key];
				}
			}
		}

		/// <summary>The value of an engine option, null when not set.</summary>
		public object LL(DbOptions option)
		{
			object value;
			return this.options.TryGetValue(option, out value) ? value : null;
		}

		/// <summary>Sets a context value.</summary>
		public void q(string name, object value) { this.ContextValues.S(name, value); }

		/// <summary>Checks a connection that the pool hands out again: a closed one is refused.</summary>
		public void g()
		{
			if (!this.H())
			{
				throw new MIRORELException("Connection", "The connection is closed.");
			}
		}

		/// <summary>The folder of the schema files (Location).</summary>
		public string gf() { return this.GetConnectionProperty("Location"); }

		/// <summary>The date, date-time and time formats of the source's values (DateTimeFormat, DateFormat, TimeFormat).</summary>
		public SourceDataTimeFormats TL()
		{
			return new SourceDataTimeFormats(this.GetConnectionProperty("DateTimeFormat"), this.GetConnectionProperty("DateFormat"), this.GetConnectionProperty("TimeFormat"));
		}

		/// <summary>The extra result columns that the driver declares for LastResultInfo; none here.</summary>
		public IColumnList gq() { return null; }

		public BulkRowsManager GetBulkRowsManager()
		{
			if (this.bulkRows == null)
			{
				this.bulkRows = new BulkRowsManager(this);
			}
			return this.bulkRows;
		}

		public BulkRowsManager Tb() { return this.GetBulkRowsManager(); }

		public CacheConnectionManager Uh()
		{
			if (this.cache == null)
			{
				this.cache = new CacheConnectionManager(this);
			}
			return this.cache;
		}

		/// <summary>The access the connection runs on: its data access chain (GetDataAccess).</summary>
		public IDataAccess Uf() { return this.GetDataAccess(); }

		/// <summary>The access of the cache database, null when the connection has none (no cache database is opened here): #CACHE tables then go to the bulk store.</summary>
		public IDataAccess Lb(bool create) { return null; }
	}

	/// <summary>The driver-config-only mode of a connection: the connection is not opened against the source (Y, set by nmK).</summary>
	internal sealed partial class ConnectionMode
	{
		private bool configOnly;

		public bool Y() { return this.configOnly; }

		public void nmK(bool value) { this.configOnly = value; }
	}

	/// <summary>The cache manager's name for its bulk store (src/CacheConnectionManager.cs got the word partial).</summary>
	internal partial class CacheConnectionManager
	{
		public BulkRowsStore P() { return this.GetBulkStore(); }
	}

	/// <summary>Makes the statements of a pooled connection (PooledConnection.GetSessionOptions); no caller asks it for a statement.</summary>
	internal sealed class QueryCommandFactory : StatementFactory
	{
	}

	/// <summary>The cache database connection of a connection (CacheConnectionManager): Connect opens it, Disconnect closes it.</summary>
	internal abstract class CacheConnection2
	{
		public abstract void Connect();

		public abstract void Disconnect();
	}

	/// <summary>The open cache database session of a connection (CacheConnectionManager): x ends it.</summary>
	internal abstract class SessionHandle
	{
		public abstract void x();
	}

	/// <summary>Whether a table exists in an access (g).</summary>
	internal static partial class ColumnDefinitionFactory
	{
		public static bool g(IDataAccess access, SqlTable table)
		{
			if (access is ITableLookup)
			{
				return ((ITableLookup)access).LookupTable(table) != null;
			}
			TableInfo[] tables = access.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			return tables != null && tables.Length > 0;
		}
	}
}
