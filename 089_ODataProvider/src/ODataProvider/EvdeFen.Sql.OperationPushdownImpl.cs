/*
 * Plans how filters, ordering, limits and join hints for a multi-table query are pushed down into
 * per-table SQL. BuildJoinGraph runs once: it walks each join condition over the FROM tables,
 * builds per-table JoinPlans in an ExpressionMap, then builds a JoinGraph from them, which
 * GetTableJoinPlan and WHERE analysis later use. CreateSelectPlan calls GetTableSqlFilters, which
 * rebuilds the per-table WHERE conditions and may disable the limit and offset, then turns those
 * conditions into one or more WHERE/ORDER BY/LIMIT/OFFSET strings. PlanNestedJoin and GetJoinLimit
 * share the nested-join target and limit fields, and SQL stored through SetTableSql feeds
 * CanPushdownAsItIs.
 */
namespace ODataProvider {
	using System;
	using System.Collections.Generic;
	using EvdeFen.Sql;

	internal class JoinFilterPlanner {

		/// <summary>
		/// Set by BuildJoinGraph after its first run, so later calls return at once.
		/// </summary>
		private bool _analyzed = false;

		/// <summary>
		/// Working limit used when building SQL; AnalyseAllWhereIfNeed sets it to -1 to stop the
		/// limit being pushed, or restores it from _rowControlLimit.
		/// </summary>
		private int _inspectLimit;

		/// <summary>
		/// Limit as given to the constructor and never reassigned, so it can restore _inspectLimit
		/// and drive PlanNestedJoin.
		/// </summary>
		private int _rowControlLimit;

		/// <summary>
		/// Working offset, disabled and restored together with _inspectLimit.
		/// </summary>
		private int _inspectOffset;

		private int _rowControlOffset;

		private PushdownAnalyzer _operationInfo;

		private IQueryContext _session;

		private JoinGraph _aliasTableMap;

		/// <summary>
		/// Join-key states per column, built on the first CollectJoinExpressions call that finds
		/// join expressions.
		/// </summary>
		private JoinKeyMap _unionTables;

		/// <summary>
		/// Tables joined before any LEFT or FULL join in the chain, emptied by RIGHT or FULL joins;
		/// passed to CriteriaNode.CreateFilter and null until CollectJoinExpressions builds it.
		/// </summary>
		private HashSet<SqlTable> _ignoreLimitTableSet;

		/// <summary>
		/// Inner table chosen by PlanNestedJoin; null means no target, and PlanNestedJoin returns
		/// early while it is set.
		/// </summary>
		private SqlTable _nestedJoinTable = null;

		private int _nestedJoinLimit = 0;

		/// <summary>
		/// Per-table join plans filled by BuildJoinGraph.
		/// </summary>
		private ExpressionMap _pushdownExtMap = new ExpressionMap();

		/// <summary>
		/// Per-table WHERE conditions, cleared and rebuilt on each GetTableSqlFilters call and read
		/// by CreateSelectPlan and IsTableFiltered.
		/// </summary>
		private KeyValueMap<SqlTable, ConditionSet2> _whereMap = new KeyValueMap<SqlTable, ConditionSet2>();

		/// <summary>
		/// Per-table SQL set through SetTableSql; an entry for the nested-join target makes
		/// CanPushdownAsItIs true.
		/// </summary>
		private KeyValueMap<SqlTable, string> _tableSqlMap = new KeyValueMap<SqlTable, string>();

		public JoinFilterPlanner(int limit, int offset, IQueryContext session) {
			// Working and original copies start equal; only the working pair changes later.
			_inspectLimit = _rowControlLimit = limit;
			_inspectOffset = _rowControlOffset = offset;
			_session = session;
			_operationInfo = session.GetWhere();
		}

		private bool CheckEqualComparison(ComparisonType cType) {
			return cType.Equals(ComparisonType.EQUAL);
		}

		private bool CheckAndOperator(SqlLogicalOperator lOperator) {
			return lOperator.Equals(SqlLogicalOperator.And);
		}

		/// <summary>
		/// Returns true when Ux is at most one, and otherwise true unless some table's join is not
		/// INNER; tables without a join do not count against it.
		/// </summary>
		private bool isAllTableJoined(ItemList2<SqlTable> tableList) {
			if (tableList.Ux() <= 1) {
				return true;
			}

			using (var qn = tableList.A()) {
				while (qn.MoveNext()) {
					var table = qn.Current;
					if (table.HasJoin()) {
						if (table.GetJoin().GetJoinType() != JoinType.INNER) {
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Sorts each expression into the outputs: root conditions become per-table ConditionSet2
		/// entries in whereMap, pushable ORDER BY clauses become inline strings in stringWhereMap,
		/// and goodCondition tracks whether everything can be pushed to a single table, which
		/// decides whether the limit and offset stay enabled.
		/// </summary>
		private void AnalyseAllWhereIfNeed(
			ItemList2<IRowNode> expressionList,
			ItemList2<SqlTable> targetTableList,
			KeyValueMap<SqlTable, ConditionSet2> whereMap,
			KeyValueMap<SqlTable, string> stringWhereMap,
			bool ignoreLimitForFromClauseTable) {

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			// Partial result info is required for inlining an ORDER BY and lets a single-table
			// query start out pushable.
			bool containsInlineExpr = (_operationInfo != null && _operationInfo.GetResultInfo() == ResultInfo.Partial);
			bool onePushdownTable = (targetTableList.Ux() == 1);
			// goodCondition is only ever ANDed or set false, so with two or more tables it starts
			// and stays false and the limit and offset are always disabled.
			bool goodCondition = onePushdownTable && (containsInlineExpr || this.CanPushdownAsItIs(targetTableList.VI(0)));
			bool hasOverPushdownExpr = false;
			// Called before the loop so that, when join expressions exist, _unionTables and
			// _ignoreLimitTableSet are built before root conditions are created and before the
			// recommendation step.
			ItemList2<IRowNode> joinExpressions = this.CollectJoinExpressions(expressionList);

			for (var i = 0; i < expressionList.Ux(); i++) {
				var expr = expressionList.VI(i);
				// Join expressions keep the flag only when the single table can be pushed as is.
				if (expr.IsVisible()) {
					goodCondition = goodCondition && this.CanPushdownAsItIs(targetTableList.VI(0));
					continue;
				}

				if (expr.IsEnabled() || expr.IsSelected() || expr.IsEmpty()) {
					goodCondition = false;
					continue;
				}

				if (expr.IsExpanded()) {
					string inlineOrderbyString = null;

					// An ORDER BY is inlined only for one table with Partial result info and only
					// if no earlier root condition produced multiple conditions, so expression
					// order matters.
					if (onePushdownTable && containsInlineExpr && !hasOverPushdownExpr) {
						using (var qn = targetTableList.A()) {
							while (qn.MoveNext()) {
								var table = qn.Current;
								inlineOrderbyString = this.CreateInlineOrderByTargetSqlString(expr, table, builder);
								if (inlineOrderbyString != null) {
									stringWhereMap.N(table, inlineOrderbyString);
									// The i-- keeps the loop index on the element that moved into
									// the removed slot.
									expressionList.RemoveAt(i--);
								}
							}
						}
					}
					// An ORDER BY that could not be inlined makes the query unpushable.
					goodCondition = goodCondition && (inlineOrderbyString != null);
					continue;
				}

				if (expr.IsRoot()) {
					// Without WHERE conditions, unknown conditions are not stored and the query is
					// unpushable.
					bool registWhereMap = _operationInfo.HasWhereConditions();

					if (!registWhereMap) {
						goodCondition = false;
					}
					bool usedAsIsTargetTableList = this.isAllTableJoined(targetTableList);
					// The join context is used only when a join graph exists and all joins are
					// INNER; otherwise conditions are built without alias mapping.
					JoinContext implAliasFx = (_aliasTableMap == null || !usedAsIsTargetTableList) ? null : _aliasTableMap.N();

					using (var qn = targetTableList.A()) {
						while (qn.MoveNext()) {
							var table = qn.Current;
							ConditionSet dr = new ConditionSet();
							ConditionSet2 condition = this.CreateAndCheckPushdownSqlConditions(
								expr,
								table,
								implAliasFx,
								dr,
								ignoreLimitForFromClauseTable
								);

							if (condition != null) {
								condition.Combine();
								if (condition.HasMultipleConditions()) {
									hasOverPushdownExpr = true;
								}
								// Unknown conditions are stored only when WHERE conditions exist,
								// false conditions are always stored, and any other result makes
								// the query unpushable without being stored.
								if (condition.IsUnknown()) {
									if (registWhereMap) {
										whereMap.N(table, condition);
									}

								} else if (condition.IsFalse()) {
									whereMap.N(table, condition);
								} else {
									goodCondition = false;
								}
							}
						}
					}
					continue;
				}
			}

			// Example: with limit 10 and offset 5 from the constructor, a pushable query keeps 10
			// and 5; otherwise both become -1 and CreateSelectPlan emits no LIMIT or OFFSET.
			if (!goodCondition) {
				_inspectLimit = -1;
				_inspectOffset = -1;
			} else {
				_inspectLimit = _rowControlLimit;
				_inspectOffset = _rowControlOffset;
			}

			if (_session.GetOrderBy().Z()) {
				this.CreateRecommendationPushdownOpt(joinExpressions, targetTableList, whereMap, builder);
			}
		}

		/// <summary>
		/// Returns the visible expressions, or null if none. On the first call that finds some, it
		/// also walks the join chain from the statement's table, fills _ignoreLimitTableSet, and
		/// records in _unionTables each column a join condition reads, flagged by join type.
		/// </summary>
		private ItemList2<IRowNode> CollectJoinExpressions(ItemList2<IRowNode> expressionList) {
			ItemList2<IRowNode> joinExpressions = null;

			for (var i = 0; i < expressionList.Ux(); i++) {
				var expr = expressionList.VI(i);
				if (expr.IsVisible()) {
					if (joinExpressions == null) {
						joinExpressions = new ItemList2<IRowNode>();
					}
					joinExpressions.Add(expr);
				}
			}

			if (joinExpressions == null) {
				return null;
			}

			if (_unionTables != null) {
				return joinExpressions;
			}

			_unionTables = new JoinKeyMap();
			_ignoreLimitTableSet = new HashSet<SqlTable>();

			SqlTable table = _session.GetWhere().GetStatement3().GetTable();
			_ignoreLimitTableSet.Add(table);
			ItemList2<SqlTable> processedJoinClause = new ItemList2<SqlTable>();
			bool hasLeftJoin = false;
			bool hasFullJoin = false;
			// Each step moves to the next joined table; processedJoinClause holds the tables to
			// the left of the current join.
			while (table.HasJoin()) {
				processedJoinClause.Add(table);
				SqlJoin localJoin = table.GetJoin();
				JoinType jt = localJoin.GetJoinType();
				// A RIGHT or FULL join clears the set, and once a LEFT or FULL join is seen no
				// later table is added. Example: A INNER B LEFT C gives {A, B}.
				if (jt == JoinType.RIGHT) {
					_ignoreLimitTableSet.Clear();
				} else if (jt == JoinType.FULL) {
					hasFullJoin = true;
					_ignoreLimitTableSet.Clear();
				} else if (jt == JoinType.LEFT) {
					hasLeftJoin = true;
				}

				table = localJoin.GetTable();

				if (!(hasLeftJoin || hasFullJoin)) {
					_ignoreLimitTableSet.Add(table);
				}

				IRowNode targetExpr = null;
				using (var qn = joinExpressions.A()) {
					while (qn.MoveNext()) {
						var q = qn.Current;
						// Every visible expression is cast to JoinedTableCondition here, and the
						// one whose join is this join is used.
						if (localJoin == ((JoinedTableCondition)q).GetJoin()) {
							targetExpr = q;
							break;
						}
					}
				}

				if (targetExpr != null) {
					ItemList2<IRowSource2> validRepository = new ItemList2<IRowSource2>();
					ItemList2<IRowSource2> exceptRepository = new ItemList2<IRowSource2>();
					// Splits the condition's column references into those on the newly joined
					// table (exceptRepository) and those on tables already processed
					// (validRepository).
					this.ConsiderJoinKeys(
						targetExpr,
						validRepository,
						processedJoinClause,
						exceptRepository,
						table);

					using (var qn = validRepository.A()) {
						while (qn.MoveNext()) {
							var pr = qn.Current;
							// Columns on earlier tables are flagged true only for join types other
							// than INNER, FULL and RIGHT, such as LEFT.
							bool except = !jt.Equals(JoinType.INNER) && !jt.Equals(JoinType.FULL) && !jt.Equals(JoinType.RIGHT);
							_unionTables.AddKey(pr, except);
						}
					}
					using (var qn = exceptRepository.A()) {
						while (qn.MoveNext()) {
							var pr = qn.Current;
							// Columns on the joined table are flagged true only for join types
							// other than INNER, FULL and LEFT, such as RIGHT.
							bool except = !jt.Equals(JoinType.INNER) && !jt.Equals(JoinType.FULL) && !jt.Equals(JoinType.LEFT);
							_unionTables.AddKey(pr, except);
						}
					}
				}
			}
			return joinExpressions;
		}

		/// <summary>
		/// For each join expression built only from AND and simple comparisons, adds an IS NOT NULL
		/// test for every referenced column that _unionTables reports open and that belongs to a
		/// target table, ANDing it into that table's whereMap entry.
		/// </summary>
		private void CreateRecommendationPushdownOpt(ItemList2<IRowNode> joinExpressionList, ItemList2<SqlTable> targetTableList, KeyValueMap<SqlTable, ConditionSet2> whereMap, SqlBuilder builder) {
			if (joinExpressionList == null || joinExpressionList.Ux() == 0) {
				return;
			}

			// _unionTables is non-null here because CollectJoinExpressions builds it before
			// returning a non-null list.
			if (_unionTables.B() == 0) {
				return;
			}

			using (var qn = joinExpressionList.A()) {
				while (qn.MoveNext()) {
					var expr = qn.Current;
					ItemList2<IRowSource2> tableReferenceExpressions = new ItemList2<IRowSource2>();
					if (this.FindOnlyRelationalExpressionUnderSpecifiedExpression(expr, tableReferenceExpressions)) {
						using (var qn2 = targetTableList.A()) {
							while (qn2.MoveNext()) {
								var t = qn2.Current;
								SqlStringBuilder testExpr = new SqlStringBuilder();
								using (var qn3 = tableReferenceExpressions.A()) {
									while (qn3.MoveNext()) {
										var refExpr = qn3.Current;
										if (_unionTables.HasOpenKey(refExpr)) {
											SqlTable table = refExpr.GetTable();
											if (NameComparer.K(t.GetAlias(), table.GetAlias())) {
												// The right-hand side is a null value bound to the
												// session, used to build the IS_NOT criterion.
												IRowSource2 vs = new AliasedTableExpression(new SqlValueExpression(SqlValue.GetNullValueInstance()), null, null);
												vs.Bind(_session);
												testExpr.C(0);
												testExpr.OGI(builder.BuildExpr(refExpr.GetCondition()));
												// Example: a column rendered as t1.id yields the SQL
												// text t1.id IS NOT NULL.
												testExpr.OGI(" IS NOT NULL");
												ConditionSet2 pe = new ConditionSet2(true, testExpr.ToString(), null, CriteriaNode.CreateJoinCriterion(refExpr.GetParentRow(), vs, null, _session, ComparisonType.IS_NOT), true);

												ConditionSet2 wrp;
												if (whereMap.ContainsKey(t)) {
													wrp = whereMap.N(t).And(pe, _session);
												} else {
													wrp = pe;
												}

												wrp.Combine();
												// The combined condition is stored only if it is
												// unknown or false; otherwise whereMap.C(t) is
												// called instead.
												if (wrp.IsUnknown() || wrp.IsFalse()) {
													whereMap.N(t, wrp);
												} else {
													whereMap.C(t);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when the tree holds just AND nodes and comparisons from the listed
		/// set, collecting the non-leaf column references found under it. Any other logical
		/// operator, other comparison, or node with a null child list gives false.
		/// </summary>
		private bool FindOnlyRelationalExpressionUnderSpecifiedExpression(IRowNode currentExpression, ItemList2<IRowSource2> tableReferenceExpressions) {
			{
				var and = currentExpression as LogicalConditionNode;
				if (and != null) {
					if (!and.GetLogicalOperator().Equals(SqlLogicalOperator.And)) {
						return false;
					}
				} else {
					var criteria = currentExpression as CriteriaNode;
					if (criteria != null) {
						var comparison = criteria.GetComparison();
						if (!comparison.Equals(ComparisonType.EQUAL) &&
							!comparison.Equals(ComparisonType.NOT_EQUAL) &&
							!comparison.Equals(ComparisonType.BIGGER) &&
							!comparison.Equals(ComparisonType.BIGGER_EQUAL) &&
							!comparison.Equals(ComparisonType.SMALLER) &&
							!comparison.Equals(ComparisonType.SMALLER_EQUAL) &&
							!comparison.Equals(ComparisonType.LIKE)) {
							return false;
						}
					}
				}
			}

			var childExpressionList = currentExpression.GetChildren();
			if (childExpressionList == null) {
				return false;
			}
			using (var qn = childExpressionList.A()) {
				while (qn.MoveNext()) {
					var child = qn.Current;
					var childReference = child as IRowSource2;
					if (childReference != null) {
						// Leaf references are not collected.
						if (!((IRowNode)child).IsLeaf()) {
							tableReferenceExpressions.Add(childReference);
						}
					} else {
						if (!this.FindOnlyRelationalExpressionUnderSpecifiedExpression((IRowNode)child, tableReferenceExpressions)) {
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Recursively collects non-leaf column references: those on targetJoinedTable's alias go
		/// to exceptedKeyList, those on an alias in processedTableSet go to validJoinKeys, and the
		/// rest are dropped.
		/// </summary>
		private void ConsiderJoinKeys(IRowNode srcExpression, ItemList2<IRowSource2> validJoinKeys, ItemList2<SqlTable> processedTableSet, ItemList2<IRowSource2> exceptedKeyList, SqlTable targetJoinedTable) {
			var childExpressionList = srcExpression.GetChildren();
			if (childExpressionList == null) {
				return;
			}
			using (var qn = childExpressionList.A()) {
				while (qn.MoveNext()) {
					var child = qn.Current;
					var childRef = child as IRowSource2;
					if (childRef == null) {
						this.ConsiderJoinKeys((IRowNode)child, validJoinKeys, processedTableSet, exceptedKeyList, targetJoinedTable);
					} else {
						if (!((IRowNode)child).IsLeaf()) {
							SqlTable joinTable = childRef.GetTable();
							if (NameComparer.K(targetJoinedTable.GetAlias(), joinTable.GetAlias())) {
								exceptedKeyList.Add(childRef);
							} else {
								using (var qn2 = processedTableSet.A()) {
									while (qn2.MoveNext()) {
										if (NameComparer.K(qn2.Current.GetAlias(), joinTable.GetAlias())) {
											validJoinKeys.Add(childRef);
											break;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns " ORDER BY " plus the built specs when the analyzer allows ORDER BY pushdown and
		/// the clause pushes to the table; otherwise null, including when there are no order specs.
		/// </summary>
		private string CreateInlineOrderByTargetSqlString(IRowNode orderByExpression, SqlTable table, SqlBuilder builder) {
			if (!_operationInfo.CanPushOrderBy()) {
				return null;
			}
			if (((orderByExpression as OrderOrPartitionClause) != null) && this.Pushdown(orderByExpression,
					table,
					this.InlineExpressionRank(OperationRank.OrderBy),
					null,
					null,
					null)) {
				SqlCollection<SqlOrderSpec> list = ((OrderOrPartitionClause)orderByExpression).GetOrderSpecs();
				if (list == null || list.Size() == 0) {
					return null;
				}
				SqlStringBuilder b = new SqlStringBuilder();
				b.OGI(" ORDER BY ").OGI(builder.BuildOrderBy(list));
				return b.ToString();
			}
			return null;
		}

		/// <summary>
		/// Recursively turns a condition tree into a ConditionSet2 for one table: comparisons go
		/// through Pushdown and CreateFilter, logical nodes combine their two sides, and
		/// ParenthesizedCondition negates its first child. A null from any side, or an unhandled
		/// node type, makes the whole result null.
		/// </summary>
		private ConditionSet2 CreateAndCheckPushdownSqlConditions(IRowNode conditionExpression, SqlTable table, JoinContext aliasTableMap, ConditionSet deleteExpressionList, bool offPolingWhereAndOr) {
			if ((conditionExpression as CriteriaNode) != null) {
				// A column map is created only when a join context is given, so Pushdown can pass
				// alias conversions into it.
				ColumnMap aliasTable = (aliasTableMap == null) ? null : new ColumnMap();
				bool pushdownResult = this.Pushdown(conditionExpression,
						table,
						this.InlineExpressionRank(OperationRank.Where),
						aliasTableMap,
						aliasTable,
						deleteExpressionList);
				return ((CriteriaNode)conditionExpression).CreateFilter(_operationInfo, pushdownResult, table, aliasTable, deleteExpressionList, _session, offPolingWhereAndOr, _ignoreLimitTableSet);
			}
			var andCondition = conditionExpression as LogicalConditionNode;
			if (andCondition != null) {
				IRowNode l = andCondition.N();
				ConditionSet2 left = this.CreateAndCheckPushdownSqlConditions(l, table, aliasTableMap, deleteExpressionList, offPolingWhereAndOr);
				if (left == null) {
					return null;
				}

				IRowNode r = andCondition.C();
				ConditionSet2 right = this.CreateAndCheckPushdownSqlConditions(r, table, aliasTableMap, deleteExpressionList, offPolingWhereAndOr);
				if (right == null) {
					return null;
				}

				// Any operator other than And is combined with Or.
				if (andCondition.GetLogicalOperator() != SqlLogicalOperator.And) {
					return left.Or(right);
				}
				return (left.And(right, _session));
			} else if ((conditionExpression as ParenthesizedCondition) != null) {
				ParenthesizedCondition notExpr = (ParenthesizedCondition)conditionExpression;
				IRowNode expr = (IRowNode)notExpr.GetChildren().VI(0);
				ConditionSet2 result = this.CreateAndCheckPushdownSqlConditions(expr, table, aliasTableMap, deleteExpressionList, offPolingWhereAndOr);
				if (result == null) {
					return null;
				}
				return result.Negate(_session);
			}
			return null;
		}

		private ItemList2<object> InlineExpressionRank(OperationRank category) {
			return _operationInfo.GetRankedItems(category);
		}

		/// <summary>
		/// Returns true when every node under the expression can be evaluated on the given table. A
		/// node accepted by TryWriteValues counts as not pushable, and a scalar subquery is then
		/// added to deleteExpressionList. Columns on another alias are not pushable either, but
		/// their conversion from the join context is passed to aliasTable.OF.
		/// </summary>
		private bool Pushdown(
			IRowNode expression,
			SqlTable table,
			ItemList2<object> operationDescriptor,
			JoinContext aliasTableMap,
			ColumnMap aliasTable,
			ConditionSet deleteExpressionList) {

			if (((IValueSink)expression).TryWriteValues(operationDescriptor)) {
				if (expression as SingleValueSubQuery != null && deleteExpressionList != null) {
					deleteExpressionList.Add(expression);
				} else if (aliasTable != null) {
					aliasTable.Clear();
				}
				return false;
			}

			ItemList2<IJoinNode> childExpressionList = expression.GetChildren();
			// With neither a column map nor a delete list there is nothing to collect, so the
			// first failing child ends the walk; otherwise every child is visited.
			if (childExpressionList != null) {
				bool result = true;
				using (var qn = childExpressionList.A()) {
					while (qn.MoveNext()) {
						var child = qn.Current;

						if (!this.Pushdown((IRowNode)child, table, operationDescriptor, aliasTableMap, aliasTable, deleteExpressionList)) {
							if (aliasTable == null && deleteExpressionList == null) {
								return false;
							}
							result = false;
						}
					}
				}
				return result;
			}

			if (expression.IsLeaf()) {
				return true;
			}

			var r = expression as IRowSource2;
			if (r == null) {
				if (aliasTable != null) {
					aliasTable.Clear();
				}
				return false;
			}

			if (NameComparer.K(r.GetTable().GetAlias(), table.GetAlias())) {
				return true;
			}

			// aliasTable is non-null whenever aliasTableMap is, because
			// CreateAndCheckPushdownSqlConditions creates one in that case; the ORDER BY call
			// passes both as null.
			if (aliasTableMap == null) {
				return false;
			}

			IRowSource2 converted = aliasTableMap.C(r, table);

			if (converted != null) {
				aliasTable.OF(r, converted);
			}

			return false;
		}

		/// <summary>
		/// Builds a JoinPlan for the table from a join condition tree, combining sides with
		/// CombineAnd or CombineOr. Under a non-AND node, the strength becomes the lesser of Weak
		/// and the incoming strength by CompareTo order; AND keeps the incoming strength.
		/// </summary>
		private JoinPlan CreateJoinConditionIfJoinConditionIsSuitable(
			IRowNode expression,
			SqlTable table,
			ItemList2<SqlTable> predecessorTables,
			bool checkCondSuccessed,
			bool referencedJoinType,
			JoinStrength authoritiveJoinType,
			PlanContext hintChecker) {

			if (expression as CriteriaNode != null) {
				return this.CreateJoinConditionFromComparisonExpression((CriteriaNode)expression, table, predecessorTables, checkCondSuccessed, referencedJoinType, authoritiveJoinType);
			}
			var converted = expression as LogicalConditionNode;
			if (converted != null) {
				JoinStrength joinType = authoritiveJoinType;
				if (!this.CheckAndOperator(converted.GetLogicalOperator())) {
					joinType = JoinStrength.Weak;
					if (joinType.CompareTo(authoritiveJoinType) > 0) {
						joinType = authoritiveJoinType;
					}
				}

				IRowNode l = converted.N();
				JoinPlan left = this.CreateJoinConditionIfJoinConditionIsSuitable(
						l,
						table,
						predecessorTables,
						checkCondSuccessed,
						referencedJoinType,
						joinType,
						hintChecker);

				IRowNode r = converted.C();
				JoinPlan right = this.CreateJoinConditionIfJoinConditionIsSuitable(
						r,
						table,
						predecessorTables,
						checkCondSuccessed,
						referencedJoinType,
						joinType,
						hintChecker);

				if (converted.GetLogicalOperator() != SqlLogicalOperator.And) {
					return ExpressionMap.CombineOr(left, right, joinType, hintChecker);
				}
				return ExpressionMap.CombineAnd(left, right, joinType, hintChecker);
			}
			return null;
		}

		/// <summary>
		/// Builds a plan only when every operand is a non-external column reference, at least one
		/// is on the table's alias, and at least one other refers only to predecessor tables.
		/// Subquery comparisons get None, equality keeps the incoming strength, and other
		/// comparisons get at most Weak.
		/// </summary>
		private JoinPlan CreateJoinConditionFromComparisonExpression(
			CriteriaNode comparison,
			SqlTable table,
			ItemList2<SqlTable> predecessorTables,
			bool checkCondSuccessed,
			bool referencedJoinType,
			JoinStrength authoritiveJoinType) {

			JoinTermList joinCond = null;
			IRowSource2 myRef = null;

			JoinStrength joinType;
			if (comparison.IsSubquery()) {
				joinType = JoinStrength.None;
			} else {
				if (this.CheckEqualComparison(comparison.GetComparison())) {
					joinType = authoritiveJoinType;
				} else {
					joinType = JoinStrength.Weak;

					if (joinType.CompareTo(authoritiveJoinType) > 0) {
						joinType = authoritiveJoinType;
					}
				}
			}

			using (var qn = comparison.GetChildren().A()) {
				while (qn.MoveNext()) {
					var child = qn.Current;

					var tr = child as IRowSource2;
					if (tr == null) {
						return null;
					}

					if (child.IsExternal()) {
						return null;
					}

					SqlTable pushedTable = ((QueryExpressionBase)child).GetTable();
					if (NameComparer.K(pushedTable.GetAlias(), table.GetAlias())) {
						myRef = tr;
					} else {
						if (!this.ReferencesKnownTables((IRowNode)child, predecessorTables)) {
							return null;
						}
						// A Weak term drops to None when the join exists but is not INNER and the
						// other operand is not a leaf or the comparison has no value check.
						if (joinType == JoinStrength.Weak && checkCondSuccessed && !referencedJoinType) {
							if (!((IRowNode)child).IsLeaf() || !comparison.HasValueCheck()) {
								joinType = JoinStrength.None;
							}
						}
						if (joinCond == null) {
							joinCond = new JoinTermList();
						}
						joinCond.Add(new WeightedJoinTerm(new ColumnRef(tr, _session.GetGroupBy()), comparison.GetComparison(), joinType));
					}
				}
			}

			if (myRef == null || joinCond == null) {
				return null;
			}
			ColumnRef basisJoinTable = new ColumnRef(myRef, _session.GetGroupBy());
			JoinSet predecessorJoinCondition = new JoinSet(basisJoinTable, joinCond);
			return new JoinPlan(basisJoinTable, predecessorJoinCondition, _session);
		}

		/// <summary>
		/// Returns true when every childless node under the expression either is a leaf or is a
		/// QueryExpressionBase whose alias matches a predecessor table; any other childless node
		/// gives false.
		/// </summary>
		private bool ReferencesKnownTables(IRowNode currentExpression, ItemList2<SqlTable> predecessorTables) {
			var childExpressionList = currentExpression.GetChildren();
			if (childExpressionList == null || childExpressionList.Ux() == 0) {
				if (currentExpression.IsLeaf()) {
					return true;
				}

				QueryExpressionBase tvr = currentExpression as QueryExpressionBase;
				if (tvr == null) {
					return false;
				}
				SqlTable beingUsedRef = tvr.GetTable();

				using (var qn = predecessorTables.A()) {
					while (qn.MoveNext()) {
						SqlTable t = qn.Current;
						if (NameComparer.K(beingUsedRef.GetAlias(), t.GetAlias())) {
							return true;
						}
					}
				}
				return false;
			}

			using (var qn = childExpressionList.A()) {
				while (qn.MoveNext()) {
					var child = qn.Current;
					if (!this.ReferencesKnownTables((IRowNode)child, predecessorTables)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A nested join table is first analysed through its nested join, then analysis continues
		/// with the table on that join. The table joins alreadyAnalysedTables only after its plan
		/// is built, so a condition links a table only to tables earlier in the FROM list.
		/// </summary>
		private void AnalyseJoinTable(JoinedTableCondition currentJoinExpression, SqlTable targetTable, ItemList2<SqlTable> alreadyAnalysedTables, bool referencedJoinType, bool wrongJoinOrderType, PlanContext hintChecker) {

			if (targetTable.IsNestedJoinTable()) {
				targetTable = targetTable.GetNestedJoin();
				this.AnalyseJoinTable(currentJoinExpression, targetTable, alreadyAnalysedTables, referencedJoinType, wrongJoinOrderType, hintChecker);
				targetTable = targetTable.GetJoin().GetTable();
			}

			// The flags arrive shifted: referencedJoinType (a SqlJoin exists) becomes
			// checkCondSuccessed, and wrongJoinOrderType (the join is INNER) becomes
			// referencedJoinType.
			JoinPlan jc = this.CreateJoinConditionIfJoinConditionIsSuitable(
						currentJoinExpression, targetTable,
						alreadyAnalysedTables,
						referencedJoinType,
						wrongJoinOrderType,
						JoinStrength.Strong,
						hintChecker);
			_pushdownExtMap.AddPlan(targetTable, jc, hintChecker);
			alreadyAnalysedTables.Add(targetTable);
		}

		public void BuildJoinGraph(ItemList2<IRowNode> expressionList, ItemList2<SqlTable> FROMClauseTableList, PlanContext hintChecker) {
			//解析済みならreturnする
			if (this._analyzed) {
				return;
			}

			using (var qn = expressionList.A()) {
				while (qn.MoveNext()) {
					var expr = qn.Current;
					// Only root join conditions that are not selected, expanded or empty are
					// analysed.
					if (expr.IsSelected() || expr.IsExpanded() || expr.IsRoot() == false || expr.IsEmpty()) {
						continue;
					}
					JoinedTableCondition currentJoinExpression = expr as JoinedTableCondition;
					if (currentJoinExpression != null) {
						SqlJoin sqlJoin = currentJoinExpression.GetJoin();
						bool referencedJoinType = sqlJoin != null;
						bool wrongJoinOrderType = referencedJoinType && sqlJoin.GetJoinType().Equals(JoinType.INNER);

						// A fresh list per condition keeps predecessors from carrying over between
						// conditions.
						var analysedTables = new ItemList2<SqlTable>();
						using (var qn2 = FROMClauseTableList.A()) {
							while (qn2.MoveNext()) {
								var tbl = qn2.Current;
								this.AnalyseJoinTable(currentJoinExpression, tbl, analysedTables, referencedJoinType, wrongJoinOrderType, hintChecker);
							}
						}
					}
				}
			}

			// The join graph is created once from the plans collected above.
			this.CreateMapPointsIfNeed(FROMClauseTableList, hintChecker);

			this._analyzed = true;
		}

		private void CreateMapPointsIfNeed(ItemList2<SqlTable> FROMClauseTableList, PlanContext hintChecker) {
			if (this._aliasTableMap == null) {
				this._aliasTableMap = new JoinGraph(FROMClauseTableList, this._pushdownExtMap, hintChecker);
			}
		}

		public JoinPlan GetTableJoinPlan(SqlTable table, int tableIndex, PlanContext hintChecker) {
			return this._pushdownExtMap.GetLimitedPlan(table, tableIndex, JoinStrength.Strong, hintChecker);
		}

		/// <summary>
		/// Returns the pairwise AND of both lists, pairing each converting item with each operand
		/// item in outer-list order. Example: 2 and 3 conditions give 6.
		/// </summary>
		private ItemList2<FilterCondition> ImplAndIfNeed(ItemList2<FilterCondition> converting, ItemList2<FilterCondition> operand) {
			ItemList2<FilterCondition> medium = new ItemList2<FilterCondition>();
			using (var qn = converting.A()) {
				while (qn.MoveNext()) {
					FilterCondition next = qn.Current;
					using (var qn2 = operand.A()) {
						while (qn2.MoveNext()) {
							FilterCondition unionEnd = qn2.Current;
							medium.Add(next.AndWith(unionEnd, _session));
						}
					}
				}
			}

			return medium;
		}

		public KeyValueMap<SqlTable, string> GetTableSqlFilters(ItemList2<IRowNode> expressionList, ItemList2<SqlTable> looped, bool ignoreLimitForFromClauseTable) {
			this._whereMap.Clear();
			KeyValueMap<SqlTable, string> inlineMap = new KeyValueMap<SqlTable, string>();
			this.AnalyseAllWhereIfNeed(expressionList, looped, this._whereMap, inlineMap, ignoreLimitForFromClauseTable);
			return inlineMap;
		}

		/// <summary>
		/// Returns one query string per combination of per-table condition alternatives, each with
		/// WHERE, optional inline ORDER BY, LIMIT and OFFSET; marged is ANDed after each table
		/// condition.
		/// </summary>
		public PlanResult CreateSelectPlan(ItemList2<IRowNode> expressionList, ItemList2<SqlTable> looped, string marged, bool ignoreLimitForFromClauseTable) {
			KeyValueMap<SqlTable, string> inlineMap = this.GetTableSqlFilters(expressionList, looped, ignoreLimitForFromClauseTable);

			ItemList2<FilterCondition> tableList = new ItemList2<FilterCondition>();
			bool hasFullEval = false;
			using (var qn = looped.A()) {
				while (qn.MoveNext()) {
					var table = qn.Current;
					var c = this._whereMap.ContainsKey(table) ? this._whereMap.N(table) : null;
					if (c != null) {
						if (c.IsNegated()) {
							hasFullEval = true;
						}
						// With ignoreLimitForFromClauseTable set, a table whose condition is false
						// ends planning with no queries and offset -1.
						if (ignoreLimitForFromClauseTable && c.IsFalse()) {
							return new PlanResult(new string[0], hasFullEval, -1);
						}
						var conditionList = c.GetConditions();
						// Each table's alternatives are crossed with those gathered so far.
						tableList = (tableList.Ux() > 0) ? this.ImplAndIfNeed(tableList, conditionList) : conditionList;
					}
				}
			}
			// At least one query is built even with no conditions.
			string[] sqlList = new string[(tableList.Ux() > 0) ? tableList.Ux() : 1];

			bool canPushLimit = _operationInfo.CanPushLimit(_inspectOffset);
			// The offset can be pushed only when a single query is built.
			bool canPushOffset = sqlList.Length == 1 && _operationInfo.CanPushOffset();

			int opRowControlLimit = -1;
			if (_inspectLimit >= 0 && canPushLimit) {
				opRowControlLimit = _inspectLimit;
				// Example: limit 10, offset 5 and an offset that cannot be pushed give LIMIT 15
				// with no OFFSET, and the returned offset is -1.
				if (_inspectOffset > 0 && !canPushOffset) {
					opRowControlLimit += _inspectOffset;
				}
			}

			int opRowControlOffset = -1;
			if (_inspectOffset > 0 && canPushOffset) {
				opRowControlOffset = _inspectOffset;
			}

			string n = null;
			// The inline ORDER BY is looked up for the first table only, and only when a single
			// query is built.
			if (sqlList.Length == 1) {
				var t = looped.VI(0);
				n = inlineMap.ContainsKey(t) ? inlineMap.N(t) : "";
			}

			SqlStringBuilder b = new SqlStringBuilder();
			for (int i = 0; i < sqlList.Length; i++) {
				string v = (i < tableList.Ux()) ? tableList.VI(i).GetSql() : null;
				b.C(0);
				// Example: v = "a = 1" and marged = "b = 2" give "WHERE a = 1 AND b = 2", followed
				// by any inline ORDER BY, LIMIT and OFFSET.
				if (!NameComparer.P(marged) && !NameComparer.P(v)) {
					b.OGI("WHERE ").OGI(v).OGI(" AND ").OGI(marged);
				} else {
					if (!NameComparer.P(v)) {
						b.OGI("WHERE ").OGI(v);
					} else {
						if (!NameComparer.P(marged)) {
							b.OGI("WHERE ").OGI(marged);
						}
					}
				}
				if (!NameComparer.P(n)) {
					b.OGI(n);
				}
				if (opRowControlLimit >= 0) {
					b.OGI(" LIMIT ").OGI(opRowControlLimit);
				}
				if (opRowControlOffset > 0) {
					b.OGI(" OFFSET ").OGI(opRowControlOffset);
				}
				sqlList[i] = b.ToString();
			}
			return new PlanResult(sqlList, hasFullEval, opRowControlOffset);
		}

		/// <summary>
		/// True only when the table has a stored condition for which IsFalse holds.
		/// </summary>
		public bool IsTableFiltered(SqlTable fromClauseTable) {
			ConditionSet2 res = this._whereMap.ContainsKey(fromClauseTable) ? this._whereMap.N(fromClauseTable) : null;
			return (res != null && res.IsFalse());
		}

		/// <summary>
		/// Returns true only when some column entry matches an operand by NameComparer.K on the
		/// operand's GetTableName and the entry's GetColumnName and every matching entry is a key;
		/// the first non-key match returns false, and no match at all also returns false.
		/// </summary>
		private bool ImplHintValuesIfNeed(ColumnInfo[] colInfo, ItemList2<IRowSource2> operand) {
			bool hintContained = false;
			using (var qn = operand.A()) {
				while (qn.MoveNext()) {
					IRowSource2 o = qn.Current;
					foreach (var ne in colInfo) {
						if (NameComparer.K(o.GetTableName(), ne.GetColumnName())) {
							hintContained = ne.GetIsKey();
							if (!hintContained) {
								return false;
							}
						}
					}
				}
			}
			return hintContained;
		}

		/// <summary>
		/// A null list gives false.
		/// </summary>
		private bool CheckBestJoinType(JoinType joinType, ItemList2<JoinType> joinTypes) {
			if (joinTypes != null) {
				using (var qn = joinTypes.A()) {
					while (qn.MoveNext()) {
						var n = qn.Current;
						if (joinType == n) {
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Records the inner table and limit only for a positive limit and a non-null inner table;
		/// a NestedPlan is returned only when a target was recorded and useNested is true. Example:
		/// limit 15 with useNested false records the target and returns null; limit 0 clears both
		/// fields.
		/// </summary>
		private NestedPlan SetNestedJoinTarget(SqlTable outerTable, SqlTable innerTable, int limit, bool useNested) {
			this._nestedJoinTable = limit <= 0 ? null : innerTable;
			this._nestedJoinLimit = this._nestedJoinTable == null ? 0 : limit;

			if (this._nestedJoinLimit <= 0 || !useNested) {
				return null;
			}
			return new NestedPlan(outerTable, innerTable);
		}

		/// <summary>
		/// Clears the nested-join target and limit and returns null; every rejected case in
		/// PlanNestedJoin ends here.
		/// </summary>
		private NestedPlan ImplCorrectJoinTypeInspection() {
			return this.SetNestedJoinTarget(null, null, 0, false);
		}

		/// <summary>
		/// True only for the nested-join target when SQL has been stored for it.
		/// </summary>
		private bool CanPushdownAsItIs(SqlTable tbl) {
			return this._nestedJoinTable == tbl && this._tableSqlMap.ContainsKey(tbl);
		}

		public void SetTableSql(SqlTable table, string sql) {
			if (sql != null) {
				this._tableSqlMap.N(table, sql);
			}
		}

		public bool RemoveTableSql(SqlTable table) {
			if (!this._tableSqlMap.ContainsKey(table)) {
				return false;
			}
			this._tableSqlMap.C(table);
			return true;
		}

		public string GetTableSql(SqlTable table) {
			if (!this._tableSqlMap.ContainsKey(table)) {
				return null;
			}
			return this._tableSqlMap.N(table);
		}

		/// <summary>
		/// For a distinct query with a positive row limit whose join types include jType, returns
		/// the smaller of that row limit and the nested-join limit, or the row limit alone if no
		/// nested limit is set; otherwise returns the nested-join limit. Example: row limit 10 with
		/// nested limit 5 gives 5, and with nested limit 0 gives 10.
		/// </summary>
		public int GetJoinLimit(JoinType jType) {
			QueryOptions options = this._operationInfo.GetExecutionContext();
			if (options.IsDistinct() && this.CheckBestJoinType(jType, options.GetJoinTypes()) && options.GetRowLimit() > 0) {
				int num = options.GetRowLimit();
				if (this._nestedJoinLimit <= 0 || num < this._nestedJoinLimit) {
					return num;
				}
				return this._nestedJoinLimit;
			} else {
				return this._nestedJoinLimit;
			}
		}

		/// <summary>
		/// Chooses a nested-join inner table for an ordered two-table query with one INNER, LEFT or
		/// RIGHT join condition and a pushable positive limit. Every rejected case clears the
		/// target and returns null, and the method returns null at once while a target is already
		/// set.
		/// </summary>
		internal NestedPlan PlanNestedJoin(ItemList2<SqlTable> tables, ItemList2<IRowNode> expressions) {
			if (_nestedJoinTable != null) {
				return null;
			}

			if (!_operationInfo.GetExecutionContext().IsOrdered()) {
				return ImplCorrectJoinTypeInspection();
			}

			IRowNode pushdownExpr = null;
			using (var qn = expressions.A()) {
				while (qn.MoveNext()) {
					var target = qn.Current;
					if (target.IsVisible()) {
						// Exactly one visible expression is allowed; a second one ends planning.
						if (pushdownExpr != null) {
							return ImplCorrectJoinTypeInspection();
						}
						pushdownExpr = target;
					}
				}
			}
			if (!(pushdownExpr is JoinedTableCondition)) {
				return ImplCorrectJoinTypeInspection();
			}

			JoinType lj = ((JoinedTableCondition)pushdownExpr).GetJoin().GetJoinType();
			if (lj != JoinType.INNER && lj != JoinType.LEFT && lj != JoinType.RIGHT) {
				return ImplCorrectJoinTypeInspection();
			}

			if (_rowControlLimit <= 0 || !_session.GetWhere().CanPushLimit(_inspectOffset)) {
				return ImplCorrectJoinTypeInspection();
			}

			// Example: limit 10 with an offset of 5 that cannot be pushed gives 15.
			int opRowControlLimit = _rowControlLimit;
			if (_rowControlOffset > 0 && !_session.GetWhere().CanPushOffset()) {
				opRowControlLimit += _rowControlOffset;
			}

			if (tables.Ux() != 2) {
				return ImplCorrectJoinTypeInspection();
			}

			JoinContext joinContext = this._aliasTableMap.N();
			if (joinContext == null) {
				return this.ImplCorrectJoinTypeInspection();
			}

			ItemList2<IRowSource2> tbls = new ItemList2<IRowSource2>();
			ItemList2<IRowSource2> tbls_ = new ItemList2<IRowSource2>();

			ItemList2<SqlTable> knownTables = new ItemList2<SqlTable>();
			knownTables.Add(tables.VI(0));
			// tbls gets the join keys on the first table, and tbls_ the keys on the second.
			this.ConsiderJoinKeys(pushdownExpr, tbls, knownTables, tbls_, tables.VI(1));

			bool triedOther = false;
			// The second table is tried first. triedOther is false on that pass, so a match there
			// records the target but returns null; a NestedPlan is returned only when the first
			// table matches after the second did not.
			for (int i = 1; i >= 0; i--) {
				var tm = tables.VI(i);
				if (tm.IsNestedQueryTable() || tm.IsFunctionValueTable() || SqlUtilities.IsDummyTable(tm.GetName())) {
					return ImplCorrectJoinTypeInspection();
				}

				ItemList2<IRowSource2> kck = joinContext.N(tm);
				if (kck == null) {
					return ImplCorrectJoinTypeInspection();
				}

				ColumnInfo[] cis = _session.GetFromClause().GetColumns(tm.GetCatalog(), tm.GetSchema(), tm.GetName());
				if (cis.Length == 0) {
					return ImplCorrectJoinTypeInspection();
				}
				// The table's join-context columns must all be keys; then the condition's keys on
				// the same table are checked, and only if they pass does the other table become
				// the inner table.
				if (ImplHintValuesIfNeed(cis, kck)) {
					bool xt = ImplHintValuesIfNeed(cis, (i == 0) ? tbls : tbls_);
					SqlTable lk = null;
					SqlTable rk = null;
					if (xt) {
						lk = tables.VI(i % 2);
						rk = tables.VI((i + 1) % 2);
					}
					// If the second check fails, both tables stay null, so the target is cleared
					// and null is returned.
					return SetNestedJoinTarget(lk, rk, opRowControlLimit, triedOther);
				}
				triedOther = true;
			}
			return ImplCorrectJoinTypeInspection();
		}

		/// <summary>
		/// Result of CreateSelectPlan: the query strings, whether any table condition was negated,
		/// and the pushed offset, which is -1 when none was pushed.
		/// </summary>
		public sealed class PlanResult {
			private string[] _queries;
			private bool _rowFiltered;
			private int _offset;

			public PlanResult(string[] queries, bool rowFiltered, int offset) {
				this._queries = queries;
				this._rowFiltered = rowFiltered;
				this._offset = offset;
			}

			public string[] GetQueries() {
				return _queries;
			}

			public bool IsRowFiltered() {
				return _rowFiltered;
			}

			public int GetOffset() {
				return this._offset;
			}

		}

		/// <summary>
		/// Maps a lower-cased name:alias key per column reference to a KeyState.
		/// </summary>
		internal sealed class JoinKeyMap : KeyValueMap<string, JoinFilterPlanner.JoinKeyMap.KeyState> {
			//指定式一意キー生成メソッド
			private string CreateKey(IRowSource2 reference) {
				// Example: name Id and alias T1 give the key id:t1, so references differing only
				// in case share one entry.
				return (((IRowNode)reference).GetName2() + ":" + reference.GetAlias2()).ToLower();
			}

			public void AddKey(IRowSource2 reference, bool except) {
				var v = this.CreateKey(reference);
				if (this.ContainsKey(v)) {
					// A repeated reference merges its flag into the stored state.
					this.N(v).Merge(except);
				} else {
					this.N(v, new KeyState(except));
				}
			}

			public bool HasOpenKey(IRowSource2 reference) {
				var v = this.CreateKey(reference);
				// True when the column was recorded and at least one AddKey call for it passed
				// false.
				return this.ContainsKey(v) && !this.N(v).IsAllMatch();
			}

			internal sealed class KeyState {
				private bool _allMatch;

				public KeyState(bool allMatch) {
					this._allMatch = allMatch;
				}

				public void Merge(bool value) {
					// ANDs the flags, so once false the state stays false.
					_allMatch &= value;
				}

				public bool IsAllMatch() {
					return _allMatch;
				}
			}

		}
	}
}
