/*
 * Turns a parenthesised filter string, given as bytes, into a tree of Asn1Reader nodes, and
 * reports any parse failure as EdiException 335. GetRoot parses lazily: Parse reads the opening
 * '(' and then either a compound prefix ('&', '|', '!') or a single item. For compound filters,
 * NextSubFilter cuts out each balanced child and wraps it in a new FilterParser over the same
 * array, and that parser's own GetRoot is called in turn, so nesting is handled by recursion.
 * ParseItem handles one comparison, choosing a tag from the operator before '=' and from where '*'
 * appears in the value.
 */
using System;

namespace DataAccess
{
	internal sealed class FilterParser
	{
		private byte[] filter;

		private int position;

		private Asn1Reader root;

		internal FilterParser(byte[] filter, int position)
		{
			this.filter = filter;
			this.position = position;
		}

		/// <summary>
		/// Skips whitespace, then returns null at any character other than '(' (such as the
		/// parent's closing ')'), which ends the parent's child loop. Otherwise it walks to the
		/// matching ')' by depth, stepping past the byte after each backslash so escaped
		/// parentheses do not count, and leaves position just after it. Running out of bytes first
		/// throws 335.
		/// </summary>
		private FilterParser NextSubFilter()
		{
			while (filter[position] == 32 || (filter[position] >= 9 && filter[position] <= 13))
			{
				position++;
			}
			int depth = 0;
			int start = position;
			if (filter[position] != 40)
			{
				return null;
			}
			while (position < filter.Length)
			{
				byte b = filter[position++];
				switch (b)
				{
				case 40:
					depth++;
					break;
				case 41:
					depth--;
					break;
				case 92:
					position++;
					break;
				}
				if (depth == 0)
				{
					return new FilterParser(filter, start);
				}
			}
			throw new EdiException(335, "Error in filter.");
		}

		/// <summary>
		/// Splits the text left of ":=" around ":dn" or the first ':'. For example, "cn:dn:rule"
		/// gives attribute "cn", rule "rule" and a true flag, while "cn:rule" gives the same pair
		/// with false. Parts that come out empty are not written.
		/// </summary>
		private void EncodeExtensibleMatch(Asn1Reader writer, string attribute, string value)
		{
			int num = attribute.IndexOf(":dn", StringComparison.Ordinal);
			string text = "";
			string text2 = "";
			bool dnAttributes = num >= 0;
			if (dnAttributes)
			{
				text2 = StringUtil2.o(attribute, 0, num);
				if (attribute.Length > num + 3)
				{
					text = StringUtil2.GO(attribute, num + 4);
				}
			}
			else
			{
				num = attribute.IndexOf(":", StringComparison.Ordinal);
				if (num > -1)
				{
					text2 = StringUtil2.o(attribute, 0, num);
					text = StringUtil2.GO(attribute, num + 1);
				}
				else
				{
					text2 = attribute;
				}
			}
			if (text.Length > 0)
			{
				writer.S(StringUtil2.xI(text), 129);
			}
			if (text2.Length > 0)
			{
				writer.S(StringUtil2.xI(text2), 130);
			}
			writer.S(StringUtil2.xI(value), 131);
			writer.Y(dnAttributes, 132);
			writer.k(169);
		}

		private void SkipToEquals()
		{
			while (filter[position] != 61)
			{
				position++;
			}
		}

		/// <summary>
		/// Position starts just after '('. The byte before '=' picks the tag for "&gt;=", "&lt;="
		/// and "~=", and ":=" is handed to EncodeExtensibleMatch; a plain "=" leaves type 0 so the
		/// value decides it.
		/// </summary>
		private Asn1Reader ParseItem()
		{
			int start = position;
			int type = 0;
			Asn1Reader result = new Asn1Reader();
			Asn1Reader substrings = null;
			try
			{
				SkipToEquals();
				switch (filter[position - 1])
				{
				case 62:
					type = 165;
					break;
				case 60:
					type = 166;
					break;
				case 126:
					type = 168;
					break;
				case 58:
				{
					string attributeName = StringUtil2.p(filter, start, position - 1 - start);
					string text = StringUtil2.p(filter, position + 1, filter.Length - (position + 1));
					if (text.IndexOf(")", StringComparison.Ordinal) > 0)
					{
						text = StringUtil2.o(text, 0, text.IndexOf(")", StringComparison.Ordinal));
					}
					EncodeExtensibleMatch(result, attributeName, text);
					Asn1Reader wrapper = new Asn1Reader();
					wrapper.GQ(result);
					return wrapper;
				}
				}
				// For the two-character operators the attribute name ends one byte earlier, so the
				// operator character is left out.
				int end = ((type != 0) ? (position - 1) : position);
				byte[] attribute = new byte[end - start];
				ArrayUtil.C(filter, start, attribute, 0, end - start);
				result.Gx(attribute);
				position++;
				MemoryOutputStream buffer = new MemoryOutputStream();
				// Reads the value byte by byte with a small state machine on type. Example
				// "cn=ab*cd": 'a' sets 163, '*' moves to 164 and stores "ab" under 128, and ')'
				// stores "cd" under 130. "cn=*" stays at 135 and returns only the attribute;
				// "cn=*x*" stores "x" under 129.
				while (true)
				{
					byte b = filter[position++];
					switch (b)
					{
					case 42:
						switch (type)
						{
						case 0:
							type = 135;
							break;
						case 135:
							type = 164;
							break;
						case 163:
							type = 164;
							substrings = new Asn1Reader();
							substrings.S(buffer.T(), 128);
							break;
						case 164:
						{
							byte[] chunk = buffer.T();
							if (chunk.Length != 0)
							{
								substrings.S(chunk, 129);
							}
							break;
						}
						default:
							throw new EdiException(335, "Error in filter.");
						}
						buffer = new MemoryOutputStream();
						break;
					case 41:
						switch (type)
						{
						case 135:
							result = new Asn1Reader();
							result.S(attribute, type);
							return result;
						case 164:
						{
							byte[] chunk = buffer.T();
							if (chunk.Length != 0)
							{
								substrings.S(chunk, 130);
							}
							substrings.pK();
							result.GQ(substrings);
							break;
						}
						case 163:
						case 165:
						case 166:
						case 168:
							result.Gx(buffer.T());
							break;
						case 167:
							break;
						}
						result.k(type);
						return result;
					default:
						switch (type)
						{
						case 0:
							type = 163;
							break;
						case 135:
							type = 164;
							substrings = new Asn1Reader();
							break;
						}
						// A backslash followed by a hex digit passes the next two characters to
						// HexCodec.w; any other escaped byte is taken literally.
						if (b == 92)
						{
							if (filter[position] >= 48 && filter[position] <= 57)
							{
								b = HexCodec.w(filter, position);
								position += 2;
							}
							else if ((filter[position] >= 65 && filter[position] <= 70) || (filter[position] >= 97 && filter[position] <= 102))
							{
								b = HexCodec.w(filter, position);
								position += 2;
							}
							else
							{
								b = filter[position++];
							}
						}
						buffer.vr(b);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				string message = "Error in filter: " + EdiException.J(ex);
				throw new EdiException(335, message);
			}
		}

		private void Parse()
		{
			try
			{
				if (filter[position++] != 40)
				{
					throw new EdiException(335, "Error in filter.");
				}
				root = new Asn1Reader();
				int type;
				switch (filter[position])
				{
				case 38:
					type = 160;
					break;
				case 124:
					type = 161;
					break;
				case 33:
					type = 162;
					break;
				default:
					root.GQ(ParseItem());
					return;
				}
				position++;
				FilterParser child;
				while ((child = NextSubFilter()) != null)
				{
					root.GQ(child.GetRoot());
				}
				root.k(type);
			}
			catch (Exception ex)
			{
				string message = "Error in filter: " + EdiException.J(ex);
				throw new EdiException(335, message);
			}
		}

		/// <summary>
		/// Parses on the first call only; later calls return the same tree.
		/// </summary>
		internal Asn1Reader GetRoot()
		{
			if (root == null)
			{
				Parse();
			}
			return root;
		}
	}
}
