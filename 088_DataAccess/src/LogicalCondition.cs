/*
 * Evaluates WHERE-style conditions over rows and turns comparison conditions into SQL filter text
 * that can be pushed to a data source. LogicalCondition combines two child results with AND or OR,
 * and during Bind it caches a constant when the known sides already decide the outcome.
 * ComparisonCondition picks a ComparisonStrategy in its constructor and calls Prepare on it during
 * Bind, before any Test. BuildFilter then produces a ConditionGroup from batched value filters,
 * from rewritten criteria, or from the original criteria, and settles a known result where it can.
 * ConditionBatch, BoundColumn and ColumnCache register bound columns by a lowercased alias key and
 * swap matching leaf nodes for them, ColumnMap2 maps column specs across tables, and
 * CrossApplyFunction rebuilds a table-valued function query from constant child nodes and runs it.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// AND/OR node over two children: its result is cached when Bind can fold it, and otherwise it
	/// is computed per row through Combine.
	/// </summary>
	internal class LogicalCondition : AliasedCondition, BoundaryEvaluator, IValueStore {
		/// <summary>
		/// The operator is read once from the SqlCondition; join and correlated are kept to widen
		/// the base answers of HasOuterReference and IsCorrelated.
		/// </summary>
		public LogicalCondition(SqlCondition condition, BoundaryEvaluator parent, SqlJoin join, bool correlated) : base("LOGICAL", parent, condition) {
			logicalOperator = condition.GetLogicOp();
			this.join = join;
			this.correlated = correlated;
		}
		public override SqlJoin GetJoin() =>  this.join;
		public SqlLogicalOperator GetLogicalOperator() =>  logicalOperator;
		public override void Bind(IQueryContext context) {
			base.Bind(context);
			// GetCachedValue on a child is non-null only when that child has already folded to a
			// constant, so these two reads decide how much can be settled before rows arrive.
			IRowItem left = this.GetLeft2().GetCachedValue();
			IRowItem right = GetRight2().GetCachedValue();
			if (left != null || right != null) {
				if (left != null && right != null) {
					SetCachedValue(Combine(left, right));
					return;
				}
				// With one side known, only a dominant value settles the result: AND with False is
				// False and OR with True is True, whatever the other side is. For example, a left
				// False with an unknown right under AND caches False, while a left True under AND
				// caches nothing and evaluation stays per row.
				IRowItem known = left != null ? left : right;
				if (GetLogicalOperator() == SqlLogicalOperator.And && known.Equals(BoolValue.False) || GetLogicalOperator() == SqlLogicalOperator.Or && known.Equals(BoolValue.True)) {
					SetCachedValue(known);
				}
			}
		}
		/// <summary>
		/// Three-valued logic is delegated to BoolValue.And and BoolValue.Or; any other operator is
		/// reported through AssertHelper and then yields BoolValue.Unknown.
		/// </summary>
		protected override IRowItem Combine(IRowItem left, IRowItem right) {
			if (GetLogicalOperator() == SqlLogicalOperator.And) {
				return BoolValue.And(left, right);
			}
			if (GetLogicalOperator() == SqlLogicalOperator.Or) {
				return BoolValue.Or(left, right);
			}
			AssertHelper.AssertWithMessage(false, "Not expected logical operator " + logicalOperator);
			return BoolValue.Unknown;
		}
		protected override IRowItem Compute(IRowItem left, IRowItem right) =>  Combine(left, right);
		public override bool IsCorrelated() =>  base.IsCorrelated() || correlated;
		public override bool IsConstant() =>  true;
		/// <summary>
		/// A join makes the condition count as having an outer reference even when neither child
		/// has one.
		/// </summary>
		public override bool HasOuterReference() =>  this.join != null || base.HasOuterReference();
		/// <summary>
		/// Returns the joined table's alias, or null when there is no join or no table; ColumnCache
		/// builds its key from this text.
		/// </summary>
		public override string GetExpressionText() {
			if (join != null) {
				if (join.GetTable() != null) {
					return join.GetTable().GetAlias();
				}
				return null;
			}
			return null;
		}
		private SqlLogicalOperator logicalOperator;
		private bool correlated;
		private SqlJoin join;
	}
	/// <summary>
	/// Typed constant whose display text is fixed at construction; the two-argument constructor
	/// passes -99 as the data type and false as the flag.
	/// </summary>
	internal class ConstantOperand : TypedValue {
		public ConstantOperand(object value, string text) : this(value, text, -99, false) {
		}
		public ConstantOperand(object value, string text, int dataType, bool flag) : base(value, dataType, flag) {
			this.text = text;
		}
		/// <summary>
		/// The copy passes GetLength() as the data type argument and false as the flag, and keeps
		/// the display text.
		/// </summary>
		public virtual IRowItem Duplicate() =>  new ConstantOperand(this.GetValue(), text, this.GetLength(), false);
		/// <summary>
		/// Left empty so that ordinary value assignment can't change a constant; SetOriginalValue
		/// is the only path here that writes the value, through the base setter.
		/// </summary>
		public override void SetValue2(object value) {
		}
		public override void SetOriginalValue(object value) {
			base.SetValue2(value);
		}
		/// <summary>
		/// Falls back to the text of the shared Null constant, "&lt;null&gt;", when no text was
		/// given.
		/// </summary>
		public override string ToString() {
			if (text != null) {
				return text;
			}
			return Null.ToString();
		}
		public static ConstantOperand One = new ConstantOperand(1, "1");
		public static ConstantOperand Null = new ConstantOperand(null, "<null>");
		public static ConstantOperand ZeroRank11 = new ConstantOperand(0, "0", 11, false);
		public static ConstantOperand ZeroRank12 = new ConstantOperand(0, "0", 12, false);
		private string text;
	}
	/// <summary>
	/// Owns a list of BoundColumn nodes and a ColumnCache keyed by table alias and column alias.
	/// ApplyAll fills the cache and resolves each column, BindAll points every column at a row
	/// list, and LinkAll replaces leaf nodes of condition trees with the cached column that has the
	/// same key.
	/// </summary>
	internal class ConditionBatch {
		public ConditionBatch(ItemList2<BoundColumn> nodes) {
			this.nodes = nodes;
		}
		/// <summary>
		/// Recursive walk: any node whose GetChildren is non-null is treated as interior and only
		/// its children are visited, even when the list is empty. A leaf found in the cache is
		/// swapped into its parent through Attach, so later evaluation reads the BoundColumn
		/// instead.
		/// </summary>
		private void Link(BoundaryEvaluator node) {
			CompositeNode cached;
			if (node.GetChildren() != null) {
				using (ItemEnumerator<CompositeNode> children = node.GetChildren().Iterate()) {
					while (children.MoveNext()) {
						CompositeNode child = children.Current;
						Link((BoundaryEvaluator)child);
					}
				}
				return;
			}
			// The cache is created only by ApplyAll or BindAll and filled only by ApplyAll, so
			// LinkAll must come after ApplyAll to find any match.
			cached = cache.Lookup(node);
			if (cached != null && node.GetSource() != null && node is CompositeNode) {
				node.GetSource().Attach((CompositeNode)node, cached);
			}
		}
		/// <summary>
		/// Columns are registered in list order, each one just before its Resolve call.
		/// </summary>
		public void ApplyAll(IQueryContext context) {
			if (cache == null) {
				cache = new ColumnCache();
			}
			using (ItemEnumerator<BoundColumn> columns = this.nodes.Iterate()) {
				BoundColumn column;
				while (columns.MoveNext()) {
					column = columns.Current;
					cache.Register(column);
					column.Resolve(context);
				}
			}
		}
		/// <summary>
		/// Only sets the row context; it creates the cache when needed but adds nothing to it.
		/// </summary>
		public void BindAll(IRowList rows) {
			if (cache == null) {
				cache = new ColumnCache();
			}
			using (ItemEnumerator<BoundColumn> columns = this.nodes.Iterate()) {
				while (columns.MoveNext()) {
					columns.Current.SetContext(rows);
				}
			}
		}
		public ItemList2<BoundColumn> GetNodes() =>  nodes;
		public void LinkAll(ItemList2<BoundaryEvaluator> list) {
			for (int i = 0; i < list.GetCount(); i++) {
				BoundaryEvaluator node = list.GetAt(i);
				Link(node);
			}
		}
		private ItemList2<BoundColumn> nodes;
		private ColumnCache cache;
	}
	/// <summary>
	/// Wraps a BoundarySpec and takes its place in the tree: the constructor makes itself the
	/// spec's parent and asks the spec's former source to Attach this node in place of the spec.
	/// </summary>
	internal class BoundColumn : ColumnExpression {
		public BoundColumn(BoundarySpec source) : base(source) {
			BoundaryEvaluator parent = source.GetSource();
			source.SetParent(this);
			if (parent != null) {
				parent.Attach(source, this);
			}
			this.source = source;
		}
		public override void Resolve(IQueryContext context) {
			this.source.Resolve(context);
		}
		/// <summary>
		/// The rows argument is ignored: values come from the list set by SetContext, and before
		/// that call the shared ConstantOperand.Null is returned.
		/// </summary>
		public override IRowItem LoadValue(IRowList rows) {
			if (this.rows != null) {
				return base.LoadValue(this.rows);
			}
			IRowItem value = ConstantOperand.Null;
			return value;
		}
		public override bool HasValueExpression() =>  this.source.HasValueExpression();
		/// <summary>
		/// Constructing the copy over the same spec makes the copy the spec's parent and runs the
		/// constructor's Attach step again.
		/// </summary>
		protected override QueryExpressionBase CreateInstance() =>  new BoundColumn(this.source);
		public override ItemList2<CompositeNode> GetChildren() =>  new ItemList2<CompositeNode>() { this.source };
		/// <summary>
		/// The wrapped spec is replaced only when the old node is that exact instance (compared by
		/// reference) and the new node is also a BoundarySpec; other calls are ignored.
		/// </summary>
		public override void Attach(CompositeNode oldNode, CompositeNode newNode) {
			if ((object)oldNode == (object)this.source && newNode is BoundarySpec) {
				this.source = (BoundarySpec)newNode;
			}
		}
		public override BoundaryEvaluator GetSource() =>  base.GetSource();
		public void SetContext(IRowList rows) {
			this.rows = rows;
		}
		public BoundarySpec GetColumn() =>  this.source;
		private BoundarySpec source;
		private IRowList rows;
	}
	/// <summary>
	/// Maps a lowercased "expressionText-&gt;columnAlias" key to a BoundColumn. For a node with
	/// expression text "T1" and alias "Name" the key is "t1-&gt;name"; a null expression text
	/// concatenates as empty and gives "-&gt;name".
	/// </summary>
	internal class ColumnCache : KeyValueMap<string, BoundColumn> {
		private static string BuildKey(BoundaryEvaluator node) =>  (node.GetExpressionText() + "->" + node.GetColumnAlias()).ToLower();
		/// <summary>
		/// A null node yields null without computing a key.
		/// </summary>
		public BoundColumn Lookup(BoundaryEvaluator node) {
			if (node == null) {
				return null;
			}
			string key = BuildKey(node);
			return this.Get(key);
		}
		/// <summary>
		/// A null column is ignored.
		/// </summary>
		public void Register(BoundColumn column) {
			if (column == null) {
				return;
			}
			string key = BuildKey(column);
			this.Put(key, column);
		}
	}
	/// <summary>
	/// Binary comparison node. The constructor picks one ComparisonStrategy by operator, and
	/// NeedsEvaluation reports whether BuildFilter may rewrite the comparison into pushed-down
	/// criteria.
	/// </summary>
	internal class ComparisonCondition : AliasedCondition, BoundaryEvaluator, IValueStore {
		public ComparisonCondition(SqlCriteria criteria, BoundaryEvaluator parent, SqlJoin join, bool correlated) : base(criteria.GetOperatorAsString(), parent, criteria) {
			comparisonType = criteria.GetOperator();
			this.join = join;
			this.correlated = correlated;
			// The in-select check comes first, so a subquery IN uses InSelectStrategy whatever the
			// operator and leaves pushable false.
			if (IsInSelect()) {
				strategy = new InSelectStrategy();
				return;
			}
			ComparisonType type = comparisonType;
			if (type.Equals(ComparisonType.EQUAL) || type.Equals(ComparisonType.CONTAINS)) {
				strategy = new EqualStrategy();
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.BIGGER)) {
				strategy = new GreaterThanStrategy();
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.BIGGER_EQUAL)) {
				strategy = new GreaterOrEqualStrategy();
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.SMALLER)) {
				strategy = new LessThanStrategy();
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.SMALLER_EQUAL)) {
				strategy = new LessOrEqualStrategy();
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.NOT_EQUAL)) {
				strategy = new NotEqualStrategy();
				pushable = true;
				return;
			}
			// IS and IS NOT, like unrecognised operators, leave pushable false, so BuildFilter
			// never rewrites their criteria through subquery values or the column map.
			if (type.Equals(ComparisonType.IS)) {
				strategy = new IsNullStrategy();
				return;
			}
			if (type.Equals(ComparisonType.IS_NOT)) {
				strategy = new IsNotNullStrategy();
				return;
			}
			if (type.Equals(ComparisonType.LIKE)) {
				// The LIKE escape character is a single backslash.
				strategy = new LikeStrategy("\\");
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.IN)) {
				strategy = new InStrategy();
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.NOT_IN)) {
				strategy = new NotInStrategy();
				pushable = true;
				return;
			}
			if (type.Equals(ComparisonType.FALSE)) {
				strategy = new FalseStrategy();
				pushable = true;
				return;
			}
			strategy = new UndefinedStrategy();
		}
		public bool NeedsEvaluation() =>  pushable;
		public override SqlJoin GetJoin() =>  join;
		public ComparisonType GetComparisonType() =>  comparisonType;
		public bool IsInSelect() =>  GetConditionNode() is SqlConditionInSelect;
		public bool IsIn() =>  comparisonType == ComparisonType.IN;
		public bool IsNullCheck() =>  comparisonType == ComparisonType.IS || comparisonType == ComparisonType.IS_NOT;
		/// <summary>
		/// Prepare runs after base.Bind so the strategy sees the bound children; it also lets
		/// LikeStrategy compile a constant pattern at this point.
		/// </summary>
		public override void Bind(IQueryContext context) {
			base.Bind(context);
			strategy.Prepare(context, this.GetLeft2(), GetRight2());
			// When either side is standalone, and the node has no outer reference and is not
			// correlated, the comparison is folded to a cached True.
			if ((this.GetLeft2().IsStandalone() || GetRight2().IsStandalone()) && !this.HasOuterReference() && !IsCorrelated()) {
				SetCachedValue(BoolValue.True);
			}
		}
		public override bool IsConstant() =>  true;
		/// <summary>
		/// Children are reset before the base state.
		/// </summary>
		public override void ResetState() {
			using (ItemEnumerator<CompositeNode> children = this.GetChildren().Iterate()) {
				while (children.MoveNext()) {
					children.Current.ResetState();
				}
			}
			base.ResetState();
		}
		public override bool IsCorrelated() =>  base.IsCorrelated() || correlated;
		public override bool HasOuterReference() =>  this.join != null || base.HasOuterReference();
		public override string GetExpressionText() {
			if (join != null) {
				if (join.GetTable() != null) {
					return join.GetTable().GetAlias();
				}
				return null;
			}
			return null;
		}
		/// <summary>
		/// Builds the ConditionGroup for one table. knownResult starts as null when the condition
		/// is handled and as true when it is not. The in-select and IN-list paths may return early
		/// with batched value filters; otherwise the criteria are rewritten where possible and
		/// rendered to SQL text.
		/// </summary>
		internal ConditionGroup BuildFilter(StatementOperationAnalyzer analyzer, bool handled, SqlTable table, ColumnMap2 columnMap, ConditionSet subQueryValues, IQueryContext context, bool restrict) {
			// A handled null check is downgraded to unhandled when the table has not yet been
			// visited in this context.
			if (handled && IsNullCheck() && !context.GetVisitedTables().Contains(table)) {
				handled = false;
			}
			bool? knownResult = handled ? (bool?)null : true;
			if (IsInSelect()) {
				CompositeNode left = this.GetLeft2();
				CompositeNode right = GetRight2();
				// Column IN (subquery) on the same table as the filter.
				if (right is ValueListSubQuery && left is BoundarySpec) {
					if (SqlNames.SameTable(analyzer.GetFunctionResolver(), ((BoundarySpec)left).GetTable2(), table)) {
						// If the condition is already handled and the analyzer reports
						// unsupported, it is folded to a cached True instead of building a filter.
						if (handled && analyzer.IsUnsupported()) {
							SetCachedValue(BoolValue.True);
						} else if (!Contains2(analyzer.GetOperations(OperationRank.Where))) {
							handled = true;
							knownResult = null;
							SqlExpression leftExpression = ((SqlCriteria)GetConditionNode()).GetLeft();
							SqlExpression[] targets = new SqlExpression[]{leftExpression};
							object tip = analyzer.GetExecutionTip(GetConditionNode());
							string inList;
							TextBuffer text;
							SqlBuilder builder;
							// An execution tip with state turns the subquery rows into separate
							// value filters. Fetch-all is disabled while the rows are read and
							// re-enabled in finally, even when BuildValueFilters throws or the
							// method returns early.
							if (tip is QuantifierState && ((QuantifierState)tip).HasState()) {
								((ValueListSubQuery)right).DisableFetchAll();
								try {
									ItemList2<ItemList2<SqlExpression>> rows = ((ValueListSubQuery)right).GetValueRows(restrict);
									ConditionGroup group = BuildValueFilters((QuantifierState)tip, targets, rows, handled, knownResult);
									if (group != null) {
										return group;
									}
								} finally {
									((ValueListSubQuery)right).EnableFetchAll();
								}
							}
							// Without a value-filter group the subquery result is rendered as an
							// IN list; a null list text sets the known result to false and emits
							// "IN (NULL)".
							inList = ((ValueListSubQuery)right).GetInListText(restrict);
							if (inList == null) {
								knownResult = false;
								inList = "IN (NULL)";
							}
							text = new TextBuffer();
							builder = SqlBuilder.CreateBuilder();
							text.Append(builder.BuildExpr(leftExpression));
							text.Append(" ").Append(inList);
							return new ConditionGroup(handled, text.ToString(), knownResult, (CriteriaDisjunction)null);
						}
					}
				} else if (right is RowListSubQuery && left is InTargetList) {
					if (handled && analyzer.IsUnsupported()) {
						SetCachedValue(BoolValue.True);
					} else if (!Contains2(analyzer.GetOperations(OperationRank.Where))) {
						handled = true;
						knownResult = null;
						// Targets for this table; null targets skip the value filters.
						SqlExpression[] targets = ((InTargetList)left).GetTargetExpressions(table);
						if (targets != null) {
							((ValueListSubQuery)right).DisableFetchAll();
							try {
								ItemList2<ItemList2<SqlExpression>> rows = ((ValueListSubQuery)right).GetValueRows(restrict);
								ConditionGroup group = BuildValueFilters(new QuantifierState(QuantifierState.QuantifierKind.Rows, -1), targets, rows, handled, knownResult);
								if (group != null) {
									return group;
								}
							} finally {
								((ValueListSubQuery)right).EnableFetchAll();
							}
						}
						// Reached when no value-filter group was returned, which leaves the
						// condition handled with a known false result.
						knownResult = false;
					}
				}
			} else if (IsIn()) {
				CompositeNode left = this.GetLeft2();
				if (left is BoundarySpec && SqlNames.SameTable(analyzer.GetFunctionResolver(), ((BoundarySpec)left).GetTable2(), table)) {
					object tip = analyzer.GetExecutionTip(GetConditionNode());
					if (tip is QuantifierState && ((QuantifierState)tip).HasState()) {
						// In restrict mode the value filters are not built and the result is known
						// false.
						if (restrict) {
							knownResult = false;
						} else {
							SqlExpression rightExpression = ((SqlCriteria)GetConditionNode()).GetRight();
							if (rightExpression is SqlExpressionList) {
								SqlExpression leftExpression = ((SqlCriteria)GetConditionNode()).GetLeft();
								SqlExpression[] targets = new SqlExpression[]{leftExpression};
								SqlExpression[] items = ((SqlExpressionList)rightExpression).GetExprList();
								ItemList2<ItemList2<SqlExpression>> rows = new ItemList2<ItemList2<SqlExpression>>();
								ConditionGroup group;
								// Each list item becomes a one-column row so that
								// BuildValueFilters can treat it like subquery rows.
								foreach (SqlExpression item in items) {
									ItemList2<SqlExpression> row = new ItemList2<SqlExpression>();
									row.Add(item);
									rows.Add(row);
								}
								group = BuildValueFilters((QuantifierState)tip, targets, rows, handled, knownResult);
								if (group != null) {
									return group;
								}
							}
						}
					}
				}
			}
			SqlCriteria criteria = (SqlCriteria)GetConditionNode();
			bool isIn = false;
			// Only unhandled pushable comparisons are rewritten. A changed reference means scalar
			// subquery values were inlined or columns were mapped, so the criteria become handled;
			// a null result means a scalar subquery gave NULL, and the known result becomes false.
			if (!handled && NeedsEvaluation()) {
				criteria = ReplaceSubQueryValues(criteria, subQueryValues);
				criteria = MapColumns(criteria, columnMap);
				if ((object)criteria != (object)GetConditionNode()) {
					handled = true;
					if (criteria != null) {
						isIn = criteria.GetOperator() == ComparisonType.IN;
					} else {
						isIn = false;
					}
					if (criteria != null) {
						knownResult = null;
					} else {
						knownResult = false;
					}
				}
			}
			knownResult = ResolveKnownResult(knownResult);
			// criteria here is the rewritten one when it changed, and otherwise the node's
			// original criteria.
			return new ConditionGroup(handled, SqlBuilder.CreateBuilder().BuildCriteria(criteria), knownResult, BuildJoinCriteria(columnMap, context), isIn);
		}
		/// <summary>
		/// Keeps a result that is already settled. Otherwise, when both sides are constant value
		/// expressions and neither is a subquery value, it evaluates the comparison without rows.
		/// Only the exact BoolValue.True instance counts as true, so False and Unknown both give
		/// false, and any exception leaves the result null.
		/// </summary>
		private bool? ResolveKnownResult(bool? knownResult) {
			if (knownResult.HasValue) {
				return knownResult;
			}
			CompositeNode left = this.GetLeft2();
			CompositeNode right = GetRight2();
			if (right.HasValueExpression() && left.HasValueExpression() && !(right is SubQueryValueExpression) && !(left is SubQueryValueExpression)) {
				try {
					IRowItem result = this.GetValue((IRowList)null);
					knownResult = (object)result == (object)BoolValue.True;
				} catch (Exception) {
				}
			}
			return knownResult;
		}
		/// <summary>
		/// Inlines the loaded values of scalar subqueries listed in subQueryValues. Setting
		/// criteria to null marks that a side changed, so a new SqlCriteria is built; a NULL
		/// subquery value returns null at once. For example, x = (subquery) with the subquery
		/// loading 5 becomes a new criteria x = 5, while an unchanged comparison returns the same
		/// instance.
		/// </summary>
		private SqlCriteria ReplaceSubQueryValues(SqlCriteria criteria, ConditionSet subQueryValues) {
			SqlExpression leftExpression = criteria.GetLeft();
			SqlExpression rightExpression = criteria.GetRight();
			ComparisonType type = criteria.GetOperator();
			CompositeNode left = this.GetLeft2();
			if (subQueryValues.Contains((BoundaryEvaluator)left) && left is ScalarSubQuery) {
				IRowItem value = ((BoundaryEvaluator)left).LoadValue((IRowList)null);
				if (value.IsNull()) {
					return null;
				}
				leftExpression = new SqlValueExpression(new SqlValue(value.GetLength(), value.GetValue(), (SourceDataTimeFormats)null));
				criteria = null;
			}
			CompositeNode right = GetRight2();
			if (subQueryValues.Contains((BoundaryEvaluator)right) && right is ScalarSubQuery) {
				IRowItem value = ((BoundaryEvaluator)right).LoadValue((IRowList)null);
				if (value.IsNull()) {
					return null;
				}
				rightExpression = new SqlValueExpression(new SqlValue(value.GetLength(), value.GetValue(), (SourceDataTimeFormats)null));
				criteria = null;
			}
			if (criteria == null) {
				return new SqlCriteria(leftExpression, type, rightExpression);
			}
			return criteria;
		}
		/// <summary>
		/// Rewrites both sides through the column map. If either side can't be mapped, the input
		/// instance is returned unchanged, so the reference check in BuildFilter sees no mapping.
		/// </summary>
		private SqlCriteria MapColumns(SqlCriteria criteria, ColumnMap2 columnMap) {
			if (criteria == null) {
				return null;
			}
			if (columnMap == null || columnMap.GetCount() == 0) {
				return criteria;
			}
			SqlExpression left = MapOperand(this.GetLeft2(), criteria.GetLeft(), columnMap);
			if (left == null) {
				return criteria;
			}
			SqlExpression right = MapOperand(GetRight2(), criteria.GetRight(), columnMap);
			if (right == null) {
				return criteria;
			}
			return new SqlCriteria(left, criteria.GetOperator(), right);
		}
		/// <summary>
		/// Value-expression specs and value-expression target lists keep their SQL expression. A
		/// column spec found in the map becomes a column of the mapped table and name. Anything
		/// else returns null, meaning the side can't be mapped.
		/// </summary>
		private SqlExpression MapOperand(CompositeNode node, SqlExpression expression, ColumnMap2 columnMap) {
			if (node is BoundarySpec) {
				if (node.HasValueExpression()) {
					return expression;
				}
				BoundarySpec column = (BoundarySpec)node;
				if (!columnMap.ContainsKey(column)) {
					return null;
				}
				BoundarySpec mapped = columnMap.Get(column);
				return new SqlGeneralColumn(mapped.GetTable2(), mapped.GetColumnName());
			}
			if (node is InTargetList && node.HasValueExpression()) {
				return expression;
			}
			return null;
		}
		/// <summary>
		/// Emits one filter of the form (targets) IN ((row values), ...) that covers all the given
		/// rows.
		/// </summary>
		private void AddInListFilter(ItemList2<FilterCondition> filters, ItemList2<ItemList2<SqlExpression>> rows, SqlExpression[] targets, bool handled, bool? knownResult) {
			SqlExpressionList[] lists = new SqlExpressionList[rows.GetCount()];
			int i;
			for (i = 0; i < rows.GetCount(); i++) {
				SqlExpression[] values = rows.GetAt(i).ToArray(typeof(SqlExpression));
				lists[i] = new SqlExpressionList(values);
			}
			SqlExpressionList inList = new SqlExpressionList(lists);
			SqlCriteria criteria = new SqlCriteria(new SqlExpressionList(targets), ComparisonType.IN, inList);
			filters.Add(new FilterCondition(handled, SqlBuilder.CreateBuilder().BuildCriteria(criteria), knownResult, true, null));
		}
		/// <summary>
		/// Returns null when there are no rows, so the caller falls back to its other path.
		/// Row-based state packs rows into IN lists of at most GetLimit rows: with limit 2 and five
		/// rows it emits lists of 2, 2 and 1, and with limit -1 the count never equals the limit,
		/// so one list holds every row. Otherwise each row becomes its own filter that ANDs
		/// targets[i] = value[i] over the row's columns.
		/// </summary>
		private ConditionGroup BuildValueFilters(QuantifierState state, SqlExpression[] targets, ItemList2<ItemList2<SqlExpression>> rows, bool handled, bool? knownResult) {
			if (rows == null || rows.GetCount() == 0) {
				return null;
			}
			ItemList2<FilterCondition> filters = new ItemList2<FilterCondition>();
			bool secondMode = state.IsSecondMode();
			if (state.IsRowBased()) {
				ItemList2<ItemList2<SqlExpression>> batch = new ItemList2<ItemList2<SqlExpression>>();
				using (ItemEnumerator<ItemList2<SqlExpression>> rowEnumerator = rows.Iterate()) {
					ItemList2<SqlExpression> row;
					while (rowEnumerator.MoveNext()) {
						row = rowEnumerator.Current;
						batch.Add(row);
						if (batch.GetCount() == state.GetLimit()) {
							AddInListFilter(filters, batch, targets, handled, knownResult);
							batch.Clear();
						}
					}
				}
				if (batch.GetCount() > 0) {
					AddInListFilter(filters, batch, targets, handled, knownResult);
				}
			} else {
				using (ItemEnumerator<ItemList2<SqlExpression>> rowEnumerator = rows.Iterate()) {
					while (rowEnumerator.MoveNext()) {
						ItemList2<SqlExpression> row = rowEnumerator.Current;
						SqlExpression value = row.GetAt(0);
						SqlConditionNode condition = new SqlCriteria(targets[0], ComparisonType.EQUAL, value);
						for (int i = 1; i < row.GetCount(); i++) {
							value = row.GetAt(i);
							SqlCriteria next = new SqlCriteria(targets[i], ComparisonType.EQUAL, value);
							condition = new SqlCondition(condition, SqlLogicalOperator.And, next);
						}
						filters.Add(new FilterCondition(handled, SqlBuilder.CreateBuilder().BuildCriteria(condition), knownResult, true, null));
					}
				}
			}
			// The group is marked multiple only in second mode and only when the limit is -1 or
			// above 1.
			bool multiple = secondMode && (state.GetLimit() == -1 || state.GetLimit() > 1);
			return new ConditionGroup(filters, multiple);
		}
		/// <summary>
		/// Builds an outer-context criteria that pairs the column side with the constant side, only
		/// when join state is enabled and both sides are column specs. The right side is preferred
		/// as the value side, and a subquery value on either side is not used. The column side is
		/// swapped for its mapped column when the map holds it.
		/// </summary>
		private CriteriaDisjunction BuildJoinCriteria(ColumnMap2 columnMap, IQueryContext context) {
			if (!context.GetJoinState().IsEnabled()) {
				return null;
			}
			BoundarySpec valueSide = null;
			BoundarySpec columnSide = null;
			if (this.GetLeft2() is BoundarySpec && GetRight2() is BoundarySpec) {
				BoundarySpec left = (BoundarySpec)this.GetLeft2();
				BoundarySpec right = (BoundarySpec)GetRight2();
				if (right.HasValueExpression() && !(right is SubQueryValueExpression)) {
					columnSide = left;
					valueSide = right;
				} else if (left.HasValueExpression() && !(left is SubQueryValueExpression)) {
					columnSide = right;
					valueSide = left;
				}
			}
			if (valueSide != null) {
				Criteria2 criteria = new Criteria2(new ColumnReference(valueSide, context.GetOuterContext()), comparisonType, MatchLevel.Exact);
				CriteriaGroup group = new CriteriaGroup();
				group.Add(criteria);
				if (columnMap != null && columnMap.ContainsKey(columnSide)) {
					columnSide = columnMap.Get(columnSide);
				}
				return new CriteriaDisjunction(new ColumnReference(columnSide, context.GetOuterContext()), group);
			}
			return null;
		}
		/// <summary>
		/// Both evaluation paths go through the strategy, which handles NULL operands first.
		/// </summary>
		protected override IRowItem Combine(IRowItem left, IRowItem right) =>  strategy.Test(left, right);
		protected override IRowItem Compute(IRowItem left, IRowItem right) =>  Combine(left, right);
		/// <summary>
		/// Matches each character that has regex meaning: braces, parentheses, brackets, dot, plus,
		/// star, question mark, caret, dollar and pipe. The characters % and _ are not in the set.
		/// </summary>
		private static System.Text.RegularExpressions.Regex RegexSpecialCharacters = new System.Text.RegularExpressions.Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");
		/// <summary>
		/// Base for the per-operator tests. Prepare must run before Test: it stores the context,
		/// lets the subclass Initialize, and records which sides are value expressions.
		/// </summary>
		private abstract class ComparisonStrategy {
			protected abstract BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context);
			protected IQueryContext GetContext() =>  this.context;
			protected virtual bool IsNullOperand(IRowItem left, IRowItem right) =>  left.IsNull() || right.IsNull();
			public ConstantOperand Test(IRowItem left, IRowItem right) {
				// By default any NULL operand gives Unknown without calling Decide; subclasses
				// override IsNullOperand to change this.
				if (IsNullOperand(left, right)) {
					return BoolValue.Unknown;
				}
				// Settled once, on the first call that passes the NULL check: the switch is on
				// when a side's GetLength() is 5 and the other side was a value expression at
				// Prepare time.
				if (firstTest) {
					switchSetting = left.GetLength() == 5 && constantSides[1] || right.GetLength() == 5 && constantSides[0];
					firstTest = false;
				}
				bool previous;
				// With the switch on, SetDistinct(true) is applied around Decide, and in finally
				// SetDistinct receives the HasGroupBy value that was read before the call.
				if (switchSetting) {
					previous = this.context.HasGroupBy();
					this.context.SetDistinct(switchSetting);
					try {
						return Decide(left, right, this.context);
					} finally {
						this.context.SetDistinct(previous);
					}
				} else {
					return Decide(left, right, this.context);
				}
			}
			/// <summary>
			/// Initialize runs before constantSides are recorded, so subclasses see the nodes but
			/// not these flags.
			/// </summary>
			public void Prepare(IQueryContext context, CompositeNode left, CompositeNode right) {
				this.context = context;
				Initialize(left, right);
				constantSides[0] = left.HasValueExpression();
				constantSides[1] = right.HasValueExpression();
			}
			public virtual void Initialize(CompositeNode left, CompositeNode right) {
			}
			private IQueryContext context;
			private bool switchSetting;
			private bool[] constantSides = new bool[2];
			private bool firstTest = true;
		}
		private sealed class GreaterThanStrategy : ComparisonStrategy {
			public GreaterThanStrategy() {
			}
			/// <summary>
			/// True only for a positive CompareTo result.
			/// </summary>
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (left.CompareTo(right, context) <= 0) {
					return BoolValue.False;
				}
				return BoolValue.True;
			}
		}
		private sealed class GreaterOrEqualStrategy : ComparisonStrategy {
			public GreaterOrEqualStrategy() {
			}
			/// <summary>
			/// True for a zero or positive CompareTo result.
			/// </summary>
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (left.CompareTo(right, context) < 0) {
					return BoolValue.False;
				}
				return BoolValue.True;
			}
		}
		private class EqualStrategy : ComparisonStrategy {
			public EqualStrategy() {
			}
			/// <summary>
			/// True only when CompareTo returns 0.
			/// </summary>
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (left.CompareTo(right, context) != 0) {
					return BoolValue.False;
				}
				return BoolValue.True;
			}
		}
		private class NotEqualStrategy : ComparisonStrategy {
			public NotEqualStrategy() {
			}
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (left.CompareTo(right, context) != 0) {
					return BoolValue.True;
				}
				return BoolValue.False;
			}
		}
		private sealed class LessThanStrategy : ComparisonStrategy {
			public LessThanStrategy() {
			}
			/// <summary>
			/// True only for a negative CompareTo result.
			/// </summary>
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (left.CompareTo(right, context) >= 0) {
					return BoolValue.False;
				}
				return BoolValue.True;
			}
		}
		private sealed class LessOrEqualStrategy : ComparisonStrategy {
			public LessOrEqualStrategy() {
			}
			/// <summary>
			/// True for a zero or negative CompareTo result.
			/// </summary>
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (left.CompareTo(right, context) > 0) {
					return BoolValue.False;
				}
				return BoolValue.True;
			}
		}
		/// <summary>
		/// Reuses the equality test but never short-circuits on NULL, so NULL operands reach Decide
		/// and CompareTo.
		/// </summary>
		private sealed class IsNullStrategy : EqualStrategy {
			public IsNullStrategy() {
			}
			protected override bool IsNullOperand(IRowItem left, IRowItem right) =>  false;
		}
		/// <summary>
		/// Reuses the not-equal test and likewise lets NULL operands reach Decide.
		/// </summary>
		private sealed class IsNotNullStrategy : NotEqualStrategy {
			public IsNotNullStrategy() {
			}
			protected override bool IsNullOperand(IRowItem left, IRowItem right) =>  false;
		}
		/// <summary>
		/// LIKE as a regex anchored at both ends, built from the right operand.
		/// </summary>
		private sealed class LikeStrategy : ComparisonStrategy {
			public LikeStrategy(string escape) {
				this.escape = escape;
			}
			private string EscapeRegex(string text) =>  ComparisonCondition.RegexSpecialCharacters.Replace(text, "\\$0");
			/// <summary>
			/// Finds the first escape+wildcard pair and counts the run of escape characters ending
			/// at it. An odd count means that wildcard is literal: the head before it is converted,
			/// the wildcard is kept, and the text after the pair is handled recursively. With
			/// escape "\" and "%" mapped to ".*", "a\%b%" gives head "a", a literal "%" and tail
			/// "b.*", so the result is "a%b.*". With no pair (index -1) or an even run, every
			/// wildcard in the text is replaced.
			/// </summary>
			private string ReplaceWildcard(string text, string wildcard, string replacement) {
				int escapeCount = 0;
				int index = text.IndexOf(escape + wildcard);
				for (int i = index; i >= 0; i--) {
					if (!StringSlicer.Slice(text, i, i + 1).Equals(escape)) {
						break;
					}
					escapeCount++;
				}
				if (escapeCount % 2 > 0) {
					string head = StringSlicer.Slice(text, 0, index);
					string tail = ReplaceWildcard(StringSlicer.Slice(text, index + 2), wildcard, replacement);
					return head.Replace(wildcard, replacement) + wildcard + tail;
				}
				return text.Replace(wildcard, replacement);
			}
			/// <summary>
			/// Order matters: regex characters are escaped before the wildcards are translated, so
			/// the ".*" and "." that are produced are not escaped again. EscapeRegex turned [, ]
			/// and ^ into backslash forms, and with the backslash escape the next three
			/// replacements undo that, so bracket classes and carets in the LIKE text keep their
			/// regex meaning.
			/// </summary>
			private string ToRegexPattern(string text) {
				text = EscapeRegex(text);
				text = ReplaceWildcard(text, "%", ".*");
				text = ReplaceWildcard(text, "_", ".");
				text = text.Replace(escape + "[", "[");
				text = text.Replace(escape + "]", "]");
				text = text.Replace(escape + "^", "^");
				return "^" + text + "$";
			}
			/// <summary>
			/// A constant right side is compiled once here; otherwise Decide rebuilds the pattern
			/// from each right value.
			/// </summary>
			public override void Initialize(CompositeNode left, CompositeNode right) {
				if (right.HasValueExpression()) {
					IRowItem value = ((BoundaryEvaluator)right).LoadValue((IRowList)null);
					this.BuildPattern(value);
					prepared = true;
				}
			}
			/// <summary>
			/// A null or NULL value leaves no pattern, which makes Decide return Unknown.
			/// Singleline lets "." match newlines, and IgnoreCase is added when the context reports
			/// HasWhere.
			/// </summary>
			private void BuildPattern(IRowItem value) {
				if (value == null || value.IsNull()) {
					pattern = null;
					return;
				}
				string text = value.GetValue().ToString();
				string regexText = ToRegexPattern(text);
				System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.Singleline;
				if (GetContext().HasWhere()) {
					options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
				}
				pattern = new System.Text.RegularExpressions.Regex(regexText, options);
			}
			/// <summary>
			/// Only a NULL left side short-circuits; a NULL right side reaches Decide.
			/// </summary>
			protected override bool IsNullOperand(IRowItem left, IRowItem right) =>  left.IsNull();
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (!prepared) {
					this.BuildPattern(right);
				}
				if (pattern == null) {
					return BoolValue.Unknown;
				}
				// Matches against the string form of the left value.
				if (!pattern.IsMatch(left.GetValue().ToString())) {
					return BoolValue.False;
				}
				return BoolValue.True;
			}
			private System.Text.RegularExpressions.Regex pattern;
			private string escape;
			private bool prepared;
		}
		/// <summary>
		/// Always False, even for NULL operands.
		/// </summary>
		private sealed class FalseStrategy : ComparisonStrategy {
			public FalseStrategy() {
			}
			protected override bool IsNullOperand(IRowItem left, IRowItem right) =>  false;
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) =>  BoolValue.False;
		}
		/// <summary>
		/// Null operands reach Decide, where a NULL left gives False rather than Unknown. A right
		/// side that isn't a ValueList contains nothing.
		/// </summary>
		private class InStrategy : ComparisonStrategy {
			public InStrategy() {
			}
			protected override bool IsNullOperand(IRowItem left, IRowItem right) =>  false;
			/// <summary>
			/// Linear scan that compares each list item to the left value with CompareTo and stops
			/// at the first match.
			/// </summary>
			protected virtual bool ContainsValue(IRowItem left, IRowItem right, IQueryContext context) {
				if (!(right is ValueList)) {
					return false;
				}
				using (ItemEnumerator<IRowItem> items = ((ValueList)right).Iterate()) {
					while (items.MoveNext()) {
						if (items.Current.CompareTo(left, context) == 0) {
							return true;
						}
					}
				}
				return false;
			}
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (!left.IsNull() && ContainsValue(left, right, context)) {
					return BoolValue.True;
				}
				return BoolValue.False;
			}
		}
		/// <summary>
		/// A NULL right side gives Unknown; membership is delegated to the ValueSet, so the right
		/// operand must be one.
		/// </summary>
		private sealed class InSelectStrategy : InStrategy {
			public InSelectStrategy() {
			}
			protected override bool IsNullOperand(IRowItem left, IRowItem right) =>  right.IsNull();
			protected override bool ContainsValue(IRowItem left, IRowItem right, IQueryContext context) =>  ((ValueSet)right).ContainsValue(left);
		}
		/// <summary>
		/// NOT IN gives True only for a non-null left value that is absent from the list; a NULL
		/// left gives False.
		/// </summary>
		private sealed class NotInStrategy : InStrategy {
			public NotInStrategy() {
			}
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) {
				if (!left.IsNull() && !ContainsValue(left, right, context)) {
					return BoolValue.True;
				}
				return BoolValue.False;
			}
		}
		/// <summary>
		/// Every comparison that passes the NULL check gives Unknown.
		/// </summary>
		private sealed class UndefinedStrategy : ComparisonStrategy {
			public UndefinedStrategy() {
			}
			protected override BoolValue Decide(IRowItem left, IRowItem right, IQueryContext context) =>  BoolValue.Unknown;
		}
		private ComparisonType comparisonType;
		private ComparisonStrategy strategy;
		private SqlJoin join;
		private bool correlated;
		/// <summary>
		/// Set in the constructor for the operators whose criteria BuildFilter may rewrite.
		/// </summary>
		private bool pushable;
	}
	/// <summary>
	/// Map keyed by BoundarySpec, with lookup done through the comparer below.
	/// </summary>
	internal class ColumnMap2 : GroupedDictionary<BoundarySpec, BoundarySpec> {
		public ColumnMap2() : base((IComparer<BoundarySpec>)DefaultComparer) {
		}
		private static ColumnMap2.ColumnComparer DefaultComparer = new ColumnMap2.ColumnComparer();
		public sealed class ColumnComparer : IComparer<BoundarySpec> {
			/// <summary>
			/// Any spec with a value expression compares as -1 in both directions, so it never
			/// matches a key. Otherwise specs are ordered by column name and then by table alias,
			/// both through SqlNames.CompareText.
			/// </summary>
			public int Compare(BoundarySpec first, BoundarySpec second) {
				if (first.HasValueExpression() || second.HasValueExpression()) {
					return -1;
				}
				int result = SqlNames.CompareText(first.GetColumnName(), second.GetColumnName());
				if (result != 0) {
					return result;
				}
				return SqlNames.CompareText(first.GetTable2().GetAlias(), second.GetTable2().GetAlias());
			}
			public ColumnComparer() {
			}
		}
	}
	/// <summary>
	/// Set of condition nodes; ReplaceSubQueryValues checks it to know which scalar subqueries may
	/// be inlined.
	/// </summary>
	internal class ConditionSet : HashSet<BoundaryEvaluator> {
		public ConditionSet() {
		}
	}
	/// <summary>
	/// Row source for a cross-apply table-valued function. Initialize turns the constant children
	/// into a query text, each statement build puts the current parameter values into the function
	/// call, and the statement runs through a TableFunctionAccess.
	/// </summary>
	internal class CrossApplyFunction : ResultSetRowSource {
		public CrossApplyFunction(string name, BoundaryEvaluator parent, IQueryContext context) : base(name, parent) {
			host = context.GetConnectionHost();
			this.context = context;
			dataAccess = new TableFunctionAccess(host, new NullDataAccess());
		}
		/// <summary>
		/// The child at the index must exist and be a value expression; otherwise the generic
		/// cross-apply error is thrown.
		/// </summary>
		private IRowItem GetConstant(int index) {
			if (GetCount() <= index) {
				throw new Exception(ErrorMessage);
			}
			BoundaryEvaluator node = (BoundaryEvaluator)GetAt(index);
			if (!node.HasValueExpression()) {
				throw new Exception(ErrorMessage);
			}
			return (IRowItem)node;
		}
		/// <summary>
		/// Parameters sit in the row right after the column texts and the parameter count, from
		/// index columnCount + 2 onward, matching the child layout that Initialize reads.
		/// </summary>
		private IDataStatement BuildStatement() {
			IValueSink row = GetChildSource(null);
			IRowItem[] values = new IRowItem[parameterCount];
			for (int i = 0; i < parameterCount; i++) {
				int index = i + columnCount + 2;
				values[i] = row.GetAt(index);
			}
			// The query is re-parsed on every call so that the function's parameter list can be
			// cleared and refilled with constants of the current values.
			SqlParser parser = SqlParser.Parse(this.queryText);
			if (values != null) {
				SqlCollection<SqlExpression> parameters = parser.GetStatement().GetTable().GetCrossApply().GetTableValuedFunction().GetParameters();
				parameters.Clear();
				for (int i = 0; i < values.Length; i++) {
					IRowItem value = values[i];
					object data = value.GetValue();
					SqlConstantColumn constant = new SqlConstantColumn(new SqlValueExpression(new SqlValue(value.GetLength(), data, (SourceDataTimeFormats)null)));
					parameters.Add((SqlExpression)constant);
				}
			}
			NormalizationOption option = NormalizationOption.BuildNormalizationOption(NormalizationOption.DEFAULT_NORMALIZATIONS);
			SqlParser.Normalize(parser, (IDataConnection)host, option);
			return dataAccess.CreateStatement(new SQLQuery(parser, 1));
		}
		/// <summary>
		/// Reads the children in order: a column count N, N column texts, a parameter count P, P
		/// parameter nodes, then the query tail. With N 2 and P 1, the counts sit at 0 and 3, the
		/// columns at 1 and 2, the parameter at 4 and the tail at 5, giving "SELECT c1,c2 FROM
		/// #dummy" followed by the tail. The count casts need a boxed int and the tail cast needs a
		/// string.
		/// </summary>
		protected override void Initialize(IQueryContext context) {
			parameters = context.GetParameters();
			int position = 0;
			IRowItem count = GetConstant(position);
			columnCount = (int)count.GetValue();
			position += columnCount + 1;
			IRowItem parameterTotal = GetConstant(position);
			parameterCount = (int)parameterTotal.GetValue();
			position += parameterCount + 1;
			string rest = (string)GetConstant(position).GetValue();
			TextBuffer query = new TextBuffer("SELECT ");
			for (int i = 0; i < columnCount; i++) {
				if (i > 0) {
					query.Append(",");
				}
				string column = (string)GetConstant(i + 1).GetValue();
				query.Append(column);
			}
			query.Append(" FROM ").Append("#dummy");
			query.Append(rest);
			this.queryText = query.ToString();
		}
		/// <summary>
		/// Executes the statement to read metadata and relabels each column with the cross-apply
		/// alias as its table. A null result set or null metadata gives no columns, and the result
		/// set is closed in finally.
		/// </summary>
		protected override ColumnInfo[] GetColumnInfos() {
			IDataStatement statement = BuildStatement();
			string alias = statement.GetQuery().GetQuery().GetStatement().GetTable().GetCrossApply().GetAlias();
			IResultSet resultSet = dataAccess.ExecuteQuery(statement, parameters, 2);
			if (resultSet == null) {
				return new ColumnInfo[0];
			}
			try {
				ColumnInfo[] metadata = resultSet.GetMetadata();
				if (metadata == null) {
					return new ColumnInfo[0];
				}
				ColumnInfo[] columns = new ColumnInfo[metadata.Length];
				for (int i = 0; i < metadata.Length; i++) {
					ColumnInfo source = metadata[i];
					ColumnInfo column = MetaInfo.CreateFrom(source.GetOrdinal(), alias, alias, source.GetColumnName(), source.GetColumnAlias(), source);
					columns[i] = column;
				}
				return columns;
			} finally {
				resultSet.Close();
			}
		}
		protected override IResultSet OpenResultSet(IRowList rows) {
			IDataStatement statement = BuildStatement();
			return dataAccess.ExecuteQuery(statement, parameters, 0);
		}
		/// <summary>
		/// Reads the value using the data type from the column's metadata and wraps it with the
		/// context's correlation flag.
		/// </summary>
		protected override IRowItem CreateColumnSource(IResultSet resultSet, int index) {
			int dataType = resultSet.GetMetadata()[index].GetDataType();
			return new TypedValue(resultSet.GetValue(index, dataType), dataType, context.IsCorrelated());
		}
		private string queryText;
		private IDataAccess dataAccess;
		private QueryParameterCollection parameters;
		private int parameterCount;
		private int columnCount;
		private IConnectionHost host;
		private IQueryContext context;
		public static string ProviderName = "CA_TABLEVALUE";
		public static string ErrorMessage = "Cross apply function error";
	}
}
