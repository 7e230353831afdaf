/*
 * Keeps only the ASCII letters of a single non-null attribute value, dropping digits, spaces and
 * every other character; parameters are ignored.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class LettersOnlyFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			string text = "";
			char[] array = a.ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				char c = array[i];
				// Only the ASCII ranges count, so "Zoë 42" becomes "Zo".
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
				{
					text += c.ToString();
				}
			}
			return text;
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns only the letters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A string of letters.'/></mirorel:info>";
		}
	}
}
