/*
 * Holds the seven delimiter characters of an EDI document, with '\0' meaning that a delimiter is
 * not set. Standards fill the delimiters directly or parse them from a document. Parsers and
 * writers then ask the predicates which role a character plays. EscapeInto writes values safely by
 * putting the release character before any delimiter, and Yz copies every field from another
 * instance.
 */
using System;
using System.Text;
namespace ODataProvider
{
	////  <summary> *
	////  * A simple container class used to encapsulate the 7 different delimiters </summary>
	internal sealed class EdiDelimiters : AmqpObject
	{
		/// <summary>
		/// When this is '\0', IsSegmentTerminator treats a carriage return or line feed as the end
		/// of a segment.
		/// </summary>
		private char segmentTerminator;
		private char elementSeparator;
		private char componentSeparator;
		private char decimalMark;
		private char repetitionSeparator;
		private char releaseChar;
		/// <summary>
		/// When this is '\0', GetSubElementSeparator falls back to the element separator.
		/// </summary>
		private char subElementSeparator;
		//------------------------------------------------------------------------------

		public EdiDelimiters()
		{
				// All delimiters start unset, so a new instance reports IsEmpty as true.
				segmentTerminator = '\0';
				elementSeparator = '\0';
				componentSeparator = '\0';
				decimalMark = '\0';
				repetitionSeparator = '\0';
				releaseChar = '\0';
				subElementSeparator = '\0';
		}

		//------------------------------------------------------------------------------

		public char GetReleaseChar()
		{
				return releaseChar;
		}

		//------------------------------------------------------------------------------

		public void SetReleaseChar(char c)
		{
				releaseChar = c;
		}

		//------------------------------------------------------------------------------

		public char GetRepetitionSeparator()
		{
				return repetitionSeparator;
		}

		//------------------------------------------------------------------------------

		public void SetRepetitionSeparator(char c)
		{
				repetitionSeparator = c;
		}

		//------------------------------------------------------------------------------

		public char GetComponentSeparator()
		{
				return componentSeparator;
		}

		//------------------------------------------------------------------------------

		public void SetComponentSeparator(char c)
		{
				componentSeparator = c;
		}

		//------------------------------------------------------------------------------

		public char GetDecimalMark()
		{
				return decimalMark;
		}

		//------------------------------------------------------------------------------

		public void SetDecimalMark(char c)
		{
				decimalMark = c;
		}

		//------------------------------------------------------------------------------

		public char GetElementSeparator()
		{
				return elementSeparator;
		}

		//------------------------------------------------------------------------------

		public void SetElementSeparator(char c)
		{
				elementSeparator = c;
		}

		//------------------------------------------------------------------------------

		public char GetSegmentTerminator()
		{
				return segmentTerminator;
		}

		//------------------------------------------------------------------------------

		public void SetSegmentTerminator(char c)
		{
				segmentTerminator = c;
		}

		//------------------------------------------------------------------------------

		public char GetSubElementSeparator()
		{
				// With no sub-element separator set, the element separator is returned, so callers
				// always get a usable character.
				if(subElementSeparator != 0)
				{
						return subElementSeparator;
				}
				return GetElementSeparator();
		}

		//------------------------------------------------------------------------------

		public void SetSubElementSeparator(char c)
		{
				subElementSeparator = c;
		}

		//------------------------------------------------------------------------------

		public bool IsSeparator(char c)
		{
				// The component separator and the decimal mark are left out here;
				// IsSeparatorOrComponent and IsSpecialChar add them one level at a time.
				return IsSegmentTerminator(c) || c == GetElementSeparator() || c == GetRepetitionSeparator() || c == GetSubElementSeparator();
		}

		//------------------------------------------------------------------------------

		public bool IsEmpty()
		{
				// Returns true only when all seven fields are '\0'.
				return segmentTerminator == 0 && elementSeparator == 0 && componentSeparator == 0 && decimalMark == 0 && repetitionSeparator == 0 && releaseChar == 0 && subElementSeparator == 0;
		}

		//------------------------------------------------------------------------------

		public bool IsSeparatorOrComponent(char c)
		{
				return IsComponentSeparator(c) || IsSeparator(c);
		}

		//------------------------------------------------------------------------------

		public bool IsSpecialChar(char c)
		{
				return IsDecimalMark(c) || IsSeparatorOrComponent(c);
		}

		//------------------------------------------------------------------------------

		public bool IsSegmentTerminator(char c)
		{
				// With terminator '~', only '~' matches. With no terminator set, both '\r' and
				// '\n' match.
				return c == GetSegmentTerminator() || (GetSegmentTerminator() == 0 && (c == '\r' || c == '\n'));
		}

		//------------------------------------------------------------------------------

		public bool IsReleaseChar(char c)
		{
				return c == GetReleaseChar();
		}

		//------------------------------------------------------------------------------

		public bool IsComponentSeparator(char c)
		{
				// An unset separator is '\0', so a '\0' character also matches it.
				return c == GetComponentSeparator();
		}

		//------------------------------------------------------------------------------

		public bool IsDecimalMark(char c)
		{
				return c == GetDecimalMark();
		}

		//------------------------------------------------------------------------------

		public bool IsDelimiter(char c)
		{
				// Includes the release character, so it is escaped when values are written. The
				// decimal mark is not included, as it is written as is inside numeric values.
				return c == GetSegmentTerminator() || c == GetElementSeparator() || c == GetRepetitionSeparator() || c == GetReleaseChar() || c == GetComponentSeparator() || c == GetSubElementSeparator();
		}

		//------------------------------------------------------------------------------

		public void EscapeInto(string value, System.Text.StringBuilder builder)
		{
				if(value == null)
				{
						return;
				}
				int length = value.Length;
				for(int i = 0; i < length; i++)
				{
						char c = value[i];
						if(IsDelimiter(c))
						{
								// A value that contains a delimiter cannot be written without a
								// release character, so this throws 1099 instead of producing
								// output that is ambiguous.
								if(GetReleaseChar() == 0)
								{
										string message = "A delimiter is present in the document (" + Convert.ToString(c) + "), but no release character " + "has been set, or this standard does not support it. If the standard allows for a release character, define " + "it, or remove the delimiter (" + Convert.ToString(c) + ") from the values to translate this document.";
										throw new ProtocolException(1099, message);
								}
								// With release character '?' and element separator '+', the value
								// "A+B" is written as "A?+B". The release character itself is a
								// delimiter, so "?" is written as "??".
								builder.Append(GetReleaseChar());
						}
						builder.Append(c);
				}
		}
		//------------------------------------------------------------------------------

		public void Yz(EdiDelimiters other)
		{
				// The base state is copied first, then the seven delimiter fields.
				base.Yz((AmqpObject)other);
				segmentTerminator = other.segmentTerminator;
				elementSeparator = other.elementSeparator;
				componentSeparator = other.componentSeparator;
				decimalMark = other.decimalMark;
				repetitionSeparator = other.repetitionSeparator;
				releaseChar = other.releaseChar;
				subElementSeparator = other.subElementSeparator;
		}
	}
}
