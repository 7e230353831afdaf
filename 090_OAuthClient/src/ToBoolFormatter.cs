/*
 * Maps the attribute value to one of two strings, given as "false value,true value" in the first
 * parameter and "false,true" by default. The value's truth comes from StringUtil2.kd with false as
 * the fallback.
 */
using System;
using MelmeTro;
namespace OAuthClient
{
	internal class ToBoolFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			try
			{
				string text = null;
				if (b != null)
				{
					if (b.Length != 0)
					{
						text = b[0];
					}
					else
					{
						text = "false,true";
					}
				}
				bool z = StringUtil2.kd(a, false);
				// Only the first two comma-separated pieces are used, each trimmed: "no, yes"
				// gives "yes" for a true value, and a format without a comma throws.
				string[] array = text.Split(',');
				if (array.Length < 2)
				{
					throw new MIRORELException(StringUtil2.Iq(this), "The outputformat argument of tobool must be a comma separated string of <false value>,<true value>");
				}
				if (z)
				{
					return array[1].Trim();
				}
				return array[0].Trim();
			}
			catch (Exception ex)
			{
				throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
			}
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | tobool([outputformat])]' desc='Returns the boolean as a string specified by the parameter outputformat.'><input name='outputformat' desc='The output format specifier. <false value>,<true value> . e.g. yes,no<output desc='The boolean value of the attribute formatted as specified.'/></mirorel:info>";
		}
	}
}
