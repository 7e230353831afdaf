/*
 * Provides helpers for query planning. A median calculator picks values by rank with a
 * median-of-medians pivot. A column metadata cache runs one lookup per table. A query executor
 * wraps reader execution in trace enter/exit calls. A NOT condition node gives three-valued
 * negation. JoinPlanner.PlanJoins builds a JoinPlan per table into a TablePlanMap, and GetPlan
 * takes, prunes and re-indexes it. BuildWhereClauses calls CollectFilters to fill per-table filter
 * groups and ORDER BY text. CollectFilters can also clear limit and offset to -1, and its
 * CanPushDown calls record query parameters by table alias for GetParameters to return later.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Finds a median by rank selection, not a full sort. SelectNth splits values around a pivot
	/// from PivotOf. PivotOf sorts small lists directly; otherwise it takes the sorted median of
	/// each group of groupSize values and then selects the median of those medians.
	/// </summary>
	internal class MedianCalculator {
	/// <summary>
	/// Built from the same settings as the Compare calls in SelectNth, so Array.Sort and
	/// partitioning order values the same way.
	/// </summary>
	private MedianCalculator.ValueComparer comparer;
	private IQuerySettings settings;
	public MedianCalculator(IQuerySettings settings) {
		comparer = new MedianCalculator.ValueComparer(settings);
		this.settings = settings;
	}
	/// <summary>
	/// Copies the values to an array, sorts it and reads the middle; an even count averages the two
	/// middle items. Example: 1,3,5,7 gives count/2 = 2, middle 5, neighbour sorted[1] = 3, result
	/// (3+5)/2 = 4. Expects at least one value.
	/// </summary>
	private IComparableValue SortedMedian(ItemList<IComparableValue> values) {
		int count = values.CM();
		IComparableValue[] sorted = values.f(typeof(IComparableValue)) as IComparableValue[];
		Array.Sort<IComparableValue>(sorted, comparer);
		IComparableValue middle = sorted[count / 2];
		if ( count % 2 == 1 ) {
			return middle;
		}
		// Unlike Median, this average is not converted through ToResultType, because it only
		// serves as a pivot.
		return DataValue.Divide(DataValue.Add(sorted[count / 2 - 1], middle, this.settings), 2L);
	}
	/// <summary>
	/// Lists shorter than groupSize are sorted directly. Longer ones are split, each group's sorted
	/// median is collected, and the median of those is chosen by selection. Example: 20 values give
	/// groups of 9, 9 and 2, so three medians.
	/// </summary>
	private IComparableValue PivotOf(ItemList<IComparableValue> values) {
		if ( values.CM() < MedianCalculator.groupSize ) {
			return SortedMedian(values);
		}
		ItemList<ItemList<IComparableValue>> groups = SplitIntoGroups(values, MedianCalculator.groupSize);
		ItemList<IComparableValue> medians = new ItemList<IComparableValue>();
		ItemEnumerator2<ItemList<IComparableValue>> enumerator = groups.i();
		try {
			while ( enumerator.MoveNext() ) {
				ItemList<IComparableValue> group = enumerator.Current;
				medians.Add(SortedMedian(group));
			}
		} finally {
			if ( enumerator != null ) {
				((IDisposable)enumerator).Dispose();
			}
		}
		return MedianBySelection(medians);
	}
	/// <summary>
	/// Cuts the list into consecutive chunks of size items; the last chunk holds the remainder.
	/// Example: 20 values with size 9 give chunks at indexes 0-8, 9-17 and 18-19.
	/// </summary>
	private ItemList<ItemList<IComparableValue>> SplitIntoGroups(ItemList<IComparableValue> values, int size) {
		ItemList<ItemList<IComparableValue>> groups = new ItemList<ItemList<IComparableValue>>();
		for ( int start = 0; start < values.CM(); start += size ) {
			ItemList<IComparableValue> group = new ItemList<IComparableValue>();
			// The inner bound check keeps the last chunk from reading past the end when the count
			// is not a multiple of size.
			for ( int offset = 0; offset < size; offset++ ) {
				int index = start + offset;
				if ( index < values.CM() ) {
					group.Add(values.hx(index));
				}
			}
			groups.Add(group);
		}
		return groups;
	}
	/// <summary>
	/// Returns the value of zero-based rank in sorted order. It partitions around the pivot into
	/// lower, equal and higher lists, then recurses only into the part holding the rank. Example:
	/// 4,1,4,9 with rank 2 gives a pivot of 4, so lower {1}, equal {4,4}, higher {9}; since 2 &lt;
	/// 1+2, the equal part answers.
	/// </summary>
	private IComparableValue SelectNth(ItemList<IComparableValue> values, int rank) {
		// A single value can only be asked for at rank 0, so it is returned directly.
		if ( values.CM() == 1 ) {
			return values.hx(0);
		}
		IComparableValue pivot = PivotOf(values);
		ItemList<IComparableValue> lower = new ItemList<IComparableValue>();
		ItemList<IComparableValue> higher = new ItemList<IComparableValue>();
		ItemList<IComparableValue> equal = new ItemList<IComparableValue>();
		ItemEnumerator2<IComparableValue> enumerator = values.i();
		try {
			while (enumerator.MoveNext()) {
				IComparableValue value = enumerator.Current;
				// Comparison uses the stored settings, so values of mixed numeric kinds are
				// partitioned by the same rules as sorting.
				int order = value.Compare(pivot, this.settings);
				if (order < 0) {
					lower.Add(value);
					continue;
				}
				if (order > 0) {
					higher.Add(value);
					continue;
				}
				equal.Add(value);
			}
		} finally {
			if ( enumerator != null ) {
				((IDisposable)enumerator).Dispose();
			}
		}
		int lowerCount = lower.CM();
		// The rank falls among smaller values, so the search keeps the same rank inside the lower
		// list.
		if (rank < lowerCount) {
			return SelectNth(lower, rank);
		}
		int equalCount = equal.CM();
		// Every equal value is interchangeable, so the first one stands for any rank inside the
		// equal run.
		if (rank < lowerCount + equalCount) {
			return equal.hx(0);
		}
		// Ranks past the lower and equal runs are shifted down by both counts. Example: rank 5
		// with 2 lower and 1 equal becomes rank 2 in higher.
		return SelectNth(higher, rank - lowerCount - equalCount);
	}
	/// <summary>
	/// Adds the value to a zero of the wanted kind, so DataValue.Add yields that kind. Type 7 picks
	/// a decimal zero; every other type picks a double zero.
	/// </summary>
	private IComparableValue ToResultType(IComparableValue value, int type) {
		return DataValue.Add(new DataValue2(type == 7 ? ((object)decimal.Zero) : ((object)0d)), value, this.settings);
	}
	/// <summary>
	/// Same selection as Median but with no result-type conversion; PivotOf uses it to choose among
	/// group medians.
	/// </summary>
	private IComparableValue MedianBySelection(ItemList<IComparableValue> values) {
		int count = values.CM();
		IComparableValue middle = SelectNth(values, count / 2);
		if (count % 2 == 1) {
			return middle;
		}
		return DataValue.Divide(DataValue.Add(SelectNth(values, count / 2 - 1), middle, this.settings), 2L);
	}
	/// <summary>
	/// Odd counts return rank count/2 converted to the result type. Even counts also select rank
	/// count/2-1, convert both, average them and convert again, because the division may change the
	/// kind. Example: six values average ranks 2 and 3.
	/// </summary>
	public IComparableValue Median(ItemList<IComparableValue> values, int type) {
		int count = values.CM();
		IComparableValue upper = SelectNth(values, count / 2);
		upper = ToResultType(upper, type);
		if (count % 2 == 1) {
			return upper;
		}
		IComparableValue lower = SelectNth(values, count / 2 - 1);
		lower = ToResultType(lower, type);
		IComparableValue median = DataValue.Divide(DataValue.Add(lower, upper, this.settings), 2L);
		median = ToResultType(median, type);
		return median;
	}
	/// <summary>
	/// Size of the groups PivotOf forms, and the count below which it simply sorts.
	/// </summary>
	private static int groupSize = 9;
		/// <summary>
		/// Adapts IComparableValue.Compare with fixed settings to IComparer, so Array.Sort can use
		/// it.
		/// </summary>
		public sealed class ValueComparer : IComparer<IComparableValue> {
	private IQuerySettings settings;
	public ValueComparer(IQuerySettings settings) {
		this.settings = settings;
	}
	public int Compare(IComparableValue x, IComparableValue y) {
		return x.Compare(y, this.settings);
	}
		}
	}
	internal class ColumnMetaCache {
	private IDataContext context;
	private TypedHashtable<string, ColumnInfo> columns = new TypedHashtable<string, ColumnInfo>();
	public ColumnMetaCache(IDataContext context) {
		this.context = context;
	}
	/// <summary>
	/// Adds the catalog only when a schema is present. Example: table Orders, column Id, schema
	/// dbo, blank catalog gives "orders.id@dbo".
	/// </summary>
	private string GetKey(ColumnNode column) {
		SqlTable table = column.GetTable2();
		TextBuilder key = new TextBuilder(table.GetName()).oS(".").oS(column.GetColumnName());
		string schema = table.GetSchema();
		if (StringUtil.IsBlank(schema) ) {
			return key.ToString().ToLower();
		}
		key.oS("@").oS(schema);
		string catalog = table.GetCatalog();
		if (StringUtil.IsBlank(catalog) ) {
			return key.ToString().ToLower();
		}
		key.oS("@").oS(catalog);
		return key.ToString().ToLower();
	}
	/// <summary>
	/// Decides whether to add each part from the table's schema and catalog passed in, the same
	/// checks the ColumnNode key makes, so both key forms agree in shape; the appended names come
	/// from the ColumnInfo.
	/// </summary>
	private string GetKey(ColumnInfo info, string catalog, string schema) {
		TextBuilder key = new TextBuilder(info.GetTableName()).oS(".").oS(info.GetColumnName());
		if (StringUtil.IsBlank(schema) ) {
			return key.ToString().ToLower();
		}
		key.oS("@").oS(info.GetSchemaName());
		if (StringUtil.IsBlank(catalog) ) {
			return key.ToString().ToLower();
		}
		key.oS("@").oS(info.GetCatalogName());
		return key.ToString().ToLower();
	}
	/// <summary>
	/// Returns null when the column has no table, when the table lookup finds no matching key, or
	/// when two columns map to the same key. A key that matched nothing is not stored, so asking
	/// again queries the context again.
	/// </summary>
	public ColumnInfo ResolveColumn(ColumnNode column) {
		SqlTable table = column.GetTable2();
		if (table == null) {
			return null;
		}
		string key = GetKey(column);
		ColumnInfo result = null;
		if (columns.ContainsKey(key) ) {
			result = columns.Get(key);
		} else {
			if ( ExecModel.tracing ) {
				ExecModel.TraceLine("[*] Querying meta-data of table '" + table.GetName() + "'");
			}
			// One metadata query per uncached table; every returned column is cached, not only the
			// requested one.
			ColumnInfo[] infos = context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			bool found = false;
			for ( int index = 0; index < infos.Length; index++ ) {
				ColumnInfo info = infos[index];
				string infoKey = GetKey(info, table.GetCatalog(), table.GetSchema());
				columns.Put(infoKey, info);
				if (StringUtil.NamesEqual(infoKey, key) ) {
					// A second match makes the column ambiguous, so null is returned at once and
					// the remaining columns of this result are not cached.
					if ( found ) {
						return null;
					}
					result = info;
					found = true;
				}
			}
		}
		return result;
	}
	}
	/// <summary>
	/// Runs a prepared statement through the session. The reader's close flag is the inverse of
	/// keepOpen.
	/// </summary>
	internal class QueryExecutor {
	private IStatementContext statement;
	private IDataSession session;
	private bool keepOpen;
	public QueryExecutor(IDataSession session, IStatementContext statement, bool keepOpen) {
		this.statement = statement;
		this.session = session;
		this.keepOpen = keepOpen;
	}
	/// <summary>
	/// TraceExit always runs, in the finally block, with either the caught exception or the result,
	/// even when tracing was off at entry. The exception is rethrown unchanged after being
	/// recorded.
	/// </summary>
	public IResultSet Execute(QueryParameterCollection parameters, int maxRows) {
		IResultSet result = null;
		Exception error = null;
		try {
			if ( ExecModel.tracing ) {
				ExecModel.TraceEnter("*** Turned into the query ***\n\t" + statement.GetQuery().GetQuery().GetStatement());
			}
			result = session.ExecuteReader(statement, parameters, maxRows, !keepOpen);
		} catch (Exception e) {
			error = e;
			throw;
		} finally {
			ExecModel.TraceExit(error, result);
		}
		return result;
	}
	}
	/// <summary>
	/// Wraps one operand under the label "NOT" and attaches the SqlConditionNot, so pushdown checks
	/// see it through ContainsAnyAttached. A non-null join makes the node count as grouped and
	/// supplies its alias.
	/// </summary>
	internal class NotConditionNode : SourceWrapper, ICondition, IAliasable, ISqlQueryDescriptor, ChildNode, IComparableValue {
	private bool ordered;
	private SqlConditionNot condition;
	private SqlJoin join;
	private IQuerySettings settings;
	public NotConditionNode(SqlConditionNot condition, ICondition operand, SqlJoin join, bool ordered) : base("NOT", operand) {
		this.ordered = ordered;
		this.AddAttached(condition);
		this.condition = condition;
		this.join = join;
	}
	public SqlJoin Join() {
		return join;
	}
	public SqlConditionNode Condition() {
		return condition;
	}
	/// <summary>
	/// Settings are captured here and WrapRow depends on them, so the node must be visited before
	/// any row is evaluated. The result type is copied from the inner condition when there is one.
	/// </summary>
	public override void Visit(IQueryContext context) {
		base.Visit(context);
		settings = context.GetOptions();
		ICondition inner = GetInner();
		if (inner != null) {
			SetResultType(inner.GetResultType());
		}
	}
	/// <summary>
	/// Three-valued negation: a null operand gives Unknown, a value not equal to True gives True,
	/// and True gives False.
	/// </summary>
	protected override IComparableValue WrapRow(IComparableValue value) {
		if (value.IsNull()) {
			return BooleanConstant.Unknown;
		}
		if (value.Compare(BooleanConstant.True, settings) != 0) {
			return BooleanConstant.True;
		}
		return BooleanConstant.False;
	}
	public override bool IsNested() {
		return true;
	}
	/// <summary>
	/// Reports ordering when the base does or when the constructor flag was set.
	/// </summary>
	public override bool IsOrderedBy() {
		return base.IsOrderedBy() || ordered;
	}
	/// <summary>
	/// Belonging to a join makes the node count as grouped, which keeps CollectFilters from
	/// allowing paging.
	/// </summary>
	public override bool IsGrouped() {
		return join != null || base.IsGrouped();
	}
	/// <summary>
	/// The alias is the joined table's alias; it is null without a join or without a join table.
	/// </summary>
	public override string GetColumnAlias() {
		if (join != null) {
			if (join.GetTable() != null) {
				return join.GetTable().GetAlias();
			}
			return null;
		}
		return null;
	}
	protected override IComparableValue WrapRowSource(IComparableValue value) {
		return this.WrapRow(value);
	}
	}
	/// <summary>
	/// Turns query conditions into per-table join plans and per-table WHERE text. PlanJoins runs
	/// only once, guarded by planned. Each BuildJoinClauses clears and rebuilds filters. Parameters
	/// are added per uppercase table alias as CanPushDown visits parameter columns. limit and
	/// offset start from the constructor but CollectFilters may set both to -1.
	/// </summary>
	internal class JoinPlanner {
	private bool planned;
	private int limit;
	private int offset;
	private QueryPlan queryPlan;
	private IQuerySettings settings;
	private CriteriaPropagator propagator;
	private TablePlanMap plans = new TablePlanMap();
	private TypedHashtable<SqlTable, FilterGroup> filters = new TypedHashtable<SqlTable, FilterGroup>();
	private TypedHashtable<string, QueryParameterCollection> parameters = new TypedHashtable<string, QueryParameterCollection>();
	public JoinPlanner(int limit, int offset, IQuerySettings settings) {
		this.limit = limit;
		this.offset = offset;
		this.settings = settings;
		// The query plan comes from the settings context; CollectFilters allows for it being null,
		// but several other methods call it directly.
		queryPlan = settings.GetContext();
	}
	private bool IsEquality(ComparisonType comparison) {
		return comparison.Equals((object)ComparisonType.EQUAL);
	}
	private bool IsAnd(SqlLogicalOperator logicalOperator) {
		return logicalOperator.Equals((object)SqlLogicalOperator.And);
	}
	/// <summary>
	/// Paging survives only for a partial result over one table where no condition is correlated,
	/// outer-joined, grouped or ordered. Windowed conditions become ORDER BY text and are removed
	/// from conditions. Nested conditions become per-table filter groups.
	/// </summary>
	private void CollectFilters(ItemList<ICondition> conditions, ItemList<SqlTable> tables, TypedHashtable<SqlTable, FilterGroup> tableFilters, TypedHashtable<SqlTable, string> orderClauses) {
		SqlBuilder builder = SqlBuilder.CreateBuilder();
		bool partial = queryPlan != null && queryPlan.GetResultInfo() == ResultInfo.Partial;
		bool singleTable = tables.CM() == 1;
		bool canPage = partial && singleTable;
		// The conditions list can shrink during this loop, so the bound is read again on each
		// pass.
		for ( int index = 0; index < conditions.CM(); index++ ) {
			ICondition condition = conditions.hx(index);
			// Any of these flags means the condition cannot be pushed to one table, so LIMIT and
			// OFFSET must not be sent.
			if (condition.IsCorrelated() || condition.IsOuterJoined() || condition.IsGrouped() || condition.IsOrderedBy()) {
				canPage = false;
			} else {
				// With one table only the first table is examined, and the break ends the loop
				// after it.
				if ( singleTable && partial && condition.IsWindowed() ) {
					ItemEnumerator2<SqlTable> tableEnumerator = tables.i();
					try {
						while (tableEnumerator.MoveNext()) {
							SqlTable table = tableEnumerator.Current;
							string orderBy = BuildOrderBy(condition, table, builder);
							if (orderBy != null) {
								orderClauses.Put(table, orderBy);
								// Stepping the index back after removal makes the loop revisit the
								// same slot. Example: removing at 2 sets index to 1, and the
								// increment brings it back to 2, now holding the old third
								// condition.
								conditions.RemoveAt(index--);
							} else {
								canPage = false;
							}
							break;
						}
					} finally {
						if (tableEnumerator != null) {
							((IDisposable)tableEnumerator).Dispose();
						}
					}
				} else if ( condition.IsNested() ) {
					// Without WHERE support paging is dropped and unknown groups are not kept.
					bool hasWhere = queryPlan.HasWhereRank();
					if (!hasWhere) {
						canPage = false;
					}
					// Called for its check: UsesSetExpansion throws on an AND whose two sides both
					// use set expansion.
					CheckSetExpansions(condition);
					ItemEnumerator2<SqlTable> tableEnumerator = tables.i();
					try {
						while (tableEnumerator.MoveNext()) {
							SqlTable table = tableEnumerator.Current;
							// Equivalences exist only after PlanJoins has created the propagator;
							// before that, pushdown works without column mapping.
							ColumnEquivalences equivalences = ((propagator == null) ? null : propagator.GetEquivalences());
							NodeSet subQueries = new NodeSet();
							// A null group means the condition shape is not handled; nothing is
							// stored and paging is left as it was.
							FilterGroup group = BuildFilterGroup(condition, table, equivalences, subQueries);
							if (group != null) {
								// Combine runs before the group's state is read by HasMultiple,
								// IsUnknown and IsTrue below.
								group.Combine();
								// More than one filter means more than one query per table, so a
								// single LIMIT/OFFSET no longer applies.
								if (group.HasMultiple()) {
									canPage = false;
								}
								if (group.IsUnknown()) {
									if (hasWhere) {
										tableFilters.Put(table, group);
									}
									continue;
								}
								if (group.IsTrue()) {
									tableFilters.Put(table, group);
									continue;
								}
								// A group that is neither unknown nor true is not stored, and it
								// stops paging.
								canPage = false;
							}
						}
					} finally {
						if (tableEnumerator != null) {
							((IDisposable)tableEnumerator).Dispose();
						}
					}
				}
			}
		}
		// A limit and offset of -1 tell BuildWhereClauses to leave out LIMIT and OFFSET.
		if ( !canPage ) {
			limit = -1;
			offset = -1;
		}
	}
	private void CheckSetExpansions(ICondition condition) {
		if (condition is ISqlQueryDescriptor) {
			UsesSetExpansion((SqlExpression)((ISqlQueryDescriptor)condition).Condition());
		}
	}
	/// <summary>
	/// IN-subselects and IN criteria count when their query plan tip is an ExpansionPlan marked as
	/// a set. NOT looks through to its condition. AND throws when both sides count. OR counts if
	/// either side does, and the non-short-circuit | checks both sides, so a nested AND on the
	/// right is still examined.
	/// </summary>
	private bool UsesSetExpansion(SqlExpression expression) {
		if ( expression is SqlConditionInSelect || expression is SqlCriteria && ((SqlCriteria)expression).GetOperator() == ComparisonType.IN ) {
			object tip = queryPlan.GetTip(expression);
			return tip is ExpansionPlan && ((ExpansionPlan)tip).IsSet();
		}
		if ( expression is SqlConditionNot ) {
			return UsesSetExpansion((SqlExpression)((SqlConditionNot)expression).GetCondition());
		}
		if ( expression is SqlCondition ) {
			if ( ((SqlCondition)expression).GetLogicOp() == SqlLogicalOperator.And && UsesSetExpansion(((SqlCondition)expression).GetLeft()) && UsesSetExpansion(((SqlCondition)expression).GetRight()) ) {
				throw new Exception("WHERE clause or its part is not supported: " + SqlBuilder.CreateBuilder().BuildExpr(expression));
			}
			if ( ((SqlCondition)expression).GetLogicOp() == SqlLogicalOperator.Or ) {
				return UsesSetExpansion(((SqlCondition)expression).GetLeft()) | UsesSetExpansion(((SqlCondition)expression).GetRight());
			}
		}
		return false;
	}
	/// <summary>
	/// Returns text such as " ORDER BY a, b DESC", with a leading space. It returns null when the
	/// plan forbids top-level ordering, when the condition is not a SortGroupClause or cannot be
	/// pushed to the table, or when it has no order specs.
	/// </summary>
	private string BuildOrderBy(ICondition condition, SqlTable table,
			SqlBuilder builder) {
		if (!queryPlan.CanUseTopLevelOrder()) {
			return null;
		}
		if ((condition is SortGroupClause) && CanPushDown(condition, table, GetUnsupported(OperationRank.OrderBy), (ColumnEquivalences)null, (ColumnMap)null, (NodeSet)null)) {
			TextBuilder text = new TextBuilder();
			SqlCollection<SqlOrderSpec> specs = ((SortGroupClause)condition).OrderSpecs();
			if (specs == null || specs.Size() == 0) {
				return null;
			}
			text.oS(" ORDER BY ");
			bool separator = false;
			foreach (SqlOrderSpec spec in specs) {
				if (separator) {
					text.oS(", ");
				}
				text.oS(builder.BuildExpr(spec.GetExpr()));
				if (spec.GetOrder().Equals((object)SortOrder.Desc)) {
					text.oS(" DESC");
				}
				separator = true;
			}
			return text.ToString();
		}
		return null;
	}
	/// <summary>
	/// Builds a filter group recursively. A comparison is built with its pushdown result, using a
	/// fresh column map only when equivalences exist. A logical condition joins its sides with And
	/// or Or. NOT applies AndAll to its operand's group. A null from any part, or any other
	/// condition kind, makes the whole result null.
	/// </summary>
	private FilterGroup BuildFilterGroup(ICondition condition, SqlTable table, ColumnEquivalences equivalences, NodeSet subQueries) {
		if (condition is ComparisonCondition) {
			ColumnMap mapping = equivalences != null ? new ColumnMap() : null;
			bool supported = CanPushDown(condition, table, GetUnsupported(OperationRank.Where), equivalences, mapping, subQueries);
			return ((ComparisonCondition)condition).BuildFilter(queryPlan, supported, table, mapping, subQueries, settings);
		}
		if (condition is LogicalCondition) {
			LogicalCondition logical = (LogicalCondition)condition;
			ICondition left = logical.GetLeft2();
			ICondition right = logical.GetRight2();
			FilterGroup leftGroup = BuildFilterGroup(left, table, equivalences, subQueries);
			if (leftGroup == null) {
				return null;
			}
			FilterGroup rightGroup = BuildFilterGroup(right, table, equivalences, subQueries);
			if (rightGroup == null) {
				return null;
			}
			if (logical.GetLogicalOperator() != SqlLogicalOperator.And) {
				return leftGroup.Or(rightGroup);
			}
			return leftGroup.And(rightGroup, settings);
		}
		if (condition is NotConditionNode) {
			NotConditionNode negation = (NotConditionNode)condition;
			ICondition operand = (ICondition)negation.GetTerms().hx(0);
			FilterGroup operandGroup = BuildFilterGroup(operand, table, equivalences, subQueries);
			if (operandGroup == null) {
				return null;
			}
			return operandGroup.AndAll(settings);
		}
		return null;
	}
	private ItemList<object> GetUnsupported(OperationRank rank) {
		return queryPlan.GetUnsupportedAt(rank);
	}
	/// <summary>
	/// Decides whether a condition can be evaluated against one table alone. An attached
	/// unsupported expression fails at once, recording a scalar subquery when a set is given or
	/// clearing the mapping otherwise. Constants and columns of this table pass. A column from
	/// another table fails, even when an equivalent is found.
	/// </summary>
	private bool CanPushDown(ICondition condition, SqlTable table,
			ItemList<object> unsupported, ColumnEquivalences equivalences, ColumnMap mapping, NodeSet subQueries) {
		if (((IAliasable)condition).ContainsAnyAttached(unsupported)) {
			if ((condition is ScalarSubQuery) && subQueries != null) {
				subQueries.Add(condition);
			} else if (mapping != null) {
				mapping.Clear();
			}
			return false;
		}
		ItemList<ChildNode> terms = condition.GetTerms();
		if (terms != null) {
			bool supported = true;
			ItemEnumerator2<ChildNode> termEnumerator = terms.i();
			try {
				while (termEnumerator.MoveNext()) {
					ChildNode term = termEnumerator.Current;
					if (!CanPushDown((ICondition)term, table, unsupported, equivalences, mapping, subQueries)) {
						// With nothing to collect, the first failing term decides; otherwise every
						// term is still visited so subqueries and mappings gather fully.
						if (mapping == null && subQueries == null) {
							return false;
						}
						supported = false;
					}
				}
			} finally {
				if (termEnumerator != null) {
					((IDisposable)termEnumerator).Dispose();
				}
			}
			return supported;
		}
		if (condition is ColumnNode) {
			// A parameter column registers its name, type and value under the table's uppercase
			// alias. This happens whether or not the condition is later pushed down, and repeated
			// visits add it again.
			if ( ((ColumnNode)condition).IsParameter() ) {
				SqlValueExpression value = (SqlValueExpression)((ColumnNode)condition).GetEvaluatedExpression();
				QueryParameter parameter = new QueryParameter(value.GetParameterName(), value.GetParameterDataType(), value.GetParameterValue());

				string alias = table.GetAlias().ToUpper();
				QueryParameterCollection tableParameters = null;
				if ( parameters.ContainsKey(alias) ) {
					tableParameters = parameters.Get(alias);
				} else {
					tableParameters = new QueryParameterCollection();
					parameters.Put(alias, tableParameters);
				}
				tableParameters.Add(parameter);
			}
		}
		if (condition.IsConstant()) {
			return true;
		}
		// Any non-column that is not constant fails, and the partial mapping is cleared.
		if (!(condition is ColumnNode)) {
			if (mapping != null) {
				mapping.Clear();
			}
			return false;
		}
		SqlTable columnTable = ((ColumnNode)condition).GetTable2();
		if (StringUtil.NamesEqual(columnTable.GetAlias(), table.GetAlias())) {
			return true;
		}
		if (equivalences == null) {
			return false;
		}
		// Looks for an equivalent column on this table for the foreign column; a match is passed
		// to the mapping with it.
		ColumnNode equivalent = equivalences.FindEquivalent((ColumnNode)condition, table);
		if (equivalent != null) {
			mapping.Jy((ColumnNode)condition, equivalent);
		}
		return false;

	}
	/// <summary>
	/// Comparisons become single-column plans. Under anything but AND the kind drops to the lower
	/// of Partial and the incoming kind in ColumnKind order. Both sides are planned and merged with
	/// Intersect for AND or Union otherwise, where a null side counts as absent. Any other
	/// condition gives null.
	/// </summary>
	private JoinPlan BuildPlan(ICondition condition, SqlTable table, ItemList<SqlTable> joinedTables, bool joined, bool innerJoin, ColumnKind kind, ColumnMetaCache metaCache) {
		if (condition is ComparisonCondition) {
			return BuildComparisonPlan((ComparisonCondition)condition, table, joinedTables, joined, innerJoin, kind);
		}
		if (condition is LogicalCondition) {
			LogicalCondition logical = (LogicalCondition)condition;
			ColumnKind groupKind = kind;
			if (!IsAnd(logical.GetLogicalOperator())) {
				groupKind = ColumnKind.Partial;
				if (groupKind.CompareTo(kind) > 0) {
					groupKind = kind;
				}
			}
			ICondition left = logical.GetLeft2();
			JoinPlan leftPlan = BuildPlan(left, table, joinedTables, joined, innerJoin, groupKind, metaCache);
			ICondition right = logical.GetRight2();
			JoinPlan rightPlan = BuildPlan(right, table, joinedTables, joined, innerJoin, groupKind, metaCache);
			if (logical.GetLogicalOperator() != SqlLogicalOperator.And) {
				return TablePlanMap.Union(leftPlan, rightPlan, groupKind, metaCache);
			}
			return TablePlanMap.Intersect(leftPlan, rightPlan, groupKind, metaCache);
		}
		return null;
	}
	/// <summary>
	/// Sets the term kind: Loose for IN-subselect, the incoming kind for equality, and otherwise
	/// the lower of Partial and kind. Every term must be a non-aggregate ColumnNode. The term on
	/// this table becomes the key, the last one winning. Every other term must reference only
	/// earlier tables and becomes a criterion. Null when either side is missing.
	/// </summary>
	private JoinPlan BuildComparisonPlan(ComparisonCondition comparison, SqlTable table, ItemList<SqlTable> joinedTables, bool joined, bool innerJoin, ColumnKind kind) {
		AndGroup criteria = null;
		ColumnNode column = null;
		ColumnKind termKind;
		if (comparison.IsInSelect()) {
			termKind = ColumnKind.Loose;
		} else if (IsEquality(comparison.GetComparison())) {
			termKind = kind;
		} else {
			termKind = ColumnKind.Partial;
			if (termKind.CompareTo(kind) > 0) {
				termKind = kind;
			}
		}
		ItemEnumerator2<ChildNode> termEnumerator = comparison.GetTerms().i();
		try {
			while (termEnumerator.MoveNext()) {
				ChildNode term = termEnumerator.Current;
				if (!(term is ColumnNode)) {
					return null;
				}
				if (term.IsAggregate()) {
					return null;
				}
				if (StringUtil.NamesEqual(((QueryNode)term).GetTable2().GetAlias(), table.GetAlias())) {
					column = (ColumnNode)term;
					continue;
				}
				if (!ReferencesOnly((ICondition)term, joinedTables)) {
					return null;
				}
				// A partial criterion on an outer join drops to Loose unless the term is constant
				// and the comparison requires a filter.
				if (termKind == ColumnKind.Partial && joined && !innerJoin && (!((ICondition)term).IsConstant() || !comparison.RequiresFilter())) {
					termKind = ColumnKind.Loose;
				}
				if (criteria == null) {
					criteria = new AndGroup();
				}
				criteria.Add(new CriteriaTerm(new ColumnReference((ColumnNode)term, settings.GetExecutor()), comparison.GetComparison(), termKind));
			}
		} finally {
			if (termEnumerator != null) {
				((IDisposable)termEnumerator).Dispose();
			}
		}
		if (column == null || criteria == null) {
			return null;
		}
		ColumnReference reference = new ColumnReference(column, settings.GetExecutor());
		OrGroup group = new OrGroup(reference, criteria);
		return new JoinPlan(reference, group, settings);
	}
	/// <summary>
	/// A leaf passes if it is constant or a QueryNode whose alias matches one of tables; any other
	/// leaf fails. A composite passes only when all its terms do. With an empty table list only
	/// constants pass, which is what the first table in PlanJoins receives.
	/// </summary>
	private bool ReferencesOnly(ICondition condition, ItemList<SqlTable> tables) {
		ItemList<ChildNode> terms = condition.GetTerms();
		if (terms == null || terms.CM() == 0) {
			if (condition.IsConstant()) {
				return true;
			}
			if (!(condition is QueryNode)) {
				return false;
			}
			SqlTable columnTable = ((QueryNode)condition).GetTable2();
			ItemEnumerator2<SqlTable> tableEnumerator = tables.i();
			try {
				while (tableEnumerator.MoveNext()) {
					SqlTable joinedTable = tableEnumerator.Current;
					if (StringUtil.NamesEqual(columnTable.GetAlias(), joinedTable.GetAlias())) {
						return true;
					}
				}
			} finally {
				if (tableEnumerator != null) {
					((IDisposable)tableEnumerator).Dispose();
				}
			}
			return false;
		}
		ItemEnumerator2<ChildNode> termEnumerator = terms.i();
		try {
			while (termEnumerator.MoveNext()) {
				ChildNode term = termEnumerator.Current;
				if (!ReferencesOnly((ICondition)term, tables)) {
					return false;
				}
			}
		} finally {
			if (termEnumerator != null) {
				((IDisposable)termEnumerator).Dispose();
			}
		}
		return true;
	}
	/// <summary>
	/// Runs once per planner. Qualifying conditions are nested, not outer-joined, windowed or
	/// ordered, and carry a query descriptor. Tables are visited in list order and each sees only
	/// the tables before it as joinedTables, so criteria for table i may reference only tables
	/// 0..i-1. Plans from several conditions on the same table are intersected by AddPlan.
	/// </summary>
	public void PlanJoins(ItemList<ICondition> conditions, ItemList<SqlTable> tables, ColumnMetaCache metaCache) {
		if (planned) {
			return;
		}
		ItemEnumerator2<ICondition> conditionEnumerator = conditions.i();
		try {
			while (conditionEnumerator.MoveNext()) {
				ICondition condition = conditionEnumerator.Current;
				if ((!condition.IsOuterJoined() && !condition.IsWindowed()) && condition.IsNested() && !condition.IsOrderedBy() && (condition is ISqlQueryDescriptor)) {
					SqlJoin join = ((ISqlQueryDescriptor)condition).Join();
					bool joined = join != null;
					// Outer joins matter later in BuildComparisonPlan, where they can weaken a
					// criterion to Loose.
					bool innerJoin = joined && join.GetJoinType().Equals((object)JoinType.INNER);
					ItemList<SqlTable> joinedTables = new ItemList<SqlTable>();
					for ( int index = 0; index < tables.CM(); index++ ) {
						SqlTable table = tables.hx(index);
						JoinPlan plan = BuildPlan(condition, table, joinedTables, joined, innerJoin, ColumnKind.Full, metaCache);
						plans.AddPlan(table, plan, metaCache);
						joinedTables.Add(table);
					}
				}
			}
		} finally {
			if (conditionEnumerator != null) {
				((IDisposable)conditionEnumerator).Dispose();
			}
		}
		// Created after the plans are filled; CollectFilters reads its equivalences from then on.
		EnsurePropagator(tables, metaCache);
		planned = true;
	}
	private void EnsurePropagator(ItemList<SqlTable> tables, ColumnMetaCache metaCache) {
		if (propagator == null) {
			propagator = new CriteriaPropagator(tables, plans, metaCache);
		}
	}
	/// <summary>
	/// Full-kind retrieval. A non-negative offset rebases source indexes of this table's columns.
	/// </summary>
	public JoinPlan GetPlan(SqlTable table, int offset, ColumnMetaCache metaCache) {
		return plans.TakePlan(table, offset, ColumnKind.Full, metaCache);
	}
	/// <summary>
	/// Pairwise AND of two filter lists, first-list-major. Example: 2 and 3 filters give 6 results
	/// in the order a1b1, a1b2, a1b3, a2b1 and so on.
	/// </summary>
	private ItemList<FilterCondition> CrossAnd(ItemList<FilterCondition> first, ItemList<FilterCondition> second) {
		ItemList<FilterCondition> result = new ItemList<FilterCondition>();
		ItemEnumerator2<FilterCondition> firstEnumerator = first.i();
		try {
			while (firstEnumerator.MoveNext()) {
				FilterCondition left = firstEnumerator.Current;
				ItemEnumerator2<FilterCondition> secondEnumerator = second.i();
				try {
					while (secondEnumerator.MoveNext()) {
						FilterCondition right = secondEnumerator.Current;
						result.Add(left.AndWith(right, this.settings));
					}
				} finally {
					if (secondEnumerator != null) {
						((IDisposable)secondEnumerator).Dispose();
					}
				}
			}
		} finally {
			if (firstEnumerator != null) {
				((IDisposable)firstEnumerator).Dispose();
			}
		}
		return result;
	}
	/// <summary>
	/// Clears and recollects filters, returning ORDER BY text per table. As a side effect it may
	/// also reset limit and offset.
	/// </summary>
	public TypedHashtable<SqlTable, string> BuildJoinClauses(ItemList<ICondition> conditions, ItemList<SqlTable> tables) {
		filters.Clear();
		TypedHashtable<SqlTable, string> orderClauses = new TypedHashtable<SqlTable, string>();
		CollectFilters(conditions, tables, this.filters, orderClauses);
		return orderClauses;
	}
	/// <summary>
	/// Cross-ANDs every table's filter list into combined filters, each becoming one "WHERE ..."
	/// clause with the extra where appended by AND. Example: filter lists of 2 and 3 yield six
	/// clauses. ORDER BY, LIMIT and OFFSET are added only when a single clause results.
	/// </summary>
	public string[] BuildWhereClauses(ItemList<ICondition> conditions, ItemList<SqlTable> tables, string where) {
		TypedHashtable<SqlTable, string> orderClauses = BuildJoinClauses(conditions, tables);
		ItemList<FilterCondition> combined = new ItemList<FilterCondition>();
		ItemEnumerator2<SqlTable> tableEnumerator = tables.i();
		try {
			while (tableEnumerator.MoveNext()) {
				SqlTable table = tableEnumerator.Current;
				FilterGroup group = filters != null && filters.ContainsKey(table) ? filters.Get(table) : null;
				if (group != null) {
					ItemList<FilterCondition> tableFilters = group.GetFilters();
					combined = combined.CM() > 0 ? CrossAnd(combined, tableFilters) : tableFilters;
				}
			}
		} finally {
			if (tableEnumerator != null) {
				((IDisposable)tableEnumerator).Dispose();
			}
		}
		// At least one slot is always allocated, so a query with no filters still gets one clause,
		// empty or holding just the extra where.
		string[] clauses = new string[combined.CM() > 0 ? combined.CM() : 1];
		clauses[0] = where != null ? "WHERE " + where : "";
		for ( int index = 0; index < combined.CM(); index++ ) {
			clauses[index] = "WHERE " + combined.hx(index).GetSql();
			if (where != null) {
				clauses[index] += " AND " + where;
			}
		}
		if (clauses.Length > 1) {
			return clauses;
		}
		TextBuilder text = new TextBuilder(clauses[0]);
		// The ORDER BY is taken from the first table, so tables must not be empty here.
		SqlTable first = tables.hx(0);
		string orderBy = orderClauses != null && orderClauses.ContainsKey(first) ? orderClauses.Get(first) : "";
		if (orderBy.Length > 0) {
			text.oS(orderBy);
		}
		bool canLimit = queryPlan.CanUseLimit(this.offset);
		bool canOffset = queryPlan.CanUseOffset();
		// When the offset cannot be sent, the limit grows to cover the skipped rows. Example:
		// limit 10 and offset 5 give LIMIT 15; with offset support they give LIMIT 10 OFFSET 5.
		if (this.limit >= 0 && canLimit) {
			int rows = this.limit;
			if (this.offset >= 0 && !canOffset) {
				rows += this.offset;
			}
			text.oS(" LIMIT ").oS(rows.ToString());
		}
		if (this.offset > 0 && canOffset) {
			text.oS(" OFFSET ").oS(this.offset.ToString());
		}
		clauses[0] = text.ToString();
		return clauses;
	}
	/// <summary>
	/// Looks up by uppercase alias, matching how CanPushDown stores parameters; null when none were
	/// recorded.
	/// </summary>
	public QueryParameterCollection GetParameters(SqlTable table) {
		string alias = table.GetAlias().ToUpper();
		if (!parameters.ContainsKey(alias)) {
			return null;
		}
		QueryParameterCollection tableParameters = parameters.Get(alias);
		return tableParameters;
	}
	/// <summary>
	/// True only when the last BuildJoinClauses stored a group for the table and that group reports
	/// true.
	/// </summary>
	public bool IsPlanReady(SqlTable table) {
		FilterGroup group = filters.ContainsKey(table) ? filters.Get(table) : null;
		return group != null && group.IsTrue();
	}
	}
	/// <summary>
	/// Maps each table to its join plan. The static merges treat a null plan as absent: the
	/// non-null side drives and gets the other as argument, and two nulls give null.
	/// </summary>
	internal class TablePlanMap : TypedHashtable<EvdeFen.Sql.SqlTable, JoinPlan> {
	public static JoinPlan Intersect(JoinPlan first, JoinPlan second, ColumnKind kind, ColumnMetaCache metaCache) {
		if (first != null) {
			return first.IntersectWith(second, kind, metaCache);
		}
		if (second != null) {
			return second.IntersectWith(first, kind, metaCache);
		}
		return null;
	}
	public static JoinPlan Union(JoinPlan first, JoinPlan second, ColumnKind kind, ColumnMetaCache metaCache) {
		if (first != null) {
			return first.UnionWith(second, kind, metaCache);
		}
		if (second != null) {
			return second.UnionWith(first, kind, metaCache);
		}
		return null;
	}
	/// <summary>
	/// Null plans are ignored and the first plan is stored as is. Later plans are intersected at
	/// Partial kind; if that yields null, the earlier plan stays in place.
	/// </summary>
	public void AddPlan(EvdeFen.Sql.SqlTable table, JoinPlan plan,
			ColumnMetaCache metaCache) {
		if (plan == null) {
			return;
		}
		JoinPlan existing = ContainsKey(table) ? Get(table) : null;
		if (existing == null) {
			Put(table, plan);
			return;
		}
		existing = Intersect(existing, plan, ColumnKind.Partial, metaCache);
		if (existing != null) {
			Put(table, existing);
		}
	}
	/// <summary>
	/// IntersectWith(null) rebuilds every group at the requested kind. Prune then drops columns
	/// that cannot meet it, and a non-negative offset shifts this table's column indexes.
	/// </summary>
	public JoinPlan TakePlan(EvdeFen.Sql.SqlTable table, int offset, ColumnKind kind, ColumnMetaCache metaCache) {
		JoinPlan plan = ContainsKey(table) ? Get(table) : null;
		plan = ((plan == null) ? null : plan.IntersectWith(null, kind, metaCache));
		if (plan != null) {
			plan = plan.Prune(kind);
		}
		if (plan != null && offset >= 0) {
			plan.ShiftAliases(table, offset);
		}
		return plan;
	}
	}
	internal partial class JoinPlan : FunctionTable<ColumnReference, OrGroup> {
	private IQuerySettings settings;
	public JoinPlan(ColumnReference column, OrGroup group, IQuerySettings settings) : base((IComparer<ColumnReference>)settings.GetExecutor()) {
		Jy(column, group);
		this.settings = settings;
	}
	/// <summary>
	/// Conjoins each own column's group with the other plan's group for that column, or with null.
	/// Columns found only in the other plan are conjoined with null. Groups that merge to null are
	/// dropped, and the result is null when none survive. Only Partial and Full kinds are accepted.
	/// </summary>
	public JoinPlan IntersectWith(JoinPlan other, ColumnKind kind, ColumnMetaCache metaCache) {
		Assertions.Assert(kind == ColumnKind.Partial || kind == ColumnKind.Full);
		JoinPlan result = null;
		foreach (ColumnReference column in Keys) {
			OrGroup group = hM(column);
			OrGroup otherGroup = other != null && other.ContainsKey(column) ? other.hM(column) : null;
			OrGroup merged = group.Conjoin(otherGroup, kind, metaCache, this.settings);
			if (merged != null) {
				if (result == null) {
					result = new JoinPlan(column, merged, this.settings);
				} else {
					result.Jy(column, merged);
				}
			}
		}
		if (other != null) {
			foreach (ColumnReference column in other.Keys) {
				if (!ContainsKey(column)) {
					OrGroup group = other.hM(column);
					group = group.Conjoin((OrGroup)null, kind, metaCache, this.settings);
					if (group != null) {
						if (result == null) {
							result = new JoinPlan(column, group, this.settings);
						} else {
							result.Jy(column, group);
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Same traversal as IntersectWith but merges with CombineWith, so the groups are joined rather
	/// than conjoined.
	/// </summary>
	public JoinPlan UnionWith(JoinPlan other, ColumnKind kind, ColumnMetaCache metaCache) {
		Assertions.Assert(kind == ColumnKind.Partial || kind == ColumnKind.Full);
		JoinPlan result = null;
		foreach (ColumnReference column in Keys) {
			OrGroup group = hM(column);
			OrGroup otherGroup = other != null && other.ContainsKey(column) ? other.hM(column) : null;
			OrGroup merged = group.CombineWith(otherGroup, kind, metaCache, this.settings);
			if (merged != null) {
				if (result == null) {
					result = new JoinPlan(column, merged, this.settings);
				} else {
					result.Jy(column, merged);
				}
			}
		}
		if (other != null) {
			foreach (ColumnReference column in other.Keys) {
				if (!ContainsKey(column)) {
					OrGroup group = other.hM(column);
					group = group.CombineWith((OrGroup)null, kind, metaCache, this.settings);
					if (group != null) {
						if (result == null) {
							result = new JoinPlan(column, group, this.settings);
						} else {
							result.Jy(column, group);
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Shifts every reference to the given table, both the group's key column and each criterion's
	/// column. ShiftOffset's own guard keeps any reference from being shifted twice.
	/// </summary>
	public void ShiftAliases(EvdeFen.Sql.SqlTable table, int offset) {
		foreach (OrGroup group in Values) {
			ColumnReference column = group.GetColumn();
			if (StringUtil.NamesEqual(column.GetAlias2(), table.GetAlias())) {
				column.ShiftOffset(offset);
			}
			using (ItemEnumerator2<AndGroup> criteria = group.i()) {
				while (criteria.MoveNext()) {
					using (ItemEnumerator2<CriteriaTerm> terms = criteria.Current.i()) {
						while (terms.MoveNext()) {
							ColumnReference termColumn = terms.Current.GetColumn();
							if (StringUtil.NamesEqual(termColumn.GetAlias2(), table.GetAlias())) {
								termColumn.ShiftOffset(offset);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Drops columns for which the CM() check on the group holds and Restrict(kind) returns null.
	/// They are gathered first and removed after the key loop, so the keys are not changed while
	/// being enumerated. Null when every column would be dropped; otherwise the same plan is
	/// returned.
	/// </summary>
	public JoinPlan Prune(ColumnKind kind) {
		ItemList<ColumnReference> removed = null;
		foreach (ColumnReference column in Keys) {
			OrGroup group = hM(column);
			if (group.CM() > 0 && group.Restrict(kind) == null) {
				if (removed == null) {
					removed = new ItemList<ColumnReference>();
				}
				removed.Add(column);
			}
		}
		if (removed == null) {
			return this;
		}
		if (removed.CM() == G()) {
			return null;
		}
		using (ItemEnumerator2<ColumnReference> enumerator = removed.i()) {
			while (enumerator.MoveNext()) {
				ColumnReference column = enumerator.Current;
				Remove(column);
			}
		}
		return this;
	}
	public IQuerySettings GetSettings() {
		return settings;
	}
	}
	/// <summary>
	/// Holds one item that subclasses can replace through SetItem.
	/// </summary>
	internal abstract class ValueHolder<TItem> {
	private TItem item;
	protected ValueHolder(TItem item) {
		this.item = item;
	}
	public TItem GetItem() {
		return item;
	}
	protected void SetItem(TItem item) {
		this.item = item;
	}
	}
	/// <summary>
	/// Wraps a ColumnNode with plan-specific state. dataType holds int.MinValue until a type is
	/// known. hashCode holds -1 until it is computed, and stays -1 for constants. shifted makes
	/// index shifting happen at most once.
	/// </summary>
	internal class ColumnReference : ValueHolder<ColumnNode> {
	private bool shifted;
	private ExecutionCache comparer;
	private int hashCode= -1,
		   dataType = -2147483648;
	public ColumnReference(ColumnNode column, ExecutionCache comparer) : base(column) {
		this.comparer = comparer;
	}
	/// <summary>
	/// A known type short-circuits. Otherwise the type is resolved through the metadata cache, and
	/// false is returned when the column cannot be resolved: no table, no match, or an ambiguous
	/// match.
	/// </summary>
	public bool TryLoadDataType(ColumnMetaCache metaCache) {
		if (dataType != -2147483648) {
			return true;
		}
		ColumnNode column = GetItem();
		ColumnInfo info = metaCache.ResolveColumn(column);
		if (info == null) {
			return false;
		}
		dataType = info.GetDataType();
		return true;
	}
	public int GetDataType() {
		return dataType;
	}
	/// <summary>
	/// Applies only when no type is set yet and the given type is not the unknown marker. When the
	/// type differs from the node's value kind, the node's value is converted and stored back.
	/// </summary>
	public void ApplyDataType(int type, IQuerySettings settings) {
		if (dataType !=  -2147483648|| type ==  -2147483648) {
			return;
		}
		dataType = type;
		ColumnNode column = GetItem();
		if (type == column.GetValueKind()) {
			return;
		}
		IComparableValue converted = DataValue.ConvertToType((IComparableValue)column, type, settings);
		((IComparableValue)column).StoreConverted(converted.GetValue());
	}
	/// <summary>
	/// Replaces the item with a duplicate whose source index is reduced by offset, leaving the
	/// original node as it was. Example: index 7 with offset 3 becomes 4. Later calls do nothing.
	/// </summary>
	public void ShiftOffset(int offset) {
		if (shifted) {
			return;
		}
		shifted = true;
		ColumnNode copy = GetItem().Duplicate();
		copy.SetSourceIndex(copy.GetSourceIndex() - offset);
		SetItem(copy);
	}
	public string GetAlias2() {
		return GetItem().GetTable2().GetAlias();
	}
	public bool IsStandalone() {
		return ((ICondition)GetItem()).IsConstant();
	}
	public int CompareTo(ColumnReference other) {
		return comparer.Compare(this, other);
	}
	/// <summary>
	/// Computed lazily from the lowercase alias followed by the column name. Example: alias "O" and
	/// column "Id" hash "oid". Constants keep -1.
	/// </summary>
	public override int GetHashCode() {
		if ( hashCode == -1 && !IsStandalone() ) {
			 hashCode = (GetItem().GetTable2().GetAlias() + GetItem().GetColumnName()).ToLower().GetHashCode();
		}
		return this.hashCode;
	}
	/// <summary>
	/// Counts as equal on the same reference or on equal hash codes.
	/// </summary>
	public override bool Equals(object other) {
		return  (this == other) || other != null && GetHashCode() == other.GetHashCode();
	}
	/// <summary>
	/// Orders references: the same reference gives 0, two constants compare by value, and otherwise
	/// column name decides, then table alias.
	/// </summary>
	public sealed class ColumnKeyComparer : ExecutionCache,
		IComparer<ColumnReference> {
		private IQuerySettings settings;
		public ColumnKeyComparer(IQuerySettings settings) {
			this.settings = settings;
		}
		public int Compare(ColumnReference x, ColumnReference y) {
			if (x == y) {
				return 0;
			}
			ColumnNode left = x.GetItem();
			ColumnNode right = y.GetItem();
			if (((ICondition)left).IsConstant() && ((ICondition)right).IsConstant()) {
				return left.CompareValue((IComparableValue)right, this.settings);
			}
			int result = StringUtil.CompareNames(left.GetColumnName(), right.GetColumnName());
			if (result != 0) {
				return result;
			}
			return StringUtil.CompareNames(left.GetTable2().GetAlias(), right.GetTable2().GetAlias());
		}
	}
	}
}
