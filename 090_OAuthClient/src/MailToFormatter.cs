using System.Security;
using MelmeTro;
namespace OAuthClient
{
	internal class MailToFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		/// <summary>
		/// Builds a mailto link. A second parameter is added as the subject query. The address and
		/// the subject are HTML-escaped, not URL-encoded; the text is not, so it may hold the markup
		/// of other HTML formatters.
		/// </summary>
		public override string Format(string a, string[] b)
		{
			if (b.Length < 1)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
			}
			if (b.Length > 1)
			{
				return "<a href=\"mailto:" + SecurityElement.Escape(b[0]) + "?subject=" + SecurityElement.Escape(b[1]) + "\">" + a + "</a>";
			}
			return "<a href=\"mailto:" + SecurityElement.Escape(b[0]) + "\">" + a + "</a>";
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
		}
	}
}
