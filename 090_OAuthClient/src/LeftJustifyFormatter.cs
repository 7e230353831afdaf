/*
 * Pads the attribute value to a requested width with a fill character. A positive width puts the
 * padding after the value and a negative width puts it before, so the sign chooses the side. A
 * value already at least as long as the width comes back unchanged.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class LeftJustifyFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "(integer_width[, character])]' desc='Returns the attribute value left-justified in a string of length specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. The default is a space.' default=' ' /><output desc='The string left justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjArr)
        {
            if (lObjArr.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
            }

            char wCharB = ' ';
            // Only the first character of the second parameter is used. An empty second parameter
            // keeps the space, and the length check avoids indexing into an empty string.
            if (lObjArr.Length > 1 && lObjArr[1].Length > 0)
            {
                wCharB = lObjArr[1][0];
            }

            int zIntB = StringUtil2.kW(lObjArr[0], 0);
            int absWidth = Math.Abs(zIntB);

            if (dValA.Length < absWidth)
            {
                // Example: value 'ab' with width 5 and fill '*' needs three fill characters and
                // gives 'ab***', while width -5 gives '***ab'.
                int oWidth = absWidth - dValA.Length;
                string wFillStr = "";

                for (int i = 0; i < oWidth; i++)
                {
                    wFillStr += wCharB.ToString();
                }

                if (zIntB < 0)
                {
                    return wFillStr + dValA;
                }
                else
                {
                    return dValA + wFillStr;
                }
            }

            return dValA;
        }
    }
}
