using System;
using MelmeTro;

namespace OAuthClient
{

	/// <summary>
	/// TextBuilder is a simple wrapper class on a string builder.
	/// </summary>

	internal partial class TextBuilder
	{

		private TextBuilder2 builder;

		/// <summary>
		/// Create empty TextBuilder.
		/// </summary>
		public TextBuilder()
		{
			builder = new TextBuilder2();
		}

		/// <summary>
		/// Set the contents of the TextBuilder.
		/// </summary>
		public void SetText(String text)
		{
			builder.t(0);
			if (!StringUtil2.Tk(text))
			{
				builder.nwd(text);
			}
		}

		/// <summary>
		/// Set the contents of the TextBuilder.
		/// </summary>
		public void CopyFrom(TextBuilder other)
		{
			SetText(other.GetText());
		}

		/// <summary>
		/// Clear the contents of the TextBuilder.
		/// </summary>
		public void Clear()
		{
			builder.t(0);
		}

		/// <summary>
		/// Get the contents of the TextBuilder.
		/// </summary>
		/// <returns> String containing the TextBuilder contents. </returns>
		public String GetText()
		{
			return builder.ToString();
		}

		/// <summary>
		/// </summary>
		/// <returns> Integer containing the numeric value of
		/// the TextBuilder contents. If the contents cannot
		/// be converted into an integer, 0 is returned. </returns>
		public int ParseInt()
		{
			return StringUtil2.kW(builder.ToString(), 0);
		}

		/// <summary>
		/// Returns the contents with each character stored in one byte. </summary>
		/// <returns> The contents as bytes. </returns>
		public byte[] GetBytes()
		{
			return ToLatinBytes(GetText());
		}

		/// <summary>
		/// Obtain the length of the TextBuilder.
		/// </summary>
		/// <returns> The length of the TextBuilder. </returns>
		public int GetLength()
		{
			return builder.t();
		}

		/// <summary>
		/// Check whether this TextBuilder starts with the search string
		/// </summary>
		/// <returns> Boolean value indicating whether this object starts with the
		/// search string.  True is returned if the object contents
		/// start with the supplied search string. </returns>
		public bool StartsWith(String prefix)
		{
			if (prefix.Length > builder.t())
			{
				return false;
			}
			for (int index = 0; index < prefix.Length; index++)
			{
				if (prefix[index] != builder.D(index))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Check whether this TextBuilder ends with the search string
		/// </summary>
		/// <returns> Boolean value indicating whether this object ends with the
		/// search string.  True is returned if the object contents
		/// end with the supplied search string. </returns>
		public bool EndsWith(String suffix)
		{
			if (suffix.Length > builder.t())
			{
				return false;
			}
			int start = builder.t() - suffix.Length;
			for (int index = start; index < builder.t(); index++)
			{
				if (suffix[index - start] != builder.D(index))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Remove leading and trailing spaces.
		/// </summary>
		public void TrimSpaces()
		{
			TrimChar(' ');
		}

		/// <summary>
		/// Remove leading and trailing instances of the supplied character.
		/// </summary>
		public void TrimChar(char ch)
		{
			// Trim left
			int position = 0;
			for (; position < GetLength() && CharAt(position) == ch; position++)
			{
			}
			TruncateAt(position);

			// Trim right
			position = GetLength();
			for (; position > 0 && CharAt(position - 1) == ch; position--)
			{
			}
			SetLength(position);
		}

		/// <summary>
		/// Append the supplied string to the end of the buffer.
		/// </summary>
		public void Append(String text)
		{
			builder.nwd(text);
		}

		/// <summary>
		/// Append the supplied int representation to the end of the buffer.
		/// </summary>
		public void AppendInt(int value)
		{
			builder.nwd("" + value);
		}

		/// <summary>
		/// Append the supplied long representation to the end of the buffer.
		/// </summary>
		public void AppendLong(long value)
		{
			builder.nwd("" + value);
		}

		/// <summary>
		/// Get the character at a given position in the buffer.
		/// </summary>
		public char CharAt(int index)
		{
			return builder.D(index);
		}

		/// <summary>
		/// Append the supplied character to the end of the buffer.
		/// </summary>
		public void AppendChar(char ch)
		{
			builder.nwd(ch);
		}

		/// <summary>
		/// Substring from the start position to the end of the buffer.
		/// </summary>
		public void SubstringFrom(int start)
		{
			SetText(StringHelper.g(builder, start));
		}

		/// <summary>
		/// Substring with the supplied start and end, using Java notation.
		/// </summary>
		public void SubstringRange(int start, int end)
		{
			SetText(StringHelper.g(builder, start, end));
		}

		/// <summary>
		/// Determines whether or not the contents contain the supplied string.
		/// </summary>
		public bool ContainsText(String text)
		{
			return StringUtil2.kN(builder.ToString(), text);
		}

		/// <summary>
		/// Determines whether or not the contents equal the supplied string.
		/// </summary>
		public bool EqualsText(String text)
		{
			return StringUtil2.kC(builder.ToString(), text);
		}

		/// <summary>
		/// Get the first index of the supplied string in the buffer.
		/// </summary>
		public int IndexOfText(String text)
		{
			return builder.M(text);
		}

		/// <summary>
		/// Get the first index, starting at the supplied start position,
		/// of the supplied string in the buffer.
		/// </summary>
		public int IndexOfFrom(String text, int start)
		{
			return builder.P(text, start);
		}

		/// <summary>
		/// Get the first index of the supplied char in the buffer.
		/// </summary>
		public int IndexOfChar(char ch, int start)
		{
			return builder.P(ch.ToString() ?? "", start);
		}

		/// <summary>
		/// Get the last index of the supplied string in the buffer.
		/// </summary>
		public int LastIndexOfText(String text)
		{
			return builder.S(text);
		}

		/// <summary>
		/// Get the last index of the supplied character in the buffer.
		/// </summary>
		public int LastIndexOfChar(char ch)
		{
			return LastIndexOfText(ch.ToString() ?? "");
		}

		/// <summary>
		/// Returns the upper cased version of the buffer.
		/// </summary>
		public String ToUpperText()
		{
			return builder.ToString().ToUpper();
		}

		/// <summary>
		/// Replaces the first instance of the search string
		/// with the replace string.
		/// </summary>
		public void ReplaceFirst(String search, String replacement)
		{
			int index = builder.M(search);
			if (index < 0)
			{
				return;
			}
			builder.F(index, index + search.Length, replacement);
		}

		/// <summary>
		/// Cut the buffer, or pad it out with spaces, until it has
		/// the supplied size.
		/// </summary>
		public void SetLength(int length)
		{
			if (GetLength() != length)
			{
				if (GetLength() > length)
				{
					SubstringRange(0, length);
				}
				else
				{
					for (int position = GetLength(); position < length; position++)
					{
						AppendChar(' ');
					}
				}
			}
		}

		/// <summary>
		/// Drop the supplied number of leading characters, at most
		/// the whole buffer.
		/// </summary>
		public void TruncateAt(int position)
		{
			if (position > GetLength())
			{
				position = GetLength(); // cap off at length.
			}
			this.SubstringFrom(position);
		}

		/// <summary>
		/// Append the converted form of the supplied string
		/// to the end of the buffer.
		/// </summary>
		public void AppendValueA(String text)
		{
			Append(StringUtil2.Tq(text));
		}

		/// <summary>
		/// Append the converted form of the supplied string
		/// to the end of the buffer.
		/// </summary>
		public void AppendValueB(String text)
		{
			Append(StringUtil2.TY(text));
		}

		/// <summary>
		/// Append the converted form of the supplied string
		/// to the end of the buffer.
		/// </summary>
		public void AppendValueC(String text)
		{
			Append(StringUtil2.EE(text));
		}

		private byte[] ToLatinBytes(String text)
		{
			byte[] bytes = new byte[text.Length];
			for (int index = 0; index < text.Length; index++)
			{
				bytes[index] = (byte)text[index];
			}
			return bytes;
		}
	}
}
