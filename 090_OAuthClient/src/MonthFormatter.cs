/*
 * Reads the attribute value through StringUtil2.Ec and DateParser, optionally guided by an input
 * format given as the first parameter. It returns StringUtil2.TE of the resulting S() value, which
 * Info describes as the month from 1 to 12. Any exception on the way is rethrown as
 * MIRORELException.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class MonthFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            try
            {
                // A null or empty parameter array leaves the format null instead of failing.
                string zStrFormat = null;

                if (lObjB != null && lObjB.Length != 0)
                {
                    zStrFormat = lObjB[0];
                }

                return StringUtil2.TE(StringUtil2.Ec(dValA, DateParser.E(), zStrFormat).S());
            }
            catch (Exception ex)
            {
                // The wrapped exception reuses StringUtil2.Iq(this), the same value placed in the
                // Info title, together with the text StringUtil2.wZ produces from the original
                // exception.
                throw new MIRORELException(StringUtil2.Iq(this), StringUtil2.wZ(ex));
            }
        }
    }
}
