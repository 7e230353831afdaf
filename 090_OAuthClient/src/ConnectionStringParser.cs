/*
 * Splits a connection string into key/value pairs, one pair per ReadNextPair call, using a
 * character-by-character state machine whose position persists between calls. Keys may contain '='
 * written as "==". Values may be bare, single- or double-quoted with the quote doubled to escape
 * it, or braced when allowBraces is set. Each call fills a ConnectionDescriptor: Name gets the
 * right-trimmed key, Value its NormalizeKey form, and Kind the value text. Malformed input raises
 * ConnectionStringException with the index reached, and ReadNextPair returns null once the text is
 * used up.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal class ConnectionStringParser
	{
		private string text;
		/// <summary>
		/// Index of the next character to read; it survives between calls, so each call resumes
		/// after the previous pair's separator.
		/// </summary>
		private int position;
		private TextBuilder2 buffer;
		/// <summary>
		/// When true, a key with no '=' is accepted and returned with a null Kind.
		/// </summary>
		private bool allowBareValues = false;
		private bool allowBraces = false;
		private char separator = ';';
		public ConnectionStringParser(string a)
		{
			if (a == null)
			{
				throw ErrorFactory.Create("ConnectionStringException", "The connection string is invalid.", System.Array.Empty<object>());
			}
			text = a;
			position = 0;
			buffer = new TextBuilder2();
		}
		public void SetAllowBareValues(bool a)
		{
			allowBareValues = a;
		}
		public void SetSeparator(char a)
		{
			separator = a;
		}
		/// <summary>
		/// Example: for "User=a;Pwd='x''y'" the first call returns key User with value a and leaves
		/// position after the ';'. The second call returns Pwd with value x'y, and a third call
		/// returns null.
		/// </summary>
		public ConnectionDescriptor ReadNextPair()
		{
			if (position >= text.Length)
			{
				return null;
			}
			ConnectionDescriptor a = new ConnectionDescriptor();
			buffer.SetLength(0);
			// State codes: 1 before a key, 2 in a key, 3 just after '=', 4 at value start, 5 in a
			// bare value, 6/7 inside or just after a double quote, 8/9 the same for single quotes,
			// 13/14 inside or just after a closing brace, 15 after a leading '}', 10 after a
			// quoted value, 11 after a NUL character, 12 after a bare key.
			int b = 1;
			int d = text.Length;
			char e = '\0';
			while (position < d)
			{
				e = text[position];
				switch (b)
				{
				case 1:
					if (separator == e || char.IsWhiteSpace(e))
					{
						break;
					}
					// A NUL character ends the meaningful text; state 11 then accepts only further
					// NUL or whitespace.
					if (e == 0)
					{
						b = 11;
						break;
					}
					if ('=' != e)
					{
						b = 2;
						buffer.Append(e);
					}
					else
					{
						b = 3;
					}
					break;
				case 2:
					if ('=' == e)
					{
						b = 3;
						break;
					}
					if (allowBareValues && separator == e)
					{
						b = 12;
						a.Name = TrimKey(buffer);
						a.Value = StringUtil2.NormalizeKey(a.Name);
						break;
					}
					buffer.Append(e);
					break;
				case 3:
					if ('=' == e)
					{
						// A second '=' right after the first is an escaped '=' belonging to the
						// key, so "a==b=c" yields key a=b and value c.
						b = 2;
						buffer.Append('=');
						break;
					}
					// Any other character ends the key; it is not consumed here but is examined by
					// the state 4 block after the switch, which decides how the value starts.
					a.Name = TrimKey(buffer);
					a.Value = StringUtil2.NormalizeKey(a.Name);
					if (a.Value == null || a.Value.Length == 0)
					{
						throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
							position
						});
					}
					if (!IsValidKey(a.Value, separator))
					{
						throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string key name [{0}]", new[]{
							a.Value
						});
					}
					buffer.SetLength(0);
					b = 4;
					break;
				case 4:
				case 5:
				case 10:
					break;
				case 6:
					if ('"' == e)
					{
						b = 7;
					}
					else
					{
						if (e == 0)
						{
							throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
								position
							});
						}
						buffer.Append(e);
					}
					break;
				case 7:
					// A doubled quote is a literal quote; any other character closes the value,
					// which is kept untrimmed so its spaces survive.
					if ('"' == e)
					{
						b = 6;
						buffer.Append(e);
					}
					else
					{
						a.Kind = TrimValue(buffer, false);
						b = 10;
					}
					break;
				case 8:
					if ('\'' == e)
					{
						b = 9;
					}
					else
					{
						if (e == 0)
						{
							throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
								position
							});
						}
						buffer.Append(e);
					}
					break;
				case 9:
					if ('\'' == e)
					{
						b = 8;
						buffer.Append(e);
					}
					else
					{
						a.Kind = TrimValue(buffer, false);
						b = 10;
					}
					break;
				case 13:
					if ('}' == e)
					{
						b = 14;
					}
					else
					{
						if (e == 0)
						{
							throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
								position
							});
						}
						buffer.Append(e);
					}
					break;
				case 15:
					// A value starting with "}}" enters the braced state; a single '}' becomes the
					// first character of a bare value.
					if ('}' == e)
					{
						b = 13;
					}
					else
					{
						buffer.Append('}');
						b = 5;
					}
					break;
				case 14:
					if ('}' == e)
					{
						b = 13;
						buffer.Append(e);
					}
					else
					{
						a.Kind = TrimValue(buffer, false);
						b = 10;
					}
					break;
				case 11:
					if (e != 0 && !char.IsWhiteSpace(e))
					{
						throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
							position
						});
					}
					break;
				default:
					throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
						position
					});
				}
				// States 4, 5, 10 and 12 are handled after the switch so that the character
				// causing a transition into them is examined in the same pass; breaking out here
				// leaves position on the separator.
				if (b == 5)
				{
					if (separator == e)
					{
						break;
					}
					buffer.Append(e);
				}
				else if (b == 4)
				{
					if ('\'' == e)
					{
						b = 8;
					}
					else if ('"' == e)
					{
						b = 6;
					}
					else if (allowBraces && '{' == e)
					{
						b = 13;
					}
					else if (allowBraces && '}' == e)
					{
						b = 15;
					}
					else
					{
						// An immediate separator or NUL leaves the value unset, so "a=;" returns
						// key a with no Kind.
						if (separator == e || e == 0)
						{
							break;
						}
						b = 5;
						buffer.Append(e);
					}
				}
				else if (b == 10 || b == 12)
				{
					// After a quoted value only whitespace may come before the separator; "a='x'y"
					// throws at the y.
					if (!char.IsWhiteSpace(e))
					{
						if (separator == e)
						{
							break;
						}
						if (e == 0)
						{
							b = 11;
						}
						else
						{
							throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
								position
							});
						}
					}
				}
				position++;
			}
			// End of text: finish the state reached, rejecting unterminated quotes or braces.
			switch (b)
			{
			case 2:
				if (allowBareValues)
				{
					a.Name = TrimKey(buffer);
					a.Value = StringUtil2.NormalizeKey(a.Name);
					a.Kind = null;
				}
				else
				{
					throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
						position
					});
				}
				break;
			case 3:
				a.Name = TrimKey(buffer);
				a.Value = StringUtil2.NormalizeKey(a.Name);
				if (a.Value == null || a.Value.Length == 0)
				{
					throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
						position
					});
				}
				break;
			case 5:
				a.Kind = TrimValue(buffer, true);
				// A bare value ending in a quote, such as abc", is rejected as an unbalanced
				// quote.
				if (a.Kind.Length > 0)
				{
					char i = a.Kind[a.Kind.Length - 1];
					if ('\'' == i || '"' == i)
					{
						throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
							position
						});
					}
				}
				break;
			case 6:
			case 8:
			case 13:
				throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
					position
				});
			case 7:
			case 9:
			case 10:
			case 14:
				a.Kind = TrimValue(buffer, false);
				break;
			case 12:
				a.Kind = null;
				break;
			default:
				throw ErrorFactory.Create("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[]{
					position
				});
			// A remainder of only separators or whitespace returns a descriptor with nothing set;
			// a key ending right after '=' returns with no value.
			case 1:
			case 4:
			case 11:
				break;
			}
			// The loop stops on the separator without advancing, so step past it here and the next
			// call starts on the following pair.
			if (separator == e && position < text.Length)
			{
				position++;
			}
			return a;
		}
		/// <summary>
		/// Leading whitespace was already skipped in state 1, so only trailing whitespace is
		/// removed.
		/// </summary>
		private static string TrimKey(TextBuilder2 a)
		{
			int b = a.GetLength();
			for (; 0 < b && char.IsWhiteSpace(a.CharAt(b - 1)); b--)
			{
			}
			return StringHelper.Substring(a, 0, b);
		}
		/// <summary>
		/// With b false (quoted values), the buffer is returned whole; with b true, whitespace at
		/// both ends is dropped.
		/// </summary>
		private static string TrimValue(TextBuilder2 a, bool b)
		{
			int d = a.GetLength();
			int e = 0;
			if (b)
			{
				for (; e < d && char.IsWhiteSpace(a.CharAt(e)); e++)
				{
				}
				for (; e < d && char.IsWhiteSpace(a.CharAt(d - 1)); d--)
				{
				}
			}
			return StringHelper.Substring(a, e, d);
		}
		private static bool IsValidKey(string a, char b)
		{
			// A key must be non-empty, must not begin with the separator or whitespace, and must
			// not contain NUL.
			return a != null && 0 < a.Length && b != a[0] && !char.IsWhiteSpace(a[0]) && -1 == a.IndexOf('\u0000');
		}
	}
}
