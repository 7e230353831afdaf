namespace DataAccess
{
	// DataAccess.CrossApply's enumerator stacks use ElementStack the way its other callers use a Java Stack (ElementStack.Generic.cs).
	internal sealed partial class ElementStack<T>
	{
		// "while (!active.n())" pops until the stack is empty: Stack.empty().
		public bool n() => items.Count == 0;
		// FetchNextRow empties both stacks before it pushes the enumerators again: Stack.clear().
		public void f() => items.Clear();
	}
}
