/*
 * Joins all values of a multi-valued attribute into one string with a delimiter, which defaults to
 * a comma. Unlike the single-value formatters, it takes the values as an array.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class PrintFormatter : MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/><output desc='The concatenated values.'/></mirorel:info>";
        }

        public string Format(string[] dValA, string[] lObjA)
        {
            // A null or empty value array raises MIRORELException instead of returning an empty
            // string.
            if (dValA == null || dValA.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "Attribute value is required.");
            }

            string delim = ",";

            if (lObjA != null && lObjA.Length != 0)
            {
                delim = lObjA[0];
            }

            string retVal = "";
            for (int i = 0; i < dValA.Length; i++)
            {
                // The delimiter goes only between items, so values a, b, c with delimiter '; '
                // give 'a; b; c'.
                retVal += dValA[i] + (i == (dValA.Length - 1) ? "" : delim);
            }

            return retVal;
        }
    }
}
