using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Runs a normalization stage on the queries nested in a statement (the stages of src/NormalizationPipeline.cs make it with themselves,
	/// their error list and the metadata, then let the statement accept it): a sub-query in FROM, the tables of a
	/// nested join and of the join chain, a sub-query column, EXISTS and IN (SELECT ...) conditions, a sub-query on
	/// either side of a comparison. A failure is added to the errors (those of a comparison's sub-query are dropped)
	/// so one bad sub-query does not stop the others. The Connect driver's twin is 087's NestedQueryVisitor.
	/// </summary>
	internal sealed class TableAliasVisitor : ISqlQueryVisitor
	{
		private readonly NormalizationStage stage;
		private readonly IList<Exception> errors;
		private readonly IDataMetadata metadata;

		public TableAliasVisitor(NormalizationStage stage, IList<Exception> errors, IDataMetadata metadata)
		{
			this.stage = stage;
			this.errors = errors;
			this.metadata = metadata;
		}

		public void Visit(SqlTable table)
		{
			if (table.IsNestedQueryTable())
			{
				Run(table.GetQuery(), true);
			}
			if (table.IsNestedJoinTable())
			{
				try
				{
					Visit(table.GetNestedJoin());
				}
				catch (Exception e)
				{
					Add(e);
				}
			}
			while (table.HasJoin())
			{
				table = table.GetJoin().GetTable();
				Visit(table);
			}
		}

		public void Visit(SqlStatement statement)
		{
		}

		public void Visit(SqlColumn column)
		{
			if (column is SqlSubQueryColumn)
			{
				Run(((SqlSubQueryExpression)column.GetExpr()).GetQuery(), true);
			}
		}

		public void Visit(SqlConditionNode condition)
		{
			if (condition is SqlConditionExists)
			{
				Run(((SqlConditionExists)condition).GetSubQuery(), true);
			}
			else if (condition is SqlConditionInSelect)
			{
				Run(((SqlConditionInSelect)condition).GetRightQuery(), true);
			}
			else if (condition is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)condition;
				if (criteria.GetLeft() is SqlSubQueryExpression)
				{
					Run(((SqlSubQueryExpression)criteria.GetLeft()).GetQuery(), false);
				}
				if (criteria.GetRight() is SqlSubQueryExpression)
				{
					Run(((SqlSubQueryExpression)criteria.GetRight()).GetQuery(), false);
				}
			}
		}

		private void Run(SqlStatement query, bool record)
		{
			try
			{
				stage.ExecuteStatement(query, metadata);
			}
			catch (Exception e)
			{
				if (record)
				{
					Add(e);
				}
			}
		}

		private void Add(Exception e)
		{
			if (errors != null)
			{
				errors.Add(e);
			}
		}
	}
}
