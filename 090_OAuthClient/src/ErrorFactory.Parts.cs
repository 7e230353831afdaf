global using QpX = OAuthClient.WrapperException;

using System;
using System.IO;
using System.Threading;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// CredentialAwareConnection's credential provider (089's TokenSource, 087's IOAuthTokenSource): whether the connection
	/// authenticates with tokens, and the operations that get a new token and refresh one. QpX, the error after which a call
	/// is run again with a renewed token, is WrapperException (the 401 error that DataAccessProxy tests at the same places).
	/// </summary>
	internal interface ICredentialSource
	{
		// 089's IsTokenAuth
		bool nQJ(IConnection connection);

		// 089's GetRequestCommand: the operation that gets a new token
		MIRORELOperation zQ();

		// 089's GetRefreshCommand: the operation that refreshes the token (null when there is none)
		MIRORELOperation zn();
	}

	internal partial class CredentialAwareConnection
	{
		// 089's TokenSource
		private readonly ICredentialSource ius;

		// 089's CredentialFields: connection property name -> token row attribute
		private readonly VariableDictionary<string, string> credentialKeys;

		// 089's ModernEncryption: the stored credentials are encrypted even without an OAuthEncryptKey
		private readonly bool k;

		// 089's StrictTokenUpdate: a failure to read or write the credentials file is raised, not skipped
		private readonly bool h;

		// DataAccessBase2's constructor with what the token handling reads (as 087's OAuthConnection)
		internal CredentialAwareConnection(IDataSession session, IDataAccess next, ICredentialSource source, VariableDictionary<string, string> keys, bool encrypt, bool strict) : base(session, next)
		{
			this.ius = source;
			this.credentialKeys = keys;
			this.k = encrypt;
			this.h = strict;
		}
	}

	internal partial class PagedQueryReader
	{
		// 087's ParallelPageProvider fields: the job queue, the first error of a job, the page buffer and its page size
		private JobQueue pageQueue;
		private Exception lastError;
		private PagedResultBuffer pageBuffer;
		private int pageSize;
		private ItemList<MIRORELItem> currentPage;
		private int completedJobs;
		private ItemList<IRowSourceNamed> pendingJobs;
		private readonly object jdf = new object();
		private int rowsRead;
		private long startTime;

		// the statement's parameters and operation that each job's request is bound with (087's elapsedTicks, operation)
		private readonly QueryParameterCollection parameters;
		private readonly int S;

		// PageProvider's constructor with the request's parameters and operation
		internal PagedQueryReader(DataAccessBase2 requestSettings, IConnection provider, MIRORELContext context, HeaderCollection properties, IDataStatement statement, SQLQuery query, object state, int pageMode, QueryParameterCollection parameters, int operation)
			: base(requestSettings, provider, context, properties, statement, query, state, pageMode)
		{
			this.parameters = parameters;
			this.S = operation;
		}

		// 087's ParallelPageProvider.JobContext: what a worker's job runs with
		internal sealed partial class ExecutionContext
		{
			// the script or operation
			public object d;

			public SQLQuery jdh;

			public QueryParameterCollection jdi;

			// the behaviour
			public int jdg;

			// the operation (0 GET, 1 POST, ...)
			public int S;

			public AccessKind y;

			// the request context's scripts
			public MetadataSource N;

			// the worker's script context
			public MIRORELContext e;
		}
	}

	internal sealed partial class DataAccessProxy
	{
		// the wrapped data access (087's RetryingDataAccess2's next)
		private readonly IDataAccess innerAccess;

		// OAuthHandler's constructor with the data access it wraps
		internal DataAccessProxy(IDataConnection connection, IDataAccess inner) : base(connection)
		{
			this.innerAccess = inner;
		}
	}

	internal sealed partial class OperationDefinition
	{
		// MetadataSource.t's script name for ParseSource: the file name without its extension
		public string r { get { return this.FileName == null ? null : Path.GetFileNameWithoutExtension(this.FileName); } }

		// the script's folder
		public string E { get { return this.Directory; } }
	}

	internal abstract partial class IConnection
	{
		// 089's GetCredentialStore: the token store
		public IDataValueProvider q() { return this.GetTokenStore(); }

		// 089's SetProperty: a connection property
		public void q(string name, string value) { this.SetConnectionProperty(name, value); }

		// 087's GetOptionInt: an engine option as a number
		public int bL(DbOptions option, int fallback) { return this.GetDbOptionNumber(option, fallback); }
	}

	internal static partial class IDataValueProviderWrites
	{
		// 089's IPropertyStore.SetProperty: writes the value
		public static void fK(this IDataValueProvider store, string name, string value) { store.WriteValue(name, value); }
	}

	public static partial class StringUtil2
	{
		// 089's StringUtil.WaitOn: waits on the monitor for the milliseconds
		public static void c(object monitor, int milliseconds, bool exitContext)
		{
			lock (monitor)
			{
				Monitor.Wait(monitor, milliseconds, exitContext);
			}
		}
	}
}
