/*
 * Represents an AND or OR condition, folding tri-state results with JoinOf for AND and MeetOf for
 * OR. During Bind it precomputes a result when the items from N() and C() are both present. It
 * also does so when the single present item decides the outcome alone. A join, when one is given,
 * makes the node visible and supplies its alias.
 */
#region Imports

using System;
using EvdeFen.Sql;

#endregion

namespace ODataProvider
{
	internal class LogicalConditionNode : ConditionNode, IRowNode, IValueSink
	{
		private SqlLogicalOperator logicalOperator;
		bool empty;
		private SqlJoin join;

		public LogicalConditionNode(SqlCondition condition, IRowNode owner, SqlJoin sqlJoin, bool forceEmpty) : base("LOGICAL", owner, condition)
		{
			logicalOperator = condition.GetLogicOp();
			join = sqlJoin;
			empty = forceEmpty;
		}

		#region Properties

		public override SqlJoin GetJoin()
		{
			return join;
		}

		public SqlLogicalOperator GetLogicalOperator()
		{
			return logicalOperator;
		}

		#endregion

		#region computeValue()

		public override void Bind(IQueryContext context)
		{
			base.Bind(context);

			IRowValue pgLeft = N().GetItem();
			IRowValue pgRight = C().GetItem();

			if (pgLeft != null || pgRight != null)
			{
				if (pgLeft != null && pgRight != null)
				{
					AddItem(Combine(pgLeft, pgRight));
				}
				else
				{
					IRowValue pg = (pgLeft != null) ? pgLeft : pgRight;

					// With one item missing, only a false AND operand or a true OR operand fixes
					// the result; otherwise no item is added.
					if ((GetLogicalOperator() == SqlLogicalOperator.And && pg.Equals(TriState.FalseValue)) ||
					    (GetLogicalOperator() == SqlLogicalOperator.Or && pg.Equals(TriState.TrueValue)))
					{
						AddItem(pg);
					}
				}
			}
		}

		protected override IRowValue Combine(IRowValue left, IRowValue right)
		{
			if (GetLogicalOperator() == SqlLogicalOperator.And)
			{
				return TriState.JoinOf(left, right);
			}

			if (GetLogicalOperator() == SqlLogicalOperator.Or)
			{
				return TriState.MeetOf(left, right);
			}

			// Any other operator is reported through Assertions and yields UnknownValue.
			Assertions.ReportFailure(false, "Not expected logical operator " + logicalOperator);

			return TriState.UnknownValue;
		}

		protected override IRowValue Merge(IRowValue left, IRowValue right)
		{
			return Combine(left, right);
		}

		#endregion

		#region implement IRowNode

		public override bool IsEmpty()
		{
			// forceEmpty from the constructor marks the node empty regardless of the base.
			return base.IsEmpty() || empty;
		}

		public override bool IsRoot()
		{
			return true;
		}

		public override bool IsVisible()
		{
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
	}
}
