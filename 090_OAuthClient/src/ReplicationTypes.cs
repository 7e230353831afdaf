using System;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's BulkTransfer, the base of the cache writer (TableReplicator); the data accesses hand it out in CreateLogger/GetDialect.
	internal class ReplicationBase { }

	// 087's ValidationResult: the count of rows written and the last error.
	internal class ReplicationResult
	{
		public int Count;
		public Exception Error;
	}

	// 087's ColumnMapping: ajg the source column, y the destination column, d the mismatch flags (1 size, 2 type, 4 name), H HasOption.
	internal sealed class ColumnMatch
	{
		public ColumnInfo ajg, y;
		public int d;
		public ColumnMatch(ColumnInfo source, ColumnInfo destination, int mismatch) { ajg = source; y = destination; d = mismatch; }
		public bool H(int option) => (d & option) > 0;
	}

	// 087's ColumnInfoCollection calls in BulkCacheWriter: q removes a column, k finds its index, t replaces it.
	internal static class ColumnInfoCollectionEdits
	{
		public static void q(this ColumnInfoCollection columns, ColumnInfo column) => columns.o().Remove(column);
		public static int k(this ColumnInfoCollection columns, ColumnInfo column) => columns.o().IndexOf(column);
		public static void t(this ColumnInfoCollection columns, int index, ColumnInfo column) => columns.o()[index] = column;
	}
}
