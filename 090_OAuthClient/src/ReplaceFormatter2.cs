/*
 * Passes the attribute value, the search text and the replacement to StringUtil2.JE and returns
 * the result. A third parameter of 'true' first turns the search text from a hexadecimal code into
 * a single character.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class ReplaceFormatter2 : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 2)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
            }

            if (StringUtil2.Tk(dValA))
            {
                return dValA;
            }

            // 'true' is matched case-insensitively. The converted character overwrites element 0
            // of the caller's parameter array.
            if (lObjA.Length > 2 && lObjA[2].ToLower().Equals("true"))
            {
                lObjA[0] = convertHexToStr(lObjA[0]);
            }

            // When StringUtil2.Tk is true for the search text, only the replacement text is
            // returned.
            if (StringUtil2.Tk(lObjA[0]))
            {
                return lObjA[1];
            }

            dValA = StringUtil2.JE(dValA, lObjA[0], lObjA[1]);

            return dValA;
        }

        /// <summary>
        /// Reads the text as a base-16 integer and turns that code into one character, so '41'
        /// gives 'A'. Text that isn't valid hexadecimal makes Convert.ToInt32 throw.
        /// </summary>
        private string convertHexToStr(string hexString)
        {
            return Convert.ToChar(Convert.ToInt32(hexString, 16)).ToString();
        }
    }
}
