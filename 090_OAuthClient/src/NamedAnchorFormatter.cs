/*
 * Wraps the attribute value in an <a name> anchor named by the first parameter; with no parameter
 * it throws MIRORELException.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class NamedAnchorFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			if (b.Length < 1)
			{
				throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
			}
			// Neither the name nor the value is escaped here, unlike the href of the link
			// formatters.
			return "<a name=\"" + b[0] + "\">" + a + "</a>";
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></mirorel:info>";
		}
	}
}
