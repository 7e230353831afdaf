/*
 * Applies BigNumber's D method to the numeric attribute value with an integer exponent and returns
 * the result as text. The exponent comes from the optional first parameter and is 2 when that
 * parameter is absent.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class PowerFormatter2 : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([value])]' desc='Returns the numeric attribute value raised to the power specified by the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional power to raise the attribute value to. Default is 2.' default='2' /><output desc='Result of raising the attribute value to the specified power.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            int qLonA;

            if (lObjB != null && lObjB.Length != 0)
            {
                // kW receives 2 as its second argument, matching the value used when no parameter
                // exists.
                qLonA = StringUtil2.kW(lObjB[0], 2);
            }
            else
            {
                qLonA = 2;
            }

            return FormatHelper.ToText(FormatHelper.ParseDecimal(dValA, BigNumber.hnn).D(qLonA));
        }
    }
}
