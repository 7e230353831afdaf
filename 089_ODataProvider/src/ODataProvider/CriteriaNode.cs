/*
 * Evaluates a single SQL comparison criterion in memory and turns it into filter text for
 * pushdown. The constructor picks a ComparisonStrategy from the operator. Bind initializes that
 * strategy with the query context and the nodes from N() and C(), and Combine and Merge delegate
 * row evaluation to it. CreateFilter decides, per table, whether the criterion is handled in SQL.
 * Subquery and IN criteria may be sliced by BuildSlicedFilter, and other value checks get resolved
 * subquery values and mapped columns substituted.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

#endregion

namespace ODataProvider
{
	internal class CriteriaNode : ConditionNode, IRowNode, IValueSink
	{
		#region fields

		private ComparisonType comparison;
		private ComparisonStrategy strategy;

		private SqlJoin join;
		/// <summary>
		/// Set from forceEmpty; it makes IsEmpty true whatever the base reports.
		/// </summary>
		private bool empty;
		/// <summary>
		/// True for operators whose strategy compares actual values; only those criteria get
		/// subquery and column substitution in CreateFilter.
		/// </summary>
		private bool hasValueCheck;

		/// <summary>
		/// Matches the regex metacharacters that a LIKE pattern must have escaped before it becomes
		/// a regular expression; the backslash is not among them.
		/// </summary>
		private static Regex specialCharacters = new Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

		#endregion

		#region constructor

		public CriteriaNode(SqlCriteria criteria, IRowNode owner, SqlJoin sqlJoin, bool forceEmpty) : base(criteria.GetOperatorAsString(), owner, criteria)
		{
			comparison = criteria.GetOperator();
			join = sqlJoin;
			empty = forceEmpty;

			// When IsSubquery holds, set membership decides, whatever the operator is.
			if (IsSubquery())
			{
				strategy = new InSubqueryStrategy();
			}
			else
			{
				ComparisonType type = comparison;

				// EQUAL and CONTAINS share the equality strategy, so CONTAINS is evaluated here as
				// exact equality.
				if (type.Equals(ComparisonType.EQUAL) || type.Equals(ComparisonType.CONTAINS))
				{
					strategy = new EqualStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.BIGGER))
				{
					strategy = new GreaterThanStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.BIGGER_EQUAL))
				{
					strategy = new GreaterOrEqualStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.SMALLER))
				{
					strategy = new LessThanStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.SMALLER_EQUAL))
				{
					strategy = new LessOrEqualStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.NOT_EQUAL))
				{
					strategy = new NotEqualStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.IS))
				{
					// IS and IS_NOT are not value checks, so CreateFilter never applies subquery
					// or column substitution to them.
					strategy = new IsNullStrategy();
				}
				else if (type.Equals(ComparisonType.IS_NOT))
				{
					strategy = new IsNotNullStrategy();
				}
				else if (type.Equals(ComparisonType.LIKE))
				{
					strategy = new LikeStrategy("\\");
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.IN))
				{
					strategy = new InStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.NOT_IN))
				{
					strategy = new NotInStrategy();
					hasValueCheck = true;
				}
				else if (type.Equals(ComparisonType.FALSE))
				{
					strategy = new FalseStrategy();
					hasValueCheck = true;
				}
				else
				{
					strategy = new DefaultStrategy();
				}
			}
		}

		#endregion

		#region public getter/setter

		public bool HasValueCheck()
		{
			return hasValueCheck;
		}

		public override SqlJoin GetJoin()
		{
			return join;
		}

		public ComparisonType GetComparison()
		{
			return comparison;
		}

		public bool IsSubquery()
		{
			return UT() is SqlConditionInSelect;
		}

		public bool IsInOperator()
		{
			return comparison == ComparisonType.IN;
		}

		public bool IsIsOperator()
		{
			return comparison == ComparisonType.IS;
		}

		#endregion

		#region computeValue()

		public override void Bind(IQueryContext context)
		{
			base.Bind(context);

			// The strategy stores the context and which operands are leaves; LikeStrategy also
			// builds its pattern here when the node from C() is a leaf.
			strategy.Initialize(context, this.N(), C());

			// An invisible, non-empty criterion with an external operand is given TrueValue up
			// front.
			if ((N().IsExternal() || C().IsExternal()) && !IsVisible() && !IsEmpty())
			{
				AddItem(TriState.TrueValue);
			}
		}

		#endregion

		#region implement IRowNode

		public override bool IsRoot()
		{
			return true;
		}

		public override void Detach()
		{
			using (ItemEnumerator<IJoinNode> enumerate = GetChildren().A())
			{
				while (enumerate.MoveNext())
				{
					enumerate.get_Current().Detach();
				}
			}

			base.Detach();
		}

		public override bool IsEmpty()
		{
			return base.IsEmpty() || empty;
		}

		public override bool IsVisible()
		{
			// A criterion attached to a join counts as visible even when the base says otherwise.
			return join != null || base.IsVisible();
		}

		public override string GetAlias2()
		{
			if (join != null)
			{
				if (join.GetTable() != null)
				{
					return join.GetTable().GetAlias();
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region mergeExpression()

		internal ConditionSet2 CreateFilter(PushdownAnalyzer analyzer, bool handled, SqlTable table, ColumnMap columnMap, ConditionSet resolvedNodes, IQueryContext context, bool valuesOnly, HashSet<SqlTable> tables)
		{
			// An IS criterion whose table is missing from a non-null tables set is treated as not
			// handled.
			if (handled && IsIsOperator() && tables != null && !tables.Contains(table))
			{
				handled = false;
			}

			// Unhandled criteria start with a fixed outcome of true, and handled ones with null.
			// Later steps may set it to false, as in the IN (NULL) fallback, or let
			// EvaluateConstant fill in a null.
			bool? prcOutput = !handled ? true : (bool?) null;

			if (IsSubquery())
			{
				IJoinNode op1 = this.N();
				IJoinNode op2 = this.C();

				if (op2 is SubQueryValueSet && op1 is IRowSource2)
				{
					// Proceeds only when NameComparer.K accepts both the alias of the row source's
					// table and the alias of the filtered table.
					if (NameComparer.K(((IRowSource2) op1).GetTable().GetAlias(), table.GetAlias()))
					{
						// A handled criterion that meets unsupported operations is set to
						// TrueValue and falls through to the generic filter at the end.
						if (handled && analyzer.HasUnsupportedOperations())
						{
							AddItem(TriState.TrueValue);
						}
						else if (!this.TryWriteValues(analyzer.GetRankedItems(OperationRank.Where)))
						{
							handled = true;
							prcOutput = null;

							SqlExpression left = ((SqlCriteria) UT()).GetLeft();

							SqlExpression[] leftColumnExpression = {left};

							string sqlRight = null;

							object op1Clone = analyzer.GetExecutionTip((ISqlCloneable) UT());

							// A slicing tip with a mode spreads the value groups over several
							// filters; otherwise GetValue supplies the whole right-hand side as
							// one string.
							if (op1Clone is SlicingSpec && ((SlicingSpec) op1Clone).HasMode())
							{
								((SubQueryValueSet) op2).DisableRows();

								try
								{
									ItemList2<ItemList2<SqlExpression>> exprsClone = ((SubQueryValueSet) op2).GetValueGroups(valuesOnly);
									ConditionSet2 solution = BuildSlicedFilter((SlicingSpec) op1Clone, leftColumnExpression, exprsClone, handled, prcOutput);

									// BuildSlicedFilter returns null for null groups or when Ux()
									// is 0. sqlRight then stays null and leads to the IN (NULL)
									// fallback below.
									if (solution != null)
									{
										return solution;
									}
								}
								finally
								{
									((SubQueryValueSet) op2).GetAliasOrName();
								}
							}
							else
							{
								sqlRight = ((SubQueryValueSet) op2).GetValue(valuesOnly);
							}

							// If no right-hand text was produced, the filter becomes "IN (NULL)"
							// with a fixed false outcome, a predicate that no row satisfies in
							// SQL.
							if (sqlRight == null)
							{
								prcOutput = false;
								sqlRight = "IN (NULL)";
							}

							SqlStringBuilder sqlExpressionContent = new SqlStringBuilder();
							SqlBuilder sqlbuilder = SqlBuilder.CreateBuilder();

							// The text is the rendered left expression, a space and the right
							// side, e.g. "<left> IN (NULL)".
							sqlExpressionContent.OGI(sqlbuilder.BuildExpr(left));
							sqlExpressionContent.OGI(" ").OGI(sqlRight);

							return new ConditionSet2(handled, sqlExpressionContent.ToString(), prcOutput, (JoinSet) null);
						}
					}
				}
				else if (op2 is MultiColumnSubQuerySet && op1 is InValuesExpression)
				{
					if (handled && analyzer.HasUnsupportedOperations())
					{
						AddItem(TriState.TrueValue);
					}
					else if (!this.TryWriteValues(analyzer.GetRankedItems(OperationRank.Where)))
					{
						handled = true;
						prcOutput = null;

						SqlExpression[] leftColumnExpr = ((InValuesExpression) op1).ToExpressionArray();

						// Without left expressions, or when slicing yields nothing, execution
						// reaches the false outcome below and the generic filter path.
						if (leftColumnExpr != null)
						{
							((SubQueryValueSet) op2).DisableRows();

							try
							{
								ItemList2<ItemList2<SqlExpression>> expr2 = ((SubQueryValueSet) op2).GetValueGroups(valuesOnly);
								ConditionSet2 solution = BuildSlicedFilter(new SlicingSpec(SlicingMode.Falsify, -1), leftColumnExpr, expr2, handled, prcOutput);

								if (solution != null)
								{
									return solution;
								}
							}
							finally
							{
								((SubQueryValueSet) op2).GetAliasOrName();
							}
						}

						prcOutput = false;
					}
				}
			}
			else if (IsInOperator())
			{
				IJoinNode op = this.N();

				if (op is IRowSource2 && NameComparer.K(((IRowSource2) op).GetTable().GetAlias(), table.GetAlias()))
				{
					object opClone = analyzer.GetExecutionTip((ISqlCloneable) UT());

					// A literal IN list is sliced only when the tip has a mode and the right side
					// is an SqlExpressionList; each list item becomes its own one-column row.
					if (opClone is SlicingSpec && ((SlicingSpec) opClone).HasMode())
					{
						// In values-only mode the literal IN is not sliced and gets a fixed false
						// outcome.
						if (valuesOnly)
						{
							prcOutput = false;
						}
						else
						{
							SqlExpression right = ((SqlCriteria) UT()).GetRight();

							if (right is SqlExpressionList)
							{
								SqlExpression left = ((SqlCriteria) UT()).GetLeft();
								SqlExpression[] leftExpressions = {left};
								SqlExpression[] rightExpressions = ((SqlExpressionList) right).GetExprList();
								ItemList2<ItemList2<SqlExpression>> rightColumns = new ItemList2<ItemList2<SqlExpression>>();

								foreach (SqlExpression exp in rightExpressions)
								{
									ItemList2<SqlExpression> rightColumn = new ItemList2<SqlExpression>();
									rightColumn.Add(exp);

									rightColumns.Add(rightColumn);
								}

								ConditionSet2 solution = BuildSlicedFilter((SlicingSpec) opClone, leftExpressions, rightColumns, handled, prcOutput);

								if (solution != null)
								{
									return solution;
								}
							}
						}
					}
				}
			}

			SqlCriteria expr = (SqlCriteria) UT();
			bool isInList = false;

			// Only unhandled value checks get substitution. If it produces a different criterion,
			// that criterion counts as handled.
			if (!handled && this.HasValueCheck())
			{
				// ReplaceSubQueryValues returns null when a resolved subquery yields null, and
				// ReplaceColumns passes that null through.
				expr = ReplaceSubQueryValues(expr, resolvedNodes);
				expr = ReplaceColumns(expr, columnMap);

				if (expr != UT())
				{
					handled = true;
					isInList = expr != null && expr.GetOperator() == ComparisonType.IN;
					// A rewritten IN is flagged for the filter, and a null criterion gets a fixed
					// false outcome.
					prcOutput = expr != null ? (bool?) null : false;
				}
			}

			prcOutput = this.EvaluateConstant(prcOutput);

			// CreateJoin adds a join set only when GetOrderBy().W() is true.
			return new ConditionSet2(handled, SqlBuilder.CreateBuilder().BuildCriteria(expr), prcOutput, this.CreateJoin(columnMap, context), isInList);
		}

		#endregion

		#region mergeLeftRight()

		/// <summary>
		/// Fills in only an undecided outcome. When both operands are leaves and neither is a
		/// subquery, FindRow(null) evaluates the criterion once: TrueValue gives true and any other
		/// value gives false. An exception leaves the outcome undecided.
		/// </summary>
		private bool? EvaluateConstant(bool? output)
		{
			if (output != null)
			{
				return output;
			}

			IJoinNode op1 = this.N();
			IJoinNode op2 = this.C();

			if (((IRowNode) op2).IsLeaf() && ((IRowNode) op1).IsLeaf() && !(op2 is SubQueryExpressionBase) && !(op1 is SubQueryExpressionBase))
			{
				try
				{
					IRowValue result = this.FindRow(null);

					output = result == TriState.TrueValue;
				}
				catch (Exception)
				{
				}
			}

			return output;
		}

		/// <summary>
		/// Substitutes literal values for operands that are resolved SingleValueSubQuery nodes, and
		/// builds a new criterion only if something changed. For example, if the node from C() is
		/// resolved to 5, the right side becomes the literal 5. A null value makes the method
		/// return null.
		/// </summary>
		private SqlCriteria ReplaceSubQueryValues(SqlCriteria criteria, ConditionSet resolvedNodes)
		{
			SqlExpression left = criteria.GetLeft();
			SqlExpression right = criteria.GetRight();
			ComparisonType oper = criteria.GetOperator();

			IJoinNode op1 = this.N();
			IJoinNode op2 = this.C();

			if (resolvedNodes.Contains((IRowNode) op1) && op1 is SingleValueSubQuery)
			{
				IRowValue val = ((IRowNode) op1).FindRow(null);

				if (val.IsNull())
				{
					return null;
				}

				left = new SqlValueExpression(new SqlValue(val.GetSortIndex(), val.GetValue(), null));

				// Clearing criteria signals that a new criterion must be built from the updated
				// sides.
				criteria = null;
			}

			if (resolvedNodes.Contains((IRowNode) op2) && op2 is SingleValueSubQuery)
			{
				IRowValue val = ((IRowNode) op2).FindRow(null);

				if (val.IsNull())
				{
					return null;
				}

				right = new SqlValueExpression(new SqlValue(val.GetSortIndex(), val.GetValue(), null));

				criteria = null;
			}

			if (criteria == null)
			{
				return new SqlCriteria(left, oper, right);
			}

			return criteria;
		}

		/// <summary>
		/// Returns the original criterion unless both sides can be mapped. A side fails when it is
		/// a non-leaf row source missing from columnMap, or a node that is neither a row source nor
		/// a leaf InValuesExpression.
		/// </summary>
		private SqlCriteria ReplaceColumns(SqlCriteria criteria, ColumnMap columnMap)
		{
			if (criteria == null)
			{
				return null;
			}

			// A null columnMap, or one whose N() is 0, leaves the criterion unchanged.
			if (columnMap == null || columnMap.N() == 0)
			{
				return criteria;
			}

			var left = this.MapExpression(N(), criteria.GetLeft(), columnMap);

			if (left == null)
			{
				return criteria;
			}

			var right = this.MapExpression(C(), criteria.GetRight(), columnMap);

			if (right == null)
			{
				return criteria;
			}

			return new SqlCriteria(left, criteria.GetOperator(), right);
		}

		private SqlExpression MapExpression(IJoinNode node, SqlExpression expression, ColumnMap columnMap)
		{
			if (node is IRowSource2)
			{
				if (((IRowNode) node).IsLeaf())
				{
					return expression;
				}

				IRowSource2 pr = (IRowSource2) node;

				if (!columnMap.ContainsKey(pr))
				{
					return null;
				}

				// A mapped source is replaced by a general column built from the replacement's
				// table and table name.
				IRowSource2 replaced = columnMap.VL(pr);

				SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(replaced.GetTable(), replaced.GetTableName());
				return sqlGeneralColumn;
			}
			else if (node is InValuesExpression && ((IRowNode) node).IsLeaf())
			{
				return expression;
			}

			return null;
		}

		#endregion

		#region mergeRight()

		/// <summary>
		/// Builds one multi-column IN criterion. Each row becomes an expression list, and the left
		/// expressions form the list on the left; e.g. left a, b against rows 1, 2 and 3, 4.
		/// </summary>
		void AddInCriteria(ItemList2<FilterCondition> output, ItemList2<ItemList2<SqlExpression>> rows, SqlExpression[] leftExpressions, bool handled, bool? result)
		{
			SqlExpressionList[] sqlExpressionsList = new SqlExpressionList[rows.Ux()];

			for (int ii = 0; ii < rows.Ux(); ii++)
			{
				ItemList2<SqlExpression> sq_exp = rows.VI(ii);

				SqlExpression[] sql_arrays = sq_exp.K(typeof(SqlExpression));

				sqlExpressionsList[ii] = new SqlExpressionList(sql_arrays);
			}

			// The row lists are passed as plain expressions so that the outer list can nest them.
			SqlExpression[] expressions = sqlExpressionsList;

			SqlExpressionList right = new SqlExpressionList(expressions);
			SqlCriteria criteria = new SqlCriteria(new SqlExpressionList(leftExpressions), ComparisonType.IN, right);

			output.Add(new FilterCondition(handled, SqlBuilder.CreateBuilder().BuildCriteria(criteria), result, true, null));
		}

		/// <summary>
		/// Splits value rows into several filter conditions. With simple slicing, rows are gathered
		/// and flushed into an IN criterion whenever the group reaches GetLimit(), and any
		/// remainder is flushed after the loop. Otherwise each row becomes an AND chain of
		/// equalities: left a, b and a row with values 1, 2 give a = 1 AND b = 2.
		/// </summary>
		ConditionSet2 BuildSlicedFilter(SlicingSpec slicing, SqlExpression[] leftExpressions, ItemList2<ItemList2<SqlExpression>> rows, bool handled, bool? result)
		{
			if (rows == null || rows.Ux() == 0)
			{
				return null;
			}

			ItemList2<FilterCondition> output = new ItemList2<FilterCondition>();

			bool isPseudoJoin = slicing.IsPaged();

			if (slicing.IsSimple())
			{
				//multi-rows
				ItemList2<ItemList2<SqlExpression>> subGroup = new ItemList2<ItemList2<SqlExpression>>();

				using (ItemEnumerator<ItemList2<SqlExpression>> enumerate = rows.A())
				{
					while (enumerate.MoveNext())
					{
						ItemList2<SqlExpression> sqlRowExpressions = enumerate.get_Current();

						subGroup.Add(sqlRowExpressions);

						if (subGroup.Ux() == slicing.GetLimit())
						{
							AddInCriteria(output, subGroup, leftExpressions, handled, result);
							subGroup.Clear();
						}
					}
				}

				if (subGroup.Ux() > 0)
				{
					AddInCriteria(output, subGroup, leftExpressions, handled, result);
				}
			}
			else
			{
				using (ItemEnumerator<ItemList2<SqlExpression>> enumerate = rows.A())
				{
					while (enumerate.MoveNext())
					{
						ItemList2<SqlExpression> pos = enumerate.get_Current();
						SqlExpression right = pos.VI(0);

						SqlConditionNode sqlCondition = new SqlCriteria(leftExpressions[0], ComparisonType.EQUAL, right);

						for (int pos1 = 1; pos1 < pos.Ux(); pos1++)
						{
							right = pos.VI(pos1);
							SqlCriteria sqlCriteria = new SqlCriteria(leftExpressions[pos1], ComparisonType.EQUAL, right);

							sqlCondition = new SqlCondition(sqlCondition, SqlLogicalOperator.And, sqlCriteria);
						}

						output.Add(new FilterCondition(handled, SqlBuilder.CreateBuilder().BuildCriteria(sqlCondition), result, true, null));
					}
				}
			}

			// Adding is allowed only for paged slicing whose limit is -1 or greater than 1; a
			// limit of 1, or a spec that is not paged, gives false.
			bool allowAdd = isPseudoJoin && (slicing.GetLimit() == -1 || slicing.GetLimit() > 1);

			return new ConditionSet2(output, allowAdd);
		}

		#endregion

		#region mergeDiffTable()

		/// <summary>
		/// When N() and C() are both row sources and one of them is a leaf that is not a subquery,
		/// builds a join set. The join ties the other source to that leaf using the criterion's
		/// comparison. The node from C() is tried as the leaf first.
		/// </summary>
		JoinSet CreateJoin(ColumnMap columnMap, IQueryContext context)
		{
			if (!context.GetOrderBy().W())
			{
				return null;
			}

			IRowSource2 pr = null, anotherPr = null;

			if (this.N() is IRowSource2 && this.C() is IRowSource2)
			{
				IRowSource2 p1 = (IRowSource2) this.N();
				IRowSource2 p2 = (IRowSource2) this.C();

				if (((IRowNode) p2).IsLeaf() && !(p2 is SubQueryExpressionBase))
				{
					anotherPr = p1;
					pr = p2;
				}
				else if (((IRowNode) p1).IsLeaf() && !(p1 is SubQueryExpressionBase))
				{
					anotherPr = p2;
					pr = p1;
				}
			}

			if (pr != null)
			{
				return CreateJoinCriterion(anotherPr, pr, columnMap, context, comparison);
			}

			return null;
		}

		public static JoinSet CreateJoinCriterion(IRowSource2 source, IRowSource2 constant, ColumnMap columnMap, IQueryContext context, ComparisonType type)
		{
			// The leaf side becomes a single required weighted term. Before the key is formed, the
			// other source is swapped for its columnMap replacement when one exists.
			WeightedJoinTerm qgRight = new WeightedJoinTerm(new ColumnRef(constant, context.GetGroupBy()), type, JoinStrength.Required);
			JoinTermList keys = new JoinTermList();
			keys.Add(qgRight);

			if (columnMap != null && columnMap.ContainsKey(source))
			{
				source = columnMap.VL(source);
			}

			return new JoinSet(new ColumnRef(source, context.GetGroupBy()), keys);
		}

		#endregion

		#region evaluate

		protected override IRowValue Combine(IRowValue left, IRowValue right)
		{
			return strategy.Evaluate(left, right);
		}

		/// <summary>
		/// Merge and Combine both defer to the strategy, so they evaluate the same comparison.
		/// </summary>
		protected override IRowValue Merge(IRowValue left, IRowValue right)
		{
			return Combine(left, right);
		}

		#endregion

		#region class ComparisonStrategy

		/// <summary>
		/// Evaluate returns UnknownValue when IsNullResult holds and otherwise calls Compare.
		/// Initialize must run first, because the distinct override reads the stored context.
		/// </summary>
		private abstract class ComparisonStrategy
		{
			private IQueryContext context = null;
			private bool overrideDistinct = false;

			bool[] leafOperands = new bool[2];
			bool firstEvaluation = true;

			protected abstract TriState Compare(IRowValue left, IRowValue right, IQueryContext context);

			protected IQueryContext GetContext()
			{
				return context;
			}

			protected virtual bool IsNullResult(IRowValue left, IRowValue right)
			{
				return left.IsNull() || right.IsNull();
			}

			public ConstantValue Evaluate(IRowValue left, IRowValue right)
			{
				if (this.IsNullResult(left, right))
				{
					return TriState.UnknownValue;
				}

				if (firstEvaluation)
				{
					// Decided once, on the first evaluation: distinct mode is forced when either
					// value has sort index 5 and the other operand is a leaf. The choice is kept
					// for every later row.
					overrideDistinct = left.GetSortIndex() == 5 && leafOperands[1] || right.GetSortIndex() == 5 && leafOperands[0];

					firstEvaluation = false;
				}

				if (overrideDistinct)
				{
					bool bOptReg = context.IsDistinct();

					context.SetDistinct(overrideDistinct);

					TriState result;

					try
					{
						result = this.Compare(left, right, context);
					}
					finally
					{
						// The previous distinct flag is restored even when Compare throws.
						context.SetDistinct(bOptReg);
					}

					return result;
				}

				return this.Compare(left, right, context);
			}

			public void Initialize(IQueryContext queryContext, IJoinNode left, IJoinNode right)
			{
				context = queryContext;
				Configure(left, right);
				// Leaf flags are recorded after Configure, with index 0 for the first operand and
				// 1 for the second.
				leafOperands[0] = ((IRowNode) left).IsLeaf();
				leafOperands[1] = ((IRowNode) right).IsLeaf();
			}

			public virtual void Configure(IJoinNode left, IJoinNode right)
			{
			}
		}

		#endregion

		#region class GreaterThanStrategy

		/// <summary>
		/// True only for a positive CompareTo result; ties and negative results give FalseValue.
		/// </summary>
		sealed class GreaterThanStrategy : ComparisonStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (left.CompareTo(right, context) <= 0)
				{
					return TriState.FalseValue;
				}

				return TriState.TrueValue;
			}
		}

		#endregion

		#region class GreaterOrEqualStrategy

		/// <summary>
		/// False only for a negative CompareTo result, so ties count as true.
		/// </summary>
		sealed class GreaterOrEqualStrategy : ComparisonStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (left.CompareTo(right, context) < 0)
				{
					return TriState.FalseValue;
				}

				return TriState.TrueValue;
			}
		}

		#endregion

		#region class EqualStrategy

		class EqualStrategy : ComparisonStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (left.CompareTo(right, context) != 0)
				{
					return TriState.FalseValue;
				}

				return TriState.TrueValue;
			}
		}

		#endregion

		#region class NotEqualStrategy

		class NotEqualStrategy : ComparisonStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (left.CompareTo(right, context) != 0)
				{
					return TriState.TrueValue;
				}

				return TriState.FalseValue;
			}
		}

		#endregion

		#region class LessThanStrategy

		/// <summary>
		/// True only for a negative CompareTo result.
		/// </summary>
		sealed class LessThanStrategy : ComparisonStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (left.CompareTo(right, context) >= 0)
				{
					return TriState.FalseValue;
				}

				return TriState.TrueValue;
			}
		}

		#endregion

		#region class LessOrEqualStrategy

		/// <summary>
		/// False only for a positive CompareTo result.
		/// </summary>
		sealed class LessOrEqualStrategy : ComparisonStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (left.CompareTo(right, context) > 0)
				{
					return TriState.FalseValue;
				}

				return TriState.TrueValue;
			}
		}

		#endregion

		#region class IsNullStrategy

		/// <summary>
		/// Disables the null short-circuit, so IS reaches EqualStrategy's CompareTo even with null
		/// values.
		/// </summary>
		sealed class IsNullStrategy : EqualStrategy
		{
			protected override bool IsNullResult(IRowValue left, IRowValue right)
			{
				return false;
			}
		}

		#endregion

		#region class IsNotNullStrategy

		/// <summary>
		/// Disables the null short-circuit, so IS_NOT reaches NotEqualStrategy's CompareTo even
		/// with null values.
		/// </summary>
		sealed class IsNotNullStrategy : NotEqualStrategy
		{
			protected override bool IsNullResult(IRowValue left, IRowValue right)
			{
				return false;
			}
		}

		#endregion

		#region class LikeStrategy

		/// <summary>
		/// Evaluates LIKE by converting the pattern to an anchored regular expression.
		/// Metacharacters are escaped, % becomes .* and _ becomes . unless escaped. EscapeSpecial's
		/// escaping of [, ] and ^ is then removed, so those reach the regex as written. E.g. "a%b_"
		/// becomes "^a.*b.$".
		/// </summary>
		sealed class LikeStrategy : ComparisonStrategy
		{
			Regex pattern;
			string escape;

			/// <summary>
			/// Set when Configure built the pattern from a leaf operand, so Compare reuses it
			/// instead of rebuilding it for each row.
			/// </summary>
			bool preset;

			public LikeStrategy(string escapeText)
			{
				escape = escapeText;
			}

			string EscapeSpecial(string text)
			{
				return specialCharacters.Replace(text, @"\$0");
			}

			string ReplaceWildcard(string text, string wildcard, string replacement)
			{
				int oddEscape = 0;
				// pos is the first escape-plus-wildcard pair; -1 skips the loop and converts every
				// wildcard.
				int pos = text.IndexOf(escape + wildcard);

				for (int ii = pos; ii >= 0; ii--)
				{
					if (!StringUtil2.d(text, ii, ii + 1).Equals(escape))
					{
						break;
					}

					oddEscape++;
				}

				// An odd run of escape characters means the wildcard is escaped. The head is
				// converted, the escape is dropped, the wildcard stays literal, and the tail is
				// handled recursively; e.g. "a%b\%c" becomes "a.*b%c".
				if (oddEscape % 2 > 0)
				{
					string head = StringUtil2.d(text, 0, pos);
					string tail = ReplaceWildcard(StringUtil2.d(text, pos + 2), wildcard, replacement);

					return head.Replace(wildcard, replacement) + wildcard + tail;
				}

				return text.Replace(wildcard, replacement);
			}

			string ToRegex(string text)
			{
				text = this.EscapeSpecial(text);
				text = ReplaceWildcard(text, "%", ".*");
				text = ReplaceWildcard(text, "_", ".");
				text = text.Replace(escape + "[", "[");
				text = text.Replace(escape + "]", "]");
				text = text.Replace(escape + "^", "^");

				return "^" + text + "$";
			}

			public override void Configure(IJoinNode left, IJoinNode right)
			{
				if (((IRowNode) right).IsLeaf())
				{
					IRowValue result = ((IRowNode) right).FindRow(null);

					BuildPattern(result);
					preset = true;
				}
			}

			void BuildPattern(IRowValue value)
			{
				if (value == null || value.IsNull())
				{
					pattern = null;

					return;
				}

				String sql = value.GetValue().ToString();
				String filter = this.ToRegex(sql);
				RegexOptions opts = RegexOptions.Singleline;

				// Case is ignored when the context reports IsCorrelated.
				if (this.GetContext().IsCorrelated())
				{
					opts |= RegexOptions.IgnoreCase;
				}

				pattern = new Regex(filter, opts);
			}

			protected override bool IsNullResult(IRowValue left, IRowValue right)
			{
				// Only a null tested value short-circuits; a null pattern reaches Compare and
				// gives UnknownValue there.
				return left.IsNull();
			}

			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (!preset)
				{
					BuildPattern(right);
				}

				if (pattern == null)
				{
					return TriState.UnknownValue;
				}

				// The anchors make this a whole-string match against the value's ToString.
				if (!pattern.IsMatch(left.GetValue().ToString()))
				{
					return TriState.FalseValue;
				}

				return TriState.TrueValue;
			}
		}

		#endregion

		#region class FalseStrategy

		/// <summary>
		/// Always FalseValue, even with null operands, because the null short-circuit is disabled.
		/// </summary>
		sealed class FalseStrategy : ComparisonStrategy
		{
			protected override bool IsNullResult(IRowValue left, IRowValue right)
			{
				return false;
			}

			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				return TriState.FalseValue;
			}
		}

		#endregion

		#region class InStrategy

		/// <summary>
		/// The right value must be a CompositeTerm whose items are compared with CompareTo. A null
		/// left value or a non-composite right value gives FalseValue rather than UnknownValue.
		/// </summary>
		class InStrategy : ComparisonStrategy
		{
			protected override bool IsNullResult(IRowValue left, IRowValue right)
			{
				return false;
			}

			protected virtual bool ContainsValue(IRowValue value, IRowValue set, IQueryContext context)
			{
				if (!(set is CompositeTerm))
				{
					return false;
				}

				using (ItemEnumerator<IRowValue> enumerate = ((CompositeTerm) set).A())
				{
					while (enumerate.MoveNext())
					{
						IRowValue item = enumerate.get_Current();

						if (item.CompareTo(value, context) == 0)
						{
							return true;
						}
					}
				}

				return false;
			}

			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (!left.IsNull() && ContainsValue(left, right, context))
				{
					return TriState.TrueValue;
				}

				return TriState.FalseValue;
			}
		}

		#endregion

		#region class InSubqueryStrategy

		/// <summary>
		/// A null set gives UnknownValue; otherwise SortedValueSet.ContainsValue decides, with the
		/// set expected to be a SortedValueSet.
		/// </summary>
		sealed class InSubqueryStrategy : InStrategy
		{
			protected override bool IsNullResult(IRowValue left, IRowValue right)
			{
				return right.IsNull();
			}

			protected override bool ContainsValue(IRowValue value, IRowValue set, IQueryContext context)
			{
				return ((SortedValueSet) set).ContainsValue(value);
			}
		}

		#endregion

		#region class NotInStrategy

		/// <summary>
		/// True only for a non-null left value that is absent from the set; a null left value gives
		/// FalseValue.
		/// </summary>
		sealed class NotInStrategy : InStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				if (!left.IsNull() && !ContainsValue(left, right, context))
				{
					return TriState.TrueValue;
				}

				return TriState.FalseValue;
			}
		}

		#endregion

		#region class DefaultStrategy

		/// <summary>
		/// Always yields UnknownValue, with or without null operands.
		/// </summary>
		sealed class DefaultStrategy : ComparisonStrategy
		{
			protected override TriState Compare(IRowValue left, IRowValue right, IQueryContext context)
			{
				return TriState.UnknownValue;
			}
		}

		#endregion
	}
}
