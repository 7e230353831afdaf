using System;
using MelmeTro;
namespace OAuthClient
{
	internal class StripHtmlFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		/// <summary>
		/// Removes each span from a '&lt;' to the first following '&gt;'; text left outside tags is
		/// kept.
		/// </summary>
		public override string Format(string a, string[] b)
		{
			string text = a;
			if (a.Length > 0)
			{
				// Positions are first found in the trimmed copy but cut from the untrimmed text,
				// so leading whitespace can shift the first cut.
				a = a.Trim();
				int num = a.IndexOf('<');
				int num2 = a.IndexOf('>');
				// Stops as soon as the first '>' comes before the first '<', leaving any later
				// tags in place.
				while (num >= 0 && num2 > 0 && num2 > num)
				{
					text = StringHelper.S(text, 0, num) + StringHelper.S(text, num2 + 1);
					num = text.IndexOf('<');
					num2 = text.IndexOf('>');
				}
			}
			return text;
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='Returns the original string with any HTML markup removed.'/></mirorel:info>";
		}
	}
}
