/*
 * Fetches a query's results page by page, following the rows@next tokens that come back with each
 * page until none remain. PageProvider.GetRowsAffected drives a read: it asks the subclass for a
 * page through FetchPage, splits schema rows from data, applies the pageMode limits, and calls
 * HasFailed to move on when a page is empty. ThreadedPageProvider starts requests for queued
 * tokens on a background pump thread across a ring of Worker objects and reads them back in the
 * same ring order. SequentialPageProvider sends one request per FetchPage on the caller's thread.
 * Both send the leftover tokens to sys_resultset_close.rsd in Complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace DataAccess
{
	/// <summary>
	/// Shared state for one paged read. currentPage caches the page GetRowsAffected settled on, and
	/// pendingTokens holds rows@next tokens not yet requested; both subclasses fill and drain it.
	/// </summary>
	internal abstract class PageProvider : IOperationResult, IKeyTracked, IErrorNotifier
	{
		protected internal DataAccessBase statementFactory;

		protected internal ProviderConnection settings;

		protected internal ColumnIndex bindings;

		protected internal CacheContext session;

		protected internal object parameters;

		protected internal EvdeFen.Sql.IDataStatement statement;

		protected internal EvdeFen.Sql.SQLQuery query;

		protected internal int pageMode;

		protected internal int rowCount;

		protected internal long startTime;

		protected internal long createdTime;

		protected internal Exception lastError;

		protected internal bool finished;

		/// <summary>
		/// A non-null value means the current page is settled. HasFailed in both subclasses sets it
		/// back to null so the next fetch runs.
		/// </summary>
		protected internal ItemList2<ConnectionProperties2> currentPage;

		protected internal ItemList2<ConnectionProperties2> schemaRows;

		protected internal ColumnInfoCollection schemaTable;

		protected internal Queue<string> pendingTokens;
		public abstract bool HasFailed();

		public abstract string GetMessage();

		protected internal abstract ItemList2<ConnectionProperties2> FetchPage();

		public abstract void NotifyError(string p0);
		protected internal PageProvider(DataAccessBase factory, ProviderConnection connection, CacheContext context, ColumnIndex parameterMap, EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.SQLQuery sqlQuery, object state, int mode)
		{
			statementFactory = factory;
			settings = connection;
			bindings = parameterMap;
			statement = dataStatement;
			query = sqlQuery;
			pageMode = mode;
			session = context;
			parameters = state;
			finished = false;
			createdTime = Clock.Y();
			pendingTokens = new Queue<string>();
			session.cX("pageprovider", this);
		}
		public ItemList2<ConnectionProperties2> GetOutputRows()
		{
			return schemaRows;
		}
		public ColumnInfoCollection GetSource()
		{
			return schemaTable;
		}
		/// <summary>
		/// A settled page is returned again without a new request until HasFailed clears it.
		/// </summary>
		public ItemList2<ConnectionProperties2> GetRowsAffected()
		{
			if (currentPage != null)
			{
				return currentPage;
			}
			ItemList2<ConnectionProperties2> rows = null;
			try
			{
				rows = FetchPage();
			}
			catch (ProviderException ex)
			{
				// If the ab test with KeyNotFoundException holds and ThrowsKeyNotFound is off (its
				// default), the error is kept for GetException and the read goes on with an empty
				// page. Any other ProviderException propagates.
				if (StringUtil.ab(ex, typeof(KeyNotFoundException)) && !settings.GetBoolSetting("ThrowsKeyNotFound", false))
				{
					rows = new ItemList2<ConnectionProperties2>();
					lastError = ex;
				}
				else
				{
					throw;
				}
			}
			// Once finished, the provider only skips past empty pages. HasFailed, which in both
			// subclasses reports whether another token is queued, drives further fetches, and the
			// first page whose tG() is positive, or the last one fetched, becomes current.
			if (finished)
			{
				while ((rows == null || rows.tG() == 0) && HasFailed())
				{
					rows = FetchPage();
				}
				currentPage = rows;
				return currentPage;
			}
			// Each pass shapes rows into currentPage. Flag 2 keeps no rows, flag 8 keeps only the
			// first row, and otherwise all rows are kept. Under flag 8 with an empty page,
			// currentPage is left as it was.
			while (!finished)
			{
				if (ProviderHelpers.IsStoredProcedureQuery(query, settings))
				{
					EvdeFen.Sql.SqlTable sqlTable = null;
					if (query.GetQuery().GetStatement() == null)
					{
						sqlTable = (EvdeFen.Sql.SqlTable)query.GetSettings().Get("SpName");
					}
					else
					{
						sqlTable = query.GetQuery().GetStatement().GetTable();
					}
					if (sqlTable == null)
					{
						sqlTable = new EvdeFen.Sql.SqlTable("DUMMY");
					}
					// If the procedure's rows carry their own @isschema rows, no schema is built
					// here. Otherwise the columns come from the procedure's parameters and the
					// rows' names.
					if (HasSchemaRows(rows))
					{
						schemaTable = null;
					}
					else
					{
						schemaTable = BuildSchema(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), rows);
					}
					if (FlagTests.HasFlag2(pageMode))
					{
						currentPage = new ItemList2<ConnectionProperties2>();
					}
					else if (FlagTests.HasFlag8(pageMode))
					{
						if (rows != null && rows.tG() > 0)
						{
							ItemList2<ConnectionProperties2> firstRow = new ItemList2<ConnectionProperties2>();
							firstRow.Add(rows.yG(0));
							currentPage = firstRow;
						}
					}
					else
					{
						currentPage = rows;
					}
				}
				else if (HasSchemaRows(rows))
				{
					// Leading @isschema rows go to schemaRows, and once at least one has been
					// taken, the first ordinary row ends the schema block. So S,S,D,S gives schema
					// S,S and data D,S. D,S,D gives schema S and data D,D, because the block has
					// not started when the first D arrives.
					bool readingSchema = true;
					schemaRows = new ItemList2<ConnectionProperties2>();
					ItemList2<ConnectionProperties2> dataRows = new ItemList2<ConnectionProperties2>();
					for (int i = 0; i < rows.tG(); i++)
					{
						ConnectionProperties2 row = rows.yG(i);
						if (readingSchema && row.dL("@isschema") != null)
						{
							schemaRows.Add(row);
							continue;
						}
						if (schemaRows.tG() > 0)
						{
							readingSchema = false;
						}
						dataRows.Add(row);
					}
					if (FlagTests.HasFlag2(pageMode))
					{
						currentPage = new ItemList2<ConnectionProperties2>();
					}
					else if (FlagTests.HasFlag8(pageMode))
					{
						if (dataRows != null && dataRows.tG() > 0)
						{
							ItemList2<ConnectionProperties2> firstRow = new ItemList2<ConnectionProperties2>();
							firstRow.Add(dataRows.yG(0));
							currentPage = firstRow;
						}
					}
					else
					{
						currentPage = dataRows;
					}
				}
				else if (FlagTests.HasFlag2(pageMode))
				{
					currentPage = new ItemList2<ConnectionProperties2>();
				}
				else if (FlagTests.HasFlag8(pageMode))
				{
					if (rows != null && rows.tG() > 0)
					{
						ItemList2<ConnectionProperties2> firstRow = new ItemList2<ConnectionProperties2>();
						firstRow.Add(rows.yG(0));
						currentPage = firstRow;
					}
				}
				else
				{
					currentPage = rows;
				}
				// A page with rows ends the loop. An empty page moves to the next token if
				// HasFailed finds one; otherwise the empty result stands.
				if (rows != null && rows.tG() > 0)
				{
					finished = true;
				}
				else if (HasFailed())
				{
					rows = FetchPage();
				}
				else
				{
					finished = true;
				}
			}
			return currentPage;
		}
		/// <summary>
		/// Only the first collected error is thrown; the rest are dropped.
		/// </summary>
		protected internal static void RunAndThrow(ProviderConnection d, IBatchRunner e)
		{
			RetryingRequest request = new RetryingRequest(d, e);
			request.RunBatch();
			ItemList2<FilterException> errors = request.GetErrors();
			if (errors.tG() > 0)
			{
				throw errors.yG(0);
			}
		}
		/// <summary>
		/// Reads the batch results before checking errors, and throws the first error instead of
		/// returning the rows.
		/// </summary>
		protected internal ItemList2<ConnectionProperties2> ExtractRows(RetryingRequest d)
		{
			ItemList2<ConnectionProperties2> rows = d.GetBatchResults();
			ItemList2<FilterException> errors = d.GetErrors();
			if (errors.tG() > 0)
			{
				throw errors.yG(0);
			}
			return rows;
		}
		/// <summary>
		/// Gives a page request its own parameter map, so adding rows@next never touches the shared
		/// bindings. A null map yields an empty one.
		/// </summary>
		protected internal static ColumnIndex CopyParameters(ColumnIndex d)
		{
			if (d == null)
			{
				return new ColumnIndex();
			}
			ColumnIndex copy = new ColumnIndex();
			DictionaryEnumerator enumerator = d.C();
			while (enumerator.XtN())
			{
				object key = enumerator.XtX();
				copy.Y(key, d.T(key));
			}
			return copy;
		}
		/// <summary>
		/// Clears the handlers of the registry stored under statestore in the session, if there is
		/// one.
		/// </summary>
		public virtual void Complete()
		{
			if (currentPage != null)
			{
				currentPage = null;
			}
			IHandlerRegistry registry = (IHandlerRegistry)session.dH("statestore");
			if (registry != null)
			{
				registry.ClearHandlers();
			}
		}
		public Exception GetException()
		{
			return lastError;
		}
		protected internal bool HasSchemaRows(ItemList2<ConnectionProperties2> d)
		{
			if (d != null && d.tG() > 0)
			{
				for (int i = 0; i < d.tG(); i++)
				{
					ConnectionProperties2 row = d.yG(i);
					try
					{
						if (row.dL("@isschema") != null)
						{
							return true;
						}
					}
					catch (ProviderException)
					{
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Builds string columns for a procedure's output. The first columns come from parameters
		/// whose type code is 6. Further columns come from the rows, unless the
		/// EnforceStoredProcedureOutputSchema option is on and the Id test on the procedure's
		/// WildcardOutput info fails. Those columns use the attribute keys of a case-sensitive
		/// first row, or else every name in every row. Names already taken are skipped, rows@next
		/// never becomes a column, and a null catalog or schema falls back to the connection's
		/// default.
		/// </summary>
		private ColumnInfoCollection BuildSchema(string catalog, string schema, string table, ItemList2<ConnectionProperties2> rows)
		{
			ProcedureParameterCollection procedureParameters = settings.ListProcedureParameters(catalog, schema, table);
			ItemList2<EvdeFen.Sql.ColumnInfo> columns = new ItemList2<EvdeFen.Sql.ColumnInfo>();
			ItemList2<string> names = new ItemList2<string>();
			if (procedureParameters.Y() > 0)
			{
				for (int i = 0; i < procedureParameters.Y(); i++)
				{
					if (procedureParameters.GetParamTypeAt(i) == 6)
					{
						string paramCatalog = procedureParameters.GetCatalogNameAt(i);
						string paramSchema = procedureParameters.GetSchemaNameAt(i);
						string procedureName = procedureParameters.GetProcedureNameAt(i);
						string parameterName = procedureParameters.GetParameterNameAt(i);
						int columnSize = procedureParameters.GetColumnSizeAt(i);
						int ordinal = procedureParameters.GetOrdinalAt(i);
						string typeName = TypeNames.f(procedureParameters.GetDataTypeAt(i));
						columns.Add(TypeNames.F(paramCatalog, paramSchema, procedureName, parameterName, columnSize + "", ordinal, typeName, false, true, null, "", "", "", false, null, false));
						names.Add(parameterName);
					}
				}
			}
			string catalogName = catalog;
			if (catalogName == null)
			{
				catalogName = settings.GetCatalogName();
			}
			string schemaName = schema;
			if (schemaName == null)
			{
				schemaName = settings.GetSchemaName();
			}
			int position = 0;
			Hashtable attributes = null;
			bool enforceSchema = settings.GetBoolOption(EvdeFen.Sql.DbOptions.EnforceStoredProcedureOutputSchema, false);
			if (enforceSchema)
			{
				enforceSchema = !StringUtil.Id(settings.GetProcedures(catalogName, schemaName, table)[0].GetExtraInfo("WildcardOutput"), false);
			}
			if (!enforceSchema)
			{
				if (rows != null && rows.tG() > 0 && ((MirorelItemView)rows.yG(0)).IsCaseSensitive())
				{
					attributes = ((MirorelItemView)rows.yG(0)).GetAttributes();
				}
				if (attributes != null)
				{
					KeyOrderComparer keys = new KeyOrderComparer(attributes);
					keys.E();
					for (int k = 0; k < keys.Y(); k++)
					{
						string key = keys.b(k);
						if (!ContainsName(names, key))
						{
							columns.Add(TypeNames.F(catalogName, schemaName, table, keys.b(k), "2000", position++, "string", false, true, null, "", "", "", false, null, false));
							names.Add(key);
						}
					}
				}
				else if (rows != null)
				{
					using (ItemEnumerator<ConnectionProperties2> enumerator = rows.i())
					{
						while (enumerator.MoveNext())
						{
							ConnectionProperties2 row = enumerator.Current;
							foreach (string name in row.Ps())
							{
								// count comes from ds for the name, and when IsSuppressed is set
								// any positive count becomes 1. A count above 1 adds a bare name#
								// column, then name# followed by ay of 1 up to count, so a name
								// counted 3 times yields four columns.
								int count = ((attributes != null) ? 1 : row.ds(name));
								if (settings.IsSuppressed())
								{
									count = ((count > 0) ? 1 : 0);
								}
								if (count > 1)
								{
									string baseName = name + "#";
									if (!ContainsName(names, baseName))
									{
										columns.Add(TypeNames.F(catalogName, schemaName, table, baseName, "2000", position++, "string", false, true, null, "", "", "", false, null, false));
										names.Add(baseName);
									}
								}
								for (int l = 0; l < count; l++)
								{
									string columnName = ((count <= 1) ? name : (name + "#" + StringUtil.ay(l + 1)));
									if (!StringUtil.Iq(columnName, "rows@next") && !ContainsName(names, columnName))
									{
										columns.Add(TypeNames.F(catalogName, schemaName, table, columnName, "2000", position++, "string", false, true, null, "", "", "", false, null, false));
										names.Add(columnName);
									}
								}
							}
						}
					}
				}
			}
			return new ColumnInfoCollection(columns.T(typeof(EvdeFen.Sql.ColumnInfo)));
		}
		private bool ContainsName(ItemList2<string> d, string e)
		{
			using (ItemEnumerator<string> enumerator = d.i())
			{
				while (enumerator.MoveNext())
				{
					if (StringUtil.Iq(enumerator.Current, e))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
	internal sealed class ThreadedPageProvider : PageProvider
	{
		/// <summary>
		/// One request slot in the ring. state 0 means never used, 1 means a request has started
		/// and its page is not yet read, and 2 means its page has been read. nextToken is the
		/// rows@next seen in its results, and currentToken is the token it was started with.
		/// </summary>
		internal sealed class Worker : IResultApplier, IPageQueueSink
		{
			private ThreadedPageProvider owner;

			public int state;

			public IBatchRunner statement;

			public RetryingRequest reader;

			public string nextToken;

			public string currentToken;

			public int index;

			public long startedTime;

			public long finishedTime;

			public ItemList2<ConnectionProperties2> rows = new ItemList2<ConnectionProperties2>();
			public Worker(ThreadedPageProvider d)
			{
				owner = d;
			}
			public void ApplyResult(ExecutionContext d, DataItem e)
			{
				owner.HandleNextToken(this, e);
			}
			/// <summary>
			/// Stage 3 stamps finishedTime, which LogPage uses for the page's elapsed time.
			/// </summary>
			public void OnStage(int d)
			{
				if (d == 3)
				{
					finishedTime = Clock.Y();
				}
			}
		}

		protected internal int threadCount;

		protected internal LinkedList<string> inFlightTokens;

		private Worker[] workers;

		private bool stopping;
		private Exception pumpError;

		private bool completed;

		private int readIndex;

		private int writeIndex;

		private System.Threading.Semaphore slots;

		private string lastToken;

		private int timeoutSeconds;

		private System.Threading.Thread pumpThread;

		protected internal object syncRoot = new object();
		/// <summary>
		/// MaxThreads, default 5, sets both the ring size and the semaphore's permits, and a test
		/// file forces a single worker. A non-positive timeout becomes 30 seconds. The pump runs on
		/// a background thread.
		/// </summary>
		public ThreadedPageProvider(DataAccessBase factory, ProviderConnection connection, CacheContext context, ColumnIndex parameterMap, EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.SQLQuery sqlQuery, object state, int mode) : base(factory, connection, context, parameterMap, dataStatement, sqlQuery, state, mode)
		{
			readIndex = 0;
			writeIndex = 0;
			if (ProviderHelpers.HasTestFile(connection))
			{
				threadCount = 1;
			}
			else
			{
				threadCount = connection.GetIntSetting("MaxThreads", 5);
			}
			workers = new Worker[threadCount];
			int timeout = settings.GetTimeoutSeconds();
			timeoutSeconds = ((timeout <= 0) ? 30 : timeout);
			inFlightTokens = new LinkedList<string>();
			slots = new System.Threading.Semaphore(threadCount, threadCount);
			for (int i = 0; i < threadCount; i++)
			{
				workers[i] = new Worker(this);
				workers[i].index = i;
			}
			if (pumpThread == null)
			{
				pumpThread = new System.Threading.Thread(RunPump);
				pumpThread.IsBackground = true;
				pumpThread.Start();
			}
		}
		/// <summary>
		/// Reads the worker at readIndex % workers.Length. A state-0 worker starts the untokened
		/// first request here on the caller's thread. A state-2 worker is waited on for up to
		/// timeoutSeconds for the pump to restart it, and null is returned if it does not restart.
		/// After the read, the worker's token leaves the in-flight list, its state becomes 2, and a
		/// semaphore permit is returned, covering the one taken here or by StartPage.
		/// </summary>
		protected internal override ItemList2<ConnectionProperties2> FetchPage()
		{
			ItemList2<ConnectionProperties2> result;
			int slot = readIndex % workers.Length;
			Worker worker = workers[slot];
			lock (worker)
			{
				if (worker.state == 0)
				{
					slots.WaitOne();
					worker.nextToken = null;
					worker.startedTime = Clock.Y();
					IBatchRunner runner = statementFactory.CreateHttpRequest(session, parameters, query, bindings, worker);
					worker.reader = new RetryingRequest(settings, runner);
					worker.reader.ExecuteInner();
					worker.statement = runner;
					worker.state = 1;
				}
				else if (worker.state == 2)
				{
					long deadline = (long)timeoutSeconds * 1000L + Clock.Y();
					while (worker.state == 2 && Clock.Y() < deadline)
					{
						LockHelper.f(worker, 20);
					}
					if (worker.state == 2)
					{
						return null;
					}
				}
				try
				{
					worker.rows = ExtractRows(worker.reader);
					result = worker.rows;
					// Tokens left in the statestore token list are queued for the pump alongside
					// those found in the rows.
					LoadTokenList();
				}
				catch (ProviderException ex)
				{
					if (StringUtil.ab(ex, typeof(KeyNotFoundException)) && !settings.GetBoolSetting("ThrowsKeyNotFound", false))
					{
						worker.state = 2;
						lastError = ex;
						result = new ItemList2<ConnectionProperties2>();
					}
					else
					{
						throw;
					}
				}
				finally
				{
					if (!StringUtil.IsNullOrEmpty(worker.currentToken))
					{
						RemoveInFlight(worker.currentToken);
					}
					worker.state = 2;
					slots.Release();
				}
				RecordPage(worker);
				worker.rows = null;
			}
			return result;
		}
		public override string GetMessage()
		{
			int slot = readIndex % workers.Length;
			return workers[slot].nextToken;
		}
		/// <summary>
		/// Returns false once no token is pending or in flight. Otherwise it moves readIndex to the
		/// next worker and waits until the pump has started that worker's request, so pages are
		/// read in the order StartPage fills the workers: 0, then 1, 2 and on round the ring. If
		/// the pump has stopped, it returns false or rethrows the error that stopped it.
		/// </summary>
		public override bool HasFailed()
		{
			lock (syncRoot)
			{
				if (pendingTokens.Count == 0 && inFlightTokens.Count == 0)
				{
					return false;
				}
			}
			System.Threading.Interlocked.Increment(ref readIndex);
			int slot = readIndex % workers.Length;
			Worker worker = workers[slot];
			while (worker.state != 1)
			{
				if (stopping)
				{
					// A pump that stopped on an error ends the read with that error, not with fewer rows.
					if (pumpError != null)
					{
						throw pumpError;
					}
					return false;
				}
				lock (worker)
				{
					LockHelper.f(worker, 20);
				}
			}
			currentPage = null;
			return true;
		}
		/// <summary>
		/// Runs once. Setting stopping halts the pump and every wait loop; then results of
		/// still-running workers are drained with errors ignored, the query's iterator is removed
		/// and the result set closed. completed is set even if a step throws, so a failed Complete
		/// is not repeated.
		/// </summary>
		public override void Complete()
		{
			if (completed)
			{
				return;
			}
			stopping = true;
			lock (syncRoot)
			{
				try
				{
					for (int i = 0; i < workers.Length; i++)
					{
						if (workers[i].state == 1)
						{
							try
							{
								workers[i].statement.GetBatchResults();
							}
							catch (Exception)
							{
							}
						}
					}
					IteratorPageResult.RemoveIterator(settings, query.GetQueryId());
					CloseResultSet();
					base.Complete();
				}
				finally
				{
					completed = true;
				}
			}
		}
		/// <summary>
		/// Queues d as a page token for the pump, skipping empty values, a repeat of the last
		/// token, and anything after stopping.
		/// </summary>
		public override void NotifyError(string d)
		{
			if (!stopping && !StringUtil.IsNullOrEmpty(d) && (StringUtil.IsNullOrEmpty(lastToken) || !lastToken.Equals(d)))
			{
				EnqueueToken(d);
				lastToken = d;
			}
		}
		/// <summary>
		/// Tokens of workers still in state 1, and the iterator keys IteratorPageResult has
		/// released, go to sys_resultset_close.rsd as pagetoken and iteratorid. The close command
		/// is stored only when that object resolves, and it shares this session's statestore.
		/// </summary>
		private void CloseResultSet()
		{
			ItemList2<string> tokens = null;
			for (int i = 0; i < workers.Length; i++)
			{
				if (workers[i].state == 1)
				{
					if (tokens == null)
					{
						tokens = new ItemList2<string>();
					}
					tokens.Add(workers[i].currentToken);
				}
			}
			ColumnIndex closeParameters = new ColumnIndex();
			if (tokens != null)
			{
				closeParameters.Y("pagetoken", tokens);
			}
			ItemList2<string> iterators = IteratorPageResult.GetReleasedKeys(settings);
			if (iterators != null)
			{
				closeParameters.Y("iteratorid", iterators);
			}
			StatementRequest request = new StatementRequest(null, query, null, 0, "sys_resultset_close.rsd", -1, default(AuthMode), closeParameters);
			EngineContext engine = statementFactory.GetStatementFactory();
			ObjectLocation location = engine.ResolveObject((string)request.GetState());
			if (location != null)
			{
				CacheContext context = engine.BuildCommand(request, null);
				context.cX("statestore", session.dH("statestore"));
				engine.StoreEntry(context, location);
			}
		}
		protected internal void EnqueueToken(string d)
		{
			lock (syncRoot)
			{
				pendingTokens.Enqueue(d);
				LockHelper.f(syncRoot);
			}
		}
		protected internal void EnqueueTokens(string[] d)
		{
			lock (syncRoot)
			{
				foreach (string token in d)
				{
					pendingTokens.Enqueue(token);
				}
				LockHelper.f(syncRoot);
			}
		}
		protected internal void LoadTokenList()
		{
			if (session.dH("statestore") != null)
			{
				TokenListState tokenList = (TokenListState)((IHandlerRegistry)session.dH("statestore")).FindHandler("tokenlist");
				if (tokenList != null)
				{
					string[] tokens = tokenList.TakeTokens();
					EnqueueTokens(tokens);
				}
			}
		}
		/// <summary>
		/// Called through Worker.ApplyResult for each result item, and flag 2 and flag 8 reads
		/// never follow tokens. A rows@next value is queued only if it differs from the last token
		/// queued and from this worker's nextToken, so a token repeated by several items starts
		/// only one request.
		/// </summary>
		protected internal void HandleNextToken(Worker d, DataItem e)
		{
			if (FlagTests.HasFlag2(pageMode) || FlagTests.HasFlag8(pageMode))
			{
				return;
			}
			string token = e.jO("rows@next", false);
			if (!StringUtil.IsNullOrEmpty(token) && !stopping && (StringUtil.IsNullOrEmpty(lastToken) || !lastToken.Equals(token)) && (d.nextToken == null || !d.nextToken.Equals(token)))
			{
				d.nextToken = token;
				lastToken = token;
				EnqueueToken(token);
			}
		}
		private void RemoveInFlight(string d)
		{
			lock (syncRoot)
			{
				inFlightTokens.Remove(d);
			}
		}
		/// <summary>
		/// A dequeued token goes to the front of inFlightTokens and stays there until FetchPage
		/// reads its page, so HasFailed keeps reporting more pages while that request is
		/// outstanding.
		/// </summary>
		private string DequeueToken()
		{
			string result = null;
			lock (syncRoot)
			{
				if (pendingTokens.Count > 0)
				{
					result = pendingTokens.Dequeue();
					inFlightTokens.AddFirst(result);
				}
			}
			return result;
		}
		/// <summary>
		/// Runs on the pump thread under a lock on workers, so pages are assigned one at a time.
		/// writeIndex is raised before use, so the first token goes to worker 1, after the first
		/// page in worker 0. The permit wait polls every 200 ms to notice stopping, and a worker
		/// whose page is still unread is waited on, not overwritten. Any failure is logged and
		/// rethrown as a ProviderException, which stops the pump.
		/// </summary>
		private void StartPage(string token)
		{
			if (!StringUtil.IsNullOrEmpty(token))
			{
				try
				{
					lock (workers)
					{
						int next = System.Threading.Interlocked.Increment(ref writeIndex);
						Worker worker = workers[next % workers.Length];
						while (!slots.WaitOne(200))
						{
							if (stopping)
							{
								return;
							}
						}
						while (worker.state == 1 && !stopping)
						{
							lock (worker)
							{
								LockHelper.f(worker, 20);
							}
						}
						// The permit was already taken, so it is handed back before leaving.
						if (stopping)
						{
							slots.Release();
							return;
						}
						lock (worker)
						{
							startTime = Clock.Y();
							ColumnIndex pageParameters = PageProvider.CopyParameters(bindings);
							pageParameters.Y("rows@next", token);
							worker.nextToken = null;
							worker.currentToken = token;
							worker.startedTime = Clock.Y();
							IBatchRunner runner = statementFactory.CreateHttpRequest(session, parameters, query, pageParameters, worker);
							worker.reader = new RetryingRequest(settings, runner);
							worker.reader.ExecuteInner();
							worker.statement = runner;
							worker.state = 1;
						}
					}
				}
				catch (Exception ex)
				{
					LogError(ex);
					throw new ProviderException("", ExceptionMessages.J(ex), ex);
				}
			}
		}
		private void LogError(Exception d)
		{
			settings.LogException(d, 0);
		}
		/// <summary>
		/// Every page is logged, but rows are added to rowCount only when the worker saw a next
		/// token or createdTime is not positive.
		/// </summary>
		private void RecordPage(Worker d)
		{
			if (StringUtil.IsNullOrEmpty(d.nextToken) && createdTime > 0)
			{
				LogPage(settings, d);
				return;
			}
			rowCount += ((d.rows != null) ? d.rows.tG() : 0);
			LogPage(settings, d);
		}
		private static void LogPage(ProviderConnection d, Worker e)
		{
			int count = ((e.rows != null) ? e.rows.tG() : 0);
			TextBuffer message = new TextBuffer();
			message.Append(MessageCatalog.Format("Page successful: {0} results ({1} ms)", count, e.finishedTime - e.startedTime));
			if (e.nextToken != null)
			{
				message.Append(" ").Append(MessageCatalog.Format("NextPage: [{0}]", StringUtil.ix(e.nextToken)));
			}
			d.LogEvent(2, LogEntry2.ExecPage, message.ToString(), Array.Empty<object>());
		}
		/// <summary>
		/// Waits in 200 ms steps for a token or for stopping, then starts a page. An exception is
		/// stored in pumpError and sets stopping, which HasFailed turns into a rethrow for the
		/// reader.
		/// </summary>
		private void RunPump()
		{
			while (true)
			{
				try
				{
					lock (syncRoot)
					{
						while (!stopping && pendingTokens.Count == 0)
						{
							LockHelper.f(syncRoot, 200);
						}
					}
					if (stopping)
					{
						break;
					}
					StartPage(DequeueToken());
				}
				catch (Exception exception)
				{
					pumpError = exception;
					stopping = true;
					LogError(exception);
					break;
				}
			}
		}
	}
	internal sealed class SequentialPageProvider : PageProvider, IOperationResult
	{
		private string nextToken;

		private string lastToken;

		private bool completed;

		/// <summary>
		/// When false, page logging and the query summary in Complete are skipped.
		/// </summary>
		private bool tracking = true;
		public SequentialPageProvider(DataAccessBase factory, ProviderConnection connection, CacheContext context, ColumnIndex parameterMap, EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.SQLQuery sqlQuery, object state, int mode) : base(factory, connection, context, parameterMap, dataStatement, sqlQuery, state, mode)
		{
			completed = false;
		}
		public void DisableTracking()
		{
			tracking = false;
		}
		/// <summary>
		/// The first queued token, if any, is sent as rows@next on a copy of the bindings; the
		/// first page uses the bindings unchanged. The last row's rows@next is queued if it differs
		/// from the last token sent. Any tokens in the statestore token list are queued after it.
		/// </summary>
		protected internal override ItemList2<ConnectionProperties2> FetchPage()
		{
			if (currentPage != null)
			{
				return currentPage;
			}
			ColumnIndex pageParameters = null;
			string token = null;
			if (pendingTokens.Count > 0)
			{
				token = pendingTokens.Dequeue();
			}
			if (!StringUtil.IsNullOrEmpty(token))
			{
				pageParameters = PageProvider.CopyParameters(bindings);
				pageParameters.Y("rows@next", token);
				lastToken = token;
			}
			else
			{
				pageParameters = bindings;
			}
			// A startTime of 0 marks the first page and also resets rowCount. startTime is reset
			// after each page, so each logged time covers one page.
			if (startTime == 0)
			{
				startTime = Clock.Y();
				rowCount = 0;
			}
			IBatchRunner runner = statementFactory.CreateRequest(session, parameters, pageParameters);
			PageProvider.RunAndThrow(settings, runner);
			currentPage = runner.GetBatchResults();
			rowCount += currentPage.tG();
			if (currentPage.tG() > 0)
			{
				token = currentPage.yG(currentPage.tG() - 1).dL("rows@next");
				if (!StringUtil.IsNullOrEmpty(token) && (StringUtil.IsNullOrEmpty(lastToken) || !lastToken.Equals(token)))
				{
					pendingTokens.Enqueue(token);
				}
			}
			if (session.dH("statestore") != null)
			{
				TokenListState tokenList = (TokenListState)((IHandlerRegistry)session.dH("statestore")).FindHandler("tokenlist");
				if (tokenList != null)
				{
					string[] tokens = tokenList.TakeTokens();
					for (int i = 0; i < tokens.Length; i++)
					{
						pendingTokens.Enqueue(tokens[i]);
					}
				}
			}
			// Peeks without dequeuing, so GetMessage reports the token that the next FetchPage
			// will send.
			if (pendingTokens.Count > 0)
			{
				nextToken = pendingTokens.Peek();
			}
			else
			{
				nextToken = null;
			}
			if (tracking)
			{
				RecordPage(nextToken, currentPage.tG());
			}
			startTime = Clock.Y();
			return currentPage;
		}
		public override string GetMessage()
		{
			return nextToken;
		}
		/// <summary>
		/// Flag 2 and flag 8 reads stop after the first page. Otherwise a queued token means
		/// another page, and currentPage is cleared so the next FetchPage sends a request.
		/// </summary>
		public override bool HasFailed()
		{
			if (FlagTests.HasFlag2(pageMode) || FlagTests.HasFlag8(pageMode))
			{
				return false;
			}
			if (pendingTokens.Count > 0)
			{
				currentPage = null;
				return true;
			}
			return false;
		}
		/// <summary>
		/// When tracking, logs the whole query's row count from createdTime; then it sends the
		/// tokens still queued to sys_resultset_close.rsd as pagetoken. base.Complete runs even if
		/// the close throws, but completed is set only after a clean close, so a failed Complete
		/// can run again.
		/// </summary>
		public override void Complete()
		{
			if (completed)
			{
				return;
			}
			if (tracking)
			{
				ProviderHelpers.LogExecutedQuery(settings, query.GetQuery(), 0, rowCount, createdTime);
			}
			try
			{
				ColumnIndex closeParameters = new ColumnIndex();
				ItemList2<string> tokens = null;
				if (pendingTokens.Count > 0)
				{
					string[] queued = pendingTokens.ToArray();
					for (int i = 0; i < queued.Length; i++)
					{
						if (tokens == null)
						{
							tokens = new ItemList2<string>();
						}
						tokens.Add(queued[i]);
					}
				}
				if (tokens != null)
				{
					closeParameters.Y("pagetoken", tokens);
				}
				StatementRequest request = new StatementRequest(null, query, null, 0, "sys_resultset_close.rsd", -1, default(AuthMode), closeParameters);
				EngineContext engine = statementFactory.GetStatementFactory();
				ObjectLocation location = engine.ResolveObject((string)request.GetState());
				if (location != null)
				{
					CacheContext context = engine.BuildCommand(request, null);
					context.cX("statestore", session.dH("statestore"));
					engine.StoreEntry(context, location);
				}
			}
			finally
			{
				base.Complete();
			}
			completed = true;
		}
		/// <summary>
		/// Queues d as a page token unless it is empty or repeats the last token sent or queued.
		/// </summary>
		public override void NotifyError(string d)
		{
			if (!StringUtil.IsNullOrEmpty(d) && (StringUtil.IsNullOrEmpty(lastToken) || !lastToken.Equals(d)))
			{
				pendingTokens.Enqueue(d);
				lastToken = d;
			}
		}
		internal void RecordPage(string d, int e)
		{
			ProviderHelpers.LogPageSuccess(settings, d, e, startTime);
		}
	}
}
