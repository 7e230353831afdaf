/*
 * Builds a new id from two numeric parameters, a data center id and a worker id, both defaulting
 * to 0, through StringUtil2.Eq, and formats it with StringUtil2.Tj; the attribute value is not
 * read.
 */
using MelmeTro;
namespace OAuthClient
{
	internal class SnowflakeFormatter : SingleValueFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			int num = 0;
			int num2 = 0;
			if (b != null)
			{
				if (b.Length != 0)
				{
					// A null or short parameter array keeps the 0 defaults.
					num = StringUtil2.kW(b[0], num);
				}
				if (b.Length > 1)
				{
					num2 = StringUtil2.kW(b[1], num2);
				}
			}
			return StringUtil2.Tj(StringUtil2.Eq(num, num2));
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | snowflake([dataCenterId][,workerId])]' desc='Get next Snowflake unique Id.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='dataCenterId' desc='The Data Center Id.' def='0' /><input name='workerId' desc='The Worker Id.' def='0' /><output desc='The next Snowflake unique Id.'/></mirorel:info>";
		}
	}
}
