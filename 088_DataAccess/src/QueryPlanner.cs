/*
 * Decides which parts of a parsed query's WHERE and ORDER BY expressions can be turned into
 * per-table SQL text, and builds join predicate maps between tables. QueryPlanner.PlanJoins runs
 * once per planner and fills a TableFilterMap: BuildPredicates turns join conditions into
 * PredicateMap objects, which are combined through Intersect and Union, with ColumnMetaCache
 * supplying column metadata. BuildCompiledQuery calls CollectConditions, which records one
 * ConditionGroup per table and may reset the planner's limit and offset fields. It then
 * cross-combines the groups into WHERE statements, adding ORDER BY, LIMIT and OFFSET only when a
 * single statement results. The other types are supporting pieces: result-set wrappers that cap
 * forward movement, a median selector and the ColumnReference key type.
 */
namespace DataAccess {
    using System;
    using EvdeFen.Sql;
    using static EvdeFen.Sql.JoinType;
    using static EvdeFen.Sql.ResultInfo;
    using static EvdeFen.Sql.OperationRank;
    using static EvdeFen.Sql.ComparisonType;
    using static EvdeFen.Sql.SqlLogicalOperator;
    using static MatchLevel;

    /// <summary>
    /// Caps how far a caller can move forward through an inner result set by counting steps in
    /// position. A negative limit becomes 0, so the first Next returns false without touching the
    /// inner set.
    /// </summary>
    internal class BoundedResultSet : IResultSet {
        private IResultSet inner;
        /// <summary>
        /// position counts rows moved past: 0 before the first row, and it never passes maxRows.
        /// </summary>
        private int maxRows, position;
        public BoundedResultSet(IResultSet resultSet, int limit) {
            if (limit < 0)
                limit = 0;

            this.inner = resultSet;
            this.maxRows = limit;
            this.position = 0;
        }

        /// <summary>
        /// Always returns true, so only the inner set decides whether Previous succeeds. The
        /// counter is clamped so it cannot go below 0.
        /// </summary>
        private bool StepBack() {
            position--;
            if (position < 0)
                position = 0;
            return true;
        }

        /// <summary>
        /// With maxRows 3, positions 0, 1 and 2 allow a step. At position 3 this returns false, so
        /// the fourth Next fails before the inner set is asked to advance.
        /// </summary>
        private bool StepForward() {
            if (position >= maxRows)
                return false;

            position++;
            return true;
        }

        /// <summary>
        /// The row is taken as zero-based: row 2 sets position to 3, and any negative row sets
        /// position to 0. The adjusted value stays local, so Absolute still passes the caller's
        /// original row to the inner set. A row at or past maxRows is refused.
        /// </summary>
        private bool MoveTo(int row) {
            if (row < 0)
                row = -1;
            if (row >= maxRows)
                return false;

            position = row + 1;
            return true;
        }

        /// <summary>
        /// The inner set moves first, so the counter drops only when the inner set actually stepped
        /// back.
        /// </summary>
        public bool Previous() => inner.Previous() && StepBack();
        /// <summary>
        /// The cap is checked before the inner set is asked, so the inner set is never advanced
        /// past the limit.
        /// </summary>
        public bool Next() => StepForward() && inner.Next();
        /// <summary>
        /// A refused target row short-circuits, so the inner set is not repositioned.
        /// </summary>
        public bool Absolute(int row) => MoveTo(row) && inner.Absolute(row);
        public void Close() => inner.Close();
        public ColumnInfo[] GetMetadata() => inner.GetMetadata();
        public object GetValue(int column) => inner.GetValue(column);
        public object GetValue(int column, int dataType) => inner.GetValue(column, dataType);
        public int GetColumnCount() => inner.GetColumnCount();
        public int GetRowsAffected() => inner.GetRowsAffected();
        public void AddNextPageWatcher(INextPageWatcher watcher) => inner.AddNextPageWatcher(watcher);
    }
    /// <summary>
    /// Adds page navigation to the capped result set. Page calls go straight to the wrapped object
    /// and do not update the base class's position counter. The constructor casts the page result
    /// to IResultSet, so the argument must implement both interfaces or the cast throws
    /// InvalidCastException.
    /// </summary>
    internal sealed class PagedResultSet2 : BoundedResultSet, IPageResult {
        private IPageResult pages;
        public PagedResultSet2(IPageResult pageResult, int limit) : base((IResultSet)pageResult, limit) {
            this.pages = pageResult;
        }

        public bool SetIndexWithinPage(int index) => pages.SetIndexWithinPage(index);
        public int GetRowsInPage() => pages.GetRowsInPage();
        public void SetCacheSize(int size) => pages.SetCacheSize(size);
        public int GetCacheSize() => pages.GetCacheSize();
        public bool MoveToFirstPage() => pages.MoveToFirstPage();
        public bool NextPage() => pages.NextPage();
        public bool IsPagingSupport() => true;
    }
    /// <summary>
    /// Base for binary condition nodes that keep the SQL condition node they came from; subclasses
    /// supply the join through GetJoin. The node is both handed to SetValue and kept in its own
    /// field for GetConditionNode.
    /// </summary>
    internal abstract class AliasedCondition : BinaryOperation, BoundaryEvaluator, IValueStore, IJoinCondition, CompositeNode, IRowItem {
        private SqlConditionNode conditionNode;
        public abstract SqlJoin GetJoin();

        public AliasedCondition(string operatorName, BoundaryEvaluator operand, SqlConditionNode node) : base(operatorName, operand) {
            this.SetValue(node);
            this.conditionNode = node;
        }

        /// <summary>
        /// Uses the expression text as both label and name of the result column, with null replaced
        /// by an empty string. The remaining constructor arguments are fixed constants.
        /// </summary>
        protected override ColumnInfo CreateColumnInfo(int index, int position) {
            string alias = GetExpressionText();
            if (alias == null)
                alias = "";

            return new MetaInfo(index, "", "", alias, alias, GetFunctionName(),
                GetAlias2(), 3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }

        public SqlConditionNode GetConditionNode() => conditionNode;
    }
    /// <summary>
    /// Finds middle values without fully sorting large inputs. SelectRank partitions the values
    /// around a median-of-medians pivot, and comparisons go through the query context.
    /// </summary>
    internal class MedianCalculator {
        private ValueComparer comparer;
        private IQueryContext context;
        public MedianCalculator(IQueryContext queryContext) {
            this.comparer = new ValueComparer(queryContext);
            this.context = queryContext;
        }

        /// <summary>
        /// Lets Array.Sort order row items using IRowItem.CompareTo with the query context.
        /// </summary>
        public sealed class ValueComparer : System.Collections.Generic.IComparer<IRowItem> {
            IQueryContext context;
            public ValueComparer(IQueryContext queryContext) {
                context = queryContext;
            }

            public int Compare(IRowItem left, IRowItem right) => left.CompareTo(right, context);
        }

        /// <summary>
        /// Lists shorter than this are sorted directly; longer lists are split into groups of this
        /// size for pivot selection.
        /// </summary>
        const int GroupSize = 9;
        /// <summary>
        /// Sorts the array returned by T and takes index count / 2. With count 5 it returns index
        /// 2. With count 4, the items at index 1 and 2 go to ColumnValueHelper.d, and that result
        /// goes to ColumnValueHelper.V with 2L.
        /// </summary>
        private IRowItem SortedMedian(ItemList2<IRowItem> values) {
            int count = values.tG();
            IRowItem[] sorted = values.T(typeof(IRowItem));
            Array.Sort<IRowItem>(sorted, comparer);
            IRowItem middle = sorted[count / 2];
            if (count % 2 == 1)
                return middle;
            return ColumnValueHelper.V(ColumnValueHelper.d(sorted[count / 2 - 1], middle, context), 2L);
        }

        /// <summary>
        /// Produces the pivot for SelectRank. With 20 values the groups hold 9, 9 and 2 items.
        /// SortedMedian of each gives three values, and Median of those three runs SelectRank,
        /// which sorts them directly because 3 is below GroupSize.
        /// </summary>
        private IRowItem MedianOfMedians(ItemList2<IRowItem> values) {
            if (values.tG() < GroupSize)
                return SortedMedian(values);

            ItemList2<ItemList2<IRowItem>> groups = SplitIntoGroups(values, GroupSize);
            ItemList2<IRowItem> medians = new ItemList2<IRowItem>();
            using (ItemEnumerator<ItemList2<IRowItem>> enumerator = groups.i()) {
                while (enumerator.MoveNext()) {
                    ItemList2<IRowItem> group = enumerator.Current;
                    medians.Add(SortedMedian(group));
                }
            }
            return Median(medians);
        }

        /// <summary>
        /// Cuts the list into consecutive groups of up to size items in their original order; only
        /// the last group may be shorter. For example, 20 items give 9, 9 and 2.
        /// </summary>
        private ItemList2<ItemList2<IRowItem>> SplitIntoGroups(ItemList2<IRowItem> values, int size) {
            ItemList2<ItemList2<IRowItem>> groups = new ItemList2<ItemList2<IRowItem>>();
            for (int start = 0; start < values.tG(); start += size) {
                ItemList2<IRowItem> group = new ItemList2<IRowItem>();
                for (int offset = 0; offset < size; offset++) {
                    int index = start + offset;
                    if (index < values.tG())
                        group.Add(values.yG(index));
                }
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// Returns the item at zero-based rank in sorted order. Items are split into lower, equal
        /// and higher by comparing them to the pivot, and the search recurses into one part. For
        /// example, with 10 values, rank 5, 3 lower and 2 equal, rank 5 is not below 5, so it
        /// recurses into higher with rank 0. A single-item list returns that item whatever the
        /// rank.
        /// </summary>
        private IRowItem SelectRank(ItemList2<IRowItem> values, int rank) {
            if (values.tG() == 1)
                return values.yG(0);

            IRowItem pivot = MedianOfMedians(values);
            ItemList2<IRowItem> lower = new ItemList2<IRowItem>();
            ItemList2<IRowItem> higher = new ItemList2<IRowItem>();
            ItemList2<IRowItem> equal = new ItemList2<IRowItem>();
            using (ItemEnumerator<IRowItem> enumerator = values.i()) {
                while (enumerator.MoveNext()) {
                    IRowItem value = enumerator.Current;
                    int comparison = value.CompareTo(pivot, context);
                    if (comparison < 0) {
                        lower.Add(value);
                    } else if (comparison > 0) {
                        higher.Add(value);
                    } else {
                        equal.Add(value);
                    }
                }
            }
            // Ranks below lowerCount lie in the lower part and keep their rank unchanged.
            int lowerCount = lower.tG();
            if (rank < lowerCount)
                return SelectRank(lower, rank);

            // All items in the equal part compare equal to the pivot, so any of them serves for
            // ranks in that range.
            int equalCount = equal.tG();
            if (rank < (lowerCount + equalCount))
                return equal.yG(0);

            // The rank is shifted down by the sizes of the two parts skipped.
            return SelectRank(higher, rank - lowerCount - equalCount);
        }

        /// <summary>
        /// Passes a zero TypedValue and the item to ColumnValueHelper.d. The zero is decimal 0.0M
        /// when dataType is 7 and double 0.0D otherwise.
        /// </summary>
        private IRowItem ConvertToType(IRowItem value, int dataType) => ColumnValueHelper.d(new TypedValue(dataType == 7 ? (object)0.0M : (object)0.0D), value, context);
        /// <summary>
        /// Uses the same odd/even rule as SortedMedian, but finds the ranks by selection instead of
        /// sorting.
        /// </summary>
        private IRowItem Median(ItemList2<IRowItem> values) {
            int count = values.tG();
            IRowItem middle = SelectRank(values, count / 2);
            if (count % 2 == 1)
                return middle;
            return ColumnValueHelper.V(ColumnValueHelper.d(SelectRank(values, (count / 2) - 1), middle, context), 2L);
        }

        /// <summary>
        /// For odd counts, returns the item at rank count / 2: with 5 values, rank 2. For even
        /// counts, ranks count / 2 - 1 and count / 2 are combined: with 6 values, ranks 2 and 3.
        /// Each operand goes through ConvertToType before the ColumnValueHelper.d and V calls, and
        /// the combined result goes through it once more.
        /// </summary>
        public IRowItem ComputeQuantile(ItemList2<IRowItem> values, int dataType) {
            int count = values.tG();
            IRowItem upper = SelectRank(values, count / 2);
            upper = ConvertToType(upper, dataType);
            if (count % 2 == 1)
                return upper;

            IRowItem lower = SelectRank(values, count / 2 - 1);
            lower = ConvertToType(lower, dataType);
            IRowItem result = ColumnValueHelper.V(ColumnValueHelper.d(lower, upper, context), 2L);
            result = ConvertToType(result, dataType);
            return result;
        }
    }
    internal class ColumnMetaCache {
        private IConnectionHost connection;
        private KeyValueMap<string, EvdeFen.Sql.ColumnInfo> cache = new KeyValueMap<string, EvdeFen.Sql.ColumnInfo>();

        public ColumnMetaCache(IConnectionHost host) {
            this.connection = host;
        }

        /// <summary>
        /// A catalog is appended only after a schema. Table Orders, column Id and schema dbo with
        /// no catalog give "orders.id@dbo".
        /// </summary>
        private string BuildKey(BoundarySpec column) {
            var table = column.GetTable2();
            var key = new TextBuffer(table.GetName()).Append(".").Append(column.GetColumnName());

            var schema = table.GetSchema();
            if (SqlNames.IsNullOrEmpty(schema))
                return key.ToString().ToLower();

            key.Append("@").Append(schema);

            var catalog = table.GetCatalog();
            if (SqlNames.IsNullOrEmpty(catalog))
                return key.ToString().ToLower();

            key.Append("@").Append(catalog);
            return key.ToString().ToLower();
        }

        /// <summary>
        /// Whether schema and catalog are appended depends on the table's values passed in, but the
        /// text appended comes from the metadata row. Keys therefore match BuildKey's only when
        /// both sources report the same names.
        /// </summary>
        private string BuildColumnKey(EvdeFen.Sql.ColumnInfo info, string catalog, string schema) {
            TextBuffer key = new TextBuffer(info.GetTableName()).Append(".").Append(info.GetColumnName());
            if (SqlNames.IsNullOrEmpty(schema))
                return key.ToString().ToLower();

            key.Append("@").Append(info.GetSchemaName());

            if (SqlNames.IsNullOrEmpty(catalog))
                return key.ToString().ToLower();

            key.Append("@").Append(info.GetCatalogName());
            return key.ToString().ToLower();
        }

        /// <summary>
        /// Returns null for a column without a table. Otherwise it serves the cache, or queries the
        /// connection and scans the returned columns. A requested column that is absent from the
        /// result is not cached, so each later lookup queries again.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo FindColumn(BoundarySpec column) {
            var table = column.GetTable2();
            if (table == null)
                return null;

            var key = BuildKey(column);
            EvdeFen.Sql.ColumnInfo found = null;
            if (cache.ContainsKey(key))
                found = cache.J(key);
            else {
                // A message is passed to DataAccessBase3.f only when DataAccessBase3.K is set.
                if (DataAccessBase3.K)
                    DataAccessBase3.f("[*] Querying meta-data of table '" + table.GetName() + "'");

                EvdeFen.Sql.ColumnInfo[] columns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                bool matched = false;
                foreach (EvdeFen.Sql.ColumnInfo info in columns) {
                    var columnKey = BuildColumnKey(info, table.GetCatalog(), table.GetSchema());
                    // Every column scanned is cached, not only the requested one, so later lookups
                    // on the same table hit the cache.
                    cache.x(columnKey, info);
                    if (SqlNames.NamesEqual(columnKey, key)) {
                        // A second column with the same key makes the lookup ambiguous and returns
                        // null at once; columns not yet scanned stay uncached.
                        if (matched)
                            return null;

                        found = info;
                        matched = true;
                    }
                }
            }
            return found;
        }
    }
    /// <summary>
    /// Runs one formula query through the query context. The cached flag is inverted and passed to
    /// context.I, and DataAccessBase3.T is called after every run.
    /// </summary>
    internal class QueryExecutor2 {
        private FormulaQuery query;
        private QueryContext context;
        private bool cached;
        public QueryExecutor2(QueryContext queryContext, FormulaQuery formulaQuery, bool useCache) {
            this.query = formulaQuery;
            this.context = queryContext;
            this.cached = useCache;
        }

        /// <summary>
        /// The finally block calls DataAccessBase3.T on both paths: with a null error and the
        /// result on success, or with the exception and a null result on failure. The bare throw
        /// rethrows the original exception with its stack trace.
        /// </summary>
        public IResultSet Execute(int limit) {
            IResultSet result = null;
            Exception error = null;
            try {
                if (DataAccessBase3.K)
                    DataAccessBase3.b("*** Turned into the query ***\n\t" + query.GetQuery().GetQuery().GetStatement());

                result = context.I(query, limit, !cached);
                return result;
            } catch (Exception e) {
                error = e;
                throw;
            } finally {
                DataAccessBase3.T(error, result);
            }
        }
    }
    /// <summary>
    /// Three-valued logical NOT over a single operand, optionally tied to a SQL join. Its flags
    /// affect how QueryPlanner treats it: a join makes it an outer reference, and the correlated
    /// flag marks it as correlated.
    /// </summary>
    internal class NotCondition : SourceWrapperBase, BoundaryEvaluator, IValueStore, IJoinCondition, CompositeNode, IRowItem {
        private bool correlated;
        private SqlConditionNot conditionNode;
        private SqlJoin join;
        private IQueryContext context;
        public NotCondition(SqlConditionNot node, BoundaryEvaluator operand, SqlJoin sqlJoin, bool isCorrelated) : base("NOT", operand) {
            this.correlated = isCorrelated;
            this.SetValue(node);
            this.conditionNode = node;
            this.join = sqlJoin;
        }

        public SqlJoin GetJoin() => join;
        public SqlConditionNode GetConditionNode() => conditionNode;

        /// <summary>
        /// Stores the context that MapReadRow compares with, so comparisons made before Bind use a
        /// null context. It also copies the source's cached value when there is a source.
        /// </summary>
        public override void Bind(IQueryContext queryContext) {
            base.Bind(queryContext);
            context = queryContext;
            var source = GetSource();
            if (source != null)
                SetCachedValue(source.GetCachedValue());
        }

        /// <summary>
        /// A null operand gives Unknown. A value equal to True gives False, and any other value
        /// gives True.
        /// </summary>
        protected override IRowItem MapReadRow(IRowItem value) {
            if (value.IsNull())
                return BoolValue.Unknown;

            if (value.CompareTo(BoolValue.True, context) != 0) {
                return BoolValue.True;
            }
            return BoolValue.False;
        }

        /// <summary>
        /// Reports constant no matter what the operand is, so CollectConditions and PlanJoins
        /// consider it unless other flags exclude it.
        /// </summary>
        public override bool IsConstant() => true;
        public override bool IsCorrelated() => base.IsCorrelated() || correlated;
        /// <summary>
        /// A non-null join counts as an outer reference, which makes CollectConditions skip this
        /// node and stop LIMIT pushdown.
        /// </summary>
        public override bool HasOuterReference() => join != null || base.HasOuterReference();
        /// <summary>
        /// Returns the alias of the join's table, or null when there is no join or the join has no
        /// table.
        /// </summary>
        public override string GetExpressionText() {
            if (join != null) {
                if (join.GetTable() != null)
                    return join.GetTable().GetAlias();

                return null;
            }
            return null;
        }

        protected override IRowItem MapRow(IRowItem value) => MapReadRow(value);
    }

    /// <summary>
    /// Holds per-query planning state. conditions is rebuilt by each CollectTableMatches, filters
    /// and propagator are filled by PlanJoins, and limit and offset are lowered to -1 once pushdown
    /// is ruled out.
    /// </summary>
    internal class QueryPlanner {
        private StatementOperationAnalyzer analyzer;
        private IQueryContext context;
        /// <summary>
        /// Per-table condition groups kept by CollectConditions and read by BuildCompiledQuery and
        /// IsFullyMatched.
        /// </summary>
        private KeyValueMap<SqlTable, ConditionGroup> conditions = new KeyValueMap<SqlTable, ConditionGroup>();
        /// <summary>
        /// Set after the first PlanJoins, so later calls return at once and filters stay as first
        /// built.
        /// </summary>
        private bool planned;
        /// <summary>
        /// limit and offset are -1 once CollectConditions decides they cannot be pushed, and
        /// nothing in this class raises them again.
        /// </summary>
        private int limit;
        private int offset;
        /// <summary>
        /// Stays null until PlanJoins runs. Until then, CollectConditions passes no equivalence
        /// classes.
        /// </summary>
        private EqualityPropagator propagator;
        private TableFilterMap filters = new TableFilterMap();
        public QueryPlanner(int maxRows, int skip, IQueryContext queryContext) {
            this.limit = maxRows;
            this.offset = skip;
            context = queryContext;
            analyzer = queryContext.GetScope();
        }

        private bool IsEqual(ComparisonType comparison) => comparison.Equals(EQUAL);
        private bool IsAnd(SqlLogicalOperator logicalOperator) => logicalOperator.Equals(And);
        /// <summary>
        /// Zero or one table counts as all inner. Tables without a join are ignored, and any table
        /// joined by something other than INNER returns false.
        /// </summary>
        private bool AllInnerJoins(ItemList2<SqlTable> tables) {
            if (tables.tG() <= 1)
                return true;

            using (ItemEnumerator<SqlTable> enumerator = tables.i()) {
                while (enumerator.MoveNext()) {
                    SqlTable table = enumerator.Current;
                    if (table.HasJoin() && table.GetJoin().GetJoinType() != JoinType.INNER) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sorts each top-level expression into skipped, ORDER BY clause or per-table condition
        /// group. LIMIT and OFFSET pushdown is allowed only while the analyzer reports a Partial
        /// result over exactly one table and no expression rules it out.
        /// </summary>
        private void CollectConditions(ItemList2<BoundaryEvaluator> expressions, ItemList2<SqlTable> tables, KeyValueMap<SqlTable, ConditionGroup> tableConditions, KeyValueMap<SqlTable, string> orderClauses, bool checkFalse) {
            var builder = SqlBuilder.CreateBuilder();
            bool partial = analyzer != null && analyzer.GetResultInfo() == Partial;
            var singleTable = tables.tG() == 1;
            bool canPushLimit = partial && singleTable;

            for (int index = 0; index < expressions.tG(); index++) {
                var expression = expressions.yG(index);
                // Expressions flagged by any of these four checks never become table filters, and
                // their presence stops LIMIT pushdown.
                if (expression.IsDeterministic() || expression.IsGroupKey() || expression.HasOuterReference() || expression.IsCorrelated()) {
                    canPushLimit = false;
                    continue;
                }

                // Only the first table is tried: both branches break out of the loop after one
                // pass.
                if (singleTable && partial && expression.IsPartOfOrderBy()) {
                    using (ItemEnumerator<SqlTable> enumerator = tables.i()) {
                        while (enumerator.MoveNext()) {
                            SqlTable table = enumerator.Current;
                            var orderBy = this.BuildOrderBy(expression, table, builder);
                            if (orderBy != null) {
                                orderClauses.x(table, orderBy);
                                // The pushed ORDER BY expression is removed from the caller's
                                // list. The post-decrement makes the next loop pass read the item
                                // that moved into this index.
                                expressions.RemoveAt(index--);
                                break;
                            }
                            // An ORDER BY that cannot be pushed makes a LIMIT unsafe, since the
                            // database would cut rows before the final sort.
                            canPushLimit = false;
                            break;
                        }
                    }
                    continue;
                }

                // Non-constant expressions are skipped without affecting LIMIT pushdown.
                if ( ! expression.IsConstant()) {
                    continue;
                }

                // Without a WHERE clause the limit is not pushed, and Unknown groups below are not
                // kept.
                bool hasWhere = analyzer.HasWhere();
                if (!hasWhere)
                    canPushLimit = false;
                var allInner = this.AllInnerJoins(tables);
                using (ItemEnumerator<SqlTable> enumerator = tables.i()) {
                    while (enumerator.MoveNext()) {
                        var table = enumerator.Current;

                        // Equivalence classes are offered only after PlanJoins has built the
                        // propagator, and only when no table has an outer join.
                        var classes = propagator == null || allInner == false ? null : propagator.GetClasses();
                        ConditionSet subQueries = new ConditionSet();
                        var group = this.BuildConditions(expression, table, classes, subQueries, checkFalse);
                        if (group == null)
                            continue;

                        // After Combine, a group with several alternatives stops LIMIT pushdown.
                        // Unknown groups go to tableConditions.x only when there is a WHERE
                        // clause, and IsFalse groups always do. Any other group is dropped and
                        // also stops pushdown.
                        group.Combine();
                        if (group.HasMultiple())
                            canPushLimit = false;

                        if (group.IsUnknown()) {
                            if (hasWhere)
                                tableConditions.x(table, group);
                        } else if (group.IsFalse())
                            tableConditions.x(table, group);
                        else {
                            canPushLimit = false;
                        }
                    }
                }
            }
            // Both fields drop to -1 together, so BuildCompiledQuery appends neither LIMIT nor
            // OFFSET.
            if (!canPushLimit) {
                limit = offset = -1;
            }
        }

        /// <summary>
        /// Needs the analyzer to allow ORDER BY pushdown, an OrderByClause whose parts are all
        /// pushable against the ORDER BY operations, and at least one order spec. The text starts
        /// with a space so it can be appended straight after the WHERE text.
        /// </summary>
        private string BuildOrderBy(BoundaryEvaluator expression, SqlTable table, SqlBuilder builder) {
            if (!analyzer.CanPushDownOrder())
                return null;

            if (expression is OrderByClause && this.IsPushable(expression, table, GetOperations(OrderBy), null, null, null)) {
                var specs = ((OrderByClause)expression).GetOrderSpecs();
                if (specs == null || specs.Size() == 0)
                    return null;

                var clause = new TextBuffer();
                clause.Append(" ORDER BY ").Append(builder.BuildOrderBy(specs));
                return clause.ToString();
            }
            return null;
        }

        /// <summary>
        /// Recursively builds a ConditionGroup for one table. Comparisons are leaves passed to
        /// BuildFilter with a pushable flag; AND and OR need both sides to succeed, and NOT wraps
        /// its only child through CombineAll. Other node types, or a failed side, give null. A
        /// replacement map is created only when equivalence classes are given.
        /// </summary>
        private ConditionGroup BuildConditions(BoundaryEvaluator expression, SqlTable table, EquivalenceClasses classes, ConditionSet subQueries, bool checkFalse) {
            if (expression is ComparisonCondition) {
                ColumnMap2 replacements = classes == null ? null : new ColumnMap2();
                bool pushable = IsPushable(expression, table, GetOperations(Where), classes, replacements, subQueries);
                return ((ComparisonCondition)expression).BuildFilter(analyzer, pushable, table, replacements, subQueries, context, checkFalse);
            }
            if (expression is LogicalCondition) {
                var logical = (LogicalCondition)expression;
                var left = logical.GetLeft2();
                var leftGroup = this.BuildConditions(left, table, classes, subQueries, checkFalse);
                if ( leftGroup == null)
                    return null;
                var right = logical.GetRight2();
                var rightGroup = this.BuildConditions(right, table, classes, subQueries, checkFalse);
                if (rightGroup == null)
                    return null;
                if (logical.GetLogicalOperator() != And)
                    return leftGroup.OrWith(rightGroup);

                return leftGroup.AndWith(rightGroup, context);
            }
            if (expression is NotCondition) {
                var negation = (NotCondition)expression;
                var inner = this.BuildConditions(negation.GetChildren().yG(0), table, classes, subQueries, checkFalse);
                if (inner == null)
                    return null;
                return inner.CombineAll(context);
            }
            return null;
        }

        private ItemList2<object> GetOperations(OperationRank rank) => analyzer.GetOperations(rank);

        /// <summary>
        /// True when every leaf refers to this table, or is a leaf for which HasArguments is true.
        /// An expression that contains the given operations is not pushable; scalar subqueries are
        /// then added to subQueries, and otherwise replacements is cleared.
        /// </summary>
        private bool IsPushable(BoundaryEvaluator expression, SqlTable table, ItemList2<object> operations, EquivalenceClasses classes, ColumnMap2 replacements, ConditionSet subQueries) {
            // The cast requires every expression and child checked here to implement IValueStore,
            // or InvalidCastException is thrown.
            if (((IValueStore)expression).ContainsAll(operations)) {
                if (expression is ScalarSubQuery && subQueries != null) {
                    subQueries.Add(expression);
                } else if (replacements != null) {
                     replacements.Clear();
                }

                return false;
            }

            ItemList2<CompositeNode> children = expression.GetChildren();
            if (children != null) {
                bool pushable = true;
                using (ItemEnumerator<CompositeNode> enumerator = children.i()) {
                    while (enumerator.MoveNext()) {
                        CompositeNode child = enumerator.Current;
                        // When neither replacements nor subQueries is collected, the first failure
                        // ends the walk. Otherwise every child is still visited so that all peers
                        // and subqueries are gathered.
                        if (!this.IsPushable(child, table, operations, classes, replacements, subQueries)) {
                            if (replacements == null && subQueries == null) {
                                return false;
                            }
                            pushable = false;
                        }
                    }
                }
                return pushable;
            }

            if (expression.HasArguments())
                return true;

            // Any other leaf that is not a column cannot be pushed, and the replacements gathered
            // so far are discarded.
            if (!(expression is BoundarySpec)) {
                if (replacements != null)
                    replacements.Clear();

                return false;
            }

            BoundarySpec column = (BoundarySpec)expression;
            if (SqlNames.NamesEqual(column.GetTable2().GetAlias(), table.GetAlias()))
                return true;

            if (classes == null)
                return false;

            // A column of another table stays non-pushable here. Its peer in this table, if found,
            // goes to replacements.XB with the column for BuildFilter to use.
            BoundarySpec peer = classes.FindPeer(column, table);
            if (peer != null)
                replacements.XB(column, peer);

            return false;
        }

        /// <summary>
        /// Builds join predicates for one table. Under AND, children keep the caller's level; under
        /// OR, the level becomes the lower of DEFINE_ONE and the caller's level. Results are
        /// combined with UnionAll for OR and IntersectAll for AND, and other node types give null.
        /// </summary>
        private PredicateMap BuildPredicates(BoundaryEvaluator expression, SqlTable table, ItemList2<SqlTable> joinedTables, bool isJoin, bool isInnerJoin, MatchLevel level, ColumnMetaCache metaCache) {
            if (expression is ComparisonCondition) {
                return this.BuildComparisonPredicates((ComparisonCondition)expression, table, joinedTables, isJoin, isInnerJoin, level);
            }
            if (expression is LogicalCondition) {
                LogicalCondition logical = (LogicalCondition)expression;

                MatchLevel childLevel = level;
                if (!IsAnd(logical.GetLogicalOperator())) {
                    childLevel = DEFINE_ONE;
                    if (childLevel.CompareTo(level) > 0)
                        childLevel = level;
                }

                BoundaryEvaluator left = logical.GetLeft2();
                PredicateMap leftPredicates = this.BuildPredicates(left, table, joinedTables, isJoin, isInnerJoin, childLevel, metaCache);
                BoundaryEvaluator right = logical.GetRight2();
                PredicateMap rightPredicates = this.BuildPredicates(right, table, joinedTables, isJoin, isInnerJoin, childLevel, metaCache);
                if (logical.GetLogicalOperator() != And)
                    return TableFilterMap.UnionAll(leftPredicates, rightPredicates, childLevel, metaCache);
                return TableFilterMap.IntersectAll(leftPredicates, rightPredicates, childLevel, metaCache);
            }
            return null;
        }
        /// <summary>
        /// Gives a PredicateMap keyed on this table's column, with criteria on columns of tables
        /// already joined. Comparisons inside a select get DEFINE_ZERO, EQUAL keeps the caller's
        /// level, and other comparisons get at most DEFINE_ONE. Any operand that is not a column,
        /// is standalone, or refers to a table not yet joined gives null.
        /// </summary>
        private PredicateMap BuildComparisonPredicates(ComparisonCondition comparison, SqlTable table, ItemList2<SqlTable> joinedTables, bool isJoin, bool isInnerJoin, MatchLevel level) {
            CriteriaGroup criteria = null;
            BoundarySpec ownColumn = null;
            MatchLevel match;
            if ( ! comparison.IsInSelect()) {
                 if (this.IsEqual(comparison.GetComparisonType())) {
                    match = level;
                } else {
                    match = DEFINE_ONE;
                    if ((match).CompareTo(level) > 0)
                        match = level;
                }
            } else {
                match = DEFINE_ZERO;
            }
            CriteriaDisjunction disjunction;
            using (ItemEnumerator<CompositeNode> enumerator = comparison.GetChildren().i()) {
                while (enumerator.MoveNext()) {
                    CompositeNode operand = enumerator.Current;
                    if (!(operand is BoundarySpec)) {
                        return null;
                    }
                    if (operand.IsStandalone()) {
                        return null;
                    }
                    // When several operands belong to this table, the last one becomes the key.
                    if (SqlNames.NamesEqual(((QueryExpressionBase)operand).GetTable2().GetAlias(), table.GetAlias())) {
                        ownColumn = (BoundarySpec)operand;
                        continue;
                    }
                    if (!this.ReferencesOnly(operand, joinedTables)) {
                        return null;
                    }
                    // On an outer join, a DEFINE_ONE match is lowered to DEFINE_ZERO unless the
                    // operand has arguments and the comparison needs evaluation. The lowered value
                    // stays in effect for the later operands.
                    if (match == DEFINE_ONE && isJoin & (isInnerJoin == false)) {
                        if ( !(operand.HasArguments() && comparison.NeedsEvaluation()) ) {
                            match = DEFINE_ZERO;
                        }
                    }
                    if (criteria == null) {
                        criteria = new CriteriaGroup();
                    }
                    criteria.Add(new Criteria2(new ColumnReference((BoundarySpec)operand, context.GetOuterContext()), comparison.GetComparisonType(), match));
                }
            }
            // A predicate needs both a column of this table and at least one column of another
            // table; otherwise there is nothing to relate.
            if (ownColumn == null || criteria == null) {
                return null;
            }
            ColumnReference reference = new ColumnReference(ownColumn, context.GetOuterContext());
            disjunction = new CriteriaDisjunction(reference, criteria);
            return new PredicateMap(reference, disjunction, context);
        }
        /// <summary>
        /// True when every leaf is a HasArguments leaf or a column whose table alias appears in
        /// tables. With an empty table list, every column leaf fails.
        /// </summary>
        private bool ReferencesOnly(BoundaryEvaluator expression, ItemList2<SqlTable> tables) {

            ItemList2<CompositeNode> children = expression.GetChildren();
            if (children == null || children.tG() == 0) {
                if (expression.HasArguments()) {
                    return true;
                }
                if (!(expression is QueryExpressionBase))
                    return false;

                SqlTable owner = ((QueryExpressionBase)expression).GetTable2();
                using (ItemEnumerator<SqlTable> enumerator = tables.i()) {
                    while (enumerator.MoveNext()) {
                        var candidate = enumerator.Current;
                        if (SqlNames.NamesEqual(owner.GetAlias(), candidate.GetAlias()))
                            return true;
                    }
                }
                return false;
            }

            using (ItemEnumerator<CompositeNode> enumerator = children.i()) {
                while (enumerator.MoveNext()) {
                    BoundaryEvaluator child = enumerator.Current;
                    if (!this.ReferencesOnly(child, tables)) {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// For a nested join, the nested table is handled first and then the table of its join is
        /// used. Predicates are built only against tables added before this one, and the table is
        /// appended afterwards. With tables A and B and A.x = B.y, A sees no joined tables and gets
        /// nothing, while B gets a predicate on B.y with a criterion on A.x.
        /// </summary>
        private void AddJoinPredicates(IJoinCondition condition, SqlTable table, ItemList2<SqlTable> joinedTables, bool isJoin, bool isInnerJoin, ColumnMetaCache metaCache) {
            if (table.IsNestedJoinTable()) {
                var nested = table.GetNestedJoin();
                this.AddJoinPredicates(condition, nested, joinedTables, isJoin, isInnerJoin, metaCache);
                table = nested.GetJoin().GetTable();
            }
            PredicateMap predicates = this.BuildPredicates((BoundaryEvaluator)condition, table, joinedTables, isJoin, isInnerJoin, DEFINE_TWO, metaCache);
            filters.Merge(table, predicates, metaCache);
            joinedTables.Add(table);
        }
        /// <summary>
        /// Only constant, uncorrelated join conditions that are neither group keys nor ORDER BY
        /// parts are planned. Each condition starts a fresh joinedTables list, so table order
        /// matters separately for each condition. The propagator is created after the loop, once
        /// filters are filled, and planned is set even when nothing matched.
        /// </summary>
        public void PlanJoins(ItemList2<BoundaryEvaluator> expressions, ItemList2<SqlTable> tables, ColumnMetaCache metaCache) {
            if (this.planned) {
                return;
            }
            using (ItemEnumerator<BoundaryEvaluator> enumerator = expressions.i()) {
                while (enumerator.MoveNext()) {
                    BoundaryEvaluator expression = enumerator.Current;
                    if ( ! expression.IsGroupKey() && !expression.IsPartOfOrderBy() && expression.IsConstant() && !expression.IsCorrelated() && (expression is IJoinCondition)) {
                        IJoinCondition condition = (IJoinCondition)expression;
                        SqlJoin join = condition.GetJoin();

                        bool isJoin = join != null;
                        bool isInnerJoin = isJoin && join.GetJoinType().Equals(INNER);
                        ItemList2<SqlTable> joinedTables = new ItemList2<SqlTable>();
                        using (ItemEnumerator<SqlTable> tableEnumerator = tables.i()) {
                            while (tableEnumerator.MoveNext()) {
                                SqlTable table = tableEnumerator.Current;
                                this.AddJoinPredicates(condition, table, joinedTables, isJoin, isInnerJoin, metaCache);
                            }
                        }
                    }
                }
            }
            this.EnsurePropagator(tables, metaCache);
            planned = true;
        }

        private void EnsurePropagator(ItemList2<SqlTable> tables, ColumnMetaCache metaCache) {
            if (propagator == null)
                propagator = new EqualityPropagator(tables, filters, metaCache);
        }

        /// <summary>
        /// Resolves at DEFINE_TWO. A shift of -1 leaves column indices as they are.
        /// </summary>
        public PredicateMap GetTableFilter(SqlTable table, int shift, ColumnMetaCache metaCache) => filters.ResolveFor(table, shift, DEFINE_TWO, metaCache);

        /// <summary>
        /// Pairs every item on the left with every item on the right through And. Two items and
        /// three items give six; an empty side gives an empty list.
        /// </summary>
        private ItemList2<FilterCondition> CrossAnd(ItemList2<FilterCondition> left, ItemList2<FilterCondition> right) {
            ItemList2<FilterCondition> result = new ItemList2<FilterCondition>();
            using (ItemEnumerator<FilterCondition> outer = left.i()) {
                while (outer.MoveNext()) {
                    FilterCondition first = outer.Current;
                    using (ItemEnumerator<FilterCondition> inner = right.i()) {
                        while (inner.MoveNext()) {
                            var second = inner.Current;
                            result.Add(first.And(second, context));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clears the previous groups first, so each call reflects only the expressions given.
        /// CollectConditions may also remove the pushed ORDER BY expression from the list and reset
        /// limit and offset.
        /// </summary>
        public KeyValueMap<SqlTable, string> CollectTableMatches(ItemList2<BoundaryEvaluator> expressions, ItemList2<SqlTable> tables, bool checkFalse) {
            conditions.Clear();
            KeyValueMap<SqlTable, string> orderClauses = new KeyValueMap<SqlTable, string>();
            this.CollectConditions(expressions, tables, conditions, orderClauses, checkFalse);
            return orderClauses;
        }

        /// <summary>
        /// Builds one WHERE statement per combination of per-table alternatives. When any recorded
        /// group IsFalse and checkFalse is set, it returns no statements at once. The distinct flag
        /// is set if any group reports IsDistinct.
        /// </summary>
        public CompiledQuery BuildCompiledQuery(ItemList2<BoundaryEvaluator> expressions, ItemList2<SqlTable> tables, string extraWhere, bool checkFalse) {
            KeyValueMap<SqlTable, string> orderClauses = CollectTableMatches(expressions, tables, checkFalse);

            ItemList2<FilterCondition> combined = new ItemList2<FilterCondition>();
            bool distinct = false;
            using (ItemEnumerator<SqlTable> enumerator = tables.i()) {
                while (enumerator.MoveNext()) {
                    SqlTable table = enumerator.Current;
                    ConditionGroup group = this.conditions.ContainsKey(table) ? this.conditions.J(table) : null;
                    if (group == null)
                        continue;

                    if (group.IsDistinct())
                        distinct = true;
                    if (checkFalse && group.IsFalse())
                        return new CompiledQuery(new string[0], distinct);

                    ItemList2<FilterCondition> items = group.GetItems();
                    // The first table with a group supplies its own item list; each later group
                    // multiplies the alternatives through CrossAnd.
                    combined = combined.tG() <= 0 ? items : CrossAnd(combined, items);
                }
            }

            // At least one slot is reserved. It holds only the extra condition, or an empty
            // string, when no table contributed a condition.
            string[] statements = new string[combined.tG() > 0 ? combined.tG() : 1];
            statements[0] = extraWhere != null ? "WHERE " + extraWhere : "";
            for (int index = 0; index < combined.tG(); index++) {
                // With two combined items and extraWhere "x=1", this gives "WHERE c1 AND x=1" and
                // "WHERE c2 AND x=1".
                statements[index] = "WHERE " + combined.yG(index).GetText();
                if (extraWhere != null)
                    statements[index] += " AND " + extraWhere;
            }
            // With several statements, ORDER BY, LIMIT and OFFSET are not added, since each
            // statement would apply them separately.
            if (statements.Length > 1)
                return new CompiledQuery(statements, distinct);

            var sql = new TextBuffer(statements[0]);

            var firstTable = tables.yG(0);
            string orderBy = orderClauses.ContainsKey(firstTable) ? orderClauses.J(firstTable) : "";
            if (orderBy.Length > 0)
                sql.Append(orderBy);

            var canLimit = analyzer.CanLimit(offset);
            var canOffset = analyzer.CanOffset();
            // When the offset cannot be sent, it is added to the limit so the skipped rows are
            // still fetched. For example, limit 10 with offset 5 gives " LIMIT 15", or " LIMIT 10
            // OFFSET 5" when offsets are allowed. An offset of -1 is not added.
            if (limit >= 0 && canLimit) {
                int count = limit;
                if (offset >= 0 && !canOffset)
                    count += offset;

                sql.Append(" LIMIT ").Append(count.ToString());
            }
            // OFFSET is appended only for a positive offset, so an offset of 0 adds nothing.
            if (offset > 0 && canOffset)
                sql.Append(" OFFSET ").Append(offset.ToString());

            statements[0] = sql.ToString();
            return new CompiledQuery(statements, distinct);
        }

        /// <summary>
        /// True only when a group was recorded for the table and that group reports IsFalse.
        /// </summary>
        public bool IsFullyMatched(SqlTable table) {
            bool matched;
            ConditionGroup group = conditions.ContainsKey(table) ? conditions.J(table) : null;
            matched = group != null && group.IsFalse();
            return matched;
        }

        /// <summary>
        /// Holds the statements and the flag passed to the constructor as isDistinct; IsEmpty
        /// returns that same flag.
        /// </summary>
        public sealed class CompiledQuery {
            private string[] statements;
            private bool distinct;
            public CompiledQuery(string[] sql, bool isDistinct) {
                this.statements = sql;
                this.distinct = isDistinct;
            }

            public string[] GetSql() => statements;
            public bool IsEmpty() => distinct;
        }

    }

    /// <summary>
    /// Maps each table to the join predicates gathered for it. The static helpers accept null on
    /// either side and return null when both sides are null.
    /// </summary>
    internal class TableFilterMap : KeyValueMap<SqlTable, PredicateMap> {
        public static PredicateMap IntersectAll(PredicateMap left, PredicateMap right, MatchLevel level, ColumnMetaCache metaCache) {
            if (left != null)
                return left.Intersect(right, level, metaCache);

            // With only the right side present, the right side is intersected with null, so each
            // of its columns still passes through AndWith.
            return right == null ? null : right.Intersect(left, level, metaCache);
        }

        public static PredicateMap UnionAll(PredicateMap left, PredicateMap right, MatchLevel level, ColumnMetaCache metaCache) {
            if (left != null)
                return left.Union(right, level, metaCache);

            return right == null ? null : right.Union(left, level, metaCache);
        }

        /// <summary>
        /// A null predicate map is ignored, and the first map for a table is stored as is. Later
        /// maps are intersected at DEFINE_ONE, and a null intersection leaves the map untouched.
        /// </summary>
        public void Merge(SqlTable table, PredicateMap predicates, ColumnMetaCache metaCache) {
            if (predicates == null)
                return;

            PredicateMap existing = ContainsKey(table) ? this.J(table) : null;
            if (existing == null) {
                x(table, predicates);
                return;
            }

            existing = IntersectAll(existing, predicates, DEFINE_ONE, metaCache);
            if (existing != null)
                x(table, existing);
        }

        /// <summary>
        /// Intersecting with null runs each column's criteria through AndWith at the given level.
        /// PruneEmpty then drops columns with no usable criteria, and a non-negative shift rewrites
        /// the value indices of this table's columns.
        /// </summary>
        public PredicateMap ResolveFor(SqlTable table, int shift, MatchLevel level, ColumnMetaCache metaCache) {
            PredicateMap predicates = ContainsKey(table) ? this.J(table) : null;
            predicates = predicates == null ? null : predicates.Intersect(null, level, metaCache);
            if (predicates != null)
                predicates = predicates.PruneEmpty(level);
            if (predicates != null && shift >= 0)
                predicates.ApplyLimit(table, shift);
            return predicates;
        }
    }

    /// <summary>
    /// Keyed by column and ordered by the outer context, which is cast to
    /// IComparer&lt;ColumnReference&gt;, so a context of another type makes the constructor throw
    /// InvalidCastException. Each key maps to a CriteriaDisjunction.
    /// </summary>
    internal class PredicateMap : GroupedDictionary<ColumnReference, CriteriaDisjunction> {
        private IQueryContext context;
        public PredicateMap(ColumnReference column, CriteriaDisjunction criteria, IQueryContext queryContext) : base((System.Collections.Generic.IComparer<ColumnReference>)queryContext.GetOuterContext()) {
            XB(column, criteria);
            context = queryContext;
        }

        /// <summary>
        /// Builds a new map rather than editing either input. Columns found in both maps are
        /// combined with AndWith; columns found in only one are passed through AndWith with null.
        /// Columns whose result is null are dropped, and null is returned when none remain. The
        /// level must be DEFINE_ONE or DEFINE_TWO.
        /// </summary>
        public PredicateMap Intersect(PredicateMap other, MatchLevel level, ColumnMetaCache metaCache) {
            AssertHelper.Assert(level == DEFINE_ONE || (level == DEFINE_TWO));
            PredicateMap result = null;

            foreach (ColumnReference column in Keys) {
                var criteria = (CriteriaDisjunction)yj(column);
                var otherCriteria = other != null && other.ContainsKey(column) ? (CriteriaDisjunction)other.yj(column) : null;
                var combined = criteria.AndWith(otherCriteria, level, metaCache, context);
                if (combined != null) {
                    if (result == null)
                        result = new PredicateMap(column, combined, context);
                    else
                        result.XB(column, combined);
                }
            }

            // Without another map only this map's columns exist, and all of them have been
            // processed above.
            if (other == null)
                return result;

            // Columns shared with this map were already combined above, so only the other map's
            // own columns are handled here.
            foreach (ColumnReference column in other.Keys) {
                if (ContainsKey(column))
                    continue;
                var criteria = (CriteriaDisjunction)other.yj(column);

                criteria = criteria.AndWith(null, level, metaCache, context);
                if (criteria != null) {
                    if (result == null)
                        result = new PredicateMap(column, criteria, context);
                    else
                        result.XB(column, criteria);
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors Intersect, but combines columns with OrWith. Columns present in only one map are
        /// run through OrWith with null, and columns that come out null are dropped.
        /// </summary>
        public PredicateMap Union(PredicateMap other, MatchLevel level, ColumnMetaCache metaCache) {
            AssertHelper.Assert(level == DEFINE_ONE || (level == DEFINE_TWO));
            PredicateMap result = null;
            foreach (ColumnReference column in Keys) {
                CriteriaDisjunction criteria = (CriteriaDisjunction)yj(column);
                var otherCriteria = other != null && other.ContainsKey(column) ? (CriteriaDisjunction)other.yj(column) : null;
                var combined = criteria.OrWith(otherCriteria, level, metaCache, context);
                if (combined != null) {
                    if (result == null)
                        result = new PredicateMap(column, combined, context);
                    else
                        result.XB(column, combined);
                }
            }

            if (other == null)
                return result;

            foreach (ColumnReference column in other.Keys) {
                if (ContainsKey(column))
                    continue;

                var criteria = (CriteriaDisjunction)other.yj(column);

                criteria = criteria.OrWith(null, level, metaCache, context);
                if (criteria != null) {
                    if (result == null)
                        result = new PredicateMap(column, criteria, context);
                    else
                        result.XB(column, criteria);
                }
            }
            return result;
        }
        /// <summary>
        /// Lowers the value index of every column that belongs to the given table, both each key
        /// column and each criterion's column. ReduceBy acts once per ColumnReference, so a column
        /// reached twice is shifted only once. Each CriteriaGroup is cast to
        /// ItemList2&lt;Criteria2&gt; for enumeration.
        /// </summary>
        public void ApplyLimit(SqlTable table, int shift) {
            foreach (CriteriaDisjunction criteria in Values) {
                ColumnReference column = criteria.GetTable();
                if (SqlNames.NamesEqual(column.GetValue(), table.GetAlias()))
                    column.ReduceBy(shift);

                using (ItemEnumerator<CriteriaGroup> groups = criteria.i()) {
                    while (groups.MoveNext()) {
                        using (ItemEnumerator<Criteria2> items = ((ItemList2<Criteria2>)groups.Current).i()) {
                            while (items.MoveNext()) {
                                ColumnReference other = items.Current.GetColumn();
                                if (SqlNames.NamesEqual(other.GetValue(), table.GetAlias()))
                                    other.ReduceBy(shift);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects first the columns whose non-empty criteria give nothing from FilterCriteria at
        /// this level, then removes them, so the map is not changed while its keys are enumerated.
        /// It returns this unchanged when nothing was collected, and null when empty.tG() equals
        /// x().
        /// </summary>
        public PredicateMap PruneEmpty(MatchLevel level) {
            ItemList2<ColumnReference> empty = null;
            foreach (ColumnReference column in Keys) {
                CriteriaDisjunction criteria = (CriteriaDisjunction)yj(column);
                if (criteria.tG() > 0 && criteria.FilterCriteria(level) == null) {
                    if (empty == null)
                        empty = new ItemList2<ColumnReference>();
                    empty.Add(column);
                }
            }
            if (empty == null)
                return this;

            if (empty.tG() == x())
                return null;

            using (ItemEnumerator<ColumnReference> enumerator = empty.i()) {
                while (enumerator.MoveNext()) {
                    ColumnReference column = enumerator.Current;
                    Remove(column);
                }
            }
            return this;
        }

        public IQueryContext GetContext() => context;
    }

    /// <summary>
    /// The setter is protected, so only subclasses such as ColumnReference can replace the held
    /// value.
    /// </summary>
    internal abstract class ValueHolder<TValue> {
        private TValue value;
        protected ValueHolder(TValue initial) {
            value = initial;
        }
        public TValue GetValue() => value;
        protected void SetValue(TValue newValue) {
            value = newValue;
        }
    }
    /// <summary>
    /// Identifies a column by table alias and column name for use as a PredicateMap key, with a
    /// lazily known data type. Inside this class, GetValue() returns the alias string, while
    /// base.GetValue() returns the column itself.
    /// </summary>
    internal class ColumnReference : ValueHolder<BoundarySpec> {
        private bool reduced;
        /// <summary>
        /// Sentinels: a hash of -1 means not yet computed, and int.MinValue means the data type is
        /// unknown.
        /// </summary>
        private int hashCode = -1, dataType = int.MinValue;
        private CacheFactory comparer;

        public ColumnReference(BoundarySpec column, CacheFactory columnComparer) : base(column) {
            comparer = columnComparer;
        }

        /// <summary>
        /// Looks up the type through the metadata cache only while it is still unknown. It returns
        /// false when the cache finds no single matching column, and leaves the type unknown so a
        /// later call can retry.
        /// </summary>
        public bool TryLoadDataType(ColumnMetaCache metaCache) {
            if (dataType != int.MinValue)
                return true;

            var column = base.GetValue();
            var info = metaCache.FindColumn(column);
            if (info == null)
                return false;
            dataType = info.GetDataType();
            return true;
        }

        public int GetDataType() => dataType;
        /// <summary>
        /// The type can be set only once, and never to the unknown sentinel. When it differs from
        /// the column's GetLength, the column's original value is replaced with the value of the
        /// result from ColumnValueHelper.I.
        /// </summary>
        public void SetDataType(int type, IQueryContext queryContext) {
            if (dataType != int.MinValue || type == int.MinValue)
                return;

            dataType = type;
            BoundarySpec column = base.GetValue();
            if (type == column.GetLength())
                return;

            IRowItem converted = ColumnValueHelper.I(column, type, queryContext);
            ((IRowItem)column).SetOriginalValue(converted.GetValue());
        }

        /// <summary>
        /// Applies at most once, so repeated ApplyLimit passes do not shift twice. The index is set
        /// on the object returned by CloneForCurrent, which then replaces the held column; for
        /// example, index 7 with shift 3 becomes 4.
        /// </summary>
        public void ReduceBy(int shift) {
            if (reduced)
                return;

            reduced = true;
            var copy = base.GetValue().CloneForCurrent();
            copy.SetValueIndex(copy.GetValueIndex() - shift);
            SetValue(copy);
        }

        public string GetValue() => base.GetValue().GetTable2().GetAlias();
        public bool IsDerived() => base.GetValue().HasValueExpression();
        public int CompareTo(ColumnReference other) => comparer.Compare(this, other);

        /// <summary>
        /// Lowercases alias plus column name, so "O" and "Id" hash "oid". Derived columns keep the
        /// -1 sentinel as their hash.
        /// </summary>
        public override int GetHashCode() {
            if (hashCode == -1 && !(IsDerived()))
                hashCode = (GetValue() + base.GetValue().GetColumnName()).ToLower().GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Equal when the two objects are the same instance or have the same hash code.
        /// </summary>
        public override bool Equals(object other) => this == other || GetHashCode() == other.GetHashCode();

        /// <summary>
        /// Orders column references for PredicateMap keys. The same instance compares as 0. When
        /// both columns are derived, their own CompareTo decides with the query context. Otherwise
        /// the column name is compared first and the table alias second: "a.id" and "b.id" have
        /// equal names, so their aliases decide.
        /// </summary>
        public sealed class ColumnReferenceComparer : CacheFactory, System.Collections.Generic.IComparer<ColumnReference> {
            private IQueryContext context;
            public ColumnReferenceComparer(IQueryContext queryContext) {
                context = queryContext;
            }
            public int Compare(ColumnReference left, ColumnReference right) {
                if (left == right)
                    return 0;

                var leftColumn = ((ValueHolder<BoundarySpec>)left).GetValue();
                var rightColumn = ((ValueHolder<BoundarySpec>)right).GetValue();
                if (leftColumn.HasValueExpression() && rightColumn.HasValueExpression())
                    return leftColumn.CompareTo(rightColumn, context);

                int result = SqlNames.CompareText(leftColumn.GetColumnName(), rightColumn.GetColumnName());
                if (result != 0)
                    return result;

                return SqlNames.CompareText(leftColumn.GetTable2().GetAlias(), rightColumn.GetTable2().GetAlias());
            }
        }
    }
}
