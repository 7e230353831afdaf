namespace SqlFunctions
{
	/// <summary>
	/// JsonNestedRowReader's fields and constructor, which its file lacks, like the in-build twin 090's JsonStreamIndexed
	/// (same handlers, same calls at the same places): valuePath and alternatePath are the row and id paths (RowPath,
	/// IdPath), hasTrailingIndex/hasInnerIndex the bracketed and indexed value names (HasBracketedColumns,
	/// HasIndexedColumns), trackIndexes builds the id columns (BuildRelations), indexMode their mode (RelationMode: 2
	/// relational, 1 flattened documents, 0 none), indexName the id column (IdColumn, "_id"), outerPrefix the parent table
	/// name (tableName), rootLength the parent path's length (basePathLength), pathSeparator the separator of generated
	/// names (separator, ":"), indexCounters/indexColumnNames/pathSlots the counters, their column names and each row path's
	/// slot (idCounters, idColumnNames, pathIndexes), outerValueOrdinal the id column's ordinal (idColumnIndex).
	/// </summary>
	internal partial class JsonNestedRowReader
	{
		// 090's JsonStreamIndexed.HasBracketedColumns
		protected internal bool hasTrailingIndex;

		// 090's JsonStreamIndexed.HasIndexedColumns
		protected internal bool hasInnerIndex;

		// 090's JsonStreamIndexed.RowPath
		protected internal XPathBuilder valuePath;

		// 090's JsonStreamIndexed.IdPath
		protected internal XPathBuilder alternatePath;

		// 090's JsonStreamIndexed.BuildRelations
		protected internal bool trackIndexes;

		// 090's JsonStreamIndexed.tableName
		private string outerPrefix;

		// 090's JsonStreamIndexed.RelationMode
		protected internal int indexMode;

		// 090's JsonStreamIndexed.IdColumn
		protected internal string indexName = "_id";

		// 090's JsonStreamIndexed.basePathLength
		private int rootLength = -1;

		// 090's JsonStreamIndexed.separator
		private string pathSeparator = ":";

		// 090's JsonStreamIndexed.idCounters
		private int[] indexCounters = new int[12];

		// 090's JsonStreamIndexed.idColumnNames
		private string[] indexColumnNames = new string[12];

		// 090's JsonStreamIndexed.pathIndexes
		private TypedHashtable<string, int> pathSlots = new TypedHashtable<string, int>();

		// 090's JsonStreamIndexed.idColumnIndex
		private int outerValueOrdinal = -1;

		// 090's JsonStreamIndexed(context): the two paths over the base's string pool
		public JsonNestedRowReader(ConnectionProperties context) : base(context)
		{
			valuePath = new XPathBuilder(Options);
			alternatePath = new XPathBuilder(Options);
		}
	}

	/// <summary>JsonNestedRowReader's names of the value builder (090's OutputFlattener at the same places).</summary>
	internal static class OutputNodeBuilderRowNames
	{
		// 090's ValueBuilder.GetColumnIndex
		public static SynchronizedHashtable w(this OutputNodeBuilder builder) { return builder.GetColumnMap(); }

		// 090's ValueBuilder.HasPendingRows
		public static bool Q(this OutputNodeBuilder builder) { return builder.HasPendingRows(); }

		// 090's ValueBuilder.DequeueRow
		public static ObjectList a(this OutputNodeBuilder builder) { return builder.DequeueRow(); }

		// 090's ValueBuilder.AddNamedValue
		public static void i(this OutputNodeBuilder builder, string path, string columnName, string value) { builder.AddColumnValue(path, columnName, value); }

		// 090's ValueBuilder.ExitPathWithRow
		public static void L(this OutputNodeBuilder builder) { builder.ForcePopPath(); }
	}

	internal static class PacketSinkRowNames
	{
		// 090's ItemSink.zy: hands the row on (IPacketSink's only member)
		public static void E(this IPacketSink sink, ConnectionProperties properties) { sink.Send(properties); }
	}

	// DataRow2's names as JsonNestedRowReader calls them: JsonNestedRowReader holds back a row's values
	internal partial interface DataRow2
	{
		System.Collections.ArrayList gR() { return this.GetValueList(); }

		System.Collections.ArrayList GetValueList();
	}
}

namespace SqlFunctions
{
	/// <summary>
	/// The names under which JsonStreamIndexed (its subclass) reads JsonNestedRowReader's fields, as 090's JsonStreamFlatten2
	/// reads its base JsonStreamIndexed's at the same places: Q the bracketed value names (HasBracketedColumns), j the
	/// indexed ones (HasIndexedColumns), e the row path (RowPath), cxz the id path (IdPath).
	/// </summary>
	internal partial class JsonNestedRowReader
	{
		// 090's JsonStreamIndexed.HasBracketedColumns (hasTrailingIndex)
		protected internal bool Q { get { return hasTrailingIndex; } }

		// 090's JsonStreamIndexed.HasIndexedColumns (hasInnerIndex)
		protected internal bool j { get { return hasInnerIndex; } }

		// 090's JsonStreamIndexed.RowPath (valuePath)
		protected internal XPathBuilder e { get { return valuePath; } }

		// 090's JsonStreamIndexed.IdPath (alternatePath)
		protected internal XPathBuilder cxz { get { return alternatePath; } }
	}
}
