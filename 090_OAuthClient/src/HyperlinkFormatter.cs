using MelmeTro;
namespace OAuthClient
{
	internal class HyperlinkFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		/// <summary>
		/// Builds a link to the first parameter. The URL is HTML-escaped; the text is not, so it may
		/// hold the markup of other HTML formatters.
		/// </summary>
		public override string Format(string a, string[] b)
		{
			if (b.Length < 1)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
			}
			return "<a href=\"" + System.Security.SecurityElement.Escape(b[0]) + "\">" + a + "</a>";
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
		}
	}
}
