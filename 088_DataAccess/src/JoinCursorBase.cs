/*
 * Runs one table cursor in a chain of joined cursors. A subclass supplies the result source
 * through the abstract Open/Read/Reset/Close methods. This cursor reads rows from that source,
 * matches them against outer rows from the cursor before it, and passes each match list to the
 * next session linked by MergeTable. Callers must run MergeTable, SetBounds and SetColumns before
 * SetFiltered, which pulls one block of output rows into GetRows. A cursor with JoinType.NONE gets
 * no outer row and also handles select items, grouping, HAVING, ORDER BY, DISTINCT, limit and
 * offset. Joined cursors track matched rows to emit null-padded outer-join rows, can cache inner
 * rows in a RowBuffer sized by PageSizeEstimator, and report per-table counts through a chain of
 * TableRowCounter resolvers.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
    internal abstract class JoinCursorBase<TResult> : IRowSource, IJoinSession, IStreamSource
    {
        /// <summary>
        /// Sequence number passed to ReadRow inside an ExpressionList. Rewind resets it to zero, so
        /// the first FetchRow after a rewind sends 1.
        /// </summary>
        private int requestCounter;
        /// <summary>
        /// Number given by TrimTo to each fresh output row in EvaluateRows; SetRowList resets it
        /// when restart is set.
        /// </summary>
        private int rowCounter;
        private TResult result;
        private SqlTable table;
        private JoinType joinType;
        private BoundaryEvaluator joinCondition;
        /// <summary>
        /// Keyed by the value GetCapacity() returns for a row, which MarkMatched and MarkUnmatched
        /// use as the row identity.
        /// </summary>
        private HashSet<int> matchedLeftRows;
        private HashSet<int> matchedRightRows;
        /// <summary>
        /// Outer rows that have found no inner match so far; MarkMatched removes an entry once a
        /// later batch matches it.
        /// </summary>
        private KeyValueMap<int, IRowList> unmatchedLeftRows;
        private int blockSize;
        /// <summary>
        /// Row count in GetRows at which a non-joined cursor breaks out of its fetch loop; ignored
        /// when fetchAll is set.
        /// </summary>
        private int fetchLimit;
        private bool fetchAll;
        /// <summary>
        /// Set by AnalyzeItems when the result is plain grouping under a limit, so TryFinishEarly
        /// can end the scan once the limit's worth of groups exists.
        /// </summary>
        private bool canStopEarly;
        /// <summary>
        /// Copied from the reset argument of SetFiltered before each fetch; tells SetRowList to
        /// restart numbering and rewind the source.
        /// </summary>
        private bool restart;
        private bool aggregateFlag;
        /// <summary>
        /// Set when the last SetRowList pass stopped on a limit rather than at end of data, so the
        /// next pass resumes without rewinding.
        /// </summary>
        private bool interrupted;
        /// <summary>
        /// True right after Reopen opened an unfiltered result and before any FetchRow, letting
        /// Rewind skip a second reopen.
        /// </summary>
        private bool freshlyOpened;
        private PredicateMap predicates;
        private ColumnInfo[] tableColumns;
        private ColumnInfo[] outerColumns;
        private ItemList2<BoundaryEvaluator> selectItems;
        private BoundaryEvaluator havingItem;
        private ItemList2<BoundaryEvaluator> havingExtras;
        private BoundaryEvaluator orderItem;
        private ItemList2<BoundaryEvaluator> orderExtras;
        private ItemList2<IAggregateTarget> aggregateTargets;
        private ItemList2<ItemList2<BoundaryEvaluator>> aggregateExtras;
        /// <summary>
        /// Number of select items that produce output columns; items from this index up are
        /// grouping keys or filters. Stays -1 until SetColumns loads the items.
        /// </summary>
        private int selectCount;
        private int tableColumnCount;
        private int outerColumnCount;
        private ItemList2<IRowList> rows;
        private RowSet distinctRows;
        private IJoinSession nextSession;
        private JoinResultSet groups;
        private JoinMatchIndex<IValueSink, IRowList> orderedRows;
        private ColumnInfo[] outputColumns;
        private RowBuffer rowBuffer;
        /// <summary>
        /// True when every downstream session is joined, so SetRowList must step through their
        /// buffered blocks with SetEditable.
        /// </summary>
        private bool chainBuffered;
        /// <summary>
        /// Marks that one row must be produced even when no input row formed a group. FlushGroups
        /// clears it after the first flush.
        /// </summary>
        private bool emitEmptyGroup;
        /// <summary>
        /// Countdown of rows still allowed. int.MaxValue means no limit and zero means the limit is
        /// reached (see IsLimitReached).
        /// </summary>
        private int remainingRows;
        private int limit;
        private int offset;
        private CancelToken cancelToken;
        private PageSizeEstimator estimator;
        private TableRowCounter counter;
        private JoinExecutionContext context;
        /// <summary>
        /// Shared by every PageSizeEstimator of this closed generic type to number them for the
        /// timing log.
        /// </summary>
        private static int tableCounter;

        protected abstract ColumnInfo[] ReadMetadata(TResult source, JoinExecutionContext executionContext);
        protected abstract void CloseResult(TResult source);
        protected abstract TResult OpenResult(JoinExecutionContext executionContext, SqlTable sourceTable, ColumnInfo[] columns, IRowList outerRow, int flags);
        protected abstract void ResetResult(TResult source);
        protected abstract IRowList ReadRow(TResult source, IRowList request);
        protected abstract int GetTotalRowCount(TResult source);
        protected abstract int GetCachedRowCount(TResult source);
        protected abstract void AttachPageWatcher(TResult source, INextPageWatcher watcher);

        protected JoinCursorBase(SqlTable table, JoinType joinType, CancelToken cancelToken, bool distinct, IQueryContext queryContext)
        {
            // Default rows per buffer pass when the source has no paging; SetBounds overrides it.
            blockSize = 100;
            havingExtras = new ItemList2<BoundaryEvaluator>();
            orderExtras = new ItemList2<BoundaryEvaluator>();
            aggregateExtras = new ItemList2<ItemList2<BoundaryEvaluator>>();
            // limit and offset of -1 mean unset; SetFiltered treats any negative limit as
            // unlimited.
            selectCount = -1;
            rows = new ItemList2<IRowList>();
            remainingRows = int.MaxValue;
            limit = -1;
            offset = -1;
            fetchAll = false;
            this.table = table;
            this.joinType = joinType;
            // Only joined cursors buffer inner rows, so only they get a PageSizeEstimator;
            // FillBuffer is reached only through IsJoined checks.
            if (IsJoined())
            {
                estimator = new PageSizeEstimator();
            }
            counter = new TableRowCounter(table);
            this.cancelToken = cancelToken;
            // The row set exists only for DISTINCT queries; its presence routes SetFiltered
            // through FetchAllMatches.
            if (distinct)
            {
                distinctRows = new RowSet(queryContext);
            }
        }

        protected bool IsLimitReached()
        {
            return remainingRows == 0;
        }

        /// <summary>
        /// Decrements remainingRows for one produced row. The flags skip counting when a later
        /// stage will count the row instead: grouping (FlushGroups), ordering (ApplyOrder) or
        /// DISTINCT (FetchAllMatches). For example, EvaluateRows passes true for all three, so a
        /// plain SELECT counts each row there, while with ORDER BY only ApplyOrder counts.
        /// </summary>
        private void ConsumeRow(bool skipIfGrouped, bool skipIfOrdered, bool skipIfDistinct)
        {
            if (skipIfDistinct && distinctRows != null)
            {
                return;
            }
            if (skipIfGrouped && groups != null)
            {
                return;
            }
            if (skipIfOrdered && orderedRows != null)
            {
                return;
            }
            // Never goes below zero; int.MaxValue is decremented too, but in practice never
            // reaches zero.
            if (remainingRows > 0)
            {
                remainingRows--;
            }
        }

        /// <summary>
        /// Returns the collected groups as the final output once their number equals limit,
        /// numbering them 1..n with TrimTo. It then clears groups and zeroes remainingRows so no
        /// further rows are read. With limit 5, the call after the fifth distinct key returns five
        /// rows. Otherwise it returns null.
        /// </summary>
        private ItemList2<IRowList> TryFinishEarly()
        {
            if (!canStopEarly)
            {
                return null;
            }
            if (groups.GetKeys().Count != limit)
            {
                return null;
            }
            ItemList2<IRowList> finished = new ItemList2<IRowList>();
            int index = 0;
            foreach (ColumnItem item in groups.GetValues())
            {
                item.TrimTo(++index);
                finished.Add(item);
            }
            groups.Clear();
            remainingRows = 0;
            return finished;
        }

        private bool IsFetchLimitReached()
        {
            // With fetchAll the threshold is int.MaxValue, so this check never ends a fetch loop.
            return GetRows().tG() >= (fetchAll ? int.MaxValue : fetchLimit);
        }

        /// <summary>
        /// For JoinType.NONE, wraps the single inner row, or returns null at end of data, which
        /// ends the batch loop in SetRowList. For joins, it drains every remaining inner row from
        /// FetchRow. It pairs each with the outer row and keeps the pairs whose join condition
        /// yields BoolValue.True; with no condition every pair matches, which gives a cross
        /// product.
        /// </summary>
        private ItemList2<IRowList> MatchRows(IRowList outerRow, IRowList innerRow)
        {
            AssertHelper.Assert(joinType == JoinType.NONE || outerRow != null);
            ItemList2<IRowList> matches;
            if (joinType == JoinType.NONE)
            {
                if (innerRow == null)
                {
                    return null;
                }
                matches = new ItemList2<IRowList>();
                matches.Add(innerRow);
                return matches;
            }
            matches = new ItemList2<IRowList>();
            // innerRow starts as the row FetchJoined already read; later rows come from FetchRow
            // until it returns null.
            for (; innerRow != null; innerRow = FetchRow())
            {
                cancelToken.ThrowIfCancelled();
                IRowList combined = CombineRows(outerRow, innerRow);
                if (joinCondition == null || joinCondition.XK(combined).Equals(BoolValue.True))
                {
                    matches.Add(combined);
                    MarkMatched(outerRow, innerRow);
                }
            }
            // An outer row with no match is recorded so GetUnmatchedLeft can emit it padded with
            // nulls for LEFT, FULL and LEFT_ANTI joins.
            if (matches.tG() == 0)
            {
                MarkUnmatched(outerRow);
            }
            // An anti join outputs only the unmatched outer rows, which come later through
            // GetRowList; matched pairs are dropped after being marked.
            if (joinType == JoinType.LEFT_ANTI)
            {
                matches.Clear();
            }
            return matches;
        }

        /// <summary>
        /// Builds one joined row from the result of Copy() on whichever side is present. A missing
        /// inner side is filled with tableColumnCount null values and a missing outer side with
        /// outerColumnCount nulls, so padded rows keep the same width as real matches.
        /// </summary>
        private IRowList CombineRows(IRowList outerRow, IRowList innerRow)
        {
            if (innerRow == null)
            {
                outerRow = outerRow.Copy();
                for (int index = 0; index < tableColumnCount; index++)
                {
                    outerRow.InsertRow(ConstantOperand.Null);
                }
            }
            else if (outerRow == null)
            {
                outerRow = innerRow.Copy();
                for (int index = 0; index < outerColumnCount; index++)
                {
                    outerRow.AppendRow(ConstantOperand.Null);
                }
            }
            else
            {
                outerRow = outerRow.Copy();
                outerRow.AppendList(innerRow);
            }
            return outerRow;
        }

        /// <summary>
        /// Positions the inner side at its start for a new outer row. A buffered cursor restarts
        /// the buffer scan for that outer row and never touches the source. Otherwise the source is
        /// reopened when ShouldReopen says so, with the join filter applied first so the new open
        /// sees it, and then reset.
        /// </summary>
        private void Rewind(IRowList outerRow)
        {
            bool buffered = rowBuffer != null;
            // Counts this scan as buffered or direct for the TableRowCounter statistics.
            counter.MarkRead(buffered);
            if (buffered)
            {
                rowBuffer.BeginScan(outerRow);
                return;
            }
            if (ShouldReopen())
            {
                ApplyJoinFilter();
                Reopen(false, outerRow);
            }
            ResetResult(result);
            requestCounter = 0;
        }

        /// <summary>
        /// Reads from the buffer when one is attached. Otherwise it reads the source and clears
        /// freshlyOpened, because after a read the next Rewind must reopen or reposition. The null
        /// returned at end of data reaches MarkRow and stops the elapsed-time clock.
        /// </summary>
        private IRowList FetchRow()
        {
            if (rowBuffer != null)
            {
                return rowBuffer.NextRow();
            }
            freshlyOpened = false;
            requestCounter++;
            IRowList row = ReadRow(result, new ExpressionList(requestCounter));
            counter.MarkRow(row);
            return row;
        }

        private bool SupportsPaging()
        {
            return result is IPageResult && ((IPageResult)result).IsPagingSupport();
        }

        /// <summary>
        /// Skips a reopen when the result was just opened unread or the subclass says CanFetch is
        /// false. Sources without paging are always reopened. Paging sources are reopened only when
        /// MoveToFirstPage returns false.
        /// </summary>
        private bool ShouldReopen()
        {
            if (freshlyOpened)
            {
                return false;
            }
            if (!CanFetch())
            {
                return false;
            }
            if (!SupportsPaging())
            {
                return true;
            }
            return !((IPageResult)result).MoveToFirstPage();
        }

        /// <summary>
        /// Falls back to 1 when the source has no paging or reports a non-positive cache size, so
        /// FillBuffer always runs at least one pass.
        /// </summary>
        private int GetCacheSize()
        {
            if (SupportsPaging())
            {
                int size = ((IPageResult)result).GetCacheSize();
                if (size > 0)
                {
                    return size;
                }
            }
            return 1;
        }

        private void SetCacheSize(int size)
        {
            if (SupportsPaging())
            {
                ((IPageResult)result).SetCacheSize(size);
            }
        }

        /// <summary>
        /// -1 means the source has no paging, so FillBuffer does not use available as a row count
        /// then.
        /// </summary>
        private int GetTotalCount()
        {
            if (!SupportsPaging())
            {
                return -1;
            }
            return GetTotalRowCount(result);
        }

        private int GetCachedCount()
        {
            if (!SupportsPaging())
            {
                return -1;
            }
            return GetCachedRowCount(result);
        }

        /// <summary>
        /// Reads the first inner row and matches it. A null or empty result is returned as is: null
        /// is the end-of-data signal for JoinType.NONE, and an empty list means no match. Matches
        /// are then handed to the next session, so the returned list holds rows joined across the
        /// rest of the chain.
        /// </summary>
        private ItemList2<IRowList> FetchJoined(IRowList outerRow, bool rewind)
        {
            if (rewind)
            {
                Rewind(outerRow);
            }
            IRowList first = FetchRow();
            ItemList2<IRowList> matches = MatchRows(outerRow, first);
            if (matches == null || matches.tG() == 0)
            {
                return matches;
            }
            ItemList2<IRowList> joined = new ItemList2<IRowList>();
            joined.Y(nextSession == null ? matches : nextSession.SetRowList(matches));
            return joined;
        }

        /// <summary>
        /// Applies the select items to each input row, in input order, until the limit is reached.
        /// Without grouping it returns newly built output rows; with grouping it accumulates into
        /// groups and returns no rows, leaving output to FlushGroups. force, used for the empty
        /// group, accepts a row even when a filter item is not true. With no select items the input
        /// passes through unchanged.
        /// </summary>
        private ItemList2<IRowList> EvaluateRows(ItemList2<IRowList> input, bool force)
        {
            if (selectItems.Count == 0)
            {
                return input;
            }
            ItemList2<IRowList> output = new ItemList2<IRowList>();
            using (ItemEnumerator<IRowList> rowEnumerator = input.i())
            {
                while (rowEnumerator.MoveNext())
                {
                    IRowList row = rowEnumerator.Current;
                    if (IsLimitReached())
                    {
                        break;
                    }
                    ColumnKey key = null;
                    bool accepted = true;
                    BoolValue state;
                    // Scans only the items past selectCount, last first, and stops once a filter
                    // rejects the row. Items where XI() is true, the kind FindJoinCondition treats
                    // as join conditions, are skipped here.
                    for (int index = selectItems.Count - 1; index >= selectCount & accepted; index--)
                    {
                        BoundaryEvaluator item = selectItems[index];
                        if (!item.XI())
                        {
                            IRowItem value = item.XK(row);
                            // Items with Xm() or XF() yield the grouping key and register with
                            // groups through XQ. Every other trailing item must yield a BoolValue
                            // filter result.
                            if (item.Xm() || item.XF())
                            {
                                key = (ColumnKey)value;
                                item.XQ(groups);
                            }
                            else
                            {
                                AssertHelper.Assert(value is BoolValue);
                                accepted = force || value.Equals(BoolValue.True);
                            }
                        }
                    }
                    if (accepted)
                    {
                        // Repeats for the same input row while EvaluateRow returns BoolValue.True,
                        // so one input row can fill several targets.
                        do
                        {
                            IRowList target = null;
                            ItemList2<object[]> targets = null;
                            bool created = false;
                            bool stop;
                            if (groups != null)
                            {
                                // A null key puts every row into one group stored under the null
                                // key, as when aggregates run without grouping keys.
                                if (key == null)
                                {
                                    ColumnItem entry = new FlaggedRowList(row.GetCapacity(), true, key);
                                    groups.AddIfAbsent(key, entry);
                                    target = entry;
                                }
                                else
                                {
                                    // XG(true) and then XG(false) step through the sub-keys of a
                                    // composite key; each sub-key gets a group entry and a
                                    // key/entry pair in targets.
                                    ColumnKey subKey = key.XG(true);
                                    while (subKey != null)
                                    {
                                        if (targets == null)
                                        {
                                            targets = new ItemList2<object[]>();
                                        }
                                        ColumnItem entry = new FlaggedRowList(row.GetCapacity(), true, subKey);
                                        groups.AddIfAbsent(subKey, entry);
                                        targets.Add(new object[] { subKey, entry });
                                        target = entry;
                                        subKey = key.XG(false);
                                    }
                                }
                                // No group target was produced for this row, so nothing is
                                // evaluated for it.
                                if (target == null)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Without grouping each accepted row becomes a fresh numbered
                                // target. A FlaggedRowList is used when aggregate targets will
                                // consume the rows later.
                                ExpressionList fresh = aggregateTargets == null ? new ExpressionList(row.GetCapacity()) : new FlaggedRowList(row.GetCapacity(), true, null);
                                fresh.TrimTo(++rowCounter);
                                target = fresh;
                                created = true;
                            }
                            stop = false;
                            if (key == null || targets == null)
                            {
                                state = EvaluateRow(row, target, key, force);
                                // Unknown comes from EvaluateItems when a row-set item returned a
                                // RowSource; the row stops here and is not added to the output.
                                if ((object)state == (object)BoolValue.Unknown)
                                {
                                    stop = true;
                                }
                                else if (created)
                                {
                                    output.Add(target);
                                }
                            }
                            else
                            {
                                // Each key/entry pair is evaluated, repeating while EvaluateRow
                                // returns True. state stays False in this branch, so the enclosing
                                // do loop runs once for this row.
                                state = BoolValue.False;
                                stop = true;
                                using (ItemEnumerator<object[]> targetEnumerator = targets.i())
                                {
                                    while (targetEnumerator.MoveNext())
                                    {
                                        object[] pair = targetEnumerator.Current;
                                        BoolValue pairState;
                                        do
                                        {
                                            key = (ColumnKey)pair[0];
                                            target = (ColumnItem)pair[1];
                                            pairState = EvaluateRow(row, target, key, force);
                                            stop = stop && (object)state == (object)BoolValue.Unknown;
                                        } while ((object)pairState == (object)BoolValue.True);
                                    }
                                }
                            }
                            if (stop)
                            {
                                break;
                            }
                            // Counted here only when none of grouping, ordering or DISTINCT
                            // applies; otherwise a later stage counts the row.
                            ConsumeRow(true, true, true);
                            ItemList2<IRowList> finished = TryFinishEarly();
                            if (finished != null)
                            {
                                return finished;
                            }
                        } while ((object)state == (object)BoolValue.True);
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Fills target in the column layout that AnalyzeItems assigned. Select items come first,
        /// then orderExtras from selectCount, then havingExtras, then each aggregate's extras. With
        /// selectCount 3, one order extra and two having extras, the order extra lands at 3, the
        /// having extras at 4 and 5, and aggregate extras from 6. Only the select items' state is
        /// returned, and Unknown skips the extras.
        /// </summary>
        private BoolValue EvaluateRow(IRowList row, IRowList target, ColumnKey key, bool force)
        {
            BoolValue state = EvaluateItems(row, target, selectItems, selectCount, 0, groups, key, force);
            if ((object)state == (object)BoolValue.Unknown)
            {
                return state;
            }
            EvaluateItems(row, target, orderExtras, orderExtras.tG(), selectCount, groups, key, force);
            EvaluateItems(row, target, havingExtras, havingExtras.tG(), selectCount + orderExtras.tG(), groups, key, force);
            int position = selectCount + orderExtras.tG() + havingExtras.tG();
            using (ItemEnumerator<ItemList2<BoundaryEvaluator>> extrasEnumerator = aggregateExtras.i())
            {
                while (extrasEnumerator.MoveNext())
                {
                    ItemList2<BoundaryEvaluator> extras = extrasEnumerator.Current;
                    EvaluateItems(row, target, extras, extras.tG(), position, groups, key, force);
                    position += extras.tG();
                }
            }
            return state;
        }

        /// <summary>
        /// Evaluates count items, adding each value to target in order, and reports the state of
        /// any row-set item. For items where XN() is true, N receives the stored group row and the
        /// absolute position index+start. IAggregateTarget items get their value from JoinRows. The
        /// result stays False when no item is an IRowSet, and it is the state of the last IRowSet
        /// when several exist.
        /// </summary>
        private BoolValue EvaluateItems(IRowList row, IRowList target, ItemList2<BoundaryEvaluator> items, int count, int start, JoinResultSet groupMap, ColumnKey key, bool force)
        {
            BoolValue state = BoolValue.False;
            for (int index = 0; index < count; index++)
            {
                BoundaryEvaluator item = items[index];
                if (item.XN())
                {
                    ((IColumnFlags)item).N(groupMap.GetValueOrNull(key), index + start, force);
                }
                IRowItem value;
                if (item is IAggregateTarget)
                {
                    value = ((IAggregateTarget)item).JoinRows(row, target, index + start);
                }
                else
                {
                    value = item.XK(row);
                }
                if (item is IRowSet)
                {
                    state = value is RowSource ? BoolValue.Unknown : BoolValue.True;
                }
                target.InsertRow(value);
            }
            return state;
        }

        /// <summary>
        /// Stores paging bounds and asserts a fetch limit of at least 10. Downstream sessions get
        /// -1 for limit and offset, so only this cursor applies them, while fetch and block sizes
        /// propagate down the chain.
        /// </summary>
        public void SetBounds(int limit, int offset, int fetchLimit, int blockSize)
        {
            this.limit = limit;
            this.offset = offset;
            this.fetchLimit = fetchLimit;
            this.blockSize = blockSize;
            AssertHelper.Assert(this.fetchLimit >= 10);
            if (nextSession != null)
            {
                nextSession.SetBounds(-1, -1, fetchLimit, blockSize);
            }
        }

        /// <summary>
        /// Produces the next block of rows into GetRows. A JoinType.NONE cursor scans its own
        /// source and drives the whole chain. A joined cursor matches each given outer row against
        /// its inner side. A reached limit returns the emptied list right away.
        /// </summary>
        public ItemList2<IRowList> SetRowList(ItemList2<IRowList> outerRows)
        {
            GetRows().Clear();
            if (restart)
            {
                rowCounter = 0;
            }
            if (IsLimitReached())
            {
                return GetRows();
            }
            if (joinType == JoinType.NONE)
            {
                // A buffered chain decides whether to rewind through SetEditable, unless this call
                // resumes an interrupted scan, which must continue where it stopped.
                bool rewind = restart;
                if (chainBuffered && !interrupted)
                {
                    rewind = SetEditable(restart);
                }
                do
                {
                    interrupted = false;
                    do
                    {
                        for (ItemList2<IRowList> batch = FetchJoined(null, rewind); batch != null; batch = FetchJoined(null, false))
                        {
                            cancelToken.ThrowIfCancelled();
                            GetRows().Y(EvaluateRows(batch, false));
                            // A reached limit always interrupts. A non-joined cursor also stops
                            // once the block reaches fetchLimit. interrupted makes the next call
                            // resume without rewinding.
                            if (IsLimitReached() || !IsJoined() && IsFetchLimitReached())
                            {
                                interrupted = true;
                                break;
                            }
                        }
                        // After a full scan the source must rewind for the next downstream buffer
                        // block; after an interruption it must not.
                        rewind = !interrupted;
                    } while (chainBuffered && !IsFetchLimitReached() && !IsLimitReached() && SetEditable(false));
                    // When the scan produced nothing, outer-join padding rows from GetRowList are
                    // evaluated instead.
                    if (GetRows().tG() == 0)
                    {
                        GetRows().Y(EvaluateRows(GetRowList(), false));
                    }
                } while (!FlushGroups(!interrupted));
                // Aggregate targets run before ordering, so ORDER BY sees their final rows.
                ApplyAggregates();
                ApplyOrder();
            }
            else
            {
                using (ItemEnumerator<IRowList> outerEnumerator = outerRows.i())
                {
                    while (outerEnumerator.MoveNext())
                    {
                        IRowList outerRow = outerEnumerator.Current;
                        // Every outer row rewinds the inner side, so each is matched against the
                        // full inner input.
                        GetRows().Y(FetchJoined(outerRow, true));
                    }
                }
            }
            return GetRows();
        }

        /// <summary>
        /// DISTINCT wrapper around SetRowList. It keeps fetching blocks until at least one row is
        /// new to distinctRows, counting only new rows against the limit. It returns null when the
        /// limit was already reached, and the null or empty block when the source is exhausted.
        /// </summary>
        public ItemList2<IRowList> FetchAllMatches(ItemList2<IRowList> outerRows)
        {
            ItemList2<IRowList> distinct = null;
            if (IsLimitReached())
            {
                return distinct;
            }
            do
            {
                ItemList2<IRowList> fetched = SetRowList(outerRows);
                if (fetched == null || fetched.tG() == 0)
                {
                    return fetched;
                }
                distinct = new ItemList2<IRowList>();
                try
                {
                    using (ItemEnumerator<IRowList> rowEnumerator = fetched.i())
                    {
                        while (rowEnumerator.MoveNext())
                        {
                            IRowList row = rowEnumerator.Current;
                            if (distinctRows.AddRow(row))
                            {
                                distinct.Add(row);
                                ConsumeRow(false, false, false);
                                if (IsLimitReached())
                                {
                                    return distinct;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every exit, including the early return, so GetRows holds only the
                    // new distinct rows.
                    rows = distinct;
                }
            } while (distinct.tG() == 0);
            return distinct;
        }

        /// <summary>
        /// Collects this cursor's null-padded unmatched left and right rows, each produced once
        /// because those methods discard their tracking. When a next session exists it joins them
        /// through it, and it appends that session's own pending rows, so the result covers the
        /// rest of the chain.
        /// </summary>
        public ItemList2<IRowList> GetRowList()
        {
            ItemList2<IRowList> pending = new ItemList2<IRowList>();
            pending.Y(GetUnmatchedLeft());
            pending.Y(GetUnmatchedRight());
            if (nextSession != null)
            {
                ItemList2<IRowList> joined = new ItemList2<IRowList>();
                if (pending.tG() > 0)
                {
                    // For a joined cursor with buffered downstream blocks, the pending rows are
                    // joined against each block in turn.
                    bool repeat = IsJoined() && nextSession.SetEditable(true);
                    do
                    {
                        joined.Y(nextSession.SetRowList(pending));
                    } while (repeat && nextSession.SetEditable(false));
                }
                joined.Y(nextSession.GetRowList());
                pending = joined;
            }
            return pending;
        }

        /// <summary>
        /// Pads row with one null per column of this table and of every downstream table.
        /// FlushGroups uses it to build the all-null input row for an empty aggregate result.
        /// </summary>
        public IRowList AddRowList(IRowList row)
        {
            for (int index = 0; index < tableColumnCount; index++)
            {
                row.InsertRow(new TypedValue((object)null));
            }
            if (nextSession != null)
            {
                return nextSession.AddRowList(row);
            }
            return row;
        }

        /// <summary>
        /// Classifies the select items and sets up grouping and ordering. It assigns column
        /// positions to order, having and aggregate extras in the same sequence EvaluateRow writes
        /// them. It also decides early stop, fetchAll and whether an empty input still yields one
        /// row.
        /// </summary>
        private void AnalyzeItems()
        {
            int aggregateCount = 0;
            int groupCount = 0;
            int specialGroupCount = 0;
            int correlatedCount = 0;
            int blockingCount = 0;
            bool emptyHaving;
            BoundaryEvaluator lastGrouping = null;
            int position;
            using (ItemEnumerator<BoundaryEvaluator> items = selectItems.i())
            {
                while (items.MoveNext())
                {
                    BoundaryEvaluator item = items.Current;
                    item.I(context.Ne());
                    if (item.XN())
                    {
                        aggregateCount++;
                        aggregateFlag = aggregateFlag || ((IColumnFlags)item).Xt();
                    }
                    if (item.Xm())
                    {
                        groupCount++;
                        if (item.XA())
                        {
                            specialGroupCount++;
                        }
                        else
                        {
                            // Tracks the last grouping item without XA(); GroupingAllowsEarlyStop
                            // checks it.
                            lastGrouping = item;
                        }
                    }
                    if (item.XF())
                    {
                        correlatedCount++;
                    }
                    if (item.XP())
                    {
                        blockingCount++;
                    }
                }
            }
            position = selectCount;
            if (orderItem != null)
            {
                orderedRows = new ComparableDictionary<IValueSink, IRowList>(context.Ne());
                using (ItemEnumerator<BoundaryEvaluator> items = orderExtras.i())
                {
                    while (items.MoveNext())
                    {
                        items.Current.A(position++);
                    }
                }
                orderItem.I(context.Ne());
            }
            if (havingItem != null)
            {
                using (ItemEnumerator<BoundaryEvaluator> items = havingExtras.i())
                {
                    while (items.MoveNext())
                    {
                        BoundaryEvaluator extra = items.Current;
                        extra.A(position++);
                        if (extra.XN())
                        {
                            aggregateCount++;
                        }
                    }
                }
                havingItem.I(context.Ne());
            }
            if (aggregateTargets != null)
            {
                for (int index = 0; index < aggregateTargets.tG(); index++)
                {
                    IAggregateTarget target = aggregateTargets.yG(index);
                    ItemList2<BoundaryEvaluator> extras = aggregateExtras.yG(index);
                    using (ItemEnumerator<BoundaryEvaluator> items = extras.i())
                    {
                        while (items.MoveNext())
                        {
                            items.Current.A(position++);
                        }
                    }
                    target.SetJoinSources(extras);
                    // Each aggregate target counts as blocking, which forces fetchAll below.
                    blockingCount++;
                }
            }
            // A HAVING clause without aggregates or grouping keys still needs grouping, so all
            // rows form one group.
            emptyHaving = aggregateCount == 0 && groupCount == 0 && havingItem != null;
            if ((aggregateCount > 0 || groupCount > 0 || correlatedCount > 0) | emptyHaving)
            {
                // Early stop needs a limit and plain grouping with nothing that depends on the
                // whole input: no aggregates, correlated items, ORDER BY, blocking items or
                // HAVING. Every select column must also be covered by the grouping, and downstream
                // sessions must all be INNER (IsLoaded).
                if (limit >= 0 && groupCount > 0 && aggregateCount == 0 && correlatedCount == 0 && orderItem == null && blockingCount == 0 && GroupingAllowsEarlyStop(lastGrouping) && havingItem == null)
                {
                    canStopEarly = nextSession == null || nextSession.IsLoaded();
                }
                // Grouping reads the whole input unless items with XA() are present; those are
                // rejected together with correlated items.
                fetchAll = specialGroupCount == 0;
                if (!fetchAll && correlatedCount > 0)
                {
                    throw new Exception("ORDER BY cannot be used in this expression.");
                }
                groups = new ExpressionMap(context.Ne());
            }
            if (blockingCount > 0)
            {
                fetchAll = true;
            }
            // Aggregates without grouping keys, or a bare HAVING, must output a single row even
            // when no input row arrives.
            emitEmptyGroup = (aggregateCount > 0 && groupCount == 0) | emptyHaving;
        }

        /// <summary>
        /// RIGHT and FULL joins track which inner rows matched. LEFT, FULL and LEFT_ANTI track
        /// matched and unmatched outer rows. INNER tracks nothing.
        /// </summary>
        private void InitOuterTracking()
        {
            if (joinType == JoinType.RIGHT || joinType == JoinType.FULL)
            {
                matchedRightRows = new HashSet<int>();
            }
            if (joinType == JoinType.LEFT || joinType == JoinType.FULL || joinType == JoinType.LEFT_ANTI)
            {
                unmatchedLeftRows = new KeyValueMap<int, IRowList>();
                matchedLeftRows = new HashSet<int>();
            }
        }

        /// <summary>
        /// Numbers the row with TrimTo(index + 1) and adds it to the output. ordered is true from
        /// FlushGroups, so with ORDER BY the row is counted later by ApplyOrder, which passes
        /// false.
        /// </summary>
        private void EmitRow(IRowList row, int index, bool ordered)
        {
            row.TrimTo(index + 1);
            GetRows().Add(row);
            ConsumeRow(false, ordered, true);
        }

        /// <summary>
        /// Moves finished groups into GetRows, applying aggregate finalisation and HAVING when
        /// needed. Locked groups are held back unless includeLocked is set. It returns true when
        /// SetRowList may stop looping: all groups were eligible, some row was emitted, or the
        /// limit was reached. With no groups and no pending empty group there is nothing to do.
        /// </summary>
        private bool FlushGroups(bool includeLocked)
        {
            ItemList2<ColumnKey> flushed;
            int emitted;
            if (groups == null || groups.IsEmpty())
            {
                if (!emitEmptyGroup)
                {
                    return true;
                }
                // Feeds one all-null row through EvaluateRows with force=true, so an empty input
                // still forms the single group that gets emitted.
                IRowList emptyRow = AddRowList(new ExpressionList(0));
                ItemList2<IRowList> single = new ItemList2<IRowList>();
                single.Add(emptyRow);
                EvaluateRows(single, true);
            }
            emitEmptyGroup = false;
            GetRows().Clear();
            flushed = new ItemList2<ColumnKey>();
            emitted = 0;
            try
            {
                // Fast path when no item needs finalisation and there is no HAVING or ORDER BY:
                // groups are emitted as they are.
                if (!aggregateFlag && havingItem == null && orderItem == null)
                {
                    foreach (ColumnItem item in groups.GetValues())
                    {
                        if (!item.IsLocked() || includeLocked)
                        {
                            if (IsLimitReached())
                            {
                                // Setting includeLocked before returning makes the finally block
                                // pass null to RemoveKeys instead of the flushed list.
                                includeLocked = true;
                                return true;
                            }
                            flushed.Add(item.GetLockToken());
                            EmitRow(item, ++emitted, true);
                        }
                    }
                    return includeLocked || GetRows().tG() > 0;
                }
                foreach (ColumnItem item in groups.GetValues())
                {
                    if (!item.IsLocked() || includeLocked)
                    {
                        if (IsLimitReached())
                        {
                            includeLocked = true;
                            return true;
                        }
                        flushed.Add(item.GetLockToken());
                        // Lets each select item where XN() is true compute its value from the
                        // group row before HAVING is tested.
                        for (int index = 0; index < selectCount; index++)
                        {
                            BoundaryEvaluator selectItem = selectItems[index];
                            if (selectItem.XN())
                            {
                                selectItem.F(item);
                            }
                        }
                        if (havingItem == null)
                        {
                            EmitRow(item, ++emitted, true);
                        }
                        else if (havingItem.F(item).Equals(BoolValue.True))
                        {
                            EmitRow(item, ++emitted, true);
                        }
                    }
                }
                return includeLocked || GetRows().tG() > 0;
            }
            finally
            {
                // Removes the emitted groups' lock tokens. When includeLocked is set, null is
                // passed instead of the flushed list.
                groups.RemoveKeys(!includeLocked ? flushed : null);
            }
        }

        /// <summary>
        /// Runs the aggregate targets in sequence. Each target receives every current row along
        /// with the row count, and its BuildJoin result becomes the input of the next. The last
        /// result replaces GetRows when it is a different list.
        /// </summary>
        private void ApplyAggregates()
        {
            if (aggregateTargets == null)
            {
                return;
            }
            ItemList2<IRowList> current = null;
            using (ItemEnumerator<IAggregateTarget> targets = aggregateTargets.i())
            {
                while (targets.MoveNext())
                {
                    IAggregateTarget target = targets.Current;
                    if (current == null)
                    {
                        current = GetRows();
                    }
                    using (ItemEnumerator<IRowList> rowEnumerator = current.i())
                    {
                        while (rowEnumerator.MoveNext())
                        {
                            IRowList row = rowEnumerator.Current;
                            target.InsertJoined(row, current.tG());
                        }
                    }
                    current = target.BuildJoin(context.Ne());
                }
            }
            if (current != null && (object)GetRows() != (object)current)
            {
                GetRows().Clear();
                GetRows().Y(current);
            }
        }

        /// <summary>
        /// Sorts the output by ORDER BY. A sort key is computed for each row and as many trailing
        /// values as orderExtras holds are stripped. The row is stored in orderedRows under that
        /// key, and rows come back renumbered in key order until the limit. The finally block
        /// clears orderedRows so the next block starts empty.
        /// </summary>
        private void ApplyOrder()
        {
            if (orderItem == null)
            {
                return;
            }
            try
            {
                int emitted;
                using (ItemEnumerator<IRowList> rowEnumerator = GetRows().i())
                {
                    while (rowEnumerator.MoveNext())
                    {
                        IRowList row = rowEnumerator.Current;
                        ValueList sortKey = (ValueList)orderItem.F(row);
                        // Loops from the last value backwards for orderExtras.tG() values, and
                        // stops early if the row has fewer values.
                        for (int remaining = orderExtras.tG(), index = row.Count - 1; index >= 0 && remaining > 0; index--, remaining--)
                        {
                            row.RemoveAt(index);
                        }
                        orderedRows.XB(sortKey, row);
                    }
                }
                GetRows().Clear();
                emitted = 0;
                foreach (IRowList row in orderedRows.GetValues())
                {
                    if (IsLimitReached())
                    {
                        return;
                    }
                    EmitRow(row, ++emitted, false);
                }
            }
            finally
            {
                orderedRows.Clear();
            }
        }

        /// <summary>
        /// Records the inner row as matched for right-side tracking, and the outer row as matched
        /// for left-side tracking. An outer row that an earlier batch had recorded as unmatched is
        /// removed from unmatchedLeftRows.
        /// </summary>
        private void MarkMatched(IRowList outerRow, IRowList innerRow)
        {
            if (matchedRightRows != null)
            {
                int rightIndex = innerRow.GetCapacity();
                if (!matchedRightRows.Contains(rightIndex))
                {
                    matchedRightRows.Add(rightIndex);
                }
            }
            if (matchedLeftRows != null)
            {
                int leftIndex = outerRow.GetCapacity();
                if (!matchedLeftRows.Contains(leftIndex))
                {
                    matchedLeftRows.Add(leftIndex);
                }
                if (unmatchedLeftRows != null && unmatchedLeftRows.ContainsKey(leftIndex))
                {
                    unmatchedLeftRows.k(leftIndex);
                }
            }
        }

        /// <summary>
        /// Once an outer row has matched in any batch it is never recorded as unmatched.
        /// </summary>
        private void MarkUnmatched(IRowList outerRow)
        {
            if (unmatchedLeftRows == null)
            {
                return;
            }
            int leftIndex = outerRow.GetCapacity();
            if (matchedLeftRows.Contains(leftIndex))
            {
                return;
            }
            unmatchedLeftRows.x(leftIndex, outerRow);
        }

        /// <summary>
        /// Rescans the whole inner source to emit null-padded rows for inner rows that never
        /// matched. The buffer is detached during the scan so Rewind and FetchRow read the source
        /// itself, and the finally block reattaches it. For a buffered cursor the cache size drops
        /// to 1 and the loop repeats while the source reports cached rows. Tracking is discarded
        /// afterwards, so these rows are produced once.
        /// </summary>
        private ItemList2<IRowList> GetUnmatchedRight()
        {
            ItemList2<IRowList> missing = new ItemList2<IRowList>();
            if (matchedRightRows == null)
            {
                return missing;
            }
            RowBuffer buffer = rowBuffer;
            rowBuffer = null;
            try
            {
                Rewind(null);
                if (buffer != null)
                {
                    SetCacheSize(1);
                    GetTotalCount();
                }
                do
                {
                    for (IRowList row = FetchRow(); row != null; row = FetchRow())
                    {
                        if (!matchedRightRows.Contains(row.GetCapacity()))
                        {
                            missing.Add(CombineRows(null, row));
                        }
                    }
                } while (buffer != null && GetCachedCount() > 0);
            }
            finally
            {
                rowBuffer = buffer;
            }
            matchedRightRows = null;
            return missing;
        }

        /// <summary>
        /// Pads every remaining unmatched outer row with nulls for this table's columns, then drops
        /// both left-side sets so the rows are produced once.
        /// </summary>
        private ItemList2<IRowList> GetUnmatchedLeft()
        {
            ItemList2<IRowList> missing = new ItemList2<IRowList>();
            if (unmatchedLeftRows == null)
            {
                return missing;
            }
            foreach (IRowList row in unmatchedLeftRows.Values)
            {
                missing.Add(CombineRows(row, null));
            }
            unmatchedLeftRows = null;
            matchedLeftRows = null;
            return missing;
        }

        public ItemList2<IRowList> GetRows()
        {
            return rows;
        }

        public IRowSource GetCursor()
        {
            return this;
        }

        public int GetRowCount()
        {
            return GetRows().tG();
        }

        /// <summary>
        /// Opens the source and wires the column layout down the chain; it must follow SetBounds,
        /// whose limit and offset it passes to context. The downstream session receives outer
        /// columns followed by this table's columns. A JoinType.NONE cursor then loads and analyses
        /// its select, having, order and aggregate items. A joined cursor prepares match tracking
        /// and the predicates its RowBuffer uses.
        /// </summary>
        public void SetColumns(JoinExecutionContext executionContext, int columnCount, ColumnInfo[] columns)
        {
            AssertHelper.Assert(columnCount >= 0);
            context = executionContext;
            outerColumns = columns;
            outerColumnCount = columnCount;
            context.L(limit, offset);
            Reopen(true, null);
            // OpenResult must return a result here, because metadata is read from it next.
            AssertHelper.Assert(result != null);
            tableColumns = ReadTableMetadata();
            tableColumnCount = tableColumns.Length;
            RegisterTableColumns();
            if (nextSession != null)
            {
                ColumnInfo[] combined;
                int outerCount = outerColumns == null ? 0 : outerColumns.Length;
                int tableCount = tableColumns.Length;
                combined = new ColumnInfo[outerCount + tableCount];
                for (int index = 0; index < outerCount; index++)
                {
                    combined[index] = outerColumns[index];
                }
                for (int index = 0; index < tableCount; index++)
                {
                    combined[outerCount + index] = tableColumns[index];
                }
                nextSession.SetColumns(context, outerColumnCount + tableColumnCount, combined);
            }
            if (joinType == JoinType.NONE)
            {
                selectItems = context.Nu();
                selectCount = context.NW();
                havingItem = SplitFirst(context.Ns(), havingExtras);
                orderItem = SplitFirst(context.Nj(), orderExtras);
                using (ItemEnumerator<ItemList2<BoundaryEvaluator>> groupEnumerator = context.NG().i())
                {
                    while (groupEnumerator.MoveNext())
                    {
                        ItemList2<BoundaryEvaluator> items = groupEnumerator.Current;
                        ItemList2<BoundaryEvaluator> extras = new ItemList2<BoundaryEvaluator>();
                        // Of each grouping list only a leading IAggregateTarget is kept, and the
                        // rest of that list becomes its extras.
                        BoundaryEvaluator first = SplitFirst(items, extras);
                        if (first is IAggregateTarget)
                        {
                            if (aggregateTargets == null)
                            {
                                aggregateTargets = new ItemList2<IAggregateTarget>();
                            }
                            aggregateTargets.Add((IAggregateTarget)first);
                            aggregateExtras.Add(extras);
                        }
                    }
                }
                BindTables(selectItems);
                AnalyzeItems();
                // Evaluated after the next session has received its columns above, since IsEmpty
                // of that session depends on its own setup.
                chainBuffered = nextSession != null && nextSession.IsEmpty();
            }
            else
            {
                InitOuterTracking();
                predicates = context.j(table, outerColumnCount);
            }
            FindJoinCondition();
        }

        /// <summary>
        /// For each item, follows Xj() up to the topmost item and passes this cursor's table to yc
        /// when that item is a gz.
        /// </summary>
        private void BindTables(ItemList2<BoundaryEvaluator> items)
        {
            using (ItemEnumerator<BoundaryEvaluator> itemEnumerator = items.i())
            {
                while (itemEnumerator.MoveNext())
                {
                    BoundaryEvaluator root;
                    BoundaryEvaluator parent = (root = itemEnumerator.Current).Xj();
                    while (parent != null)
                    {
                        root = parent;
                        parent = root.Xj();
                    }
                    if (root is gz)
                    {
                        ((gz)root).yc(table);
                    }
                }
            }
        }

        /// <summary>
        /// True only when grouping is a grouping item and no select item refers to a column outside
        /// the nodes returned by its Z(), as judged by SelectBinder.FindUngroupedColumn.
        /// </summary>
        private bool GroupingAllowsEarlyStop(BoundaryEvaluator grouping)
        {
            if (grouping == null || !grouping.Xm())
            {
                return false;
            }
            HashSet<CompositeNode> links = new HashSet<CompositeNode>();
            using (ItemEnumerator<CompositeNode> children = grouping.Z().i())
            {
                while (children.MoveNext())
                {
                    CompositeNode link = children.Current;
                    links.Add(link);
                }
            }
            for (int index = 0; index < selectCount; index++)
            {
                if (SelectBinder.FindUngroupedColumn(selectItems.yG(index), links, context.Ne()) != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Closes any current result through SetSorted(false) and opens a new one with flags
        /// derived from the context depth. A joined cursor without flag 2 in the depth value uses
        /// 16. An initial open under a join filter, or for a synthetic cross apply, uses 2. Such a
        /// filtered open leaves freshlyOpened false, so the first Rewind opens again.
        /// </summary>
        private void Reopen(bool initial, IRowList outerRow)
        {
            if (result != null)
            {
                SetSorted(false);
            }
            int flags = context.Ne().GetDepth();
            if (IsBufferedJoin() && !FlagTests.HasFlag2(flags))
            {
                flags = 16;
            }
            bool filtered = initial && (UseJoinFilter() || IsInnerSingleTable());
            if (filtered)
            {
                flags = 2;
            }
            TResult opened = OpenResult(context, table, outerColumns, outerRow, flags);
            freshlyOpened = opened != null && !filtered;
            result = opened;
        }

        /// <summary>
        /// Returns a filter key only for a cursor with a join condition and a filled buffer. The
        /// upstream cursor's ApplyJoinFilter reads it through nextSession.
        /// </summary>
        public string GetName3()
        {
            if (joinCondition == null || rowBuffer == null)
            {
                return null;
            }
            return rowBuffer.ComputeKey(context.Ne().GetJoinState().GetMaxDepth(), context.Ne().GetJoinState().GetJoinHint(), context.Ne().GetRootNode().GetConnection());
        }

        /// <summary>
        /// True when this cursor's own join type appears in the list; a null list gives false.
        /// </summary>
        public bool SetJoinTypes(ItemList2<JoinType> joinTypes)
        {
            if (joinTypes != null)
            {
                using (ItemEnumerator<JoinType> typeEnumerator = joinTypes.i())
                {
                    while (typeEnumerator.MoveNext())
                    {
                        JoinType candidate = typeEnumerator.Current;
                        if (joinType == candidate)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A join filter is built only by a JoinType.NONE cursor with a next session, when the join
        /// options are updatable and that next session's join type is among the listed types.
        /// </summary>
        private bool UseJoinFilter()
        {
            if (joinType != JoinType.NONE)
            {
                return false;
            }
            if (nextSession == null)
            {
                return false;
            }
            QueryOptionsBase options = context.Ne().GetJoinState();
            return options.IsUpdatable() && nextSession.SetJoinTypes(options.GetJoinTypes());
        }

        protected bool IsInnerSingleTable()
        {
            if (joinType != JoinType.INNER)
            {
                return false;
            }
            return CrossApplyRewriter.HasSyntheticCrossApplyName(table);
        }

        /// <summary>
        /// Pushes the next session's filter key into the context for this table, logging it when
        /// DataAccessBase3.K is set. Nothing happens when no key is available.
        /// </summary>
        private void ApplyJoinFilter()
        {
            string filter = UseJoinFilter() ? nextSession.GetName3() : null;
            if (filter == null)
            {
                return;
            }
            if (DataAccessBase3.K)
            {
                DataAccessBase3.f("[*] Built detailed joining filter: " + filter);
            }
            context.s(table, filter);
        }

        /// <summary>
        /// Takes the first item where XI() is true whose Xy() text matches this table's alias as
        /// the join condition. It searches every cursor, including joined ones, and leaves
        /// joinCondition null when nothing matches.
        /// </summary>
        private void FindJoinCondition()
        {
            using (ItemEnumerator<BoundaryEvaluator> items = context.Nu().i())
            {
                while (items.MoveNext())
                {
                    BoundaryEvaluator item = items.Current;
                    if (item.XI() && SqlNames.CompareText(item.Xy(), table.GetAlias()) == 0)
                    {
                        joinCondition = item;
                        item.I(context.Ne());
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears rest, fills it with every item after the first and returns the first; an empty
        /// list gives null and an empty rest.
        /// </summary>
        private BoundaryEvaluator SplitFirst(ItemList2<BoundaryEvaluator> items, ItemList2<BoundaryEvaluator> rest)
        {
            rest.Clear();
            if (items.tG() > 0)
            {
                for (int index = 1; index < items.tG(); index++)
                {
                    rest.Add(items.yG(index));
                }
                return items.yG(0);
            }
            return null;
        }

        private bool IsBufferedJoin()
        {
            return IsJoined();
        }

        private ColumnInfo[] ReadTableMetadata()
        {
            return ReadMetadata(result, context);
        }

        private void RegisterTableColumns()
        {
            RegisterColumns(table, context, tableColumns);
        }

        /// <summary>
        /// Links the next session and chains this table's counter to the next one, so statistics
        /// lookups for other table names pass down the chain.
        /// </summary>
        public void MergeTable(IJoinSession session)
        {
            nextSession = session;
            counter.SetNextWatcher(nextSession.OpenStream());
        }

        /// <summary>
        /// Public fetch entry point; returns true when the new block in GetRows has rows. With
        /// reset, remainingRows becomes limit + offset so offset rows are counted and then dropped.
        /// For example, limit 10 and offset 5 give remainingRows 15 and skip 5. The ResetState and
        /// ShouldContinue hooks let a subclass repeat the fetch with reset set. Cancellation ends
        /// the fetch and returns false.
        /// </summary>
        public bool SetFiltered(bool reset)
        {
            int skip = 0;
            if (reset)
            {
                remainingRows = int.MaxValue;
                if (limit >= 0)
                {
                    remainingRows = limit;
                    if (offset > 0)
                    {
                        remainingRows += offset;
                    }
                }
                if (offset > 0)
                {
                    skip = offset;
                }
            }
            ItemList2<IRowList> fetched;
            try
            {
                bool again;
                do
                {
                    restart = reset;
                    ResetState();
                    fetched = distinctRows == null ? SetRowList(null) : FetchAllMatches(null);
                    again = !ShouldContinue(fetched);
                    reset = again;
                } while (again);
                // Drops leading rows until the offset is used up. If a whole block is consumed,
                // the next block is fetched without reset. For example, with skip 5, a block of 3
                // rows empties and leaves 2, and a following block of 4 loses 2 and keeps 2.
                while (skip > 0 && fetched != null && fetched.tG() > 0)
                {
                    do
                    {
                        fetched.RemoveAt(0);
                        skip--;
                    } while (skip > 0 && fetched.tG() > 0);
                    if (fetched.tG() > 0)
                    {
                        break;
                    }
                    SetFiltered(false);
                    fetched = GetRows();
                }
            }
            catch (CancelledException)
            {
                return false;
            }
            if (fetched != null)
            {
                return fetched.tG() > 0;
            }
            return false;
        }

        /// <summary>
        /// True only when this cursor and every downstream cursor count as joined; SetColumns uses
        /// it on the next session to set chainBuffered.
        /// </summary>
        public bool IsEmpty()
        {
            return IsJoined() && (nextSession == null || nextSession.IsEmpty());
        }

        /// <summary>
        /// True only when this cursor and every downstream cursor are INNER joins; required for
        /// canStopEarly.
        /// </summary>
        public bool IsLoaded()
        {
            return joinType == JoinType.INNER && (nextSession == null || nextSession.IsLoaded());
        }

        /// <summary>
        /// Advances the chain of buffers like an odometer and returns whether a row combination
        /// remains. The innermost session is tried first. When it runs out and this is not a
        /// rewind, this cursor loads its next buffer block and the inner sessions rewind. With
        /// rewind, every joined cursor reloads its first block and the call reports true.
        /// </summary>
        public bool SetEditable(bool rewind)
        {
            bool nextFilled = false;
            if (nextSession != null)
            {
                nextFilled = nextSession.SetEditable(rewind);
                if (!nextFilled)
                {
                    if (rewind)
                    {
                        return false;
                    }
                    // The downstream side is exhausted, so this cursor moves to its next block and
                    // restarts the downstream from the beginning.
                    return IsJoined() && FillBuffer(false) && nextSession.SetEditable(true);
                }
                if (!rewind)
                {
                    return true;
                }
            }
            if (!IsJoined())
            {
                return nextFilled;
            }
            // Non-short-circuit OR, so the buffer is always filled; a rewind reports true even
            // when the first block is empty.
            return FillBuffer(rewind) | rewind;
        }

        private bool IsJoined()
        {
            // A table with a synthetic cross-apply name is never treated as joined, whatever its
            // join type.
            if (CrossApplyRewriter.HasSyntheticCrossApplyName(table))
            {
                return false;
            }
            return !(joinType == JoinType.NONE);
        }

        /// <summary>
        /// Reads the next block of inner rows into a RowBuffer. The current buffer is reused or a
        /// new one is created, and rowBuffer is detached so FetchRow reads the source itself. A
        /// rewind restarts the source and takes the total count. Otherwise PageSizeEstimator turns
        /// the last cycle's timing into a new page count. It returns true when the block holds any
        /// row.
        /// </summary>
        private bool FillBuffer(bool rewind)
        {
            RowBuffer buffer = rowBuffer;
            if (buffer != null)
            {
                buffer.Clear();
            }
            else
            {
                buffer = new RowBuffer(predicates, tableColumns, outerColumns);
            }
            rowBuffer = null;
            int available = -1;
            int pages = GetCacheSize();
            bool paging = SupportsPaging();
            if (rewind)
            {
                Rewind(null);
                available = GetTotalCount();
            }
            else
            {
                estimator.UpdateTiming();
                pages = estimator.ComputeNewPages();
                SetCacheSize(pages);
                available = GetCachedCount();
            }
            int totalPages = pages;
            estimator.StartCycle(totalPages);
            int rowCount;
            int remaining = pages;
            // Each pass takes up to batch rows: the cached count when paging, blockSize otherwise.
            // A pass that adds fewer rows than batch means the source ran out, so filling stops.
            // Without paging the page count is 1 from GetCacheSize, so one pass of at most
            // blockSize rows is read unless rewind extends it.
            while (remaining > 0 && (!paging || available > 0))
            {
                int batch = paging ? available : blockSize;
                buffer.SetCapacity(buffer.GetRowCount() + batch);
                int before = buffer.GetRowCount();
                do
                {
                } while (buffer.TryAddRow(FetchRow()));
                if (buffer.GetRowCount() - before < batch)
                {
                    break;
                }
                remaining--;
                if (remaining > 0)
                {
                    available = GetCachedCount();
                }
                else if (rewind && buffer.GetRowCount() < blockSize)
                {
                    remaining = pages;
                    totalPages += pages;
                    available = GetCachedCount();
                }
            }
            estimator.SetNewPages(totalPages);
            // Cache size goes back to 1 after filling, and the row count is recorded so the next
            // UpdateTiming can compute time per row.
            SetCacheSize(1);
            rowCount = buffer.GetRowCount();
            rowBuffer = buffer;
            estimator.SetTreatedRows(rowCount);
            return rowCount > 0;
        }

        public ILengthResolver OpenStream()
        {
            return counter;
        }

        /// <summary>
        /// Closes and drops the current result, optionally down the chain. A JoinType.NONE cursor
        /// also calls Nv on the context, and any DISTINCT row set is cleared. Reopen calls it with
        /// cascade false before each new open.
        /// </summary>
        public void SetSorted(bool cascade)
        {
            CloseResult(result);
            result = default(TResult);
            if (cascade && nextSession != null)
            {
                nextSession.SetSorted(cascade);
            }
            if (joinType == JoinType.NONE)
            {
                context.Nv();
            }
            if (distinctRows != null)
            {
                distinctRows.Clear();
            }
        }

        public int GetColumnCount2()
        {
            return GetColumns2().Length;
        }

        /// <summary>
        /// Builds and caches the output column list. BoundColumn items are skipped, and every other
        /// select item is expanded through Xr() into one ColumnInfo per sub-item. Column numbers
        /// run across items while the part number restarts per item. For example, items expanding
        /// to 2 and 1 sub-items give (0,0), (1,1), (2,0).
        /// </summary>
        public ColumnInfo[] GetColumns2()
        {
            if (outputColumns != null)
            {
                return outputColumns;
            }
            ItemList2<ColumnInfo> columns = new ItemList2<ColumnInfo>();
            int column = 0;
            for (int index = 0; index < selectCount; index++)
            {
                BoundaryEvaluator item = selectItems.yG(index);
                if (!(item is BoundColumn))
                {
                    int part = 0;
                    foreach (BoundaryEvaluator subItem in item.Xr())
                    {
                        ColumnInfo info = subItem.Q(column, part);
                        AssertHelper.Assert(info != null);
                        columns.Add(info);
                        part++;
                        column++;
                    }
                }
            }
            outputColumns = columns.T(typeof(ColumnInfo));
            return outputColumns;
        }

        /// <summary>
        /// Attaches the watcher to the current result, so it needs an open result, and then to
        /// every downstream session.
        /// </summary>
        public void SetPageWatcher(INextPageWatcher watcher)
        {
            AttachPageWatcher(result, watcher);
            if (nextSession != null)
            {
                nextSession.SetPageWatcher(watcher);
            }
        }

        /// <summary>
        /// Registers this table's columns with the context under lowercase keys. A derived table
        /// uses the column alias, a nested join uses alias + "::" + table alias (alias "id" with
        /// table alias "t" gives "id::t"), and any other table uses the column name.
        /// </summary>
        protected virtual void RegisterColumns(SqlTable sourceTable, JoinExecutionContext executionContext, ColumnInfo[] columns)
        {
            bool fromQuery = sourceTable.GetQuery() != null;
            bool fromJoin = sourceTable.GetNestedJoin() != null;
            KeyValueMap<string, ItemList2<ColumnInfo>> byName = new KeyValueMap<string, ItemList2<ColumnInfo>>();
            ItemList2<SqlTable> sources;
            foreach (ColumnInfo column in columns)
            {
                string name = fromQuery ? column.GetColumnAlias() : fromJoin ? column.GetColumnAlias() + "::" + column.GetTableAlias() : column.GetColumnName();
                ItemList2<ColumnInfo> named = new ItemList2<ColumnInfo>();
                named.Add(column);
                byName.x(name.ToLower(), named);
            }
            sources = SelectBinder.GetSourceTables(sourceTable);
            executionContext.X(fromQuery, fromJoin, sources, byName, columns, outerColumnCount);
        }

        /// <summary>
        /// Subclass hook; returning false stops ShouldReopen from reopening the source.
        /// </summary>
        protected virtual bool CanFetch()
        {
            return true;
        }

        /// <summary>
        /// Subclass hook run before every fetch attempt in SetFiltered.
        /// </summary>
        protected virtual void ResetState()
        {
        }

        /// <summary>
        /// Subclass hook; returning false makes SetFiltered fetch again with reset set.
        /// </summary>
        protected virtual bool ShouldContinue(ItemList2<IRowList> fetched)
        {
            return true;
        }

        static JoinCursorBase()
        {
        }

        /// <summary>
        /// Tunes how many pages each FillBuffer pass requests from the measured time per row of the
        /// previous cycles. The two-slot arrays hold the previous value in slot 0 and the current
        /// one in slot 1.
        /// </summary>
        private sealed class PageSizeEstimator
        {
            private long[] ticks;
            private float[] timePerRow;
            private float[] timeDelta;
            private float trend;
            private int step;
            private int newPages;
            private int treatedRows;
            private int rowDelta;
            private int tableId;
            private int cycle;

            private float GetTimePerRow()
            {
                return timePerRow[1];
            }

            private float GetTimeDelta()
            {
                return timeDelta[1];
            }

            private float GetTrend()
            {
                return trend;
            }

            /// <summary>
            /// Stamps the start time of a fill cycle; UpdateTiming measures from this stamp.
            /// </summary>
            public void StartCycle(int pages)
            {
                ticks[1] = DateTime.Now.Ticks;
                cycle++;
                newPages = pages;
            }

            public void SetNewPages(int pages)
            {
                newPages = pages;
            }

            /// <summary>
            /// Shifts current values to the previous slot and recomputes them. Time per row is
            /// ticks since the cycle start divided by treatedRows; the change in time per row is
            /// divided by rowDelta. A zero divisor is replaced by 1000000. The trend is the change
            /// of that delta, negated when the row count fell.
            /// </summary>
            public void UpdateTiming()
            {
                ticks[0] = ticks[1];
                ticks[1] = DateTime.Now.Ticks;
                timePerRow[0] = timePerRow[1];
                timePerRow[1] = (float)(ticks[1] - ticks[0]) / (float)(treatedRows == 0 ? 1000000 : treatedRows);
                timeDelta[0] = timeDelta[1];
                timeDelta[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);
                trend = (timeDelta[1] - timeDelta[0]) * (rowDelta >= 0 ? 1 : -1);
            }

            public void SetTreatedRows(int rows)
            {
                rowDelta = rows - treatedRows;
                treatedRows = rows;
            }

            /// <summary>
            /// Adjusts the last page count. It grows by twice step when the trend is negative, or
            /// positive while the delta is negative. It shrinks by step when both are positive and
            /// pages exceed step. With step 2 and 5 pages, a negative trend gives 9 and a positive
            /// trend with positive delta gives 3. The numbers are printed when DataAccessBase3.F is
            /// set.
            /// </summary>
            public int ComputeNewPages()
            {
                int pages = newPages;
                float delta = GetTimeDelta();
                float currentTrend = GetTrend();
                if (currentTrend < 0f || currentTrend > 0f && delta < 0f)
                {
                    pages += step * 2;
                }
                else if (currentTrend > 0f && delta > 0f && pages > step)
                {
                    pages -= step;
                }
                if (DataAccessBase3.F)
                {
                    string message = string.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", new object[] { tableId, cycle, GetTimePerRow(), treatedRows, pages });
                    Console.Out.WriteLine("Joining:" + message);
                }
                return pages;
            }

            public PageSizeEstimator()
            {
                ticks = new long[2];
                timePerRow = new float[2];
                timeDelta = new float[2];
                step = DefaultStep;
                tableId = ++tableCounter;
            }

            private static int DefaultStep = 2;
        }

        /// <summary>
        /// Answers statistics lookups by table name for this table and forwards other names to the
        /// next counter in the chain, returning -1 when none remains. Row count, elapsed time,
        /// direct reads and buffered reads come from the Int32, Int64, Short and Byte lookups in
        /// that order. Each matching lookup first stops the clock.
        /// </summary>
        private sealed class TableRowCounter : ILengthResolver
        {
            private ILengthResolver next;
            private string tableName;
            private int rowCount;
            private long elapsed;
            private int readCount;
            private int bufferedReadCount;
            private bool finished;

            public TableRowCounter(SqlTable table)
            {
                tableName = table.GetFullName().ToLower();
            }

            private void Finish()
            {
                MarkRow(null);
            }

            public int GetInt32Length(string name)
            {
                if (!SqlNames.NamesEqual(name, tableName))
                {
                    if (next != null)
                    {
                        return next.GetInt32Length(name);
                    }
                    return -1;
                }
                Finish();
                return rowCount;
            }

            public long GetInt64Length(string name)
            {
                if (!SqlNames.NamesEqual(name, tableName))
                {
                    if (next != null)
                    {
                        return next.GetInt64Length(name);
                    }
                    return -1L;
                }
                Finish();
                return elapsed;
            }

            public int GetShortLength(string name)
            {
                if (!SqlNames.NamesEqual(name, tableName))
                {
                    if (next != null)
                    {
                        return next.GetShortLength(name);
                    }
                    return -1;
                }
                Finish();
                return readCount;
            }

            public int GetByteLength(string name)
            {
                if (!SqlNames.NamesEqual(name, tableName))
                {
                    if (next != null)
                    {
                        return next.GetByteLength(name);
                    }
                    return -1;
                }
                Finish();
                return bufferedReadCount;
            }

            public void SetNextWatcher(ILengthResolver resolver)
            {
                next = resolver;
            }

            /// <summary>
            /// Stamps the start time while readCount is still zero, then counts the read as
            /// buffered or direct.
            /// </summary>
            public void MarkRead(bool buffered)
            {
                if (readCount == 0)
                {
                    elapsed = Clock.Y();
                }
                if (buffered)
                {
                    bufferedReadCount++;
                    return;
                }
                readCount++;
            }

            /// <summary>
            /// Counts each non-null row. The first null, at end of data or from Finish, turns
            /// elapsed from a start stamp into a duration exactly once.
            /// </summary>
            public void MarkRow(IRowList row)
            {
                if (row != null)
                {
                    rowCount++;
                    return;
                }
                if (!finished)
                {
                    elapsed = Clock.Y() - elapsed;
                    finished = true;
                }
            }
        }
    }
}
