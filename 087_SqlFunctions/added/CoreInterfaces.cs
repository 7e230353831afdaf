namespace SqlFunctions
{
	internal interface IComparableValue
	{
	}

	internal interface IQuerySettings
	{
	}

	internal interface IRow
	{
	}

	internal interface ICondition
	{
	}

	internal interface ChildNode
	{
	}

	internal interface IAliasable
	{
	}

	internal interface ColumnNode
	{
	}

	internal interface DataRow2
	{
	}

	internal interface ConnectionProperties
	{
	}

	internal interface OperationBase
	{
	}

	internal interface FunctionLoader
	{
	}

	internal interface Formatter
	{
	}

	internal interface ContextLoader
	{
	}

	internal interface ICallbackInvoker
	{
	}

	internal interface IProviderHost
	{
	}

	internal interface IStatementContext
	{
	}

	internal interface IJoinCursor
	{
	}

	internal interface SourceNode
	{
	}

	internal interface CacheConnection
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

	internal interface ICondition2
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

	internal interface IDataStream
	{
	}

	internal interface IDecompressor
	{
	}

	internal interface IDirectoryFileService
	{
	}

	internal interface IErrorCallback
	{
	}

	internal interface IErrorSink
	{
	}

	internal interface IFeedBase
	{
	}

	internal interface IFileService
	{
	}

	internal interface IFrame
	{
	}

	internal interface IHint
	{
	}

	internal interface IHttpCallbacks
	{
	}

	internal interface IJoinResult
	{
	}

	internal interface IJsonHandler
	{
	}

	internal interface IJsonNavigator
	{
	}

	internal interface IJsonParserHandler
	{
	}

	internal interface ILibraryResolver
	{
	}

	internal interface ILogSink
	{
	}

	internal interface IMarkup
	{
	}

	internal interface IMarkupEventSink
	{
	}

	internal interface IMimeListener
	{
	}

	internal interface IOptionReader
	{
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

	internal interface IPendingRow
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

	internal interface IRequestListener
	{
	}

	internal interface IResponseSink
	{
	}

	internal interface IRowCounter
	{
	}

	internal interface IRowIndex<T, U>
	{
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
	}

	internal interface ISwitchNotifier
	{
	}

	internal interface ITransferEvents
	{
	}

	internal interface IValueChain
	{
	}

	internal interface IVerificationListener
	{
	}

	internal interface IVerificationLogger
	{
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

	internal interface RowKey
	{
	}

	internal interface MatchValue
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
