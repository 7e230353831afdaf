namespace SqlFunctions
{
	/// <summary>A value that the engine compares, adds and converts under the query's settings (DataValue, and the query
	/// nodes, row sets and row values that stand for one, which map these members to their own names in one line): its
	/// value, its type and format codes, and nullness. Callers also use the other names mapped below.</summary>
	internal interface IComparableValue
	{
		int GetFormat();

		int GetTypeCode();

		object GetValue();

		void UpdateValue(object value);

		void StoreConverted(object value);

		bool IsEqualTo(IComparableValue other, IQuerySettings settings);

		bool IsNull();

		int Compare(IComparableValue other, IQuerySettings settings);

		object GetValueData() { return this.GetValue(); }

		object GetSortKey() { return this.GetValue(); }

		void PropagateValue(object value) { this.StoreConverted(value); }

		int CompareValue(IComparableValue other, IQuerySettings settings) { return this.Compare(other, settings); }

		int CompareRows(IComparableValue other, IQuerySettings settings) { return this.Compare(other, settings); }

		bool IsEmpty() { return this.IsNull(); }

		int GetNewId() { return this.GetTypeCode(); }

		int GetValueKind() { return this.GetFormat(); }
	}

	internal partial interface IQuerySettings
	{
	}

	/// <summary>A row of a grouped result: the range of source rows it covers and its grouping depth.</summary>
	internal partial interface IRow : System.Collections.Generic.IEnumerable<IComparableValue>
	{
		int GetMinimum();

		int GetMaximum();

		int GetDepth();
	}

	internal partial interface ICondition
	{
	}

	internal partial interface ChildNode
	{
	}

	internal interface IAliasable
	{
	}

	/// <summary>A node of a query plan that stands for a column (QueryNode and its kin): its table, names, expressions,
	/// indexes and the join, nesting and aggregate facts about it.</summary>
	internal partial interface ColumnNode
	{
		EvdeFen.Sql.SqlTable GetTable2();

		void SetTable(EvdeFen.Sql.SqlTable table);

		string GetColumnName();

		string GetAlias4();

		bool IsAggregate();

		bool IsPseudo();

		bool IsParameter();

		bool IsFormulaColumn();

		bool IsNested();

		bool IsJoined();

		bool HasWhere();

		bool HasCorrelation();

		bool HasOuterJoin();

		EvdeFen.Sql.SqlExpression GetOriginalExpression();

		EvdeFen.Sql.SqlExpression GetEvaluatedExpression();

		int GetNodeIndex();

		int GetSourceIndex();

		ColumnNode Duplicate();

		void AttachColumn(int index, EvdeFen.Sql.ColumnInfo info);

		void SetParent(ICondition parent);
	}

	/// <summary>An item of a script (MirorelItemAdapter over an AttributeItem): values by name or position, their counts,
	/// names, and settable text. Callers also use the short names and the property names mapped below.</summary>
	internal partial interface DataRow2 : INamedText
	{
		string GetString(string key);

		string GetString(int index);

		string GetStringAt(string key, int position);

		int GetCount(string key);

		string[] GetNames();

		string[] GetNames(string childTag);

		void SetValues(string key, ObjectList value);

		string UM(string key) { return this.GetString(key); }

		string UM(int index) { return this.GetString(index); }

		int Ux(string key) { return this.GetCount(key); }

		string pN(string key, int position) { return this.GetStringAt(key, position); }

		void pU(string key, string value) { this.SetText(key, value); }

		string GetProp(string key) { return this.GetString(key); }

		void SetProp(string key, string value) { this.SetText(key, value); }

		int GetPropCount(string key) { return this.GetCount(key); }

		string[] IterProps(string pattern) { return this.GetNames(pattern); }

		// The row as the data accesses, the JSON readers and the commands fill it (MirorelItemAdapter's members): a row held
		// by position (SetDirty(true): its values as one list, SetValues, with the column indexes by name, SetAttributes),
		// or by name. Callers name these UF/SetFlattened/SetNewRowMode, UN/SetColumnIndexes, UU, gR, BA (by position?),
		// BZ (the column indexes), BV/UK/GetMatchingKeys (the names, all or those matching a pattern), GetValue/SetValue/
		// PutValue (a value by name), PutList/pg (the values of a name), UD/SetTableName (the row's schema, SetContext) and
		// Ut/SetChild (the values of another row taken over, CopyFrom), as the pairs in JsonBase and SqlFunctions.7 show.
		void SetDirty(bool vectorBased);

		bool IsRecord();

		System.Collections.Hashtable GetAttributes();

		void SetAttributes(System.Collections.Hashtable indexes);

		System.Collections.ArrayList GetValueList();

		void SetValues(System.Collections.ArrayList values);

		void SetContext(string schemaName);

		void CopyFrom(DataRow2 source);
	}

	/// <summary>The context of a script operation (OperationContext): its named properties, as text or as objects. Callers
	/// also use the short names mapped below.</summary>
	internal partial interface ConnectionProperties
	{
		string GetStringProperty(string name);

		void SetProperty(string name, string value);

		object GetRawProperty(string name);

		void SetRawProperty(string name, object value);

		string No(string name) { return this.GetStringProperty(name); }

		string GetProperty(string name) { return this.GetStringProperty(name); }

		void py(string name, string value) { this.SetProperty(name, value); }

		object UR(string name) { return this.GetRawProperty(name); }

		object GetObject(string name) { return this.GetRawProperty(name); }

		void pM(string name, object value) { this.SetRawProperty(name, value); }

		// The operation's items (OperationContext): a new writable item (Bq, CreateRow), the input (BB), the output (BI), the
		// scratch item that a pushed row is filled in (Bg, GetRow), its push to the caller's callback (BW, CommitRow, EmitRow:
		// Publish, which clears the scratch), and the query of another operation with an input and an output item (ho).
		DataRow2 CreateItem();

		DataRow2 GetInputItem();

		DataRow2 GetOutputItem();

		DataRow2 GetScratchItem();

		void Publish();

		DataRow2[] QueryItemsWithInput(string operation, DataRow2 inputItem, DataRow2 outputItem);
	}

	internal interface OperationBase
	{
	}

	internal partial interface FunctionLoader
	{
	}

	internal partial interface Formatter
	{
	}

	internal partial interface ContextLoader
	{
	}

	internal partial interface ICallbackInvoker
	{
	}

	internal interface IProviderHost
	{
	}

	internal partial interface IStatementContext
	{
	}

	internal partial interface IJoinCursor
	{
	}

	internal partial interface SourceNode
	{
	}

	internal partial interface CacheConnection
	{
	}

	internal interface IArchiveStream
	{
	}

	internal interface ICallbackHandler
	{
	}

	/// <summary>A link of a chain of joined sources: the link it wraps, and a walk of a result visitor down to the root.</summary>
	internal interface IChainLink<T>
	{
		IChainLink<T> GetInner();

		void Visit<TResult>(ResultVisitor<TResult, T> action);
	}

	internal interface IClientHelloCallback
	{
	}

	internal interface ICompressionSettings
	{
	}

	internal partial interface ICondition2
	{
	}

	internal interface IConnectionInfo
	{
	}

	internal interface IDataListener
	{
	}

	internal interface IDataSink
	{
	}

	/// <summary>
	/// A byte stream of the transfer layer (decompressors, decryptors, slices): each kind reads its own
	/// bytes; skipping reads and drops them.
	/// </summary>
	internal abstract class IDataStream
	{
		public abstract int ReadByte();

		public abstract int Read(byte[] buffer, int offset, int count);

		public virtual void Close()
		{
		}

		/// <summary>The length of the stream, for the kinds that know it.</summary>
		public virtual int Length()
		{
			throw new System.NotSupportedException(GetType().Name + " has no length.");
		}

		public virtual long Seek(long position)
		{
			throw new System.NotSupportedException(GetType().Name + " cannot seek.");
		}

		public virtual int StreamPosition()
		{
			throw new System.NotSupportedException(GetType().Name + " has no position.");
		}

		/// <summary>Skips count bytes; returns how many there were.</summary>
		public long xo(long count)
		{
			byte[] buffer = new byte[(int)System.Math.Min(count, 8192)];
			long skipped = 0;
			while (skipped < count)
			{
				int n = Read(buffer, 0, (int)System.Math.Min(buffer.Length, count - skipped));
				if (n <= 0)
				{
					break;
				}
				skipped += n;
			}
			return skipped;
		}
	}

	internal interface IDecompressor
	{
	}

	internal partial interface IDirectoryFileService
	{
	}

	internal interface IErrorCallback
	{
	}

	internal partial interface IErrorSink
	{
	}

	internal partial interface IFeedBase
	{
	}

	internal partial interface IFileService
	{
	}

	internal interface IFrame
	{
	}

	internal partial interface IHint
	{
	}

	internal interface IHttpCallbacks
	{
	}

	/// <summary>The rows that a join produced (JoinCursor, its only implementer: GetResultRows; callers say GetRows).</summary>
	internal interface IJoinResult
	{
		ItemList<IRow> GetResultRows();

		ItemList<IRow> GetRows() { return this.GetResultRows(); }
	}

	/// <summary>The events of the JSON reader (IJsonNavigator) while it reads a text, in document order: the document's start
	/// and end, an element's start and end (the top value is the element "json", an object member its name, and with
	/// FireEventsOnBrackets the brackets "{", "[" and "}", "]" of objects and arrays; a scalar item of an array has no start and
	/// ends as ""), a scalar's text (Characters), comments, whitespace and a warning with its code. Each implementer calls
	/// them by its own names (JsonBase HandleStartToken/HandleEndToken/AppendValue, JsonStream ProcessStartElement/
	/// ProcessEndElement/ProcessValue, JsonExtractFunction2 StartValue/EndValue/SetScalarValue, ...) and maps them in one line
	/// each.</summary>
	internal interface IJsonHandler
	{
		void StartDocument();

		void EndDocument();

		void StartElement(string name);

		void EndElement(string name);

		void Characters(string text);

		void Comment(string text);

		void IgnorableWhitespace(string text);

		void Error(int code, string description);
	}

	/// <summary>The handler that JsonNavigator's constructor takes (the JSON functions and the metadata reader): the same events.</summary>
	internal interface IJsonParserHandler : IJsonHandler
	{
	}

	internal partial interface ILibraryResolver
	{
	}

	internal interface ILogSink
	{
	}

	internal interface IMarkup
	{
	}

	/// <summary>The events of the markup parser (MarkupParser2, whose OnCharacters, OnNamespaceDeclaration, ... wrappers name
	/// them and call them by their short names): text, a whitespace block, namespace declarations and their end, an entity
	/// reference (the sink may replace its value), start and end tags, the XML declaration, comments, other declarations
	/// (&lt;!EVDEFEN ...&gt;), the document type and errors. ScriptRunner and FeedParser map them to their own handlers.</summary>
	internal partial interface IMarkupEventSink
	{
		void Characters(string text);

		void NamespaceDeclaration(string prefix, string uri);

		void NamespaceEnd(string uri);

		void TextNode(string text);

		void EntityReference(string name, string[] value);

		void StartTag(string namespaceUri, string localName, string rawName, bool isEmpty);

		void EndTag(string namespaceUri, string localName, string rawName, bool isEmpty);

		void XmlDeclaration(string text);

		void Comment(string text);

		void Declaration(string name, string text);

		void DocType(string text);

		void Error(int code, string message);
	}

	internal interface IMimeListener
	{
	}

	/// <summary>A configuration setting handed to a reader's ReadOption: its name (O tests it), whether it is read (X) or
	/// set, and the value to set as text (s) or as a flag (r).</summary>
	internal interface IOptionReader
	{
		string GetName();

		bool O(string name);

		bool X();

		string s();

		bool r();
	}

	internal interface IPacket
	{
	}

	internal interface IPageEventSink
	{
	}

	internal interface IPageProvider
	{
	}

	internal interface IPagedCursor
	{
	}

	internal partial interface IPendingRow
	{
	}

	internal interface IPipeline
	{
	}

	internal interface IProgressListener
	{
	}

	internal interface IReplicator
	{
	}

	internal partial interface IRequestListener
	{
	}

	internal interface IResponseSink
	{
	}

	internal partial interface IRowCounter
	{
	}

	/// <summary>Rows kept by a key in the key's order (JoinCursor's grouped rows: a row put under a key that is there
	/// replaces it, the rows read back in key order, the index emptied after).</summary>
	internal interface IRowIndex<T, U>
	{
		void Put(T key, U value);

		System.Collections.Generic.ICollection<U> GetValues();

		void Clear();
	}

	internal interface IScriptHost
	{
	}

	internal interface ISessionStore
	{
	}

	internal interface ISocketConnection
	{
	}

	internal interface IStatementRewriter
	{
		void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData);
	}

	internal interface ISwitchNotifier
	{
	}

	internal interface ITransferEvents
	{
	}

	internal partial interface IValueChain : RowKey
	{
	}

	internal interface IVerificationListener
	{
	}

	/// <summary>The log of a signature verification (SignedMessageVerifier): its level W (a message of a level up to it
	/// is written; 2 lists the certificates and signers, 3 traces), whether it is on (O), and a line at a level under a
	/// category (a).</summary>
	internal interface IVerificationLogger
	{
		int W();

		bool O();

		void a(int level, string message, string category);
	}

	internal interface IZipEntryWriter
	{
	}

	/// <summary>Where DiagnosticLog sends its lines when one is set.</summary>
	internal interface gF
	{
		void n(string message, object[] args);
	}

	internal interface ResultListener
	{
	}

	internal interface TableComparerBase
	{
		bool TablesMatch(EvdeFen.Sql.SqlTable a, EvdeFen.Sql.SqlTable b);
	}

	internal interface ColumnComparerBase
	{
		bool ColumnsMatch(EvdeFen.Sql.SqlColumn a, EvdeFen.Sql.SqlColumn b);
	}

	/// <summary>A walk over a chain of joined sources that yields one result (ResultDispatcher, JoinSource).</summary>
	internal interface ResultVisitor<TResult, TContext>
	{
		TResult Resolve(IChainLink<TContext> link, TContext context);

		TResult GetContext();
	}

	/// <summary>How DefaultHolder combines its conditions.</summary>
	internal enum HolderValue
	{
		Or
	}

	/// <summary>
	/// The receiver of the XML reader's events (Epsilon forwards each one): text, namespace declarations,
	/// element starts and ends, entities, comments, processing instructions, the document type and errors.
	/// </summary>
	internal interface XmlEventHandler
	{
		void qF(string text);

		void xK(string prefix, string uri);

		void qU(string uri);

		void qB(string text);

		void xM(string entityName, string[] text);

		void yq(string namespaceUri, string localName, string qualifiedName, bool isEmpty);

		void yI(string namespaceUri, string localName, string qualifiedName, bool isEmpty);

		void qI(string declaration);

		void qN(string comment);

		void xx(string name, string data);

		void qg(string docType);

		void xp(int code, string message);
	}

	/// <summary>The receiver of the JSON reader's events: text, names, values, the culture to use, and errors.</summary>
	internal interface JsonHandler
	{
		void V(string text);

		void f(string name);

		void V(int code, string message);

		void Q(string value);

		void k(string culture);
	}

	/// <summary>A reader of an archive entry header: where the entry's record starts, its attributes and its offset.</summary>
	internal interface ArchiveHeaderReader
	{
		BufferPointer f();

		short a();

		short j();
	}

	/// <summary>The key of a grouped row: it orders itself against another key under the query's settings.</summary>
	/// <summary>A row's key, a value itself (ExpressionGroup, a TypeList: the key's shell takes the values of a row one by one, AddItem;
	/// equal keys of an ungrouped query keep their rows' order by GetMinimum, the first source row).</summary>
	internal partial interface RowKey : IComparableValue
	{
		int CompareRow(RowKey other, IQuerySettings settings);

		void AddItem(IComparableValue value);

		int GetMinimum();
	}

	internal partial interface MatchValue
	{
	}

	/// <summary>A rule that rewrites a column of a query (IIF, IF, COALESCE, NULLIF, system variables) when it applies.</summary>
	internal interface RewriteRule
	{
		bool CanRewrite(EvdeFen.Sql.SqlColumn column);

		EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlColumn column);
	}

	/// <summary>
	/// A rewrite of the expressions of a query (SqlRewriteHelpers.RewriteExpression walks the tree):
	/// xt tells whether an expression under its parent is to be rewritten, xF gives its replacement.
	/// </summary>
	internal interface ExpressionRewriter2
	{
		bool xt(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent);

		EvdeFen.Sql.SqlExpression xF(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent);
	}
}
