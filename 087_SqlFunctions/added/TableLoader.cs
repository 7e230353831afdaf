namespace SqlFunctions
{
	/// <summary>
	/// A formatter that a script applies to the values of an attribute: the values and the formatter's
	/// parameters go in, the formatted text comes out. RequestContext.ResolveTable finds one by name.
	/// </summary>
	internal interface TableLoader
	{
		string Evaluate(string[] values, string[] parameters);
	}
}
