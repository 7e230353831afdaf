/*
 * Base of the SQL function classes. Subclasses implement Invoke, and Evaluate merges two argument
 * arrays into one array for it, with the items of first placed before those of second. A null or
 * empty first array is skipped.
 */
namespace SqlFunctions
{
	internal abstract class FunctionBase
	{
		public abstract string Invoke(string[] args);

		public string Evaluate(string[] first, string[] second)
		{
			ItemList<string> items = new ItemList<string>();
			if (first != null && first.Length != 0)
			{
				foreach (string item in first)
				{
					items.Add(item);
				}
			}
			if (second.Length != 0)
			{
				foreach (string item in second)
				{
					items.Add(item);
				}
			}
			string[] values = (string[])items.f(typeof(string));
			return this.Invoke(values);
		}
	}
}
