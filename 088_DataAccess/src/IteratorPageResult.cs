/*
 * Runs a page request as an iterator and limits how many run at once for each user connection and
 * query. RunBatch first takes a permit from a semaphore keyed by the _userconnection property and
 * the query id, then takes a numbered slot from that connection's slot pool. It passes the slot as
 * iterator@key in the options and creates and configures the iterator. GetBatchResults drains the
 * iterator and gives back the slot and the permit. Both maps are static and shared by all
 * instances, each locked on itself, and the static helpers list freed slots, drop semaphores and
 * reset or free slots.
 */
using EvdeFen.Sql;
using System;
using System.Threading;

namespace DataAccess
{
	internal sealed class IteratorPageResult : PageResultBase
	{
		private IResultApplier resultApplier;

		private string queryId;

		private MirorelIterator iterator;

		/// <summary>
		/// Index taken from the connection's slot pool. It goes into the options as text and is
		/// handed back on release.
		/// </summary>
		private int slot;

		/// <summary>
		/// The semaphore instance that was actually acquired, kept so that the release targets it
		/// even if the map entry is later replaced.
		/// </summary>
		private Semaphore semaphore;

		public IteratorPageResult(EngineContext context, CacheContext cacheContext, object pageSource, ColumnIndex options, SQLQuery query, IResultApplier applier) : base(context, cacheContext, pageSource, options)
		{
			resultApplier = applier;
			// A null query gives an empty id, so all such requests for one user connection share
			// one semaphore key ending in a colon.
			if (query != null)
			{
				queryId = query.GetQueryId();
				return;
			}
			queryId = "";
		}

		public override void RunBatch()
		{
			// The slot is released in GetBatchResults, or here when RunBatch fails; a RunBatch that
			// succeeds without a later fetch keeps it held.
			slot = AcquireIteratorSlot((IDataConnection)dataConnection, queryId, out semaphore);
			try
			{
				ObjectLocation location = null;
				ColumnIndex options = null;
				if (source is string)
				{
					location = pageFactory.ResolveObject((string)source);
				}
				if (location != null || source is CacheHandlerBase)
				{
					options = parameters;
					if (options == null)
					{
						options = new ColumnIndex();
					}
					// The slot goes in as text, so slot 3 becomes "3". When parameters was
					// supplied, the base class's own options object gains this entry.
					options.Y("iterator@key", "" + slot);
				}
				if (source is CacheHandlerBase)
				{
					iterator = pageFactory.CreateResultRequest(request, (CacheHandlerBase)source, options, resultApplier);
				}
				else if (location != null)
				{
					iterator = pageFactory.CreateRequest(request, location, options, resultApplier);
				}
				if (iterator != null)
				{
					// The queue size comes from the connection option and falls back to 5000 when
					// the option is absent.
					iterator.SetQueueSize(GetConnection().GetIntOption(EvdeFen.Sql.DbOptions.ParallelPageProviderQueueSize, 5000));
					iterator.SetOverflowPolicy(1);
					iterator.SetTimeout(-1);
					if (resultApplier is IPageQueueSink)
					{
						iterator.SetListener((IPageQueueSink)resultApplier);
					}
				}
			}
			catch (Exception)
			{
				ReleaseIteratorSlot(dataConnection, slot, semaphore);
				throw;
			}
		}

		public override ItemList2<ConnectionProperties2> GetBatchResults()
		{
			try
			{
				ItemList2<ConnectionProperties2> items = new ItemList2<ConnectionProperties2>();
				if (iterator == null)
				{
					return items;
				}
				// Reads one item at a time until the iterator reports finished or HasItems(-1)
				// returns false.
				while (!iterator.IsFinished() && iterator.HasItems(-1))
				{
					items.Add(iterator.ReadItem());
				}
				return items;
			}
			finally
			{
				// Runs whether reading succeeds, throws or finds no iterator, so the slot and
				// permit go back in each case.
				ReleaseIteratorSlot(dataConnection, slot, semaphore);
			}
		}

		/// <summary>
		/// Returns the slot numbers freed since the last listing for this user connection and marks
		/// them as listed. Throws when the connection has no _userconnection property, and returns
		/// an empty list when no pool exists yet.
		/// </summary>
		public static ItemList2<string> GetReleasedKeys(IDataConnection connection)
		{
			string userConnection = connection.GetConnectionProperty("_userconnection");
			if (StringUtil.IsNullOrEmpty(userConnection))
			{
				throw ErrorFactory.Y("CoreException", "Unknown connection: _userconnection is not defined", new object[0]);
			}
			lock (slotPools)
			{
				if (slotPools.ContainsKey(userConnection))
				{
					return slotPools.J(userConnection).ListReleasedSlots();
				}
			}
			return new ItemList2<string>();
		}

		/// <summary>
		/// Permit count for a new semaphore: StringUtil.Kh applied to the MaxThreads property with
		/// 5 as the fallback argument, or 5 if that call throws ProviderException.
		/// </summary>
		private static int GetMaxThreads(IDataConnection connection)
		{
			int maxThreads = 5;
			string configured = connection.GetConnectionProperty("MaxThreads");
			try
			{
				maxThreads = StringUtil.Kh(configured, 5);
			}
			catch (ProviderException)
			{
				maxThreads = 5;
			}
			return maxThreads;
		}

		/// <summary>
		/// Gets or creates the semaphore for the key userConnection:query and the slot pool for the
		/// user connection, each under its own map lock. It then waits for a permit before taking a
		/// slot. Example: user connection "u1" and query id "q" share the key "u1:q".
		/// </summary>
		private static int AcquireIteratorSlot(IDataConnection connection, string query, out Semaphore semaphore)
		{
			semaphore = null;
			string userConnection = connection.GetConnectionProperty("_userconnection");
			if (StringUtil.IsNullOrEmpty(userConnection))
			{
				throw ErrorFactory.Y("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined", new object[0]);
			}
			string text = userConnection + ":" + query;
			lock (semaphores)
			{
				if (!semaphores.ContainsKey(text))
				{
					int num = GetMaxThreads(connection);
					// Initial and maximum counts are equal, so all permits start free and callers
					// beyond that count block in WaitOne.
					semaphore = new Semaphore(num, num);
					semaphores.x(text, semaphore);
				}
				else
				{
					semaphore = semaphores.J(text);
				}
			}
			IteratorSlotPool pool = null;
			lock (slotPools)
			{
				if (!slotPools.ContainsKey(userConnection))
				{
					pool = new IteratorSlotPool();
					slotPools.x(userConnection, pool);
				}
				else
				{
					pool = slotPools.J(userConnection);
				}
			}
			try
			{
				// The wait happens outside both locks, for at most 120000 ms. A timeout throws
				// inside the try, so the catch rethrows it wrapped as "Failed to acquire iterator
				// semaphore."
				if (!semaphore.WaitOne(120000))
				{
					throw ErrorFactory.Y("mirorel:iterator", "Timeout when acquiring iterator semaphore.", new object[0]);
				}
			}
			catch (Exception ex)
			{
				throw ErrorFactory.Y("mirorel:iterator", "Failed to acquire iterator semaphore.", ex, new object[0]);
			}
			// A slot is taken only after the permit is held. The pool hands out the lowest free
			// index or appends a new one.
			return pool.AcquireSlot();
		}

		/// <summary>
		/// Works even when the entries were already removed: the semaphore that was acquired is
		/// released even if a clear removed it, so a newer one under the same key is not
		/// over-released.
		/// </summary>
		private static void ReleaseIteratorSlot(IDataConnection connection, int slotIndex, Semaphore semaphore)
		{
			// The pool slot is freed first under the pool-map lock, and then one permit goes back
			// to the semaphore captured at acquire time.
			string userConnection = connection.GetConnectionProperty("_userconnection");
			lock (slotPools)
			{
				if (slotPools.ContainsKey(userConnection))
				{
					slotPools.J(userConnection).ReleaseSlot(slotIndex);
				}
			}
			if (semaphore != null)
			{
				semaphore.Release(1);
			}
		}

		/// <summary>
		/// Drops every semaphore whose key starts with the user connection and a colon, and empties
		/// that connection's slot pool. Later acquires therefore create fresh semaphores and number
		/// slots from 0 again.
		/// </summary>
		public static void ClearConnectionSlots(IDataConnection connection)
		{
			string userConnection = connection.GetConnectionProperty("_userconnection");
			lock (semaphores)
			{
				DictionaryEnumerator enumerator = semaphores.R();
				while (enumerator.XtN())
				{
					string text = (string)enumerator.XtX();
					if (text.StartsWith(userConnection + ":"))
					{
						semaphores.k(text);
					}
				}
			}
			lock (slotPools)
			{
				// With a null user connection the prefix above becomes ":" and this pool step is
				// skipped.
				if (userConnection != null && slotPools.ContainsKey(userConnection))
				{
					slotPools.J(userConnection).Reset();
				}
			}
		}

		/// <summary>
		/// Forgets the semaphore for userConnection:query, so the next acquire for that key creates
		/// a new one. It also turns every listed slot in the connection's pool back to free.
		/// </summary>
		public static void RemoveIterator(IDataConnection connection, string query)
		{
			string userConnection = connection.GetConnectionProperty("_userconnection");
			string key = userConnection + ":" + query;
			lock (semaphores)
			{
				if (semaphores.ContainsKey(key))
				{
					semaphores.k(key);
				}
			}
			lock (slotPools)
			{
				if (slotPools.ContainsKey(userConnection))
				{
					slotPools.J(userConnection).ReleaseInUse();
				}
			}
		}

		/// <summary>
		/// Shared by all instances and keyed by user connection, guarded by locking the map itself.
		/// </summary>
		private static KeyValueMap<string, IteratorSlotPool> slotPools = new KeyValueMap<string, IteratorSlotPool>();

		/// <summary>
		/// Keyed by user connection, a colon and the query id, guarded by locking the map itself.
		/// </summary>
		private static KeyValueMap<string, Semaphore> semaphores = new KeyValueMap<string, Semaphore>();
	}
}
