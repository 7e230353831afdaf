namespace SqlFunctions
{
	// Small members that the knot's callers name and the classes hold under another name or through their base.
	internal abstract partial class ComparableList<T>
	{
		/// <summary>The items as an array (the metadata providers hand a list over as TableInfo[]).</summary>
		public T[] ToArray() { return this.items.ToArray(); }

		/// <summary>The names' order that the subclasses' CompareItems sort by (CompareNames).</summary>
		protected internal int r(string first, string second) { return this.CompareNames(first, second); }

		/// <summary>Whether the list is empty (a statement builds its select list only from a list that is not).</summary>
		public bool r() { return this.GetCount() == 0; }
	}

	internal partial class ComparerBackedMap<TKey, TValue>
	{
		/// <summary>The value of a key (the map's own get, which NullKeyMap's GetValue hides).</summary>
		protected TValue Lookup(TKey key) { return base.GetValue(key); }
	}
}

namespace SqlFunctions
{
	/// <summary>The names that the commands and the failover controller call on an engine connection (IDataContext): the
	/// metadata log line ("[id|Q-Id]\t[MDUL|SbMDUL] message", ProviderConnection2.WriteMetaLog's form, written through the
	/// interface's LogMessage; WriteLog is its other name), an error logged by the engine connection behind it
	/// (GetEngineMode), the source's date and time formats (xM) and an option's value (pN).</summary>
	internal static class DataContextNames
	{
		public static void WriteMetaLog(this IDataContext context, string message, int level) { context.LogMessage(message, level, "MDUL", "SbMDUL"); }

		public static void WriteLog(this IDataContext context, string message, int level) { context.WriteMetaLog(message, level); }

		public static void LogException(this IDataContext context, System.Exception exception, int level)
		{
			ProviderConnection2 engine = context.GetEngineMode();
			if (engine != null)
			{
				engine.LogException(exception, level);
			}
		}

		public static EvdeFen.Sql.SourceDataTimeFormats xM(this IDataContext context) { return context.GetTimeFormats(); }

		public static object pN(this IDataContext context, EvdeFen.Sql.DbOptions option) { return context.GetOption(option); }
	}
}

namespace SqlFunctions
{
	/// <summary>ColumnNode's names in the conditions and the distinct operator: its column name (CD: "*" for all), its table
	/// (CK: whose alias the column equivalences compare), the expression it stands for (CF: the criteria's literal or column
	/// expression, the left side of a WHERE term) and its order against another value (K, CompareValue, which both
	/// implementers hold).</summary>
	internal partial interface ColumnNode
	{
		int CompareValue(IComparableValue other, IQuerySettings settings);

		string CD() { return this.GetColumnName(); }

		EvdeFen.Sql.SqlTable CK() { return this.GetTable2(); }

		EvdeFen.Sql.SqlExpression CF() { return this.GetOriginalExpression(); }

		int K(ColumnNode other, IQuerySettings settings) { return this.CompareValue((IComparableValue)other, settings); }
	}
}

namespace SqlFunctions
{
	internal partial class ConnectionSettings
	{
		/// <summary>Query passthrough (the statement's own preparation, its table-valued-function route and the asterisk
		/// expansion are skipped when it is on).</summary>
		public bool qx() { return this.QueryPassthrough(); }
	}
}

namespace SqlFunctions
{
	internal partial class XmlStreamCore
	{
		public sealed partial class ElementStack
		{
			/// <summary>The names that the XML stream writer (SqlFunctions.8) gives the repeat stack where XmlStreamAggregate
			/// calls CountAt(Depth() - 2) and CurrentCount(): BV the count at a depth, e the depth, Y the current count.</summary>
			public int BV(int depth) { return this.CountAt(depth); }

			public int e() { return this.Depth(); }

			public int Y() { return this.CurrentCount(); }
		}
	}
}

namespace SqlFunctions
{
	internal partial class RowSet
	{
		/// <summary>The set's own names for its table: a key put with its value (the shared marker), its number of keys.</summary>
		public void Insert(IComparableValue key, object value) { this.AddOrReplace(key, value); }

		public int GetSize() { return this.Count; }
	}

	internal partial class TableInfoCollection
	{
		/// <summary>The tables as a list (the loaded tables are then read one by one).</summary>
		public ItemList<EvdeFen.Sql.TableInfo> f() { return this.GetItemList(); }
	}
}

namespace SqlFunctions
{
	partial class StringUtil
	{
		public static bool e(string text, int offset, string other, int otherOffset) { return StringUtil2.e(text, offset, other, otherOffset); }
	}
}
