/*
 * Leaf node for a quoted literal; it evaluates to the stored text unchanged, and its position is
 * the tokenizer offset just after the literal.
 */
namespace DataAccess
{
	internal sealed class StringNode : Expression
	{
		public StringNode(int position, string value, int flags) : base(flags)
		{
			this.Position = position;
			this.value = value;
		}

		protected internal override object Evaluate(string[] values)
		{
			return this.value;
		}

		public override int GetPosition()
		{
			return this.Position;
		}

		internal int Position;

		private string value;
	}
}
