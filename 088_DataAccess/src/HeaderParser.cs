/*
 * Splits a header value into comma- or semicolon-separated entries, each a bare token or a name
 * followed by a token in angle brackets. The parser keeps its cursor and state between MoveNext
 * calls. ReplaceEntries drops the entries tagged with a port and appends freshly parsed ones for
 * that port. JoinValues writes one port's entries back out, joined by ", ".
 */
using System;
using System.Data.CData.Shared;
namespace DataAccess
{
	internal sealed class HeaderParser
	{
		public static void ReplaceEntries(ObjectList3 entries, string header, int port)
		{
			// Walking backward keeps the indexes still to visit valid while entries are removed.
			for (int index = entries.Count - 1; index >= 0; index--)
			{
				if (((NamedAddress) entries[index]).GetPort() == port)
				{
					entries.RemoveAt(index);
				}
			}
			HeaderParser parser = new HeaderParser(header);
			while (parser.MoveNext())
			{
				entries.Add(new NamedAddress(parser.GetName(), parser.GetToken(), "", port));
			}
		}
		
		public static string JoinValues(ObjectList3 entries, int port)
		{
			TextBuffer2 text = new TextBuffer2();
			for (int index = 0; index < entries.Count; index++)
			{
				NamedAddress address = (NamedAddress) entries[index];
				if (address.GetPort() == port)
				{
					if (text.a() != 0)
					{
						text.Py(", ");
					}
					text.Py(address.Format());
				}
			}
			return text.S();
		}
		
		private int state;
		private int position;
		private int length;
		private char[] chars;
		private string token = "";
		private string name = "";
		
		internal HeaderParser(string header)
		{
			this.chars = header.ToCharArray();
			length = this.chars.Length;
		}
		
		/// <summary>
		/// State 0 skips separators, state 1 reads a token or a name, and state 2 reads the token
		/// after '&lt;'. Whitespace never moves end, so spaces around an entry are trimmed. For
		/// "\"Bob\" &lt;x&gt;, &lt;y&gt;" the first call yields name "Bob" and token "x", the
		/// second yields token "y" with an empty name, and the third returns false.
		/// </summary>
		public bool MoveNext()
		{
			if (position == length)
			{
				return false;
			}
			name = token = "";
			int start = position;
			int end = position;
			bool quoted = false;
			while (position < length)
			{
				char ch = this.chars[position++];
				if (!char.IsWhiteSpace(ch))
				{
					if (state == 0)
					{
						if (ch == ',' || ch == ';')
						{
							continue;
						}
						start = position - 1;
						state = 1;
					}
					if (state == 1)
					{
						if (ch == '<' && end > start && !quoted)
						{
							if (chars[start] == '"')
							{
								start++;
							}
							if (chars[end - 1] == '"')
							{
								end--;
							}
							name = new string(chars, start, end - start);
							start = position - 1;
							state = 2;
						}
						else if (!char.IsWhiteSpace(ch))
						{
							if (ch == '"')
							{
								quoted = !quoted;
							}
							// Quotes protect only ','; a ';' ends the entry even inside them. A
							// backslash inside quotes skips the next character, so an escaped
							// quote does not toggle quoted.
							if ((!quoted && ch == ',') || ch == ';')
							{
								if (chars[start] == '<')
								{
									start++;
								}
								if (chars[end - 1] == '>')
								{
									end--;
								}
								token = new string(chars, start, end - start);
								state = 0;
								return true;
							}
							else if (ch == '\\' & quoted && position < length)
							{
								position++;
							}
						}
						end = position;
					}
					else if (state == 2)
					{
						if (!char.IsWhiteSpace(ch))
						{
							if (ch == ',' || ch == ';')
							{
								if (chars[start] == '<')
								{
									start++;
								}
								if (chars[end - 1] == '>')
								{
									end--;
								}
								token = new string(chars, start, end - start);
								state = 0;
								return true;
							}
						}
						end = position;
					}
				}
			}
			// When the input runs out, any pending text becomes the token after one leading '<'
			// and one trailing '>' are stripped.
			if (start != end)
			{
				if (chars[start] == '<')
				{
					start++;
				}
				if (chars[end - 1] == '>')
				{
					end--;
				}
				token = new string(chars, start, end - start);
			}
			return !(start == end);
		}
		
		public string GetToken()
		{
			return token;
		}
		
		public string GetName()
		{
			return name;
		}
	}
}
