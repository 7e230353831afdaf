// UnionRowSource, the rows of a UNION that DebugLog.G gives the
// join engine, whose readable twin is 087's UnionSelectReader (System.Data.EvdeFen.Connect.cs) over 089's
// PushedJoinResultSet (087's PushdownReader), whose base JoinExecutorBase drops repeated rows itself when told so (its
// distinct flag: UNION does, UNION ALL does not; 087's reader hashed the rows). The hooks under 089's names: CreateResult
// OpenCursor, BuildColumns ResolveColumns, ReleaseResult CloseCursor, DisposeResult ResetCursor, PopulateColumnMap
// InitializeJoin, AttachPageWatcher SetPageWatcher, ExecuteComposed ExecuteStatement; the reading converter is the
// connection's GetSecondaryAccess (087's GetNamingRules), the lazy flag QueryOptions.IsLazy (087's flagP) and the run's
// flags the query context's GetDepth (the second argument of PagedResultSet2.Open, 087's GetQueryFlags).
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class UnionRowSource : PushedJoinResultSet {
        private readonly SqlQueryStatement topQuery;
        private readonly SqlQueryStatement bottomQuery;
        private readonly ConverterEngine converter;
        private readonly KeyValueMap<string, ItemList2<ColumnInfo>> columnMap = new KeyValueMap<string, ItemList2<ColumnInfo>>();
        private IResultSet bottomResult;
        private ColumnInfo[] topColumns;
        private ColumnInfo[] bottomColumns;
        private bool bottomReady;
        private bool bottomDeferred;
        private IRowCollection boundRow;
        private JoinContext2 boundContext;

        internal UnionRowSource(IDataAccess dataAccess, ExecutionScope scope, SqlSelectUnionStatement statement, JoinType joinType, ReentryGuard guard, IQueryContext context)
            : base(dataAccess, scope, statement.GetLeft().GetTable(), joinType, guard, CheckType(statement.GetUnionType()), context) {
            topQuery = statement.GetLeft();
            bottomQuery = statement.GetRight();
            converter = scope.GetConnection().GetSecondaryAccess();
        }

        /// <summary>UNION drops repeated rows, INTERSECT and EXCEPT are refused before any leg runs.</summary>
        private static bool CheckType(UnionType type) {
            if (type == UnionType.INTERSECT || type == UnionType.EXCEPT) {
                throw new System.Exception(type + " is not supported.");
            }
            return type == UnionType.UNION;
        }

        protected override void CloseCursor(IResultSet result) {
            base.CloseCursor(result);
            if (bottomResult != null) {
                bottomResult.Close();
            }
        }

        private IResultSet ExecuteLeg(SqlQueryStatement query, JoinContext2 context, IRowCollection row, int flags, string legName) {
            System.Exception error = null;
            IResultSet result = null;
            try {
                if (DebugLog.aax) {
                    DebugLog.Enter("*** Executing " + legName + " union query " + (flags == 2 ? "(Schema only) " : "") + "*** ");
                }
                result = ExecuteStatement(query, row, flags, context);
            } catch (System.Exception ex) {
                error = ex;
                throw;
            } finally {
                DebugLog.Leave(error, result);
            }
            return result;
        }

        /// <summary>The top leg runs with the caller's flags; the bottom one schema only when both legs read one table in a
        /// paged run (flag 8), or deferred (schema only now, run once the top leg is read) when the options ask a lazy run.</summary>
        protected override IResultSet OpenCursor(JoinContext2 context, SqlTable table, ColumnInfo[] columns, IRowCollection row, int flags) {
            boundRow = row;
            boundContext = context;
            IResultSet topResult = ExecuteLeg(topQuery, context, row, flags, "top");
            if ((flags & 8) != 0) {
                if (NameComparer.K(topQuery.GetTable().GetName(), bottomQuery.GetTable().GetName())) {
                    flags = 2;
                }
            } else if ((flags & 2) == 0 && context.GetContext().GetOrderBy().IsLazy()) {
                bottomDeferred = true;
                flags = 2;
            }
            bottomResult = ExecuteLeg(bottomQuery, context, row, flags, "bottom");
            return topResult;
        }

        protected override ColumnInfo[] ResolveColumns(IResultSet result, JoinContext2 context) {
            topColumns = base.ResolveColumns(result, context);
            bottomColumns = bottomResult.GetMetadata();
            BuildColumnMap();
            return topColumns;
        }

        /// <summary>The columns by lower-case alias (else name), then by name where no alias holds the key; a column takes the
        /// bottom leg's size when that is larger or unbounded.</summary>
        private void BuildColumnMap() {
            if (topColumns.Length != bottomColumns.Length) {
                throw new System.Exception(string.Format("Queries combined using a UNION must have an equal number of items in their target lists. Top query items: {0}. Bottom query items: {1}", topColumns.Length, bottomColumns.Length));
            }
            KeyValueMap<string, ItemList2<ColumnInfo>> nameMap = new KeyValueMap<string, ItemList2<ColumnInfo>>();
            for (int i = 0; i < topColumns.Length; i++) {
                ColumnInfo column = topColumns[i];
                int topSize = column.GetColumnSize();
                int bottomSize = bottomColumns[i].GetColumnSize();
                if (topSize >= 0 && (topSize < bottomSize || bottomSize < 0)) {
                    column = new MetaInfo(column.GetOrdinal(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), 0,
                        bottomSize, column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(),
                        column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference(), InfoUtilities.CloneExtraInfo(column));
                }
                string name = column.GetColumnName().ToLower();
                string alias = NameComparer.IsEmpty(column.GetColumnAlias()) ? name : column.GetColumnAlias().ToLower();
                AddColumn(columnMap, alias, column, true);
                if (!NameComparer.K(name, alias)) {
                    AddColumn(nameMap, name, column, false);
                }
            }
            foreach (string key in nameMap.Keys) {
                if (!columnMap.ContainsKey(key)) {
                    columnMap[key] = nameMap[key];
                }
            }
        }

        /// <summary>Merging appends a column unless one of the same name and alias is there; otherwise the first one stays.</summary>
        private static void AddColumn(KeyValueMap<string, ItemList2<ColumnInfo>> map, string key, ColumnInfo column, bool merge) {
            ItemList2<ColumnInfo> columns;
            if (map.ContainsKey(key)) {
                if (!merge) {
                    return;
                }
                columns = map[key];
                foreach (ColumnInfo held in columns) {
                    if (NameComparer.K(held.GetColumnName(), column.GetColumnName()) && NameComparer.K(held.GetColumnAlias(), column.GetColumnAlias())) {
                        return;
                    }
                }
            } else {
                columns = new ItemList2<ColumnInfo>();
                map[key] = columns;
            }
            columns.Add(column);
        }

        /// <summary>The union's names take precedence over the tables' own.</summary>
        protected override void InitializeJoin(SqlTable target, JoinContext2 joinContext, ColumnInfo[] columns) {
            ItemList2<SqlTable> tables = new ItemList2<SqlTable>();
            tables.Add(target);
            joinContext.BindResolvedItems(false, false, tables, columnMap, columns, 0);
        }

        private void RewindBottom() {
            bottomResult.Absolute(PagedResultSet2.BeforeStart);
            bottomReady = true;
        }

        protected override void ResetCursor(IResultSet result) {
            base.ResetCursor(result);
            if (!bottomDeferred) {
                RewindBottom();
            }
        }

        /// <summary>The top leg's rows, then the bottom leg's under the top leg's types (a deferred bottom leg runs now).</summary>
        protected override IRowCollection FetchRow(IResultSet result, IRowCollection row) {
            IRowCollection next = base.FetchRow(result, row);
            if (next != null) {
                return next;
            }
            if (!bottomReady) {
                if (!bottomDeferred) {
                    return null;
                }
                bottomResult = ExecuteLeg(bottomQuery, boundContext, boundRow, boundContext.GetContext().GetDepth(), "bottom");
                RewindBottom();
                bottomDeferred = false;
            }
            if (!bottomResult.Next()) {
                bottomReady = false;
                return null;
            }
            int count = bottomResult.GetColumnCount();
            for (int i = 0; i < count; i++) {
                row.AddValue(new ValueHolder(ConvertBottomValue(i, bottomResult.GetValue(i)), topColumns[i].GetDataType(), GetUseMirorelTime()));
            }
            return row;
        }

        private object ConvertBottomValue(int index, object value) {
            if (topColumns[index].GetDataType() == bottomColumns[index].GetDataType()) {
                return value;
            }
            return converter.Convert(converter.Format(value), topColumns[index].GetDataType(), topColumns[index].GetScale());
        }

        protected override void SetPageWatcher(IResultSet result, INextPageWatcher watcher) {
            result.AddNextPageWatcher(watcher);
            if (bottomResult != null) {
                bottomResult.AddNextPageWatcher(watcher);
            }
        }
    }
}
