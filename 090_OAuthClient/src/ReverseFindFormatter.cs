/*
 * Returns, through StringUtil2.TE, the index of the last occurrence of the first parameter in the
 * attribute value. The search runs backward from an optional start index, and -1 means not found.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class ReverseFindFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the original value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
            }

            // The start defaults to the last character and is clamped into 0 to length-1. So for
            // 'a/b/c' and '/' the result is 3, and with start 2 it is 1.
            int loc = (lObjA.Length > 1) ? StringUtil2.kW(lObjA[1], dValA.Length - 1) : dValA.Length - 1;
            loc = Math.Min(loc, dValA.Length - 1);
            loc = Math.Max(loc, 0);

            return StringUtil2.TE(dValA.LastIndexOf(lObjA[0], loc));
        }
    }
}
