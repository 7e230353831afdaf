/*
 * Compares the attribute value with the first parameter and returns one of two strings. By default
 * the result is 'true' when they differ and 'false' when they match, and the second and third
 * parameters can replace those results.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class NotEqualsFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' /><input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            if (lObjB.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
            }

            // The optional results keep their positions. A second parameter alone replaces only
            // the unequal result, and changing the equal result needs a third parameter.
            string n = ((lObjB != null && lObjB.Length > 1) ? lObjB[1] : "true");
            string e = ((lObjB != null && lObjB.Length > 2) ? lObjB[2] : "false");
            // string.Equals compares ordinally and is case-sensitive, so 'Abc' and 'abc' differ.
            // Value 'a' with parameters 'a', 'yes', 'no' returns 'no'.
            if (!(dValA.Equals(lObjB[0])))
            {
                return n;
            }
            return e;
        }
    }
}
