/*
 * Returns StringUtil2.IY applied to the attribute value and ignores any parameters. Info describes
 * the output as a PSV-escaped, single-line string.
 */
using MelmeTro;

namespace OAuthClient
{
    class PsvEscapeFormatter : NonNullFormatterBase, MIRORELFormatter
    {
        public string Info()
        {
            return "<mirorel:info title='[rss:attr | psvescape()]' desc='Converts the attribute value to a PSV-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A PSV-escaped version of the attribute value.'/></mirorel:info>";
        }

        public override string Format(string dValA, string[] lObjB)
        {
            return StringUtil2.IY(dValA);
        }
    }
}
