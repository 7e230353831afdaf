namespace SqlFunctions
{
	/// <summary>DataRow2's short names, for the callers that use them.</summary>
	internal partial interface DataRow2
	{
		void SetFlattened(bool vectorBased) { this.SetDirty(vectorBased); }

		void SetNewRowMode(bool vectorBased) { this.SetDirty(vectorBased); }

		void SetColumnIndexes(System.Collections.Hashtable indexes) { this.SetAttributes(indexes); }

		bool BA() { return this.IsRecord(); }

		System.Collections.Hashtable BZ() { return this.GetAttributes(); }

		string[] BV() { return this.GetNames(); }

		string GetValue(string key) { return this.GetString(key); }

		void PutValue(string key, string value) { this.SetText(key, value); }

		void PutList(string key, ObjectList values) { this.SetValues(key, values); }

		void pg(string key, ObjectList values) { this.SetValues(key, values); }

		void SetTableName(string schemaName) { this.SetContext(schemaName); }

		void SetChild(DataRow2 source) { this.CopyFrom(source); }
	}

	/// <summary>ConnectionProperties's short names, for the callers that use them.</summary>
	internal partial interface ConnectionProperties
	{
		DataRow2 Bq() { return this.CreateItem(); }

		DataRow2 BB() { return this.GetInputItem(); }

		DataRow2 Bg() { return this.GetScratchItem(); }

		DataRow2 GetRow() { return this.GetScratchItem(); }

		void BW() { this.Publish(); }

		void CommitRow() { this.Publish(); }

		void EmitRow() { this.Publish(); }

		/// <summary>A new item that a paged reader hands to its sink instead of the scratch item (JsonBase).</summary>
		DataRow2 CreateRow() { return this.CreateItem(); }

		/// <summary>A value of the scratch item (SetProperty), which the next push carries ("@affectedrows").</summary>
		void SetValue(string name, string value) { this.SetProperty(name, value); }
	}

	/// <summary>IMarkupEventSink's short names, for the callers that use them.</summary>
	internal partial interface IMarkupEventSink
	{
		void xW(string name, string[] value) { this.EntityReference(name, value); }

		void yE(string namespaceUri, string localName, string rawName, bool isEmpty) { this.StartTag(namespaceUri, localName, rawName, isEmpty); }

		void yl(string namespaceUri, string localName, string rawName, bool isEmpty) { this.EndTag(namespaceUri, localName, rawName, isEmpty); }

		void xo(string name, string text) { this.Declaration(name, text); }

		void xq(int code, string message) { this.Error(code, message); }
	}

	/// <summary>IComparableValue's members, for the callers of the short names: the value,
	/// its type and format codes, and nullness (DataValue, and the query nodes, row sets and row values that stand for one,
	/// map these members to their own names in one line). Callers also use the other names mapped below.</summary>
	internal partial interface IComparableValue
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

	internal partial interface ICondition
	{
	}

	internal partial interface ChildNode
	{
	}

	internal partial interface IAliasable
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

	/// <summary>DataRow2's members, for the callers of the short names: values by name or position,
	/// their counts, names, and settable text. Callers also use the short names and the property names mapped below.</summary>
	internal partial interface DataRow2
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
		// or by name. Callers name these SetFlattened/SetNewRowMode, SetColumnIndexes, gR, BA (by position?),
		// BZ (the column indexes), BV/GetMatchingKeys (the names, all or those matching a pattern), GetValue/SetValue/
		// PutValue (a value by name), PutList/pg (the values of a name), SetTableName (the row's schema, SetContext) and
		// SetChild (the values of another row taken over, CopyFrom), as the pairs in JsonBase and SqlFunctions.XmlMapping show.
		void SetDirty(bool vectorBased);

		bool IsRecord();

		System.Collections.Hashtable GetAttributes();

		void SetAttributes(System.Collections.Hashtable indexes);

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

		// The operation's items (OperationContext): a new writable item (Bq, CreateRow), the input (BB), the output (GetOutputItem), the
		// scratch item that a pushed row is filled in (Bg, GetRow), its push to the caller's callback (BW, CommitRow, EmitRow:
		// Publish, which clears the scratch), and the query of another operation with an input and an output item (QueryItemsWithInput).
		DataRow2 CreateItem();

		DataRow2 GetInputItem();

		DataRow2 GetOutputItem();

		DataRow2 GetScratchItem();

		void Publish();

		DataRow2[] QueryItemsWithInput(string operation, DataRow2 inputItem, DataRow2 outputItem);
	}

	internal partial interface OperationBase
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

	internal partial interface IProviderHost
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

	internal partial interface ICondition2
	{
	}

	internal partial interface IDirectoryFileService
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

	internal partial interface IFrame
	{
	}

	internal partial interface IHint
	{
	}

	/// <summary>The events of the object-storage client HttpClientSession that its owner hears: a request's status line
	/// and a failed request's status, line and body (S3TokenStore logs them).</summary>
	internal partial interface IHttpCallbacks
	{
		void OnInfo(int statusCode, string statusLine);

		void OnError(int statusCode, string statusLine, string body);
	}

	/// <summary>The rows that a join produced (JoinCursor, its only implementer: GetResultRows; callers say GetRows).</summary>
	internal partial interface IJoinResult
	{
		ItemList<IRow> GetResultRows();

		ItemList<IRow> GetRows() { return this.GetResultRows(); }
	}

	internal partial interface IMarkup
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

	/// <summary>A configuration setting handed to a reader's ReadOption: its name (O tests it), whether it is read (X) or
	/// set, and the value to set as text (s) or as a flag (r).</summary>
	internal partial interface IOptionReader
	{
		string GetName();

		bool O(string name);

		bool X();

		string s();

		bool r();
	}

	internal partial interface IPageEventSink
	{
	}

	internal partial interface IPageProvider
	{
	}

	internal partial interface IPagedCursor
	{
	}

	internal partial interface IReplicator
	{
	}

	internal partial interface IRequestListener
	{
	}

	internal partial interface IResponseSink
	{
	}

	internal partial interface IRowCounter
	{
	}

	/// <summary>IRowIndex's members, for the callers that name them.</summary>
	internal partial interface IRowIndex<T, U>
	{
		void Clear();
	}

	internal partial interface IScriptHost
	{
	}

	internal partial interface ISwitchNotifier
	{
	}

	/// <summary>ResultVisitor's members, for the callers that name them.</summary>
	internal partial interface ResultVisitor<TResult, TContext>
	{
		TResult Resolve(IChainLink<TContext> link, TContext context);
	}

	/// <summary>RowKey's members, for the callers that name them: the key's shell takes the values of a
	/// row one by one (AddItem); equal keys of an ungrouped query keep their rows' order by GetMinimum, the first source row.</summary>
	internal partial interface RowKey
	{
		void AddItem(IComparableValue value);

		int GetMinimum();
	}

	internal partial interface MatchValue
	{
	}
}
