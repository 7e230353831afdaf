/*
 * Picks one entry from the list StringUtil2.EY builds from the attribute value and a delimiter.
 * Positions count from the left starting at 1, and negative indexes count from the right.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class SplitFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited by the first parameter and returns the token at the index specified by the second parameter; counts from the left.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjArr)
        {
            if (lObjArr.Length < 2)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set two parameters.");
            }

            int zIntA = StringUtil2.kW(lObjArr[1], 1);

            // Index 0, or a value for which StringUtil2.Tk is true, gives an empty string. A
            // Tk-true delimiter becomes a single space.
            if (zIntA == 0 || StringUtil2.Tk(dValA))
            {
                return "";
            }

            string delim = StringUtil2.Tk(lObjArr[0]) ? " " : lObjArr[0];
            string[] vList = StringUtil2.EY(dValA, false, delim);

            int length = vList.Length;

            // With 3 entries, index 1 maps to vList[0] and 3 to vList[2], while -1 maps to
            // vList[2] and -3 to vList[0]. An index beyond either end returns an empty string.
            if (zIntA >= 1 && zIntA <= length)
            {
                zIntA--;
            }
            else if (zIntA < 0 && length + zIntA >= 0)
            {
                zIntA = length + zIntA;
            }
            else
            {
                return "";
            }

            return vList[zIntA];
        }
    }
}
