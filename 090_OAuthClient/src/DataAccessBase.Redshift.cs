// 087's RealDbDataAccessBase (SqlFunctions/RealDbDataAccessBase.cs), the members RedshiftMetadataConnector calls on its base
// under short names, and the dialect it builds its inserts with.
using System;
using System.Data;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.GetIndexes with ReadIndexInfo: the provider's Indexes collection (restricted by as many
		// names as its MetaDataCollections row takes), each row one ascending column; null when the provider has none.
		public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			Us();
			Y(string.Format("Invoking getIndexes({0}, {1}, {2})", catalog, schema, table), amf);
			int parts = -1;
			foreach (DataRow row in anr.GetSchema("MetaDataCollections").Rows)
			{
				if ("Indexes".Equals((string)row["CollectionName"], StringComparison.InvariantCultureIgnoreCase)) parts = (int)row["NumberOfIdentifierParts"];
			}
			if (parts <= 0)
			{
				Y("Success getIndexes. Count: <Empty>.", amf);
				return null;
			}
			string[] names = parts >= 3 ? new[] { catalog, schema, table } : parts == 2 ? new[] { schema, table } : new[] { table };
			RecordReader reader = new RecordReader(anr.GetSchema("INDEXES", names));
			ItemList<IndexInfo> indexes = new ItemList<IndexInfo>();
			while (reader.E())
			{
				indexes.Add(new IndexInfo(reader.q("table_catalog"), reader.q("table_schema"), reader.q("table_name"), reader.q("index_name"), reader.q("column_name"), true, true, 3, "A", 0, null));
			}
			Y("Success getIndexes. Count:" + indexes.Count, amf);
			return indexes.ToArray();
		}

		// 087's RealDbDataAccessBase.GetTempTableKeyword, under RedshiftMetadataConnector's name.
		public string Js(bool temporary) => GetTempKeyword(temporary);

		// 087's RealDbDataAccessBase.GetParameterDirection, under RedshiftMetadataConnector's name.
		protected internal int D(string mode) => GetParameterDirection(mode);
	}

	// 087's RedshiftDialect: its builds are those of the dialect 087's NpgsqlLegacyDialect hands out, EvdeFen.Sql's PostgreSQLDialect.
	internal sealed class RedshiftDialect : PostgreSQLDialect { }
}
