/*
 * Puts per-instance caches in front of MetadataProvider, so column and procedure-parameter lookups
 * reach the connection once per key built by SchemaCache2.BuildKey from catalog, schema and name.
 * Entries are never removed, so later schema changes are not seen through this instance.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class CachedMetadataProvider2 : MetadataProvider
	{
		private readonly KeyValueMap<string, ColumnInfoCollection> columnCache;

		private readonly KeyValueMap<string, SpParameterInfo[]> parameterCache;

		public CachedMetadataProvider2(ProviderConnection connection)
			: base(connection)
		{
			columnCache = new KeyValueMap<string, ColumnInfoCollection>();
			parameterCache = new KeyValueMap<string, SpParameterInfo[]>();
		}

		public override EvdeFen.Sql.ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table)
		{
			string key = SchemaCache2.BuildKey(catalog, schema, table);
			if (columnCache.ContainsKey(key))
			{
				// GetCount on ColumnInfoCollection returns its items as a ColumnInfo array.
				return columnCache.Get(key).GetCount();
			}
			EvdeFen.Sql.ColumnInfo[] columnMetadata = base.GetColumnMetadata(catalog, schema, table);
			// Columns are stored wrapped in a collection, while this first caller gets the raw
			// array back.
			columnCache.Put(key, new ColumnInfoCollection(columnMetadata));
			return columnMetadata;
		}

		public override SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure)
		{
			string key = SchemaCache2.BuildKey(catalog, schema, procedure);
			if (parameterCache.ContainsKey(key))
			{
				return parameterCache.Get(key);
			}
			SpParameterInfo[] procedureParameterMetadata = base.GetProcedureParameterMetadata(catalog, schema, procedure);
			parameterCache.Put(key, procedureParameterMetadata);
			return procedureParameterMetadata;
		}
	}
}
