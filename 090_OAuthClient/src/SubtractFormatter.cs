/*
 * Reads the attribute value and the optional first parameter with FormatHelper.ParseDecimal and
 * returns FormatHelper.ToText of obj.P(obj2).
 */
using MelmeTro;
namespace OAuthClient
{
	internal class SubtractFormatter : NonNullFormatterBase, MIRORELFormatter
	{
		public override string Format(string a, string[] b)
		{
			BigNumber obj = FormatHelper.ParseDecimal(a, BigNumber.hnn);
			// The operand starts as BigNumber.xy(1L) and stays so when b is null or empty; it is
			// also the fallback passed to ParseDecimal for the parameter.
			BigNumber obj2 = BigNumber.xy(1L);
			if (b != null && b.Length != 0)
			{
				obj2 = FormatHelper.ParseDecimal(b[0], obj2);
			}
			return FormatHelper.ToText(obj.P(obj2));
		}

		public string Info()
		{
			return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([value])]' desc='Returns the difference between the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to subtract the attribute value by.' default='1' /><output desc='Result of subtracting the specified parameter value from the attribute value .'/></mirorel:info>";
		}
	}
}
