using System;

namespace EvdeFen.Sql
{
	/// <summary>087 passes conditions wherever an expression goes (a CASE WHEN operand, a function parameter):
	/// a condition node is an expression that the engine does not fold to one value.</summary>
	public abstract partial class SqlConditionNode : SqlConditionExpression
	{
	}

	/// <summary>The expression side of a condition node. Clone reaches the node's own Clone.</summary>
	public abstract class SqlConditionExpression : SqlExpression
	{
		public override bool IsEvaluatable()
		{
			return false;
		}

		public override SqlValue Evaluate()
		{
			throw new InvalidOperationException("A condition has no value outside a row: " + this);
		}

		public override object Clone()
		{
			return ((SqlConditionNode)this).Clone();
		}

		protected override void Copy(SqlExpression obj)
		{
		}
	}
}
