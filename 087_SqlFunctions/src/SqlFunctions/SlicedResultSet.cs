/*
 * Runs a batch of pushed query slices and presents their rows as one forward-only result set. The
 * constructor spreads the slices over a linked chain of SliceGroups, starting a new group whenever
 * the current one refuses a statement. OpenSlices loads the first group. Next walks the current
 * group's buffered rows, and when they run out, AdvanceSlice clears them, moves to the next group,
 * hands over the key mask and loads it. A group executes its slices in turn or on one thread each
 * and collects rows through the shared ResultRowSet. Only the first group derives the key mask
 * that decides whether rows are matched by key or simply appended.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections.Concurrent;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Composes and fetches united resultset for sliced pushed queries
    /// </summary>
    internal sealed class SlicedResultSet : EvdeFen.Sql.IResultSet
    {
        /// <summary>
        /// When true and execution is not synchronous, slices run through the session's
        /// ExecuteReader instead of directly on the driver.
        /// </summary>
        public static bool UsePagedFetch = false;
        /// <summary>
        /// Base wait in milliseconds for the asynchronous queue; TakeCompleted waits one unit, so
        /// with the default 1000 each wait ends after at most one second before the queue is
        /// checked again.
        /// </summary>
        public static int PollIntervalMs = 1000;

        /// <summary>
        /// (1..n) query slices
        /// </summary>
        private SliceGroup firstGroup;
        private SliceGroup currentGroup;
        private EvdeFen.Sql.ColumnInfo[] metadata;
        /// <summary>
        /// One row context shared by every group, so all groups build and key-match rows through
        /// it; Close clears it.
        /// </summary>
        private ResultRowSet rowSet;
        private int state;

        public SlicedResultSet(ItemList<EvdeFen.Sql.SqlQueryStatement> queryslices, EvdeFen.Sql.IDataAccess driver,
            IDataSession hostcontext, EvdeFen.Sql.QueryParameterCollection qparams,
            int paramBehavior, IQueryContext appX, bool executeSync)
        {
            state = 1;
            rowSet = new ResultRowSet(appX.GetOptions());

            // Only the first group is built with key detection on; later groups inherit its mask
            // through Advance.
            SliceGroup qs = new SliceGroup(driver, hostcontext, qparams, paramBehavior, appX, executeSync, true);
            firstGroup = qs;
            using (ItemEnumerator2<EvdeFen.Sql.SqlQueryStatement> e = queryslices.i())
            {
                while (e.MoveNext())
                {
                    SqlQueryStatement part = e.Current;
                    // A group that refuses the statement gets a new group linked after it, which
                    // becomes the target; with a non-positive maxSlices nothing is refused and
                    // every slice stays in the first group.
                    if (!qs.AddStatement(part))
                    {
                        qs = qs.SetNext(new SliceGroup(driver, hostcontext, qparams, paramBehavior, appX, executeSync, false));
                        qs.AddStatement(part);
                    }
                }
            }
        }

        public bool Previous()
        {
            return false;
        }

        public bool Next()
        {
            // Returns the next buffered row of the current group; when it runs out, AdvanceSlice
            // loads the following group and the loop retries until a row is found or the chain
            // ends. Before OpenSlices, currentGroup is null, so this returns false.
            while (true)
            {
                if (currentGroup != null)
                {
                    if (currentGroup.MoveNextRow())
                        return true;

                    if (AdvanceSlice())
                        continue;
                }
                return false;
            }
        }

        public bool Absolute(int position)
        {            
            // Only -1 is accepted, reopening from the first group; any other position returns
            // false without moving.
            return position == -1 && OpenSlices();
        }

        public void Close()
        {
            // Clears the shared row context and every group's buffered rows; the chain itself is
            // kept.
            rowSet.Clear();
            for (SliceGroup qs = firstGroup; qs != null; qs = qs.GetNext())
            {
                qs.Reset();
            }
        }

        public EvdeFen.Sql.ColumnInfo[] GetMetadata()
        {
            // Taken from the first group and cached; while that group has no metadata yet, null is
            // returned and nothing is cached.
            if (metadata != null) return metadata;
            metadata = firstGroup.GetColumns();
            return metadata;
        }

        public object GetValue(int column)
        {
            // Reads at the current group's position, so it follows a successful Next.
            return (currentGroup.GetValueAt(column));
        }

        public object GetValue(int column, int parent)
        {
            // The parent index is passed on, but the group ignores it.
            return (currentGroup.GetValueAtIndex(column, parent));
        }

        public int GetColumnCount()
        {
            // Reports 0 until GetMetadata has cached the columns.
            return metadata != null ? metadata.Length : 0;
        }

        public int GetRowsAffected()
        {
            int rowsAffected = 0;
            for (SliceGroup qs = firstGroup; qs != null; qs = qs.GetNext())
            {
                // Each pass overwrites the value, so the result is the last group's CountRows
                // rather than a total.
                rowsAffected = qs.CountRows();
            }
            return rowsAffected;
        }

        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher nextpagewatcher)
        {
            for (SliceGroup qs = firstGroup; qs != null; qs = qs.GetNext())
            {
                // Each group's AddWatcher does nothing.
                qs.AddWatcher(nextpagewatcher);
            }
        }

        public bool OpenSlices()
        {
            currentGroup = firstGroup;
            // MoveFirst always returns true, and the constructor always sets firstGroup, so this
            // is true once the first group has loaded.
            return (firstGroup != null && firstGroup.MoveFirst(rowSet));
        }

        public bool AdvanceSlice()
        {
            // Rows of the group just finished are dropped before moving on; the next group then
            // loads.
            currentGroup.ClearRows();
            currentGroup = currentGroup.Advance();
            return (currentGroup != null && currentGroup.MoveFirst(rowSet));
        }

        private sealed class SliceGroup
        {
            /// <summary>
            /// Set from the row list after each load; while true, Load skips executing this group.
            /// </summary>
            private bool isEmpty;
            /// <summary>
            /// bucket of the slices
            /// </summary>
            private ItemList<EvdeFen.Sql.SqlQueryStatement> slices = new ItemList<EvdeFen.Sql.SqlQueryStatement>();
            /// <summary>
            /// grouped rowsets that might combine multiple rows from many query slices
            /// </summary>
            private ItemList<IRow> rows = new ItemList<IRow>();
            /// <summary>
            /// -1 means before the first row; MoveFirst resets it.
            /// </summary>
            private int position = -1;
            /// <summary>
            /// One entry per metadata column, with 1 marking a key; null means rows are appended as
            /// they come instead of matched by key.
            /// </summary>
            private int[] keyMask;
            private bool detectKeys;
            private bool executeSync;
            private IDataSession hostContext;
            private EvdeFen.Sql.IDataAccess driver;
            /// <summary>
            /// query parameters to reapply to each query slice
            /// </summary>
            private EvdeFen.Sql.QueryParameterCollection parameters;
            private int behavior;
            private IQueryContext queryContext;
            /// <summary>
            /// metadata to assign with fetched values
            /// </summary>
            private EvdeFen.Sql.ColumnInfo[] metadata;
            /// <summary>
            /// next segment of the query slices
            /// </summary>
            private SliceGroup next;
            private bool throwsKeyNotFound;
            private bool asynchronous;
            /// <summary>
            /// Limit on statements per group, overwritten from GetMaxRetries when execution
            /// settings exist; zero or below removes the limit.
            /// </summary>
            private int maxSlices = 10;

            public SliceGroup(EvdeFen.Sql.IDataAccess driver, IDataSession hostcontext,
                EvdeFen.Sql.QueryParameterCollection qparams,
                int paramBehavior, IQueryContext appX, bool executeSync, bool qmain)
            {
                hostContext = hostcontext;
                this.driver = driver;
                parameters = qparams;
                behavior = paramBehavior;
                queryContext = appX;
                this.executeSync = executeSync;
                detectKeys = qmain;

                // Without execution settings, loading stays synchronous and the per-group limit
                // stays 10.
                ExecSettings fmeta = hostContext.GetStatistics();
                if (fmeta != null)
                {
                    asynchronous = fmeta.GetFlagW();
                    maxSlices = fmeta.GetMaxRetries();
                }
                // With this option false, ExecuteSlice returns null for a ProviderException for
                // which StringUtil2.QP with InternalException holds, so that slice adds no rows;
                // with it true, the exception propagates.
                throwsKeyNotFound = hostContext.GetContext().GetBoolOption("ThrowsKeyNotFound", false);

                next = null;
            }

            /// <summary>
            /// Marks key columns in the result metadata, then counts the catalog key columns of the
            /// query's table chain, keeping the mask only when the two counts match. E.g. two key
            /// columns in the result against a catalog count of two keep the mask, a catalog count
            /// of three drops it, and a result without key columns drops it too.
            /// </summary>
            private void DetectKeys(EvdeFen.Sql.SqlQueryStatement query)
            {
                if (!detectKeys)
                    return;

                keyMask = new int[metadata.Length];
                int pkcount = 0;
                for (int x = 0; x < metadata.Length; x++)
                {
                    if (metadata[ x ].GetIsKey())
                    {
                        keyMask[ x ] = 1;
                        pkcount += 1;
                    }
                }

                if (pkcount > 0)
                {
                    int pkcount1 = 0;
                    EvdeFen.Sql.SqlTable qt = query.GetTable();
                    IDataContext fmeta = hostContext.GetContext();
                    while (qt != null)
                    {
                        // Only a table with no join of its own adds catalog key columns; a table
                        // with a join only leads on to its join's table.
                        if (!qt.HasJoin())
                        {
                            ColumnInfo[] meta = fmeta.GetColumns(qt.GetCatalog(),
                                qt.GetSchema(), qt.GetName());
                            foreach (ColumnInfo mi in meta)
                            {
                                if (mi.GetIsKey()) pkcount1 += 1;
                            }
                        }
                        qt = qt.HasJoin() ? qt.GetJoin().GetTable() : null;
                    }

                    if (pkcount != pkcount1)
                    {
                        keyMask = null;
                    }
                }
                else
                {
                    keyMask = null;
                }

                // Cleared so this group never recomputes the mask on later loads.
                detectKeys = false;
            }

            private IResultSet ExecuteSlice(SqlQueryStatement q, int slice)
            {
                IStatementContext pqreq = hostContext.Compile(queryContext.GetOptions().SR(), new SqlParser(q), queryContext.GetOptions().GetOptions());
                EvdeFen.Sql.IResultSet pqresult;
                try
                {
                    // Synchronous runs use the session's ExecuteQuery; otherwise UsePagedFetch
                    // picks the session's ExecuteReader, or else the group's driver.
                    pqresult = executeSync ? hostContext.ExecuteQuery(pqreq, parameters, behavior) : 
                        SlicedResultSet.UsePagedFetch ? hostContext.ExecuteReader(pqreq, parameters, behavior, false) : ExecuteOnDriver(pqreq, slice++);
                }
                catch (ProviderException e)
                {
                    if (StringUtil2.QP(e, typeof(InternalException)) && !throwsKeyNotFound) return null;
                    throw e;
                }
                return pqresult;
            }

            private void CollectRows(SqlQueryStatement q, IResultSet pqresult, ResultRowSet rowidcontext)
            {
                try
                {
                    // The first result a group collects fixes its metadata and triggers key
                    // detection.
                    if (metadata == null)
                    {
                        metadata = pqresult.GetMetadata();

                        DetectKeys(q);
                        if (ExecModel.tracing)
                        {
                            if (keyMask != null)
                            {
                                TextBuilder tracestr = new TextBuilder();
                                for (int x = 0; x < metadata.Length; x++)
                                {
                                    if (metadata[ x ].GetIsKey())
                                    {
                                        if (tracestr.P() > 0)
                                            tracestr.oS("|");
                                        tracestr.oS(metadata[ x ].GetColumnName());
                                    }
                                }
                                System.Console.Out.WriteLine("*** Sliced result set will be grouped by " +
                                    "key value: " + tracestr + " ***");
                            }
                            else
                            {
                                System.Console.Out.WriteLine("*** Sliced result set will be fully united [unknown key value to group by] ***");
                            }
                        }
                    }

                    while (pqresult.Next())
                    {
                        // With a mask, a null from TryAddRow means no new row is added; without a
                        // mask, FromResult's row is appended every time.
                        IRow mr = keyMask != null ? rowidcontext.TryAddRow(pqresult, keyMask) : rowidcontext.FromResult(pqresult);
                        if (mr == null && keyMask != null)
                        {
                            continue;
                        }
                        rows.Add(mr);
                    }
                }
                finally
                {
                    // Each slice result is closed even when collecting fails.
                    pqresult.Close();
                }
            }

            private void LoadSynchronously(ResultRowSet rowidcontext)
            {
                // Slices run in index order; a null result from a skipped failure adds nothing.
                for (int i = 0; i < slices.CM(); i++)
                {
                    SqlQueryStatement q = slices.hx(i);
                    IResultSet pqresult = ExecuteSlice(q, i);
                    if (pqresult != null)
                        CollectRows(q, pqresult, rowidcontext);
                }
            }

            /// <summary>
            /// Counts started tasks and hands finished ones back in completion order; the counter
            /// and the queue are only touched under the sync lock.
            /// </summary>
            private sealed class SliceQueue
            {
                private Queue<SliceTask> completed = new Queue<SliceTask>();
                private int pending = 0;

                private object sync = new object();

                public SliceQueue()
                {

                }

                private static void WaitFor(object o, int i)
                {
                    int ms = i * SlicedResultSet.PollIntervalMs;
                    // Monitor.Wait releases the lock while waiting and wakes on a Pulse or after
                    // ms milliseconds; the caller loops, so a timeout only re-checks the queue.
                    System.Threading.Monitor.Wait(o, ms);                    
                }

                private static void Signal(object o) {
                    System.Threading.Monitor.Pulse(o);
                }

                public void StartTask(SliceTask task)
                {
                    task.SetQueue(this);
                    System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(task.Execute));
                    lock (sync)
                    {
                        // Counted before the thread starts, so a task that finishes at once is
                        // already included when TakeCompleted checks pending.
                        pending += 1;
                    }

                    thread.Start();
                }

                public SliceTask TakeCompleted()
                {
                    lock (sync)
                    {
                        // Null once every started task has been taken, which ends the consumer
                        // loop; each take lowers pending by one.
                        if (pending <= 0)
                            return null;

                        try
                        {
                            while (completed.Count == 0)
                            {
                                WaitFor(sync, 1);
                            }
                            return completed.Dequeue();
                        }
                        finally
                        {
                            pending -= 1;
                        }
                    }
                }

                public void Complete(SliceTask task)
                {
                    lock (sync)
                    {
                        completed.Enqueue(task);
                        // Pulse wakes a thread waiting in TakeCompleted, which resumes once
                        // Complete leaves the lock.
                        Signal(sync);
                    }
                }
            }

            private sealed class SliceTask
            {
                private int index;
                private EvdeFen.Sql.SqlQueryStatement query;
                private System.Exception error;
                private EvdeFen.Sql.IResultSet result;
                private SliceGroup owner;
                private SliceQueue queue;

                public SliceTask(int i, EvdeFen.Sql.SqlQueryStatement q, SliceGroup c)
                {
                    index = i;
                    query = q;
                    owner = c;
                }

                public void Execute()
                {
                    // Errors are stored rather than thrown, and Complete runs either way, so every
                    // started task is eventually taken.
                    try
                    {
                        result = owner.ExecuteSlice(query, index);
                    }
                    catch (System.Exception e)
                    {
                        error = e;
                    }
                    queue.Complete(this);
                }

                public System.Exception GetError()
                {
                    return error;
                }

                public EvdeFen.Sql.SqlQueryStatement GetStatement3()
                {
                    return query;
                }

                public EvdeFen.Sql.IResultSet GetResult()
                {
                    return result;
                }

                public void SetQueue(SliceQueue msgq)
                {
                    queue = msgq;
                }
            }

            /// <summary>
            /// Starts one thread per slice, then takes finished tasks in completion order and
            /// collects each one's rows on this thread. A task error or a collecting error is
            /// gathered instead of stopping the loop, so every task is still taken. Afterwards all
            /// messages, one per line, go into a single exception, raised after the rows of
            /// successful slices were already added.
            /// </summary>
            private void LoadAsynchronously(ResultRowSet rowidcontext)
            {
                var msgq = new SliceQueue();
                for (int i = 0; i < slices.CM(); i++)
                {
                    msgq.StartTask(new SliceTask(i, slices.hx(i), this));
                }

                ItemList<System.Exception> excolq = null;
                while (true)
                {
                    try
                    {
                        SliceTask sctask = msgq.TakeCompleted();
                        if (sctask == null) break;

                        if (sctask.GetError() != null)
                            throw sctask.GetError();

                        CollectRows(sctask.GetStatement3(), sctask.GetResult(), rowidcontext);
                    }
                    catch (System.Exception e)
                    {
                        if (excolq == null)
                            excolq = new ItemList<Exception>();
                        excolq.Add(e);
                    }
                }

                if (excolq != null)
                {
                    TextBuilder e1 = new TextBuilder();
                    using (ItemEnumerator2<System.Exception> e2 = excolq.i())
                    {
                        while (e2.MoveNext())
                        {
                            System.Exception e = e2.Current;
                            String em = e.Message;
                            // A null message falls back to the exception's ToString text.
                            e1.oS(em == null ? e.ToString() : em).oS("\n");
                        }
                    }
                    throw new System.Exception(e1.ToString());
                }
            }

            public void ClearRows()
            {
                rows.Clear();
            }

            public SliceGroup SetNext(SliceGroup z)
            {
                next = z;
                return next;
            }

            public SliceGroup GetNext()
            {
                return next;
            }

            public bool AddStatement(EvdeFen.Sql.SqlQueryStatement p)
            {
                if (maxSlices <= 0 || slices.CM() < maxSlices)
                {
                    slices.Add(p);
                    return true;
                }
                return false;
            }

            public bool MoveFirst(ResultRowSet rowidcontext)
            {
                // Loads if needed and rewinds before the first row; returns true even when the
                // group has no rows.
                Load(rowidcontext);
                position = -1;
                return true;
            }

            private void Load(ResultRowSet rowidcontext)
            {
                if (rows.CM() > 0 || isEmpty)
                    return;

                if (ExecModel.tracing)
                    ExecModel.TraceLine("*** Slicing " + (asynchronous ? "asynchronously" : "synchronously") + " ***");

                if (asynchronous)
                {
                    LoadAsynchronously(rowidcontext);
                }
                else
                {
                    LoadSynchronously(rowidcontext);
                }
                isEmpty = (rows.CM() == 0);
            }

            private IResultSet ExecuteOnDriver(EvdeFen.Sql.IDataStatement stmt, int slice)
            {
                if (ExecModel.tracing)
                    ExecModel.TraceLine("*** Pushed query slice (" + slice + ") *** " + stmt.GetQuery().GetQuery().GetStatement());
                // Runs on the driver given at construction, with the group's parameters and
                // behavior.
                return driver.ExecuteQuery(stmt, parameters, behavior);
            }

            public bool MoveNextRow()
            {
                if (position + 1 < rows.CM())
                {
                    position += 1;
                    return true;
                }
                return false;
            }

            public void Reset()
            {
                ClearRows();
            }

            public ColumnInfo[] GetColumns()
            {
                return metadata;
            }

            public void AddWatcher(EvdeFen.Sql.INextPageWatcher np)
            {
            }

            public object GetValueAt(int column)
            {
                return position < rows.CM() ? rows.hx(position).hx(column).GetValue() : null;
            }

            public object GetValueAtIndex(int column, int row)
            {
                // The row index is not used.
                return GetValueAt(column);
            }

            public int CountRows()
            {
                return rows.CM();
            }

            public SliceGroup Advance()
            {
                // Passes this group's key mask to the next group, so the first group's key
                // decision carries down the chain; later groups never detect keys themselves.
                if (next != null)
                    next.keyMask = keyMask;
                return next;
            }

        }
    }
}
