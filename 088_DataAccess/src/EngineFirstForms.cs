using EvdeFen.Sql;

namespace DataAccess
{
	// The engine's IDataAccess also asks for a table's columns without a column name, and its IBatchOperationMgr
	// batches a parsed query alone (its first form): the driver's data accesses answer through their four-argument
	// GetColumns (every column), as ClusterDataAccessBase does, and its batch managers through their later form with
	// no data statement, as 089's managers do.
	internal abstract partial class DataAccessBase
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return GetColumns(catalog, schema, table, null); }
	}

	internal sealed partial class NullDataAccess
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return GetColumns(catalog, schema, table, null); }
	}

	partial class PseudoTableMetadataAccess
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return GetColumns(catalog, schema, table, null); }
	}

	internal sealed partial class RetryingDataAccess
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return GetColumns(catalog, schema, table, null); }
	}

	internal abstract partial class RealDbDataAccess
	{
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) { return GetColumns(catalog, schema, table, null); }
		public void AddBatch(SqlParser parser) { AddBatch(null, parser); }
		public void AddBatch(SqlParser parser, QueryParameterCollection parameters) { AddBatch(null, parser, parameters); }

		internal sealed partial class BatchOperationManager
		{
			public void AddBatch(SqlParser parser) { AddBatch(null, parser); }
			public void AddBatch(SqlParser parser, QueryParameterCollection parameters) { AddBatch(null, parser, parameters); }
		}
	}

	internal partial class BatchOperationManager
	{
		public void AddBatch(SqlParser parser) { AddBatch(null, parser); }
		public void AddBatch(SqlParser parser, QueryParameterCollection parameters) { AddBatch(null, parser, parameters); }
	}

	internal partial class LoggedBatchManager
	{
		public void AddBatch(SqlParser parser) { AddBatch(null, parser); }
		public void AddBatch(SqlParser parser, QueryParameterCollection parameters) { AddBatch(null, parser, parameters); }
	}
}
