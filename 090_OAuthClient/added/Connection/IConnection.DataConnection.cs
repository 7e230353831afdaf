// IConnection as the engine's data connection (EvdeFen.Sql.IDataConnection), as the pool
// (ConnectionPool.cs hands PooledConnections out as IDataConnection) and ProviderUtilities
// (ApplyConnectionAttributes) take it: the catalog and schema are the connection's Catalog and
// Schema properties; the metadata lists are those of the access the connection runs on (Uf);
// an engine option is the one set through SS; the functions registered here, then those of the
// process (FunctionRegistry), are resolved for every statement; the log goes to the connection's log (bU). The log sink j and the context
// values SB are the pool's names.
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class IConnection : IDataConnection
	{
		private readonly System.Collections.Generic.Dictionary<string, IFunction> functions = new System.Collections.Generic.Dictionary<string, IFunction>(System.StringComparer.OrdinalIgnoreCase);
		private IKeyValueSink logSink;

		public string GetCatalogName() { return this.GetConnectionProperty("Catalog"); }

		public string GetSchemaName() { return this.GetConnectionProperty("Schema"); }

		SqlFunctions.ItemList<string> IDataConnection.ListConnectionPropertyNames()
		{
			SqlFunctions.ItemList<string> names = new SqlFunctions.ItemList<string>();
			foreach (string name in this.ListConnectionPropertyNames())
			{
				names.Add(name);
			}
			return names;
		}

		public CatalogInfo[] GetCatalogs() { return this.Uf().GetCatalogs(); }

		public SchemaInfo[] GetSchemas(string catalog) { return this.Uf().GetSchemas(catalog); }

		public TableInfo[] GetTables(string catalog, string schema, string table) { return this.Uf().GetTables(catalog, schema, table, new string[] { "TABLE" }); }

		public TableInfo[] GetViews(string catalog, string schema, string view) { return this.Uf().GetTables(catalog, schema, view, new string[] { "VIEW" }); }

		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return this.Uf().GetColumns(catalog, schema, table); }

		public SpInfo[] GetProcedures(string catalog, string schema, string procedure) { return this.Uf().GetProcedures(catalog, schema, procedure); }

		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) { return this.Uf().GetProcedureParameters(catalog, schema, procedure); }

		public object GetDbOption(DbOptions option) { return this.LL(option); }

		public void RegisterFunction(IFunction function) { this.functions[function.GetName()] = function; }

		public IFunctionResolver GetFunctionResolver(SqlStatement statement) { return new FunctionTable(this.functions); }

		public ILogger GetLogger() { return new ConnectionLogger(this); }

		/// <summary>The functions registered on a connection, by name without case.</summary>
		private sealed class FunctionTable : IFunctionResolver
		{
			private readonly System.Collections.Generic.Dictionary<string, IFunction> functions;

			internal FunctionTable(System.Collections.Generic.Dictionary<string, IFunction> functions) { this.functions = functions; }

			public IFunction ResolveFunction(SqlFormulaColumn formula) { return this.Lookup(formula.GetColumnName(), 0, null); }

			public IFunction Lookup(string name, int searchOption, string resolvesFunctionBehavior)
			{
				IFunction function;
				return name != null && this.functions.TryGetValue(name, out function) ? function : FunctionRegistry.Find(name);
			}

			public void Register(IFunction function) { this.functions[function.GetName()] = function; }

			/// <summary>A registered function runs in the driver, never at the source.</summary>
			public bool IsServerSideFunction(SqlTable table, SqlFormulaColumn formula) { return false; }
		}

		/// <summary>The engine's log of the connection: each line goes to the connection's log (bU), within its verbosity.</summary>
		private sealed class ConnectionLogger : ILogger, LogLevelSource
		{
			private readonly IConnection connection;

			internal ConnectionLogger(IConnection connection) { this.connection = connection; }

			public string Name() { return "Connection"; }

			public int B() { return this.connection.GetVerbosity(); }

			public void Build(System.Text.StringBuilder s) { s.Append(this.Name()); }

			public bool IsEnabled(int level, ILogModule module) { return level <= this.connection.GetVerbosity(); }

			public void Log(int level, ILogModule module, string message, params object[] args) { this.connection.Log(level, module, message, args); }

			public void Log(int level, ILogModule module, byte[] message, int offset, int length) { this.Write(level, null, System.Text.Encoding.UTF8.GetString(message, offset, length)); }

			public void Log(int level, ILogModule module, System.Exception ex) { this.connection.LogException(ex, level); }

			public void Log(int logLevel, string code, string message) { this.Write(logLevel, code, message); }

			public void Log(int logLevel, string code, string message, string module, string subModule) { this.Write(logLevel, code, message); }

			public void Log(int logLevel, string code, byte[] message) { this.Write(logLevel, code, System.Text.Encoding.UTF8.GetString(message)); }

			public void Log(int logLevel, string code, byte[] message, string module, string subModule) { this.Log(logLevel, code, message); }

			public void Log(int logLevel, string code, byte[] message, int offset, int length) { this.Write(logLevel, code, System.Text.Encoding.UTF8.GetString(message, offset, length)); }

			public void Log(int logLevel, string code, byte[] message, int offset, int length, string module, string subModule) { this.Log(logLevel, code, message, offset, length); }

			public void Log(int logLevel, string code, string format, string[] args) { this.Write(logLevel, code, args == null || args.Length == 0 ? format : string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args)); }

			public void Log(int logLevel, string code, string format, string[] args, string module, string subModule) { this.Log(logLevel, code, format, args); }

			public void LogException(int verbosity, string code, System.Exception ex) { this.connection.LogException(ex, verbosity); }

			private void Write(int level, string code, string message) { this.connection.bU(string.IsNullOrEmpty(code) ? message : code + ": " + message, level); }
		}

		/// <summary>The log sink of the connection (the ADO connection's Log event); null removes it.</summary>
		public void j(IKeyValueSink sink) { this.logSink = sink; }

		/// <summary>Sets the context values of the connection (those of the pool).</summary>
		public void SB(HeaderCollection values)
		{
			if (values == null)
			{
				return;
			}
			foreach (System.Collections.DictionaryEntry entry in values)
			{
				this.q((string)entry.Key, entry.Value);
			}
		}
	}
}
