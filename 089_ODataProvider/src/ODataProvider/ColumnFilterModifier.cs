/*
 * Removes from a parsed statement's criteria every comparison that refers to one of the configured
 * column names, working as a SqlModifier visitor. The expression visit returns null for a matching
 * column in the criteria clause, and the condition visit repairs the tree around that null, either
 * keeping the surviving side or dropping the node.
 */
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Sql;
namespace ODataProvider
{
	internal sealed class ColumnFilterModifier : EvdeFen.Sql.SqlModifier
	{
		private string[] columnNames;

		public ColumnFilterModifier(string[] columnNames)
		{
			this.columnNames = columnNames;
		}

		/// <summary>
		/// Only general columns inside the CRITERIA clause are removed, so the same column in the
		/// select list passes through the base visit. Names are checked with StringUtil.TL against
		/// each configured entry.
		/// </summary>
		protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expression)
		{
			if(EvdeFen.Sql.CLAUSE_TYPE.CRITERIA == _clause && expression is EvdeFen.Sql.SqlGeneralColumn)
			{
				string columnName = ((EvdeFen.Sql.SqlGeneralColumn)expression).GetColumnName();
				foreach(string name in columnNames)
				{
					if(StringUtil.TL(name, columnName))
					{
						return null;
					}
				}
			}

			return base.Visit(expression);
		}

		/// <summary>
		/// For a logical condition whose side visits to null, the surviving side is returned in
		/// place of the whole condition, and if both sides are null the condition itself becomes
		/// null. A node whose children did not change is returned as the same object.
		/// </summary>
		protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node)
		{
			if(node is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
				EvdeFen.Sql.SqlExpression left = Visit(condition.GetLeft());
				EvdeFen.Sql.SqlExpression right = Visit(condition.GetRight());
				if(left != condition.GetLeft() || right != condition.GetRight())
				{
					if(left != null && right != null)
					{
						return new EvdeFen.Sql.SqlCondition(left, condition.GetLogicOp(), right);
					}
					else if(left != null)
					{
						return (EvdeFen.Sql.SqlConditionNode)left;
					}
					else if(right != null)
					{
						return (EvdeFen.Sql.SqlConditionNode)right;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return condition;
				}
			}
			else if(node is EvdeFen.Sql.SqlCriteria)
			{
				// A comparison that loses either side is dropped as a whole. For example, with
				// SchemaName filtered, SchemaName = 'x' becomes null.
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
				EvdeFen.Sql.SqlExpression left = Visit(criteria.GetLeft());
				EvdeFen.Sql.SqlExpression right = Visit(criteria.GetRight());
				if(left != criteria.GetLeft() || right != criteria.GetRight())
				{
					if(left != null && right != null)
					{
						return new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), right);
					}
					else
					{
						return null;
					}
				}
				else
				{
					return criteria;
				}
			}

			return base.Visit(node);
		}
	}
}
