/*
 * Memoises column and procedure-parameter metadata from MetadataProvider. Each is keyed by
 * MetadataContainer.E(catalog, schema, name), so a key reaches the connection only once per
 * provider instance. Table, view and default-name lookups are not overridden and go straight
 * through. The two caches take no lock.
 */
using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class CachingMetadataProvider : MetadataProvider {
		private readonly VariableDictionary<String, ColumnInfoCollection> columnCache;

		private readonly VariableDictionary<String, SpParameterInfo[]> parameterCache;

		public CachingMetadataProvider(IConnection connection) : base(connection) {
			columnCache = new VariableDictionary<String, ColumnInfoCollection>();
			parameterCache = new VariableDictionary<String, SpParameterInfo[]>();
		}

		public override ColumnInfo[] GetColumnMetadata(String catalog, String schema, String table) {
			String str = MetadataContainer.E(catalog, schema, table);
			if (columnCache.ContainsKey(str)) {
				// Cached columns are stored as a ColumnInfoCollection and handed back as an array
				// through GetColumnArray.
				return columnCache.N(str).GetColumnArray();
			}
			else {
				ColumnInfo[] columnMetadata = base.GetColumnMetadata(catalog, schema, table);
				// The result is stored before it is returned, so later calls with the same three
				// names skip the base lookup.
				columnCache.S(str, new ColumnInfoCollection(columnMetadata));
				return columnMetadata;
			}
		}

		public override SpParameterInfo[] GetProcedureParameterMetadata(String catalog, String schema, String procedure) {
			String str = MetadataContainer.E(catalog, schema, procedure);
			if (parameterCache.ContainsKey(str)) {
				return parameterCache.N(str);
			}
			else {
				SpParameterInfo[] procedureParameterMetadata = base.GetProcedureParameterMetadata(catalog, schema, procedure);
				parameterCache.S(str, procedureParameterMetadata);
				return procedureParameterMetadata;
			}
		}
	}
}
