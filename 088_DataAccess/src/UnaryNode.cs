/*
 * Applies negation (11), logical not (12) or bitwise complement (13) to one evaluated operand, and
 * returns "#Error!" when no case fits.
 */
namespace DataAccess
{
	internal sealed class UnaryNode : Expression
	{
		public UnaryNode(int op, Expression operand, int flags) : base(flags)
		{
			this.op = op;
			this.operand = operand;
		}

		protected internal override object Evaluate(string[] values)
		{
			object value = this.operand.Evaluate(values);
			if (Expression.IsNumber(value))
			{
				double number = Expression.ToNumber(value);
				switch (this.op)
				{
					case 11:
						return 0.0 - number;
					case 12:
						// Not treats values above zero as true and yields int 1 or 0: !0.5 is 0,
						// and !-2 is 1.
						return (number > 0.0) ? 0 : 1;
					case 13:
						// Complements the truncated int: ~5 gives -6, and ~2.7 gives -3.
						return ~(int)number;
				}
			}
			else if (this.op == 12 && this.IsStringMode() && value != null)
			{
				// In string mode, ! also accepts the texts true and false and returns a bool.
				if (StringUtil.IL((string)value, "true"))
				{
					return false;
				}
				else if (StringUtil.IL((string)value, "false"))
				{
					return true;
				}
			}
			return "#Error!";
		}

		public override int GetPosition()
		{
			return this.operand.GetPosition();
		}

		private int op;

		private Expression operand;
	}
}
