/*
 * Answers metadata requests by passing them straight to a ProviderConnection: columns, procedure
 * parameters, tables, views, and the default catalog and schema. Every member is virtual, so
 * CachedMetadataProvider2 can place caches in front of the column and parameter lookups.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal class MetadataProvider : IDataMetadata
	{
		private readonly ProviderConnection connection;

		public MetadataProvider(ProviderConnection connection)
		{
			this.connection = connection;
		}

		public virtual EvdeFen.Sql.ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table)
		{
			return connection.GetColumns(catalog, schema, table);
		}

		public virtual SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure)
		{
			// Procedure parameter queries always use this fixed set of flags.
			ZoneFlags flags = new ZoneFlags();
			flags.Open = false;
			flags.Valid = true;
			flags.Local = true;
			flags.Shared = true;
			flags.Remote = false;
			return connection.QueryProcedureParameters(catalog, schema, procedure, flags);
		}

		public virtual TableInfo[] GetTableMetadata(string catalog, string schema, string table)
		{
			// Table and view listings are both called with the false option, and the results are
			// copied into arrays.
			return connection.ListTablesWithOptions(catalog, schema, table, false).ToArray();
		}

		public virtual TableInfo[] GetViewMetadata(string catalog, string schema, string view)
		{
			return connection.ListViewsWithOptions(catalog, schema, view, false).ToArray();
		}

		public virtual string GetDefaultCatalog()
		{
			return connection.GetCatalogName();
		}

		public virtual string GetDefaultSchema()
		{
			return connection.GetSchemaName();
		}
	}
}
