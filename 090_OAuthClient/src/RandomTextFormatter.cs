/*
 * Builds a string of a requested length, 8 by default. Each character is made by adding a
 * StringUtil2.jT result to '0', 'A' or 'a', chosen by the character's position.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class RandomTextFormatter : SingleValueFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/><output desc='The random text.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            int wInt = 8;

            // Only a single parameter is honored, and an exception from kW is swallowed so the
            // length stays 8. A length of zero or less gives an empty string.
            if (lObjA.Length == 1)
            {
                try
                {
                    wInt = StringUtil2.kW(lObjA[0], 8);
                }
                catch (Exception)
                {
                }
            }

            string retVal = "";
            for (int i = 0; i < wInt; i++)
            {
                // Even positions use '0', odd multiples of 3 use 'A', and the rest use 'a'. So 8
                // characters follow the bases 0, a, 0, A, 0, a, 0, a.
                if ((i % 2) == 0)
                { //is number
                    retVal += ((char)('0' + StringUtil2.jT(10))).ToString();
                }
                else if ((i % 3) == 0)
                { //is upper
                    retVal += ((char)('A' + StringUtil2.jT(26))).ToString();
                }
                else
                { //is lower
                    retVal += ((char)('a' + StringUtil2.jT(26))).ToString();
                }
            }

            return retVal;
        }
    }
}
