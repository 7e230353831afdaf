/*
 * Exposes a data provider that hands every catalog, schema, table, column, key, index and
 * procedure lookup, along with query preparation, execution, connect and disconnect, straight to
 * the object held in StoreValueAsCaseSensitive and returns its result unchanged. Column type
 * changes go instead to a CsvQueryExecutor that is built from this provider on first use and then
 * reused. The connection string, dialect, query modifier and value conversion overrides each
 * return null. The static constructor fills in lowercase key names for settings such as the file
 * name and delimiter.
 */
using EvdeFen.Sql;
using System.Data.Common;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions
{
	internal partial class CsvDataProvider : RealDbDataAccessBase
	{
		/// <summary>
		/// Builds fresh options on each call. Only ExcludedColumns is set, to five statement
		/// keywords, so every other setting keeps its ProviderOptions default.
		/// </summary>
		public override ProviderOptions ConfigureSettings()
		{
			ProviderOptions options = new ProviderOptions();
			options.ExcludedColumns = new string[]
			{
				"CREATE",
				"DROP",
				"ALTER",
				"INSERT",
				"BULKINSERT"
			};
			return options;
		}
		/// <summary>
		/// This and each forwarding override below pass their arguments unchanged.
		/// StoreValueAsCaseSensitive must therefore be set before any of them runs, or a
		/// NullReferenceException follows.
		/// </summary>
		public override CatalogInfo[] GetCatalogs()
		{
			return this.StoreValueAsCaseSensitive.GetCatalogs();
		}
		public override SchemaInfo[] GetSchemas(string catalog)
		{
			return this.StoreValueAsCaseSensitive.GetSchemas(catalog);
		}
		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			return this.StoreValueAsCaseSensitive.GetTables(catalog, schema, table, tableTypes);
		}
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			return this.StoreValueAsCaseSensitive.GetColumns(catalog, schema, table);
		}
		public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
		{
			return this.StoreValueAsCaseSensitive.GetForeignKeys(catalog, schema, table, keyType);
		}
		public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return this.StoreValueAsCaseSensitive.GetIndexes(catalog, schema, table);
		}
		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return this.StoreValueAsCaseSensitive.GetProcedures(catalog, schema, procedure);
		}
		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return this.StoreValueAsCaseSensitive.GetProcedureParameters(catalog, schema, procedure);
		}
		public override PreparedResult PrepareQuery(IDataStatement statement)
		{
			return this.StoreValueAsCaseSensitive.PrepareQuery(statement);
		}
		public override IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows)
		{
			return this.StoreValueAsCaseSensitive.ExecuteQuery(statement, parameters, maxRows);
		}
		protected internal override string GetProviderName()
		{
			return "CSV";
		}
		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties)
		{
			return null;
		}
		protected internal override DataProvider CreateDialect(string name, string version, TypedHashtable<string, string> properties)
		{
			return null;
		}
		protected internal override CatalogSchemaModifier CreateQueryModifier()
		{
			return null;
		}
		protected internal override object ConvertValue(object value, int tableIndex, int columnIndex)
		{
			return null;
		}
		public override void Connect()
		{
			this.StoreValueAsCaseSensitive.Connect();
		}
		public override void Disconnect()
		{
			this.StoreValueAsCaseSensitive.Disconnect();
		}
		public override ValidationResult ApplyColumnTypeChanges(IResultSet activeDataSource, SqlTable requestedTable, ParseOptions source)
		{
			// The executor is created on the first call and kept in queryExecutor, so later calls
			// share one executor bound to this provider.
			if (this.queryExecutor == null)
			{
				this.queryExecutor = new CsvQueryExecutor(this);
			}
			return this.queryExecutor.ApplyColumnTypeChanges(activeDataSource, requestedTable, source);
		}
		static CsvDataProvider()
		{
			// These keys are plain lowercase strings. They are assigned once, before any member of
			// the type is first used.
			CsvDataProvider.PreferredDateFormatsKey = "preferreddateformats";
			CsvDataProvider.FileNameKey = "filename";
			CsvDataProvider.ConnectionKey = "_connection";
			CsvDataProvider.DelimiterKey = "delimiter";
			CsvDataProvider.OutputBomKey = "outputbom";
		}
	}
}
