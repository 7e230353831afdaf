using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// Members as the callers named on each member call them.

	internal partial interface IQuerySettings
	{
		/// <summary>The row limit with its option bits, as the join cursor opens its inner result with it (JoinCursor.OpenResult
		/// tests HasOption2 on it, as SelectBuilder tests HasOption8 on GetFlags).</summary>
		int GetFetchMode() { return this.GetFlags(); }

		/// <summary>The statement the query runs for, whose connection builds a join's IN filter (JoinCursor.BuildFilterSql).</summary>
		IDataStatement GetSession() { return this.GetStatement(); }

		/// <summary>The tables that are inner to the join, as SelectBuilder hands them over (the visited tables that an
		/// IS NULL check of a pushed condition reads, Critaria's SK().Contains).</summary>
		void SetInnerTables(HashSet<SqlTable> tables);
	}

	internal partial class QueryContext
	{
		public void SetInnerTables(HashSet<SqlTable> tables) { this.SetVisitedTables(tables); }
	}

	internal partial interface ICondition
	{
		/// <summary>QueryNode's name for IsOrderedBy (it asks its parent under both names alike).</summary>
		bool IsOrdered() { return this.IsOrderedBy(); }

		/// <summary>Whether the condition's tree is ordered (ExpressionGroup's HasOrder, false unless a group says so, as its
		/// base gives it; a terminal group asks the root of its tree).</summary>
		bool HasOrder() { return false; }

		/// <summary>The node cleared for the next run (ExpressionNode's Reset; a node without state keeps none), as the
		/// planner's Clear calls it on every condition, correlated and outer-join root (JI).</summary>
		void Reset() { }

		void JI() { this.Reset(); }

		/// <summary>The planner's names of the flags by which it keeps a root apart (JF) and a second one (JB) when outer joins
		/// are kept apart, as 089's twin SqlQueryRewriter keeps its ancestor root (IsEmpty) and sibling root (IsExpanded) at the
		/// same place; 089's IsEmpty is 087's IsOrderedBy (CriteriaNode's base or empty, Critaria's base or ordered) and its
		/// IsExpanded 087's IsWindowed (OrderOrPartitionClause's order specs, SortGroupClause's).</summary>
		bool JF() { return this.IsOrderedBy(); }

		bool JB() { return this.IsWindowed(); }

		/// <summary>QueryNode's name of the flag that a correlated sub-query sets (SubQueryNode: the parent's or its own
		/// correlated), 089's IsEmpty (SubQueryExpressionBase: the parent's or its own correlated), which is 087's
		/// IsOrderedBy (see JF).</summary>
		bool HasCorrelation() { return this.IsOrderedBy(); }

		/// <summary>The flags the planner's select count leaves out (JU, JB, E), as 089's twin counts the roots that are not
		/// IsSelected, IsExpanded or IsRoot: IsSelected is 087's IsOuterJoined (OrderOrPartitionClause's partitioned,
		/// SortGroupClause's GROUP BY), IsRoot its IsNested (true in CriteriaNode and in Critaria).</summary>
		bool JU() { return this.IsOuterJoined(); }

		bool E() { return this.IsNested(); }

		/// <summary>The order of the planner's roots (OrdinalComparer), 089's GetLevel (ColumnOrderComparer): 087's GetDepth, the
		/// depth that SetLength keeps (CompositeTerm's SetLevel/GetLevel, AggregateNode's SetLength/GetDepth).</summary>
		int Jh() { return this.GetDepth(); }
	}

	internal partial interface ChildNode
	{
		/// <summary>Whether the term's value is unknown (ExpressionGroup's IsUnknown, false unless a group says so, as its
		/// base gives it; a terminal group is unknown when one of its terms is).</summary>
		bool IsUnknown() { return false; }
	}

	internal abstract partial class ComparableList<T>
	{
		/// <summary>The items put in the list's order before the inner access's items are appended as they come (the metadata
		/// connection's table and procedure lists: Sort, as i does).</summary>
		public void Prepare() { this.Sort(); }

		/// <summary>The name index dropped after an item was added one by one (AddItem, Q, keeps it; AddRange drops it itself),
		/// as ColumnMap2 does after each column it adds.</summary>
		public void n() { this.InvalidateIndex(); }
	}

	internal sealed partial class ProviderOptions
	{
		/// <summary>Whether the back end binds parameters by their own names (p1, or the statement's name) rather than in the
		/// named form of the rebuild options (@p1): the bulk insert and the duplicate update ask it; IncludeViews, which
		/// RealDbDataAccessBase's bulk insert reads for the same naming (089's twins read their R, 087's IncludeViews, there).</summary>
		public bool P { get { return this.IncludeViews; } }
	}

	/// <summary>A chain's values, walked one by one (SqlFunctions.cs's frame check): its implementer ExpandableGroup is a list
	/// of values.</summary>
	internal partial interface IValueChain : IEnumerable<IComparableValue>
	{
	}

	/// <summary>A node that keeps items attached to it (the SQL elements it stands for, the parts a plan cannot push down):
	/// ExpressionNode and its kin hold them; a node that attaches nothing (QueryNode, ExpressionGroup) holds none.</summary>
	internal partial interface IAliasable
	{
		bool ContainsAttached(object item) { return false; }

		bool ContainsAnyAttached(ItemList<object> items) { return false; }
	}

	internal sealed partial class ElementNode
	{
		/// <summary>The parsed script the element belongs to (its parser, edb), whose folder an include resolves against.</summary>
		internal MarkupParser2 Document { get { return this.Parser; } }

		/// <summary>The node at the steps of a path (Select): a path from the root ("/...", absolute) names the node itself in
		/// its first step, as Select's noLoop reads it (MarkupParser2.SelectNode).</summary>
		public ElementNode j(DelimitedTokenizer steps, bool absolute) { return this.Select(steps, absolute); }
	}

	internal sealed partial class MarkupParser2
	{
		/// <summary>The folder of the parsed script, the working directory of an include (ecr, PendingText).</summary>
		internal string BaseDirectory { get { return this.PendingText; } }

		// Its error names, as its twin XmlTextParser (Epsilon.cs) calls them by its own: the error set or cleared when a
		// document is reset (i: SetError, as ResetParser's SetError(null)), an unknown prefix reported instead of thrown (c:
		// ReportResult, ReportError there) and the pending errors thrown once a character is handled (X: ThrowPendingError,
		// ThrowPendingErrors there).
		public void i(System.Exception error) { this.SetError(error); }

		public void c(ExceptionFormatter error) { this.ReportResult(error); }

		public void X() { this.ThrowPendingError(); }
	}

	/// <summary>ByteWriter's names in RequestBase.ReadResult: the text gathered (n, u: GetString, in the writer's encoding)
	/// and the encoding to read it in (G: SetEncoding); and a (a byte appended).</summary>
	internal static class ByteWriterTextNames
	{
		public static string n(this ByteWriter writer) { return writer.GetString(); }

		public static string u(this ByteWriter writer) { return writer.GetString(); }

		public static ByteWriter G(this ByteWriter writer, string encoding) { return writer.SetEncoding(encoding); }

		/// <summary>A byte appended (Append), as the telemetry and JAR readers add one byte at a time.</summary>
		public static ByteWriter a(this ByteWriter writer, byte value) { return writer.Append(value); }
	}

	abstract partial class ExpressionParser
	{
		/// <summary>The expression parsed with the options (Parse), under the name ExpressionFormatter calls.</summary>
		public static ExpressionParser Create(string expression, int options) { return Parse(expression, options); }
	}

	/// <summary>ValueConverter's name for a binary value in OUV's typed reads (Y, beside GetValueAsString and
	/// GetValueAsMIRORELDateTime of the same form): GetValueAsBinary.</summary>
	internal static class ValueConverterNames
	{
		public static byte[] Y(this ValueConverter converter, object value, byte[] defaultValue) { return converter.GetValueAsBinary(value, defaultValue); }
	}

	/// <summary>RequestContext's name for InsertCallback in ResultSetsAndPageRequests.cs (a collector of the statements a script runs put first among
	/// the callbacks, as MetadataCacheManager puts its ItemCollector with InsertCallback).</summary>
	internal static class RequestContextNames
	{
		public static void RM(this RequestContext context, IFeedBase callback) { context.InsertCallback(callback); }
	}

	/// <summary>The dispatcher stopped (Stop), under the name the logger's StopDispatcher calls while it holds the queue.</summary>
	abstract partial class LogDispatcher
	{
		public void L() { this.Stop(); }
	}

	/// <summary>A value by its key (Get), under the name the formula evaluation reads a pre-evaluated value by.</summary>
	internal static class TypedHashtableNames
	{
		public static TValue T<TKey, TValue>(this TypedHashtable<TKey, TValue> table, TKey key) { return table.Get(key); }

		/// <summary>The keys as a reader (GetKeyReader, the table's only member of no parameter that gives one), as
		/// AdoConnectionBase.Open walks the connection's properties.</summary>
		public static ItemEnumerator f<TKey, TValue>(this TypedHashtable<TKey, TValue> table) { return table.GetKeyReader(); }
	}

	/// <summary>The schema file of a name looked for in every source (FindFile), as SchemaConnection finds a script's path (m).</summary>
	internal static class MetadataCacheManagerNames
	{
		public static SchemaLocation m(this MetadataCacheManager manager, string path) { return manager.FindFile(path); }

		/// <summary>A script run's context (BuildRequest, the manager's only member of two arguments giving one), as
		/// SchemaConnection.TestConnection runs the connection's test operation in a context of no request.</summary>
		public static ConnectionProperties j(this MetadataCacheManager manager, RequestOptions request, StatementCollector buffer) { return manager.BuildRequest(request, buffer); }
	}

	internal partial class XPathTreeBuilder
	{
		/// <summary>A root builder (the JSON stream writer's current element): every xpath, its own name indexes, as the fields
		/// start; its children share them (AddChildBuilder).</summary>
		public XPathTreeBuilder()
		{
		}
	}

	internal partial class JoinPlan
	{
		/// <summary>The number of columns the plan holds (GetGroupCount), as Prune compares the removed ones with it.</summary>
		public int G() { return this.GetGroupCount(); }
	}

	/// <summary>The plan's tip of a table or an expression (GetTip: an ExpansionPlan, DefaultHolder.Default, ...), under the
	/// name the push-down reader and the planner read it by.</summary>
	internal static class QueryPlanNames
	{
		public static object CW(this QueryPlan plan, ISqlCloneable key) { return plan.GetTip(key); }
	}

	/// <summary>The connection's culture (GetCulture), which the batch manager writes values to text in.</summary>
	internal static class ConnectionSettings4Names
	{
		public static System.Globalization.CultureInfo Y(this ConnectionSettings4 settings) { return settings.GetCulture(); }
	}

	internal partial interface SourceNode
	{
		/// <summary>The source's column nodes (AsNodeList), under the name the planner walks them by.</summary>
		ItemList<ColumnNode> Sg() { return this.AsNodeList(); }
	}

	/// <summary>The call keyword's names for a formatter's header (pK), its formatting of a record (FormatTable) and its footer (Bo),
	/// as the keyword writes each to the response.</summary>
	internal partial interface Formatter
	{
		string pK(DataRow2 row, string[] parameters) { return this.GetHeader(row, parameters); }

		string Bo() { return this.GetFooter(); }
	}

	/// <summary>Names of one line each, each the member of the same receiver with the same parameters and result (the
	/// only one): ErrorLogger's line of a script's log (T: WriteLog, as ErrorReporter hands it the name, the level and the
	/// message), a request run with a method (d: RequestBase.Execute, the token stores' GETs), a library loaded by name
	/// (WZ: ConfigurationSource.LoadAssembly, the import resolver's), a value of a parsed item name (KS:
	/// AttributeItem.GetParsedValue, the result set's lookup column).</summary>
	internal static class ReceiverNames
	{
		public static void T(this ErrorLogger logger, string script, string type, string message) { logger.WriteLog(script, type, message); }

		public static string d(this RequestBase request, RequestExecutor executor, string method) { return request.Execute(executor, method); }

		public static ConfigurationSource WZ(this ConfigurationSource source, string name) { return source.LoadAssembly(name); }

		/// <summary>The text cut back to a length (Truncate), as the XML event writer drops the last step of its path.</summary>
		public static void O(this TextBuilder builder, int length) { builder.Truncate(length); }

		/// <summary>The function of a formula (IFunctionResolver.ResolveFunction), as a statement asks for SCOPE_IDENTITY's.</summary>
		public static IFunction GetFunction(this IFunctionResolver resolver, SqlFormulaColumn formula) { return resolver.ResolveFunction(formula); }

		public static string KS(this AttributeItem item, ParsedItemName name, bool inherit) { return item.GetParsedValue(name, inherit); }

		/// <summary>The rows the evaluator gives after a statement of a batch (GetLastResults: its results, else the rows of the
		/// LastResultInfo table), as the batch reads each statement's rows and key values.</summary>
		public static ItemList<DataRow2> H(this ResultContext context) { return context.GetLastResults(); }
	}

	/// <summary>The include keyword's script block (lo: GetResource, pushed on the segments) and its run in a request context
	/// (Apply).</summary>
	internal partial interface ContextLoader
	{
		ScriptBlock lo() { return this.GetResource(); }
	}

	internal sealed partial class ByteCodec
	{
		/// <summary>A text split at the delimiters, parts trimmed, empty ones kept or not (Split), as a script's allowed HTTP
		/// methods are read.</summary>
		public static string[] c(string text, string delimiters, bool trim, bool keepEmpties) { return Split(text, delimiters, trim, keepEmpties); }

		/// <summary>A hexadecimal number (ParseHex), as the markup parser reads a character reference "&amp;#xNN;".</summary>
		public static long P(string text) { return ParseHex(text); }
	}

	/// <summary>The hint's chains (hZ: its keys) and the pending row of a chain (hM: its value), as a repeated group walks
	/// them (ExpressionGroup.BindHandle).</summary>
	internal partial interface IHint
	{
		System.Collections.Generic.ICollection<IValueChain> hZ() { return this.GetKeys(); }

		IPendingRow hM(IValueChain key) { return this.GetValue(key); }
	}

	/// <summary>A pending row's flag cleared (FlaggedRow, its implementer, holds a flag that can only be cleared: ClearFlag), as a
	/// repeated group clears it for a chain with a skipped frame (Cy); a value added to it (JM).</summary>
	internal partial interface IPendingRow
	{
		void ClearFlag();

		void Cy() { this.ClearFlag(); }

		/// <summary>A value added to the pending row (a pivot gathers a key's data values in it: the row is a list of values).</summary>
		void JM(IComparableValue value) { this.Add(value); }
	}

	/// <summary>A window frame, a value itself (WindowCursor, its implementer, and WindowFrame over it): the number of frames it
	/// chains (SI: GetDepth), the frame a number of frames back (Cp: SkipFrames) and whether it is done (Sq: IsFinished), as a
	/// repeated group reads its frames one by one.</summary>
	internal partial interface IFrame : IComparableValue
	{
		int GetDepth();

		IFrame SkipFrames(int count);

		bool IsFinished();

		int SI() { return this.GetDepth(); }

		IFrame Cp(int count) { return this.SkipFrames(count); }

		bool Sq() { return this.IsFinished(); }
	}

	/// <summary>A column node's value as CriteriaTerm writes it back as a literal: whether it is SQL NULL (yy: IsNull), its type
	/// code (GetTypeCode, the DbType code that SqlValue takes) and its value (GetValue), a column node being a value.</summary>
	internal partial interface ColumnNode
	{
		bool yy() { return this.IsNull(); }
	}

	/// <summary>An operation a script calls (OperationCall): its description, which the call puts in its result when it has one
	/// (gt), and its run with the operation's context (UZ). Each implementer names the two its own way and maps them in one
	/// line: the schema scripts GetDescription/Execute, the query executors and the index listing GetCommandText/Execute, the
	/// OAuth operations GetRedirectUrl/Authenticate, the licence download GetSourceName/DownloadLicense.</summary>
	internal partial interface OperationBase
	{
		string gt();

		void UZ(ConnectionProperties properties);
	}

	/// <summary>The table of the cache database (VirtualDataAccess, its implementer: FindTable), as the bulk rows' changes find
	/// the table they apply to.</summary>
	internal partial interface CacheAccess
	{
		ColumnMap2 FindTable(SqlTable table);
	}

	/// <summary>A change reader of a replication (change tracking, CDC, binlog, flashback): its changes for a statement (yK:
	/// the cache statement executor's change data capture) and its state reset when the connection closes (Mx). Each of its
	/// six implementers names the two its own way (ExecuteChangeQuery/ResetState, ExecuteChanges/ResetState,
	/// ExecuteCdcQuery/OnReplicationStopped, OpenCdcResultSet/Reset, QueryFlashback/Reset, CreateResultSet/Stop) and maps them in one line
	/// (src/SqlFunctions/IReplicator.&lt;class&gt;.cs).</summary>
	internal partial interface IReplicator
	{
		IResultSet yK(IDataStatement statement, QueryParameterCollection parameters);

		void Mx();
	}

	/// <summary>An operation called from the context, by its name or as an object (OperationContext, its implementer:
	/// CallOperation), as the metadata cache runs a schema file's script or a test-connection operation (NV).</summary>
	internal partial interface ConnectionProperties
	{
		void CallOperation(string operation);

		void CallOperation(OperationBase operation);

		void NV(string operation) { this.CallOperation(operation); }

		void NV(OperationBase operation) { this.CallOperation(operation); }

		/// <summary>The rows that an operation called by name gives for an input item (OperationContext.QueryItems, its only
		/// member of a name and an item giving rows), as MirorelUtils.QueryDatabaseScript runs the host's internal database
		/// operation.</summary>
		DataRow2[] QueryItems(string operation, DataRow2 inputItem);
	}

	/// <summary>The listener of a script iterator's state (PageSlot, its implementer: OnStateChanged), told each new state.</summary>
	internal partial interface IPageEventSink
	{
		void OnStateChanged(int newState);
	}

	internal partial class ProviderConnection2
	{
		/// <summary>The connection-wide function resolver (GetFunctionResolver of no statement), as a statement asks it whether
		/// SCOPE_IDENTITY runs on the server (Ml).</summary>
		public IFunctionResolver Ml() { return this.GetFunctionResolver(null); }
	}
}
