// SlicedResultSet, the united result of the pushed query slices that PushedJoinResultSet runs for one table, whose
// twin is 088's PendingSliceResultSet (the same arguments at the same place: 088's DataAccess.cs builds it when there
// is more than one parser or the context IsOrdered, here HasOffset), over 088's SlicedResultSet, here the nested Union.
// A batch of slices is run; its rows are read; the next batch is asked of the context (Rewrite with true as its second
// argument) only for a context that HasLimit (088's IsAggregate: the two stand at the same place, after AddSubQuery, in
// the twins' IQueryContext, as IsOrdered/HasOffset do after them). The slices of a batch are run in groups of the
// options' GetMaxDepth (088's GetPageSize, 10 in both), each group's rows held until the next group runs; a group runs
// its queries on threads when the options say IsExplicit (088's IsForwardOnly: the getters stand in the same order, the
// defaults 10 and -1 of the next two agree; QueryOptions sets neither, so they read false and 10). With the key columns
// of all the source tables in a slice's columns, rows of the same key are read once; a slice whose source has no row of
// the key (InternalException, 088's KeyNotFoundException, as RSS.COREOPS.PacketProvider reads it) gives no rows unless
// ThrowsKeyNotFound is set.
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class SlicedResultSet : IResultSet {
        private Union resultSet;
        private JoinContext2 context;
        private bool distinct;
        private SqlTable table;
        private IDataAccess access;
        private ExecutionScope scope;
        private int behavior;
        private bool direct;
        private ColumnInfo[] metadata;
        private INextPageWatcher pageWatcher;

        public SlicedResultSet(JoinContext2 context, SqlParser[] queries, SqlTable table, bool distinct, IDataAccess access, ExecutionScope scope, int behavior, bool direct) {
            this.context = context;
            this.distinct = distinct;
            this.table = table;
            this.access = access;
            this.scope = scope;
            this.behavior = behavior;
            this.direct = direct;
            // Batches are tried until one yields metadata or none is left.
            for (; queries != null && !ExecuteSlices(queries, true); queries = NextPendingQueries()) {
            }
            metadata = resultSet == null ? null : resultSet.GetMetadata();
        }

        private bool ExecuteSlices(SqlParser[] queries, bool first) {
            Union slices = new Union(this, queries, first);
            resultSet = first && slices.GetMetadata() == null ? null : slices;
            return resultSet != null;
        }

        private SqlParser[] NextPendingQueries() {
            if (!context.GetQueryContext().HasLimit()) {
                return null;
            }
            SqlParser[] queries = context.Rewrite(distinct, true, table).GetStatements();
            return queries == null || queries.Length == 0 ? null : queries;
        }

        public bool Previous() { return false; }

        public bool Next() {
            if (resultSet != null) {
                if (resultSet.Next()) {
                    return true;
                }
                resultSet.Close();
                resultSet = null;
                SqlParser[] queries = NextPendingQueries();
                if (queries != null && ExecuteSlices(queries, false)) {
                    resultSet.Absolute(-1);
                    resultSet.AddNextPageWatcher(pageWatcher);
                }
            }
            return resultSet != null && Next();
        }

        public bool Absolute(int index) { return resultSet != null && resultSet.Absolute(index); }

        public void Close() {
            if (resultSet != null) {
                resultSet.Close();
                resultSet = null;
            }
        }

        public ColumnInfo[] GetMetadata() { return metadata; }

        public object GetValue(int index) { return resultSet == null ? null : resultSet.GetValue(index); }

        public object GetValue(int index, int dataType) { return GetValue(index); }

        public int GetColumnCount() { return metadata == null ? 0 : metadata.Length; }

        public int GetRowsAffected() { return resultSet == null ? 0 : resultSet.GetRowsAffected(); }

        public void AddNextPageWatcher(INextPageWatcher watcher) {
            pageWatcher = watcher;
            if (resultSet != null) {
                resultSet.AddNextPageWatcher(watcher);
            }
        }

        /// <summary>One batch: a chain of slices read forward, only the current slice's rows in memory.</summary>
        private sealed class Union {
            private Slice firstSlice;
            private Slice currentSlice;
            private ColumnInfo[] metadata;
            private HashSet<IRecordList> keys = new HashSet<IRecordList>();

            public Union(SlicedResultSet owner, SqlParser[] queries, bool loadMetadata) {
                Slice next = new Slice(owner, true);
                foreach (SqlParser parser in queries) {
                    SqlQueryStatement query = parser.GetSelect();
                    if (next != firstSlice && next.TryAddQuery(query)) {
                        if (firstSlice == null) {
                            if (!loadMetadata) {
                                firstSlice = next;
                            } else if ((metadata = next.LoadMetadata()) != null) {
                                firstSlice = next;
                            } else {
                                next = new Slice(owner, false);
                            }
                        }
                    } else {
                        next = next.next = new Slice(owner, false);
                        next.TryAddQuery(query);
                    }
                }
            }

            public bool Next() {
                while (currentSlice != null) {
                    if (currentSlice.MoveNextRow()) {
                        return true;
                    }
                    currentSlice.rows.Clear();
                    Slice following = currentSlice.next;
                    if (following != null) {
                        following.keyColumns = currentSlice.keyColumns;
                        following.metadata = currentSlice.metadata;
                    }
                    currentSlice = following;
                    if (currentSlice != null) {
                        currentSlice.Run(keys);
                    }
                }
                return false;
            }

            /// <summary>Only -1, before the first row: the first slice runs.</summary>
            public bool Absolute(int index) {
                if (index != -1 || firstSlice == null) {
                    return false;
                }
                currentSlice = firstSlice;
                currentSlice.Run(keys);
                return true;
            }

            public void Close() {
                keys.Clear();
                for (Slice slice = firstSlice; slice != null; slice = slice.next) {
                    slice.rows.Clear();
                }
            }

            public ColumnInfo[] GetMetadata() { return metadata; }

            public object GetValue(int index) { return currentSlice.ReadValue(index); }

            /// <summary>The rows of the last slice of the chain: each is emptied once it is passed.</summary>
            public int GetRowsAffected() {
                int count = 0;
                for (Slice slice = firstSlice; slice != null; slice = slice.next) {
                    count = slice.rows.Count;
                }
                return count;
            }

            public void AddNextPageWatcher(INextPageWatcher watcher) {
                for (Slice slice = firstSlice; slice != null; slice = slice.next) {
                    slice.pageWatcher = watcher;
                }
            }
        }

        private sealed class Slice {
            private SlicedResultSet owner;
            private List<SqlQueryStatement> queries = new List<SqlQueryStatement>();
            internal List<IRecordList> rows = new List<IRecordList>();
            private IResultSet metadataResult;
            internal ColumnInfo[] metadata;
            internal int[] keyColumns;
            private bool detectKeys;
            private bool exhausted;
            private int cursor = -1;
            private int capacity = 10;
            private bool parallel;
            private bool throwsKeyNotFound;
            internal Slice next;
            internal INextPageWatcher pageWatcher;

            public Slice(SlicedResultSet owner, bool detectKeys) {
                this.owner = owner;
                this.detectKeys = detectKeys;
                QueryOptions options = owner.scope.Vx();
                if (options != null) {
                    parallel = options.IsExplicit();
                    capacity = options.GetMaxDepth();
                }
                throwsKeyNotFound = owner.scope.GetConnection().GetBoolProperty("ThrowsKeyNotFound", false);
            }

            /// <summary>A capacity of 0 or less takes any number of queries.</summary>
            public bool TryAddQuery(SqlQueryStatement query) {
                if (capacity <= 0 || queries.Count < capacity) {
                    queries.Add(query);
                    return true;
                }
                return false;
            }

            public ColumnInfo[] LoadMetadata() {
                metadataResult = ExecuteSlice(queries[0]);
                return metadataResult == null ? null : metadataResult.GetMetadata();
            }

            private IResultSet ExecuteSlice(SqlQueryStatement query) {
                IQueryContext queryContext = owner.context.GetQueryContext();
                ExecutionRequest request = owner.scope.CreateStatement(queryContext.GetSelectList(), new SqlParser(query), null, queryContext.GetScope());
                try {
                    IDataAccess target = owner.direct ? owner.scope : owner.access;
                    return target.ExecuteQuery(request, request.GetQueryParameters(), owner.behavior);
                } catch (ConnectorException e) {
                    if (StringUtil.Ix(e, typeof(InternalException)) && !throwsKeyNotFound) {
                        return null;
                    }
                    throw;
                }
            }

            /// <summary>The key columns of the slice's columns, kept only when they are all the key columns of its source tables.</summary>
            private void DetectKeyColumns(SqlQueryStatement query, ColumnInfo[] columns) {
                if (!detectKeys) {
                    return;
                }
                detectKeys = false;
                keyColumns = new int[columns.Length];
                int found = 0;
                for (int i = 0; i < columns.Length; i++) {
                    if (columns[i].GetIsKey()) {
                        keyColumns[i] = 1;
                        found++;
                    }
                }
                int declared = 0;
                for (SqlTable source = query.GetTable(); found > 0 && source != null; source = source.HasJoin() ? source.GetJoin().GetTable() : null) {
                    if (!source.HasJoin()) {
                        foreach (ColumnInfo column in owner.scope.GetConnection().GetColumns(source.GetCatalog(), source.GetSchema(), source.GetName())) {
                            if (column.GetIsKey()) {
                                declared++;
                            }
                        }
                    }
                }
                if (found == 0 || found != declared) {
                    keyColumns = null;
                }
            }

            private IRecordList ReadRow(IResultSet result, int[] mask) {
                IQueryContext queryContext = owner.context.GetQueryContext();
                ColumnInfo[] columns = result.GetMetadata();
                RowValueTerm row = new RowValueTerm(queryContext);
                for (int i = 0; i < columns.Length; i++) {
                    if (mask == null || i >= mask.Length || mask[i] != 0) {
                        row.AddValue(new ValueHolder(result.GetValue(i), columns[i].GetDataType(), queryContext.HasAggregates()));
                    }
                }
                return row;
            }

            private void Consume(SqlQueryStatement query, IResultSet result, HashSet<IRecordList> keys) {
                if (result == null) {
                    return;
                }
                try {
                    result.AddNextPageWatcher(pageWatcher);
                    if (metadata == null) {
                        metadata = result.GetMetadata();
                        DetectKeyColumns(query, metadata);
                    }
                    while (result.Next()) {
                        if (keyColumns != null && !keys.Add(ReadRow(result, keyColumns))) {
                            continue;
                        }
                        rows.Add(ReadRow(result, null));
                    }
                } finally {
                    result.Close();
                }
            }

            /// <summary>Runs the slice's queries once (a slice that found rows, or none, is not run again) and puts the cursor before its first row.</summary>
            public void Run(HashSet<IRecordList> keys) {
                cursor = -1;
                if (metadataResult != null) {
                    IResultSet result = metadataResult;
                    metadataResult = null;
                    Consume(queries[0], result, keys);
                } else if (rows.Count > 0 || exhausted) {
                    return;
                } else if (parallel) {
                    System.Threading.Tasks.Task<IResultSet>[] runs = new System.Threading.Tasks.Task<IResultSet>[queries.Count];
                    for (int i = 0; i < runs.Length; i++) {
                        SqlQueryStatement query = queries[i];
                        runs[i] = System.Threading.Tasks.Task.Run(() => ExecuteSlice(query));
                    }
                    List<string> errors = new List<string>();
                    for (int i = 0; i < runs.Length; i++) {
                        try {
                            Consume(queries[i], runs[i].GetAwaiter().GetResult(), keys);
                        } catch (Exception e) {
                            errors.Add(e.Message);
                        }
                    }
                    if (errors.Count > 0) {
                        throw new Exception(string.Join("\n", errors) + "\n");
                    }
                } else {
                    foreach (SqlQueryStatement query in queries) {
                        Consume(query, ExecuteSlice(query), keys);
                    }
                }
                exhausted = rows.Count == 0;
            }

            public bool MoveNextRow() {
                if (cursor + 1 < rows.Count) {
                    cursor++;
                    return true;
                }
                return false;
            }

            public object ReadValue(int index) {
                return cursor < rows.Count ? rows[cursor].GetRowAt(index).GetValue() : null;
            }
        }
    }
}
