/*
 * Gives a CSV source the data-access interface: catalog, schema, table, column, key, index and
 * procedure lookups, query preparation and execution, and connect and disconnect are all passed
 * unchanged to V, and its results are returned as they are. Supported statements are reported by a
 * capabilities object built on demand. Row mapping goes through a ResultSetProcessor that is made
 * once and then reused. The static constructor sets the property key strings that the rest of the
 * class reads.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class CsvDataAccess : RealDbDataAccess
	{
		/// <summary>
		/// A new capabilities object is built on every call, so changes a caller makes to the
		/// returned object do not carry over to later calls.
		/// </summary>
		public override ProviderCapabilities GetCache()
		{
			ProviderCapabilities rr = new ProviderCapabilities();
			rr.S = new string[] { "CREATE", "DROP", "ALTER", "INSERT", "BULKINSERT" };
			return rr;
		}

		public override string GetServerName()
		{
			return "CSVRealDbDataAccess";
		}

		public override CatalogInfo[] GetCatalogs()
		{
			return this.V.GetCatalogs();
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			return this.V.GetSchemas(catalog);
		}

		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			return this.V.GetTables(catalog, schema, table, tableTypes);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
		{
			// The column filter is passed on with the other arguments, as the driver's next access
			// may narrow the columns by it.
			return this.V.GetColumns(catalog, schema, table, column);
		}

		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int kind)
		{
			return this.V.GetForeignKeys(catalog, schema, table, kind);
		}

		public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			return this.V.GetPrimaryKeys(catalog, schema, table);
		}

		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return this.V.GetIndexes(catalog, schema, table);
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return this.V.GetProcedures(catalog, schema, procedure);
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return this.V.GetProcedureParameters(catalog, schema, procedure);
		}

		public override PreparedResult PrepareQuery(IDataStatement dataStatement)
		{
			return this.V.PrepareQuery(dataStatement);
		}

		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows)
		{
			return this.V.ExecuteQuery(statement, parameters, maxRows);
		}

		public override string ProviderName()
		{
			return "CSV";
		}

		protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
		{
			return null;
		}

		protected internal override AssemblyLoader CreateDialect(string catalog, string schema, KeyValueMap<string, string> properties)
		{
			return null;
		}

		protected internal override NameAndTypeNormalizer CreateSqlModifier()
		{
			return null;
		}

		public override object ConvertValue(object value, int sourceType, int targetType)
		{
			return null;
		}

		public override void Connect()
		{
			this.V.Connect();
		}

		public override void Disconnect()
		{
			this.V.Disconnect();
		}

		/// <summary>
		/// On the first call this creates the ResultSetProcessor, passing this instance to its
		/// constructor, and stores it in E. Later calls reuse that same processor for every row.
		/// </summary>
		public override ColumnDataResult MapRow(IResultSet resultSet, SqlTable table, ConnectionSettings settings)
		{
			if (E == null)
			{
				E = new ResultSetProcessor(this);
			}
			return E.MapRow(resultSet, table, settings);
		}

		/// <summary>
		/// Runs once, before the first instance is made or any static member is used, so the key
		/// names are already set when any method reads them.
		/// </summary>
		static CsvDataAccess()
		{
			B = "preferreddateformats";
			I = "filename";
			lockFlag = "_connection";
			N = "delimiter";
			T = "outputbom";
		}
	}
}
