using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>
	/// The script engine's text helpers (ScriptElement splits its methods, FileFeedSource decodes a feed's bytes, SetElement2
	/// the bytes its children printed): 087's ByteCodec (087_SqlFunctions/src/SqlFunctions/ByteCodec.cs), the twin called at
	/// the same places (ScriptBlock, FileFeedSource, SetNode), under the callers' names: f Split, g DecodeString, q GetString.
	/// </summary>
	internal static class StringSplitter
	{
		/// <summary>087's ByteCodec.Split: the parts of a text between any of the delimiter characters, trimmed if asked, empty parts kept if asked.</summary>
		public static string[] f(string text, string delimiters, bool trimIt, bool keepEmpties)
		{
			if (text == null || text.Length == 0)
			{
				return new string[0];
			}
			List<string> parts = new List<string>();
			int start = 0;
			for (int index = 0; index < text.Length; index++)
			{
				if (delimiters.IndexOf(text[index]) < 0)
				{
					continue;
				}
				int first = start;
				int last = index;
				if (trimIt)
				{
					while (first < last && char.IsWhiteSpace(text[first]))
					{
						first++;
					}
					while (first < last && char.IsWhiteSpace(text[last - 1]))
					{
						last--;
					}
				}
				if (first != last || keepEmpties)
				{
					parts.Add(text.Substring(first, last - first));
				}
				start = index + 1;
			}
			if (start < text.Length)
			{
				string rest = text.Substring(start);
				if (trimIt)
				{
					rest = rest.Trim();
				}
				if (rest.Length > 0 || keepEmpties)
				{
					parts.Add(rest);
				}
			}
			return parts.ToArray();
		}

		/// <summary>087's ByteCodec.DecodeString: the UTF-8 text of a range of bytes.</summary>
		public static string g(byte[] buffer, int offset, int length)
		{
			return System.Text.Encoding.UTF8.GetString(buffer, offset, length);
		}

		/// <summary>087's ByteCodec.GetString: the UTF-8 text of bytes.</summary>
		public static string q(byte[] buffer)
		{
			return g(buffer, 0, buffer.Length);
		}
	}
}
