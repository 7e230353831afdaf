namespace SqlFunctions
{
	/// <summary>Text helpers that the Connect driver (087) calls.</summary>
	internal partial class StringHelper
	{
		/// <summary>The characters from start up to (not including) end.</summary>
		internal static string d(string s, int start, int end)
		{
			return s.Substring(start, end - start);
		}

		internal static string d(char[] chars, int start, int end)
		{
			return new string(chars, start, end - start);
		}

	}
}
