namespace DataAccess
{
	/// <summary>
	/// ClusterDataAccessBase under the short names its subclasses ClusterDataAccess and RetryingCommand use (089's twin
	/// InvokerProviderBase holds the same three: a the wrapped access, iwc the connection, s the invoker).
	/// </summary>
	internal abstract partial class ClusterDataAccessBase
	{
		// the wrapped data access the calls go on to (next)
		protected internal EvdeFen.Sql.IDataAccess c { get { return next; } set { next = value; } }

		// the connection (connection)
		protected internal EvdeFen.Sql.IDataConnection R { get { return connection; } set { connection = value; } }

		// the handler every call is passed through when set (dispatcher)
		protected InvocationHandlerBase jav { get { return dispatcher; } set { dispatcher = value; } }
	}

	/// <summary>The log levels RetryingCommand names: 089's twin RetryInvokerProvider logs its retry at level 1.</summary>
	internal static class LogLevel
	{
		public const int Info = 1;
	}
}
