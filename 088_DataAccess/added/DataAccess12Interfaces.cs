namespace DataAccess
{
	// Copies, as they stand, of small interfaces of src/DataAccess.12.cs, which stays out with the knot, that name no type of
	// the knot; the files that implement or call them build with these. Delete the copies when DataAccess.12.cs builds.

	internal interface INameListSource
	{
		string[] GetNames();
	}

	internal interface IValueMapper
	{
		object MapValue(object value, ConnectionSettings settings);
	}

	internal interface IIdleHandler
	{
		void OnIdle(string message);
		void ResumeIdle();
	}

	internal interface ITicket
	{
		void Cancel();
	}

	internal interface IHandlerRegistry
	{
		void RegisterHandler(string name, ITicket ticket);
		ITicket FindHandler(string name);
		void UnregisterHandler(string name);
		void ClearHandlers();
	}

	internal interface IKeyResolver
	{
		string[] ResolveKeys(string catalog, string schema, string table);
	}

	internal interface ICharSink
	{
		void WriteChars(char[] buffer);
		void WriteCharRange(char[] buffer, int offset, int count);
		void FlushChars();
		void CloseChars();
	}

	internal interface IClock
	{
		void Start();
		void Stop();
		long GetElapsedTicks();
	}

	internal interface IByteLogger
	{
		void LogBytes(EvdeFen.Sql.ILogger logger, byte[] data, object source, bool[] flags);
		bool IsEnabled();
	}

	internal interface IBufferedLines
	{
		void SetLines(int index, string[] lines);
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

	internal interface ITextFormatter
	{
		string Format(string text);
	}

	internal interface IPropertyStore
	{
		string GetProperty(string name);
		void SetProperty(string name, string value);
		void SetIntProperty(string name, int value);
		void RemoveProperty(string name);
		bool HasProperty(string name);
	}


	internal interface ISqlExecutor
	{
		void ExecuteFormat(string format, object[] args);
	}

	internal interface IByteSink
	{
		void WriteBytes(byte[] buffer, int offset, int count);
	}

	internal interface ICharBlockSink
	{
		void WriteBlock(char[] buffer, int offset, int count);
	}

	internal interface IStringResolver
	{
		string ResolveString(string key, string defaultValue);
	}

	internal interface IKeyNameProvider
	{
		ItemList2<string> GetKeyNames();
		string GetKeyName(string key);
	}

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

	/// <summary>
	/// ISessionAccess extends CData.Sql.IDataAccess and exposes the DbTransaction in use, which may
	/// be null when none is active.
	/// </summary>
	internal interface ISessionAccess : EvdeFen.Sql.IDataAccess
	{
		ColumnIndex GetMetadata();
		ProviderCapabilities GetCache();
		string GetUserName();
		string GetServerName();
		ITableBuilder CreateTableBuilder(ConnectionSettings settings);
		void SetContext(object context);
		void SetTimeout(int timeout);
		System.Data.Common.DbTransaction GetTransaction();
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

	/// <summary>
	/// Count is the only length information for Items. Nothing ties the two together, so a reader
	/// must trust Count and must not read past it.
	/// </summary>
	internal struct DetailInfo
	{
		public uint Count;
		/// <summary>
		/// This is a pointer to pointers to signed bytes, i.e. a native array of C-style byte
		/// strings. Each element may independently be null.
		/// </summary>
		public unsafe sbyte** Items;
	}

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

	internal interface ITextWriter
	{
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

	internal interface IQueryHandler
	{
		void HandleQuery(ExecutionContext context);
		void HandleCommand(CodeEmitter emitter);
		string GetHandlerName();
	}

	internal interface IResultApplier
	{
		void ApplyResult(ExecutionContext context, DataItem item);
	}

	internal interface IProgressListener
	{
		void ReportProgress(string message, int percent);
	}

	internal interface IContext
	{
		object GetState();
		void SetState(object state);
	}

	internal interface IStatementVisitor
	{
		string GetStatementText();
		void VisitStatement(IContext context);
	}

	internal interface ITransactionObserver
	{
		void OnBegin(IContext context);
		void OnCommit(IContext context);
		void OnRollback(IContext context);
		void OnStatementStart(IContext context, IStatementVisitor statement);
		void OnStatementEnd(IContext context, IStatementVisitor statement);
		void OnStatementFailed(IContext context, IStatementVisitor statement, System.Exception exception);
	}

	internal interface INameProvider
	{
		void SetName(string name);
	}

	internal interface IPathWriter
	{
		void WritePath(string path);
		void ClearPath();
		void AppendPath(string path);
		void TrimPath(string path);
	}

	/// <summary>
	/// Every storage provider is also an IServiceLocator.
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

	internal interface IFieldSetter
	{
		void SetField(TextBuffer buffer);
		void SetFieldValue(TextBuffer buffer, string value);
	}

	internal partial interface IRowRemover
	{
		void RemoveRow(CacheContext context);
	}

	internal interface IErrorNotifier
	{
		void NotifyError(string message);
	}

	internal interface IRowMover
	{
		void MoveUp(CacheContext context);
		void MoveDown(CacheContext context);
	}

	internal interface IMapper<TResult, TSource>
	{
		TResult Map2222(IBindingResult<TSource> binding, TSource source);
	}
}
