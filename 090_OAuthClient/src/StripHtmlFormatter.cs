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
				int num = text.IndexOf('<');
				int num2 = num >= 0 ? text.IndexOf('>', num) : -1;
				// Each '>' is looked for after the current '<', so a stray '>' earlier in the
				// text does not end the loop.
				while (num >= 0 && num2 > 0 && num2 > num)
				{
					text = StringHelper.S(text, 0, num) + StringHelper.S(text, num2 + 1);
					num = text.IndexOf('<');
					num2 = num >= 0 ? text.IndexOf('>', num) : -1;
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
