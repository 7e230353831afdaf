/*
 * Returns as text the StringUtil2.jT result for a bound taken from the optional first parameter,
 * 100 by default. The attribute value is not read.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class RandomIntegerFormatter : SingleValueFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            int zMIN_VALUE;

            if (lObjA != null && lObjA.Length != 0)
            {
                // kW receives 100 as its second argument, the same bound used when no parameter is
                // supplied.
                zMIN_VALUE = StringUtil2.kW(lObjA[0], 100);
            }
            else
            {
                zMIN_VALUE = 100;
            }

            return StringUtil2.TE(StringUtil2.jT(zMIN_VALUE));
        }
    }
}
