/*
 * Combines the numeric attribute value with one required parameter through BigNumber's u method
 * and returns the result as text. A missing parameter raises MIRORELException.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class ModulusFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(value)]' desc='Returns the modulus of the numeric attribute value divided by the specified parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The number to divide the attribute value by.' required='true' /><output desc='The modulus of the attribute value divided by the specified parameter.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            if (lObjB.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
            }

            // Each side goes through FormatHelper.ParseDecimal with its own second argument:
            // BigNumber.hnn for the attribute value and BigNumber.s for the parameter. u is then
            // called with the attribute value as receiver.
            BigNumber qObjA1 = FormatHelper.ParseDecimal(dValA, BigNumber.hnn);
            BigNumber qObjA2 = FormatHelper.ParseDecimal(lObjB[0], BigNumber.s);
            return FormatHelper.ToText(qObjA1.u(qObjA2));
        }
    }
}
