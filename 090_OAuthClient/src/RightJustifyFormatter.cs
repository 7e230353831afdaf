/*
 * Pads the attribute value to a requested width with a fill character. A positive width puts the
 * padding before the value and a negative width puts it after. A value already at least as long as
 * the width comes back unchanged.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class RightJustifyFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjA)
        {
            if (lObjA.Length < 1)
            {
                throw new MIRORELException(StringUtil2.Iq(this), "You must set at least one parameter.");
            }

            char wCharB = ' ';
            // Only the first character of the second parameter counts. An empty second parameter
            // keeps the space, and the length check avoids indexing into an empty string.
            if (lObjA.Length > 1 && lObjA[1].Length > 0)
            {
                wCharB = lObjA[1][0];
            }

            int zIntB = StringUtil2.kW(lObjA[0], 0);
            int absWidth = Math.Abs(zIntB);

            if (dValA.Length < absWidth)
            {
                // Example: value '42' with width 5 and fill '0' needs three fill characters and
                // gives '00042', while width -5 gives '42000'.
                int oWidth = absWidth - dValA.Length;
                string wFillStr = "";

                for (int i = 0; i < oWidth; i++)
                {
                    wFillStr += wCharB.ToString();
                }

                if (zIntB < 0)
                {
                    return dValA + wFillStr;
                }
                else
                {
                    return wFillStr + dValA;
                }
            }

            return dValA;
        }
    }
}
