namespace SqlFunctions
{
	internal partial class StringHelper
	{
		/// <summary>The text from start up to (not including) end (ScaledNumber's name for e).</summary>
		internal static string Slice(string s, int start, int end)
		{
			return e(s, start, end);
		}

		/// <summary>The same of the text that a builder holds (the JSON reader's path buffers).</summary>
		internal static string Substring(TextBuilder s, int start, int end) { return d(s, start, end); }

		internal static string Substring(TextBuilder s, int start) { return Substring(s.ToString(), start); }

		/// <summary>The parts of a text between the separators (a header's words, a path's steps, a list of methods).</summary>
		internal static string[] j(string s, string separator)
		{
			return s.Split(separator);
		}
	}
}
