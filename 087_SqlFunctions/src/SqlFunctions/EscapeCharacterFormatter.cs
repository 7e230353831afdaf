/*
 * Puts an escape character in front of each lone occurrence of one character, and collapses
 * doubled occurrences into a single unescaped copy. Only the first character of each of the two
 * required arguments is used.
 */
using System.Xml.Schema;

namespace SqlFunctions
{
	class EscapeCharacterFormatter : AttributeFormatterBase, TableLoader
	{

		#region Member Functions (3)
		public string DescribeEscapeCharacter()
		{
			return "<mirorel:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'>"
				+ "<ns prefix=HTML             name=http://formatters.example/formatters/html />"
				+ "<input name='toescape' desc='The character to escape.' required='true' />"
				+ "<input name='escapewith' desc='The character to escape the character.' required='true' />"
				+ "<output desc='The escaped string.'/>"
				+ "</mirorel:info>";
		}
		public override string Format(string input, string[] args)
		{
			if (args.Length < 2)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You passed an incorrect number of arguments to " + StringUtil2.GetFormatterName(this));
			}
			// Both arguments must be non-empty because their first characters are read below.
			if (args[0].Length <= 0 || args[1].Length <= 0)
			{
				throw new ProviderException(StringUtil2.GetFormatterName(this), "You passed incorrect arguments to " + StringUtil2.GetFormatterName(this));
			}
			string result = "";
			char toEscape = args[0][0];
			char escapeWith= args[1][0];
			for (int i = 0;i<input.Length;i++)
			{
				// The scan runs left to right. A toEscape followed by another toEscape emits one
				// copy; any other toEscape, including one at the very end, gets escapeWith in
				// front. With toEscape ' and escapeWith \, "it's" becomes it\'s and "it''s"
				// becomes it's.
				if (input[i]==toEscape)
				{
					if (i+1<input.Length)
					{
						if (input[i+1]!=toEscape)
						{
							result+=escapeWith.ToString();
							result+=input[i].ToString();
						}
						else
						{
							result+=input[i].ToString();
							// Advancing i here, together with the loop increment, consumes both
							// characters of the pair.
							i++;
						}
					}
					else
					{
						result+=escapeWith.ToString();
						result+=input[i].ToString();
					}
				}
				else
				{
					result+=input[i].ToString();
				}
			}
			return result;
		}
		#endregion
	}
}
