using System;

namespace EvdeFen.Sql
{
	/// <summary>087 passes conditions wherever an expression goes (a CASE WHEN operand, a function parameter):
	/// a condition node is an expression that the engine does not fold to one value.</summary>
	public abstract partial class SqlConditionNode : SqlExpression
	{
		public override bool IsEvaluatable()
		{
			return false;
		}

		public override SqlValue Evaluate()
		{
			throw new InvalidOperationException("A condition has no value outside a row: " + this);
		}

		protected override void Copy(SqlExpression obj)
		{
		}
	}
}
