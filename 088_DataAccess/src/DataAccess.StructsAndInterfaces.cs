#pragma warning disable
namespace DataAccess
{
	#region Structures
	/// <summary>
	/// Holds an untyped pointer array next to a count, a capacity and flags. Every field is an int
	/// or a pointer, so the struct is an unmanaged type: it can be pointed to, stackalloc'ed or
	/// placed in native memory. Nothing in the struct ties Count to Capacity or keeps Items
	/// allocated, so the code that fills it carries those rules.
	/// </summary>
	internal struct PointerBlock
	{
		internal int Count;
		internal int Capacity;
		internal int Flags;
		/// <summary>
		/// A void** carries no element type and no length, so readers must already know both. The
		/// garbage collector neither follows nor updates raw pointers, so the array and whatever it
		/// points to must be native or pinned for as long as this field is used.
		/// </summary>
		internal unsafe void** Items;
	}

	/// <summary>
	/// Two ints kept together by value. Assigning an IndexPair copies both fields, so changing a
	/// copy never reaches the original.
	/// </summary>
	internal struct IndexPair
	{
		internal int First;
		internal int Second;
	}

	/// <summary>
	/// Describes a run of characters by line, column and length, plus a raw pointer to the first
	/// character. Column and Length are unsigned, so they cannot hold negative offsets. Subtracting
	/// them wraps instead of going below zero: in an unchecked context 2u - 5u is 4294967293.
	/// </summary>
	internal struct TextSpan
	{
		public int Line;
		public uint Column;
		public uint Length;
		/// <summary>
		/// A char* taken inside a fixed statement is valid only until that statement ends, because
		/// the garbage collector may then move the string or array. A TextSpan kept longer than
		/// that must point into native or otherwise pinned memory.
		/// </summary>
		public unsafe char* Start;
	}

	/// <summary>
	/// Groups two ints, a native handle, an embedded algorithm identifier, a raw buffer pointer, an
	/// offset and a reserved int. default(CryptoBuffer) zeroes the ints and leaves both Handle and
	/// Buffer as zero or null.
	/// </summary>
	internal struct CryptoBuffer
	{
		internal int Flags;
		internal int Length;
		/// <summary>
		/// Copying the struct copies only this handle value. Two copies then refer to the same
		/// native object, so releasing it through one leaves the other holding a handle that is no
		/// longer open.
		/// </summary>
		internal System.IntPtr Handle;
		internal nsoftware.Sys.Internal.Public.CRYPT_ALGORITHM_IDENTIFIER Algorithm;
		internal unsafe void* Buffer;
		internal int Offset;
		internal int Reserved;
	}

	/// <summary>
	/// Pairs a Start and an End with an untyped data pointer. The struct does not check that Start
	/// is not greater than End, and it does not say whether End is inclusive.
	/// </summary>
	internal struct RangeDescriptor
	{
		public int Start;
		public int End;
		public unsafe void* Data;
	}

	/// <summary>
	/// Nests PayloadItem and, inside it, DetailInfo by value. One ValueEntry therefore holds Index,
	/// Id, Count and the Items pointer inline. Assigning a ValueEntry copies all four, while
	/// whatever Items points to stays shared between the copies.
	/// </summary>
	internal struct ValueEntry
	{
		public int Index;
		/// <summary>
		/// Because Payload is a struct field, editing a PayloadItem that was read into a local
		/// changes only the local. Write the local back, or assign through entry.Payload.Id
		/// directly.
		/// </summary>
		public PayloadItem Payload;
	}

	internal struct PayloadItem
	{
		public uint Id;
		public DetailInfo Detail;
	}

	/// <summary>
	/// Count is a uint and Items points to an array of sbyte pointers that carries no length of its
	/// own. With Count at 0, Count - 1 is 4294967295 in uint arithmetic, not -1. A loop bound
	/// written as i &lt;= Count - 1 would therefore not stop for an empty list.
	/// </summary>
	internal struct DetailInfo
	{
		public uint Count;
		public unsafe sbyte** Items;
	}

	/// <summary>
	/// Kind, Size, Flags and Version are uint, Handle is a native handle, and Child points to a
	/// CertificateBundle. CertificateBundle in turn points back to an ExtensionNode.
	/// </summary>
	internal struct ExtensionNode
	{
		public uint Kind;
		/// <summary>
		/// The two structs refer to each other only through pointers. Holding each one inside the
		/// other by value would form a layout cycle, and the compiler rejects that.
		/// </summary>
		public unsafe CertificateBundle* Child;
		public uint Size;
		public uint Flags;
		public System.IntPtr Handle;
		public uint Version;
	}

	/// <summary>
	/// Eleven fields: five uints, three reserved uints and three pointers.
	/// default(CertificateBundle) leaves every pointer null and every count zero, so code reading a
	/// zeroed instance sees no certificates, no stores and no extension.
	/// </summary>
	internal struct CertificateBundle
	{
		public uint Count;
		public uint Size;
		public uint Flags;
		/// <summary>
		/// A pointer to an array of certificate-context pointers; the array's length is not stored
		/// in this field.
		/// </summary>
		public unsafe nsoftware.Sys.Internal.Public.CERT_CONTEXT** Certificates;
		public unsafe void* Context;
		public uint Version;
		/// <summary>
		/// Like Certificates, Stores is an untyped pointer array with no length of its own.
		/// </summary>
		public unsafe void** Stores;
		public uint Reserved1;
		public uint Reserved2;
		public uint Reserved3;
		/// <summary>
		/// A null Extension is what a zeroed struct holds, so readers test it before dereferencing.
		/// </summary>
		public unsafe ExtensionNode* Extension;
	}

	/// <summary>
	/// Carries a raw byte pointer with a size, and separately a pointer to a blob structure.
	/// Nothing in the struct keeps the two in step, so whichever code sets one also decides the
	/// other.
	/// </summary>
	internal struct BlobRef
	{
		internal unsafe byte* Data;
		internal int Size;
		internal unsafe nsoftware.Sys.Internal.Public.CRYPT_BLOB* Blob;
	}
	#endregion

	#region Interfaces
	/// <summary>
	/// Two reporting entry points that share an int level argument. IConnectionHost inherits this
	/// interface, so any connection host can be passed where an IErrorSink is expected.
	/// </summary>
	internal interface IErrorSink
	{
		void ReportMessage(string message, int level);
		void LogException(System.Exception exception, int level);
	}

	/// <summary>
	/// Inherits IStreamSource, so every join session also provides OpenStream. SetFiltered,
	/// SetEditable and SetJoinTypes return bool, and SetRowList and AddRowList return a list.
	/// Callers can therefore read a result back from each of these setters; the interface leaves
	/// its meaning to the implementer.
	/// </summary>
	internal interface IJoinSession : IStreamSource
	{
		void SetBounds(int left, int top, int right, int bottom);
		IRowSource GetCursor();
		int GetRowCount();
		void SetColumns(JoinExecutionContext context, int index, EvdeFen.Sql.ColumnInfo[] columns);
		void SetSorted(bool sorted);
		void MergeTable(IJoinSession other);
		bool SetFiltered(bool filtered);
		ItemList2<IRowList> SetRowList(ItemList2<IRowList> rows);
		ItemList2<IRowList> GetRowList();
		int GetColumnCount2();
		EvdeFen.Sql.ColumnInfo[] GetColumns2();
		bool SetEditable(bool editable);
		bool IsEmpty();
		bool IsLoaded();
		void SetPageWatcher(EvdeFen.Sql.INextPageWatcher watcher);
		IRowList AddRowList(IRowList rows);
		bool SetJoinTypes(ItemList2<EvdeFen.Sql.JoinType> joinTypes);
		string GetName3();
	}

	/// <summary>
	/// IStreamSource is listed again although IJoinSession already brings it in. C# treats this as
	/// a single base interface, so OpenStream is still implemented once.
	/// </summary>
	internal interface IBindableJoinSession : IJoinSession, IStreamSource
	{
		void BindCursor(IResultCursor cursor);
	}

	/// <summary>
	/// Gives query evaluation access to the root FormulaQuery, the connection host, parameters,
	/// depth, visited tables and several helpers. GetEvaluator and GetValueConverter take a create
	/// flag, so a caller chooses per call whether the context may create the helper.
	/// </summary>
	internal interface IQueryContext
	{
		FormulaQuery GetRootNode();
		IConnectionHost GetConnectionHost();
		EvdeFen.Sql.QueryParameterCollection GetParameters();
		int GetDepth();
		StatementOperationAnalyzer GetScope();
		ConditionBatch GetAliasMap();
		EvdeFen.Sql.QueryParameter GetParameter(string name);
		EvdeFen.Sql.SqlTable GetCurrentTable();
		ColumnMetaCache GetResultSink();
		QueryOptionsBase GetJoinState();
		/// <summary>
		/// A HashSet ignores a duplicate Add and returns false for it. Recording the same SqlTable
		/// twice therefore leaves the visited set unchanged.
		/// </summary>
		System.Collections.Generic.HashSet<EvdeFen.Sql.SqlTable> GetVisitedTables();
		void SetVisitedTables(System.Collections.Generic.HashSet<EvdeFen.Sql.SqlTable> tables);
		CoreTypeConverter GetEvaluator(bool create);
		EvdeFen.Sql.IValueConverter GetValueConverter(bool create);
		bool IsCorrelated();
		CacheFactory GetOuterContext();
		/// <summary>
		/// Returns an IKeyComparer, which is also an IComparer&lt;Criteria2&gt;. It can be handed
		/// to standard sorting calls, and it can build its own IQueryContext through
		/// BuildSortContext.
		/// </summary>
		IKeyComparer GetOrdering();
		bool HasWhere();
		bool HasGroupBy();
		void SetDistinct(bool distinct);
		void AddSubQuery(EvdeFen.Sql.SqlSubQueryExpression expression, ValueListSubQuery subQuery);
		bool IsAggregate();
		bool IsOrdered();
	}

	internal partial interface IAggregateTarget : BoundaryEvaluator, IValueStore
	{
		/// <summary>
		/// IAggregateTarget derives from BoundaryEvaluator, which must therefore be an interface,
		/// and from IValueStore. Implementers supply SetValue, Contains2 and ContainsAll alongside
		/// these join members.
		/// </summary>
		IRowItem JoinRows(IRowList left, IRowList right, int index);
		void InsertJoined(IRowList rows, int index);
		ItemList2<IRowList> BuildJoin(IQueryContext context);
		void SetJoinSources(ItemList2<BoundaryEvaluator> sources);
	}

	/// <summary>
	/// The parameters are typed object, so value types arrive boxed. On two object operands ==
	/// compares references, which means membership tests over boxed numbers need Equals to match
	/// equal values.
	/// </summary>
	internal interface IValueStore
	{
		void SetValue(object value);
		bool Contains2(object value);
		bool ContainsAll(ItemList2<object> values);
	}

	/// <summary>
	/// IList&lt;IRowItem&gt; already includes ICollection&lt;IRowItem&gt; and both IEnumerable
	/// interfaces, so the other listed bases add no members. Implementers supply the whole list API
	/// (indexer, Add, Remove, Count, enumeration) plus the row-specific methods below.
	/// </summary>
	internal interface IRowList : System.Collections.Generic.IList<IRowItem>, System.Collections.Generic.ICollection<IRowItem>, System.Collections.Generic.IEnumerable<IRowItem>, System.Collections.IEnumerable
	{
		int GetCapacity();
		int GetRowCount();
		IRowItem GetRowAt(int index);
		void InsertRow(IRowItem row);
		void AppendRow(IRowItem row);
		/// <summary>
		/// Copy returns the base IRowList type. ISortedRowList adds Clone for callers that need the
		/// sorted type back.
		/// </summary>
		IRowList Copy();
		void AppendList(IRowList rows);
		int GetVersion();
		void TrimTo(int count);
	}

	/// <summary>
	/// CompareTo takes a query context as well as the other item, so IRowItem is not a
	/// System.IComparable. Default sorting helpers cannot use it without a wrapping comparer that
	/// supplies the context.
	/// </summary>
	internal interface IRowItem
	{
		object GetValue();
		void SetValue2(object value);
		void SetOriginalValue(object value);
		bool IsNull();
		int CompareTo(IRowItem other, IQueryContext context);
		int GetHashPart();
		int GetLength();
	}

	/// <summary>
	/// The count is set and read as an int, while rows are added one BoundarySpec at a time and
	/// returned together as an ItemList2.
	/// </summary>
	internal interface IRowCounter
	{
		int CountRows();
		void SetCount(int count);
		void AddRow(BoundarySpec row);
		ItemList2<BoundarySpec> GetRows();
	}

	/// <summary>
	/// Extends IRowItem, so an IIndexedRowItem can go anywhere an IRowItem is expected, including
	/// into any IRowList. GetItemAt returns the same indexed type, so lookups can chain.
	/// </summary>
	internal interface IIndexedRowItem : IRowItem
	{
		IIndexedRowItem GetItemAt(int index);
		int GetIndex();
		bool IsIndexed();
	}

	/// <summary>
	/// The only member IJoinSession and IBindableJoinSession gain from this base; it hands out an
	/// ILengthResolver.
	/// </summary>
	internal interface IStreamSource
	{
		ILengthResolver OpenStream();
	}

	internal interface IRowSource
	{
		ItemList2<IRowList> GetRows();
	}

	/// <summary>
	/// Looks up sizes by name at four widths. Only GetInt64Length returns a long, so a size above
	/// int.MaxValue (2147483647) can be returned only through it.
	/// </summary>
	internal interface ILengthResolver
	{
		int GetInt32Length(string name);
		long GetInt64Length(string name);
		int GetShortLength(string name);
		int GetByteLength(string name);
	}

	/// <summary>
	/// Extends IDataStatement. Results are stored by name through SetResult and GetResult, and
	/// expressions by SqlTable through SetExpression and GetExpression, so one query can hold a
	/// separate expression for each table it touches.
	/// </summary>
	internal interface FormulaQuery : EvdeFen.Sql.IDataStatement
	{
		void SetAlias(ConditionBatch alias);
		ConditionBatch GetAlias();
		bool IsReady();
		void SetTable(EvdeFen.Sql.SqlTable table);
		EvdeFen.Sql.SqlTable GetTable();
		void SetResult(string name, IResultCursor result);
		IResultCursor GetResult(string name);
		EvdeFen.Sql.IDataStatement GetStatement3();
		/// <summary>
		/// Returns a two-level map: outer keys are arbitrary objects, and each value is a map from
		/// string to object.
		/// </summary>
		KeyValueMap<object, KeyValueMap<string, object>> GetParameterMap();
		void SetExpression(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlExpression expression);
		EvdeFen.Sql.SqlExpression GetExpression(EvdeFen.Sql.SqlTable table);
	}

	/// <summary>
	/// Extends the IResultSet interface with setters for columns and rows, so a cursor's contents
	/// can be supplied after it is created rather than only at construction.
	/// </summary>
	internal interface IResultCursor : EvdeFen.Sql.IResultSet
	{
		void SetColumns(EvdeFen.Sql.ColumnInfo[] columns);
		void SetRows(ItemList2<IRowList> rows);
		bool HasMoreRows();
		void CloseCursor();
	}

	internal interface ISequenceBuffer
	{
		void Append(IRowList rows);
		void Prepend(IRowList rows);
		IRowList GetSequence();
		int GetLength();
		void Clear2();
	}

	/// <summary>
	/// An interface that derives from IRowList, so anything typed ColumnItem is also a full row
	/// list and a full IList&lt;IRowItem&gt;. IsLocked, Unlock and GetLockToken add a lock state on
	/// top.
	/// </summary>
	internal interface ColumnItem : IRowList, System.Collections.Generic.IList<IRowItem>, System.Collections.Generic.ICollection<IRowItem>, System.Collections.Generic.IEnumerable<IRowItem>, System.Collections.IEnumerable
	{
		bool IsLocked();
		void Unlock();
		ColumnKey GetLockToken();
	}

	/// <summary>
	/// Both Copy from IRowList and Clone here must be implemented. Clone returns ISortedRowList, so
	/// it keeps the sorted type without a cast.
	/// </summary>
	internal interface ISortedRowList : IRowList, System.Collections.Generic.IList<IRowItem>, System.Collections.Generic.ICollection<IRowItem>, System.Collections.Generic.IEnumerable<IRowItem>, System.Collections.IEnumerable
	{
		int CompareRows(ISortedRowList other, IQueryContext context);
		ISortedRowList Clone();
		void AddRange(ISortedRowList other);
	}

	/// <summary>
	/// Holds one untyped state object. ITransactionObserver and IStatementVisitor both receive an
	/// IContext, so data shared across one transaction's callbacks travels through GetState and
	/// SetState, with a cast on the way out.
	/// </summary>
	internal interface IContext
	{
		object GetState();
		void SetState(object state);
	}

	/// <summary>
	/// Descend returns another navigator, so a path can be walked one name per step, as in
	/// root.Descend(a).Descend(b).LocateField(c, 0).
	/// </summary>
	internal interface IPathNavigator
	{
		IPathNavigator Descend(string name);
		FieldLocation LocateField(string name, int index);
	}

	/// <summary>
	/// A navigator that also exposes an IFieldIndex, so the top of a path is usable both for
	/// descending and for reading index information.
	/// </summary>
	internal interface IPathRoot : IPathNavigator
	{
		IFieldIndex GetRootInfo();
	}

	/// <summary>
	/// Fields are registered as three strings and resolved by name and an int index into a
	/// FieldLocation, the same result type IPathNavigator.LocateField returns.
	/// </summary>
	internal interface IFieldResolver
	{
		void RegisterField(string name, string type, string value);
		FieldLocation ResolveField(string name, int index);
	}

	/// <summary>
	/// Addresses records by table and key strings. It derives from IServiceLocator, which must
	/// therefore be an interface, so a storage provider also serves as that locator.
	/// </summary>
	internal interface IStorageProvider : IServiceLocator
	{
		void WriteRecord(string table, string key, string value);
		void RemoveRecord(string table, string key);
		void UpdateRecord(string table, string key);
		StoredRecord[] FetchRecords(string table, string key, string filter);
		bool RecordExists(string table, string key);
		string ReadValue(string table, string key);
		string ReadName(string key);
		void InsertRecord(string table, string key, string value);
	}

	internal interface IResultApplier
	{
		void ApplyResult(ExecutionContext context, DataItem item);
	}

	internal interface IRecordSource
	{
		ScriptElement GetRecordInfo();
		void BindRecord(ExecutionContext context);
	}

	internal interface IQueryHandler
	{
		void HandleQuery(ExecutionContext context);
		void HandleCommand(CodeEmitter emitter);
		string GetHandlerName();
	}

	/// <summary>
	/// IWriteSink and IHttpContext must both be interfaces for this declaration to compile.
	/// Implementers supply their members as well as AssignPair.
	/// </summary>
	internal interface IDualCursor : IWriteSink, IHttpContext
	{
		void AssignPair(string first, string second);
	}

	internal interface IMergeHandler
	{
		void MergeRows(OAuthSettings settings, MergeTarget target);
	}

	/// <summary>
	/// Visit returns nothing, so a visitor collects whatever it finds in its own fields.
	/// </summary>
	internal interface IVisitor
	{
		void Visit(ParseNode node);
	}

	/// <summary>
	/// Text arrives through AppendText or AppendLine, and most other members act on an item by
	/// name. AddIndex receives all of its columns as one string together with a unique flag.
	/// </summary>
	internal interface IScriptWriter
	{
		void AppendText(string text);
		void AppendLine(string text);
		void AddColumn(string table, string column, string type, bool nullable);
		void RemoveItem(string name);
		void SetValueAt(int index, string value);
		void SetValues(string name, string[] values);
		void ClearBuffer(string name);
		void FlushWrites(string name);
		void CommitChanges(string name);
		void RenameItem(string oldName, string newName);
		void AddIndex(string table, string index, string columns, bool unique);
		void SetOwner(string name, string owner);
	}

	/// <summary>
	/// HasKey lets a caller test a key before GetValue or GetObject. The signatures leave the
	/// result for a missing key to the implementer.
	/// </summary>
	internal interface IDocumentContext
	{
		string ReadTitle();
		ITextReader OpenSection();
		ITextWriter GetCursor();
		IMetaReader GetStyleInfo();
		string ReadBody();
		bool HasContent();
		bool HasKey(string key);
		string GetValue(string key);
		object GetObject(string key);
		void SetObject(string key, object value);
		DataItem LookupRecord(string key, ExecutionContext context);
	}

	internal partial interface ITextReader
	{
		/// <summary>
		/// ITextReader is partial, so other declarations of it in this assembly may add members,
		/// and implementers cover all of them. The read methods take no position argument, so the
		/// reader keeps its own position and the order of calls decides what each one returns.
		/// </summary>
		bool AtEnd();
		bool StartsWith(string text);
		string ReadLine();
		string[] ReadAllLines();
		string ReadUntil(string delimiter);
		string PeekText();
		string[] ReadTokens();
		string ReadQuoted(string quote);
		string ReadWord();
		string ReadRest();
		string ReadValue();
		string SkipTo(string text);
		string[] ReadFields();
		int ReadInt();
		string ReadOptionalText();
		string ReadDigits();
		string ReadAhead();
		string[] SplitText(string separator);
		string ReadIdentifier();
		/// <summary>
		/// GetPosition returns a StreamWrapper rather than a number, so a position is handed back
		/// as an object.
		/// </summary>
		StreamWrapper GetPosition();
		string ReadAfter(string text);
		string[] ReadHeaders();
		string[] ReadBefore(string text);
		string ReadDelimited(string delimiter);
		string ReadCaptured(string pattern);
		string[] ReadLines();
		string[] ReadLabels();
		string ReadMarker();
		string ReadJoined();
		string ReadEscaped();
	}

	internal partial interface ITextWriter
	{
		/// <summary>
		/// ITextWriter is partial as well, so its full member set is the union of all its
		/// declarations.
		/// </summary>
		void WriteAttribute(string name, string value);
		void WriteElement(string name, string value);
		void EndElement();
		void WriteIndented(int indent, string text);
		bool IsOpen();
		void WriteCount(int count);
		int GetDepth();
		void WriteName(string name);
		void WriteText(string text);
		void WriteComment(string text);
		/// <summary>
		/// Same parameter list as IByteSink.WriteBytes and IStreamWriter.WriteBytes. A class
		/// implementing several of these can satisfy them all with one public method, because C#
		/// maps identical signatures to the same method unless they are implemented explicitly.
		/// </summary>
		void WriteBytes(byte[] buffer, int offset, int count);
		void SetIndent(bool indent);
		string GetOutput();
	}

	internal interface IMetaReader
	{
		string[] GetNames();
		string GetMeta(string name);
		void SetMeta(string name, string value);
	}

	/// <summary>
	/// Extends IDataAccess with session details. GetTransaction exposes an ADO.NET DbTransaction;
	/// once Commit or Rollback has run on it, that object cannot be committed or rolled back again.
	/// </summary>
	internal interface ISessionAccess : EvdeFen.Sql.IDataAccess
	{
		ColumnIndex GetMetadata();
		ProviderCapabilities GetCache();
		string GetUserName();
		string GetServerName();
		/// <summary>
		/// The builder this returns takes a DbTransaction through ITableBuilder.SetTransaction, so
		/// the transaction exposed by GetTransaction can be handed to it.
		/// </summary>
		ITableBuilder CreateTableBuilder(ConnectionSettings settings);
		void SetContext(object context);
		void SetTimeout(int timeout);
		System.Data.Common.DbTransaction GetTransaction();
	}

	internal interface IValueMapper
	{
		object MapValue(object value, ConnectionSettings settings);
	}

	internal interface ISqlExecutor
	{
		/// <summary>
		/// The argument list has the shape of string.Format, but args is not a params array.
		/// Callers must build it themselves, as in new object[] { a, b }.
		/// </summary>
		void ExecuteFormat(string format, object[] args);
	}

	internal interface IDbCommandRunner
	{
		/// <summary>
		/// Appends a value to a caller-owned ItemList2 of objects; the list is passed in rather
		/// than returned.
		/// </summary>
		void AddParameterValue(ItemList2<object> parameters, object value);
		string BuildCommandText(string catalog, string schema, string table);
		string BuildSelectText(string catalog, string schema, string table);
		string BuildInsertText(string catalog, string schema, string table);
		EvdeFen.Sql.IResultSet ExecuteReader(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters);
		/// <summary>
		/// Returns int rather than object, so any scalar result reaches the caller as an int.
		/// </summary>
		int ExecuteScalar(string catalog, string schema, string table, object value);
		void ExecuteNonQuery(string catalog, string schema, string table, object value);
		bool IsConnected();
		bool IsInTransaction();
		bool CanRetry();
		void ResetState();
	}

	internal interface IRecordWriter
	{
		void WriteRecord(ConnectionHolder2 holder);
	}

	internal interface ITableBuilder
	{
		void SetTransaction(System.Data.Common.DbTransaction transaction);
		void AddTable(EvdeFen.Sql.SqlTable table);
		void SetColumns(EvdeFen.Sql.ColumnInfo[] columns);
		string GetTableName();
		void LoadTable(System.Data.DataTable table);
		void ClearTable();
	}

	internal partial interface IConnectionHost : EvdeFen.Sql.IDataConnection, IErrorSink
	{
		/// <summary>
		/// IConnectionHost is partial and extends IDataConnection and IErrorSink, so a host also
		/// offers ReportMessage and LogException. The typed setting and option getters each take a
		/// defaultValue argument for the case the implementer treats as unset.
		/// </summary>
		EvdeFen.Sql.IDataAccess GetPrimaryAccess();
		EvdeFen.Sql.IDataAccess GetSecondaryAccess();
		CacheSettings2 GetSessionState();
		ISessionAccess CreateSession(bool shared);
		IRowLocator GetStatementCache();
		string GetConnectionProperty(string name);
		bool GetBoolSetting(string name, bool defaultValue);
		int GetIntSetting(string name, int defaultValue);
		object GetOption(EvdeFen.Sql.DbOptions option);
		string GetStringOption(EvdeFen.Sql.DbOptions option, string defaultValue);
		string[] GetListOption(EvdeFen.Sql.DbOptions option, string[] defaultValue);
		bool GetBoolOption(EvdeFen.Sql.DbOptions option, bool defaultValue);
		int GetIntOption(EvdeFen.Sql.DbOptions option, int defaultValue);
		bool IsFeatureEnabled(string feature);
		string GetDateFormat();
		EvdeFen.Sql.SourceDataTimeFormats GetTimeFormats();
		CoreTypeConverter GetLogSink();
		CoreTypeConverter GetTraceSink();
		EvdeFen.Sql.IFunctionResolver GetFunctionResolver(EvdeFen.Sql.SqlStatement statement);
		EvdeFen.Sql.IQueryEvaluation GetQueryEvaluation();
		ResultSetState GetEventHub();
		EvdeFen.Sql.FormulaEvaluationContext GetFormulaContext();
		EvdeFen.Sql.NormalizationOption GetNormalization();
		EvdeFen.Sql.IFormulaBuilder GetFormulaBuilder();
		object CreateInstance(System.Type type);
		/// <summary>
		/// Obsolete without a message or an error flag, so calls still compile and only produce a
		/// warning.
		/// </summary>
		[System.Obsolete]
		void LogLegacy(string message, int level, string category, string detail);
		/// <summary>
		/// Because args is params, LogEvent(level, entry, "x {0}", v) works without an explicit
		/// array. Passing a bare null for args passes a null array, not an array holding null.
		/// </summary>
		void LogEvent(int level, LogEntry2 entry, string format, params object[] args);
		void Reconnect();
		void SetCredentials(string user, string password, string domain);
		KeyValueMap<string, ColumnInfoCollection> PrepareStatement(EvdeFen.Sql.SqlStatement statement);
		ConnectionSettings4 GetTransactionState();
		uint GetConnectionId();
		ProviderConnection GetPool();
		void Disconnect2();
		BulkRowsTable GetDiagnostics();
		ItemList2<string> GetWarnings(string name);
	}

	internal interface IConnectionFactory
	{
		/// <summary>
		/// Takes a plain IDataConnection, so a caller can test a factory against a connection
		/// before asking it for an access or metadata handler.
		/// </summary>
		bool Matches(EvdeFen.Sql.IDataConnection connection);
		CacheHandlerBase CreateAccess();
		CacheHandlerBase CreateMetadata();
	}

	/// <summary>
	/// Does not derive from System.IDisposable, so a using statement does not accept it and Release
	/// is called explicitly.
	/// </summary>
	internal interface IDisposable2
	{
		void Release();
	}

	internal interface IBatchRunner
	{
		/// <summary>
		/// RunBatch returns nothing and results come back separately, so GetBatchResults is read
		/// after RunBatch.
		/// </summary>
		void RunBatch();
		ItemList2<ConnectionProperties2> GetBatchResults();
	}

	internal interface IValueReader
	{
		bool IsDbNull();
		object ReadValueAt(EvdeFen.Sql.IResultSet results, int index);
		string ReadString(EvdeFen.Sql.IResultSet results);
		EvdeFen.Sql.ColumnInfo GetColumnInfo();
	}

	internal interface IColumnDefinitionBuilder
	{
		void SetNullable(bool nullable);
		bool IsPrimary();
		bool IsUnique();
		string SetDefault(string value);
		EvdeFen.Sql.SqlColumnDefinition BuildDefinition(EvdeFen.Sql.SqlColumn column);
		bool ApplyCrossJoin(EvdeFen.Sql.SqlCrossApply crossApply);
	}

	/// <summary>
	/// TResult and TSource are invariant (neither in nor out), so an IMapper&lt;object, string&gt;
	/// cannot be used where an IMapper&lt;object, object&gt; is expected.
	/// </summary>
	internal interface IMapper<TResult, TSource>
	{
		TResult Map2222(IBindingResult<TSource> binding, TSource source);
	}

	internal interface INameProvider
	{
		void SetName(string name);
	}

	internal interface IConverter<TResult>
	{
		/// <summary>
		/// Also invariant. Convert receives the whole connection host, so a conversion can read the
		/// host's settings and options.
		/// </summary>
		TResult Convert(IConnectionHost host);
	}

	internal interface ISqlBuilder
	{
		Sql BuildSql(string text);
	}

	/// <summary>
	/// Every callback receives an IContext, and the statement callbacks also receive the
	/// IStatementVisitor involved. OnStatementFailed carries the exception as well.
	/// </summary>
	internal interface ITransactionObserver
	{
		void OnBegin(IContext context);
		void OnCommit(IContext context);
		void OnRollback(IContext context);
		void OnStatementStart(IContext context, IStatementVisitor statement);
		void OnStatementEnd(IContext context, IStatementVisitor statement);
		void OnStatementFailed(IContext context, IStatementVisitor statement, System.Exception exception);
	}

	internal interface IStatementVisitor
	{
		string GetStatementText();
		void VisitStatement(IContext context);
	}

	internal interface IKeyResolver
	{
		string[] ResolveKeys(string catalog, string schema, string table);
	}

	internal interface IColumnSource
	{
		EvdeFen.Sql.ColumnInfo[] GetColumns();
	}

	internal interface IMetadataLoader
	{
		void LoadTable(EvdeFen.Sql.TableInfo table);
		void LoadColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] columns);
		void LoadIndexes();
		void LoadKeys();
		void LoadRelations(EvdeFen.Sql.SqlTable table);
	}

	internal interface IColumnCollector
	{
		/// <summary>
		/// Same signature as IColumnLoader.LoadColumns. The two are distinct types, so an
		/// implementer of one cannot be used as the other unless it declares both.
		/// </summary>
		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> CollectColumns(EvdeFen.Sql.IDataMetadata metadata, QueryExecutor executor);
	}

	internal interface IParserState
	{
		void AttachParser(EvdeFen.Sql.SqlParser parser);
		void Reset();
		void SetStrict(bool strict);
		ItemList2<ConnectionProperties2> GetTokens();
	}

	internal interface IReportWriter
	{
		void WriteHeader(CacheContext context);
		void WriteRows(ItemList2<ConnectionProperties2> rows);
	}

	internal partial interface IRowRemover
	{
		/// <summary>
		/// IRowRemover is partial. RemoveRow, like IRowEmitter.EmitRow and the IRowMover methods,
		/// works from a CacheContext.
		/// </summary>
		void RemoveRow(CacheContext context);
	}

	internal interface IByteSink
	{
		void WriteBytes(byte[] buffer, int offset, int count);
	}

	internal interface IRowEmitter
	{
		void EmitRow(CacheContext context);
		void EmitRows(ItemList2<ConnectionProperties2> rows);
	}

	internal interface IClock
	{
		void Start();
		void Stop();
		long GetElapsedTicks();
	}

	internal interface IRefresher
	{
		void Refresh();
	}

	internal interface IFieldSetter
	{
		void SetField(TextBuffer buffer);
		void SetFieldValue(TextBuffer buffer, string value);
	}

	internal interface IColumnMapper
	{
		StreamWrapper MapColumn(ProviderConnection connection, EvdeFen.Sql.ColumnInfo column, ConnectionProperties2 row);
	}

	internal interface IPageSizer
	{
		void SetPageSize(int pageSize, int pageIndex);
	}

	internal interface ICharSink
	{
		void WriteChars(char[] buffer);
		void WriteCharRange(char[] buffer, int offset, int count);
		void FlushChars();
		void CloseChars();
	}

	internal interface IProgressListener
	{
		void ReportProgress(string message, int percent);
	}

	internal interface ICharBlockSink
	{
		void WriteBlock(char[] buffer, int offset, int count);
	}

	/// <summary>
	/// Inherits IComparer&lt;Criteria2&gt;, so implementers supply Compare(Criteria2, Criteria2).
	/// By that contract Compare returns negative, zero or positive, and the comparer can be passed
	/// to List&lt;T&gt;.Sort or SortedSet&lt;T&gt;.
	/// </summary>
	internal interface IKeyComparer : System.Collections.Generic.IComparer<Criteria2>
	{
		IQueryContext BuildSortContext();
	}

	/// <summary>
	/// Each of the four values (name, kind, ColumnInfo and value list) has a getter and a matching
	/// setter.
	/// </summary>
	internal interface IColumnDescriptor
	{
		string GetColumnName();
		ProviderHelpers.DataKind GetColumnType();
		EvdeFen.Sql.ColumnInfo GetColumnInfo();
		ItemList2<string> GetColumnValues();
		void SetColumnName(string name);
		void SetColumnType(ProviderHelpers.DataKind kind);
		void SetColumnInfo(EvdeFen.Sql.ColumnInfo column);
		void SetColumnValues(ItemList2<string> values);
	}

	internal interface IErrorNotifier
	{
		void NotifyError(string message);
	}

	internal interface IPropertyStore
	{
		string GetProperty(string name);
		void SetProperty(string name, string value);
		void SetIntProperty(string name, int value);
		void RemoveProperty(string name);
		bool HasProperty(string name);
	}

	/// <summary>
	/// Every Get method has a Set method that takes the same arguments plus an array of the
	/// returned type. For example, GetColumns(catalog, schema, table) pairs with
	/// SetColumns(catalog, schema, table, columns), and GetForeignKeys carries keyType into
	/// SetForeignKeys.
	/// </summary>
	internal interface ICacheStore
	{
		EvdeFen.Sql.CatalogInfo[] GetCatalogs();
		EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog);
		EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes);
		EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedure);
		EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table);
		EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
		EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table);
		EvdeFen.Sql.PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table);
		EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType);
		void SetCatalogs(EvdeFen.Sql.CatalogInfo[] catalogs);
		void SetSchemas(string catalog, EvdeFen.Sql.SchemaInfo[] schemas);
		void SetTables(string catalog, string schema, string table, string[] tableTypes, EvdeFen.Sql.TableInfo[] tables);
		void SetProcedures(string catalog, string schema, string procedure, EvdeFen.Sql.SpInfo[] procedures);
		void SetColumns(string catalog, string schema, string table, EvdeFen.Sql.ColumnInfo[] columns);
		void SetProcedureParameters(string catalog, string schema, string procedure, EvdeFen.Sql.SpParameterInfo[] parameters);
		void SetIndexes(string catalog, string schema, string table, EvdeFen.Sql.IndexInfo[] indexes);
		void SetPrimaryKeys(string catalog, string schema, string table, EvdeFen.Sql.PrimaryKeyInfo[] keys);
		void SetForeignKeys(string catalog, string schema, string table, int keyType, EvdeFen.Sql.ForeignKeyInfo[] keys);
	}

	internal interface ITicket
	{
		void Cancel();
	}

	/// <summary>
	/// Stores ITicket values by name. FindHandler hands one back, and Cancel can then be called on
	/// it.
	/// </summary>
	internal interface IHandlerRegistry
	{
		void RegisterHandler(string name, ITicket ticket);
		ITicket FindHandler(string name);
		void UnregisterHandler(string name);
		void ClearHandlers();
	}

	internal interface IOperationResult
	{
		void Complete();
		bool HasFailed();
		string GetMessage();
		ItemList2<ConnectionProperties2> GetRowsAffected();
		ItemList2<ConnectionProperties2> GetOutputRows();
		ColumnInfoCollection GetSource();
		System.Exception GetException();
	}

	internal interface IRowLocator
	{
		QueryExecutor LocateRow(ProviderConnection connection, int index, string key);
		QueryExecutor LocateByParser(ProviderConnection connection, EvdeFen.Sql.SqlParser parser);
	}

	internal interface IColumnWriter
	{
		void WriteColumnA(int code, string text);
		void WriteColumnB(string name, int code, string text);
		void WriteColumnC(int code, string text);
		void WriteColumnIndex(int index);
		void WriteColumnD(int code, string text);
		void WriteColumnE(string name, string value);
		void WriteColumnF(int code, string name, string value);
		void WriteColumnFlags(string name, bool[] flags);
		void WriteColumnRow(string first, string second, string third, string fourth, string fifth, bool flag);
		void WriteColumnBlob(byte[] data, string first, string second, string third, bool[] flags);
		void WriteColumnName(string name);
		void WriteColumnSize(int size);
		void WriteColumnTriple(string name, int code, string text);
		void WriteColumnLong(int code, long value, int length);
	}

	internal interface IIntWriter
	{
		void WriteIntField(int value, string text);
		void WriteLongField(long value, int length);
	}

	internal interface IRecordExporter
	{
		void ExportRecord(string name, int code, int length, string text);
		void ExportPair(string name, int code, string text);
		void ExportAlias(string name, int code, int length, string text);
		void ExportCode(int code, string text);
		void ExportFullRecord(int code, string first, int length, string second, string third, string fourth, string fifth, bool flag, byte[] data, string sixth, int count);
		void ExportWithBlob(string name, int code, byte[] data, string first, string second, string third, bool[] flags);
		void ExportWithMark(string name, int code, byte[] data, string first, string second, string third, bool[] flags);
		void ExportLabeled(string name, int code, string text);
	}

	internal interface IBufferedLines
	{
		void SetLines(int index, string[] lines);
		/// <summary>
		/// GetLineIterator returns an ILineCursor, which extends ILineReader, while GetLineSlice
		/// returns only an ILineReader. A slice therefore offers read members only, and an iterator
		/// can also change lines through SetLineAt and ReplaceRange.
		/// </summary>
		ILineCursor GetLineIterator();
		void AppendIterator(ILineCursor cursor);
		ILineReader GetLineSlice(int index);
		bool HasLines();
		void RemoveIterator(ILineCursor cursor);
		void ResetLines();
	}

	internal interface ILineCursor : ILineReader
	{
		void MoveFirst();
		void SetLineAt(int index, string line);
		void ReplaceRange(int start, int end, string text);
		bool MoveNext();
		void ResetCursor();
	}

	internal interface ILineReader
	{
		string[] ReadLines();
		int GetLineCount();
		int GetCurrentLine();
		string GetRange(int start, int end);
		void SkipLine();
	}

	internal interface IQueryTextBuilder
	{
		KeyValueMap<string, string> GetParameters();
		ItemList2<string> GetColumnNames();
		string BuildFragment(bool quoted);
		string BuildClause(string text, bool quoted);
		void ResetBuilder();
	}

	internal interface IColumnLoader
	{
		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> LoadColumns(EvdeFen.Sql.IDataMetadata metadata, QueryExecutor executor);
	}

	internal interface IKeyNameProvider
	{
		ItemList2<string> GetKeyNames();
		string GetKeyName(string key);
	}

	internal interface IConnectionSupport : EvdeFen.Sql.ISupportConnection
	{
		EvdeFen.Sql.TableInfo GetTableInfo(string catalog, string schema, string table);
		EvdeFen.Sql.ColumnInfo[] GetColumnInfos(string catalog, string schema, string table);
	}

	internal interface ITableBinder
	{
		/// <summary>
		/// ITableBinder, ICriteriaApplier and IColumnBinder all take a ColumnMetaInfoProvider
		/// first, so the same provider object can be passed through all three bindings.
		/// </summary>
		void BindTable(ColumnMetaInfoProvider provider, EvdeFen.Sql.SqlTable table);
	}

	internal interface ICriteriaApplier
	{
		void ApplyCriteria(ColumnMetaInfoProvider provider, EvdeFen.Sql.SqlCriteria criteria);
	}

	internal interface IColumnBinder
	{
		void BindColumn(ColumnMetaInfoProvider provider, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo columnInfo);
		void BindValue(ColumnMetaInfoProvider provider, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, ProviderException error, bool[] flags);
	}

	internal interface IQueryRewriter
	{
		/// <summary>
		/// One query goes in and an array comes out, so a rewrite can return several queries, or
		/// none as a zero-length array.
		/// </summary>
		EvdeFen.Sql.SQLQuery[] RewriteQuery(ProviderConnection connection, EvdeFen.Sql.SQLQuery query);
	}

	internal interface IFullOperationResult : IOperationResult
	{
		/// <summary>
		/// Extends IOperationResult, so every full result also offers Complete, HasFailed, the row
		/// lists, the source and the exception.
		/// </summary>
		ILineReader GetLineReader();
	}

	internal interface IRowBatch
	{
		void AddBatch(int index, ItemList2<ConnectionProperties2> rows);
	}

	internal interface IExceptionPolicy
	{
		bool ShouldRetry(System.Exception exception);
		void HandleException(System.Exception exception);
	}

	internal interface IRowCountSource
	{
		int GetRowTotal();
	}

	internal interface IFactory
	{
		/// <summary>
		/// Both methods take the same four strings and return object, so callers choose between
		/// them by name and cast the result.
		/// </summary>
		object CreateFirst(string first, string second, string third, string fourth);
		object CreateSecond(string first, string second, string third, string fourth);
	}

	internal interface IRowMover
	{
		void MoveUp(CacheContext context);
		void MoveDown(CacheContext context);
	}

	internal interface ITableRouter
	{
		ColumnMap RouteTable(EvdeFen.Sql.SqlTable table);
	}

	internal interface IRowMapper
	{
		ColumnDataResult MapRow(EvdeFen.Sql.IResultSet results, EvdeFen.Sql.SqlTable table, ConnectionSettings settings);
	}

	internal interface IPathWriter
	{
		void WritePath(string path);
		void ClearPath();
		void AppendPath(string path);
		void TrimPath(string path);
	}

	internal interface IOrdinalSource
	{
		int GetOrdinal();
	}

	internal interface INameListSource
	{
		string[] GetNames();
	}

	internal interface IBoolSource
	{
		bool GetFlag();
	}

	internal interface IStringResolver
	{
		string ResolveString(string key, string defaultValue);
	}

	internal interface ITextFormatter
	{
		string Format(string text);
	}

	internal interface IIdleHandler
	{
		void OnIdle(string message);
		void ResumeIdle();
	}

	internal interface IByteReader
	{
		bool CanRead(int offset, int count);
		/// <summary>
		/// Every out parameter must be assigned before the method returns normally, including when
		/// it returns false. Callers can therefore always read buffer, offset, count and encoding
		/// afterwards.
		/// </summary>
		bool ReadBytes(int index, out byte[] buffer, out int offset, out int count, out System.Text.Encoding encoding);
	}

	internal interface IByteLogger
	{
		void LogBytes(EvdeFen.Sql.ILogger logger, byte[] data, object source, bool[] flags);
		bool IsEnabled();
	}

	internal interface IBlockWriter
	{
		void Flush();
		/// <summary>
		/// Unlike the other block writers, this one passes a code, the data and a last flag.
		/// </summary>
		void WriteBlock(int code, byte[] data, bool last);
		void WriteError(int code, System.Exception exception);
	}

	internal interface ILogWriter
	{
		void WriteInfo(int code, string text);
		void WriteEntry(string name, int code, string text);
		void WriteWarning(int code, string text);
		void WriteNotice(int code, string text);
		void WritePair(string name, string value);
		void WriteTagged(int code, string name, string value);
		void WriteFlags(string name, bool[] flags);
		void WriteRecordLine(string first, string second, string third, string fourth, string fifth, bool flag);
		/// <summary>
		/// The shape (byte[], string, string, string, bool[]) recurs across these writers, for
		/// example WriteColumnBlob, WriteBlobField, EncodeBlob, WriteRecordBlob, WriteChunkBlob and
		/// WriteUnitBlob. Each still needs its own method, since the names differ.
		/// </summary>
		void WriteBlob(byte[] data, string first, string second, string third, bool[] flags);
		void WriteText(string text);
		void WriteCode(int code);
		void WriteLevel(int level);
		void WriteLabeled(string name, int code, string text);
		void WriteSlice(int code, byte[] data, int offset, int count);
	}

	internal interface IBinaryWriter
	{
		void WriteInt32(int value);
		/// <summary>
		/// The unsigned and narrow writers take int or long, so a uint or ulong argument needs an
		/// explicit cast. For example, unchecked((int)3000000000u) passes -1294967296.
		/// </summary>
		void WriteUInt32(int value);
		void WriteInt16(int value);
		void WriteByte(int value);
		void WriteInt64(long value);
		void WriteSingle(float value);
		void WriteDouble(double value);
		void WriteChar(int value);
		void WriteShort(int value);
		void WriteSByte(int value);
		void WriteUInt64(long value);
		void WriteFloat(float value);
		void WriteReal(double value);
		void WriteBytes(byte[] value);
		/// <summary>
		/// The encoding is chosen per call, and byte sizes differ by encoding: "abc" is 3 bytes in
		/// UTF-8 and 6 bytes in Encoding.Unicode.
		/// </summary>
		int WriteString(string value, System.Text.Encoding encoding);
	}

	internal interface IBinaryReader
	{
		bool ReadBoolean();
		int ReadByte2();
		int ReadInt16();
		int ReadByte();
		int ReadInt32();
		long ReadInt64();
		float ReadSingle();
		double ReadDouble();
		int ReadShort();
		int ReadSByte();
		int ReadUInt16();
		long ReadUInt64();
		float ReadFloat();
		double ReadReal();
		byte[] ReadBytes(int count);
		/// <summary>
		/// The length and the encoding are passed together. For UTF-16, three characters take six
		/// bytes, so callers pass the unit the implementer expects.
		/// </summary>
		string ReadString(int length, System.Text.Encoding encoding);
	}

	internal interface IFieldWriter
	{
		void WriteTriple(string name, int code, string text);
		void WriteCode(int code);
		void WritePairField(int code, string text);
		void WriteNamed(string name, string value);
		void WriteSized(int code, string text, int size);
		void WriteTagged(int code, string text);
		void WriteBlobField(byte[] data, string first, string second, string third, bool[] flags);
		void WriteLabel(string label);
		void WriteMarker(int marker);
		/// <summary>
		/// EncodeRaw, WriteRecordRaw, WriteChunkRaw, WriteRawRecord and WriteMeta take code, value,
		/// length and data. This one adds a trailing bool, so a type implementing it alongside
		/// those needs a separate method.
		/// </summary>
		void WriteRawField(int code, long value, int length, byte[] data, bool last);
	}

	internal interface IRecordEncoder
	{
		void EncodeTriple(string name, int code, string text);
		void EncodeCode(int code);
		void EncodePair(int code, string text);
		void EncodeName(string name);
		void EncodeTagged(int code, string text);
		void EncodeBlob(byte[] data, string first, string second, string third, bool[] flags);
		void EncodeLabel(string label);
		void EncodeMarker(int marker);
		void EncodeRaw(int code, long value, int length, byte[] data);
	}

	internal interface IFieldSink
	{
		void SinkField(int code, string text);
		void SinkPair(string name, string value);
		void SinkQuad(string first, string second, string third, string fourth);
		void SinkBlob(string first, string second, string third, byte[] data);
		void SinkList(string name, string[] values, string text, bool[] flags);
	}

	internal interface IListWriter
	{
		void WriteFlags(int code, bool[] flags);
		void WriteMark(int mark);
		void WriteEntry(string name, int code, int length, string text, bool[] flags);
		void WriteNames(string[] names, bool[] flags);
		/// <summary>
		/// IListWriter and IBlockWriter2 declare five members with identical parameter lists under
		/// different names, so a class implementing both still writes a method per name.
		/// </summary>
		void WriteSpan(byte[] data, string name, long offset, int length);
	}

	internal interface IDocumentWriter
	{
		/// <summary>
		/// WriteHeader, WriteCell and WriteFooter share the (int, string) shape, and WriteBytes and
		/// WriteTail both take a single byte array.
		/// </summary>
		void WriteHeader(int code, string text);
		void WriteRow(string name, int code, string text);
		void WriteCell(int code, string text);
		void WriteFooter(int code, string text);
		void WriteTriplet(int code, string name, string value);
		void WriteLines(string[] lines);
		void WriteSection(string first, string second, string third, string[] values, bool flag);
		void WriteDocumentBlob(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] flags);
		void WriteTitle(string title);
		void WriteBytes(byte[] data);
		void WriteTail(byte[] data);
	}

	internal interface IStreamWriter
	{
		void WriteBytes(byte[] buffer, int offset, int count);
		void WriteField(int code, string text);
		void WriteBlock(byte[] data, string first, string second, string third, bool[] flags);
		void EndStream();
		void WriteRange(byte[] buffer, int offset, int count);
		void Flush();
		/// <summary>
		/// WriteBlock and WriteSegment have the same parameter list, so argument types cannot tell
		/// them apart; each call picks one by name.
		/// </summary>
		void WriteSegment(byte[] data, string first, string second, string third, bool[] flags);
		void WriteLine(string line);
	}

	internal interface IBlockWriter2
	{
		void WriteBlockFlags(int code, bool[] flags);
		void WriteBlockCode(int code);
		void WriteBlockEntry(string name, int code, int length, string text, bool[] flags);
		void WriteBlockNames(string[] names, bool[] flags);
		void WriteBlockSpan(byte[] data, string name, long offset, int length);
	}

	internal interface IExportWriter
	{
		/// <summary>
		/// ExportA, ExportC and ExportD share (int, string). ExportF, ExportH, ExportI, ExportK and
		/// ExportQ take one string. ExportJ and ExportL share (string, string, byte[], bool[]).
		/// </summary>
		void ExportA(int code, string text);
		void ExportB(string name, int code, string text);
		void ExportC(int code, string text);
		void ExportD(int code, string text);
		void ExportE(int code, string name, string value);
		void ExportF(string text);
		void ExportG(string name, byte[] data);
		void ExportH(string text);
		void ExportI(string text);
		void ExportJ(string name, string value, byte[] data, bool[] flags);
		void ExportK(string text);
		void ExportL(string name, string value, byte[] data, bool[] flags);
		void ExportM(string name, string value, byte[] data);
		void ExportN(string[] values);
		void ExportO(string first, string second, string third, string[] values, bool flag);
		void ExportP(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] flags);
		void ExportQ(string text);
	}

	internal interface IReportBuilder
	{
		void AddSection(int code, string text);
		void AddRowLine(string name, int code, string text);
		void AddPrefix(int code, string text);
		void AddSuffix(int code, string text);
		void AddTriple(int code, string name, string value);
		/// <summary>
		/// AddGridRow takes seven ints in a row. Named arguments such as third: 5 keep the
		/// positions readable at the call site.
		/// </summary>
		void AddGridRow(string name, int first, int second, int third, int fourth, int fifth, int sixth, int seventh, bool[] flags);
		void AddTitle(string title);
		void AddBlob(string name, byte[] data);
		void AddLabel(string label);
		void AddCaption(string caption);
		void AddDetailRow(string first, string second, string third, int code, string fourth, int length, bool[] flags);
		void AddNote(string note);
		void AddFlaggedBlob(string name, string value, byte[] data, bool[] flags);
		void AddBlobPair(string name, string value, byte[] data);
		void AddNames(string[] names);
		void AddListRow(string first, string second, string third, string[] values, bool flag);
		void AddFullBlob(byte[] data, string first, string second, string third, string fourth, string fifth, bool[] flags);
		void AddMarker(string marker);
	}

	internal interface IEventLogger
	{
		/// <summary>
		/// LogEventA and LogEventC share (string, string, int, string); LogEventB, LogEventG and
		/// LogEventH take three strings; LogEventF and LogEventJ take four.
		/// </summary>
		void LogEventA(string first, string second, int code, string text);
		void LogEventB(string first, string second, string third);
		void ResetLog();
		void LogEventC(string first, string second, int code, string text);
		void LogEventD(int code, string text);
		void LogEventE(string first, string second);
		void LogEventF(string first, string second, string third, string fourth);
		void LogEventG(string first, string second, string third);
		void LogEventH(string first, string second, string third);
		void LogEventI(string text);
		void LogEventJ(string first, string second, string third, string fourth);
		void LogEventFull(int code, string first, int length, string second, string third, string fourth, string fifth, int count);
	}

	internal interface IIntLongWriter
	{
		/// <summary>
		/// IIntWriter, IIntLongWriter and IRangeWriter each declare an (int, string) member and a
		/// (long, int) member under different names, so a class implementing all three needs six
		/// methods.
		/// </summary>
		void WriteIntText(int value, string text);
		void WriteLongInt(long value, int length);
	}

	internal interface IRecordStreamWriter
	{
		void WriteCode(int code);
		void WriteKeyed(int code, string text);
		void WriteCountFlags(int code, int count, bool[] flags);
		void WritePairText(string name, string value);
		void WriteTripleText(int code, string name, string value);
		void WriteHeaderRow(string first, string second, int code, string third, string fourth, string fifth);
		void WriteRange(int code, long start, long end, int length);
		/// <summary>
		/// Twelve positional parameters, including runs of adjacent strings. Named arguments at the
		/// call site guard against swapping them.
		/// </summary>
		void WriteFullHeader(string first, string second, string third, int code, string fourth, string fifth, long size, string sixth, string seventh, string eighth, bool flag, string ninth);
		void WriteBlobRow(byte[] data, string first, string second, string third, bool[] flags);
		void WriteNameText(string name);
		void WriteSizeCode(int size);
		void WriteRawRecord(int code, long value, int length, byte[] data);
	}

	internal interface IRangeWriter
	{
		void WriteRangeText(int code, string text);
		void WriteRangeLong(long value, int length);
	}

	internal interface IChunkWriter
	{
		void WriteChunkCode(int code);
		void WriteChunkText(int code, string text);
		void WriteChunkFlags(int code, int count, bool[] flags);
		void WriteChunkPair(string name, string value);
		void WriteChunkTriple(int code, string name, string value);
		void WriteChunkRange(int code, long start, long end, int length);
		void WriteChunkRow(string first, string second, string third, int code, string fourth, long size, string fifth);
		void WriteChunkAlt(string first, string second, string third, int code);
		void WriteChunkBlob(byte[] data, string first, string second, string third, bool[] flags);
		void WriteChunkName(string name);
		void WriteChunkSize(int size);
		void WriteChunkRaw(int code, long value, int length, byte[] data);
	}

	internal interface IStreamRecordWriter
	{
		void WriteRecordCode(int code);
		void WriteRecordText(int code, string text);
		void WriteRecordFlags(int code, int count, bool[] flags);
		void WriteRecordPair(string name, string value);
		void WriteRecordTriple(int code, string name, string value);
		void WriteRecordRange(int code, long start, long end, int length);
		void WriteRecordRow(string first, string second, string third, int code, string fourth, long size, int count, string fifth, string sixth, bool flag);
		void WriteRecordAlt(string first, string second, string third, string fourth, int code, int length, string fifth);
		void WriteRecordBlob(byte[] data, string first, string second, string third, bool[] flags);
		void WriteRecordName(string name);
		void WriteRecordSize(int size);
		void WriteRecordRaw(int code, long value, int length, byte[] data);
	}

	internal interface IBatchWriter
	{
		void WriteBatchBlob(byte[] data, string first, string second, string third, int code, int length);
		void WriteBatchFlagged(byte[] data, string first, string second, string third, bool flag);
		void WriteBatchEntry(int code, string text);
		void WriteBatchRow(string name, int code, string text, int length);
		void WriteBatchTriple(int code, string name, string value);
		void WriteBatchName(string name);
	}

	internal interface IPageWriter
	{
		void WritePageCode(int code, string text);
		void WritePageTriple(int code, string name, string value);
		void WritePageRow(int code, string name, int length, string text, bool flag);
		void WritePageBlob(string name, int code, byte[] data, string first, string second, string third, bool[] flags);
		void WritePageText(string name, int code, string text);
	}

	internal interface IRowPatcher
	{
		void PatchRow(int code, string text);
		void PatchTriple(int code, string name, string value);
		void PatchQuad(string first, string second, string third, string fourth);
		void PatchBlob(string first, string second, string third, byte[] data);
	}

	internal interface IFullWriter
	{
		/// <summary>
		/// Twelve parameters, with two adjacent bools. Named arguments such as firstFlag: true,
		/// secondFlag: false make the order visible where the method is called.
		/// </summary>
		void WriteFullRecord(string first, string second, int code, string third, long size, string fourth, string fifth, string sixth, string seventh, bool firstFlag, bool secondFlag, int count);
		void WriteNumbered(string name, int code, int length);
		void WriteFlagged(string first, string second, string third, bool flag, int code);
		void WriteCountOnly(int count);
		void WriteCoded(int code, string text);
		void WriteIndexFlags(int code, int count, bool[] flags);
		void WriteBound(string name, string value);
		void WriteUnit(int code, string name, string value);
		void WriteFivePart(string first, string second, string third, string fourth, string fifth);
		void WriteSingleText(string text);
		void WriteSpanRange(int code, long start, long end, int length);
		void WriteUnitBlob(byte[] data, string first, string second, string third, bool[] flags);
		void WriteUnitName(string name);
		void WriteQuickCode(int code);
		void WriteMeta(int code, long value, int length, byte[] data);
	}
	#endregion
}
