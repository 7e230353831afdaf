using System;

using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider
{
	/// <summary>
	/// Executes one table of a query plan and joins its rows with the rows produced by the preceding tables.
	/// </summary>
	///
	/// <typeparam name="TQuery"> Type of the wrapped query object. </typeparam>
	///
	/// <remarks>
	/// Inner, left anti, right and full joins are supported. A joined row is kept only if it satisfies the
	/// join filter condition (<see cref="joinFilter"/>), when one exists.
	/// </remarks>
	internal abstract class JoinExecutorBase<TQuery> : IRowSetProvider, IRowSource, IRowSourceProvider
	{
		/// <summary>
		/// Measures the fetch rate and adapts the number of pages read per block.
		/// </summary>
		private class RateTracker
		{
			private static int DefaultStep = 2;

			private long[] ticks;

			private float[] timePerRow;

			private float[] rateChange;

			private float acceleration;

			private int step;

			private int blockSize;

			private int treatedRows;

			private int rowDelta;

			private int tableId;

			private int cycle;

			private float GetTimePerRow()
			{
				return timePerRow[1];
			}

			private float GetRateChange()
			{
				return rateChange[1];
			}

			private float GetAcceleration()
			{
				return acceleration;
			}

			public void StartBlock(int size)
			{
				ticks[1] = DateTime.Now.Ticks;
				cycle++;
				blockSize = size;
			}

			public void SetBlock(int size)
			{
				blockSize = size;
			}

			public void Sample()
			{
				ticks[0] = ticks[1];
				ticks[1] = DateTime.Now.Ticks;
				timePerRow[0] = timePerRow[1];
				// Time per row is the elapsed ticks since the last sample divided by the rows
				// treated. For example, 500000 ticks over 250 rows gives 2000 ticks per row. With
				// no rows yet, 1000000 is used as the divisor so the division never fails.
				timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)((treatedRows == 0) ? 1000000 : treatedRows);
				rateChange[0] = rateChange[1];
				// The rate change is the difference in time per row divided by the change in row
				// count; a zero change uses 1000000 as the divisor, which keeps the value near
				// zero.
				rateChange[1] = (timePerRow[1] - timePerRow[0]) / (float)((rowDelta == 0) ? 1000000 : rowDelta);
				// The sign is flipped when the row count fell, so acceleration always relates to a
				// growing row count.
				acceleration = (rateChange[1] - rateChange[0]) * (float)((rowDelta >= 0) ? 1 : (-1));
			}

			public void RecordRows(int count)
			{
				rowDelta = count - treatedRows;
				treatedRows = count;
			}

			public int ComputeBlockSize()
			{
				int size = blockSize;
				float change = GetRateChange();
				float currentAcceleration = GetAcceleration();
				// A negative acceleration, or a positive acceleration with a falling rate, grows
				// the block by two steps (4 pages by default). For example, 6 becomes 10.
				if (currentAcceleration < 0f || (currentAcceleration > 0f && change < 0f))
				{
					size += step * 2;
				}
				else if (currentAcceleration > 0f && change > 0f && size > step)
				{
					size -= step;
				}
				if (DebugLog.aaz)
				{
					string text = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", tableId, cycle, GetTimePerRow(), treatedRows, size);
					Console.Out.WriteLine("Joining:" + text);
				}
				return size;
			}

			public RateTracker()
			{
				ticks = new long[2];
				timePerRow = new float[2];
				rateChange = new float[2];
				step = DefaultStep;
				// The number is used only to tell tables apart in the debug output.
				tableId = ++instanceCount;
			}
		}

		/// <summary>
		/// Reports fetch statistics of this table and forwards requests for other tables to the next link.
		/// </summary>
		private class CursorLink : IOffsetProvider
		{
			private IOffsetProvider next;

			private string tableName;

			private int fetchedRows;

			private long elapsed;

			private int executions;

			private int cachedReads;

			private bool finished;

			public CursorLink(SqlTable table)
			{
				tableName = table.GetFullName().ToLower();
			}

			/// <summary>
			/// Any statistics query stops the clock. Passing null ends the timing, and it happens
			/// only once.
			/// </summary>
			private void Finish()
			{
				RecordRow(null);
			}

			public int GetIntOffset(string name)
			{
				// A name that does not belong to this table is passed down the chain. If no link
				// matches, -1 is returned.
				if (!NameComparer.K(name, tableName))
				{
					if (next != null)
					{
						return next.GetIntOffset(name);
					}
					return -1;
				}
				Finish();
				return fetchedRows;
			}

			public long GetLongOffset(string name)
			{
				if (!NameComparer.K(name, tableName))
				{
					if (next != null)
					{
						return next.GetLongOffset(name);
					}
					return -1L;
				}
				Finish();
				return elapsed;
			}

			public int GetSizeOffset(string name)
			{
				if (!NameComparer.K(name, tableName))
				{
					if (next != null)
					{
						return next.GetSizeOffset(name);
					}
					return -1;
				}
				Finish();
				return executions;
			}

			public int GetIndexOffset(string name)
			{
				if (!NameComparer.K(name, tableName))
				{
					if (next != null)
					{
						return next.GetIndexOffset(name);
					}
					return -1;
				}
				Finish();
				return cachedReads;
			}

			public void SetNext(IOffsetProvider provider)
			{
				next = provider;
			}

			public void BeginRead(bool cached)
			{
				// The start time is taken only before the first execution; elapsed holds that
				// start time until Finish turns it into a duration.
				if (executions == 0)
				{
					elapsed = Clock.t();
				}
				// Reads from the page buffer are counted apart from real query executions.
				if (cached)
				{
					cachedReads++;
				}
				else
				{
					executions++;
				}
			}

			public void RecordRow(IRowCollection row)
			{
				if (row != null)
				{
					fetchedRows++;
				}
				else if (!finished)
				{
					elapsed = Clock.t() - elapsed;
					finished = true;
				}
			}
		}

		/// <summary>
		/// The sequence number of the last row fetched from the query.
		/// </summary>
		private int fetchCounter;

		/// <summary>
		/// The sequence number of the last row produced without grouping.
		/// </summary>
		private int rowSequence;

		/// <summary>
		/// SQL query result.
		/// </summary>
		private TQuery query;

		/// <summary>
		/// The target table of 'this' Join.
		/// </summary>
		private SqlTable table;

		/// <summary>
		/// The join type.
		/// </summary>
		private JoinType joinType;

		/// <summary>
		/// The filter for joining.
		/// </summary>
        /// <remarks>
        /// If the join filter condition exists, this <see cref="JoinExecutorBase{TQuery}"/> filters the joined data by applying the filter.
        /// </remarks>
		private IRowNode joinFilter;

		/// <summary>
		/// The identities of the outer rows which found a match.
		/// </summary>
		private HashSet<int> matchedOuterIds;

		/// <summary>
		/// The identities of the inner rows which found a match. Used for a right or full join.
		/// </summary>
		private HashSet<int> matchedInnerIds;

		/// <summary>
		/// The outer rows without any match, by their identities.
		/// </summary>
		private KeyValueMap<int, IRowCollection> unmatchedRows;

		/// <summary>
		/// The expected number of records read per page.
		/// </summary>
		private int expectedRows;

		/// <summary>
		/// The number of rows to collect before a call returns.
		/// </summary>
		private int minRows;

		/// <summary>
		/// Whether all rows must be collected before a call returns.
		/// </summary>
		private bool needsAllRows;

		/// <summary>
		/// True, if the groups can be returned as soon as enough of them exist.
		/// </summary>
		private bool canFinishEarly;

		/// <summary>
		/// The first time call flag.
		/// </summary>
		private bool isFirstCall;

		/// <summary>
		/// True, if an aggregate expression needs binding to its group.
		/// </summary>
		private bool hasAggregateBinding;

		/// <summary>
		/// True, if the last pass stopped before all rows were read.
		/// </summary>
		private bool stoppedEarly;

		/// <summary>
		/// True, if the query was just executed and no row has been fetched yet.
		/// </summary>
		private bool freshlyExecuted;

		/// <summary>
		/// The join plan used to buffer pages.
		/// </summary>
		private JoinPlan joinPlan;

		/// <summary>
		/// Columns in the target table.
		/// </summary>
		private ColumnInfo[] tableColumns;

		/// <summary>
		/// Columns given by the preceding tables.
		/// </summary>
		private ColumnInfo[] inputColumns;

		/// <summary>
		/// Select list and filter expressions (used when the join type is <see cref="JoinType.NONE"/>).
		/// </summary>
		private ItemList2<IRowNode> expressions;

		/// <summary>
		/// Filter applied to each group.
		/// </summary>
		private IRowNode havingFilter;

		/// <summary>
		/// Expressions evaluated for the group filter.
		/// </summary>
		private ItemList2<IRowNode> havingExpressions;

		/// <summary>
		/// Ordering key.
		/// </summary>
		private IRowNode orderKey;

		/// <summary>
		/// Expressions evaluated for the ordering key.
		/// </summary>
		private ItemList2<IRowNode> orderExpressions;

		/// <summary>
		/// Window functions.
		/// </summary>
		private ItemList2<IRowMerger> windowFunctions;

		/// <summary>
		/// Expressions evaluated for each window function.
		/// </summary>
		private ItemList2<ItemList2<IRowNode>> windowExpressions;

		/// <summary>
		/// The number of select list expressions.
		/// </summary>
		private int selectCount;

		/// <summary>
		/// The number of columns of the target table.
		/// </summary>
		private int tableColumnCount;

		/// <summary>
		/// The number of columns given as an argument.
		/// </summary>
		private int inputColumnCount;

		/// <summary>
		/// The set of joined data.
		/// </summary>
		private ItemList2<IRowCollection> rows;

		/// <summary>
		/// Removes duplicate rows when the query is distinct.
		/// </summary>
		private RowDeduplicator deduplicator;

		/// <summary>
		/// The next table of the plan.
		/// </summary>
		private IRowSource nextSource;

		/// <summary>
		/// Rows grouped by their group key.
		/// </summary>
		private RowSet groups;

		/// <summary>
		/// Rows sorted by the ordering key.
		/// </summary>
		private IKeyedCache<IRecordList, IRowCollection> orderedRows;

		/// <summary>
		/// Result column information.
		/// </summary>
		private ColumnInfo[] resultColumns;

		/// <summary>
		/// Buffered rows of the query, reused for subsequent reads.
		/// </summary>
		private PageBuffer2 pageBuffer;

		/// <summary>
		/// True, if the next table buffers its rows.
		/// </summary>
		private bool nextIsCached;

		/// <summary>
		/// True, if an aggregate result must be produced even without any row.
		/// </summary>
		private bool needsEmptyGroup;

		/// <summary>
		/// The number of rows which may still be produced.
		/// </summary>
		private int remainingRows;

		/// <summary>
		/// The maximum number of rows, or -1.
		/// </summary>
		private int rowLimit;

		/// <summary>
		/// The number of rows to skip, or -1.
		/// </summary>
		private int skipCount;

		private ReentryGuard reentryGuard;

		private RateTracker rateTracker;

		/// <summary>
		/// Fetch statistics of this table.
		/// </summary>
		private CursorLink cursorLink;

		private JoinContext2 context;

		/// <summary>
		/// Number of rate trackers created. Used for profiling output only (see <see cref="RateTracker"/>).
		/// </summary>
		private static int instanceCount;

		/// <summary>
		/// Gets the column informations of the query result.
		/// </summary>
		/// <param name="query">The wrapped query object. </param>
		/// <param name="context">The join context. </param>
		/// <returns>Array of column informations. </returns>
		protected abstract ColumnInfo[] ResolveColumns(TQuery query, JoinContext2 context);

		/// <summary>
		/// Closes the query.
		/// </summary>
		/// <param name="query">A wrapped query object. </param>
		protected abstract void CloseCursor(TQuery query);

		/// <summary>
		/// Executes the query for the table.
		/// </summary>
		/// <param name="context">The join context. </param>
		/// <param name="table">target table. </param>
		/// <param name="columns">Columns given by the preceding tables. </param>
		/// <param name="joinRow">The outer row to join with, or null. </param>
		/// <param name="pageSize">The page size, when the query supports paging.</param>
		/// <returns>The executed query. </returns>
		protected abstract TQuery OpenCursor(JoinContext2 context, SqlTable table, ColumnInfo[] columns, IRowCollection joinRow, int pageSize);

		/// <summary>
		/// Resets the query to its first row.
		/// </summary>
		/// <param name="query"> The query object. </param>
		protected abstract void ResetCursor(TQuery query);

		/// <summary>
		/// Gets the next row, if exists.
		/// </summary>
		/// <param name="query">target query. </param>
		/// <param name="row">The row to fill. </param>
		/// <returns>the next row. NULL for not exists. </returns>
		protected abstract IRowCollection FetchRow(TQuery query, IRowCollection row);

		/// <summary>
		/// Gets the number of rows available from the query object.
		/// </summary>
		/// <param name="query"> query object. </param>
		protected abstract int ReadCachedCount(TQuery query);

		/// <summary>
		/// Gets the row count of the next page from the query object.
		/// </summary>
		/// <param name="query"> The query object. </param>
		protected abstract int ReadTotalCount(TQuery query);

		/// <summary>
		/// Sets up the next page watcher on the query.
		/// </summary>
		/// <param name="query"> target query. </param>
		/// <param name="watcher"> notified as the query proceeds. </param>
		protected abstract void SetPageWatcher(TQuery query, INextPageWatcher watcher);

		protected JoinExecutorBase(SqlTable table, JoinType joinType, ReentryGuard guard, bool distinct, IQueryContext queryContext)
		{
			expectedRows = 100;
			havingExpressions = new ItemList2<IRowNode>();
			orderExpressions = new ItemList2<IRowNode>();
			windowExpressions = new ItemList2<ItemList2<IRowNode>>();
			selectCount = -1;
			rows = new ItemList2<IRowCollection>();
			remainingRows = int.MaxValue;
			rowLimit = -1;
			skipCount = -1;
			needsAllRows = false;
			this.table = table;
			this.joinType = joinType;
			if (IsJoined())
			{
				rateTracker = new RateTracker();
			}
			cursorLink = new CursorLink(table);
			reentryGuard = guard;
			if (distinct)
			{
				deduplicator = new RowDeduplicator(queryContext);
			}
		}

		/// <summary>
		/// Answers whether no more rows may be produced.
		/// </summary>
		/// <returns> True, if <see cref="remainingRows"/> reached zero. </returns>
		protected bool IsLimitReached()
		{
			return remainingRows == 0;
		}

		/// <summary>
		/// Reduces <see cref="remainingRows"/>; this method should be called whenever valid data is created.
		/// </summary>
		/// <param name="grouped">if true and the groups exist, nothing is counted. </param>
		/// <param name="ordered">if true and the ordering exists, nothing is counted. </param>
		/// <param name="deduplicated">if true and the deduplicator exists, nothing is counted. </param>
		private void CountRow(bool grouped, bool ordered, bool deduplicated)
		{
			// Rows that still go through deduplication, grouping or ordering are counted later,
			// when they are finally emitted, so they must not use up the limit here.
			if (deduplicated && deduplicator != null)
			{
				return;
			}
			if (grouped && groups != null)
			{
				return;
			}
			if (ordered && orderedRows != null)
			{
				return;
			}
			// The counter stops at zero; int.MaxValue means no limit.
			if (remainingRows > 0)
			{
				remainingRows--;
			}
		}

		/// <summary>
		/// Returns the groups without reading further rows, if can.
		/// </summary>
		/// <returns> Null if more rows must be read. </returns>
		private ItemList2<IRowCollection> TakeCompletedGroups()
		{
			if (!canFinishEarly)
			{
				return null;
			}
			// Early return applies only when the number of distinct groups equals the row limit
			// exactly; until then more rows may still add groups.
			if (groups.Keys().Count != rowLimit)
			{
				return null;
			}
			ItemList2<IRowCollection> result = new ItemList2<IRowCollection>();
			int number = 0;
			foreach (TrackedRow item in groups.Values())
			{
				// The groups are numbered from 1 in their enumeration order before they are
				// returned.
				item.RemoveAt(++number);
				result.Add(item);
			}
			groups.Clear();
			// With the limit met, no further row may be produced.
			remainingRows = 0;
			return result;
		}

		/// <summary>
		/// Determines whether the <see cref="rows"/> contains enough rows.
		/// </summary>
		private bool HasEnoughRows()
		{
			// When all rows are needed, the threshold is int.MaxValue, so this is never satisfied
			// and reading continues to the end.
			return GetRowSet().Ux() >= ((!needsAllRows) ? minRows : int.MaxValue);
		}

		/// <summary>
		/// Joins an outer row with all the rows of the query which satisfy the join filter.
		/// </summary>
		/// <param name="outer"> The outer row; NULL when there is no join. </param>
		/// <param name="inner"> The first row of the query. </param>
		/// <returns> Null (if there is no join and <code>inner</code> is NULL) or the joined rows. </returns>
		private ItemList2<IRowCollection> JoinRows(IRowCollection outer, IRowCollection inner)
		{
			// A real join always needs an outer row; only a step without a join may be driven by
			// null.
			Assertions.Check(joinType == JoinType.NONE || outer != null);
			ItemList2<IRowCollection> result;
			if (joinType == JoinType.NONE)
			{
				if (inner == null)
				{
					return null;
				}
				result = new ItemList2<IRowCollection>();
				result.Add(inner);
				return result;
			}
			result = new ItemList2<IRowCollection>();
			while (inner != null)
			{
				reentryGuard.ThrowIfSuppressed();
				// Each inner row is combined with a copy of the outer row, so the same outer row
				// can pair with several inner rows.
				IRowCollection joined = Combine(outer, inner);
				if (joinFilter == null || joinFilter.FindRow(joined).Equals(TriState.TrueValue))
				{
					result.Add(joined);
					MarkMatched(outer, inner);
				}
				// All remaining inner rows for this outer row are consumed here, so the reader is
				// left at the end for the next StartFetch.
				inner = FetchNext();
			}
			// Without any match the outer row is kept for the NULL-extended outer rows, unless it
			// matched earlier.
			if (result.Ux() == 0)
			{
				MarkUnmatched(outer);
			}
			// For an anti join the matches are recorded only to track the outer rows; no joined
			// row is returned.
			if (joinType == JoinType.LEFT_ANTI)
			{
				result.Clear();
			}
			return result;
		}

		/// <summary>
		/// Joins two rows; a missing side is filled with NULL values.
		/// </summary>
		/// <param name="outer"> outer record. </param>
		/// <param name="inner"> inner record. </param>
		/// <returns> joined record. </returns>
		private IRowCollection Combine(IRowCollection outer, IRowCollection inner)
		{
			// An inner side that is missing is filled with tableColumnCount NULLs after the outer
			// values.
			if (inner == null)
			{
				outer = outer.Copy();
				for (int i = 0; i < tableColumnCount; i++)
				{
					outer.AddValue(ConstantValue.NullValue);
				}
			}
			else if (outer == null)
			{
				outer = inner.Copy();
				for (int j = 0; j < inputColumnCount; j++)
				{
					outer.InsertValue(ConstantValue.NullValue);
				}
			}
			else
			{
				// The outer row is copied so that appending the inner values leaves the shared
				// outer row unchanged.
				outer = outer.Copy();
				outer.AppendRows(inner);
			}
			return outer;
		}

		/// <summary>
		/// Prepares reading the rows for an outer row, from the buffer or by executing the query.
		/// </summary>
		/// <param name="joinRow"> The outer row, or NULL. </param>
		private void StartFetch(IRowCollection joinRow)
		{
			try
			{
				// With a page buffer, the rows are replayed from it for this outer row and the
				// query is not touched.
				bool cached = pageBuffer != null;
				cursorLink.BeginRead(cached);
				if (cached)
				{
					pageBuffer.C(joinRow);
					return;
				}
				// Re-executing pushes the join filter to the next table first, so it can use this
				// table's rows.
				if (NeedsExecution())
				{
					PushJoinFilter();
					Execute(false, joinRow);
				}
				// The row counter restarts so that row identities begin at 1 after each reset.
				ResetCursor(query);
				fetchCounter = 0;
			}
			catch (Exception)
			{
				throw;
            }
        }

		/// <summary>
		/// Reads the next row.
		/// </summary>
		/// <returns> A row, NULL at the end. </returns>
		private IRowCollection FetchNext()
		{
			IRowCollection row;
			try
			{
				if (pageBuffer != null)
				{
					row = pageBuffer.R();
				}
				else
				{
					// Any fetch clears this flag, so the next StartFetch executes the query again
					// or moves to the first page.
					freshlyExecuted = false;
					// The fetch counter becomes the row's identity, and the matched and unmatched
					// tracking relies on it.
					row = FetchRow(query, new ExpressionList(++fetchCounter));
					cursorLink.RecordRow(row);
				}
			}
			catch (Exception)
			{
				throw;
            }
			return row;
		}

		/// <summary>
		/// Determines whether the query supports paging.
		/// </summary>
		private bool SupportsPaging()
		{
			if (query is IPageResult)
			{
				return ((IPageResult)query).IsPagingSupport();
			}
			return false;
		}

		/// <summary>
		/// Determines whether the query must be executed again.
		/// </summary>
		private bool NeedsExecution()
		{
			// A query that was just executed and not yet read is used as it is.
			if (freshlyExecuted)
			{
				return false;
			}
			if (!AllowsFetch())
			{
				return false;
			}
			if (!SupportsPaging())
			{
				return true;
			}
			// A paging query is executed again only if it cannot move back to its first page.
			return !((IPageResult)query).MoveToFirstPage();
		}

		/// <summary>
		/// Gets the current cache size of the paging query.
		/// </summary>
		/// <returns> 1 if the query does not support paging. </returns>
		private int GetCacheSize()
		{
			if (SupportsPaging())
			{
				int size = ((IPageResult)query).GetCacheSize();
				// A non-positive cache size is reported as 1, so block sizes derived from it stay
				// at least 1.
				if (size > 0)
				{
					return size;
				}
			}
			return 1;
		}

		/// <summary>
		/// Sets the cache size of the paging query.
		/// </summary>
		private void SetCacheSize(int size)
		{
			if (SupportsPaging())
			{
				((IPageResult)query).SetCacheSize(size);
			}
		}

		/// <summary>
		/// Gets the number of available rows from the paging query.
		/// </summary>
		/// <returns> -1 if paging is not supported. </returns>
		private int ReadPosition()
		{
			try
			{
				if (!SupportsPaging())
				{
					return -1;
				}
				return ReadCachedCount(query);
			}
			catch (Exception)
			{
				throw;
            }
        }

		/// <summary>
		/// Gets the row count of the next page from the paging query.
		/// </summary>
		/// <returns> -1 if paging is not supported. </returns>
		private int ReadPageCount()
		{
			try
			{
				if (!SupportsPaging())
				{
					return -1;
				}
				return ReadTotalCount(query);
			}
			catch (Exception)
			{
				throw;
            }
        }

		/// <summary>
		/// Reads and joins the rows for an outer row and passes them to the next table.
		/// </summary>
		/// <param name="outer"> The outer row, or NULL. </param>
		/// <param name="start"> True to start reading first. </param>
		private ItemList2<IRowCollection> FetchJoined(IRowCollection outer, bool start)
		{
			if (start)
			{
				StartFetch(outer);
			}
			IRowCollection first = FetchNext();
			ItemList2<IRowCollection> joined = JoinRows(outer, first);
			// Nothing is passed to the next table when there are no rows; null still signals the
			// end of a step without a join.
			if (joined == null || joined.Ux() == 0)
			{
				return joined;
			}
			ItemList2<IRowCollection> result = new ItemList2<IRowCollection>();
			// The joined rows are handed straight to the next table, so this returns the rows of
			// the whole remaining chain.
			result.W((nextSource == null) ? joined : nextSource.SetRowList(joined));
			return result;
		}

		/// <summary>
		/// Applies the filters and computes the select list, grouping the rows when needed.
		/// </summary>
		/// <param name="input"> The joined rows. </param>
		/// <param name="always"> True to accept every row regardless of the filters. </param>
		/// <returns> The rows produced without grouping. </returns>
		private ItemList2<IRowCollection> ApplyExpressions(ItemList2<IRowCollection> input, bool always)
		{
			// Without expressions the joined rows are the result, unchanged.
			if (expressions.Count == 0)
			{
				return input;
			}
			ItemList2<IRowCollection> result = new ItemList2<IRowCollection>();
			using (ItemEnumerator<IRowCollection> enumerator = input.A())
			{
				while (enumerator.MoveNext())
				{
					IRowCollection current = enumerator.get_Current();
					// Once the limit is reached, the rows gathered so far are returned and the
					// rest of the input is dropped.
					if (IsLimitReached())
					{
						return result;
					}
					RowKeyGroup group = null;
					bool accepted = true;
					// The expressions after the select list are walked from the end. Grouping
					// nodes give the group key and the rest are filters; a filter that is not true
					// drops the row unless always is set.
					for (int index = expressions.Count - 1; index >= selectCount && accepted; index--)
					{
						IRowNode node = expressions[index];
						if (!node.IsVisible())
						{
							IRowValue value = node.FindRow(current);
							if (node.IsSelected() || node.IsExpanded())
							{
								group = (RowKeyGroup)value;
								node.SetState(groups);
								continue;
							}
							Assertions.Check(value is TriState);
							accepted = (always || value.Equals(TriState.TrueValue));
						}
					}
					if (!accepted)
					{
						continue;
					}
					while (true)
					{
						IRowCollection row = null;
						ItemList2<object[]> groupRows = null;
						bool isNew = false;
						if (groups != null)
						{
							// A group created here is flagged as new. FlushGroups holds back new
							// groups unless it is flushing all of them.
							if (group == null)
							{
								TrackedRow tracked = new FlaggedRow(current.GetRowCount(), true, group);
								groups.AddIfAbsent(group, tracked);
								row = tracked;
							}
							else
							{
								// A key may expand into several groups, and the row is added to
								// each of them.
								for (RowKeyGroup key = group.OI(true); key != null; key = group.OI(false))
								{
									if (groupRows == null)
									{
										groupRows = new ItemList2<object[]>();
									}
									TrackedRow tracked = new FlaggedRow(current.GetRowCount(), true, key);
									groups.AddIfAbsent(key, tracked);
									groupRows.Add(new object[]
									{
										key,
										tracked
									});
									row = tracked;
								}
							}
							// A key that yields no group adds the row nowhere.
							if (row == null)
							{
								break;
							}
						}
						else
						{
							// Window functions need a flagged row, so a plain list is used only
							// when there are none.
							ExpressionList list = (windowFunctions == null) ? new ExpressionList(current.GetRowCount()) : new FlaggedRow(current.GetRowCount(), true, null);
							// Rows without grouping are numbered in sequence across calls; the
							// sequence restarts only on the first call.
							list.RemoveAt(++rowSequence);
							row = list;
							isNew = true;
						}
						bool unknown = false;
						TriState state;
						if (group == null || groupRows == null)
						{
							state = EvaluateRow(current, row, group, always);
							// An unknown state from a join marker leaves the row uncounted and
							// unreturned.
							if (state == TriState.UnknownValue)
							{
								unknown = true;
							}
							else if (isNew)
							{
								result.Add(row);
							}
						}
						else
						{
							state = TriState.FalseValue;
							unknown = true;
							using (ItemEnumerator<object[]> entries = groupRows.A())
							{
								while (entries.MoveNext())
								{
									object[] entry = entries.get_Current();
									do
									{
										group = (RowKeyGroup)entry[0];
										row = (TrackedRow)entry[1];
										TriState next = EvaluateRow(current, row, group, always);
										unknown = (unknown && state == TriState.UnknownValue);
										state = next;
									}
									while (state == TriState.TrueValue);
								}
							}
						}
						if (unknown)
						{
							break;
						}
						// The row is counted only if it does not go through deduplication,
						// grouping or ordering (see CountRow).
						CountRow(true, true, true);
						ItemList2<IRowCollection> completed = TakeCompletedGroups();
						if (completed != null)
						{
							return completed;
						}
						// A true state from a join marker evaluates the same input row again.
						if (state != TriState.TrueValue)
						{
							break;
						}
					}
				}
			}
			return result;
        }

		/// <summary>
		/// Evaluates all expressions of a row in the context of its group.
		/// </summary>
		/// <param name="source"> The joined row. </param>
		/// <param name="target"> The row receiving the values. </param>
		/// <param name="group"> The group of the row. </param>
		/// <param name="fixedColumns"> True if the number of columns is fixed. </param>
		/// <returns> The state of the select list evaluation. </returns>
		private TriState EvaluateRow(IRowCollection source, IRowCollection target, RowKeyGroup group, bool fixedColumns)
		{
			// Column layout of the target row: select list from 0, then the order expressions,
			// then the having expressions, then each window function's expressions. For example,
			// with 3 select, 2 order and 1 having expression, the window values start at column 6.
			TriState state = EvaluateExpressions(source, target, expressions, selectCount, 0, groups, group, fixedColumns);
			if (state == TriState.UnknownValue)
			{
				// With an unknown state the remaining expressions are not evaluated.
				return state;
			}
			EvaluateExpressions(source, target, orderExpressions, orderExpressions.Ux(), selectCount, groups, group, fixedColumns);
			EvaluateExpressions(source, target, havingExpressions, havingExpressions.Ux(), selectCount + orderExpressions.Ux(), groups, group, fixedColumns);
			int start = selectCount + orderExpressions.Ux() + havingExpressions.Ux();
			using (ItemEnumerator<ItemList2<IRowNode>> enumerator = windowExpressions.A())
			{
				while (enumerator.MoveNext())
				{
					ItemList2<IRowNode> current = enumerator.get_Current();
					EvaluateExpressions(source, target, current, current.Ux(), start, groups, group, fixedColumns);
					start += current.Ux();
				}
			}
			return state;
		}

		/// <summary>
		/// Evaluates a list of expressions and appends the values to the target row.
		/// </summary>
		/// <param name="source"> The joined row. </param>
		/// <param name="target"> The row receiving the values. </param>
		/// <param name="nodes"> The expressions. </param>
		/// <param name="count"> The number of expressions. </param>
		/// <param name="start"> The column index of the first expression. </param>
		/// <param name="groupSet"> The groups. </param>
		/// <param name="group"> The group context. </param>
		/// <param name="fixedColumns"> True if the number of columns is fixed. </param>
		/// <returns> TrueValue or UnknownValue for a join marker, FalseValue otherwise. </returns>
		private TriState EvaluateExpressions(IRowCollection source, IRowCollection target, ItemList2<IRowNode> nodes, int count, int start, RowSet groupSet, RowKeyGroup group, bool fixedColumns)
		{
			TriState state = TriState.FalseValue;
			for (int i = 0; i < count; i++)
			{
				IRowNode node = nodes[i];
				// An enabled node is bound to the current group's value and to its absolute column
				// before it is evaluated.
				if (node.IsEnabled())
				{
					((IBindableStep)node).r(groupSet.FindValue(group), i + start, fixedColumns);
				}
				if (!(node is IRowMerger))
				{
                    IRowValue value = node.FindRow(source);
					// Only join marker nodes change the state: a flag value means unknown, any
					// other value means true.
					if (node is IJoinMarker)
					{
						if (value is IRowFlag)
						{
							state = TriState.UnknownValue;
						}
						else
						{
							state = TriState.TrueValue;
						}
					}
					target.AddValue(value);
					continue;
				}

				// Merging nodes combine the source row with the target row at their column; their
				// value is appended like any other.
				IRowValue merged = ((IRowMerger)node).MergeRows(source, target, i + start);
				if (node is IJoinMarker)
				{
					if (merged is IRowFlag)
					{
						state = TriState.UnknownValue;
					}
					else
					{
						state = TriState.TrueValue;
					}
				}
				target.AddValue(merged);
			}
			return state;
		}

		/// <summary>
		/// Intended to be invoked before execution; stores the limit, the offset and the row counts.
		/// </summary>
		/// <param name="limitRows"> maximum number of rows. </param>
		/// <param name="skipRows"> number of rows to skip. </param>
		/// <param name="desiredRows"> rows to collect per call. </param>
		/// <param name="expected"> expected rows per page. </param>
		public void SetBounds(int limitRows, int skipRows, int desiredRows, int expected)
		{
			rowLimit = limitRows;
			skipCount = skipRows;
			minRows = desiredRows;
			expectedRows = expected;
			// At least 10 rows per call is a precondition.
			Assertions.Check(minRows >= 10);
			if (nextSource != null)
			{
				// The following tables get no limit or offset of their own; those apply only to
				// this step.
				nextSource.SetBounds(-1, -1, desiredRows, expected);
			}
		}

		/// <summary>
		/// Produces the rows of this table for the given outer rows.
		/// </summary>
		/// <param name="outerRows"> The outer rows; not used when there is no join. </param>
		public ItemList2<IRowCollection> SetRowList(ItemList2<IRowCollection> outerRows)
		{
			GetRowSet().Clear();
			// Row numbering restarts only on the first call, so later calls continue the sequence.
			if (isFirstCall)
			{
				rowSequence = 0;
			}
			if (IsLimitReached())
			{
				return GetRowSet();
			}
			if (joinType == JoinType.NONE)
			{
				bool execute = isFirstCall;
				// When the following tables buffer their rows, blocks are filled before reading;
				// after an early stop the current blocks are still in use and are not refilled.
				if (nextIsCached && !stoppedEarly)
				{
					execute = SetCached(isFirstCall);
				}
				do
				{
					stoppedEarly = false;
					do
					{
						ItemList2<IRowCollection> batch = FetchJoined(null, execute);
						while (batch != null)
						{
							reentryGuard.ThrowIfSuppressed();
							GetRowSet().W(ApplyExpressions(batch, false));
							// A step that is not joined stops as soon as enough rows were
							// collected; the next call carries on from there.
							if (IsLimitReached() || (!IsJoined() && HasEnoughRows()))
							{
								stoppedEarly = true;
								break;
							}
							batch = FetchJoined(null, false);
						}
						// After an early stop the query is not started again on the next pass.
						execute = !stoppedEarly;
					}
					while (nextIsCached && !HasEnoughRows() && !IsLimitReached() && SetCached(false));
					// If a block produced nothing, the NULL-extended rows of the outer joins are
					// processed instead.
					if (GetRowSet().Ux() == 0)
					{
						GetRowSet().W(ApplyExpressions(GetRowList(), false));
					}
				}
				while (!FlushGroups(!stoppedEarly));
				// Window functions run before ordering, because ordering removes the order columns
				// and numbers the final rows.
				ApplyWindowFunctions();
				ApplyOrdering();
			}
			else
			{
				using (ItemEnumerator<IRowCollection> enumerator = outerRows.A())
				{
					while (enumerator.MoveNext())
					{
						IRowCollection current = enumerator.get_Current();
						// For a join, each outer row starts a new read of this table's rows.
						GetRowSet().W(FetchJoined(current, true));
					}
				}
			}
			return GetRowSet();
		}

		/// <summary>
		/// Produces rows and removes duplicates. If all rows are removed, the next rows are read instead of returning zero rows.
		/// </summary>
		/// <param name="outerRows"> The outer rows. </param>
		public ItemList2<IRowCollection> ExecuteMatched(ItemList2<IRowCollection> outerRows)
		{
			ItemList2<IRowCollection> result = null;
			if (IsLimitReached())
			{
				return result;
			}
			do
			{
				ItemList2<IRowCollection> produced = SetRowList(outerRows);
				if (produced == null || produced.Ux() == 0)
				{
					return produced;
				}
				result = new ItemList2<IRowCollection>();
				try
				{
					using (ItemEnumerator<IRowCollection> enumerator = produced.A())
					{
						while (enumerator.MoveNext())
						{
							IRowCollection current = enumerator.get_Current();
							if (deduplicator.TryAddRow(current))
							{
								result.Add(current);
								// The limit is counted here, after duplicates have been removed,
								// because the other paths skip counting when a deduplicator
								// exists.
								CountRow(false, false, false);
								if (IsLimitReached())
								{
									return result;
								}
							}
						}
						continue;
					}
				}
				finally
				{
					// The deduplicated rows replace the row set even on an early return.
					rows = result;
				}
			}
			while (result.Ux() == 0);
			return result;
		}

		/// <summary>
		/// Returns the unmatched rows of outer joins, passed through the following tables.
		/// </summary>
		public ItemList2<IRowCollection> GetRowList()
		{
			ItemList2<IRowCollection> result = new ItemList2<IRowCollection>();
			// Outer rows without a match come first, then the inner rows without a match.
			result.W(CollectUnmatchedOuter());
			result.W(CollectUnmatchedInner());
			if (nextSource != null)
			{
				ItemList2<IRowCollection> joined = new ItemList2<IRowCollection>();
				if (result.Ux() > 0)
				{
					// When the next tables buffer, they are filled block by block and the
					// unmatched rows are joined against each block.
					bool cached = IsJoined() && nextSource.SetCached(true);
					do
					{
						joined.W(nextSource.SetRowList(result));
					}
					while (cached && nextSource.SetCached(false));
				}
				// The following tables' own unmatched rows are added after the joined ones.
				joined.W(nextSource.GetRowList());
				result = joined;
			}
			return result;
		}

		/// <summary>
		/// Adds empty values for the columns of this and the following tables.
		/// </summary>
		/// <param name="row"> The target row. </param>
		/// <returns> The extended row. </returns>
		public IRowCollection Lookup(IRowCollection row)
		{
			for (int i = 0; i < tableColumnCount; i++)
			{
				// One empty value per column of this table; the next tables add theirs
				// recursively.
				row.AddValue(new ValueHolder(null));
			}
			if (nextSource != null)
			{
				return nextSource.Lookup(row);
			}
			return row;
		}

		/// <summary>
		/// Initializes the filters and mapping expressions.
		/// </summary>
		private void InitializeExpressions()
		{
			int enabledCount = 0;
			int selectedCount = 0;
			int nestedCount = 0;
			int expandedCount = 0;
			int parentCount = 0;
			IRowNode lastSelected = null;
			using (ItemEnumerator<IRowNode> enumerator = expressions.A())
			{
				while (enumerator.MoveNext())
				{
					IRowNode current = enumerator.get_Current();
					// Every expression is bound before counting, since the counts rely on the
					// flags of bound nodes.
					current.Bind(context.rh());
					if (current.IsEnabled())
					{
						enabledCount++;
						hasAggregateBinding = (hasAggregateBinding || ((IBindableStep)current).OM());
					}
					if (current.IsSelected())
					{
						selectedCount++;
						if (current.HasChildren())
						{
							nestedCount++;
						}
						else
						{
							lastSelected = current;
						}
					}
					if (current.IsExpanded())
					{
						expandedCount++;
					}
					if (current.HasParent())
					{
						parentCount++;
					}
				}
			}
			// The order, having and window expressions take columns after the select list, in the
			// order EvaluateRow writes them.
			int index = selectCount;
			if (orderKey != null)
			{
				orderedRows = new ComparerKeyedMap<IRecordList, IRowCollection>(context.rh());
				using (ItemEnumerator<IRowNode> enumerator = orderExpressions.A())
				{
					while (enumerator.MoveNext())
					{
						IRowNode current = enumerator.get_Current();
						current.SetIndex(index++);
					}
				}
				orderKey.Bind(context.rh());
			}
			if (havingFilter != null)
			{
				using (ItemEnumerator<IRowNode> enumerator = havingExpressions.A())
				{
					while (enumerator.MoveNext())
					{
						IRowNode current = enumerator.get_Current();
						current.SetIndex(index++);
						if (current.IsEnabled())
						{
							enabledCount++;
						}
					}
				}
				havingFilter.Bind(context.rh());
			}
			if (windowFunctions != null)
			{
				for (int i = 0; i < windowFunctions.Ux(); i++)
				{
					IRowMerger function = windowFunctions.VI(i);
					ItemList2<IRowNode> nodes = windowExpressions.VI(i);
					using (ItemEnumerator<IRowNode> enumerator = nodes.A())
					{
						while (enumerator.MoveNext())
						{
							IRowNode current = enumerator.get_Current();
							current.SetIndex(index++);
						}
					}
					function.SetNodes(nodes);
					// Each window function counts as a parent, which forces all rows to be read.
					parentCount++;
				}
			}
			bool filterOnly = enabledCount == 0 && selectedCount == 0 && havingFilter != null;
			if (enabledCount > 0 || selectedCount > 0 || expandedCount > 0 || filterOnly)
			{
				// Groups can be returned early only with a row limit, plain grouping keys, no
				// aggregates, ordering or parents, and an expression the select list does not
				// depend on.
				if (rowLimit >= 0 && selectedCount > 0 && enabledCount == 0 && expandedCount == 0 && orderKey == null && parentCount == 0 && CanGroupWithoutJoin(lastSelected))
				{
					if (havingFilter == null)
					{
						// Early return also requires that every following table is an inner join,
						// or that none follows.
						canFinishEarly = (nextSource == null || nextSource.HasMore());
					}
				}
				// All rows are needed unless a selected expression has children.
				needsAllRows = (nestedCount == 0);
				if (!needsAllRows && expandedCount > 0)
				{
					throw new Exception("ORDER BY cannot be used in this expression.");
				}
				groups = new ExpressionKeyedMap(context.rh());
			}
			if (parentCount > 0)
			{
				needsAllRows = true;
			}
			// An aggregate without grouping, or a group filter alone, must produce one row even
			// from an empty input.
			needsEmptyGroup = ((enabledCount > 0 && selectedCount == 0) || filterOnly);
		}

		/// <summary>
		/// Initializes the tracking of matched and unmatched rows.
		/// </summary>
		private void InitializeTracking()
		{
			// Inner matches are tracked only for right and full joins, which emit the unmatched
			// inner rows.
			if (joinType == JoinType.RIGHT || joinType == JoinType.FULL)
			{
				matchedInnerIds = new HashSet<int>();
			}
			if (joinType == JoinType.NONE || joinType == JoinType.FULL || joinType == JoinType.LEFT_ANTI)
			{
				unmatchedRows = new KeyValueMap<int, IRowCollection>();
				matchedOuterIds = new HashSet<int>();
			}
		}

		/// <summary>
		/// Adds a row into <see cref="rows"/>, numbering it.
		/// </summary>
		/// <param name="row"> The row. </param>
		/// <param name="index"> The number of the previous row. </param>
		/// <param name="ordered"> Passed to <see cref="CountRow"/>. </param>
		private void AddRow(IRowCollection row, int index, bool ordered)
		{
			// The row gets number index+1 before it is added.
			row.RemoveAt(++index);
			GetRowSet().Add(row);
			CountRow(false, ordered, true);
		}

		/// <summary>
		/// Moves the grouped rows into <see cref="rows"/>.
		/// </summary>
		/// <param name="all"> True to flush all groups, including new ones. </param>
		/// <returns> True if the grouping pass is complete. </returns>
		private bool FlushGroups(bool all)
		{
			if (groups == null || groups.IsEmpty())
			{
				if (!needsEmptyGroup)
				{
					return true;
				}
				// With no rows, an all-NULL row is run through the expressions so that the
				// aggregates yield their empty result.
				IRowCollection empty = Lookup(new ExpressionList(0));
				ItemList2<IRowCollection> single = new ItemList2<IRowCollection>();
				single.Add(empty);
				ApplyExpressions(single, true);
			}
			// The empty group is produced only once.
			needsEmptyGroup = false;
			GetRowSet().Clear();
			ItemList2<RowKeyGroup> flushed = new ItemList2<RowKeyGroup>();
			int number = 0;
			try
			{
				if (!hasAggregateBinding && havingFilter == null && orderKey == null)
				{
					foreach (TrackedRow item in groups.Values())
					{
						// New groups are held back unless all groups are flushed, since later rows
						// may still add to them.
						if (!item.IsNew() || all)
						{
							if (IsLimitReached())
							{
								// At the limit, every remaining group is dropped by the finally
								// block.
								all = true;
								return true;
							}
							flushed.Add(item.GetOwner());
							AddRow((IRowCollection)item, ++number, true);
						}
					}
					return all || GetRowSet().Ux() > 0;
				}
				using (IEnumerator<TrackedRow> enumerator = groups.Values().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						TrackedRow current = enumerator.Current;
						if (current.IsNew() && !all)
						{
							continue;
						}
						if (IsLimitReached())
						{
							all = true;
							return true;
						}
						flushed.Add(current.GetOwner());
						// The aggregates of the select list are finalized for the group before the
						// group filter is tested.
						for (int i = 0; i < selectCount; i++)
						{
							IRowNode node = expressions[i];
							if (node.IsEnabled())
							{
								node.GetRow(current);
							}
						}
						if (havingFilter == null)
						{
							AddRow(current, ++number, true);
						}
						else if (havingFilter.GetRow(current).Equals(TriState.TrueValue))
						{
							AddRow(current, ++number, true);
						}
					}
					return all || GetRowSet().Ux() > 0;
				}
			}
			finally
			{
				// A full flush clears every group; otherwise only the emitted groups are removed.
				groups.RemoveAll(all ? null : flushed);
			}
		}

		/// <summary>
		/// Applies the window functions.
		/// </summary>
		private void ApplyWindowFunctions()
		{
			if (windowFunctions == null)
			{
				return;
			}
			ItemList2<IRowCollection> current = null;
			using (ItemEnumerator<IRowMerger> enumerator = windowFunctions.A())
			{
				while (enumerator.MoveNext())
				{
					IRowMerger function = enumerator.get_Current();
					if (current == null)
					{
						current = GetRowSet();
					}
					using (ItemEnumerator<IRowCollection> rowEnumerator = current.A())
					{
						while (rowEnumerator.MoveNext())
						{
							IRowCollection row = rowEnumerator.get_Current();
							// Each row is handed over together with the row count before the
							// function produces its merged rows.
							function.SetRowIndex(row, current.Ux());
						}
					}
					current = function.GetMergedRows(context.rh());
				}
			}
			// The row set is replaced only when a function returned a different list.
			if (current != null && GetRowSet() != current)
			{
				GetRowSet().Clear();
				GetRowSet().W(current);
			}
		}

		/// <summary>
		/// Sorts the rows by the ordering key.
		/// </summary>
		private void ApplyOrdering()
		{
			if (orderKey == null)
			{
				return;
			}
			try
			{
				using (ItemEnumerator<IRowCollection> enumerator = GetRowSet().A())
				{
					while (enumerator.MoveNext())
					{
						IRowCollection current = enumerator.get_Current();
						CompositeTerm key = (CompositeTerm)orderKey.GetRow(current);
						int remaining = orderExpressions.Ux();
						// The order columns at the end of each row are removed after the key is
						// taken, so the output has only the select columns.
						for (int index = current.Count - 1; index >= 0; index--)
						{
							if (remaining <= 0)
							{
								break;
							}
							current.RemoveAt(index);
							remaining--;
						}
						orderedRows.Add2(key, current);
					}
				}
				GetRowSet().Clear();
				int number = 0;
				foreach (IRowCollection item in orderedRows.Values())
				{
					// The limit is applied after sorting, so the first rows in order are the ones
					// kept.
					if (IsLimitReached())
					{
						break;
                    }
					AddRow(item, ++number, false);
				}
			}
			finally
			{
				// The sorted rows are cleared even if an exception occurs, so a later pass starts
				// empty.
				orderedRows.Clear();
			}
		}

		/// <summary>
		/// Records that two rows were joined. This must be invoked only if joining succeeded.
		/// </summary>
		/// <param name="outer"> The left-side record. </param>
		/// <param name="inner"> The right-side record. </param>
		private void MarkMatched(IRowCollection outer, IRowCollection inner)
		{
			if (matchedInnerIds != null)
			{
				int innerId = inner.GetRowCount();
				if (!matchedInnerIds.Contains(innerId))
				{
					matchedInnerIds.Add(innerId);
				}
			}
			if (matchedOuterIds != null)
			{
				int outerId = outer.GetRowCount();
				if (!matchedOuterIds.Contains(outerId))
				{
					matchedOuterIds.Add(outerId);
				}
				// An outer row that was earlier stored as unmatched is removed when it matches
				// later.
				if (unmatchedRows != null && unmatchedRows.ContainsKey(outerId))
				{
					unmatchedRows.C(outerId);
				}
			}
		}

		/// <summary>
		/// Records an outer row which found no match, unless it matched before.
		/// </summary>
		/// <param name="outer"> The row to be stored. </param>
		private void MarkUnmatched(IRowCollection outer)
		{
			if (unmatchedRows == null)
			{
				return;
			}
			int outerId = outer.GetRowCount();
			// An outer row that matched before is never stored as unmatched.
			if (!matchedOuterIds.Contains(outerId))
			{
				unmatchedRows.N(outerId, outer);
            }
        }

		/// <summary>
		/// Joins the inner rows which never found a match with NULL values.
		/// </summary>
		/// <returns> The joined rows. </returns>
		private ItemList2<IRowCollection> CollectUnmatchedInner()
		{
			ItemList2<IRowCollection> result = new ItemList2<IRowCollection>();
			if (matchedInnerIds == null)
			{
				return result;
			}
			PageBuffer2 buffer = pageBuffer;
			// The page buffer is detached so that all inner rows are read from the query; it is
			// restored in finally.
			pageBuffer = null;
			try
			{
				StartFetch(null);
				if (buffer != null)
				{
					// Pages are read one at a time from the first position, one page per loop
					// pass.
					SetCacheSize(1);
					ReadPosition();
				}
				while (true)
				{
					for (IRowCollection row = FetchNext(); row != null; row = FetchNext())
					{
						if (!matchedInnerIds.Contains(row.GetRowCount()))
						{
							result.Add(Combine(null, row));
						}
					}
					if (buffer == null || ReadPageCount() <= 0)
					{
						break;
					}
				}
			}
			finally
			{
				pageBuffer = buffer;
			}
			// Clearing the set makes a second call return no rows.
			matchedInnerIds = null;
			return result;
		}

		/// <summary>
		/// Joins the outer rows which never found a match with NULL values.
		/// </summary>
		/// <returns> The joined rows. </returns>
		private ItemList2<IRowCollection> CollectUnmatchedOuter()
		{
			ItemList2<IRowCollection> result = new ItemList2<IRowCollection>();
			if (unmatchedRows == null)
			{
				return result;
			}
			using (IEnumerator<IRowCollection> enumerator = unmatchedRows.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IRowCollection current = enumerator.Current;
					result.Add(Combine(current, null));
				}
			}
			// Clearing the map makes a second call return no rows.
			unmatchedRows = null;
			matchedOuterIds = null;
			return result;
		}

		/// <summary>
		/// Query result list.
		/// </summary>
		public ItemList2<IRowCollection> GetRowSet()
		{
			return rows;
		}

		/// <summary>
		/// Gets this object.
		/// </summary>
		public IRowSetProvider GetRowSetProvider()
		{
			return this;
		}

		/// <summary>
		/// Gets the number of result rows.
		/// </summary>
		public int GetRowCount()
		{
			return GetRowSet().Ux();
		}

		/// <summary>
		/// Initializes this table and the following ones: executes the query, reads its columns and sets up the expressions.
		/// </summary>
		/// <param name="joinContext"> The join context. </param>
		/// <param name="columnCount"> Number of columns returned by the preceding tables. </param>
		/// <param name="columns"> Columns returned by the preceding tables. </param>
		public void Initialize(JoinContext2 joinContext, int columnCount, ColumnInfo[] columns)
		{
			Assertions.Check(columnCount >= 0);
			context = joinContext;
			// The context gets the limit and offset before the first execution.
			context.I(rowLimit, skipCount);
			inputColumns = columns;
			inputColumnCount = columnCount;
			Execute(true, null);
			Assertions.Check(query != null);
			tableColumns = GetTableColumns();
			tableColumnCount = tableColumns.Length;
			PrepareColumns();
			if (nextSource != null)
			{
				// The next table sees this step's input columns followed by this table's columns.
				// For example, 4 input and 3 table columns give 7.
				int inputLength = (inputColumns == null) ? 0 : inputColumns.Length;
				int tableLength = tableColumns.Length;
				ColumnInfo[] combined = new ColumnInfo[inputLength + tableLength];
				for (int i = 0; i < inputLength; i++)
				{
					combined[i] = inputColumns[i];
				}
				for (int j = 0; j < tableLength; j++)
				{
					combined[inputLength + j] = tableColumns[j];
				}
				// The following tables are initialized before this step's expressions, in plan
				// order.
				nextSource.Initialize(context, inputColumnCount + tableColumnCount, combined);
			}
			if (joinType == JoinType.NONE)
			{
				expressions = context.rI();
				selectCount = context.rY();
				havingFilter = SplitFirst(context.rw(), havingExpressions);
				orderKey = SplitFirst(context.rs(), orderExpressions);
				using (ItemEnumerator<ItemList2<IRowNode>> enumerator = context.rx().A())
				{
					while (enumerator.MoveNext())
					{
						ItemList2<IRowNode> current = enumerator.get_Current();
						ItemList2<IRowNode> rest = new ItemList2<IRowNode>();
						IRowNode first = SplitFirst(current, rest);
						if (first is IRowMerger)
						{
							if (windowFunctions == null)
							{
								windowFunctions = new ItemList2<IRowMerger>();
							}
							windowFunctions.Add((IRowMerger)first);
							windowExpressions.Add(rest);
						}
					}
				}
				BindTables(expressions);
				InitializeExpressions();
				// Computed after the next tables are initialized, since they must exist before
				// being asked whether they buffer.
				nextIsCached = (nextSource != null && nextSource.IsCached());
			}
			else
			{
				InitializeTracking();
				joinPlan = context.n(table, inputColumnCount);
			}
			// The join filter is looked up for every join type, from the visible expressions whose
			// alias matches this table.
			FindJoinFilter();
		}

		/// <summary>
		/// Sets the table of this step on the root of every expression.
		/// </summary>
		/// <param name="nodes"> a list of expressions. </param>
		private void BindTables(ItemList2<IRowNode> nodes)
		{
			using (ItemEnumerator<IRowNode> enumerator = nodes.A())
			{
				while (enumerator.MoveNext())
				{
					IRowNode node = enumerator.get_Current();
					IRowNode parent = node.GetParent();
					while (parent != null)
					{
						node = parent;
						parent = node.GetParent();
					}
					if (node is ITableNode)
					{
						((ITableNode)node).SetTable2(table);
					}
				}
			}
		}

		/// <summary>
		/// Determines whether the groups of the given expression are independent of the select list.
		/// </summary>
        /// <param name="node"> The grouping expression. </param>
        /// <returns> True if the groups can be returned without reading further rows. </returns>
		private bool CanGroupWithoutJoin(IRowNode node)
		{
			if (node == null || !node.IsSelected())
			{
				return false;
			}
			HashSet<IJoinNode> children = new HashSet<IJoinNode>();
			using (ItemEnumerator<IJoinNode> enumerator = node.GetChildren().A())
			{
				while (enumerator.MoveNext())
				{
					IJoinNode current = enumerator.get_Current();
					children.Add(current);
				}
			}
			for (int i = 0; i < selectCount; i++)
			{
				// Any select expression that resolves against the grouping expression's children
				// rules out early return.
				if (ColumnResolver.l(expressions.VI(i), children, context.rh()) != null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Executes the query, closing the previous one.
		/// </summary>
		/// <param name="first"> True on the first execution. </param>
		/// <param name="joinRow"> The outer row the query relates to. </param>
		private void Execute(bool first, IRowCollection joinRow)
		{
			if (query != null)
			{
				// A previous query is closed before a new one is opened.
				SetReadOnly(false);
			}
			int pageSize = context.rh().GetDepth();
			if (IsDeferred() && !RowHelper.OOr(pageSize))
			{
				// A deferred query whose depth is not accepted uses a page size of 16.
				pageSize = 16;
			}
			bool single = first && (CanPushJoinFilter() || IsSingleTableInner());
			if (single)
			{
				// A first execution meant to push a join filter, or on an accepted inner table,
				// reads only 2 rows per page. It is not marked as freshly executed, so the next
				// StartFetch executes again.
				pageSize = 2;
			}
			if (nextSource != null && joinType == JoinType.NONE)
			{
				context.rL();
			}
			TQuery opened = OpenCursor(context, table, inputColumns, joinRow, pageSize);
			freshlyExecuted = (opened != null && !single);
			query = opened;
		}

		/// <summary>
		/// Builds a join filter from the buffered rows and applies it to the given table.
		/// </summary>
		/// <param name="target"> Table to which the filter applies. </param>
		public void SetSourceTable(SqlTable target)
		{
			int count = context.rO(joinType);
			if (count <= 0)
			{
				return;
			}
			// A filter text is built only when a join filter exists and rows are buffered.
			if (joinFilter != null && pageBuffer != null)
			{
				string text = pageBuffer.P(count, context.rh().GetOrderBy().g(), context.rh().GetSelectList().GetConnection());
				if (text != null)
				{
					if (DebugLog.aax)
					{
						DebugLog.d("[*] Built detailed joining filter: " + text);
					}
					context.Y(target, text);
				}
			}
		}

		/// <summary>
		/// Returns the join type.
		/// </summary>
		public JoinType GetJoinType()
		{
			return joinType;
		}

		/// <summary>
		/// Determines whether a join filter can be pushed to the next table.
		/// </summary>
		private bool CanPushJoinFilter()
		{
			if (joinType != JoinType.NONE)
			{
				return false;
			}
			if (nextSource == null)
			{
				return false;
			}
			return context.rO(nextSource.GetJoinType()) > 0;
		}

		/// <summary>
		/// Determines whether this is an inner join on a table accepted by the table checker.
		/// </summary>
		protected bool IsSingleTableInner()
		{
			if (joinType != JoinType.INNER)
			{
				return false;
			}
			return TableChecker.u(table);
		}

		/// <summary>
		/// Clears the number of rows to skip.
		/// </summary>
		/// <param name="count"> The number of rows; the skip count is cleared when positive. </param>
		protected void ResetPageSize(int count)
		{
			if (count > 0)
			{
				skipCount = -1;
			}
		}

		/// <summary>
		/// Pushes the join filter to the next table if possible.
		/// </summary>
		private void PushJoinFilter()
		{
			if (CanPushJoinFilter())
			{
				nextSource.SetSourceTable(table);
			}
		}

		/// <summary>
		/// Finds the join filter of this table.
		/// </summary>
		private void FindJoinFilter()
		{
			using (ItemEnumerator<IRowNode> enumerator = context.rI().A())
			{
				while (enumerator.MoveNext())
				{
					IRowNode current = enumerator.get_Current();
					if (current.IsVisible() && NameComparer.K(current.GetAlias2(), table.GetAlias()))
					{
						joinFilter = current;
						current.Bind(context.rh());
						break;
					}
				}
			}
		}

		/// <summary>
		/// Splits a list into its first element and the rest.
		/// </summary>
		/// <param name="source"> The list. </param>
		/// <param name="rest"> Receives all elements but the first. </param>
		/// <returns> The first element, NULL if the list is empty. </returns>
		private IRowNode SplitFirst(ItemList2<IRowNode> source, ItemList2<IRowNode> rest)
		{
			rest.Clear();
			if (source.Ux() > 0)
			{
				for (int i = 1; i < source.Ux(); i++)
				{
					rest.Add(source.VI(i));
				}
				return source.VI(0);
			}
			return null;
		}

		/// <summary>
		/// Determines whether the query execution is deferred.
		/// </summary>
		private bool IsDeferred()
		{
			return IsJoined();
		}

		/// <summary>
		/// Gets the columns of the query.
		/// </summary>
		private ColumnInfo[] GetTableColumns()
		{
			return ResolveColumns(query, context);
		}

		/// <summary>
		/// Registers the columns of the table in the context.
		/// </summary>
		private void PrepareColumns()
		{
			InitializeJoin(table, context, tableColumns);
		}

		/// <summary>
		/// Attaches the next table.
		/// </summary>
		/// <param name="source"> The next table. </param>
		public void AttachSource(IRowSource source)
		{
			nextSource = source;
			cursorLink.SetNext(nextSource.GetRowSource());
		}

		/// <summary>
		/// Produces the next result rows and skips the offset.
		/// </summary>
		///
		/// <param name="reset"> True to start from the beginning. </param>
		///
		/// <returns> True if rows were produced. </returns>
		public bool SetFlag(bool reset)
		{
			// remainingRows is set to limit plus offset, because the skipped rows are produced and
			// then dropped. For example, limit 10 and offset 5 give 15.
			int skip = 0;
			if (reset)
			{
				remainingRows = int.MaxValue;
				if (rowLimit >= 0)
				{
					remainingRows = rowLimit;
					if (skipCount > 0)
					{
						remainingRows += skipCount;
					}
				}
				if (skipCount > 0)
				{
					skip = skipCount;
				}
			}
			ItemList2<IRowCollection> result;
			try
			{
				bool retry;
				do
				{
					isFirstCall = reset;
					PrepareIteration();
					result = ((deduplicator != null) ? ExecuteMatched(null) : SetRowList(null));
					// A subclass may reject a pass, and the pass is then repeated from the
					// beginning.
					retry = !AcceptsRows(result);
					reset = retry;
				}
				while (retry);
				// Skipped rows are removed from the front. If a whole batch is skipped, the next
				// batch is produced and the loop goes on.
				while (skip > 0 && result != null && result.Ux() > 0)
				{
					while (skip > 0 && result.Ux() > 0)
					{
						result.RemoveAt(0);
						skip--;
					}
					if (result.Ux() > 0)
					{
						break;
					}
					SetFlag(false);
				}
			}
			catch (GuardException)
			{
				return false;
			}
			if (result != null)
			{
				return result.Ux() > 0;
			}
			return false;
		}

		/// <summary>
		/// Determines whether this and the following tables buffer their rows.
		/// </summary>
		public bool IsCached()
		{
			if (IsJoined())
			{
				return nextSource == null || nextSource.IsCached();
			}
			return false;
		}

		/// <summary>
		/// Determines whether this and the following tables are inner joins.
		/// </summary>
		public bool HasMore()
		{
            return joinType == JoinType.INNER && (nextSource == null || nextSource.HasMore());
		}

		/// <summary>
		/// Fills the page buffers of this and the following tables.
		/// </summary>
		/// <param name="first"> True for the first block. </param>
		///
		/// <returns> True if rows were buffered. </returns>
		public bool SetCached(bool first)
		{
            bool filled = false;
            if (nextSource != null)
            {
                // The following tables are filled first. This table reads its next block only when
                // they are exhausted, and then they start over on the new block.
                filled = nextSource.SetCached(first);
                if (!filled)
                {
                    if (first)
                    {
                        return false;
                    }
                    return IsJoined() && FillPageBuffer(false) && nextSource.SetCached(true);
                }
                if (!first)
                {
                    return true;
                }
            }
            if (!IsJoined())
            {
                return filled;
            }
            // The non-short-circuit | makes the first block count as filled even when it holds no
            // rows.
            return FillPageBuffer(first) | first;
		}

		/// <summary>
		/// Determines whether this table is joined.
		/// </summary>
		private bool IsJoined()
		{
			// A table accepted by the table checker is never treated as joined, whatever its join
			// type, and so gets no rate tracker.
			if (TableChecker.u(table))
			{
				return false;
			}
			return joinType != JoinType.NONE;
		}

		/// <summary>
		/// Reads the next block of pages into the page buffer.
		/// </summary>
		///
		/// <param name="first"> True for the first block. </param>
		///
		/// <returns> True if rows were buffered. </returns>
		private bool FillPageBuffer(bool first)
		{
			PageBuffer2 buffer = pageBuffer;
			if (buffer != null)
			{
				buffer.Clear();
			}
			else
			{
                buffer = new PageBuffer2(joinPlan, tableColumns, inputColumns);
			}
			// The buffer is detached while it is being filled, so FetchNext reads from the query
			// and not from the buffer being written.
			pageBuffer = null;
            int pageCount = -1;
			int blockSize = GetCacheSize();
			bool paging = SupportsPaging();
			if (first)
			{
				StartFetch(null);
				pageCount = ReadPosition();
			}
			else
			{
				// After the first block the block size comes from the measured rate, so the number
				// of pages read per block can grow or shrink between calls; the query's cache size
				// is set to it before the page count is read.
				rateTracker.Sample();
				blockSize = rateTracker.ComputeBlockSize();
				SetCacheSize(blockSize);
				pageCount = ReadPageCount();
			}
			int total = blockSize;
			rateTracker.StartBlock(total);
			int remaining = blockSize;
			// Reading stops once the block's page count is used up or a paging query reports no
			// further page. A non-paging query is read in chunks of expectedRows rows.
			while (remaining > 0 && (!paging || pageCount > 0))
			{
				int expected = paging ? pageCount : expectedRows;
                buffer.d(buffer.g() + expected);
				int before = buffer.g();
				while (buffer.P(FetchNext()))
				{
				}
				// A page that delivers fewer rows than expected is taken as the last one, and the
				// block ends early.
				if (buffer.g() - before < expected)
				{
					break;
				}
				remaining--;
				if (remaining > 0)
				{
					pageCount = ReadPageCount();
				}
				else if (first && buffer.g() < expectedRows)
				{
					remaining = blockSize;
					total += blockSize;
					pageCount = ReadPageCount();
				}
			}
			// The tracker records the total number of pages actually requested, including any
			// extension of the first block, so the next ComputeBlockSize starts from it.
			rateTracker.SetBlock(total);
			// The cache size goes back to 1 after each block, so later reads outside a block fetch
			// one page at a time.
			SetCacheSize(1);
			int count = buffer.g();
			pageBuffer = buffer;
			// The row count is cumulative for the buffer; the tracker derives the change in rows
			// between blocks from it.
			rateTracker.RecordRows(count);
			return count > 0;
		}

		/// <summary>
		/// Gets the fetch statistics of this and the following tables.
		/// </summary>
		public IOffsetProvider GetRowSource()
		{
			return cursorLink;
		}

		/// <summary>
		/// Closes the query.
		/// </summary>
		///
		/// <param name="all"> True to close the following tables too. </param>
		public void SetReadOnly(bool all)
		{
			CloseCursor(query);
			query = default(TQuery);
			if (all && nextSource != null)
			{
				nextSource.SetReadOnly(all);
			}
			// Only a step without a join releases the context state.
			if (joinType == JoinType.NONE)
			{
				context.re();
			}
			if (deduplicator != null)
			{
				deduplicator.Clear();
			}
		}

		/// <summary>
		/// Gets the column count of the result.
		/// </summary>
		public int GetColumnCount2()
		{
			return GetColumns2().Length;
		}

		/// <summary>
		/// Gets the result column structure.
		/// </summary>
		public ColumnInfo[] GetColumns2()
		{
			// The column structure is built once and then cached.
			if (resultColumns != null)
			{
				return resultColumns;
			}
			ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
			int position = 0;
			for (int i = 0; i < selectCount; i++)
			{
				IRowNode source = expressions.VI(i);
				// Column wrappers add no result columns.
				if (!(source is ColumnWrapper))
				{
					int index = 0;
					foreach (IRowNode item in source.GetArray())
					{
						ColumnInfo columnInfo = item.GetColumnInfo(position, index);
						Assertions.Check(columnInfo != null);
						columns.Add(columnInfo);
						index++;
						position++;
					}
				}
			}
			resultColumns = columns.K(typeof(ColumnInfo));
			return resultColumns;
		}

		/// <summary>
		/// Sets the next page watcher on the queries of this and the following tables.
		/// </summary>
		///
		/// <param name="watcher"> The watcher. </param>
		public void SetPageWatcher(INextPageWatcher watcher)
		{
			SetPageWatcher(query, watcher);
			if (nextSource != null)
			{
				nextSource.SetPageWatcher(watcher);
			}
		}

		/// <summary>
		/// Registers the columns of the table in the join context.
		/// </summary>
		///
		/// <param name="target"> The table. </param>
		/// <param name="joinContext"> The join context. </param>
		/// <param name="columns"> The columns of the table. </param>
		protected virtual void InitializeJoin(SqlTable target, JoinContext2 joinContext, ColumnInfo[] columns)
		{
            bool isQuery = target.GetQuery() != null;
			bool isNested = target.GetNestedJoin() != null;
			KeyValueMap<string, ItemList2<ColumnInfo>> columnMap = new KeyValueMap<string, ItemList2<ColumnInfo>>();
			foreach (ColumnInfo columnInfo in columns)
			{
				// Columns are keyed by alias for a query table, by "alias::table alias" for a
				// nested join and by name otherwise, always in lower case.
				string text = isQuery ? columnInfo.GetColumnAlias() : (isNested ? (columnInfo.GetColumnAlias() + "::" + columnInfo.GetTableAlias()) : columnInfo.GetColumnName());
				ItemList2<ColumnInfo> list = new ItemList2<ColumnInfo>();
				list.Add(columnInfo);
				columnMap.N(text.ToLower(), list);
			}
			ItemList2<SqlTable> tables = ColumnResolver.g(target);
			joinContext.O(isQuery, isNested, tables, columnMap, columns, inputColumnCount);
		}

		/// <summary>
		/// Determines whether the query may be executed again.
		/// </summary>
		protected virtual bool AllowsFetch()
		{
			return true;
		}

		/// <summary>
		/// Called before each pass over the rows.
		/// </summary>
		protected virtual void PrepareIteration()
		{
		}

		/// <summary>
		/// Determines whether the produced rows are accepted; otherwise the pass is repeated.
		/// </summary>
		protected virtual bool AcceptsRows(ItemList2<IRowCollection> result)
		{
			return true;
		}
	}
}
