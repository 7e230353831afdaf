/*
 * Query normalizers that each rewrite one feature of a parsed SQL statement tree in place. They
 * turn CONCAT operation chains into CONCAT formula calls, COUNT(DISTINCT ...) into COUNT_DISTINCT,
 * FULL joins into a UNION of LEFT and RIGHT joins, multi-table FROM lists into join chains,
 * DISTINCT into GROUP BY or LIMIT 1, and table-less selects into selects from a placeholder table;
 * they also move condition parts between join ON clauses and WHERE. Every ChainedNormalizer here
 * takes the next normalizer and a shared error list through its base constructor, and recurses
 * into both sides of a UNION before working on a single select. All but ConcatColumnRewriter also
 * run a NestedQueryVisitor built around themselves over the select before their own rewrite.
 * Expression-level work goes through SqlRewriteHelpers.RewriteExpression, given
 * ConcatFormulaMatcher or a ColumnTableQualifier as the rewriter. CriteriaOperandSwapper is a
 * SqlModifier that puts column operands before literal values in comparisons.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions
{
	/// <summary>
	/// Applies ConcatFormulaMatcher to every select-list column of each SELECT; statements that are
	/// not SqlQueryStatement pass through untouched.
	/// </summary>
	internal sealed class ConcatColumnRewriter : ChainedNormalizer
	{
		/// <summary>
		/// One matcher instance serves every call; the matcher class has no fields, so nothing
		/// carries over between rewrites.
		/// </summary>
		private readonly ConcatFormulaMatcher concatMatcher = new ConcatFormulaMatcher();
		public ConcatColumnRewriter(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (!(statement is EvdeFen.Sql.SqlQueryStatement))
			{
				return;
			}
			// A UNION is handled by recursing into each side, so every SELECT branch is rewritten
			// on its own and nested unions recurse further.
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
				for (int i = 0; i < columns.Size(); i++)
				{
					EvdeFen.Sql.SqlColumn expression = statement.GetColumns().Get(i);
					// The matcher gets a null parent because a select-list column is a root
					// expression; only a result that is a different reference is written back.
					EvdeFen.Sql.SqlColumn sqlColumn = (EvdeFen.Sql.SqlColumn)SqlRewriteHelpers.RewriteExpression(expression, null, concatMatcher);
					if (expression != sqlColumn)
					{
						columns.Set(i, sqlColumn);
					}
				}
				// The collection is set back on the statement after the loop even when no column
				// changed.
				statement.SetColumns(columns);
			}
		}
	}
	/// <summary>
	/// Rewrites a tree made only of CONCAT operations over a, b and c into a single CONCAT(a, b, c)
	/// formula column, acting as the rewriter handed to SqlRewriteHelpers.RewriteExpression.
	/// </summary>
	internal sealed class ConcatFormulaMatcher : ExpressionRewriter2
	{
		/// <summary>
		/// ShouldRewrite ignores the parent and asks only whether the expression is a pure CONCAT
		/// tree; Rewrite then does the conversion.
		/// </summary>
		bool ExpressionRewriter2.ShouldRewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return IsConcatTree(expression, parent); }
		EvdeFen.Sql.SqlExpression ExpressionRewriter2.Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return RewriteToConcat(expression, parent); }
		public bool IsConcatTree(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent)
		{
			// A null collection makes CollectConcatOperands a pure check that gathers nothing.
			return CollectConcatOperands(expression, null);
		}
		/// <summary>
		/// Reports whether every operation node in a binary operation tree is CONCAT, appending the
		/// non-operation leaves to v from left to right when v is not null. Example: ((a CONCAT b)
		/// CONCAT c) yields true and v = [a, b, c]; (a + b) CONCAT c yields false because its left
		/// child is an operation with another operator. On false, v may already hold some leaves,
		/// so callers use v only on true.
		/// </summary>
		private bool CollectConcatOperands(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> v)
		{
			EvdeFen.Sql.SqlOperationExpression sqlOperationExpression;
			// A column wrapping an operation is unwrapped to its inner expression, so select-list
			// columns and bare expressions are treated alike.
			if (expression is EvdeFen.Sql.SqlOperationColumn)
			{
				sqlOperationExpression = (EvdeFen.Sql.SqlOperationExpression)((EvdeFen.Sql.SqlOperationColumn)expression).GetExpr();
			}
			else
			{
				if (!(expression is EvdeFen.Sql.SqlOperationExpression))
				{
					return false;
				}
				sqlOperationExpression = (EvdeFen.Sql.SqlOperationExpression)expression;
			}
			if (sqlOperationExpression.GetOperator() != EvdeFen.Sql.SqlOperationType.CONCAT)
			{
				return false;
			}
			bool flag = true;
			// Only SqlOperationExpression children are descended into; any other child counts as a
			// leaf operand.
			if (sqlOperationExpression.GetLeft() is EvdeFen.Sql.SqlOperationExpression)
			{
				flag = CollectConcatOperands(sqlOperationExpression.GetLeft(), v);
			}
			else if (v != null)
			{
				v.Add(sqlOperationExpression.GetLeft());
			}
			bool flag2 = true;
			if (sqlOperationExpression.GetRight() is EvdeFen.Sql.SqlOperationExpression)
			{
				flag2 = CollectConcatOperands(sqlOperationExpression.GetRight(), v);
			}
			else if (v != null)
			{
				v.Add(sqlOperationExpression.GetRight());
			}
			// Both sides are always visited, so v also receives right-side leaves when the left
			// side has already failed.
			return flag && flag2;
		}
		/// <summary>
		/// Returns the CONCAT formula replacing a CONCAT tree, or the input itself when it is not
		/// one; callers detect no change by reference equality.
		/// </summary>
		public EvdeFen.Sql.SqlExpression RewriteToConcat(EvdeFen.Sql.SqlExpression sqlExpression, EvdeFen.Sql.SqlExpression sqlExpression2)
		{
			// For an operation column, the inner expression is rewritten with the column as
			// parent, and the column's alias moves to the new formula, so a CONCAT of a and b
			// aliased full becomes CONCAT(a, b) aliased full.
			if (sqlExpression is EvdeFen.Sql.SqlOperationColumn)
			{
				EvdeFen.Sql.SqlColumn sqlColumn = (EvdeFen.Sql.SqlColumn)sqlExpression;
				EvdeFen.Sql.SqlOperationExpression sqlOperationExpression = (EvdeFen.Sql.SqlOperationExpression)sqlColumn.GetExpr();
				EvdeFen.Sql.SqlExpression sqlExpression3 = this.RewriteToConcat(sqlOperationExpression, sqlColumn);
				// The else branch hands back its argument unchanged when it finds no CONCAT tree,
				// so an identical reference means nothing to do and the original column is kept
				// with its alias.
				if (sqlExpression3 == sqlOperationExpression)
				{
					return sqlColumn;
				}
				// Any other result is the SqlFormulaColumn built below; without an alias it is
				// returned as is.
				if (sqlColumn.HasAlias() && sqlExpression3 is EvdeFen.Sql.SqlFormulaColumn)
				{
					return new EvdeFen.Sql.SqlFormulaColumn(((EvdeFen.Sql.SqlFormulaColumn)sqlExpression3).GetColumnName(), sqlColumn.GetAlias(), ((EvdeFen.Sql.SqlFormulaColumn)sqlExpression3).GetParameters());
				}
				return sqlExpression3;
			}
			else
			{
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
				// Operands are collected into a fresh collection and used only if the whole tree
				// is CONCAT.
				if (CollectConcatOperands(sqlExpression, sqlCollection))
				{
					for (int i = 0; i < sqlCollection.Size(); i++)
					{
						EvdeFen.Sql.SqlExpression sqlExpression4 = sqlCollection.Get(i);
						// Each operand is itself run through RewriteExpression with this matcher
						// and the CONCAT tree as parent, so sub-expressions of an operand also get
						// a chance to be rewritten.
						EvdeFen.Sql.SqlExpression sqlExpression5 = SqlRewriteHelpers.RewriteExpression(sqlExpression4, sqlExpression, this);
						if (sqlExpression5 != sqlExpression4)
						{
							sqlCollection.Set(i, sqlExpression5);
						}
					}
					// The operands keep their left-to-right order as the arguments of the CONCAT
					// formula.
					return new EvdeFen.Sql.SqlFormulaColumn("CONCAT", sqlCollection);
				}
				return sqlExpression;
			}
		}
	}
	/// <summary>
	/// Replaces COUNT(DISTINCT(...)) in the select list of an aggregate SELECT with
	/// COUNT_DISTINCT(...), keeping the COUNT column's alias.
	/// </summary>
	internal sealed class CountDistinctRewriter : ChainedNormalizer
	{
		public CountDistinctRewriter(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (!(statement is EvdeFen.Sql.SqlQueryStatement))
			{
				return;
			}
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				// The visitor is built around this normalizer and the shared error list, and runs
				// over the statement before its own columns are examined.
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metaData);
				sqlSelectStatement.Accept(visitor);
				// Selects without any aggregate column are left alone.
				if (!QueryAnalyzer.ContainsAggregate(sqlSelectStatement.GetColumns()))
				{
					return;
				}
				for (int i = 0; i < sqlSelectStatement.GetColumns().Size(); i++)
				{
					EvdeFen.Sql.SqlColumn sqlColumn = sqlSelectStatement.GetColumns().Get(i);
					// Only a formula column that StringUtil2.ch matches against COUNT, whose first
					// parameter is a formula column matched against DISTINCT, qualifies; any other
					// COUNT stays as it is.
					if (sqlColumn is EvdeFen.Sql.SqlFormulaColumn && StringUtil2.ch("COUNT", sqlColumn.GetColumnName()))
					{
						EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)sqlColumn;
						// The first parameter is read without a size check, so a COUNT formula
						// reaching this point is expected to have at least one parameter.
						EvdeFen.Sql.SqlExpression sqlExpression = sqlFormulaColumn.GetParameters().Get(0);
						if (sqlExpression is EvdeFen.Sql.SqlFormulaColumn)
						{
							EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn2 = (EvdeFen.Sql.SqlFormulaColumn)sqlExpression;
							if (StringUtil2.ch("DISTINCT", sqlFormulaColumn2.GetColumnName()))
							{
								// Example: COUNT(DISTINCT(x, y)) AS n becomes COUNT_DISTINCT(x, y)
								// AS n; the parameters come from the inner DISTINCT and the alias
								// from the outer COUNT.
								EvdeFen.Sql.SqlFormulaColumn expression = new EvdeFen.Sql.SqlFormulaColumn("COUNT_DISTINCT", sqlFormulaColumn.GetAlias(), sqlFormulaColumn2.GetParameters());
								sqlSelectStatement.GetColumns().Set(i, expression);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Pulls the parts of inner join conditions that SqlRewriteHelpers.IsColumnOnly rejects out of
	/// the joins and ANDs them onto the WHERE clause, then passes each select-list column through a
	/// ColumnTableQualifier.
	/// </summary>
	internal sealed class InnerJoinFlattener : ChainedNormalizer
	{
		/// <summary>
		/// One qualifier is reused across calls and re-targeted through ForTable on each rewrite
		/// before it is applied.
		/// </summary>
		private ColumnTableQualifier qualifier = new ColumnTableQualifier();
		public InnerJoinFlattener(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (!(statement is EvdeFen.Sql.SqlQueryStatement))
			{
				return;
			}
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metaData);
				sqlSelectStatement.Accept(visitor);
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlSelectStatement.GetColumns();
				EvdeFen.Sql.SqlConditionNode criteria = sqlSelectStatement.GetCriteria();
				EvdeFen.Sql.SqlTable table = sqlSelectStatement.GetTable();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = sqlSelectStatement.GetJoins();
				// Any join that is not INNER stops the rewrite; a null join collection counts as
				// all inner.
				bool flag = true;
				if (joins != null)
				{
					foreach (EvdeFen.Sql.SqlJoin joins2 in joins)
					{
						if (EvdeFen.Sql.JoinType.INNER != joins2.GetJoinType())
						{
							flag = false;
							break;
						}
					}
				}
				if (!flag)
				{
					return;
				}
				// Leaves the query alone when there is no table or the join conditions already
				// satisfy the analyzer.
				if (table == null || QueryAnalyzer.HasValidJoinConditions(table.GetJoin()))
				{
					return;
				}
				// One-element arrays act as in/out parameters: FlattenJoins replaces the table and
				// the criteria in their first slots.
				EvdeFen.Sql.SqlTable[] tables = new EvdeFen.Sql.SqlTable[]
				{
					table
				};
				EvdeFen.Sql.SqlConditionNode[] criterias = new EvdeFen.Sql.SqlConditionNode[]
				{
					criteria
				};
				FlattenJoins(tables, criterias);
				// The qualifier is given a table that carries only the original table's alias.
				EvdeFen.Sql.SqlTable value = new EvdeFen.Sql.SqlTable(table.GetAlias());
				this.qualifier.ForTable(value);
				for (int i = 0; i < columns.Size(); i++)
				{
					EvdeFen.Sql.SqlColumn sqlColumn = columns.Get(i);
					EvdeFen.Sql.SqlColumn sqlColumn2 = (EvdeFen.Sql.SqlColumn)SqlRewriteHelpers.RewriteExpression(sqlColumn, null, this.qualifier);
					if (sqlColumn != sqlColumn2)
					{
						columns.Set(i, sqlColumn2);
					}
				}
				sqlSelectStatement.SetColumns(columns);
				// The WHERE now includes the conditions pulled out of the joins, and the table is
				// the head of the rebuilt join chain.
				sqlSelectStatement.SetCriteria(criterias[0]);
				sqlSelectStatement.SetTable(tables[0]);
			}
		}
		/// <summary>
		/// Walks the join chain of sqlTables[0], trims from each join condition the parts
		/// IsColumnOnly rejects, and rebuilds the chain with the trimmed conditions. Moved parts
		/// collect in sqlConditionNodes[0], which on return holds the original WHERE AND the moved
		/// parts, or whichever of the two is not null. Example: if IsColumnOnly accepts A.id = B.id
		/// but not B.x = 5, then A JOIN B ON A.id = B.id AND B.x = 5 WHERE A.y = 1 becomes A JOIN B
		/// ON A.id = B.id WHERE A.y = 1 AND B.x = 5.
		/// </summary>
		private static void FlattenJoins(EvdeFen.Sql.SqlTable[] sqlTables, EvdeFen.Sql.SqlConditionNode[] sqlConditionNodes)
		{
			EvdeFen.Sql.SqlTable sqlTable = sqlTables[0];
			EvdeFen.Sql.SqlTable sqlTable2 = sqlTables[0];
			EvdeFen.Sql.SqlConditionNode sqlConditionNode = sqlConditionNodes[0];
			// The slot is cleared so MoveJoinConditions starts collecting from empty; the original
			// WHERE is held in sqlConditionNode and merged back at the end.
			sqlConditionNodes[0] = null;
			EvdeFen.Sql.SqlTable sqlTable3 = sqlTable;
			TypedList<EvdeFen.Sql.SqlTable> joinedTables = new TypedList<EvdeFen.Sql.SqlTable>();
			EvdeFen.Sql.SqlJoin join = sqlTable3.GetJoin();
			while (join != null)
			{
				EvdeFen.Sql.SqlConditionNode condition = join.GetCondition();
				// A condition IsColumnOnly accepts as a whole stays on the join unchanged.
				if (!SqlRewriteHelpers.IsColumnOnly(condition))
				{
					EvdeFen.Sql.SqlConditionNode[] where = new EvdeFen.Sql.SqlConditionNode[]
					{
						condition
					};
					MoveJoinConditions(where, sqlConditionNodes);
					// The join is rebuilt with what MoveJoinConditions left behind, which is null
					// when the whole condition moved.
					join = new EvdeFen.Sql.SqlJoin(join.GetJoinType(), join.GetTable(), where[0], join.IsEach(), join.HasOuter());
				}
				// A copy of the current table is made with the new join; that join still points at
				// the original next table, which the second pass relinks.
				sqlTable3 = new EvdeFen.Sql.SqlTable(sqlTable3.GetCatalog(), sqlTable3.GetSchema(), sqlTable3.GetName(), sqlTable3.GetAlias(), join, sqlTable3.GetNestedJoin(), sqlTable3.GetQuery(), sqlTable3.GetTableValueFunction(), sqlTable3.GetCrossApply(), sqlTable3.GetPivot());
				joinedTables.Add(sqlTable3);
				sqlTable3 = join.GetTable();
				join = sqlTable3.GetJoin();
			}
			if (joinedTables.GetCount() > 0)
			{
				// Second pass, from the end backwards: each earlier copy is rebuilt with its join
				// pointing at the already rebuilt later table, so the head reaches every trimmed
				// join. Example with A JOIN B JOIN C: the copies are A' and B'; B' is kept, A' is
				// rebuilt to join B' and becomes the head. With no joins the original table stays.
				sqlTable2 = joinedTables.ItemAt(joinedTables.GetCount() - 1);
				for (int i = joinedTables.GetCount() - 1; i >= 1; i--)
				{
					EvdeFen.Sql.SqlTable sqlTable4 = sqlTable2;
					EvdeFen.Sql.SqlTable sqlTable5 = joinedTables.ItemAt(i - 1);
					EvdeFen.Sql.SqlJoin join2 = sqlTable5.GetJoin();
					sqlTable5 = new EvdeFen.Sql.SqlTable(sqlTable5.GetCatalog(), sqlTable5.GetSchema(), sqlTable5.GetName(), sqlTable5.GetAlias(), new EvdeFen.Sql.SqlJoin(join2.GetJoinType(), sqlTable4, join2.GetCondition(), join2.IsEach(), join2.HasOuter()), sqlTable5.GetNestedJoin(), sqlTable5.GetQuery(), sqlTable5.GetTableValueFunction(), sqlTable5.GetCrossApply(), sqlTable5.GetPivot());
					sqlTable2 = sqlTable5;
				}
			}
			sqlTables[0] = sqlTable2;
			// When the original WHERE was null, the slot keeps only the moved conditions, which
			// may be null too.
			if (sqlConditionNode != null)
			{
				if (sqlConditionNodes[0] != null)
				{
					sqlConditionNodes[0] = new EvdeFen.Sql.SqlCondition(sqlConditionNode, EvdeFen.Sql.SqlLogicalOperator.And, sqlConditionNodes[0]);
					return;
				}
				sqlConditionNodes[0] = sqlConditionNode;
			}
		}
		/// <summary>
		/// Splits one join condition through two in/out slots: cwheres[0] ends as what stays on the
		/// join and with[0] as the accumulated moved parts. A single criterion IsColumnOnly rejects
		/// moves whole and leaves null behind; a logical node recurses into each side IsColumnOnly
		/// rejects and rebuilds itself from the surviving sides with its own operator. Moved
		/// criteria are added to with[0] by And, in visiting order.
		/// </summary>
		private static void MoveJoinConditions(EvdeFen.Sql.SqlConditionNode[] cwheres, EvdeFen.Sql.SqlConditionNode[] with)
		{
			EvdeFen.Sql.SqlConditionNode sqlConditionNode = cwheres[0];
			// Both results default to the inputs, so a node of any other type passes through
			// unchanged.
			EvdeFen.Sql.SqlConditionNode sqlConditionNode2 = cwheres[0];
			EvdeFen.Sql.SqlConditionNode sqlConditionNode3 = with[0];
			EvdeFen.Sql.SqlConditionNode sqlConditionNode4 = with[0];
			if (sqlConditionNode is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition sqlCondition = (EvdeFen.Sql.SqlCondition)cwheres[0];
				EvdeFen.Sql.SqlConditionNode sqlConditionNode5 = (EvdeFen.Sql.SqlConditionNode)sqlCondition.GetLeft();
				EvdeFen.Sql.SqlConditionNode[] cwheres2 = new EvdeFen.Sql.SqlConditionNode[]
				{
					sqlConditionNode5
				};
				bool flag = false;
				bool flag2 = false;
				if (!SqlRewriteHelpers.IsColumnOnly(sqlConditionNode5))
				{
					MoveJoinConditions(cwheres2, with);
					flag = true;
				}
				EvdeFen.Sql.SqlConditionNode sqlConditionNode6 = (EvdeFen.Sql.SqlConditionNode)sqlCondition.GetRight();
				EvdeFen.Sql.SqlConditionNode[] array = new EvdeFen.Sql.SqlConditionNode[]
				{
					sqlConditionNode6
				};
				if (!SqlRewriteHelpers.IsColumnOnly(sqlConditionNode6))
				{
					MoveJoinConditions(array, with);
					flag2 = true;
				}
				// The node is rebuilt only when a side moved; with[0] is re-read because the
				// recursive calls updated it. If neither side survives, the whole node leaves the
				// join as null.
				if (flag || flag2)
				{
					if (cwheres2[0] != null && array[0] != null)
					{
						sqlConditionNode2 = new EvdeFen.Sql.SqlCondition(cwheres2[0], sqlCondition.GetLogicOp(), array[0]);
						sqlConditionNode4 = with[0];
					}
					else if (cwheres2[0] != null)
					{
						sqlConditionNode2 = cwheres2[0];
						sqlConditionNode4 = with[0];
					}
					else if (array[0] != null)
					{
						sqlConditionNode2 = array[0];
						sqlConditionNode4 = with[0];
					}
					else
					{
						sqlConditionNode2 = null;
						sqlConditionNode4 = with[0];
					}
				}
			}
			else if (sqlConditionNode is EvdeFen.Sql.SqlCriteria)
			{
				EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria)sqlConditionNode;
				if (!SqlRewriteHelpers.IsColumnOnly(sqlCriteria))
				{
					sqlConditionNode2 = null;
					if (sqlConditionNode4 != null)
					{
						// The first moved criterion becomes with[0] directly; later ones chain
						// left-deep, as ((c1 AND c2) AND c3).
						sqlConditionNode4 = new EvdeFen.Sql.SqlCondition(sqlConditionNode3, EvdeFen.Sql.SqlLogicalOperator.And, sqlCriteria);
					}
					else
					{
						sqlConditionNode4 = sqlCriteria;
					}
				}
			}
			cwheres[0] = sqlConditionNode2;
			with[0] = sqlConditionNode4;
		}
	}
	/// <summary>
	/// Normalizes comparisons so a column stands on the left and a literal value on the right,
	/// mirroring the operator: 5 &lt; price becomes price &gt; 5, and 5 &gt;= price becomes price
	/// &lt;= 5.
	/// </summary>
	internal sealed class CriteriaOperandSwapper : EvdeFen.Sql.SqlModifier
	{
		protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node)
		{
			// Each condition node handed to the modifier is normalized as a whole tree.
			return CriteriaOperandSwapper.SwapOperands(node);
		}
		private static EvdeFen.Sql.SqlConditionNode SwapOperands(EvdeFen.Sql.SqlConditionNode condition)
		{
			EvdeFen.Sql.SqlConditionNode result = condition;
			// Logical nodes are always rebuilt as new SqlCondition objects with both sides
			// processed, even when neither side changed.
			if (condition is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition sqlCondition = (EvdeFen.Sql.SqlCondition)condition;
				EvdeFen.Sql.SqlExpression sqlExpression = sqlCondition.GetLeft();
				EvdeFen.Sql.SqlExpression sqlExpression2 = sqlCondition.GetRight();
				if (sqlExpression is EvdeFen.Sql.SqlConditionNode)
				{
					sqlExpression = CriteriaOperandSwapper.SwapOperands((EvdeFen.Sql.SqlConditionNode)sqlExpression);
				}
				if (sqlExpression2 is EvdeFen.Sql.SqlConditionNode)
				{
					sqlExpression2 = CriteriaOperandSwapper.SwapOperands((EvdeFen.Sql.SqlConditionNode)sqlExpression2);
				}
				result = new EvdeFen.Sql.SqlCondition(sqlExpression, sqlCondition.GetLogicOp(), sqlExpression2);
			}
			else
			{
				if (condition is EvdeFen.Sql.SqlCriteria)
				{
					EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria)condition;
					// Only the value-on-left, general-column-on-right shape is swapped; other
					// shapes and operators missing from the switch are returned unchanged.
					if (sqlCriteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn && sqlCriteria.GetLeft() is EvdeFen.Sql.SqlValueExpression)
					{
						switch (sqlCriteria.GetOperator())
						{
						// EQUAL and NOT_EQUAL are symmetric, so only the operands move.
						case EvdeFen.Sql.ComparisonType.EQUAL:
							result = new EvdeFen.Sql.SqlCriteria(sqlCriteria.GetRight(), EvdeFen.Sql.ComparisonType.EQUAL, sqlCriteria.GetLeft());
							break;
						case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL:
							result = new EvdeFen.Sql.SqlCriteria(sqlCriteria.GetRight(), EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, sqlCriteria.GetLeft());
							break;
						case EvdeFen.Sql.ComparisonType.BIGGER:
							result = new EvdeFen.Sql.SqlCriteria(sqlCriteria.GetRight(), EvdeFen.Sql.ComparisonType.SMALLER, sqlCriteria.GetLeft());
							break;
						case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL:
							result = new EvdeFen.Sql.SqlCriteria(sqlCriteria.GetRight(), EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, sqlCriteria.GetLeft());
							break;
						case EvdeFen.Sql.ComparisonType.SMALLER:
							result = new EvdeFen.Sql.SqlCriteria(sqlCriteria.GetRight(), EvdeFen.Sql.ComparisonType.BIGGER, sqlCriteria.GetLeft());
							break;
						case EvdeFen.Sql.ComparisonType.NOT_EQUAL:
							result = new EvdeFen.Sql.SqlCriteria(sqlCriteria.GetRight(), EvdeFen.Sql.ComparisonType.NOT_EQUAL, sqlCriteria.GetLeft());
							break;
						}
					}
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Turns SELECT DISTINCT of a single constant column into the same SELECT without DISTINCT and
	/// with LIMIT 1.
	/// </summary>
	internal sealed class DistinctConstantRewriter : ChainedNormalizer
	{
		/// <summary>
		/// One shared limit expression, the number 1, is attached to every statement this
		/// normalizer rewrites.
		/// </summary>
		private static readonly EvdeFen.Sql.SqlValueExpression LimitOne = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.NUMBER, "1"));
		public DistinctConstantRewriter(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			// Any statement that is not a union is cast to SqlSelectStatement, so only select or
			// union statements are expected here.
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metaData);
				statement.Accept(visitor);
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				// Selects without a FROM table are skipped.
				if (sqlSelectStatement.GetTable() == null)
				{
					return;
				}
				// Every row of a single constant column carries the same value, so DISTINCT
				// returns at most one row, which LIMIT 1 gives as well; an empty table still
				// yields no row.
				if (sqlSelectStatement.IsDistinct() && sqlSelectStatement.GetColumns().Size() == 1 && sqlSelectStatement.GetColumns().Get(0) is EvdeFen.Sql.SqlConstantColumn)
				{
					sqlSelectStatement.SetDistinct(false);
					sqlSelectStatement.SetLimitExpr(DistinctConstantRewriter.LimitOne);
				}
			}
		}
	}
	/// <summary>
	/// Replaces DISTINCT with GROUP BY, wrapping the query in a subquery when the select list
	/// contains aggregates.
	/// </summary>
	internal sealed class DistinctToGroupByRewriter : ChainedNormalizer
	{
		public DistinctToGroupByRewriter(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metaData);
				statement.Accept(visitor);
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				if (sqlSelectStatement.GetTable() == null)
				{
					return;
				}
				// With aggregates present, the original query becomes a subquery under the old
				// table alias, and the outer query groups by the inner column aliases; WHERE and HAVING
				// move inside only, while ordering and paging stay on the outer query.
				if (sqlSelectStatement.IsDistinct() && QueryAnalyzer.ContainsAggregate(sqlSelectStatement.GetColumns()))
				{
					// sqlCollection holds the outer columns, one SqlGeneralColumn per original
					// alias, and sqlCollection2 the original columns for the inner query. Example:
					// SELECT DISTINCT dept AS d, COUNT(x) AS c FROM t WHERE p becomes SELECT d, c
					// FROM (SELECT dept AS d, COUNT(x) AS c FROM t WHERE p) t GROUP BY d, c.
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection2 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					foreach (EvdeFen.Sql.SqlColumn current in sqlSelectStatement.GetColumns())
					{
						sqlCollection2.Add(current);
						sqlCollection.Add(new EvdeFen.Sql.SqlGeneralColumn(current.GetAlias()));
					}
					// The group-by list holds the same outer column objects as the new select
					// list.
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> sqlCollection3 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
					foreach (EvdeFen.Sql.SqlColumn item in sqlCollection)
					{
						sqlCollection3.Add(item);
					}
					// The inner query takes over the old FROM table, WHERE, HAVING, GROUP BY,
					// parameters and dialect processor, with an empty ORDER BY.
					EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(new EvdeFen.Sql.SqlSelectStatement(sqlCollection2, sqlSelectStatement.GetHavingClause(), sqlSelectStatement.GetCriteria(), new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>(), sqlSelectStatement.GetGroupBy(), sqlSelectStatement.GetEachGroupBy(), sqlSelectStatement.GetTable(), sqlSelectStatement.GetParameterList(), sqlSelectStatement.GetFromLast(), null, null, false, sqlSelectStatement.GetDialectProcessor()), sqlSelectStatement.GetTable().GetAlias());
					sqlSelectStatement.SetColumns(sqlCollection);
					sqlSelectStatement.SetGroupByClause(sqlCollection3, sqlSelectStatement.GetEachGroupBy());
					sqlSelectStatement.SetTable(table);
					sqlSelectStatement.SetDistinct(false);
					sqlSelectStatement.SetCriteria(null);
					sqlSelectStatement.SetHavingClause(null);
					return;
				}
				// Without aggregates, DISTINCT is rewritten only when there is no GROUP BY yet;
				// the empty group-by collection is filled and set back. Aliased columns are
				// grouped by alias, others by the column itself: SELECT DISTINCT a, b AS bb FROM t
				// becomes SELECT a, b AS bb FROM t GROUP BY a, bb.
				if (sqlSelectStatement.IsDistinct() && sqlSelectStatement.GetGroupBy().Size() == 0)
				{
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> sqlCollection4 = sqlSelectStatement.GetGroupBy();
					foreach (EvdeFen.Sql.SqlColumn current2 in sqlSelectStatement.GetColumns())
					{
						if (current2.HasAlias())
						{
							sqlCollection4.Add(new EvdeFen.Sql.SqlGeneralColumn(current2.GetAlias()));
						}
						else
						{
							sqlCollection4.Add(current2);
						}
					}
					sqlSelectStatement.SetDistinct(false);
					sqlSelectStatement.SetGroupByClause(sqlCollection4, sqlSelectStatement.GetEachGroupBy());
				}
			}
		}
	}
	/// <summary>
	/// Gives a table-less SELECT the placeholder FROM table #DUMMY, so SELECT 1 becomes SELECT 1
	/// FROM #DUMMY.
	/// </summary>
	internal sealed class DummyTableAdder : ChainedNormalizer
	{
		private static readonly string DummyTableName = "#DUMMY";
		public DummyTableAdder(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (!(statement is EvdeFen.Sql.SqlQueryStatement))
			{
				return;
			}
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, this.Errors, metaData);
				statement.Accept(visitor);
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				if (sqlSelectStatement.GetTable() != null)
				{
					return;
				}
				sqlSelectStatement.SetTable(new EvdeFen.Sql.SqlTable(DummyTableAdder.DummyTableName));
			}
		}
	}
	/// <summary>
	/// Moves column-to-column WHERE criteria that link tables of an INNER or NATURAL join chain
	/// into the ON conditions of a rebuilt chain, leaving the rest in WHERE.
	/// </summary>
	internal sealed class JoinToConditionRewriter : ChainedNormalizer
	{
		public JoinToConditionRewriter(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				if (sqlSelectStatement.GetTable() == null)
				{
					return;
				}
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, this.Errors, metaData);
				sqlSelectStatement.Accept(visitor);
				bool flag = true;
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = sqlSelectStatement.GetJoins();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
				EvdeFen.Sql.SqlTable table = sqlSelectStatement.GetTable();
				// Each table is copied without its join and nested join, so the list holds bare
				// tables to chain again; sqlCollection2 keeps join condition i for the link
				// between table i and table i + 1.
				sqlCollection.Add(new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, null, table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot()));
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlConditionNode> sqlCollection2 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlConditionNode>();
				foreach (EvdeFen.Sql.SqlJoin current in joins)
				{
					// A join that is neither INNER nor NATURAL, or whose table is a nested join,
					// stops the rewrite after the nested visitor has run.
					if (current.GetJoinType() != EvdeFen.Sql.JoinType.INNER && current.GetJoinType() != EvdeFen.Sql.JoinType.NATURAL)
					{
						flag = false;
						break;
					}
					if (current.GetTable().IsNestedJoinTable())
					{
						flag = false;
						break;
					}
					EvdeFen.Sql.SqlTable table2 = current.GetTable();
					sqlCollection.Add(new EvdeFen.Sql.SqlTable(table2.GetCatalog(), table2.GetSchema(), table2.GetName(), table2.GetAlias(), null, null, table2.GetQuery(), table2.GetTableValueFunction(), table2.GetCrossApply(), table2.GetPivot()));
					sqlCollection2.Add(current.GetCondition());
				}
				if (!flag)
				{
					return;
				}
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCriteria> sqlCollection3 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCriteria>();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCriteria> sqlCollection4 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCriteria>();
				// The WHERE is split into two collections; the first is searched for join
				// criteria, with both sides read as SqlGeneralColumn, and the second stays in
				// WHERE.
				SqlRewriteHelpers.SplitCriteria(statement.GetCriteria(), sqlCollection3, sqlCollection4);
				// Nothing to do without at least one join or without candidate criteria.
				if (sqlCollection.Size() < 2 || sqlCollection3.Size() == 0)
				{
					return;
				}
				EvdeFen.Sql.SqlTable joinLeft = sqlCollection.Get(0);
				// For the link to table i + 1, the first candidate tying it to any of tables 0..i
				// is taken out and combined with the original ON condition; every link becomes
				// INNER, including former NATURAL joins. Example: with tables A, B, C and
				// candidate A.id = C.aid, the B-to-C link tries A first, finds the criterion and
				// removes it from the candidates.
				for (int i = 0; i < sqlCollection.Size() - 1; i++)
				{
					EvdeFen.Sql.SqlConditionNode sqlConditionNode = sqlCollection2.Get(i);
					EvdeFen.Sql.SqlConditionNode sqlConditionNode2 = this.FindJoinCriteria(sqlCollection3, 0, i, i + 1, sqlCollection);
					sqlConditionNode2 = (EvdeFen.Sql.SqlConditionNode)SqlRewriteHelpers.CombineConditions(sqlConditionNode, sqlConditionNode2);
					EvdeFen.Sql.SqlTable joinRight = sqlCollection.Get(i + 1);
					joinLeft = SqlRewriteHelpers.AddJoin(joinLeft, joinRight, EvdeFen.Sql.JoinType.INNER, false, false, sqlConditionNode2);
				}
				EvdeFen.Sql.SqlConditionNode sqlConditionNode3 = null;
				// Remaining WHERE criteria come first, then leftover candidates, all ANDed
				// left-deep; with none left the WHERE becomes null.
				sqlCollection4.AddAll(sqlCollection3);
				foreach (EvdeFen.Sql.SqlCriteria current2 in sqlCollection4)
				{
					if (sqlConditionNode3 == null)
					{
						sqlConditionNode3 = current2;
					}
					else
					{
						sqlConditionNode3 = new EvdeFen.Sql.SqlCondition(sqlConditionNode3, EvdeFen.Sql.SqlLogicalOperator.And, current2);
					}
				}
				sqlSelectStatement.SetTable(joinLeft);
				sqlSelectStatement.SetCriteria(sqlConditionNode3);
			}
		}
		/// <summary>
		/// Tries the tables from leftIndex to rightIndex in order as one side, with the table at
		/// index as the other, and returns the first criterion found, already removed from
		/// sqlCriterias, or null.
		/// </summary>
		private EvdeFen.Sql.SqlCriteria FindJoinCriteria(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCriteria> sqlCriterias, int leftIndex, int rightIndex, int index, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sqlTables)
		{
			EvdeFen.Sql.SqlTable sqlTable = sqlTables.Get(index);
			for (int i = leftIndex; i <= rightIndex; i++)
			{
				EvdeFen.Sql.SqlCriteria sqlCriteria = this.TakeJoinCriteria(sqlCriterias, sqlTables.Get(i), sqlTable);
				if (sqlCriteria != null)
				{
					return sqlCriteria;
				}
			}
			return null;
		}
		/// <summary>
		/// Finds the first criterion whose two column tables match left and right by alias in
		/// either order, removes it so it serves only one join and does not stay in WHERE, and
		/// returns it, or null when none matches.
		/// </summary>
		private EvdeFen.Sql.SqlCriteria TakeJoinCriteria(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCriteria> sqlCriterias, EvdeFen.Sql.SqlTable left, EvdeFen.Sql.SqlTable right)
		{
			int index = -1;
			for (int i = 0; i < sqlCriterias.Size(); i++)
			{
				EvdeFen.Sql.SqlTable table = ((EvdeFen.Sql.SqlGeneralColumn)sqlCriterias.Get(i).GetLeft()).GetTable();
				EvdeFen.Sql.SqlTable table2 = ((EvdeFen.Sql.SqlGeneralColumn)sqlCriterias.Get(i).GetRight()).GetTable();
				if (StringUtil2.ch(table.GetAlias(), left.GetAlias()) && StringUtil2.ch(table2.GetAlias(), right.GetAlias()))
				{
					index = i;
					break;
				}
				if (StringUtil2.ch(table.GetAlias(), right.GetAlias()) && StringUtil2.ch(table2.GetAlias(), left.GetAlias()))
				{
					index = i;
					break;
				}
			}
			EvdeFen.Sql.SqlCriteria result = null;
			if (index != -1)
			{
				result = sqlCriterias.Get(index);
				sqlCriterias.RemoveAt(index);
			}
			return result;
		}
	}
	/// <summary>
	/// Rewrites a SELECT whose first join is FULL as a UNION of two copies, one with every join
	/// made LEFT and one with every join made RIGHT, wrapped as a derived table and selected with
	/// alias.*.
	/// </summary>
	internal sealed class FullJoinRewriter : ChainedNormalizer
	{
		/// <summary>
		/// Numbers derived-table aliases per instance: the first rewrite uses q0, the next q1, and
		/// so on.
		/// </summary>
		private int unionAliasCounter;
		public FullJoinRewriter(ChainedNormalizer next, IList<Exception> errors) : 
			base(next, errors)
		{
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				if (sqlSelectStatement.GetTable() == null)
				{
					return;
				}
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metaData);
				sqlSelectStatement.Accept(visitor);
				// Only the first join's type is checked; once it is FULL, every join of the list
				// is given the branch type.
				if (!sqlSelectStatement.GetTable().HasJoin() || sqlSelectStatement.GetTable().GetJoin().GetJoinType() != EvdeFen.Sql.JoinType.FULL)
				{
					return;
				}
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = sqlSelectStatement.GetJoins();
				EvdeFen.Sql.SqlTable left = this.BuildJoinChain(sqlSelectStatement.GetTable(), joins, EvdeFen.Sql.JoinType.LEFT);
				EvdeFen.Sql.SqlTable right = this.BuildJoinChain(sqlSelectStatement.GetTable(), joins, EvdeFen.Sql.JoinType.RIGHT);
				// Example: SELECT c FROM A FULL JOIN B ON p becomes SELECT q0.* FROM (SELECT c
				// FROM A LEFT JOIN B ON p UNION SELECT c FROM A RIGHT JOIN B ON p) q0.
				EvdeFen.Sql.SqlSelectUnionStatement sqlSelectUnionStatement = new EvdeFen.Sql.SqlSelectUnionStatement(this.BuildBranchSelect(left, sqlSelectStatement), statement.GetDialectProcessor());
				sqlSelectUnionStatement.SetUnionType(EvdeFen.Sql.UnionType.UNION);
				sqlSelectUnionStatement.SetRight(this.BuildBranchSelect(right, sqlSelectStatement));
				EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(sqlSelectUnionStatement, "q" + this.unionAliasCounter++);
				EvdeFen.Sql.SqlWildcardColumn expression = new EvdeFen.Sql.SqlWildcardColumn(new EvdeFen.Sql.SqlTable(table.GetAlias()));
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
				sqlCollection.Add(expression);
				sqlSelectStatement.SetColumns(sqlCollection);
				sqlSelectStatement.SetTable(table);
				// Filters and grouping now live in each branch, so the outer query is cleared of
				// them to avoid applying them twice; ordering and paging apply to the union result.
				sqlSelectStatement.SetHavingClause(null);
				sqlSelectStatement.SetGroupByClause(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>(), false);
				sqlSelectStatement.SetCriteria(null);
			}
		}
		/// <summary>
		/// Copies the base table without its join, then appends each join's table with the given
		/// type, keeping its ON condition and its outer and each flags.
		/// </summary>
		private EvdeFen.Sql.SqlTable BuildJoinChain(EvdeFen.Sql.SqlTable sqlTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> sqlJoins, EvdeFen.Sql.JoinType joinType)
		{
			EvdeFen.Sql.SqlTable sqlTable2 = new EvdeFen.Sql.SqlTable(sqlTable.GetParts(), sqlTable.GetName(), sqlTable.GetAlias(), null, sqlTable.GetNestedJoin(), sqlTable.GetQuery(), sqlTable.GetTableValueFunction(), sqlTable.GetCrossApply(), sqlTable.GetPivot());
			foreach (EvdeFen.Sql.SqlJoin current in sqlJoins)
			{
				sqlTable2 = SqlRewriteHelpers.AddJoin(sqlTable2, current.GetTable(), joinType, current.HasOuter(), current.IsEach(), current.GetCondition());
			}
			return sqlTable2;
		}
		/// <summary>
		/// Each branch receives the original select's columns, HAVING, GROUP BY and WHERE, so both
		/// sides filter and group alike before the UNION.
		/// </summary>
		private EvdeFen.Sql.SqlSelectStatement BuildBranchSelect(EvdeFen.Sql.SqlTable sqlTable, EvdeFen.Sql.SqlSelectStatement sqlSelectStatement)
		{
			EvdeFen.Sql.SqlSelectStatement sqlSelectStatement2 = new EvdeFen.Sql.SqlSelectStatement(null);
			sqlSelectStatement2.SetColumns(sqlSelectStatement.GetColumns());
			sqlSelectStatement2.SetTable(sqlTable);
			sqlSelectStatement2.SetHavingClause(sqlSelectStatement.GetHavingClause());
			sqlSelectStatement2.SetGroupByClause(sqlSelectStatement.GetGroupBy(), sqlSelectStatement.GetEachGroupBy());
			sqlSelectStatement2.SetCriteria(sqlSelectStatement.GetCriteria());
			return sqlSelectStatement2;
		}
	}
	/// <summary>
	/// Turns a multi-table FROM list into one chain of joins of the type fixed at construction,
	/// with no ON conditions, keeping the WHERE.
	/// </summary>
	internal sealed class JoinChainRewriter : ChainedNormalizer
	{
		/// <summary>
		/// Join type given at construction and used for every link this instance builds.
		/// </summary>
		private EvdeFen.Sql.JoinType joinType;
		public JoinChainRewriter(ChainedNormalizer next, IList<Exception> errors, EvdeFen.Sql.JoinType joinType) : 
			base(next, errors)
		{
			this.joinType = joinType;
		}
		public override void Apply(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metaData)
		{
			if (!(statement is EvdeFen.Sql.SqlQueryStatement))
			{
				return;
			}
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetLeft(), metaData);
				this.Apply(((EvdeFen.Sql.SqlSelectUnionStatement)statement).GetRight(), metaData);
			}
			else
			{
				EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = (EvdeFen.Sql.SqlSelectStatement)statement;
				NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metaData);
				sqlSelectStatement.Accept(visitor);
				if (!QueryAnalyzer.IsMultiTableSelect(sqlSelectStatement))
				{
					return;
				}
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = sqlSelectStatement.GetTables();
				EvdeFen.Sql.SqlConditionNode criteria = statement.GetCriteria();
				// The chain is built from the right: it starts with the last table, and each
				// earlier table is joined to the chain built so far.
				EvdeFen.Sql.SqlTable joinLeft = tables.Get(tables.Size() - 1);
				for (int i = tables.Size() - 1; i >= 1; i--)
				{
					EvdeFen.Sql.SqlTable joinRight = tables.Get(i - 1);
					// For INNER, RIGHT and FULL, a chain that already has a join is wrapped as a
					// nested table first; for other types it is joined directly. Example with A,
					// B, C and INNER: B JOIN C first, then A JOIN (B JOIN C).
					bool flag = this.joinType == EvdeFen.Sql.JoinType.INNER || this.joinType == EvdeFen.Sql.JoinType.RIGHT || this.joinType == EvdeFen.Sql.JoinType.FULL;
					if (joinLeft.HasJoin() && flag)
					{
						joinLeft = new EvdeFen.Sql.SqlTable(null, joinLeft);
					}
					joinLeft = SqlRewriteHelpers.AddJoin(joinRight, joinLeft, this.joinType, false, false, null);
				}
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
				sqlCollection.Add(joinLeft);
				sqlSelectStatement.SetTables(sqlCollection);
				// The criteria read before SetTables are written back onto the statement.
				sqlSelectStatement.SetCriteria(criteria);
			}
		}
	}
}
