using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The EmptyGroupBy rewrite (EmptyGroupByStage of src/NormalizationPipeline.cs): a GROUP BY () of one empty expression list is
	/// dropped, in each branch of a union and in the nested queries first. The Connect twin is 087's
	/// EmptyGroupByRemover.
	/// </summary>
	internal sealed class EmptyGroupByRewriter : NormalizationStage
	{
		public EmptyGroupByRewriter(NormalizationStage next, IList<Exception> errors) : base(next, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement)statement;
			select.Accept(new TableAliasVisitor(this, Errors, metadata));
			SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
			if (groupBy != null && groupBy.Size() == 1 && groupBy.Get(0) is SqlExpressionList && ((SqlExpressionList)groupBy.Get(0)).GetExprList().Length == 0)
			{
				groupBy.Clear();
			}
		}
	}

	/// <summary>
	/// The CountDistinct rewrite (CountDistinctStage of src/NormalizationPipeline.cs): COUNT(DISTINCT x) in a select list with aggregates
	/// becomes the formula COUNT_DISTINCT(x) under the same alias, in each branch of a union and in the nested queries
	/// first. The Connect twin is 087's CountDistinctRewriter.
	/// </summary>
	internal sealed class CountDistinctRewriter : NormalizationStage
	{
		public CountDistinctRewriter(NormalizationStage next, IList<Exception> errors) : base(next, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			SqlSelectStatement select = (SqlSelectStatement)statement;
			select.Accept(new TableAliasVisitor(this, Errors, metadata));
			SqlCollection<SqlColumn> columns = select.GetColumns();
			bool aggregates = false;
			for (int i = 0; i < columns.Size() && !aggregates; i++)
			{
				aggregates = QueryAnalyzer.ContainsAggregate(columns.Get(i));
			}
			if (!aggregates)
			{
				return;
			}
			for (int i = 0; i < columns.Size(); i++)
			{
				SqlFormulaColumn count = columns.Get(i) as SqlFormulaColumn;
				if (count == null || !StringUtil.Iq("COUNT", count.GetColumnName()) || count.GetParameters().Size() == 0)
				{
					continue;
				}
				SqlFormulaColumn distinct = count.GetParameters().Get(0) as SqlFormulaColumn;
				if (distinct != null && StringUtil.Iq("DISTINCT", distinct.GetColumnName()))
				{
					columns.Set(i, new SqlFormulaColumn("COUNT_DISTINCT", count.GetAlias(), distinct.GetParameters()));
				}
			}
		}
	}

	/// <summary>
	/// The UniqueAlias rewrite (UniqueAliasStage of src/NormalizationPipeline.cs): select columns and formulas sharing an alias get the
	/// number of the others appended, from the last one back, so three "a" become "a", "a1", "a2"; in each branch of a
	/// union and in the nested queries first. The Connect twin is 087's DuplicateAliasRenamer.
	/// </summary>
	internal sealed class UniqueAliasRewriter : NormalizationStage
	{
		public UniqueAliasRewriter(NormalizationStage next, IList<Exception> errors) : base(next, errors)
		{
		}

		public override void ExecuteStatement(SqlStatement statement, IDataMetadata metadata)
		{
			if (!(statement is SqlQueryStatement))
			{
				return;
			}
			if (statement is SqlSelectUnionStatement)
			{
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetLeft(), metadata);
				ExecuteStatement(((SqlSelectUnionStatement)statement).GetRight(), metadata);
				return;
			}
			statement.Accept(new TableAliasVisitor(this, Errors, metadata));
			SqlCollection<SqlColumn> columns = statement.GetColumns();
			for (int i = columns.Size() - 1; i >= 0; i--)
			{
				SqlColumn column = columns.Get(i);
				string alias = column.GetAlias();
				if (column is SqlWildcardColumn || !(column is SqlGeneralColumn || column is SqlFormulaColumn) || alias == null)
				{
					continue;
				}
				int others = 0;
				for (int k = 0; k < columns.Size(); k++)
				{
					if (k != i && alias.Equals(columns.Get(k).GetAlias()))
					{
						others++;
					}
				}
				if (others == 0)
				{
					continue;
				}
				if (column is SqlGeneralColumn)
				{
					columns.Set(i, new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias + others, column.GetValueExpr()));
				}
				else
				{
					SqlFormulaColumn formula = (SqlFormulaColumn)column;
					columns.Set(i, new SqlFormulaColumn(column.GetColumnName(), alias + others, formula.GetParameters(), formula.GetOverClause()));
				}
			}
			statement.SetColumns(columns);
		}
	}
}
