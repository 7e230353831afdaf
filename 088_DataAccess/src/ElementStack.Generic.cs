using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>
	/// A last-in first-out stack (the scopes of CrossApplyRewriter, the CTE recursion checker's states, JsonSchemaParser's
	/// schema frames), under the short names its callers use the way they use a Java Stack: o pushes, J pops the top and
	/// gives it, k gives the top without taking it, w the count, q the item at an index counted from the bottom
	/// (CrossApplyRewriter reads q(0) as the one scope when the count is 1). Popping or peeking an empty stack throws.
	/// </summary>
	internal sealed partial class ElementStack<T>
	{
		private readonly List<T> items = new List<T>();

		public void o(T item) { items.Add(item); }

		public T J()
		{
			T top = k();
			items.RemoveAt(items.Count - 1);
			return top;
		}

		public T k()
		{
			if (items.Count == 0)
			{
				throw new System.InvalidOperationException("The stack is empty.");
			}
			return items[items.Count - 1];
		}

		public int w() { return items.Count; }

		public T q(int index) { return items[index]; }
	}
}
