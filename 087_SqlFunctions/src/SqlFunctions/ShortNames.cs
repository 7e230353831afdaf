namespace SqlFunctions
{
	// One-line maps of the short names that callers use for members that these classes hold under other names.
	internal partial class ColumnTypeInfo
	{
		/// <summary>The text after a literal of the type (the cache dialects set it beside Prefix).</summary>
		public string all { get { return this.Suffix; } set { this.Suffix = value; } }
	}

	internal abstract partial class RealDbDataAccessBase
	{
		/// <summary>The connection id that the cache's log lines start with ("[id|Q-Id]"), under the names the data accesses call.</summary>
		public string Mt() { return this.GetUserConnectionId(); }

		public string GetConnectionTag() { return this.GetUserConnectionId(); }

		public string GetLogId() { return this.GetUserConnectionId(); }

		public string GetLogSource() { return this.GetUserConnectionId(); }

		public string GetSessionId() { return this.GetUserConnectionId(); }

		public string GetDisplayName() { return this.GetUserConnectionId(); }

		/// <summary>The conversion flag that a bulk copy into the cache adds (ConversionFlag4), as 088's twin names it flagFour.</summary>
		public static int akb { get { return ConversionFlag4; } }

		// The lock modes of LockTables (bits: MySQL and PostgreSQL write READ/SHARE for the first, WRITE/ACCESS EXCLUSIVE
		// for the second); the metadata storages lock the tables they create for writing.
		public static readonly int aki = 1;

		public static readonly int akj = 2;

		public static readonly int DefaultLockMode = akj;

		/// <summary>SQL Server's names for the lock modes above: HOLDLOCK for the shared one, TABLOCKX for the exclusive one.</summary>
		public static readonly int SharedLockFlag = aki;

		public static readonly int ExclusiveLockFlag = akj;

		// What CompareVersion tells of a change-tracking version: not usable (read the table again), within the tracked
		// range (read the changes since), the current one (nothing to read).
		public static readonly int akl = 0;

		public static readonly int akk = 1;

		public static readonly int akm = 2;
	}
}

namespace SqlFunctions
{
	internal abstract partial class MetaCache
	{
		/// <summary>The logger and the connection under the names that the metadata storages use.</summary>
		protected internal EvdeFen.Sql.ILogger log { get { return this.m_logger; } }

		protected internal IDataContext conn { get { return this.m_context; } }

		/// <summary>The catalog and schema that a metadata query names (GetQueryCatalog/GetQuerySchema, which nothing else calls):
		/// the metadata storage keys its status rows by them.</summary>
		protected internal string ProcCat(string catalog) { return this.GetQueryCatalog(catalog); }

		protected internal string ProcSchema(string schema) { return this.GetQuerySchema(schema); }

		/// <summary>The table types that a listing takes when it names none: all those of the connection.</summary>
		protected internal ItemList<string> defaultTableTypes { get { return this.m_allTableTypes; } }

		/// <summary>Whether the connection shows more than one catalog (schema): when it does not, a metadata storage keeps only
		/// the rows of the catalog (schema) asked for.</summary>
		protected internal bool showCatalogHierarchy { get { return this.m_supportsMultipleCatalogs; } }

		protected internal bool showSchemaHierarchy { get { return this.m_supportsMultipleSchemas; } }
	}

	internal sealed partial class ExceptionFormatter
	{
		public static string H(System.Exception ex) { return GetMessage(ex); }

		public static string Format(System.Exception ex) { return GetMessage(ex); }

		/// <summary>A result's code and text as a markup reader reports them (GetErrorCode, GetErrorMessage).</summary>
		public int GetCode() { return this.GetErrorCode(); }

		public string GetText() { return this.GetErrorMessage(); }
	}

	partial class StringUtil
	{
		public static string QA(System.Exception ex) { return StringUtil2.QA(ex); }

		public static bool ge(string s) { return StringUtil2.ge(s); }

		public static bool ch(string a, string b) { return StringUtil2.ch(a, b); }
	}
}

namespace SqlFunctions
{
	internal sealed partial class ConfigAttribute
	{
		/// <summary>The attribute's value and name under the names that the keywords and feed parsers use.</summary>
		public string k() { return this.GetValue(); }

		public string f() { return this.GetName(); }

		/// <summary>The attribute's prefix ("other" for the other:name attributes that the info keyword keeps).</summary>
		public string Q() { return this.GetPrefix(); }

		internal string G { get { return this.name; } }

		internal string ebq { get { return this.value; } }
	}

	internal partial class ParentList
	{
		public int X() { return this.GetCount(); }

		public object k(int index) { return this.ItemAt(index); }

		/// <summary>The parents of another item added (AddItems), as a copy of an item takes its source's.</summary>
		public void b(System.Collections.ICollection values) { this.AddItems(values); }
	}
}

namespace SqlFunctions
{
	/// <summary>The aggregate names under the names that AggregateNode compares with: S COUNT, u COUNT_BIG, Y AVG, n VAR (sample
	/// variance), t VARP (population variance), v STDEV (sample), e STDEVP (population), K MIN, B MAX, J SUM, i MEDIAN (the
	/// aggregate that collects its values).</summary>
	internal abstract partial class CountMarker
	{
		public static string S { get { return CountName; } }
		public static string u { get { return CountBigName; } }
		public static string Y { get { return AvgName; } }
		public static string n { get { return VarName; } }
		public static string t { get { return VarpName; } }
		public static string v { get { return StdevName; } }
		public static string e { get { return StdevpName; } }
		public static string K { get { return MinName; } }
		public static string B { get { return MaxName; } }
		public static string J { get { return SumName; } }
		public static string i { get { return MedianName; } }
	}
}

namespace SqlFunctions
{
	/// <summary>The short names that the iterators and parsers use for DictionaryAccess's members, one line each (told apart by
	/// their arguments: a lock to notify or wait on, a dictionary to read, write or count).</summary>
	internal sealed partial class DictionaryAccess
	{
		public static void NotifyAll(object a) { PulseAll(a); }

		public static void n(object a) { PulseAll(a); }

		public static void X(object a, int b) { Wait(a, b); }

		public static object c(System.Collections.IDictionary a, object b) { return Get(a, b); }

		public static void T(System.Collections.IDictionary a, object b, object d) { Set(a, b, d); }

		public static int m(System.Collections.IDictionary a) { return Count(a); }

		public static System.Threading.Thread G() { return CurrentThread(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The column node that a column reference holds (ValueHolder's item), under the name the planners call it by.</summary>
	internal static class ColumnReferenceNames
	{
		public static ColumnNode GetNode(this ValueHolder<ColumnNode> reference) { return reference.GetItem(); }

		public static ColumnNode b(this ColumnReference reference) { return reference.GetItem(); }
	}
}

namespace SqlFunctions
{
	internal sealed partial class MetadataOptions
	{
		/// <summary>Whether the engine's own metadata names are written in upper case (the sys_ tables read it as c).</summary>
		public bool c { get { return this.UpperCaseIdentifiers; } }
	}
}

namespace SqlFunctions
{
	internal partial class RowSet
	{
		/// <summary>The number of rows in the set (its size; IsEmpty tests it for 0).</summary>
		public int GetRowCount() { return this.GetSize(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The mark stack of XPathBuilder (IntStack3 of SqlFunctions.LoggingAndExpressions.cs): f(value) pushes, f() pops, P() is empty,
	/// O() clears, d() counts.</summary>
	internal static class IntStackNames
	{
		public static void f(this IntStack3 stack, int value) { stack.Push(value); }
		public static int f(this IntStack3 stack) { return stack.Pop(); }
		public static bool P(this IntStack3 stack) { return stack.IsEmpty(); }
		public static void O(this IntStack3 stack) { stack.Clear(); }
		public static int d(this IntStack3 stack) { return stack.GetCount(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The request context of a script operation (OperationContext.GetContext) under the name its callers use.</summary>
	internal static class OperationContextNames
	{
		public static RequestContext n(this OperationContext context) { return context.GetContext(); }
	}
}

namespace SqlFunctions
{
	internal abstract partial class MetadataTable
	{
		internal sealed partial class FilterResult
		{
			/// <summary>The exact value that a metadata filter asks for (the other callers' name for exactValue; pattern holds a LIKE).</summary>
			public string J { get { return this.exactValue; } set { this.exactValue = value; } }
		}
	}
}

namespace SqlFunctions
{
	/// <summary>The script trace's error entry (ErrorLogger.LogError) under the name that the cache keywords call.</summary>
	internal static class ErrorLoggerNames
	{
		public static void i(this ErrorLogger logger, string message, System.Exception ex) { logger.LogError(message, ex); }
	}
}

namespace SqlFunctions
{
	/// <summary>The names that the call and try keywords use for a catch block (ExceptionHandler): X gives it the error,
	/// Run runs it, c tells whether it caught the error, EmitCode writes its code.</summary>
	internal static class ExceptionHandlerNames
	{
		public static void X(this ExceptionHandler handler, ProviderException error) { handler.SetPendingError(error); }

		public static void Run(this ExceptionHandler handler, RequestContext context) { handler.Execute(context); }

		public static bool c(this ExceptionHandler handler) { return handler.IsCaught(); }

		public static void SetException(this ExceptionHandler handler, ProviderException error) { handler.SetPendingError(error); }

		public static bool IsHandled(this ExceptionHandler handler) { return handler.IsCaught(); }

		public static void EmitCode(this ExceptionHandler handler, CodeBuilder builder) { handler.Emit(builder); }
	}
}

namespace SqlFunctions
{
	internal sealed partial class ExceptionHandler
	{
		/// <summary>The catch keyword's descriptor under the name KeywordFactory tests it by.</summary>
		internal static KeywordDescriptor y { get { return Keyword; } }

		/// <summary>The keyword's run and code steps (BaseTag), as the other keywords map theirs.</summary>
		public void WN(RequestContext context) { this.Execute(context); }

		public void WU(CodeBuilder builder) { this.Emit(builder); }
	}
}

namespace SqlFunctions
{
	/// <summary>The names that the cache streams use for ByteBuilder: e its bytes, c appends bytes, u appends one byte (a
	/// stream's WriteByte).</summary>
	internal static class ByteBuilderNames
	{
		public static byte[] e(this ByteBuilder builder) { return builder.ToArray(); }

		public static ByteBuilder c(this ByteBuilder builder, byte[] bytes) { return builder.Append(bytes); }

		public static ByteBuilder u(this ByteBuilder builder, int value) { return builder.Append(new byte[] { (byte)value }); }

		/// <summary>A range of a buffer appended (the profile loader's read loop).</summary>
		public static ByteBuilder a(this ByteBuilder builder, byte[] bytes, int offset, int length) { return builder.Append(bytes, offset, length); }
	}
}

namespace SqlFunctions
{
	abstract partial class ExpressionParser
	{
		/// <summary>The names that the script expressions use: j parses, m parses with options, P evaluates with parameters.</summary>
		public static ExpressionParser j(string expression) { return Parse(expression); }

		public static ExpressionParser m(string expression, int options) { return Parse(expression, options); }

		public string P(string[] parameters) { return this.Evaluate(parameters); }
	}
}

namespace SqlFunctions
{
	/// <summary>The names that the request, telemetry and JAR readers use for ByteWriter: u appends bytes, w appends count bytes
	/// from an offset (a channel's write), Y its bytes, e its length.</summary>
	internal static class ByteWriterNames
	{
		public static ByteWriter u(this ByteWriter writer, byte[] bytes) { return writer.Append(bytes); }

		public static ByteWriter w(this ByteWriter writer, byte[] bytes, int offset, int count) { return writer.Append(bytes, offset, offset + count); }

		public static byte[] Y(this ByteWriter writer) { return writer.ToArray(); }

		public static int e(this ByteWriter writer) { return writer.GetLength(); }
	}
}

namespace SqlFunctions
{
	/// <summary>The names that the batch and cache code use for the connection's CacheManager: k its cache database (the
	/// VirtualDataAccess that TEMP tables and batches go to), G the cache provider and w the cache connection string.</summary>
	internal static class CacheManagerNames
	{
		public static VirtualDataAccess k(this CacheManager manager) { return manager.GetCacheDatabase(); }

		public static string G(this CacheManager manager) { return manager.GetCacheProvider(); }

		public static string w(this CacheManager manager) { return manager.GetCacheConnectionString(); }
	}
}
