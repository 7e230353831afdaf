/*
 * Runs one table of a join chain as a cursor. Each instance owns an open result from a subclass,
 * reads its rows, combines them with rows from the cursor before it, tests the join condition and
 * hands matches to the next cursor through ExecuteJoin. The root cursor (JoinType.NONE) drives a
 * page: TryFetchPage calls ExecuteJoin, which scans the root table, pushes each row down the
 * chain, projects the joined rows through the query's select nodes, then flushes aggregation
 * entries and groups. Non-root cursors, except cross-apply tables, read their right side in blocks
 * into a KeyedRowBuffer; TryAdvance steps those blocks from the innermost cursor outward, and the
 * root rescans its table for each block combination. Initialize reads the limit, offset and next
 * cursor, so SetPaging and SetNextCursor take effect in it only if called first.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
   /// <summary>
   /// TResult is the open result a subclass works with; a result that also implements IPageResult
   /// enables paging, cache sizing and page queries.
   /// </summary>
   internal abstract class JoinCursor<TResult> : IJoinResult, IJoinCursor, IPagedCursor {
      /// <summary>
      /// Sequence number used to build the row handed to FetchRow on each unbuffered read;
      /// ResetRight sets it back to zero, so the first read after a reset uses 1.
      /// </summary>
      private int fetchSequence;
      /// <summary>
      /// Position given to each projected row copy when no aggregation map is in use; ExecuteJoin
      /// resets it when a page fetch restarts.
      /// </summary>
      private int rowSequence;
      /// <summary>
      /// Open result from CreateResult; ReleasePage sets it back to the default value of TResult.
      /// </summary>
      private TResult result;
      private SqlTable table;
      /// <summary>
      /// NONE marks the root cursor, which drives the scan; the other values decide how matches and
      /// unmatched rows are handled.
      /// </summary>
      private JoinType joinType;
      /// <summary>
      /// Grouped select node whose alias names this table; when it is null, MatchRows pairs every
      /// right row with the left row.
      /// </summary>
      private ICondition joinCondition;
      /// <summary>
      /// Hashes of left rows that matched at least once, and below, of right rows that matched;
      /// PrepareOuterTracking creates them only for the join types that need them.
      /// </summary>
      private Dictionary<int, Object> matchedLeft;
      private Dictionary<int, Object> matchedRight;
      /// <summary>
      /// Left rows not matched so far, bucketed by hash. A later match removes a row, so a row
      /// stays here only if no block ever matched it.
      /// </summary>
      private RowIndex unmatchedLeft;
      /// <summary>
      /// Rows per batch when the right side is not paged; 100 by default until SetPaging replaces
      /// it.
      /// </summary>
      private int blockSize;
      /// <summary>
      /// Page size checked by IsPageFull; unlimited lifts that cap when aggregation has no
      /// deterministic keyed node.
      /// </summary>
      private int maxRows;
      private bool unlimited;
      /// <summary>
      /// Set by PrepareAggregation when a LIMIT can be satisfied by the first distinct keys, which
      /// lets DrainPending end the scan early.
      /// </summary>
      private bool canStream;
      /// <summary>
      /// Whether the current TryFetchPage call restarts the result from its beginning.
      /// </summary>
      private bool fromStart;
      /// <summary>
      /// True when any correlated select node reports IsComplete; this routes FlushPending through
      /// its per-entry resolve path.
      /// </summary>
      private bool handlersComplete;
      /// <summary>
      /// Set when the last scan stopped for the limit or a full page rather than running out of
      /// rows. It keeps the next ExecuteJoin from restarting the root table and holds flagged
      /// pending entries back in FlushPending.
      /// </summary>
      private bool stoppedEarly;
      /// <summary>
      /// True after OpenResult opened an unfiltered result and before any row was read, so
      /// NeedsReload can skip reopening it.
      /// </summary>
      private bool resultFresh;
      private JoinPlan joinPlan;
      /// <summary>
      /// Columns of this table; outerColumns below holds the columns of every cursor before it.
      /// </summary>
      private ColumnInfo[] columns;
      private ColumnInfo[] outerColumns;
      /// <summary>
      /// The query's select nodes. The first columnCount are visible output columns; those after
      /// them are filters, join conditions and keyed or windowed nodes.
      /// </summary>
      private ItemList<ICondition> selectNodes;
      /// <summary>
      /// First index node and the others. The values of the others are appended after the key
      /// values and stripped again in FlushPending.
      /// </summary>
      private ICondition indexHead;
      private ItemList<ICondition> indexTail;
      /// <summary>
      /// First key node, which computes the group in ApplyGrouping; keyTail values are appended
      /// right after the visible columns and removed before grouping.
      /// </summary>
      private ICondition keyHead;
      private ItemList<ICondition> keyTail;
      /// <summary>
      /// -1 until Initialize sets it to the context depth at the root.
      /// </summary>
      private int columnCount;
      /// <summary>
      /// Number of this table's columns, and below, the number of columns from the cursors before
      /// it, which is also the count of nulls put ahead of unmatched right rows.
      /// </summary>
      private int ownColumnCount;
      private int leftColumnCount;
      /// <summary>
      /// One list reused for every page. ExecuteJoin clears and returns it, so a caller's reference
      /// sees the next call's rows.
      /// </summary>
      private ItemList<IRow> resultRows;
      /// <summary>
      /// Cursor for the next table in the chain; null at the end.
      /// </summary>
      private IJoinCursor nextCursor;
      /// <summary>
      /// Aggregation entries keyed by value chains. It exists only when PrepareAggregation finds
      /// correlated, keyed or windowed nodes, or index-only filtering.
      /// </summary>
      private IHint pending;
      /// <summary>
      /// Rows grouped by the key head's value; created only when a key head exists.
      /// </summary>
      private IRowIndex<RowKey, IRow> groupedRows;
      /// <summary>
      /// Cached result of GetColumnMetadata.
      /// </summary>
      private ColumnInfo[] columnMetadata;
      /// <summary>
      /// Current block of right rows. While it is non-null, NextRow reads from it instead of the
      /// result.
      /// </summary>
      private KeyedRowBuffer buffer;
      /// <summary>
      /// Whether every cursor after the root can rewind its buffers; set at the root in Initialize.
      /// </summary>
      private bool nextCanRewind;
      /// <summary>
      /// Set when empty input must still yield one row; FlushPending clears it after its first
      /// pass.
      /// </summary>
      private bool emitOnEmpty;
      /// <summary>
      /// Rows still allowed under LIMIT plus OFFSET. int.MaxValue means no limit, and 0 stops all
      /// emission.
      /// </summary>
      private int remaining;
      /// <summary>
      /// -1 means unset for both limit and offset.
      /// </summary>
      private int limit;
      private int offset;
      /// <summary>
      /// Checked inside scan loops; TryFetchPage catches GuardTrippedException and reports no rows.
      /// </summary>
      private ReentryGuard guard;
      private JoinTimer timer;
      private TableStatistics statistics;
      private IQueryContext context;
      /// <summary>
      /// Value stored in the hash dictionaries, where only the keys matter.
      /// </summary>
      static private readonly Object Marker = new Object();
      /// <summary>
      /// Shared counter that numbers JoinTimer instances for trace output.
      /// </summary>
      static private int timerCount = 0;

      protected abstract ColumnInfo[] BuildColumns(TResult openResult, IQueryContext queryContext);
      protected abstract void ReleaseResult(TResult openResult);
      /// <summary>
      /// mode carries the fetch flags chosen in OpenResult; left is the current outer row, or null
      /// for the initial open.
      /// </summary>
      protected abstract TResult CreateResult(IQueryContext queryContext, SqlTable source, ColumnInfo[] leftColumns, IRow left, int mode);
      protected abstract void DisposeResult(TResult openResult);
      /// <summary>
      /// A null return is treated as the end of the data by every caller's loop.
      /// </summary>
      protected abstract IRow FetchRow(TResult openResult, IRow row);
      protected abstract int GetPageCount(TResult openResult);
      protected abstract int GetPageNumber(TResult openResult);
      protected abstract void AttachPageWatcher(TResult openResult, INextPageWatcher watcher);

      /// <summary>
      /// The timer is created only for buffered joins, the only cursors that reach FillBuffer.
      /// Statistics are labelled with the table's full name.
      /// </summary>
      protected JoinCursor(SqlTable joinTable, JoinType type, ReentryGuard reentryGuard) {
         blockSize = 100;
         indexTail = new ItemList<ICondition>();
         keyTail = new ItemList<ICondition>();
         columnCount = -1;
         resultRows = new ItemList<IRow>();
         remaining = int.MaxValue;
         limit = -1;
         offset = -1;
         unlimited = false;
         table = joinTable;
         joinType = type;
         if (IsBufferedJoin()) {
            timer = new JoinTimer();
         }
         statistics = new TableStatistics(joinTable);
         guard = reentryGuard;
      }
      private bool LimitReached() {
         return remaining == 0;
      }
      /// <summary>
      /// Counts one row against the limit at the stage where rows become final. Project passes
      /// true, true and counts only when neither a pending map nor a grouping map exists.
      /// FlushPending counts unless grouping follows. ApplyGrouping passes keyed false and counts
      /// whenever rows remain.
      /// </summary>
      private void ConsumeLimit(bool grouped, bool keyed) {
         if (pending != null && grouped)
            return;
         if (groupedRows != null && keyed)
            return;
         if (remaining > 0)
            remaining--;
      }
      /// <summary>
      /// Ends the scan early under LIMIT. Once canStream is set and the pending map holds exactly
      /// limit keys, its entries are numbered 1, 2, … in map order and moved to a new list, and the
      /// map is cleared. With LIMIT 3, the third distinct key triggers this, and remaining drops to
      /// 0, which stops further reading.
      /// </summary>
      private ItemList<IRow> DrainPending() {
         if (!canStream) {
            return null;
         }
         if (pending.GetKeys().Count != limit) {
            return null;
         }
         ItemList<IRow> drained = new ItemList<IRow>();
         int index = 0;
         foreach (IPendingRow entry in pending.GetValues()) {
            entry.SetMaximum(index = index + 1);
            drained.Add(entry);
         }
         pending.Clear();
         remaining = 0;
         return drained;
      }
      /// <summary>
      /// With unlimited set, the threshold is int.MaxValue, so the page never counts as full and
      /// the scan runs to its end.
      /// </summary>
      private bool IsPageFull() {
         return GetResultRows().Size() >= (unlimited ? int.MaxValue : maxRows);
      }
      /// <summary>
      /// For the root cursor (NONE), this wraps the single row the caller read and returns null at
      /// the end of the table. Otherwise it reads every remaining right row, pairs each with left,
      /// keeps the pairs whose join condition evaluates to True and records them for outer-join
      /// tracking.
      /// </summary>
      private ItemList<IRow> MatchRows(IRow left, IRow right) {
         Assertions.Assert(joinType == JoinType.NONE || left != null);
         if (joinType == JoinType.NONE) {
            if (right == null) {
               return null;
            }
            ItemList<IRow> single = new ItemList<IRow>();
            single.Add(right);
            return single;
         }
         ItemList<IRow> matched = new ItemList<IRow>();
         // The loop consumes the right side until NextRow returns null, so each left row sees the
         // whole right side, or the whole current buffer, after ResetRight.
         for (; right != null; right = NextRow()) {
            guard.ThrowIfTripped();
            IRow combined = CombineRows(left, right);
            // Without a join condition every pair is kept, which gives a cross product.
            if (joinCondition == null || joinCondition.ResolveResultType(combined).Equals((Object) BooleanConstant.True)) {
               matched.Add(combined);
               RecordMatch(left, right);
            }
         }
         // A left row with no partner here is only a candidate. RecordUnmatchedLeft ignores it if
         // it matched before, and a later match removes it.
         if (matched.Size() == 0) {
            RecordUnmatchedLeft(left);
         }
         // An anti join forwards nothing, although its matches were still recorded. Its output
         // comes later from the unmatched left rows in CollectAllRows.
         if (joinType == JoinType.LEFT_ANTI) {
            matched.Clear();
         }
         return matched;
      }
      /// <summary>
      /// Builds a joined row from GetNested of the present side and pads the missing side with
      /// nulls. With 3 left columns and ownColumnCount 2, a left row alone gives its 3 values plus
      /// 2 nulls. A right row alone with leftColumnCount 3 gives 3 nulls prepended to its 2 values.
      /// </summary>
      private IRow CombineRows(IRow left, IRow right) {
         if (right == null) {
            left = left.GetNested();
            for (int i = 0; i < ownColumnCount; i++) {
               left.AddItem(LiteralValue.NullValue);
            }
         } else if (left == null) {
            left = right.GetNested();
            for (int i = 0; i < leftColumnCount; i++) {
               left.Prepend(LiteralValue.NullValue);
            }
         } else {
            left = left.GetNested();
            left.AddRange(right);
         }
         return left;
      }
      /// <summary>
      /// Prepares the right side to be read again for a new left row. A buffered cursor hands the
      /// left row to the buffer and returns. Otherwise the result is reopened when NeedsReload asks
      /// for it, DisposeResult is called and the fetch sequence restarts.
      /// </summary>
      private void ResetRight(IRow left) {
         try {
            bool buffered = buffer != null;
            // Statistics count buffered (cached) fetches apart from real ones.
            statistics.RecordFetch(buffered);
            if (buffered) {
               buffer.Release(left);
               return;
            }
            // The join filter is added to the context before OpenResult, which passes the context
            // to CreateResult.
            if (NeedsReload()) {
               ApplyJoinFilter();
               OpenResult(false, left);
            }
            DisposeResult(result);
            fetchSequence = 0;
         } catch (Exception) {
            throw;
         }
      }
      /// <summary>
      /// Reads the next right row from the buffer when one is installed, else from the result. A
      /// null row from the result also stops the statistics clock.
      /// </summary>
      private IRow NextRow() {
         try {
            if (buffer != null)
               return buffer.Next();
            // Once a row has been read the result is no longer fresh, so the next ResetRight may
            // rewind or reopen it.
            resultFresh = false;
            IRow row = FetchRow(result, new TypeList(fetchSequence = fetchSequence + 1));
            statistics.RecordRow(row);
            return row;
         } catch (Exception) {
            throw;
         }
      }
      private bool SupportsPaging() {
         return result is IPageResult && ((IPageResult) (object) result).IsPagingSupport();
      }
      /// <summary>
      /// A result that OpenResult just opened and nobody has read needs no reload. A paged result
      /// is reused when it can move back to its first page, and any other result is reopened.
      /// </summary>
      private bool NeedsReload() {
         if (resultFresh)
            return false;
         if (!SupportsPaging()) {
            return true;
         }
         return !((IPageResult) (object) result).MoveToFirstPage();
      }
      /// <summary>
      /// Pages per block for FillBuffer: the paged result's cache size when it is positive, else 1.
      /// </summary>
      private int GetCacheSize() {
         if (SupportsPaging()) {
            int size = ((IPageResult) (object) result).GetCacheSize();
            if (size > 0) {
               return size;
            }
         }
         return 1;
      }
      private void SetCacheSize(int size) {
         if (SupportsPaging()) {
            ((IPageResult) (object) result).SetCacheSize(size);
         }
      }
      /// <summary>
      /// Returns -1 for results without paging; FillBuffer tests paged first and ignores the page
      /// value in that case.
      /// </summary>
      private int QueryPageCount() {
         try {
            if (!SupportsPaging()) {
               return -1;
            }
            return GetPageCount(result);
         } catch (Exception) {
            throw;
         }
      }
      private int QueryPageNumber() {
         try {
            if (!SupportsPaging()) {
               return -1;
            }
            return GetPageNumber(result);
         } catch (Exception) {
            throw;
         }
      }
      /// <summary>
      /// Gets the joined rows for one left row, or at the root for one row of this table. It
      /// optionally resets the right side, matches, then pushes non-empty matches through the next
      /// cursor, so the list holds rows spanning every table to the end of the chain. A null result
      /// from the root means its table is exhausted.
      /// </summary>
      private ItemList<IRow> FetchJoined(IRow left, bool reset) {
         if (reset) {
            ResetRight(left);
         }
         IRow right = NextRow();
         ItemList<IRow> matched = MatchRows(left, right);
         if (matched == null || matched.Size() == 0) {
            return matched;
         }
         ItemList<IRow> joined = new ItemList<IRow>();
         joined.AddAll(nextCursor == null ? matched : nextCursor.ExecuteJoin(matched));
         return joined;
      }
      /// <summary>
      /// Applies the select nodes to joined rows. It filters them, folds them into pending
      /// aggregation entries, or makes numbered copies holding the evaluated output columns. It
      /// returns early with the drained entries when DrainPending fires.
      /// </summary>
      private ItemList<IRow> Project(ItemList<IRow> source, bool emptyGroup) {
         // Without select nodes, the joined rows are the output as they stand.
         if (selectNodes.Count == 0) {
            return source;
         }
         ItemList<IRow> projected = new ItemList<IRow>();
         using (ItemEnumerator2<IRow> rows = source.Iterator()) {
            while (rows.MoveNext()) {
               IRow row = rows.Current;
               if (LimitReached()) {
                  break;
               }
               IValueChain key = null;
               bool accepted = true;
               BooleanConstant state;
               // Walks the hidden nodes after the first columnCount, from the end. Grouped nodes
               // are join conditions and are skipped. Keyed or windowed nodes yield the entry key.
               // Any other node must be a boolean filter. emptyGroup lets the synthetic empty row
               // pass every filter.
               for (int idx = selectNodes.Count - 1; idx >= columnCount && accepted; idx--) {
                  ICondition node = selectNodes[idx];
                  if (node.IsGrouped()) {
                     continue;
                  }
                  IComparableValue value = node.ResolveResultType(row);
                  if (node.IsOuterJoined() || node.IsWindowed()) {
                     key = (IValueChain) value;
                     node.ApplyHint(pending);
                  } else {
                     Assertions.Assert(value is BooleanConstant);
                     accepted = emptyGroup || value.Equals((Object) BooleanConstant.True);
                  }
               }
               if (!accepted) {
                  continue;
               }
               // Repeats for the same row while EvaluateRow returns True. That happens only when a
               // JoinPredicate among the visible columns yields something other than a MatchValue.
               do {
                  IRow target = null;
                  ItemList<Object[]> chain = null;
                  bool created = false;
                  bool done;
                  // With aggregation, the row's values go into a new flagged entry offered to the
                  // map through AddIfAbsent. There is one entry under a null key, or one per link
                  // of the key chain. With no link there is no target, and the row is dropped.
                  if (pending != null) {
                     if (key == null) {
                        IPendingRow entry = new FlaggedRow(row.GetMinimum(), true, key);
                        pending.AddIfAbsent(key, entry);
                        target = entry;
                     } else {
                        IValueChain link = key.Next(true);
                        while (link != null) {
                           if (chain == null) {
                              chain = new ItemList<Object[]>();
                           }
                           IPendingRow entry = new FlaggedRow(row.GetMinimum(), true, link);
                           pending.AddIfAbsent(link, entry);
                           chain.Add(new Object[] { link, entry });
                           target = entry;
                           link = key.Next(false);
                        }
                     }
                     if (target == null) {
                        break;
                     }
                  } else {
                     // Without aggregation, the row becomes a new TypeList numbered by
                     // rowSequence. It is added to the output only if evaluation does not return
                     // Unknown.
                     TypeList copy = new TypeList(row.GetMinimum());
                     copy.SetMaximum(rowSequence = rowSequence + 1);
                     target = copy;
                     created = true;
                  }
                  done = false;
                  // Unknown from the visible columns abandons this row and ends the loop.
                  if (key == null || chain == null) {
                     state = EvaluateRow(row, target, key, emptyGroup);
                     if ((object) state == (object) BooleanConstant.Unknown) {
                        done = true;
                     } else if (created) {
                        projected.Add(target);
                     }
                  } else {
                     state = BooleanConstant.False;
                     done = true;
                     using (ItemEnumerator2<Object[]> pairs = chain.Iterator()) {
                        while (pairs.MoveNext()) {
                           Object[] pair = pairs.Current;
                           BooleanConstant pairState;
                           do {
                              key = (IValueChain) pair[0];
                              target = (IPendingRow) pair[1];
                              pairState = EvaluateRow(row, target, key, emptyGroup);
                              done = done && (object) state == (object) BooleanConstant.Unknown;
                           } while ((object) pairState == (object) BooleanConstant.True);
                        }
                     }
                  }
                  if (done) {
                     break;
                  }
                  // Counts the row against the limit only when no aggregation or grouping stage
                  // will count it later.
                  ConsumeLimit(true, true);
                  ItemList<IRow> drained = DrainPending();
                  if (drained != null) {
                     return drained;
                  }
               } while ((object) state == (object) BooleanConstant.True);
            }
         }
         return projected;
      }
      /// <summary>
      /// Appends values to target in a fixed layout: the columnCount visible values, then the
      /// keyTail values, then the indexTail values. FlushPending strips the index values from the
      /// end, and ApplyGrouping strips the key values after them. Unknown from the visible columns
      /// returns before the tails are added.
      /// </summary>
      private BooleanConstant EvaluateRow(IRow source, IRow target, IValueChain key, bool emptyGroup) {
         BooleanConstant state = EvaluateNodes(source, target, selectNodes, columnCount, 0, pending, key, emptyGroup);
         if ((object) state == (object) BooleanConstant.Unknown) {
            return state;
         }
         EvaluateNodes(source, target, keyTail, keyTail.Size(), columnCount, pending, key, emptyGroup);
         EvaluateNodes(source, target, indexTail, indexTail.Size(), columnCount + keyTail.Size(), pending, key, emptyGroup);
         return state;
      }
      /// <summary>
      /// Evaluates count nodes against source and appends each value to target. A correlated node
      /// first receives the pending value for key at its absolute position i + position. The
      /// returned state reflects the last JoinPredicate seen, or False when there is none.
      /// </summary>
      private BooleanConstant EvaluateNodes(IRow source, IRow target, ItemList<ICondition> nodes, int count, int position, IHint hint, IValueChain key, bool emptyGroup) {
         BooleanConstant state = BooleanConstant.False;
         for (int i = 0; i < count; i++) {
            ICondition node = nodes[i];
            if (node.IsCorrelated()) {
               ((IResultHandler) node).Handle(hint.GetValue(key), i + position, emptyGroup);
            }
            IComparableValue value = node.ResolveResultType(source);
            if (node is JoinPredicate) {
               state = value is MatchValue ? BooleanConstant.Unknown : BooleanConstant.True;
            }
            target.AddItem(value);
         }
         return state;
      }
      /// <summary>
      /// Only this cursor applies limit and offset. Later cursors get -1 for both but share the
      /// page size and block size. maxRows must be at least 10.
      /// </summary>
      public void SetPaging(int rowLimit, int rowOffset, int pageRows, int pageBlockSize) {
         limit = rowLimit;
         offset = rowOffset;
         maxRows = pageRows;
         blockSize = pageBlockSize;
         Assertions.Assert(maxRows >= 10);
         if (nextCursor != null) {
            nextCursor.SetPaging(-1, -1, pageRows, pageBlockSize);
         }
      }
      /// <summary>
      /// At the root (NONE), this runs a full page: scan, project, flush aggregates, then group.
      /// Other cursors join each incoming left row against their right side. The returned list is
      /// resultRows, which is cleared on entry.
      /// </summary>
      public ItemList<IRow> ExecuteJoin(ItemList<IRow> leftRows) {
         resultRows.Clear();
         if (fromStart) {
            rowSequence = 0;
         }
         // With the limit used up, an empty list is returned without reading anything.
         if (LimitReached()) {
            return GetResultRows();
         }
         if (joinType == JoinType.NONE) {
            bool start = fromStart;
            // Unless the previous call stopped mid-scan, the chain's buffers are first rewound on
            // a restart or moved to their next block. The result decides whether the root table is
            // read again from its start.
            if (nextCanRewind && !stoppedEarly) {
               start = TryAdvance(fromStart);
            }
            do {
               stoppedEarly = false;
               // Scans the root table in batches, each joined through the chain and projected,
               // until the table ends or the limit or page size stops it. Then, while the chain
               // can rewind and room remains, it moves the inner buffers to their next block and
               // rescans.
               do {
                  for (ItemList<IRow> batch = FetchJoined(null, start); batch != null; batch = FetchJoined(null, false)) {
                     guard.ThrowIfTripped();
                     GetResultRows().AddAll(Project(batch, false));
                     if (LimitReached() || (!IsBufferedJoin() && IsPageFull())) {
                        stoppedEarly = true;
                        break;
                     }
                  }
                  start = !stoppedEarly;
               } while (nextCanRewind && (!IsPageFull() && !LimitReached() && TryAdvance(false)));
               // When the scans produced no rows, the null-padded leftovers of outer and anti
               // joins are projected instead.
               if (GetResultRows().Size() == 0) {
                  GetResultRows().AddAll(Project(CollectAllRows(), false));
               }
            } while (!FlushPending(!stoppedEarly));
            // Grouping runs after aggregation entries have been flushed, on the rows now in the
            // page.
            ApplyGrouping();
         } else {
            // Each left row resets the right side, so every left row is matched against all right
            // rows or the whole current block.
            using (ItemEnumerator2<IRow> rows = leftRows.Iterator()) {
               while (rows.MoveNext()) {
                  IRow left = rows.Current;
                  GetResultRows().AddAll(FetchJoined(left, true));
               }
            }
         }
         return GetResultRows();
      }
      /// <summary>
      /// Returns the rows that only outer or anti joins produce. These are left rows that never
      /// matched, padded with nulls for this table, and right rows that never matched, with nulls
      /// put ahead for the left columns. With a next cursor, these rows are joined further and its
      /// own leftovers are appended. Tracking state is dropped, so each leftover is returned once.
      /// </summary>
      public ItemList<IRow> CollectAllRows() {
         ItemList<IRow> rows = new ItemList<IRow>();
         rows.AddAll(CollectUnmatchedLeft());
         rows.AddAll(CollectUnmatchedRight());
         if (nextCursor != null) {
            ItemList<IRow> joined = new ItemList<IRow>();
            if (rows.Size() > 0) {
               // When this cursor is buffered, the next cursor is stepped through all its blocks
               // so the leftovers meet every block.
               bool rewind = IsBufferedJoin() && nextCursor.TryAdvance(true);
               do {
                  joined.AddAll(nextCursor.ExecuteJoin(rows));
               } while (rewind && nextCursor.TryAdvance(false));
            }
            joined.AddAll(nextCursor.CollectAllRows());
            rows = joined;
         }
         return rows;
      }
      /// <summary>
      /// Pads a row with one null per column of this table and of every later cursor. For example,
      /// 2 own columns and a next cursor with 3 add 5 values.
      /// </summary>
      public IRow AppendNullColumns(IRow row) {
         for (int idx = 0; idx < ownColumnCount; idx++) {
            row.AddItem(new DataValue2(null));
         }
         if (nextCursor != null) {
            return nextCursor.AppendNullColumns(row);
         }
         return row;
      }
      /// <summary>
      /// Classifies the select nodes and sets up aggregation. It counts correlated handlers, keyed
      /// (outer-joined) nodes split into deterministic and others, and windowed nodes. It then
      /// assigns positions to the key and index tail nodes and decides pending, canStream,
      /// unlimited and emitOnEmpty.
      /// </summary>
      private void PrepareAggregation() {
         int handlerCount = 0;
         int keyedCount = 0;
         int deterministicCount = 0;
         int windowedCount = 0;
         bool indexOnly;
         ICondition keyedNode = null;
         int position;
         ItemEnumerator2<ICondition> nodes = selectNodes.Iterator();
         try {
            while (nodes.MoveNext()) {
               ICondition node = nodes.Current;
               node.Visit(context);
               if (node.IsCorrelated()) {
                  handlerCount++;
                  handlersComplete = handlersComplete || ((IResultHandler) node).IsComplete();
               }
               if (node.IsOuterJoined()) {
                  keyedCount++;
                  if (node.IsDeterministic()) {
                     deterministicCount++;
                  } else {
                     keyedNode = node;
                  }
               }
               if (node.IsWindowed()) {
                  windowedCount++;
               }
            }
         } finally {
            if (nodes != null) {
               ((IDisposable) nodes).Dispose();
            }
         }
         // Tail positions continue after the visible columns, keys first and indexes after them,
         // matching the layout EvaluateRow builds.
         position = columnCount;
         if (keyHead != null) {
            groupedRows = new ComparerBackedMap<RowKey, IRow>(context.GetOptions());
            nodes = keyTail.Iterator();
            try {
               while (nodes.MoveNext()) {
                  nodes.Current.SetPosition(position++);
               }
            } finally {
               if (nodes != null) {
                  ((IDisposable) nodes).Dispose();
               }
            }
            keyHead.Visit(context);
         }
         if (indexHead != null) {
            nodes = indexTail.Iterator();
            try {
               while (nodes.MoveNext()) {
                  ICondition node = nodes.Current;
                  node.SetPosition(position++);
                  if (node.IsCorrelated()) {
                     handlerCount++;
                  }
               }
            } finally {
               if (nodes != null) {
                  ((IDisposable) nodes).Dispose();
               }
            }
            indexHead.Visit(context);
         }
         // Index-only filtering still collects rows in the pending map, so the index head can be
         // tested per entry in FlushPending.
         indexOnly = handlerCount == 0 && keyedCount == 0 && indexHead != null;
         if ((handlerCount > 0 || keyedCount > 0 || windowedCount > 0) || indexOnly) {
            // Streaming under LIMIT needs only keyed nodes, a non-deterministic keyed node whose
            // terms cover every visible column, no index, and a chain of inner joins only.
            if (limit >= 0 && keyedCount > 0 && handlerCount == 0 && windowedCount == 0 && CoversAllColumns(keyedNode) && indexHead == null) {
               canStream = nextCursor == null || nextCursor.IsInnerChain();
            }
            // Without deterministic keyed nodes, the page size no longer ends the scan.
            // Deterministic keyed nodes combined with windowed nodes are rejected.
            unlimited = deterministicCount == 0;
            if (!unlimited && windowedCount > 0) {
               throw new Exception("ORDER BY cannot be used in this expression.");
            }
            pending = new NullKeyMap(context.GetOptions());
         }
         // Aggregates without keys, or index-only filtering, must yield a row even from empty
         // input.
         emitOnEmpty = (handlerCount > 0 && keyedCount == 0) || indexOnly;
      }
      private void PrepareOuterTracking() {
         // The right side is tracked only for RIGHT and FULL. The left side is tracked for NONE,
         // LEFT, FULL and LEFT_ANTI, where unmatched left rows are emitted later.
         if (joinType == JoinType.RIGHT || joinType == JoinType.FULL) {
            matchedRight = new Dictionary<int, Object>();
         }
         if (joinType == JoinType.NONE || joinType == JoinType.LEFT || joinType == JoinType.FULL || joinType == JoinType.LEFT_ANTI) {
            unmatchedLeft = new RowIndex();
            matchedLeft = new Dictionary<int, Object>();
         }
      }
      /// <summary>
      /// Gives the row its 1-based position on the page and counts it against the limit.
      /// </summary>
      private void EmitRow(IRow row, int index, bool keyed) {
         row.SetMaximum(index);
         GetResultRows().Add(row);
         ConsumeLimit(false, keyed);
      }
      /// <summary>
      /// Moves finished aggregation entries into the page. It returns true when the caller may
      /// stop: flagged entries were included, the limit was hit, or at least one row was emitted.
      /// includeFlagged is false while the scan stopped early, so flagged entries wait for a later
      /// call.
      /// </summary>
      private bool FlushPending(bool includeFlagged) {
         // With nothing pending and emitOnEmpty set, one all-null row is projected with emptyGroup
         // true, which creates an entry. Otherwise there is nothing to flush.
         if (pending == null || pending.IsEmpty()) {
            if (!emitOnEmpty) {
               return true;
            }
            IRow empty = AppendNullColumns(new TypeList(0));
            ItemList<IRow> single = new ItemList<IRow>();
            single.Add(empty);
            Project(single, true);
         }
         emitOnEmpty = false;
         // Raw joined rows added during the scan are dropped; from here on, the page holds only
         // flushed entries.
         GetResultRows().Clear();
         ItemList<IValueChain> keys = new ItemList<IValueChain>();
         int index = 0;
         try {
            // Short path taken when there are no completed handlers, no index and no key: entries
            // are emitted as they are.
            if (!handlersComplete && indexHead == null && keyHead == null) {
               foreach (IPendingRow entry in pending.GetValues()) {
                  if (entry.IsFlagged() && !includeFlagged) {
                     continue;
                  }
                  // Reaching the limit is treated as if flagged entries were included, so the
                  // caller stops.
                  if (LimitReached()) {
                     includeFlagged = true;
                     return true;
                  }
                  keys.Add(entry.GetKey());
                  EmitRow(entry, index = index + 1, true);
               }
               return includeFlagged || GetResultRows().Size() > 0;
            }
            foreach (IPendingRow entry in pending.GetValues()) {
               if (entry.IsFlagged() && !includeFlagged) {
                  continue;
               }
               if (LimitReached()) {
                  includeFlagged = true;
                  return true;
               }
               keys.Add(entry.GetKey());
               // Correlated visible nodes resolve their final value from the entry before it is
               // emitted.
               for (int i = 0; i < columnCount; i++) {
                  ICondition node = selectNodes[i];
                  if (node.IsCorrelated()) {
                     node.ResolveTypeWith(entry);
                  }
               }
               if (indexHead == null) {
                  EmitRow(entry, index = index + 1, true);
               } else if (indexHead.ResolveTypeWith(entry).Equals((Object) BooleanConstant.True)) {
                  // Removes the trailing indexTail values once the index head accepts the entry.
                  // An entry the index head rejects is not emitted, but its key is still recorded.
                  for (int count = indexTail.Size(), i = entry.Count - 1; i >= 0 && count > 0; i--, count--) {
                     entry.RemoveAt(i);
                  }
                  EmitRow(entry, index = index + 1, true);
               }
            }
            return includeFlagged || GetResultRows().Size() > 0;
         } finally {
            // Runs on every return. It passes the keys handled in this call, or null when flagged
            // entries were included.
            pending.RemoveKeys(!includeFlagged ? keys : null);
         }
      }
      /// <summary>
      /// Groups the page rows by the value the key head computes, removing each row's trailing
      /// keyTail values first. It then re-emits the map's values numbered from 1 until the limit is
      /// reached. The grouping map is emptied afterwards.
      /// </summary>
      private void ApplyGrouping() {
         if (keyHead == null) {
            return;
         }
         try {
            using (ItemEnumerator2<IRow> rows = GetResultRows().Iterator()) {
               while (rows.MoveNext()) {
                  IRow row = rows.Current;
                  ExpressionGroup group = (ExpressionGroup) keyHead.ResolveTypeWith(row);
                  for (int count = keyTail.Size(), i = row.Count - 1; i >= 0 && count > 0; i--, count--) {
                     row.RemoveAt(i);
                  }
                  groupedRows.Put(group, row);
               }
            }
            GetResultRows().Clear();
            int index = 0;
            foreach (IRow row in groupedRows.GetValues()) {
               if (LimitReached()) {
                  return;
               }
               EmitRow(row, index = index + 1, false);
            }
         } finally {
            groupedRows.Clear();
         }
      }
      /// <summary>
      /// Rows are identified by ComputeHash, so rows with equal hashes count as the same row for
      /// outer-join tracking.
      /// </summary>
      private void RecordMatch(IRow left, IRow right) {
         if (matchedRight != null) {
            int hash = right.ComputeHash();
            if (!matchedRight.ContainsKey(hash)) {
               matchedRight.Add(hash, Marker);
            }
         }
         if (matchedLeft != null) {
            int hash = left.ComputeHash();
            if (!matchedLeft.ContainsKey(hash)) {
               matchedLeft.Add(hash, Marker);
            }
            if (unmatchedLeft != null) {
               unmatchedLeft.Remove(hash);
            }
         }
      }
      /// <summary>
      /// Stores a left row that has found no match so far, unless its hash matched earlier.
      /// </summary>
      private void RecordUnmatchedLeft(IRow left) {
         if (unmatchedLeft == null) {
            return;
         }
         int hash = left.ComputeHash();
         if (matchedLeft.ContainsKey(hash)) {
            return;
         }
         unmatchedLeft.AddRowToBucket(hash, left);
      }
      /// <summary>
      /// Rescans this table to find rows whose hash never matched, and pads them with nulls for the
      /// left columns. The buffer is detached so ResetRight and NextRow read straight from the
      /// result, and it is restored afterwards. matchedRight is cleared, so these rows are produced
      /// once.
      /// </summary>
      private ItemList<IRow> CollectUnmatchedRight() {
         ItemList<IRow> rows = new ItemList<IRow>();
         if (matchedRight == null) {
            return rows;
         }
         KeyedRowBuffer saved = buffer;
         buffer = null;
         try {
            ResetRight(null);
            // A buffered cursor reads page by page with a one-page cache, continuing while the
            // result reports a page number above 0.
            if (saved != null) {
               SetCacheSize(1);
               QueryPageCount();
            }
            do {
               for (IRow row = NextRow(); row != null; row = NextRow()) {
                  if (matchedRight.ContainsKey(row.ComputeHash())) {
                     continue;
                  }
                  rows.Add(CombineRows(null, row));
               }
            } while (saved != null && QueryPageNumber() > 0);
         } finally {
            buffer = saved;
         }
         matchedRight = null;
         return rows;
      }
      /// <summary>
      /// Pads each remaining unmatched left row with nulls for this table, then clears the
      /// left-side tracking.
      /// </summary>
      private ItemList<IRow> CollectUnmatchedLeft() {
         ItemList<IRow> rows = new ItemList<IRow>();
         if (unmatchedLeft == null) {
            return rows;
         }
         using (ItemEnumerator2<IRow> items = unmatchedLeft.Flatten().Iterator()) {
            while (items.MoveNext()) {
               IRow left = items.Current;
               rows.Add(CombineRows(left, null));
            }
         }
         unmatchedLeft = null;
         matchedLeft = null;
         return rows;
      }
      public ItemList<IRow> GetResultRows() {
         return resultRows;
      }
      public IJoinResult AsJoinResult() {
         return this;
      }
      public int ResultCount() {
         return resultRows.Size();
      }
      /// <summary>
      /// Binds the cursor to a query. It opens the result, builds this table's column metadata,
      /// then initializes the next cursor with leftColumnCount plus ownColumnCount and the joined
      /// column array, so each cursor knows every column before it. The join condition is looked up
      /// last.
      /// </summary>
      public void Initialize(IQueryContext queryContext, int nextAliasIndex, ColumnInfo[] leftColumns) {
         Assertions.Assert(nextAliasIndex >= 0);
         context = queryContext;
         outerColumns = leftColumns;
         leftColumnCount = nextAliasIndex;
         context.SetLimit(limit, offset);
         OpenResult(true, null);
         Assertions.Assert(result != null);
         columns = LoadColumns();
         ownColumnCount = columns.Length;
         MapColumns();
         if (nextCursor != null) {
            ColumnInfo[] combined = null;
            // For example, 4 outer columns and 3 own columns give an array of 7, with the outer
            // columns first.
            int leftLength = outerColumns == null ? 0 : outerColumns.Length;
            int ownLength = columns.Length;
            combined = new ColumnInfo[leftLength + ownLength];
            for (int index = 0; index < leftLength; index++) {
               combined[index] = outerColumns[index];
            }
            for (int index = 0; index < ownLength; index++) {
               combined[leftLength + index] = columns[index];
            }
            nextCursor.Initialize(context, leftColumnCount + ownColumnCount, combined);
         }
         // Only the root evaluates select, index and key nodes; other cursors set up outer-join
         // tracking and a join plan.
         if (joinType == JoinType.NONE) {
            selectNodes = context.GetColumns();
            columnCount = context.GetDepth();
            indexHead = SplitFirst(context.GetIndexes(), indexTail);
            keyHead = SplitFirst(context.GetKeys(), keyTail);
            BindTableColumns(selectNodes);
            PrepareAggregation();
            nextCanRewind = nextCursor != null && nextCursor.CanRewind();
         } else {
            PrepareOuterTracking();
            joinPlan = context.CreateNode(table, leftColumnCount);
         }
         FindJoinCondition();
      }
      private bool CoversAllColumns(ICondition node) {
         if (node == null || !node.IsOuterJoined()) {
            return false;
         }
         HashSet<ChildNode> terms = new HashSet<ChildNode>();
         using (ItemEnumerator2<ChildNode> items = node.GetTerms().Iterator()) {
            while (items.MoveNext()) {
               ChildNode term = items.Current;
               terms.Add(term);
            }
         }
         for (int idx = 0; idx < columnCount; idx++) {
            if (SelectPlanner.FindUngroupedNode(selectNodes.Get(idx), terms, context) != null) {
               return false;
            }
         }
         return true;
      }
      /// <summary>
      /// Releases any open result, then asks the subclass for a new one. The fetch mode comes from
      /// the options. It is replaced for paged joins lacking that option flag, and for an initial
      /// open with a pushed-down filter or an inner cross-apply table.
      /// </summary>
      private void OpenResult(bool initial, IRow left) {
         if (result != null) {
            ReleasePage(false);
         }
         int mode = context.GetOptions().GetFetchMode();
         if (IsPagedJoin() && !FlagHelpers.HasOption2(mode)) {
            mode = 16;
         }
         bool filtered = initial && (CanPushFilter() || IsInnerOnSingleTable());
         if (filtered) {
            mode = 2;
         }
         TResult opened = CreateResult(context, table, outerColumns, left, mode);
         // A filtered initial open is not marked fresh, so the first ResetRight reopens it.
         resultFresh = opened != null && !filtered;
         result = opened;
      }
      /// <summary>
      /// SQL filter built by the buffer, for the root to push into its own query; null without a
      /// join condition or a buffer.
      /// </summary>
      public String BuildFilterSql() {
         if (joinCondition == null || buffer == null) {
            return null;
         }
         return buffer.BuildFilter(context.GetOptions().GetExecSettings().GetDepth(), context.GetOptions().GetExecSettings().GetLabel(), context.GetOptions().GetSession().GetConnection());
      }
      public bool MatchesJoinType(ItemList<JoinType> joinTypes) {
         if (joinTypes != null) {
            using (ItemEnumerator2<JoinType> items = joinTypes.Iterator()) {
               while (items.MoveNext()) {
                  JoinType candidate = items.Current;
                  if (joinType == candidate) {
                     return true;
                  }
               }
            }
         }
         return false;
      }
      /// <summary>
      /// Filter pushdown applies only at the root, and only when the exec settings are enabled and
      /// list the next cursor's join type.
      /// </summary>
      private bool CanPushFilter() {
         if (joinType != JoinType.NONE) {
            return false;
         }
         if (nextCursor == null) {
            return false;
         }
         ExecSettings settings = context.GetOptions().GetExecSettings();
         return settings.IsEnabled() && nextCursor.MatchesJoinType(settings.GetJoinTypes());
      }
      protected bool IsInnerOnSingleTable() {
         if (joinType != JoinType.INNER) {
            return false;
         }
         return CrossApplyRewriter.IsCrossApplyTable(table);
      }
      /// <summary>
      /// Adds the next cursor's filter for this table to the context ahead of a reopen.
      /// </summary>
      private void ApplyJoinFilter() {
         String filter = CanPushFilter() ? nextCursor.BuildFilterSql() : null;
         if (filter == null) {
            return;
         }
         if (ExecModel.tracing) {
            ExecModel.TraceLine("[*] Built detailed joining filter: " + filter);
         }
         context.AddAlias(table, filter);
      }
      /// <summary>
      /// Takes the first grouped select node whose alias names this table as the join condition,
      /// and visits it.
      /// </summary>
      private void FindJoinCondition() {
         using (ItemEnumerator2<ICondition> items = context.GetColumns().Iterator()) {
            while (items.MoveNext()) {
               ICondition node = items.Current;
               if (node.IsGrouped() && StringUtil.CompareNames(node.GetColumnAlias(), table.GetAlias()) == 0) {
                  joinCondition = node;
                  node.Visit(context);
                  return;
               }
            }
         }
      }
      /// <summary>
      /// Returns the first node and fills rest with the others. For [a, b, c] it returns a and rest
      /// becomes [b, c]; for an empty list it returns null and rest is empty.
      /// </summary>
      private ICondition SplitFirst(ItemList<ICondition> source, ItemList<ICondition> rest) {
         rest.Clear();
         if (source.Size() > 0) {
            for (int idx = 1; idx < source.Size(); idx++) {
               rest.Add(source.Get(idx));
            }
            return source.Get(0);
         }
         return null;
      }
      private bool IsPagedJoin() {
         return IsBufferedJoin();
      }
      private ColumnInfo[] LoadColumns() {
         return BuildColumns(result, context);
      }
      private void MapColumns() {
         PopulateColumnMap(table, context, columns);
      }
      /// <summary>
      /// Walks each node up to its topmost parent and binds value-column roots to this cursor's
      /// table.
      /// </summary>
      private void BindTableColumns(ItemList<ICondition> nodes) {
         using (ItemEnumerator2<ICondition> items = nodes.Iterator()) {
            while (items.MoveNext()) {
               ICondition node = items.Current;
               ICondition parent = node.GetParent();
               while (parent != null) {
                  node = parent;
                  parent = node.GetParent();
               }
               if (node is ValueColumnNode) {
                  ((ValueColumnNode) node).SetTable(table);
               }
            }
         }
      }
      public void SetNextCursor(IJoinCursor cursor) {
         nextCursor = cursor;
         statistics.SetInner(nextCursor.GetStatistics());
      }
      /// <summary>
      /// Fetches one page. A restart resets the limit budget to limit plus offset and sets the rows
      /// to skip: limit 10 with offset 20 gives remaining 30 and skip 20. A tripped guard gives
      /// false.
      /// </summary>
      public bool TryFetchPage(bool restart) {
         fromStart = restart;
         int skip = 0;
         if (restart) {
            remaining = int.MaxValue;
            if (limit >= 0) {
               remaining = limit;
               if (offset > 0) {
                  remaining += offset;
               }
            }
            if (offset > 0) {
               skip = offset;
            }
         }
         ItemList<IRow> rows;
         try {
            rows = ExecuteJoin(null);
         } catch (GuardTrippedException) {
            return false;
         }
         // rows is resultRows itself, so the recursive call refills the list this loop reads. With
         // offset 20 and pages of 15, the first page is dropped entirely, the first 5 rows of the
         // next page are dropped, and the rest are returned.
         while (skip > 0 && (rows != null && rows.Size() > 0)) {
            while (skip > 0 && rows.Size() > 0) {
               rows.RemoveAt(0);
               skip--;
            }
            if (rows.Size() > 0) {
               return true;
            }
            TryFetchPage(false);
         }
         if (rows != null) {
            return rows.Size() > 0;
         }
         return false;
      }
      /// <summary>
      /// Rewinding needs this cursor and every later one to be buffered.
      /// </summary>
      public bool CanRewind() {
         return IsBufferedJoin() && (nextCursor == null || nextCursor.CanRewind());
      }
      public bool IsInnerChain() {
         return joinType == JoinType.INNER && (nextCursor == null || nextCursor.IsInnerChain());
      }
      /// <summary>
      /// Advances the chain's buffers like an odometer. The innermost cursor moves first; when it
      /// runs out, this cursor loads its next block and the later cursors restart. restart true
      /// rewinds every buffer to its first block. A non-buffered cursor only reports whether a
      /// later cursor advanced.
      /// </summary>
      public bool TryAdvance(bool restart) {
         bool advanced = false;
         if (nextCursor != null) {
            advanced = nextCursor.TryAdvance(restart);
            if (!advanced) {
               if (restart) {
                  return false;
               }
               // Returns false when this cursor has no further block to load.
               return IsBufferedJoin() && FillBuffer(false) && nextCursor.TryAdvance(true);
            }
            if (!restart) {
               return true;
            }
         }
         if (!IsBufferedJoin()) {
            return advanced;
         }
         // The non-short-circuit | makes FillBuffer run even when restart already makes the result
         // true.
         return FillBuffer(restart) | restart;
      }
      private bool IsBufferedJoin() {
         if (CrossApplyRewriter.IsCrossApplyTable(table)) {
            return false;
         }
         return joinType != JoinType.NONE;
      }
      /// <summary>
      /// Loads the next block of right rows into a KeyedRowBuffer, reusing the old one. The buffer
      /// field is null during the fill, so NextRow reads from the result. A restart resets the
      /// right side and starts from the first page; otherwise the timer's adjusted page count sets
      /// the cache size.
      /// </summary>
      private bool FillBuffer(bool restart) {
         KeyedRowBuffer filled = buffer;
         if (filled != null) {
            filled.Clear();
         } else {
            filled = new KeyedRowBuffer(joinPlan, columns, outerColumns);
         }
         buffer = null;
         int pageCount = -1;
         int pagesPerBlock = GetCacheSize();
         bool paged = SupportsPaging();
         if (restart) {
            ResetRight(null);
            pageCount = QueryPageCount();
         } else {
            // timer exists here because FillBuffer runs only for buffered joins.
            timer.UpdateTiming();
            pagesPerBlock = timer.ComputeAdjustedPages();
            SetCacheSize(pagesPerBlock);
            pageCount = QueryPageNumber();
         }
         int totalPages = pagesPerBlock;
         timer.BeginCycle(totalPages);
         int blocksLeft = pagesPerBlock;
         while (blocksLeft > 0 && (!paged || pageCount > 0)) {
            // Each pass targets one page's rows when paged, or blockSize rows otherwise (100 by
            // default). Adding fewer than that means the source ran out.
            int batch = paged ? pageCount : blockSize;
            filled.SetBatchSize(filled.GetMatchCount() + batch);
            int before = filled.GetMatchCount();
            do {
            } while (filled.TryAdd(NextRow()));
            if (filled.GetMatchCount() - before < batch) {
               break;
            }
            blocksLeft--;
            // On a restart, a block still holding fewer than blockSize matches is extended by
            // another set of pages.
            if (blocksLeft > 0) {
               pageCount = QueryPageNumber();
            } else if (restart && filled.GetMatchCount() < blockSize) {
               blocksLeft = pagesPerBlock;
               totalPages += pagesPerBlock;
               pageCount = QueryPageNumber();
            }
         }
         timer.EndCycle(totalPages);
         // The cache goes back to one page after the fill. The block is then installed and its
         // size is fed to the timer; true means at least one row matched.
         SetCacheSize(1);
         int matched = filled.GetMatchCount();
         buffer = filled;
         timer.SetCycleSize(matched);
         return matched > 0;
      }
      public IRowCounter GetStatistics() {
         return statistics;
      }
      /// <summary>
      /// Releases this result, and with cascade every later cursor's result; the root also clears
      /// the query context.
      /// </summary>
      public void ReleasePage(bool cascade) {
         ReleaseResult(result);
         result = default(TResult);
         if (cascade && nextCursor != null) {
            nextCursor.ReleasePage(cascade);
         }
         if (joinType == JoinType.NONE) {
            context.Clear();
         }
      }
      public int CountColumns() {
         return GetColumnMetadata().Length;
      }
      /// <summary>
      /// Built once and cached. Each visible column that is not a ColumnWrapper adds one ColumnInfo
      /// per child, with a running index across all columns and a sub-index within the column.
      /// </summary>
      public ColumnInfo[] GetColumnMetadata() {
         if (columnMetadata != null) {
            return columnMetadata;
         }
         ItemList<ColumnInfo> metadata = new ItemList<ColumnInfo>();
         int index = 0;
         for (int idx = 0; idx < columnCount; idx++) {
            ICondition node = selectNodes.Get(idx);
            if (node is ColumnWrapper) {
               continue;
            }
            int subIndex = 0;
            foreach (ICondition child in node.GetChildren()) {
               ColumnInfo info = child.GetColumnInfo(index, subIndex);
               Assertions.Assert(info != null);
               metadata.Add(info);
               subIndex++;
               index++;
            }
         }
         columnMetadata = metadata.ToArray(typeof(ColumnInfo));
         return columnMetadata;
      }
      public void WatchPages(INextPageWatcher watcher) {
         AttachPageWatcher(result, watcher);
         if (nextCursor != null) {
            nextCursor.WatchPages(watcher);
         }
      }
      /// <summary>
      /// Indexes this table's columns by lower-cased name and hands them to the context together
      /// with the table sources and leftColumnCount.
      /// </summary>
      virtual protected void PopulateColumnMap(SqlTable source, IQueryContext queryContext, ColumnInfo[] tableColumns) {
         bool isQuery = source.GetQuery() != null;
         bool isNested = source.GetNestedJoin() != null;
         TypedHashtable<String, ItemList<ColumnInfo>> byName = new TypedHashtable<String, ItemList<ColumnInfo>>();
         ItemList<SqlTable> sources;
         foreach (ColumnInfo column in tableColumns) {
            // A subquery keys by column alias, a nested join by column name plus "::" plus table
            // alias (for example id::t), and a plain table by column name.
            String name = isQuery ? column.GetColumnAlias() : (isNested ? column.GetColumnName() + "::" + column.GetTableAlias() : column.GetColumnName());
            ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
            list.Add(column);
            byName.Put(name.ToLower(), list);
         }
         sources = SelectPlanner.GetTableSources(source);
         queryContext.Configure(isQuery, isNested, sources, byName, tableColumns, leftColumnCount);
      }
      /// <summary>
      /// Adjusts how many pages FillBuffer loads per block, based on the timing of successive
      /// fills.
      /// </summary>
      sealed private class JoinTimer {
         private float acceleration;
         private int pages;
         private int treatedRows;
         private int rowDelta;
         private int cycle;
         /// <summary>
         /// Index 0 holds the previous cycle's value and index 1 the current one.
         /// </summary>
         private long[] ticks = new long[2];
         private float[] timePerRow = new float[2];
         private float[] slope = new float[2];
         private int step = defaultStep;
         /// <summary>
         /// Each timer takes the next value of the shared static counter as its trace label.
         /// </summary>
         private int tableNumber = timerCount = timerCount + 1;
         static private int defaultStep = 2;

         private float TimePerRow() {
            return timePerRow[1];
         }
         private float Slope() {
            return slope[1];
         }
         private float Acceleration() {
            return acceleration;
         }
         public void BeginCycle(int pageCount) {
            ticks[1] = DateTime.Now.Ticks;
            cycle++;
            pages = pageCount;
         }
         public void EndCycle(int pageCount) {
            pages = pageCount;
         }
         /// <summary>
         /// Called before a non-restart fill. Time per row is the ticks since the last cycle start
         /// divided by the rows of the last block. Slope is its change per row delta, and
         /// acceleration is the slope's change, negated when the block shrank. A zero divisor is
         /// replaced by 1000000.
         /// </summary>
         public void UpdateTiming() {
            ticks[0] = ticks[1];
            ticks[1] = DateTime.Now.Ticks;
            timePerRow[0] = timePerRow[1];
            timePerRow[1] = (float) (ticks[1] - ticks[0]) / (float) (treatedRows == 0 ? 1000000 : treatedRows);
            slope[0] = slope[1];
            slope[1] = (timePerRow[1] - timePerRow[0]) / (rowDelta == 0 ? 1000000 : rowDelta);
            acceleration = (slope[1] - slope[0]) * (rowDelta >= 0 ? 1 : -1);
         }
         public void SetCycleSize(int rows) {
            rowDelta = rows - treatedRows;
            treatedRows = rows;
         }
         /// <summary>
         /// Adds 2 × step pages when acceleration is negative, or positive with a negative slope.
         /// Removes step pages when both are positive and pages exceed step. With step 2 and 6
         /// pages, this gives 10 or 4; otherwise the count is unchanged.
         /// </summary>
         public int ComputeAdjustedPages() {
            int pagesPerBlock = pages;
            float currentSlope = Slope();
            float currentAcceleration = Acceleration();
            if (currentAcceleration < 0 || (currentAcceleration > 0 && currentSlope < 0)) {
               pagesPerBlock += step * 2;
            } else if (currentAcceleration > 0 && currentSlope > 0 && pagesPerBlock > step) {
               pagesPerBlock -= step;
            }
            if (ExecModel.traceFlagP) {
               String message = String.Format("[table:{0}; cycle:{1}] time_per_row={2}, treated_rows={3}, new_pages_per_block={4}", tableNumber, cycle, TimePerRow(), treatedRows, pagesPerBlock);
               Console.Out.WriteLine("Joining:" + message);
            }
            return pagesPerBlock;
         }
      }
      /// <summary>
      /// Per-table read counters linked along the chain. A query names a table; a counter for
      /// another table passes the query to the next cursor's counter, and -1 comes back when none
      /// matches.
      /// </summary>
      sealed private class TableStatistics : IRowCounter {
         private IRowCounter inner;
         private string tableName;
         private int rowsRead;
         private long elapsed;
         private int fetchCount;
         private int cachedFetches;
         private bool finished;
         public TableStatistics(SqlTable source) {
            tableName = source.GetFullName().ToLower();
         }
         private void RecordRow() {
            RecordRow((IRow) null);
         }
         /// <summary>
         /// Reading any figure first finishes the elapsed time, so from then on it is reported as a
         /// duration.
         /// </summary>
         public int GetRowsRead(String name) {
            if (!StringUtil.NamesEqual(name, tableName)) {
               if (inner != null) {
                  return inner.GetRowsRead(name);
               }
               return -1;
            }
            RecordRow();
            return rowsRead;
         }
         public long GetElapsedTicks(String name) {
            if (!StringUtil.NamesEqual(name, tableName)) {
               if (inner != null) {
                  return inner.GetElapsedTicks(name);
               }
               return -1;
            }
            RecordRow();
            return elapsed;
         }
         public int GetFetchCount(String name) {
            if (!StringUtil.NamesEqual(name, tableName)) {
               if (inner != null) {
                  return inner.GetFetchCount(name);
               }
               return -1;
            }
            RecordRow();
            return fetchCount;
         }
         public int GetCachedRows(String name) {
            if (!StringUtil.NamesEqual(name, tableName)) {
               if (inner != null) {
                  return inner.GetCachedRows(name);
               }
               return -1;
            }
            RecordRow();
            return cachedFetches;
         }
         public void SetInner(IRowCounter counter) {
            inner = counter;
         }
         /// <summary>
         /// The first fetch stores a start time in elapsed; cached fetches are counted apart from
         /// real ones.
         /// </summary>
         public void RecordFetch(bool cached) {
            if (fetchCount == 0) {
               elapsed = SystemHelpers.NowUnixMillis();
            }
            if (cached) {
               cachedFetches++;
               return;
            }
            fetchCount++;
         }
         /// <summary>
         /// A non-null row counts as read. The first null turns the stored start time into a
         /// duration, and only once.
         /// </summary>
         public void RecordRow(IRow row) {
            if (row != null) {
               rowsRead++;
               return;
            }
            if (!finished) {
               elapsed = SystemHelpers.NowUnixMillis() - elapsed;
               finished = true;
            }
         }
      }
   }
}
