using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The stage of EquiJoinRule (src/EquiJoinRule.cs, which NormalizationPipeline.cs builds for FullOuterJoin), which no part of 088 holds:
	/// A FULL JOIN B becomes SELECT * FROM ((A LEFT JOIN B) UNION (A RIGHT JOIN B)) q0, each branch with the query's
	/// columns, filters and grouping, the outer query without them but with the order and paging of the union. It follows 087's readable twin
	/// FullJoinRewriter (087_SqlFunctions/src/SqlFunctions/ConcatColumnRewriter.cs) under 088's stage names
	/// (NormalizationStage, TableAliasVisitor, CriteriaChecks.p: 087's SqlRewriteHelpers.AddJoin).
	/// </summary>
	internal sealed class JoinEquivalenceRewriter : NormalizationStage
	{
		private int unionAliasCounter;

		public JoinEquivalenceRewriter(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (statement is SqlSelectUnionStatement)
			{
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement)statement;
			if (select.GetTable() == null)
			{
				return;
			}
			select.Accept(new TableAliasVisitor(this, this.Errors, metadata));
			if (!select.GetTable().HasJoin() || select.GetTable().GetJoin().GetJoinType() != JoinType.FULL)
			{
				return;
			}
			SqlCollection<SqlJoin> joins = select.GetJoins();
			SqlTable left = BuildJoinChain(select.GetTable(), joins, JoinType.LEFT);
			SqlTable right = BuildJoinChain(select.GetTable(), joins, JoinType.RIGHT);
			SqlSelectUnionStatement union = new SqlSelectUnionStatement(BuildBranchSelect(left, select), statement.GetDialectProcessor());
			union.SetUnionType(UnionType.UNION);
			union.SetRight(BuildBranchSelect(right, select));
			SqlTable table = new SqlTable(union, "q" + this.unionAliasCounter++);
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			columns.Add(new SqlWildcardColumn(new SqlTable(table.GetAlias())));
			select.SetColumns(columns);
			select.SetTable(table);
			select.SetHavingClause(null);
			select.SetGroupByClause(new SqlCollection<SqlExpression>(), false);
			select.SetCriteria(null);
		}

		private SqlTable BuildJoinChain(SqlTable table, SqlCollection<SqlJoin> joins, JoinType joinType)
		{
			SqlTable chain = new SqlTable(table.GetParts(), table.GetName(), table.GetAlias(), null, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
			foreach (SqlJoin join in joins)
			{
				chain = CriteriaChecks.p(chain, join.GetTable(), joinType, join.HasOuter(), join.IsEach(), join.GetCondition());
			}
			return chain;
		}

		private SqlSelectStatement BuildBranchSelect(SqlTable table, SqlSelectStatement select)
		{
			SqlSelectStatement branch = new SqlSelectStatement(null);
			branch.SetColumns(select.GetColumns());
			branch.SetTable(table);
			branch.SetHavingClause(select.GetHavingClause());
			branch.SetGroupByClause(select.GetGroupBy(), select.GetEachGroupBy());
			branch.SetCriteria(select.GetCriteria());
			return branch;
		}
	}

	/// <summary>
	/// The stage of EquiInnerJoinRule (src/EquiInnerJoinRule.cs), which no part of 088 holds: in a chain of INNER or
	/// NATURAL joins (no nested join), each equality of two columns of the WHERE clause that links a table to the first or
	/// the previous one moves into that table's ON condition (used once); the other criteria stay in WHERE, those that
	/// found no join after them. A WHERE with an OR keeps all its criteria. It follows 087's readable twin
	/// JoinToConditionRewriter (087_SqlFunctions/src/SqlFunctions/ConcatColumnRewriter.cs) with SqlRewriteHelpers'
	/// SplitCriteria and CombineConditions (087_SqlFunctions/src/SqlFunctions/SqlRewriteHelpers.cs), under 088's names.
	/// </summary>
	internal sealed class ImplicitTableSource : NormalizationStage
	{
		public ImplicitTableSource(NormalizationStage nextStage, IList<Exception> errors) : base(nextStage, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (statement is SqlSelectUnionStatement)
			{
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				this.ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement)statement;
			if (select.GetTable() == null)
			{
				return;
			}
			select.Accept(new TableAliasVisitor(this, this.Errors, metadata));
			SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
			SqlCollection<SqlConditionNode> conditions = new SqlCollection<SqlConditionNode>();
			SqlTable first = select.GetTable();
			tables.Add(WithoutJoin(first));
			foreach (SqlJoin join in select.GetJoins())
			{
				if ((join.GetJoinType() != JoinType.INNER && join.GetJoinType() != JoinType.NATURAL) || join.GetTable().IsNestedJoinTable())
				{
					return;
				}
				SqlTable table = join.GetTable();
				tables.Add(WithoutJoin(table));
				conditions.Add(join.GetCondition());
			}
			SqlCollection<SqlCriteria> joinCriteria = new SqlCollection<SqlCriteria>();
			SqlCollection<SqlCriteria> otherCriteria = new SqlCollection<SqlCriteria>();
			SplitCriteria(statement.GetCriteria(), joinCriteria, otherCriteria);
			if (tables.Size() < 2 || joinCriteria.Size() == 0)
			{
				return;
			}
			SqlTable chain = tables.Get(0);
			for (int i = 0; i < tables.Size() - 1; i++)
			{
				SqlConditionNode condition = (SqlConditionNode)CombineConditions(conditions.Get(i), FindJoinCriteria(joinCriteria, i, i + 1, tables));
				chain = CriteriaChecks.p(chain, tables.Get(i + 1), JoinType.INNER, false, false, condition);
			}
			SqlConditionNode where = null;
			otherCriteria.AddAll(joinCriteria);
			foreach (SqlCriteria criteria in otherCriteria)
			{
				where = (SqlConditionNode)CombineConditions(where, criteria);
			}
			select.SetTable(chain);
			select.SetCriteria(where);
		}

		private static SqlTable WithoutJoin(SqlTable t)
		{
			return new SqlTable(t.GetCatalog(), t.GetSchema(), t.GetName(), t.GetAlias(), null, null, t.GetQuery(), t.GetTableValueFunction(), t.GetCrossApply(), t.GetPivot());
		}

		private SqlCriteria FindJoinCriteria(SqlCollection<SqlCriteria> criterias, int rightIndex, int index, SqlCollection<SqlTable> tables)
		{
			for (int i = 0; i <= rightIndex; i++)
			{
				SqlCriteria criteria = TakeJoinCriteria(criterias, tables.Get(i), tables.Get(index));
				if (criteria != null)
				{
					return criteria;
				}
			}
			return null;
		}

		private SqlCriteria TakeJoinCriteria(SqlCollection<SqlCriteria> criterias, SqlTable left, SqlTable right)
		{
			for (int i = 0; i < criterias.Size(); i++)
			{
				SqlTable first = ((SqlGeneralColumn)criterias.Get(i).GetLeft()).GetTable();
				SqlTable second = ((SqlGeneralColumn)criterias.Get(i).GetRight()).GetTable();
				if ((SqlNames.NamesEqual(first.GetAlias(), left.GetAlias()) && SqlNames.NamesEqual(second.GetAlias(), right.GetAlias()))
					|| (SqlNames.NamesEqual(first.GetAlias(), right.GetAlias()) && SqlNames.NamesEqual(second.GetAlias(), left.GetAlias())))
				{
					SqlCriteria result = criterias.Get(i);
					criterias.RemoveAt(i);
					return result;
				}
			}
			return null;
		}

		/// <summary>The equalities of two columns with their tables (a.id = b.aid) under the ANDs of the expression, and the
		/// other criteria; an OR drops the equalities found so far.</summary>
		private static void SplitCriteria(SqlExpression expression, SqlCollection<SqlCriteria> joinCriteria, SqlCollection<SqlCriteria> otherCriteria)
		{
			if (expression is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)expression;
				if (condition.GetLogicOp() == SqlLogicalOperator.And)
				{
					SplitCriteria(condition.GetLeft(), joinCriteria, otherCriteria);
					SplitCriteria(condition.GetRight(), joinCriteria, otherCriteria);
				}
				else
				{
					joinCriteria.Clear();
				}
			}
			if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				if (criteria.GetOperator() == ComparisonType.EQUAL && criteria.GetLeft() is SqlGeneralColumn && ((SqlGeneralColumn)criteria.GetLeft()).GetTable() != null
					&& criteria.GetRight() is SqlGeneralColumn && ((SqlGeneralColumn)criteria.GetRight()).GetTable() != null)
				{
					joinCriteria.Add(criteria);
				}
				else
				{
					otherCriteria.Add(criteria);
				}
			}
		}

		internal static SqlExpression CombineConditions(SqlExpression left, SqlExpression right)
		{
			if (left != null && right != null)
			{
				return new SqlCondition(left, SqlLogicalOperator.And, right);
			}
			return left ?? right;
		}
	}
}
