namespace DataAccess
{
	/// <summary>
	/// The engine's errors by code ("SqlException", "Column Ambiguous Exception", ...) with their message's arguments put
	/// in, as the rewriters and the table-valued functions throw them: ErrorFactory.Y under the name they call.
	/// </summary>
	internal static partial class SqlErrors
	{
		public static ProviderException a(string code, string message, params object[] args) { return ErrorFactory.Y(code, message, args); }
	}
}

namespace DataAccess
{
	/// <summary>
	/// The quoting helpers under the short names the rewriters and back-ends call: i a name escaped for the quotes it is put
	/// between (a close quote doubled: AppendQuoted and the UPDATE key clause put it in [ ]), Unquote a name without the
	/// rebuild options' quotes; 087's QuoteHelper.d and QuoteHelper.Unquote.
	/// </summary>
	internal static partial class IdentifierQuoter
	{
		public static string i(string name, string open, string close) { return SqlFunctions.QuoteHelper.d(name, open, close); }

		public static string Unquote(string name, EvdeFen.Sql.RebuildOptions options) { return SqlFunctions.QuoteHelper.Unquote(name, options); }
	}
}

namespace DataAccess
{
	/// <summary>
	/// The cache's column definitions and table test under the names the cache writers call (CacheTableSynchronizer,
	/// TableHelper, KafkaAccess, TeradataDataAccess; DataStatementBase, BulkRowsTable; SyncStatusManager): b,
	/// ToColumnDefinition and CreateDefinition CreateColumnDefinition (a column's definition from its metadata), U
	/// TableExists, o RenameTable ("rename the actual table") (src/ColumnDefinitionFactory.cs).
	/// </summary>
	internal partial class ColumnDefinitionFactory
	{
		public static EvdeFen.Sql.SqlColumnDefinition b(EvdeFen.Sql.ColumnInfo column) { return CreateColumnDefinition(column); }

		public static EvdeFen.Sql.SqlColumnDefinition ToColumnDefinition(EvdeFen.Sql.ColumnInfo column) { return CreateColumnDefinition(column); }

		public static EvdeFen.Sql.SqlColumnDefinition CreateDefinition(EvdeFen.Sql.ColumnInfo column) { return CreateColumnDefinition(column); }

		public static bool U(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlTable table) { return TableExists(dataAccess, table); }

		public static void o(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlTable newTable) { RenameTable(dataAccess, table, newTable); }
	}
}

namespace DataAccess
{
	/// <summary>The collected foreign keys under the name ProviderConnection reads them by (J: GetItems; src/ForeignKeyCollector.cs).</summary>
	internal partial class ForeignKeyCollector
	{
		public EvdeFen.Sql.ForeignKeyInfo[] J() { return GetItems(); }
	}
}

namespace DataAccess
{
	// The clock's and the sizes' names that the statements, the request validator and SQL Server's metadata call:
	// UtcMillis the time in Unix milliseconds (UnixTimeMillis), ArrayCopy a range of an array copied (CopyArray),
	// GetPrecision the precision-style size of a length (q, as GetDefaultPrecision).
	internal sealed partial class Clock
	{
		internal static long UtcMillis() { return UnixTimeMillis(); }
		internal static void ArrayCopy(System.Array source, int sourceIndex, System.Array target, int targetIndex, int length) { CopyArray(source, sourceIndex, target, targetIndex, length); }
	}

	internal static partial class ColumnSizing
	{
		public static int GetPrecision(int dataType, int length) { return q(dataType, length); }
	}
}
