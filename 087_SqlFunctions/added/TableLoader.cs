namespace SqlFunctions
{
	/// <summary>
	/// A formatter or function that scripts call by name: it turns the attribute values and the
	/// parameters into a text. The formatter bases and the formatters that stand alone name their own
	/// method; each maps Evaluate to it in one line.
	/// </summary>
	internal interface TableLoader
	{
		string Evaluate(string[] values, string[] parameters);
	}
}
