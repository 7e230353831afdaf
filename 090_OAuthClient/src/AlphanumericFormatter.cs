/*
 * Keeps only the ASCII letters and digits of a single non-null attribute value and drops every
 * other character; Info returns the formatter's descriptive markup.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class AlphanumericFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			string text = "";
			char[] array = a.ToCharArray();
			for (int i = 0; i < array.Length; i++)
			{
				char c = array[i];
				// The ranges are ASCII only, so "a-1 é" gives "a1".
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
				{
					text += c.ToString();
				}
			}
			return text;
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns only the alphanumeric characters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An alphanumeric string.'/></mirorel:info>";
		}
	}
}
