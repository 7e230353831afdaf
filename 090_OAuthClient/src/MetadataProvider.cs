/*
 * Forwards every metadata request to the IConnection given at construction. All members are
 * virtual, and CachingMetadataProvider overrides the column and procedure-parameter lookups. The
 * default catalog and schema are the connection's current names.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal class MetadataProvider : IDataMetadata {
		private readonly IConnection connection;

		public MetadataProvider(IConnection connection) {
			this.connection = connection;
		}

		public virtual ColumnInfo[] GetColumnMetadata(String catalog, String schema, String table) {
			return connection.GetColumns(catalog, schema, table);
		}

		public virtual SpParameterInfo[] GetProcedureParameterMetadata(String catalog, String schema, String procedure) {
			// The same five ProcedureParameterOptions flag values are used for every call.
			ProcedureParameterOptions options = new ProcedureParameterOptions();
			options.U = false;
			options.V = true;
			options.j = true;
			options.A = true;
			options.i = false;
			return connection.LL(catalog, schema, procedure, options);
		}

		public virtual TableInfo[] GetTableMetadata(String catalog, String schema, String table) {
			// Table and view lookups pass false as the fourth argument and return what V() yields
			// on the result.
			return connection.F(catalog, schema, table, false).V();
		}

		public virtual TableInfo[] GetViewMetadata(String catalog, String schema, String view) {
			return connection.D(catalog, schema, view, false).V();
		}

		public virtual String GetDefaultCatalog() {
			return connection.GetCatalogName();
		}

		public virtual String GetDefaultSchema() {
			return connection.GetSchemaName();
		}
	}
}
