/*
 * Makes a file-name-friendly string. Each of nine characters (quote, colon, both slashes,
 * asterisk, angle brackets, question mark, pipe) becomes "_", the value is cut to 255 characters
 * and the result is lower-cased.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class ToFileNameFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			string text = a;
			char[] array = new char[9]
			{
				'"',
				':',
				'/',
				'*',
				'<',
				'>',
				'?',
				'\\',
				'|'
			};
			if (text == null)
			{
				return null;
			}
			// A value made only of dots, such as "..", becomes as many underscores, "__", without
			// truncating or lower-casing; the empty string also lands here and returns "".
			if (text.Replace(".", "") == "")
			{
				string text2 = "";
				for (int i = 0; i < text.Length; i++)
				{
					text2 += "_";
				}
				return text2;
			}
			// Cutting happens before replacement, so the result never exceeds 255 characters.
			if (text.Length > 255)
			{
				text = StringHelper.S(text, 0, 255);
			}
			string text3 = "";
			int num = 0;
			for (int j = 0; j < text.Length; j++)
			{
				num = 0;
				while (num < array.Length && text[j] != array[num])
				{
					num++;
				}
				if (num != array.Length)
				{
					text3 += "_";
				}
				else
				{
					text3 += text[j].ToString();
				}
			}
			// ToLower uses the current culture.
			return text3.ToLower();
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='A valid file name.'/></mirorel:info>";
		}
	}
}
