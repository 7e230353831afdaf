/*
 * Rounds the attribute value, read as a double through StringUtil2.ku, to a number of decimal
 * places and returns StringUtil2.TV of the result. The places come from the optional first
 * parameter, 2 by default.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class RoundFormatter2 : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([integer_value])]' desc='Returns the numeric attribute value rounded to the number of decimal places specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional number of decimal places. Default is 2.' default='2' /><output desc='Result of rounding the attribute value to the specified number of decimal places.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            int qLonA;

            if (lObjB != null && lObjB.Length != 0)
            {
                qLonA = StringUtil2.kW(lObjB[0], 2);
            }
            else
            {
                qLonA = 2;
            }

            // Scaling by 10 to the power of the places lets Math.Round work on whole numbers, and
            // Math.Round sends halves to the even neighbor. 3.14159 with 2 gives 314, then 3.14.
            // With -1, 1234 gives 123.4, then 123, then 1230.
            double pow = Math.Round(StringUtil2.ku(dValA, 0) * Math.Pow(10, qLonA)) / Math.Pow(10, qLonA);
            return StringUtil2.TV(pow);
        }
    }
}
