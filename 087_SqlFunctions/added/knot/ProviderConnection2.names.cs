namespace SqlFunctions
{
	/// <summary>The names that the commands and metadata code use for ProviderConnection2's members, one line each.</summary>
	internal partial class ProviderConnection2
	{
		public bool yl(EvdeFen.Sql.DbOptions option, bool defaultValue) { return this.GetBoolOptionFor(option, defaultValue); }

		public bool Cu(EvdeFen.Sql.DbOptions option) { return this.GetBoolOptionFor(option, false); }

		public bool yI(string name, bool defaultValue) { return this.GetBoolOption(name, defaultValue); }

		public string CY(EvdeFen.Sql.DbOptions option) { return this.GetStringOption(option, null); }

		public BulkRowsTable xh() { return this.GetSettings(); }

		public string GetConnectionId() { return this.GetUserConnectionId(); }

		public void l(string message, int level, string category, string detail) { this.LogMessage(message, level, category, detail); }

		public DataTypeDescriptor vk() { return this.GetMetadataAdapter(); }

		public ResultContext Mo() { return this.GetEvaluator(); }

		public CacheConnection GetCacheConnection(bool readOnly) { return this.CreateTransaction(readOnly); }

		/// <summary>The tables and the views of the source as metadata lists (ReplicateCommand's names for GetTables/GetViews).</summary>
		public TableInfoCollection ListTables(string catalog, string schema, string table) { return new TableInfoCollection(this.GetTables(catalog, schema, table)); }

		public TableInfoCollection ListViews(string catalog, string schema, string table) { return new TableInfoCollection(this.GetViews(catalog, schema, table)); }

		/// <summary>The folder of the schema files.</summary>
		public string lB() { return this.GetLocation(); }

		public bool IsOptionSet(EvdeFen.Sql.DbOptions option) { return this.GetBoolOptionFor(option, false); }

		/// <summary>Whether the connection may run an operation of the given CacheOperations flag.</summary>
		public bool CL(uint operation) { return this.HasPermission(operation); }
	}
}
