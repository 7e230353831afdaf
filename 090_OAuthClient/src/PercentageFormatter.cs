/*
 * Formats the numeric attribute value through a NumberFormatter built for the en-US culture. The
 * decimal-place count comes from the optional first parameter and is 2 by default.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class PercentageFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/><output desc='The original value formated as a percentage.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            int dayCount;
            if (lObjB != null && lObjB.Length != 0)
            {
                dayCount = StringUtil2.kW(lObjB[0], 2);
            }
            else
            {
                dayCount = 2;
            }

            BigNumber qObjA = FormatHelper.ParseDecimal(dValA, BigNumber.hnn);
            // useUserOverride is false, so the en-US culture ignores regional customizations made
            // by the current user.
            NumberFormatter qObjB = NumberFormatter.P(new System.Globalization.CultureInfo("en-US", false));

            // A negative count skips both the c and k calls, leaving the formatter's own settings
            // in place.
            if (dayCount >= 0)
            {
                qObjB.c(dayCount);
                qObjB.k(dayCount);
            }

            return qObjB.t(qObjA);
        }
    }
}
