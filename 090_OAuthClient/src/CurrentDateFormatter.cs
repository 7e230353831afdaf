/*
 * Returns the text from DateParser.E().nQp, which Info describes as the current date and time. The
 * first formatter parameter, when present, is passed as the output format, and the attribute value
 * is never read. Info supplies the markup that names the formatter and its optional outputformat
 * input.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
    class CurrentDateFormatter : SingleValueFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | " + StringUtil2.Iq(this).ToLower() + "([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            // A null or empty parameter array sends null to nQp instead of throwing.
            return DateParser.E().nQp(lObjB != null && lObjB.Length != 0 ? lObjB[0] : null);
        }
    }
}
