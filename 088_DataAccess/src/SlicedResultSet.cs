/*
 * Executes a list of SQL sub-queries as a chain of ResultSlice batches and exposes their buffered
 * rows as one forward-only result set. The constructor puts the first query alone into the first
 * slice and fills the chained slices up to each slice's capacity; with the preload flag set, the
 * first slice runs its query at once to get metadata, and queries that give none are skipped.
 * Absolute(-1) runs the first slice, and Next walks its rows, then clears it and runs the next
 * slice, which inherits its key columns and metadata. Each slice runs its queries in order or on
 * one thread per query, and keeps either every row or only rows grouped by the detected key
 * columns.
 */
using System;
using EvdeFen.Sql;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;

namespace DataAccess
{

	internal sealed class SlicedResultSet : IResultSet
	{

		// may contain more than 1 h-sliced instance

		// the one data are bound to
		private ResultSlice firstSlice;

		// the one data are read from
		private ResultSlice currentSlice;

		/** metadata buffer */
		private ColumnInfo[] metadata;

		/// <summary>
		/// Created once and passed to every slice, so all slices read their rows through the same
		/// RowSet.
		/// </summary>
		private RowSet rowSet;

		public SlicedResultSet(ItemList2<SqlQueryStatement> queries, IDataAccess access, QueryContext conn, int capability, JoinExecutionContext statementHandler, bool sliced, bool parallel)
		{
			this.rowSet = new RowSet(statementHandler.Ne());
			this.firstSlice = null;
			ResultSlice next = new ResultSlice(access, conn, capability, statementHandler, sliced, true);
			using (ItemEnumerator<SqlQueryStatement> iter = queries.i())
			{
				while (iter.MoveNext())
				{
					SqlQueryStatement query = iter.Current;
					// Once firstSlice is set, next equals it, so the following query always opens
					// a new chained slice: the first slice holds exactly one query, and later
					// slices take queries until TryAddQuery refuses one.
					if (next != this.firstSlice && next.TryAddQuery(query))
					{
						if (this.firstSlice == null)
						{
							// The parallel argument asks for metadata preloading: the slice runs
							// its single query now, and the open result is kept for later reading.
							if (parallel)
							{
								metadata = next.LoadMetadata();
								if (metadata != null)
								{
									this.firstSlice = next;
								}
								else
								{
									// A slice whose query gave no metadata is replaced by an
									// unchained one, so that query is left out and the next query
									// gets the same trial; if none succeeds, firstSlice and
									// metadata stay null.
									next = new ResultSlice(access, conn, capability, statementHandler, sliced, false);
								}
							}
							else
							{
								this.firstSlice = next;
							}
						}
					}
					else
					{
						// SetNextSlice returns the new slice, so next always points at the tail of
						// the chain.
						next = next.SetNextSlice(new ResultSlice(access, conn, capability, statementHandler, sliced, false));
						next.TryAddQuery(query);
					}
				}
			}
		}

		// IResultSet interface support:

		public bool Previous()
		{
			return false;
		}

		public bool Next()
		{
			// RunAndReset always returns true, so the loop ends only when AdvanceSlice runs out of
			// slices; an empty slice just passes on to the following one.
			while (currentSlice != null)
			{
				if (currentSlice.MoveNextRow())
				{
					return true;
				}
				if (!this.AdvanceSlice())
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Only -1, before the first row, is accepted; it runs the first slice. Until this call
		/// currentSlice is null and Next finds no rows.
		/// </summary>
		public bool Absolute(int a)
		{
			return a == -1 && this.StartSlices();
		}

		public void Close()
		{
			rowSet.Clear();
			// Release drops each slice's buffered rows and closes any preloaded result still open.
			for (ResultSlice set = firstSlice; set != null; set = set.PeekNextSlice())
			{
				set.Release();
			}
		}

		public ColumnInfo[] GetMetadata()
		{
			return metadata;
		}

		/// <summary>
		/// Reads from the slice positioned by the last successful Next; before Absolute(-1) there
		/// is no current slice.
		/// </summary>
		public object GetValue(int index)
		{
			return currentSlice.ReadValue(index);
		}

		public object GetValue(int index, int scale)
		{
			return currentSlice.GetValueAt(index, scale);
		}

		public int GetColumnCount()
		{
			return metadata != null ? metadata.Length : 0;
		}

		public int GetRowsAffected()
		{
			int affected = 0;
			// Each iteration replaces affected, so the value returned is the buffered row count of
			// the final slice in the chain.
			for (ResultSlice set = firstSlice; set != null; set = set.PeekNextSlice())
			{
				affected = set.CountRows();
			}
			return affected;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			// Slices store the watcher and register it on each result they consume, so it also
			// reaches queries that run later.
			for (ResultSlice set = firstSlice; set != null; set = set.PeekNextSlice())
			{
				set.SetPageWatcher(watcher);
			}
		}

		/**
		 * Internal execution control.
		 **/

		public bool StartSlices()
		{
			currentSlice = firstSlice;
			return firstSlice != null && firstSlice.RunAndReset(rowSet);
		}
		/// <summary>
		/// The finished slice's rows are dropped before the next slice takes over its key columns
		/// and metadata and executes.
		/// </summary>
		public bool AdvanceSlice()
		{
			currentSlice.ClearRows();
			currentSlice = currentSlice.CarryStateForward();
			return currentSlice != null && currentSlice.RunAndReset(rowSet);
		}
		public static bool UseDirectExecution = false;


		/// <summary>
		/// Length of one wait unit in milliseconds; e.g. at 1000, TakeResult rechecks for a
		/// finished worker every second unless Enqueue pulses it earlier.
		/// </summary>
		public static int WaitUnitMillis = 1000;

		/**
		 * <code>ResultSlice</code> is data holder performing the query execution
		 * logic.
		 * 
		 * NOTE: capabilities of this class are quite limited: it only supports
		 * forward reading of the rows.
		 */
		private sealed class ResultSlice
		{

			/** result set opened while reading the metadata */
			private IResultSet metadataResult;

			/** data structures for data storage */
			private IList<IRowList> rows = new List<IRowList>();

			/** statements to be sliced */
			private IList<SqlQueryStatement> queries = new List<SqlQueryStatement>();

			/** referenced connection */
			private QueryContext context;

			/** remote source access */
			private IDataAccess access;

			/** fetching capability */
			private int capability;

			/** statement handler */
			private JoinExecutionContext statementHandler;

			/// <summary>
			/// Null until this slice consumes its first result or receives metadata from the
			/// previous slice; key detection in ConsumeResult runs only while it is null.
			/// </summary>
			private ColumnInfo[] metadata;

			/** Cursor position counter */
			private int cursor = -1;

			/** Number of queries per slice, defaults to 10 */
			private int parallelCapacity = 10;

			/** Buddy chain cache */
			private ResultSlice nextSlice;

			/** Watcher to be reregistered on each query slice execution bulk */
			private INextPageWatcher pageWatcher;

			/** whether to execute the queries directly on the context */
			private bool sliced;

			/// <summary>
			/// Read from the ThrowsKeyNotFound setting, default false; when false, key-not-found
			/// failures give a null result instead of an exception.
			/// </summary>
			private bool throwsKeyNotFound;

			/** whether to execute queries in parallel */
			private bool parallel;

			/** key columns to group the rows by */
			private int[] keyColumns;

			/** Set when an execution produced no rows */
			private bool exhausted;

			/** Enables detection of the key columns */
			private bool detectKeys;

			/**
			 * Creates limited result set for provided chunk and capability.
			 */
			public ResultSlice(IDataAccess access, QueryContext conn, int capability, JoinExecutionContext statementHandler, bool sliced, bool detectKeys)
			{
				context = conn;
				this.access = access;
				this.capability = capability;
				this.statementHandler = statementHandler;
				this.sliced = sliced;
				this.detectKeys = detectKeys;
				QueryOptionsBase con = context.yj();
				if (con != null)
				{
					// Without options the slice runs its queries in order and holds at most 10; a
					// page size of zero or less lets TryAddQuery accept any number.
					parallel = con.IsForwardOnly();
					parallelCapacity = con.GetPageSize();
				}
				throwsKeyNotFound = context.ys().GetBoolSetting("ThrowsKeyNotFound", false);

				nextSlice = null;
			}

			/** Detects the key columns to group by, or leaves <code>null</code> if the keys are incomplete */
			private void DetectKeyColumns(SqlQueryStatement query, ColumnInfo[] columns)
			{
				if (!detectKeys)
				{
					return;
				}
				// Each result column flagged as key is marked with 1; e.g. columns (id key, name,
				// code key) give [1,0,1] and kcnt 2.
				keyColumns = new int[columns.Length];
				int kcnt = 0;
				for (int i = 0; i < columns.Length; i++)
				{
					if (columns[i].GetIsKey())
					{
						keyColumns[i] = 1;
						kcnt++;
					}
				}
				if (kcnt > 0)
				{
					int cnt = 0;
					SqlTable table = query.GetTable();
					IConnectionHost meta = context.ys();
					// Only a table without a further join has its keys counted, and reaching such
					// a table ends the walk, so cnt comes from the last table of the join chain.
					while (table != null)
					{
						if (!table.HasJoin())
						{
							foreach (ColumnInfo ci in meta.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName()))
							{
								if (ci.GetIsKey())
								{
									cnt++;
								}
							}
						}
						table = (table.HasJoin() ? table.GetJoin().GetTable() : null);
					}
					// Grouping needs the result to hold exactly as many key columns as that table
					// declares; e.g. 2 in the result against 3 declared clears keyColumns and
					// every row is kept.
					if (kcnt != cnt)
					{
						keyColumns = null;
					}
				}
				else
				{
					keyColumns = null;
				}
				// Detection runs once per slice; later results reuse the outcome.
				detectKeys = false;
			}

			/** Pushes query and performes execution */
			private IResultSet ExecuteSlice(SqlQueryStatement query, int index)
			{
				FormulaQuery m = context.t(statementHandler.Ne().GetRootNode(), new SqlParser(query), null, statementHandler.Ne().GetAliasMap());
				IResultSet result;
				try
				{
					// Sliced slices run on the query context; others go through the data access
					// via PushQuery or, with UseDirectExecution, through the context.
					if (sliced)
					{
						result = context.ExecuteQuery(m, m.GetQueryParameters(), capability);
					}
					else
					{
						result = SlicedResultSet.UseDirectExecution ? context.I(m, capability, false) : PushQuery(m, index);
					}
				}
				catch (ProviderException ei)
				{
					// A swallowed failure returns null, which ConsumeResult and LoadMetadata treat
					// as a query without result.
					if (StringUtil.ab(ei, typeof(KeyNotFoundException)) && !throwsKeyNotFound)
					{
						return null;
					}
					throw;
				}
				return result;
			}

			/** Learns on metadata */
			private void ConsumeResult(SqlQueryStatement query, IResultSet result, RowSet m)
			{
				if (result == null)
				{
					return;
				}
				try
				{
					// always use most recent watcher
					result.AddNextPageWatcher(pageWatcher);
					// Only the first result this slice sees sets metadata and starts key
					// detection; slices that inherited metadata skip this.
					if (metadata == null)
					{
						metadata = result.GetMetadata();
						DetectKeyColumns(query, metadata);
						if (DataAccessBase3.K)
						{
							if (keyColumns != null)
							{
								StringBuilder keys = new StringBuilder();
								for (int i = 0; i < metadata.Length; i++)
								{
									if (metadata[i].GetIsKey())
									{
										if (keys.Length > 0)
										{
											keys.Append("|");
										}
										keys.Append(metadata[i].GetColumnName());
									}
								}
								Console.Out.WriteLine("*** Sliced result set will be grouped by key value: " + keys + " ***");
							}
							else
							{
								Console.Out.WriteLine("*** Sliced result set will be fully united [unknown key value to group by] ***");
							}
						}
					}
					while (result.Next())
					{
						IRowList row;
						if (keyColumns != null)
						{
							// With key columns the row goes through the shared RowSet's
							// ReadDistinctRow, and a null from it drops the row.
							row = m.ReadDistinctRow(result, keyColumns);
							if (row == null)
							{
								continue;
							}
						}
						else
						{
							row = m.ReadFullRow(result);
						}
						rows.Add(row);
					}
				}
				finally
				{
					// Closing in finally releases the result even when reading a row throws.
					result.Close();
				}
			}

			/** Simple threads pool for queries */
			private sealed class SliceWorkQueue
			{
				/// <summary>
				/// Counts started workers not yet taken; it is raised under the lock before the
				/// thread starts, so TakeResult keeps waiting for workers still running.
				/// </summary>
				private int pending = 0;
				private static void WaitFor(object lockObject, int units)
				{
					int timeout = units * SlicedResultSet.WaitUnitMillis;
					System.Threading.Monitor.Wait(lockObject, timeout);
				}
				private static void Notify(object lockObject)
				{
					System.Threading.Monitor.Pulse(lockObject);
				}
				public void StartWorker(SliceWorker worker)
				{
					worker.SetQueue(this);
					Thread thread = new Thread(new ThreadStart(worker.Run));
					lock (this.syncRoot)
					{
						pending++;
					}
					thread.Start();
				}

				public SliceWorker TakeResult()
				{
					lock (this.syncRoot)
					{
						if (pending <= 0)
						{
							return null;
						}
						try
						{
							// Monitor.Wait releases the lock while waiting, so Enqueue can add a
							// result and pulse; the timeout makes the loop recheck the queue after
							// each unit anyway.
							while (results.Count == 0)
							{
								WaitFor(this.syncRoot, 1);
							}
							return results.Dequeue();
						}
						finally
						{
							// Decremented in finally so each started worker is taken once; when
							// pending reaches zero TakeResult returns null, which ends the
							// consumer loop.
							pending--;
						}
					}
				}

				public void Enqueue(SliceWorker worker)
				{
					lock (this.syncRoot)
					{
						results.Enqueue(worker);
						Notify(this.syncRoot);
					}
				}

				//
				// Utility
				//

				private object syncRoot = new object();
				private Queue<SliceWorker> results = new Queue<SliceWorker>();
			}

			/** Generates SQL string and performes execution taking the result set */
			private IResultSet PushQuery(FormulaQuery query, int index)
			{
				if (DataAccessBase3.K)
				{
					DataAccessBase3.f("*** Pushed query slice (" + index + ") *** " + query.GetQuery().GetQuery().GetStatement());
				}
				DataAccessBase3.a(query.GetQueryParameters(), "Pushed parameters: ");
				return access.ExecuteQuery(query, query.GetQueryParameters(), capability);
			}

			/** Grabs metadata */
			public ColumnInfo[] LoadMetadata()
			{
				if (DataAccessBase3.K)
				{
					DataAccessBase3.f("*** Initialize metadata for the slices ***");
				}
				// The first slice holds a single query, so queries[0] is all its work; the open
				// result stays in metadataResult and its rows are read later by ExecuteSlices.
				metadataResult = ExecuteSlice(queries[0], 0);
				if (metadataResult != null)
				{
					return metadataResult.GetMetadata();
				}
				return null;
			}

			/**
			 * Clears query result.
			 */
			public void ClearRows()
			{
				rows.Clear();
			}

			/**
			 * Sets next data respository to allow hold several chunks of the
			 * same query.
			 *
			 * @param sl data resultant chunk
			 * @return the given chunk.
			 */
			public ResultSlice SetNextSlice(ResultSlice sl)
			{
				nextSlice = sl;
				return nextSlice;
			}

			public ResultSlice PeekNextSlice()
			{
				return nextSlice;
			}

			/**
			 * Adds statement to be sliced.
			 */
			public bool TryAddQuery(SqlQueryStatement query)
			{
				// A capacity of zero or less means no limit; e.g. with capacity 10 the eleventh
				// query is refused and the constructor starts a new slice.
				if (parallelCapacity <= 0 || queries.Count < parallelCapacity)
				{
					queries.Add(query);
					return true;
				}
				return false;
			}

			/**
			 * Executes the sliced query statements and resets the pointer.
			 */
			public bool RunAndReset(RowSet m)
			{
				// Reports success even when no rows were produced; the cursor goes back to before
				// the first buffered row.
				ExecuteSlices(m);
				cursor = -1;
				return true;
			}

			/**
			 * Advances element pointer.
			 */
			public bool MoveNextRow()
			{
				if (cursor + 1 < rows.Count)
				{
					cursor++;
					return true;
				}
				return false;
			}

			/**
			 * Clears data.
			 */
			public void Release()
			{
				ClearRows();
				if (metadataResult != null)
				{
					metadataResult.Close();
					metadataResult = null;
				}
			}

			// IResultSet

			public void SetPageWatcher(INextPageWatcher watcher)
			{
				pageWatcher = watcher;
			}

			public object ReadValue(int i)
			{
				// Reads from the row at the cursor; a cursor past the buffered rows gives null.
				return cursor < rows.Count ? rows[cursor].GetRowAt(i).GetValue() : null;
			}

			public object GetValueAt(int i, int scale)
			{
				return ReadValue(i);
			}

			public int CountRows()
			{
				return rows.Count;
			}

			/// <summary>
			/// Hands the key columns and metadata on, so the next slice keeps rows the same way and
			/// skips its own detection.
			/// </summary>
			public ResultSlice CarryStateForward()
			{
				if (nextSlice != null)
				{
					nextSlice.keyColumns = keyColumns;
					nextSlice.metadata = metadata;
				}
				return nextSlice;
			}

			/**
			 * Parallel execution section.
			 */
			private void ExecuteSlices(RowSet m)
			{
				// A slice that still holds rows, or produced none on its last run, is not executed
				// again; restarting it only replays its buffer.
				if (metadataResult == null && (rows.Count > 0 || exhausted))
				{
					return;
				}
				if (DataAccessBase3.K)
				{
					DataAccessBase3.f("*** Slicing a bunch of queries " + (parallel ? "asynchronously" : "synchronously") + " ***");
				}
				if (metadataResult != null)
				{
					try
					{
						// The preloaded result belongs to this slice's only query, so consuming it
						// completes the slice without running anything else.
						ConsumeResult(queries[0], metadataResult, m);
					}
					finally
					{
						metadataResult.Close();
						metadataResult = null;
					}
				}
				else
				{
					if (parallel)
					{
						ExecuteParallel(m);
					}
					else
					{
						ExecuteSequential(m);
					}
				}
				// Remembers an empty run so a later restart does not execute the queries again.
				exhausted = rows.Count == 0;
			}

			/** Thread holder */
			private sealed class SliceWorker
			{
				private int index;
				private SqlQueryStatement query;
				private IResultSet result;
				private Exception error;

				private ResultSlice owner;
				private SliceWorkQueue queue;
				public SliceWorker(int index, SqlQueryStatement query, ResultSlice owner)
				{
					this.index = index;
					this.query = query;
					this.owner = owner;
				}
				/** Outer thread run */
				public void Run()
				{
					try
					{
						// Only execution happens on the worker thread; the rows are read by
						// ConsumeResult on the calling thread.
						result = owner.ExecuteSlice(query, index);
					}
					catch (Exception ei)
					{
						error = ei;
					}
					// Enqueued even after a failure, so the consumer receives every started
					// worker.
					queue.Enqueue(this);
				}
				public Exception GetError()
				{
					return error;
				}
				public SqlQueryStatement GetQuery3()
				{
					return query;
				}
				public IResultSet GetResultSet()
				{
					return result;
				}
				public void SetQueue(SliceWorkQueue workQueue)
				{
					queue = workQueue;
				}
			}
			/** Performes execution each query in a thread */
			private void ExecuteParallel(RowSet m)
			{
				SliceWorkQueue workQueue = new SliceWorkQueue();
				for (int i = 0; i < queries.Count; i++)
				{
					// One thread is started for each query in this slice.
					workQueue.StartWorker(new SliceWorker(i, queries[i], this));
				}
				IList<Exception> errors = null;
				while (true)
				{
					try
					{
						SliceWorker worker = workQueue.TakeResult();
						if (worker == null)
						{
							break;
						}
						Exception error = worker.GetError();
						if (error != null)
						{
							// Worker errors are rethrown into the catch below, so they are
							// collected together with ConsumeResult failures while the loop keeps
							// draining the other workers.
							throw error;
						}
						ConsumeResult(worker.GetQuery3(), worker.GetResultSet(), m);
					}
					catch (Exception failure)
					{
						if (errors == null)
						{
							errors = new List<Exception>();
						}
						errors.Add(failure);
					}
				}
				if (errors != null)
				{
					StringBuilder text = new StringBuilder();
					using (IEnumerator<Exception> iter = errors.GetEnumerator())
					{
						while (iter.MoveNext())
						{
							Exception error = iter.Current;
							string message = error.Message;
							text.Append(message != null ? message : error.ToString()).Append("\n");
						}
					}
					// Once every worker has been taken, all collected messages are joined, one per
					// line, into a single exception.
					throw new Exception(text.ToString());
				}
			}

			/**
			 * Consumes query results.
			 */
			private void ExecuteSequential(RowSet m)
			{
				// Each query is executed and fully consumed before the next starts; the first
				// exception stops the run.
				for (int i = 0; i < queries.Count; i++)
				{
					SqlQueryStatement query = queries[i];
					IResultSet result = ExecuteSlice(query, i);
					ConsumeResult(query, result, m);
				}
			}
		}
	}
}
