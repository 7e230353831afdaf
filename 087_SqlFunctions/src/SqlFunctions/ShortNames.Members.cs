namespace SqlFunctions
{
	// Small members that their callers name and the classes hold under another name or through their base.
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
	internal static partial class DataContextNames
	{
		public static void WriteMetaLog(this IDataContext context, string message, int level) { context.LogMessage(message, level, "MDUL", "SbMDUL"); }

		/// <summary>The same line through a host held as IProviderHost (CacheChecker's; every host is an engine connection).</summary>
		public static void WriteMetaLog(this IProviderHost host, string message, int level) { ((IDataContext)host).WriteMetaLog(message, level); }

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
	/// <summary>ColumnNode's names in the conditions and the distinct operator: its column name (GetColumnName: "*" for all), its table
	/// (GetTable2: whose alias the column equivalences compare), the expression it stands for (GetOriginalExpression: the criteria's literal or column
	/// expression, the left side of a WHERE term) and its order against another value (K, CompareValue, which both
	/// implementers hold).</summary>
	internal partial interface ColumnNode
	{
		int CompareValue(IComparableValue other, IQuerySettings settings);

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
			/// <summary>The names that the XML stream writer (SqlFunctions.XmlStreamsAndLogChannel) gives the repeat stack where XmlStreamAggregate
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

		public static string gl(object value) { return StringUtil2.gl(value); }
	}
}

namespace SqlFunctions
{
	/// <summary>The join plan's own names for its table of OR groups by column reference: a group put (Jy) and read (hM,
	/// GetGroups), the number of columns (GetGroupCount).</summary>
	internal partial class JoinPlan
	{
		public void Jy(ColumnReference column, OrGroup group) { this.AddOrReplace(column, group); }

		public OrGroup hM(ColumnReference column) { return this.GetValue(column); }

		public OrGroup GetGroups(ColumnReference column) { return this.GetValue(column); }

		public int GetGroupCount() { return this.Count; }
	}
}

namespace SqlFunctions
{
	internal partial class ColumnInfoCollection
	{
		/// <summary>Whether the list holds a column of that name (of any table), as GetColumnByName reads it after.</summary>
		public bool HasColumn(string column) { return this.GetColumnByName(column) != null; }
	}
}

namespace SqlFunctions
{
	internal partial class ConnectionTypeConverter
	{
		/// <summary>A value in the connection's text form (FormatObject, its only member of these parameters), as a string
		/// row set (mode 16, DbType.String) turns a probe into the form of its rows before the lookup (RowSet.ContainsRow).</summary>
		public object ConvertValue(object value) { return FormatObject(value); }

		/// <summary>How the type converter reads dates of the source: as before, as the source writes them, or as local time.
		/// ProviderConnection names the first two mX (its server rules, set up as CreateLegacy sets a converter up: no preferred
		/// formats) and Cp (its naming rules, set up as CreateFromOptions does).</summary>
		internal enum DateHandling
		{
			Legacy,
			Source,
			Local,
			mX = Legacy,
			Cp = Source
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The cache connection's options (its ProviderOptions, ConfigureSettings: the key connection properties, the
	/// allowed operations, whether it is a store of its own) and connection properties under the names of the cache status
	/// code.</summary>
	internal partial interface CacheConnection
	{
		SynchronizedHashtable GetConnectionProperties();

		ProviderOptions GetOptions() { return this.ConfigureSettings(); }

		SynchronizedHashtable GetProperties() { return this.GetConnectionProperties(); }
	}

	internal sealed partial class ProviderOptions
	{
		/// <summary>Whether the back end keeps transactions (the metadata storage refuses one that does not): UseQuotedIdentifiers,
		/// which ReplicationDataAccess reads SYS_SQLINFO's support_transaction into (089's twin: txSupport).</summary>
		public bool SupportsTransaction { get { return this.UseQuotedIdentifiers; } }
	}
}

namespace SqlFunctions
{
	/// <summary>What the script runner records on the markup parser when it parses a script (ParseScript(directory, file name,
	/// text, ...)), under the names of the keywords and errors that read it from an element: the script's file name A (kept in
	/// StringDataLabel; an error names its "File:"), its folder ecr (kept in PendingText: the working directory of an
	/// include), the line offset of the script text in the parsed document ecq (ExtraCounter: an error's line is the
	/// element's line less it), and the markup between two offsets i (GetCachedContent).</summary>
	internal sealed partial class MarkupParser2
	{
		internal string A { get { return this.StringDataLabel; } }

		internal string ecr { get { return this.PendingText; } }

		internal int ecq { get { return this.ExtraCounter; } }

		public string i(int start, int end) { return this.GetCachedContent(start, end); }
	}
}

namespace SqlFunctions
{
	internal static partial class DataTypeSizing
	{
		/// <summary>The SQL type name of a type code (the DataTypes collection's TypeName, a procedure parameter's type name:
		/// RedshiftMetadata passes RealDbDataAccessBase.GetTypeNameByCode where ResultReader passes gp).</summary>
		public static string gp(int dataType) { return RealDbDataAccessBase.GetTypeNameByCode(dataType); }
	}
}

namespace SqlFunctions
{
	internal abstract partial class RealDbDataAccessBase
	{
		/// <summary>The five texts as the MySQL and DB2 metadata read a foreign key into them (GetForeignColumns,
		/// GetForeignKeyInfo: the column, then the referenced catalog, schema, table and column, in the constructor's
		/// order), under the names their column builders read them by (D, s, T, g and Q in MySqlDataAccess).</summary>
		/// <summary>A data access as a bulk transfer: its ApplyColumnTypeChanges (BulkTransfer's Transfer).</summary>
		public ValidationResult Transfer(EvdeFen.Sql.IResultSet rows, EvdeFen.Sql.SqlTable table, ParseOptions options) { return this.ApplyColumnTypeChanges(rows, table, options); }

		public sealed partial class DataSourceDescriptor
		{
			public string ColumnName { get { return this.Name; } }

			public string ReferencedCatalog { get { return this.Description; } }

			public string ReferencedSchema { get { return this.ProviderName; } }

			public string ReferencedTable { get { return this.AssemblyName; } }

			public string ReferencedColumn { get { return this.FactoryType; } }

			public string D { get { return this.ColumnName; } }

			public string s { get { return this.ReferencedCatalog; } }

			public string T { get { return this.ReferencedSchema; } }

			public string g { get { return this.ReferencedTable; } }

			public string Q { get { return this.ReferencedColumn; } }
		}
	}
}

namespace SqlFunctions
{
	internal partial class ProviderConnection2
	{
		/// <summary>The row transformer that REPLICATE hands its cache executor: the ADO.NET connection that set itself on
		/// this one (SetSessionState) when it has a transform handler, or none.</summary>
		public ITransformListener GetRowTransformer() { return this.GetSessionState(); }

		/// <summary>The connection's cache options (the CacheOptions property, "Cache Options" of the Caching group), the
		/// first layer of REPLICATE's options.</summary>
		public string GetCacheOptions() { return this.GetConnectionProperty("CacheOptions"); }
	}
}
