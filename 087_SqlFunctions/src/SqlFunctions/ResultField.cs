namespace SqlFunctions
{
	/// <summary>A field of a ResultSection (SqlFunctions.ResultTables.cs), which keeps them in a list; no caller reads a member of one.</summary>
	internal sealed class ResultField
	{
	}
}
