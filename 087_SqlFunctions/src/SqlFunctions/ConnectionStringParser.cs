/*
 * Reads a connection string one key/value pair per ParseNextPair call; position carries progress
 * between calls, and callers loop until null comes back. In each IdentifierParts, CatalogName
 * holds the trimmed key, SchemaName holds the gI form of it that gets validated, and TableName
 * holds the value. A character-by-character state machine handles quoting: a doubled quote escapes
 * a quote inside a quoted value, and "==" escapes '=' inside a key. Syntax errors raise
 * ConnectionStringException with the index of the offending character.
 */
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Splits a connection string into key/value pairs.
	/// </summary>
	internal class ConnectionStringParser
	{
		private string text;
		/// <summary>
		/// Index of the next unread character; it persists across calls.
		/// </summary>
		private int position;
		private TextBuilder buffer;
		/// <summary>
		/// When true, a key without '=' is accepted and gets a null value.
		/// </summary>
		private bool allowNoValueKeys;
		private bool allowBraces;
		/// <summary>
		/// Read on every character, so SetSeparator takes effect from the next ParseNextPair call.
		/// </summary>
		private char separator	= ';';

		public ConnectionStringParser( string connect)
		{
			if (connect == null) throw ErrorFactory2.d("ConnectionStringException", "The connection string is invalid.", Array.Empty<object>());
			text = connect;
			position = 0;
			buffer = new TextBuilder();
		}

		public void SetAllowNoValueKeys(bool pBool)
		{
			allowNoValueKeys = pBool;
		}
		public void SetSeparator(char pC)
		{
			separator = pC;
		}

		public IdentifierParts ParseNextPair()
		{
			// Returning null at the end of the text is how callers detect completion. Trailing
			// whitespace after the last separator still yields one pair with nothing set, for
			// example for "a=1; ".
			if (!(position < text.Length)) return null;

			IdentifierParts pair = new IdentifierParts();

			buffer.n(0);
			int state = StateStart;
			int len = text.Length;
			bool done = false;

			char c	= '\x0000';
			for (; position < len; position++)
			{
				c	= text[position];
				switch (state)
				{
					// Leading separators and whitespace are skipped. A NUL switches to a state
					// that allows only further NULs and whitespace.
					case StateStart:
					{
						if (separator == c)
						{
							;
						}
						else if (Char.IsWhiteSpace(c))
						{
							;
						}
						else if (c == '\x0000')
						{
							state = StateTrailingNull;
						}
						else if ('=' != c)
						{
							state = StateKey;
							buffer.oS(c);
						}
						else
						{
							state = StateEquals;
						}
						break;
					}
					case StateKey:
					{
						// A doubled '=' comes back here from StateEquals with '=' already
						// appended, so "a==b=1" gives key "a=b" and value "1".
						if ('=' == c)
						{
							state = StateEquals;
						}
						else if (allowNoValueKeys && separator == c)
						{
							state = StateKeyOnly;
							pair.CatalogName = TrimKey(buffer);
							pair.SchemaName = StringUtil2.gI(pair.CatalogName);
						}
						else
						{
							buffer.oS(c);
						}
						break;
					}
					// The character after '=' is not consumed here. Once the state becomes
					// StateValueStart, the block after the switch reads that character as the
					// first value character. Example: in "k=v", 'v' arrives here, key "k" is
					// validated, and the block below starts the unquoted value "v".
					case StateEquals:
					{
						if ('=' == c)
						{
							state = StateKey;
							buffer.oS(('='));
						}
						else
						{
							pair.CatalogName = TrimKey(buffer);
							pair.SchemaName = StringUtil2.gI(pair.CatalogName);
							if (pair.SchemaName == null || pair.SchemaName.Length == 0) throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
							if (!IsValidKey(pair.SchemaName, separator)) throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string key name [{0}]", new object[] { pair.SchemaName });
							buffer.n(0);
							state = StateValueStart;
						}
						break;
					}
					// Inside quotes, every character other than the closing quote or NUL is kept,
					// including separators and whitespace; 'it''s' yields it's.
					case StateDoubleQuoted:
					{
						if ('"' == c)
						{
							state = StateDoubleQuoteEnd;
						}
						else if (c == '\x0000')
						{
							throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
						}
						else
						{
							buffer.oS(c);
						}
						break;
					}
					case StateDoubleQuoteEnd:
					{
						if ('"' == c)
						{
							state = StateDoubleQuoted;
							buffer.oS(('"'));
						}
						else
						{
							// Quoted values are not trimmed. StateQuotedValueEnd then checks this
							// same character below and allows only whitespace, the separator or
							// NUL after the closing quote, so 'a'x raises an error.
							pair.TableName = TrimValue(buffer, false);
							state = StateQuotedValueEnd;
						}
						break;
					}
					case StateSingleQuoted:
					{
						if ('\'' == c)
						{
							state = StateSingleQuoteEnd;
						}
						else if (c == '\x0000')
						{
							throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
						}
						else
						{
							buffer.oS(c);
						}
						break;
					}
					case StateSingleQuoteEnd:
					{
						if ('\'' == c)
						{
							state = StateSingleQuoted;
							buffer.oS(('\''));
						}
						else
						{
							pair.TableName = TrimValue(buffer, false);
							state = StateQuotedValueEnd;
						}
						break;
					}
					case StateBraced:
					{
						if ('}' == c)
						{
							state = StateBraceEnd;
						}
						else if (c == '\x0000')
						{
							throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
						}
						else
						{
							buffer.oS(c);
						}
						break;
					}
					case StateClosingBrace:
					{
						if ('}' == c)
						{
							state = StateBraced;
						}
						else
						{
							buffer.oS(('}'));
							state = StateUnquotedValue;
						}
						break;
					}
					case StateBraceEnd:
					{
						if ('}' == c)
						{
							state = StateBraced;
							buffer.oS(('}'));
						}
						else
						{
							pair.TableName = TrimValue(buffer, false);
							state = StateQuotedValueEnd;
						}
						break;
					}
					case StateTrailingNull:
					{
						if (c == '\x0000' || Char.IsWhiteSpace(c))
						{
							;
						}
						else
						{
							throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
						}
						break;
					}
					// Value states do no work in the switch. The block after it handles them,
					// which lets the transition out of StateEquals reuse the current character.
					case StateValueStart:
					case StateUnquotedValue:
					case StateQuotedValueEnd:
					{
						break;
					}
					default:
					{
						throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
					}
				}

				// An unquoted value runs up to the next separator, and quote characters inside it
				// are plain text.
				if (state == StateUnquotedValue)
				{
					if (separator == c)
					{
						done = true;
					}
					else
					{
						buffer.oS(c);
					}
				}
				else if (state == StateValueStart)
				{
					// The first value character decides the form of the value. Whitespace is not
					// skipped here, so in "a= 'x'" the space starts an unquoted value, the quotes
					// become text, and the trailing quote is rejected after the loop.
					if ('\'' == c)
					{
						state = StateSingleQuoted;
					}
					else if ('"' == c)
					{
						state = StateDoubleQuoted;
					}
					else if (allowBraces && '{' == c)
					{
						state = StateBraced;
					}
					else if (allowBraces && '}' == c)
					{
						state = StateClosingBrace;
					}
					else if (separator == c)
					{
						// A separator or NUL straight after '=' ends the pair with no value
						// assigned.
						done = true;
					}
					else if (c == '\x0000')
					{
						done = true;
					}
					else
					{
						state = StateUnquotedValue;
						buffer.oS(c);
					}
				}
				else if (state == StateQuotedValueEnd || state == StateKeyOnly)
				{
					if (!Char.IsWhiteSpace(c))
					{
						if (separator == c)
						{
							done = true;
						}
						else if (c == '\x0000')
						{
							state = StateTrailingNull;
						}
						else throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
					}
				}

				// Because break skips the for-increment, position stays on the separator; the step
				// after the final switch moves past it.
				if (done) break;
			}

			// Resolves the state the loop ended in, whether it stopped at a separator or at the
			// end of the text.
			switch (state)
			{

				// End of text inside a key gives a key-only pair when that is allowed, and an
				// error otherwise; for example, "a" fails by default.
				case StateKey:
				{
					if (allowNoValueKeys)
					{
						pair.CatalogName = TrimKey(buffer);
						pair.SchemaName = StringUtil2.gI(pair.CatalogName);
						pair.TableName = null;
					}
					else
					{
						throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
					}
					break;
				}
				// An unclosed quote, such as a='x, is an error.
				case StateDoubleQuoted:
				case StateSingleQuoted:
				case StateBraced:
				{
					throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
				}
				// Text ending right after '=' yields the key with TableName unassigned. Only
				// emptiness of the name is checked here, not IsValidKey.
				case StateEquals:
				{
					pair.CatalogName = TrimKey(buffer);
					pair.SchemaName = StringUtil2.gI(pair.CatalogName);
					if (pair.SchemaName == null || pair.SchemaName.Length == 0)
					{
						throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
					}
					break;
				}
				// Unquoted values are trimmed at both ends, and one that ends in a quote character
				// is rejected; for example, a=x' fails.
				case StateUnquotedValue:
				{
					pair.TableName = TrimValue(buffer, true);
					char lastChar	= pair.TableName.Length > 0 ? pair.TableName[pair.TableName.Length - 1] : '\x0000';
					if ('\'' == lastChar || '"' == lastChar)
					{
						throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
					}
					break;
				}
				case StateDoubleQuoteEnd:
				case StateSingleQuoteEnd:
				case StateQuotedValueEnd:
				case StateBraceEnd:
				{
					pair.TableName = TrimValue(buffer, false);
					break;
				}
				case StateKeyOnly:
				{
					pair.TableName = null;
					break;
				}
				case StateStart:
				case StateValueStart:
				case StateTrailingNull:
				{
					break;
				}
				default:
				{
					throw ErrorFactory2.d("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
				}
			}

			// Steps past the separator that ended the pair so that the next call starts at the
			// following key. At the end of the text, position does not move.
			if (separator == c && position < text.Length) position++;
			return pair;
		}

		/// <summary>
		/// Only the end is trimmed, because StateStart skips leading whitespace before anything
		/// reaches the buffer.
		/// </summary>
		private static string TrimKey(TextBuilder pBuf)
		{
			int s	= pBuf.P();
			for (; 0 < s && Char.IsWhiteSpace(pBuf.L(s - 1)); s--)
			{
				;
			}
			return StringHelper.d(pBuf, 0, s);
		}

		/// <summary>
		/// With pHead false nothing is trimmed, so spaces inside quoted values survive; with pHead
		/// true both ends are trimmed.
		/// </summary>
		private static string TrimValue(TextBuilder pBuf, bool pHead)
		{
			int e	= pBuf.P();
			int s	= 0;
			if (pHead)
			{
				for (; s < e && Char.IsWhiteSpace(pBuf.L(s)); s++)
				{
					;
				}
				for (; s < e && Char.IsWhiteSpace(pBuf.L(e - 1)); e--)
				{
					;
				}
			}

			return StringHelper.d(pBuf, s, e);
		}

		/// <summary>
		/// Rejects keys that start with the separator or with whitespace, or that contain NUL.
		/// </summary>
		private static bool IsValidKey(string pKey, char pC)
		{
			return pKey != null && 0 < pKey.Length && pC != pKey[0] && !Char.IsWhiteSpace(pKey[0]) && -1 == pKey.IndexOf('\x0000');
		}

		private const int StateStart					= 1;
		private const int StateKey						= 2;
		private const int StateEquals					= 3;
		private const int StateValueStart				= 4;
		private const int StateUnquotedValue			= 5;
		private const int StateDoubleQuoted				= 6;
		private const int StateDoubleQuoteEnd			= 7;
		private const int StateSingleQuoted				= 8;
		private const int StateSingleQuoteEnd			= 9;
		private const int StateQuotedValueEnd			= 10;
		private const int StateTrailingNull				= 11;
		private const int StateKeyOnly					= 12;
		private const int StateBraced					= 13;
		private const int StateBraceEnd					= 14;
		private const int StateClosingBrace				= 15;
	}
}
