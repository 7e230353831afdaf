namespace SqlFunctions
{
	/// <summary>A value that the engine compares, adds and converts under the query's settings (DataValue, and the query
	/// nodes, row sets and row values that stand for one). Its members, which only files out of the build call, are in
	/// src/SqlFunctions/CoreShortNames.cs.</summary>
	internal partial interface IComparableValue
	{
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

	/// <summary>An item of a script (MirorelItemAdapter over an AttributeItem). Its members, which only files out of the
	/// build call, are in src/SqlFunctions/CoreShortNames.cs.</summary>
	internal partial interface DataRow2 : INamedText
	{
	}

	/// <summary>A link of a chain of joined sources: the link it wraps, and a walk of a result visitor down to the root.</summary>
	internal interface IChainLink<T>
	{
		IChainLink<T> GetInner();

		void Visit<TResult>(ResultVisitor<TResult, T> action);
	}

	internal interface IDataListener
	{
	}

	/// <summary>
	/// A byte stream of the transfer layer (decompressors, decryptors, slices): each kind reads its own
	/// bytes; skipping reads and drops them.
	/// </summary>
	internal abstract partial class IDataStream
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

	internal partial interface IPendingRow
	{
	}

	/// <summary>Rows kept by a key in the key's order (JoinCursor's grouped rows: a row put under a key that is there
	/// replaces it, the rows read back in key order, the index emptied after).</summary>
	internal partial interface IRowIndex<T, U>
	{
		void Put(T key, U value);

		System.Collections.Generic.ICollection<U> GetValues();
	}

	internal interface IStatementRewriter
	{
		void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData);
	}

	internal partial interface IValueChain : RowKey
	{
	}

	/// <summary>Where DiagnosticLog sends its lines when one is set.</summary>
	internal interface DiagnosticSink
	{
		void Write(string message, object[] args);
	}

	internal partial interface ResultListener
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
	internal partial interface ResultVisitor<TResult, TContext>
	{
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

	/// <summary>The key of a grouped row, a value itself (ExpressionGroup, a TypeList): it orders itself against another key
	/// under the query's settings.</summary>
	internal partial interface RowKey : IComparableValue
	{
		int CompareRow(RowKey other, IQuerySettings settings);
	}

	/// <summary>A rule that rewrites a column of a query (IIF, IF, COALESCE, NULLIF, system variables) when it applies.</summary>
	internal interface RewriteRule
	{
		bool CanRewrite(EvdeFen.Sql.SqlColumn column);

		EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlColumn column);
	}

	/// <summary>
	/// A rewrite of the expressions of a query (SqlRewriteHelpers.RewriteExpression walks the tree):
	/// ShouldRewrite tells whether an expression under its parent is to be rewritten, Rewrite gives its replacement.
	/// </summary>
	internal interface ExpressionRewriter2
	{
		bool ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent);

		EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent);
	}
}
