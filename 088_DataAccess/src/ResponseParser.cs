namespace DataAccess
{
	using System;
	
	/// <summary> This class represents and parses IMAP response lines.</summary>
	internal sealed class ResponseParser
	{
		/// <summary> Constructs a parser over a given buffer. The outer parenthesis
		/// of the buffer are left in place.</summary>
		/// <param name="buffer">buffer containing a valid IMAP response
		/// </param>
		internal ResponseParser(byte[] buffer) : this(buffer, false)
		{
		}
		
		/// <summary> Constructs a parser over a given buffer with the option to strip outer parenthesis.</summary>
		/// <param name="buffer"> the buffer to be parsed
		/// </param>
		/// <param name="stripParen"> true to strip outer parenthesis, false to
		/// leave them.
		/// </param>
		internal ResponseParser(byte[] buffer, bool stripParen)
		{
			this.imapBuffer = buffer;
			// rparen marks the exclusive end of the readable region; every scan and HasMore stop
			// there instead of at the buffer length.
			rparen = buffer.Length;
			// If there are parenthesis at the beginning and the end
			// of the response, they are discared and not made available
			// to the user
			if (stripParen && rparen > 0)
			{
				if (imapBuffer[0] == LPAREN)
				{
					// Only one leading and one trailing paren are dropped, and each independently,
					// so "(a b" loses just the opening paren.
					index++;
				}
				if (imapBuffer[rparen - 1] == RPAREN)
				{
					rparen--;
				}
			}
		}
		
		/// <summary> Reads the next item of the response.</summary>
		internal byte[] ReadNext()
		{
			return (ReadValue(true));
		}
		
		/// <summary>
		/// Returns the next item as raw bytes and advances index past it and one following space; a
		/// truncated or malformed item yields an empty array and ends parsing.
		/// </summary>
		internal byte[] ReadValue(bool stripQuotes)
		{
			if (!HasMore())
			{
				return (EmptyBytes.EMPTY_BYTE_ARRAY);
			}
			
			try
			{
				// start is taken before leading spaces are skipped, so an unquoted atom preceded
				// by spaces keeps those spaces in its returned bytes.
				int start = index;
				byte next = imapBuffer[index++];
				
				// skip possible spaces at the beginning
				while (next == SP)
				{
					next = imapBuffer[index++];
				}
				
				byte[] ret;
				
				if (next == LBARKET)
				{
					// literal
					// Search next } sequence this may cause problems if the
					// item is not a literal
					int rBarket = indexOf(RBARKET, index);
					// The count is the text between the brace and the closing brace; for
					// "{5}\r\nhello" it reads 5 and the content begins three bytes after the
					// closing brace.
					int count = ImapClient.ParseInt(StringUtil2.asciiToString(imapBuffer, start + 1, rBarket - start - 1));
					// No, we are really reading a litteral, skip the barket and the return
					index = rBarket + 1 + "\r\n".Length + count;
					int end = index;
					
					// Some imap servers don't put a space between a literal and the
					// following parenthesized list. Always check if there are extra
					// spaces and skip them.
					if (index < rparen && imapBuffer[index] == SP)
					{
						index++;
					}
					
					// Only the literal content is returned, without the brace header or the CRLF.
					ret = copyOfRange(rBarket + 1 + "\r\n".Length, end);
				}
				else if (next == QUOTE)
				{
					// Quoted string
					ByteBuilder temp = new ByteBuilder();
					// characters like \" inside the quote are unescaped
					index = UnescapeInto(imapBuffer, index, temp) + 2;
					
					ret = temp.getBytes();
				}
				else if (next == LPAREN)
				{
					// Nested list
					// Find matching paren
					int paren_count = 1;
					while (index < rparen)
					{
						// The switch only tracks nesting; quoted strings and literals are jumped
						// over so parens inside them are not counted.
						char ch = (char) imapBuffer[index++];
						switch (ch)
						{
							case '\"':  // quoted-string
								index = indexOf(QUOTE, index);
								// check if there are any escaped quotes inside
								while (imapBuffer[index - 1] == SLASH)
								{
									if (imapBuffer[index - 1] == SLASH)
									{
										int backslashcount = 1;
										while (imapBuffer[(index - 1) - backslashcount] == SLASH)
											backslashcount++;
										if ((backslashcount % 2) == 0)
											break;
									}
									index = indexOf(QUOTE, index + 1);
								}
								index++;
								break;
							
							case '{':  // literal
								// skip it, we can have matching parenthesis inside
								int rBarket = indexOf(RBARKET, index);
								// Unlike the top-level literal case, index already sits just past
								// the brace here, so the digits run from index to the closing
								// brace.
								int count = ImapClient.ParseInt(StringUtil2.asciiToString(imapBuffer, index, rBarket - index));
								//skip barket, return, and the linefeed
								index = rBarket + 1 + "\r\n".Length + count;
								break;
							
							case '(':  // nested list
								paren_count++;
								break;
							
							case ')':  // end of list, return
								paren_count--;
								break;
						}
						if (paren_count == 0)
						{
							break;
						}
					}
					
					int end = index;
					if (index < rparen && imapBuffer[index] == SP)
					{
						index++;
					}
					
					// The returned list keeps its own outer parens, so the caller can feed it to a
					// new parser with stripParen set.
					ret = copyOfRange(start, end);
				}
				else
				{
					// An atom runs to the next space; when none remains indexOf returns -1, so
					// index becomes 0 and is moved past rparen to mark the end.
					index = indexOf(SP, index) + 1;
					if (index == 0)
					{
						index = rparen + 1;
					}
					
					// With no trailing space, index is rparen + 1 and the copy ends at rparen,
					// taking the whole remainder.
					ret = copyOfRange(start, index - 1);
				}
				return ret;
			}
			catch (System.Exception ex)
			{ // Truncated response
				// Any index error from a malformed or cut-off response ends parsing, so later
				// calls see no more items.
				index = rparen; // skip any leftovers
				return (EmptyBytes.EMPTY_BYTE_ARRAY);
			}
		}
		
		/// <summary> Returns the content of the last quoted string in the response.</summary>
		internal byte[] ReadLastQuoted()
		{
			if (!HasMore())
			{
				return (EmptyBytes.EMPTY_BYTE_ARRAY);
			}
			try
			{
				int end = lastIndexOf(QUOTE);
				int start = lastIndexOf(QUOTE, end - 1);
				// A quote preceded by a backslash is escaped, so the search keeps going back to
				// find the real opening quote.
				while (imapBuffer[start - 1] == SLASH)
				{
					start = lastIndexOf(QUOTE, start - 1);
				}
				return copyOfRange(start + 1, end);
			}
			catch (System.Exception ex)
			{
				return (EmptyBytes.EMPTY_BYTE_ARRAY);
			}
		}
		
		/// <summary> Copies the unescaped content of a quoted string into dest and
		/// returns the position of the closing quote.</summary>
		internal static int UnescapeInto(byte[] buf, int index, ByteBuilder dest)
		{
			for (; index < buf.Length; index++)
			{
				byte b = buf[index];
				if (b == QUOTE)
				{
					break;
				}
				else if (b == SLASH && index < buf.Length - 1)
				{
					index++;
					// add escaped characters unchanged, except for the " itself
					byte nextb = buf[index];
					// A backslash before any other byte is kept, so "\n" stays two bytes; only \"
					// and \\ shrink to one.
					if (nextb != QUOTE && nextb != SLASH)
					{
						dest.appendByte(b);
					}
					b = nextb;
				}
				dest.appendByte(b);
			}
			return index;
		}
		
		/// <summary>
		/// Escapes backslashes and quotes and wraps the result in quotes; with stripOuterQuotes, a
		/// quote or backslash at the first or last position is dropped, so "\"ab\"" becomes
		/// "\"ab\"" without doubled quotes.
		/// </summary>
		internal static string QuoteString(string str, bool stripOuterQuotes)
		{
			TextBuffer2 newString = new TextBuffer2();
			for (int i = 0; i < str.Length; i++)
			{
				char ch = str[i];
				if (ch == SLASH || ch == QUOTE)
				{
					// don't escape outer quotes if present and requested
					if (stripOuterQuotes && (i == 0 || i + 1 == str.Length))
					{
						continue;
					}
					// escape SLASH and QUOTE
					newString.appendChar('\\');
				}
				newString.appendChar(ch);
			}
			return ("\"" + newString.getString() + "\"");
		}
		
		// Return true if there is anything else in the response.
		internal bool HasMore()
		{
			return (index < rparen);
		}
		/// <summary> Internally used method. Saves repeating this:
		/// for (int i = 0 ; i < imapBuffer.length ; i++) if (imapBuffer[i]==val)
		/// return i; return -1;
		/// 
		/// </summary>
		private int indexOf(byte val, int index)
		{
			for (int i = index; i < rparen; i++)
			{
				if (imapBuffer[i] == val)
				{
					return i;
				}
			}
			return (-1);
		}
		
		/// <summary> Internally used method. Saves repeating this:
		/// for (int i=imapBuffer.length-1 ; i>=0 ; i--)
		/// if (imapBuffer[i]==val) return i;
		/// return -1;
		/// 
		/// </summary>
		private int lastIndexOf(byte val)
		{
			return (lastIndexOf(val, rparen - 1));
		}
		
		private int lastIndexOf(byte val, int index)
		{
			for (int i = index; i >= 0; i--)
			{
				if (imapBuffer[i] == val)
				{
					return i;
				}
			}
			return (-1);
		}
		
		private byte[] copyOfRange(int from, int to)
		{
			byte[] ret = new byte[to - from];
			System.Array.Copy(imapBuffer, from, ret, 0, to - from);
			return ret;
		}
		private byte[] imapBuffer;
		private int index;
		private int rparen;
		
		private const byte SP = 32;
		private const byte QUOTE = 34;
		private const byte LPAREN = 40;
		private const byte RPAREN = 41;
		private const byte SLASH = 92;
		private const byte LBARKET = 123;
		private const byte RBARKET = 125;
	}
}
