namespace SqlFunctions
{
	// For the callers that each member names, with its twins.
	public static partial class StringUtil2
	{
		/// <summary>A result column's or criteria's name trimmed when trim is set (QueryResultSet's column map, before the
		/// name is parsed as an item name; SqlFunctions.VirtualDataAccess.cs's resolved left name): 090's readable twin BaseResultSet calls
		/// StringUtil2.Normalize(name, true) at the same step, which trims.</summary>
		public static string cR(string text, bool trim) { return trim ? TrimText(text) : text; }
	}
}
