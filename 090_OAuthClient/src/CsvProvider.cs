/*
 * Holds the CSV provider's operation choices and the check that decides which WHERE conditions it
 * handles itself. AggregateQueryValidator walks the condition tree. AND counts as handled only if
 * both sides are, and NOT marks its subtree as negated. A plain comparison is handled when it
 * filters _ResourceURI in AggregateFiles mode, or tests an INPUT column by equality. CsvProvider
 * maps insert to CsvFileWriteOperation, and both update and delete to UpdateOperation.
 */
using MelmeTro;
using System.Data;
using System.Web;
using EvdeFen;

namespace OAuthClient
{
	internal class AggregateQueryValidator : SqlQueryEvaluator
	{
		private bool filterResourceUri;
		public override EvdeFen.Sql.IQueryEvaluationResult CanExecute(EvdeFen.Sql.SQLQuery query)
		{
			// Recomputed for each query before the base check calls back into ValidateExpression.
			filterResourceUri = StringUtil2.kd(this.iyy.GetConnectionProperty("AggregateFiles"), false) && StringUtil2.kd(this.iyy.GetConnectionProperty("IncludeResourceColumns"), true);
			return base.CanExecute(query);
		}
		protected internal override bool ValidateExpression(EvdeFen.Sql.SqlExpression expression)
		{
			return CanHandle(expression, false);
		}
		private bool CanHandle(EvdeFen.Sql.SqlExpression expression, bool negated)
		{
			bool handled = false;
			if (expression is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
				EvdeFen.Sql.SqlLogicalOperator logicOp = condition.GetLogicOp();
				bool leftHandled = false;
				bool rightHandled = false;
				// OR and other operators leave both flags false, so the condition returns
				// unhandled without visiting its sides.
				if (logicOp == EvdeFen.Sql.SqlLogicalOperator.And)
				{
					leftHandled = CanHandle(condition.GetLeft(), negated);
					rightHandled = CanHandle(condition.GetRight(), negated);
				}
				return rightHandled & leftHandled;
			}
			if (expression is EvdeFen.Sql.SqlConditionNot)
			{
				EvdeFen.Sql.SqlConditionNot notCondition = (EvdeFen.Sql.SqlConditionNot)expression;
				return CanHandle(notCondition.GetCondition(), true);
			}
			if (expression is EvdeFen.Sql.SqlConditionExists)
			{
				EvdeFen.Sql.SqlConditionExists existsCondition = (EvdeFen.Sql.SqlConditionExists)expression;
				return CanHandle(existsCondition.GetSubQuery().GetCriteria(), false);
			}
			if (expression is EvdeFen.Sql.SqlCriteria)
			{
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
				EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
				// Negated comparisons, and comparisons without a column on the left, are never
				// handled.
				if (!negated && left is EvdeFen.Sql.SqlGeneralColumn)
				{
					EvdeFen.Sql.ComparisonType comparison = criteria.GetOperator();
					EvdeFen.Sql.SqlExpression right = criteria.GetRight();
					string columnName = criteria.GetResolvedLeftName();
					if (filterResourceUri)
					{
						// Example: _ResourceURI IN ('a','b') and _ResourceURI = 'a' are handled,
						// while _ResourceURI > 'a' is not.
						handled = StringUtil2.kC(columnName, "_ResourceURI") && ((comparison == EvdeFen.Sql.ComparisonType.IN && right is EvdeFen.Sql.SqlExpressionList) || (comparison == EvdeFen.Sql.ComparisonType.EQUAL && right is EvdeFen.Sql.SqlValueExpression));
					}
					// An equality on a column whose info:type is INPUT is handled even without
					// _ResourceURI filtering. Lookup errors are logged and leave the earlier
					// result in place.
					if (comparison == EvdeFen.Sql.ComparisonType.EQUAL && right is EvdeFen.Sql.SqlValueExpression)
					{
						try
						{
							string tableName = StringUtil2.kq(((EvdeFen.Sql.SqlGeneralColumn)left).GetTableName(), this.iyz.GetQuery().GetStatement().GetTableName());
							EvdeFen.Sql.ColumnInfo column = ProviderUtilities.BuildColumnSet(this.iyy, (string)null, (string)null, tableName).GetColumnByName(columnName);
							if (column != null && StringUtil2.kC(column.GetExtraInfo("info:type"), "INPUT"))
							{
								handled = true;
							}
						}
						catch (MelmeTro.MIRORELException error)
						{
							if (this.iyy.GetLogger() != null)
							{
								this.iyy.GetLogger().Log(3, LogCategory.Unspecified, error);
							}
						}
					}
				}
			}
			if (!handled)
			{
				// Conditions this provider cannot handle are passed to this.a with the Where rank.
				this.a(expression, EvdeFen.Sql.OperationRank.Where);
			}
			return handled;
		}
	}
	internal class CsvProvider : HttpAdoOperation
	{
		protected internal override MelmeTro.MIRORELOperation GetInsertOperation()
		{
			return new CsvFileWriteOperation();
		}
		protected internal override MelmeTro.MIRORELOperation GetUpdateOperation()
		{
			return new UpdateOperation();
		}
		protected internal override MelmeTro.MIRORELOperation GetDeleteOperation()
		{
			return new UpdateOperation();
		}
		protected internal override string GetFileExtension()
		{
			return "csv";
		}
		protected internal override string GetInsertContent(MelmeTro.MIRORELContext context)
		{
			return CsvFileWriteOperation.GetOutputPath(context);
		}
	}
}
