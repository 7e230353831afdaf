namespace DataAccess
{
	internal partial class ProviderConnection
	{
		/// <summary>The tables and views read with flags, as SchemaFileConnection lists them (087's H/w at the same step).</summary>
		public EvdeFen.Sql.TableInfo[] g(string catalog, string schema, string table, ReadFlags flags) { return GetTableInfos(catalog, schema, table, flags); }

		public EvdeFen.Sql.TableInfo[] l(string catalog, string schema, string table, ReadFlags flags) { return GetViewInfos(catalog, schema, table, flags); }

		/// <summary>The pool key that ProviderHelpers.ApplyConnectionProperties hands on: the connection string, as
		/// CreateHttpSettings sets it (SetConnectionPoolKey(BuildConnectionString())).</summary>
		public string iP() { return BuildConnectionString(); }

		/// <summary>Whether the connection is offline: SchemaFileConnection then skips the column script, as 087's twin
		/// skips it on vD, the same Offline setting (IsTelemetryDisabled there, IsOffline here).</summary>
		public bool ia() { return IsOffline(); }
	}

	internal partial interface IConnectionHost
	{
		/// <summary>The granted permission bits that SchemaFileConnection masks with LocalViewDdlFlag (ProviderConnection's
		/// GetConnectionId returns them; HasPermission tests the same bits).</summary>
		uint Hd() => GetConnectionId();
	}
}
