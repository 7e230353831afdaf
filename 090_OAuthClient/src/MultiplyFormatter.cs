/*
 * Combines the numeric attribute value with an optional parameter through BigNumber's j method and
 * returns the result as text through FormatHelper.ToText. When no parameter is given, the second
 * operand is BigNumber.xy(2).
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class MultiplyFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            BigNumber qObjA1 = FormatHelper.ParseDecimal(dValA, BigNumber.hnn);
            BigNumber qObjA2 = BigNumber.xy(2);

            if (lObjB != null && lObjB.Length != 0)
            {
                // The current default is passed as ParseDecimal's second argument. So the
                // parameter path uses BigNumber.xy(2) where the attribute value path uses
                // BigNumber.hnn.
                qObjA2 = FormatHelper.ParseDecimal(lObjB[0], qObjA2);
            }

            return FormatHelper.ToText(qObjA1.j(qObjA2));
        }
    }
}
