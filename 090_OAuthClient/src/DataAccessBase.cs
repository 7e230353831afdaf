// 087's RealDbDataAccessBase (SqlFunctions/RealDbDataAccessBase.cs) and ReplicationDataAccess, under the names
// the subclasses here call (src/DataAccessBase.ShortNames.cs maps them): the settings, the names and the opening
// and closing of the cache database's connection (the type mappings and the query modifier are in TypeMapping.cs). The
// rest of 087's base (its statements, metadata readers and merges) is not held here.
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's ProviderOptions (the fields the built subclasses and this base set).
	internal partial class ConnectionSettings7
	{
		// 087's ProviderOptions.ExcludedColumns (the statement kinds).
		public string[] n;
		// 087's ProviderOptions.IncludeViews.
		public bool t;
		// 087's ProviderOptions.IsReadOnly.
		public bool app;
	}

	// 087's RealDbDataAccessBase.
	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.Capabilities.
		protected internal ConnectionSettings7 d;
		// 087's RealDbDataAccessBase.DataConnection.
		protected internal IDataConnection amo;
		// 087's RealDbDataAccessBase.Connection.
		public DbConnection anr;
		// 087's RealDbDataAccessBase.SqlDialect.
		protected internal ConnectionTarget anp;
		// 087's RealDbDataAccessBase.AutoCommit, OwnsConnection and StoreGmtDateTime.
		protected internal bool AutoCommit, OwnsConnection, amp;
		// 087's RealDbDataAccessBase.RebuildOptions.
		protected internal RebuildOptions BuildOptions;
		// 087's RealDbDataAccessBase.commandTimeout.
		protected internal int commandTimeout = 30;
		// 087's RealDbDataAccessBase.ErrorLogLevel, InfoLogLevel and DebugLogLevel.
		public static readonly int ame = 1, T = 2, amf = 5;

		// 087's RealDbDataAccessBase(IDataConnection).
		public DataAccessBase(IDataConnection connection)
		{
			amo = connection;
		}

		// 087's RealDbDataAccessBase.GetProviderName (abstract there: each subclass gives it under one of the two names).
		public virtual string GetProviderName() => ProviderName();
		public virtual string ProviderName() => throw new NotSupportedException(GetType().Name + " gives no provider name.");

		// 088's RealDbDataAccess.GetServerName, under the two names its subclasses override.
		public virtual string GetDataAccessName() => GetDriverName();
		public virtual string GetDriverName() => "RealDbDataAccess";

		// 088's RealDbDataAccess.IsSpecialColumn (a column type read as text).
		protected internal virtual bool IsUnsignedIntegerType(string typeName) => false;

		// 087's RealDbDataAccessBase.ConfigureSettings, under the names its subclasses override (GetDefaultSettings first).
		public virtual ConnectionSettings7 GetDefaultSettings() => GetCapabilities();
		public virtual ConnectionSettings7 GetCapabilities() => ConfigureCapabilities();
		public virtual ConnectionSettings7 ConfigureCapabilities() => GetConnectionOptions();
		public virtual ConnectionSettings7 GetConnectionOptions() => GetProviderOptions();
		public virtual ConnectionSettings7 GetProviderOptions() => GetOptions();
		public virtual ConnectionSettings7 GetOptions() => GetConnectionSettings();
		public virtual ConnectionSettings7 GetConnectionSettings()
		{
			if (d == null)
			{
				d = new ConnectionSettings7();
				d.n = new string[] { "CREATE", "ALTER", "DROP", "INSERT", "UPDATE", "DELETE", "MERGE", "BULKINSERT", "BULKUPDATE", "BULKDELETE", "ORDERBY", "LIMIT" };
			}
			return d;
		}

		// 087's RealDbDataAccessBase.CreateDialect (abstract there: each subclass gives it under one of these names or CreateConnection/GetProviderInfo, src/DataAccessBase.Slots.cs).
		protected internal virtual ConnectionTarget GetConnectionTarget(string provider, string connectionString, VariableDictionary<string, string> properties) => GetProviderType(provider, connectionString, properties);
		protected internal virtual ConnectionTarget GetProviderType(string provider, string connectionString, VariableDictionary<string, string> properties) => CreateProviderName(provider, connectionString, properties);
		protected internal virtual ConnectionTarget CreateProviderName(string provider, string connectionString, VariableDictionary<string, string> properties) => CreateConnection(provider, connectionString, properties);

		// 087's RealDbDataAccessBase.Connect.
		public virtual void Connect()
		{
			bool wasHeld = anr != null;
			try
			{
				Initialize(true);
			}
			catch (Exception ex)
			{
				N(ame, "Opening connection is failed. Error:", StringUtil2.wZ(ex));
				if (OwnsConnection && anr != null && !wasHeld)
				{
					try { anr.Close(); }
					catch (Exception) { }
					finally { anr = null; }
				}
				throw;
			}
		}

		// 087's RealDbDataAccessBase.OpenConnection, under the names its subclasses override (no cache settings or
		// cache-level connection are handed in here, so this access owns its connection).
		protected internal virtual void Initialize(bool connect) => InitializeSettings(connect);
		protected internal virtual void InitializeSettings(bool connect) => ApplyPragmas(connect);
		protected internal virtual void ApplyPragmas(bool connect) => ConfigureSession(connect);
		protected internal virtual void ConfigureSession(bool connect)
		{
			if (anr != null)
			{
				throw new Exception("The connection is opened.");
			}
			OwnsConnection = true;
			if (amo == null)
			{
				throw hL("IDataConnection must be set.");
			}
			commandTimeout = StringUtil2.kW(amo.GetConnectionProperty("commandtimeout"), 30);
			string provider = amo.GetConnectionProperty("providername");
			if (StringUtil2.Tk(provider))
			{
				provider = amo.GetConnectionProperty("cacheprovider");
			}
			string connectionString = amo.GetConnectionProperty("connectionstring");
			if (StringUtil2.Tk(connectionString))
			{
				connectionString = amo.GetConnectionProperty("cacheconnection");
			}
			anp = GetConnectionTarget(provider, connectionString, null);
			anr = anp.CreateConnection(connectionString);
			if (connect)
			{
				if (anr.State == ConnectionState.Closed)
				{
					try { anr.Open(); }
					catch (Exception ex) { throw ErrorFactory.q("EnsureConnection", "Connection open failed: {0}", ex, ex.Message); }
				}
				LogConnectionInfo();
				AutoCommit = true;
			}
			amr = CreateKeyFilter();
			BuildOptions = GetRebuildOptions();
			typeMappings = BuildTypeRegistry();
			amp = StringUtil2.kd(hh("storegmtdatetime"), false);
			N(ame, "The connection is open.");
		}

		// 087's RealDbDataAccessBase.CreateRebuildOptions, under the names its subclasses override.
		public virtual RebuildOptions GetRebuildOptions() => CreateRebuildOptions();
		public virtual RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions options = anp.TK();
			options.SetStoresLowercaseIdentifiers(StringUtil2.kd(hh("storeslowercaseidentifiers"), false));
			options.SetStoresUpperCaseIdentifiers(StringUtil2.kd(hh("storesuppercaseidentifiers"), false));
			return options;
		}

		// 087's RealDbDataAccessBase.Disconnect (no transaction is begun here).
		public virtual void Disconnect()
		{
			try
			{
				if (OwnsConnection && anr != null && anr.State != ConnectionState.Closed)
				{
					anr.Close();
					anr.Dispose();
				}
			}
			finally
			{
				anr = null;
			}
			N(ame, "The connection is closed.");
		}

		// 087's RealDbDataAccessBase.LogConnectionInfo.
		protected internal void LogConnectionInfo()
		{
			if (amo == null || amo.GetLogger() == null)
			{
				return;
			}
			try
			{
				DataTable info = anr.GetSchema("DataSourceInformation");
				a(amf, LogCategory.SqlCache.WithLabel(UA()), "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", string.Concat(info.Rows[0]["DataSourceProductName"]), string.Concat(info.Rows[0]["DataSourceProductVersion"]));
			}
			catch (Exception ex)
			{
				a(amf, LogCategory.SqlCache.WithLabel(UA()), "Failed to retrieve the driver's DataSourceInformation: " + StringUtil2.wZ(ex));
			}
		}

		// 087's RealDbDataAccessBase.LogMessage.
		public void N(int level, string message, params object[] args)
		{
			a(level, LogCategory.SqlCache.WithLabel(UA()), "[RealDB:" + GetProviderName() + "] " + message, args);
		}

		// 087's RealDbDataAccessBase.WriteLog.
		public void a(int level, ILogModule module, string message, params object[] args)
		{
			if (amo != null && amo.GetLogger() != null)
			{
				amo.GetLogger().Log(level, module, message, args);
			}
		}

		// 087's RealDbDataAccessBase.GetUserConnectionId.
		public string UA() => hh("userconnectionid") ?? "";

		// 087's RealDbDataAccessBase.GetConnectionProperty.
		protected internal string hh(string name) => amo?.GetConnectionProperty(name);

		// 087's RealDbDataAccessBase.CreateException.
		protected internal Exception hL(string message) => ErrorFactory.Y(GetProviderName() + "DataAccess", message);
	}

	// 087's ReplicationDataAccess: the access to a CData driver's cache database, its provider named by the connection
	// (its reading of the driver's sys_sqlinfo and sys_tabletypes when the connection opens waits on the base's statements).
	internal partial class DataAccessBase4 : DataAccessBase
	{
		// 087's ReplicationDataAccess(IDataConnection).
		public DataAccessBase4(IDataConnection connection) : base(connection) { }

		// 087's ReplicationDataAccess.GetProviderName.
		public override string ProviderName()
		{
			string provider = hh("providername");
			return StringUtil2.Tk(provider) ? "CDataDriver" : provider;
		}

		// 087's ReplicationDataAccess.ConfigureSettings.
		public override ConnectionSettings7 GetConnectionSettings()
		{
			ConnectionSettings7 settings = base.GetConnectionSettings();
			settings.t = true;
			return settings;
		}

		// 087's ReplicationDataAccess.CreateQueryModifier.
		protected internal override QueryVisitor CreateQueryVisitor() => new QueryVisitor(this, true, true);

		// 087's ReplicationDataAccess.CreateDialect.
		protected internal override ConnectionTarget CreateProviderName(string provider, string connectionString, VariableDictionary<string, string> properties) => ConnectionTarget.B(provider);
	}
}
