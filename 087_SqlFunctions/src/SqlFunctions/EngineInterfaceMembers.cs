using System;
using System.IO;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// The members of the engine interfaces of added/CoreInterfaces.cs that every implementer declares under the same
	// name and signature (they name types of the engine code here in src/SqlFunctions, so they stand here).

	/// <summary>The settings a query runs under: its statement, connection, value formatter and condition options.</summary>
	internal partial interface IQuerySettings
	{
		ConnectionTypeConverter GetFormatter(bool bMasterGateway);

		IDataStatement GetStatement();

		bool IsMirorelTimeEnabled();

		ConditionProcessor GetOptions();

		IDataContext GetConnection();

		RowFilterBuilder GetFilterBuilder();

		System.Collections.Generic.HashSet<SqlTable> GetVisitedTables();

		bool IsCaseInsensitive();

		System.Collections.Generic.HashSet<SqlTable> SK() { return this.GetVisitedTables(); }

		// QueryContext's other members (its only implementer), under the names the planners, readers and conditions call,
		// each told by the type the caller takes: the key comparer of column references (GetExecutor), the query plan
		// (GetContext), the connection (GetConnection), the parameters (GetParameters) and one by name (GetParameter), the
		// target table (GetTable), the statement that a pushed-down query is compiled from (SR), the column metadata cache
		// that conditions conjoin with (GetConfig), the plan's
		// execution settings (GetExecSettings) and the value formatter (GetConverter).
		ExecutionCache GetExecutor();

		QueryPlan GetContext();

		QueryParameterCollection GetParameters();

		SqlTable GetTable();

		ColumnMetaCache GetConfig();

		ExecSettings GetProvider();

		QueryParameter FindParameter(string name);

		IDataStatement SR() { return this.GetStatement(); }

		ExecSettings GetExecSettings() { return this.GetProvider(); }

		QueryParameter GetParameter(string name) { return this.FindParameter(name); }

		ConnectionTypeConverter GetConverter(bool bMasterGateway) { return this.GetFormatter(bMasterGateway); }

		// The third argument of DataValue2 and LiteralValue (useMirorelTime), under the names its callers give it.
		bool IsStrict() { return this.IsMirorelTimeEnabled(); }

		bool GetValueFormat() { return this.IsMirorelTimeEnabled(); }

		bool UseUtcDates() { return this.IsMirorelTimeEnabled(); }

		/// <summary>The row limit with its option bits (FlagHelpers.HasOption2/8 read them), as the query was given it.</summary>
		int GetFlags();

		int GetQueryFlags() { return this.GetFlags(); }
	}

	internal partial class QueryContext
	{
		public int GetFlags() { return this.rowLimit; }
	}

	/// <summary>A cursor over the rows of a join (join, union and push-down readers): paging, rewinding and row collection.</summary>
	internal partial interface IJoinCursor
	{
		// JoinCursor's own names (its only implementer) and the names the select builder and paged result call them by.
		void SetNextCursor(IJoinCursor cursor);

		IJoinResult AsJoinResult();

		EvdeFen.Sql.ColumnInfo[] GetColumnMetadata();

		int CountColumns();

		void Open(IQueryContext queryContext, int nextAliasIndex, EvdeFen.Sql.ColumnInfo[] leftColumns) { this.Initialize(queryContext, nextAliasIndex, leftColumns); }

		void SetNext(IJoinCursor cursor) { this.SetNextCursor(cursor); }

		IJoinResult GetResult() { return this.AsJoinResult(); }

		void Close(bool cascade) { this.ReleasePage(cascade); }

		EvdeFen.Sql.ColumnInfo[] GetColumnInfos() { return this.GetColumnMetadata(); }

		int GetColumnCount() { return this.CountColumns(); }

		void AddNextPageWatcher(INextPageWatcher watcher) { this.WatchPages(watcher); }

		bool TryAdvance(bool restart);

		bool CanRewind();

		bool IsInnerChain();

		ItemList<IRow> ExecuteJoin(ItemList<IRow> leftRows);

		void SetPaging(int rowLimit, int rowOffset, int pageRows, int pageBlockSize);

		IRowCounter GetStatistics();

		void ReleasePage(bool cascade);

		void WatchPages(INextPageWatcher watcher);

		ItemList<IRow> CollectAllRows();

		IRow AppendNullColumns(IRow row);

		void Initialize(IQueryContext queryContext, int nextAliasIndex, ColumnInfo[] leftColumns);

		bool MatchesJoinType(ItemList<JoinType> joinTypes);

		String BuildFilterSql();
	}

	/// <summary>A row of values (TypeList, RowValueRef, RowBucket, FlaggedRow): every implementer is a list of its values.</summary>
	internal partial interface IRow : System.Collections.Generic.IList<IComparableValue>
	{
		/// <summary>The value at a column index (the callers' short name; a member of the interface, so that a row held as a
		/// TypeList keeps ItemList's hx).</summary>
		IComparableValue hx(int index) { return this[index]; }

		void AddItem(IComparableValue value);

		int ComputeHash();

		int GetInstanceId();

		IRow GetNested();

		void SetMaximum(int value);

		void RemoveAt(int index);

		void Clear();
	}

	/// <summary>A connection to the cache or replication database: statements, queries, transactions and column metadata.
	/// It is a data access (its implementer RealDbDataAccessBase is one, and every caller uses it as one).</summary>
	internal partial interface CacheConnection : EvdeFen.Sql.IDataAccess
	{
		IDataStatement CreateStatement(SQLQuery sql);

		IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int behaviorType);

		void CommitTransaction();

		void RollbackTransaction();

		void BeginTransaction();

		void Disconnect();

		void Connect();

		ProviderOptions ConfigureSettings();

		ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName);

		void SetAutoCommit(bool autoCommit);
	}
}

namespace SqlFunctions
{
	/// <summary>A node of a query's condition or select tree: the members that all its implementers share.</summary>
	internal partial interface ICondition
	{
		EvdeFen.Sql.ColumnInfo GetColumnInfo(int tableNo, int columnNo);

		bool IsAggregate();

		// The names that the callers call on a condition: those of ExpressionNode, which eight of the eleven
		// implementers (ExpressionNode and its kin, ConditionalJoin, SortGroupClause, NotConditionNode) declare;
		// QueryNode and ExpressionGroup map them to their own names (src/SqlFunctions/ICondition.maps.cs).
		ICondition GetParent();
		ItemList<ChildNode> GetTerms();
		ICondition[] GetChildren();
		void ReplaceTerm(ChildNode oldTerm, ChildNode newTerm);
		bool IsConstant();
		string GetColumnAlias();
		string GetSourceName();
		string GetDisplayName();
		void Visit(IQueryContext context);
		IComparableValue ResolveResultType(IRow row);
		IComparableValue ResolveTypeWith(IRow row);
		IComparableValue GetResultType();
		int GetDepth();
		void SetPosition(int position);
		void SetLength(int length);
		void ApplyHint(IHint hint);
		bool IsNested();
		bool IsOrderedBy();
		bool IsGrouped();
		bool IsCorrelated();
		bool IsOuterJoined();
		bool IsWindowed();
		bool IsDeterministic();

		/// <summary>Whether another condition stands for the same thing (ExpressionNode's IsEquivalentTo, QueryNode's
		/// IsEquivalent, ExpressionGroup's MatchesNode); callers also name it IsEquivalent and x.</summary>
		bool IsEquivalentTo(ICondition other, IQueryContext context);

		bool IsEquivalent(ICondition other, IQueryContext context) { return this.IsEquivalentTo(other, context); }

		/// <summary>QueryNode's names of three flags (QueryNode asks its parent under them): HasWhere, inside an aggregate
		/// (AggregateNode's IsCorrelated is true; "Cannot use an aggregate in GROUP BY clause"), IsJoined, in the GROUP BY
		/// (SortGroupClause's IsOuterJoined is its GROUP BY; the planner's group nodes), HasOuterJoin, in the ORDER BY
		/// (SortGroupClause's IsWindowed is its ORDER BY; the planner's order nodes and ORDER BY positions).</summary>
		bool HasWhere() { return this.IsCorrelated(); }

		bool IsJoined() { return this.IsOuterJoined(); }

		bool HasOuterJoin() { return this.IsWindowed(); }

		bool x(ICondition other, IQueryContext context) { return this.IsEquivalentTo(other, context); }
	}

	/// <summary>A term of a condition is a condition and a value (every implementer is all three; callers pass terms as conditions,
	/// and WindowColumn reads a constant term's value, IsEmpty/GetValueData).</summary>
	internal partial interface ChildNode : ICondition, IComparableValue
	{
		EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal, int index);

		bool IsAggregate();
	}

	/// <summary>A column node is a term of a condition (QueryNode and FormulaColumnNode, its implementers, are both; callers pass
	/// column nodes as terms).</summary>
	internal partial interface ColumnNode : ChildNode
	{
		// The members of QueryNode, which every column node is (ColumnNode2 and FormulaColumnNode derive from it), that the
		// planners call on a column node.
		void BindTo(IQueryContext context);

		void SetPseudo(bool pseudo);

		TextBuilder WriteSql(TextBuilder builder);

		void CopyFrom(ColumnNode other);

		SelectPlanner.ColumnMap.ColumnEntry GetScope();

		ColumnNode CloneWith(int nodeIndex, SelectPlanner.ColumnMap.ColumnEntry scope);

		int GetValueKind();

		void SetSourceIndex(int index);
	}
}

namespace SqlFunctions
{
	// Further members that all implementers declare alike (file services, statement context, hints, pending rows,
	// formatters, library resolvers, row counters, source nodes, function loaders).
	internal partial interface IFileService
	{
		Stream OpenStream(string path, string mode, bool truncate);
		Stream OpenStreamWithMode(string path, string mode, bool truncate);
		void MoveFile(string source, string destination);
		void DeleteFile(string path);
		void CreateDirectory(string path);
		string GetFilePath(string path);
		long GetFileSize(string path);

		// The cache element's short name for opening a file (path, mode, truncate).
		Stream hl(string path, string mode, bool truncate) { return this.OpenStream(path, mode, truncate); }

		/// <summary>A file's last-modified time in Unix milliseconds: what the file services' GetFileSize gives (as its remark
		/// says), under the cache element's name.</summary>
		long US(string path) { return this.GetFileSize(path); }
	}

	internal partial interface IDirectoryFileService
	{
		bool FileExists(string path, string options);
		string GetContainingDirectory(string path);
		void MoveFileWithOptions(string source, string destination, string options);
		void CopyFile(string source, string destination, string options);
		void DeleteFileWithOptions(string path, string options);
		void CreateDirectoryWithOptions(string path, string options);
		CacheEntryInfo[] ListEntries(string path, string pattern, string type);
		string GetEntryType(string path, string options);

		long GetFileSize(string path);

		long US(string path) { return this.GetFileSize(path); }

		// The cache element's short name for the kind of an entry ("dir" for a folder); it lists a folder's entries by pattern with ListEntries.
		string KR(string path, string options) { return this.GetEntryType(path, options); }
	}

	// A statement context is a data statement (its implementer WrappedStatement is one; callers hand it to the data accesses).
	internal partial interface IStatementContext : EvdeFen.Sql.IDataStatement
	{
		EvdeFen.Sql.SQLQuery GetQuery();
		bool HasOperations();
		void SetQueryPassThrough(bool b);
		void SetTable(EvdeFen.Sql.SqlTable b);

		// The operations applied to the rows and the target table (WrappedStatement, its implementer, calls them
		// GetOperations/SetOperations and GetTable); the query context names two of them otherwise (GetConditionProcessor, GetTargetTable).
		ConditionProcessor GetOperations();

		void SetOperations(ConditionProcessor b);

		EvdeFen.Sql.SqlTable GetTable();

		ConditionProcessor GetConditionProcessor() { return this.GetOperations(); }

		EvdeFen.Sql.SqlTable GetTargetTable() { return this.GetTable(); }
	}

	internal partial interface IHint
	{
		void AddIfAbsent(IValueChain key, IPendingRow value);
		bool IsEmpty();
		void RemoveKeys(ItemList<IValueChain> keys);
		// The keys and the pending rows it holds, one row by its key, and emptying it (NullKeyMap, its implementer, is a map).
		System.Collections.Generic.ICollection<IPendingRow> GetValues();

		System.Collections.Generic.ICollection<IValueChain> GetKeys();

		IPendingRow GetValue(IValueChain key);

		void Clear();
	}

	// A pending row is a row (its implementer FlaggedRow is one; callers read it as one).
	internal partial interface IPendingRow : IRow
	{
		bool IsFlagged();
		IValueChain GetKey();
		void SetMaximum(int value);
		void RemoveAt(int index);
	}

	internal partial interface Formatter
	{
		System.String GetHeader(DataRow2 a, System.String[] b);
		System.String FormatTable(DataRow2 row);
		System.String GetFooter();
	}

	internal partial interface ILibraryResolver
	{
		TypeReference FindType(string name,int kind);

		// A library imported under a namespace and alias (TypeLibraryResolver's RegisterImport), and the callers' short
		// names of the two.
		void RegisterImport(string library, string namespaceName, string alias);

		void SR(string library, string namespaceName, string alias) { this.RegisterImport(library, namespaceName, alias); }

		TypeReference Kg(string name, int kind) { return this.FindType(name, kind); }
	}

	internal partial interface IRowCounter
	{
		int GetRowsRead(String name);
		long GetElapsedTicks(String name);
		int GetFetchCount(String name);
		int GetCachedRows(String name);
	}

	internal partial interface SourceNode
	{
		void AddColumnNode(ColumnNode column);
		ItemList<ColumnNode> AsNodeList();
	}

	internal partial interface FunctionLoader
	{
		System.String FormatAttributes(DataRow2 row, System.String[] parameters);
	}
}

namespace SqlFunctions
{
	/// <summary>The receiver of the items that a feed gives out: each item with the request it belongs to (ReportItem's
	/// Process; PageSlot's OnRowSet, RenderKeyword's and ItemCollector's HandleItem, CacheTagHandler's HandleRequest,
	/// FeedCollector's AddEntry, MirorelIterator's ProcessRecord and SettingsAccessor's StoreSettings, mapped in one line
	/// each). Callers also name it ProcessRecord and xh.</summary>
	internal partial interface IFeedBase
	{
		void Process(RequestContext context, AttributeItem item);

		void ProcessRecord(RequestContext context, AttributeItem item) { this.Process(context, item); }

		void xh(RequestContext context, AttributeItem item) { this.Process(context, item); }
	}
}

namespace SqlFunctions
{
	/// <summary>A key that expands into several links (ExpandableGroup, its implementer): the next link, from the first
	/// when restart is set (the join cursor calls it Next), and a value added to the key.</summary>
	internal partial interface IValueChain
	{
		IValueChain NextRow(bool restart);

		void AddItem(IComparableValue item);

		IValueChain Next(bool restart) { return this.NextRow(restart); }
	}
}

namespace SqlFunctions
{
	/// <summary>A feed source or operation call that runs for a request (CachedFeedCall, ResourceOperation and OperationCall
	/// call it Execute, FileFeedSource Load, mapped in one line); callers also name it Load.</summary>
	internal partial interface ICallbackInvoker
	{
		void Execute(RequestContext context, bool b);

		void Load(RequestContext context, bool b) { this.Execute(context, b); }
	}
}

namespace SqlFunctions
{
	/// <summary>What a request tells its listener as it runs a script: a keyword entered (OnEnter) and left (OnExit), from its NotifyEnter
	/// and NotifyExit. No part holds a listener.</summary>
	internal partial interface IRequestListener
	{
		void OnEnter(RequestContext context, BaseTag tag);

		void OnExit(RequestContext context, BaseTag tag);

		/// <summary>A keyword's error told to the listener (RequestContext.NotifyError, beside NotifyEnter and NotifyExit).</summary>
		void OnError(RequestContext context, BaseTag tag, ProviderException error);
	}
}

namespace SqlFunctions
{
	internal static class RowNames
	{
		/// <summary>The value at a column index of the row (QueryNode reads a plain column's value so).</summary>
		public static IComparableValue GetValueAt(this IRow row, int index) { return row[index]; }
	}
}
