/*
 * Returns StringHelper.S applied to the attribute value, with offsets worked out from the right
 * end. The index comes from the first parameter and an optional length from the second.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class SubstringFormatter2 : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set one parameter.");
            }

            int index = StringUtil2.kW(lObjA[0], 0);
            int length = (lObjA.Length > 1) ? StringUtil2.kW(lObjA[1], -1) : -1;

            // An index that is negative or not below the value's length returns the value
            // unchanged.
            if (index >= 0 && dValA.Length > index)
            {
                if (length < 0)
                {
                    // Without a length, 'abcdef' with index 2 calls S with 0 and 4.
                    dValA = StringHelper.S(dValA, 0, dValA.Length - index);
                }
                else
                {
                    // The end offset, index plus length, is capped at the value length. Index 2
                    // and length 3 on 'abcdef' give 5, so S receives 1 and 4.
                    length = Math.Min((dValA.Length), (index + length));
                    dValA = StringHelper.S(dValA, dValA.Length - length, dValA.Length - index);
                }
            }

            return dValA;
        }
    }
}
