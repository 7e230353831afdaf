namespace SqlFunctions
{
	internal partial class StringHelper
	{
		/// <summary>The text from start up to (not including) end (ScaledNumber's name for e).</summary>
		internal static string Slice(string s, int start, int end)
		{
			return e(s, start, end);
		}
	}
}
