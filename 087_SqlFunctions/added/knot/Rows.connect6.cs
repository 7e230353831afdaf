namespace SqlFunctions
{
	/// <summary>The value at a place of a key row (hx, ItemList's name for it, which the comparisons of two keys and the
	/// cross-apply's child row call on a RowKey): every key row is an expression group, a list of its values.</summary>
	internal partial interface RowKey
	{
		IComparableValue hx(int index);
	}

	internal abstract partial class ExpressionGroup
	{
		public IComparableValue hx(int index)
		{
			return this[index];
		}
	}

	/// <summary>The place in the expression text where the error was found (ExpressionFunction's marker "^" under it).</summary>
	partial class ExpressionException
	{
		public int L()
		{
			return this.GetPosition();
		}
	}
}
