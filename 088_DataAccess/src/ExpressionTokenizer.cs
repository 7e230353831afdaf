/*
 * Splits expression text into tokens one call at a time, keeping the read offset between calls.
 * After NextToken, GetTokenType gives 1 for an operator, 2 for a number, name or parameter, and 3
 * for a quoted literal. Quoted literals are recognised only when flag bit 1 is set. A token ends
 * when a character of another class appears, and that character stays unread for the next call.
 */
using System;

namespace DataAccess
{
	internal sealed class ExpressionTokenizer
	{
		public ExpressionTokenizer(string text, int flags)
		{
			this.text = StringUtil.aB(text);
			this.pos = 0;
			this.tokenType = -1;
			this.flags = flags;
		}

		public bool HasMore()
		{
			return !StringUtil.IsNullOrEmpty(this.text) && this.pos < this.text.Length;
		}

		public string NextToken()
		{
			if (!this.HasMore())
			{
				return null;
			}
			this.tokenType = -1;
			TextBuffer buffer = new TextBuffer();
			// 0 is outside quotes, 1 and 2 are inside single and double quotes, and 3 and 4 mark
			// the character just after a backslash inside those quotes.
			int quoteState = 0;
			for (; this.pos < this.text.Length; this.pos++)
			{
				char c = this.text[this.pos];
				if ((this.flags & 1) != 0)
				{
					if (quoteState == 0)
					{
						if (c == '\'')
						{
							quoteState = 1;
						}
						else if (c == '"')
						{
							quoteState = 2;
						}
						if (quoteState != 0)
						{
							continue;
						}
					}
					else
					{
						// A backslash makes the next character literal, so 'it\'s' yields it's.
						if (c == '\\' && quoteState != 3 && quoteState != 4)
						{
							quoteState = ((quoteState == 1) ? 3 : 4);
							continue;
						}
						if ((quoteState == 1 && c == '\'') || (quoteState == 2 && c == '"'))
						{
							// Steps past the closing quote; the quote characters themselves never
							// go into the token.
							this.pos++;
							if (this.tokenType == -1)
							{
								this.tokenType = 3;
							}
							quoteState = 0;
							return buffer.ToString();
						}
						if (quoteState == 3)
						{
							quoteState = 1;
						}
						if (quoteState == 4)
						{
							quoteState = 2;
						}
						buffer.Append(c);
						continue;
					}
				}
				// Whitespace is skipped and does not by itself end a token.
				if (!char.IsWhiteSpace(c))
				{
					if (char.IsDigit(c) || c == '.' || c == '@')
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 2;
						}
						if (this.tokenType == 2)
						{
							// A leading dot gets a zero in front: ".5" becomes "0.5".
							if (c == '.' && buffer.GetLength() == 0)
							{
								buffer.Append('0');
							}
							buffer.Append(c);
						}
						else if (this.tokenType == 1)
						{
							return buffer.ToString();
						}
					}
					else if (char.IsLetter(c))
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 2;
						}
						if (buffer.GetLength() > 0)
						{
							buffer.Append(c);
						}
						else
						{
							// At the start of a token, the letters true or false in any case are
							// consumed and returned as the numbers "1" or "0", even when more
							// letters follow.
							if (this.MatchesKeyword("true"))
							{
								return "1";
							}
							if (this.MatchesKeyword("false"))
							{
								return "0";
							}
							buffer.Append(c);
						}
					}
					else
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 1;
						}
						if (this.tokenType == 1)
						{
							buffer.Append(c);
							switch (c)
							{
								case '*':
									this.AppendIfNext(buffer, '*');
									break;
								case '<':
									this.AppendIfNext(buffer, '=');
									break;
								case '>':
									this.AppendIfNext(buffer, '=');
									break;
								case '=':
									if (!this.AppendIfNext(buffer, '='))
									{
										if (!this.AppendIfNext(buffer, '~'))
										{
											if (!this.AppendIfNext(buffer, '#'))
											{
												// '=' alone is not an operator; it must begin ==, =~
												// or =#.
												throw new ExpressionException(this.pos + 1, "Unknown operator.");
											}
										}
									}
									break;
								case '!':
									this.AppendIfNext(buffer, '=');
									break;
								case '&':
									this.AppendIfNext(buffer, '&');
									break;
								case '|':
									this.AppendIfNext(buffer, '|');
									break;
							}
							// Moves past the last operator character; AppendIfNext has already
							// moved onto a second one when there was one.
							this.pos++;
							return buffer.ToString();
						}
						if (this.tokenType == 2)
						{
							return buffer.ToString();
						}
					}
				}
			}
			return buffer.ToString();
		}

		public int GetPosition()
		{
			return this.pos;
		}

		public int GetTokenType()
		{
			return this.tokenType;
		}

		private bool MatchesKeyword(string keyword)
		{
			int length = keyword.Length;
			if (this.text.Length >= this.pos + length && StringSlicer.T(this.text, this.pos, this.pos + length).ToLower().Equals(keyword.ToLower()))
			{
				// Consumes the keyword; NextToken returns right after this, so pos is not advanced
				// again.
				this.pos += length;
				return true;
			}
			return false;
		}

		private bool AppendIfNext(TextBuffer buffer, char expected)
		{
			if (this.pos + 1 < this.text.Length && this.text[this.pos + 1] == expected)
			{
				buffer.Append(expected);
				this.pos++;
				return true;
			}
			return false;
		}

		private string text;

		private int pos;

		private int tokenType;

		private int flags;
	}
}
